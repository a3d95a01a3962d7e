/*
 * Extends WSVOI with five status flags, free search text and a start/count window, so one object
 * carries both vehicle fields and filter options. Under opt-in serialization, only members tagged
 * with JsonProperty are written or read.
 */
using Newtonsoft.Json;
using ObvoBex.WebClient;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOIFilter : WSVOI
    {

        /// <summary>
        /// Start 0 and Count 100000 form the default window. The status flags default to false and
        /// SearchText to null.
        /// </summary>
        public WSVOIFilter ()
        {
            Start = 0;
            Count = 100000;
        }
        [JsonProperty(PropertyName = "suspended", Required = Required.Default)]
        public bool Suspended { get; set; }

        [JsonProperty(PropertyName = "emergency", Required = Required.Default)]
        public bool Emergency { get; set; }

        [JsonProperty(PropertyName = "verified", Required = Required.Default)]
        public bool Verified { get; set; }

        [JsonProperty(PropertyName = "pending", Required = Required.Default)]
        public bool Pending { get; set; }

        [JsonProperty(PropertyName = "expired", Required = Required.Default)]
        public bool Expired { get; set; }

        [JsonProperty(PropertyName = "searchtext", Required = Required.Default)]
        public string SearchText { get; set; }

        [JsonProperty(PropertyName = "start", Required = Required.Default)]
        public int Start { get; set; }

        [JsonProperty(PropertyName = "count", Required = Required.Default)]
        public int Count { get; set; }

    }

}
