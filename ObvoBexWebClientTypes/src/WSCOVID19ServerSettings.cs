/*
 * Holds a URL, with an optional username and password, for a COVID19 link.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]

    public class WSCOVID19ServerSettings
    {

        /// <summary>
        /// URL must appear, non-null, in any JSON read into this type. Username and Password stay
        /// null unless given.
        /// </summary>
        [JsonProperty(PropertyName = "URL", Required = Required.Always)]
        public string URL { get; set; }

        [JsonProperty(PropertyName = "Username", Required = Required.Default)]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "Password", Required = Required.Default)]
        public string Password { get; set; }

        public WSCOVID19ServerSettings ()
        {
            URL = "https://covid19-api.example";

        }
    }


}
