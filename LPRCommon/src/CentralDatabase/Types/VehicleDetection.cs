/*
 * Records one plate sighting. The plate and the time are required, while the camera, site,
 * position and detection ID are optional.
 */
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using System;


namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VehicleDetection : WSDBObject
    {
        [JsonProperty(PropertyName = "NumberPlate", Required = Required.Always)]
        public string NumberPlate { get; set; }

        [JsonProperty(PropertyName = "DetectionTime", Required = Required.Always)]
        public DateTime DetectionTime { get; set; }

        /// <summary>
        /// Missing optional numbers read back as 0, so a camera ID of 0 or coordinates of 0,0
        /// cannot be told apart from absent values.
        /// </summary>
        [JsonProperty(PropertyName = "CameraID", Required = Required.Default)]
        public int CameraID { get; set; }

        [JsonProperty(PropertyName = "CameraName", Required = Required.Default)]
        public string CameraName { get; set; }

        [JsonProperty(PropertyName = "SiteName", Required = Required.Default)]
        public string SiteName { get; set; }

        [JsonProperty(PropertyName = "SiteGUID", Required = Required.Default)]
        public string SiteGUID { get; set; }

        [JsonProperty(PropertyName = "Latitude", Required = Required.Default)]
        public float Latitude { get; set; }

        [JsonProperty(PropertyName = "Longitude", Required = Required.Default)]
        public float Longitude { get; set; }

        /// <summary>
        /// Together with SiteGUID, this is the pair that a VehicleDetectionImage request carries.
        /// </summary>
        [JsonProperty(PropertyName = "DetectionID", Required = Required.Default)]
        public Int64 DetectionID { get; set; }

        public VehicleDetection()
        {
        }
    }
}
