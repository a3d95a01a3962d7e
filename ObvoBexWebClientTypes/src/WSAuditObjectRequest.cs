/*
 * Describes an audit query sent to the server: a QueryID, a Start/End window, a QueryType choosing
 * which criteria apply, and session or user IDs. Because of OptIn, only members marked
 * JsonProperty are written. The constructor marks every optional criterion as unset, so a caller
 * fills in QueryType plus the one ID it needs.
 */
using Newtonsoft.Json;
using System;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSAuditObjectRequest
    {
        [JsonProperty(PropertyName = "QueryID", Required = Required.Always)]
        public String QueryID { get; set; }

        [JsonProperty(PropertyName = "Start", Required = Required.Default)]
        public DateTime Start { get; set; }

        [JsonProperty(PropertyName = "End", Required = Required.Default)]
        public DateTime End { get; set; }

        /// <summary>
        /// Query type should be one for the following which is used to define the search criteria in the following.
        /// </summary>
        public enum QueryTypeEnum
        {
            /// <summary>
            /// The QuerySessionID is to be used as the search criteria over the range specified by Start and End times. Result should contain all audit records for the specified Session ID.
            /// </summary>
            Session,

            /// <summary>
            /// The QueryID, is to be used as the search criteria over the range specified by Start and End times. Result should contain all audit records for the specified QueryID.
            /// </summary>
            AuditObject,

            /// <summary>
            /// The QueryUserID, is to be used as the search criteria over the range specified by Start and End times. Result should contain all audit records for the sessions associated with the specified QueryUserID.
            /// </summary>
            UserSession,

            /// <summary>
            /// The QuerySessionID is to be used as the search criteria over the range specified by Start and End times. Result should contain all of the sessions for the specified QuerySessionID.
            /// </summary>
            SiteSession
        }

        /// <summary>
        /// Newtonsoft writes enums as numbers by default, so Session is 0, AuditObject 1,
        /// UserSession 2 and SiteSession 3; reordering the enum changes what the server receives.
        /// </summary>
        [JsonProperty(PropertyName = "QueryType", Required = Required.Always)]
        public QueryTypeEnum QueryType { get; set; }

        [JsonProperty(PropertyName = "QuerySessionID", Required = Required.Default)]
        public Int64 QuerySessionID { get; set; }

        [JsonProperty(PropertyName = "QueryUserID", Required = Required.Default)]
        public Int64 QueryUserID { get; set; }

        public WSAuditObjectRequest()
        {
            // Both times start at the WSDefaults unset marker rather than DateTime.MinValue.
            Start = WSDefaults.UNSET_DATETIME;
            End = WSDefaults.UNSET_DATETIME;
            // -1 marks an ID as not given; QueryID stays null, and because it is Required.Always,
            // serializing before it is set throws.
            QueryUserID = -1;
            QuerySessionID = -1;
        }
    }
}
