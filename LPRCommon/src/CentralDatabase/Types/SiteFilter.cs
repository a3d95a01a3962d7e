/*
 * Carries the site filter as JSON: an include or exclude command, a list of VOI database GUIDs,
 * and permission entries that pair a long id with a Site.PermissionsEnum value, kept separately
 * for users and for user groups.
 */
using LPRCommon.CentralDatabase.Database;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// SiteFilter object holding the filterinfo for the sites.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SiteFilter
    {
        /// <summary>
        /// Not marked required, so a client may leave it out and it then stays 0.
        /// </summary>
        [JsonProperty(PropertyName = "groupdbid", Required = Required.Default)]
        public long GroupDBID { get; set; } //This is meant to be internal and determined by the server

        /// <summary>
        /// This is "include" or "exclude"
        /// </summary>
        [JsonProperty(PropertyName = "filtercommand", Required = Required.Default)]
        public string FilterCommand { get; set; } //Either searches should be included or excluded. Default is "include"

        /// <summary>
        /// List of guids referring to sites. Default guid is 00000000-0000-0000-0000-000000000000. Remember that there is a seperate
        /// list of voi databases.
        /// </summary>
        [JsonProperty(PropertyName = "voidatabaseguids", Required = Required.Default)]
        public List<String> VOIDatabaseGuids { get; set; }

        [JsonProperty(PropertyName = "userpermissions", Required = Required.Default)]
        public List<KeyValuePair<long, Site.PermissionsEnum>> UserPermissions { get; set; }

        [JsonProperty(PropertyName = "usergrouppermissions", Required = Required.Default)]
        public List<KeyValuePair<long, Site.PermissionsEnum>> UserGroupPermissions { get; set; }

        /// <summary>
        /// Only the command and the GUID list get defaults; both permission lists stay null unless
        /// they are set or present in the JSON.
        /// </summary>
        public SiteFilter()
        {
            FilterCommand = "include";
            VOIDatabaseGuids = new List<String>();
        }
    }
}
