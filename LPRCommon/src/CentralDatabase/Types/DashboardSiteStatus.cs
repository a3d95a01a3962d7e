/*
 * Holds one site's dashboard snapshot, its connection details plus a list of camera snapshots, and
 * rolls the cameras up into site-level values. Read counts, the mapped flag, health and colour are
 * computed from CameraStatus on each access. Health and colour follow the camera that has gone
 * longest without a read. Update merges a newer snapshot for the same GUID, refreshing matching
 * cameras by ID and appending unknown ones. All of these loop over CameraStatus, so it must not be
 * null.
 */
using LPRCommon.CentralDatabase.Database;
using System;
using System.Drawing;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// GUID, name, connected and address must be present and non-null in JSON; the other fields are
    /// optional and keep their constructor defaults when absent.
    /// </summary>
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class DashboardSiteStatus
    {
        [JsonProperty("guid", Required = Required.Always)]
        public string GUID { get; set; }
        [JsonProperty("name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty("connected", Required = Required.Always)]
        public bool Connected { get; set; }
        [JsonProperty("address", Required = Required.Always)]
        public string Address { get; set; }
        [JsonProperty("camerastatus", Required = Required.Default)]
        public List<DashboardCameraStatus> CameraStatus { get; set; }
        [JsonProperty("lastdisconnectiontime", Required = Required.Default)]
        public DateTime LastDisconnectionTime { get; set; }
        [JsonProperty("connecttime", Required = Required.Default)]
        public DateTime ConnectTime { get; set; }
        [JsonProperty("sitestatus", Required = Required.Default)]
        public LPRCommon.CentralDatabase.Types.SiteStatus SiteStatus { get; set; }
        [JsonProperty("status", Required = Required.Default)]
        public string Status { get; set; }


        /// <summary>
        /// Unlike the camera enum there is no unknown value, so a site always falls into one of the
        /// four time bands.
        /// </summary>
        public enum HealthStatus { ok, warning, error, critical };
        public static Color DefaultColor = Color.White;


        public bool? Mapped
        {
            get
            {
                // Camera Mapped values are never null, so each camera counts as either mapped or
                // unmapped. All mapped gives true, while all unmapped or no cameras gives false. A
                // mix, such as two mapped and one unmapped, gives null.
                int m = 0;
                int um = 0;
                foreach (DashboardCameraStatus camStatus in this.CameraStatus)
                {
                    if (camStatus.Mapped == true)
                        m++;
                    if (camStatus.Mapped == false)
                        um++;
                }
                if ((m == 0) && (um > 0))
                    return false;
                if ((m > 0) && (um == 0))
                    return true;

                if ((m == 0) && (um == 0))
                    return false;
                return null;
            }
            set
            {
                // A true or false value is pushed to every camera.
                if (value.HasValue)
                {
                    foreach (DashboardCameraStatus camStatus in this.CameraStatus)
                    {
                        camStatus.Mapped = value;
                    }
                }
                else
                {
                    // Null changes anything only when every camera is mapped, in which case all of
                    // them become unmapped; a mixed or unmapped site is left as it is.
                    if (Mapped == true)
                        Mapped = false;
                }
            }
        }


        public string FullName
        {
            get
            {
                return this.Name;
            }
        }
        public int Reads
        {
            get
            {
                // Sums the current-hour counts only, not the daily ones.
                int reads = 0;
                foreach (DashboardCameraStatus camStatus in this.CameraStatus)
                {
                    reads += camStatus.ReadsForCurrentHour;
                }
                return reads;
            }
        }

        public string StatusString
        {
            get
            {
                if (this.Connected == false)
                    return "Disconnected";
                else
                    return "Connected";
            }
        }

        #region Construction

        public int MaxTimeSinceLastRead()
        {
            // Starting from zero means an empty camera list yields 0 seconds, and so ok health and
            // the default colour.
            int max = 0;
            foreach (DashboardCameraStatus camStatus in this.CameraStatus)
            {
                TimeSpan ts = DateTime.Now.Subtract(camStatus.LastReadTime);
                int seconds = (int)Math.Min(ts.TotalSeconds, int.MaxValue);
                max = (max > seconds) ? max: seconds;
            }
            return max;
        }

        public DashboardSiteStatus()
        {
            // CameraStatus starts empty so the roll-ups and Update can loop over it straight away.
            this.CameraStatus = new List<DashboardCameraStatus>();
            LastDisconnectionTime = DateTime.MinValue;
            ConnectTime = DateTime.MinValue;
        }

        public void Update(DashboardSiteStatus status)
        {
            // A snapshot with a different GUID is ignored entirely.
            if (this.GUID == status.GUID)
            {
                this.Name = status.Name;
                this.Connected = status.Connected;
                this.Address = status.Address;
                this.LastDisconnectionTime = status.LastDisconnectionTime;
                this.ConnectTime = status.ConnectTime;
                this.SiteStatus = status.SiteStatus;
                this.Status = status.Status;

                // Cameras are matched by ID; those missing from the incoming snapshot are kept,
                // never removed.
                foreach (DashboardCameraStatus s in status.CameraStatus)
                {
                    bool found = false;
                    foreach (DashboardCameraStatus d in this.CameraStatus)
                    {
                        if (d.ID == s.ID)
                        {
                            found = true;
                            d.Update(s);
                            break;
                        }
                    }
                    // Add new camera status if not already in dashboard.
                    if (!found)
                    {
                        // The incoming object itself is stored, so it is shared with the source
                        // snapshot rather than copied.
                        this.CameraStatus.Add(s);
                    }

                }
            }
        }

        /// <summary>
        /// Uses the same 600, 1200 and 4800 second bands as a single camera, applied to the oldest
        /// read across the site.
        /// </summary>
        public HealthStatus GetHealthStatus()
        {
            int seconds = MaxTimeSinceLastRead();
            if (seconds < 600)
            {
                return HealthStatus.ok;
            }
            else if (seconds < 2 * 600)
            {
                return HealthStatus.warning;
            }
            else if (seconds < 8 * 600)
            {
                return HealthStatus.error;
            }
            return HealthStatus.critical;
        }

        /// <summary>
        /// Example: cameras last read 5 and 30 minutes ago give a maximum of 1800 s, so the site
        /// shows Goldenrod.
        /// </summary>
        public Color GetHighlightColor()
        {
            int seconds = MaxTimeSinceLastRead();
            if (seconds < 600)
            {
                return DefaultColor;
            }
            else if (seconds < 20 * 60)
            {
                return Color.Wheat;
            }
            else if (seconds < 80 * 60)
            {
                return Color.Goldenrod;
            }
            return Color.Tomato;
        }
        #endregion


    }
}
