/*
 * Wraps the audit records returned for one QueryID; QueryID must be present, and Records starts as
 * an empty list so an absent array still reads as empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSAuditObjectResults
    {
        [JsonProperty(PropertyName = "QueryID", Required = Required.Always)]
        public String QueryID { get; set; }

        [JsonProperty(PropertyName = "Records", Required = Required.Default)]
        public List<WSAuditRecord> Records { get; set; }

        public WSAuditObjectResults()
        {
            Records = new List<WSAuditRecord>();
        }
    }
}
