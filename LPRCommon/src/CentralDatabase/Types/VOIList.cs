/*
 * Wraps a list of watched vehicles under VehicleList, which must be present when read and starts
 * empty.
 */
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VOIList : WSDBObject
    {
        [JsonProperty(PropertyName = "VehicleList", Required = Required.Always)]
        public List<VOI> VehicleList { get; set; }

        public VOIList()
        {
            VehicleList = new List<VOI>();
        }
    }
}
