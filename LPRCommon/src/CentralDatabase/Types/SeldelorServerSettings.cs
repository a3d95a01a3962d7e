/*
 * Connection settings for an outside plate-reading service, where only the address is required in
 * JSON. Json.NET runs the parameterless constructor before filling in the fields that are present,
 * so a missing port, SSL flag or timeout keeps its default.
 */
using Newtonsoft.Json;
using System.Windows.Forms;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SeldelorServerSettings
    {
        [JsonProperty(PropertyName = "ServerAddress", Required = Required.Always)]
        public string ServerAddress { get; set; }

        [JsonProperty(PropertyName = "Port", Required = Required.Default)]
        public int Port { get; set; }

        [JsonProperty(PropertyName = "UseSSL", Required = Required.Default)]
        public bool UseSSL { get; set; }

        [JsonProperty(PropertyName = "TimeOut", Required = Required.Default)]
        public int TimeOut { get; set; }

        public SeldelorServerSettings()
        {
            ServerAddress = "engine.seldelor.com";
            // Port 443 is the standard HTTPS port, which matches UseSSL being on.
            Port = 443;
            UseSSL = true;
            TimeOut = 7500;
        }
    }
}
