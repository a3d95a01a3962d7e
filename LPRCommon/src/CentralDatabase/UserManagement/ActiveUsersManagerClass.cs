/*
 * Keeps one record per signed-in user, keyed by the user's DatabaseID and holding that user's
 * socket or web-socket connection. Adding a connection for a user who already has a record shuts
 * down the old connection and replaces the record, so each user has at most one live session.
 * Sessions can be removed by session ID or by user ID, and both paths shut the connection down.
 * Lookups return a user's web connection by session GUID, or the user with group IDs refreshed
 * from the database. Alert-verification updates are pushed only to web-connected users who hold
 * the VerifyAlerts permission for the site. Every access to the list happens under a lock on it.
 */
using System.Collections.Generic;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;

namespace LPRCommon.CentralDatabase.UserManagement
{
    /// <summary>
    /// Manages all authenticated users
    /// </summary>
    public class ActiveUsersManagerClass
    {
        /// <summary>
        /// The Add methods set only one of the two connections, so the other is null; code reading
        /// a record checks each for null.
        /// </summary>
        protected class ActiveUserDetailsClass
        {
            public WebSocketClientClass WebConnection;
            public SocketServerClientClass Connection;
            public User AuthenticatedUser;
        }
        /// <summary>
        /// Pairs of user DatabaseID and details. It is a list rather than a dictionary, so every
        /// lookup is a linear scan under the lock.
        /// </summary>
        protected List<KeyValuePair<long, ActiveUserDetailsClass>> ActiveUsers;

        protected CentralDatabaseServerClass CDBServer;

        public ActiveUsersManagerClass(CentralDatabaseServerClass server)
        {
            CDBServer = server;

            ActiveUsers = new List<KeyValuePair<long, ActiveUserDetailsClass>>();
        }

