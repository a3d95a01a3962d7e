/*
 * Describes an image request that can arrive inside a service reply.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.VOIManagement.ITS
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JSON_ITSImageRequest
    {
        /// <summary>
        /// Site GUID, detection ID and image type are Required.Always, so a reply whose
        /// imagerequest lacks any of them throws during deserialization, and QueryVOI counts that
        /// reply as an error.
        /// </summary>
        [JsonProperty(PropertyName = "siteguid", Required = Required.Always)]
        public string SiteGUID { get; set; }

        [JsonProperty(PropertyName = "detectionid", Required = Required.Always)]
        public long DetectionID { get; set; }

        [JsonProperty(PropertyName = "imagetype", Required = Required.Always)]
        public string imagetype { get; set; }

        /// <summary>
        /// Missing size and compression values deserialize as 0.
        /// </summary>
        [JsonProperty(PropertyName = "maxwidth", Required = Required.Default)]
        public int MaxWidth { get; set; }

        [JsonProperty(PropertyName = "maxheight", Required = Required.Default)]
        public int MaxHeight { get; set; }

        [JsonProperty(PropertyName = "jpgcompression", Required = Required.Default)]
        public int JPGCompression { get; set; }

        [JsonProperty(PropertyName = "itsreference", Required = Required.Default)]
        public string ITSReference { get; set; }
    }
}
