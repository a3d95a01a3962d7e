/*
 * Holds a site GUID, a configuration XML string and a status for a data server; every member is
 * optional, and Status reads "Unknown" when the reply leaves it out.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSDataServerConfiguration
    {
        [JsonProperty(PropertyName = "SiteGUID", Required = Required.Default)]
        public string SiteGUID { get; set; }
        [JsonProperty(PropertyName = "ConfigXML", Required = Required.Default)]
        public string ConfigXML { get; set; }
        [JsonProperty(PropertyName = "Status", Required = Required.Default)]
        public string Status { get; set; }

        public WSDataServerConfiguration()
        {
            Status = "Unknown";
        }
    }
}
