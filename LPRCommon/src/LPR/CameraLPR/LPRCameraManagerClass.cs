/*
 * Starts and supervises the LPR cameras and handheld devices listed in the data server's
 * configuration, within the limits the licence allows, and passes their detections through the
 * plate filter to one event. Start checks the licence, stops any earlier monitor thread, rebuilds
 * the filter and creates one device object per enabled configuration by its exact type, then
 * starts a monitor thread. That thread reconnects disconnected cameras about every 30 seconds and
 * runs health checks about every 120 seconds, queuing email and Telegram alerts on a status change
 * and withdrawing queued ones when a camera recovers. The shared LPRCameras list is changed only
 * under a lock on itself, by Start, Shutdown and ConfigurationChanged. Handheld HTTP posts are
 * routed to the matching device by their device ID.
 */
using System;
using System.Collections.Generic;
using System.Net;
using LPRCommon.Alerts;
using LPRCommon.Config;
using LPRCommon.GPS;
using LPRCommon.Licensing;
using LPRCommon.LPR.CameraLPR.Axis;
using LPRCommon.LPR.CameraLPR.Dahua;
using LPRCommon.LPR.CameraLPR.GateKeeper;
using LPRCommon.LPR.CameraLPR.GeoVision;
using LPRCommon.LPR.CameraLPR.HikVision;
using LPRCommon.LPR.CameraLPR.LPRServer;
using LPRCommon.LPR.CameraLPR.MileSight;
using LPRCommon.LPR.CameraLPR.Provision;
using LPRCommon.LPR.CameraLPR.TMT;
using LPRCommon.LPR.CameraLPR.Unv;
using LPRCommon.LPR.CameraLPR.Wisenet;
using LPRCommon.LPR.CameraLPR.Tattile;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Scheduler.Tasks.EmailTask;
using LPRCommon.Scheduler.Tasks.TelegramTask;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.LPR.CameraLPR
{
    /// <summary>
    /// Start may be called again after Shutdown or through ConfigurationChanged, and each call
    /// rebuilds the device list and the monitor thread.
    /// </summary>
    public class LPRCameraManagerClass
    {
        /// <summary>
        /// Holds only devices that were actually created and started, and serves as the lock object
        /// for every add, clear and monitor pass.
        /// </summary>
        protected List<LPRCameraClass> LPRCameras;
        
        /// <summary>
        /// Number of non-handheld cameras started by the last Start; it is reset to zero at each
        /// Start and compared with LicenceManager.LPRCameras.
        /// </summary>
        public int CameraCount { get; set; }
        /// <summary>
        /// Number of GateKeeper handheld devices started by the last Start, counted separately and
        /// compared with LicenceManager.Handhelds.
        /// </summary>
        public int HandheldCount { get; set; }
        
        protected LicenceManagerClass LicenceManager;
        protected GPSDeviceManagerClass GPSDeviceManager;
        
        protected DataServer.DataServerClass DataServer;
        
        /// <summary>
        /// Checks each camera's plate against DataServerConfig.PlateFiltering before it is passed on;
        /// built from the configuration on every Start.
        /// </summary>
        protected PlateFilteringProcessorClass PlateFilter;

        /// <summary>
        /// Runs MonitorCameras; it is null before the first licensed Start and after Shutdown.
        /// </summary>
        protected TrackedThread StartUpAndMonitoringThread;
        /// <summary>
        /// Stop flag polled by the monitor loop; MonitorCameras clears it on entry, so setting it
        /// before a new thread starts does not stop the new loop.
        /// </summary>
        protected bool bQuitCameraMonitorThread;
        
        public delegate void LPRCameraManagerClassNewDetectionResultHandler(DetectionResult dr);

        /// <summary>
        /// Raised only for results that pass the plate filter, on the same thread that raised the
        /// camera's own callback.
        /// </summary>
        public event LPRCameraManagerClassNewDetectionResultHandler NewDetectionResultCallback;
        
        /// <summary>
        /// Only stores the dependencies; no device is created or started until Start.
        /// </summary>
        public LPRCameraManagerClass(DataServer.DataServerClass ds, LicenceManagerClass lm, GPSDeviceManagerClass gpsdm)
        {
            DataServer = ds;
            LPRCameras = new List<LPRCameraClass>();
            LicenceManager = lm;
            StartUpAndMonitoringThread = null;
            GPSDeviceManager = gpsdm;
        }
        
        /// <summary>
        /// Start does not shut down or clear devices already in LPRCameras, so a caller must do
        /// that first, as ConfigurationChanged and Shutdown do.
        /// </summary>
        public void Start()
        {
            // Only a full or trial licence lets cameras start; any other status logs and returns,
            // leaving the current monitor thread and devices as they are.
            if( LicenceManager.CurrentStatus.LicenceStatus != LicenceServerClass.LicenceEntry.LicenceStatusEnum.FullLicence && 
                LicenceManager.CurrentStatus.LicenceStatus != LicenceServerClass.LicenceEntry.LicenceStatusEnum.TrialLicence)
            {
                GlobalErrorHandler.LogMessage( LogLevelEnum.Error,"Data Server is not licensed, unable to start monitoring cameras.");
                return;
            }

            // Stops the previous monitor loop so that only one loop walks the list: the flag is
            // set, the thread gets up to 5 seconds to notice it, and is aborted after that.
            if (StartUpAndMonitoringThread != null )
            {
                bQuitCameraMonitorThread = true;
                
                if (!StartUpAndMonitoringThread.Join(5000))
                {
                    StartUpAndMonitoringThread.Abort();
                }

                StartUpAndMonitoringThread = null;
            }
            
            // The counters restart on each pass, so the licence limits apply to this configuration
            // only; with a licence for 2 cameras and three enabled camera configs, the third is
            // logged and skipped.
            CameraCount = 0;
            HandheldCount = 0;

            // The filter is rebuilt from the current configuration; when PlateFiltering is null
            // the filter is null and the detection callback passes every result on.
            PlateFilter = DataServer.Configuration.PlateFiltering != null ? new PlateFilteringProcessorClass(DataServer.Configuration.PlateFiltering) : null;
            
            // Configurations are taken in list order, so when a licence limit is reached the
            // earlier entries get the slots.
            foreach (var camconfig in DataServer.Configuration.LPRCameras )
            {

                // Disabled entries are never created, so they take no licence slot and never
                // appear in LPRCameras.
                if (camconfig.Disabled)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Camera '" + camconfig.CameraName +"' disabled and not started.");
                    continue;
                }

                // Types are matched with an exact GetType comparison; a configuration whose
                // runtime type matches none of the branches is neither started nor counted, and
                // nothing is logged for it.
                if (camconfig.GetType() == typeof(GateKeeperDeviceConfig))
                {
                    // Handhelds are checked against their own limit and then skip the camera check
                    // through the continue below, so they never use a camera slot.
                    if( HandheldCount >= LicenceManager.Handhelds )
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Maximum number of LPR cameras exceeded, camera '"+ camconfig.CameraName +"' not started.");
                        continue;
                    }
                    if (camconfig.GetType() == typeof(GateKeeperDeviceConfig))
                    {
                        // Subscribing before Start means any result the device raises once it
                        // starts reaches cam_NewDetectionResultCallback.
                        var cam = new GateKeeperHandheldDeviceClass((GateKeeperDeviceConfig) camconfig, GPSDeviceManager);
                        cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                        cam.Start();

                        // The add is locked because the monitor loop, Shutdown,
                        // ConfigurationChanged and AutoFocus lock the same list while walking it.
                        lock (LPRCameras)
                        {
                            LPRCameras.Add(cam);
                        }
                        HandheldCount++;
                    }
                    continue;
                }
                
                // This check comes before the type dispatch, so once the limit is reached even a
                // configuration of an unhandled type is logged as exceeding it.
                if( CameraCount >= LicenceManager.LPRCameras )
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Maximum number of LPR cameras exceeded, camera '"+ camconfig.CameraName +"' not started.");
                    continue;
                }
                
                // Each branch follows the same steps: build the device from its typed
                // configuration, subscribe, start, add under the lock, then count it. An exception
                // from a constructor or Start leaves this method before the monitor thread is
                // created.
                if (camconfig.GetType() == typeof(HikVisionLPRCameraConfig))
                {
                    var cam = new HikVisionLPRCameraClass((HikVisionLPRCameraConfig) camconfig,  GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();

                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else  if (camconfig.GetType() == typeof(TMTLPRCameraConfig))
                {
                    var cam = new TMTLPRCameraClass((TMTLPRCameraConfig) camconfig,  GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();

                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else if(camconfig.GetType() == typeof(TattileLPRCameraConfig))
                {
                    var cam = new TattileLPRCameraClass((TattileLPRCameraConfig) camconfig,  GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();
                    
                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else if(camconfig.GetType() == typeof(GeoVisionLPRCameraConfig))
                {
                    var cam = new GeoVisionLPRCameraClass((GeoVisionLPRCameraConfig) camconfig,  GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();
                    
                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else if (camconfig.GetType() == typeof(DahuaLPRCameraConfig))
                {
                    var cam = new DahuaLPRCameraClass((DahuaLPRCameraConfig) camconfig, GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();

                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else if (camconfig.GetType() == typeof(LPRServerCameraDeviceConfig))
                {
                    // LPR server devices count against the camera limit in the same way as the
                    // hardware cameras.
                    var cam = new LPRServerCameraDeviceClass((LPRServerCameraDeviceConfig) camconfig, GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();

                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }

                    CameraCount++;
                }
                else if (camconfig.GetType() == typeof(WisenetLPRCameraConfig))
                {
                    var cam = new WisenetLPRCameraClass((WisenetLPRCameraConfig) camconfig, GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();
                    
                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else if (camconfig.GetType() == typeof(AxisLPRCameraConfig))
                {
                    var cam = new AxisLPRCameraClass((AxisLPRCameraConfig) camconfig,GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();

                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else if (camconfig.GetType() == typeof(MileSightLPRCameraConfig))
                {
                    var cam = new MileSightLPRCameraClass((MileSightLPRCameraConfig) camconfig,GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();

                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else if (camconfig.GetType() == typeof(ProvisionLPRCameraConfig))
                {
                    var cam = new ProvisionLPRCameraClass((ProvisionLPRCameraConfig) camconfig,GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();

                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
                else if (camconfig.GetType() == typeof(UnvLPRCameraConfig))
                {
                    var cam = new UnvLPRCameraClass((UnvLPRCameraConfig) camconfig,GPSDeviceManager);
                    cam.NewDetectionResultCallback += cam_NewDetectionResultCallback;
                    cam.Start();

                    lock (LPRCameras)
                    {
                        LPRCameras.Add(cam);
                    }
                    CameraCount++;
                }
            }
            
            // The monitor thread starts only after every device has been created, so its first
            // passes see the full list.
            StartUpAndMonitoringThread = new TrackedThread(()=>
            {
                MonitorCameras();
            });
            StartUpAndMonitoringThread.Name = "Startup and monitoring";
            StartUpAndMonitoringThread.Start();
        }

        /// <summary>
        /// Time of the last connection pass; read and written only by the monitor thread.
        /// </summary>
        protected DateTime LastCameraCheckTime;
        /// <summary>
        /// Time of the last health pass; read and written only by the monitor thread.
        /// </summary>
        protected DateTime LastCameraHealthCheckTime;
        
        private void MonitorCameras()
        {
            // Setting the connection time two minutes ahead delays the first reconnect pass by
            // about 2.5 minutes (2 minutes plus the 30 second interval), which gives newly started
            // cameras time to connect.
            LastCameraCheckTime = DateTime.Now.AddMinutes(2);
            LastCameraHealthCheckTime = DateTime.Now.AddMinutes(2);
            // The later assignment wins, so the first health pass runs about 120 seconds after the
            // loop starts.
            LastCameraHealthCheckTime = DateTime.Now;
            bQuitCameraMonitorThread = false;

            while(!bQuitCameraMonitorThread)
            {
                try
                {
                    // The 100 ms sleep sets how quickly the loop notices the stop flag, well
                    // within the 5 second Join that Start and Shutdown allow.
                    System.Threading.Thread.Sleep(100);

                    // A pass runs once more than 30 seconds have passed since the last one; for
                    // example, a pass ending at t runs again at the first loop turn after t+30 s.
                    if (LastCameraCheckTime.AddSeconds(30) < DateTime.Now)
                    {
                        lock (LPRCameras)
                        {
                            foreach (var cam in LPRCameras)
                            {
                                // Checking the flag inside the pass lets a stop request end it
                                // without waiting for every reconnect.
                                if (bQuitCameraMonitorThread)
                                {
                                    break;
                                }

                                // A disconnected camera is restarted on the same object, so it
                                // keeps its event subscription and its place in the list.
                                if (!cam.IsCameraConnected())
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"LPR Camera '" + cam.CameraConfiguration.CameraName +"' disconnected.");
                                    cam.Shutdown();
                                    cam.Start();
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"LPR Camera '" + cam.CameraConfiguration.CameraName + "' reconnecting...");
                                }
                            }

                            // The time is taken after the pass, even one cut short by the stop
                            // flag, so a slow reconnect pass pushes the next one later.
                            LastCameraCheckTime = DateTime.Now;
                        }
                    }

                    // Health checks use a 120 second interval measured in the same way as the
                    // connection pass.
                    if (LastCameraHealthCheckTime.AddSeconds(120) < DateTime.Now)
                    {
                        lock (LPRCameras)
                        {
                            foreach (var cam in LPRCameras)
                            {
                                // The configuration's Disabled flag is read again here, so a
                                // camera whose configuration object has since been marked disabled
                                // skips the health check.
                                if (!cam.CameraConfiguration.Disabled)
                                {
                                    if (bQuitCameraMonitorThread)
                                    {
                                        break;
                                    }

                                    // Alerts are driven only by a change in Health across
                                    // PerformHealthCheck; a status that stays the same sends
                                    // nothing.
                                    var oldHealthStatus = cam.Health;
                                    cam.PerformHealthCheck();
                                    var newHealthStatus = cam.Health;

                                    if (oldHealthStatus != newHealthStatus)
                                    {
                                        bool bEmailAlert = false;
                                        bool bMobileAlert = false;

                                        // The substitution keys match the brace placeholders in
                                        // the three templates below.
                                        var tk = new SubstituteTemplateBaseClass();
                                        tk.AddSubstitute("CAMERANAME", cam.CameraConfiguration.CameraName);
                                        tk.AddSubstitute("DATASERVERNAME", DataServer.Configuration.DataServerName);
                                        tk.AddSubstitute("HEALTHSTATUS", cam.HealthStatus);

                                        // A change from Unknown to Ok, as after start-up, sends no
                                        // alert. A change to any status other than Ok, Warning or
                                        // Error matches no branch, leaves both flags false and
                                        // queues nothing.
                                        if (newHealthStatus == LPRCameraClass.HealthStatusEnum.Ok &&
                                            oldHealthStatus != LPRCameraClass.HealthStatusEnum.Unknown)
                                        {
                                            tk.AddSubstitute("STATUS", "OK");

                                            // Withdraw a queued alert for this camera; alert on recovery only if none was pending
                                            var guid = cam.GetStatusMessageGUID("email");

                                            // When RemoveTask reports that the pending email was
                                            // removed, neither the earlier alert nor a recovery
                                            // email is sent, so an outage shorter than the alert
                                            // delay produces no email. Otherwise a recovery email
                                            // goes out if bAlertOnCameraRecovery is set.
                                            if (!DataServer.TaskScheduler.RemoveTask(guid))
                                            {
                                                bEmailAlert = DataServer.Configuration.StatusUpdate.bAlertOnCameraRecovery;
                                            }
                                            else
                                            {
                                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Email message removed from queue for camera :" + cam.CameraConfiguration.CameraName);
                                            }

                                            // Telegram is handled on its own through its own
                                            // stored GUID, so one channel can be withdrawn while
                                            // the other sends a recovery message.
                                            guid = cam.GetStatusMessageGUID("telegram");

                                            if (!DataServer.TaskScheduler.RemoveTask(guid))
                                            {
                                                bMobileAlert = DataServer.Configuration.StatusUpdate.bAlertOnCameraRecovery;
                                            }
                                            else
                                            {
                                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Telegram message removed from queue for camera :" + cam.CameraConfiguration.CameraName);
                                            }
                                        }
                                        else if (newHealthStatus == LPRCameraClass.HealthStatusEnum.Warning)
                                        {
                                            // Warnings use bAlertOnCameraWarnings for both
                                            // channels, just as errors use bAlertOnCameraError
                                            // below.
                                            tk.AddSubstitute("STATUS", "Warning");
                                            bEmailAlert = DataServer.Configuration.StatusUpdate
                                                .bAlertOnCameraWarnings;
                                            bMobileAlert = DataServer.Configuration.StatusUpdate
                                                .bAlertOnCameraWarnings;
                                        }
                                        else if (newHealthStatus == LPRCameraClass.HealthStatusEnum.Error)
                                        {
                                            tk.AddSubstitute("STATUS", "Error");
                                            bEmailAlert = DataServer.Configuration.StatusUpdate.bAlertOnCameraError;
                                            bMobileAlert = DataServer.Configuration.StatusUpdate.bAlertOnCameraError;
                                        }

                                        // An email is queued only when at least one recipient
                                        // address is configured.
                                        if (bEmailAlert && DataServer.Configuration.StatusUpdate.ToAddresses != null &&
                                            DataServer.Configuration.StatusUpdate.ToAddresses.Length > 0)
                                        {
                                            var emailConfig = new EmailTaskConfigClass();
                                            emailConfig.ToAddress =
                                                DataServer.Configuration.StatusUpdate.ToAddresses;
                                            emailConfig.Body = tk.ReplaceFields(EmailBodyTemplate, "");
                                            emailConfig.Subject = tk.ReplaceFields(EmailSubjectTemplate, "");

                                            // Warning and error emails are delayed by
                                            // CameraRecoveryTime minutes to leave room for a
                                            // withdrawal; with a value of 5, an error seen at t is
                                            // sent at t+5 min unless a health pass before then
                                            // finds the camera Ok. Recovery emails get no
                                            // NextExecutionTime here.
                                            if (newHealthStatus != LPRCameraClass.HealthStatusEnum.Ok)
                                            {
                                                emailConfig.NextExecutionTime =
                                                    System.DateTime.Now.AddMinutes(
                                                        DataServer.Configuration.StatusUpdate.CameraRecoveryTime);
                                            }


                                            var emailTask = new EmailTaskClass(emailConfig);
                                            emailTask.SMTPEmailFrom = DataServer.Configuration.Mail_EmailFrom;
                                            emailTask.SMTPLoginUser = DataServer.Configuration.Mail_SMTPLoginUser;
                                            emailTask.SMTPPassword = DataServer.Configuration.Mail_SMTPPassword;
                                            emailTask.SMTPServerName = DataServer.Configuration.Mail_SMTPServerName;
                                            emailTask.SMTPServerPort = DataServer.Configuration.Mail_SMTPServerPort;

                                            DataServer.TaskScheduler.AddTask(emailTask);
                                            // The task GUID is kept on the camera under "email" so
                                            // that a later recovery can find and remove it through
                                            // RemoveTask.
                                            cam.StoreStatusMesageGUID("email", emailConfig.GUID);
                                            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Email message queued for camera :" + cam.CameraConfiguration.CameraName, null, emailConfig.Body);
                                        }

                                        // Telegram needs both a bot API key and a chat ID that are
                                        // not empty; the chat name is passed on without being
                                        // checked.
                                        if (bMobileAlert &&
                                            DataServer.Configuration.StatusUpdate.TelegramBotAPIKey.Length > 0 &&
                                            DataServer.Configuration.StatusUpdate.TelegramChatID.Length > 0)
                                        {
                                            var mobileConfig = new TelegramTaskConfigClass();
                                            mobileConfig.Message = tk.ReplaceFields(TelegramMessageTemplate, "");
                                            mobileConfig.BotAPIKey =
                                                DataServer.Configuration.StatusUpdate.TelegramBotAPIKey;
                                            mobileConfig.GroupChannelName =
                                                DataServer.Configuration.StatusUpdate.TelegramChatName;
                                            mobileConfig.ChatID =
                                                DataServer.Configuration.StatusUpdate.TelegramChatID;

                                            if (newHealthStatus != LPRCameraClass.HealthStatusEnum.Ok)
                                            {
                                                mobileConfig.NextExecutionTime =
                                                    System.DateTime.Now.AddMinutes(
                                                        DataServer.Configuration.StatusUpdate.CameraRecoveryTime);
                                            }


                                            var telegramTask = new TelegramTaskClass(mobileConfig);


                                            DataServer.TaskScheduler.AddTask(telegramTask);
                                            // Stored under "telegram", matching the key the
                                            // recovery branch looks up.
                                            cam.StoreStatusMesageGUID("telegram", mobileConfig.GUID);
                                            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Telegram message queued for camera :" + cam.CameraConfiguration.CameraName, null, mobileConfig.Message);

                                        }


                                    }
                                }
                            }

                            // Taken after the pass, so the next health pass is 120 seconds after
                            // this one ends.
                            LastCameraHealthCheckTime = DateTime.Now;

                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged and the loop carries on; if it came before a
                    // timestamp was updated, that pass runs again about 100 ms later.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"LPRCameraManagerClass: Error checking LPR cameras",ex);
                }
               
            }
        }

        /// <summary>
        /// Placeholders in braces are filled by ReplaceFields from the keys added in
        /// MonitorCameras.
        /// </summary>
        protected static string EmailSubjectTemplate = "Camera Status Change: {CAMERANAME} - {STATUS}";

        /// <summary>
        /// The email body is HTML and uses all four placeholders.
        /// </summary>
        protected static string EmailBodyTemplate =
            "\r\n<html>\r\n<body>\r\n<H1>Camera Status has changed</H1>\r\n" +
            "Current Camera Status: <b>{STATUS}</b><br>\r\n" +
            "Data Server Name: <b>{DATASERVERNAME}</b><br>\r\n" +
            "Camera Name: <b>{CAMERANAME}</b><br>\r\n" +
            "Health Status: <b>{HEALTHSTATUS}</b>\r\n\r\n</body>\r\n</html>\r\n";

        /// <summary>
        /// Template substitution variables:
        ///     {STATUS}        - Camera online/Warning/Error indication
        ///     {CAMERANAME}    - Name of camera.
        ///     {DATASERVERNAME} - Name of dataserver monitoring camera.
        ///     {HEALTHSTATUS}  - Health status message.
        /// </summary>
        protected static string TelegramMessageTemplate =
            "\r\n<b>Camera Status has changed</b>\r\n" +
            "Current Camera Status: <b>{STATUS}</b>\r\n" +
            "Data Server Name: <b>{DATASERVERNAME}</b>\r\n" +
            "Camera Name: <b>{CAMERANAME}</b>\r\n" +
            "Health Status: <b>{HEALTHSTATUS}</b>\r\n";
        
        
        /// <summary>
        /// Every started device shares this handler, so it runs on whichever thread each device
        /// raises its result on.
        /// </summary>
        private void cam_NewDetectionResultCallback(DetectionResult dr)
        {
            // Plates that the filtering rules mark invalid_discard go no further (their frame is kept in
            // SaveRejectedImagesPath when configured); invalid_record plates are passed on like valid ones.
            // Reads without a plate (unknown plate, face, line crossing) are not filtered.
            PlateFilteringProcessorClass filter = PlateFilter;
            // The field is copied to a local first, so if Start replaces PlateFilter on another
            // thread, one check still uses a single filter from start to end.
            if (filter != null && dr.NumberPlate != null &&
                dr.DetectionResultType != DetectionResult.DetectionResultTypeEnum.LPRUnknownPlate &&
                dr.DetectionResultType != DetectionResult.DetectionResultTypeEnum.FaceDetected &&
                dr.DetectionResultType != DetectionResult.DetectionResultTypeEnum.LineCrossing)
            {
                // Only invalid_discard drops the result; any other status from CheckNumberPlate
                // falls through to the event.
                if (filter.CheckNumberPlate(dr.NumberPlate) == PlateFilteringRule.PlateStatusEnum.invalid_discard)
                {
                    SaveRejectedPlateImage(dr);
                    return;
                }
            }

            // With no subscribers the result is simply dropped.
            if (NewDetectionResultCallback != null)
            {
                NewDetectionResultCallback(dr);
            }
        }

        /// <summary>
        /// The file name is the detection time down to milliseconds, an underscore, then the plate
        /// with any character not allowed in file names replaced by an underscore, so plate "AB/12"
        /// gives "..._AB_12.jpg". Two rejects of the same plate in the same millisecond write to
        /// the same file.
        /// </summary>
        protected void SaveRejectedPlateImage(DetectionResult dr)
        {
            PlateFilteringConfig conf = DataServer.Configuration.PlateFiltering;
            // Nothing is written when saving is turned off, no folder is set, or the result
            // carries no JPEG frame.
            if (!conf.SaveRejectedPlateImages || string.IsNullOrEmpty(conf.SaveRejectedImagesPath) || dr.DetectionFrameJPG == null)
            {
                return;
            }
            try
            {
                // Creating the folder on each save lets the path be set or removed without
                // restarting the service.
                System.IO.Directory.CreateDirectory(conf.SaveRejectedImagesPath);
                string name = dr.DetectionTime.ToString("yyyyMMdd_HHmmss_fff") + "_" + string.Join("_", dr.NumberPlate.Split(System.IO.Path.GetInvalidFileNameChars())) + ".jpg";
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(conf.SaveRejectedImagesPath, name), dr.DetectionFrameJPG);
            }
            catch (Exception ex)
            {
                // A failed save is logged and not rethrown, so the rejected detection is still
                // dropped and the camera's callback is not disturbed.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPRCameraManagerClass: Unable to save rejected plate image", ex);
            }
        }

        /// <summary>
        /// The monitor thread is stopped before the devices, so it cannot restart a camera while
        /// the devices are being shut down. The same object can be started again later.
        /// </summary>
        public void Shutdown()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"LPRCameraManagerClass: Shutting down camera manager.");
            
            bQuitCameraMonitorThread = true;

            if (StartUpAndMonitoringThread != null )
            {
                
                if (!StartUpAndMonitoringThread.Join(5000))
                {
                    StartUpAndMonitoringThread.Abort();
                }

                StartUpAndMonitoringThread = null;
            }
            
            lock (LPRCameras)
            {
                foreach (var cam in LPRCameras)
                {
                    cam.Shutdown();
                }

                LPRCameras.Clear();
            }
        }

    

        /// <summary>
        /// The work runs on its own thread so the caller is not blocked by device shutdown. While
        /// the list is locked the old monitor loop waits, and Start then stops that loop before
        /// building the new devices.
        /// </summary>
        public void ConfigurationChanged()
        {


            var thr = new TrackedThread(() =>
            {
                lock (LPRCameras)
                {
                    foreach (var cam in LPRCameras)
                    {
                        cam.Shutdown();
                    }

                    LPRCameras.Clear();
                }

                Start();
            });
            thr.Name = "LPR Camera Configuration changed";
            thr.Start();
        }

        /// <summary>
        /// Autofocus Camera
        /// </summary>
        /// <param name="camera">Camera to focus or null to focus all cameras</param>
        public void AutoFocus(LPRCameraClass camera = null)
        {
            // A given camera is focused directly, without the lock or any check that it is in the
            // list; null focuses every listed camera under the lock.
            if (camera != null)
            {
                camera.Autofocus();
                return;
            }

            lock (LPRCameras)
            {
                foreach (var cam in LPRCameras)
                {
                    cam.Autofocus();
                }
            }
        }

        #region Handheld Processing
        /// <summary>
        /// Reads the multipart body from the request, finds the device ID parameter, and passes the
        /// parsed form to each handheld with that ID. It sets 404 when no device matches and 400
        /// when no ID is sent; after a match the response status is left as it is.
        /// </summary>
        public void ProcessGateKeeperHandheldResult(HttpListenerContext context)
        {
            var parser = new MultipartFormDataParser(context.Request.InputStream);
            string DeviceId = null;

            // This text, which holds the source endpoint and every parameter, is used only in the
            // warning logs below.
            string text = "Source:" + context.Request.RemoteEndPoint.ToString() + Environment.NewLine;
            text = text + "Parrmeters:" + Environment.NewLine;
            foreach (var hmm in parser.Parameters )
            {
                text = text + "Parrmeter:[" + hmm.Key + "] - [" + hmm.Value.Data.ToString() + "]" + Environment.NewLine;
            }
            
            foreach (var hlm in parser.Parameters)
            {
                // The parameter name is matched without regard to case and the first match is
                // used; the ID value itself is compared exactly below.
                if (hlm.Key.ToLower() == "deviceid")
                {
                    DeviceId = hlm.Value.Data.ToString();
                    break;
                }
            }

            if (DeviceId != null)
            {
                var bFoundDeviceId = false;
                
                // The loop does not stop at the first match, so every handheld with a matching
                // DeviceID receives the same parsed form.
                foreach( var cam in LPRCameras)
                {
                    var hdcam = cam as GateKeeperHandheldDeviceClass;
                    if (hdcam != null)
                    {
                        if( hdcam.DeviceID == DeviceId )
                        {
                            hdcam.ProcessLPRResult(parser);
                            bFoundDeviceId = true;
                        }    
                    }
                }

                if (!bFoundDeviceId)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning,"Handheld LPR Connection with invalid DeviceID", null,text);
                    context.Response.StatusCode = 404;
                }
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning,"Handheld LPR Connection with no DeviceID", null,text);
                context.Response.StatusCode = 400;
            }
        }
        #endregion
        /// <summary>
        /// Get LPR Camera By Name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public LPRCameraClass GetCamera(string name)
        {
            // Returns the first camera whose name matches exactly, with case counted, or null; the
            // list is read without the lock.
            foreach (var cam in LPRCameras)
            {
                if (cam.CameraConfiguration.CameraName == name)
                {
                    return cam;
                }
            }
            return null;
        }
        
        /// <summary>
        /// GetCameraFromGUID
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public LPRCameraClass GetCameraFromGUID(Guid guid)
        {
            // Matches the configuration's DeviceGuid and returns the first hit, or null when no
            // camera has it.
            foreach (var cam in LPRCameras)
            {
                if (cam.CameraConfiguration.DeviceGuid == guid)
                {
                    return cam;
                }
            }
            return null;
        }

        /// <summary>
        /// Search the currently running cameras for a camera with the supplied
        /// Wisenet Device ID.
        /// </summary>
        /// <param name="ID">Wisenet Device ID.</param>
        /// <returns>WisenetCamera with a matching ID, or NULL if no camera locally configured and matching the ID was
        /// found.</returns>
        public WisenetLPRCameraClass GetWisenetCameraFromSensorID(string ID)
        {
            foreach(LPRCameraClass camera in LPRCameras)
            {
                // Cameras are picked out by the configuration's CameraType string and then cast;
                // the sensor ID is compared without regard to case through ToLower.
                if (camera.CameraConfiguration.CameraType == "Wisenet")
                {
                    WisenetLPRCameraClass wisenetCamera = camera as WisenetLPRCameraClass;
                    if (wisenetCamera.GetSensorID().ToLower() == ID.ToLower())
                    {
                        return wisenetCamera;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The Provision camera's CameraGUID string is compared with the argument without regard to
        /// case, and the first match is returned.
        /// </summary>
        public ProvisionLPRCameraClass GetProvisionCameraFromGUID(string GUID)
        {
            foreach (LPRCameraClass camera in LPRCameras)
            {
                if (camera.CameraConfiguration.CameraType == "Provision")
                {
                    ProvisionLPRCameraClass provisionCamera = camera as ProvisionLPRCameraClass;
                    if (provisionCamera.CameraGUID.ToLower() == GUID.ToLower())
                    {
                        return provisionCamera;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the same pattern for Axis: the CameraType string is checked, then the cast, then
        /// a sensor ID compare that ignores case.
        /// </summary>
        public AxisLPRCameraClass GetAxisCameraFromSensorID(string ID)
        {
            foreach (LPRCameraClass camera in LPRCameras)
            {
                if (camera.CameraConfiguration.CameraType == "Axis")
                {
                    AxisLPRCameraClass axisCamera = camera as AxisLPRCameraClass;
                    if (axisCamera.GetSensorID().ToLower() == ID.ToLower())
                    {
                        return axisCamera;
                    }
                }
            }
            return null;
        }

    }
}
