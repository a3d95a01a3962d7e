/*
 * Wraps WSVOI records under the lowercase JSON key vehiclelist, which differs from the property
 * name VehicleList. The list starts empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOIList : WSBaseType
    {

        [JsonProperty(PropertyName = "vehiclelist", Required = Required.Always)]
        public List<WSVOI> VehicleList { get; set; }

        public WSVOIList ()
        {
            VehicleList = new List<WSVOI>();
        }
    }
}
