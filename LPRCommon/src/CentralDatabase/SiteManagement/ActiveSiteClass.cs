/*
 * Runs one remote site's session on the central server: it holds the site's socket connection and
 * reports connect and disconnect changes as delayed Telegram and email alerts. Plate queries from
 * the site come in through Connection_CheckNumberPlate. Each query is checked against the site's
 * VOI databases and stored in the detection storage that UpdateSiteDetails chose, and the
 * per-camera dashboard counters are updated. Start must run before plate queries are handled,
 * because it loads cameras, databases and storage and sets the compulsory database list.
 * BackgroundProcessing is meant to be called repeatedly: it runs statistics work on helper threads
 * and times out stale verification requests. ConnectionLock guards the socket reference, and
 * PendingVOIVerificationRequestsLock guards the verification list.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.VOIManagement;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Types;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Database.DataStore;
using Newtonsoft.Json;
using LPRCommon.Scheduler.Tasks.EmailTask;
using LPRCommon.Scheduler.Tasks.TelegramTask;
using VerificationStatusEnum = ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum;
#endregion

namespace LPRCommon.CentralDatabase.SiteManagement
{
    /// <summary>
    /// Class that manages an individual site.
    /// </summary>
    public class ActiveSiteClass
    {
        /// <summary>
        /// ChangeConnectionStatus sends alerts only on disconnected to connected and on connected
        /// to disconnected. The move out of unknown after construction therefore never raises an
        /// alert.
        /// </summary>
        public enum SiteConnectionStatusEnum
        {
            unknown,
            connected,
            disconnected
        }

        #region Public Properties

        /// <summary>
        /// Setting this directly skips ChangeConnectionStatus, so no alert is scheduled and the
        /// next real change is compared against the value set here.
        /// </summary>
        public SiteConnectionStatusEnum ConnectionStatus { get; set; }

        /// <summary>
        /// Stays DateTime.MinValue until the first Shutdown or socket close. Replacing a connection
        /// through SetConnection does not update it.
        /// </summary>
        public DateTime LastDisconnectionTime { get; protected set; }

        public string ConnectionAddress
        {
            get
            {
                if (Connection == null)
                {
                    return "<none>";
                }
                else
                {
                    return Connection.IPAddress;
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by UpdateSiteDetails. Its Name, GUID, Token, cameras and
        /// MonitoringSetup are read throughout this class.
        /// </summary>
        public Site SiteDetails { get; protected set; }
        
        /// <summary>
        /// Null after construction; no member of this class assigns it again.
        /// </summary>
        public SiteStatus Status { get; set; }

        /// <summary>
        /// Holds one dashboard entry per camera ID. Entries are created either by UpdateSiteDetails
        /// or by the first plate read from an unknown entry, and removed when a camera is marked
        /// deleted.
        /// </summary>
        public List<DashboardCameraStatus> CameraStatus { get; private set; }

        /// <summary>
        /// Each alert remembers the GUID of its scheduled task so the opposite event can cancel it
        /// while it is still waiting. These stay null until the first alert of that kind is
        /// scheduled.
        /// </summary>
        protected String TelegramTaskGUIDForDisconnect;
        protected String TelegramTaskGUIDForConnect;
        protected String EmailTaskGUIDForDisconnect;
        protected String EmailTaskGUIDForConnect;

        /// <summary>
        /// Because it starts at MinValue, the first BackgroundProcessing call starts the
        /// current-statistics thread at once.
        /// </summary>
        protected DateTime LastCameraStatisticsUpdateTime = DateTime.MinValue;

        /// <summary>
        /// -1 matches no hour from 0 to 23, so the first statistics run also recalculates the
        /// previous hour.
        /// </summary>
        protected int LastTimeSlot = -1;

        protected TrackedThread HistoricalStatsCalculationThread = null;

        /// <summary>
        /// Day currently being walked back by the historical statistics. It moves one day earlier
        /// after each successful run and is reset to now once
        /// HistoricalStatsCalculationCompletionTime is more than a day old.
        /// </summary>
        protected DateTime HistoricalStatsCalculationCurrentDate = DateTime.Now;

        protected DateTime LastCameraStatisticsInvalidationListProcessTime = DateTime.MinValue;

        /// <summary>
        /// Set to the construction hour and used only in the historical thread's name.
        /// </summary>
        protected int HistoricalStatsCalculationCurrentTimeSlot = 0;

        /// <summary>
        /// True means no historical thread is running. BackgroundProcessing clears it before
        /// starting one, and the thread body sets it again when it ends, so two never run together.
        /// </summary>
        protected bool HistoricalStatsCalculationThreadComplete = true;

        /// <summary>
        /// Stamped by BackgroundProcessing each time it enters the historical block.
        /// BackgroundProcessing compares it with now plus one day to decide when to restart the
        /// walk back from today.
        /// </summary>
        protected DateTime HistoricalStatsCalculationCompletionTime = DateTime.Now;

        protected TrackedThread CurrentStatsCalculationThread = null;

        /// <summary>
        /// Same role as the historical flag, but for the current-statistics thread that
        /// BackgroundProcessing starts at most every 15 minutes.
        /// </summary>
        protected bool CurrrentStatsCalculationThreadComplete = true;
        #endregion

        #region Protected properties

        /// <summary>
        /// Readers copy this reference under ConnectionLock and then call it outside the lock. A
        /// call can therefore still reach a connection that has just been replaced or shut down.
        /// </summary>
        private SocketServerClientClass Connection;

        /// <summary>
        /// Only the web socket overload of SetConnection writes or closes this; no other member
        /// uses it.
        /// </summary>
        private WebSocketClientClass WebSocketConnection;

        /// <summary>
        /// Serialises every read and write of Connection and WebSocketConnection and the status
        /// changes tied to them.
        /// </summary>
        private object ConnectionLock;

        /// <summary>
        /// Keyed by camera ID and rebuilt by UpdateSiteDetails. A plate query whose camera ID is
        /// missing here is refused.
        /// </summary>
        protected SortedList<int, Camera> Cameras;

        /// <summary>
        /// Databases whose hits are returned to the site in the query result; only those passing
        /// CanSiteQueryDatabase are kept.
        /// </summary>
        protected List<VOIDatabaseClass> VOIDatabases;

        /// <summary>
        /// Null until Start runs. Every plate is queried against these, but their results are never
        /// put into the query result.
        /// </summary>
        protected List<VOIDatabaseClass> CompulsoryVOIDatabases;

        protected CentralDatabaseServerClass CDBServer;

        /// <summary>
        /// Null until UpdateSiteDetails picks "DataStore" or "MySQL". While it is null, detections
        /// are not stored and searches return empty results.
        /// </summary>
        protected Database.VehicleDetectionDatabaseBaseClass DetectionStorage = null;

        /// <summary>
        /// Holds only requests whose status is not final, with at most one entry per
        /// VOIDetectionGUID. All access goes through PendingVOIVerificationRequestsLock.
        /// </summary>
        protected List<VOIDetectionVerificationClass> PendingVOIVerificationRequests;

        protected object PendingVOIVerificationRequestsLock;

        /// <summary>
        /// Set to construction time, so the first verification sweep happens about 15 seconds after
        /// construction.
        /// </summary>
        protected DateTime LastPendingVOIVerificationRequestsProcessTime;

        #endregion


        #region Public Methods

        /// <summary>
        /// Only sets up state and does no I/O. Cameras, VOI databases and detection storage stay
        /// empty until Start calls UpdateSiteDetails.
        /// </summary>
        public ActiveSiteClass(CentralDatabaseServerClass server, Site sitedetails)
        {
            CDBServer = server;
            SiteDetails = sitedetails;
            Connection = null;
            ConnectionLock = new object();
            ConnectionStatus = SiteConnectionStatusEnum.unknown;
            LastDisconnectionTime = DateTime.MinValue;
            VOIDatabases = new List<VOIDatabaseClass>();
            Cameras = new SortedList<int, Camera>();
            CameraStatus = new List<DashboardCameraStatus>();

            HistoricalStatsCalculationCurrentDate = DateTime.Now;
            HistoricalStatsCalculationCurrentDate = DateTime.MinValue;
            // Random.Next is never negative, so offset falls between 0 and 1439 minutes. For
            // example, 600 places the first completion time ten hours in the past.
            int offset = new Random().Next() % 1440;
            HistoricalStatsCalculationCompletionTime = DateTime.Now.AddMinutes(-offset);

            HistoricalStatsCalculationCurrentTimeSlot = DateTime.Now.Hour;
            HistoricalStatsCalculationThreadComplete = true;

            CurrrentStatsCalculationThreadComplete = true;

            LastPendingVOIVerificationRequestsProcessTime = DateTime.Now;

            Status = null;

            PendingVOIVerificationRequests = new List<VOIDetectionVerificationClass>();
            PendingVOIVerificationRequestsLock = new object();
        }

        /// <summary>
        /// Must run before plate queries are handled, since Connection_CheckNumberPlate loops over
        /// CompulsoryVOIDatabases, which is null until this line sets it.
        /// </summary>
        public void Start()
        {
            UpdateSiteDetails(SiteDetails);
            CompulsoryVOIDatabases = CDBServer.GetCompulsoryDatabases(SiteDetails.GUID);
        }

        /// <summary>
        /// Detaches and shuts down the socket connection and sends the disconnect status change. It
        /// then waits up to 3 seconds for each statistics thread still running and aborts it if it
        /// has not finished. The Connection field itself is not cleared, and the web socket is not
        /// closed here.
        /// </summary>
        public void Shutdown()
        {
            lock (ConnectionLock)
            {
                if (Connection != null)
                {
                    // Unsubscribing first means that shutting the connection down cannot also run
                    // Connection_ClientConnectionClosed for it.
                    Connection.ClientConnectionClosed -= Connection_ClientConnectionClosed;
                    Connection.CheckNumberPlate -= Connection_CheckNumberPlate;
                    Connection.Shutdown();
                    LastDisconnectionTime = DateTime.Now;
                    ChangeConnectionStatus(SiteConnectionStatusEnum.disconnected);
                }
            }
            if (!CurrrentStatsCalculationThreadComplete)
            {
                if (CurrentStatsCalculationThread != null)
                {
                    if (!CurrentStatsCalculationThread.Join(3000))
                    {
                        CurrentStatsCalculationThread.Abort();
                    }
                }
            }
            if (!HistoricalStatsCalculationThreadComplete)
            {
                if (HistoricalStatsCalculationThread != null)
                {
                    if (!HistoricalStatsCalculationThread.Join(3000))
                    {
                        HistoricalStatsCalculationThread.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Swaps in a new socket connection. The old one is detached and shut down, then the status
        /// goes to disconnected and back to connected. With both notify flags on and the old link
        /// connected, the disconnect step schedules alert tasks and the connect step removes them
        /// again, so a clean swap sends nothing.
        /// </summary>
        public void SetConnection(SocketServerClientClass connection)
        {
            lock (ConnectionLock)
            {
                // Shutdown existing connection.
                if (Connection != null)
                {
                    Connection.ClientConnectionClosed -= Connection_ClientConnectionClosed;
                    Connection.CheckNumberPlate -= Connection_CheckNumberPlate;
                    Connection.Shutdown();
                    ChangeConnectionStatus(SiteConnectionStatusEnum.disconnected);
                }

                Connection = connection;
                ChangeConnectionStatus(SiteConnectionStatusEnum.connected);
                // Handlers are attached only after the status has changed, so the new connection
                // cannot report a close before it counts as connected.
                Connection.ClientConnectionClosed += Connection_ClientConnectionClosed;
                Connection.CheckNumberPlate += Connection_CheckNumberPlate;
            }
        }

        /// <summary>
        /// Shares ConnectionStatus with the socket path but attaches no handlers. A web socket
        /// connect therefore marks the site connected, while IsConnected and every request still
        /// use only the socket Connection.
        /// </summary>
        public void SetConnection(WebSocketClientClass connection)
        {
            lock (ConnectionLock)
            {
                // Shutdown existing connection.
                if (WebSocketConnection != null)
                {
                    WebSocketConnection.Close();
                    ChangeConnectionStatus(SiteConnectionStatusEnum.disconnected);
                }

                WebSocketConnection = connection;
                ChangeConnectionStatus(SiteConnectionStatusEnum.connected);
            }
        }

        /// <summary>
        /// Schedules delayed Telegram and email alerts through CDBServer.TaskScheduler instead of
        /// sending them at once. That lets an opposite change within NotificationDelayInSeconds
        /// cancel the pending alert. Every caller in this class holds ConnectionLock while calling.
        /// Any exception is logged, and the status is still updated.
        /// </summary>
        protected void ChangeConnectionStatus(SiteConnectionStatusEnum status)
        {
            try
            {
                if (SiteDetails.MonitoringSetup != null)
                {
                    if (SiteDetails.MonitoringSetup.NotifyOnConnect)
                    {
                        if (status == SiteConnectionStatusEnum.connected)
                        {
                            // Only a return from disconnected raises a connect alert; the first
                            // connection after construction comes from unknown and stays silent.
                            if (ConnectionStatus == SiteConnectionStatusEnum.disconnected)
                            {
                                if (SiteDetails.MonitoringSetup.TelegramBotKey != null && SiteDetails.MonitoringSetup.TelegramBotKey.Length > 0 && SiteDetails.MonitoringSetup.TelegramChatID != null && SiteDetails.MonitoringSetup.TelegramBotKey.Length > 0)
                                {
                                    // RemoveTask succeeding means a disconnect alert was still
                                    // waiting, so the outage was shorter than the delay and
                                    // neither alert is sent. For example, with a 120-second delay,
                                    // a drop at 10:00:00 schedules a 10:02:00 alert, and a
                                    // reconnect at 10:01:00 removes it.
                                    if (!CDBServer.TaskScheduler.RemoveTask(TelegramTaskGUIDForDisconnect))
                                    {
                                        var telegramConfig = new TelegramTaskConfigClass();
                                        telegramConfig.ChatID = SiteDetails.MonitoringSetup.TelegramChatID;
                                        telegramConfig.BotAPIKey = SiteDetails.MonitoringSetup.TelegramBotKey;
                                        telegramConfig.Message = "<b>Site Connected</b>" + Environment.NewLine + "Site:" + SiteDetails.Name + Environment.NewLine +
                                                        "Time:" + DateTime.Now.ToLongTimeString();
                                        // The message is composed now, with the current time in
                                        // its text, but it is delivered only after the configured
                                        // delay.
                                        telegramConfig.NextExecutionTime = DateTime.Now.AddSeconds(SiteDetails.MonitoringSetup.NotificationDelayInSeconds);

                                        var telegramTask = new TelegramTaskClass(telegramConfig);
                                        CDBServer.TaskScheduler.AddTask(telegramTask);
                                        TelegramTaskGUIDForConnect = telegramTask.GUID;
                                    }
                                    else
                                    {
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Pending Telegram disconnection message removed for site '" + SiteDetails.Name + "'");
                                    }
                                }
                                // Email is handled apart from Telegram, so each channel cancels or
                                // schedules its own task.
                                if (SiteDetails.MonitoringSetup.EmailAddress != null && SiteDetails.MonitoringSetup.EmailAddress.Length > 0)
                                {
                                    if (!CDBServer.TaskScheduler.RemoveTask(EmailTaskGUIDForDisconnect))
                                    {
                                        var emailConfig = new EmailTaskConfigClass();
                                        emailConfig.ToAddress = SiteDetails.MonitoringSetup.EmailAddress;
                                        emailConfig.Subject = "Site '" + SiteDetails.Name + "' connected.";
                                        emailConfig.Body = "<html><body>" +
                                                        "<b>Site Connected</b>" +
                                                        "<br>Site:" + SiteDetails.Name +
                                                        "<br> Time:" + DateTime.Now.ToLongTimeString() +
                                        "</body></html>";
                                        emailConfig.NextExecutionTime = DateTime.Now.AddSeconds(SiteDetails.MonitoringSetup.NotificationDelayInSeconds);

                                        var emailTask = new EmailTaskClass(emailConfig);

                                        // The SMTP settings are read from the server configuration
                                        // when the task is scheduled, not when it runs.
                                        emailTask.SMTPEmailFrom = CDBServer.Configuration.SMTPReplyToAddress;
                                        emailTask.SMTPLoginUser = CDBServer.Configuration.SMTPLoginUser;
                                        emailTask.SMTPPassword = CDBServer.Configuration.SMTPPassword;
                                        emailTask.SMTPServerName = CDBServer.Configuration.SMTPServerName;
                                        emailTask.SMTPServerPort = CDBServer.Configuration.SMTPServerPort;
                                        CDBServer.TaskScheduler.AddTask(emailTask);
                                        EmailTaskGUIDForConnect = emailTask.GUID;
                                    }
                                    else
                                    {
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Pending email connection message removed for site '" + SiteDetails.Name + "'");
                                    }
                                }
                            }
                        }
                    }
                    if (SiteDetails.MonitoringSetup.NotifyOnDisconnect)
                    {
                        if (status == SiteConnectionStatusEnum.disconnected)
                        {
                            // Mirror of the connect branch: only a drop from connected schedules a
                            // disconnect alert.
                            if (ConnectionStatus == SiteConnectionStatusEnum.connected)
                            {
                                if (SiteDetails.MonitoringSetup.TelegramBotKey != null && SiteDetails.MonitoringSetup.TelegramBotKey.Length > 0 && SiteDetails.MonitoringSetup.TelegramChatID != null && SiteDetails.MonitoringSetup.TelegramBotKey.Length > 0)
                                {
                                    // A connect alert still waiting means the site was up for less
                                    // than the delay. It is cancelled, and no disconnect alert is
                                    // sent.
                                    if (!CDBServer.TaskScheduler.RemoveTask(TelegramTaskGUIDForConnect))
                                    {
                                        var telegramConfig = new TelegramTaskConfigClass();
                                        telegramConfig.ChatID = SiteDetails.MonitoringSetup.TelegramChatID;
                                        telegramConfig.BotAPIKey = SiteDetails.MonitoringSetup.TelegramBotKey;
                                        telegramConfig.Message = "<b>Site Disconnected</b>" + Environment.NewLine + "Site:" + SiteDetails.Name + Environment.NewLine +
                                                        "Time:" + DateTime.Now.ToLongTimeString();
                                        telegramConfig.NextExecutionTime = DateTime.Now.AddSeconds(SiteDetails.MonitoringSetup.NotificationDelayInSeconds);

                                        var telegramTask = new TelegramTaskClass(telegramConfig);
                                        CDBServer.TaskScheduler.AddTask(telegramTask);
                                        TelegramTaskGUIDForDisconnect = telegramTask.GUID;
                                    }
                                    else
                                    {
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Pending Telegram connection message removed for site '" + SiteDetails.Name + "'");
                                    }
                                }
                                if (SiteDetails.MonitoringSetup.EmailAddress != null && SiteDetails.MonitoringSetup.EmailAddress.Length > 0)
                                {
                                    if (!CDBServer.TaskScheduler.RemoveTask(EmailTaskGUIDForConnect))
                                    {
                                        var emailConfig = new EmailTaskConfigClass();
                                        emailConfig.ToAddress = SiteDetails.MonitoringSetup.EmailAddress;
                                        emailConfig.Subject = "Site '" + SiteDetails.Name + "' disconnected.";
                                        emailConfig.Body = "<html><body>" +
                                                        "<b>Site Disconnected</b>" +
                                                        "<br>Site:" + SiteDetails.Name +
                                                        "<br> Time:" + DateTime.Now.ToLongTimeString() +
                                        "</body></html>";
                                        emailConfig.NextExecutionTime = DateTime.Now.AddSeconds(SiteDetails.MonitoringSetup.NotificationDelayInSeconds);

                                        var emailTask = new EmailTaskClass(emailConfig);

                                        emailTask.SMTPEmailFrom = CDBServer.Configuration.SMTPReplyToAddress;
                                        emailTask.SMTPLoginUser = CDBServer.Configuration.SMTPLoginUser;
                                        emailTask.SMTPPassword = CDBServer.Configuration.SMTPPassword;
                                        emailTask.SMTPServerName = CDBServer.Configuration.SMTPServerName;
                                        emailTask.SMTPServerPort = CDBServer.Configuration.SMTPServerPort;
                                        CDBServer.TaskScheduler.AddTask(emailTask);
                                        EmailTaskGUIDForDisconnect = emailTask.GUID;
                                    }
                                    else
                                    {
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Pending email connection message removed for site '" + SiteDetails.Name + "'");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception eee)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Exception processing statu change notification for '" + SiteDetails.Name + "': " + eee.Message, eee);
            }
            // Assigned last so the comparisons above see the previous status.
            ConnectionStatus = status;
        }

        /// <summary>
        /// Handles one plate read reported by the site. It checks the camera, queries the assigned
        /// and compulsory VOI databases and stores the detection. It then updates the camera's
        /// dashboard counters and may move the camera's recorded position. Failures are returned in
        /// the result as Error and ErrorMessage instead of being thrown to the connection.
        /// </summary>
        private PlateQueryResult Connection_CheckNumberPlate(PlateQuery query)
        {
            PlateQueryResult queryResult = new PlateQueryResult();

            queryResult.Result = false;
            queryResult.DetectionID = query.DetectionID;

            try
            {
                // An unknown camera is refused before any database is queried or anything is
                // stored.
                if (Cameras.ContainsKey(query.CameraID) == false)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":" + "Camera '" + query.CameraID + "' on site is not defined.");
                    queryResult.Error = true;
                    queryResult.ErrorMessage = "Camera '" + query.CameraID + "' on site '" + SiteDetails.Name + "' is not defined.";
                    return queryResult;
                }

                // Find if the number plate matches any VOI's.
                foreach (VOIDatabaseClass database in VOIDatabases)
                {
                    // A null return counts as no hit. Hits from all assigned databases are
                    // gathered into one VOIList, and Result becomes true when at least one
                    // arrives.
                    List<VOI> hits = database.QueryVOI(query, this);
                    if (hits != null)
                    {
                        foreach (VOI voi in hits)
                        {
                            queryResult.VOIList.Add(voi);
                            queryResult.Result = true;
                        }
                    }
                }
                // Return values are discarded here, so compulsory databases never set Result or
                // add to VOIList.
                foreach (VOIDatabaseClass database in CompulsoryVOIDatabases)
                {
                    database.QueryVOI(query, this);
                }
                // Store the result in the currently configured detection database.

                VehicleDetection vehicleDetection = new VehicleDetection();
                // The plate is upper-cased with the current culture before it is stored.
                vehicleDetection.NumberPlate = query.NumberPlate.ToUpper();
                vehicleDetection.DetectionID = query.DetectionID;
                vehicleDetection.DetectionTime = query.DetectionTime;
                vehicleDetection.CameraID = query.CameraID;

                Camera currentCamera = Cameras[query.CameraID];

                // Reported coordinates are used only when both are nonzero and the camera is not
                // locked. For example, latitude 51.5 with longitude 0 falls back to the camera's
                // stored position.
                if ((query.Latitude != 0 && query.Longitude != 0) && !currentCamera.LockedToLocation)
                {
                    vehicleDetection.Latitude = query.Latitude;
                    vehicleDetection.Longitude = query.Longitude;
                }
                else
                {
                    vehicleDetection.Latitude = currentCamera.Latitude;
                    vehicleDetection.Longitude = currentCamera.Longitude;
                }

                if (DetectionStorage != null)
                {
                    // Historical reads may arrive more than once, so they are stored only if their
                    // DetectionID is not yet present. Live reads are stored every time.
                    if(query.HistoricalData)
                    {
                        if (!DetectionStorage.DoesDetectionExist(query.DetectionID))
                        {
                            DetectionStorage.StoreVehicleDetection(vehicleDetection);
                        }
                    }
                    else
                    {
                        DetectionStorage.StoreVehicleDetection(vehicleDetection);
                    }
                }

                // Creates the dashboard entry on the first read from a camera that has none.
                int statusList = this.CameraStatus.FindIndex(D => D.ID == query.CameraID);
                if (statusList == -1 )
                {
                    DashboardCameraStatus ds = new DashboardCameraStatus();
                    ds.Name = currentCamera.Name;
                    ds.ID = currentCamera.ID;
                    ds.Latitude = currentCamera.Latitude;
                    ds.Longitude = currentCamera.Longitude;
                    ds.HourSlot = DateTime.Now.Hour;
                    this.CameraStatus.Add(ds);
                    statusList = this.CameraStatus.FindIndex(D => D.ID == query.CameraID);
                }
                if (statusList != -1)
                {
                    this.CameraStatus[statusList].LastReadTime = DateTime.Now;
                    // The counters roll over when the hour changes. An entry last counted in slot
                    // 13 and read at 14:05 has its hourly count reset to 0 and moves to slot 14.
                    // The daily count resets only when the new slot is 0.
                    if (this.CameraStatus[statusList].HourSlot != DateTime.Now.Hour)
                    {
                        this.CameraStatus[statusList].HourSlot = DateTime.Now.Hour;
                        this.CameraStatus[statusList].ReadsForCurrentHour = 0;
                        if (this.CameraStatus[statusList].HourSlot == 0)
                        {
                            this.CameraStatus[statusList].ReadsForCurrentDay = 0;
                        }
                    }
                    this.CameraStatus[statusList].ReadsForCurrentHour++;
                    this.CameraStatus[statusList].ReadsForCurrentDay++;
                    // The dashboard shows where the latest read was made, using the position
                    // chosen above.
                    this.CameraStatus[statusList].Latitude = vehicleDetection.Latitude;
                    this.CameraStatus[statusList].Longitude = vehicleDetection.Longitude;
                }


                // Uses the same condition as the position choice above. The update is passed to
                // ActiveSitesManager only when the reported position differs, and currentCamera
                // itself is not changed here.
                if ((query.Latitude != 0 && query.Longitude != 0) && !currentCamera.LockedToLocation)
                {
                    if (currentCamera.Latitude != query.Latitude || currentCamera.Longitude != query.Longitude)
                    {
                        CDBServer.ActiveSitesManager.UpdateCameraPosition(currentCamera.SiteDatabaseID, currentCamera.ID, query.Latitude, query.Longitude);
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":Error checking number plate: " + e.Message, e);
                queryResult.Error = true;
                queryResult.ErrorMessage = "Error checking number plate: " + e.Message;
            }

            return queryResult;
        }

        /// <summary>
        /// SetConnection and Shutdown unsubscribe earlier connections, so only the current one
        /// raises this event and whichever connection is current is cleared. After that,
        /// IsConnected returns false and requests answer with their not-connected status.
        /// </summary>
        private void Connection_ClientConnectionClosed(SocketServerClientClass client)
        {
            lock (ConnectionLock)
            {
                Connection = null;
                LastDisconnectionTime = DateTime.Now;
                ChangeConnectionStatus(SiteConnectionStatusEnum.disconnected);
            }
        }

        /// <summary>
        /// Copies the reference under the lock and asks the client outside it. The web socket
        /// connection is never consulted.
        /// </summary>
        public bool IsConnected()
        {
            SocketServerClientClass client = null;

            lock (ConnectionLock)
            {
                client = Connection;
            }
            if (client == null)
            {
                return false;
            }
            else
            {
                return client.IsConnected;
            }

        }

        /// <summary>
        /// Without detection storage it returns an empty result carrying the site and search GUIDs,
        /// so the caller can still match it to its request.
        /// </summary>
        public VehicleSearchResult FindVehicleDetections(VehicleSearchParameters vsp)
        {
            if (DetectionStorage != null)
            {
                return DetectionStorage.FindVehicleDetections(vsp);
            }
            else
            {
                return new VehicleSearchResult { SiteGUID = SiteDetails.GUID, SearchParametersGUID = vsp.GUID };
            }
        }

        /// <summary>
        /// Fetches an image from the site over the socket. When there is no connection, it returns
        /// an object carrying a Status message rather than null. Null comes back when the site
        /// returns nothing or an exception is caught.
        /// </summary>
        public VehicleDetectionImage GetVehicleDetectionImage(VehicleDetectionImage vdi)
        {
            VehicleDetectionImage newVDI = null;
            try
            {
                SocketServerClientClass connection = null;
                lock (ConnectionLock)
                {
                    connection = Connection;
                }
                if (connection == null)
                {
                    newVDI = new VehicleDetectionImage();
                    newVDI.DetectionID = vdi.DetectionID;
                    newVDI.SiteGUID = vdi.SiteGUID;
                    newVDI.RequestedImage = vdi.RequestedImage;
                    newVDI.Status = "Unable to retrieve image as site is not connected.";
                    return newVDI;
                }

                var reqImg = vdi.RequestedImage;
                if (vdi.RequestedImage == VehicleDetectionImage.RequestedImageEnum.Thumbnail)
                {
                    // A thumbnail request is sent to the site as CarOnly, and this changes the
                    // caller's vdi object. The requested type is restored only on the returned
                    // object.
                    vdi.RequestedImage = VehicleDetectionImage.RequestedImageEnum.CarOnly;
                }
                newVDI = connection.GetVehicleDetectionImage(vdi);
                if (newVDI != null)
                {
                    newVDI.RequestedImage = reqImg;
                    return newVDI;
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":Error adding camera to list of cameras: " + e.Message, e);
            }
            return newVDI;
        }

        /// <summary>
        /// Reloads the site's settings. It rebuilds the VOI database list and the camera table,
        /// brings the dashboard entries into line with the cameras, and picks the detection
        /// storage. Start calls it, and it can be called again to apply new settings.
        /// </summary>
        public void UpdateSiteDetails(Site site)
        {
            SiteDetails = site;

            VOIDatabases.Clear();
            Cameras.Clear();

            foreach (string guid in SiteDetails.VOIDatabaseGuids)
            {
                VOIDatabaseClass database = CDBServer.VOIDatamanager.GetVOIDatabase(guid);
                if (database != null)
                {
                    // Databases that are missing, or that refuse this site's GUID, are skipped.
                    if (database.CanSiteQueryDatabase(SiteDetails.GUID))
                    {
                        VOIDatabases.Add(database);
                    }
                }
            }

            foreach (Camera cam in SiteDetails.Cameras)
            {
                if (cam.Deleted)
                {
                    // Deleted cameras lose their dashboard entry and are left out of Cameras, so
                    // later reads from them are refused.
                    int idx = CameraStatus.FindIndex(D => D.ID == cam.ID);
                    if (idx != -1)
                    {
                        CameraStatus.RemoveAt(idx);
                    }
                    continue;
                }
                try
                {
                    // A duplicate camera ID makes SortedList.Add throw. The catch below logs it,
                    // keeps the first camera with that ID and goes on with the rest.
                    Cameras.Add(cam.ID, cam);
                    int statusList = this.CameraStatus.FindIndex(D => D.ID == cam.ID);
                    if (statusList == -1)
                    {
                        DashboardCameraStatus ds = new DashboardCameraStatus();
                        ds.Name = cam.Name;
                        ds.ID = cam.ID;
                        ds.Latitude = cam.Latitude;
                        ds.Longitude = cam.Longitude;
                        ds.HourSlot = DateTime.Now.Hour;
                        this.CameraStatus.Add(ds);
                        statusList = this.CameraStatus.FindIndex(D => D.ID == cam.ID);
                    }
                    if (statusList != -1)
                    {
                        // On this path LastReadTime is stamped with the update time, and only the
                        // hourly count is reset on an hour change.
                        this.CameraStatus[statusList].LastReadTime = DateTime.Now;
                        if (this.CameraStatus[statusList].HourSlot != DateTime.Now.Hour)
                        {
                            this.CameraStatus[statusList].HourSlot = DateTime.Now.Hour;
                            this.CameraStatus[statusList].ReadsForCurrentHour = 0;
                        }
                        this.CameraStatus[statusList].Name = cam.Name;
                        this.CameraStatus[statusList].Latitude = cam.Latitude;
                        this.CameraStatus[statusList].Longitude = cam.Longitude;
                    }
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":Error adding camera to list of cameras: " + e.Message, e, cam.ToString());
                }
            }

            // Any other storage type keeps the previous DetectionStorage. The two named types
            // build a new storage object on every call and run CheckDatabase on it.
            if (SiteDetails.StorageDatabaseServerType == "DataStore")
            {
                string dataStoreGUID = SiteDetails.DataStoreGUID;
                var storeConfiguration = CDBServer.DataStoreManager.GetDataStore(dataStoreGUID);
                DetectionStorage = new DataStoreVehicleDetectionDatabaseClass(SiteDetails, storeConfiguration);
                DetectionStorage.CheckDatabase();
            }
            else if (SiteDetails.StorageDatabaseServerType == "MySQL")
            {
                try
                {
                    // StorageDatabaseServerConnection holds JSON here. If parsing fails or yields
                    // null, the previous storage is kept.
                    var connectionString = JsonConvert.DeserializeObject<MySQLVehicleDetectionDataStoreConfiguration>(SiteDetails.StorageDatabaseServerConnection);
                    if (connectionString != null)
                    {
                        DetectionStorage = new MySQLVehicleDetectionDatabase(connectionString, SiteDetails);
                        DetectionStorage.CheckDatabase();
                    }
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":Error parsing MySQL connection parameters: " + e.Message, e);
                }
            }
        }

        public void SendVehicleDetection(PlateQuery query, VOI voi)
        {
            // Acts only when the query's token belongs to another site, that is, when a read from
            // elsewhere hit a database and the hit is forwarded to this site.
            if (query.Token != SiteDetails.Token)
            {
                // Send the message on a new thread to avoid blocking the send/receive loop.
                new TrackedThread(() =>
                {
                    try
                    {
                        VOIDatabaseHit hit = new VOIDatabaseHit();
                        hit.NumberPlate = query.NumberPlate.ToUpper();
                        hit.DetectionTime = query.DetectionTime;
                        hit.Latitude = query.Latitude;
                        hit.Longitude = query.Longitude;
                        hit.VOIDetails = voi;
                        
                        // If no site matches the token, the hit is still sent, but without camera,
                        // site or image details.
                        ActiveSiteClass originSite = CDBServer.ActiveSitesManager.GetSiteByToken(query.Token);
                        if (originSite != null)
                        {
                            hit.CameraDetails = originSite.SiteDetails.GetCamera(query.CameraID, false);
                            

                            // This replaces the camera position on the hit with the reported one
                            // whenever both values are nonzero. Unlike
                            // Connection_CheckNumberPlate, LockedToLocation is not checked here.
                            if (query.Latitude != 0 && query.Longitude != 0)
                            {
                                hit.CameraDetails.Latitude = query.Latitude;
                                hit.CameraDetails.Longitude = query.Longitude;
                            }

                            hit.SiteGUID = originSite.SiteDetails.GUID;
                            hit.SiteDescription = originSite.SiteDetails.Description;
                            hit.SiteName = originSite.SiteDetails.Name;

                            VehicleDetectionImage vdi = new VehicleDetectionImage();
                            vdi.SiteGUID = originSite.SiteDetails.GUID;
                            vdi.DetectionID = query.DetectionID;

                            vdi.JpegCompressionPercentage = 75;
                            vdi.RequestedImage = VehicleDetectionImage.RequestedImageEnum.WholeFrame;
                            vdi.ImageHeight = 0;
                            vdi.ImageWidth = 0;

                            VehicleDetectionImage newVdi = null;
                            // Makes up to 5 attempts with 500 ms after each failure, so at most
                            // 2.5 seconds of waiting. When the origin site is disconnected,
                            // GetVehicleDetectionImage returns a status object rather than null,
                            // which ends the loop at once.
                            Int32 retryCount = 5;

                            while (newVdi == null && retryCount > 0)
                            {
                                newVdi = originSite.GetVehicleDetectionImage(vdi);
                                if (newVdi == null)
                                {
                                    retryCount--;
                                    Thread.Sleep(500);
                                }
                            }

                            if (newVdi != null)
                            {
                                hit.ImageData = newVdi.ImageData;
                                // Scales the plate rectangle to fractions of the frame. For
                                // example, X = 320 in a 1280-pixel-wide image gives dx = 0.25.
                                float dx = ((float)newVdi.NumberPlateRect.X) / ((float)newVdi.ImageWidth);
                                float dy = ((float)newVdi.NumberPlateRect.Y) / ((float)newVdi.ImageHeight);
                                float dw = ((float)newVdi.NumberPlateRect.Width) / ((float)newVdi.ImageWidth);
                                float dh = ((float)newVdi.NumberPlateRect.Height) / ((float)newVdi.ImageHeight);

                                hit.NumberPlateBoundingBox = new RectangleF(dx, dy, dw, dh);
                            }
                        }

                        // The hit goes out on this site's socket connection and is dropped without
                        // a log entry when the site is not connected.
                        SocketServerClientClass connection = null;
                        lock (ConnectionLock)
                        {
                            connection = Connection;
                        }

                        if (connection != null)
						{
							connection.SendVOIDatabaseHitResult(hit);
						}
                    }
                    catch (Exception e)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in SendVehicleDetection: " + e.Message, e);
                    }
                }){Name="Active site send vehicle detection"}.Start();
            }
        }

        /// <summary>
        /// Returns null for a null config, a null SiteGUID or a caught exception. When the site is
        /// not connected, it returns an object carrying a status message instead.
        /// </summary>
        public DataServerConfiguration GetConfiguration(DataServerConfiguration config)
        {
            DataServerConfiguration newConfig = null;
            try
            {
                if (config != null)
                {
                    if (config.SiteGUID != null)
                    {
                        SocketServerClientClass connection = null;
                        lock (ConnectionLock)
                        {
                            connection = Connection;
                        }
                        if (connection == null)
                        {
                            newConfig = new DataServerConfiguration();
                            newConfig.SiteGUID = config.SiteGUID;
                            newConfig.Status = "Unable to retrieve configuration as site is not connected.";
                            return newConfig;
                        }
                        else
                        {
                            newConfig = connection.GetDataServerConfiguration(config);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":Error get data server configuration: " + e.Message, e);
            }
            return newConfig;
        }

        /// <summary>
        /// Wraps the GUID in a new DataServerConfiguration and passes it to the overload above.
        /// </summary>
        public DataServerConfiguration GetConfiguration(String siteguid)
        {
            DataServerConfiguration config = new DataServerConfiguration();
            config.SiteGUID = siteguid;
            return GetConfiguration(config);
        }

        /// <summary>
        /// Follows the same pattern as GetConfiguration: a status object when disconnected, the
        /// site's reply when connected, and null after a caught exception.
        /// </summary>
        public DataServerConfiguration UpdateConfiguration(DataServerConfiguration config)
        {
            DataServerConfiguration newConfig = null;
            try
            {
                SocketServerClientClass connection = null;
                lock (ConnectionLock)
                {
                    connection = Connection;
                }
                if (connection == null)
                {
                    newConfig = new DataServerConfiguration();
                    newConfig.SiteGUID = config.SiteGUID;
                    newConfig.Status = "Unable to retrieve image as site is not connected.";
                    return newConfig;
                }

                newConfig = connection.UpdateDataServerConfiguration(config);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":Error updating dataserver configuration: " + e.Message, e);
            }
            return newConfig;
        }

        /// <summary>
        /// Intended for repeated calls. Statistics work runs on helper threads guarded by the
        /// completion flags. The invalidation list and the verification sweep run on the calling
        /// thread, each limited by its own interval.
        /// </summary>
        public void BackgroundProcessing()
        {
            if (CurrrentStatsCalculationThreadComplete)
            {
                // Runs at most every 15 minutes, and never while the previous run is still going.
                if (LastCameraStatisticsUpdateTime.AddMinutes(15) < DateTime.Now)
                {
                    CurrrentStatsCalculationThreadComplete = false;
                    CurrentStatsCalculationThread = new TrackedThread(() =>
                    {
                        try
                        {
                            if (DetectionStorage != null)
                            {
                                int HourSlot = DateTime.Now.Hour;
                                LastCameraStatisticsUpdateTime = DateTime.Now;
                                // On a new hour, the hour one hour earlier is recalculated first.
                                // For example, with the last run at 13:50 and this one at 14:05,
                                // 13:05 is recalculated, then 14:05.
                                if (LastTimeSlot != HourSlot)
                                {
                                    DateTime dtHour;
                                    dtHour = DateTime.Now.AddMinutes(-60);
                                    DetectionStorage.UpdateCameraStatistics(dtHour, false);
                                    LastTimeSlot = HourSlot;
                                }
                                DetectionStorage.UpdateCameraStatistics(DateTime.Now, false);
                                LastTimeSlot = HourSlot;
                            }
                            LastCameraStatisticsUpdateTime = DateTime.Now;
                        }
                        catch (Exception e)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":Error calculating current statistics: " + SiteDetails.Name + ":" + e.Message, e);
                        }
                        CurrrentStatsCalculationThreadComplete = true;
                    });
                    CurrentStatsCalculationThread.Name = "Current Stats - " + SiteDetails.Name;
                    CurrentStatsCalculationThread.Start();
                }
            }



            if (HistoricalStatsCalculationThreadComplete)
            {
                // A thread is started only while the walk-back date is within 180 days of now.
                if (DateTime.Now.Subtract(HistoricalStatsCalculationCurrentDate).TotalDays < 180)
                {
                    HistoricalStatsCalculationThreadComplete = false;

                    HistoricalStatsCalculationThread = new TrackedThread(() =>
                    {
                        try
                        {
                            if (DetectionStorage != null)
                            {
                                // Each run handles one day. On success the date steps back one
                                // day; otherwise the same day is tried again on a later run, after
                                // a 5-second pause.
                                if (DetectionStorage.LowPriorityUpdateCameraStatistics(HistoricalStatsCalculationCurrentDate, false))
                                {
                                    HistoricalStatsCalculationCurrentDate = HistoricalStatsCalculationCurrentDate.AddDays(-1);
                                    Thread.Sleep(1000);
                                }
                                else
                                {
                                    Thread.Sleep(5000);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error calculating historical statistics: " + SiteDetails.Name + ":" + e.Message, e);
                        }
                        HistoricalStatsCalculationThreadComplete = true;
                    });
                    HistoricalStatsCalculationThread.Name = "Historical Stats - " + SiteDetails.Name + " (" + HistoricalStatsCalculationCurrentDate.ToString() + " - " + HistoricalStatsCalculationCurrentTimeSlot.ToString() + ")";
                    HistoricalStatsCalculationThread.Start();
                    // Stamped when a thread starts, not when it finishes.
                    HistoricalStatsCalculationCompletionTime = DateTime.Now;
                }
            }

            // Once the stamp is more than a day old, the walk-back date returns to today.
            if (HistoricalStatsCalculationCompletionTime.AddDays(1) < DateTime.Now)
            {
                HistoricalStatsCalculationCurrentDate = DateTime.Now;
            }

            // Applies the hourly and midnight resets to every entry, including cameras with no
            // reads, so the dashboard counts drop at the hour boundary.
            foreach (DashboardCameraStatus ds in CameraStatus)
            {
                if (ds.HourSlot != DateTime.Now.Hour)
                {
                    ds.HourSlot = DateTime.Now.Hour;
                    ds.ReadsForCurrentHour = 0;
                    if (ds.HourSlot == 0)
                    {
                        ds.ReadsForCurrentDay = 0;
                    }
                }
            }

            // Runs on the calling thread at most every 15 minutes. The time is stamped even when
            // there is no storage.
            if (LastCameraStatisticsInvalidationListProcessTime.AddMinutes(15) < DateTime.Now)
            {
                if (DetectionStorage != null)
                {
                    DetectionStorage.ProcessCameraStatsInvalidationList();
                }
                LastCameraStatisticsInvalidationListProcessTime = DateTime.Now;
            }

            if (LastPendingVOIVerificationRequestsProcessTime.AddSeconds(15) < DateTime.Now)
            {
                // The sweep works on the list returned by GetAllPendingVOIRequests, and changes
                // are reported through CDBServer.VOIDetectionVerificationUpdate. The list held
                // here is not edited in this loop.
                var pendingReqs = GetAllPendingVOIRequests();
                foreach (var req in pendingReqs)
                {
                    if (req.VerificationStatus == VerificationStatusEnum.Pending)
                    {
                        // A manual request is abandoned once its detection is more than a minute
                        // old. For example, a detection at 10:00:00 is abandoned on the first
                        // sweep after 10:01:00.
                        if (req.VOIDetectionVerificationDetails.DetectionTime.AddMinutes(1) < DateTime.Now)
                        {
                            req.VerificationStatus = VerificationStatusEnum.Stale;
                            CDBServer.VOIDetectionVerificationUpdate(this, req);
                        }
                    }

                    if (req.VerificationStatus == VerificationStatusEnum.ValidityCheck)
                    {
                        // An automatic request fails once its notification time is more than 15
                        // seconds in the past.
                        if (req.AutomaticNotificationTime < DateTime.Now.AddSeconds(-15))
                        {
                            req.VerificationStatus = VerificationStatusEnum.Stale;
                            CDBServer.VOIDetectionVerificationUpdate(this, req);
                        }
                    }
                }

                LastPendingVOIVerificationRequestsProcessTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Builds one entry per non-deleted camera from the storage's detail statistics. Total is
        /// the sum of the data point values; for example, values 3, 0 and 5 give 8.
        /// </summary>
        public List<CameraStatistics> GetCameraStats(CameraStatisticsRequest csr)
        {
            List<CameraStatistics> CamerasStats = new List<CameraStatistics>();
            if (SiteDetails.Cameras != null && DetectionStorage != null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetCameraStats: Site - " + SiteDetails.Name);

                foreach (Camera cam in SiteDetails.Cameras)
                {
                    if (!cam.Deleted)
                    {
                        CameraStatistics cs = new CameraStatistics();
                        cs.ID = cam.ID;
                        cs.Name = cam.Name;
                        cs.Data = DetectionStorage.GetCameraDetailStatistics(csr, cam.ID);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetCameraStats: Camera - " + cs.Name);

                        int total = 0;
                        foreach (CameraStatDataPoint cdp in cs.Data)
                        {
                            total += cdp.Value;
                        }

                        cs.Total = total;
                        CamerasStats.Add(cs);
                    }
                }
            }
            return CamerasStats;
        }

        /// <summary>
        /// Returns what ClassConversionTool.Convert makes of the pending list, produced while the
        /// lock is held.
        /// </summary>
        public List<VOIDetectionVerificationClass> GetAllPendingVOIRequests()
        {
            List<VOIDetectionVerificationClass> reqs = new List<VOIDetectionVerificationClass>();

            lock (PendingVOIVerificationRequestsLock)
            {
                reqs = ClassConversionTool.Convert<List<VOIDetectionVerificationClass>>(PendingVOIVerificationRequests);
            }

            return reqs;
        }

		/// <summary>
		/// Stores a verification update from the site. Any entry with the same VOIDetectionGUID is
		/// removed first, so each GUID appears at most once.
		/// </summary>
		public void VOIDetectionVerificationFromDataServer(VOIDetectionVerificationClass request)
		{
			VOIDetectionVerificationClass replacedRequest = null;
			lock (PendingVOIVerificationRequestsLock)
            {
				foreach (VOIDetectionVerificationClass req in PendingVOIVerificationRequests)
				{
					if (req.VOIDetectionGUID == request.VOIDetectionGUID)
					{
						replacedRequest = req;
						PendingVOIVerificationRequests.Remove(replacedRequest);
						break;
					}
				}
                // Final statuses (manually or automatically accepted or rejected, or abandoned)
                // are not added back, so a final update simply removes the request.
                if (request.VerificationStatus != VerificationStatusEnum.Accept
                && request.VerificationStatus != VerificationStatusEnum.Reject
                && request.VerificationStatus != VerificationStatusEnum.AutoAccept
                && request.VerificationStatus != VerificationStatusEnum.AutoReject
                && request.VerificationStatus != VerificationStatusEnum.Stale)
                {
                    PendingVOIVerificationRequests.Add(request);
                }
            }
		}

        /// <summary>
        /// A decision from the web client is passed to the site over the socket, and nothing is
        /// sent if the site is disconnected. Abandoned requests are not sent to the site; they go
        /// to CDBServer.VOIDetectionVerificationUpdate instead.
        /// </summary>
        public void VOIDetectionVerificationFromWebClient(VOIDetectionVerificationClass request)
        {
            if(request.VerificationStatus != VerificationStatusEnum.Stale)
            {
                try
                {
                    SocketServerClientClass connection = null;

                    lock (ConnectionLock)
                    {
                        connection = Connection;
                    }

                    if (connection != null)
                    {
                        connection.VOIDetectionVerificationResponse(request);
                    }
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, SiteDetails.Name + ":Error updating dataserver configuration: " + e.Message, e);
                }
            }
            else
            {
                CDBServer.VOIDetectionVerificationUpdate(this, request);
            }
        }
    }
    #endregion
}
