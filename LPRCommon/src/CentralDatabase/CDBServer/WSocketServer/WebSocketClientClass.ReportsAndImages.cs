/*
 * Serves web-client requests for audit reports, camera and statistics actions, VOI verification
 * messages and vehicle detection images, and pushes VOI verification updates from a site to the
 * client. Each Process method, plus Template and SendVOIDetectionVerificationUpdate, does its work
 * on a TrackedThread named after the current session. On that thread it decodes the packet's
 * JSONData, builds one reply WSPacket and sends it as a single text message through Send.
 * Exceptions on the thread are logged through GlobalErrorHandler and are not rethrown. Data comes
 * from VaultServer.Database, VaultServer.ActiveSitesManager and VaultServer.VOIDatamanager, and
 * ClassConversionTool maps between the web-client types and the central database types. The
 * methods share WebConnection.CurrentSession and AuthenticatedUser.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LPRCommon.CentralDatabase;
using LPRCommon.CentralDatabase.Types;
using ObvoBex.WebClient.Types;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient;
using LPRCommon.Utility;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
    /// <summary>
    /// Represents a web client web connection, handles communication
    /// and connection to the central database.
    /// </summary>
    public partial class WebSocketClientClass
    {
        /// <summary>
        /// Generate a report based on the request parameters
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>

        protected WSReportResponse GenerateReport(WSReportRequest request)
        {
            // The response is constructed from the request. For any ReportType other than
            // AuditSearchReport, nothing below runs and this object is returned without
            // AuditSearchReportResults being set here.
            WSReportResponse result=new WSReportResponse(request);

            // Only the audit search report is built. It is a two-level lookup: first the sessions
            // in the time window, then the audit objects recorded in each of those sessions.
            if (request.ReportType == WSReportRequest.ReportTypeEnum.AuditSearchReport)
            {
                result.AuditSearchReportResults = new WSAuditSearchReportResponse();
                //Get audit records that include vehicle searches
                //Only handle vehicle searches to limit traffic
                AuditObjectRequest areq = new AuditObjectRequest();
                // The report window comes straight from the client's parameters. No check here
                // that StartTime precedes EndTime, so an inverted window is passed to the database
                // as is.
                areq.Start = request.AuditSearchReportParameters.StartTime;
                areq.End= request.AuditSearchReportParameters.EndTime;
                areq.QueryType = AuditObjectRequest.QueryTypeEnum.Session;

                // The session-type query returns records whose SessionID is used below to fetch
                // the detailed audit objects of each session.
                AuditObjectResults description = VaultServer.Database.GetSessionList(areq);
                foreach (AuditRecord ar in description.Records)
                {
                    AuditObjectRequest sesreq = new AuditObjectRequest();
                    // A second query is made per session, keyed by that session's ID, so the
                    // number of database calls grows with the number of sessions in the window.
                    sesreq.QuerySessionID = ar.SessionID;
                    sesreq.QueryType = AuditObjectRequest.QueryTypeEnum.AuditObject;

                    AuditObjectResults sessionlist = VaultServer.Database.GetAuditObjects(sesreq);
                    foreach (AuditRecord sesar in sessionlist.Records)
                    {
                        // The stored AuditObjectType is compared as the full type name string, so
                        // only audit entries written as AuditNetworkAction are considered. All
                        // other audit object types are skipped.
                        if (sesar.AuditObjectType == typeof(AuditNetworkAction).ToString())
                        {
                            //Create the result record
                            AuditNetworkAction nwa = JsonConvert_DeserializeObject<AuditNetworkAction>(sesar.AuditObjectJson);
                            // Only network actions that embedded a VehicleSearchParameters are
                            // reported, which limits the rows to vehicle searches. Other network
                            // actions, including report requests, are ignored.
                            if (nwa.EmbeddedObjectType == typeof(VehicleSearchParameters))
                            {
                                // The try wraps one row. If the embedded search fails to decode or
                                // the user lookup throws, that row is logged and skipped, and the
                                // remaining records are still reported.
                                try
                                {
                                    VehicleSearchParameters vs = JsonConvert_DeserializeObject<VehicleSearchParameters>(nwa.EmbeddedObject);
                                    //We have to lookup the user here
                                    User u = VaultServer.Database.GetObject<User>(WebConnection.CurrentSession, sesar.UserID);
                                    // The row is filled from two sources: the user who performed
                                    // the search, looked up by the audit record's UserID, and the
                                    // search parameters themselves.
                                    WSAuditSearchReportResponse.Record row = new WSAuditSearchReportResponse.Record();
                                    // A null user still produces a row, so every matching search
                                    // appears in the report. The name columns then hold the
                                    // '<Error>' placeholder text instead of being left empty.
                                    if (u != null)
                                    {
                                        row.Username = u.UserName;
                                        row.FirstName = u.FirstName;
                                        row.Surname = u.Surname;
                                        row.Organisation = u.Organisation;
                                    }
                                    else
                                    {
                                        row.Username ="<Error>";
                                        row.FirstName = "<Error>"; ;
                                        row.Surname = "<Error>"; ;
                                        row.Organisation = "<Error>";
                                    }
                                    //Load search specifics
                                    if (vs.NumberPlate == null || vs.NumberPlate == "")
                                    {
                                        // A null or empty NumberPlate means the search was not
                                        // limited to a plate, so the row shows '<All Plates>'.
                                        row.SearchString = "<All Plates>";
                                    }
                                    else
                                    {
                                        row.SearchString = vs.NumberPlate;
                                    }

                                    // An empty SearchSites list means the search covered every
                                    // site. The scope is appended as a second line, so a search
                                    // for plate ABC123 limited to two sites reads 'ABC123', a
                                    // newline, then '<Specific Sites/Cameras>'.
                                    if (vs.SearchSites.Count == 0)
                                    {
                                        row.SearchString += Environment.NewLine + "<All Sites/Cameras>";
                                    }
                                    else
                                    {
                                        row.SearchString += Environment.NewLine + "<Specific Sites/Cameras>";
                                    }
                                    // The row time is the time the audit record was written, not a
                                    // time taken from the search parameters.
                                    row.Time = sesar.RecordTime;

                                    result.AuditSearchReportResults.Records.Add(row);
                                }
                                catch (Exception E)
                                {
                                    // The failure is logged with the exception, and the loop
                                    // continues with the next audit record.
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebSocketClient: Error generating report:" + E.Message, E);
                                }
                            }
                        }
                    }
                }//foreach(AuditRecord ar in description.Records)
            }//if (request.ReportType == WSReportRequest.ReportTypeEnum.AuditSearchReport)

            // An empty Records list is a valid result when no vehicle searches fall in the window.
            return result;
        }

        /// <summary>
        /// Handle a report request from a client
        /// </summary>
        /// <param name="packet"></param>
        protected void ProcessReportRequest(WSPacket packet)
        {
            // The request is handled on a TrackedThread, so this method returns once the thread is
            // started and the reply is sent later from that thread.
            TrackedThread thread = new TrackedThread(
                () =>
                {
                    try
                    {
                        // A generic error reply is preloaded. Each path below replaces it, so the
                        // client always gets one reply unless an exception reaches the outer
                        // catch.
                        WSPacket returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "An unknown error occurred.", "There was an unexpected error processing the request.", packet);

                        WSReportRequest request = null;
                        if (packet.JSONData != null)
                        {
                            try
                            {
                                // A JsonException is caught here, and request stays null.
                                request = JsonConvert_DeserializeObject<WSReportRequest>(packet.JSONData);
                            }
                            catch (JsonException E)
                            {
                                String ErrorMessage = "Error during decoding JSON data:" + E.Message;
                                // Because request is still null after a decode failure, the else
                                // branch below replaces this packet with the 'report request was
                                // not valid' status, and that is the status the client receives.
                                returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", ErrorMessage, packet);
                            }
                            if (request != null)
                            {
                                // The report is generated synchronously on this worker thread, so
                                // a large audit window holds this thread for all the database
                                // calls GenerateReport makes.
                                WSReportResponse response = GenerateReport(request);
                                if (response != null)
                                {
                                    string serialisedResult = JsonConvert.SerializeObject(response);
                                    // The success reply is built from the incoming packet's
                                    // Parameters, and 'status' = 'ok' is added to them. The action
                                    // name 'report result' is what the client receives.
                                    returnPacket = new WSPacket(packet.Parameters);
                                    returnPacket.Action = "report result";
                                    returnPacket.JSONData = serialisedResult.ToString();
                                    returnPacket.Parameters.Add("status", "ok");
                                    //Log the report request
                                    AuditNetworkAction nwa = new AuditNetworkAction(WebConnection.CurrentSession);
                                    nwa.Action = AuditBase.AuditActionEnum.ReportRequest;
                                    nwa.UserID = WebConnection.CurrentSession.UserID;
                                    nwa.SetEmbeddedObject(request);
                                    VaultServer.Database.RecordAuditDetails(0, "", nwa);

                                }
                                else
                                {
                                    // This branch is reached only if GenerateReport returns null,
                                    // which the shown GenerateReport does not do.
                                    returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error generating report.", "There was an error generating the report.", packet);
                                }
                            }
                            else
                            {
                                // A request that decoded to null, or that failed to decode, ends
                                // here.
                                returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The report request was not valid.", "The data for the report request was not valid.", packet);
                            }
                        }
                        else
                        {
                            // A packet with no JSONData cannot carry a WSReportRequest, so it is
                            // rejected before any decoding.
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "JSONData field in the packet is null.", "The JSONData field in the packet was null, an WSReportRequest was expected.", packet);
                        }

                        // The reply goes out as one complete text message (endOfMessage is true)
                        // with no cancellation.
                        Send(returnPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception E)
                    {
                        // Any exception, including one thrown by GenerateReport outside its
                        // per-row try or by Send, is only logged. In that case the client receives
                        // no reply for this request.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessReportRequest:" + E.Message, E);
                    }

                }
            );
            // The thread name carries the session name so tracked threads can be told apart. It is
            // set before Start.
            thread.Name = "WebsocketClient.ProcessReportRequest: " + WebConnection.CurrentSession.SessionName;
            thread.Start();
        }

        /// <summary>
        /// Used for expansion
        /// </summary>
        /// <param name="packet"></param>
        protected void Template(WSPacket packet)
        {
            // Every action routed here gets the same error reply, which names the action and
            // states that it is not implemented.
            TrackedThread thread = new TrackedThread(
                () =>
                {
                    try
                    {
                        //Create a default reply
                        WSPacket returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);

                        // The reply is sent from the worker thread as a single text message.
                        Send(returnPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception E)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessDeleteSiteRequest:" + E.Message, E);
                    }
                }
            );
            thread.Name = "WebsocketClient.ProcessDeleteSiteRequest: " + WebConnection.CurrentSession.SessionName;
            thread.Start();
        }

        /// <summary>
        /// Handle a camera request from a client
        /// </summary>
        /// <param name="packet"></param>
        protected void ProcessCameraRequest(WSPacket packet)
        {
            // Camera actions are answered on a worker thread, like the other handlers.
            TrackedThread thread = new TrackedThread(
                () =>
                {
                    try
                    {
                        // This initial packet is replaced on every branch below, so it is never
                        // sent.
                        WSPacket returnPacket = new WSPacket(packet.Parameters);
                        // Actions are matched case-insensitively through ToLower. A null Action
                        // throws here, and the outer catch logs it without sending a reply.
                        if (packet.Action.ToLower() == "update camera")
                        {
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        else if (packet.Action.ToLower() == "delete camera")
                        {
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        else if (packet.Action.ToLower() == "add camera")
                        {
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        else if (packet.Action.ToLower() == "get camera list")
                        {
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        else
                        {
                            // Unknown camera actions get the same not-implemented status as the
                            // named ones, so the client cannot tell them apart from the reply.
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        // Exactly one reply is sent per camera request.
                        Send(returnPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception E)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessCameraRequest:" + E.Message, E);
                    }
                }
            );
            // The thread is named after this handler and the session before it starts.
            thread.Name = "WebsocketClient.ProcessCameraRequest: " + WebConnection.CurrentSession.SessionName;
            thread.Start();
        }

        /// <summary>
        /// Handle a statistics request from a client
        /// </summary>
        /// <param name="packet"></param>
        protected void ProcessGetStatisticsRequest(WSPacket packet)
        {
            // Statistics requests follow the same thread-and-reply pattern as the camera handler.
            TrackedThread thread = new TrackedThread(
                () =>
                {
                    try
                    {
                        // The starting packet is replaced on both branches below.
                        WSPacket returnPacket = new WSPacket(packet.Parameters);
                        // 'get statistics' and any other action currently produce the same
                        // not-implemented error.
                        if (packet.Action.ToLower() == "get statistics")
                        {
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        else
                        {
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        // The single reply for this request is sent here.
                        Send(returnPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception E)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessGetStatisticsRequest:" + E.Message, E);
                    }
                }
            );
            thread.Name = "WebsocketClient.ProcessGetStatisticsRequest: " + WebConnection.CurrentSession.SessionName;
            thread.Start();
        }

        /// <summary>
        /// Handle VOI Verification messages from vault to webclient
        /// </summary>
        /// <param name="packet"></param>
        protected void ProcessVOIVerificationMessage(WSPacket packet)
        {
            // VOI verification actions are dispatched by the lower-cased Action text. The branches
            // differ in what reply, if any, replaces the plain packet created below.
            TrackedThread thread = new TrackedThread(
                () =>
                {
                    try
                    {
                        // This plain packet, built from the request's Parameters with no action or
                        // status set here, is what gets sent when the 'voi verification update'
                        // branch completes without a decode error.
                        WSPacket returnPacket = new WSPacket(packet.Parameters);
                        // The pending-requests branch preloads an error and replaces it only if
                        // collecting and serialising the pending verifications succeeds.
                        if (packet.Action.ToLower() == "get pending voi verification requests")
                        {
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "There was an error porcessing the request.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                            //Get the pending verifications from the active sites

                            try
                            {
                                // Pending verifications are gathered from the active sites through
                                // ActiveSitesManager for the authenticated user, and the whole
                                // result is serialised as the reply's JSONData.
                                string serialisedResult = JsonConvert.SerializeObject(VaultServer.ActiveSitesManager.GetAllPendingVOIVerifications(AuthenticatedUser)).ToString();
                                // The reply is built with null Parameters, so it does not reuse
                                // the request's Parameters as the report reply does. It is
                                // identified by its action 'pending voi verification requests'.
                                returnPacket = new WSPacket(null);
                                returnPacket.Action = "pending voi verification requests";
                                returnPacket.JSONData = serialisedResult;
                                returnPacket.Parameters.Add("status", "ok");
                            }
                            catch (Exception E)
                            {
                                // The failure is logged, and the exception message is passed back
                                // to the client in the error status.
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient,SendVOIDetectionVerificationUpdate:" + E.Message, E);
                                returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "There was an error porcessing the request.", "Error:" + E.Message, packet);
                            }
                        }
                        else if (packet.Action.ToLower() == "voi verification update")
                        {
                            // The client sends its verification decision as a
                            // WSVOIDetectionVerificationClass. It is forwarded to the site named
                            // by request.Site.GUID.
                            WSVOIDetectionVerificationClass request = null;
                            if (packet.JSONData != null)
                            {
                                try
                                {
                                    request = JsonConvert_DeserializeObject<WSVOIDetectionVerificationClass>(packet.JSONData);
                                }
                                catch (JsonException E)
                                {
                                    String ErrorMessage = "Error during decoding JSON data:" + E.Message;
                                    // On a decode failure, request stays null, so the forwarding
                                    // block is skipped and this error status is what gets sent.
                                    returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", ErrorMessage, packet);
                                }
                                if (request != null)
                                {
                                    // The site is looked up by the GUID supplied in the client's
                                    // request.
                                    ActiveSiteClass site = VaultServer.ActiveSitesManager.GetSite(request.Site.GUID);
                                    // The web type is converted to the central database
                                    // VOIDetectionVerificationClass before it is handed to the
                                    // site.
                                    LPRCommon.CentralDatabase.Types.VOIDetectionVerificationClass vdv = ClassConversionTool.Convert<LPRCommon.CentralDatabase.Types.VOIDetectionVerificationClass>(request);
                                    //Fill in user details from currnetly logged in user
                                    vdv.VerifiedByDetails = new VerifidByDetailsClass();
                                    // The verifier details are built fresh from AuthenticatedUser
                                    // rather than taken from the client payload, so the recorded
                                    // verifier is always the logged-in user. UserID is set to -1.
                                    vdv.VerifiedByDetails.FullName = AuthenticatedUser.FirstName + " " + AuthenticatedUser.Surname;
                                    vdv.VerifiedByDetails.Email = AuthenticatedUser.Email;
                                    vdv.VerifiedByDetails.Organisation = AuthenticatedUser.Organisation;
                                    vdv.VerifiedByDetails.Telephone = AuthenticatedUser.TelephoneNumber;
                                    vdv.VerifiedByDetails.UserID = -1;
                                    vdv.VerifiedByDetails.Username = AuthenticatedUser.UserName;
                                    // The verification is passed to the site's handler. No result
                                    // from it is used in the reply.
                                    site.VOIDetectionVerificationFromWebClient(vdv);
                                }
                            }
                        }
                        else if (packet.Action.ToLower() == "voi verification response")
                        {
                            // 'voi verification response' is recognised but answered with the
                            // not-implemented status.
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        else
                        {
                            returnPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                      
                        // One reply is sent for every VOI verification message that does not
                        // throw.
                        Send(returnPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception E)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessVOIVerificationMessage:" + E.Message, E);
                    }
                }
            );
            thread.Name = "WebsocketClient.ProcessVOIVerificationMessage: " + WebConnection.CurrentSession.SessionName;
            thread.Start();
        }

        
        /// <summary>
        /// Handle vehicle image requests from remote clients
        /// </summary>
        /// <param name="packet"></param>
        protected void ProcessImageRequest(WSPacket packet)
        {
            // Image requests are handled on a worker thread. The reply always uses the action
            // 'image result' unless one of the generic error paths is taken.
            TrackedThread thread = new TrackedThread(
                () =>
                {
                    try
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Vehicle image request received");
                        WSVehicleDetectionImage imageRequest = null;

                        //Preload an error response
                        WSPacket outPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error retrieving image for a vehicle detection.", "An unknown error occurred searching for the plate.", packet);
                        if (packet.JSONData != null)
                        {
                            try
                            {
                                // A JsonException from decoding is handled by the catch further
                                // down; a decode that yields null is handled by the else branch.
                                imageRequest = JsonConvert_DeserializeObject<WSVehicleDetectionImage>(packet.JSONData);
                                if (imageRequest != null)
                                {
                                    VehicleDetectionImage vdi = null;
                                    //Convert the request to the database type
                                    vdi = ClassConversionTool.Convert<VehicleDetectionImage>(imageRequest);
                                    // A failed conversion is reported as 'invalidparameters',
                                    // echoing the SiteGUID and DetectionID from the undecoded web
                                    // request because vdi is null.
                                    if (vdi != null)
                                    {
                                        // Only an empty SiteGUID is rejected here. A non-empty
                                        // GUID is passed straight to ActiveSitesManager.GetSite.
                                        if (vdi.SiteGUID != "")
                                        {
                                            // The image is fetched from the site identified by
                                            // SiteGUID, using the converted request as the query.
                                            VehicleDetectionImage image = VaultServer.ActiveSitesManager.GetSite(vdi.SiteGUID).GetVehicleDetectionImage(vdi);
                                            if (image != null)
                                            {
                                                // A new web object is filled rather than converting
                                                // image back, copying the image bytes, size,
                                                // requested image kind and plate rectangle.
                                                WSVehicleDetectionImage webImage = new WSVehicleDetectionImage();
                                                webImage.SiteGUID = vdi.SiteGUID;
                                                webImage.DetectionID = vdi.DetectionID;
                                                webImage.ImageData = image.ImageData;
                                                webImage.ImageHeight = image.ImageHeight;
                                                webImage.ImageWidth = image.ImageWidth;
                                                // The requested image value is cast between the two
                                                // enum types by its numeric value, so both enums
                                                // must keep matching underlying values.
                                                webImage.RequestedImage = (WSVehicleDetectionImage.RequestedImageEnum)image.RequestedImage;
                                                // The plate rectangle is rebuilt as a
                                                // System.Drawing.Rectangle from its four
                                                // coordinates.
                                                webImage.NumberPlateRect = new Rectangle(image.NumberPlateRect.X, image.NumberPlateRect.Y, image.NumberPlateRect.Width, image.NumberPlateRect.Height);

                                                // The success reply is built on the request's
                                                // Parameters, adding 'status' = 'ok' plus the
                                                // SiteGUID and DetectionID so the client can match
                                                // the image to its detection.
                                                outPacket = new WSPacket(packet.Parameters);
                                                outPacket.Action = "image result";
                                                outPacket.Parameters.Add("status", "ok");
                                                outPacket.Parameters.Add("SiteGUID", vdi.SiteGUID);
                                                outPacket.Parameters.Add("DetectionID", vdi.DetectionID.ToString());
                                                // The image is serialised with JSONUtilities rather
                                                // than JsonConvert, as the payload of the reply.
                                                outPacket.JSONData = LPRCommon.Utility.JSONUtilities.SerialiseToString(webImage);

                                            }
                                            else
                                            {
                                                outPacket = new WSPacket(packet.Parameters);
                                                outPacket.Action = "image result";
                                                // A null image from the site is reported as
                                                // 'notfound' with a description and no JSONData, and
                                                // the request JSON is logged.
                                                outPacket.Parameters.Add("status", "notfound");
                                                outPacket.Parameters.Add("SiteGUID", vdi.SiteGUID);
                                                outPacket.Parameters.Add("DetectionID", vdi.DetectionID.ToString());
                                                outPacket.Parameters.Add("description", "The image could not be found.");
                                                outPacket.JSONData = null;
                                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessImageRequest: " + "The image could not be found", null, packet.JSONData);
                                            }
                                        }
                                        else
                                        {
                                            outPacket = new WSPacket(packet.Parameters);
                                            outPacket.Action = "image result";
                                            // An empty SiteGUID gets 'invalidparameters'. The
                                            // client still receives the identifiers it sent.
                                            outPacket.Parameters.Add("status", "invalidparameters");
                                            outPacket.Parameters.Add("SiteGUID", vdi.SiteGUID);
                                            outPacket.Parameters.Add("DetectionID", vdi.DetectionID.ToString());
                                            outPacket.Parameters.Add("description", "The SiteGUID has to be valid.");
                                            outPacket.JSONData = null;
                                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessImageRequest: " + "The SiteGUID has to be valid", null, packet.JSONData);
                                        }
                                    }
                                    else
                                    {
                                        outPacket = new WSPacket(packet.Parameters);
                                        outPacket.Action = "image result";
                                        outPacket.Parameters.Add("status", "invalidparameters");
                                        outPacket.Parameters.Add("SiteGUID", imageRequest.SiteGUID);
                                        outPacket.Parameters.Add("DetectionID", imageRequest.DetectionID.ToString());
                                        outPacket.Parameters.Add("description", "Error during class conversion.");
                                        outPacket.JSONData = null;
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessImageRequest: " + "Error during class conversion", null, packet.JSONData);
                                    }
                                }
                                else
                                {
                                    // This branch covers JSON that parsed but produced a null
                                    // request object.
                                    string ErrorMessage = "Error during decoding JSON data.";
                                    outPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to decode JSON data.", ErrorMessage, packet);
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessImageRequest: " + ErrorMessage, null, packet.JSONData);
                                }
                            }
                            catch (JsonException E)
                            {
                                string ErrorMessage = "Error during decoding JSON data." + E.Message;
                                // A malformed JSON payload produces a generic error status, and
                                // the exception and raw payload are logged.
                                outPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", ErrorMessage, packet);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessImageRequest: " + ErrorMessage, E, packet.JSONData);
                            }
                        }
                        else
                        {
                            // A packet with no JSONData is rejected without attempting to decode.
                            string ErrorMessage = "JSONData field in the packet is null.";
                            outPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error retrieving image for a vehicle detection.", ErrorMessage, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessImageRequest: " + ErrorMessage);
                        }

                        // The reply chosen on whichever path ran is sent once as a text message.
                        Send(outPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception E)
                    {
                        // Exceptions outside the JSON catch, such as one from the site lookup or
                        // from Send, are only logged, and no reply reaches the client.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessImageRequest:" + E.Message, E);
                    }
                }
                );
            thread.Name = "WebsocketClient.ProcessImageRequest: " + WebConnection.CurrentSession.SessionName;
            thread.Start();
        }

        /// <summary>
        /// Called by the vault server to notify the client of a VOIDetectionVerificatin being
        /// accepted/rejected by a vPoint site.
        /// </summary>
        /// <param name="site"></param>
        /// <param name="vdv"></param>
        public void SendVOIDetectionVerificationUpdate(ActiveSiteClass site, LPRCommon.CentralDatabase.Types.VOIDetectionVerificationClass vdv)
        {
            // The notification is logged on the caller's thread before the worker starts, naming
            // the site, the plate and the receiving user.
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "VOI Detection Update message from '"+site.SiteDetails.Name+"' for '" + vdv.VOIDetectionVerificationDetails.NumberPlate + "' sent to user '" + AuthenticatedUser.UserName + "'");
            //Send a status message to the remote client to notify of a status change in a site
            TrackedThread thread = new TrackedThread(
               () =>
               {
                   try
                   {
                       //Send the basic information
                       WSVOIDetectionVerificationClass webvdv = ClassConversionTool.Convert<ObvoBex.WebClient.Types.WSVOIDetectionVerificationClass>(vdv);
                       // The site details are converted separately and attached, so the client
                       // receives both the verification and the site it came from.
                       webvdv.Site = ClassConversionTool.Convert<ObvoBex.WebClient.Types.WSSite>(site.SiteDetails);
                       //Fill in any other VOI which are listed in central databse
                       PlateQuery query = new PlateQuery();
                       // The plate from the verification's VOI is checked against the central VOI
                       // data for this user, to list other VOI entries for the same plate.
                       query.NumberPlate = vdv.VOI.NumberPlate;
                       // The check runs as AuthenticatedUser, so only VOI that this user's check
                       // returns are added to the list.
                       PlateQueryResult overallresult = VaultServer.VOIDatamanager.UserCheckPlate(AuthenticatedUser, query);
                       foreach (VOI v in overallresult.VOIList)
                       {
                           // Only entries with a nonzero DatabaseID and a non-empty
                           // VOIDatabaseGUID are added. Each added entry carries just those two
                           // identifiers.
                           if (v.DatabaseID != 0 && v.VOIDatabaseGUID != null && v.VOIDatabaseGUID.Length > 0)
                           {
                               WSVOIDetectionVerificationAddtionalVOIEntry vv = new WSVOIDetectionVerificationAddtionalVOIEntry();
                               vv.VOI_ID = v.DatabaseID;
                               vv.DatabaseGUID = v.VOIDatabaseGUID;
                               webvdv.AdditionalVOIList.Add(vv);
                           }
                       }

                       string serialisedResult = JsonConvert.SerializeObject(webvdv).ToString();
                       // The packet is created with null Parameters because this message is pushed
                       // by the server and does not answer a client packet. The client recognises
                       // it by the action 'voi verification update'.
                       WSPacket returnPacket = new WSPacket(null);
                       returnPacket.Action = "voi verification update";
                       returnPacket.JSONData = serialisedResult;
                       returnPacket.Parameters.Add("status", "ok");
                       // The update is sent once from the worker thread. On failure, the catch
                       // logs it and the client receives nothing.
                       Send(returnPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                   }
                   catch (Exception E)
                   {
                       GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient,SendVOIDetectionVerificationUpdate:" + E.Message, E);
                   }
               }
               );
            // The thread name includes the session name, matching the other handlers.
            thread.Name = "WebsocketClient.SendVOIDetectionVerificationUpdate: " + WebConnection.CurrentSession.SessionName;
            thread.Start();
        }

    }//public class WebSocketClientClass
}
