/*
 * Posts one JSON alert per detection to a web service. WorkerProcessAlerts fills a GateKeeperAlert
 * from Result and Config and can attach a JPEG of the plate and the stored detection frame.
 * SendAlert then posts it to Config.Path through Execute. Start runs the worker on a named thread,
 * so the caller doesn't wait for the request. SendTestMessage builds a similar alert on demand
 * from a given config and image and sends it on the calling thread. Both paths catch every
 * exception and log the result.
 */
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace LPRCommon.Alerts.GateKeeper
{
    public partial class GateKeeperNotificationProcessorClass : BaseNotificationClass
    {
        protected Config.GateKeeperNotificationConfig Config;
        public GateKeeperNotificationProcessorClass(DetectionResult dr, VehicleOfInterest vi, Config.GateKeeperNotificationConfig conf)
        {
            Result = ObjectCopier.Clone(dr);
            VOI = ObjectCopier.Clone(vi);
            Config = ObjectCopier.Clone(conf);
        }

        public void Start()
        {
            var t = new TrackedThread(new System.Threading.ThreadStart(() => { WorkerProcessAlerts(); }));
            t.Name = "Gatekeeper Notification Thread";
            t.Start();
        }

        protected class GateKeeperAlertVOIDetail
        {
        }

        /// <summary>
        /// Wire shape of one alert. JsonProperty fixes each name, including the lowercase
        /// "latitude" and "longitude", and marks for Newtonsoft.Json which fields are required.
        /// </summary>
        protected class GateKeeperAlert
        {
            public enum SourceIDTypeEnum
            {
                Unknown = -1,
                Device = 0,
                Camera = 1
            }

            [JsonProperty(PropertyName = "CreatedTimestamp", Required = Required.Always)]
            public DateTime CreatedTimestamp { get; set; }
            [JsonProperty(PropertyName = "SourceIDType", Required = Required.Always)]
            public SourceIDTypeEnum SourceIDType { get; set; }
            [JsonProperty(PropertyName = "SourceIDValue", Required = Required.Always)]
            public string SourceIDValue { get; set; }
            [JsonProperty(PropertyName = "latitude", Required = Required.Always)]
            public decimal Latitude { get; set; }
            [JsonProperty(PropertyName = "longitude", Required = Required.Always)]
            public decimal Longitude { get; set; }
            [JsonProperty(PropertyName = "VehicleLicenseNumber", Required = Required.Always)]
            public string VehicleLicenseNumber { get; set; }

            [JsonProperty(PropertyName = "Description", Required = Required.Default)]
            public string Description { get; set; }
            [JsonProperty(PropertyName = "ExtraInfo", Required = Required.Default)]
            public string ExtraInfo { get; set; }
            [JsonProperty(PropertyName = "Message", Required = Required.Default)]
            public string Message { get; set; }
            [JsonProperty(PropertyName = "PlateImage", Required = Required.Default)]
            public byte[] PlateImage { get; set; }
            [JsonProperty(PropertyName = "FullImage", Required = Required.Default)]
            public byte[] FullImage { get; set; }

            /// <summary>
            /// Defaults to Unknown (-1). Neither sender in this class sets SourceIDType, so their
            /// alerts carry Unknown.
            /// </summary>
            public GateKeeperAlert()
            {
                SourceIDType = SourceIDTypeEnum.Unknown;
            }
        }

        /// <summary>
        /// Resource comes from this instance's Config.Path, even when SendTestMessage is given a
        /// different config. The built request is run by Execute, and its response is returned
        /// unchanged for the caller to check.
        /// </summary>
        protected RestSharp.IRestResponse SendAlert(GateKeeperAlert alert)
        {
            RestSharp.RestRequest restReq = new RestRequest();
            restReq.Resource = Config.Path;
            restReq.Method = RestSharp.Method.POST;
            restReq.AddJsonBody(alert);
            restReq.RequestFormat = RestSharp.DataFormat.Json;

            return Execute(restReq);
        }

        private void WorkerProcessAlerts()
        {
            try
            {
                GateKeeperAlert alert = new GateKeeperAlert();
                // The timestamp is the local time the alert is built, not the time of detection.
                alert.CreatedTimestamp = DateTime.Now;
                alert.Latitude = (decimal)Result.Latitude;
                alert.Longitude = (decimal)Result.Longitude;
                alert.VehicleLicenseNumber = Result.NumberPlate;
                // Only the message goes through ReplaceFields; the plate number and source ID are
                // copied as they are.
                alert.Message = ReplaceFields(Config.Message);
                alert.SourceIDValue = Config.SourceID;

                // The plate image is converted only when the flag is on and an image exists. A
                // missing image just leaves PlateImage unset.
                if (Config.SendPlateImage && Result.NumberPlateImage != null)
                {
                    var plate = Result.NumberPlateImage;
                    if (plate != null)
                    {
                        Utility.JpgConversion conv = new Utility.JpgConversion();
                        alert.PlateImage = conv.ConvertImageToJpg(plate, 95L);
                    }
                }
                // The frame is attached as stored, without conversion, and only when the flag is
                // on and bytes exist.
                if (Config.SendFrameImage)
                {
                    if (Result.DetectionFrameJPG != null)
                    {
                        alert.FullImage = Result.DetectionFrameJPG;
                    }
                }

                RestSharp.IRestResponse response = SendAlert(alert);
                // In RestSharp, Completed means a response came back, even one with an HTTP error
                // status. So only transport failures reach the error branch.
                if (response.ResponseStatus == ResponseStatus.Completed)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GateKeeper Notifications has been sent.");
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "GateKeeper Notifications sending error:" + response.ErrorMessage);
                }
                
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Only SourceID, Message and the image come from the arguments. Coordinates and plate
        /// still come from Result, and the path comes from the instance's Config, so the processor
        /// must already be constructed with a detection.
        /// </summary>
        public void SendTestMessage(Config.GateKeeperNotificationConfig conf, Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> img)
        {
            try
            {
                GateKeeperAlert alert = new GateKeeperAlert();
                alert.CreatedTimestamp = DateTime.Now;
                alert.Latitude = (decimal)Result.Latitude;
                alert.Longitude = (decimal)Result.Longitude;
                alert.VehicleLicenseNumber = Result.NumberPlate;
                alert.SourceIDValue = conf.SourceID;
                // The message is sent as written, without ReplaceFields, and no frame image is
                // attached.
                alert.Message = conf.Message;
                if (img != null)
                {
                    Utility.JpgConversion conv = new Utility.JpgConversion();
                    alert.PlateImage = conv.ConvertImageToJpg(img, 95L);
                }

                // Runs on the calling thread, so the caller waits for the request to finish.
                IRestResponse response = SendAlert(alert);
                if (response.ResponseStatus == ResponseStatus.Completed)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GateKeeper Notifications has been sent.");
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "GateKeeper Notifications sending error:" + response.ErrorMessage);
                }

            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
            }
        }

    }
}
