/*
 * Address, port and path for an outside plate-read service, where only the address is required. A
 * missing port or path keeps the constructor value, because Json.NET fills an already constructed
 * object.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportHubITSServerSettings
    {
        [JsonProperty(PropertyName = "ServerAddress", Required = Required.Always)]
        public string ServerAddress { get; set; }

        [JsonProperty(PropertyName = "Port", Required = Required.Default)]
        public int Port { get; set; }

        [JsonProperty(PropertyName = "Path", Required = Required.Default)]
        public string Path { get; set; }

        public TransportHubITSServerSettings()
        {            
            ServerAddress = "plateread-gateway.example";
            Path = "prod/v1/plateread";
            // Defaults to port 443, the standard HTTPS port.
            Port = 443;
        }
    }
}
