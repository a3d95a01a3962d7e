/*
 * Reports a camera's hardware and communications health: temperatures, currents, illuminator use,
 * hardware error counts, link lag and retries, clock sync and supply voltage, tagged with a
 * DiagnosticType and a TamperAlarm state. Every member is nullable with EmitDefaultValue = false,
 * so a routine report and an alarm report can each fill only the fields they have, and nulls are
 * left out of the XML. Element order on the wire follows the Order values 1 to 23.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    /// MachineDiagnostic entity.
    [DataContract(Name = "MachineDiagnostic", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public class MachineDiagnostic {
        /// DateTime type.
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public DateTime? TimeStamp { get; set; }
        /// DiagnosticType enum type.

        [DataMember(Order = 2, EmitDefaultValue = false)]
        public DiagnosticType? DiagnosticType { get; set; }

        /// <summary>
        /// Temperatures are signed int? so values below zero can be sent, while currents and usage
        /// are uint?.
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public int? MeanCPUTemp { get; set; }

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public uint? MeanTotalCurrent { get; set; }

        [DataMember(Order = 5, EmitDefaultValue = false)]
        public int? MeanIlluminatorTemp { get; set; }

        [DataMember(Order = 6, EmitDefaultValue = false)]
        public uint? MeanIlluminatorCurrent { get; set; }

        [DataMember(Order = 7, EmitDefaultValue = false)]
        public uint? IlluminatorUsage { get; set; }

        [DataMember(Order = 8, EmitDefaultValue = false)]
        public int? MeanIlluminatorOutput { get; set; }
        /// DateTime type.

        [DataMember(Order = 9, EmitDefaultValue = false)]
        public DateTime? LastResetTime { get; set; }

        /// <summary>
        /// Counters are unsigned; a count of 0 is still written, since only null is omitted.
        /// </summary>
        [DataMember(Order = 10, EmitDefaultValue = false)]
        public uint? NoOfHardwareErrors { get; set; }

        [DataMember(Order = 11, EmitDefaultValue = false)]
        public int? MeanSignalStrength { get; set; }

        /// <summary>
        /// Same string member as Configuration.HostName; nothing here checks that the two match.
        /// </summary>
        [DataMember(Order = 12, EmitDefaultValue = false)]
        public string HostName { get; set; }

        [DataMember(Order = 13, EmitDefaultValue = false)]
        public uint? MeanCommsLag { get; set; }

        [DataMember(Order = 14, EmitDefaultValue = false)]
        public uint? WorstCommsLag { get; set; }

        [DataMember(Order = 15, EmitDefaultValue = false)]
        public uint? NoOfCommsResends { get; set; }

        [DataMember(Order = 16, EmitDefaultValue = false)]
        public uint? NoOfCommsFailures { get; set; }

        [DataMember(Order = 17, EmitDefaultValue = false)]
        public uint? NoOfCommsReconnects { get; set; }

        /// <summary>
        /// Sync differences are signed, so both positive and negative differences fit.
        /// </summary>
        [DataMember(Order = 18, EmitDefaultValue = false)]
        public int? MeanSyncDifference { get; set; }

        [DataMember(Order = 19, EmitDefaultValue = false)]
        public int? WorstSyncDifference { get; set; }
        /// DateTime type.

        [DataMember(Order = 20, EmitDefaultValue = false)]
        public DateTime? LastSyncTime { get; set; }

        /// <summary>
        /// Signed, like the temperature fields.
        /// </summary>
        [DataMember(Order = 21, EmitDefaultValue = false)]
        public int? SupplyVoltage { get; set; }
        /// TamperAlarm enum type.

        [DataMember(Order = 22, EmitDefaultValue = false)]
        public TamperAlarm? TamperAlarm { get; set; }
        /// XmlElement type.

        [DataMember(Order = 23, EmitDefaultValue = false)]
        public XmlElement ManufacturerSpecific { get; set; }



    }
}
