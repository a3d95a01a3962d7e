/*
 * Connection settings of a site's own MySQL vehicle detection database, kept as JSON in
 * Site.StorageDatabaseServerConnection: address, port, login and database name, all required in
 * JSON. Same members and defaults as MySQLVehicleDetectionDataStoreConfiguration.
 */
using System;

using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MySQLVehicleDetectionDatabaseConfiguration
    {
        [JsonProperty(PropertyName = "serveraddress", Required = Required.Always)]
        public String ServerAddress { get; set; }

        [JsonProperty(PropertyName = "port", Required = Required.Always)]
        public Int32 Port { get; set; }

        [JsonProperty(PropertyName = "username", Required = Required.Always)]
        public String Username { get; set; }

        [JsonProperty(PropertyName = "password", Required = Required.Always)]
        public String Password { get; set; }

        [JsonProperty(PropertyName = "databasename", Required = Required.Always)]
        public String DatabaseName { get; set; }

        public MySQLVehicleDetectionDatabaseConfiguration()
        {
            this.Port = 3306;
            this.ServerAddress = "127.0.0.1";
            this.Username = "root";
            this.Password = "password";
        }
    }
}
