/*
 * Requests, and carries back, an image for one sighting identified by site GUID and detection ID.
 * It also holds the size, crop type, JPEG setting, image bytes, status text and plate rectangle.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VehicleDetectionImage
    {
        /// <summary>
        /// Json.NET writes this enum as its number by default, so WholeFrame is 0 and reordering
        /// the members changes what is sent.
        /// </summary>
        public enum RequestedImageEnum
        {
            WholeFrame,
            CarOnly,
            Numberplate,
            Thumbnail
        }
        [JsonProperty(PropertyName = "SiteGUID", Required = Required.Always)]
        public string SiteGUID { get; set; }

        [JsonProperty(PropertyName = "DetectionID", Required = Required.Always)]
        public Int64 DetectionID { get; set; }

        [JsonProperty(PropertyName = "ImageWidth", Required = Required.Default)]
        public int ImageWidth { get; set; }

        [JsonProperty(PropertyName = "ImageHeight", Required = Required.Default)]
        public int ImageHeight { get; set; }

        [JsonProperty(PropertyName = "RequestedImage", Required = Required.Default)]
        public RequestedImageEnum RequestedImage { get; set; }

        [JsonProperty(PropertyName = "JpegCompressionPercentage", Required = Required.Default)]
        public int JpegCompressionPercentage { get; set; }

        /// <summary>
        /// Json.NET carries a byte array as a base64 string.
        /// </summary>
        [JsonProperty(PropertyName = "ImageData", Required = Required.Default)]
        public byte[] ImageData { get; set; }

        [JsonProperty(PropertyName = "Status", Required = Required.Default)]
        public string Status { get; set; }


        [JsonProperty(PropertyName = "NumberPlateRect", Required = Required.Default)]
        public Rectangle NumberPlateRect { get; set; }

        /// <summary>
        /// By default a request asks for the whole frame at a JPEG setting of 75, with a zero-size
        /// plate rectangle.
        /// </summary>
        public VehicleDetectionImage()
        {
            JpegCompressionPercentage = 75;
            RequestedImage = RequestedImageEnum.WholeFrame;
            NumberPlateRect = new Rectangle(0, 0, 0, 0);
        }
    }
}
