/*
 * Describes one lane a camera watches: its identifier, number, direction type and usual direction
 * of travel, plus raw vendor XML. Null members are left out of the XML.
 */
using CLE.External.Api.Contracts.CommonTypes;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    /// Lane entity.
    [DataContract(Name = "Lane", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public class Lane {
        /// <summary>
        /// Image and PlateRead carry a LaneID of the same type.
        /// </summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public uint? LaneID { get; set; }

        [DataMember(Order = 2, EmitDefaultValue = false)]
        public uint? LaneNumber { get; set; }

        /// <summary>
        /// A bare number, unlike the enum member that follows.
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public uint? LaneDirectionTypeID { get; set; }
        /// NormalVehicleDirection enum type.

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public NormalVehicleDirection? NormalVehicleDirection { get; set; }
        /// XmlElement type.

        [DataMember(Order = 5, EmitDefaultValue = false)]
        public XmlElement ManufacturerSpecific { get; set; }



    }
}
