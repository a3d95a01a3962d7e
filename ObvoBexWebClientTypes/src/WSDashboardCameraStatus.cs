/*
 * Holds one camera's row on the dashboard: its identity, last read time, read counts for the
 * current hour and day, an hour slot, its position and its health. Every member except Health is
 * Required.Always, so a reply that lacks any of them fails to deserialize. A reply without Health
 * keeps the unknown value set in the constructor.
 */
using Newtonsoft.Json;
using System;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSDashboardCameraStatus
    {
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "LastReadTime", Required = Required.Always)]
        public DateTime LastReadTime { get; set; }
        [JsonProperty(PropertyName = "ReadsForCurrentHour", Required = Required.Always)]
        public int ReadsForCurrentHour { get; set; }
        [JsonProperty(PropertyName = "ReadsForCurrentDay", Required = Required.Always)]
        public int ReadsForCurrentDay { get; set; }
        [JsonProperty(PropertyName = "HourSlot", Required = Required.Always)]
        public int HourSlot { get; set; }
        [JsonProperty(PropertyName = "Latitude", Required = Required.Always)]
        public float Latitude { get; set; }
        [JsonProperty(PropertyName = "Longitude", Required = Required.Always)]
        public float Longitude { get; set; }
        [JsonProperty(PropertyName = "Health", Required = Required.Default)]
        public WSDefaults.CameraHealthStatusEnum Health { get; set; }

        public WSDashboardCameraStatus()
        {
            // Deserializing always overwrites LastReadTime because the member is required, so this
            // default only shows on objects built in code.
            LastReadTime = WSDefaults.UNSET_DATETIME;
            Health = WSDefaults.CameraHealthStatusEnum.unknown;
        }
    }
}
