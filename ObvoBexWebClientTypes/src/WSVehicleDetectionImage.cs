/*
 * One type carries both a detection image request and its answer. The site GUID and detection ID
 * pick the detection, while the width, height, requested view and JPEG compression shape the
 * image. ImageData, Status and NumberPlateRect hold what comes back. Only SiteGUID and DetectionID
 * are required.
 */
using Newtonsoft.Json;
using System;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVehicleDetectionImage
    {
        /// <summary>
        /// Without a string enum converter, Json.NET writes these values as the numbers 0 to 3 in
        /// declaration order, so reordering the members changes what is sent.
        /// </summary>
        public enum RequestedImageEnum
        {
            WholeFrame,
            CarOnly,
            Numberplate,
            Thumbnail
        };
        [JsonProperty(PropertyName = "SiteGUID", Required = Required.Always)]
        public String SiteGUID { get; set; }
        [JsonProperty(PropertyName = "DetectionID", Required = Required.Always)]
        public long DetectionID { get; set; }
        [JsonProperty(PropertyName = "ImageWidth", Required = Required.Default)]
        public int ImageWidth { get; set; }
        [JsonProperty(PropertyName = "ImageHeight", Required = Required.Default)]
        public int ImageHeight { get; set; }
        [JsonProperty(PropertyName = "RequestedImage", Required = Required.Default)]
        public RequestedImageEnum RequestedImage { get; set; }
        [JsonProperty(PropertyName = "JpegCompressionPercentage", Required = Required.Default)]
        public int JpegCompressionPercentage { get; set; }
        [JsonProperty(PropertyName = "ImageData", Required = Required.Default)]
        public byte[] ImageData { get; set; }
        [JsonProperty(PropertyName = "Status", Required = Required.Default)]
        public string Status { get; set; }
        [JsonProperty(PropertyName = "NumberPlateRect", Required = Required.Default)]
        public System.Drawing.Rectangle NumberPlateRect { get; set; }

        public WSVehicleDetectionImage()
        {
            // Unless the caller changes them, a request asks for the whole frame with a
            // compression value of 75.
            JpegCompressionPercentage = 75;
            RequestedImage = RequestedImageEnum.WholeFrame;
            NumberPlateRect = new System.Drawing.Rectangle(0, 0, 0, 0);
        }
    }
}
