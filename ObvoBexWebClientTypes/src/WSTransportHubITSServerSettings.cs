/*
 * Holds server address, port and path settings for an ITS link, and the constructor supplies a
 * default for each.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]

    public class WSTransportHubITSServerSettings
    {

        /// <summary>
        /// ServerAddress must be present and non-null when reading JSON. If Port or Path is absent,
        /// it keeps its constructor value.
        /// </summary>
        [JsonProperty(PropertyName = "ServerAddress", Required = Required.Always)]
        public string ServerAddress { get; set; }

      
        [JsonProperty(PropertyName = "Port", Required = Required.Default)]
        public int Port { get; set; }

        [JsonProperty(PropertyName = "Path", Required = Required.Default)]
        public string Path { get; set; }

        public WSTransportHubITSServerSettings ()
        {
            ServerAddress = "its-gateway.example";
            Path = "prod/v1/plateread";
            Port = 443;

        }
    }

}
