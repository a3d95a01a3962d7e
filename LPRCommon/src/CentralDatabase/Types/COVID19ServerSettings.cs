/*
 * Holds the connection settings for a list server, serialized to JSON under explicit property
 * names, with URL always required and the credentials optional.
 */
using Newtonsoft.Json;


namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class COVID19ServerSettings
    {
        [JsonProperty(PropertyName = "URL", Required = Required.Always)]
        public string URL { get; set; }

        [JsonProperty(PropertyName = "Username", Required = Required.Default)]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "Password", Required = Required.Default)]
        public string Password { get; set; }

        public COVID19ServerSettings()
        {
            // Seeding URL means a freshly built object already meets the Required.Always rule on
            // URL when it is serialized.
            URL = "https://covid19-monitoring.example";
        }
    }
}
