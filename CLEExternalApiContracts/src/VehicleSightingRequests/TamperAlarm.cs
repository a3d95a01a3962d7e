/*
 * Tamper state in a MachineDiagnostic: normal or one of two alarms.
 */
using System.Xml.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    public enum TamperAlarm {

        normal,

        enclosureBreachAlarm,

        unauthorisedCommunicationAlarm,
    }
}
