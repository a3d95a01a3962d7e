/*
 * Describes one camera's live state: the latest detection ID and plate time, its position, JPEG
 * snapshots, ping times, health text and firmware text. Only CameraName is required; any other
 * member may be absent and then keeps its constructor default or its type's default.
 */
using Newtonsoft.Json;
using System;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSCameraStatusClass
    {
        /// <summary>
        /// DetectionID is a public field, not a property, but OptIn serialization still includes it
        /// because it carries JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "DetectionID", Required = Required.Default)]
        public long DetectionID;
        [JsonProperty(PropertyName = "CameraName", Required = Required.Always)]
        public String CameraName { get; set; }
        [JsonProperty(PropertyName = "LastPlateTime", Required = Required.Default)]
        public DateTime LastPlateTime { get; set; }
        [JsonProperty(PropertyName = "Latitude", Required = Required.Default)]
        public float Latitude { get; set; }
        [JsonProperty(PropertyName = "Longitude", Required = Required.Default)]
        public float Longitude { get; set; }
        /// <summary>
        /// Json.NET carries byte arrays as base64 strings, and a missing image leaves the array
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "DetectionJpg", Required = Required.Default)]
        public Byte[] DetectionJpg { get; set; }
        [JsonProperty(PropertyName = "CameraJpg", Required = Required.Default)]
        public Byte[] CameraJpg { get; set; }
        [JsonProperty(PropertyName = "LatestPingTime", Required = Required.Default)]
        public int LatestPingTime { get; set; }
        [JsonProperty(PropertyName = "AveragePingTime", Required = Required.Default)]
        public int AveragePingTime { get; set; }
        [JsonProperty(PropertyName = "HealthStatus", Required = Required.Default)]
        public string HealthStatus { get; set; }
        [JsonProperty(PropertyName = "FirmwareVersion", Required = Required.Default)]
        public string FirmwareVersion { get; set; }

        public WSCameraStatusClass()
        {
            Latitude = 0;
            Longitude = 0;
            // A reply without DetectionID leaves -1 here rather than 0.
            DetectionID = -1;
            LastPlateTime = WSDefaults.UNSET_DATETIME;
        }
    }
}
