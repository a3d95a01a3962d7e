/*
 * Holds one camera's dashboard snapshot as JSON and works out its health, highlight colour and
 * status text from the time since LastReadTime. That time is measured against the local clock on
 * every access. Only the attributed properties travel over JSON, while Mapped, FullName, Reads and
 * StatusString stay local. Update copies a newer snapshot in place when the IDs match. It leaves
 * the local Mapped flag alone, and every derived value is recomputed on each access rather than
 * stored.
 */
using LPRCommon.CentralDatabase.Database;
using System;
using System.Drawing;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// Opt-in serialization means only members marked JsonProperty are written or read. With
    /// Required.Always, Json.NET rejects a property that is missing or null, so Name must be set
    /// before serializing.
    /// </summary>
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class DashboardCameraStatus
    {
        [JsonProperty("ID", Required = Required.Always)]
        public int ID { get; set; }
        [JsonProperty("Name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty("LastReadTime", Required = Required.Always)]
        public DateTime LastReadTime { get; set; }
        [JsonProperty("ReadsForCurrentHour", Required = Required.Always)]
        public int ReadsForCurrentHour { get; set; }
        [JsonProperty("ReadsForCurrentDay", Required = Required.Always)]
        public int ReadsForCurrentDay { get; set; }
        [JsonProperty("HourSlot", Required = Required.Always)]
        public int HourSlot { get; set; }
        [JsonProperty("Latitude", Required = Required.Always)]
        public float Latitude { get; set; }
        [JsonProperty("Longitude", Required = Required.Always)]
        public float Longitude { get; set; }


        /// <summary>
        /// Backing store for Mapped; as a plain bool it never holds null, so Mapped always reads
        /// true or false.
        /// </summary>
        private bool _Mapped;

        public enum HealthStatus { ok, warning, error, critical, unknown };
        /// <summary>
        /// Health is written from GetHealthStatus when serialized; the setter discards its value,
        /// so incoming JSON cannot override it.
        /// </summary>
        [JsonProperty("Health", Required = Required.Default)]
        public HealthStatus Health { get { return GetHealthStatus(); } set { } }

        /// <summary>
        /// Shared by every instance; it is the colour GetHighlightColor returns for a camera read
        /// within the last ten minutes.
        /// </summary>
        public static Color DefaultColor = Color.White;

        public bool? Mapped { 
            get 
            { 
                return _Mapped; 
            }
            set 
            { 
                // Null and false both store false; only true marks the camera as mapped.
                _Mapped = value == true; 
            }
        }




        public string FullName
        {
            get
            {
                double seconds = SecondsSinceLastRead();
                return this.Name;
            }
        }

        public int Reads
        {
            get
            {
               return this.ReadsForCurrentHour;
            }
        }
        public string StatusString
        {
            get
            {
                string status = "";
                // Either coordinate being exactly zero counts as an unset location.
                if ((this.Latitude == 0.0) || (this.Longitude == 0.0))
                    status = "Location is not correct";
                if (SecondsSinceLastRead() > 600)
                {
                    if (status.Length > 0)
                        status += ", ";
                    // Example: a zero latitude and 25 minutes without a read give "Location is not
                    // correct, 25 minutes since last read."; with neither problem the text is just
                    // OK.
                    status += ((int)(SecondsSinceLastRead() / 60)).ToString() + " minutes since last read";
                }

                if (status.Length > 0)
                    status += ".";
                else
                    status = "OK";

                return status;
            }
        }


        #region Construction

        public DashboardCameraStatus()
        {
            // Starting at DateTime.MinValue makes a new camera report critical health and Tomato
            // colour until a real read time arrives.
            this.LastReadTime = DateTime.MinValue;
            this.ReadsForCurrentHour = 0;
            this.ReadsForCurrentDay = 0;
            this.Latitude = 0.0F;
            this.Longitude = 0.0F;
            this.Mapped = false;
            this.Health = HealthStatus.unknown;
        }
        #endregion

        #region Methods

        public double SecondsSinceLastRead()
        {
            TimeSpan ts = DateTime.Now.Subtract(this.LastReadTime);
            return ts.TotalSeconds;
        }

        /// <summary>
        /// Copies the incoming values only when the IDs match; otherwise nothing changes. Mapped is
        /// not copied, so the local mapping state survives refreshes.
        /// </summary>
        public void Update(DashboardCameraStatus status)
        {
            if (this.ID == status.ID)
            { 
                this.Name = status.Name;
                this.LastReadTime = status.LastReadTime;
                this.ReadsForCurrentHour = status.ReadsForCurrentHour;
                this.ReadsForCurrentDay = status.ReadsForCurrentDay;
                this.HourSlot = status.HourSlot;
                this.Latitude = status.Latitude;
                this.Longitude = status.Longitude;
            }
        }

        /// <summary>
        /// Bands are under 600 s ok, under 1200 s warning, under 4800 s error, and critical beyond
        /// that. Example: 900 s since the last read is warning.
        /// </summary>
        public HealthStatus GetHealthStatus()
        {
            double seconds = SecondsSinceLastRead();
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
        /// Uses the same 10, 20 and 80 minute boundaries as GetHealthStatus, so ok maps to
        /// DefaultColor, warning to Wheat, error to Goldenrod and critical to Tomato.
        /// </summary>
        public Color GetHighlightColor()
        {
            double seconds = SecondsSinceLastRead();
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
