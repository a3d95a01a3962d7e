/*
 * Carries camera statistics for several sites under one QueryID; QueryID must be present and
 * non-null when read or written, while Sites may be absent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSCameraStatisticsForSitesResult
    {
        [JsonProperty(PropertyName = "QueryID", Required = Required.Always)]
        public String QueryID { get; set; }

        [JsonProperty(PropertyName = "Sites", Required = Required.Default)]
        public List<WSSiteCameraStatisticsResult> Sites { get; set; }

        public WSCameraStatisticsForSitesResult()
        {
            // Starts empty so a reply without Sites yields an empty list rather than null.
            Sites = new List<WSSiteCameraStatisticsResult>();
        }
    }
}
