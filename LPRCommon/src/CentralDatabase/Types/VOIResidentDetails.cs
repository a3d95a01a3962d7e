/*
 * Optional contact details for the resident linked to a watched vehicle; any field missing from
 * the JSON stays null.
 */
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VOIResidentDetails
    {
        [JsonProperty(PropertyName = "FirstName", Required = Required.Default)]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "Surname", Required = Required.Default)]
        public string Surname { get; set; }

        [JsonProperty(PropertyName = "Address", Required = Required.Default)]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "Telephone", Required = Required.Default)]
        public string Telephone { get; set; }

        [JsonProperty(PropertyName = "Cellphone", Required = Required.Default)]
        public string Cellphone { get; set; }               

        /// <summary>
        /// Sets nothing, so every field starts null and remains null unless the JSON or the caller
        /// supplies it.
        /// </summary>
        public VOIResidentDetails()
        {

        }
    }
}
