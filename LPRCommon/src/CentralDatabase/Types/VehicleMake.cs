/*
 * A vehicle make with its model names, both required in JSON, on top of WSDBObject.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VehicleMake : WSDBObject
    {
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Models", Required = Required.Always)]
        public List<string> Models { get; set; }

        /// <summary>
        /// Starts with an empty model list so a new make serialises without a null.
        /// </summary>
        public VehicleMake()
        {
            Models = new List<string>();
        }
    }
}
