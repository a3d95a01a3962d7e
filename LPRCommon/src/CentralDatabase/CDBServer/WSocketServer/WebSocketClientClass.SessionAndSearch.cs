/*
 * Handles session commands and plate searches for one websocket client connection.
 * ProcessSessionEvent lower-cases the packet's Action and dispatches to login, logout, password
 * change, username reservation, password reset or user registration. Each branch builds a WSPacket
 * reply, sends it through Send and, on several paths, records an AuditNetworkAction. A successful
 * login stores AuthenticatedUser and fills session fields (UserID, Username, SiteToken,
 * SessionName) that later handlers read. ProcessPlateSearch decodes the search on a separate
 * TrackedThread and passes ResultCallback to VaultServer.VehicleSearch, so results arrive later,
 * each tagged with VOI matches for AuthenticatedUser before it is sent.
 */
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.WebSockets;
using System.Threading;
using ObvoBex.WebClient;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.Security;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Web.Security;
using System.Net.Mail;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
    public partial class WebSocketClientClass
    {
        /// <summary>
        /// Dispatches on packet.Action, compared after ToLower, so "Login" and "login" take the
        /// same branch. Each branch sends one reply unless an exception escapes to the outer catch.
        /// That catch only logs, so in that case the client gets no answer at all.
        /// </summary>
        protected void ProcessSessionEvent(WSPacket packet)
        {
            try
            {
                WSPacket response;
                // Login serves two kinds of caller. A non-empty username means a user login
                // checked against the stored users. An empty username with a non-null password
                // means a site login, authenticated only by the "token" parameter.
                if (packet.Action.ToLower() == "login")
                {
                    string username = packet.GetParameter("username");
                    string encyrptedPassword = packet.GetParameter("password");
                    string siteToken = packet.GetParameter("token");
                    // The audit entry starts as a login failure and is switched to a success
                    // action only on the matching paths. It is recorded after the reply is sent,
                    // for every login outcome, including missing parameters.
                    AuditNetworkAction auditEntry = new AuditNetworkAction(WebConnection.CurrentSession);

                    auditEntry.Action = AuditBase.AuditActionEnum.UserLoginFailure;
                    auditEntry.SourceIP = SourceIP;

                    // Fallback reply with status "invalid". It is sent only if none of the later
                    // branches replaces response.
                    response = new WSPacket(packet.Parameters);
                    response.Action = "login status";
                    response.Parameters.Add("status", "invalid");
                    response.Parameters.Add("message", "Internal error.");

                    // loginresponse is serialized into the reply's JSONData. The download link and
                    // recommended client version are filled in here, so they also appear in
                    // failed-login replies that serialize this object.
                    WSSessionDetails loginresponse = new WSSessionDetails();
                    loginresponse.ObvoBexDownloadURL = "http://www.download-portal.example/";
                    loginresponse.ObvoBexVersion = VaultServer.RecommendedClientVersion;

                    if (username != null && encyrptedPassword != null)
                    {
                        if (username.Length > 0) // then it's a login user
                        {

                            // Every user is loaded and scanned in memory. A match needs both the
                            // stored password and the lower-cased username to agree.
                            List<User> users = VaultServer.Database.GetAllObjects<User>(null, null);

                            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Login by: " + username);

                            auditEntry.Username = username;
                            if (VaultServer != null)
                            {
                                if (VaultServer.Configuration != null)
                                {
                                    foreach (User user in users)
                                    {
                                        // The client sends its password encrypted with the shared
                                        // PasswordEncryptionKey. It is decrypted here, once per
                                        // user examined, and then compared as a plain string with
                                        // the stored Password.
                                        StringEncryptionClass encrypt = new StringEncryptionClass(SocketServerClientClass.PasswordEncryptionKey);
                                        string decryptedPassword = encrypt.Decrypt(encyrptedPassword);

                                        // Both usernames are lower-cased, so "Alice" matches
                                        // "alice". The password comparison is exact and
                                        // case-sensitive.
                                        if (user.Password == decryptedPassword && user.UserName.ToLower() == username.ToLower())
                                        {
                                            // AuthenticatedUser is the identity later handlers
                                            // pass on, for example to VehicleSearch and
                                            // UserCheckPlate. The session's UserID is what the
                                            // change-password branch uses to load the user.
                                            AuthenticatedUser = user;
                                            // Store additional variables into current session object
                                            WebConnection.CurrentSession.UserID = user.DatabaseID;
                                            WebConnection.CurrentSession.Username = username;
                                            WebConnection.CurrentSession.UserIP = SourceIP;

                                            auditEntry.Action = AuditBase.AuditActionEnum.UserLogin;
                                            auditEntry.UserID = user.DatabaseID;

                                            // The reply carries this connection's session GUID,
                                            // which the client holds for the session.
                                            loginresponse.SessionGUID = WebConnection.SessionGUID.ToString();
                                            loginresponse.ObvoBexVersion = VaultServer.RecommendedClientVersion;
                                            loginresponse.Status = "ok";
                                            loginresponse.StatusMessage = "Username/password are valid.";

                                            // The group IDs feed both the super-admin check and
                                            // the permission collection below.
                                            List<long> UsersHandlerGroups = GetGroupIDForAllGroupsToWhichTheUserBelongs();

                                            // Check if superuser or superadmin
                                            if (user.DatabaseID == VaultServer.Configuration.SuperAdministratorID)
                                            {
                                                // Super-admin status comes from either of two
                                                // sources: the user's own ID equals the configured
                                                // SuperAdministratorID, or the user belongs to the
                                                // configured SuperAdministratorGroupID. Both paths
                                                // flag the reply and AuthenticatedUser in the same
                                                // way.
                                                loginresponse.IsSuperAdmin = true;
                                                AuthenticatedUser.IsSuperAdministrator = true;
                                            }
                                            else if (UsersHandlerGroups.Contains(VaultServer.Configuration.SuperAdministratorGroupID))
                                            {
                                                loginresponse.IsSuperAdmin = true;
                                                AuthenticatedUser.IsSuperAdministrator = true;
                                            }

                                            //  get permissions for all the groups to which the user belongs
                                            List<string> ListOfPermissions = new List<string>();
                                            VaultServer.Configuration.GetGroupsPermissionsAsString(UsersHandlerGroups);
                                            // Permissions are gathered from three places: the
                                            // configuration's group permissions for the user's
                                            // groups, each VOI database's group permissions, and
                                            // each site's group permissions.
                                            ListOfPermissions.AddRange(VaultServer.Configuration.GetGroupsPermissionsAsString(UsersHandlerGroups));

                                            // get the permissions assigned to all the voi databases 
                                            foreach (VOIDatabase db in VaultServer.Database.GetAllObjects<VOIDatabase>(WebConnection.CurrentSession))
                                            {
                                                ListOfPermissions.AddRange(db.GetGroupsPermissionsAsString(UsersHandlerGroups));

                                                // Owning a VOI database adds every permission that
                                                // database defines, not only the ones granted to the
                                                // user's groups.
                                                if (IsOwner(db))
                                                {
                                                    ListOfPermissions.AddRange(db.GetAllPermissionsAsString());
                                                }
                                            }

                                            // get the permissions assigned to all the sites 
                                            foreach (Site site in VaultServer.Database.GetAllObjects<Site>(WebConnection.CurrentSession))
                                            {
                                                ListOfPermissions.AddRange(site.GetGroupsPermissionsAsString(UsersHandlerGroups));
                                                // Site ownership works the same way, adding all of
                                                // that site's permissions.
                                                if (IsOwner(site))
                                                {
                                                    ListOfPermissions.AddRange(site.GetAllPermissionsAsString());
                                                }
                                            }

                                            // remove duplicate entries in the resulting array                                        
                                            loginresponse.Permissions = new List<string>();
                                            // Duplicates are removed while keeping first-seen
                                            // order. For example, ["view","edit","view"] becomes
                                            // ["view","edit"]. Exists scans the growing list for
                                            // each entry, so the cost rises with the square of the
                                            // permission count.
                                            foreach (string perm in ListOfPermissions)
                                            {
                                                if (!loginresponse.Permissions.Exists(v => v == perm))
                                                {
                                                    loginresponse.Permissions.Add(perm);
                                                }
                                            }

                                            // Registers this connection with the active users
                                            // manager under the matched user, before the reply is
                                            // built.
                                            VaultServer.ActiveUsersManager.AddUserConnection(this, user);

                                            loginresponse.Status = "ok";
                                            loginresponse.StatusMessage = "User has logged in.";
                                            loginresponse.UserDetails = ClassConversionTool.Convert<WSUser>(user);
                                            // The Password on the converted UserDetails is set to
                                            // empty before serialization, so the JSON sent back
                                            // carries an empty password field.
                                            loginresponse.UserDetails.Password = "";

                                            string loginresposnejson = Newtonsoft.Json.JsonConvert.SerializeObject(loginresponse).ToString();
                                            // The success reply is rebuilt from the request
                                            // parameters. It gets packet-level status "ok" and the
                                            // serialized loginresponse as JSONData, replacing the
                                            // fallback.
                                            response = new WSPacket(packet.Parameters);
                                            response.Action = "login status";
                                            response.JSONData = loginresposnejson;
                                            response.Parameters.Add("status", "ok");

                                            // Stops at the first user whose name and password
                                            // match.
                                            break;
                                        }
                                    }

                                    // With no match, the packet-level status is still "ok". The
                                    // failure is reported only inside the JSON: Status
                                    // "authentication error" and an empty SessionGUID. Clients
                                    // must therefore read the JSON to tell success from failure.
                                    if (AuthenticatedUser == null)
                                    {
                                        response = new WSPacket(packet.Parameters);
                                        response.Action = "login status";
                                        response.Parameters.Add("status", "ok");

                                        // Guid.Empty marks that no session was granted.
                                        loginresponse.SessionGUID = Guid.Empty.ToString();
                                        loginresponse.Status = "authentication error";
                                        loginresponse.StatusMessage = "Username/password are invalid.";
                                        string loginresposnejson = Newtonsoft.Json.JsonConvert.SerializeObject(loginresponse);
                                        response.JSONData = loginresposnejson.ToString();

                                        auditEntry.Action = AuditBase.AuditActionEnum.UserLoginFailure;
                                    }
                                }
                                else
                                {
                                    string details = "Internal Error: VaultServer configuration is null.";
                                    // The configuration is needed for the super-admin IDs and
                                    // group permissions, so without it the login ends with an
                                    // error status packet and an extra "message" parameter.
                                    response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Login error.", details, packet);

                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "VaultServer.Configuration is null.");
                                    response.Parameters.Add("message", "Internal error in establishing connection.");
                                }

                            }
                            else
                            {
                                string details = "Internal Error: VaultServer is null.";
                                response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Login error.", details, packet);

                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "VaultServer is null");
                                response.Parameters.Add("message", "Internal error in establishing connection.");
                            }

                        }
                        else
                        {
                            // it's a site login
                            auditEntry.SiteToken = siteToken;

                            // A null result is treated as an unknown or rejected site token.
                            ActiveSiteClass Site = VaultServer.ActiveSitesManager.AssisgnConnectionToActiveSite(this, siteToken);

                            if (Site != null)
                            {
                                // Store additional variables into current session object
                                WebConnection.CurrentSession.SiteToken = siteToken;
                                // SessionName is set to the site's name. It later appears in
                                // plate-search thread names and in ResultCallback's error log
                                // label.
                                WebConnection.CurrentSession.SessionName = Site.SiteDetails.Name;

                                auditEntry.SiteToken = siteToken;
                                auditEntry.Action = AuditBase.AuditActionEnum.SiteLogin;

                                //Assign this connectiona a name for better tracking
                                ActiveSiteClass site = VaultServer.ActiveSitesManager.GetSiteByToken(siteToken);
                                // Appends the site name to the connection thread's name. For
                                // example, "Worker" becomes "Worker - Depot" for a site named
                                // Depot.
                                MainThread.Name = MainThread.Name + " - " + site.SiteDetails.Name;

                                // The site reply sets only SessionGUID on loginresponse; Status,
                                // permissions and user details stay unset.
                                loginresponse.SessionGUID = WebConnection.SessionGUID.ToString();
                                string loginresposnejson = Newtonsoft.Json.JsonConvert.SerializeObject(loginresponse).ToString();
                                response = new WSPacket(packet.Parameters);
                                response.Action = "login status";
                                response.JSONData = loginresposnejson;
                                response.Parameters.Add("status", "ok");
                            }
                            else
                            {
                                // A rejected token gets status "invalid". The audit entry keeps
                                // its failure action, with the token recorded.
                                response = new WSPacket(packet.Parameters);
                                response.Action = "login status";
                                response.Parameters.Add("status", "invalid");

                                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unsuccessful login by site with token from: " + SourceIP);
                            }
                        }
                    }
                    else
                    {
                        // Sent when the username or the password parameter is null; an empty
                        // string does not take this branch.
                        response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The username or password was not provided in the parameters.", "There was an error in the parameters passed, the username or password was missing.", packet);
                    }

                    // Send the response to the login command
                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);

                    // Recorded after Send, with object ID 0 and an empty type name, so the audit
                    // write happens after the client already has its reply.
                    VaultServer.Database.RecordAuditDetails(0, "", auditEntry);
                }
                else if (packet.Action.ToLower() == "logout")
                {
                    // Logout sends its reply first and then starts the close handshake.
                    AuditNetworkAction auditEntry = new AuditNetworkAction(WebConnection.CurrentSession);
                    auditEntry.Action = AuditBase.AuditActionEnum.ConnectionClosed;
                    auditEntry.SourceIP = SourceIP;

                    response = new WSPacket(packet.Parameters);
                    response.Action = "logout status";
                    response.Parameters.Add("status", "ok");
                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                    // CloseAsync is started but not awaited. The log line, the EndThread flag and
                    // the audit write all run while the close may still be in progress.
                    webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Logout success", CancellationToken.None);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Websocket CloseAsync Called because of logout.");
                    //end thread
                    EndThread = true;
                    // The ConnectionClosed audit is written last, after EndThread is set.
                    VaultServer.Database.RecordAuditDetails(0, "", auditEntry);
                }
                else if (packet.Action.ToLower() == "change password")
                {
                    string password = packet.GetParameter("Password");
                    // The password is applied only if CheckPasswordComplexity accepts it. The
                    // error text below treats a missing parameter the same way.
                    if (CheckPasswordComplexity(password))
                    {
                        // The user is identified by the session's UserID, which login sets for
                        // user sessions.
                        User currUser = VaultServer.Database.GetObject<User>(WebConnection.CurrentSession, WebConnection.CurrentSession.UserID);

                        if (currUser != null)
                        {
                            // The new password is stored as it was received in the packet.
                            currUser.Password = password;

                            // The UserPasswordReset audit entry is written only when the database
                            // update succeeds.
                            if (VaultServer.Database.UpdateObjectTable(WebConnection.CurrentSession, WebConnection.CurrentSession.UserID, currUser, null))
                            {
                                response = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The password was changed.", "The user password has been updated.", packet);

                                AuditNetworkAction auditEntry = new AuditNetworkAction(WebConnection.CurrentSession);
                                auditEntry.Action = AuditBase.AuditActionEnum.UserPasswordReset;
                                auditEntry.SourceIP = SourceIP;
                                VaultServer.Database.RecordAuditDetails(currUser.DatabaseID, currUser.GetType().ToString(), auditEntry);                            
                            }
                            else
                            {
                                response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The password was not changed.", "There was an error writing to the database.", packet);
                            }
                        }
                        else
                        {
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The password was not changed.", "The current user is not a valid user on the system.", packet);
                        }
                    } 
                    else
                    {
                        response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "The password was not changed, the password is invalid or not sufficiently complex.", "The password was either not found in the packet or is not sufficiently complex.", packet);
                    }

                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                else if (packet.Action.ToLower() == "check username")
                {
                    string clientguid = packet.GetParameter("ClientGUID");
                    string username = packet.GetParameter("Username");

                    // ReserveUsername decides availability. The packet-level status is "ok" either
                    // way, and only NameAvailable differs between the two replies.
                    if (VaultServer.ReserveUsername(username, clientguid))
                    {
                        response = new WSPacket(packet.Parameters);
                        response.Action = "check username";
                        response.Parameters.Add("status", "ok");
                        response.Parameters.Add("NameAvailable", "true");
                    }
                    else
                    {
                        response = new WSPacket(packet.Parameters);
                        response.Action = "check username";
                        response.Parameters.Add("status", "ok");
                        response.Parameters.Add("NameAvailable", "false");
                    }

                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                else if (packet.Action.ToLower() == "reset password")
                {
                    // Reset needs only a username. The reply's status parameter is "ok" on every
                    // path, and the outcome is carried in EmailSent and Message.
                    string username = packet.GetParameter("Username");

                    response = new WSPacket(packet.Parameters);
                    response.Action = "reset password";
                    response.SetParameter("status", "ok");
                    bool EmailSent = false;
                    // These defaults are what the client receives when no user has this exact
                    // username.
                    string Message = "Username not found.";

                    List<User> userlist = VaultServer.Database.GetAllObjects<User>(null, null);

                    foreach (User user in userlist)
                    {
                        // The username comparison here is case-sensitive, unlike the lower-cased
                        // comparison used in login.
                        if (user.UserName == username)
                        {
                            if (user.Email!=null && user.Email.Length>0)
                            {
                                // Membership.GeneratePassword(10, 0) makes a 10-character password
                                // with a minimum of zero non-alphanumeric characters.
                                user.Password = Membership.GeneratePassword(10, 0);

                                // The new password is written before any email is attempted. If
                                // the update fails, no email or audit entry is produced, and
                                // Message keeps its "Username not found." default.
                                if (VaultServer.Database.UpdateObjectTable(WebConnection.CurrentSession, user.DatabaseID, user))
                                {
                                    // Generate an email to notify the user about the password.
                                    string emailbody = @"
<html>
<body>
Dear LPR Vault User<br/>
<br/>
A password reset request has been received and a new password has been generated for you.<br/>
<br/>
Your username is: <b>"+user.UserName+@"</b><br/>
Your new password is: <b>"+ user.Password+ @"</b><br/>
<br/>
If you did not request this change, please login and change the password and 
inform abuse@plate-archive.example of this event.<br/>
<br/>
Regards<br/>
LPR Vault Team<br/>
</body>
</html>
";

                                    // The password is already changed whether or not the email is
                                    // sent. Only EmailSent and Message reflect the send result.
                                    if (SendEmail(user.Email, "Password Change", emailbody))
                                    {
                                        EmailSent = true;
                                        Message = "New password sent to registered email address.";
                                    }
                                    else
                                    {
                                        EmailSent = false;
                                        Message = "Password changed, but unable to send email.";
                                    }


                                    // log this action
                                    AuditNetworkAction auditEntry = new AuditNetworkAction(WebConnection.CurrentSession);
                                    auditEntry.Action = AuditBase.AuditActionEnum.UserPasswordReset;
                                    auditEntry.SourceIP = SourceIP;
                                    auditEntry.Details = "Password reset for username '" + user.UserName + "' has been performed.";
                                    // The audit entry is tied to the user's database ID and type
                                    // name, with the username in Details.
                                    VaultServer.Database.RecordAuditDetails(user.DatabaseID, user.GetType().ToString(), auditEntry);
                                }
                            }
                            else
                            {
                                EmailSent = false;
                                Message = "Invalid email address, unable to reset password.";
                            }
                                

                            // Only the first user with a matching name is handled.
                            break;
                        }
                    }

                    // EmailSent is written as the lower-case strings "true" or "false".
                    response.SetParameter("EmailSent", EmailSent==true ? "true":"false");
                    response.SetParameter("Message", Message);
                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                else if (packet.Action.ToLower() == "register new user")
                {
                    WSUser wsuser = null;
                    // This default error reply is sent if JSONData is null, if deserialization
                    // yields null, if a password was supplied, or if DatabaseID is non-zero.
                    response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error registering new user.", "An unknown error occurred trying to register a new user.", packet);

                    if (packet.JSONData != null)
                    {
                        try
                        {
                            // Malformed JSON raises JsonException, which the catch below turns
                            // into an error reply. Other exceptions go to the outer catch, which
                            // sends no reply.
                            wsuser = JsonConvert_DeserializeObject<WSUser>(packet.JSONData);
                            if (wsuser != null)
                            {
                                // Usernames are stored lower-cased. A null UserName throws here
                                // and lands in the outer catch.
                                wsuser.UserName = wsuser.UserName.ToLower();
                                if (wsuser.Password == "" || wsuser.Password == null)
                                {
                                    // Only a request with no password and DatabaseID 0 counts as a
                                    // new registration.
                                    if (wsuser.DatabaseID == 0) // new registration
                                    {
                                        // Generate a 10 char long password
                                        wsuser.Password = System.Web.Security.Membership.GeneratePassword(10, 0);

                                        User newuser = ClassConversionTool.Convert<User>(wsuser); ;

                                        // A non-null result from StoreObject is treated as a
                                        // successful insert.
                                        if (VaultServer.Database.StoreObject(WebConnection.CurrentSession, newuser) != null)
                                        {
                                            // Generate an email to notify the user about the password.
                                            string emailbody = @"
<html>
<body>
Dear LPR Vault User<br/>
<br/>
Welcome to the LPR Vault, you may now login with the username you entered and the password below. Please change your password once you have logged in. 
Please also update you personal details.<br/>
<br/>
Your username is: <b>" + newuser.UserName + @"</b><br/>
Your new password is: <b>" + newuser.Password + @"</b><br/>
<br/>
If you did not register with the LPR Vault , please inform abuse@plate-archive.example of this event.<br/>
<br/>
Regards<br/>
LPR Vault Team<br/>
</body>
</html>
";
                                            // A fresh reply replaces the default error packet once
                                            // the user is stored.
                                            response = new WSPacket(packet.Parameters);
                                            response.Action = "register new user";
                                            response.SetParameter("status", "ok");

                                            // The user is registered whether or not the email is
                                            // sent. EmailSent and Message tell the client which
                                            // case occurred.
                                            if (SendEmail(newuser.Email, "LPR Vault Registration", emailbody))
                                            {
                                                response.SetParameter("EmailSent", "true");
                                                response.SetParameter("Message", "User registerd and new password sent to registered email address.");
                                            }
                                            else
                                            {
                                                response.SetParameter("EmailSent", "false");
                                                response.SetParameter("Message", "User registerd but unable to send email to registered email address, please contact the administrator.");
                                            }

                                            // log this action
                                            AuditNetworkAction auditEntry = new AuditNetworkAction(WebConnection.CurrentSession);
                                            auditEntry.Action = AuditBase.AuditActionEnum.NewUserRegistration;
                                            auditEntry.Details = "New user with username '" + newuser.UserName + "' has been registered.";
                                            auditEntry.SourceIP = SourceIP;
                                            // The NewUserRegistration audit is recorded against
                                            // the new user's ID and type name.
                                            VaultServer.Database.RecordAuditDetails(newuser.DatabaseID, newuser.GetType().ToString(), auditEntry);

                                        }
                                        else
                                        {
                                            // The store failed, so no email is sent and no audit
                                            // entry is written.
                                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to create user.", "Unable to add the user to the database, please try again later.", packet);
                                        }
                                    }
                                }
                            }
                        }
                        catch (JsonException e)
                        {
                            string details = "Error during decoding JSON data." + e.Message;
                            // The JsonException message is added to the details sent back to the
                            // client and also logged with the raw JSON.
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error creating new user, the user data provided was not in the correct format.", details, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessSessionEvent: " + details, e, packet.JSONData);
                        }

                    }


                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                else
                {
                    // unknown command
                    response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);
                }


            }
            catch (Exception e)
            {

                // Logs the exception only; no reply is sent from here.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessSessionEvent:" + e.Message, e);
            }
        }

        /// <summary>
        /// Runs the search on a new TrackedThread, so the caller returns at once; the thread is
        /// named from SessionName before Start. The reply sent here only acknowledges submission.
        /// Results come later through ResultCallback as separate "plate search results" packets.
        /// </summary>
        protected void ProcessPlateSearch(WSPacket packet)
        {
            /// Because a search could result in a build up do this in a new thread...
            new TrackedThread((ThreadStart)(() =>
            {
                try
                {
                    // de-serialize the data and initiate a vehicle search
                    WSVehicleSearchParameters wsvsp = null;
                    // Starts as an error reply. Each failure path below replaces it, and the
                    // success path edits it in place.
                    WSPacket response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", "An unknown error occurred searching for the plate.", packet);

                    if (packet.JSONData != null)
                    {
                        try
                        {
                            // A JSON null body deserializes to null and takes the "Error during
                            // decoding JSON data." branch.
                            wsvsp = JsonConvert_DeserializeObject<WSVehicleSearchParameters>(packet.JSONData);
                            if (wsvsp != null)
                            {
                                // convert the search parameters to a non-websocket form
                                VehicleSearchParameters CSParams = null;

                                // Converts the websocket type to the server's
                                // VehicleSearchParameters form. A null result is reported as a
                                // conversion error.
                                CSParams = ClassConversionTool.Convert<VehicleSearchParameters>(wsvsp);

                                if (CSParams != null)
                                {
                                    // The search is audited before it runs, with the search
                                    // parameters embedded in the entry.
                                    AuditNetworkAction auditEntry = new AuditNetworkAction(WebConnection.CurrentSession);
                                    auditEntry.Action = AuditBase.AuditActionEnum.VehicleSearch;
                                    auditEntry.UserID = WebConnection.CurrentSession.UserID;
                                    auditEntry.SetEmbeddedObject(CSParams);
                                    VaultServer.Database.RecordAuditDetails(0, "", auditEntry);

                                    // perform the search
                                    VehicleSearchSubmitted CSVss = new VehicleSearchSubmitted();
                                    // The parameters' GUID is echoed back, so the client can link
                                    // this acknowledgement to the search it submitted.
                                    CSVss.SearchParametersGUID = CSParams.GUID;
                                    // VehicleSearch receives ResultCallback as its delegate and
                                    // returns the sites value that goes into the acknowledgement.
                                    CSVss.Sites = VaultServer.VehicleSearch(CSParams, AuthenticatedUser, new CentralDatabaseServerClass.VehicleSearchCallback(ResultCallback));

                                    // Convert the class to a ws type and return        
                                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(ClassConversionTool.Convert<WSVehicleSearchSubmitted>(CSVss)).ToString();
                                    // On success only Action and JSONData change on the pre-built
                                    // packet. Any parameters CreateStatusPacket set on it remain.
                                    response.Action = "vehicle search submitted";
                                    response.JSONData = json;

                                }
                                else
                                {
                                    string details = "Error during class conversion";
                                    response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", details, packet);
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessPlateSearch: " + details, null, packet.JSONData);
                                }
                            }
                            else
                            {
                                string details = "Error during decoding JSON data.";
                                response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", details, packet);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessPlateSearch: " + details, null, packet.JSONData);
                            }
                        }
                        catch (JsonException e)
                        {
                            // make what we have a null value
                            wsvsp = null;

                            string details = "Error during decoding JSON data." + e.Message;
                            response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", details, packet);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessPlateSearch: " + details, e, packet.JSONData);
                        }
                    } 
                    else
                    {
                        string details = "JSONData field in the packet is null.";
                        response = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error searching for plate.", details, packet);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessPlateSearch: " + details);
                    }
                        
                    // One acknowledgement or error is sent per request, whichever path was taken.
                    Send(response, WebSocketMessageType.Text, true, CancellationToken.None);

                }
                catch (Exception e)
                {
                    // Failures are only logged, and the client receives no acknowledgement.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessPlateSearch:" + e.Message, e);
                }

            })) { Name = "WebsocketClient.ProcessPlateSearch: " + WebConnection.CurrentSession.SessionName }.Start();


        }

        /// <summary>
        /// Called with the results for a site. Each detected plate is checked against the VOI data
        /// for AuthenticatedUser, and the whole result is then sent to the client as one "plate
        /// search results" packet.
        /// </summary>
        public void ResultCallback(VehicleSearchResult vsr, Site site)
        {
            try
            {

                // Works on the converted websocket form, so VOI details can be attached to each
                // record before serialization.
                WSVehicleSearchResult wsvsr = ClassConversionTool.Convert<WSVehicleSearchResult>(vsr);

                /// Perform a second query to capture information about any VOI databases the vehicles may be on

                foreach (WSVehicleDetection wsvd in wsvsr.Records)
                {
                    PlateQuery pq = new PlateQuery();
                    
                    pq.NumberPlate = wsvd.NumberPlate;
                    // Each record costs one UserCheckPlate call, made with the logged-in user's
                    // identity.
                    PlateQueryResult res = VaultServer.VOIDatamanager.UserCheckPlate(AuthenticatedUser, pq);

                    // VOIRecords is replaced only when the plate is found. Other records keep
                    // whatever the conversion gave them.
                    if (res.Result) /// If it exists on a VOI
                    {
                        wsvd.VOIRecords = new List<WSVehicleDetectionVOI>();

                        foreach (VOI rec in res.VOIList)
                        {
                            WSVehicleDetectionVOI wsrec = new WSVehicleDetectionVOI();

                            // Each VOI hit is reduced to its database GUID, ID, name and levels.
                            wsrec.DatabaseGUID = rec.VOIDatabaseGUID;
                            wsrec.VOIDBID = rec.DatabaseID;
                            wsrec.DatabaseName = rec.VOIDatabaseName;
                            wsrec.Levels = rec.Levels;

                            wsvd.VOIRecords.Add(wsrec);
                        }

                    }
                }

                //Create a websocket packet
                WSPacket responsePacket = new WSPacket(null);
                // This packet is built with null parameters, since it answers no single request;
                // it is not tied to any particular request.
                responsePacket.SetParameter("Status", "ok");
                responsePacket.Action = "plate search results";

                string json = Newtonsoft.Json.JsonConvert.SerializeObject(wsvsr).ToString();
                responsePacket.JSONData = json.ToString();

                // Sent on the thread that invoked the callback, separately from the search
                // acknowledgement.
                Send(responsePacket, WebSocketMessageType.Text, true, CancellationToken.None);

            }
            catch (Exception e)
            {
                // Builds a caller label by joining SessionName and Username with no separator,
                // then the error text. For example, a site session named "North" with a null
                // Username gives "North:" followed by the message.
                string user = "";

                if (WebConnection.CurrentSession.SiteToken != null)
                {
                    user += WebConnection.CurrentSession.SessionName;
                }
                if (WebConnection.CurrentSession.Username != null)
                {
                    user += WebConnection.CurrentSession.Username;
                }

                user += ":" + e.Message;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send data to client:" + user, e);
            }

        }

    }
}
