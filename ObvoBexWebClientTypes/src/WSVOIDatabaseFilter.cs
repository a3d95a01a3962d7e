/*
 * Carries a filter command string and a list of valid site GUIDs, both optional in JSON. The
 * command starts null and the site list starts empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOIDatabaseFilter
    {
        [JsonProperty(PropertyName = "FilterCommand", Required = Required.Default)]
        public string FilterCommand { get; set; }

      

        [JsonProperty(PropertyName = "ValidSiteGUIDs", Required = Required.Default)]
        public List<string> ValidSiteGUIDs { get; set; }

        public WSVOIDatabaseFilter ()
        {
            ValidSiteGUIDs = new List<string>();
        }

    }
}
