/*
 * Describes server-wide settings: administrator contact and IDs, outgoing mail settings, the data
 * store list, compulsory database assignments and a recommended client version.
 * WSServerConfiguration owns one WSDataStoreList and one WSCompulsoryVOIListConfiguration, and
 * creates both in its constructor so a new configuration can be edited without null checks. Every
 * member of the top class is optional, so a reply that omits one keeps the constructor's value.
 * Each data store entry, by contrast, must carry all five of its fields.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSServerConfiguration : WSPermissionsObject
    {
        [JsonProperty(PropertyName = "AdministratorEmail", Required = Required.Default)]
        public string AdministratorEmail { get; set; }
        [JsonProperty(PropertyName = "SuperAdministratorGroupID", Required = Required.Default)]
        public long SuperAdministratorGroupID { get; set; }
        [JsonProperty(PropertyName = "SuperAdministratorID", Required = Required.Default)]
        public long SuperAdministratorID { get; set; }
        [JsonProperty(PropertyName = "SMTPServerName", Required = Required.Default)]
        public string SMTPServerName { get; set; }
        [JsonProperty(PropertyName = "SMTPServerPort", Required = Required.Default)]
        public short SMTPServerPort { get; set; }
        [JsonProperty(PropertyName = "SMTPLoginUser", Required = Required.Default)]
        public string SMTPLoginUser { get; set; }
        [JsonProperty(PropertyName = "SMTPPassword", Required = Required.Default)]
        public string SMTPPassword { get; set; }
        [JsonProperty(PropertyName = "SMTPReplyToAddress", Required = Required.Default)]
        public string SMTPReplyToAddress { get; set; }
        [JsonProperty(PropertyName = "DataStores", Required = Required.Default)]
        public WSDataStoreList DataStores { get; set; }
        [JsonProperty(PropertyName = "CompulsoryDatabases", Required = Required.Default)]
        public WSCompulsoryVOIListConfiguration CompulsoryDatabases { get; set; }
        [JsonProperty(PropertyName = "RecommendedClientVersion", Required = Required.Default)]
        public string RecommendedClientVersion { get; set; }

        public WSServerConfiguration()
        {
            OwnerID = 1;
            SuperAdministratorID = 1;

            SMTPServerName = "mail.vendor.example";
            SMTPServerPort = 587;
            SMTPLoginUser = "mailer@vendor.example";
            SMTPPassword = "<SMTP_PASSWORD>";
            SMTPReplyToAddress = "support@vendor.example";

            // The sub-objects are created up front, and under Json.NET's default Auto creation
            // handling the deserializer fills these existing instances when the JSON supplies
            // them.
            DataStores = new WSDataStoreList();
            CompulsoryDatabases = new WSCompulsoryVOIListConfiguration();
            RecommendedClientVersion = "";
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSCompulsoryVOIListConfiguration
    {
        [JsonProperty(PropertyName = "DatabaseSiteConfigs", Required = Required.Default)]
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>> DatabaseSiteConfigs { get; set; }

        public WSCompulsoryVOIListConfiguration()
        {
            DatabaseSiteConfigs = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>>();
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSDataStoreList
    {
        [JsonProperty(PropertyName = "Configs", Required = Required.Default)]
        public System.Collections.Generic.List<WSVehicleDetectionDataStoreConfiguration> Configs { get; set; }

        public WSDataStoreList()
        {
            // Configs starts empty, and a reply without Configs keeps that empty list.
            Configs = new System.Collections.Generic.List<WSVehicleDetectionDataStoreConfiguration>();
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVehicleDetectionDataStoreConfiguration
    {
        /// <summary>
        /// All five members are Required.Always, so a store entry that lacks any of them, or has a
        /// null string, fails to deserialize.
        /// </summary>
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public string GUID { get; set; }
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "Type", Required = Required.Always)]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "JSONTypeData", Required = Required.Always)]
        public string JSONTypeData { get; set; }
        [JsonProperty(PropertyName = "Default", Required = Required.Always)]
        public bool Default { get; set; }

        public WSVehicleDetectionDataStoreConfiguration()
        {
            Name = "Store";
            Type = "Unknown";
            Default = false;
            // Every instance gets a new GUID, including instances created during deserialization,
            // where the required GUID from the JSON then overwrites it.
            GUID = System.Guid.NewGuid().ToString();
            JSONTypeData = "";
        }
        /// <summary>
        /// Returns only Name, so anything that shows the entry through ToString, such as a list
        /// control, shows its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
