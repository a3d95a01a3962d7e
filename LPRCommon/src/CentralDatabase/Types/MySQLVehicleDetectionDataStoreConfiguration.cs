/*
 * Connection settings for a database server that holds vehicle detections: address, port, login
 * and database name, all required in JSON.
 */
using System;

using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    
    
    [JsonObject (MemberSerialization.OptIn)]
    public class MySQLVehicleDetectionDataStoreConfiguration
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


        /// <summary>
        /// Address, port 3306 and login are preset. DatabaseName is left null, and because every
        /// key is Required.Always, Json.NET refuses to serialize the object until a database name
        /// is set.
        /// </summary>
        public MySQLVehicleDetectionDataStoreConfiguration()
        {
            this.Port = 3306;
            this.ServerAddress = "127.0.0.1";
            this.Username = "root";
            this.Password = "password";
        }

    }

}
