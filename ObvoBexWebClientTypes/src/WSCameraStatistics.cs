/*
 * Carries camera read statistics: a request names a query ID, a time range, sites and a grouping,
 * and the reply holds per-site results. Each result has per-camera totals and time-slot data
 * points. OptIn serialization leaves out members without JsonProperty, such as Reads, Description,
 * Total, CameraCount and Checked, so they exist only in memory. Site totals are summed from the
 * camera totals on every read rather than stored.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSCameraStatisticsRequest
    {
        /// <summary>
        /// QueryID has no default, so it must be set before serializing, because Required.Always
        /// rejects null when writing.
        /// </summary>
        [JsonProperty(PropertyName = "QueryID", Required = Required.Always)]
        public string QueryID { get; set; }
        [JsonProperty(PropertyName = "Start", Required = Required.Default)]
        public DateTime Start { get; set; }
        [JsonProperty(PropertyName = "End", Required = Required.Default)]
        public DateTime End { get; set; }
        [JsonProperty(PropertyName = "SiteGUIDs", Required = Required.Always)]
        public List<string> SiteGUIDs { get; set; }
        [JsonProperty(PropertyName = "GroupBy", Required = Required.Always)]
        public string GroupBy { get; set; }

        public WSCameraStatisticsRequest()
        {
            Start = WSDefaults.UNSET_DATETIME;
            End = WSDefaults.UNSET_DATETIME;
            SiteGUIDs = new List<string>();
            GroupBy = "hour";
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSCameraStatDataPoint
    {
        [JsonProperty(PropertyName = "Slot", Required = Required.Always)]
        public int Slot { get; set; }
        [JsonProperty(PropertyName = "Value", Required = Required.Always)]
        public int Value { get; set; }

        /// <summary>
        /// Slot packs a two-digit year, month, day and hour as YYMMDDHH. For example, Slot 12031514
        /// gives hour 14, day 15, month 3 and year 2000 + 12 = 2012, formatted with "dd MMM yyyy",
        /// where the month name follows the current culture. A zero or out-of-range month, day or
        /// hour makes the DateTime constructor throw, and years can only fall between 2000 and
        /// 2099.
        /// </summary>
        public string GetSlotDailyFormatString()
        {
            int Hour  = (Slot % 100);
            int Day   = ((Slot / 100) % 100);
            int Month = ((Slot / 10000) % 100);
            int Year  = ((Slot / 1000000) % 100) + 2000;
            var Dt = new DateTime(Year, Month, Day, Hour, 0, 0);
            return Dt.ToString("dd MMM yyyy");
        }

        /// <summary>
        /// Uses the same decoding as the daily form but keeps the hour, so 12031514 ends in
        /// "14:00".
        /// </summary>
        public string GetSlotHourlyFormatString()
        {
            int Hour = (Slot % 100);
            int Day = ((Slot / 100) % 100);
            int Month = ((Slot / 10000) % 100);
            int Year = ((Slot / 1000000) % 100) + 2000;
            var Dt = new DateTime(Year, Month, Day, Hour, 0, 0);
            return Dt.ToString("dd MMM yyyy HH:mm");
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSCameraStatistics
    {
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "Data", Required = Required.Always)]
        public List<WSCameraStatDataPoint> Data { get; set; }
        [JsonProperty(PropertyName = "Total", Required = Required.Always)]
        public int Total { get; set; }
        [JsonProperty(PropertyName = "LastReadTime", Required = Required.Default)]
        public DateTime LastReadTime { get; set; }
        /// <summary>
        /// Gives the plain total with no digit grouping, unlike the site-level Reads.
        /// </summary>
        public string Reads
        {
            get
            {
                return Total.ToString();
            }
        }
        public bool Checked { get; set; }

        public WSCameraStatistics()
        {
            Data = new List<WSCameraStatDataPoint>();
            Checked = false;
            LastReadTime = WSDefaults.UNSET_DATETIME;
        }
        /// <summary>
        /// Returns Name, just as the site-level Description does.
        /// </summary>
        public string Description {
            get
            {
                return Name;
            }
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSSiteCameraStatisticsResult
    {
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "SiteGUID", Required = Required.Always)]
        public string SiteGUID { get; set; }
        [JsonProperty(PropertyName = "CameraStats", Required = Required.Always)]
        public List<WSCameraStatistics> CameraStats { get; set; }
        public string Description {
            get
            {
                return Name;
            }
        }
        /// <summary>
        /// Sums the cameras' totals each time it is read and formats the sum with digit grouping,
        /// so 1234567 reads as "1,234,567" in a culture that uses commas.
        /// </summary>
        public string Reads
        {
            get
            {
                int Total = 0;
                // CameraStats is Required.Always, so after deserialization this loop always has a
                // list to walk.
                foreach(WSCameraStatistics camera in this.CameraStats)
                    Total += camera.Total;

                return Total.ToString("#,##0");
            }
        }
        public int Total
        {
            get
            {
                int Total = 0;
                foreach (WSCameraStatistics camera in this.CameraStats)
                    Total += camera.Total;

                return Total;
            }
        }
        public int CameraCount
        {
            get
            {
                return this.CameraStats.Count;
            }
        }
        /// <summary>
        /// Unlike the camera-level Checked, this is nullable and can also hold null; it starts as
        /// false.
        /// </summary>
        public bool? Checked { get; set; }

        public WSSiteCameraStatisticsResult()
        {
            CameraStats = new List<WSCameraStatistics>();
            Checked = false;
        }
    }
}
