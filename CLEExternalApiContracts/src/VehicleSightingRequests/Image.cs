/*
 * Describes one image sent by a camera: when and in which lane it was taken, the plate it relates
 * to, its kind and encoding, and the picture bytes, which the serializer writes as base64 text.
 * All members are nullable and omitted from the XML when null.
 */
using CLE.External.Api.Contracts.CommonTypes;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    /// Image entity.
    [DataContract(Name = "Image", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public class Image {
        /// <summary>
        /// Same unsigned 64-bit identifier type that PlateRead and Log use.
        /// </summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public ulong? InstanceID { get; set; }
        /// DateTime type.

        [DataMember(Order = 2, EmitDefaultValue = false)]
        public DateTime? TimeStamp { get; set; }

        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string VRN { get; set; }

        /// <summary>
        /// Same type as Lane.LaneID.
        /// </summary>
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public uint? LaneID { get; set; }
        /// ImageType enum type.

        [DataMember(Order = 5, EmitDefaultValue = false)]
        public ImageType? ImageType { get; set; }
        /// ImageFormat enum type.

        [DataMember(Order = 6, EmitDefaultValue = false)]
        public ImageFormat? ImageFormat { get; set; }
        /// XmlElement type.

        [DataMember(Order = 7, EmitDefaultValue = false)]
        public XmlElement ManufacturerSpecific { get; set; }
        /// byte type.

        [DataMember(Order = 8, EmitDefaultValue = false)]
        public byte[] BinaryImage { get; set; }



    }
}
