/*
 * Result of submitting a search, pairing a parameters GUID with a list of site string pairs; both
 * must be present.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VehicleSearchSubmitted
    {
        [JsonProperty(PropertyName = "searchparametersguid", Required = Required.Always)]
        public string SearchParametersGUID { get; set; }
        /// <summary>
        /// Json.NET writes each pair as an object with Key and Value members.
        /// </summary>
        [JsonProperty(PropertyName = "sites", Required = Required.Always)]
        public List<KeyValuePair<string, string>> Sites { get; set; }

        public VehicleSearchSubmitted()
        {
            Sites = new List<KeyValuePair<string, string>>();
        }
    }
}
