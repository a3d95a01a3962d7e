/*
 * Wraps WSVOIDatabase objects under the JSON key DatabaseList, starting with an empty list, and
 * derives from WSBaseType.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOIDatabaseList : WSBaseType
    {

        [JsonProperty(PropertyName = "DatabaseList", Required = Required.Always)]
        public List<WSVOIDatabase> DatabaseList { get; set; }

        public WSVOIDatabaseList ()
        {
            DatabaseList = new List<WSVOIDatabase>();
        }
    }

}
