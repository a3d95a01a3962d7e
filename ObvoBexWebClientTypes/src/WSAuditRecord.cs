/*
 * One audit entry as returned by the server: the session and user behind an action, the site, when
 * it was recorded, and the audited object as a type name plus its JSON text. SessionID must be
 * present when read; every other member is optional.
 */
using Newtonsoft.Json;
using System;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSAuditRecord
    {
        [JsonProperty(PropertyName = "SessionID", Required = Required.Always)]
        public Int64 SessionID { get; set; }

        [JsonProperty(PropertyName = "UserID", Required = Required.Default)]
        public Int32 UserID { get; set; }

        [JsonProperty(PropertyName = "UserName", Required = Required.Default)]
        public String UserName { get; set; }

        [JsonProperty(PropertyName = "SiteName", Required = Required.Default)]
        public String SiteName { get; set; }

        [JsonProperty(PropertyName = "SiteToken", Required = Required.Default)]
        public String SiteToken { get; set; }

        [JsonProperty(PropertyName = "RecordTime", Required = Required.Default)]
        public DateTime RecordTime { get; set; }

        [JsonProperty(PropertyName = "AuditObjectType", Required = Required.Default)]
        public String AuditObjectType { get; set; }

        /// <summary>
        /// Kept as a plain string, so its JSON contents are not parsed here.
        /// </summary>
        [JsonProperty(PropertyName = "AuditObjectJson", Required = Required.Default)]
        public String AuditObjectJson { get; set; }

        public WSAuditRecord()
        {
            RecordTime = WSDefaults.UNSET_DATETIME;
        }
    }
}
