/*
 * Typed vendor extension for a single plate read. All values are strings, even numeric-looking
 * ones such as satellite count and signal strength, so no range checks happen at this level; with
 * no Name given, the contract name defaults to the class name.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    /// ManufacturerSpecificForPlateRead entity.
    [DataContract(Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public sealed class ManufacturerSpecificForPlateRead : IExtensibleDataObject {
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string LaneDirection { get; set; }

        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string PrimaryVehicleIndicator { get; set; }

        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string GPSQuality { get; set; }

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public string NrSatellites { get; set; }

        [DataMember(Order = 5, EmitDefaultValue = false)]
        public string GPSSyncTime { get; set; }

        [DataMember(Order = 6, EmitDefaultValue = false)]
        public string GSMSignalStrength { get; set; }

        // IExtensibleDataObject implementation
        public ExtensionDataObject ExtensionData {
            // Unknown child elements are kept here on read and emitted again on write, so they
            // survive a round trip.
            get; set;
        }
    }
}
