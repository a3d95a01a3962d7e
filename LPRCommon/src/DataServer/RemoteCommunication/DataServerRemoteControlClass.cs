/*
 * Runs the server end of the remote console on two threads: one accepts TCP connections, waits
 * briefly for a logon message, checks its credentials in the database and adds the authenticated
 * connection to a shared client list; the other loops to queue pings, system status and camera
 * statistics on their timers and to drop inactive connections. Other server code calls the public
 * notifiers to fan messages out to every client. All client-list access goes through
 * ClientListLock with a timed TryEnter, so a contended lock skips that action and logs an error
 * rather than blocking. Start must run before Shutdown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using LPRCommon;
using LPRCommon.Alerts;
using LPRCommon.Database;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.DataServer.RemoteCommunication
{
    /// <summary>
    /// Holds the listener, the two worker threads and the client list; each outgoing message is
    /// serialized once and queued to every connection through AddNewNotification.
    /// </summary>
    public class DataServerRemoteControlClass : DataServerCommunicationBaseClass
    {
        /// <summary>
        /// Supplies the listening port from its configuration, the user and statistics lookups from
        /// its database, and the live camera statuses.
        /// </summary>
        protected DataServerClass DataServer;
        /// <summary>
        /// Set to now in the constructor, so the first ping goes out about 15 seconds after
        /// construction rather than at once.
        /// </summary>
        protected DateTime LastPingTime;
        /// <summary>
        /// MinValue makes the first status and statistics checks in ProcessData fire on the first
        /// pass, since MinValue plus a few seconds is always earlier than now.
        /// </summary>
        protected DateTime LastSystemStatusTime;
        protected DateTime LastCameraStatisticsTime;

        /// <summary>
        /// Read by both worker loops and written from Start and Shutdown on other threads; volatile
        /// so each loop sees the change on its next check.
        /// </summary>
        private volatile bool EndThread;
        private TrackedThread ConnectionThread;
        private TrackedThread DataThread;
        /// <summary>
        /// Guards Clients; every reader and writer takes it with Monitor.TryEnter and a timeout.
        /// </summary>
        private object ClientListLock;
        private TcpListener AcceptConnectionListener;
        /// <summary>
        /// Added to only by AcceptConnections and removed from by ProcessData and Shutdown, always
        /// under ClientListLock.
        /// </summary>
        protected List<RemoteControlClientConnectionClass> Clients;
        /// <summary>
        /// Cached database counters, reused between refreshes in SendCamerastatisticsToAllClients.
        /// </summary>
        protected List<CameraSummaryStatistics> CameraStatistics;
        protected DateTime LastCameraStatisticsCalculationTime;

        /// <summary>
        /// Set by other code and copied into each system status message; starts as "Unknown".
        /// </summary>
        public string CDBStatus { get; set; }
        /// <summary>
        /// Stays null until set by other code; while null the status message carries no client
        /// list.
        /// </summary>
        public List<string> ConnectedClients { get; set; }

        public DataServerRemoteControlClass(DataServerClass ds)
        {
            this.DataServer = ds;
            this.ClientListLock = new object();
            this.Clients = new List<RemoteControlClientConnectionClass>();
            this.LastSystemStatusTime = DateTime.MinValue;
            this.LastCameraStatisticsTime = DateTime.MinValue;
            this.CDBStatus = "Unknown";
            this.ConnectedClients = null;
            this.LastPingTime = DateTime.Now;
            this.LastCameraStatisticsCalculationTime = DateTime.MinValue;
            this.CameraStatistics = new List<CameraSummaryStatistics>();
        }

        public void Shutdown()
        {
            // Set first so both loops exit after their current pass.
            this.EndThread = true;
            // Copied to a local because AcceptConnections may set the field to null at any moment;
            // stopping the listener makes a blocked AcceptTcpClient throw, which frees the accept
            // thread.
            TcpListener listener = this.AcceptConnectionListener;
            if (listener != null)
                listener.Stop();
            this.AcceptConnectionListener = null;
            // Waits at most 2.5 seconds; if the lock is held that long the clients are left open
            // and only an error is logged.
            if (Monitor.TryEnter(this.ClientListLock, 2500))
            {
                try
                {
                    foreach (RemoteControlClientConnectionClass cl in this.Clients)
                        cl.Shutdown();
                    this.Clients.Clear();
                }
                catch (Exception ex)  //  catches the rare situation where the count changes as we try to iterate through the list. There is a better way to do this by checking the version of the list first.
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Failed in shutting down connection to client.", ex);
                }
                finally
                {
                    Monitor.Exit(this.ClientListLock);
                }
            }
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");

            // Each worker gets 5 seconds to finish its loop before being aborted, so with the lock
            // wait Shutdown can take up to about 12.5 seconds in total.
            if (!this.ConnectionThread.Join(5000))
                this.ConnectionThread.Abort();
            if (!this.DataThread.Join(5000))
                this.DataThread.Abort();
        }

        public void Start()
        {
            // Cleared so that a Start after Shutdown runs the loops again.
            this.EndThread = false;
            this.ConnectionThread = new TrackedThread(this.AcceptConnections);
            this.ConnectionThread.Name = "Popup Notification Client Connection";
            this.ConnectionThread.Start();
            this.DataThread = new TrackedThread(this.ProcessData);
            this.DataThread.Name = "Remote Data Server Thread";
            this.DataThread.Start();
        }

        public void AcceptConnections()
        {
            try
            {
                // Listens on all local interfaces on the configured RemoteManagerPort; if binding
                // fails the thread logs and ends, and no client can connect.
                this.AcceptConnectionListener = new TcpListener(System.Net.IPAddress.Any, this.DataServer.Configuration.RemoteManagerPort);
                this.AcceptConnectionListener.Start();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to open the socket for accepting connection for the popup notifications.");
                this.AcceptConnectionListener = null;
                return;
            }
            while (!this.EndThread)
            {
                try
                {
                    // Blocks until a client connects or the listener is stopped.
                    TcpClient newClient = this.AcceptConnectionListener.AcceptTcpClient();
                    RemoteControlClientConnectionClass connection = null;
                    try
                    {
                        //  read the client computer name and IP
                        DataServerControlMessage ciMsg = null;
                        for (int i = 0; ciMsg == null && i < 30; ++i)  //  wait a total of 3 seconds for message
                        {
                            // Polls for a complete DataServerControlMessage; a null result means
                            // none has arrived yet.
                            ciMsg = this.GetNetworkPacket<DataServerControlMessage>(newClient);
                            if (ciMsg == null)
                                Thread.Sleep(100);
                        }
                        // Accepts only a logon command whose JsonType equals the full type name of
                        // ClientDetailsClass and whose payload is non-empty; anything else,
                        // including silence, leaves connection null and the socket is closed
                        // below.
                        if (ciMsg != null && ciMsg.Command == DataServerControlMessage.CommandEnum.clientdetails && ciMsg.JsonType == typeof(ClientDetailsClass).ToString() && ciMsg.JsonData.Length > 0)
                        {
                            ClientDetailsClass clientDetails = JsonConvert.DeserializeObject<ClientDetailsClass>(ciMsg.JsonData);
                            //  authenticate the user, get the authorization levels and create the client connection
                            UserDetails user = null;
                            // A null Username selects PIN logon; otherwise the username and
                            // password pair is checked. A null user from either lookup means
                            // authentication failed.
                            if (clientDetails.Username == null)
                                user = this.DataServer.Database.GetUser(clientDetails.Pin);
                            else
                                user = this.DataServer.Database.GetUser(clientDetails.Username, clientDetails.Password);
                            if (user != null)
                            {
                                // The display name joins client name and username, for example
                                // "Desk1" and "op" give "Desk1(op)"; with PIN logon the username
                                // is null and the name becomes "Desk1()".
                                connection = new RemoteControlClientConnectionClass(newClient, user, this.DataServer, clientDetails.ClientName + "(" + clientDetails.Username + ")");
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Client connected: " + connection.ClientName);
                                //  this will generate statistics next time so that they are pushed to the client
                                this.LastCameraStatisticsTime = DateTime.MinValue;
                                //  add it to list of clients
                                if (Monitor.TryEnter(this.ClientListLock, 1000))
                                {
                                    // If the lock is not free within one second the authenticated
                                    // connection is never added to Clients, so it receives no
                                    // messages and is not closed by this class.
                                    try
                                    {
                                        this.Clients.Add(connection);
                                    }
                                    finally
                                    {
                                        Monitor.Exit(this.ClientListLock);
                                    }
                                }
                                else
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");

                            }
                        }
                        if (connection == null)  //  no valid client connection received
                            newClient.Close();
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading or authenticating, such as malformed JSON,
                        // closes the socket so the loop can accept the next client.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to receive client info.", ex);
                        newClient.Close();
                    }
                }
                catch (SocketException sEx)
                {
                    if (sEx.ErrorCode != 10004)  //  not interrupted system call, server is shutting down
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, sEx.Message, sEx);
                }
                catch (Exception ex)
                {
                    // When Shutdown stops the listener, EndThread has already been set, so the
                    // loop ends after this catch.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                }
            }
            // Stops the listener if Shutdown has not already done so and clears the field.
            if (this.AcceptConnectionListener != null)
            {
                this.AcceptConnectionListener.Stop();
                this.AcceptConnectionListener = null;
            }
        }

        public void ProcessData()
        {
            // Each pass checks the three timers, then prunes dead connections, then sleeps 1
            // millisecond so the loop does not spin at full speed.
            while (!this.EndThread)
            {
                try
                {
                    //  deal with normal pings
                    if (this.LastPingTime.AddSeconds(15) < DateTime.Now)
                    {
                        // A fresh message is built for each client; LastPingTime is only updated
                        // when the lock was obtained, so a missed ping is retried on the next
                        // pass.
                        if (Monitor.TryEnter(this.ClientListLock, 250))
                        {
                            try
                            {
                                foreach (RemoteControlClientConnectionClass cl in this.Clients)
                                {
                                    DataServerResponseMessage msg = new DataServerResponseMessage();
                                    msg.Command = DataServerResponseMessage.CommandEnum.ping;
                                    cl.AddNewNotification(msg);
                                }
                            }
                            catch (Exception ex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Failed in sending ping notification to client.", ex);
                            }
                            finally
                            {
                                Monitor.Exit(this.ClientListLock);
                            }
                            this.LastPingTime = DateTime.Now;
                        }
                        else
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
                    }
                    //  deal with statistics
                    if (this.LastSystemStatusTime.AddSeconds(10) < DateTime.Now)
                    {
                        // Status goes out at most every 10 seconds; the timestamp moves on even if
                        // SendMessageToAllClients could not get the lock, so that status is
                        // skipped, not retried.
                        this.SendStatusMessageToAllClients();
                        this.LastSystemStatusTime = DateTime.Now;
                    }
                    if (this.LastCameraStatisticsTime.AddSeconds(300) < DateTime.Now)  //  every 5 minutes
                    { 
                        //  send the camera statistics
                        this.SendCamerastatisticsToAllClients();
                        // Also reset to MinValue by AcceptConnections after a logon, which forces
                        // statistics on the next pass so the new client gets them without waiting
                        // up to 5 minutes.
                        this.LastCameraStatisticsTime = DateTime.Now;
                    }
                    //  check for timed out connections
                    if (Monitor.TryEnter(this.ClientListLock, 2500))
                    {
                        try
                        {
                            foreach (RemoteControlClientConnectionClass cl in this.Clients)
                            {
                                if (!cl.IsActive())
                                {
                                    // Removing during a foreach invalidates the enumerator, so the
                                    // loop stops after one removal; with three inactive clients it
                                    // takes three passes to remove them all.
                                    this.Clients.Remove(cl);
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                        }
                        finally
                        {
                            Monitor.Exit(this.ClientListLock);
                        }
                    }
                    else
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
                }
                catch (Exception ex2)
                {
                    // Catches anything thrown by the send or statistics steps so the data thread
                    // keeps running.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in popup notification processing thread:" + ex2.Message, ex2);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Queues the same message object to every client; on lock timeout the message is dropped
        /// for all clients and only an error is logged.
        /// </summary>
        protected void SendMessageToAllClients(DataServerResponseMessage msg)
        {
            if (Monitor.TryEnter(this.ClientListLock, 2500))
            {
                try
                {
                    foreach (RemoteControlClientConnectionClass cl in this.Clients)
                    {
                        cl.AddNewNotification(msg);
                    }
                }
                catch (Exception ex)  //  catches the rare situation where the count changes as we try to iterate through the list. There is a better way to do this by checking the version of the list first.
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Failed in sending message to client.", ex);
                }
                finally
                {
                    Monitor.Exit(this.ClientListLock);
                }
            }
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
        }

        /// <summary>
        /// Unlike the other notifiers, passes the raw DetectionResult to each connection's
        /// NewDetection instead of a prebuilt message; the same lock timeout and logging rules as
        /// SendMessageToAllClients apply.
        /// </summary>
        public void NewDetection(DetectionResult dr)
        {
            if (Monitor.TryEnter(this.ClientListLock, 2500))
            {
                try
                {
                    foreach (RemoteControlClientConnectionClass cl in this.Clients)
                    {
                        cl.NewDetection(dr);
                    }
                }
                catch (Exception ex)  //  catches the rare situation where the count changes as we try to iterate through the list. There is a better way to do this by checking the version of the list first.
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Failed in sending message to client.", ex);
                }
                finally
                {
                    Monitor.Exit(this.ClientListLock);
                }
            }
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get into ClientListMutex.");
        }

        /// <summary>
        /// Wraps a log entry as a logmessage response; excp is not put into the payload, only time,
        /// level, message and details.
        /// </summary>
        public void NewLogMessage(DateTime datetime, LogLevelEnum level, string message, string details, Exception excp)
        {
            LogMessageDetailsClass logDetails = new LogMessageDetailsClass();
            logDetails.MSGDateTime = datetime;
            logDetails.Message = message;
            logDetails.Details = details;
            logDetails.Level = level;
            DataServerResponseMessage msg = new DataServerResponseMessage();
            msg.Command = DataServerResponseMessage.CommandEnum.logmessage;
            msg.JsonType = typeof(LogMessageDetailsClass).ToString();
            string json = JsonConvert.SerializeObject(logDetails);
            msg.JsonData = json.ToString();
            this.SendMessageToAllClients(msg);
        }

        /// <summary>
        /// Sends the whole notification, serialized under the NetworkClientNotification type name,
        /// as a vehiclealert to every client.
        /// </summary>
        public void NewPopupAlert(NetworkClientNotification notification)
        {
            DataServerResponseMessage msg = new DataServerResponseMessage();
            msg.Command = DataServerResponseMessage.CommandEnum.vehiclealert;
            msg.JsonType = typeof(NetworkClientNotification).ToString();
            string detJson = JsonConvert.SerializeObject(notification.Detection);  //  prebuild the json of the notification
            string json = JsonConvert.SerializeObject(notification);
            msg.JsonData = json.ToString();
            this.SendMessageToAllClients(msg);
        }

        /// <summary>
        /// Serializes the verification details into a vehiclealertupdate message for every client.
        /// </summary>
        public void NotifyClientsOfVehicleVerification(VehicleVerificationDetails vvd)
        {
            DataServerResponseMessage msg = new DataServerResponseMessage();
            msg.Command = DataServerResponseMessage.CommandEnum.vehiclealertupdate;
            msg.JsonType = typeof(VehicleVerificationDetails).ToString();
            string json = JsonConvert.SerializeObject(vvd);
            msg.JsonData = json.ToString();
            this.SendMessageToAllClients(msg);
        }

        /// <summary>
        /// Combines CDBStatus with ConnectedClients, the latter passed through ObjectCopier.Clone
        /// before serialization.
        /// </summary>
        protected void SendStatusMessageToAllClients()
        {
            DataServerResponseMessage msg = new DataServerResponseMessage();
            msg.Command = DataServerResponseMessage.CommandEnum.systemstatus;
            SystemStatusClass ss = new SystemStatusClass();
            ss.CDBConnection = this.CDBStatus;
            if (this.ConnectedClients != null)
                ss.Clients = ObjectCopier.Clone(this.ConnectedClients);
            msg.JsonType = typeof(SystemStatusClass).ToString();
            string json = JsonConvert.SerializeObject(ss);
            msg.JsonData = json.ToString();
            this.SendMessageToAllClients(msg);
        }

        /// <summary>
        /// Merges database counters with live camera statuses matched by camera name; a live camera
        /// with no counters row is left out, and a counters row with no live status is sent without
        /// a status added here.
        /// </summary>
        private void SendCamerastatisticsToAllClients()
        {
            try
            {
                DataServerResponseMessage msg = new DataServerResponseMessage();
                msg.Command = DataServerResponseMessage.CommandEnum.camerastatistics;
                SystemStatisticsClass ss = new SystemStatisticsClass();
                // The cache is refreshed when LastCameraStatisticsCalculationTime is more than
                // five minutes in the past; otherwise the cached list is reused.
                if (this.LastCameraStatisticsCalculationTime.AddMinutes(5) < DateTime.Now)  //time to update it in the background
                    this.CameraStatistics = this.DataServer.Database.GetCameraSummaryStatistics();
                // Copies the five counters per camera into the wire class.
                foreach (CameraSummaryStatistics sc in this.CameraStatistics)  //  transfer all the counters
                {
                    SingleCamerastatisticsClass sscs = new SingleCamerastatisticsClass();
                    sscs.CameraName = sc.CameraName;
                    sscs.DetectionsForLastHour = sc.DetectionsForLastHour;
                    sscs.DetectionsForLast24Hours = sc.DetectionsForLast24Hours;
                    sscs.DetectionsForLastMonth = sc.DetectionsForLastMonth;
                    sscs.DetectionsForLast7Days = sc.DetectionsForLast7Days;
                    sscs.DetectionsInDatabase = sc.DetectionsInDatabase;
                    ss.CameraStatistics.Add(sscs);
                }
                foreach (CameraStatusClass cs in this.DataServer.GetCameraStatuses(false))  //  next the camera statutes
                {
                    // Lookup is a linear scan with an exact, case-sensitive string match; for
                    // example "Gate1" and "gate1" do not match.
                    int index = ss.CameraStatistics.FindIndex(camstat => camstat.CameraName == cs.CameraName);
                    if (index >= 0)
                    {
                        SingleCamerastatisticsClass sscs = ss.CameraStatistics[index];
                        sscs.CameraStatus = ObjectCopier.Clone(cs);
                        // Clears the image on the object returned by ObjectCopier.Clone so the
                        // statistics message carries no detection picture.
                        sscs.CameraStatus.DetectionJpg = null;
                    }
                }
                msg.JsonType = typeof(SystemStatisticsClass).ToString();
                string json = JsonConvert.SerializeObject(ss);
                msg.JsonData = json.ToString();
                this.SendMessageToAllClients(msg);
            }
            catch (Exception ex)
            {
                // Any failure, including a database error, skips this round's statistics;
                // ProcessData still resets its timer, so the next try comes 5 minutes later.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending camera statistics to all clients:" + ex.Message, ex);
            }
        }
    }
}
