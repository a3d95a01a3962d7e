/*
 * Provides an administrative client for the central database server. It sends typed request
 * objects as packets, then either blocks until the matching reply arrives or passes replies to
 * event subscribers. For a blocking call, the method resets a ManualResetEvent, sends, and waits
 * with a timeout. It then takes and clears a result field that the callback registered for the
 * reply's command name filled in before setting the event. Vehicle search matches, images,
 * dashboard data and searchable sites are raised as events instead, and the add, update and delete
 * calls do not wait for any answer. Username checks, password resets and self-registration open
 * their own TCP connection and read the reply from the stream themselves.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Config;

namespace LPRCommon.CentralDatabase.CDBClient
{
    /// <summary>
    /// Extends CDBBaseClientClass with the admin command set; outgoing packets are built with the
    /// inherited CreateResponseStringWithHeader and sent with SendData, and reply callbacks are
    /// registered in the inherited CommandHandlers list.
    /// </summary>
    public class CentralDatabaseAdminClientClass : CDBBaseClientClass
    {
        /// <summary>
        /// These delegates and events are declared with new; any same-named base members are
        /// hidden, and the callbacks in this class raise only these declarations, so subscribers
        /// must attach through a reference typed as this class.
        /// </summary>
        new public delegate void VehicelSearchResultHandler(VehicleSearchResult vsr);
        new public delegate void VehicelImageResultHandler(VehicleDetectionImage vir);
        new public delegate void DashboardResultHandler(DashboardResults result);
        new public delegate void SearchableSitesReceivedHandler(SearchableSites result);
        new public event VehicelSearchResultHandler VehicleSearchResultReturned;        // Triggered when a match is recieved on vehicle detection
        new public event VehicelImageResultHandler VehicleImageReturned;                // Triggered when a vehicle image is received
        new public event DashboardResultHandler DashboardResultReturned;                // Triggered when a dashboard result is received
        new public event SearchableSitesReceivedHandler SearchableSitesReturned;        // Triggered when a searchable sites list is received
        /// <summary>
        /// One event per blocking request type, created unsignaled. Each is reset before its
        /// request is sent and set by the matching reply callback; most request methods also lock
        /// on the event object, so only one request of that kind waits at a time against the single
        /// result slot it shares.
        /// </summary>
        protected ManualResetEvent oWaitForUserListSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForUserGroupListSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForSiteListSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForVOIDatabaseListSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForVOIListSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForReportResponseSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForGetDataServerConfigurationSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForUpdateDataServerConfigurationSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForVehicleSearchSubmittedSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForServerConfigurationSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForGetDataSourceListSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForVOIAutoCompleteSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForCameraStatisticsSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForAuditObjectsSignalEvent = new ManualResetEvent(false);
        protected ManualResetEvent oWaitForPasswordUpdateSignalEvent = new ManualResetEvent(false);

        /// <summary>
        /// Single-slot mailboxes: a reply callback stores the deserialized body here before setting
        /// its event, and the waiting request method reads the slot and sets it back to null.
        /// </summary>
        protected UserList CurrentUserList;
        protected UserGroupList CurrentUserGroupList;
        protected SiteList CurrentSiteList;
        protected VOIDatabaseList CurrentVOIDatabaseList;
        protected VOIList CurrentVOIList;
        protected ReportResponse CurrentReportResponse;
        protected DataServerConfiguration CurrentGetDataServerConfig;
        protected DataServerConfiguration CurrentUpdateDataServerConfig;
        protected VehicleSearchSubmitted CurrentVehicleSearchSubmittedResults;
        protected ServerConfiguration CurrentServerConfiguration;
        protected DataStoreList CurrentGetDataSourceList;
        protected VOIAutoComplete CurrentVOIAutoComplete;
        protected CameraStatisticsForSitesResult CurrentCameraStatistics;
        protected AuditObjectResults AuditObjects;
        protected GenericCommandParameters PasswordUpdateParameters;


        /// <summary>
        /// Passes the connection settings and credentials to the base constructor, then registers
        /// one callback per reply command name.
        /// </summary>
        public CentralDatabaseAdminClientClass(ObvoBexConnectionConfig conf, string username, string password)
            : base(conf, username, password)
        {
            // Each pair maps a reply command name to the method that handles it; the callbacks are
            // referenced only here, so a new request/reply pair needs both a sender method and an
            // entry in this list.
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(USERLIST, this.UserListReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(USERGROUPLIST, this.UserGroupListReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(SITELIST, this.SiteListReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(VOIDATABASELIST, this.VOIDatabaseListReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(VOILIST, this.VOIListReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(VEHICLESEARCHLIST, this.VehicleSearchResultReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(VEHICLESEARCHSUBMITTED, this.VehicleSearchSubmittedReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(VEHICLEIMAGERESULT, this.VehicleImageReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(STATUSMESSAGE, this.StatusMessageCallback));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(SERVERCONFIGURATION, this.ServerConfigurationCallback));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(VOIAUTOCOMPLETE, this.VOIAutoCompleteCallback));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(CAMERASTATISTICS, this.CameraStatisticsReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(AUDITOBJECTS, this.AuditObjectsReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(PASSWORDUPDATED, this.PasswordUpdateResult));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(DASHBOARDINFO, this.DashboardInfoResult));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(SEARCHABLESITEDETAILS, this.SearchableSitesReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(REPORTRESPONSE, this.ReportResponseReceived));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(GETDATASERVERCONFIGURATIONRESPONSE, GetServerConfigurationResponseCallback));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(UPDATEDATASERVERCONFIGURATIONRESPONSE, UpdateServerConfigurationResponseCallback));
            CommandHandlers.Add(new KeyValuePair<string, CDBBaseClass.CommandCallbackHandler>(DATASTORELIST, GetDataStoreListResponseCallback));
        }

        #region UserGroups
        /// <summary>
        /// Blocks for up to 15 s for the user group list matching the filter; a null filter is sent
        /// as is. Returns null when SendData reports failure or the reply does not arrive in time.
        /// </summary>
        public UserGroupList GetUserGroupList(UserGroupFilter filter = null)
        {
            UserGroupList ret = null;

            lock (oWaitForUserGroupListSignalEvent)
            {
                // Reset before sending so a signal left over from an earlier late reply cannot end
                // this wait at once.
                oWaitForUserGroupListSignalEvent.Reset();
                // The trailing 100 is passed through to CreateResponseStringWithHeader unchanged.
                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETUSERGROUPLIST, filter, 100);

                if (SendData(packet))
                {
                    // WaitOne takes milliseconds, so 15000 is 15 seconds; returning from inside
                    // the lock block still releases the lock.
                    if (!oWaitForUserGroupListSignalEvent.WaitOne(15000))
                        return null;

                    ret = this.CurrentUserGroupList;
                    // Cleared after reading so the slot is empty again before the lock is
                    // released.
                    this.CurrentUserGroupList = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Runs when a USERGROUPLIST reply arrives: stores the body with a direct cast, so a body
        /// of another type throws InvalidCastException here, then wakes GetUserGroupList. Returns
        /// no packet.
        /// </summary>
        protected CDBCommunicationPacket UserGroupListReceived(string command, object obj, int messageid)
        {
            this.CurrentUserGroupList = (UserGroupList)obj;

            oWaitForUserGroupListSignalEvent.Set();

            return null;
        }



        /// <summary>
        /// The command is chosen from DatabaseID: 0 marks a group not yet stored, so DatabaseID 0
        /// sends ADDUSERGROUP while DatabaseID 42 sends UPDATEUSERGROUP. No reply is awaited or
        /// returned.
        /// </summary>
        public void UpdateAddUserGroup(UserGroup ug)
        {
            CDBCommunicationPacket packet;

            // add or update
            if (ug.DatabaseID == 0)
                packet = CreateResponseStringWithHeader(CDBBaseClass.ADDUSERGROUP, ug);
            else
                packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATEUSERGROUP, ug);

            SendData(packet);
        }

        /// <summary>
        /// Sends the whole group object as the delete request; the caller gets no confirmation.
        /// </summary>
        public void DeleteUserGroup(UserGroup ug)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.DELETEUSERGROUP, ug);
            SendData(packet);
        }
        #endregion




        #region Users
        /// <summary>
        /// Wraps one group ID in a new UserFilter; for example, groupid 7 gives a filter whose
        /// GroupIDs holds only 7. The query then goes through the GETUSERLIST_V2 overload.
        /// </summary>
        public UserList GetUserList(long groupid)
        {
            UserFilter oUserFilter = new UserFilter();
            oUserFilter.GroupIDs.Add(groupid);
            return GetUserList(oUserFilter);
        }


        /// <summary>
        /// Sends GETUSERLIST_V2 and waits up to 15 s for the USERLIST reply.
        /// </summary>
        public UserList GetUserList(UserFilter filter)
        {
            // Because ret starts as a new empty UserList, a failed SendData returns that empty
            // list, while a timeout returns null.
            UserList ret = new UserList();

            lock (oWaitForUserListSignalEvent)
            {
                oWaitForUserListSignalEvent.Reset();

                // A null filter is replaced with an empty UserFilter before being sent.
                if (filter == null)
                    filter = new UserFilter();

                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETUSERLIST_V2, filter, 100);

                if (SendData(packet))
                {
                    if (!oWaitForUserListSignalEvent.WaitOne(15000))
                        return null;

                    ret = this.CurrentUserList;
                    this.CurrentUserList = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Older query form: sends GETUSERLIST with a User object as the filter, or an empty User
        /// when none is given. It shares CurrentUserList and its event with the UserFilter
        /// overload, which is why both lock the same event object. As above, a failed send yields
        /// an empty list and a timeout yields null.
        /// </summary>
        public UserList GetUserList(User filter = null)
        {
            UserList ret = new UserList();

            lock (oWaitForUserListSignalEvent)
            {
                oWaitForUserListSignalEvent.Reset();

                if (filter == null)
                    filter = new User();

                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETUSERLIST, filter, 100);

                if (SendData(packet))
                {
                    if (!oWaitForUserListSignalEvent.WaitOne(15000))
                        return null;

                    ret = this.CurrentUserList;
                    this.CurrentUserList = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Handles USERLIST replies for both GetUserList overloads; the direct cast throws on any
        /// other body type.
        /// </summary>
        protected CDBCommunicationPacket UserListReceived(string command, object obj, int messageid)
        {
            this.CurrentUserList = (UserList)obj;

            oWaitForUserListSignalEvent.Set();

            return null;
        }

        /// <summary>
        /// DatabaseID 0 sends ADDUSER and any other value sends UPDATEUSER; the outcome is not
        /// reported back to the caller.
        /// </summary>
        public void UpdateAddUser(User user)
        {
            CDBCommunicationPacket packet;

            // This signifies an add or update
            if (user.DatabaseID == 0)
                packet = CreateResponseStringWithHeader(CDBBaseClass.ADDUSER, user);
            else
                packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATEUSER, user);

            SendData(packet);
        }

        /// <summary>
        /// Sends DELETEUSER with the full User object; no reply is awaited.
        /// </summary>
        public void DeleteUser(User user)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.DELETEUSER, user);
            SendData(packet);
        }
        #endregion


        #region Mass Updates
        /// <summary>
        /// Sends the user's group memberships in a single UPDATEUSERGROUPMEMBERSHIPFORUSER request
        /// instead of one call per group, without waiting for a reply.
        /// </summary>
        public void UpdateUserGroupMembershipForUser(UserGroupMembershipForUser ugmfu)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATEUSERGROUPMEMBERSHIPFORUSER, ugmfu);
            SendData(packet);
        }
        #endregion

        #region Sites
        /// <summary>
        /// Same add/update choice as for users: DatabaseID 0 becomes ADDSITE, any other ID
        /// UPDATESITE.
        /// </summary>
        public void UpdateAddSite(Site site)
        {
            CDBCommunicationPacket packet;

            // This signifies an add or update
            if (site.DatabaseID == 0)
                packet = CreateResponseStringWithHeader(CDBBaseClass.ADDSITE, site);
            else
                packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATESITE, site);

            SendData(packet);
        }

        public void DeleteSite(Site site)
        {


            // Fire-and-forget: whether the server removed the site is not returned.
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.DELETESITE, site);
            SendData(packet);
        }

        /// <summary>
        /// Queries with GETSITELIST_V2. A null filter is sent unchanged, unlike GetUserList, which
        /// substitutes an empty filter. Returns null on a failed send or after 15 s without a
        /// reply.
        /// </summary>
        public SiteList GetSiteList(SiteFilter filter = null)
        {
            SiteList ret = null;

            lock (oWaitForSiteListSignalEvent)
            {
                oWaitForSiteListSignalEvent.Reset();

                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETSITELIST_V2, filter, 100);

                if (SendData(packet))
                {
                    if (!oWaitForSiteListSignalEvent.WaitOne(15000))
                        return null;

                    ret = this.CurrentSiteList;
                    this.CurrentSiteList = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Stores the SITELIST reply and releases GetSiteList; a non-SiteList body throws on the
        /// cast.
        /// </summary>
        private CDBCommunicationPacket SiteListReceived(string command, object obj, int messageid)
        {
            this.CurrentSiteList = (SiteList)obj;

            oWaitForSiteListSignalEvent.Set();

            return null;
        }
        #endregion


        #region VOIDatabase
        /// <summary>
        /// DatabaseID 0 sends ADDVOIDATABASE; a stored database with a nonzero ID sends
        /// UPDATEVOIDATABASE.
        /// </summary>
        public void UpdateAddVOIDatabase(VOIDatabase db)
        {
            CDBCommunicationPacket packet;

            // This signifies an add or update
            if (db.DatabaseID == 0)
                packet = CreateResponseStringWithHeader(CDBBaseClass.ADDVOIDATABASE, db);
            else
                packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATEVOIDATABASE, db);

            SendData(packet);
        }

        public void DeleteVOIDatabase(VOIDatabase db)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.DELETEVOIDATABASE, db);
            SendData(packet);
        }

        /// <summary>
        /// Sends GETVOIDATABASELIST_V2 with dbfilter, without the extra numeric argument the user
        /// and site list queries pass. Waits up to 15 s and returns null on timeout or a failed
        /// send.
        /// </summary>
        public VOIDatabaseList GetVOIDatabaseList(VOIDatabaseFilter dbfilter)
        {
            VOIDatabaseList ret = null;

            oWaitForVOIDatabaseListSignalEvent.Reset();
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETVOIDATABASELIST_V2, dbfilter);

            if (SendData(packet))
            {
                if (!oWaitForVOIDatabaseListSignalEvent.WaitOne(15000))
                    return null;

                ret = this.CurrentVOIDatabaseList;
                this.CurrentVOIDatabaseList = null;
            }

            return ret;
        }

        /// <summary>
        /// Fills the VOI database slot from a VOIDATABASELIST reply and wakes GetVOIDatabaseList.
        /// </summary>
        private CDBCommunicationPacket VOIDatabaseListReceived(string command, object obj, int messageid)
        {
            this.CurrentVOIDatabaseList = (VOIDatabaseList)obj;

            oWaitForVOIDatabaseListSignalEvent.Set();

            return null;
        }
        #endregion

        #region VOI
        /// <summary>
        /// Sends the whole list in one UPDATEBULKVOI request; no per-item add/update choice is made
        /// here and no reply is awaited.
        /// </summary>
        public void UpdateBulkVOI(List<VOI> voi_list)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATEBULKVOI, voi_list);
            SendData(packet);
        }

        /// <summary>
        /// DatabaseID 0 sends ADDVOI, otherwise UPDATEVOI.
        /// </summary>
        public void UpdateAddVOI(VOI voi)
        {
            CDBCommunicationPacket packet;

            // This signifies an add or update
            if (voi.DatabaseID == 0)
                packet = CreateResponseStringWithHeader(CDBBaseClass.ADDVOI, voi);
            else
                packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATEVOI, voi);

            SendData(packet);
        }

        public void DeleteVOI(VOI voi)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.DELETEVOI, voi);
            SendData(packet);
        }

        /// <summary>
        /// Deletes several VOIs with a single DELETEVOIS request rather than one DELETEVOI per
        /// item.
        /// </summary>
        public void DeleteVOIs(List<VOI> voi)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.DELETEVOIS, voi);
            SendData(packet);
        }

        /// <summary>
        /// Returns the VOI list for the filter, or null after 15 s without a reply or when SendData
        /// fails.
        /// </summary>
        public VOIList GetVOIList(string SubType,
                                          VOIFilter filter = null)
        {
            VOIList ret = null;
            VOIFilter CurrentVOIFilter = null;
            if (filter != null)
            {
                CurrentVOIFilter = filter;
            }
            else
            {
                // Without a caller filter, a fresh VOIFilter with NumberPlate set to an empty
                // string is used.
                CurrentVOIFilter = new VOIFilter();
                CurrentVOIFilter.NumberPlate = "";
            }
            // A non-null SubType overwrites the filter's SubType. The caller's filter object
            // itself is sent, so the caller sees this change afterwards: GetVOIList("5", f) leaves
            // f.SubType equal to "5".
            if (SubType != null)
            {
                CurrentVOIFilter.SubType = SubType;
            }

            lock (oWaitForVOIListSignalEvent)
            {
                oWaitForVOIListSignalEvent.Reset();

                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETVOILIST, CurrentVOIFilter);

                if (SendData(packet))
                {
                    if (!oWaitForVOIListSignalEvent.WaitOne(15000))
                        return null;

                    ret = this.CurrentVOIList;
                    this.CurrentVOIList = null;
                }
            }

            return ret;
        }



        /// <summary>
        /// Stores the VOILIST reply with a direct cast and releases GetVOIList.
        /// </summary>
        private CDBCommunicationPacket VOIListReceived(string command, object obj, int messageid)
        {
            this.CurrentVOIList = (VOIList)obj;

            oWaitForVOIListSignalEvent.Set();

            return null;
        }
        #endregion

        #region VOIAutocomplete
        /// <summary>
        /// Requests autocomplete data for one VOI database and waits up to 15 s on the autocomplete
        /// event, returning null on timeout.
        /// </summary>
        public VOIAutoComplete GetVOIAutoComplete(string SubType)
        {
            VOIAutoComplete ret = null;

            // The request runs under the VOI list event's lock, so it does not run at the same
            // time as GetVOIList.
            lock (oWaitForVOIListSignalEvent)
            {
                oWaitForVOIAutoCompleteSignalEvent.Reset();
                // SubType is parsed as a 64-bit integer for VOIDatabaseID, so "17" asks about
                // database 17. A null or non-numeric string throws before anything is sent.
                var PackArgs = new VOIAutoComplete() { VOIDatabaseID = Int64.Parse(SubType) };
                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETVOIAUTOCOMPLETE, PackArgs);

                if (SendData(packet))
                {
                    if (!oWaitForVOIAutoCompleteSignalEvent.WaitOne(15000))
                        return null;

                    ret = this.CurrentVOIAutoComplete;
                    this.CurrentVOIAutoComplete = null;
                }
            }

            return ret;
        }



        /// <summary>
        /// Stores the VOIAUTOCOMPLETE reply and wakes GetVOIAutoComplete; a body of another type
        /// throws on the cast.
        /// </summary>
        private CDBCommunicationPacket VOIAutoCompleteCallback(string command, object obj, int messageid)
        {
            this.CurrentVOIAutoComplete = (VOIAutoComplete)obj;

            oWaitForVOIAutoCompleteSignalEvent.Set();

            return null;
        }
        #endregion

        #region VehicleSearch
        /// <summary>
        /// Waits only for the VEHICLESEARCHSUBMITTED acknowledgement. The matches arrive as
        /// separate VEHICLESEARCHLIST messages and are delivered through
        /// VehicleSearchResultReturned, so subscribe before calling or matches are dropped.
        /// </summary>
        public VehicleSearchSubmitted VehicleDetectionSearch(VehicleSearchParameters vsp)
        {
            VehicleSearchSubmitted results = null;

            lock (oWaitForVehicleSearchSubmittedSignalEvent)
            {
                oWaitForVehicleSearchSubmittedSignalEvent.Reset();

                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.VEHICLESEARCH, vsp);

                if (SendData(packet))
                {
                    // 30000 ms is 30 seconds, twice the wait used for the list queries; the method
                    // returns null if no acknowledgement comes.
                    if (!oWaitForVehicleSearchSubmittedSignalEvent.WaitOne(30000))
                        return null;

                    results = this.CurrentVehicleSearchSubmittedResults;
                    this.CurrentVehicleSearchSubmittedResults = null;
                }
            }

            return results;
        }

        /// <summary>
        /// Stores the submission acknowledgement and releases VehicleDetectionSearch.
        /// </summary>
        private CDBCommunicationPacket VehicleSearchSubmittedReceived(string command, object obj, int messageid)
        {
            this.CurrentVehicleSearchSubmittedResults = (VehicleSearchSubmitted)obj;

            oWaitForVehicleSearchSubmittedSignalEvent.Set();

            return null;
        }


        /// <summary>
        /// Called once per VEHICLESEARCHLIST message. A body that is not a VehicleSearchResult, or
        /// a missing subscriber, drops the message; subscribers run synchronously inside this
        /// callback.
        /// </summary>
        private CDBCommunicationPacket VehicleSearchResultReceived(string command, object obj, int messageid)
        {
            VehicleSearchResult vsr = obj as VehicleSearchResult;

            if (vsr != null && VehicleSearchResultReturned != null)
                VehicleSearchResultReturned(vsr);

            return null;
        }
        #endregion

        #region VehicleImageRequest



        /// <summary>
        /// Returns as soon as the request is sent; the image is delivered through
        /// VehicleImageReturned.
        /// </summary>
        public void VehicleImageRequest(VehicleDetectionImage vir)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.VEHICLEIMAGEREQUEST, vir);
            SendData(packet);
        }

        /// <summary>
        /// Drops the reply if it is not a VehicleDetectionImage or nobody is subscribed; otherwise
        /// subscribers run synchronously here.
        /// </summary>
        private CDBCommunicationPacket VehicleImageReceived(string command, object obj, int messageid)
        {
            VehicleDetectionImage vir = obj as VehicleDetectionImage;

            if (vir != null && VehicleImageReturned != null)
                VehicleImageReturned(vir);

            return null;
        }
        #endregion


        #region SearchableSites
        /// <summary>
        /// Sends GETSEARCHABLESITEDETAILS with no body object; the answer comes only through
        /// SearchableSitesReturned, so nothing is returned here.
        /// </summary>
        public void GetSearchableSites()
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETSEARCHABLESITEDETAILS, null);

            SendData(packet);
        }



        /// <summary>
        /// Raises SearchableSitesReturned for a SearchableSites body and ignores anything else.
        /// </summary>
        private CDBCommunicationPacket SearchableSitesReceived(string command, object obj, int messageid)
        {
            SearchableSites ss = obj as SearchableSites;

            if (ss != null && SearchableSitesReturned != null)
                SearchableSitesReturned(ss);

            return null;
        }
        #endregion

        /// <summary>
        /// Logs a STATUSMESSAGE reply at Info level as "Status:Message": status "OK" with message
        /// "Saved" logs "OK:Saved". Bodies of other types are ignored.
        /// </summary>
        private CDBCommunicationPacket StatusMessageCallback(string command, object obj, int messageid)
        {
            StatusMessage message = obj as StatusMessage;

            if (message != null)
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, String.Format("{0}:{1}", message.Status, message.Message));

            return null;
        }

        /// <summary>
        /// Sends an empty Site as the body of GETSERVERCONFIGURATION and blocks up to 15 s for the
        /// SERVERCONFIGURATION reply, returning null on timeout or a failed send.
        /// </summary>
        public ServerConfiguration GetServerConfiguration()
        {
            ServerConfiguration ret = null;

            lock (oWaitForServerConfigurationSignalEvent)
            {
                oWaitForServerConfigurationSignalEvent.Reset();

                Site p = new Site();

                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETSERVERCONFIGURATION, p, 100);

                if (SendData(packet))
                {
                    if (!oWaitForServerConfigurationSignalEvent.WaitOne(15000))
                        return null;

                    ret = this.CurrentServerConfiguration;
                    this.CurrentServerConfiguration = null;
                }
            }

            return ret;
        }


        /// <summary>
        /// Stores the SERVERCONFIGURATION reply and wakes GetServerConfiguration; the direct cast
        /// throws on other body types.
        /// </summary>
        private CDBCommunicationPacket ServerConfigurationCallback(string command, object obj, int messageid)
        {
            this.CurrentServerConfiguration = (ServerConfiguration)obj;

            oWaitForServerConfigurationSignalEvent.Set();

            return null;
        }

        /// <summary>
        /// Sends the whole configuration in one UPDATESERVERCONFIGURATION request; nothing confirms
        /// it was applied.
        /// </summary>
        public void UpdateServerConfiguration(ServerConfiguration config)
        {
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATESERVERCONFIGURATION, config);
            SendData(packet);
        }

        /// <summary>
        /// Stores the CAMERASTATISTICS reply for GetCameraStatistics and sets its event.
        /// </summary>
        private CDBCommunicationPacket CameraStatisticsReceived(string command, object obj, int messageid)
        {
            this.CurrentCameraStatistics = (CameraStatisticsForSitesResult)obj;

            oWaitForCameraStatisticsSignalEvent.Set();

            return null;
        }

        /// <summary>
        /// Blocks for the camera statistics the request describes and returns null if none arrive
        /// in time.
        /// </summary>
        public CameraStatisticsForSitesResult GetCameraStatistics(CameraStatisticsRequest csr)
        {
            CameraStatisticsForSitesResult ret = null;

            lock (oWaitForCameraStatisticsSignalEvent)
            {
                oWaitForCameraStatisticsSignalEvent.Reset();

                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETCAMERASTATISTICS, csr);

                if (SendData(packet))
                {
                    // 300000 ms is 5 minutes, far longer than the 15 s list queries; the calling
                    // thread stays blocked for that whole time if no reply comes.
                    if (!oWaitForCameraStatisticsSignalEvent.WaitOne(300000))
                        return null;

                    ret = this.CurrentCameraStatistics;
                    this.CurrentCameraStatistics = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Stores the reply in AuditObjects, the one result slot without the Current prefix, and
        /// releases GetAuditObjects.
        /// </summary>
        private CDBCommunicationPacket AuditObjectsReceived(string command, object obj, int messageid)
        {
            this.AuditObjects = (AuditObjectResults)obj;

            oWaitForAuditObjectsSignalEvent.Set();

            return null;
        }

        /// <summary>
        /// Sends the audit request and waits up to 30 s; returns null on timeout or a failed send.
        /// </summary>
        public AuditObjectResults GetAuditObjects(AuditObjectRequest aor)
        {
            AuditObjectResults ret = null;

            lock (oWaitForAuditObjectsSignalEvent)
            {
                oWaitForAuditObjectsSignalEvent.Reset();

                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETAUDITOBJECTS, aor);

                if (SendData(packet))
                {
                    if (!oWaitForAuditObjectsSignalEvent.WaitOne(30000))
                        return null;

                    ret = this.AuditObjects;
                    this.AuditObjects = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses as, so a body of another type leaves PasswordUpdateParameters null; the event is
        /// set either way.
        /// </summary>
        private CDBCommunicationPacket PasswordUpdateResult(string command, object obj, int messageid)
        {
            PasswordUpdateParameters = obj as GenericCommandParameters;
            oWaitForPasswordUpdateSignalEvent.Set();

            return null;
        }

        /// <summary>
        /// Returns true only when a reply arrives within 30 s and its status parameter lowercases
        /// to "success", so "Success" and "SUCCESS" both count. A timeout, a failed send or any
        /// other status gives false.
        /// </summary>
        public bool UpdatePassword(string password)
        {
            bool ret = false;
            lock (oWaitForPasswordUpdateSignalEvent)
            {
                oWaitForPasswordUpdateSignalEvent.Reset();
                GenericCommandParameters gcp = new GenericCommandParameters();
                // The new password travels as the "password" string parameter of the
                // CHANGEPASSWORD request.
                gcp.AddStringParameter("password", password);
                CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.CHANGEPASSWORD, gcp);
                if (SendData(packet))
                {
                    if (oWaitForPasswordUpdateSignalEvent.WaitOne(30000))
                    {
                        if (PasswordUpdateParameters.GetStringParameter("status").ToLower() == "success")
                            ret = true;
                    }
                    // Cleared after every sent request, including one that timed out.
                    PasswordUpdateParameters = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Raises DashboardResultReturned for a DashboardResults body; other bodies, or no
        /// subscriber, drop the reply.
        /// </summary>
        private CDBCommunicationPacket DashboardInfoResult(string command, object obj, int messageid)
        {
            DashboardResults result = obj as DashboardResults;

            if (result != null && DashboardResultReturned != null)
                DashboardResultReturned(result);

            return null;
        }

        /// <summary>
        /// A true result means only that GETDASHBOARDINFO was sent; the data itself comes through
        /// DashboardResultReturned.
        /// </summary>
        public bool RequestDashboardInfo()
        {
            bool ret = false;
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETDASHBOARDINFO, null);

            if (SendData(packet))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Opens a fresh TCP connection to the configured server and port and sends LoginDetails
        /// with the IsUserNameAvailable action and the given client GUID. The reply is read from
        /// the stream here rather than through the registered callbacks. Returns the LoginStatus
        /// Success flag, or false on connection failure, timeout or any logged exception.
        /// </summary>
        public bool CheckUsernameAvailability(string GUID)
        {
            try
            {
                // Assigns the shared ClientConnection field, replacing whatever connection it held
                // before.
                ClientConnection = new TcpClient(this.Config.ServerAddress, this.Config.Port);

                if (ClientConnection.Connected)
                {
                    // Add basic connection timeouts
                    ClientConnection.SendTimeout = 10000;//10 s
                    ClientConnection.ReceiveTimeout = 10000;//10 s
                                                            // username = user name
                                                            // token = user password
                    LoginDetails details = new LoginDetails() { Username = this.Config.Username, Token = this.Config.UserToken, Action = LoginDetails.LoginAction.IsUserNameAvailable, ClientGUID = GUID };
                    CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.LOGINDETAILS, details);
                    SendData(packet);
                    // The deadline is counted from after the send: the loop keeps polling until 10
                    // seconds past this moment.
                    DateTime timeout = DateTime.Now;
                    while (timeout.AddSeconds(10) > DateTime.Now)
                    {
                        // Deserialize is only attempted once at least one byte is buffered; if the
                        // rest of the packet is slow, the 10 s ReceiveTimeout bounds that read and
                        // its failure lands in the catch block.
                        if (ClientConnection.Client.Available > 0)
                        {
                            // The formatter resolves types during deserialization through the
                            // NetworkTypeBinder set as its Binder.
                            BinaryFormatter formatter = new BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };
                            NetworkStream oNs = ClientConnection.GetStream();

                            packet = formatter.Deserialize(oNs) as CDBCommunicationPacket;

                            if (packet != null)
                            {
                                string bodyobjectclassname;
                                object o;
                                int messageid;

                                // Packets whose body is not a LOGINSTATUS are skipped, and the
                                // loop keeps waiting until the deadline.
                                if (ExtractBodyObject(packet, out bodyobjectclassname, out o, out messageid) && bodyobjectclassname == CDBBaseClass.LOGINSTATUS)
                                {
                                    ClientConnection.Close();
                                    return (o as LoginStatus).Success;
                                }
                            }
                        }
                    }

                    // Reached when 10 s pass without a LOGINSTATUS packet.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Time out waiting for response");
                }
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to the server");
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error checking username: " + ex.Message, ex);
            }
            return false;
        }

        /// <summary>
        /// Uses the same private-connection exchange as CheckUsernameAvailability, but with the
        /// ResetPassword action and no client GUID. The out message carries the server's
        /// LoginStatus text, a fixed timeout or connection text, or the exception message. C#
        /// requires every path to assign it.
        /// </summary>
        public bool ResetPassword(out string message)
        {
            try
            {
                ClientConnection = new TcpClient(this.Config.ServerAddress, this.Config.Port);

                if (ClientConnection.Connected)
                {
                    // Add basic connection timeouts
                    ClientConnection.SendTimeout = 10000;//10 s
                    ClientConnection.ReceiveTimeout = 10000;//10 s
                                                            // username = user name
                                                            // token = user password
                    LoginDetails details = new LoginDetails() { Username = this.Config.Username, Token = this.Config.UserToken, Action = LoginDetails.LoginAction.ResetPassword };
                    CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.LOGINDETAILS, details);

                    SendData(packet);
                    DateTime timeout = DateTime.Now;
                    // Polls the socket for up to 10 s, skipping any packet that is not a
                    // LOGINSTATUS.
                    while (timeout.AddSeconds(10) > DateTime.Now)
                    {
                        if (ClientConnection.Client.Available > 0)
                        {
                            BinaryFormatter formatter = new BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };
                            NetworkStream oNs = ClientConnection.GetStream();

                            packet = formatter.Deserialize(oNs) as CDBCommunicationPacket;

                            if (packet != null)
                            {
                                string bodyobjectclassname;
                                object o;
                                int messageid;

                                if (ExtractBodyObject(packet, out bodyobjectclassname, out o, out messageid) && bodyobjectclassname == CDBBaseClass.LOGINSTATUS)
                                {
                                    ClientConnection.Close();
                                    LoginStatus ls = o as LoginStatus;
                                    // The server's explanation is passed to the caller whether the
                                    // reset succeeded or not.
                                    message = ls.Message;
                                    return ls.Success;
                                }
                            }
                        }
                    }
                    // Only the timeout case returns here; a failed connection falls through to the
                    // final return false with its own message.
                    message = "Time out waiting for response.";
                    return false;
                }
                else
                {
                    message = "Unable to connect to the server.";
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error resetting password: " + ex.Message, ex);
                message = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Registers the user over a private connection, sending no LoginDetails on it before the
        /// ADDUSER request. The reply awaited is a STATUSMESSAGE rather than a LOGINSTATUS. Success
        /// means the status equals StatusMessage.STATUS_OK, and the server's message text goes back
        /// through the out parameter.
        /// </summary>
        public bool RegisterNewUser(User user, out string message)
        {
            try
            {
                ClientConnection = new TcpClient(this.Config.ServerAddress, this.Config.Port);

                if (ClientConnection.Connected)
                {
                    // Add basic connection timeouts
                    ClientConnection.SendTimeout = 10000;//10 s
                    ClientConnection.ReceiveTimeout = 10000;//10 s
                    CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.ADDUSER, user);

                    SendData(packet);
                    DateTime timeout = DateTime.Now;
                    // Same 10 s polling loop as the login-detail exchanges above.
                    while (timeout.AddSeconds(10) > DateTime.Now)
                    {
                        if (ClientConnection.Client.Available > 0)
                        {
                            BinaryFormatter formatter = new BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };
                            NetworkStream oNs = ClientConnection.GetStream();

                            packet = formatter.Deserialize(oNs) as CDBCommunicationPacket;

                            if (packet != null)
                            {
                                string bodyobjectclassname;
                                object o;
                                int messageid;

                                // The STATUSMESSAGE is read here directly, so
                                // StatusMessageCallback does not log it.
                                if (ExtractBodyObject(packet, out bodyobjectclassname, out o, out messageid) && bodyobjectclassname == CDBBaseClass.STATUSMESSAGE)
                                {
                                    ClientConnection.Close();
                                    StatusMessage statusMessage = o as StatusMessage;
                                    message = statusMessage.Message;
                                    return statusMessage.Status == StatusMessage.STATUS_OK;
                                }
                            }
                        }
                    }
                    message = "Time out waiting for response.";
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Time out waiting for response");
                    return false;
                }
                else
                {
                    message = "Unable to connect to the server.";
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to the server");
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error checking username: " + ex.Message, ex);
                // On an exception the caller receives the exception message, and the error is also
                // logged.
                message = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Sends the report request and blocks up to 240000 ms, which is 4 minutes, for the
        /// REPORTRESPONSE reply. Returns null on timeout or a failed send.
        /// </summary>
        public ReportResponse RunReport(ReportRequest request)
        {
            ReportResponse response = null;

            oWaitForReportResponseSignalEvent.Reset();

            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.REPORTREQUEST, request);

            if (SendData(packet))
            {
                if (!oWaitForReportResponseSignalEvent.WaitOne(240000))
                    return null;

                response = this.CurrentReportResponse;
                this.CurrentReportResponse = null;
            }

            return response;
        }

        /// <summary>
        /// Uses as, so a reply body of another type is stored as null and RunReport returns null
        /// even though the event fired.
        /// </summary>
        private CDBCommunicationPacket ReportResponseReceived(string command, object obj, int messageid)
        {
            CurrentReportResponse = obj as ReportResponse;

            oWaitForReportResponseSignalEvent.Set();

            return null;
        }

        #region Configuration
        /// <summary>
        /// Stores the reply to a data server configuration read. Reads and updates use separate
        /// slots and events, so one reply never ends a wait for the other.
        /// </summary>
        protected CDBCommunicationPacket GetServerConfigurationResponseCallback(string command, object obj, int messageid)
        {
            this.CurrentGetDataServerConfig = (DataServerConfiguration)obj;

            oWaitForGetDataServerConfigurationSignalEvent.Set();

            return null;
        }

        /// <summary>
        /// Stores the reply to a data server configuration update and wakes
        /// UpdateDataServerConfiguration; the direct cast throws on other body types.
        /// </summary>
        protected CDBCommunicationPacket UpdateServerConfigurationResponseCallback(string command, object obj, int messageid)
        {
            this.CurrentUpdateDataServerConfig = (DataServerConfiguration)obj;

            oWaitForUpdateDataServerConfigurationSignalEvent.Set();

            return null;
        }

        /// <summary>
        /// Sends cnf itself as the request body and returns the configuration the server sends
        /// back, or null after 15 s without one.
        /// </summary>
        public DataServerConfiguration GetDataServerConfiguration(DataServerConfiguration cnf)
        {
            DataServerConfiguration ret = null;



            oWaitForGetDataServerConfigurationSignalEvent.Reset();
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETDATASERVERCONFIGURATIONREQUEST, cnf);

            if (SendData(packet))
            {
                if (!oWaitForGetDataServerConfigurationSignalEvent.WaitOne(15000))
                    return null;

                ret = this.CurrentGetDataServerConfig;
                this.CurrentGetDataServerConfig = null;
            }


            return ret;
        }

        /// <summary>
        /// Sends cnf as the new data server configuration and returns the DataServerConfiguration
        /// carried by the update response, or null on timeout or a failed send.
        /// </summary>
        public DataServerConfiguration UpdateDataServerConfiguration(DataServerConfiguration cnf)
        {
            DataServerConfiguration ret = null;
            oWaitForUpdateDataServerConfigurationSignalEvent.Reset();
            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.UPDATEDATASERVERCONFIGURATIONREQUEST, cnf);

            if (SendData(packet))
            {
                if (!oWaitForUpdateDataServerConfigurationSignalEvent.WaitOne(15000))
                    return null;

                ret = this.CurrentUpdateDataServerConfig;
                this.CurrentUpdateDataServerConfig = null;
            }


            return ret;
        }


        /// <summary>
        /// Fills the data store list slot from a DATASTORELIST reply; a body of another type throws
        /// on the cast.
        /// </summary>
        protected CDBCommunicationPacket GetDataStoreListResponseCallback(string command, object obj, int messageid)
        {
            this.CurrentGetDataSourceList = (DataStoreList)obj;

            oWaitForGetDataSourceListSignalEvent.Set();

            return null;
        }

        /// <summary>
        /// Sends GETDATASTORELIST with no body and waits up to 15 s; returns null when no list
        /// arrives in time or the send fails.
        /// </summary>
        public DataStoreList GetDataStoreList()
        {
            DataStoreList ret = null;

            oWaitForGetDataSourceListSignalEvent.Reset();

            CDBCommunicationPacket packet = CreateResponseStringWithHeader(CDBBaseClass.GETDATASTORELIST, null);

            if (SendData(packet))
            {
                if (!oWaitForGetDataSourceListSignalEvent.WaitOne(15000))
                    return null;

                ret = this.CurrentGetDataSourceList;
                this.CurrentGetDataSourceList = null;
            }

            return ret;
        }
        #endregion
    }
}
