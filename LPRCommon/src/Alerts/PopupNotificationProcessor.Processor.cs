/*
 * Pushes popup alerts to desktop clients over plain TCP sockets, with two background threads
 * started by Start. AcceptConnections accepts each socket, reads a binary-serialised
 * NetworkClientConfiguration, checks the user's credentials and ReceiveAlerts permission, and adds
 * the client to Clients. ProcessData loops until RequestStop: it queues a ping to every client
 * about every six seconds, auto-verifies expired entries in AutoNotifications, writes at most one
 * queued notification per client per pass, and reads name updates sent by clients. The public
 * methods run on other threads; they build NetworkClientNotification objects and queue them on
 * every client under ClientListLock. Plate-image checks wait in
 * NumberPlateImageVericationNotifications until NumberPlateImageVerified receives a client's
 * answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Config;
using LPRCommon.DataServer.RemoteCommunication;
using LPRCommon.DataServer;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.DataServer.UploadDataSync;

namespace LPRCommon.Alerts
{
    /// <summary>
    /// Handles the sending of popup notifications
    /// </summary>
    public class PopupNotificationProcessor
    {
        /// <summary>
        /// Besides supplying the connections below, it receives auto-verified detections through
        /// VerificationVehicleAlert.
        /// </summary>
        protected VehicleAlertChecker AlertChecker;
        /// <summary>
        /// Local database
        /// </summary>
        protected LPRCommon.Database.DetectionDatabase Database;
        /// <summary>
        /// Configuration
        /// </summary>
        protected DataServerConfig Configuration;
        /// <summary>
        /// Handles section of data between popup processor and the data server communciation processor
        /// </summary>
        protected DataServerRemoteControlClass DataServerRemoteConnection;
        /// <summary>
        /// Handles the section of data between the popup processor and the datasync processor
        /// </summary>
        protected DataSyncManagerClass DataSyncManager;

        /// <summary>
        /// Guards Clients. Every user takes it with Monitor.TryEnter and a timeout of 250 ms or 15
        /// s, and on timeout logs "Unable to get into ClientListMutex" and skips its work rather
        /// than waiting longer.
        /// </summary>
        private object ClientListLock;
        private object PendingNotificationsLock;

        /// <summary>
        /// Volatile so that both worker loops see the flag that RequestStop sets from another
        /// thread.
        /// </summary>
        private volatile bool _shouldStop;
        /// <summary>
        /// Thread to accept new connections from clients
        /// </summary>
        protected TrackedThread ConnectionThread;
        /// <summary>
        /// Thread to send the notification data to clients
        /// </summary>
        protected TrackedThread DataThread;

        /// <summary>
        /// socket to listen for connections on
        /// </summary>
        protected TcpListener AcceptConnectionListener;

        /// <summary>
        /// Time of last ping
        /// </summary>
        protected DateTime LastPingTime;

        /// <summary>
        /// Collection of clients
        /// </summary>
        protected List<ServerClientInformation> Clients;
        /// <summary>
        /// List of notification waiting for responsed from cleints that the plate image is correct.
        /// </summary>
        protected List<NetworkClientNotification> NumberPlateImageVericationNotifications;

        /// <summary>
        /// List of notications awaiting the automatic verification notification timeout.
        /// </summary>
        protected List<NetworkClientNotification> AutoNotifications;
        /// <summary>
        /// Object syncing access to the auto notification list.
        /// </summary>
        protected object AutoNotificationsLock;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="checker">Alert checker providing the configuration, database and data server connections</param>
        public PopupNotificationProcessor(VehicleAlertChecker checker)
        {
       
            // These references are read once here, so the checker's data server and remote
            // connection must already exist when the processor is built.
            AlertChecker = checker;
            DataServerRemoteConnection = AlertChecker.DataServerRemoteConnection;
            Configuration = AlertChecker.DataServer.Configuration;
            Database = AlertChecker.DataServer.Database;
            DataSyncManager = AlertChecker.DataServer.DataSyncManager;

            ClientListLock = new object();
            PendingNotificationsLock = new object();

            Clients = new List<ServerClientInformation>();
            AutoNotifications = new List<NetworkClientNotification>();
            AutoNotificationsLock = new object();

            NumberPlateImageVericationNotifications = new List<NetworkClientNotification>();
            // Starting the ping clock at construction means the first ping is queued about six
            // seconds after ProcessData begins.
            LastPingTime = DateTime.Now;
        }

        /// <summary>
        /// Request that the two threads stop
        /// </summary>
        public void RequestStop()
        {
            // Setting the flag ends both loops at their next check. Stopping the listener makes
            // the blocking AcceptSocket call throw, which lets the accept loop reach that check.
            _shouldStop = true;
            if (AcceptConnectionListener != null)
            {
                AcceptConnectionListener.Stop();
                AcceptConnectionListener = null;
            }
            // Each client socket is closed and the list emptied, so any queued notifications that
            // were not yet sent are dropped.
            foreach (ServerClientInformation cl in Clients)
            {
                cl.ClientSocket.Close();
            }
            Clients.Clear();
        }

        /// <summary>
        /// Creates new threads and starts the popup processor
        /// </summary>
        public void Start()
        {
            // Start must follow construction; the two threads share Clients and the notification
            // lists with the public methods.
            ConnectionThread = new TrackedThread(new ThreadStart(AcceptConnections));
            ConnectionThread.Name = "Popup Notification Client Connection";
            ConnectionThread.Start();

            DataThread = new TrackedThread(new ThreadStart(ProcessData));
            DataThread.Name = "Popup Process Data";
            DataThread.Start();
        }


        /// <summary>
        /// Processing thread that keeps an eye on the connected clients and sends new notifications when
        /// they appear.
        /// </summary>
        public void ProcessData()
        {
            DateTime lastAutoCheckTime = DateTime.Now;
            try
            {
                while (!_shouldStop)
                {
                    // The elapsed seconds are truncated before comparison, so a ping needs at
                    // least six whole seconds: 5.9 s truncates to 5 and waits, 6.0 s queues the
                    // ping.
                    DateTime td = DateTime.Now;
                    TimeSpan ts = td.Subtract(LastPingTime);
                    // If we have past the ping time then send a notification to all clients, telling them we are still alive.
                    if ((int)ts.TotalSeconds > 5)
                    {
                        // If the lock is busy for 250 ms, LastPingTime is left unchanged, so the
                        // ping is tried again on the next pass.
                        if (Monitor.TryEnter(ClientListLock, 250))
                        {
                            foreach (ServerClientInformation cl in Clients)
                            {
                                try
                                {
                                    // The ping only goes into each client's queue; the send
                                    // section below writes it like any other notification.
                                    NetworkClientNotification notify = new NetworkClientNotification();
                                    notify.NotificationStatus = NetworkClientNotification.PING;
                                    cl.AddNewNotifications(notify);
                                }
                                catch (Exception e)
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Failed in sending ping notification to " + cl.ClientName, e);
                                }
                            }
                            // The ping clock is reset only after the ping has been queued for
                            // every client.
                            LastPingTime = DateTime.Now;
                            Monitor.Exit(ClientListLock);
                        }
                        else
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
                        }

                    }
                    // Check the autonotify list in case there are any waiting to be sent.

                    td = DateTime.Now;
                    ts = td.Subtract(lastAutoCheckTime);
                    // Truncation again means at least three whole seconds between checks of the
                    // auto-notification list.
                    if ((int)ts.TotalSeconds > 2)
                    {
                        lastAutoCheckTime = DateTime.Now;
                        lock (AutoNotificationsLock)
                        {
                            foreach (NetworkClientNotification notify in AutoNotifications)
                            {
                                // The entry's automatic verification time has passed and the user
                                // has not answered yet.
                                if (notify.GetAutomaticNotificationTime() < DateTime.Now)
                                {
                                   LPRCommon.Database.VehicleOfInterestDetectionDetails voidetection;
                                    // The verification is read again from the database; if none is
                                    // found, the entry stays on the list and is checked again
                                    // later.
                                    LPRCommon.Database.VehicleVerificationDetails vvd = Database.GetVehicleVerification(notify.Detection.VerificationID, out voidetection);
                                    if (vvd != null)
                                    {
                                        // Only an "unconfirmed" verification is auto-verified; any
                                        // other status means someone already acted, so the entry
                                        // is just dropped below.
                                        if (vvd.VerificationStatus.ToLower() == "unconfirmed")
                                        {
                                            // Records the verification as "auto" with user id 0.
                                            LPRCommon.Database.DetectionDatabase.VehicleVerificationUpdateStatus updateStatus = Database.VerifyRecordVehicleOfInterestDetection(notify.Detection.VerificationID, 0L, "auto", null);
                                            if (updateStatus == LPRCommon.Database.DetectionDatabase.VehicleVerificationUpdateStatus.noerror)
                                            {
                                                // Read again so the alert raised next carries the
                                                // updated record.
                                                vvd = Database.GetVehicleVerification(notify.Detection.VerificationID, out voidetection);
                                                AlertChecker.VerificationVehicleAlert(notify.Detection.VerificationID, notify.VerificationNotification, vvd);
                                                // Removing an item invalidates the foreach
                                                // enumerator, so the loop breaks; at most one entry
                                                // leaves the list per check, and other expired
                                                // entries wait for the next check about three
                                                // seconds later.
                                                AutoNotifications.Remove(notify);
                                                break;
                                            }
                                            else if (updateStatus == LPRCommon.Database.DetectionDatabase.VehicleVerificationUpdateStatus.errorupdating)
                                            {
                                                // On errorupdating or statusalreadyset the entry
                                                // stays on the list, so the same update is attempted
                                                // again at every check.
                                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating the vehicle verification.");
                                            }
                                            else if (updateStatus == LPRCommon.Database.DetectionDatabase.VehicleVerificationUpdateStatus.statusalreadyset)
                                            {
                                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Trying to autonotify on verified detection.");
                                            }
                                        }
                                        else
                                        {
                                            AutoNotifications.Remove(notify);
                                            break;
                                        }

                                    }             
                                }
                            }
                        }
                    }


                    // Get into the client list.
                    if (Monitor.TryEnter(ClientListLock, 250))
                    {
                        // One try covers the whole client pass, so an exception from one client
                        // ends this pass for every client until the next loop iteration.
                        try
                        {
                            foreach (ServerClientInformation cl in Clients)
                            {
                                // A socket reported as disconnected is closed and removed; the
                                // break is needed because the list changed, and the remaining
                                // clients are served on the next pass.
                                if (!cl.ClientSocket.Connected)
                                {
                                    cl.ClientSocket.Close();
                                    Clients.Remove(cl);
                                    break;
                                }

                                // Only the oldest queued notification, at index 0, is sent per
                                // pass, so a backlog of n items takes at least n passes.
                                if (cl.Notifications.Count() > 0)
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Started sending notification to " + cl.ClientName);

                                    MemoryStream memstream = new MemoryStream();
                                    // The notification is serialised before the socket is checked,
                                    // so when the socket is not writable it stays queued and only
                                    // these bytes are discarded.
                                    new BinaryFormatter().Serialize(memstream, cl.Notifications[0]);

                                    try
                                    {
                                        // Poll takes microseconds, so 10000 waits up to 10 ms for
                                        // the socket to become writable.
                                        if (cl.ClientSocket.Poll(10000, SelectMode.SelectWrite))
                                        {
                                            byte[] arr = memstream.ToArray();
                                            // The serialised object is written with no length
                                            // prefix; the client reads it by deserialising from
                                            // the stream.
                                            cl.ClientSocket.Send(arr);

                                            // The item is dequeued only after Send returned, so a
                                            // throw from Send leaves it queued, although the
                                            // client is then dropped.
                                            cl.Notifications.RemoveAt(0);

                                            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Completed sending notification to " + cl.ClientName);
                                        }
                                        else
                                        {
                                            // Not writable this time: the notification stays
                                            // queued and is retried on the next pass.
                                            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unable to write data to socket, for client " + cl.ClientName);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Any send failure drops the client; the break again
                                        // avoids continuing the foreach over the changed list.
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Failed in sending notification to " + cl.ClientName, e);
                                        cl.ClientSocket.Close();
                                        Clients.Remove(cl);
                                        break;
                                    }
                                }

                                // Check if a client has send any data to us
                                if (cl.ClientSocket.Available > 0)
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Started receiving information from client.");

                                    NetworkClientConfiguration clientconfig = new NetworkClientConfiguration();
                                    BinaryFormatter binaryformatter = new BinaryFormatter();
                                    // Uses the same binder as the connect handshake in
                                    // AcceptConnections.
                                    binaryformatter.Binder = new LPRCommon.Networking.NetworkTypeBinder();
                                    NetworkStream networkstream = new NetworkStream(cl.ClientSocket);
                                    // Deserialize can block up to 15 s here while ClientListLock
                                    // is held, which holds back the other threads that wait on
                                    // that lock.
                                    networkstream.ReadTimeout = 15000;
                                    clientconfig = (NetworkClientConfiguration)binaryformatter.Deserialize(networkstream);

                                    cl.ClientName = clientconfig.ClientName;

                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Completed receiving information from client: " + cl.ClientName);

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Popup Notificaiton Processor:" + ex.Message, ex);
                        }
                        // Reached whether or not the pass threw, because exceptions inside it are
                        // caught above, so the lock is always released.
                        Monitor.Exit(ClientListLock);
                    }
                    else
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
                    }
                    // A 1 ms sleep keeps the loop from spinning flat out while it polls the
                    // clients.
                    Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                // An exception that escapes the loop ends this thread for good; nothing restarts
                // it.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in popup notification processing thread:" + ex.Message, ex);
            }
        }


        /// <summary>
        /// Connections manager thread to handle the accepting of client connections
        /// </summary>
        public void AcceptConnections()
        {
            try
            {
                // Listens on every local interface at the configured popup port. If that fails,
                // the method returns and no client can connect, but ProcessData keeps running.
                AcceptConnectionListener = new TcpListener(IPAddress.Any, Configuration.PopupListenPort);
                AcceptConnectionListener.Start();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to open the socket for accepting connection for the popup notifications.");
                AcceptConnectionListener = null;
                return;
            }

            // Listen until we are told to stop.
            while (!_shouldStop)
            {
                // Wait for an incomming connection ...
                try
                {
                    // Blocks until a client connects; RequestStop ends the wait by stopping the
                    // listener, which throws the SocketException handled below.
                    Socket sock = AcceptConnectionListener.AcceptSocket();
                    ServerClientInformation cl = new ServerClientInformation();
                    cl.ClientSocket = sock;

                    // Get the client config details (name and login data)
                    try
                    {
                        // A client's first message must be its NetworkClientConfiguration. It is
                        // read on this thread with a 15 s timeout, so a slow client delays the
                        // clients connecting after it.
                        NetworkClientConfiguration clientconfig = new NetworkClientConfiguration();
                        BinaryFormatter binaryformatter = new BinaryFormatter();
                        binaryformatter.Binder = new LPRCommon.Networking.NetworkTypeBinder();
                        NetworkStream networkstream = new NetworkStream(cl.ClientSocket);
                        networkstream.ReadTimeout = 15000;
                        clientconfig = (NetworkClientConfiguration)binaryformatter.Deserialize(networkstream);

                        // The display name joins the client name and the user name, for example
                        // "Desk1(operator)".
                        cl.ClientName = clientconfig.ClientName + "(" + clientconfig.Username + ")";
                        // A null user means the credentials were rejected, and the socket is
                        // closed below without any reply.
                        cl.User = Database.GetUser(clientconfig.Username, clientconfig.Password);

                        if (cl.User != null)
                        {
                            // Clients whose user lacks ReceiveAlerts are also disconnected without
                            // a reply.
                            if (cl.User.GetPermission(LPRCommon.Database.DetectionDatabase.PermissionEnum.ReceiveAlerts))
                            {
                                // A connecting client may wait up to 15 s for the list lock; if it
                                // cannot get it, the client is refused.
                                if (Monitor.TryEnter(ClientListLock, 15000))
                                {

                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Client connected: " + cl.ClientName);

                                    Clients.Add(cl);
                                    Monitor.Exit(ClientListLock);

                                }
                                else
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
                                    cl.ClientSocket.Close();
                                }
                            }
                            else
                            {
                                cl.ClientSocket.Close();
                            }

                        }
                        else
                        {
                            cl.ClientSocket.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to receive client info.", ex);
                        cl.ClientSocket.Close();
                    }

                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    // This error is thrown when we stop the listening port and it terminates
                    // the accept connection section.
                    if (ex.ErrorCode != 10004)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                }
            }

            // RequestStop normally has already stopped and cleared the listener; this covers the
            // case where the loop ended while the listener was still set.
            if (AcceptConnectionListener != null)
            {
                AcceptConnectionListener.Stop();
                AcceptConnectionListener = null;
            }
        }


        /// <summary>
        /// Adds a new notification
        /// </summary>
        /// <param name="voi"></param>
        /// <param name="dr"></param>
        /// <param name="conf">Configuration to use, so the clients know how they should respond</param>
        /// <param name="vvd"></param>
        /// <param name="PlateImageConfirmed">Value indicating we can skip the plate confirmation stage.</param>
        public void AddNewNotification(VehicleOfInterest voi, DetectionResult dr, PopupNotificationConfig conf, LPRCommon.Database.VehicleVerificationDetails vvd, bool PlateImageConfirmed = false)
        {
            // Builds one notification from the detection, the alert and the popup settings, then
            // hands it to the remote and sync paths and to every connected client.
            NetworkClientNotification notify = new NetworkClientNotification();
            try
            {
                notify.Detection = dr;
                notify.VOI = voi;
                notify.FlashBackground = conf.FlashBackground;
                notify.PlaySound = conf.PlaySound;
                notify.BringWindowToFront = conf.BringWindowToFront;
                notify.VerificationRequired = conf.VerificationRequired;
                notify.VerificationNotification = conf.VerificationNotification;
                notify.AudioVisualTimeout = conf.AudioVisualTimeout;
                notify.VVD = vvd;
                if (notify.VerificationRequired)
                {
                    // Verification starts as "unknown", with the automatic verification delay
                    // taken from the configuration.
                    notify.VerificationStatus = "unknown";
                    notify.SetAutomaticNotificationDelay(conf.AutomaticVerificationTimeout);
                }

                // With plate checking on, the alert first goes out as CHECKPLATE and waits in the
                // plate list; NumberPlateImageVerified later re-sends it as NEW and may put it on
                // the auto list.
                if (conf.CheckPlateImageFirst && !PlateImageConfirmed)
                {
                    notify.NotificationStatus = NetworkClientNotification.CHECKPLATE;
                    lock (NumberPlateImageVericationNotifications)
                    {
                        NumberPlateImageVericationNotifications.Add(notify);
                    }
                }
                else
                {
                    notify.NotificationStatus = NetworkClientNotification.NEW;
                    // Only alerts that need verification and have a positive timeout are put where
                    // ProcessData will auto-verify them.
                    if (conf.AutomaticVerificationTimeout > 0 && conf.VerificationRequired)
                    {
                        lock (AutoNotificationsLock)
                        {
                            AutoNotifications.Add(notify);
                        }
                    }
                }
                // The remote connection and the sync manager get the notification before local
                // clients do; if either one throws, the method logs and returns, and no local
                // client is sent it.
                DataServerRemoteConnection.NewPopupAlert(notify);
                DataSyncManager.NewVOIDetectionVerificationRequest(notify);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding new notification.", ex);
                return;
            }


            // The same notification object is queued on every connected client; if the lock is not
            // taken within 15 s, no local client receives it.
            if (Monitor.TryEnter(ClientListLock, 15000))
            {
                try
                {
                    foreach (ServerClientInformation cl in Clients)
                    {
                        cl.AddNewNotifications(notify);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding new notification.", ex);
                }
                Monitor.Exit(ClientListLock);
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMurtex.");
                return;
            }
        }


        /// <summary>
        /// Removes the automated notification from the queue.
        /// </summary>
        /// <param name="VOIDetectionID"></param>
        public void RemoveAutoNotification(long VOIDetectionID)
        {
            // Matches on VVD.ID rather than Detection.VerificationID, so entries without a VVD are
            // never removed here; only the first match is removed.
            lock (AutoNotificationsLock)
            {
                foreach (NetworkClientNotification notify in AutoNotifications)
                {
                    if (notify.VVD != null)
                    {
                        if (notify.VVD.ID == VOIDetectionID)
                        {
                            AutoNotifications.Remove(notify);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The remote connection and sync manager are told first; connected clients then get a
        /// VERIFYUPDATE that carries only the verification record.
        /// </summary>
        public void NotifyClientsOfVehicleVerification(LPRCommon.Database.VehicleVerificationDetails vvd)
        {
            DataServerRemoteConnection.NotifyClientsOfVehicleVerification(vvd);
            DataSyncManager.NotifyClientsOfVehicleVerification(vvd);
            // With only a 250 ms wait, a busy lock means local clients miss this update even
            // though the remote side was already told.
            if (Monitor.TryEnter(ClientListLock, 250))
            {
                try
                {
                    NetworkClientNotification notify = new NetworkClientNotification();

                    notify.NotificationStatus = NetworkClientNotification.VERIFYUPDATE;
                    notify.VVD = vvd;
                    notify.Detection = null;
                    notify.VOI = null;

                    foreach (ServerClientInformation cl in Clients)
                    {
                        cl.AddNewNotifications(notify);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to notify clients about vehicle verification.", ex);
                }
                Monitor.Exit(ClientListLock);
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
            }
        }

        /// <summary>
        /// Update the status of an popup notification after the vehicle of interest detection has been verified within the database.
        /// Called by the DataSyncManager after it has sent the verification status to vault.
        /// </summary>
        /// <param name="voidetection"></param>
        public void UpdateNotificationVerificationStatus(LPRCommon.CentralDatabase.Types.VOIDetectionVerificationClass voidetection)
        {
            LPRCommon.Database.VehicleOfInterestDetectionDetails voidet;
            // Nothing is sent when the database has no verification for this id.
            LPRCommon.Database.VehicleVerificationDetails vvd = Database.GetVehicleVerification(voidetection.VOIDetectionDatabaseID, out voidet);
            if (vvd != null)
            {
                // If the user verified the detection then see if the auto notification is still waiting
                // on the list and check if it should be cleared out. WE also need to pass it back through so the client 
                // updates it's information
                if (voidetection.VerificationStatus == ObvoBex.WebClient.Types.WSDefaults.VerificationStatusEnum.Accept)
                {
                    lock (AutoNotificationsLock)
                    {
                        foreach (NetworkClientNotification n in AutoNotifications)
                        {
                            if (n.Detection.VerificationID == voidetection.VOIDetectionDatabaseID)
                            {
                                vvd.AutomaticNotificationTime = n.GetAutomaticNotificationTime();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // For any other status the text form of the status and the supplied auto time
                    // are written onto the record, and the matching pending auto entry's timer is
                    // moved to that time.
                    vvd.VerificationStatus = ObvoBex.WebClient.Types.WSDefaults.GetTextValue(voidetection.VerificationStatus);
                    vvd.AutomaticNotificationTime = voidetection.AutomaticNotificationTime;
                    lock (AutoNotificationsLock)
                    {
                        foreach (NetworkClientNotification n in AutoNotifications)
                        {
                            if (n.Detection.VerificationID == voidetection.VOIDetectionDatabaseID)
                            {
                                n.SetAutomaticNotificationTime(voidetection.AutomaticNotificationTime);
                                break;
                            }
                        }
                    }
                }
                // Both branches end by pushing the record to all three paths through
                // NotifyClientsOfVehicleVerification.
                NotifyClientsOfVehicleVerification(vvd);
            }
        }

        /// <summary>
        /// Pop up a dialog box to verify number plate image and read of that image.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="VerificationID"></param>
        /// <param name="callback">function to execute/action that shall occur once the validations has completed.</param>
        /// <param name="SeldelorUsersOnly">Indicates if the notification should be sent to all users, or just to seldelor users.</param>
        /// <returns>The number of clients this was sent to.</returns>
        public int RequestNumberPlateImageVerification(DetectionResult dr, long VerificationID, Action<PlateImageVerificationState, long, int> callback, bool SeldelorUsersOnly = false)
        {
            // Returns the number of clients the request was queued on; 0 means nobody was
            // connected or eligible, although the request still waits in the plate list.
            int NumberNotificationsSent = 0;
            NetworkClientNotification notify = new NetworkClientNotification();
            notify.Detection = dr;
            notify.VVD = null;
            // Writes the verification id into the caller's DetectionResult, which the notification
            // shares.
            notify.Detection.VerificationID = VerificationID;
            notify.VOI = null;
            notify.FlashBackground = false;
            notify.PlaySound = true;
            notify.BringWindowToFront = true;
            notify.NotificationStatus = NetworkClientNotification.CHECKPLATE;
            // The callback is called later from NumberPlateImageVerified with the outcome, the
            // verification id and the answering user's id.
            notify.Callback = callback;
            lock(NumberPlateImageVericationNotifications)
            {
                // Added before any client is sent it, so an answer that arrives quickly can still
                // find it.
                NumberPlateImageVericationNotifications.Add(notify);
            }

            if (Monitor.TryEnter(ClientListLock, 15000))
            {
                try
                {
                    foreach (ServerClientInformation cl in Clients)
                    {
                        // When SeldelorUsersOnly is set, only clients whose user has
                        // IsSeldelorRegistered set receive the request and add to the count.
                        if(SeldelorUsersOnly)
                        {
                            if(cl.User.IsSeldelorRegistered)
                            {
                                cl.AddNewNotifications(notify);
                                NumberNotificationsSent++;
                            }
                        }
                        else
                        {
                            cl.AddNewNotifications(notify);
                            NumberNotificationsSent++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding new notification.", ex);
                }
                Monitor.Exit(ClientListLock);
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
            }
            return NumberNotificationsSent;
        }
        /// <summary>
        /// Removes the number plate image verification from the queue.
        /// </summary>
        /// <param name="VerificationID">The detection id</param>
        public void RemoveNumberPlateImageVerificationRequest(long VerificationID)
        {
            // Sends a CHECKPLATE_REMOVE that carries only the id to every client; the entry in the
            // plate list itself is left in place.
            NetworkClientNotification notify = new NetworkClientNotification();
            notify.Detection = new DetectionResult();
            notify.Detection.VerificationID = VerificationID;
            notify.NotificationStatus = NetworkClientNotification.CHECKPLATE_REMOVE;
            if (Monitor.TryEnter(ClientListLock, 15000))
            {
                try
                {
                    foreach (ServerClientInformation cl in Clients)
                    {
                        cl.AddNewNotifications(notify);
                    }
                    // Returning inside the try still runs the finally block, so the lock is
                    // released on every path.
                    return;
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding new notification.", ex);
                }
                finally
                {
                    Monitor.Exit(ClientListLock);
                }
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
            }
        }

        /// <summary>
        /// Handles a client's answer to a plate-image check: removes the pending request, runs its
        /// callback, closes the dialog on all clients and, when the plate is correct, re-sends the
        /// alert as NEW.
        /// </summary>
        public void NumberPlateImageVerified(long VerificationID, bool NumberPlateIsCorrect, int UserID)
        {
            NetworkClientNotification VNotification = null;
            lock(NumberPlateImageVericationNotifications)
            {
                // The whole list is scanned; if several entries share the id, the last one is
                // used, and only that one is removed.
                foreach(NetworkClientNotification n in NumberPlateImageVericationNotifications)
                {
                    if(n.Detection.VerificationID == VerificationID)
                    {
                        VNotification = n;
                    }
                }

                if(VNotification != null)
                {
                    NumberPlateImageVericationNotifications.Remove(VNotification);
                    // The callback runs while the plate list lock is held, so another thread that
                    // needs the list waits until it returns.
                    if(VNotification.Callback != null)
                    {
                        if(NumberPlateIsCorrect)
                        {
                            VNotification.Callback(PlateImageVerificationState.Correct, VNotification.Detection.VerificationID, UserID);
                        }
                        else
                        {
                            VNotification.Callback(PlateImageVerificationState.Incorrect, VNotification.Detection.VerificationID, UserID);
                        }
                    }
                }
            }

            if(VNotification != null)
            {
                // A correct plate with a positive NotificationTimeOut restarts the entry's
                // automatic timer and puts it on the auto list.
                if(NumberPlateIsCorrect && VNotification.NotificationTimeOut > 0)
                {
                    lock(AutoNotificationsLock)
                    {
                        VNotification.ResetAutomaticNotification();
                        AutoNotifications.Add(VNotification);
                    }
                }
                // Switches the same object to NEW so it goes out as an ordinary alert below.
                VNotification.NotificationStatus = NetworkClientNotification.NEW;

                // The removal message closes the plate-check dialog on every client, whichever
                // answer was given.
                NetworkClientNotification notifyremove = new NetworkClientNotification();
                notifyremove.Detection = new DetectionResult();
                notifyremove.Detection.VerificationID = VNotification.Detection.VerificationID;
                notifyremove.NotificationStatus = NetworkClientNotification.CHECKPLATE_REMOVE;
                if (Monitor.TryEnter(ClientListLock, 15000))
                {
                    try
                    {
                        foreach (ServerClientInformation cl in Clients)
                        {
                            cl.AddNewNotifications(notifyremove);
                            // Only a correct plate with a non-negative id re-sends the alert; an
                            // incorrect plate sends just the removal.
                            if (NumberPlateIsCorrect && VerificationID >= 0)
                            {
                                cl.AddNewNotifications(VNotification);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding new notification.", ex);
                    }
                    Monitor.Exit(ClientListLock);
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
                }
            }
        }

        /// <summary>
        /// The outcome passed to plate-check callbacks; this class passes only Correct or
        /// Incorrect.
        /// </summary>
        public enum PlateImageVerificationState
        {
            Unknown,
            Correct,
            Incorrect
        }
        /// <summary>
        /// Returns a list of all the connected clients
        /// </summary>
        /// <returns></returns>
        public List<string> GetClients()
        {
            // Each entry reads "name - remote endpoint"; the list is empty if the lock is not
            // taken within 250 ms, and a client whose endpoint cannot be read is logged and left
            // out.
            List<string> retval = new List<string>();
            if (Monitor.TryEnter(ClientListLock, 250))
            {
                foreach (ServerClientInformation cl in Clients)
                {
                    try
                    {
                        string c = cl.ClientName + " - " + cl.ClientSocket.RemoteEndPoint.ToString();
                        retval.Add(c);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get list of clients.", ex);
                    }
                }

                Monitor.Exit(ClientListLock);
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
            }
            return retval;
        }
    }
}
