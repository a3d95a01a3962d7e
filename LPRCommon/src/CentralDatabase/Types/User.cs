/*
 * Describes a user account for JSON exchange, including contact details, the password field and
 * the active and covert flags. Only properties marked JsonProperty are serialized. GroupIDs and
 * IsSuperAdministrator therefore never appear in the JSON and are lost on a round trip.
 */
using ObvoBex.WebClient.Types;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class User : WSDBObject
    {
        [JsonProperty("guid", Required = Required.Default)]
        public string GUID { get; set; }
        [JsonProperty("username", Required = Required.Default)]
        public string UserName { get; set; }
        [JsonProperty("password", Required = Required.Default)]
        public string Password { get; set; }
        [JsonProperty("firstname", Required = Required.Default)]
        public string FirstName { get; set; }
        [JsonProperty("surname", Required = Required.Default)]
        public string Surname { get; set; }
        [JsonProperty("idnumber", Required = Required.Default)]
        public string IDNumber { get; set; }
        [JsonProperty("email", Required = Required.Default)]
        public string Email { get; set; }
        [JsonProperty("contactemail", Required = Required.Default)]
        public string ContactEmail { get; set; }
        [JsonProperty("telephonenumber", Required = Required.Default)]
        public string TelephoneNumber { get; set; }
        [JsonProperty("cellnumber", Required = Required.Default)]
        public string CellNumber { get; set; }
        [JsonProperty("address", Required = Required.Default)]
        public string Address { get; set; }
        [JsonProperty("organisation", Required = Required.Default)]
        public string Organisation { get; set; }
        [JsonProperty("policeclearancenumber", Required = Required.Default)]
        public string PoliceClearanceNumber { get; set; }
        [JsonProperty("active", Required = Required.Default)]
        public bool Active { get; set; }
        [JsonProperty("covert", Required = Required.Default)]
        public bool Covert { get; set; }

        /// <summary>
        /// Not serialized, so it has to be filled locally after deserializing.
        /// </summary>
        public List<long> GroupIDs { get; set; }

        public bool IsSuperAdministrator;

        #region Construction
        public User()
        {
            // Every new instance gets a fresh GUID; when deserializing, a guid in the JSON
            // replaces it, and if absent the fresh one remains.
            GUID = Guid.NewGuid().ToString();
            Active = true;
            Covert = false;
            IsSuperAdministrator = false;
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            // Prefers first name plus surname when both are non-null, then the user name, then the
            // base text. Example: with a null surname and a user name set, it returns the user
            // name.
            if ((FirstName != null) && (Surname != null))
                return FirstName + " " + Surname;
            else if (UserName != null)
                return UserName;
            return base.ToString();
        }

        #endregion
    }
}