        public void Start()
        {
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Finds the record whose socket or web-socket session ID equals ID, shuts that connection
        /// down and removes the record. Only the first match is removed; if nothing matches,
        /// nothing happens.
        /// </summary>
        public void RemoveSession(long ID)
        {
            lock (ActiveUsers)
            {
                foreach(KeyValuePair<long, ActiveUserDetailsClass> rec in ActiveUsers)
                {
                    if(rec.Value.Connection != null)
                    {
                        if(rec.Value.Connection.SessionID == ID)
                        {
                            rec.Value.Connection.Shutdown();
                            // The break must follow Remove: changing the list invalidates the
                            // foreach enumerator, so continuing the loop would throw.
                            ActiveUsers.Remove(rec);
                            break;
                        }
                    }
                    if(rec.Value.WebConnection != null)
                    {
                        if(rec.Value.WebConnection.SessionID == ID)
                        {
                            rec.Value.WebConnection.Shutdown(true);
                            ActiveUsers.Remove(rec);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes by user DatabaseID rather than session ID, shutting down whichever connections
        /// the record holds.
        /// </summary>
        public void RemoveUser1(long ID)
        {
            lock(ActiveUsers)
            {
                foreach(KeyValuePair<long, ActiveUserDetailsClass> rec in ActiveUsers)
                {
                    if(rec.Key == ID)
                    {
                        if(rec.Value.Connection != null)
                        {
                            rec.Value.Connection.Shutdown();
                        }
                        if(rec.Value.WebConnection != null)
                        {
                            rec.Value.WebConnection.Shutdown(true);
                        }
                        ActiveUsers.Remove(rec);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Add a user to the list of active users
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="AuthenticatedUser"></param>
        public void AddUserConnection(
            WebSocketClientClass connection,
            User AuthenticatedUser)
        {
            InternalAddUserConnection(AuthenticatedUser, null, connection);
        }

        /// <summary>
        /// Add a user to the list of active users
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="AuthenticatedUser"></param>
        public void AddUserConnection(
            SocketServerClientClass connection,
            User AuthenticatedUser)
        {
            InternalAddUserConnection(AuthenticatedUser, connection, null);
        }

        /// <summary>
        /// Add a user to the list of active users
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="AuthenticatedUser"></param>
        protected void InternalAddUserConnection(
            User AuthenticatedUser,
            SocketServerClientClass socketconnection,
            WebSocketClientClass webconnection)
        {
            // The same lock guards the check and the add, so two logins for one user cannot both
            // add a record.
            lock (ActiveUsers)
            {
                //Check if user is already in the list, this should never happen because the only way to get onto this list is to be authenticated.
                //but might as well check to be on the safe side.
                foreach (KeyValuePair<long, ActiveUserDetailsClass> rec in ActiveUsers)
                {
                    // A second login by the same user closes the earlier connection before the new
                    // one is stored; the user keeps only the newest session.
                    if (rec.Key == AuthenticatedUser.DatabaseID)
                    {
                        //remove the active user because we have a new connection and we will replace it with this one.
                        if (rec.Value.Connection != null)
                        {
                            rec.Value.Connection.Shutdown();
                        }
                        if (rec.Value.WebConnection != null)
                        {
                            rec.Value.WebConnection.Shutdown(true);
                        }

                        ActiveUsers.Remove(rec);
                        break;
                    }
                }

                ActiveUserDetailsClass details = new ActiveUserDetailsClass();
                details.Connection = socketconnection;
                details.WebConnection = webconnection;
                details.AuthenticatedUser = AuthenticatedUser;

                // The new record goes at the end of the list, so repeated logins move the user to
                // the end.
                ActiveUsers.Add(new KeyValuePair<long, ActiveUserDetailsClass>(AuthenticatedUser.DatabaseID, details));
            }
        }

        public WebSocketClientClass GetWebConnection(string SessionGUID)
        {
            WebSocketClientClass ret_val = null;
            lock(ActiveUsers)
            {
                foreach (KeyValuePair<long, ActiveUserDetailsClass> rec in ActiveUsers)
                {
                    if(rec.Value.WebConnection != null)
                    {
                        // Compares the SessionGUID of the web connection's inner Connection. The
                        // first match wins, and the result is null when no web-connected user
                        // matches.
                        if(rec.Value.WebConnection.Connection.SessionGUID == SessionGUID)
                        {
                            ret_val = rec.Value.WebConnection;
                            break;
                        }
                    }
                }
            }

            return ret_val;
        }


        /// <summary>
        /// Get active user details for a user based on the specified DatabaseID
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public User GetActiveUser(long userid)
        {
            User ret_val = null;

            lock (ActiveUsers)
            {
                foreach (KeyValuePair<long, ActiveUserDetailsClass> rec in ActiveUsers)
                {
                    if (rec.Key == userid)
                    {
                        ret_val = rec.Value.AuthenticatedUser;
                        // Sets GroupIDs on the User object held in the list, not on a copy, so the
                        // cached record also gains the refreshed groups. The database query runs
                        // while the lock is held.
                        ret_val.GroupIDs = GetGroupIDForAllGroupsToWhichTheUserBelongs(ret_val.DatabaseID);
                        break;
                    }
                }
            }

            return ret_val;
        }

        /// <summary>
        /// Get a list of all Group IDs to which a User belongs.
        /// This function will query the database thus should not be used in high speed queries.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public List<long> GetGroupIDForAllGroupsToWhichTheUserBelongs(long userID)
        {
            List<long> ret_val = new List<long>();
            // Loads every UserGroup and scans each member list, so the cost grows with the number
            // of groups times their sizes. A user in no group gets an empty list, never null.
            List<UserGroup> temp_user_group_list = CDBServer.Database.GetAllObjects<UserGroup>();
            foreach (UserGroup rec in temp_user_group_list)
            {
                if (rec.MemberIDs.Exists(delegate (long uid) { return uid == userID; }))
                {
                    ret_val.Add(rec.DatabaseID);
                }
            }

            return ret_val;
        }

        /// <summary>
        /// A VOIDetectionVerification object has been updated, pass the information onto the users that can view VOIDetectionVerifications for the specified site
        /// </summary>
        /// <param name="site"></param>
        /// <param name="vdv"></param>
        public void VOIDetectionVerificationUpdate(ActiveSiteClass site, VOIDetectionVerificationClass vdv)
        {
            lock (ActiveUsers)
            {
                // Sends happen while the lock is held, so adding or removing users waits until
                // every eligible web client has been sent the update. Socket-only users never
                // receive it.
                foreach (KeyValuePair<long, ActiveUserDetailsClass> rec in ActiveUsers)
                {
                    //this logic must match th logic in UserManagementPanel.FillAvailableSites and BaseSiteGUI.ChangeStateOfControls and BaseSiteControl.OnMessageReceived
                    if (rec.Value.WebConnection != null && CDBServer.HasPermission(rec.Key, site.SiteDetails, Site.PermissionsEnum.VerifyAlerts))
                    {
                        rec.Value.WebConnection.SendVOIDetectionVerificationUpdate(site, vdv);
                    }
                }
            }
        }
    }
}
