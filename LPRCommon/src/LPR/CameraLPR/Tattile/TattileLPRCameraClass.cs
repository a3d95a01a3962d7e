/*
 * Connects to a Tattile plate camera through VRCLibrary and turns each plate read into a
 * DetectionResult that is handed to NewResult. Start opens a connection to the camera address,
 * then starts a receiver on the local address and port that calls DecodeEvent for every read;
 * Shutdown stops the receiver and closes the connection. DecodeEvent fills each result with the
 * plate text and the configured IDs and parameters. It adds a position from the camera's own GPS,
 * from a GPS device or from the fixed configured point, plus the read's timestamp, both images and
 * a plate box scaled to fractions of the image.
 */
using System;
using System.Text;
using System.Drawing;

namespace LPRCommon.LPR.CameraLPR.Tattile
{
    public class TattileLPRCameraClass : LPRCameraClass
    {
        protected LPRCommon.Config.TattileLPRCameraConfig Config;
        /// <summary>
        /// The camera connection; DecodeEvent also uses it to query the camera's GPS.
        /// </summary>
        protected VRCLibrary.NET.VRCLibraryNET VRCLib;
        /// <summary>
        /// Null until Start gets past opening the connection, and reset to null by Shutdown.
        /// </summary>
        protected VRCLibrary.NET.VRCReceiverNET Receiver;
        /// <summary>
        /// True only after a full successful Start and until Shutdown.
        /// </summary>
        protected Boolean bCameraConnected;
        protected LPRCommon.GPS.GPSDeviceManagerClass GPSDeviceManager;
        protected LPRCommon.GPS.GPSDeviceClass GPSDevice;
        public TattileLPRCameraClass(LPRCommon.Config.TattileLPRCameraConfig cnf, LPRCommon.GPS.GPSDeviceManagerClass gpsdm) : base(cnf)
        {
            Config = cnf;
            VRCLib = new VRCLibrary.NET.VRCLibraryNET();
            bCameraConnected = false;
            GPSDeviceManager = gpsdm;
            GPSDevice = null;
            // The device is looked up once here. If the lookup yields null, DecodeEvent falls back
            // to the configured fixed point.
            if(Config.GPSDeviceGuid!=Guid.Empty)
            {
                GPSDevice = GPSDeviceManager.GetDevice(Config.GPSDeviceGuid);
            }
        }
        public override Boolean IsCameraConnected()
        {
            return bCameraConnected;
        }
        public override Boolean Start()
        {
            // Zero means success; any other value ends Start before a receiver is created.
            int iResult = VRCLib.OpenConnection(Config.Address, Config.Port, true);
            if (iResult != 0)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Critical, "TattileLPRCameraClass: Unable to open connection.");
                return false;
            }
            // DecodeEvent is called for each decoded read and ReceiverStopped when the receiver
            // stops. If Start fails, the connection opened above is closed again and
            // bCameraConnected stays false.
            Receiver = new VRCLibrary.NET.VRCReceiverNET(Config.LocalAddress, Config.LocalPort, 1000, VRCLibrary.NET.VRCReceiverNET.ReceiverProtocol.V1, Encoding.ASCII, DecodeEvent, ReceiverStopped);
            iResult = Receiver.Start();
            if (iResult != 0)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Critical, "TattileLPRCameraClass: Unable to create receiver:" + iResult.ToString());
                VRCLib.CloseConnection();
                return false;
            }
            bCameraConnected = true;
            return true;
        }


        /// <summary>
        /// Works when Receiver is null, as after a failed Start, and always returns true.
        /// </summary>
        public override Boolean Shutdown()
        {
            if(Receiver!=null)
            {
                Receiver.Stop();
                Receiver = null;
            }
            VRCLib.CloseConnection();
            bCameraConnected = false;
            return true;
        }

        public void DecodeEvent(object sender, VRCLibrary.NET.VRCReceiverNET.DecodedEventArgs e)
        {
            DetectionResult dr = null;
            // Only non-V2 events are decoded; a V2 event leaves dr null, so nothing is passed on.
            if(e.Protocol != VRCLibrary.NET.VRCReceiverNET.ReceiverProtocol.V2)
            {
                // Reads whose Plate field is "NOTREAD" are dropped; the stored number is taken
                // from PlateString.
                if (e.StandardResult.Plate == "NOTREAD")
                    return;

                dr = new DetectionResult();

                dr.NumberPlate = e.StandardResult.PlateString;
                dr.ObvoBexID = Config.CentralDBID;
                
                // The order matches the configuration form: camera GPS first, then the GPS device,
                // then the fixed point.
                if(Config.UseCameraGPS)
                {
                    // -1 stays in place when the query returns non-zero, the data is not valid, or
                    // the call throws.
                    dr.Longitude = -1;
                    dr.Latitude = -1;
                    try
                    {
                        VRCLibrary.NET.VRC.C_GpsStatus gpsStatus = new VRCLibrary.NET.VRC.C_GpsStatus();
                        if (VRCLib.VRC_GetGpsStatus(ref gpsStatus) == 0)
                        {
                            if (gpsStatus.DataValid)
                            {
                                // Latitude_udeg is divided by 1,000,000, so 51500000 becomes 51.5.
                                dr.Latitude = gpsStatus.Latitude_udeg / 1000000f;
                                dr.Longitude = gpsStatus.Longitude_udeg / 1000000f;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and not rethrown, so the read is still delivered
                        // with -1 coordinates.
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Critical, "TattileLPRCameraClass:" + ex.Message, ex);
                    }
                }
                else if (GPSDevice != null)
                {
                    dr.Longitude = GPSDevice.Longitude;
                    dr.Latitude = GPSDevice.Latitude;

                }
                else
                {
                    dr.Longitude = Config.Longitude;
                    dr.Latitude = Config.Latitude;
                }
                dr.CameraID = Config.CameraID;
                dr.CameraName = Config.CameraName;
                dr.CameraP1 = Config.Param1;
                dr.CameraP2 = Config.Param2;

                // The camera name also serves as the server name.
                dr.LPRServerName = Config.CameraName;
                dr.LPRServerType = Config.CameraType;
                try
                {
                    string strDT = e.StandardResult.Date + " " + e.StandardResult.Time;
                    // The joined text must match the format exactly, with dashes between the time
                    // fields and milliseconds last. Otherwise the local receive time is used.
                    dr.DetectionTime = DateTime.ParseExact(strDT, "yyyy-MM-dd HH-mm-ss-fff", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    dr.DetectionTime = DateTime.Now;
                }

                // The BW image becomes DetectionFrame and the colour image becomes NextFrame; each
                // is left unset when absent.
                if (e.StandardResult.ImageBW != null)
                    dr.DetectionFrame = new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(e.StandardResult.ImageBW);
                if (e.StandardResult.ImageCOL != null)
                    dr.NextFrame = new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(e.StandardResult.ImageCOL);
                // A PlateMinX of -1 means there is no box. Pixels are divided by the
                // DetectionFrame size, so MinX 320 and MaxX 480 on a 1280-wide frame give left
                // 0.25 and width 0.125.
                if (e.StandardResult.PlateMinX != -1 && dr.DetectionFrame != null)
                {
                    float left = (float)e.StandardResult.PlateMinX / (float)dr.DetectionFrame.Width;
                    float right = (float)e.StandardResult.PlateMaxX / (float)dr.DetectionFrame.Width;
                    float top = (float)e.StandardResult.PlateMinY / (float)dr.DetectionFrame.Height;
                    float bottom = (float)e.StandardResult.PlateMaxY / (float)dr.DetectionFrame.Height;
                    dr.NumberPlateBoundingBox = new RectangleF(left, top, right - left, bottom - top);
                }
            }
            if(dr != null)
                NewResult(dr);

        }

        public void ReceiverStopped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Autofocus and Reboot report success without sending anything to the camera.
        /// </summary>
        public override Boolean Autofocus()
        {
            return true;
        }
        public override Boolean Reboot()
        {
            return true;
        }

        public override void PerformHealthCheck()
        {
            base.PerformHealthCheck();
        }
    }
}
