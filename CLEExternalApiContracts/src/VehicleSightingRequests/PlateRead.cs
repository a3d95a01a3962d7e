/*
 * One vehicle sighting from a camera: when and in which lane it happened, the direction, the plate
 * text with its confidence or a flag that no plate was read, optional tag, classification and
 * vehicle details, speed, and a location. Members are nullable and dropped from the XML when null,
 * and unlike the other records here, the vendor part is a typed ManufacturerSpecificForPlateRead
 * rather than a raw XmlElement. Implementing IExtensibleDataObject lets unknown elements pass
 * through a deserialize and reserialize.
 */
using CLE.External.Api.Contracts.CommonTypes;
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    /// PlateRead entity.
    [DataContract(Name = "PlateRead", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public class PlateRead : IExtensibleDataObject {
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public ulong? InstanceID { get; set; }
        /// DateTime type.

        [DataMember(Order = 2, EmitDefaultValue = false)]
        public DateTime? TimeStamp { get; set; }

        /// <summary>
        /// Signed, unlike the other numeric members, so a negative error value fits.
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public int? TimeStampError { get; set; }

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public uint? LaneID { get; set; }
        /// VehicleDirection enum type.

        [DataMember(Order = 5, EmitDefaultValue = false)]
        public VehicleDirection? VehicleDirection { get; set; }

        /// <summary>
        /// A false value is still written; only null is omitted.
        /// </summary>
        [DataMember(Order = 6, EmitDefaultValue = false)]
        public bool? PlateNotRead { get; set; }

        [DataMember(Order = 7, EmitDefaultValue = false)]
        public string VRN { get; set; }

        [DataMember(Order = 8, EmitDefaultValue = false)]
        public uint? VRNConfidence { get; set; }

        [DataMember(Order = 9, EmitDefaultValue = false)]
        public uint? Tag { get; set; }

        [DataMember(Order = 10, EmitDefaultValue = false)]
        public uint? TagConfidence { get; set; }

        [DataMember(Order = 11, EmitDefaultValue = false)]
        public uint? Classification { get; set; }

        [DataMember(Order = 12, EmitDefaultValue = false)]
        public string Country { get; set; }

        [DataMember(Order = 13, EmitDefaultValue = false)]
        public string Make { get; set; }

        [DataMember(Order = 14, EmitDefaultValue = false)]
        public string Model { get; set; }
        /// Colour enum type.

        [DataMember(Order = 15, EmitDefaultValue = false)]
        public Colour? Colour { get; set; }

        [DataMember(Order = 16, EmitDefaultValue = false)]
        public uint? Velocity { get; set; }

        [DataMember(Order = 17, EmitDefaultValue = false)]
        public uint? VelocityError { get; set; }
        /// XyType enum type.

        [DataMember(Order = 18, EmitDefaultValue = false)]
        public XyType? XYType { get; set; }

        /// <summary>
        /// Coordinates are strings, so their format, named by XYType, is not parsed or checked
        /// here.
        /// </summary>
        [DataMember(Order = 19, EmitDefaultValue = false)]
        public string XCoord { get; set; }

        [DataMember(Order = 20, EmitDefaultValue = false)]
        public string YCoord { get; set; }

        /// <summary>
        /// The Name is stated explicitly so the element stays ManufacturerSpecific whatever the
        /// property is called.
        /// </summary>
        [DataMember(Name = "ManufacturerSpecific", Order = 21, EmitDefaultValue = false)]
        public ManufacturerSpecificForPlateRead ManufacturerSpecific { get; set; }

        // IExtensibleDataObject implementation
        public ExtensionDataObject ExtensionData {
            // Filled by the serializer with elements this contract does not declare.
            get; set;
        }
    }
}
