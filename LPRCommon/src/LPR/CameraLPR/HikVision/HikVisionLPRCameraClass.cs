/*
 * Connects to a plate-reading camera, turns each plate, face or no-plate event it raises into a
 * DetectionResult, and passes results on through NewResult. Start builds and registers the device
 * on a background thread, and Shutdown tears it down; a shared lock makes the two take turns, and
 * a second lock guards the CameraDevice reference that every other method copies before use. A
 * no-plate result is not passed on at once. It waits in UnknownList, and a worker thread emits it
 * two seconds later unless a plate detected after it has arrived by then. Health checks combine
 * ping statistics with the device's unhandled-result count and fill in the firmware and serial
 * fields.
 */
namespace LPRCommon.LPR.CameraLPR.HikVision
{
    using LPRCommon.Config;
    using LPRCommon.GPS;
    using LPRCommon.Utility;
    using LPRCommon.Utility.ErrorHandler;
    using LPRCommon.Utility.SystemTools;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Net.NetworkInformation;
    using System.Threading;

    public class HikVisionLPRCameraClass : LPRCameraClass
    {
        /// <summary>
        /// Guards only the reading and writing of CameraDevice. Methods copy the reference under
        /// this lock and then call the device outside it, so a slow device call never blocks Start
        /// or Shutdown from swapping the reference.
        /// </summary>
        protected object CameraDeviceLockObject;
        protected HikVisionSupport.HikVisionDevice CameraDevice;
        protected HikVisionLPRCameraConfig Config;
        /// <summary>
        /// Holds no-plate results waiting to be emitted, each keyed by the wall-clock time it was
        /// queued rather than its detection time. It is guarded by UnknownListSyncObject.
        /// </summary>
        protected List<KeyValuePair<DateTime, DetectionResult>> UnknownList;
        protected object UnknownListSyncObject;
        protected TrackedThread UnknownProcessorThread;
        /// <summary>
        /// Polled by the ProcessUnknownList loop. Start clears it before launching the worker and
        /// Shutdown sets it before joining.
        /// </summary>
        protected bool bQuitProcessUnknownListThread;
        protected bool bClearUnknownList;
        protected object NewResultSyncObject;
        /// <summary>
        /// Shared by the startup thread and Shutdown so that connecting and disconnecting never
        /// overlap.
        /// </summary>
        protected object StartUpShutdownSyncObject;
        protected GPSDeviceManagerClass GPSDeviceManager;
        protected GPSDeviceClass GPSDevice;
        protected TrackedThread StartUpThread;
        protected object StartupThreadSyncObject;
        /// <summary>
        /// Running totals for the average ping time. Only a successful first ping in
        /// PerformHealthCheck adds to them, so pings in the retry loop are not counted.
        /// </summary>
        protected long TotalPingsSent;
        protected long TotalPingTimes;

        public HikVisionLPRCameraClass(HikVisionLPRCameraConfig conf, GPSDeviceManagerClass gpsdm) : base(conf)
        {
            this.CameraDevice = null;
            CameraDeviceLockObject = new object();
            Config = conf;
            // Starting the clock at construction keeps IsCameraConnected from reporting a stale
            // camera before the first plate arrives.
            this.LastPlateDetectTime = DateTime.Now;
            this.UnknownList = new List<KeyValuePair<DateTime, DetectionResult>>();
            this.UnknownListSyncObject = new object();
            this.bClearUnknownList = false;
            this.NewResultSyncObject = new object();
            this.StartUpShutdownSyncObject = new object();
            this.StartupThreadSyncObject = new object();
            this.GPSDeviceManager = gpsdm;
            this.GPSDevice = null;

            // The GPS device is looked up once here. When none is configured, GPSDevice stays null
            // and positions come from the camera or the fixed config values.
            if (conf.GPSDeviceGuid != Guid.Empty)
            {
                this.GPSDevice = this.GPSDeviceManager.GetDevice(conf.GPSDeviceGuid);
            }

            this.TotalPingsSent = 0;
            this.TotalPingTimes = 0;
        }

