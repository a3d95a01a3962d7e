/*
 * Carries per-camera read statistics and audit record queries as JSON. A CameraStatisticsRequest
 * names sites, a time range and a grouping; the result types nest as
 * CameraStatisticsForSitesResult, then one SiteCameraStatisticsResult per site, then one
 * CameraStatistics per camera, each holding a series of CameraStatDataPoint slots.
 * AuditObjectRequest and AuditObjectResults do the same for audit records, and each AuditRecord
 * can decode its stored JSON into a typed audit object. Properties without JsonProperty, such as
 * Checked, Reads and Description, are not serialized.
 */
using LPRCommon.CentralDatabase.Database;
using LPRCommon.Utility.ErrorHandler;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// Request per-camera statistics
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraStatisticsRequest
    {
        [JsonProperty(PropertyName = "queryid", Required = Required.Always)]
        public string QueryID { get; set; }
        [JsonProperty(PropertyName = "start", Required = Required.Default)]
        public DateTime Start { get; set; }

        [JsonProperty(PropertyName = "end", Required = Required.Default)]
        public DateTime End { get; set; }

        [JsonProperty(PropertyName = "siteguids", Required = Required.Always)]
        public List<String> SiteGUIDs { get; set; }

        [JsonProperty(PropertyName = "groupby", Required = Required.Always)]
        public string GroupBy { get; set; }

        /// <summary>
        /// MinValue and MaxValue span the whole DateTime range unless the caller narrows it;
        /// grouping defaults to "hour".
        /// </summary>
        public CameraStatisticsRequest()
        {
            Start = DateTime.MinValue;
            End = DateTime.MaxValue;
            SiteGUIDs = new List<string>();
            GroupBy = "hour";
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class CameraStatDataPoint
    {
        /// <summary>
        /// Slot encodes a time as decimal digit pairs, which the methods below read as year after
        /// 2000, month, day and hour, from the highest pair down to the lowest.
        /// </summary>
        [JsonProperty(PropertyName = "slot", Required = Required.Always)]
        public int Slot { get; set; }
        [JsonProperty(PropertyName = "value", Required = Required.Always)]
        public int Value { get; set; }

        /// <summary>
        /// This converts a datetime integer slot into time format.
        /// </summary>
        public string GetSlotDailyFormatString()
        {
            // Splits the slot with division and % 100: the lowest two digits give the hour, the
            // next two the day, the next two the month and the next two the year offset from 2000,
            // and any higher digits are dropped. Pairs that do not form a valid date make the
            // DateTime constructor throw ArgumentOutOfRangeException; slot 0, for example, yields
            // month 0. Only the day, month name and year appear in the result.
            int hour, day, month, year;
            hour = Slot % 100;
            day = (Slot / 100) % 100;
            month = (Slot / 10000) % 100;
            year = ((Slot / 1000000) % 100) + 2000;
            DateTime d = new DateTime(year, month, day, hour, 0, 0);
            return d.ToString("dd MMM yyyy");
        }

        /// <summary>
        /// Uses the same decoding as GetSlotDailyFormatString and shows the hour as well; the
        /// minutes always read 00 because the decoded time has none.
        /// </summary>
        public string GetSlotHourlyFormatString()
        {
            int hour, day, month, year;
            hour = Slot % 100;
            day = (Slot / 100) % 100;
            month = (Slot / 10000) % 100;
            year = ((Slot / 1000000) % 100) + 2000;
            DateTime d = new DateTime(year, month, day, hour, 0, 0);
            return d.ToString("dd MMM yyyy HH:mm");
        }
    }


    [JsonObject(MemberSerialization.OptIn)]
    public class CameraStatistics
    {
        [JsonProperty(PropertyName = "id", Required = Required.Always)]
        public int ID { get; set; }

        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "data", Required = Required.Always)]

        public List<CameraStatDataPoint> Data { get; set; }

        [JsonProperty(PropertyName = "total", Required = Required.Always)]
        public int Total { get; set; }

        /// <summary>
        /// Total as plain digits with no group separators, unlike the site-level Reads; it is not
        /// serialized.
        /// </summary>
        public string Reads
        {
            get
            {
                return Total.ToString();
            }
        }

        [JsonProperty(PropertyName = "lastreadtime", Required = Required.Default)]
        public DateTime LastReadTime { get; set; }

        /// <summary>
        /// Has no JsonProperty, so under opt-in serialization it is neither sent nor read, and it
        /// starts false on both new and deserialized instances.
        /// </summary>
        public bool Checked { get; set; }

        public CameraStatistics()
        {
            Data = new List<CameraStatDataPoint>();
            Checked = false;
        }


        /// <summary>
        /// This is here for external things that use this information.
        /// </summary>
        public string Description
        {
            get
            {
                return Name;
            }
        }
    }

    /// <summary>
    /// This is the results of collecting camera statistics for a single site.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SiteCameraStatisticsResult
    {
        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "siteguid", Required = Required.Always)]
        public string SiteGUID { get; set; }

        /// <summary>
        /// Reads, Total and CameraCount below are all computed from this list each time they are
        /// read.
        /// </summary>
        [JsonProperty(PropertyName = "camerastats", Required = Required.Always)]
        public List<CameraStatistics> CameraStats { get; set; }

        public string Description
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Returns the total number of reads for this site.
        /// </summary>
        public string Reads
        {
            get
            {
                // Sums every camera's Total and formats it with group separators, so 1234567 reads
                // as 1,234,567 under a culture that uses commas; a sum of 0 gives an empty string,
                // because the # placeholders show no digits for zero.
                int total = 0;
                foreach (CameraStatistics c in CameraStats) total += c.Total;
                return total.ToString("#,###");
            }
        }

        public int Total
        {
            get
            {
                int total = 0;
                foreach (CameraStatistics c in CameraStats) total += c.Total;
                return total;
            }
        }

        public int CameraCount
        {
            get
            {
                return CameraStats.Count;
            }
        }

        /// <summary>
        /// Nullable and not serialized; the constructor sets it to false, so null can only come
        /// from a later assignment.
        /// </summary>
        public bool? Checked { get; set; }

        public SiteCameraStatisticsResult()
        {
            CameraStats = new List<CameraStatistics>();
            Checked = false;
        }
    }


    /// <summary>
    /// This holds the camera statistics results for a list of sites.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraStatisticsForSitesResult
    {
        [JsonProperty(PropertyName = "queryid", Required = Required.Always)]
        public string QueryID { get; set; }
        /// <summary>
        /// If the key is absent, the empty list from the constructor remains; an explicit null in
        /// the JSON replaces it.
        /// </summary>
        [JsonProperty(PropertyName = "sites", Required = Required.Default)]
        public List<SiteCameraStatisticsResult> Sites { get; set; }

        public CameraStatisticsForSitesResult()
        {
            Sites = new List<SiteCameraStatisticsResult>();
        }
    }

    /// <summary>
    /// Request for audit records.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditObjectRequest
    {
        /// <summary>
        /// The type of the queried object.
        /// </summary>
        public enum QueryTypeEnum
        {
            /// <summary>
            /// Each value's Abbreviation attribute holds a sentence describing the query rather
            /// than a short code.
            /// </summary>
            [Abbreviation("Query the list of all sessions.")]
            Session,
            [Abbreviation("Query the list of audit objects for a session.")]
            AuditObject,
            [Abbreviation("Query the list of user sessions.")]
            UserSession,
            [Abbreviation("Query the list of site sessions.")]
            SiteSession
        }

        [JsonProperty(PropertyName = "queryid", Required = Required.Always)]
        public string QueryID { get; set; }
        [JsonProperty(PropertyName = "start", Required = Required.Default)]
        public DateTime Start { get; set; }
        [JsonProperty(PropertyName = "end", Required = Required.Default)]
        public DateTime End { get; set; }
        [JsonProperty(PropertyName = "querytype", Required = Required.Always)]
        public QueryTypeEnum QueryType { get; set; }

        [JsonProperty(PropertyName = "querysessionid", Required = Required.Default)]
        public long QuerySessionID { get; set; }
        [JsonProperty(PropertyName = "queryuserid", Required = Required.Default)]
        public long QueryUserID { get; set; }

        /// <summary>
        /// MinValue and MaxValue span the whole DateTime range, and both the session id and the
        /// user id start at -1 rather than 0.
        /// </summary>
        public AuditObjectRequest()
        {
            Start = DateTime.MinValue;
            End = DateTime.MaxValue;
            QueryUserID = -1;
            QuerySessionID = -1;
        }
    }

    /// <summary>
    /// This is a general description of an audit event. The means of storing
    /// is very generic whilst there is much verification done by the server.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditRecord
    {
        /// <summary>
        /// The only required key of an audit record, and unlike the other keys its name is
        /// capitalised.
        /// </summary>
        [JsonProperty(PropertyName = "SessionID", Required = Required.Always)]
        public Int64 SessionID { get; set; }
        [JsonProperty(PropertyName = "userid", Required = Required.Default)]
        public int UserID { get; set; }
        [JsonProperty(PropertyName = "username", Required = Required.Default)]
        public String UserName { get; set; }

        [JsonProperty(PropertyName = "sitename", Required = Required.Default)]
        public String SiteName { get; set; }

        [JsonProperty(PropertyName = "sitetoken", Required = Required.Default)]
        public String SiteToken { get; set; }

        [JsonProperty(PropertyName = "recordtime", Required = Required.Default)]
        public DateTime RecordTime { get; set; }

        [JsonProperty(PropertyName = "auditobjecttype", Required = Required.Default)]
        public String AuditObjectType { get; set; }

        /// <summary>
        /// Holds the audit object as JSON text; AuditObjectType names its .NET type, and
        /// GetAuditObject uses the two together to rebuild the object.
        /// </summary>
        [JsonProperty(PropertyName = "auditobjectjson", Required = Required.Default)]
        public String AuditObjectJson { get; set; }

        /// <summary>
        /// Optionally decode the audit object for the given type.
        /// </summary>
        /// <returns></returns>
        public AuditBase GetAuditObject()
        {
            AuditBase result = null;
            try
            {
                // Type.ToString gives the full type name with its namespace, so AuditObjectType
                // must hold exactly that string; any other name leaves the result null.
                if (AuditObjectType == typeof(AuditNetworkAction).ToString())
                {
                    result = JsonConvert.DeserializeObject<AuditNetworkAction>(AuditObjectJson);
                }
                else if (AuditObjectType == typeof(AuditDatabaseAction).ToString())
                {
                    result = JsonConvert.DeserializeObject<AuditDatabaseAction>(AuditObjectJson);
                }
            }
            catch(Exception ex)
            {
                // A decoding failure is logged with the raw JSON attached and is not rethrown, so
                // callers see only a null result.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode AuditObject JSON object:" + ex.Message,
                    ex, AuditObjectJson);
                //Discard the error.
            }
            return result;
        }
    }

    /// <summary>
    /// This holds the audit records returned for a query.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditObjectResults
    {
        [JsonProperty(PropertyName = "queryid", Required = Required.Always)]
        public string QueryID { get; set; }
        /// <summary>
        /// If the key is absent, the constructor's empty list remains; an explicit null in the JSON
        /// replaces it.
        /// </summary>
        [JsonProperty(PropertyName = "records", Required = Required.Default)]
        public List<AuditRecord> Records { get; set; }

        public AuditObjectResults()
        {
            Records = new List<AuditRecord>();
        }
    }
}
