/*
 * Carries one plate search: the plate, a time window, an offset, an exact-match flag, a result
 * limit, an optional reason and an optional list of sites with their cameras. Every field except
 * reason and searchsites must be present when read back.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VehicleSearchParameters
    {
        [JsonProperty(PropertyName = "guid", Required = Required.Always)]
        public string GUID { get; set; }

        [JsonProperty(PropertyName = "numberplate", Required = Required.Always)]
        public string NumberPlate { get; set; }

        [JsonProperty(PropertyName = "reason", Required = Required.Default)]
        public string Reason { get; set; }

        /// <summary>
        /// DateTime cannot be null, so a window left unset is sent as DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "starttime", Required = Required.Always)]
        public DateTime StartTime { get; set; }

        [JsonProperty(PropertyName = "endtime", Required = Required.Always)]
        public DateTime EndTime { get; set; }

        [JsonProperty(PropertyName = "offset", Required = Required.Always)]
        public int Offset { get; set; }

        [JsonProperty(PropertyName = "exactsearch", Required = Required.Always)]
        public bool ExactSearch { get; set; }

        [JsonProperty(PropertyName = "maximumresults", Required = Required.Always)]
        public int MaximumResults { get; set; }

        [JsonProperty(PropertyName = "searchsites", Required = Required.Default)]
        public List<VehicleSearchSite> SearchSites { get; set; }

        public VehicleSearchParameters()
        {
            // Each instance gets a fresh GUID, so searches built from separate objects never share
            // an identifier.
            GUID = Guid.NewGuid().ToString();
            // Results are capped at 1000 unless the caller raises or lowers this.
            MaximumResults = 1000;
            SearchSites = new List<VehicleSearchSite>();
            Reason = "<Unknown>";
        }
    }
}
