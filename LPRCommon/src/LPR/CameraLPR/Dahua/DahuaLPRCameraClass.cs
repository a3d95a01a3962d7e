/*
 * Logs into a traffic camera through the NetSDK client, subscribes to its analysis picture events,
 * and turns each traffic junction event into a DetectionResult that it passes to NewResult. Start
 * and Shutdown share one lock. Start calls Connect to get a login handle and then registers
 * AnalyserCB on the configured channel. Shutdown calls Disconnect to log out. The SDK is
 * initialised once per process through a static flag. PerformHealthCheck combines ping results
 * with the login state, and IsCameraConnected treats five minutes without a plate read as a lost
 * connection.
 */
using LPRCommon.Config;
using LPRCommon.GPS;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using NetSDKCS;
using PlaySDK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace LPRCommon.LPR.CameraLPR.Dahua
{
    /// <summary>
    /// Camera driver on top of LPRCameraClass. Its login handle, connection flag and error message
    /// are read and written both by SDK callbacks and by the start, stop and health calls.
    /// </summary>
    public class DahuaLPRCameraClass : LPRCameraClass
    {
        /// <summary>
        /// Describes one channel of the logged-in device. ToString returns Name so the object can
        /// be shown directly in a list.
        /// </summary>
        public class ChannelDetails
        {
            public string Name;
            public Int16 CameraNumber;
            override public string ToString()
            {
                return Name;
            }
        }
        /// <summary>
        /// Process-wide flag. Once NETClient.Init succeeds, later instances skip initialisation, so
        /// only the DisconnectCB of the instance that initialised the SDK is registered.
        /// </summary>
        private static bool bSDKInit = false;
        private static readonly List<DahuaLPRCameraClass> Instances = new List<DahuaLPRCameraClass>();

        /// <summary>
        /// Delegates are held in fields so the garbage collector cannot collect them while native
        /// code still holds the callback pointer.
        /// </summary>
        private static fDisConnectCallBack DisconnectCallback;
        private fAnalyzerDataCallBack AnalyserCallback;
        protected bool bConnected;
        protected DahuaLPRCameraConfig Config;
        /// <summary>
        /// Lock shared by Start and Shutdown so login and logout never overlap; each waits at most
        /// two seconds for it.
        /// </summary>
        protected object StartUpShutdownSyncObject;
        protected bool bQuitProcessingThread;
        protected TrackedThread ProcessorThread;
        protected SortedList<string, DateTime> RepeatPlateList;
        public String LastErrorMessage { get; protected set; }
        protected GPSDeviceManagerClass GPSDeviceManager;
        protected GPSDeviceClass GPSDevice;
        /// <summary>
        /// Running totals over successful single pings, used to derive AveragePingTime as
        /// TotalPingTimes divided by TotalPingsSent.
        /// </summary>
        protected Int64 TotalPingsSent;
        protected Int64 TotalPingTimes;
        /// <summary>
        /// Filled in by NETClient.Login; GetCameraList reads its channel count.
        /// </summary>
        protected NET_DEVICEINFO_Ex DeviceInfo;
        /// <summary>
        /// Login handle from NETClient.Login. IntPtr.Zero means not logged in, and Disconnect,
        /// DisconnectCB and PerformHealthCheck all test for it.
        /// </summary>
        private IntPtr LoginID = IntPtr.Zero;
        /// <summary>
        /// The GPS device is looked up only when both a non-empty Guid and a manager are supplied.
        /// Otherwise GPSDevice stays null and AnalyserCB falls back to the configured coordinates.
        /// </summary>
        public DahuaLPRCameraClass(DahuaLPRCameraConfig config, GPSDeviceManagerClass gpsdm) : base(config)
        {
            this.LastErrorMessage = "No Error";
            this.Config = config;
            this.StartUpShutdownSyncObject = new Object();
            this.bConnected = false;
            this.RepeatPlateList = new SortedList<string, DateTime>();
            this.GPSDeviceManager = gpsdm;
            this.GPSDevice = null;                     // GPS device selected for this camera, if any
            if (this.Config.GPSDeviceGuid != Guid.Empty && this.GPSDeviceManager!=null)
            {
                this.GPSDevice = this.GPSDeviceManager.GetDevice(this.Config.GPSDeviceGuid);
            }
            // Runs only if no earlier instance initialised the SDK successfully. A failed Init
            // leaves bSDKInit false so the next instance tries again, and exceptions are logged
            // rather than thrown so construction still completes.
            if (!bSDKInit)
            {  
                DisconnectCallback = DisconnectCB;
                try
                {
                    bSDKInit = NETClient.Init(DisconnectCallback, IntPtr.Zero, null);
                    if (!bSDKInit)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to init Dahua SDK");
                        LastErrorMessage = "Unable to init Dahua SDK";
                    }
                    else
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Init Dahua SDK successful");
                    }
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error initialising SDK for camera '" + this.Config.CameraName + "':" + e.Message, e);
                }
            }
        }

        
        /// <summary>
        /// Returns false once the last plate read is more than 300 seconds old, even if the login
        /// is still open; for example, a read 301 seconds ago reports disconnected. Otherwise it
        /// returns the flag set by Connect and cleared by Disconnect or DisconnectCB.
        /// </summary>
        public override Boolean IsCameraConnected()
        {
            if (LastPlateDetectTime.AddSeconds(300) < DateTime.Now)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "No plate read for 5 minutes, assume the camera is disconnected.");
                return false;
            }
            return this.bConnected;
        }


        /// <summary>
        /// The quit flag is set before taking the lock so it takes effect even if the lock cannot
        /// be acquired. Returns false only when the lock is not acquired within two seconds, and
        /// returns true even if Disconnect threw, because that error is only logged and stored.
        /// </summary>
        public override Boolean Shutdown()
        {
            bQuitProcessingThread = true;
            if (Monitor.TryEnter(StartUpShutdownSyncObject, 2000))
            {
                try
                {
                    this.Disconnect();
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in shutting down camera. ", e);
                    this.LastErrorMessage = e.Message;
                }
                finally
                {
                    Monitor.Exit(StartUpShutdownSyncObject);
                }
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, this.Config.CameraName + ": unable to enter critical section.");
                this.LastErrorMessage = "Unable to enter critical section.";
                return false;
            }
            return true;
        }


        /// <summary>
        /// Called by the SDK for every analysis event, and only traffic junction events become
        /// results. Every exception is caught and logged so none propagates back into native code,
        /// and the return value is always 0.
        /// </summary>
        public int AnalyserCB(IntPtr lAnalyzerHandle, uint dwEventType, IntPtr pEventInfo, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser, int nSequence, IntPtr reserved)
        {
            // dwEventType identifies what event, what should be in pEventInfo
            //   EVENT_IVS_TRAFFICJUNCTION 23 //交通卡口 pEventInfo is DEV_EVENT_TRAFFICJUNCTION_INFO
            try
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": New event:" + dwEventType.ToString());
                if (dwEventType == (uint)EM_EVENT_IVS_TYPE.TRAFFICJUNCTION)
                {
                    // Copies the native event structure into a managed struct, since pEventInfo
                    // belongs to the SDK call.
                    NET_DEV_EVENT_TRAFFICJUNCTION_INFO EvtInfo = (NET_DEV_EVENT_TRAFFICJUNCTION_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFICJUNCTION_INFO));

                    DetectionResult newResult = new DetectionResult();
                    byte[] PlateNumberUTF8 = EvtInfo.stTrafficCar.szPlateNumber;
                    // The plate field is a fixed-size byte array, so the decoded string contains
                    // NUL characters. These are turned into spaces, trailing spaces are trimmed,
                    // and an empty result becomes "No Plate".
                    String plate = Encoding.UTF8.GetString(PlateNumberUTF8, 0, PlateNumberUTF8.Length);
                    plate = plate.Replace('\x0000', ' ');
                    plate = plate.TrimEnd(' ');
                    if (plate.Length == 0)
                        plate = "No Plate";
                    newResult.NumberPlate = plate;
                    newResult.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult;
                    // Built from the event's UTC fields with an unspecified DateTime kind.
                    // Out-of-range fields throw into the catch below, which drops the event.
                    newResult.DetectionTime = new DateTime((Int32)EvtInfo.UTC.dwYear, (Int32)EvtInfo.UTC.dwMonth, (Int32)EvtInfo.UTC.dwDay, (Int32)EvtInfo.UTC.dwHour, (Int32)EvtInfo.UTC.dwMinute, (Int32)EvtInfo.UTC.dwSecond); ;

                    // Location priority works as follows. Camera GPS is not supported and leaves
                    // the coordinates unset. Otherwise the linked GPS device supplies position,
                    // height, speed and heading. Failing that, only the configured longitude and
                    // latitude are used.
                    if (this.Config.UseCameraGPS)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, this.Config.CameraName + ": On camera GPS not supported.");
                    }
                    else if (this.GPSDevice != null)
                    {
                        newResult.Longitude = this.GPSDevice.Longitude;
                        newResult.Latitude = this.GPSDevice.Latitude;
                        newResult.Height = this.GPSDevice.Height;
                        newResult.Speed = this.GPSDevice.Speed;
                        newResult.Heading = this.GPSDevice.Heading;
                    }
                    else
                    {
                        newResult.Longitude = this.Config.Longitude;
                        newResult.Latitude = this.Config.Latitude;
                    }

                    newResult.CameraID = this.Config.CameraID;
                    newResult.ObvoBexID = this.Config.CentralDBID;
                    newResult.CameraName = this.Config.CameraName;
                    newResult.CameraP1 = this.Config.Param1;
                    newResult.CameraP2 = this.Config.Param2;
                    newResult.LPRServerName = this.Config.CameraName;
                    newResult.LPRServerType = this.Config.CameraType;

                    // The event's resolution is only a starting value. It is replaced by the
                    // decoded snapshot's size, which is what the bounding box is scaled against.
                    float width = EvtInfo.stuResolution.snWidth;
                    float height = EvtInfo.stuResolution.snHight;

                    {
                        // Copies dwBufSize bytes of the snapshot into managed memory and decodes
                        // them. A buffer that is not a readable image throws, and the catch then
                        // drops the whole result.
                        byte[] fileData = new byte[dwBufSize];
                        Marshal.Copy(pBuffer, fileData, 0, (Int32)dwBufSize);
                        using (MemoryStream s = new MemoryStream(fileData))
                        using (Bitmap bmp = (Bitmap)Bitmap.FromStream(s))
                        {
                        height = bmp.Height;
                        width = bmp.Width;
                        
                        if (s != null)
                        {
                            newResult.DetectionFrame = new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(bmp);

                            // Converts the pixel box into fractions of the image size. For
                            // example, left 400, top 300, right 600 and bottom 350 in a 1920 by
                            // 1080 image give x 0.208, y 0.278, width 0.104 and height 0.046.
                            Int32 x = EvtInfo.stuObject.stuOriginalBoundingBox.nLeft;
                            Int32 y = EvtInfo.stuObject.stuOriginalBoundingBox.nTop;
                            Int32 rh = EvtInfo.stuObject.stuOriginalBoundingBox.nBottom - y;
                            Int32 rw = EvtInfo.stuObject.stuOriginalBoundingBox.nRight - x;
                            newResult.NumberPlateBoundingBox = new RectangleF(x / width, y / height, rw / width, rh / height);
                        }
                        }
                    }
                    // Reached only when decoding succeeded, so every result passed on carries a
                    // frame and a bounding box.
                    NewResult(newResult);
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, this.Config.CameraName + ": AnalyzerCB: Unhandled event received.");
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, this.Config.CameraName + ": Error AnalyzerCB: " + e.Message, e);
                LastErrorMessage = e.Message;
            }
            return 0;
        }

        /// <summary>
        /// Returns true only when the login inside the lock succeeds. The quit flag is cleared
        /// first so that an earlier Shutdown does not affect the new run.
        /// </summary>
        public override bool Start()
        {
            bool retVal = false;

            {
                if (Monitor.TryEnter(StartUpShutdownSyncObject, 2000))
                {
                    try
                    {
                        this.bQuitProcessingThread = false;
                        bool bConnection = Connect();
                        if (bConnection)
                        {
                            // Subscribes to all event types on the configured channel; AnalyserCB
                            // filters them down to traffic junction events.
                            AnalyserCallback = AnalyserCB;
                            OriginalSDK.CLIENT_RealLoadPictureEx(LoginID, (int)this.Config.ChannelNumber, (UInt32)EM_EVENT_IVS_TYPE.ALL, true, AnalyserCallback, IntPtr.Zero, IntPtr.Zero);
                            // Create the processing thread
                            this.ProcessorThread = new TrackedThread(() =>
                            {
                            });
                            this.ProcessorThread.Name = "DahuaCamera: " + this.Config.CameraName;
                            this.ProcessorThread.Start();
                            retVal = true;
                        }
                    }
                    catch (Exception e)
                    {
                        this.LastErrorMessage = e.Message;
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in starting camera. ", e);
                    }
                    finally
                    {
                        Monitor.Exit(StartUpShutdownSyncObject);
                    }
                }
                else
                {
                    this.LastErrorMessage = "Unable to enter critical section.";
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, this.Config.CameraName + ": unable to enter critical section.");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds one entry per channel reported at login, with CameraNumber counted from 0 and
        /// names counted from 1. For example, nChanNum 2 gives "Channel 1" with number 0 and
        /// "Channel 2" with number 1. Before any login DeviceInfo holds zero channels, so the list
        /// is empty.
        /// </summary>
        public List<ChannelDetails> GetCameraList()
        {
            List<ChannelDetails> retVal = new List<ChannelDetails>();

            if (this.DeviceInfo.nChanNum != 0)
            {
                Int32 channels = DeviceInfo.nChanNum;
                for (Int16 c = 0; c < channels; c++)
                {
                    ChannelDetails newChan = new ChannelDetails();
                    newChan.CameraNumber = c;
                    newChan.Name = "Channel " + (c + 1).ToString();
                    retVal.Add(newChan);
                }
            }
            return retVal;
        }


        /// <summary>
        /// Drops any existing login first, then logs in over TCP. A non-zero handle marks the
        /// camera connected and resets LastPlateDetectTime, giving IsCameraConnected a fresh
        /// five-minute window. Any exception is logged, stored in LastErrorMessage, and leads to a
        /// false return.
        /// </summary>
        private bool Connect()
        {
            LastErrorMessage = "Unknown error";
            if (bConnected)
                Disconnect();
            this.bConnected = false;
            if (this.Config == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, this.Config.CameraName + ": Camera config parameter is null.");
                throw new ArgumentNullException();
            }
            try
            {
                DeviceInfo = new NET_DEVICEINFO_Ex();
                LoginID = NETClient.Login(this.Config.Address, (UInt16)this.Config.Port, this.Config.Username, this.Config.Password, EM_LOGIN_SPAC_CAP_TYPE.TCP, IntPtr.Zero, ref this.DeviceInfo);
                if (LoginID != IntPtr.Zero)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": Connection succeeded.");
                    LastErrorMessage = "No Error";
                    this.bConnected = true;
                    this.LastPlateDetectTime = DateTime.Now;
                    lock (Instances)
                    {
                        if (!Instances.Contains(this))
                            Instances.Add(this);
                    }
                    return true;
                }

                this.bConnected = false;

            }
            catch (NETClientExcetion e)
            {
                // SDK exceptions are logged at Error level; any other exception is logged at
                // Critical.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, this.Config.CameraName + ": " + e.Message, e);
                LastErrorMessage = e.Message;
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, this.Config.CameraName + ": " + e.Message, e);
                LastErrorMessage = e.Message;
            }
            return false;

        }

        // Disconnect from Camera
        private void Disconnect()
        {
            // Clears the flag before logging out, and clears LoginID even when Logout throws, so
            // later checks always see the camera as logged out.
            this.bConnected = false;

            if (LoginID != IntPtr.Zero)
            {
                try
                {
                    NETClient.Logout(LoginID);
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error logging out of cameras '" + this.Config.CameraName + "':" + e.Message, e);
                }
            }
            LoginID = IntPtr.Zero;
            lock (Instances)
            {
                Instances.Remove(this);
            }
        }

        /// <summary>
        /// Registered through NETClient.Init and called by the SDK when a connection drops. It
        /// hands the call to the instance whose LoginID matches the lLoginID argument, which
        /// repeats the cleanup done by Disconnect.
        /// </summary>
        private void DisconnectCB(IntPtr lLoginID, IntPtr pchDVRIP, Int32 nDVRPort, IntPtr dwUser)
        {
            DahuaLPRCameraClass target;
            lock (Instances)
            {
                target = Instances.Find(c => c.LoginID == lLoginID);
                if (target == this)
                    Instances.Remove(this);
            }
            if (target == null)
                return;
            if (target != this)
            {
                target.DisconnectCB(lLoginID, pchDVRIP, nDVRPort, dwUser);
                return;
            }
            this.bConnected = false;

            if (LoginID != IntPtr.Zero)
            {
                try
                {
                    NETClient.Logout(LoginID);
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error logging out of cameras '" + this.Config.CameraName + "':" + e.Message, e);
                }
            }
            LoginID = IntPtr.Zero;
            
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Connection to camera '" + this.Config.CameraName + "' lost.");
        }
        #region Register lens settings
        /// <summary>
        /// Reports success without sending anything to the camera.
        /// </summary>
        public override Boolean Autofocus()
        {
            return true;
        }


        public void SnapRevCallBack(IntPtr lLoginID, System.IntPtr pBuf, uint RevLen, uint EncodeType, uint CmdSerial, IntPtr dwUser)
        {
        }


        /// <summary>
        /// Reports success without sending anything to the camera.
        /// </summary>
        public override bool Reboot()
        {
            return true;
        }

        /// <summary>
        /// Sends one ping. On success it updates the running average and marks health Ok; on
        /// failure it sends 20 more pings and grades the loss. The login check comes last and can
        /// override the ping grade with Error.
        /// </summary>
        public override void PerformHealthCheck()
        {
            base.PerformHealthCheck();

            // The status text is rebuilt from empty on each check, with each finding appended as
            // its own line.
            this.HealthStatus = ""; 
            Ping ping = new Ping();
            PingReply r = ping.Send(this.Config.Address);
            if (r.Status == IPStatus.Success)
            {
                this.LatestPingTime = (int)r.RoundtripTime;
                this.TotalPingsSent++;
                this.TotalPingTimes += (long)this.LatestPingTime;
                // Integer average in milliseconds; for example, a total of 30 ms over 3 pings
                // gives 10. The totals grow only on this first-ping success path.
                this.AveragePingTime = (int)(this.TotalPingTimes / this.TotalPingsSent);
                this.Health = HealthStatusEnum.Ok;

                this.HealthStatus += "Ping Time: " + this.LatestPingTime.ToString() + "ms" + System.Environment.NewLine;
            }
            else
            {
                // Grades the 20 retries. All successes give Ok, a success ratio above 0.8 gives
                // Warning, and anything lower gives Error. For example, 18 successes give Warning
                // with 10% lost, and 10 successes give Error with 50% lost.
                int failCount = 0;
                int successCount = 0;
                int totalCount = 20;
                for (int i = 0; i < totalCount; i++)
                {
                    r = ping.Send(this.Config.Address);
                    // Keeps the round trip of the last retry. It is reported only when all retries
                    // succeed; otherwise it is overwritten with -1.
                    this.LatestPingTime = (int)r.RoundtripTime;
                    if (r.Status == IPStatus.Success)
                    {
                        successCount++;
                    }
                    else
                    {
                        failCount++;
                    }
                }

                if(successCount == totalCount)
                {
                    this.Health = HealthStatusEnum.Ok;
                    this.HealthStatus += "Ping Time: " + this.LatestPingTime.ToString() + "ms" + System.Environment.NewLine;
                }
                else if(((float)successCount / (float)totalCount) > 0.8)
                {
                    this.LatestPingTime = -1;
                    int i = (int)(((float)failCount / (float)totalCount) * 100);
                    this.HealthStatus += "Ping Warning: " + i.ToString() + "% ping packets lost." + System.Environment.NewLine;
                    this.Health = HealthStatusEnum.Warning;
                }
                else
                {
                    this.LatestPingTime = -1;
                    int i = (int)(((float)failCount / (float)totalCount) * 100);
                    this.HealthStatus += "Ping Error: " + i.ToString() + "% ping packets lost." + System.Environment.NewLine;
                    this.Health = HealthStatusEnum.Error;
                }
            }

            {
                // Checked after the ping grading so that a reachable but logged-out camera is
                // still reported as Error.
                if (this.LoginID == IntPtr.Zero)
                {
                    this.Health = HealthStatusEnum.Error;
                    this.HealthStatus += "Not logged into the camera." + System.Environment.NewLine;
                }
            }
            // If we have not had any issues detected, report as OK
            if (this.HealthStatus.Length == 0)
            {
                this.HealthStatus = "OK";
            }

        }

        #endregion

        #region Real Play Callback Functions
        /// <summary>
        /// Returns immediately, so a real-play disconnect does not change the connection state.
        /// </summary>
        private void RealPlayDisConnectCallBack(IntPtr lOperateHandle, EM_REALPLAY_DISCONNECT_EVENT_TYPE dwEventType, IntPtr param, IntPtr dwUser)
        {
            return;
        }

        /// <summary>
        /// Writes each live stream block to the console and feeds it to the play SDK's source
        /// buffer through SET_SRCBUF. Exceptions are logged so they do not propagate back into
        /// native code.
        /// </summary>
        private void RealDataCallBack(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, Int32 param, IntPtr dwUser)
        {
            Console.WriteLine("New data " + dwBufSize.ToString() + " " + param.ToString());
            try
            {
                NETPlay.NETPlayControl(PLAY_COMMAND.SET_SRCBUF, 0, pBuffer, dwBufSize);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, this.Config.CameraName + ": Exception in cbRealDataFun:" + e.Message, e);
            }
        }
        #endregion

        #region Play callback function
        /// <summary>
        /// Passes each frame buffer and its dimensions to HikVisionUtility.ConvertYV12toBGR,
        /// logging any exception instead of letting it escape the callback.
        /// </summary>
        private void displayFunc(int nPort, IntPtr pBuf, int nSize, int nWidth, int nHeight, int nStamp, int nType, int nReceaved)
        {
            try
            {
                HikVisionSupport.HikVisionUtility.ConvertYV12toBGR(pBuf, nWidth, nHeight);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, this.Config.CameraName + ": Exception in displayfunc:" + e.Message, e);
            }
        }

        #endregion
    }


    

}
