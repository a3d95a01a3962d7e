/*
 * Address, port and API key for an outside plate lookup service. The address and the key must be
 * present when read.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class GTAPServerSettings
    {
        [JsonProperty(PropertyName = "ServerAddress", Required = Required.Always)]
        public string ServerAddress { get; set; }

        [JsonProperty(PropertyName = "Port", Required = Required.Default)]
        public int Port { get; set; }

        [JsonProperty(PropertyName = "APIKey", Required = Required.Always)]
        public string APIKey { get; set; }

        public GTAPServerSettings()
        {                        
            ServerAddress = "api.plate-lookup.example";
            // A port missing from the JSON keeps this 443, because Json.NET constructs the object
            // before filling it.
            Port = 443;
            APIKey = "<api-key>";
        }
    }
}
