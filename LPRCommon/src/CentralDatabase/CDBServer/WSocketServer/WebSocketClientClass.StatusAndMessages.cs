/*
 * Runs one WebSocket client's session. A receive loop joins UTF-8 text frames into whole messages
 * and hands each to a new thread, where ProcessMessage picks the CommandHandlers entry whose key
 * matches the packet's Action. The clone list, audit and camera statistics handlers each run on
 * their own TrackedThread. Each turns the request JSON into an internal request, queries the vault
 * server or database, and records audit entries where it does so. It then sends back either a
 * result packet or a status message packet, which copies the incoming packet's Parameters. When
 * the loop ends, the session is removed from the active users manager.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Newtonsoft.Json;
using LPRCommon.Utility.ErrorHandler;
using ObvoBex.WebClient.Types;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.Utility.SystemTools;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.DataAnalysis;
namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
    public partial class WebSocketClientClass
    {
        #region Websocket Implementation

        /// <summary>
        /// Process a request to call the clone list algorithm. It then responds with a clone list event
        /// </summary>
        /// <param name="packet"></param>
        public void ProcessCloneListRequest(WSPacket packet)
        {
            // The work runs on its own thread, so the caller returns at once. Any exception is
            // only logged, so on failure the client gets no clone list reply.
            new TrackedThread(() =>
            {
                try
                {
                    GetGroupIDForAllGroupsToWhichTheUserBelongs(this.WebConnection);
                    WSCloneListRequest request = JsonConvert_DeserializeObject<WSCloneListRequest>(packet.JSONData);
                    CloneDetectorClass detector = new CloneDetectorClass();
                    // While CalculateCloneTable runs, the detector's progress events are sent to
                    // the client as PROGRESS status messages. The handler is detached again once
                    // the table is built.
                    detector.OnProgress += Detector_OnProgress;
                    detector.Date = request.Date;
                    detector.IgnorePlateRegExp = request.IgnorePlateRegExp;
                    detector.MinDistanceKm = request.MinDistance;
                    detector.MinPlateLength = request.MinPlateLength;
                    detector.MinSpeedKph = request.MinSpeed;
                    WSCloneListResult result = new WSCloneListResult();
                    result.Clones = detector.CalculateCloneTable();
                    detector.OnProgress -= Detector_OnProgress;
                    // Clone rows are linked to VOI entries only when a database GUID was sent and
                    // it resolves to a VOIListVaultDatabaseClass. Otherwise VOIDatabaseID is left
                    // as the detector produced it.
                    if (request.DatabaseGUID != null)
                    {
                        var db = this.VaultServer.VOIDatamanager.GetVOIDatabase(request.DatabaseGUID) as LPRCommon.CentralDatabase.VOIManagement.VOIListVaultDatabaseClass;
                        if (db != null)
                        {
                            foreach (var item in result.Clones)
                            {
                                var query = new PlateQuery();
                                // The plate is upper-cased before the query. When several VOI
                                // entries match, the DatabaseID of the first one returned is used.
                                query.NumberPlate = item.NumberPlate.ToUpper();
                                var lst = db.QueryVOI(query, this.AuthenticatedUser);
                                if (lst != null && lst.Count > 0)
                                {
                                    item.VOIDatabaseID = lst[0].DatabaseID;
                                }
                            }
                        }
                    }
                    string result_str = JsonConvert.SerializeObject(result).ToString();
                    // The reply carries the request's parameters plus status "ok", so the client
                    // can pair it with its request.
                    WSPacket returnpacket = new WSPacket(packet.Parameters);
                    returnpacket.Action = "clone list result";
                    returnpacket.JSONData = result_str;
                    returnpacket.Parameters.Add("status", "ok");
                    Send(returnpacket, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessCloneListRequest:" + ex.Message, ex);
                }
            })
            {
                // The session name in the thread name identifies which client's work a tracked
                // thread belongs to.
                Name = "WebsocketClient.ProcessPlateSearch: " + this.WebConnection.CurrentSession.SessionName
            }.Start();
        }

        /// <summary>
        /// Progress callback for CloneDetectorClass: it wraps the detector's text and progress
        /// value in a PROGRESS status message. Each update is sent through SendStatusMessage, which
        /// starts a separate thread per message.
        /// </summary>
        private void Detector_OnProgress(string message, float progress)
        {
            var msg = new WSStatusMessage();
            msg.Status = WSStatusMessage.PROGRESS;
            msg.Progress1 = progress;
            msg.Message = message;
            SendStatusMessage(msg);
        }

        /// <summary>
        /// Builds a status message packet but does not send it; the caller decides when to send it.
        /// Error and warning statuses are also logged at VerboseDebug. The packet-level "status"
        /// parameter is always "ok", and the failure is carried in the message's own Status field.
        /// </summary>
        protected WSPacket CreateStatusPacket(string status, string message, string details = null, float progress = 0, WSPacket packet = null)
        {
            if (status == WSStatusMessage.STATUS_ERROR || status == WSStatusMessage.STATUS_WARNING)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.VerboseDebug, "WebSocket:Status Message: " + message);
            }
            WSPacket statusPacket;
            // When a request packet is given, its parameters are carried into the status packet so
            // the client can match the error to the request.
            if (packet != null)
            {
                statusPacket = new WSPacket(packet.Parameters);
            }
            else
            {
                statusPacket = new WSPacket(null);
            }
            statusPacket.Action = "status message";
            WSStatusMessage msg = new WSStatusMessage() { Message = message, Status = status, Description = details, Progress1 = progress };

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(msg).ToString();
            statusPacket.JSONData = json;
            statusPacket.Parameters.Add("status", "ok");
            return statusPacket;
        }
        /// <summary>
        /// Same as the overload above with progress fixed at 0.
        /// </summary>
        protected WSPacket CreateStatusPacket(string status, string message, string details = null, WSPacket packet = null)
        {
            return CreateStatusPacket(status, message, details, 0, packet);
        }
        /// <summary>
        /// Builds a WSStatusMessage from the separate values and sends it. Unlike
        /// CreateStatusPacket, this logs every status other than STATUS_OK, not only errors and
        /// warnings.
        /// </summary>
        public void SendStatusMessage(string status, string message, string details = null, float progress = 0, Dictionary<string, string> parameters = null)
        {
            if (status != WSStatusMessage.STATUS_OK)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.VerboseDebug, "WebSocket:Status Message: " + message);
            }
            WSStatusMessage msg = new WSStatusMessage();
            msg.Message = message;
            msg.Status = status;
            msg.Description = details;
            msg.Progress1 = progress;
            SendStatusMessage(msg, parameters);
        }
        /// <summary>
        /// Same as the overload above with progress fixed at 0.
        /// </summary>
        public void SendStatusMessage(string status, string message, string details = null, Dictionary<string, string> parameters = null)
        {
            SendStatusMessage(status, message, details, 0, parameters);
        }
        /// <summary>
        /// Serializes and sends on a new thread, so it returns before the message is sent. A
        /// failure to send is only logged, and the caller is never told.
        /// </summary>
        public void SendStatusMessage(WSStatusMessage msg, Dictionary<string, string> parameters = null)
        {
            new TrackedThread(() =>
            {
                try
                {
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(msg).ToString();
                    WSPacket packet;
                    if (parameters != null)
                    {
                        packet = new WSPacket(parameters);
                    }
                    else
                    {
                        packet = new WSPacket(null);
                    }
                    packet.Action = "status message";
                    packet.JSONData = json;
                    packet.Parameters.Add("status", "ok");
                    Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "SendStatusMessage.ProcessPlateSearch:" + ex.Message, ex);
                }
            })
            {
                Name = "WebsocketClient.SendStatusMessage: " + this.WebConnection.CurrentSession.SessionName
            }.Start();
        }
        /// <summary>
        /// Action names are compared case-insensitively, and only the first matching handler is
        /// invoked, on this thread. A packet whose Action matches no key is dropped without a reply
        /// or a log entry beyond the debug line above.
        /// </summary>
        protected void ProcessMessage(string message)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "New Message received:" + message);
            try
            {
                WSPacket command = JsonConvert_DeserializeObject<WSPacket>(message);
                foreach (var handler in CommandHandlers)
                {
                    if (command.Action.ToLower() == handler.Key.ToLower())
                    {
                        handler.Value.Invoke(command);
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Process Message Exception:" + ex.Message, ex);
            }
        }
        public void ProcessRequests()
        {
            // One receive fills at most 65000 bytes. A longer message arrives over several
            // receives, and their text is appended to str_msg until EndOfMessage.
            var buffer = new byte[65000];
            string str_msg = "";
            // A single Decoder is kept across receives. A UTF-8 character split between two chunks
            // stays in its state and is completed on the next chunk, which decoding each chunk
            // alone would corrupt.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            while (!this.EndThread)
            {
                try
                {
                    if (webSocket.State == WebSocketState.Open)
                    {
                        // Only the first result.Count bytes are decoded, so clearing the buffer
                        // does not affect the decoded text.
                        Array.Clear(buffer, 0, 65000);
                        Task<WebSocketReceiveResult> rx = webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        // Reading Result blocks this thread until a frame arrives or the receive
                        // fails. With CancellationToken.None, EndThread is only checked again
                        // after a frame or an exception.
                        WebSocketReceiveResult result = rx.Result;
                        // A Close frame ends the loop; the session clean-up below then runs.
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            this.EndThread = true;
                        }
                        else if (result.MessageType == WebSocketMessageType.Text)
                        {
                            try
                            {
                                char[] chars = new char[decoder.GetCharCount(buffer, 0, result.Count)];
                                decoder.GetChars(buffer, 0, result.Count, chars, 0);
                                string str = new string(chars);
                                if (str != null)
                                {
                                    str_msg += str;
                                }
                                if (result.EndOfMessage)
                                {
                                    // The text is copied into a local before the lambda captures
                                    // it, because str_msg is cleared straight after the thread is
                                    // started.
                                    var localMessage = str_msg;
                                    new TrackedThread(() =>
                                    {
                                        ProcessMessage(localMessage);
                                    })
                                    {
                                        Name = "Websocket Client - Processing message"
                                    }.Start();
                                    str_msg = "";
                                    // Resetting here drops any partial character state, so each
                                    // message starts decoding fresh.
                                    decoder.Reset();
                                }
                            }
                            catch (Exception ex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessRequests Exception:" + ex.Message, ex);
                            }
                        }
                        else
                        {
                            // Binary frames end up here and are ignored. The log line shows the
                            // socket state, not the frame type.
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket unhandled message:" + webSocket.State.ToString());
                        }
                    }
                    else if (webSocket.State == WebSocketState.CloseReceived)
                    {
                        // The close reply is started but not awaited. The loop sleeps and checks
                        // the state again, and ends once the socket reports Closed or Aborted.
                        webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Accepting close request", CancellationToken.None);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket Info: socket is in the 'close received' state.");
                        Thread.Sleep(250);
                    }
                    else if (webSocket.State == WebSocketState.CloseSent)
                    {
                        // While the closing handshake is in progress, the 250 ms sleep keeps the
                        // loop from spinning on the state check.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket Info: socket is in the 'close sent' state.");
                        Thread.Sleep(250);
                    }
                    else if (webSocket.State == WebSocketState.Closed)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket Info: socket is in the 'closed' state.");
                        // Closed, Aborted and None each end the loop, because no further frames
                        // can be received in those states.
                        this.EndThread = true;
                    }
                    else if (webSocket.State == WebSocketState.Aborted)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket Info: socket is in the 'aborted' state.");
                        this.EndThread = true;
                    }
                    else if (webSocket.State == WebSocketState.Connecting)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket Info: socket is in the 'connecting' state.");
                        // A socket still connecting is polled every 250 ms until it opens or
                        // fails.
                        Thread.Sleep(250);
                    }
                    else if (webSocket.State == WebSocketState.None)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket Info: socket is in the 'none' state.");
                        this.EndThread = true;
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends only this iteration. If the socket is still Open, the next
                    // iteration calls ReceiveAsync again straight away.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Websocket Error:" + ex.Message, ex);
                }
            }
            if (webSocket != null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket disposed:" + webSocket.State.ToString());
            }
            // Runs once after the loop ends. It logs the logout and removes the session by its
            // SessionID, so the user no longer counts as active.
            if (this.WebConnection != null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Logout by: " + this.WebConnection.CurrentSession.Username);
                this.VaultServer.ActiveUsersManager.RemoveSession(this.WebConnection.CurrentSession.SessionID);
            }
        }
        #endregion
        #region Handlers
        /// <summary>
        /// Grants owner rights when the session's user owns the object, when the session's user ID
        /// equals SuperAdminID, or when the authenticated user is flagged as super administrator.
        /// The checks run in that order and return at the first one that matches.
        /// </summary>
        private bool IsOwner(PermissionsObject obj)
        {
            if (this.WebConnection.CurrentSession.UserID == obj.OwnerID)
            {
                return true;
            }
            else if (this.WebConnection.CurrentSession.UserID == VaultServer.SuperAdminID)
            {
                return true;
            }
            else if (this.AuthenticatedUser.IsSuperAdministrator)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same rule as above, applied to the given user's DatabaseID and flag instead of the
        /// current session.
        /// </summary>
        private bool IsOwner(User user, PermissionsObject obj)
        {
            if (user.DatabaseID == obj.OwnerID)
            {
                return true;
            }
            else if (user.DatabaseID == this.VaultServer.SuperAdminID)
            {
                return true;
            }
            else if (user.IsSuperAdministrator)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The owner and SuperAdminID comparisons use the current session's UserID. Only the super
        /// administrator flag is read from the au argument.
        /// </summary>
        public bool IsOwner(User au, WSPermissionsObject obj)
        {
            if (this.WebConnection.CurrentSession.UserID == obj.OwnerID)
            {
                return true;
            }
            else if (this.WebConnection.CurrentSession.UserID == VaultServer.SuperAdminID)
            {
                return true;
            }
            else if (au.IsSuperAdministrator)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads every UserGroup and keeps the IDs of groups whose MemberIDs contain the session's
        /// user. Every group is scanned, so the cost grows with the total number of groups.
        /// </summary>
        private List<long> GetGroupIDForAllGroupsToWhichTheUserBelongs(WebSessionConnection conn)
        {
            List<long> lst = new List<long>();
            List<UserGroup> groups = VaultServer.Database.GetAllObjects<UserGroup>(null, null, null);
            foreach (UserGroup g in groups)
            {
                if (g.MemberIDs.Exists((uid) => { return uid == conn.CurrentSession.UserID; }))
                {
                    lst.Add(g.DatabaseID);
                }
            }
            return lst;
        }

        /// <summary>
        /// The reply starts as a generic error packet and is replaced at each step of validation
        /// and querying. Exactly one packet is sent at the end unless an exception escapes, in
        /// which case nothing is sent.
        /// </summary>
        protected void ProcessGetAuditObjects(WSPacket packet)
        {
            new TrackedThread(() =>
            {
                try
                {
                    WSPacket returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error processing audit object request."
                        , "An unknown error occurred during the query.", packet);

                    WSAuditObjectRequest request = null;
                    if (packet.JSONData != null)
                    {
                        try
                        {

                            // If deserialization throws a JsonException, request stays null. The
                            // plate search message set just below is then replaced by the "could
                            // not be deserialised" packet in the else branch further down.
                            request = JsonConvert_DeserializeObject<WSAuditObjectRequest>(packet.JSONData);

                        }
                        catch (JsonException jex)
                        {
                            string strex = "Error during decoding JSON data." + jex.Message;
                            returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", strex, packet);
                        }


                        if (request != null)
                        {
                            AuditObjectRequest aoreq = ClassConversionTool.Convert<AuditObjectRequest>(request);
                            if (aoreq != null)
                            {
                                
                                AuditObjectResults results = null;

                                // Sites are loaded once before the record loop, so site names can
                                // be looked up by token without a query per record.
                                List<Site> sites = this.VaultServer.Database.GetAllObjects<Site>(this.WebConnection.CurrentSession, null, null);
                                // The Session, UserSession and SiteSession types use
                                // GetSessionList, and AuditObject uses GetAuditObjects. Any other
                                // type leaves results null, which leads to the "No query type"
                                // error further down.
                                if (aoreq.QueryType == AuditObjectRequest.QueryTypeEnum.Session || aoreq.QueryType == AuditObjectRequest.QueryTypeEnum.UserSession || aoreq.QueryType == AuditObjectRequest.QueryTypeEnum.SiteSession)
                                {
                                    results = this.VaultServer.Database.GetSessionList(aoreq);
                                    // The client's QueryID is copied onto the results so it can
                                    // match the reply to its query.
                                    results.QueryID = aoreq.QueryID;
                                    AuditNetworkAction aountact = new AuditNetworkAction(WebConnection.CurrentSession);
                                    aountact.Action = AuditBase.AuditActionEnum.SessionListQuery;
                                    aountact.UserID = WebConnection.CurrentSession.UserID;
                                    aountact.SetEmbeddedObject(aoreq);
                                    // The query is itself audited, with the request embedded in
                                    // the audit record.
                                    this.VaultServer.Database.RecordAuditDetails(0, "", aountact);

                                    foreach (var r in results.Records)
                                    {
                                        // Records with a positive UserID get a user name. Records
                                        // with UserID 0 and a site token get the name of the site
                                        // whose Token matches; the loop does not stop at the first
                                        // match, so the last matching site wins. Records with
                                        // negative IDs are left unchanged.
                                        if (r.UserID > 0)
                                        {
                                            User u = this.VaultServer.Database.GetObject<User>(WebConnection.CurrentSession, r.UserID, null);
                                            if (u != null)
                                            {
                                                r.UserName = u.UserName;
                                            }
                                        }
                                        else if(r.UserID == 0 && r.SiteToken != null)
                                        {
                                            foreach (var sn in sites)
                                            {
                                                if (sn.Token == r.SiteToken)
                                                {
                                                    r.SiteName = sn.Name;
                                                }
                                            }
                                        }
                                    }


                                }
                                else if (aoreq.QueryType == AuditObjectRequest.QueryTypeEnum.AuditObject)
                                {
                                    results = this.VaultServer.Database.GetAuditObjects(aoreq);
                                    results.QueryID = aoreq.QueryID;
                                    AuditNetworkAction aountact = new AuditNetworkAction(WebConnection.CurrentSession);
                                    aountact.Action = AuditBase.AuditActionEnum.AuditObjectQuery;
                                    aountact.UserID = WebConnection.CurrentSession.UserID;
                                    aountact.SetEmbeddedObject(aoreq);
                                    // The audit object query is recorded the same way as the
                                    // session query, but with the AuditObjectQuery action.
                                    this.VaultServer.Database.RecordAuditDetails(0, "", aountact);
                                }
                                if (results != null)
                                {
                                    // The internal results are converted to the wire type before
                                    // serialization. A null result from the conversion is reported
                                    // as corrupt data.
                                    WSAuditObjectResults wsres = ClassConversionTool.Convert<WSAuditObjectResults>(results);
                                    if (wsres != null)
                                    {
                                        string result = Newtonsoft.Json.JsonConvert.SerializeObject(wsres); ;
                                        returnpacket = new WSPacket(packet.Parameters);
                                        returnpacket.Action = "audit objects";
                                        returnpacket.JSONData = result.ToString();
                                        returnpacket.Parameters.Add("status", "ok");
                                    }
                                    else
                                    {
                                        returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Corrupt or incorrectly formatted data."
                                            , "The AuditObjectResults object could not be converted to a WSAuditObjectResults object.", packet);
                                    }

                                }
                                else
                                {
                                    returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "No query type was specified in the audit query."
                                            , "The query type in the query is missing or incorrect.", packet);
                                }
                                

                            }
                            else
                            {
                                returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Corrupt or incorrectly formatted data."
                                        , "The WSAuditObjectRequest object could not be converted to a AuditObjectRequest object.", packet);
                            }

                        }
                        else
                        {
                            returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Corrupt or incorrectly formatted JSON data."
                                    , "The JSONData field in the packet could not be deseriaulised into an WSAuditObjectRequest object.", packet);
                        }
                    }
                    else
                    {
                        returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "JSONData field in the packet is null."
                                , "The JSONData field in the packet was null, an WSAuditObjectRequest was expected.", packet);
                    }
                    // The single send point for every outcome above, whether success or error.
                    Send(returnpacket, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessGetAuditObjects:" + ex.Message, ex);
                }
            })
            {
                Name = "WebsocketClient.ProcessGetAuditObjects: " + this.WebConnection.CurrentSession.SessionName
            }.Start();
        }

        /// <summary>
        /// Follows the same validate, convert, query and reply pattern as the audit handler. The
        /// statistics are gathered with the authenticated user's rights.
        /// </summary>
        protected void ProcessGetCameraStatsRequest(WSPacket packet)
        {
            new TrackedThread(() =>
            {
                try
                {
                    WSCameraStatisticsRequest request = null;
                    WSPacket returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error processing audit object request."
                        , "An unknown error occurred during the query.", packet);

                    if (packet.JSONData != null)
                    {
                        try
                        {
                            request = JsonConvert_DeserializeObject<WSCameraStatisticsRequest>(packet.JSONData);
                        }
                        catch (JsonException jex)
                        {
                            string strex = "Error during decoding JSON data." + jex.Message;
                            // As in the audit handler, this packet is replaced by the
                            // deserialization error below, because request stays null.
                            returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", strex, packet);
                        }


                        if (request != null)
                        {
                            CameraStatisticsRequest creq = ClassConversionTool.Convert<CameraStatisticsRequest>(request);
                            if (creq != null)
                            {
                                CameraStatisticsForSitesResult result = this.VaultServer.GetCameraStatistics(creq, AuthenticatedUser);
                                AuditNetworkAction aountact = new AuditNetworkAction(this.WebConnection.CurrentSession);
                                aountact.Action = AuditBase.AuditActionEnum.CameraStatsQuery;
                                aountact.UserID = this.WebConnection.CurrentSession.UserID;
                                // The audit entry is recorded before the result is checked, so a
                                // failed statistics query is still audited, without the request
                                // embedded.
                                this.VaultServer.Database.RecordAuditDetails(0, "", aountact);
                                if (result != null)
                                {
                                    // The internal result is converted to the wire type, and a
                                    // null conversion is reported as an internal error.
                                    WSCameraStatisticsForSitesResult wsres = ClassConversionTool.Convert<WSCameraStatisticsForSitesResult>(result);
                                    if (wsres != null)
                                    {
                                        string result_str_ = null;
                                        result_str_ = Newtonsoft.Json.JsonConvert.SerializeObject(wsres).ToString();
                                        returnpacket = new WSPacket(packet.Parameters);
                                        returnpacket.Action = "camera statistics";
                                        returnpacket.JSONData = result_str_;
                                        returnpacket.Parameters.Add("status", "ok");
                                    }
                                    else
                                    {
                                        returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Internal error, corrupt or incorrectly formatted data."
                                        , "The CameraStatisticsForSitesResult object could not be converted to a WSCameraStatisticsForSitesResult object.", packet);
                                    }

                                }
                                else
                                {
                                    returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error in returned results."
                                        , "There was an internal error gathering the stats.", packet);
                                }
                            }
                            else
                            {
                                returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Corrupt or incorrectly formatted data."
                                    , "The WSCameraStatisticsRequest object could not be converted to a CameraStatisticsRequest object.", packet);
                            }

                        }
                        else
                        {
                            returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Corrupt or incorrectly formatted JSON data."
                                    , "The JSONData field in the packet could not be deseriaulised into an WSCameraStatisticsRequest object.", packet);
                        }
                    }
                    else
                    {
                        returnpacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "JSONData field in the packet is null."
                                , "The JSONData field in the packet was null, an WSCameraStatisticsRequest was expected.", packet);
                    }
                    // The single send point for every outcome above, whether statistics or error.
                    Send(returnpacket, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessGetAuditObjects:" + ex.Message, ex);
                }
            })
            {
                Name = "WebsocketClient.ProcessGetAuditObjects: " + this.WebConnection.CurrentSession.SessionName
            }.Start();

        }

        #endregion
    }
}
