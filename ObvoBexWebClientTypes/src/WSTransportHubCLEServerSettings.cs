/*
 * Carries the settings for a CLE link: an endpoint, two API keys, a shared access key and a site
 * ID, all optional in JSON.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]

    public class WSTransportHubCLEServerSettings
    {

        [JsonProperty(PropertyName = "ServiceBusEndPoint", Required = Required.Default)]
        public string ServiceBusEndPoint { get; set; }

        [JsonProperty(PropertyName = "APIKey1", Required = Required.Default)]
        public string APIKey1 { get; set; }

        [JsonProperty(PropertyName = "APIKey2", Required = Required.Default)]
        public string APIKey2 { get; set; }

        [JsonProperty(PropertyName = "SharedAccessKey", Required = Required.Default)]
        public string SharedAccessKey { get; set; }

        [JsonProperty(PropertyName = "SiteID", Required = Required.Default)]
        public string SiteID { get; set; }
        /// <summary>
        /// Every property gets a non-null default, with APIKey2 as an empty string. None is
        /// required, so JSON that omits a property leaves that default in place.
        /// </summary>
        public WSTransportHubCLEServerSettings ()
        {
            ServiceBusEndPoint = "cle-bus.example";
            APIKey1 = "<API_KEY>";
            APIKey2 = "";
            SiteID = "<unknown>";
            SharedAccessKey = "GMT-VEH-SIG";
        }
    }
}
