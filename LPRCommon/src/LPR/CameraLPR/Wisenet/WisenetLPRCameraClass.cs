/*
 * Wisenet plate cameras post each read to the data server (HTTPProcessLPRWisenetQuery) as a multipart
 * form with an "event" JSON part and an "image" part, the same way Axis cameras do; the handler finds the
 * camera by the event's sensorProviderID and hands the parsed event and frame to NewDetectionResult. The
 * event's fields beyond sensorProviderID are not known from the project's files; they are read with the
 * Axis event's names (plateASCII, plateCoordinates, carVerticalDirection, timeDetection, geotag). Like
 * the Axis class, the lifecycle overrides do no camera work.
 */
using System;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using Newtonsoft.Json;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPR.CameraLPR.Wisenet
{
    public class WisenetLPRCameraClass : LPRCameraClass
    {
        protected Config.WisenetLPRCameraConfig Config;
        protected GPS.GPSDeviceManagerClass GPSDeviceManager;
        protected GPS.GPSDeviceClass GPSDevice;

        public WisenetLPRCameraClass(Config.WisenetLPRCameraConfig conf, GPS.GPSDeviceManagerClass gpsdm) : base(conf)
        {
            this.Config = conf;
            this.GPSDeviceManager = gpsdm;
            this.GPSDevice = null;
            if (conf.GPSDeviceGuid != Guid.Empty && gpsdm != null)
            {
                this.GPSDevice = gpsdm.GetDevice(conf.GPSDeviceGuid);
            }
        }

        public override bool Autofocus()
        {
            return false;
        }

        public override bool IsCameraConnected()
        {
            return true;
        }

        public override bool Reboot()
        {
            return false;
        }

        public override bool Shutdown()
        {
            return true;
        }

        public override bool Start()
        {
            return true;
        }

        public string GetSensorID()
        {
            return Config.SensorID;
        }

        /// <summary>
        /// Builds one result from a parsed event and its frame (which may be null) and publishes it.
        /// </summary>
        public void NewDetectionResult(WisenetResponse resp, Image<Bgr, byte> frame)
        {
            DetectionResult newres = new DetectionResult();
            newres.DetectionFrame = frame;
            Rectangle pos = resp.GetPlateRect();
            if (frame != null)
            {
                newres.FrameHeight = frame.Height;
                newres.FrameWidth = frame.Width;
                if (pos != Rectangle.Empty && newres.FrameHeight > 0 && newres.FrameWidth > 0)
                {
                    newres.NumberPlateBoundingBox = new RectangleF((float)pos.Left / newres.FrameWidth, (float)pos.Top / newres.FrameHeight,
                        (float)pos.Width / newres.FrameWidth, (float)pos.Height / newres.FrameHeight);
                }
            }

            newres.NumberPlate = resp.plateASCII;
            newres.DetectionTime = resp.GetDetectionTime();
            newres.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult;

            if (Config.UseCameraGPS && resp.geotag != null)
            {
                newres.Longitude = (float)resp.geotag.lon;
                newres.Latitude = (float)resp.geotag.lat;
            }
            else if (this.GPSDevice != null)
            {
                newres.Longitude = this.GPSDevice.Longitude;
                newres.Latitude = this.GPSDevice.Latitude;
                newres.Height = this.GPSDevice.Height;
                newres.Speed = this.GPSDevice.Speed;
                newres.Heading = this.GPSDevice.Heading;
            }
            else
            {
                newres.Longitude = Config.Longitude;
                newres.Latitude = Config.Latitude;
            }

            newres.CameraID = Config.CameraID;
            newres.ObvoBexID = Config.CentralDBID;
            newres.CameraName = Config.CameraName;
            newres.CameraP1 = Config.Param1;
            newres.CameraP2 = Config.Param2;
            newres.LPRServerName = Config.CameraName;
            newres.LPRServerType = Config.CameraType;
            if (newres.DetectionFrameJPG == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "No frame received for detection result '" + newres.NumberPlate + "' on camera '" + Config.CameraName + "'");
            }
            if (resp.carVerticalDirection == "up")
            {
                newres.VehicleTravelDirection = DetectionResult.VehicleTravelDirectionEnum.Away;
            }
            else if (resp.carVerticalDirection == "down")
            {
                newres.VehicleTravelDirection = DetectionResult.VehicleTravelDirectionEnum.Towards;
            }
            NewResult(newres);
        }

        /// <summary>
        /// The event as the Axis event is read (its field names, plate box and time format).
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class WisenetResponse : Axis.AxisLPRCameraClass.AxisResponse
        {
        }
    }
}
