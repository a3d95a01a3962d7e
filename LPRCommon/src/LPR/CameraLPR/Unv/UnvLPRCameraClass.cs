/*
 * Wraps a camera reached through the NETDEV SDK as an LPRCameraClass. Start initialises the SDK
 * once per process, logs in, registers the status callback and opens the picture stream; Shutdown
 * logs out. After that the SDK calls back on its own: TmsPicDataCallback turns each picture upload
 * into a DetectionResult with images, pass time, normalised plate box, camera fields and position,
 * and hands it to NewResult. ParkStatusReportCallback watches connection reports and calls
 * Shutdown when the device or a stream drops. Each instance keeps its own device handle; the
 * stream handle lives in a static field of NETDEVSDK, so every instance of this class shares it.
 */
using System;
using System.Text;

using LPRCommon.Utility.ErrorHandler;

using LPRCommon.LPR.CameraLPR.Unv.NETSDKHelper;
using LPRCommon.Config;
using LPRCommon.GPS;
using System.Drawing;

namespace LPRCommon.LPR.CameraLPR.Unv
{
    class UnvLPRCameraClass : LPRCameraClass
    {
        /// <summary>
        /// Static, so NETDEV_Init runs only once per process, however many camera instances call
        /// Start.
        /// </summary>
        public static bool bSDKInitPerformed = false;

        protected Config.UnvLPRCameraConfig Config;
        protected GPS.GPSDeviceManagerClass GPSDeviceManager;
        protected GPS.GPSDeviceClass GPSDevice;

        protected bool bConnected;

        private IntPtr lpDevHandle = IntPtr.Zero;

        /// <summary>
        /// The delegates are held in fields because they are passed to native code; a field keeps
        /// each one referenced so the garbage collector cannot reclaim it while the SDK may still
        /// call it.
        /// </summary>
        private NETSDKHelper.NETDEVSDK.NETDEV_ParkStatusReportCallBack_PF ItsParkStatusReportCB;
        private NETSDKHelper.NETDEVSDK.NETDEV_PIC_UPLOAD_PF ItsTmsPicCB;
        private NETSDKHelper.NETDEVSDK.NETDEV_PARKING_STATUS_PF ItsTmsParkingStatusCB;

        /// <summary>
        /// Converts a fixed-size UTF-8 buffer from an SDK struct into a string, cut at the first
        /// zero character. The buffer must contain a zero byte, because Substring with the -1 from
        /// IndexOf throws. For example, the bytes 'A', 'B', 0, 0 give "AB".
        /// </summary>
        public static string GetDefaultString(byte[] utf8String)
        {
            byte[] utf16String = Encoding.Convert(Encoding.GetEncoding("UTF-8"), Encoding.Unicode, utf8String);
            string tempStr = Encoding.Unicode.GetString(utf16String);
            tempStr = tempStr.Substring(0, tempStr.IndexOf('\0'));
            return tempStr;
        }

        public UnvLPRCameraClass(UnvLPRCameraConfig conf, GPSDeviceManagerClass gpsdm)
            : base(conf)
        {
            Config = conf;

            ItsParkStatusReportCB = new NETSDKHelper.NETDEVSDK.NETDEV_ParkStatusReportCallBack_PF(ParkStatusReportCallback);
            ItsTmsPicCB = new NETSDKHelper.NETDEVSDK.NETDEV_PIC_UPLOAD_PF(TmsPicDataCallback);
            ItsTmsParkingStatusCB = new NETSDKHelper.NETDEVSDK.NETDEV_PARKING_STATUS_PF(ParkingStatusCallback);

            bConnected = false;

            GPSDeviceManager = gpsdm;
            GPSDevice = null;

            // An empty GUID means no GPS device is configured. GPSDevice then stays null and
            // results use the fixed coordinates from the config instead.
            if (conf.GPSDeviceGuid != Guid.Empty)
            {
                GPSDevice = GPSDeviceManager.GetDevice(conf.GPSDeviceGuid);
            }
        }

        public override bool Autofocus()
        {
            return false;
        }

        public override bool IsCameraConnected()
        {
            return bConnected;
        }

        public override bool Reboot()
        {
            return false;
        }

