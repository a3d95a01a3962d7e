/*
 * Holds a site's latitude, longitude, heading, height and speed as floats. All five are
 * Required.Always, so deserialization fails if any is absent, and the constructor zeroes them for
 * objects built in code.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSSiteLocation
    {
        [JsonProperty(PropertyName = "Latitude", Required = Required.Always)]
        public float Latitude { get; set; }
        [JsonProperty(PropertyName = "Longitude", Required = Required.Always)]
        public float Longitude { get; set; }
        [JsonProperty(PropertyName = "Heading", Required = Required.Always)]
        public float Heading { get; set; }
        [JsonProperty(PropertyName = "Height", Required = Required.Always)]
        public float Height { get; set; }
        [JsonProperty(PropertyName = "Speed", Required = Required.Always)]
        public float Speed { get; set; }

        public WSSiteLocation()
        {
            this.Latitude = 0;
            this.Longitude = 0;
            this.Heading = 0;
            this.Height = 0;
            this.Speed = 0;
        }
    }
}
