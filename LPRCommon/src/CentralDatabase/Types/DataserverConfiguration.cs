/*
 * Carries a site's configuration XML and status text as JSON. All fields are optional, and Status
 * reads Unknown until set.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class DataServerConfiguration
    {
        [JsonProperty("siteguid", Required = Required.Default)]
        public string SiteGUID { get; set; }
        [JsonProperty("configxml", Required = Required.Default)]
        public string ConfigXML { get; set; }
        [JsonProperty("status", Required = Required.Default)]
        public string Status { get; set; }


        #region Construction
        public DataServerConfiguration()
        {
            // A reply that omits status still deserializes with this default.
            Status = "Unknown";
        }

        #endregion
    }
}