        public override bool IsCameraConnected()
        {
            // The camera counts as disconnected once no plate has been seen for 600 seconds: a
            // last plate at t=0 gives false from t=600.001 s onward, even if the device link is
            // up.
            if (this.LastPlateDetectTime.AddSeconds(600) < DateTime.Now)
            {
                return false;
            }

            HikVisionSupport.HikVisionDevice TempCameraDevice = null;
            lock (CameraDeviceLockObject)
            {
                TempCameraDevice = CameraDevice;
            }

            if (TempCameraDevice == null)
            {
                return false;
            }

            // Any results the device still counts as unhandled mean events are not reaching the
            // handler, so this is treated as a failure before the link state is checked.
            if (TempCameraDevice.GetUnhandledLPRResultsCount() > 0)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": Unhandled LPR Results.");
                return false;
            }

            return TempCameraDevice.IsConnected();
        }

        /// <summary>
        /// Returns true at once, whatever happens; the connection is made on a background thread.
        /// Success shows up only as a non-null CameraDevice and later detections.
        /// </summary>
        public override bool Start()
        {
            bool bRet = true;
            // Resetting this gives a fresh camera 600 seconds to report a plate before
            // IsCameraConnected declares it stale.
            this.LastPlateDetectTime = DateTime.Now;

            lock (StartupThreadSyncObject)
            {
                // An earlier startup thread gets up to 3 seconds to finish before a new one
                // replaces it.
                if (StartUpThread != null && !StartUpThread.Join(3000))
                {
                    StartUpThread.Abort();
                }

                StartUpThread = new TrackedThread(
                    new ThreadStart(() =>
                    {
                        // Waits up to 8 seconds for any running Start or Shutdown to finish. If
                        // the wait times out, nothing is changed and only an error is logged.
                        if (Monitor.TryEnter(StartUpShutdownSyncObject, 8000))
                        {
                            try
                            {
                                HikVisionSupport.HikVisionDevice tempDevice = null;

                                tempDevice = new HikVisionSupport.HikVisionDevice();

                                // Handlers are attached before Connect so no event raised during
                                // connection or registration is missed.
                                tempDevice.NewLPRResultEvent += CameraDevice_NewLPRResultEvent;
                                tempDevice.ErrorEvent += CameraDevice_ErrorEvent;

                                if (tempDevice.Connect(Config.Address, Config.Port, Config.Username, Config.Password))
                                {
                                    if (tempDevice.RegisterForAlarms(Config.Channel))
                                    {
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, Config.CameraName + ": connection complete");

                                        // The unknown-list worker is started only after alarms are
                                        // registered, because only then can no-plate results
                                        // arrive to feed it.
                                        this.bQuitProcessUnknownListThread = false;

                                        this.UnknownProcessorThread = new TrackedThread(
                                            new ThreadStart(() =>
                                            {
                                                ProcessUnknownList();
                                            }));
                                        this.UnknownProcessorThread.Name = "Processing Unknown list";
                                        this.UnknownProcessorThread.Start();
                                    }
                                    else
                                    {
                                        // If registration fails, the connected device is
                                        // disconnected and its handlers removed, so a half-set-up
                                        // device is never kept.
                                        tempDevice.Disconnect();

                                        tempDevice.NewLPRResultEvent -= CameraDevice_NewLPRResultEvent;
                                        tempDevice.ErrorEvent -= CameraDevice_ErrorEvent;

                                        tempDevice = null;

                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": Unable to register for alarms.");
                                    }
                                }
                                else
                                {
                                    tempDevice.NewLPRResultEvent -= CameraDevice_NewLPRResultEvent;
                                    tempDevice.ErrorEvent -= CameraDevice_ErrorEvent;

                                    tempDevice = null;

                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": error connecting.");
                                }

                                // This runs on every path out of the try, success or failure.
                                // After a failed connect, CameraDevice becomes null and the other
                                // methods report no device.
                                lock (CameraDeviceLockObject)
                                {
                                    CameraDevice = tempDevice;
                                }
                            }
                            catch (Exception e)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in starting camera:" + Config.CameraName + ":" + e.Message, e);
                            }
                            finally
                            {
                                Monitor.Exit(StartUpShutdownSyncObject);
                            }
                        }
                        else
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": unable to enter critical section.");
                        }

                        StartUpThread = null;
                    }));

                StartUpThread.Name = "HikVision Camera Startup Thread:" + Config.CameraName;
                StartUpThread.Start();
            }

            return bRet;
        }

        private void CameraDevice_ErrorEvent(HikVisionSupport.ErrorLevel Level, string errmsg, string description)
        {
            GlobalErrorHandler.LogMessage((LogLevelEnum)(LogLevelEnum.VeryVerboseDebug - (int)Level), Config.CameraName + ":" + errmsg, null, description);
        }

        protected void CameraDevice_NewLPRResultEvent(HikVisionSupport.HikVisionLPRResult LPRResult)
        {
            // Marks the result handled before any early return, so results dropped by the filters
            // below are also counted as handled.
            LPRResult.bHandled = true;

            // Serialises concurrent callbacks so that LastPlateDetectTime, the unknown list and
            // the order of NewResult calls stay consistent.
            lock (NewResultSyncObject)
            {
                // already got a plate at the same time, no need to record missing plates
                if (LPRResult.DetectionResultype == HikVisionSupport.HikVisionLPRResult.DetectionResultTypeEnum.NoPlateDetected)
                {
                    // Camera doesn't want us to record these
                    if (!Config.RecordMissingPlates)
                    {
                        return;
                    }

                    // We've had a plate detected within the last n seconds, Ignore this
                    if (LastPlateDetectTime.AddSeconds(2) > (DateTime)LPRResult.DetectionTime)
                    {
                        return;
                    }
                }

                DetectionResult NewDetectionResult = new DetectionResult();

                switch (LPRResult.DetectionResultype)
                {
                    case HikVisionSupport.HikVisionLPRResult.DetectionResultTypeEnum.PlateDetected:
                        NewDetectionResult.NumberPlate = LPRResult.NumberPlate;
                        NewDetectionResult.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult;
                        // Only a real plate moves this time forward. Both the 2-second filter
                        // above and the stale-entry check in ProcessUnknownList compare against
                        // it.
                        LastPlateDetectTime = (DateTime)LPRResult.DetectionTime;

                        // We've detected a plate. Clear the UnknownPlate list
                        if (Monitor.TryEnter(UnknownListSyncObject, 200))
                        {
                            UnknownList.Clear();
                            Monitor.Exit(UnknownListSyncObject);
                        }

                        break;
                    case HikVisionSupport.HikVisionLPRResult.DetectionResultTypeEnum.NoPlateDetected:
                        NewDetectionResult.NumberPlate = "<UNKNOWN>";
                        NewDetectionResult.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRUnknownPlate;
                        break;
                    case HikVisionSupport.HikVisionLPRResult.DetectionResultTypeEnum.FaceDetected:
                        NewDetectionResult.NumberPlate = "<FACE>";
                        NewDetectionResult.DetectionResultType = DetectionResult.DetectionResultTypeEnum.FaceDetected;
                        break;
                }

                NewDetectionResult.DetectionTime = (DateTime)LPRResult.DetectionTime;

                // The position comes from one source in priority order: the camera's own fix, then
                // the linked GPS device (which adds height, speed and heading), then the fixed
                // config coordinates.
                if (Config.UseCameraGPS)
                {
                    NewDetectionResult.Longitude = LPRResult.Longitude;
                    NewDetectionResult.Latitude = LPRResult.Latitude;
                }
                else if (this.GPSDevice != null)
                {
                    NewDetectionResult.Longitude = this.GPSDevice.Longitude;
                    NewDetectionResult.Latitude = this.GPSDevice.Latitude;
                    NewDetectionResult.Height = this.GPSDevice.Height;
                    NewDetectionResult.Speed = this.GPSDevice.Speed;
                    NewDetectionResult.Heading = this.GPSDevice.Heading;
                }
                else
                {
                    NewDetectionResult.Longitude = Config.Longitude;
                    NewDetectionResult.Latitude = Config.Latitude;
                }
                NewDetectionResult.CameraID = Config.CameraID;
                NewDetectionResult.ObvoBexID = Config.CentralDBID;
                NewDetectionResult.CameraName = Config.CameraName;

                NewDetectionResult.CameraP1 = Config.Param1;
                NewDetectionResult.CameraP2 = Config.Param2;
                NewDetectionResult.LPRServerName = Config.CameraName;
                NewDetectionResult.LPRServerType = Config.CameraType;

                if (LPRResult.PlateRect != null)
                {
                    RectangleF rect = (RectangleF)LPRResult.PlateRect;
                    NewDetectionResult.NumberPlateBoundingBox = rect;
                }

                if (LPRResult.FrameImageJPG != null)
                {
                    NewDetectionResult.DetectionFrameJPG = LPRResult.FrameImageJPG;

                    // The last-detection image is refreshed at most once every 10 minutes, from
                    // whichever result first arrives after the interval has passed.
                    if (this.LastPlateDetectionImageUpdateTime.AddMinutes(10) < DateTime.Now)
                    {
                        this.LastPlateDetectionImage = NewDetectionResult.DetectionFrameJPG;
                        this.LastPlateDetectionImageUpdateTime = DateTime.Now;
                    }
                }

                if (LPRResult.FrameImage != null)
                {
                    NewDetectionResult.DetectionFrame = LPRResult.FrameImage;

                    if (this.LastPlateDetectionImageUpdateTime.AddMinutes(10) < DateTime.Now)
                    {
                        this.LastPlateDetectionImage = NewDetectionResult.DetectionFrameJPG;
                        this.LastPlateDetectionImageUpdateTime = DateTime.Now;
                    }
                }

                if (LPRResult.NumberPlateImage != null)
                {
                    NewDetectionResult.NextFrame = LPRResult.NumberPlateImage;
                }

                if (LPRResult.NumberPlateImageJPG != null)
                {
                    NewDetectionResult.NextFrameJPG = LPRResult.NumberPlateImageJPG;
                }

                // A missing frame is only logged as info; the result still goes on without an
                // image.
                if (NewDetectionResult.DetectionFrameJPG == null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "No frame received for detection result '" + NewDetectionResult.NumberPlate + "' on camera '" + Config.CameraName + "'");
                }

                // Any other travel direction leaves the result's default value unchanged.
                if (LPRResult.VehicleTravelDirection == HikVisionSupport.HikVisionLPRResult.VehicleTravelDirectionEnum.Towards)
                {
                    NewDetectionResult.VehicleTravelDirection = DetectionResult.VehicleTravelDirectionEnum.Towards;
                }
                else if (LPRResult.VehicleTravelDirection == HikVisionSupport.HikVisionLPRResult.VehicleTravelDirectionEnum.Away)
                {
                    NewDetectionResult.VehicleTravelDirection = DetectionResult.VehicleTravelDirectionEnum.Away;
                }

                // If I don't have a number plate then save this result
                if (NewDetectionResult.DetectionResultType == DetectionResult.DetectionResultTypeEnum.LPRUnknownPlate)
                {
                    // No-plate results are held back so a plate arriving soon after can cancel
                    // them. If the list lock is not obtained within 200 ms, the result is dropped
                    // silently.
                    if (Monitor.TryEnter(this.UnknownListSyncObject, 200))
                    {
                        this.UnknownList.Add(new KeyValuePair<DateTime, DetectionResult>(DateTime.Now, NewDetectionResult));
                        Monitor.Exit(this.UnknownListSyncObject);
                    }
                }
                else
                {
                    // Otherwise raise the new result event.
                    NewResult(NewDetectionResult);
                }
            }
        }

        /// <summary>
        /// The worker thread is stopped first, and only then is the device released, so no queued
        /// result is emitted after the device is gone.
        /// </summary>
        public override bool Shutdown()
        {
            bool bRet = true;

            bQuitProcessUnknownListThread = true;
            if (this.UnknownProcessorThread != null && !this.UnknownProcessorThread.Join(3000))
            {
                this.UnknownProcessorThread.Abort();
            }

            // Waits only 2 seconds for a running startup. On timeout it returns false and leaves
            // the device as it is.
            if (Monitor.TryEnter(StartUpShutdownSyncObject, 2000))
            {
                try
                {
                    HikVisionSupport.HikVisionDevice tempDevice = null;

                    // Setting CameraDevice to null under the lock means other methods see no
                    // device from here on, even while the disconnect is still in progress.
                    lock (CameraDeviceLockObject)
                    {
                        tempDevice = CameraDevice;
                        CameraDevice = null;
                    }

                    if (tempDevice != null)
                    {
                        if (!tempDevice.UnregisterForAlarms(Config.Channel))
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error deregistering camera '" + Config.CameraName + "'");
                        }

                        // The method's result is the outcome of Disconnect alone. A failed
                        // unregister is logged as critical but does not change the return value.
                        bRet = tempDevice.Disconnect();

                        // Handlers are detached only after disconnecting, so events raised during
                        // the disconnect are still logged or processed.
                        tempDevice.NewLPRResultEvent -= CameraDevice_NewLPRResultEvent;
                        tempDevice.ErrorEvent -= CameraDevice_ErrorEvent;
                    }
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in shutting down camera. ", e);
                }
                finally
                {
                    Monitor.Exit(StartUpShutdownSyncObject);
                }
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": unable to enter critical section.");
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Each pass handles at most one entry and then releases the lock, so the event handler can
        /// add or clear entries between passes. A queued result reaches NewResult after about 2
        /// seconds, plus up to one polling sleep.
        /// </summary>
        protected void ProcessUnknownList()
        {
            while (!bQuitProcessUnknownListThread)
            {
                if (Monitor.TryEnter(UnknownListSyncObject, 200))
                {
                    if (this.UnknownList.Count > 0)
                    {
                        try
                        {
                            // Entries are scanned oldest first. One that is neither out of date
                            // nor old enough is skipped, and the scan moves on to the next.
                            foreach (KeyValuePair<DateTime, DetectionResult> kvp in this.UnknownList)
                            {
                                DetectionResult dr = kvp.Value;
                                DateTime time = kvp.Key;

                                // An entry detected before the latest plate is discarded without
                                // being emitted, because a plate arriving after it supersedes the
                                // missed read.
                                if (dr.DetectionTime < this.LastPlateDetectTime)
                                {
                                    UnknownList.Remove(kvp);
                                    // The break after Remove is needed because changing the list
                                    // would make the enumerator throw on its next step. The
                                    // remaining entries are handled in later passes.
                                    break;
                                }

                                // The age is measured from when the entry was queued, not from
                                // detection time: an entry queued at wall time T is emitted on the
                                // first pass after T+2 s.
                                if (time.AddSeconds(2) < DateTime.Now)
                                {
                                    UnknownList.Remove(kvp);
                                    // NewResult is called while the list lock is held, so the
                                    // event handler's 200 ms TryEnter on this lock can time out
                                    // while a slow consumer runs.
                                    NewResult(dr);
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in processing UnknownList. ", e);
                        }

                        Monitor.Exit(UnknownListSyncObject);
                    }
                    else
                    {
                        Monitor.Exit(UnknownListSyncObject);
                        // Sleeps 250 ms when the list is empty and 100 ms when the lock is busy. A
                        // non-empty list is rescanned with no sleep at all.
                        Thread.Sleep(250);
                    }
                }
                else
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Returns false when there is no device as well as when the device rejects the focus
        /// request.
        /// </summary>
        public override bool Autofocus()
        {
            HikVisionSupport.HikVisionDevice TempCameraDevice = null;

            lock (CameraDeviceLockObject)
            {
                TempCameraDevice = CameraDevice;
            }

            return TempCameraDevice != null && TempCameraDevice.AutoFocus(Config.Channel);
        }

        /// <summary>
        /// Returns true whenever a device is present. The result of the device's Reboot call is not
        /// used.
        /// </summary>
        public override bool Reboot()
        {
            HikVisionSupport.HikVisionDevice TempCameraDevice = null;

            lock (CameraDeviceLockObject)
            {
                TempCameraDevice = CameraDevice;
            }

            if (TempCameraDevice != null)
            {
                TempCameraDevice.Reboot();
                return true;
            }

            return false;
        }

        public override void PerformHealthCheck()
        {
            // The base check runs first, then HealthStatus is rebuilt from scratch. Each check
            // below appends its own line and may lower Health.
            base.PerformHealthCheck();

            HealthStatus = "";

            Ping ping = new Ping();
            PingReply pingresult = ping.Send(Config.Address, 1000);
            if (pingresult.Status == IPStatus.Success)
            {
                // The average is the integer mean of first-try successes only: round trips of 10,
                // 20 and 30 ms give a total of 60 over 3 pings, so the average is 20.
                this.LatestPingTime = (int)pingresult.RoundtripTime;

                this.TotalPingsSent++;
                this.TotalPingTimes = this.TotalPingTimes + this.LatestPingTime;
                this.AveragePingTime = (int)(this.TotalPingTimes / this.TotalPingsSent);

                Health = HealthStatusEnum.Ok;
                HealthStatus += "Ping Time: " + this.LatestPingTime.ToString() + "ms" + Environment.NewLine;
            }
            else
            {
                int TotalFailed = 0;
                int TotalOkay = 0;
                int TotalPings = 10;

                // If we fail the initial ping, we'll try a total of 10 times
                for (int i = 0; i < TotalPings; i++)
                {
                    pingresult = ping.Send(Config.Address, 1000);
                    this.LatestPingTime = (int)pingresult.RoundtripTime;

                    if (pingresult.Status == IPStatus.Success)
                    {
                        TotalOkay++;
                    }
                    else
                    {
                        TotalFailed++;
                    }
                }

                // All ten succeeding means the first failure was a blip and the health is Ok.
                if (TotalOkay == TotalPings)
                {
                    Health = HealthStatusEnum.Ok;
                    HealthStatus += "Ping Time: " + this.LatestPingTime.ToString() + "ms" + Environment.NewLine;
                }
                else if ((float)TotalOkay / (float)TotalPings > 0.8)
                {
                    // -1 marks the latest ping time as not valid whenever packets were lost.
                    this.LatestPingTime = -1;

                    int loss = (int)((float)TotalFailed / (float)TotalPings * 100.0);

                    HealthStatus += "Ping Warning: " + loss.ToString() + "% ping packets lost." + Environment.NewLine;
                    Health = HealthStatusEnum.Warning;
                }
                else
                {
                    this.LatestPingTime = -1;

                    int loss = (int)((float)TotalFailed / (float)TotalPings * 100.0);
                    HealthStatus += "Ping Error: " + loss.ToString() + "% ping packets lost." + Environment.NewLine;
                    Health = HealthStatusEnum.Error;
                }
            }

            HikVisionSupport.HikVisionDevice d = null;
            lock (CameraDeviceLockObject)
            {
                d = CameraDevice;
            }

            if (d != null)
            {
                // A device that reports unhandled results forces Error, even when the ping
                // succeeded.
                if (d.GetUnhandledLPRResultsCount() > 0)
                {
                    if (HealthStatus.Length > 0)
                    {
                        HealthStatus += " - ";
                    }
                    HealthStatus += "Missing LPR Results" + Environment.NewLine;
                    Health = HealthStatusEnum.Error;
                }

                // Firmware and serial number are read from the device on every check while it is
                // present, and are left unchanged when it is not.
                FirmwareVersion = d.GetFirmwareVersion();
                SerialNumber = d.GetSerialNumber();
            }
            else
            {
                // A missing device is an Error whatever the ping result, because Start may have
                // failed or Shutdown may already have run.
                if (HealthStatus.Length > 0)
                {
                    HealthStatus += " - ";
                }

                HealthStatus += "Unable to connect to the device." + Environment.NewLine;
                Health = HealthStatusEnum.Error;
            }

            // When everything is Ok, the collected text, including the ping time, is replaced by a
            // plain "OK".
            if (Health == HealthStatusEnum.Ok)
            {
                HealthStatus = "OK";
            }
        }
    }
}