        public override bool Shutdown()
        {
            // If no login handle exists there is nothing to log out, so this counts as a
            // successful shutdown.
            if (lpDevHandle == IntPtr.Zero)
            {
                bConnected = false;
                return true;
            }
            int nRet = NETDEVSDK.NETDEV_Logout(lpDevHandle);
            // The SDK reports success as 1. On failure bConnected stays as it was and false is
            // returned.
            if (1 != nRet)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": Logout failed.");
                return false;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": Logout success.");
            bConnected = false;
            return true;
        }

        public override bool Start()
        {
            if (!bSDKInitPerformed)
            {
                // A failed init returns before login is tried, and the flag stays false so the
                // next Start retries it.
                int iRet = NETSDKHelper.NETDEVSDK.NETDEV_Init();

                if (1 == iRet)
                {
                    bSDKInitPerformed = true;
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": SDK Init failed.");
                    return false;
                }
            }

            // Connect Infor
            string strDevIP = Config.CameraAddress;
            int nPort = Convert.ToInt32(Config.CameraPort);
            string userName = Config.Username;
            string passwd = Config.Password;
            NETSDKHelper.NETDEV_DEVICE_INFO_S stDevice = new NETSDKHelper.NETDEV_DEVICE_INFO_S();

            // The handle is kept per instance and also copied to the static field of NETDEVSDK.
            // The callbacks compare incoming handles against this instance's handle.
            lpDevHandle = NETDEVSDK.NETDEV_Login(strDevIP, (short)nPort, userName, passwd, ref stDevice);
            NETDEVSDK.m_lpDevHandle = lpDevHandle;
            if (lpDevHandle == IntPtr.Zero)
            {
                int iErrCode = NETDEVSDK.NETDEV_GetLastError();

                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": Login failed.");
                bConnected = false;
                return false;
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": Login success.");
            }

            // The status callback is registered before the picture stream opens, so connection
            // reports for this device reach ParkStatusReportCallback.
            NETDEVSDK.NETDEV_SetParkStatusCallBack(lpDevHandle, ItsParkStatusReportCB, IntPtr.Zero);
            //Register tms pic
            NETDEVSDK.m_lpTmsPicHandle = (IntPtr)NETDEVSDK.NETDEV_StartPicStream(lpDevHandle, IntPtr.Zero, false, null, ItsTmsPicCB, IntPtr.Zero);
            // A zero stream handle means no pictures will arrive. Start still reports success and
            // marks the camera connected; only the log shows the failure.
            if (IntPtr.Zero != NETDEVSDK.m_lpTmsPicHandle)
            {
                NETDEVSDK.NETDEV_SetParkingStatusCB(lpDevHandle, ItsTmsParkingStatusCB, IntPtr.Zero);

                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": Start PicStream succeeded");
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": Start PicStream failed.");
            }

            bConnected = true;
            return true;
        }

        public void ParkStatusReportCallback(IntPtr lpUserID, uint ulReportType, IntPtr pParam, IntPtr lpUserData)
        {
            // Report types 0 and 201 are treated as offline and 1 and 301 as online. Types 0 and 1
            // act only when the user ID matches the current device handle. Type 201 calls Shutdown
            // whichever stream map pParam matches, and type 301 only logs.
            switch (ulReportType)
            {
                case 0:
                    if (lpUserID == lpDevHandle)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": Offline");
                        Shutdown();
                        return;
                    }

                    break;
                case 1:
                    if (lpUserID == lpDevHandle)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": Online");
                        return;
                    }
                    break;
                case 201:
                    if (pParam == NETDEVSDK.m_oPicHandleMap)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": Offline");
                    }
                    else if (pParam == NETDEVSDK.m_oPlayHandleMap)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": Offline");
                    }
                    Shutdown();
                    return;
                case 301:
                    if (pParam == NETDEVSDK.m_oPicHandleMap)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": Online");
                    }
                    else if (pParam == NETDEVSDK.m_oPlayHandleMap)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": Online");
                    }
                    break;
            }
        }

        public void TmsPicDataCallback(ref NETSDKHelper.NETDEVSDK.NETDEV_PIC_DATA_S pstPicData, IntPtr lpUserData)
        {
            string pucNumCard = GetDefaultString(pstPicData.szCarPlate);
            string passTime = GetDefaultString(pstPicData.szPassTime);
            string gateID = GetDefaultString(pstPicData.szTollgateID);
            string[] _plateColors = { "white", "yellow", "blue", "black", "other", "green", "red", "y-g", "green" };
            byte[] detectionImageData = null;
            byte[] nextImageData = null;

            try
            {
                // Only the first two pictures are kept: index 0 becomes the detection frame and
                // index 1 the next frame. Any later ones are copied and dropped. A null data
                // pointer leaves that frame null and is only logged.
                for (int i = 0; i < pstPicData.ulPicNumber; i++)
                {
                    int picDataLength = pstPicData.aulDataLen[i];
                    byte[] by = new byte[picDataLength];

                    if (pstPicData.apcData[i] != IntPtr.Zero)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(pstPicData.apcData[i], by, 0, picDataLength);

                        if (0 == i)
                        {
                            detectionImageData = by;
                        }
                        else if (1 == i)
                        {
                            nextImageData = by;
                        }
                    }
                    else
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": Null ptr for image.");
                    }
                }

                DetectionResult detectionResult = new DetectionResult();
                detectionResult.DetectionFrameJPG = detectionImageData;
                detectionResult.NextFrameJPG = nextImageData;
                detectionResult.NumberPlate = pucNumCard;

                // The pass time is read as fixed-width digits: four for the year, then two each
                // for month, day, hour, minute and second. Any non-numeric part makes the capture
                // time fall back to DateTime.Now. A string shorter than 14 characters, or values
                // out of range for DateTime, throw instead, and the catch below drops the whole
                // result.
                int year=0, month=0, day=0, hour=0, min=0, sec=0 ;
                string segment;
                segment = passTime.Substring(0, 4);
                bool result = true;
                result = result && Int32.TryParse(segment, out year);

                segment = passTime.Substring(4, 2);
                result = result && Int32.TryParse(segment, out month);
                segment = passTime.Substring(6, 2);
                result = result && Int32.TryParse(segment, out day);
                segment = passTime.Substring(8, 2);
                result = result && Int32.TryParse(segment, out hour);
                segment = passTime.Substring(10, 2);
                result = result && Int32.TryParse(segment, out min);
                segment = passTime.Substring(12, 2);
                if (result && Int32.TryParse(segment, out sec))
                {
                    detectionResult.DetectionTime = new DateTime(year, month, day, hour, min, sec);
                }
                else
                {
                    detectionResult.DetectionTime = DateTime.Now;
                }

                detectionResult.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult;

                // When UseCameraGPS is true, no position is set here. Otherwise a linked GPS
                // device supplies the full fix, and without one only the configured latitude and
                // longitude are used.
                if (!Config.UseCameraGPS)
                {
                    if (GPSDevice != null)
                    {
                        detectionResult.Longitude = GPSDevice.Longitude;
                        detectionResult.Latitude = GPSDevice.Latitude;
                        detectionResult.Height = GPSDevice.Height;
                        detectionResult.Speed = GPSDevice.Speed;
                        detectionResult.Heading = GPSDevice.Heading;
                    }
                    else
                    {
                        detectionResult.Longitude = Config.Longitude;
                        detectionResult.Latitude = Config.Latitude;
                    }
                }

                detectionResult.CameraID = Config.CameraID;
                detectionResult.ObvoBexID = Config.CentralDBID;
                detectionResult.CameraName = Config.CameraName;
                detectionResult.CameraP1 = Config.Param1;
                detectionResult.CameraP2 = Config.Param2;

                detectionResult.LPRServerName = Config.CameraName;
                detectionResult.LPRServerType = Config.CameraType;
                
                // The plate rectangle is given as left, top, right and bottom in pixels and is
                // converted to fractions of the detection frame size. For example, 100, 200, 300,
                // 260 on a 1000 by 500 frame gives X 0.1, Y 0.4, width 0.2 and height 0.12.
                float fw = detectionResult.DetectionFrame.Width;
                float fh = detectionResult.DetectionFrame.Height;
                int x1 = pstPicData.aulLPRRect[0];
                int y1 = pstPicData.aulLPRRect[1];
                int x2 = pstPicData.aulLPRRect[2] - x1;
                int y2 = pstPicData.aulLPRRect[3] - y1;
                detectionResult.NumberPlateBoundingBox = new RectangleF(x1 / fw, y1 / fh, x2 / fw, y2 / fh);
                
                // A result without a detection image is still passed on; it is only logged.
                if (detectionResult.DetectionFrameJPG == null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "No frame received for detection result '" + detectionResult.NumberPlate + "' on camera '" + Config.CameraName + "'");
                }
                // The time is set just before NewResult hands the result on, so it records each
                // callback that got this far.
                LastPlateDetectTime = DateTime.Now;
                NewResult(detectionResult);
            }
            catch (Exception ex)
            {
                // Any failure while building the result is logged, and that capture is not passed
                // on.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info,Config.CameraName + ": Exception in pics call back",ex);
            }
        }

        /// <summary>
        /// Registered in Start only after the picture stream opens, as the parking-status handler
        /// for the same device handle.
        /// </summary>
        public void ParkingStatusCallback(IntPtr lpFindHandle, ref NETSDKHelper.NETDEVSDK.NETDEV_TMS_PARKINGSTATUS_S pstParkStatusData, IntPtr lpUserData)
        {
			string[] _parkingStatus = { "out", "in", "other" };
        }
    }
}
