/*
 * Carries user search criteria as JSON: a required list of group IDs plus optional name, email and
 * organisation fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class UserFilter
    {
        /// <summary>
        /// Must be present and non-null in JSON, though an empty list is accepted.
        /// </summary>
        [JsonProperty("groupids", Required = Required.Always)]
        public List<long> GroupIDs { get; set; }
        [JsonProperty("username", Required = Required.Default)]
        public string UserName { get; set; }
        [JsonProperty("firstname", Required = Required.Default)]
        public string FirstName { get; set; }
        [JsonProperty("surname", Required = Required.Default)]
        public string Surname { get; set; }
        [JsonProperty("email", Required = Required.Default)]
        public string Email { get; set; }
        [JsonProperty("organisation", Required = Required.Default)]
        public string Organisation { get; set; }

        #region Construction
        public UserFilter()
        {
            // Starts empty so a new filter serializes without failing the required check.
            GroupIDs = new List<long>();
        }
        #endregion
    }
}
