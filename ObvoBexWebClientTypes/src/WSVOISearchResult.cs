/*
 * Pairs one matched WSVOI with the GUID, name and permission strings of the list it came from,
 * plus optional attachments.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOISearchResult 
    {
        [JsonProperty(PropertyName = "Vehicle", Required = Required.Always)]
        public WSVOI Vehicle { get; set; }

        [JsonProperty(PropertyName = "DatabaseGUID", Required = Required.Always)]
        public string DatabaseGUID { get; set; }

        [JsonProperty(PropertyName = "DatabaseName", Required = Required.Always)]
        public string DatabaseName { get; set; }


        [JsonProperty(PropertyName = "DatabasePermissions", Required = Required.Always)]
        public List<string> DatabasePermissions { get; set; }


        [JsonProperty(PropertyName = "Attachments", Required = Required.Default)]
        public List<WSVOIAttachment> Attachments { get; set; }



        /// <summary>
        /// Leaves every property null. Vehicle, DatabaseGUID, DatabaseName and DatabasePermissions
        /// are Required.Always, so all four must be set before serializing.
        /// </summary>
        public WSVOISearchResult ()
        {

        }
    }
}
