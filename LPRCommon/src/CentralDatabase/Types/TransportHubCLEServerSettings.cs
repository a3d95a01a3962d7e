/*
 * Endpoint, two API keys, a shared access key and a site ID for an outside service connection, all
 * held as optional strings in JSON.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportHubCLEServerSettings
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
        /// Every field gets a non-null default, so a new object serialises complete. Json.NET fills
        /// in only what the JSON contains, so any field absent there keeps the value set here.
        /// </summary>
        public TransportHubCLEServerSettings()
        {
            ServiceBusEndPoint = "vehicle-bus.example";
            APIKey1 = "<api-key>";
            APIKey2 = "";                        
            SiteID = "<unknown>";
            SharedAccessKey = "<shared-access-key>";
        }
    }
}
