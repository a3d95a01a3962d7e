/*
 * Forwards licence plate detections to every enabled upstream sync and keeps each detection's
 * database record of which syncs accepted it. Start builds one sync object per enabled server
 * entry, then launches two threads. The live thread drains a small in-memory queue filled by
 * NewDetectionResult and restarts dropped links. The historical thread re-reads unsent records
 * from the database once a minute. Vehicle-of-interest verification requests are kept in a locked
 * pending list until a final outcome arrives, and both requests and outcomes go to every vault
 * sync.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Alerts;
using LPRCommon.Database;
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;

namespace LPRCommon.DataServer.UploadDataSync
{
    /// <summary>
    /// Shares three collections across threads, each guarded by its own lock: ActiveSyncs (locked
    /// on itself), PendingDetectionResults (locked on itself) and PendingVerifications (locked
    /// through PendingVerificationsLock). Start and Shutdown must be called in pairs, because Start
    /// does not check for threads or syncs that are already running.
    /// </summary>
    public class DataSyncManagerClass
    {
        /// <summary>
        /// FIFO queue between NewDetectionResult and the live thread, capped at 20 entries.
        /// </summary>
        protected List<DetectionResult> PendingDetectionResults;
        /// <summary>
        /// Running sync objects, rebuilt by Start and emptied by Shutdown; their UniqueID values
        /// are what get recorded against each detection.
        /// </summary>
        protected List<DataSyncUploadServerBase> ActiveSyncs;

        protected TrackedThread LiveDetectionProcessingThread;
        /// <summary>
        /// Volatile so the worker loop sees Shutdown's request without taking a lock.
        /// </summary>
        protected volatile bool EndLiveDetectionProcessingThread;

        protected TrackedThread HistoricalDetectionProcessingThread;
        protected volatile bool EndHistoricalDetectionProcessingThread;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first historical pass runs as soon as the thread
        /// starts instead of waiting 60 seconds.
        /// </summary>
        protected DateTime LastHistoricalSynchronisationTime;
		protected DataServerClass DataServer;

        /// <summary>
        /// Verification requests still waiting for a final outcome, matched later by
        /// VOIDetectionDatabaseID.
        /// </summary>
        protected List<VOIDetectionVerificationClass> PendingVerifications;
        protected object PendingVerificationsLock;


        public delegate void VOIVerificationResponseEventHandler(LPRCommon.Config.DataServerConfig config);
        public event VOIVerificationResponseEventHandler VOIVerificationResponse;

        public DataSyncManagerClass(DataServerClass ds)
        {
            this.ActiveSyncs = new List<DataSyncUploadServerBase>();
            this.PendingDetectionResults = new List<DetectionResult>();
            DataServer = ds;
            this.LastHistoricalSynchronisationTime = DateTime.MinValue;
            this.PendingVerifications = new List<VOIDetectionVerificationClass>();
            this.PendingVerificationsLock = new object();
        }

        public bool Start()
        {
            lock (ActiveSyncs)
            {
                // Only enabled entries are built. The type tests use exact GetType equality, so an
                // entry whose runtime type matches none of the listed types creates no sync and is
                // ignored without a log message.
                foreach(DataSync_UploadServerBase usb in DataServer.Configuration.OutgoingDataSyncSettings.Servers)
                {
                    if(usb.Enabled )
                    {
                        if(usb.GetType() == typeof(DataSync_UploadDataServer))
                        {
                            // Each sync is started before it is added under the ActiveSyncs lock,
                            // so the worker threads never see a sync that has not started yet.
                            DataSyncUpload_DataServerClass ds = new DataSyncUpload_DataServerClass(usb as DataSync_UploadDataServer, DataServer.Configuration);
                            ds.Start();
                            ActiveSyncs.Add(ds);
                        }
                        else if(usb.GetType() == typeof(DataSync_UploadCLE))
                        {
                            DataSyncUpload_CLEClass sync = new DataSyncUpload_CLEClass(usb as DataSync_UploadCLE);
                            sync.Start();
                            ActiveSyncs.Add(sync);
                        }
                        else if(usb.GetType() == typeof(DataSync_UploadITS))
                        {
                            DataSyncUpload_ITSClass sync = new DataSyncUpload_ITSClass(usb as DataSync_UploadITS,DataServer.Configuration.DataServerGUID);
                            sync.Start();
                            ActiveSyncs.Add(sync);
                        }
                        else if(usb.GetType() == typeof(DataSync_UploadObvoBex))
                        {
                            DataSyncUpload_ObvoBexClass lprv = new DataSyncUpload_ObvoBexClass(usb as DataSync_UploadObvoBex, DataServer);
                            lprv.Start();
                            ActiveSyncs.Add(lprv);
                        }
                        else if(usb.GetType() == typeof(DataSync_UploadIndigoVision))
                        {
                            DataSyncUpload_IndigoVisionClass sync = new DataSyncUpload_IndigoVisionClass(usb as DataSync_UploadIndigoVision);
                            sync.Start();
                            ActiveSyncs.Add(sync);
                        }
                        else if(usb.GetType() == typeof(DataSync_UploadRedDot))
                        {
                            DataSyncUpload_RedDotClass redDot = new DataSyncUpload_RedDotClass(usb as DataSync_UploadRedDot);
                            redDot.Start();
                            ActiveSyncs.Add(redDot);
                        }
                    }
                }
            }

            // The worker threads start only after the sync list is complete, so their first loop
            // already sees every configured server.
            this.EndLiveDetectionProcessingThread = false;
            this.LiveDetectionProcessingThread = new TrackedThread(new System.Threading.ThreadStart(()=>{ LiveDetectionProcessing(); }));
            this.LiveDetectionProcessingThread.Name = "DataSyncManager Processing Thread";
            this.LiveDetectionProcessingThread.Start();

            this.EndHistoricalDetectionProcessingThread = false;
            this.HistoricalDetectionProcessingThread = new TrackedThread(new System.Threading.ThreadStart(() => { HistoricalDetectionProcessing(); }));
            this.HistoricalDetectionProcessingThread.Name = "DataSyncManager Processing Thread";
            this.HistoricalDetectionProcessingThread.Start();

            return true;
        }

        /// <summary>
        /// Stops both threads before the syncs, so no upload can begin against a sync that is being
        /// shut down. Each thread gets 2000 ms to notice its end flag and is aborted after that.
        /// The thread fields are set to null, which lets Shutdown be called again without effect.
        /// </summary>
        public bool Shutdown()
        {
            if(this.LiveDetectionProcessingThread != null)
            {
                this.EndLiveDetectionProcessingThread = true;
                if(this.LiveDetectionProcessingThread.Join(2000) == false)
                {
                    this.LiveDetectionProcessingThread.Abort();
                }

                this.LiveDetectionProcessingThread = null;
            }

            if(this.HistoricalDetectionProcessingThread != null)
            {
                this.EndHistoricalDetectionProcessingThread = true;
                if(this.HistoricalDetectionProcessingThread.Join(2000) == false)
                {
                    this.HistoricalDetectionProcessingThread.Abort();
                }

                this.HistoricalDetectionProcessingThread = null;
            }

            // Clearing the list makes NewDetectionResult drop new results until Start repopulates
            // it.
            lock (ActiveSyncs)
            {
                foreach(DataSyncUploadServerBase duc in ActiveSyncs)
                {
                    duc.Shutdown();
                }
                ActiveSyncs.Clear();
            }

            return true;
        }

        /// <summary>
        /// A full Shutdown and Start, so every sync is rebuilt from DataServer.Configuration and
        /// both threads are restarted.
        /// </summary>
        public void UpdateConfig(DataServerConfig cnf)
        {
            Shutdown();
            Start();
        }

        public void NewDetectionResult(DetectionResult dr)
        {
            // With no active syncs nothing is queued, so the live thread has no work.
            if(ActiveSyncs.Count == 0)
            {
                return;
            }
            bool added = false;
            lock (PendingDetectionResults)
            {
                // Past 20 queued results the new result is not queued. Its database record keeps
                // whatever upload details it already has, and the historical pass, which works
                // from database records, is the other route by which results are sent.
                if(PendingDetectionResults.Count < 20)
                {
                    PendingDetectionResults.Add(dr);
                    added = true;
                }
                
            }

            if(added == false)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Too many pending upload results, result will be sent later");
            }
        }

        /// <summary>
        /// Handles one queued result per loop iteration and goes straight to the next without
        /// sleeping, so a backlog drains back to back. Only an empty queue leads to the reconnect
        /// check and the 50 ms sleep.
        /// </summary>
        protected void LiveDetectionProcessing()
        {
            while (this.EndLiveDetectionProcessingThread == false)
            {
                DetectionResult pdr = null;
                // The result is taken out under the queue lock, but it is uploaded after the lock
                // is released, so NewDetectionResult is never blocked by network calls.
                lock (PendingDetectionResults)
                {
                    if (PendingDetectionResults.Count > 0)
                    {
                        pdr = PendingDetectionResults[0];
                        PendingDetectionResults.RemoveAt(0);
                    }
                }

                if(pdr != null)
                {
                    lock (ActiveSyncs)
                    {
                        foreach (DataSyncUploadServerBase dtbase in ActiveSyncs)
                        { 
                            // Disconnected syncs are skipped, not retried. A result missed this
                            // way stays unrecorded for that sync and is left to the historical
                            // pass.
                            if (dtbase.IsConnected())
                            {
                                List<VehicleOfInterest> vois = new List<VehicleOfInterest>();
                                // An empty VehicleOfInterest list is passed, with false as the
                                // flag where the historical pass passes true.
                                if(dtbase.NewDetectionResult(pdr, vois, false))
                                {
                                    // Builds a comma-separated list of accepting syncs. For
                                    // example, starting from count 0 and "", syncs 3 and 7
                                    // accepting gives count 2 and "3,7".
                                    pdr.UploadServerCount++;
                                    if(pdr.UploadServerIDs.Length > 0)
                                    {
                                        pdr.UploadServerIDs += ",";
                                    }
                                    pdr.UploadServerIDs += dtbase.UniqueID.ToString();
                                }
                            }
                        }
                    }

                    // Written even when no sync accepted the result, so the record always reflects
                    // this attempt.
                    DataServer.Database.UpdateUploadServerDetails(pdr.DatabaseID, pdr.UploadServerCount, pdr.UploadServerIDs);
                }
                else
                {
                    lock (ActiveSyncs)
                    {
                        foreach (DataSyncUploadServerBase dtbase in ActiveSyncs)
                        {
                            if (dtbase.IsConnected() == false)
                            {
                                // A disconnected sync is restarted only when its
                                // LastCommunicationTime is more than 30 seconds old. Resetting
                                // that time after the restart means a link that stays down is
                                // retried about every 30 seconds, not every 50 ms loop.
                                if ((dtbase.LastCommunicationTime.AddSeconds(30.0) < DateTime.Now))
                                {
                                    dtbase.Shutdown();
                                    dtbase.Start();
                                    dtbase.LastCommunicationTime = DateTime.Now;
                                }
                            }
                        }
                    }

                    System.Threading.Thread.Sleep(50);
                }
            }
        }
		
        /// <summary>
        /// Runs one database pass when more than 60 seconds have passed since the last one, and
        /// otherwise polls every 250 ms. An exception in a pass is logged and the next pass waits too.
        /// </summary>
        protected void HistoricalDetectionProcessing()
        {
            while (this.EndHistoricalDetectionProcessingThread == false)
            {
                try
                {
                    //Go through the database for unsynchronised results
                    if ((LastHistoricalSynchronisationTime.AddSeconds(60.0) < DateTime.Now))
                    {
                        // The lookback window is the largest HistoricalSyncPeriod in days across
                        // all configured servers, enabled or not. For example, periods of 7, 30
                        // and 0 give 30. If every period is 0 or less, no query is made.
                        int syncDataDepth = 0;
                        foreach (DataSync_UploadServerBase us in DataServer.Configuration.OutgoingDataSyncSettings.Servers)
                        {
                            if (syncDataDepth < us.HistoricalSyncPeriod)
                            {
                                syncDataDepth = us.HistoricalSyncPeriod;
                            }
                        }

                        if (syncDataDepth > 0)
                        {
                            // For a depth of 30, minSyncTime is the current local time minus 30
                            // days.
                            DateTime minSyncTime = DateTime.Now.AddDays(-1.0 * syncDataDepth);
                            // The configured server count is passed to the query along with the
                            // cut-off time.
                            List<long> unSynchronisedIDs = DataServer.Database.GetUnsynchronisedDetectionIDs(DataServer.Configuration.OutgoingDataSyncSettings.Servers.Count, minSyncTime);
                            if (unSynchronisedIDs != null)
                            {
                                foreach (long unsyncID in unSynchronisedIDs)
                                {
                                    // Checked for each record so that Shutdown's 2000 ms join can
                                    // succeed during a long pass.
                                    if (this.EndHistoricalDetectionProcessingThread == true)
                                    {
                                        break;
                                    }

                                    // The same minSyncTime is passed again; a null result means
                                    // the record is skipped and its upload details are left
                                    // unchanged.
                                    DetectionResult unsyncResult = DataServer.Database.GetDetectionResult(unsyncID, minSyncTime, true, true);
                                    if (unsyncResult != null)
                                    {
                                        // Parses the stored ID list back into numbers. For
                                        // example, "3,7" gives [3, 7]. An empty string splits into
                                        // one empty entry that fails TryParse, which gives an
                                        // empty list, so every sync counts as not yet sent.
                                        List<long> uploadServerIDs = new List<long>();
                                        string[] uploadIDsString = unsyncResult.UploadServerIDs.Split(',');
                                        foreach (string id in uploadIDsString)
                                        {
                                            Int32 sid = 0;
                                            if (Int32.TryParse(id, out sid))
                                            {
                                                uploadServerIDs.Add(sid);
                                            }
                                        }

                                        // Camera fields are refreshed from the current camera
                                        // configuration. If the camera is no longer configured,
                                        // the result keeps the values read from the database.
                                        LPRCommon.LPR.CameraLPR.LPRCameraClass camera = DataServer.LPRCameraManager.GetCamera(unsyncResult.CameraName);
                                        if (camera != null)
                                        {
                                            unsyncResult.ObvoBexID = camera.CameraConfiguration.CentralDBID;
                                            unsyncResult.CameraP1 = camera.CameraConfiguration.Param1;
                                            unsyncResult.CameraP2 = camera.CameraConfiguration.Param2;
                                            unsyncResult.CameraID = camera.CameraConfiguration.CameraID;
                                        }

                                        foreach (DataSyncUploadServerBase duc in ActiveSyncs)
                                        {
                                            int syncid = duc.UniqueID;
                                            // A sync is tried only if its UniqueID is not already
                                            // in the record's list, so no sync receives the same
                                            // detection twice from this pass.
                                            if (uploadServerIDs.FindIndex(a => a == syncid) == -1)
                                            {
                                                // Each sync also applies its own window. With the
                                                // 30-day query above, a sync with a 7-day period
                                                // only gets detections newer than 7 days.
                                                // Disconnected syncs are skipped until a later pass.
                                                if ((DateTime.Now.AddDays(-1.0 * duc.HistoricalSyncPeriod) < unsyncResult.DetectionTime) && (duc.IsConnected()))
                                                {
                                                    List<VehicleOfInterest> vois = new List<VehicleOfInterest>();
                                                    if (duc.NewDetectionResult(unsyncResult, vois, true))
                                                    {
                                                        unsyncResult.UploadServerCount++;
                                                        if (unsyncResult.UploadServerIDs.Length > 0)
                                                        {
                                                            unsyncResult.UploadServerIDs += ",";
                                                        }
                                                        unsyncResult.UploadServerIDs += duc.UniqueID.ToString();
                                                    }
                                                }
                                            }
                                        }

                                        // The updated count and ID list are written back, so the
                                        // next pass excludes the syncs that accepted the record
                                        // this time.
                                        DataServer.Database.UpdateUploadServerDetails(unsyncResult.DatabaseID, unsyncResult.UploadServerCount, unsyncResult.UploadServerIDs);
                                    }
                                }
                            }

                        }

                        // Set after a complete pass, including a pass cut short by shutdown,
                        // which starts the next 60-second wait; the catch below sets it after a
                        // failed pass too.
                        LastHistoricalSynchronisationTime = DateTime.Now;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(250);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Historical Update Thread:" + ex.Message, ex);
                    LastHistoricalSynchronisationTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Reports one word per vault sync, joined with "/". For example, one connected and one
        /// disconnected vault sync give "Connected/Disconnected". If there is no vault sync, the
        /// result is "Disabled".
        /// </summary>
        public String GetObvoBexStatus()
        {
            String status = "";
            foreach (DataSyncUploadServerBase uds in this.ActiveSyncs)
            {
                DataSyncUpload_ObvoBexClass sv = uds as DataSyncUpload_ObvoBexClass;
                if (sv != null)
                {
                    String ss = "";
                    if (sv.IsConnected())
                    {
                        ss = "Connected";
                    }
                    else
                    {
                        ss = "Disconnected";
                    }

                    if (status.Length > 0)
                    {
                        status += "/";
                    }

                    status += ss;
                }
            }

            if (status.Length == 0)
            {
                status = "Disabled";
            }

            return status;
        }

        /// <summary>
        /// Builds a verification record from a client notification, adds it to the pending list and
        /// sends it to the vault syncs. Its VOIDetectionDatabaseID comes from
        /// Detection.VerificationID, and that is the key NotifyClientsOfVehicleVerification later
        /// matches on.
        /// </summary>
        public void NewVOIDetectionVerificationRequest(NetworkClientNotification notification)
        {
            VOIDetectionVerificationClass vdv = new VOIDetectionVerificationClass();
            vdv.VOIDetectionDatabaseID = notification.Detection.VerificationID;
            vdv.NotificationAlertGUID = notification.VerificationNotification;
            // Reuses the GUID from the attached verification details when there are any. Otherwise
            // a new GUID is generated for this request.
            if(notification.VVD != null)
            {
                vdv.VOIDetectionGUID = notification.VVD.VOIDetectionGUID;
            }
            else
            {
                vdv.VOIDetectionGUID = Guid.NewGuid().ToString();
            }

            // JSON data, when present, is deserialised in full, and the field-by-field mapping
            // below applies only when it is absent.
            if(notification.VOI?.JSONData != null)
            {
                vdv.VOI = Newtonsoft.Json.JsonConvert.DeserializeObject<VOI>(notification.VOI.JSONData);
            }
            else
            {
                // The general fields come from ClassConversionTool. After that, either resident
                // details or crime details are filled in, depending on whether the vehicle is at
                // the ResidentialVehicle level.
                vdv.VOI = ClassConversionTool.Convert<VOI>(notification.VOI);

                if(notification.VOI != null)
                {
                    if(notification.VOI.IsLevel(49 /* resident level */) == true)
                    {
                        vdv.VOI.ResidentDetails = new VOIResidentDetails();
                        vdv.VOI.ResidentDetails.Address = notification.VOI.ResidentAddress;
                        vdv.VOI.ResidentDetails.Cellphone = notification.VOI.ResidentCellphone;
                        vdv.VOI.ResidentDetails.Telephone = notification.VOI.ResidentTelephone;
                        vdv.VOI.ResidentDetails.FirstName = notification.VOI.ResidentFirstName;
                        vdv.VOI.ResidentDetails.Surname = notification.VOI.ResidentSurname;
                    }
                    else
                    {
                        vdv.VOI.CrimeDetails = new VOICrimeDetails();
                        vdv.VOI.CrimeDetails.AlertMessage = notification.VOI.SMSAlert;
                        vdv.VOI.CrimeDetails.CaseNo = notification.VOI.CaseNo;
                        vdv.VOI.CrimeDetails.IOContact = notification.VOI.IOContact;
                        // These two crime fields are always sent as empty strings.
                        vdv.VOI.CrimeDetails.IODetails = "";
                        vdv.VOI.CrimeDetails.IOEmail = "";
                        vdv.VOI.CrimeDetails.Offence = notification.VOI.CrimeType;
                        vdv.VOI.CrimeDetails.ReportedBy = notification.VOI.ReportedBy;
                        vdv.VOI.CrimeDetails.ShortDescription = notification.VOI.ShortDescription;
                        DateTime dto = ObvoBex.WebClient.Types.WSDefaults.UNSET_DATETIME;
                        DateTime.TryParse(notification.VOI.DateOfOffence, out dto);
                        vdv.VOI.CrimeDetails.DateOfOffence = dto;
                    }
                }
                
            }

            // Detection details are copied from the notification itself, not from the database.
            vdv.VOIDetectionVerificationDetails = new VOIDetectionVerificationDetailsClass();
            vdv.VOIDetectionVerificationDetails.NumberPlate = notification.Detection.NumberPlate;
            vdv.VOIDetectionVerificationDetails.CameraID = notification.Detection.ObvoBexID;
            vdv.VOIDetectionVerificationDetails.CameraName = notification.Detection.CameraName;
            vdv.VOIDetectionVerificationDetails.DetectionTime = notification.Detection.DetectionTime;
            vdv.VOIDetectionVerificationDetails.FrameJPG = notification.Detection.DetectionFrameJPG;
            vdv.VOIDetectionVerificationDetails.Latitude = notification.Detection.Latitude;
            vdv.VOIDetectionVerificationDetails.Longitude = notification.Detection.Longitude;
            // Rectangles are sent as four space-separated integers. For example, X=10, Y=20,
            // Width=100, Height=30 gives "10 20 100 30".
            System.Drawing.Rectangle np = notification.Detection.NumberPlateRectangle;
            vdv.VOIDetectionVerificationDetails.NumberPlateRect = np.X.ToString() + " " + np.Y.ToString() + " " + np.Width.ToString() + " " + np.Height.ToString(); ;
            System.Drawing.Rectangle vecR = notification.Detection.VehicleRectangle;
            vdv.VOIDetectionVerificationDetails.VehicleRect = vecR.X.ToString() + " " + vecR.Y.ToString() + " " + vecR.Width.ToString() + " " + vecR.Height.ToString(); ;
            vdv.VOIDetectionVerificationDetails.PlateImageJPG = notification.Detection.GetNumberPlateJPG();

            // Only the exact lowercase string "na" marks the request as not applicable, and every
            // other value starts it as Pending.
            if(notification.VerificationStatus == "na")
            {
                vdv.VerificationStatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.NotApplicable;
            }
            else
            {
                vdv.VerificationStatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Pending;
            }
            

            // NotificationTimeOut is in seconds from now. For example, 120 gives a time two
            // minutes ahead.
            vdv.AutomaticNotificationTime = DateTime.Now.AddSeconds(notification.NotificationTimeOut);
            
            
            // The request is added to the pending list before it is sent, so an outcome that
            // arrives straight after sending can still find it.
            lock (PendingVerificationsLock)
            {
                this.PendingVerifications.Add(vdv);
            }
            SendVOIDetectionVerificationMessageToObvoBex(vdv);
        }

        /// <summary>
        /// Maps a textual outcome to a status, finds the matching pending request or rebuilds one
        /// from the database, attaches the local verifier's details, and sends the result to every
        /// vault sync.
        /// </summary>
        public void NotifyClientsOfVehicleVerification(VehicleVerificationDetails vvd)
        {
            ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum vstatus = default(ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum);
            // Matching ignores case, so "Accept" and "ACCEPT" both map to VerifiedPositive. An
            // unrecognised string maps to Pending.
            switch(vvd.VerificationStatus.ToLower()) 
            {
                case "accept":
                case "positive":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Accept;
                    break;
                case "reject":
                case "negative":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Reject;
                    break;
                case "autoaccept":
                case "auto":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.AutoAccept;
                    break;
                case "autoreject":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.AutoReject;
                    break;
                case "validitycheck":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.ValidityCheck;
                    break;
                case "stale":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Stale;
                    break;
                case "inprogress":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.InProgress;
                    break;
                case "na":
                case "notapplicable":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.NotApplicable;
                    break;
                case "dismiss":
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Dismiss;
                    break;
                default:
                    vstatus = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Pending;
                    break;
            }

            // Only the first pending entry with a matching ID is used. The break right after the
            // removal also ends the foreach before the modified list is enumerated again.
            VOIDetectionVerificationClass sendMessage = null;
            lock (PendingVerificationsLock)
            {
                foreach (VOIDetectionVerificationClass d in this.PendingVerifications)
                {
                    if(vvd.ID == d.VOIDetectionDatabaseID)
                    {
                        // Only final outcomes (verified or automatic positive or negative, or
                        // dismissed) remove the request from the pending list. Statuses such as
                        // InProgress, Stale or ValidityCheck leave it there for later updates.
                        if(vstatus == ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Accept ||
                            vstatus == ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Reject ||
                            vstatus == ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.AutoAccept ||
                            vstatus == ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.AutoReject ||
                            vstatus == ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Dismiss)
                        {
                            this.PendingVerifications.Remove(d);
                        }

                        sendMessage = d;
                        break;
                    }
                }
            }

            // With no pending entry, for example after a restart has emptied the list, the message
            // is rebuilt from the stored vehicle, detection and verification records.
            if(sendMessage == null)
            {
                VehicleOfInterest voi = DataServer.Database.GetVehicleOfInterest(vvd.VehicleOfInterestID);
                DetectionResult detection = DataServer.Database.GetDetectionResult(vvd.DetectionID, true, true);
                VehicleOfInterestDetectionDetails voiDetectionDetails;
                VehicleVerificationDetails vvdetails = DataServer.Database.GetVehicleVerification(vvd.ID, out voiDetectionDetails);
                sendMessage = new VOIDetectionVerificationClass();
                sendMessage.VOIDetectionDatabaseID = vvd.ID;
                sendMessage.VOIDetectionVerificationDetails = new VOIDetectionVerificationDetailsClass();
                sendMessage.VOIDetectionVerificationDetails.CameraID = voiDetectionDetails.CameraID;
                sendMessage.VOIDetectionVerificationDetails.CameraName = detection.CameraName;
                sendMessage.VOIDetectionVerificationDetails.DetectionTime = detection.DetectionTime;
                sendMessage.VOIDetectionVerificationDetails.Latitude = detection.Latitude;
                sendMessage.VOIDetectionVerificationDetails.Longitude = detection.Longitude;
                sendMessage.VOIDetectionVerificationDetails.NumberPlate = detection.NumberPlate;
                sendMessage.VOIDetectionVerificationDetails.VerificationTime = vvdetails.VerificationTime;
                // This verifier, taken from the stored verification, is replaced below if the
                // verifying user is found locally.
                sendMessage.VerifiedByDetails = new VerifidByDetailsClass();
                sendMessage.VerifiedByDetails.FullName = voiDetectionDetails.VerifierName;
                sendMessage.VerifiedByDetails.Organisation = voiDetectionDetails.VerifierOrganisation;
                // The same resident-or-crime split is used as for new requests, but here the
                // values are read from the stored vehicle record.
                sendMessage.VOI = ClassConversionTool.Convert<VOI>(voi);
                if (sendMessage.VOI != null)
                {
                    if (voi.IsLevel(49 /* resident level */) == true)
                    {
                        sendMessage.VOI.ResidentDetails = new VOIResidentDetails();
                        sendMessage.VOI.ResidentDetails.Address = voi.ResidentAddress;
                        sendMessage.VOI.ResidentDetails.Cellphone = voi.ResidentCellphone;
                        sendMessage.VOI.ResidentDetails.Telephone = voi.ResidentTelephone;
                        sendMessage.VOI.ResidentDetails.FirstName = voi.ResidentFirstName;
                        sendMessage.VOI.ResidentDetails.Surname = voi.ResidentSurname;
                    }
                    else
                    {
                        sendMessage.VOI.CrimeDetails = new VOICrimeDetails();
                        sendMessage.VOI.CrimeDetails.AlertMessage = voi.SMSAlert;
                        sendMessage.VOI.CrimeDetails.CaseNo = voi.CaseNo;
                        sendMessage.VOI.CrimeDetails.IOContact = voi.IOContact;
                        sendMessage.VOI.CrimeDetails.IODetails = "";
                        sendMessage.VOI.CrimeDetails.IOEmail = "";
                        sendMessage.VOI.CrimeDetails.Offence = voi.CrimeType;
                        sendMessage.VOI.CrimeDetails.ReportedBy = voi.ReportedBy;
                        sendMessage.VOI.CrimeDetails.ShortDescription = voi.ShortDescription;
                        DateTime dto = ObvoBex.WebClient.Types.WSDefaults.UNSET_DATETIME;
                        DateTime.TryParse(voi.DateOfOffence, out dto);
                        sendMessage.VOI.CrimeDetails.DateOfOffence = dto;
                    }
                }
                
            }

            // Both paths overwrite the notification time and GUID with the values from the
            // incoming verification details.
            if(sendMessage != null)
            {
                sendMessage.AutomaticNotificationTime = vvd.AutomaticNotificationTime;
                sendMessage.VOIDetectionGUID = vvd.VOIDetectionGUID;
                // When the verifier is a known local user, their account details replace any
                // earlier verifier, and the organisation is set to "Local User".
                UserDetails ud = DataServer.Database.GetUser(vvd.VerifiedByID);
                if(ud != null)
                {
                    sendMessage.VerifiedByDetails = new VerifidByDetailsClass();
                    sendMessage.VerifiedByDetails.Email = ud.Email;
                    sendMessage.VerifiedByDetails.FullName = ud.Fullname;
                    sendMessage.VerifiedByDetails.Organisation = "Local User";
                    sendMessage.VerifiedByDetails.Telephone = ud.TelephoneNumber;
                    sendMessage.VerifiedByDetails.UserID = vvd.VerifiedByID;
                    sendMessage.VerifiedByDetails.Username = ud.Username;
                }
                sendMessage.VerificationStatus = vstatus;
                SendVOIDetectionVerificationMessageToObvoBex(sendMessage);
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unable to remove pending alert for:" + vvd.ID.ToString());
            }
        }

        /// <summary>
        /// Sends the message to every vault sync in the active list, and to none if no vault sync
        /// is configured. Other sync types never receive verification messages.
        /// </summary>
        protected void SendVOIDetectionVerificationMessageToObvoBex(VOIDetectionVerificationClass vdv)
        {
            foreach(DataSyncUploadServerBase ds in this.ActiveSyncs)
            {
                DataSyncUpload_ObvoBexClass lpv = ds as DataSyncUpload_ObvoBexClass;
                if(lpv != null)
                {
                    lpv.NewVOIDetectionVerificationMessage(vdv);
                }
            }
        }

        /// <summary>
        /// Hands the record to the data server's alert processor, which updates the notification's
        /// verification status.
        /// </summary>
        public void UpdatePendingAlert(VOIDetectionVerificationClass voidetection)
        {
            this.DataServer.AlertProcessor.UpdateNotificationVerificationStatus(voidetection);
        }
    }
}
