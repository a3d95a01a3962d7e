/*
 * One text log entry from a camera, with its time, instance identifier and optional vendor XML;
 * null members are omitted.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    /// Log entity.
    [DataContract(Name = "Log", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public class Log {
        /// DateTime type.
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public DateTime? TimeStamp { get; set; }

        /// <summary>
        /// Order 2 here, whereas Image and PlateRead put InstanceID first.
        /// </summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public ulong? InstanceID { get; set; }

        /// <summary>
        /// Free text; no length or content limit is applied here.
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string LogMessage { get; set; }
        /// XmlElement type.

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public XmlElement ManufacturerSpecific { get; set; }



    }
}
