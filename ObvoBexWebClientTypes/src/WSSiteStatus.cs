/*
 * Groups a site's location, its per-camera status list and its image-drive usage into one reply.
 * All three top-level members are optional, and a missing Location or System stays null, so
 * readers must check them before use.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSSiteStatus
    {
        [JsonProperty(PropertyName = "Location", Required = Required.Default)]
        public WSSiteLocation Location { get; set; }
        [JsonProperty(PropertyName = "Cameras", Required = Required.Default)]
        public List<WSCameraStatusClass> Cameras { get; set; }
        [JsonProperty(PropertyName = "System", Required = Required.Default)]
        public WSSystemStatusClass System { get; set; }

        public WSSiteStatus()
        {
            // Cameras starts as an empty list, so a reply without cameras can still be enumerated;
            // an explicit JSON null still replaces it with null.
            Cameras = new List<WSCameraStatusClass>();
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class WSSystemStatusClass
        {
            [JsonProperty(PropertyName = "ImageDriveUsagePercentage", Required = Required.Always)]
            public float ImageDriveUsagePercentage { get; set; }
            [JsonProperty(PropertyName = "ImageDriveFreeSpaceBytes", Required = Required.Always)]
            public long ImageDriveFreeSpaceBytes { get; set; }
        }
    }
}
