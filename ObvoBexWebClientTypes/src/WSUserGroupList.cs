/*
 * Wraps a list of WSUserGroup records as one JSON object under the key UserGroups. The list starts
 * empty, so an instance with no groups still serializes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSUserGroupList
    {

        [JsonProperty(PropertyName = "UserGroups", Required = Required.Always)]
        public List<WSUserGroup> UserGroups { get; set; }

        public WSUserGroupList ()
        {
            UserGroups = new List<WSUserGroup>();


        }

    }

}
