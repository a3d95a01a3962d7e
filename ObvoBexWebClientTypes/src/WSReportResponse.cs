/*
 * Describes the answer about a report, keyed by the same GUID and ReportType as the
 * WSReportRequest it answers, with audit search results attached for that report type. Neither
 * constructor creates AuditSearchReportResults, so readers must check it for null before use. The
 * second constructor is how a response is tied to its request.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ObvoBex.WebClient.Types
{
    /// <summary>
    /// Defines the response sent when reports are queried.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSReportResponse
    {
        /// <summary>
        /// Defines the GUID that is associated with the report this can range between the following,
        /// Guid.Empty : Then a new report should be created.
        /// ^Guid.Empty : Guid points to the report that is within the server, then you can request a status for the report. If the report is complete, you can then retrieve the report result.
        /// </summary>
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public Guid GUID { get; set; }

        /// <summary>
        /// Defines the request type that was used.
        /// </summary>
        [JsonProperty(PropertyName = "ReportType", Required = Required.Always)]
        public WSReportRequest.ReportTypeEnum ReportType { get; set; }

        /// <summary>
        /// Defines the results associated with the Audit Search.
        /// </summary>
        [JsonProperty(PropertyName = "AuditSearchReportResults", Required = Required.Default)]
        public WSAuditSearchReportResponse AuditSearchReportResults { get; set; }

        /// <summary>
        /// Default constructor that creates the response with an Unknown request type and null GUID.
        /// </summary>
        public WSReportResponse()
        {
            // Set explicitly so an unfilled response is recognisable by an empty GUID and the
            // Unknown type.
            GUID = Guid.Empty;
            ReportType = WSReportRequest.ReportTypeEnum.Unknown;
        }

        /// <summary>
        /// Constructure that takes the report request objet as a parameter and creates the response from it.
        /// </summary>
        /// <param name="request">Defines the WSReportRequest that this response is created for.</param>
        public WSReportResponse(WSReportRequest request)
        {
            // Copies the type and GUID from the request; a null request throws
            // NullReferenceException here, and the results block is left null.
            ReportType = request.ReportType;
            GUID = request.GUID;
        }
    }
}
