/*
 * Answers web-socket requests from the web interface for user-group lists and for VOI records:
 * listing, filtering, searching, adding, updating, deleting, attaching files and building
 * autocomplete lists. Each request handler hands its work to a named TrackedThread and returns at
 * once, so the database reads and writes happen off the calling thread. Inside each thread the
 * packet's JSONData is deserialized, the target VOI database is looked up by GUID through
 * VaultServer.VOIDatamanager and checked against AuthenticatedUser's permissions. The result goes
 * back as one WSPacket through Send. Failures are logged through GlobalErrorHandler, and many are
 * also answered with a packet built by CreateStatusPacket.
 */
using ObvoBex.WebClient.Types;
using LPRCommon.CentralDatabase.Database;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Net.WebSockets;
using System.Threading;
using System.IO;
using System.Net.Mail;
using LPRCommon.CentralDatabase.Types;
using System.Security.Cryptography;
using LPRCommon.CentralDatabase.VOIManagement;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System.Text.RegularExpressions;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
    /// <summary>
    /// A class that handles communication with the web interface over a web socket.
    /// </summary>
    public partial class WebSocketClientClass
    {
        /// <summary>
        /// Replies with a "user group list result" packet. With no JSONData, every group is checked
        /// against the caller's edit rights. With a WSUserGroupFilter, groups are chosen by
        /// membership instead.
        /// </summary>
        protected void GetUserGroupList(WSPacket packet)
        {
            // The work runs on a TrackedThread named after the session, so this method returns as
            // soon as the thread is started and the reply arrives later through Send.
            TrackedThread NewThread = new TrackedThread(delegate ()
            {

                try
                {
                    WSUserGroupFilter UserGroupFilter = null;
                    // A missing JSONData leaves the filter null, which selects the
                    // permission-based listing below rather than the membership filter.
                    if (packet.JSONData != null)
                        UserGroupFilter = JsonConvert_DeserializeObject<WSUserGroupFilter>(packet.JSONData);
                    // Collected once before the loop because the permission string of every group
                    // the caller does not own is computed from this same list of the caller's
                    // group IDs.
                    List<long> GroupIDsToWhichUserBelongs = GetGroupIDForAllGroupsToWhichTheUserBelongs();
                    // All groups are loaded and then narrowed here in memory; nothing is excluded
                    // by the query itself.
                    List<LPRCommon.CentralDatabase.Types.UserGroup> UserGroups = VaultServer.Database.GetAllObjects<LPRCommon.CentralDatabase.Types.UserGroup>(WebConnection.CurrentSession);
                    List<LPRCommon.CentralDatabase.Types.UserGroup> GroupsThatCanBeViewed = new List<LPRCommon.CentralDatabase.Types.UserGroup>();
                    foreach (LPRCommon.CentralDatabase.Types.UserGroup ug in UserGroups)
                    {
                        // When a filter is given, only the command "include" adds anything, and
                        // any other command leaves the result empty. Groups chosen this way keep
                        // RequestingUserPermissions as loaded, because the permission branch below
                        // is not reached.
                        if (UserGroupFilter != null)
                        {
                            if (UserGroupFilter.FilterCommand == "include")
                            {
                                // A group is kept when its MemberIDs contain the filter's UserID;
                                // for example, UserID 7 keeps a group with MemberIDs [3, 7] and
                                // drops one with [3, 9].
                                if (ug.MemberIDs.Exists(delegate (long uid) { return uid == UserGroupFilter.UserID; }))
                                    GroupsThatCanBeViewed.Add(ug);
                            }
                        }
                        else
                        {
                            // A group is listed when the caller holds at least one of Edit,
                            // EditMembers or EditPermissions on it; holding only other permissions
                            // is not enough.
                            if (VaultServer.HasPermission(AuthenticatedUser, ug, LPRCommon.CentralDatabase.Types.UserGroup.PermissionsEnum.Edit) ||
                                VaultServer.HasPermission(AuthenticatedUser, ug, LPRCommon.CentralDatabase.Types.UserGroup.PermissionsEnum.EditMembers) ||
                                VaultServer.HasPermission(AuthenticatedUser, ug, LPRCommon.CentralDatabase.Types.UserGroup.PermissionsEnum.EditPermissions))
                            {
                                // Owners get the group's full permission string; any other caller
                                // gets the string built from the permissions given to the groups
                                // in GroupIDsToWhichUserBelongs.
                                if (IsOwner(AuthenticatedUser, ug) == true)
                                    ug.RequestingUserPermissions = ug.GetAllPermissionsAsString();
                                else
                                    ug.RequestingUserPermissions = ug.GetGroupsPermissionsAsString(GroupIDsToWhichUserBelongs);
                                GroupsThatCanBeViewed.Add(ug);
                            }
                        }
                    }
                    // Each chosen group is converted to its WSUserGroup form and serialized as one
                    // WSUserGroupList; an empty list still produces an "ok" reply.
                    WSUserGroupList usergrouplist = new WSUserGroupList();
                    foreach (LPRCommon.CentralDatabase.Types.UserGroup ug in GroupsThatCanBeViewed)
                    {
                        WSUserGroup wsuserGroup = ClassConversionTool.Convert<WSUserGroup>(ug);
                        usergrouplist.UserGroups.Add(wsuserGroup);
                    }
                    string JSONData = null;
                    JSONData = Newtonsoft.Json.JsonConvert.SerializeObject(usergrouplist).ToString();
                    WSPacket resultsPacket = new WSPacket(packet.Parameters);
                    // The Action text names the reply type for the client; the reply starts from
                    // the request's Parameters and gains a "status" entry of "ok".
                    resultsPacket.Action = "user group list result";
                    resultsPacket.JSONData = JSONData;
                    resultsPacket.Parameters.Add("status", "ok");
                    Send(resultsPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    // Any failure, including a malformed filter JSON, is only logged here, so the
                    // client receives nothing for this request.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.GetUserGroupList:" + ex.Message, ex);
                }

            }) { Name = "WebsocketClient.GetUserGroupList: " + WebConnection.CurrentSession.SessionName };
            NewThread.Start();
        }

        /// <summary>
        /// Serves the "delete voi", "add voi" and "update voi" actions, all carried as a
        /// WSVOIUpdateRequest in JSONData. The target database must exist and the caller needs
        /// EditVOI on it before any record is touched; any other action gets a not-implemented
        /// error. At most one reply is sent, holding the last status the processing reached.
        /// </summary>
        protected void ProcessVOIRequest(WSPacket packet)
        {
            TrackedThread NewThread = new TrackedThread(delegate ()
            {

                try
                {
                    WSPacket response = null;
                    WSVOIUpdateRequest VOIRequest = null;
                    // A null JSONData skips decoding entirely and falls through to the error reply
                    // at the end of this chain.
                    if (packet.JSONData != null)
                    {
                        // A decode failure sets an error reply and leaves VOIRequest null, so the
                        // null check below takes its else branch, which replaces the decode error
                        // with the generic missing-request error before sending.
                        try
                        {
                            VOIRequest = JsonConvert_DeserializeObject<WSVOIUpdateRequest>(packet.JSONData);
                        }
                        catch (Newtonsoft.Json.JsonException ex)
                        {
                            string ErrorMessage = "Error during decoding JSON data." + ex.Message;
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating VOI.", ErrorMessage, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessVOIRequest: " + ErrorMessage, ex, packet.JSONData);
                        }
                        if (VOIRequest != null)
                        {
                            // The database is located by the GUID the client sent; its DatabaseID
                            // is then used as the SubType that scopes VOI records to this
                            // database.
                            VOIDatabaseClass VOIDatabase = VaultServer.VOIDatamanager.GetVOIDatabase(VOIRequest.DatabaseGUID);
                            if (VOIDatabase != null)
                            {
                                // EditVOI gates all three actions, deletion included.
                                if (VOIDatabase.HasPermission(AuthenticatedUser, LPRCommon.CentralDatabase.Types.VOIDatabase.PermissionsEnum.EditVOI) == false)
                                {
                                    response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied to add VOI(s) to the database.", "The logged in user does not have permission to add VOI(s) to the selected database.", packet);
                                }
                                else
                                {
                                    // Action is compared after ToLower, so "Delete VOI" and
                                    // "delete voi" take the same path.
                                    if (packet.Action.ToLower() == "delete voi")
                                    {
                                        // Each ID is first looked up with this database's ID as
                                        // the subtype; when that lookup returns null, the ||
                                        // short-circuits, nothing is deleted and the ID counts as
                                        // failed. The loop carries on after a failure, and the
                                        // error reply names the last ID that failed.
                                        foreach (long DatabaseID in VOIRequest.VOIDeleteDatabaseIDs)
                                        {
                                            LPRCommon.CentralDatabase.Types.VOI ExistingVOI = VaultServer.Database.RetrieveObject<LPRCommon.CentralDatabase.Types.VOI>(WebConnection.CurrentSession, DatabaseID, VOIDatabase.DatabaseID.ToString());
                                            if (ExistingVOI == null || VaultServer.Database.DeleteFromObjectTable(WebConnection.CurrentSession, DatabaseID, typeof(LPRCommon.CentralDatabase.Types.VOI).ToString()) == false)
                                                response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Failure to delete VOI.", "Unable to delete VOI with DatabaseID " + DatabaseID.ToString() + ".", packet);
                                        }
                                        // The success reply is set only when no ID failed; an
                                        // empty ID list also reports success.
                                        if (response == null)
                                            response = CreateStatusPacket(WSStatusMessage.STATUS_OK, "VOI deletion successful.", "Deleting of the VOI(s) succeeded.", packet);
                                    }
                                    else if (packet.Action.ToLower() == "add voi" || packet.Action.ToLower() == "update voi")
                                    {
                                        // Once any store fails, later successful stores no longer
                                        // overwrite the error reply, so a batch with one failure
                                        // is reported as an error naming the last plate that
                                        // failed.
                                        bool StoreFailed = false;
                                        foreach (WSVOI WSVOIInstance in VOIRequest.VOIList)
                                        {
                                            // Every converted record is placed in this database by
                                            // setting SubType to its DatabaseID, whatever SubType
                                            // the client sent.
                                            LPRCommon.CentralDatabase.Types.VOI VOIInstance = ClassConversionTool.Convert<LPRCommon.CentralDatabase.Types.VOI>(WSVOIInstance);
                                            VOIInstance.SubType = VOIDatabase.DatabaseID.ToString();
                                            // A record without a VehicleGUID is treated as new and
                                            // given a fresh GUID.
                                            if (VOIInstance.VehicleGUID == null || VOIInstance.VehicleGUID.Length == 0)
                                            {
                                                VOIInstance.VehicleGUID = System.Guid.NewGuid().ToString();
                                            }
                                            else if (VOIInstance.DatabaseID == 0 && VOIInstance.VehicleGUID != null)
                                            {
                                                List<LPRCommon.CentralDatabase.Types.VOI> AllVOIsInDatabase = VaultServer.Database.GetAllObjects<LPRCommon.CentralDatabase.Types.VOI>(WebConnection.CurrentSession, VOIInstance.SubType);
                                                foreach (LPRCommon.CentralDatabase.Types.VOI v in AllVOIsInDatabase)
                                                {
                                                    if (v.VehicleGUID == VOIInstance.VehicleGUID)
                                                    {
                                                        VOIInstance.DatabaseID = v.DatabaseID;
                                                        break;
                                                    }
                                                }
                                            }
                                            // When verification is required, a caller without
                                            // VerifyVOI has the status forced to Pending, while a
                                            // caller with VerifyVOI keeps whatever status the
                                            // client sent. When it is not required, every stored
                                            // record is marked Verified.
                                            if (VOIDatabase.IsVOIVerificationRequired == true)
                                            {
                                                if (VOIDatabase.HasPermission(AuthenticatedUser, LPRCommon.CentralDatabase.Types.VOIDatabase.PermissionsEnum.VerifyVOI) == false)
                                                {
                                                    VOIInstance.VehicleVerificationStatus = WSDefaults.VOIVerificationStatesEnum.Pending;
                                                }
                                            }
                                            else
                                            {
                                                VOIInstance.VehicleVerificationStatus = WSDefaults.VOIVerificationStatesEnum.Verified;
                                            }

                                            // A non-null result from StoreObject is taken as
                                            // success; the "VOIDatabaseID" parameter is read from
                                            // VOIInstance after the store.
                                            if (VaultServer.Database.StoreObject(WebConnection.CurrentSession, VOIInstance) != null)
                                            {
                                                if (StoreFailed == false)
                                                {
                                                    response = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The VOI has been added to the database.", "VOI with number plate '" + VOIInstance.NumberPlate + "' has been added.", packet);
                                                    response.Parameters.Add("VOIDatabaseID", VOIInstance.DatabaseID.ToString());
                                                }
                                                // Change-notification emails go out for each record
                                                // whose store succeeded, one call per record.
                                                VOIDatabase.SendChangeNotificationEmails(VOIInstance);
                                            }
                                            else
                                            {
                                                StoreFailed = true;
                                                response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to add the VOI to the database.", "VOI with number plate '" + VOIInstance.NumberPlate + "' has not been added.", packet);
                                            }
                                        }
                                        // Reloaded once after the whole batch, whether or not any
                                        // store failed. An empty VOIList leaves response null, so
                                        // the generic success reply below is used.
                                        VaultServer.VOIDatamanager.ReloadDatabase(VOIDatabase.DatabaseID);
                                        if (response == null)
                                            response = CreateStatusPacket(WSStatusMessage.STATUS_OK, "VOI add/update successful.", "Adding/updating of the VOI(s) succeeded.", packet);
                                    }
                                    else
                                    {
                                        // Any other action reaches this branch only after the
                                        // database and EditVOI checks have passed.
                                        response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                                    }
                                }
                            }
                            else
                            {
                                response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The VOI database selected could not be found.", "The database with the GUID '" + VOIRequest.DatabaseGUID + "' could not be found.", packet);
                            }
                        }
                        else
                        {
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Incorrectly formatted packet, no 'WSVOIUpdateRequest' in the packet.", "The packet sent to the server did not contain a 'WSVOIUpdateRequest' JSON data structure.", packet);
                        }
                    }
                    else
                    {
                        string ErrorMessage = "JSONData field in the packet is null.";
                        response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", ErrorMessage, packet);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessPlateSearch: " + ErrorMessage);
                    }
                    // Every branch above sets response, so this check only guards the send.
                    if (response != null)
                    {
                        Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from lookups, conversion, storing or emailing end here and are
                    // only logged, so the client gets no reply.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessVOIRequest:" + ex.Message, ex); ;
                }

            }) { Name = "WebsocketClient.ProcessVOIRequest: " + WebConnection.CurrentSession.SessionName };
            NewThread.Start();
        }

        /// <summary>
        /// Returns the MD5 digest of data as lowercase hexadecimal, two characters per byte, so a
        /// non-null input always gives 32 characters; null input gives null. For example, the ASCII
        /// bytes of "abc" give 900150983cd24fb0d6963f7d28e17f72.
        /// </summary>
        protected string GetMD5(byte[] data)
        {
            string res = null;
            if (data != null)
            {
                using (MD5 md5Hash = MD5.Create())
                {
                    byte[] hash = md5Hash.ComputeHash(data);
                    StringBuilder sBuilder = new StringBuilder();
                    for (int i = 0; i < hash.Length; i++)
                        sBuilder.Append(hash[i].ToString("x2"));
                    res = sBuilder.ToString();
                }
            }
            return res;
        }
        /// <summary>
        /// Adds attachments to one VOI, the first entry of VOIList, while VOIAttachments receives
        /// the whole packet and handles the attachment data. When the VOI's AdditionalData decodes
        /// to a UniqueIDClass, the VOI named by its AttachmentLinkID is also updated with the new
        /// attachment information.
        /// </summary>
        protected void ProcessVOIAttachmentRequest(WSPacket packet)
        {
            TrackedThread NewThread = new TrackedThread(delegate ()
            {

                try
                {
                    string OriginalData = packet.JSONData;
                    WSPacket response = null;
                    WSVOIUpdateRequest VOIRequest;
                    // A JSON error produces the reply that is sent, because with VOIRequest null
                    // none of the branches below replace it.
                    try
                    {
                        VOIRequest = JsonConvert_DeserializeObject<WSVOIUpdateRequest>(packet.JSONData);
                    }
                    catch (Newtonsoft.Json.JsonException ex)
                    {
                        string ErrorMessage = "Error during decoding JSON data." + ex.Message;
                        response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating VOI.", ErrorMessage, packet);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessVOIAttachmentRequest: " + ErrorMessage, ex, packet.JSONData);
                        VOIRequest = null;
                    }
                    if (VOIRequest != null)
                    {
                        // An empty VOIList is answered with the missing-request error rather than
                        // an empty success.
                        if (VOIRequest.VOIList.Count > 0)
                        {
                            VOIDatabaseClass VOIDatabase = VaultServer.VOIDatamanager.GetVOIDatabase(VOIRequest.DatabaseGUID);
                            // The permission test runs only when the database exists; a missing
                            // database falls to the not-found reply in the last branch.
                            if (VOIDatabase != null && VOIDatabase.HasPermission(AuthenticatedUser, LPRCommon.CentralDatabase.Types.VOIDatabase.PermissionsEnum.EditVOI) == false)
                            {
                                response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied to add attachments to VOI(s) in the database.", "The logged in user does not have permission to edit VOI(s) in the selected database.", packet);
                            }
                            else if (VOIDatabase != null)
                            {
                                // Only the first VOI in the list is processed.
                                WSVOI VOIInstance = VOIRequest.VOIList[0];
                                LPRCommon.CentralDatabase.Types.VOI VOIUpdateInstance = ClassConversionTool.Convert<LPRCommon.CentralDatabase.Types.VOI>(VOIInstance); ;
                                long VOIDatabaseID = VOIUpdateInstance.DatabaseID;
                                // SubType is set to this database's ID, so both lookups below
                                // search within this database.
                                VOIUpdateInstance.SubType = VOIDatabase.DatabaseID.ToString();
                                LPRCommon.CentralDatabase.Types.VOI VOIInstance2 = null;
                                LPRCommon.CentralDatabase.Types.VOI VOIInstance3 = null;
                                VOIAttachments Attachments = null;
                                if (VOIRequest.VOIList.Count > 0)
                                {
                                    bool FoundAttachment = false;
                                    // Non-empty AdditionalData is decoded as a UniqueIDClass, and
                                    // a non-null result selects the linked path, whose
                                    // FoundAttachment flag keeps the plain path below from also
                                    // running. A decode exception here is not caught locally and
                                    // ends in the outer catch, which only logs.
                                    if (VOIUpdateInstance.AdditionalData != null)
                                    {
                                        if (VOIUpdateInstance.AdditionalData.Length > 0)
                                        {
                                            UniqueIDClass uniqueid = JsonConvert_DeserializeObject<UniqueIDClass>(VOIUpdateInstance.AdditionalData);
                                            if (uniqueid != null && uniqueid is UniqueIDClass)
                                            {
                                                FoundAttachment = true;
                                                // The linked record is fetched by AttachmentLinkID
                                                // within this database and must exist before
                                                // anything is stored.
                                                VOIInstance3 = VaultServer.Database.RetrieveObject<VOI>(WebConnection.CurrentSession, uniqueid.AttachmentLinkID, VOIUpdateInstance.SubType);
                                                if (VOIInstance3 == null)
                                                {
                                                    response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Could not locate the VOI with ID " + VOIUpdateInstance.DatabaseID.ToString() + " and SubType " + VOIUpdateInstance.SubType + ".", "Could not locate the VOI with ID " + VOIUpdateInstance.DatabaseID.ToString() + " and SubType " + VOIUpdateInstance.SubType + ".", packet);
                                                    return;
                                                }
                                                // The VOI being edited is reloaded when it exists in
                                                // the database; otherwise the client's converted
                                                // copy is used. This way the attachment step works
                                                // on the stored version whenever there is one.
                                                VOIInstance2 = VaultServer.Database.RetrieveObject<VOI>(WebConnection.CurrentSession, VOIUpdateInstance.DatabaseID, VOIUpdateInstance.SubType);
                                                if (VOIInstance2 == null)
                                                    VOIInstance2 = VOIUpdateInstance;
                                                // VOIAttachments gets the stored (or fallback)
                                                // record, the client's copy and the packet. A null
                                                // NewAttachmentInfo afterwards is treated as
                                                // failure, and nothing is stored.
                                                Attachments = new VOIAttachments(VOIDatabase, VOIInstance2, WebConnection.CurrentSession, packet, VOIUpdateInstance);
                                                if (Attachments.NewAttachmentInfo != null)
                                                {
                                                    // VOIInstance2 is stored first and replaced by
                                                    // StoreObject's result. Then the attachment
                                                    // information is written as JSON into the linked
                                                    // record's AdditionalData and that record is stored
                                                    // too. If StoreObject returns null, reading
                                                    // VOIInstance2 below throws and the outer catch only
                                                    // logs.
                                                    VOIInstance2 = VaultServer.Database.StoreObject(WebConnection.CurrentSession, VOIInstance2);
                                                    VOIInstance3.AdditionalData = Newtonsoft.Json.JsonConvert.SerializeObject(Attachments.NewAttachmentInfo);
                                                    VOIInstance3 = VaultServer.Database.StoreObject(WebConnection.CurrentSession, VOIInstance3);
                                                    // For example, three new attachments on plate ABC123
                                                    // in database 5 give "3 attachment(s) added to VOI
                                                    // ABC123 at '5'."; the stored object's DatabaseID
                                                    // and this database's ID travel back as
                                                    // "VOIObjectID" and "VOISubType".
                                                    response = CreateStatusPacket(WSStatusMessage.STATUS_OK, "Attachments added to the VOI.", string.Format("{0} attachment(s) added to VOI {1} at '{2}'.", Attachments.NewAttachmentInfo.AttachmentList.Count, VOIInstance2.NumberPlate, VOIDatabase.DatabaseID), packet);
                                                    response.Parameters.Add("VOIObjectID", VOIInstance2.DatabaseID.ToString());
                                                    response.Parameters.Add("VOISubType", VOIDatabase.DatabaseID.ToString());

                                                }
                                                else
                                                {
                                                    response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Could not store attachments.", string.Format("Failed to add attachments to VOI {0} at '{1}'.", VOIInstance.NumberPlate, VOIDatabase.DatabaseID), packet);
                                                }
                                            }
                                        }
                                    }
                                    // The plain path runs when AdditionalData is null, empty or
                                    // decodes to null. It stores and replies like the linked path
                                    // but touches no second record.
                                    if (FoundAttachment == false)
                                    {
                                        VOIInstance2 = VaultServer.Database.RetrieveObject<VOI>(WebConnection.CurrentSession, VOIUpdateInstance.DatabaseID, VOIUpdateInstance.SubType);
                                        if (VOIInstance2 == null)
                                            VOIInstance2 = VOIUpdateInstance;
                                        Attachments = new VOIAttachments(VOIDatabase, VOIInstance2, WebConnection.CurrentSession, packet, VOIUpdateInstance);
                                        if (Attachments.NewAttachmentInfo != null)
                                        {
                                            VOIInstance2 = VaultServer.Database.StoreObject(WebConnection.CurrentSession, VOIInstance2);
                                            response = CreateStatusPacket(WSStatusMessage.STATUS_OK, "Attachments added to the VOI.", string.Format("{0} attachment(s) added to VOI {1} at '{2}'.", Attachments.NewAttachmentInfo.AttachmentList.Count, VOIInstance2.NumberPlate, VOIDatabase.DatabaseID), packet);
                                            response.Parameters.Add("VOIObjectID", VOIInstance2.DatabaseID.ToString());
                                            response.Parameters.Add("VOISubType", VOIDatabase.DatabaseID.ToString());
                                        }
                                        else
                                        {
                                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Could not store attachments.", string.Format("Failed to add attachments to VOI {0} at '{1}'.", VOIInstance.NumberPlate, VOIDatabase.DatabaseID), packet);
                                        }
                                    }
                                }
                                else
                                {
                                    response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Incorrectly formatted packet, no 'VOIUpdateRequest' in the packet.", "The packet sent to the server did not contain a 'VOIUpdateRequest' JSON data structure.", packet);
                                }
                            }
                            else
                            {
                                response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The VOI database selected could not be found.", "The database with the GUID '" + VOIRequest.DatabaseGUID + "' could not be found.", packet);
                            }
                        }
                        else
                        {
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Incorrectly formatted packet, no 'VOIUpdateRequest' in the packet.", "The packet sent to the server did not contain a 'VOIUpdateRequest' JSON data structure.", packet);
                        }
                    }
                    if (response != null)
                    {
                        Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, and the log prefix and thread name read
                    // ProcessVOIRequest, so searching logs for that name also finds this handler's
                    // failures.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessVOIRequest:" + ex.Message, ex); ;
                }

            }) { Name = "WebsocketClient.ProcessVOIRequest: " + WebConnection.CurrentSession.SessionName };
            NewThread.Start();
        }
        /// <summary>
        /// Lists the VOIs of the database named by the "DatabaseGUID" parameter, optionally
        /// narrowed by a WSVOIFilter in JSONData. The caller needs ViewList on the database, and a
        /// record is listed only when every filter condition holds.
        /// </summary>
        protected void ProcessGetVOIListRequest(WSPacket packet)
        {
            TrackedThread NewThread = new TrackedThread(delegate ()
            {
                try
                {
                    WSPacket response = null;
                    string VOIDatabaseGUID = packet.GetParameter("DatabaseGUID", null);
                    WSVOIFilter VOIFilter = null;
                    if (packet.JSONData != null)
                    {
                        VOIFilter = JsonConvert_DeserializeObject<WSVOIFilter>(packet.JSONData);
                    }
                    VOIDatabaseClass VOIDatabase = VaultServer.VOIDatamanager.GetVOIDatabase(VOIDatabaseGUID);
                    if (VOIDatabase != null)
                    {
                        if (VOIDatabase.HasPermission(AuthenticatedUser, LPRCommon.CentralDatabase.Types.VOIDatabase.PermissionsEnum.ViewList) == false)
                        {
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied to view the VOI(s) in the database.", "The logged in user does not have permission to view the list of VOI(s) in the selected database.", packet);
                        }
                        else
                        {
                            string VOISubType = null;
                            VOISubType = VOIDatabase.DatabaseID.ToString();
                            // The filter's SubType is used only when it equals this database's ID,
                            // so the query always stays within the database the permission check
                            // was made on.
                            if (VOIFilter != null && VOIFilter.SubType.Length > 0 && VOIFilter.SubType == VOIDatabase.DatabaseID.ToString())
                                VOISubType = VOIFilter.SubType;
                            List<LPRCommon.CentralDatabase.Types.VOI> VOIList = VaultServer.Database.GetAllObjects<LPRCommon.CentralDatabase.Types.VOI>(WebConnection.CurrentSession, VOISubType);
                            WSVOIList wsvoilist = new WSVOIList();
                            foreach (LPRCommon.CentralDatabase.Types.VOI voi in VOIList)
                            {
                                bool AddToResult = true;
                                if (VOIFilter != null)
                                {
                                    // The plate filter is a regular expression anchored only at
                                    // the end by the appended "$", matched case-insensitively with
                                    // a one-second timeout; for example, "123" matches "ABC123"
                                    // and "abc123" but not "123ABC".
                                    if (VOIFilter.NumberPlate != null && VOIFilter.NumberPlate.Length > 0)
                                    {
                                        // Exceptions from this match, such as a timeout or an
                                        // invalid pattern, are not caught here. They reach the
                                        // outer catch, which logs them and sends an error reply
                                        // for the whole request.
                                        if (Regex.Match(voi.NumberPlate, VOIFilter.NumberPlate + "$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)).Success == false)
                                            AddToResult = false;
                                    }
                                    // The search text uses the same end-anchored pattern against
                                    // VehicleFeatures, Notes, Make, Model and Color in that order.
                                    // A match in any one field is enough, and || stops at the
                                    // first match.
                                    if (VOIFilter.SearchText != null)
                                    {
                                        bool AllowSearch = false;
                                        // An exception here, such as a timeout, an invalid pattern
                                        // or a null field value, is logged and the record is
                                        // dropped. AllowSearch is still false at that point, since
                                        // once it is true no further match is attempted.
                                        try
                                        {
                                            AllowSearch = AllowSearch || Regex.Match(voi.VehicleFeatures, VOIFilter.SearchText + "$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)).Success;
                                            AllowSearch = AllowSearch || Regex.Match(voi.Notes, VOIFilter.SearchText + "$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)).Success;
                                            AllowSearch = AllowSearch || Regex.Match(voi.Make, VOIFilter.SearchText + "$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)).Success;
                                            AllowSearch = AllowSearch || Regex.Match(voi.Model, VOIFilter.SearchText + "$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)).Success;
                                            AllowSearch = AllowSearch || Regex.Match(voi.Color, VOIFilter.SearchText + "$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)).Success;
                                        }
                                        catch (Exception ex)
                                        {
                                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessGetVOIListRequest:" + ex.Message, ex);
                                        }
                                        if (AllowSearch == false)
                                            AddToResult = false;
                                    }
                                    // Every filter level must be present in the record's Levels;
                                    // for example, a filter of [1, 3] keeps a record with levels
                                    // [1, 2, 3] but drops one with [1, 2].
                                    if (VOIFilter.Levels.Count > 0)
                                    {
                                        foreach (int l in VOIFilter.Levels)
                                        {
                                            if (voi.Levels.Exists(delegate (int t) { return t == l; }) == false)
                                                AddToResult = false;
                                        }
                                    }
                                    // Each of these four verification states is hidden when its
                                    // flag is false; a record in any other state is not affected
                                    // by the flags.
                                    if (VOIFilter.Suspended == false && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Suspended)
                                        AddToResult = false;
                                    if (VOIFilter.Pending == false && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Pending)
                                        AddToResult = false;
                                    if (VOIFilter.Emergency == false && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Emergency)
                                        AddToResult = false;
                                    if (VOIFilter.Verified == false && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Verified)
                                        AddToResult = false;
                                }
                                if (AddToResult == true)
                                {
                                    // Records for which ClassConversionTool returns null are left
                                    // out of the list without error.
                                    WSVOI wsvoi = ClassConversionTool.Convert<WSVOI>(voi);
                                    if (wsvoi != null)
                                        wsvoilist.VehicleList.Add(wsvoi);
                                }
                            }
                            string JSONData = null;
                            JSONData = Newtonsoft.Json.JsonConvert.SerializeObject(wsvoilist).ToString();
                            // The reply starts from the request's Parameters and adds "status" =
                            // "ok"; an empty list is still a success.
                            response = new WSPacket(packet.Parameters);
                            response.Action = "voi list result";
                            response.JSONData = JSONData;
                            response.Parameters.Add("status", "ok");
                        }
                    }
                    else
                    {
                        response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The databases selected could not be found.", "The database with the GUID '" + VOIDatabaseGUID + "' could not be found.", packet);
                    }
                    if (response != null)
                    {
                        Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the other handlers here, a failure is also reported to the client
                    // with an error packet carrying the exception message.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessGetVOIListRequest:" + ex.Message, ex);
                    Send(CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "There was an error processing the request.", "Error:" + ex.Message, packet), WebSocketMessageType.Text, true, CancellationToken.None);
                }

            }) { Name = "WebsocketClient.ProcessGetVOIListRequest: " + WebConnection.CurrentSession.SessionName };
            NewThread.Start();
        }

        /// <summary>
        /// Decodes a WSVOISearch and passes it to VOIDatamanager.FindVOI together with
        /// AuthenticatedUser, then sends the returned list as a "find voi result" packet.
        /// </summary>
        public void ProcessFindVOIRequest(WSPacket packet)
        {
            TrackedThread NewThread = new TrackedThread(delegate ()
            {
                try
                {
                    WSPacket response = null;
                    WSVOISearch VOISearch = null;
                    if (packet.JSONData != null)
                    {
                        // A decode error sets its own error reply. The else-if below keeps that
                        // reply and adds a generic error only when decoding returned null without
                        // throwing.
                        try
                        {
                            VOISearch = JsonConvert_DeserializeObject<WSVOISearch>(packet.JSONData);
                        }
                        catch (Newtonsoft.Json.JsonException ex)
                        {
                            string ErrorMessage = "Error during decoding JSON data." + ex.Message;
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for VOI.", ErrorMessage, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessFindVOIRequest: " + ErrorMessage, ex, packet.JSONData);
                        }
                        if (VOISearch != null)
                        {
                            WSVOISearchResultList results = VaultServer.VOIDatamanager.FindVOI(AuthenticatedUser, VOISearch);
                            string JSONData = null;
                            JSONData = Newtonsoft.Json.JsonConvert.SerializeObject(results).ToString(); ;
                            response = new WSPacket(packet.Parameters);
                            response.Action = "find voi result";
                            response.JSONData = JSONData;
                            response.Parameters.Add("status", "ok");
                        }
                        else if (response == null)
                        {
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The plate query request could not be decoded.", "An unknown error occurred and the JSON could not be decoded.", packet);
                        }
                    }
                    else
                    {
                        response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The plate query request could not be decoded.", "The JSON data in the packet was null and could not be decoded.", packet);
                    }
                    if (response != null)
                    {
                        Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (Exception ex)
                {
                    // Only logged; the client gets no reply when the search itself throws.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessFindVOIRequest:" + ex.Message, ex);
                }

            }) { Name = "WebsocketClient.ProcessFindVOIRequest: " + WebConnection.CurrentSession.SessionName };
            NewThread.Start();
        }

        /// <summary>
        /// Builds a WSVOIAutoComplete of makes, models, vehicle types, colours and crime types and
        /// sends it as a "voi autocomplete" packet. A missing or unknown "DatabaseGUID" still gets
        /// an "ok" reply, built from the default lists.
        /// </summary>
        public void ProcessGetVOIAutocomplete(WSPacket packet)
        {
            TrackedThread NewThread = new TrackedThread(delegate ()
            {
                try
                {
                    WSPacket response = null;
                    string VOIDatabaseGUID = packet.GetParameter("DatabaseGUID", null);
                    VOIDatabaseClass VOIDatabase = VaultServer.VOIDatamanager.GetVOIDatabase(VOIDatabaseGUID);
                    if (VOIDatabase != null)
                    {
                        WSVOIAutoComplete voiautocomplete = new WSVOIAutoComplete();
                        // Records are read with a null session rather than
                        // WebConnection.CurrentSession, with this database's ID as the subtype.
                        foreach (LPRCommon.CentralDatabase.Types.VOI voi in VaultServer.Database.GetAllObjects<LPRCommon.CentralDatabase.Types.VOI>(null, VOIDatabase.DatabaseID.ToString()))
                        {
                            voiautocomplete.VehicleMake.Add(voi.Make);
                            voiautocomplete.VehicleModel.Add(voi.Model);
                            voiautocomplete.VehicleType.Add(voi.VehicleType);
                            voiautocomplete.VehicleColour.Add(voi.Color);
                            // CrimeDetails may be null, so the offence is read only when it is
                            // present.
                            if (voi.CrimeDetails != null)
                            {
                                voiautocomplete.CrimeType.Add(voi.CrimeDetails.Offence);
                            }
                        }
                        // These assignments decide what is serialized for these fields: the
                        // default crime, colour and vehicle-type lists and the data manager's
                        // MakeModelList. VehicleMake and VehicleModel keep the values gathered in
                        // the loop.
                        voiautocomplete.CrimeType = WSVOIAutoComplete.DefaultCrimeOptions;
                        voiautocomplete.VehicleColour = WSVOIAutoComplete.DefaultColours;
                        voiautocomplete.VehicleMakeAndModel = VaultServer.VOIDatamanager.MakeModelList;
                        voiautocomplete.VehicleType = WSVOIAutoComplete.DefaultVehicleTypes;
                        string JSONData = null;
                        JSONData = Newtonsoft.Json.JsonConvert.SerializeObject(voiautocomplete).ToString();
                        response = new WSPacket(packet.Parameters);
                        response.Action = "voi autocomplete";
                        response.JSONData = JSONData;
                        response.Parameters.Add("status", "ok");
                    }
                    else
                    {
                        // With no matching database, no records are read, and the default lists
                        // are sorted in place before serializing.
                        WSVOIAutoComplete voiautocomplete = new WSVOIAutoComplete();
                        voiautocomplete.CrimeType = WSVOIAutoComplete.DefaultCrimeOptions;
                        voiautocomplete.CrimeType.Sort();
                        voiautocomplete.VehicleColour = WSVOIAutoComplete.DefaultColours;
                        voiautocomplete.VehicleColour.Sort();
                        voiautocomplete.VehicleMakeAndModel = VaultServer.VOIDatamanager.MakeModelList;
                        voiautocomplete.VehicleType = WSVOIAutoComplete.DefaultVehicleTypes;
                        voiautocomplete.VehicleType.Sort();
                        string JSONData = null;
                        JSONData = Newtonsoft.Json.JsonConvert.SerializeObject(voiautocomplete).ToString();
                        response = new WSPacket(packet.Parameters);
                        response.Action = "voi autocomplete";
                        response.JSONData = JSONData;
                        response.Parameters.Add("status", "ok");
                    }
                    if (response != null)
                    {
                        Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (Exception ex)
                {
                    // Only logged; no reply is sent.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessGetVOIAutocomplete:" + ex.Message, ex);
                }

            }) { Name = "WebsocketClient.ProcessGetVOIAutocomplete: " + WebConnection.CurrentSession.SessionName };
            NewThread.Start();
        }


    }
}
