/*
 * Holds connection settings for an outside plate-checking server. Only the four tagged properties
 * are serialized, and the constructor fills in a default for each one.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]

    public class WSSeldelorServerSettings
    {

        /// <summary>
        /// JSON read into this type must name ServerAddress with a non-null value. The constructor
        /// default does not satisfy that check on read.
        /// </summary>
        [JsonProperty(PropertyName = "ServerAddress", Required = Required.Always)]
        public string ServerAddress { get; set; }

        [JsonProperty(PropertyName = "Port", Required = Required.Default)]
        public int Port { get; set; }

        [JsonProperty(PropertyName = "UseSSL", Required = Required.Default)]
        public bool UseSSL { get; set; }

        [JsonProperty(PropertyName = "TimeOut", Required = Required.Default)]
        public int TimeOut { get; set; }

        public WSSeldelorServerSettings ()
        {
            ServerAddress = "engine.seldelor.com";
            Port = 443;
            UseSSL = true;
            TimeOut = 7500;

        }


    }
}
