/*
 * Describes one vehicle detection data store: an identifying GUID string, a display name, a type
 * string, type-specific settings held as JSON text, and whether it is the default store.
 */
using System;

using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{

    
    [JsonObject (MemberSerialization.OptIn)]
    public class VehicleDetectionDataStoreConfiguration
    {

        [JsonProperty (PropertyName = "guid", Required = Required.Always)]
        public String GUID { get; set; }

        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "type", Required = Required.Always)]
        public String Type { get; set; }

        [JsonProperty(PropertyName = "jsontypedata", Required = Required.Always)]
        public String JSONTypeData { get; set; }

        [JsonProperty(PropertyName = "default", Required = Required.Always)]
        public Boolean Default { get; set; }


        /// <summary>
        /// Every key is required, so the constructor fills all five and a new store can be
        /// serialized at once. Reading JSON overwrites these values, including the generated GUID.
        /// </summary>
        public VehicleDetectionDataStoreConfiguration()
        {
            Name = "Store";
            Type = "Unknown";
            Default = false;
            GUID = Guid.NewGuid().ToString();
            JSONTypeData = "";
        }


        /// <summary>
        /// Returns the name, so anything that turns a store into text, such as a list display,
        /// shows that name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

    }

}
