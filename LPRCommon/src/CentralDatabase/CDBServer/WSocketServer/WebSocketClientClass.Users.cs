/*
 * Handles user and user-group requests arriving over a client's WebSocket connection, and sends a
 * JSON status or result packet back through Send. GetUserList, ProcessUserRequest and
 * ProcessUserGroupRequest each do their work on a named TrackedThread, so the caller returns at
 * once and the reply is sent later from that thread. Each handler reads and writes users and
 * groups through VaultServer.Database with the connection's current session. Permissions are
 * checked against AuthenticatedUser before anything is stored or deleted. An exception that
 * escapes a handler is only logged, so the client gets no reply for that request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.WebSockets;
using System.Net.Http;
using System.Threading;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Types;
using Newtonsoft.Json;
using LPRCommon.Utility.ErrorHandler;
using System.Net.Mail;
using System.Net;
using ObvoBex.WebClient.Types;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{ 
    public partial class WebSocketClientClass
    {
        /// <summary>
        /// Handles the request to get all the users on the system.
        /// </summary>
        protected void GetUserList(WSPacket packet) => new TrackedThread(() =>
        {
            // Runs on the tracked thread started below the lambda, so every database call and the
            // final Send happen off the caller's thread.
            try
            {
                List<long> userIDs = new List<long>();
                WSUserList list = new WSUserList();
                WSUserFilter filter = null;

                // With no JSON the filter stays null and every user the caller may see is
                // returned.
                if (packet.JSONData != null)
                {
                    filter = JsonConvert_DeserializeObject<WSUserFilter>(packet.JSONData);
                }

                list.Users = new List<WSUser>();

                List<User> users = VaultServer.Database.GetAllObjects<User>(WebConnection.CurrentSession);

                List<User> filteredUsers = new List<User>();

                if (filter != null)
                {
                    // The filter only narrows the list when at least one criterion is set; a
                    // filter object whose fields are all null or whose group list is empty behaves
                    // as no filter.
                    bool filtered = false;

                    if (filter.GroupIDs != null)
                    {
                        filtered = filter.GroupIDs.Count > 0;
                    }
                    filtered = filtered || filter.FirstName != null || filter.Organisation != null || filter.Surname != null || filter.UserName != null || filter.Email != null;

                    if (filtered)
                    {
                        //first add the users from the list of groups
                        List<UserGroup> groups = VaultServer.Database.GetAllObjects<UserGroup>(WebConnection.CurrentSession);
                        // Collects the member IDs of every group named in the filter, without
                        // duplicates, so group membership can count as a match in the loop below.
                        foreach (UserGroup group in groups)
                        {
                            if (filter.GroupIDs != null && filter.GroupIDs.Contains(group.DatabaseID))
                            {
                                foreach (long uid in group.MemberIDs)
                                {
                                    if (!userIDs.Contains(uid))
                                    {
                                        userIDs.Add(uid);
                                    }
                                }
                            }
                        }

                        foreach (User u in users)
                        {
                            // Users marked Covert are left out unless the authenticated user is a
                            // super administrator; this test is repeated in both unfiltered
                            // branches so no path shows covert users to others.
                            if (!u.Covert || AuthenticatedUser.IsSuperAdministrator)
                            {
                                // Criteria are combined with OR: a user is kept if any one
                                // criterion matches. For example, with UserName "jo" and Surname
                                // "smi", a user "john" with surname "brown" is kept through the
                                // user name alone.
                                bool match = false;

                                // A user whose DatabaseID is 0 never matches through group
                                // membership, even if 0 appears in a group's member list.
                                if (u.DatabaseID != 0 && userIDs.Contains(u.DatabaseID))
                                {
                                    match = true;
                                }

                                // Text criteria are case-insensitive substring matches, because
                                // both sides are lowered first. A filter of "SMI" matches the
                                // surname "Smith".
                                if (filter.UserName != null && u.UserName.ToLower().Contains(filter.UserName.ToLower()))
                                {
                                    match = true;
                                }

                                if (filter.FirstName != null && u.FirstName.ToLower().Contains(filter.FirstName.ToLower()))
                                {
                                    match = true;
                                }

                                if (filter.Surname != null && u.Surname.ToLower().Contains(filter.Surname.ToLower()))
                                {
                                    match = true;
                                }

                                if (filter.Email != null && u.Email.ToLower().Contains(filter.Email.ToLower()))
                                {
                                    match = true;
                                }

                                if (filter.Organisation != null && u.Organisation.ToLower().Contains(filter.Organisation.ToLower()))
                                {
                                    match = true;
                                }

                                if (match)
                                {
                                    filteredUsers.Add(u);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Criteria were all empty, so only the covert-visibility rule applies.
                        filteredUsers = users.Where(u => !u.Covert || AuthenticatedUser.IsSuperAdministrator).ToList();
                    }
                }
                else
                {
                    filteredUsers = users.Where(u => !u.Covert || AuthenticatedUser.IsSuperAdministrator).ToList();
                }

                
                // The reply is built from this list of converted users.
                WSUserList userList = new WSUserList();

                foreach (User u in filteredUsers)
                {
                    // Each user is converted to its wire type, and the password is cleared before
                    // serialisation so no password is sent to the client.
                    WSUser wu = ClassConversionTool.Convert<WSUser>(u);

                    wu.Password = null;
                    userList.Users.Add(wu);
                }

                string json = null;

                json = JsonConvert.SerializeObject(userList).ToString();
                //Send the contents of the users
                WSPacket sp = new WSPacket(packet.Parameters);
                sp.Action = "user list result";
                sp.JSONData = json;
                sp.Parameters.Add("status", "ok");

                Send(sp, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception ex)
            {
                // Failures are logged only; the client receives no "user list result" packet in
                // that case.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.GetUserList:" + ex.Message, ex);
            }
        })
        { Name = "WebsocketClient.GetUserList: " + WebConnection.CurrentSession.SessionName }.Start();

        /// <summary>
        /// Adds, updates or deletes one user, depending on packet.Action, which is compared
        /// case-insensitively. The user comes from the packet's JSON, and exactly one status packet
        /// is sent back from the worker thread.
        /// </summary>
        protected void ProcessUserRequest(WSPacket packet)
        {
            var thr = new TrackedThread(() =>
            {
                try
                {
                    //The packet with the current parameters
                    WSPacket sp = new WSPacket(packet.Parameters);

                    User user = null;
                    if (packet.JSONData != null)
                    {
                        try
                        {
                            // If decoding throws, user stays null. The decode error is logged
                            // here, and the reply actually sent is the invalid-data status from
                            // the final else branch, which overwrites this one.
                            user = ClassConversionTool.Convert<User>(JsonConvert_DeserializeObject<WSUser>(packet.JSONData));
                        }
                        catch (JsonException ex)
                        {
                            string msg = "Error during decoding JSON data." + ex.Message;
                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error processing a user update rquest.", msg, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessUserRequest: " + msg, ex, packet.JSONData);
                        }

                        if (user != null)
                        {
                            //must have editusers to edit the details of a user.
                            string hasNotRightsError = "The logged in user does not have permission to add or edit the details of other users.";

                            // Looks up the stored record with the incoming DatabaseID. A null
                            // result, such as for a user being added, skips the username-change
                            // check below.
                            User currentUser = VaultServer.Database.GetObject<User>(WebConnection.CurrentSession, user.DatabaseID);
                            // Rights are granted by the EditUsers server permission, or when users
                            // edit their own record.
                            bool hasRights = false;
                            if (VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, ServerConfiguration.PermissionsEnum.EditUsers))
                            {
                                hasRights = true;
                            }

                            if (AuthenticatedUser != null)
                            {
                                if (AuthenticatedUser.DatabaseID == user.DatabaseID)
                                {
                                    //can edit their own details.
                                    hasRights = true;
                                }
                            }

                            //if the username has changed the user must have changeusername permission
                            if (currentUser != null)
                            {
                                // The comparison is case-sensitive while stored names are lowered
                                // before saving. So an incoming "JSmith" against a stored "jsmith"
                                // counts as a change.
                                if (currentUser.UserName != user.UserName)
                                {
                                    if (!VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, ServerConfiguration.PermissionsEnum.ChangeUserName))
                                    {
                                        hasNotRightsError = "The logged in user does not have permission to change usernames.";
                                        // A username change without ChangeUserName removes rights,
                                        // even when they came from EditUsers or from editing one's
                                        // own record.
                                        hasRights = false;
                                    }
                                }
                            }

                            if (!hasRights)
                            {
                                sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied to add/edit users.", hasNotRightsError, packet);
                            }
                            else
                            {
                                // Add and update share one path: StoreObject writes the user
                                // either way, and the existing DatabaseID decides which record is
                                // meant.
                                if (packet.Action.ToLower() == "update user" || packet.Action.ToLower() == "add user")
                                {
                                    //if the password is null, it was not changed, get the original one
                                    if (packet.Action.ToLower() == "update user" && user.Password == null)
                                    {
                                        //no password was provided, so use the original password
                                        User curUser = VaultServer.Database.GetObject<User>(WebConnection.CurrentSession, user.DatabaseID);
                                        if (curUser != null)
                                        {
                                            user.Password = curUser.Password;
                                        }
                                    }

                                    // The check also runs on a reused stored password. A stored
                                    // five-character password therefore makes an update fail even
                                    // when no new password was sent.
                                    if (CheckPasswordComplexity(user.Password))
                                    {
                                        // Usernames are stored in lower case, so "JSmith" is saved
                                        // as "jsmith".
                                        user.UserName = user.UserName.ToLower();

                                        if (VaultServer.Database.StoreObject<User>(WebConnection.CurrentSession, user) != null)
                                        {
                                            // The user's DatabaseID is added to the request
                                            // parameters before the status packet is built, so the
                                            // client can read the ID of a newly added user.
                                            packet.Parameters.Add("DatabaseID", user.DatabaseID.ToString());
                                            sp = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The user has been updated/added.", "The user on the system with the username '" + user.UserName + "' has been added/updated.", packet);
                                        }
                                        else
                                        {
                                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The user has not been updated/added.", "The user on the system with the username '" + user.UserName + "' could not be added/updated.", packet);
                                        }
                                    }
                                    else
                                    {
                                        sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Password is invalid, missing or too simple.", "The password entered is not sufficiently complex.", packet);
                                    }
                                }
                                else if (packet.Action.ToLower() == "delete user")
                                {
                                    // Deletes by ID, within the object table entry named by the
                                    // runtime type name of the decoded user.
                                    if (VaultServer.Database.DeleteFromObjectTable(WebConnection.CurrentSession, user.DatabaseID, user.GetType().ToString()))
                                    {
                                        sp = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The user has been deleted.", "The user on the system with the username '" + user.UserName + "' has been deleted.", packet);
                                    }
                                    else
                                    {
                                        sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The user has not been deleted.", "The user on the system with the username '" + user.UserName + "' could not be deleted.", packet);
                                    }
                                }
                                else
                                {
                                    // Any other action reaches this branch and gets an error
                                    // status instead of a silent drop.
                                    sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                                }
                            }
                        }
                        else
                        {
                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to save user details.", "The user data passed to the server to save was not valid.", packet);
                        }
                    }

                    // Exactly one packet is sent per request unless an exception escapes to the
                    // catch below.
                    Send(sp, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessUserRequest:" + ex.Message, ex);
                }
            });

            // The thread name uses the session name when a connection exists, and falls back to
            // the action text otherwise.
            if (WebConnection != null)
            {
                thr.Name = "WebsocketClient.ProcessUserRequest: " + WebConnection.CurrentSession.SessionName;
            }
            else
            {
                thr.Name = "WebsocketClient.ProcessUserRequest: " + packet.Action;
            }
            thr.Start();
        }

       
        /// <summary>
        /// Checks a password is complex enough.
        /// </summary>
        protected bool CheckPasswordComplexity(string password)
        {
            // Complexity here means length only: null fails, and any string of at least six
            // characters passes. For example, "abc12" (5) returns false and "abc123" (6) returns
            // true.
            if (password == null)
            {
                return false;
            }
            else if (password.Length < 6)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Sends an email from the LPR vault
        /// </summary>
        protected bool SendEmail(string address, string subject, string body)
        {
            // Returns true once SmtpClient.Send completes without throwing. Any exception during
            // setup or sending is logged and returns false, so callers never see the exception.
            try
            {
                SmtpClient mailSender = new SmtpClient();
                // The login, password, sender address and host all come from the vault server
                // configuration. A malformed reply-to address throws here and is handled by the
                // catch below.
                NetworkCredential credentials = new NetworkCredential(VaultServer.Configuration.SMTPLoginUser, VaultServer.Configuration.SMTPPassword);
                MailMessage message = new MailMessage();
                MailAddress fromAddress = new MailAddress(VaultServer.Configuration.SMTPReplyToAddress);
               
                mailSender.Host = VaultServer.Configuration.SMTPServerName;
                mailSender.UseDefaultCredentials = false;
                mailSender.Credentials = credentials;
                // Timeout is in milliseconds, so 300000 allows five minutes for the send.
                mailSender.Timeout = 300000;
                // Port 587 is fixed; only the host name comes from configuration.
                mailSender.Port = 587;
                
                message.From = fromAddress;
                message.Subject = subject;
                message.IsBodyHtml = true;
                // Only one recipient is added, after surrounding whitespace is trimmed.
                message.To.Add(address.Trim());

                // The body is attached as a text/html alternate view rather than set as
                // message.Body.
                AlternateView mimeType = AlternateView.CreateAlternateViewFromString(body, null, "text/html");
                message.AlternateViews.Add(mimeType);

                mailSender.Send(message);

                return true;
            }
            catch (Exception ex)
            {
                // The logged detail joins recipient, subject and body, with a line break only
                // after the recipient.
                string message = "To:" + address + Environment.NewLine;
                message = message + "Subject:" + subject;
                message = message + "Body:" + body;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending email: " + ex.Message, ex, message);
                // Walks the whole inner-exception chain and logs each message indented, because
                // SmtpClient often reports the real cause in an inner exception.
                ex = ex.InnerException;
                while (ex != null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "  " + ex.Message);
                    ex = ex.InnerException;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds, updates or deletes a user group, or resets one user's group membership, chosen by
        /// packet.Action compared case-insensitively. The work runs on a named tracked thread, and
        /// one status packet is sent back unless an exception escapes.
        /// </summary>
        protected void ProcessUserGroupRequest(WSPacket packet) => new TrackedThread(() =>
        {
            try
            {
                //The packet with the current parameters
                WSPacket sp = new WSPacket(packet.Parameters);

                if (packet.Action.ToLower() == "update usergroup" || packet.Action.ToLower() == "add usergroup")
                {                   
                    WSUserGroup wsUserGroup = null;
                    // A missing JSON payload gets its own logged error status rather than falling
                    // through silently.
                    if (packet.JSONData != null)
                    {
                        try
                        {
                            // A decode failure leaves wsUserGroup null. The reply sent is then the
                            // "not in correct format" status, which replaces the one built in this
                            // catch.
                            wsUserGroup = JsonConvert_DeserializeObject<WSUserGroup>(packet.JSONData);
                        }
                        catch (JsonException ex)
                        {
                            string msg = "Error during decoding JSON data." + ex.Message;
                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updateing/adding user group.", msg, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessUserGroupRequest: " + msg, ex, packet.JSONData);
                        }

                        if (wsUserGroup != null)
                        {
                            UserGroup userGroup = ClassConversionTool.Convert<UserGroup>(wsUserGroup);
                            if (userGroup != null)
                            {
                                UserGroup currentUserGroup = VaultServer.Database.GetObject<UserGroup>(WebConnection.CurrentSession, userGroup.DatabaseID);
                                // A group that isn't found by its DatabaseID is treated as new.
                                // Creating one needs the server-wide EditUserGroups permission,
                                // not a permission on the group itself.
                                if (currentUserGroup == null)
                                {
                                    //the group does not exist, so this is a new group being added, the user must have the edit user group permission on the server
                                    if (VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, ServerConfiguration.PermissionsEnum.EditUserGroups))
                                    {
                                        if (VaultServer.Database.StoreObject<UserGroup>(WebConnection.CurrentSession, userGroup) != null)
                                        {
                                            sp = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The user group has been update.", "The user group '" + userGroup.GroupName + "' has been stored on the server.", packet);
                                        }
                                        else
                                        {
                                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error writing to databse.", "There was an error writing the user group '" + userGroup.GroupName + "' to the database.", packet);
                                        }
                                    }
                                    else
                                    {
                                        sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied to add user group to the database.", "The logged in user does not have permission to add user group to the selected database.", packet);
                                    }
                                }
                                else
                                {
                                    //the user must have edit permission on the group
                                    if (VaultServer.HasPermission(AuthenticatedUser, currentUserGroup, UserGroup.PermissionsEnum.Edit))
                                    {
                                        //The user does have permission to editing the usergroup
                                        if (!IsOwner(AuthenticatedUser, currentUserGroup))
                                        {
                                            // An editor who isn't the owner cannot change
                                            // ownership, and also cannot change the group's
                                            // permissions without EditPermissions. The stored
                                            // values are copied over the incoming ones before
                                            // saving.
                                            userGroup.OwnerID = currentUserGroup.OwnerID;
                                            if (!VaultServer.HasPermission(AuthenticatedUser, currentUserGroup, UserGroup.PermissionsEnum.EditPermissions))
                                                userGroup.Permissions = currentUserGroup.Permissions;
                                        }
                                        // The incoming group, with any protected fields restored
                                        // above, replaces the stored one in full.
                                        if (VaultServer.Database.StoreObject<UserGroup>(WebConnection.CurrentSession, userGroup) != null)
                                        {
                                            sp = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The user group has been update.", "The user group '" + userGroup.GroupName + "' has been stored on the server.", packet);
                                        }
                                        else
                                        {
                                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error writing to databse.", "There was an error writing the user group '" + userGroup.GroupName + "' to the database.", packet);
                                        }
                                    }
                                    else
                                    {
                                        sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied to update user group.", "The logged in user does not have permission to update a user group.", packet);
                                    }
                                }
                            }
                            else
                            {
                                string msg = "Error during class conversion";
                                sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating/adding user group.", msg, packet);
                            }
                        }
                        else
                        {
                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Usergroup JSON not in correct format.", "Unable to decode the user group structure.", packet);
                        }
                    }
                    else
                    {
                        string msg = "JSONData field in the packet is null.";
                        sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating/adding user group.", msg, packet);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessUserGroupRequest: " + msg);
                    }
                }
                else if (packet.Action.ToLower() == "delete usergroup")
                {
                    // Deletion decodes the same group structure, but only DatabaseID is used to
                    // find and delete the record; the name only appears in reply text.
                    WSUserGroup wsUserGroup = null;
                    if (packet.JSONData != null)
                    {
                        try
                        {
                            wsUserGroup = JsonConvert_DeserializeObject<WSUserGroup>(packet.JSONData);
                        }
                        catch (JsonException ex)
                        {
                            string msg = "Error during decoding JSON data." + ex.Message;
                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updateing/adding user group.", msg, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessUserGroupRequest: " + msg, ex, packet.JSONData);
                        }

                        if (wsUserGroup != null)
                        {
                            UserGroup userGroup = ClassConversionTool.Convert<UserGroup>(wsUserGroup);
                            if (userGroup != null)
                            {
                                //the user group should exist for deleting
                                UserGroup currentUserGroup = VaultServer.Database.GetObject<UserGroup>(WebConnection.CurrentSession, userGroup.DatabaseID);
                                if (currentUserGroup != null)
                                {
                                    //the user must have both write on the server + edit permission on the group to delete the group
                                    if (VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, ServerConfiguration.PermissionsEnum.EditUserGroups) &&
                                        VaultServer.HasPermission(AuthenticatedUser, currentUserGroup, UserGroup.PermissionsEnum.Edit))
                                    {
                                        if (VaultServer.Database.DeleteFromObjectTable(WebConnection.CurrentSession, userGroup.DatabaseID, userGroup.GetType().ToString()))
                                        {
                                            sp = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The user group has been deleted.", "The user group '" + userGroup.GroupName + "' has been deleted from the server.", packet);
                                        }
                                        else
                                        {
                                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error writing to databse.", "There was an error deleting the user group '" + userGroup.GroupName + "' from the server.", packet);
                                        }
                                    }
                                    else
                                    {
                                        sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The logged in user does not have permission to delete the site '" + wsUserGroup.GroupName + "'.", packet);
                                    }
                                }
                                else
                                {
                                    string msg = "Unable to delete usergroup, user group does not exist.";
                                    sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error deleting user group.", msg, packet);
                                }
                            }
                            else
                            {
                                string msg = "Error during class conversion";
                                sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error deleting user group.", msg, packet);
                            }
                        }
                        else
                        {
                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Usergroup JSON not in correct format.", "Unable to decode the user group membership structure.", packet);
                        }
                    }
                    else
                    {
                        string msg = "JSONData field in the packet is null.";
                        sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating/adding user group.", msg, packet);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessUserGroupRequest: " + msg);
                    }
                }
                else if (packet.Action.ToLower() == "update usergroup membership for user")
                {
                    // Changing anyone's membership is gated by the server-wide EditUsers
                    // permission, not by permissions on the individual groups.
                    if (VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, ServerConfiguration.PermissionsEnum.EditUsers))
                    {
                        WSUserGroupMembershipForUser groupMembershipForUser = null;
                        if (packet.JSONData != null)
                        {
                            // This decode has no local catch, so malformed JSON goes to the outer
                            // catch: it is logged and no reply is sent.
                            groupMembershipForUser = JsonConvert_DeserializeObject<WSUserGroupMembershipForUser>(packet.JSONData);
                            if (groupMembershipForUser != null)
                            {

                                User user = VaultServer.Database.GetObject<User>(WebConnection.CurrentSession, groupMembershipForUser.UserID);

                                if (user != null)
                                {
                                    //loop through all groups
                                    List<UserGroup> groups = VaultServer.Database.GetAllObjects<UserGroup>(WebConnection.CurrentSession);
                                    foreach (UserGroup ug in groups)
                                    {
                                        // i is the user's position in the group's members, and j
                                        // is the group's position in the requested list. A value
                                        // of -1 means absent.
                                        int i = ug.MemberIDs.FindIndex(delegate (long a)
                                        {
                                            return a == user.DatabaseID;
                                        });
                                        int j = groupMembershipForUser.GroupIDs.FindIndex(delegate (long a)
                                        {
                                            return a == ug.DatabaseID;
                                        });
                                        // Only groups whose membership actually changes are
                                        // stored. For example, with requested groups [2,3] and the
                                        // user currently in groups 1 and 2, the user is removed
                                        // from 1, added to 3, and 2 is left untouched.
                                        if (i != -1 && j == -1)
                                        {
                                            //in group, should not be in group
                                            ug.MemberIDs.RemoveAt(i);
                                            VaultServer.Database.StoreObject<UserGroup>(WebConnection.CurrentSession, ug);
                                        }
                                        else if (i == -1 && j != -1)
                                        {
                                            //not in group, should be in group
                                            ug.MemberIDs.Add(user.DatabaseID);
                                            VaultServer.Database.StoreObject<UserGroup>(WebConnection.CurrentSession, ug);
                                        }
                                    }
                                    // Success is reported once the loop finishes. The results of
                                    // the individual StoreObject calls are not examined.
                                    sp = CreateStatusPacket(WSStatusMessage.STATUS_OK, "Update successful.", "The user group membership was successfully updated.", packet);
                                }
                                else
                                {
                                    sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to update the user.", "The user with referred to does not exist or can not be found.", packet);
                                }

                            }
                            else
                            {
                                sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "UserGroupForMembership JSON not in correct format.", "Unable to decode the user group membership for user structure.", packet);
                            }
                        }
                        else
                        {
                            string msg = "JSONData field in the packet is null.";
                            sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating user group membership.", msg, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessUserGroupRequest: " + msg);
                        }
                    }
                    else
                    {
                        sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Update failed, permission denied.", "The user does have permission to update the group membership.", packet);                       
                    }
                }
                else
                {
                    // Unrecognised actions get an error status naming the action.
                    sp = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                }

                Send(sp, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessUserGroupRequest:" + ex.Message, ex);
            }
        })
        { Name = "WebsocketClient.ProcessUserGroupRequest: " + WebConnection.CurrentSession.SessionName }.Start();


        /// <summary>
        /// Gets all the user groups that the user belongs to
        /// </summary>
        public List<long> GetGroupIDForAllGroupsToWhichTheUserBelongs()
        {
            // Collects the IDs of groups whose member list contains the session's UserID, by
            // scanning every group. An empty list means the user belongs to no group.
            List<long> list = new List<long>();

            //fetch all the groups that the user belongs to
            List<UserGroup> groups = VaultServer.Database.GetAllObjects<UserGroup>(WebConnection.CurrentSession);
            foreach (UserGroup group in groups)
            {
                // Membership is matched against the session's UserID rather than
                // AuthenticatedUser.
                if (group.MemberIDs.Exists(uid => uid == WebConnection.CurrentSession.UserID))
                {
                    list.Add(group.DatabaseID);
                }
            }

            return list;
        }

    }
}
