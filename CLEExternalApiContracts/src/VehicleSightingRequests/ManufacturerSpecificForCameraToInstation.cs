/*
 * Typed vendor extension data for camera-to-station messages; every value, including fix and sync
 * figures, travels as a string.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    /// ManufacturerSpecificForCameraToInstation entity.
    [DataContract(Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public sealed class ManufacturerSpecificForCameraToInstation : IExtensibleDataObject {
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string EnrichData { get; set; }

        /// <summary>
        /// Explicit lowercase Names make these elements satelliteFixes and lastTimeSync on the
        /// wire, unlike the PascalCase EnrichData.
        /// </summary>
        [DataMember(Name = "satelliteFixes", Order = 2, EmitDefaultValue = false)]
        public string SatelliteFixes { get; set; }

        [DataMember(Name = "lastTimeSync", Order = 3, EmitDefaultValue = false)]
        public string LastTimeSync { get; set; }

        // IExtensibleDataObject implementation
        public ExtensionDataObject ExtensionData {
            // Holds unrecognised elements read during deserialization so they are written back out
            // unchanged.
            get; set;
        }
    }
}
