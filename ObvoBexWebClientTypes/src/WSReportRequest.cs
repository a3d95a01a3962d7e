/*
 * Requests a report from the server: a GUID identifying the report, a ReportType choosing which
 * parameter block applies, and the audit search parameters. The class has no OptIn attribute, so
 * every public property would be serialized; all three already carry JsonProperty.
 */
using Newtonsoft.Json;
using System;

namespace ObvoBex.WebClient.Types
{
    public class WSReportRequest
    {
        /// <summary>
        /// Defines the GUID that is associated with the report this can range between the following,
        /// Guid.Empty : Then a new report should be created.
        /// ^Guid.Empty : Guid points to the report that is within the server, then you can request a status for the report. If the report is complete, you can then retrieve the report result.
        /// </summary>
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public Guid GUID { get; set; }

        /// <summary>
        /// Defines the request type and thus which parameters will be used.
        /// </summary>
        public enum ReportTypeEnum
        {
            /// <summary>
            /// Request Type is unknown.
            /// </summary>
            Unknown,

            /// <summary>
            /// Report is an Audit Search Report which uses the AuditSearchReportParameters in order to run which is encapsulated with this object.
            /// </summary>
            AuditSearchReport
        }

        /// <summary>
        /// Written as a number by default: Unknown is 0 and AuditSearchReport is 1.
        /// </summary>
        [JsonProperty(PropertyName = "ReportType", Required = Required.Always)]
        public ReportTypeEnum ReportType { get; set; }

        [JsonProperty(PropertyName = "AuditSearchReportParameters", Required = Required.Default)]
        public WSAuditSearchReportRequest AuditSearchReportParameters { get; set; }

        public WSReportRequest()
        {
            // Every new request gets a fresh random GUID; ReportType stays Unknown and
            // AuditSearchReportParameters stays null until the caller sets them.
            GUID = Guid.NewGuid();
        }
    }
}
