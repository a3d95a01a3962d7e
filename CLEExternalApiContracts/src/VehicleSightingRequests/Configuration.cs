/*
 * Carries a camera's reporting settings as a data contract in the ANPR schema namespace: which
 * kinds of record to send, how often, and the host and clock it runs with. Every member is
 * nullable and marked EmitDefaultValue = false, so a member left null is omitted from the XML and
 * a message may carry any subset of settings. The serializer writes elements in the Order values 1
 * to 25, so inserting or renumbering a member changes the element sequence on the wire.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    /// Configuration entity.
    [DataContract(Name = "Configuration", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public class Configuration {
        /// <summary>
        /// Host identifier kept as free text; no format is checked here.
        /// </summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string HostName { get; set; }

        /// <summary>
        /// Only null is suppressed: for a bool? the default is null, so an explicit false is still
        /// written as an element, unlike a plain bool with EmitDefaultValue = false.
        /// </summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public bool? SendVRNs { get; set; }

        [DataMember(Order = 3, EmitDefaultValue = false)]
        public bool? SendTags { get; set; }

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public bool? SendPlatePatches { get; set; }

        [DataMember(Order = 5, EmitDefaultValue = false)]
        public bool? SendANPRImages { get; set; }

        [DataMember(Order = 6, EmitDefaultValue = false)]
        public bool? SendOverviewImages { get; set; }

        [DataMember(Order = 7, EmitDefaultValue = false)]
        public bool? SendPlatesNotRead { get; set; }

        [DataMember(Order = 8, EmitDefaultValue = false)]
        public bool? SendANPRDiagnostics { get; set; }

        [DataMember(Order = 9, EmitDefaultValue = false)]
        public bool? SendMachineDiagnostics { get; set; }

        [DataMember(Order = 10, EmitDefaultValue = false)]
        public bool? SendIncrementalLog { get; set; }

        [DataMember(Order = 11, EmitDefaultValue = false)]
        public bool? SendPeriodicContextImage { get; set; }

        /// <summary>
        /// The flag and the offset value are separate members (Order 12 and 17); nothing in this
        /// type ties one to the other.
        /// </summary>
        [DataMember(Order = 12, EmitDefaultValue = false)]
        public bool? UseReportingOffset { get; set; }

        [DataMember(Order = 13, EmitDefaultValue = false)]
        public bool? SendHeartbeat { get; set; }

        [DataMember(Order = 14, EmitDefaultValue = false)]
        public bool? StreamPlates { get; set; }

        /// <summary>
        /// Intervals and counts are unsigned, so negative values cannot be represented; their units
        /// are not set by this type.
        /// </summary>
        [DataMember(Order = 15, EmitDefaultValue = false)]
        public uint? HeartbeatInterval { get; set; }

        [DataMember(Order = 16, EmitDefaultValue = false)]
        public uint? PlateSendInterval { get; set; }

        [DataMember(Order = 17, EmitDefaultValue = false)]
        public uint? ReportingOffset { get; set; }

        [DataMember(Order = 18, EmitDefaultValue = false)]
        public uint? ANPRDiagsSendInterval { get; set; }

        [DataMember(Order = 19, EmitDefaultValue = false)]
        public uint? MachineDiagsSendInterval { get; set; }

        [DataMember(Order = 20, EmitDefaultValue = false)]
        public uint? IncrementalLogInterval { get; set; }

        [DataMember(Order = 21, EmitDefaultValue = false)]
        public uint? ContextImagePeriod { get; set; }

        [DataMember(Order = 22, EmitDefaultValue = false)]
        public uint? MaxPlatesToSend { get; set; }

        [DataMember(Order = 23, EmitDefaultValue = false)]
        public uint? MinANPRDiagnosticSamples { get; set; }
        /// DateTime type.

        [DataMember(Order = 24, EmitDefaultValue = false)]
        public DateTime? CurrentDateTime { get; set; }
        /// XmlElement type.

        [DataMember(Order = 25, EmitDefaultValue = false)]
        public XmlElement ManufacturerSpecific { get; set; }



    }
}
