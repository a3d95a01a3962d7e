/*
 * Carries the parameters of an audit search report: a time window and the sites to include. All
 * three members are Required.Always, so none may be null when the request is written or read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    /// <summary>
    /// Defines an object that requests an audit search report.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSAuditSearchReportRequest
    {
        /// <summary>
        /// Defines the start of the time range to search within.
        /// </summary>
        [JsonProperty(PropertyName = "StartTime", Required = Required.Always)]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Defines the end of the time range to search within.
        /// </summary>
        [JsonProperty(PropertyName = "EndTime", Required = Required.Always)]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Defines an array of site GUIDs that should be included in the report.
        /// </summary>
        [JsonProperty(PropertyName = "SiteGUIDs", Required = Required.Always)]
        public List<String> SiteGUIDs { get; set; }

        public WSAuditSearchReportRequest()
        {
            // An empty list serializes as an empty JSON array, so a request with no sites is still
            // complete; setting SiteGUIDs to null makes serialization throw.
            SiteGUIDs = new List<string>();
            StartTime = WSDefaults.UNSET_DATETIME;
            EndTime = WSDefaults.UNSET_DATETIME;
        }
    }
}
