/*
 * Reports a site's position and motion as five floats: latitude, longitude, heading, height and
 * speed, each required, so deserialization fails if any key is absent.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// Stuff that should go to LPR Dashboard
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SiteLocation
    {
        [JsonProperty(PropertyName = "latitude", Required = Required.Always)]
        public float Latitude { get; set; }

        [JsonProperty(PropertyName = "longitude", Required = Required.Always)]
        public float Longitude { get; set; }

        [JsonProperty(PropertyName = "heading", Required = Required.Always)]
        public float Heading { get; set; }
        [JsonProperty(PropertyName = "height", Required = Required.Always)]
        public float Height { get; set; }
        [JsonProperty(PropertyName = "speed", Required = Required.Always)]
        public float Speed { get; set; }

        /// <summary>
        /// Sets everything to zero, which is the float default anyway, so a new location serializes
        /// as all zeros.
        /// </summary>
        public SiteLocation()
        {
            Latitude = 0;
            Longitude = 0;
            Heading = 0;
            Height = 0;
            Speed = 0;
        }

    }

}
