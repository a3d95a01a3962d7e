/*
 * Serves one browser WebSocket connection to the central vehicle database, turning named JSON
 * commands into handler calls and sending JSON packets back. The constructor captures the caller's
 * IP and builds the command-to-handler table. Accept then binds the socket, opens a session and
 * records a new-connection audit before starting the request thread. Send is the single path for
 * outgoing packets, and it raises EndThread once the socket is no longer open. Shutdown and Close
 * end the connection from the server side, and Shutdown also records a connection-closed audit.
 */
using RestSharp;
using LPRCommon.Utility.ErrorHandler;
using System;
using System.Data;
using System.Net.WebSockets;
using System.Threading;
using System.Collections.Generic;
using System.Collections;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using System.Text;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.Utility.SystemTools;
using LPRCommon.CentralDatabase.Types;
using ObvoBex.WebClient;
using System.Net;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
    public partial class WebSocketClientClass
    {
        /// <summary>
        /// Set only by Accept; stays null until then, which makes Close and Shutdown do nothing on
        /// a connection that was never accepted.
        /// </summary>
        protected WebSocketContext Context = null;
        protected TrackedThread MainThread;
        /// <summary>
        /// Stop flag for the connection; Accept clears it before starting the thread, and Send and
        /// Shutdown set it once the socket can no longer be used.
        /// </summary>
        protected bool EndThread;
        /// <summary>
        /// Copied from Context.WebSocket in Accept, and also used as the lock object that
        /// serialises sends from different threads.
        /// </summary>
        protected WebSocket webSocket = null;
        /// <summary>
        /// Stays 0 until Accept assigns the ID handed in by the server.
        /// </summary>
        public long SessionID
        {
            get;
            protected set;
        } = 0L;
        protected CentralDatabaseServerClass VaultServer = null;

        protected string SourceIP = "";

        protected WebSessionConnection WebConnection = null;
        public WebSessionConnection Connection
        {
            get
            {
                return WebConnection;
            }
        }

        /// <summary>
        /// Starts as null when the client is created.
        /// </summary>
        protected User AuthenticatedUser = null;

        /// <summary>
        /// Created in the constructor together with PendingResults, which is a collection of search
        /// results sorted by string key.
        /// </summary>
        protected object PendingResultsLock;
        protected SortedList<string, WSVehicleSearchResult> PendingResults;

        /// <summary>
        /// Reads the remote address from the HTTP request before the WebSocket upgrade, so audits
        /// can carry it later.
        /// </summary>
        public WebSocketClientClass(CentralDatabaseServerClass vault, HttpListenerContext context)
        {
            this.VaultServer = vault;
            this.SourceIP = context.Request.RemoteEndPoint.Address.ToString();
            PendingResults = new SortedList<string, WSVehicleSearchResult>();
            PendingResultsLock = new object();

            // Each pair maps an action string to its handler. A List allows duplicate keys and
            // keeps the order of insertion, so adding a command only takes one more Add here. Some
            // handlers, such as ProcessSessionEvent, are registered for several actions and
            // receive the whole packet, Action included.
            CommandHandlers = new List<KeyValuePair<string, CommandCallbackHandler>>();
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("login", ProcessSessionEvent));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("logout", ProcessSessionEvent));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("change password", ProcessSessionEvent));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("check username", ProcessSessionEvent));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("reset password", ProcessSessionEvent));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("register new user", ProcessSessionEvent));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("vehicle search", ProcessPlateSearch));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("vehicle image request", ProcessImageRequest));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get site list", ProcessSiteListRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get clone list", ProcessCloneListRequest));

            //User methods
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get user list", GetUserList));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get user group list", GetUserGroupList));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get voi database list", GetVOIDatabaseList));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("add user", ProcessUserRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update user", ProcessUserRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("delete user", ProcessUserRequest));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("add site", ProcessSiteRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update site", ProcessSiteRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("delete site", ProcessSiteRequest));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("add usergroup", ProcessUserGroupRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update usergroup", ProcessUserGroupRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("delete usergroup", ProcessUserGroupRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update usergroup membership for user", ProcessUserGroupRequest));

            //Camera requests
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get camera list", ProcessCameraRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("add camera", ProcessCameraRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("delete camera", ProcessCameraRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update camera", ProcessCameraRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get camera statistics", ProcessGetCameraStatsRequest));

            //VOI requests
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("add voi", ProcessVOIRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update voi", ProcessVOIRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("delete voi", ProcessVOIRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("delete vois", ProcessVOIRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get voi list", ProcessGetVOIListRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get voi autocomplete", ProcessGetVOIAutocomplete));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("find voi", ProcessFindVOIRequest));

            //VOI Attachment requests
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("add voi attachment", ProcessVOIAttachmentRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update voi attachment", ProcessVOIAttachmentRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("delete voi attachment", ProcessVOIAttachmentRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get voi attachments", ProcessVOIAttachmentRequest));

            //VOI Database
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("add voi database", ProcessVOIDatabaseRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update voi database", ProcessVOIDatabaseRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("delete voi database", ProcessVOIDatabaseRequest));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get dashboard info", ProcessDashboardInfoRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get statistics", ProcessGetStatisticsRequest));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get app configuration", ProcessAppConfigurationRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("save app configuration", ProcessAppConfigurationRequest));

            //Server Configuration
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get server configuration", ProcessServerConfigurationRequest));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update server configuration", ProcessServerConfigurationRequest));

            //setup storage data requests
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get dataserver configuration", DataServerConfigRequests));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update dataserver configuration", DataServerConfigRequests));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get datastore list", GetDataStoreList));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get searchable site details", ProcessGetSearchableSites));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get audit objects", ProcessGetAuditObjects));

            //Reporting
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("report request", ProcessReportRequest));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("voi verification update", ProcessVOIVerificationMessage));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("get pending voi verification requests", ProcessVOIVerificationMessage));
            // Registered on purpose against CommandNotImplemented, so these actions get an
            // explicit error reply rather than no handler at all.
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("update voi list request", CommandNotImplemented));

            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("status message", CommandNotImplemented));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>("heart beat response", CommandNotImplemented));
        }

        /// <summary>
        /// Makes a new settings object on every call. Local time-zone handling turns parsed
        /// timestamps into server local time, so a value sent in UTC comes back as a Local
        /// DateTime.
        /// </summary>
        protected T JsonConvert_DeserializeObject<T>(string data)
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            };

            return JsonConvert.DeserializeObject<T>(data, jsonSerializerSettings);
        }

        /// <summary>
        /// Runs the steps in a fixed order: socket, then session, then audit, then thread. The
        /// audit is built from CurrentSession, so the session has to exist first. The thread starts
        /// last, so Context, webSocket and the cleared EndThread are already set when it begins.
        /// </summary>
        public void Accept(WebSocketContext context, long ID)
        {
            this.Context = context;
            webSocket = Context.WebSocket;

            SessionID = ID;
            WebConnection = new WebSessionConnection();
            WebConnection.CurrentSession = new SessionDetails();
            WebConnection.CurrentSession.SessionID = ID;

            AuditNetworkAction audit = new AuditNetworkAction(WebConnection.CurrentSession);
            audit.Action = AuditBase.AuditActionEnum.NewConnection;
            audit.SourceIP = SourceIP;
            // The connection-open audit is written with 0 and an empty string as its first two
            // arguments, because no user has logged in yet.
            VaultServer.Database.RecordAuditDetails(0, "", audit);

            EndThread = false;
            // ProcessRequests runs on its own tracked thread, so Accept returns straight away to
            // the caller that handed over the socket.
            MainThread = new TrackedThread(delegate ()
            {
                 ProcessRequests();
            }
            )
            {
                Name = "Websocket Client Thread"
            };
            MainThread.Start();
        }
        /// <summary>
        /// Begins a normal close handshake without waiting for it to finish. It sends no logout
        /// packet and records no audit, unlike Shutdown.
        /// </summary>
        public void Close()
        {
            if (this.Context != null)
            {
                this.Context.WebSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "normal", CancellationToken.None);
            }
        }
        /// <summary>
        /// Tells the client it is being logged out, closes the socket, raises EndThread and records
        /// a connection-closed audit. The replaced flag only changes the status message text.
        /// </summary>
        public void Shutdown(bool replaced)
        {
            if (Context != null)
            {
                WSSessionDetails sessiondetail = new WSSessionDetails();
                sessiondetail.SessionGUID = WebConnection.SessionGUID.ToString();
                sessiondetail.Status = "ok";
                if (replaced)
                    sessiondetail.StatusMessage = "The username was used to login from another location.";
                else
                    sessiondetail.StatusMessage = "The server closed the connection.";

                string txt = JsonConvert.SerializeObject(sessiondetail).ToString();

                WSPacket response = new WSPacket();

                response = new WSPacket();
                response.Action = "logout status";
                response.Parameters.Add("status", "ok");

                // The logout packet is sent before the close starts; once the socket leaves the
                // Open state, Send would drop the packet.
                Send(response, WebSocketMessageType.Text, true, CancellationToken.None);

                // The close is not awaited, so EndThread and the audit follow at once, without
                // waiting for the handshake to end.
                webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Logout success", CancellationToken.None);

                EndThread = true;

                AuditNetworkAction audit = new AuditNetworkAction(WebConnection.CurrentSession);
                audit.Action = AuditBase.AuditActionEnum.ConnectionClosed;
                audit.SourceIP = SourceIP;
                VaultServer.Database.RecordAuditDetails(0, "", audit);
            }
        }

        /// <summary>
        /// When the socket is not Open the packet is dropped with no log and only EndThread is set.
        /// Send failures are logged and never thrown, so callers cannot tell whether a packet was
        /// delivered.
        /// </summary>
        protected void Send(WSPacket packet, WebSocketMessageType type, bool endofmessage, CancellationToken cancelationtoken)
        {
            if (webSocket.State == WebSocketState.Open)
            {
                try
                {
                    string json = JsonConvert.SerializeObject(packet).ToString();

                    // Text frames carry UTF-8, as ProcessRequests decodes them.
                    byte[] dataresponsebuffer = Encoding.UTF8.GetBytes(json);

                    // A WebSocket allows only one send in progress at a time. Worker threads such
                    // as the one in CommandNotImplemented call Send at the same time as other
                    // code, so the lock and the blocking Wait keep every send whole and in order.
                    lock (webSocket)
                    {
                        webSocket.SendAsync(new ArraySegment<byte>(dataresponsebuffer), type, endofmessage, cancelationtoken).Wait();
                    }

                    // A send can finish while the socket has moved to a closing or closed state.
                    // The serialised packet is logged at Debug level, so you can see which packet
                    // was the last one sent.
                    if(webSocket.State != WebSocketState.Open)
                    {
                        EndThread = true;
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Websocket Send State Change:", null, json);
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions from the failed task arrive here wrapped by Wait, so the logged
                    // message is the wrapper's message.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Websocket Send Exception:"+exc.Message, exc);
                }
            }
            else
            {
                EndThread = true;
            }
        }

        /// <summary>
        /// Logs the unknown action at once, then sends the error reply on a separate thread so the
        /// calling code is not held up by the network write.
        /// </summary>
        protected void CommandNotImplemented(WSPacket packet)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Command '" + packet.Action + "' not implemented.");

            TrackedThread workerthread = new TrackedThread(delegate ()
            {            
                try
                {
                    // The original packet is passed to CreateStatusPacket together with a short
                    // message and a detailed message that names the action.
                    WSPacket response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);

                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception exc)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.CommandNotImplemented:" + exc.Message, exc);
                }
            }
            )
            {
                // The thread name is built on the calling thread, so WebConnection must already
                // exist, which means Accept must have run before this handler is used.
                Name = "WebsocketClient.CommandNotImplemented: " + WebConnection.CurrentSession.SessionName
            };
            workerthread.Start();
        }

        //support functions
        public delegate void CommandCallbackHandler(WSPacket packet);
        /// <summary>
        /// Filled once in the constructor and not changed in this class afterwards. It is a list of
        /// pairs, not a dictionary, so nothing stops the same action string from being registered
        /// twice.
        /// </summary>
        protected List<KeyValuePair<string, CommandCallbackHandler>> CommandHandlers;
    }
}
