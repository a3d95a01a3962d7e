/*
 * Reports a site's live state: its location, a status entry per camera and image drive figures.
 * Location and system are optional and stay null on a new instance, while the camera list starts
 * empty.
 */
using LPRCommon.Database;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// Stuff that should go to LPR Dashboard
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SiteStatus
    {
        [JsonProperty(PropertyName = "location", Required = Required.Default)]
        public SiteLocation Location { get; set; }

        [JsonProperty(PropertyName = "cameras", Required = Required.Default)]
        public List<CameraStatusClass> Cameras { get; set; }

        /// <summary>
        /// Drive figures nested under the "system" key; unlike the outer fields, both numbers are
        /// required whenever this object appears in the JSON.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class SystemStatusClass
        {
            /// <summary>
            /// If less than some warning value, things start to turn orange.
            /// If less than some error value, things start to magenta.
            /// </summary>
            [JsonProperty(PropertyName = "imagedriveusagepercentage", Required = Required.Always)]
            public float ImageDriveUsagePercentage { get; set; }

            /// <summary>
            /// If less than some warning value, things start to turn orange.
            /// If less than some error value, things start to magenta.
            /// </summary>
            [JsonProperty(PropertyName = "imagedrivefreespacebytes", Required = Required.Always)]
            public long ImageDriveFreeSpaceBytes { get; set; }
        }

        /// <summary>
        /// Stays null unless it is set or sent, so readers must check it before using the drive
        /// figures.
        /// </summary>
        [JsonProperty(PropertyName = "system", Required = Required.Default)]
        public SystemStatusClass System { get; set; }

        public SiteStatus() : base()
        {
            Cameras = new List<CameraStatusClass>();
        }

    }

}
