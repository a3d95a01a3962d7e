/*
 * A query for watched vehicles built by extending VOI. It carries every VOI field plus status
 * flags, free search text and a Start/Count page window.
 */
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VOIFilter : VOI
    {
        /// <summary>
        /// The inherited NumberPlate is still Required.Always, so Json.NET will not write or read a
        /// filter whose plate is null or missing.
        /// </summary>
        [JsonProperty(PropertyName = "Suspended", Required = Required.Default)]
        public bool Suspended { get; set; }

        [JsonProperty(PropertyName = "Emergency", Required = Required.Default)]
        public bool Emergency { get; set; }

        [JsonProperty(PropertyName = "Verified", Required = Required.Default)]
        public bool Verified { get; set; }

        [JsonProperty(PropertyName = "Pending", Required = Required.Default)]
        public bool Pending { get; set; }

        [JsonProperty(PropertyName = "SearchText", Required = Required.Default)]
        public string SearchText { get; set; }

        [JsonProperty(PropertyName = "Start", Required = Required.Default)]
        public int Start { get; set; }

        [JsonProperty(PropertyName = "Count", Required = Required.Default)]
        public int Count { get; set; }

        /// <summary>
        /// The default window starts at row 0 and asks for up to 100000 rows.
        /// </summary>
        public VOIFilter()
        {
            Start = 0;
            Count = 100000;
        }
    }
}
