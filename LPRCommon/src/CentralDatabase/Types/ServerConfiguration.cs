/*
 * Server-wide settings for the central database: administrator accounts, outgoing mail, the list
 * of vehicle detection data stores, compulsory watch-list checks and the recommended client
 * version. ServerConfiguration extends PermissionsObject with its own PermissionsEnum and passes
 * that enum to the base class's generic permission helpers. The constructor always creates the
 * DataStoreList and CompulsoryVOIListConfiguration objects, so on a new configuration both
 * serialize as objects rather than null.
 */
using System;
using System.Collections.Generic;
using ObvoBex.WebClient.Types;
using LPRCommon.CentralDatabase.Database;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{

    
    [JsonObject(MemberSerialization.OptIn)]
    public class CompulsoryVOIListConfiguration
    {

        /// <summary>
        /// This is a list of pairs rather than a dictionary, so order is kept and the same key may
        /// appear twice. Each pair links one string key to a list of strings, and Json.NET writes
        /// each pair as an object with Key and Value.
        /// </summary>
        [JsonProperty(PropertyName = "databasesiteconfigs", Required = Required.Default)]
        public List<KeyValuePair<string, List<string>>> DatabaseSiteConfigs { get; set; }


        public CompulsoryVOIListConfiguration()
        {
            DatabaseSiteConfigs = new List<KeyValuePair<string, List<string>>>();
        }

    }


    [JsonObject(MemberSerialization.OptIn)]
    public class DataStoreList
    {

        /// <summary>
        /// Starts empty, so a server with no stores serializes configs as an empty array.
        /// </summary>
        [JsonProperty(PropertyName = "configs", Required = Required.Default)]
        public List<VehicleDetectionDataStoreConfiguration> Configs { get; set; }

        public DataStoreList()
        {
            Configs = new List<VehicleDetectionDataStoreConfiguration>();
        }


    }


    
    [JsonObject(MemberSerialization.OptIn)]
    public class ServerConfiguration : PermissionsObject
    {

        #region "Permission Enumeration"


        /// <summary>
        /// Declared with new to hide the base class's PermissionsEnum; the overrides below name
        /// this type explicitly. Each entry has an explicit number, so a new right should take the
        /// next unused value, because changing an existing number changes which right that value
        /// names.
        /// </summary>
        public new enum PermissionsEnum
        {
            [Abbreviation("ServerConfiguration.EditServerPermissions")]
            [ShortName("Change permissions")]
            [System.ComponentModel.Description("Change server administration permissions")]
            EditServerPermissions = 0,

            [Abbreviation("ServerConfiguration.EditUsers")]
            [ShortName("Edit users")]
            [System.ComponentModel.Description("Add/Edit/Delete users")]
            EditUsers = 1,

            [Abbreviation("ServerConfiguration.EditUserGroups")]
            [ShortName("Edit Groups")]
            [System.ComponentModel.Description("Add/Edit/Delete user groups")]
            EditUserGroups = 2,
            
            [Abbreviation("ServerConfiguration.CreateVOIDatabase")]
            [ShortName("Edit VOI Databases")]
            [System.ComponentModel.Description("Create/Edit/Delete VOI Databases")]
            CreateVOIDatabase = 3,

            [Abbreviation("ServerConfiguration.CreateSite")]
            [ShortName("Create Sites")]
            [System.ComponentModel.Description("Create new sites")]
            CreateSite = 4,
            
            [Abbreviation("ServerConfiguration.AuditQuery")]
            [ShortName("View Audit")]
            [System.ComponentModel.Description("View the audit trail.")]
            AuditQuery = 5,
            
            [Abbreviation("ServerConfiguration.EditEmailConfiguration")]
            [ShortName("Configure email")]
            [System.ComponentModel.Description("Edit email configuration.")]
            EditEmailConfiguration = 6,
            
            [Abbreviation("ServerConfiguration.ChangeUserName")]
            [ShortName("Change user names")]
            [System.ComponentModel.Description("Change a user names afer users have been created.")]
            ChangeUserName = 7,

            [Abbreviation("ServerConfiguration.ChangeDataStore")]
            [ShortName("Change the data store of a site.")]
            [System.ComponentModel.Description("Change the data store of the site.")]
            ChangeDataStore = 8,

            [Abbreviation("ServerConfiguration.AdvancedUserConfig")]
            [ShortName("Advanced User Configuration.")]
            [System.ComponentModel.Description("Advanced user configuration options not available to normal users.")]
            AdvancedUserConfig = 9,

            [Abbreviation("ServerConfiguration.AssignCompulsoryVOIListChecksToSite")]
            [ShortName("Assign compulsorty VOI list checks to sites.")]
            [System.ComponentModel.Description("This gives the user permission to assign VOI list checks to sites which can not be removed.")]
            AssignCompulsoryVOIListChecksToSite = 10,
        };


        #endregion


        /// <summary>
        /// Optional; the constructor leaves it null.
        /// </summary>
        [JsonProperty (PropertyName = "administratoremail", Required = Required.Default)]
        public String AdministratorEmail { get; set; }

        [JsonProperty (PropertyName = "superadministratorgroupid", Required = Required.Default)]
        public Int64 SuperAdministratorGroupID { get; set; }

        [JsonProperty (PropertyName = "superadministratorid", Required = Required.Default)]
        public Int64 SuperAdministratorID { get; set; }
        
        [JsonProperty (PropertyName = "smtpservername", Required = Required.Default)]
        public String SMTPServerName { get; set; }
        
        /// <summary>
        /// Int16 holds values from -32768 to 32767, so a larger port number in JSON cannot be
        /// stored here.
        /// </summary>
        [JsonProperty (PropertyName = "smtpserverport", Required = Required.Default)]
        public Int16 SMTPServerPort { get; set; }
        
        [JsonProperty (PropertyName = "smtploginuser", Required = Required.Default)]
        public String SMTPLoginUser { get; set; }
        
        [JsonProperty (PropertyName = "smtppassword", Required = Required.Default)]
        public String SMTPPassword { get; set; }
        
        [JsonProperty (PropertyName = "smtpreplytoaddress", Required = Required.Default)]
        public String SMTPReplyToAddress { get; set; }

        [JsonProperty (PropertyName = "datastores", Required = Required.Default)]
        public DataStoreList DataStores { get; set; }

        [JsonProperty (PropertyName = "compulsorydatabases", Required = Required.Default)]
        public CompulsoryVOIListConfiguration CompulsoryDatabases { get; set; }

		[JsonProperty (PropertyName = "recommendedclientversion", Required = Required.Default)]
		public string RecommendedClientVersion { get; set; }


        /// <summary>
        /// Sets the owner and super administrator IDs to 1 and leaves the super administrator group
        /// ID at 0. It fills in the mail server, port 587, login, password and reply-to address,
        /// and creates empty data store and compulsory check containers. Deserializing replaces any
        /// of these that the JSON supplies.
        /// </summary>
        public ServerConfiguration()
        {
            this.OwnerID = 1;
            this.SuperAdministratorID = 1;
            this.SMTPServerName = "mail.mailhost.example";
            this.SMTPServerPort = 587;
            this.SMTPLoginUser = "alerts@mailhost.example";
            this.SMTPPassword = "<smtp-password>";
            this.SMTPReplyToAddress = "support@helpdesk.example";
            this.DataStores = new DataStoreList();
            this.CompulsoryDatabases = new CompulsoryVOIListConfiguration();
			this.RecommendedClientVersion = "";
        }


        /// <summary>
        /// Each override calls the base class's generic helper with PermissionsEnum as the type
        /// argument, so the permissions listed or described for a group come from the rights
        /// declared above.
        /// </summary>
        public override string GetGroupPermissionsAsHumanString(Int64 group)
        {
            return base.GetGroupPermissionsAsHumanString<PermissionsEnum>(group);
        }


        public override string GetGroupPermissionsAsString(Int64 group)
        {
            return GetGroupPermissionsAsString<PermissionsEnum>(group);
        }


        public override List<string> GetGroupsPermissionsAsString (List<Int64> groups)
        {
            return GetGroupsPermissionsAsString<PermissionsEnum>(groups);
        }


        public override List<string> GetAllPermissionsAsString ()
        {
            return GetAllPermissionsAsString<PermissionsEnum>();
        }


    }

}
