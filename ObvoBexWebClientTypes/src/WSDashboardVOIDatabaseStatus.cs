/*
 * Reports one VOI database's GUID, name and status text together with four 64-bit counters:
 * pending, total and discarded queries, and errors. OptIn serialization limits the JSON to these
 * attributed members, and every one of them is Required.Always.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSDashboardVOIDatabaseStatus
    {
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public string GUID { get; set; }
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "Status", Required = Required.Always)]
        public string Status { get; set; }
        [JsonProperty(PropertyName = "PendingQueries", Required = Required.Always)]
        public long PendingQueries { get; set; }
        [JsonProperty(PropertyName = "TotalQueries", Required = Required.Always)]
        public long TotalQueries { get; set; }
        [JsonProperty(PropertyName = "DiscardedQueries", Required = Required.Always)]
        public long DiscardedQueries { get; set; }
        [JsonProperty(PropertyName = "Errors", Required = Required.Always)]
        public long Errors { get; set; }

        public WSDashboardVOIDatabaseStatus()
        {
            // The zeroed counters only matter for objects made in code; deserializing always
            // replaces them, because each counter must be present in the JSON.
            PendingQueries = 0;
            TotalQueries = 0;
            DiscardedQueries = 0;
            Errors = 0;
        }
    }
}
