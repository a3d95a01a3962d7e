/*
 * Says whether a MachineDiagnostic is routine or sets or clears a warning or fault alarm.
 */
using System.Xml.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    public enum DiagnosticType {

        routineDiagnostic,

        alarmWarningSet,

        alarmWarningClear,

        alarmFaultSet,

        alarmFaultClear,
    }
}
