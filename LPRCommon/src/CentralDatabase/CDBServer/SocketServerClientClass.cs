/*
 * Serves one client's TCP connection to the central database server, where the client is either a
 * person's desktop client that logs in with a username or a site that logs in with a token. The
 * constructor maps command strings to handler methods in the inherited CommandHandlers list and
 * starts a thread running ClientProcessing. That loop reads binary-serialized
 * CDBCommunicationPacket objects, passes each to the inherited ProcessPacket, sends any reply
 * through SendData, and sends a heartbeat every ten seconds. Slow work such as plate lookups, bulk
 * VOI writes, image and configuration requests and reports runs on separate threads that push
 * their answers with SendData later. Blocking request/reply exchanges with a site pair a lock, a
 * ManualResetEvent and a result field, and the matching response handler sets the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using System.Runtime.InteropServices;
using ObvoBex.WebClient.Types;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.Utility.SystemTools;
using LPRCommon.CentralDatabase.SiteManagement;
using System.Net.Mail;

namespace LPRCommon.CentralDatabase.CDBServer
{
	/// <summary>
	/// A single instance holds all state for one connection: the socket, the session and the
	/// logged-in user or site. Handlers share that state with the receive thread and with any
	/// worker threads they start.
	/// </summary>
	public class SocketServerClientClass : CDBBaseClass
	{

		/// <summary>
		/// The lock, the event and the result slot work as a set for GetVehicleDetectionImage. The
		/// lock allows one outstanding image request at a time. VehicleImageResultCallback fills
		/// the slot and sets the event to wake the waiting caller.
		/// </summary>
		protected object WaitForVehicleDetectionImageSignalEventLockObject;
		protected ManualResetEvent oWaitForVehicleDetectionImageSignalEvent;
		protected VehicleDetectionImage CurrentVehicleDetectionImage;

		// Admin methods for Central DB Server
		protected object WaitForGetDataServerConfigurationSignalEventLockObject;
		/// <summary>
		/// Same pattern as the image trio above, used by GetDataServerConfiguration and filled by
		/// GetServerConfigurationResponseCallback.
		/// </summary>
		protected ManualResetEvent oWaitForGetDataServerConfigurationSignalEvent;
        protected LPRCommon.CentralDatabase.Types.DataServerConfiguration CurrentGetDataServerConfig;

        /// <summary>
        /// Same pattern again, used by UpdateDataServerConfiguration and filled by
        /// UpdateServerConfigurationResponseCallback.
        /// </summary>
        protected object WaitForUpdateDataServerConfigurationSignalEventLockObject;
		protected ManualResetEvent oWaitForUpdateDataServerConfigurationSignalEvent;
        protected LPRCommon.CentralDatabase.Types.DataServerConfiguration CurrentUpdateDataServerConfig;

        /// <summary>
        /// Set to null by Shutdown, by SendData after a failed write, and by the receive loop's
        /// error path. Code that reads it checks for null first.
        /// </summary>
        TcpClient ClientSocket;

		/// <summary>
		/// This lock is taken only in ConnectedStatus, around the null checks and the socket poll.
		/// </summary>
		protected object ClientSocketLockObject;

		/// <summary>
		/// Runs ClientProcessing. LoginCallback appends the user's or site's name to the thread
		/// name, which makes sessions easy to tell apart in thread listings.
		/// </summary>
		protected TrackedThread MainThread;
		/// <summary>
		/// Stops the ClientProcessing loop. It is set by Shutdown, by the login timeout, by a
		/// receive error and when the connection is found to be down.
		/// </summary>
		protected bool bQuit;

		protected CentralDatabaseServerClass CDBServer;
		protected ObjectDatabaseBaseClass Database;

		/// <summary>
		/// Stays null until a username login succeeds. HasPermission treats a non-null value as
		/// "logged in" for every command except plate queries.
		/// </summary>
		protected User AuthenticatedUser;
		/// <summary>
		/// Set only by a successful token login, so it is non-null only on site connections. Plate
		/// queries and status updates depend on it.
		/// </summary>
		protected SiteManagement.ActiveSiteClass ConnectedSite;
		/// <summary>
		/// Created in the constructor and never replaced, so members reach it without a null check.
		/// Its UserID and SiteToken tell which kind of login, if any, has happened.
		/// </summary>
		protected LPRCommon.CentralDatabase.Database.SessionDetails CurrentSession;

		/// <summary>
		/// Counts plate queries whose worker threads are still running. It is changed only through
		/// Interlocked so that concurrent workers do not lose updates.
		/// </summary>
		protected long PendingPlateQueries;

        public DateTime ConnectTime { get; protected set; }
        public String IPAddress { get; protected set; }
        /// <summary>
        /// Returns 0 when there is no session object. The constructor always creates one, so in
        /// practice this returns the id passed to the constructor.
        /// </summary>
        public long SessionID
        {
            get
            {
                if (this.CurrentSession != null)
                    return this.CurrentSession.SessionID;
                return 0;
            }
        }
        /// <summary>
        /// Refreshed on each pass of ClientProcessing from ConnectedStatus, and forced to false
        /// when the loop ends.
        /// </summary>
        public bool IsConnected { get; set; }

        public delegate void ConnectionClosedlHandler(SocketServerClientClass client);
		/// <summary>
		/// Raised when the loop decides the connection is finished, so the owning server can drop
		/// this client.
		/// </summary>
		public event ConnectionClosedlHandler ClientConnectionClosed;

        /// <summary>
        /// The key that LoginCallback gives StringEncryptionClass to decrypt the password a client
        /// sends.
        /// </summary>
        public static String PasswordEncryptionKey = "<password-encryption-key>";

        // Store timers
        protected DateTime LastHeartBeatRequestTime = DateTime.MinValue;
		/// <summary>
		/// Starts at the construction time, so a new connection has 30 seconds before
		/// ConnectedStatus requires traffic. A heartbeat response or any received packet moves it
		/// forward.
		/// </summary>
		protected DateTime LastHeartBeatResponseTime = DateTime.Now;

        // Number plate query callback
        public delegate PlateQueryResult CheckNumberPlateHandler(PlateQuery query);
        /// <summary>
        /// Performs the actual plate lookup for PlateQueryCallback. If it has several subscribers,
        /// the invocation returns the last one's result, as multicast delegates do. With no
        /// subscriber, plate queries are refused.
        /// </summary>
        public event CheckNumberPlateHandler CheckNumberPlate;


        /// <summary>
        /// Sets up the event and lock objects, the session and the handler table before starting
        /// the receive thread. The thread must start last because ClientProcessing uses every one
        /// of these fields.
        /// </summary>
        public SocketServerClientClass(TcpClient client, CentralDatabaseServerClass server, Int64 sessionid)
		{
			// All events start unsignaled. Each blocking request method calls Reset before it
			// sends, so a stale signal cannot satisfy a new request.
			oWaitForVehicleDetectionImageSignalEvent = new ManualResetEvent(false);
			oWaitForGetDataServerConfigurationSignalEvent = new ManualResetEvent(false);
			oWaitForUpdateDataServerConfigurationSignalEvent = new ManualResetEvent(false);

            this.WaitForVehicleDetectionImageSignalEventLockObject = new object();
            this.WaitForGetDataServerConfigurationSignalEventLockObject = new object();
            this.WaitForUpdateDataServerConfigurationSignalEventLockObject = new object();

            // The session id comes from the server. UserID and SiteToken stay unset until
            // LoginCallback fills them.
            CurrentSession = new SessionDetails();
			CurrentSession.SessionID = sessionid;
			AuthenticatedUser = null;

			this.CDBServer = server;
			// Kept as a shortcut. Several methods instead reach the same object through
			// CDBServer.Database.
			this.Database = this.CDBServer.Database;

			ConnectedSite = null;
			PendingPlateQueries = 0;
			// Initialise the command callbacks
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(PLATEQUERY, PlateQueryCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(LOGINDETAILS, LoginCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETUSERLIST, GetUserListCallback));
            // The V2 command variants share a handler with the original command. Each handler
            // reads the payload with "as" casts, so both payload shapes are accepted.
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETUSERLIST_V2, GetUserListCallback));
            // Adding and updating go through one handler. The handler tells them apart by the
            // payload itself, for example OwnerID -1 or DatabaseID 0.
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(ADDUSER, UpdateUserCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEUSER, UpdateUserCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(DELETEUSER, DeleteUserCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEUSERGROUPMEMBERSHIPFORUSER, UpdateUserGroupMembershipForUserCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETUSERGROUPLIST, GetUserGroupListCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(ADDUSERGROUP, UpdateUserGroupCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEUSERGROUP, UpdateUserGroupCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(DELETEUSERGROUP, DeleteUserGroupCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETSITELIST, GetSiteListCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETSITELIST_V2, GetSiteListCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(ADDSITE, UpdateSiteCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATESITE, UpdateSiteCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(DELETESITE, DeleteSiteCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETVOIDATABASELIST, GetVOIDatabaseListCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETVOIDATABASELIST_V2, GetVOIDatabaseListCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(ADDVOIDATABASE, UpdateVOIDatabaseCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEVOIDATABASE, UpdateVOIDatabaseCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(DELETEVOIDATABASE, DeleteVOIDatabaseCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETVOILIST, GetVOIListCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(ADDVOI, UpdateVOICallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEVOI, UpdateVOICallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEBULKVOI, UpdateBulkVOICallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(DELETEVOI, DeleteVOICallback));
			// DELETEVOIS carries a List of VOI and DELETEVOI carries a single VOI.
			// DeleteVOICallback accepts both.
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(DELETEVOIS, DeleteVOICallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETSEARCHABLESITEDETAILS, GetSearchAbleSitesCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(VEHICLESEARCH, VehicleSearchCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(VEHICLEIMAGEREQUEST, VehicleImageRequestCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(VEHICLEIMAGERESULT, VehicleImageResultCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(STATUSMESSAGE, StatusMessageCallback));

			// The first pair serves this server's own configuration. The four
			// DATASERVERCONFIGURATION commands relay a site's data server configuration between a
			// user client and the site.
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETSERVERCONFIGURATION, GetServerConfigurationCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATESERVERCONFIGURATION, UpdateServerConfigurationCallback));
			// The request and response commands are handled on whichever connection receives them.
			// A user connection receives the request, and the site's connection receives the
			// response that wakes the blocked caller.
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETDATASERVERCONFIGURATIONREQUEST, GetServerConfigurationRequestCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETDATASERVERCONFIGURATIONRESPONSE, GetServerConfigurationResponseCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEDATASERVERCONFIGURATIONREQUEST, UpdateServerConfigurationRequestCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEDATASERVERCONFIGURATIONRESPONSE, UpdateServerConfigurationResponseCallback));

			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETVOIAUTOCOMPLETE, GetVOIAutoCompleteCallback));

            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETCAMERASTATISTICS, GetCameraStatisticsCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETAUDITOBJECTS, GetAuditObjectsCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(CHANGEPASSWORD, ChangePasswordCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETDASHBOARDINFO, GetDashBoardInformationCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(HEARTBEATRESPONSE, HeartBeatResponseCallback));
            this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATESITESTATUS, UpdateSiteStatusCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(REPORTREQUEST, ReportRequestCallback));

			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETDATASTORELIST, GetDataStoreListCallback));

			// Both the request and the response command go to one handler. The handler acts only
			// when this connection belongs to a site.
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(VOIDETECTIONVERIFICATIONREQUEST, VOIDetectionVerificationCallback));
			this.CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(VOIDETECTIONVERIFICATIONRESPONSE, VOIDetectionVerificationCallback));

            // Store the time at which the connecton was established
            this.ConnectTime = DateTime.Now;
            // Kept as the placeholder if the remote endpoint cannot be read or is not an IP
            // endpoint.
            this.IPAddress = "<unknown>";
            try
            {
                // Reading RemoteEndPoint can throw if the socket is already closed. The catch logs
                // the failure and keeps the placeholder, so construction does not fail.
                IPEndPoint remoteEnd = client.Client.RemoteEndPoint as IPEndPoint;
                if (remoteEnd != null)
                {
                    this.IPAddress = remoteEnd.Address.ToString();
                }
            }
            catch(Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get remote IP number:" + e.Message, e);
            }

			ClientSocketLockObject = new Object();
            ClientSocket = client;
			// These timeouts apply to synchronous socket reads and writes, including the blocking
			// Deserialize in ClientProcessing. A read that stalls 10000 ms throws, and the loop's
			// catch then closes the connection.
			ClientSocket.ReceiveTimeout = 10000;
			ClientSocket.SendTimeout = 10000;
			bQuit = false;
			// The lambda runs ClientProcessing on a TrackedThread named after the session id, so
			// each connection has its own receive thread.
			MainThread = new TrackedThread(new ThreadStart(() => { ClientProcessing(); }));
			MainThread.Name = "Client Session:" + sessionid.ToString();
			MainThread.Start();
		}

		/// <summary>
		/// Deletes the VOI database named by the payload's DatabaseID. The check uses
		/// EditListDetails on the VOIDatabase object the client sent.
		/// </summary>
		private CDBCommunicationPacket DeleteVOIDatabaseCallback(string command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "DeleteVOIDatabaseCallback");
			VOIDatabase voidb = (VOIDatabase)obj;

			CDBCommunicationPacket retval = null;

			// A denial returns a STATUSMESSAGE right away and skips the delete.
			if (!CDBServer.HasPermission(AuthenticatedUser, voidb, VOIDatabase.PermissionsEnum.EditListDetails))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			// The type name is passed so that the delete targets rows of the VOIDatabase type.
			if (this.Database.DeleteFromObjectTable(CurrentSession, voidb.DatabaseID, voidb.GetType().ToString()))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to delete VOI database.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			return retval;
		}

		/// <summary>
		/// Creates or updates a VOI database and then refreshes the in-memory state that depends on
		/// it.
		/// </summary>
		private CDBCommunicationPacket UpdateVOIDatabaseCallback(string command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateVOIDatabaseCallback");
			VOIDatabase voidb = (VOIDatabase)obj;

			CDBCommunicationPacket retval = null;

			// OwnerID -1 marks a new database. The requester becomes its owner, and the
			// server-level CreateVOIDatabase permission is needed instead of a permission on the
			// object.
			if (voidb.OwnerID == -1)
			{
				voidb.OwnerID = AuthenticatedUser.DatabaseID;
				if (!CDBServer.HasPermission(AuthenticatedUser, CDBServer.Configuration, ServerConfiguration.PermissionsEnum.CreateVOIDatabase))
				{
					StatusMessage msg = new StatusMessage();
					msg.Status = StatusMessage.STATUS_ERROR;
					msg.Message = "Permission denied.";
					return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
				}
			}
			else
			{
				if (!CDBServer.HasPermission(AuthenticatedUser, voidb, VOIDatabase.PermissionsEnum.EditListDetails))
				{
					StatusMessage msg = new StatusMessage();
					msg.Status = StatusMessage.STATUS_ERROR;
					msg.Message = "Permission denied.";
					return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
				}
			}

			// A non-null result from StoreObject counts as success.
			if (this.Database.StoreObject(CurrentSession, voidb) != null)
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
				// Sites using this database are checked first, and then the database's cached
				// contents are reloaded. Both happen only after a successful store, so a failed
				// store leaves the cached state unchanged.
				CDBServer.ActiveSitesManager.CheckSitesUsingVOIDatabase(voidb);
                CDBServer.VOIDatamanager.ReloadDatabase(voidb.DatabaseID);
            }
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to update VOID database.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			return retval;
		}

		/// <summary>
		/// Returns VOI databases in one of two modes. If the payload names exactly one site GUID,
		/// it returns every database valid for that site. Otherwise it returns the databases the
		/// user can view or edit, each annotated with the user's permissions on it.
		/// </summary>
		private CDBCommunicationPacket GetVOIDatabaseListCallback(string command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetVOIDatabaseListCallback");
			// The payload may be a VOIDatabase or a VOIDatabaseFilter. The "as" casts leave
			// whichever does not match as null.
			VOIDatabase voidb = obj as VOIDatabase;
			VOIDatabaseFilter voidbFilter = obj as VOIDatabaseFilter;

			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			VOIDatabaseList DatabaseList = new VOIDatabaseList();

			List<VOIDatabase> VOIDatabases = Database.GetAllObjects<VOIDatabase>(CurrentSession);
			DatabaseList.DatabaseList = new List<VOIDatabase>();

			// The user's group ids are gathered once, up front, for the per-database permission
			// strings built in the loop.
			List<long> memberGroups = GetGroupIDForAllGroupsToWhichTheUserBelongs();

			String databaseSiteGuid= null;

			if (voidb != null)
			{
				// Any count other than one is logged and ignored, which leaves databaseSiteGuid
				// null and selects permission mode. With the GUIDs ["S1"], the list holds every
				// database whose ValidSiteGUIDs contains "S1".
				if (voidb.ValidSiteGUIDs.Count == 1)
				{
					databaseSiteGuid= voidb.ValidSiteGUIDs[0];
				}
				else
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in GetVOIDatabaseListCallback, multiple SiteGUIDS not allowed in filter.");
				}
			}
			// If both casts matched, the filter object's single GUID would override the one from
			// the VOIDatabase branch above.
			if (voidbFilter != null)
			{
				if (voidbFilter.ValidSiteGUIDs.Count == 1)
				{
					databaseSiteGuid = voidbFilter.ValidSiteGUIDs[0];
				}
				else
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in GetVOIDatabaseListCallback, multiple SiteGUIDS not allowed in filter.");
				}
			}

			foreach(VOIDatabase vdb in VOIDatabases)
			{
				// Site mode adds matches without checking the user's permissions and without
				// setting RequestingUserPermissions.
				if (databaseSiteGuid != null)
				{
					String guidFilter = databaseSiteGuid;
					// A database matches when the filter GUID appears anywhere in its list.
					if (vdb.ValidSiteGUIDs.IndexOf(guidFilter) != -1)
					{
						DatabaseList.DatabaseList.Add(vdb);
					}
				}
				else
				{
					// A database is listed when the user has ViewList or EditVOI on it.
					if (CDBServer.HasPermission(AuthenticatedUser, vdb, VOIDatabase.PermissionsEnum.ViewList)
					|| CDBServer.HasPermission(AuthenticatedUser, vdb, VOIDatabase.PermissionsEnum.EditVOI))
					{
						// An owner, the configured super admin id or a super administrator gets
						// every permission string. Other users get only the permissions granted to
						// their groups.
						if (IsOwner(vdb))
                        {
                            vdb.RequestingUserPermissions = vdb.GetAllPermissionsAsString();
                        }
                        else
                        {
                            vdb.RequestingUserPermissions = vdb.GetGroupsPermissionsAsString(memberGroups);
                        }
                        DatabaseList.DatabaseList.Add(vdb);
					}
				}
			}

			return CreateResponseStringWithHeader(CDBBaseClass.VOIDATABASELIST, DatabaseList);
		}

		/// <summary>
		/// Deletes one or more VOIs. Each VOI's SubType is parsed as the id of the VOI database it
		/// belongs to, and EditVOI on that database is required.
		/// </summary>
		private CDBCommunicationPacket DeleteVOICallback(string command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "DeleteVOICallback");

			// A single VOI payload is wrapped in a one-item list so that one loop serves both
			// commands.
			List<VOI> voiList = obj as List<VOI>;
			if (voiList == null)
			{
				voiList = new List<VOI>();
				VOI voi = (VOI)obj;
				voiList.Add(voi);
			}

			CDBCommunicationPacket retval = null;
			Int64 voidbID = -1;

            foreach (VOI voi in voiList)
            {
				// When SubType is not a number, the method returns an error at once. VOIs earlier
				// in the list have already been deleted by then.
				if (!Int64.TryParse(voi.SubType, out voidbID))
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_ERROR;
                    msg.Message = "Unable to determine to which VOI List the VOI belongs.";
                    return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }

                // The database is loaded fresh from storage, so the permission check uses the
                // stored permissions.
                VOIDatabase voidb = this.Database.GetObject<VOIDatabase>(CurrentSession, voidbID);
                if (voidb == null)
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_ERROR;
                    msg.Message = "Unable to retrieve VOI List from the server.";
                    return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }

                // On a denial the method returns immediately, in the same way as the two checks
                // above.
                if (!CDBServer.HasPermission(AuthenticatedUser, voidb, VOIDatabase.PermissionsEnum.EditVOI))
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_ERROR;
                    msg.Message = "Permission denied.";
                    return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }

                // The VOI database id is passed as an extra argument to scope the delete. A
                // failure records an error reply but lets the loop go on with the remaining VOIs.
                if (!this.Database.DeleteFromObjectTable(CurrentSession, voi.DatabaseID, voi.GetType().ToString(), voidb.DatabaseID.ToString()))
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_ERROR;
                    msg.Message = "Unable to delete VOI database.";
                    retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }
            }

            // The OK reply and the reload happen only when no delete failed.
            if (retval == null)
            {
                StatusMessage msg = new StatusMessage();
                msg.Status = StatusMessage.STATUS_OK;
                retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                // voidbID holds the id parsed from the last VOI processed, so one reload covers
                // the whole list only when all the VOIs share a database.
                CDBServer.VOIDatamanager.ReloadDatabase(voidbID);
            }
            return retval;
		}

        /// <summary>
        /// Stores a list of VOIs on a worker thread and replies at once with an OK "started"
        /// status. A second STATUSMESSAGE with the final outcome follows through SendData when the
        /// worker finishes, so the client gets two status replies for one command.
        /// </summary>
        private CDBCommunicationPacket UpdateBulkVOICallback(string command, Object obj, int messageid)
        {
            MicroStopwatch msw = new MicroStopwatch();
            MicroStopwatch msw1 = new MicroStopwatch();
            msw.Start();

            // Timing checkpoints go to the console rather than to GlobalErrorHandler.
            System.Console.WriteLine("Begin UpdateBulkVOICallback: " + msw.ElapsedMilliseconds.ToString());

            List<VOI> voi_list = (List<VOI>)obj;

            // An empty list returns null, so the client gets no reply at all.
            if (voi_list.Count == 0)
            {
                return null;
            }

            // The target database is taken from the first VOI's SubType. The permission check
            // below covers only that database.
            VOIDatabase voidb = this.Database.GetObject<VOIDatabase>(CurrentSession, Int64.Parse(voi_list[0].SubType));
            System.Console.WriteLine("UpdateBulkVOICallback 1: " + msw.ElapsedMilliseconds.ToString());

            // The EditVOI check runs on the calling thread, before any worker starts, so a denial
            // returns without storing anything.
            if (!CDBServer.HasPermission(AuthenticatedUser, voidb, VOIDatabase.PermissionsEnum.EditVOI))
            {
                StatusMessage msg = new StatusMessage();
                msg.Status = StatusMessage.STATUS_ERROR;
                msg.Message = "Permission denied.";
                return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
            }

            CDBCommunicationPacket retval = null;
            Boolean bSuccess = true;
            String Message = "";

            // Everything inside this lambda runs after the method has returned. It reports only
            // through SendData.
            new TrackedThread(new ThreadStart(() =>
            {
                // One local database connection is reused for every lookup and store in the batch.
                ObjectDatabaceConnection conn = this.Database.GetLocalDatabaseConnection();

                foreach (VOI voi in voi_list)
                {
                    // A VOI with no VehicleGUID is new, so it gets a fresh GUID and is stored as a
                    // new record.
                    if (voi.VehicleGUID == null || voi.VehicleGUID.Length == 0)
                    {
                        voi.VehicleGUID = Guid.NewGuid().ToString();
                    }
                    else if (voi.DatabaseID == 0)
                    {
                        // A VOI that has a GUID but DatabaseID 0 is matched by GUID against the
                        // existing VOIs in the same list, so the store updates that record instead
                        // of adding a duplicate. The whole list is fetched again for each such
                        // VOI.
                        List<VOI> vl = this.Database.GetAllObjects<VOI>(CurrentSession, voi.SubType, conn);

                        foreach (VOI cvoi in vl)
                        {
                            if (cvoi.VehicleGUID == voi.VehicleGUID)
                            {
                                voi.DatabaseID = cvoi.DatabaseID;
                                break;
                            }
                        }

                    }
                    // msw1 times each store separately, while msw measures the whole call.
                    msw1.Restart();
                    // A failure does not stop the batch. Each failed plate adds a line to Message,
                    // and the final reply lists every failure.
                    if (this.Database.StoreObject(CurrentSession, voi, conn) == null)
                    {
                        bSuccess = false;
                        Message += "Unable to update VOI: " + voi.NumberPlate + System.Environment.NewLine;
                    }

                    System.Console.WriteLine("Store Object: " + msw1.ElapsedMilliseconds.ToString());
                }
                // The database is reloaded once after the whole batch, whatever the outcome,
                // rather than once per VOI.
                CDBServer.VOIDatamanager.ReloadDatabase(voidb.DatabaseID);

                if (bSuccess)
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_OK;
                    retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }
                else
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_ERROR;
                    msg.Message = "Error updating bulk VOI:" + System.Environment.NewLine + Message;
                    retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }

                System.Console.WriteLine("UpdateBulkVOICallback 4: " + msw.ElapsedMilliseconds.ToString());
                // Sends the final outcome on this connection from the worker thread.
                SendData(retval);
            }
            ))
            { Name = "Update Bulk VOI" }.Start();

            // This "started" reply is what the method returns, so the client receives it before
            // the worker's final result.
            StatusMessage sm = new StatusMessage();
            sm.Status = StatusMessage.STATUS_OK;
            sm.Message = "Bulk updateing of VOI has started.";

            retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, sm, 0);
            return retval;
        }

		/// <summary>
		/// Creates or updates a single VOI in the VOI database whose id is in its SubType. It needs
		/// EditVOI on that database and reloads it after a successful store.
		/// </summary>
		private CDBCommunicationPacket UpdateVOICallback(string command, Object obj, int messageid)
		{
            MicroStopwatch msw = new MicroStopwatch();
            msw.Start();

            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Begin UpdateVOICallback");
            VOI voi = (VOI)obj;

			CDBCommunicationPacket retval = null;
			// Int64.Parse throws when SubType is not numeric, and nothing in this method catches
			// it.
			VOIDatabase voidb = this.Database.GetObject<VOIDatabase>(CurrentSession, Int64.Parse(voi.SubType));

            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateVOICallback : " + msw.ElapsedMilliseconds.ToString());
            if (!CDBServer.HasPermission(AuthenticatedUser, voidb, VOIDatabase.PermissionsEnum.EditVOI))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateVOICallback : " + msw.ElapsedMilliseconds.ToString());
            // A missing or empty VehicleGUID means a new VOI, which gets a fresh GUID.
            if (voi.VehicleGUID == null || voi.VehicleGUID.Length == 0)
			{
				voi.VehicleGUID = Guid.NewGuid().ToString();
			}
			else if (voi.DatabaseID == 0)
			{
				// A VOI with a GUID but no DatabaseID is matched by GUID against the VOIs already
				// in the list, so the store updates that record instead of inserting a duplicate.
				// If no GUID matches, DatabaseID stays 0.
				List<VOI> voiList = this.Database.GetAllObjects<VOI>(CurrentSession, voi.SubType);

				foreach(VOI cvoi in voiList)
				{
					if (cvoi.VehicleGUID == voi.VehicleGUID)
					{
						voi.DatabaseID = cvoi.DatabaseID;
						break;
					}
				}

			}
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateVOICallback : " + msw.ElapsedMilliseconds.ToString());
            // A non-null result from StoreObject counts as success.
            if (this.Database.StoreObject(CurrentSession, voi) != null)
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
				// The reload runs only after a successful store.
				CDBServer.VOIDatamanager.ReloadDatabase(voidb.DatabaseID);
			}
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to update VOI.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "End UpdateVOICallback : " + msw.ElapsedMilliseconds.ToString());
			return retval;
		}

		/// <summary>
		/// Returns VOIs, optionally narrowed by a VOI filter. Without a filter, every VOI returned
		/// for a null list token is sent back unchanged.
		/// </summary>
		private CDBCommunicationPacket GetVOIListCallback(string command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetVOIListCallback");

			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			CDBCommunicationPacket retval = null;

			try
			{
				// A non-empty SubType on the filter picks one VOI database. Otherwise the token
				// stays null.
				String siteToken = null;
				VOI voiFilter = obj as VOI;

				if (voiFilter != null && voiFilter.SubType.Length > 0)
				{
					siteToken = voiFilter.SubType;
				}

				// Any exception from here on, including a regex timeout, is caught below and
				// reported as an error status.
				List<VOI> voiList = this.Database.GetAllObjects<VOI>(CurrentSession, siteToken);

				VOIList returnList = new VOIList();
				// Criteria combine with AND: a VOI must pass every criterion the filter sets.
				if (voiFilter != null)
				{
					foreach(VOI voi in voiList)
					{
						{
							Boolean bMatch = true;
							// The plate filter is a case-insensitive regular expression with "$"
							// appended, so it must match at the end of the plate but may start
							// anywhere. Filter "AB1" matches "XAB1" but not "AB12". Each match has
							// a one-second timeout.
							if (voiFilter.NumberPlate != null && voiFilter.NumberPlate.Length > 0
								&& !System.Text.RegularExpressions.Regex.Match(voi.NumberPlate, voiFilter.NumberPlate + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)).Success)
							{
								bMatch = false;
							}
							// This test runs whenever VehicleFeatures is non-null. An empty string
							// gives the pattern "$", which matches every value.
							if (voiFilter.VehicleFeatures != null
								&& !System.Text.RegularExpressions.Regex.Match(voi.VehicleFeatures, voiFilter.VehicleFeatures + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)).Success)
							{
								bMatch = false;
							}

							// The VOI must carry every level in the filter. Filter levels [1,3]
							// match a VOI with [1,2,3] but not one with [1,2].
							if (voiFilter.Levels.Count > 0)
							{
								foreach (int l in voiFilter.Levels)
								{
									if (!voi.Levels.Exists(delegate (int t) { return t == l; }))
									{
										bMatch = false;
									}
								}
							}

							if (bMatch)
							{
								returnList.VehicleList.Add(voi);
							}
						}
					}
				}
				else
				{
					// With no filter, the fetched list is returned as it is.
					returnList.VehicleList = voiList;
				}
				retval = CreateResponseStringWithHeader(CDBBaseClass.VOILIST, returnList);
			}
			catch(Exception e)
			{
				// HasPermission passed for this non-plate command, so AuthenticatedUser is
				// non-null here and can be dereferenced.
				String userinfo = "User:" + AuthenticatedUser.UserName;
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to retrieve VOI list:" + e.Message, e, userinfo);
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Error retrieving list:" + e.Message;
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			return retval;
		}

		/// <summary>
		/// Deletes a user group. The caller must be logged in and hold the server-level
		/// EditUserGroups permission.
		/// </summary>
		private CDBCommunicationPacket DeleteUserGroupCallback(string command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			UserGroup ug = (UserGroup)obj;
			CDBCommunicationPacket retval = null;

			if (!CDBServer.HasPermission(AuthenticatedUser, CDBServer.Configuration, ServerConfiguration.PermissionsEnum.EditUserGroups))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			// The delete is keyed by the group's DatabaseID and type name. The result picks an OK
			// or an error reply.
			if (this.Database.DeleteFromObjectTable(CurrentSession, ug.DatabaseID, ug.GetType().ToString()))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to delete user group.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			return retval;
		}

		/// <summary>
		/// Creates or updates a user group. It needs a logged-in user with server-level
		/// EditUserGroups.
		/// </summary>
		private CDBCommunicationPacket UpdateUserGroupCallback(string command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			UserGroup ug = (UserGroup)obj;
			CDBCommunicationPacket retval = null;

			if (!CDBServer.HasPermission(AuthenticatedUser, CDBServer.Configuration, ServerConfiguration.PermissionsEnum.EditUserGroups))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			// A non-null result from StoreObject counts as success.
			if (this.Database.StoreObject(CurrentSession, ug) != null)
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to update user group.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			return retval;
		}

		/// <summary>
		/// Lists user groups. With an "include" filter it returns the groups whose members contain
		/// the filter's UserID. With no filter it returns all groups, each annotated with the
		/// requester's permissions.
		/// </summary>
		private CDBCommunicationPacket GetUserGroupListCallback(string command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			// The caller's group ids are computed even when a filter is present, although only the
			// unfiltered branch uses them.
			UserGroupFilter ugfilter = obj as UserGroupFilter;

			List<long> memberGroups = GetGroupIDForAllGroupsToWhichTheUserBelongs();

			List<UserGroup> groups = this.Database.GetAllObjects<UserGroup>(CurrentSession); 

			UserGroupList ugl = new UserGroupList();

			foreach(UserGroup ug in groups)
			{
				if (ugfilter != null)
				{
					// Only the exact string "include" is handled. A filter with any other command
					// gives an empty list.
					if (ugfilter.FilterCommand == "include")
					{
						if (ug.MemberIDs.Exists(delegate(long uid) { return uid == ugfilter.UserID; }))
						{
							ugl.UserGroups.Add(ug);
						}
					}
				}
				else
				{
					// Owners, the configured super admin id and super administrators get every
					// permission string. Other users get only those granted to their groups.
					if (IsOwner(ug))
					{
						ug.RequestingUserPermissions = ug.GetAllPermissionsAsString();
					}
					else
					{
						ug.RequestingUserPermissions = ug.GetGroupsPermissionsAsString(memberGroups);
					}
					ugl.UserGroups.Add(ug);
				}
			}
			return CreateResponseStringWithHeader(CDBBaseClass.USERGROUPLIST, ugl);
		}

		/// <summary>
		/// Deletes a user. It needs a logged-in user with server-level EditUsers.
		/// </summary>
		private CDBCommunicationPacket DeleteUserCallback(string command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
            User user = (User)obj;
			CDBCommunicationPacket retval = null;

			if (!CDBServer.HasPermission(AuthenticatedUser, CDBServer.Configuration, ServerConfiguration.PermissionsEnum.EditUsers))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			// The delete is keyed by the user's DatabaseID and type name.
			if (this.Database.DeleteFromObjectTable(CurrentSession, user.DatabaseID, user.GetType().ToString()))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to delete user.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			return retval;
		}

		/// <summary>
		/// Either registers a new user or updates an existing one. The branch depends on whether
		/// the payload has an empty password and DatabaseID 0.
		/// </summary>
		private CDBCommunicationPacket UpdateUserCallback(string command, Object obj, int messageid)
		{
			User usr = (User)obj;
			CDBCommunicationPacket retval = null;

            // This registration branch runs without any permission check. It generates the
            // password, stores the user and emails the password to the user's address.
            if (usr.Password == "" && usr.DatabaseID == 0)
            {
                // Membership.GeneratePassword(10, 0) returns a 10-character password with no
                // required minimum of non-alphanumeric characters.
                usr.Password = System.Web.Security.Membership.GeneratePassword(10, 0);
                if (this.Database.StoreObject(CurrentSession, usr) != null)
                {
                    // The generated password is placed in the HTML email body, which is the only
                    // way it reaches the new user.
                    String body = @"
<html>
<body>
Dear LPR Vault User<br/>
<br/>
Welcome to the LPR Vault, you may now login with the username you entered and the password below. Please change your password once you have logged in. 
Please also update you personal details.<br/>
<br/>
Your new password is: <b>" + usr.Password + @"</b><br/>
<br/>
If you did not register with the LPR Vault , please inform abuse@support-desk.example of this event.<br/>
<br/>
Regards<br/>
LPR Vault Team<br/>
</body>
</html>
";
                    // If the store succeeded but the email failed, the user still exists and the
                    // reply says so.
                    if (SendEmail(usr.Email, "LPR Vault Registration", body))
                    {
                        StatusMessage msg = new StatusMessage();
                        msg.Status = StatusMessage.STATUS_OK;
                        retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                    }
                    else
                    {
                        StatusMessage msg = new StatusMessage();
                        msg.Status = StatusMessage.STATUS_ERROR;
                        msg.Message = "User created but email not sent.";
                        retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                    }
                }
                else
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_ERROR;
                    msg.Message = "Unable to create user.";
                    retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }
            } else {
                // An update needs a logged-in user who either holds server-level EditUsers or is
                // editing their own record, where the DatabaseIDs are equal.
                Boolean bHasPermission = false;
                if (HasPermission(command))
                {
                    if (CDBServer.HasPermission(AuthenticatedUser, CDBServer.Configuration, ServerConfiguration.PermissionsEnum.EditUsers))
                    {
                        bHasPermission = true;
                    }
                    if (AuthenticatedUser.DatabaseID == usr.DatabaseID)
                    {
                        bHasPermission = true;
                    }
                }

                if (!bHasPermission)
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_ERROR;
                    msg.Message = "Permission denied.";
                    return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }

                // The update stores the whole User object as the client sent it.
                if (this.Database.StoreObject(CurrentSession, usr) != null)
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_OK;
                    retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }
                else
                {
                    StatusMessage msg = new StatusMessage();
                    msg.Status = StatusMessage.STATUS_ERROR;
                    msg.Message = "Unable to update user.";
                    retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
                }
            }

			return retval;
		}

		/// <summary>
		/// Lists users and hides covert users unless the requester is a super administrator. A
		/// UserFilter selects users who match any of its criteria.
		/// </summary>
		private CDBCommunicationPacket GetUserListCallback(string command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			List<long> groupmemberIDs = new List<long>();

			UserList userList = new UserList();

			// A null UserFilter skips straight to the else branch at the bottom and returns every
			// visible user.
			UserFilter uf = obj as UserFilter;
			if (uf != null)
			{
				List<User> Users = this.Database.GetAllObjects<User>(CurrentSession);

				userList.Users = new List<User>();

                // A filter with no group ids and no text fields falls to the else branch and
                // returns every visible user.
                if (uf.GroupIDs.Count > 0 || uf.UserName != null || uf.FirstName != null || uf.Surname != null || uf.Email != null || uf.Organisation != null) { 
				    List<UserGroup> usergroups = this.Database.GetAllObjects<UserGroup>(CurrentSession);
				
				    // Collects, without duplicates, the member ids of every group the filter
				    // names. Groups 1 {10,11} and 2 {11,12} give [10,11,12].
				    foreach (UserGroup ug in usergroups)
				    {
					    if (uf.GroupIDs.Contains(ug.DatabaseID))
					    {
						    foreach(long uID in ug.MemberIDs)
						    {
							    if (!groupmemberIDs.Contains(uID))
							    {
								    groupmemberIDs.Add(uID);
							    }
						    }
					    }
				    }
				    // Criteria combine with OR: a user is added if any one of them matches.
				    foreach (User u in Users)
				    {
                            if (u.Covert == false || AuthenticatedUser.IsSuperAdministrator == true)
                            {
                                Boolean add = false;
                                if (groupmemberIDs.Contains(u.DatabaseID))
                                {
                                    add = true;
                                }

                                // Text criteria are case-insensitive substring tests. FirstName
                                // filter "an" matches "Dan" and "ANNA".
                                if (uf.UserName != null && u.UserName.ToLower().Contains(uf.UserName.ToLower()))
                                {
                                    add = true;
                                }
                                if (uf.FirstName != null && u.FirstName.ToLower().Contains(uf.FirstName.ToLower()))
                                {
                                    add = true;
                                }
                                if (uf.Surname != null && u.Surname.ToLower().Contains(uf.Surname.ToLower()))
                                {
                                    add = true;
                                }
                                if (uf.Email != null && u.Email.ToLower().Contains(uf.Email.ToLower()))
                                {
                                    add = true;
                                }
                                if (uf.Organisation != null && u.Organisation.ToLower().Contains(uf.Organisation.ToLower()))
                                {
                                    add = true;
                                }

                                if (add)
                                {
                                    userList.Users.Add(u);
                                }
                            }
				    }
                } else {
                    // The visibility rule is the same as in the loop above: non-covert users, or
                    // all users for a super administrator.
                    userList.Users = Users.Where(u => u.Covert == false || AuthenticatedUser.IsSuperAdministrator == true).ToList();
                }
			}
			else
			{
				userList.Users = this.Database.GetAllObjects<User>(CurrentSession).Where(u => u.Covert == false || AuthenticatedUser.IsSuperAdministrator == true).ToList();
			}

			return CreateResponseStringWithHeader(CDBBaseClass.USERLIST, userList);
		}

		/// <summary>
		/// Makes a user's group memberships equal to the list of group ids in the payload. It adds
		/// the user to requested groups and removes the user from groups that are not listed.
		/// </summary>
		private CDBCommunicationPacket UpdateUserGroupMembershipForUserCallback(string command, Object obj, int messageid)
		{
			StatusMessage returnmsg = new StatusMessage();
			returnmsg.Status = StatusMessage.STATUS_OK;
			returnmsg.Message = "No Error";
		

			if (!HasPermission(command))
			{
				returnmsg.Status = StatusMessage.STATUS_ERROR;
				returnmsg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, returnmsg, 0);
			}

			if (!CDBServer.HasPermission(AuthenticatedUser, CDBServer.Configuration, ServerConfiguration.PermissionsEnum.EditUserGroups))
			{
				returnmsg.Status = StatusMessage.STATUS_ERROR;
				returnmsg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, returnmsg, 0);
			}

			// A payload of the wrong type leaves the OK message unchanged until the else branch
			// below turns it into an error.
			UserGroupMembershipForUser ugmu = obj as UserGroupMembershipForUser;
			if (ugmu != null)
			{
				// The user is looked up so that the membership changes use the stored DatabaseID.
				User user = this.Database.GetObject<User>(CurrentSession, ugmu.UserID);

				if (user != null)
				{
					List<UserGroup> groups = this.Database.GetAllObjects<UserGroup>(CurrentSession);

					foreach (UserGroup ug in groups)
					{
						// i is the user's position in the group's members, or -1 if absent. j is
						// the group's position in the requested list, or -1 if not requested.
						int i = ug.MemberIDs.FindIndex(delegate(long a) { return a == user.DatabaseID; });
						int j = ugmu.GroupIDs.FindIndex(delegate(long a) { return a == ug.DatabaseID; });

						// Only a mismatch triggers a store. A user in groups 1 and 2 who requests
						// [2,3] is removed from 1, added to 3 and left alone in 2.
						if (i != -1 && j == -1)
						{
							// need to remove user from user group
							ug.MemberIDs.RemoveAt(i);
							this.Database.StoreObject(CurrentSession, ug);
						}
						else if (i == -1 && j != -1)
						{
							// need to add user to group
							ug.MemberIDs.Add(user.DatabaseID);
							this.Database.StoreObject(CurrentSession, ug);
						}
					}
				}
				else
				{
					returnmsg.Status = StatusMessage.STATUS_ERROR;
					returnmsg.Message = "User not found.";
				}
			}
			else
			{
				returnmsg.Status = StatusMessage.STATUS_ERROR;
				returnmsg.Message = "Incorrect object format passed to method.";
			}
			// Results of the individual StoreObject calls are not checked, so the reply is OK
			// whenever the user was found.
			return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, returnmsg, 0);
		}

		/// <summary>
		/// Deletes a site. It needs a logged-in user with Edit permission on the site object sent
		/// by the client.
		/// </summary>
		private CDBCommunicationPacket DeleteSiteCallback(string command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			Site site = (Site)obj;
			CDBCommunicationPacket retval = null;

			if (!CDBServer.HasPermission(AuthenticatedUser, site, Site.PermissionsEnum.Edit))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			if (this.Database.DeleteFromObjectTable(CurrentSession, site.DatabaseID, site.GetType().ToString()))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);

				// The active sites are rebuilt only after a successful delete.
				this.CDBServer.ActiveSitesManager.CreateActiveSites();
			}
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to delete site.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			return retval;
		}

		/// <summary>
		/// Creates or updates a site and reloads it into the active-site manager after a successful
		/// store.
		/// </summary>
		private CDBCommunicationPacket UpdateSiteCallback(string command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			Site site = (Site)obj;
			CDBCommunicationPacket retval = null;

			// OwnerID -1 marks a new site. The requester becomes its owner, and server-level
			// CreateSite is needed instead of Edit on the site.
			if ( site.OwnerID == -1)
			{
				site.OwnerID = AuthenticatedUser.DatabaseID;
				if (!CDBServer.HasPermission(AuthenticatedUser, CDBServer.Configuration, ServerConfiguration.PermissionsEnum.CreateSite))
				{
					StatusMessage msg = new StatusMessage();
					msg.Status = StatusMessage.STATUS_ERROR;
					msg.Message = "Permission denied.";
					return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
				}
			}
			else
			{
				if (!CDBServer.HasPermission(AuthenticatedUser, site, Site.PermissionsEnum.Edit))
				{
					StatusMessage msg = new StatusMessage();
					msg.Status = StatusMessage.STATUS_ERROR;
					msg.Message = "Permission denied.";
					return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
				}
			}

			if (this.Database.StoreObject(CurrentSession, site) != null)
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
				// The site is reloaded by GUID, so the running site state picks up the stored
				// changes.
				this.CDBServer.ActiveSitesManager.ReloadSite(site.GUID);
			}
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to update site.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}
			
			return retval;
		}

		/// <summary>
		/// Lists sites. A site is included if the optional filter selects it or if the user has
		/// Edit, ViewDetails, EditCameras or EditVOIDatabase on it. A filter can therefore add
		/// sites the user cannot otherwise see but never removes ones the user can.
		/// </summary>
		private CDBCommunicationPacket GetSiteListCallback(string command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			// The payload may be a Site or a SiteFilter, and each has its own include rules.
			Site siteFilter = obj as Site;

			SiteFilter siteFilter2 = obj as SiteFilter;

			List<long> memberGroups = GetGroupIDForAllGroupsToWhichTheUserBelongs();

			SiteList siteList = new SiteList();
			
			// All sites are fetched without passing the session.
			List<Site> Sites = this.Database.GetAllObjects<Site>();
			siteList.Sites = new List<Site>();
			foreach(Site s in Sites)
			{
				bool include = false;
				if (siteFilter != null)
				{
					// With a Site filter, a site qualifies when it contains the filter's single
					// VOI database GUID. Any other count of GUIDs selects nothing.
					if (siteFilter.FilterCommand.ToLower() == "include")
					{
						if (siteFilter.VOIDatabaseGuids.Count == 1)
						{
							if (s.VOIDatabaseGuids.IndexOf(siteFilter.VOIDatabaseGuids[0]) != -1)
							{
								include = true;
							}
						}
					}
				}
				else if (siteFilter2 != null)
				{
					if (siteFilter2.FilterCommand.ToLower() == "include")
					{
						// check if any of the filter VoiDatabaseGuids >are contained< in the site VoiDatabaseGUIDS
						if (siteFilter2.VOIDatabaseGuids != null && siteFilter2.VOIDatabaseGuids.Count == 1)
						{
							if (s.VOIDatabaseGuids.IndexOf(siteFilter2.VOIDatabaseGuids[0]) != -1)
							{
								include = true;
							}
						}

						// check if any of the filter group guids match any of the permission groups
						if (siteFilter2.GroupDBID > 0)
						{
							// A site qualifies when its permission map has a non-empty entry for
							// the filter's group id.
							foreach (KeyValuePair<Int64, List<long>> ei in s.Permissions)
							{
								if (ei.Key == siteFilter2.GroupDBID && ei.Value.Count > 0)
								{
									include = true;
								}
							}
						}

						// check if any of the filter users have any of the permissions on the site

						if (siteFilter2.UserPermissions != null)
						{
							// A site qualifies when any listed user id holds the paired permission
							// on it.
							foreach (KeyValuePair<long, Site.PermissionsEnum> perm in siteFilter2.UserPermissions)
							{
								if (CDBServer.HasPermission(perm.Key, s, perm.Value))
								{
									include = true;
								}
							}
						}
					}
				}

				// Permission-based inclusion runs for every site, whatever the filter result.
				if (CDBServer.HasPermission(AuthenticatedUser, s, Site.PermissionsEnum.Edit)
				   || CDBServer.HasPermission(AuthenticatedUser, s, Site.PermissionsEnum.ViewDetails)
				   || CDBServer.HasPermission(AuthenticatedUser, s, Site.PermissionsEnum.EditCameras)
				   || CDBServer.HasPermission(AuthenticatedUser, s, Site.PermissionsEnum.EditVOIDatabase))
				{
					// RequestingUserPermissions is set only for sites included through the user's
					// own permissions. Sites included only by the filter keep whatever value they
					// had.
					if (IsOwner(s))
					{
						s.RequestingUserPermissions = s.GetAllPermissionsAsString();
					}
					else
					{
						s.RequestingUserPermissions = s.GetGroupsPermissionsAsString(memberGroups);
					}
					include = true;
				}

				if (include)
				{
					siteList.Sites.Add(s);
				}
			}

			return CreateResponseStringWithHeader(CDBBaseClass.SITELIST, siteList);
		}

		/// <summary>
		/// Logs a status message sent by the client, together with the user, site token and IP
		/// known for this session.
		/// </summary>
		private CDBCommunicationPacket StatusMessageCallback(string command, Object obj, int messageid)
		{
			StatusMessage msg = obj as StatusMessage;
			if (msg != null)
			{
                String t = "";

                if (AuthenticatedUser != null)
                {
                    t += "User:" + AuthenticatedUser.UserName + "\n";
                }
                if (CurrentSession != null)
                {
                    t += "Site token:" + CurrentSession.SiteToken + "\n";
                    t += "User ID:" + CurrentSession.UserID.ToString() + "\n";
                    t += "IP:" + CurrentSession.UserIP + "\n";
                }

				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Status Message from Client:" + msg.Status + ":" + msg.Message, null, t);
			}
			// Returns null, so no reply is sent.
			return null;
		}

		/// <summary>
		/// Gives a coarse per-command check. A plate query needs a site token in the session, and
		/// every other command needs a logged-in user. Checks on individual objects are done
		/// separately through CDBServer.HasPermission.
		/// </summary>
		protected Boolean HasPermission(String command)
		{
			if (command == PLATEQUERY)
			{
				return (CurrentSession.SiteToken != null);
			}
			else
			{
				return (AuthenticatedUser != null);
			}
		}

		/// <summary>
		/// Stops this connection from outside. It sets the quit flag, closes the socket so a
		/// blocking read ends, and then waits for the receive thread.
		/// </summary>
		public void Shutdown()
		{
			bQuit = true;
            String t = "";
            if (CurrentSession != null)
            {
                t += "Site token:" + CurrentSession.SiteToken + "\n";
                t += "User ID:" + CurrentSession.UserID.ToString() + "\n";
                t += "IP:" + CurrentSession.UserIP + "\n";
            }
			GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Shutdown Client:" + CurrentSession.SessionID.ToString(), null, t);
			// Closing the socket makes a pending Deserialize on the receive thread fail, which
			// lets the loop see bQuit.
			if (ClientSocket != null)
			{
				ClientSocket.Close();
				ClientSocket = null;
			}
			// The thread gets 2000 ms to leave its loop before it is aborted.
			if( !MainThread.Join( 2000 ) )
			{
				MainThread.Abort();
			}
		}
		/// <summary>
		/// Decides whether the connection is still alive. A heartbeat or other packet must have
		/// arrived within the last 30 seconds, and the socket must not report a closed peer. Any
		/// exception counts as disconnected.
		/// </summary>
		protected bool ConnectedStatus()
		{
			try
			{
				// The lock keeps the null checks and the poll together while another thread might
				// be clearing ClientSocket.
				lock (this.ClientSocketLockObject)
				{
					if (ClientSocket == null)
						return false;

					if (ClientSocket.Client == null)
						return false;

					// If the last response arrived at time t, the check holds until t+30s. At
					// t+31s control falls through to the "heart beat lost" log and false.
					if ((this.LastHeartBeatResponseTime.AddSeconds(30) > DateTime.Now))
					{
						// Poll with a 1-microsecond wait returning readable while Available is 0
						// means the peer has closed its side, so this returns false only in that
						// case.
						return !((ClientSocket.Client.Poll(1, SelectMode.SelectRead) && (ClientSocket.Client.Available == 0)));
                    }
                }

                // Reached only when the 30-second heartbeat window has expired.
                String t = "Site:" + CurrentSession.SiteToken + System.Environment.NewLine;
                t += "User:" + CurrentSession.UserID.ToString() + System.Environment.NewLine;

                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Connection close because heart beat lost.", null, t);

				return false;
			}
			catch (Exception) 
			{
				// Any failure while checking the socket is treated as a lost connection.
				return false;
			}
		}

		/// <summary>
		/// Main receive loop for the connection. Each pass checks liveness, applies the 20-second
		/// login deadline, reads and dispatches at most one packet, and sends a heartbeat when one
		/// is due. It exits when bQuit is set.
		/// </summary>
		protected void ClientProcessing()
		{
			// Set once when the loop starts. The login deadline below is measured from this
			// moment.
			DateTime LastConnectionAttempt = DateTime.Now;

			while (!bQuit)
			{
				// The public IsConnected flag follows each liveness check.
				IsConnected = ConnectedStatus();

                if (IsConnected)
				{
					// A connection still without a user id and with an empty site token 20 seconds
					// after the loop started is closed and reported through
					// ClientConnectionClosed.
					if ((LastConnectionAttempt.AddSeconds(20) < DateTime.Now) && (CurrentSession.UserID == 0) && (CurrentSession.SiteToken == ""))
					{
						String t = "Remote connection: " + ClientSocket.Client.RemoteEndPoint.ToString();
						if (ClientSocket != null)
						{
							ClientSocket.Close();							
						}
						// Listeners are told before bQuit is set and the timeout is logged.
						this.ClientConnectionClosed?.Invoke(this);
						bQuit = true;
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Timeout waiting for login, client connection close: Session ID:" + CurrentSession.SessionID.ToString(), null, t);
                        this.IsConnected = false;
					}
					else
					{

                        CDBCommunicationPacket msg = null;

                        try
						{

							// Deserialize is attempted only when bytes are already waiting, so an
							// idle pass never blocks in it.
							if (ClientSocket != null && ClientSocket.Available > 0)
							{
								// Object serialiser
								if (ClientSocket.GetStream() != null)
								{
									// The NetworkTypeBinder is assigned as the formatter's Binder,
									// which the formatter consults to resolve each type named in
									// the stream.
									System.Runtime.Serialization.Formatters.Binary.BinaryFormatter recBinFor = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };
									System.IO.Stream recStream = ClientSocket.GetStream();
									try
									{
										// One Deserialize call reads one whole packet from the
										// stream. A result that is not a CDBCommunicationPacket
										// becomes null and is treated as no message.
										msg = recBinFor.Deserialize(recStream) as CDBCommunicationPacket;
									}
									catch (Exception e)
									{
										String t = "Site:" + CurrentSession.SiteToken + System.Environment.NewLine;
										t += "User:" + CurrentSession.UserID.ToString() + System.Environment.NewLine;
										GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ClientProcessing: Error deserializing object: " + e.Message, e, t);
										// A packet that cannot be read closes the socket. The next
										// ConnectedStatus check then sees the closed peer and ends
										// the session.
										ClientSocket.Close();
									}
								}
                                else
                                {
									String t = "Site:" + CurrentSession.SiteToken + System.Environment.NewLine;
									t += "User:" + CurrentSession.UserID.ToString() + System.Environment.NewLine;
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ClientProcessing: Stream is null, closing connection.", null, t);
									ClientSocket.Close();
                                }
							}

							// Every received packet, not only a heartbeat response, counts as
							// proof of life.
							if( msg != null )
							{
								String t = "Site:" + CurrentSession.SiteToken + System.Environment.NewLine;
								t += "User:" + CurrentSession.UserID.ToString() + System.Environment.NewLine;
								GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "ClientProcessing: Received message '" + msg.Command + "'", null, t);

                                CDBCommunicationPacket Response = null;
                                // ProcessPacket is inherited, and the registered handlers return
                                // the reply or null.
                                Response = ProcessPacket(msg);
                                if (Response != null)
                                {
                                    SendData(Response);
                                }

                                // Refreshing the time here keeps an active client from being
                                // dropped even if its heartbeat responses are late.
                                LastHeartBeatResponseTime = DateTime.Now;
							}
                            else
                            {
								// The 5 ms sleep keeps an idle loop from spinning at full speed.
								System.Threading.Thread.Sleep(5);
                            }

							// LastHeartBeatRequestTime starts at MinValue, so the first heartbeat
							// goes out on the first pass, and later ones follow about every 10
							// seconds.
							if (this.LastHeartBeatRequestTime.AddSeconds(10) < DateTime.Now)
							{
								String t = "Site:" + CurrentSession.SiteToken + System.Environment.NewLine;
								t += "User:" + CurrentSession.UserID.ToString() + System.Environment.NewLine;
								msg = CreateResponseStringWithHeader(HEARTBEAT, null, 0);
								SendData(msg);
								LastHeartBeatRequestTime = DateTime.Now;
								GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "ClientProcessing: Sending heartbeat message.", null, t);
							}
						}
						catch (Exception e)
						{
							String t = "";
							if (CurrentSession.SiteToken != null)
							{
								t += CurrentSession.SiteToken;
							}
							if (CurrentSession.Username != null)
							{
								t += CurrentSession.Username;
							}
							t += ":" + e.Message;
							String DetailedMessage = null;
                            DetailedMessage = "IP Address:" + this.IPAddress;
							GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to receive data from client" + t, e, DetailedMessage);
							// A receive or send failure ends the loop and drops the socket.
							bQuit = true;
							if (ClientSocket != null)
							{
								ClientSocket.Close();
								ClientSocket = null;
							}
							GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Connection to client closed.");
						}
					}
				}
				else
				{
					// Disconnected path: the close is recorded as a ConnectionClosed audit entry.
					if (ClientSocket != null)
					{
						ClientSocket.Close();
					}
					AuditNetworkAction naa = new AuditNetworkAction(CurrentSession);
					naa.Action = AuditBase.AuditActionEnum.ConnectionClosed;
					naa.UserID = CurrentSession.UserID;
					this.CDBServer.Database.RecordAuditDetails(0, "", naa);
					// Only user sessions, with UserID > 0, are registered with ActiveUsersManager,
					// so only they are removed here.
					if (CurrentSession.UserID > 0)
					{
						this.CDBServer.ActiveUsersManager.RemoveSession(CurrentSession.SessionID);

					}
					// Listeners are told before the loop ends.
					ClientConnectionClosed?.Invoke(this);
					bQuit = true;
				}
			}
            // Whichever path ended the loop, the public flag reads false afterwards.
            this.IsConnected = false;
		}

		/// <summary>
		/// Serializes a packet and writes it to the client. It returns true only when the write
		/// completed within 60 seconds. A timeout or exception closes the socket and sets it to
		/// null, and every path other than a completed write returns false.
		/// </summary>
		public Boolean SendData(CDBCommunicationPacket msg)
		{
            // The snapshot is taken only when the socket is both present and connected, and the
            // write is skipped when it stays null.
            TcpClient ldClientSocket = null;
            if (ClientSocket != null && ClientSocket.Connected)
            {
               ldClientSocket = ClientSocket;
            }

			Boolean bDisconnect = false;

			try
			{
				if (this.CurrentSession != null)
				{
					String t = "Site:" + CurrentSession.SiteToken + System.Environment.NewLine;
					t += "User:" + CurrentSession.UserID.ToString() + System.Environment.NewLine;
					GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "Sending message '" + msg.Command + "'", null, t);
				}
				// Object serialiser when sending
				if (ldClientSocket != null)
				{
					// The stream is read from the ClientSocket field.
					NetworkStream sendStream = ClientSocket.GetStream();
					if (sendStream != null)
					{
						// The packet is serialized into memory first, so the number of bytes to
						// write is known before the write starts.
						System.IO.MemoryStream ms = new System.IO.MemoryStream();
						System.Runtime.Serialization.Formatters.Binary.BinaryFormatter sendBinFor = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();


						// No binder is needed when sending, because a binder takes part only in
						// deserialization.
						sendBinFor.Serialize(ms, msg);
						if (ms.Length > 0)
						{
							if (sendStream.CanWrite)
							{
								// GetBuffer can be larger than the data written, so ms.Length
								// limits the write to the serialized bytes. The write is started
								// asynchronously and waited on for up to 60000 ms.
								if (sendStream.BeginWrite(ms.GetBuffer(), 0, (Int32)ms.Length, null, null).AsyncWaitHandle.WaitOne(60000))
								{
									// Data sent, we can return here
									return true;
								}
								else
								{
									// Timeout, will fall through to disconnect
									bDisconnect = true;
									GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Time out writing data to socket.");
								}
							}
							else
							{
								GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unable to write data to socket, can't write to network stream");
							}
						}
					}
					else
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unable to write data to socket, network stream is null.");

					}
				}
			}
			catch (Exception e)
			{
				// Unable to send data
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send data to client: " + CurrentSession.SessionName + ":" + e.Message, e);
				// Any exception counts as a failed connection and leads to the close below.
				bDisconnect = true;
			}

			// Control will only reach here if the data was not sent
			if (bDisconnect)
			{
				// The socket is closed only for a timeout or an exception. The non-writable and
				// null-stream cases just log and return false.
				try
				{
					if (this.ClientSocket != null)
					{
						this.ClientSocket.Close();
					}
					this.ClientSocket = null;
				}
				catch (Exception e2)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error closing connection.", e2);
				}
			}
			// Every path that did not finish a write ends here with false.
			return false;
		}

		/// <summary>
		/// Handles a plate query from a site. The lookup runs on a worker thread that always sends
		/// a PLATEQUERYRESULT, using a false result when the lookup fails. This method itself
		/// returns null unless it refuses the query.
		/// </summary>
		protected CDBCommunicationPacket PlateQueryCallback(String command, Object obj, int messageid)
		{
			if (!HasPermission(command))
			{
                // A refused query is still audited before the denial is sent.
                AuditNetworkAction naa = new AuditNetworkAction(CurrentSession);
                naa.Action = AuditBase.AuditActionEnum.NumberPlateQuery;
                naa.UserID = CurrentSession.UserID;
                this.CDBServer.Database.RecordAuditDetails(0, "", naa);

                StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			PlateQuery pq = (PlateQuery)obj;
			CDBCommunicationPacket retval = null;
			// If nothing has subscribed to CheckNumberPlate, the query cannot be answered and the
			// else branch sends an error.
			if (CheckNumberPlate != null)
			{

				// The count is read before this query's worker increments it, so the warning
				// reports queries already in flight. A count of 101 or more is logged.
				Int64 pendingPlateQueries = Interlocked.Read(ref this.PendingPlateQueries);
				if (pendingPlateQueries > 100)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.VerboseDebug, "Site '" + this.ConnectedSite.SiteDetails.Name + "' has " + pendingPlateQueries.ToString() + " pending queries.");
				}

				// Each query gets its own thread, so slow lookups do not hold up the receive loop.
				new TrackedThread(new ThreadStart(() =>
				{
					// The increment is paired with the decrement at the end of the lambda. Both
					// try blocks catch everything, so the decrement always runs.
					Interlocked.Increment(ref this.PendingPlateQueries);

					Boolean bDone = false;
					try
					{
						// When the site has a SeldelorAPI value and the camera is known, the query
						// is given that key and the camera's SeldelorID before lookup.
						if (this.ConnectedSite.SiteDetails.SeldelorAPI != null)
						{
							// Modify the Platequery parameters to include the seldelor details
							Camera c = this.ConnectedSite.SiteDetails.GetCamera(pq.CameraID, false);
							if (c != null)
							{
								pq.SeldelorAPIKey = this.ConnectedSite.SiteDetails.SeldelorAPI;
								pq.SeldelorCameraID = c.SeldelorID;
							}

						}

						PlateQueryResult pr = null;

						// The lookup runs synchronously on this worker thread.
						pr = CheckNumberPlate?.Invoke(pq);
						// A null result is logged as critical and replaced by a negative result
						// carrying the same DetectionID, so the site can match it to its
						// detection.
						if (pr == null)
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error checking number plate for site '" + this.ConnectedSite.SiteDetails.Name + "': null result returned.");
							pr = new PlateQueryResult();
							pr.Result = false;
							pr.DetectionID = pq.DetectionID;
						}
						// bDone is set only after this send, so an exception in any earlier step
						// leads to the fallback send below.
						SendData(CreateResponseStringWithHeader(PLATEQUERYRESULT, pr, 0));
						bDone = true;
					}
					catch (Exception e) 
					{
						String Message = "";
						if (this.ConnectedSite == null)
						{
							Message += "Connected Site is null.";
						}
						else if (this.ConnectedSite.SiteDetails == null)
						{
							Message += "Site details is null.";
						}
						else
						{
							// The diagnostic detail logged with the error is the site details and
							// the query, serialized to JSON.
							Message += Newtonsoft.Json.JsonConvert.SerializeObject(this.ConnectedSite.SiteDetails);
						}
						if (pq != null)
						{
							Message += System.Environment.NewLine;
							Message += Newtonsoft.Json.JsonConvert.SerializeObject(pq);
						}

						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error checking number plate:" + e.Message, e, Message);
					}
					// Fallback: the site still gets a negative result for this DetectionID.
					if (!bDone)
					{
						try
						{
							PlateQueryResult pr = new PlateQueryResult();
							pr.Result = false;
							pr.DetectionID = pq.DetectionID;
							SendData(CreateResponseStringWithHeader(PLATEQUERYRESULT, pr, 0));
						}
						catch (Exception e)
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending platequery result:" + e.Message, e);
						}
					}
					// Decremented whether the query succeeded or failed.
					Interlocked.Decrement(ref this.PendingPlateQueries);

				}
				))
				{ Name = "Check Number Plate: " + pq.NumberPlate}.Start();
			}
			else
			{
				// Reached when no lookup handler is attached.
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "This connection is not associated with a site or a person, queries are not allowed.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			return retval;
		}

		/// <summary>
		/// Passed to CDBServer.VehicleSearch as the per-result callback, so each search result is
		/// pushed to this client as a VEHICLESEARCHLIST packet. Exceptions are logged rather than
		/// thrown back into the search.
		/// </summary>
		public void ResultCallback(VehicleSearchResult vsr, Site site)
		{
			try
			{
				CDBCommunicationPacket packet = CreateResponseStringWithHeader(VEHICLESEARCHLIST, vsr, 0);
				SendData(packet);
			}
			catch (Exception e)
			{
				String t = "";
				if (CurrentSession.SiteToken != null)
				{
					t += CurrentSession.SiteToken;
				}
				if (CurrentSession.Username != null)
				{
					t += CurrentSession.Username;
				}
				t += ":" + e.Message;
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send data to client:" + t, e);
			}
		}

		/// <summary>
		/// Starts a vehicle search and replies at once with the list of sites it was submitted to.
		/// Results arrive later through ResultCallback.
		/// </summary>
		protected CDBCommunicationPacket VehicleSearchCallback(String command, Object obj, int messageid)
		{
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "VehicleSearchCallback");
			VehicleSearchParameters vsp = (VehicleSearchParameters)obj;

			// Searches by covert users are not audited. Searches by other users are audited with
			// the search parameters embedded.
			if (!AuthenticatedUser.Covert)
			{
				AuditNetworkAction naa = new AuditNetworkAction(CurrentSession);
				naa.Action = AuditBase.AuditActionEnum.VehicleSearch;
				naa.UserID = CurrentSession.UserID;
				naa.SetEmbeddedObject(vsp);
				this.CDBServer.Database.RecordAuditDetails(0, "", naa);
			}

			VehicleSearchSubmitted vss = new VehicleSearchSubmitted();
			vss.SearchParametersGUID = vsp.GUID;
			// Passing this.ResultCallback ties the search results to this connection.
			vss.Sites = this.CDBServer.VehicleSearch(vsp, AuthenticatedUser, this.ResultCallback);
			return CreateResponseStringWithHeader(VEHICLESEARCHSUBMITTED, vss, 0);
		}

		/// <summary>
		/// Handles a client's request for a detection image. A worker thread asks the active site
		/// for the image and sends the result as VEHICLEIMAGERESULT.
		/// </summary>
		protected CDBCommunicationPacket VehicleImageRequestCallback(String command, Object obj, int messageid)
		{
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "VehicleImageRequestCallback");
			MicroStopwatch stopwatch = new MicroStopwatch();
			stopwatch.Start();
			VehicleDetectionImage vdi = obj as VehicleDetectionImage;
			if (vdi != null)
			{
				// The site round trip is done off the receive thread, so this connection keeps
				// processing packets while it waits.
				new TrackedThread(new ThreadStart(() =>
				{
					ActiveSiteClass activesite = this.CDBServer.ActiveSitesManager.GetSite(vdi.SiteGUID);

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "VIR: Request Image Start:" + stopwatch.ElapsedMilliseconds.ToString());

					VehicleDetectionImage newvdi = activesite.GetVehicleDetectionImage(vdi);

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "VIR: Request Image Result:" + stopwatch.ElapsedMilliseconds.ToString());
					CDBCommunicationPacket img = CreateResponseStringWithHeader(VEHICLEIMAGERESULT, newvdi, 0);
					this.SendData(img);
				}
				))
				{ Name = "Vehicle Image Request sent to site: " + vdi.SiteGUID }.Start()

				;
			}
			// Returns null, so the image arrives later as its own packet.
			return null;
		}

		/// <summary>
		/// Runs on a site's connection when the site answers an image request. It stores the image
		/// and wakes the thread blocked in GetVehicleDetectionImage.
		/// </summary>
		protected CDBCommunicationPacket VehicleImageResultCallback(String command, Object obj, int messageid)
		{
			this.CurrentVehicleDetectionImage = (VehicleDetectionImage)obj;
			this.oWaitForVehicleDetectionImageSignalEvent.Set();
			return null;
		}

		/// <summary>
		/// Asks the site on this connection for an image and blocks for up to 20 seconds for
		/// VehicleImageResultCallback to supply it. It must be called from a thread other than this
		/// connection's receive thread, because that thread is the one that reads the reply.
		/// </summary>
		public VehicleDetectionImage GetVehicleDetectionImage(VehicleDetectionImage vdi)
		{
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetVehicleDetectionImage:" + vdi.DetectionID.ToString());
			// The default error result is returned when sending throws, with the exception message
			// added to its Status.
			VehicleDetectionImage retval = new VehicleDetectionImage();
			retval.DetectionID = vdi.DetectionID;
			retval.SiteGUID = vdi.SiteGUID;
			retval.Status = "Error retrieving image:";

			// Only one image request per connection is outstanding at a time, so a single result
			// slot is enough.
			lock (this.WaitForVehicleDetectionImageSignalEventLockObject)
			{
				// Reset clears any signal left over from a late earlier reply before the new
				// request goes out.
				this.oWaitForVehicleDetectionImageSignalEvent.Reset();

				try
				{
					CDBCommunicationPacket packet = CreateResponseStringWithHeader(VEHICLEIMAGEREQUEST, vdi, 0);
					SendData(packet);
					// A signal within 20000 ms means VehicleImageResultCallback has stored the
					// image.
					if (this.oWaitForVehicleDetectionImageSignalEvent.WaitOne(20000))
					{
						retval = this.CurrentVehicleDetectionImage;
					}
					else
					{
						// On timeout, a placeholder echoing the request's ids and requested image
						// is returned with a timeout status.
						retval = new VehicleDetectionImage();
						retval.DetectionID = vdi.DetectionID;
						retval.SiteGUID = vdi.SiteGUID;
						retval.RequestedImage = vdi.RequestedImage;
						retval.Status = "Time out waiting for response from site.";
						return retval;
					}
				}
				catch (Exception e)
				{
					String t = "";
					if (CurrentSession.SiteToken != null)
					{
						t += CurrentSession.SiteToken;
					}
					if (CurrentSession.Username != null)
					{
						t += CurrentSession.Username;
					}
					t += ":" + e.Message;
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send vehicle detection image:" + t, e);
					// Status starts as "Error retrieving image:", so the exception message is
					// appended to it.
					retval.Status += e.Message;
				}
			}

			// The slot is cleared after use, so the next call cannot see this image.
			this.CurrentVehicleDetectionImage = null;

			return retval;
		}

		/// <summary>
		/// Returns the ids of every user group whose members include the session's UserID. Before a
		/// user login that id is still the default value, so the result reflects groups containing
		/// that value.
		/// </summary>
		public List<long> GetGroupIDForAllGroupsToWhichTheUserBelongs()
		{
			List<long> memberGroups = new List<long>();
			List<UserGroup> ugs = this.CDBServer.Database.GetAllObjects<UserGroup>(CurrentSession);
			foreach (UserGroup ug in ugs)
			{
				if (ug.MemberIDs.Exists(delegate (long uid) { return uid == this.CurrentSession.UserID; }))
				{
					memberGroups.Add(ug.DatabaseID);
				}
			}
			return memberGroups;
		}

		/// <summary>
		/// Handles login, password reset and username-availability checks. It fills a LoginStatus
		/// and records one audit entry for the attempt.
		/// </summary>
		protected CDBCommunicationPacket LoginCallback(String command, Object obj, int messageid)
		{
			LoginDetails logins = (LoginDetails)obj;
			LoginStatus ls = new LoginStatus();

			// The reply stays a failure unless a branch below succeeds. The default message covers
			// a login that has neither a username nor a token.
			ls.Success = false;
			ls.Message = "Unable to login username and token are both missing, unable to connect.";

			// The audit entry is built as the branches run and saved once at the end.
			AuditNetworkAction naa = new AuditNetworkAction(CurrentSession);

			if (logins.Action == LoginDetails.LoginAction.Login)
			{
				// A non-empty username selects a user login. Otherwise a non-empty token selects a
				// site login.
				if (logins.Username.Length > 0)
				{
					List<User> Users = this.Database.GetAllObjects<User>();
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Login by: " + logins.Username);
                    naa.Username = logins.Username;

					foreach (User u in Users)
					{
						// The client sends the password encrypted, and it is decrypted with the
						// shared key before comparing. The decryption is repeated for every user
						// in the loop.
						Security.StringEncryptionClass ec = new Security.StringEncryptionClass(PasswordEncryptionKey);
						String decyptedPassword = ec.Decrypt(logins.Password);
						// The password must match exactly, while the username comparison ignores
						// case, so "Alice" and "alice" both match a user named alice.
						if (u.Password == decyptedPassword && u.UserName.ToLower() == logins.Username.ToLower())
						{
							ls.Success = true;
							ls.Message = "Login successful.";
							ls.UserDetails = u;
                            ls.ObvoBexDownloadURL = "http://www.client-downloads.example/";
                            ls.ObvoBexVersion = this.CDBServer.RecommendedClientVersion;
                            // AuthenticatedUser and CurrentSession.UserID are set before the group
                            // lookup and the IsOwner calls below, both of which depend on them.
                            AuthenticatedUser = u;

							// Set the current session data
							CurrentSession.UserID = u.DatabaseID;
							CurrentSession.SessionName = u.UserName;
							naa.Action = AuditBase.AuditActionEnum.UserLogin;
							naa.UserID = u.DatabaseID;
							this.MainThread.Name = this.MainThread.Name + " - " + u.FirstName + " " + u.Surname;

							List<Int64> memberGroups = GetGroupIDForAllGroupsToWhichTheUserBelongs();

							// Super administrator status comes either from being the configured
							// super administrator id or from membership of the configured super
							// administrator group.
							if (u.DatabaseID == this.CDBServer.Configuration.SuperAdministratorID)
							{
								ls.IsSuperAdmin = true;
								AuthenticatedUser.IsSuperAdministrator = true;
							}
							else if (memberGroups.Contains(this.CDBServer.Configuration.SuperAdministratorGroupID))
							{
								ls.IsSuperAdmin = true;
								AuthenticatedUser.IsSuperAdministrator = true;
							}

							// Get the permissions
							List<String> permissions = new List<string>();

							// Get the server permissions
							if (this.CDBServer == null)
							{
								GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "CDBServer is null");
								return null;
							}

							if (this.CDBServer.Configuration == null)
							{
								GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "CDBserver.Configuration is null.");
								return null;
							}

							// Server-level permissions come from the configuration's grants to the
							// user's groups.
							List<String> gps = this.CDBServer.Configuration.GetGroupsPermissionsAsString(memberGroups);

							permissions.AddRange(this.CDBServer.Configuration.GetGroupsPermissionsAsString(memberGroups));

							// Get the permissions for all VOI databases
							List<VOIDatabase> vdbs = this.Database.GetAllObjects<VOIDatabase>(CurrentSession);

							// For each VOI database, group grants are added, and an owner also
							// gets every permission on it.
							foreach (VOIDatabase v in vdbs)
							{
								permissions.AddRange(v.GetGroupsPermissionsAsString(memberGroups));
								if (this.IsOwner(v))
								{
									permissions.AddRange(v.GetAllPermissionsAsString());
								}
							}

							// Get all the site permissions
							List<Site> Sites = this.Database.GetAllObjects<Site>(CurrentSession);

							// Sites follow the same rule as VOI databases.
							foreach(Site s in Sites)
							{
								permissions.AddRange(s.GetGroupsPermissionsAsString(memberGroups));

								if (IsOwner(s))
								{
									permissions.AddRange(s.GetAllPermissionsAsString());
								}
							}

							// Duplicates are dropped while keeping first-seen order, so
							// ["A","B","A"] becomes ["A","B"].
							ls.Permissions = new List<string>();
							foreach(String p in permissions)
							{
								if (!ls.Permissions.Exists(delegate(String v) { return v == p; }))
								{
									ls.Permissions.Add(p);
								}
							}
							// The first matching user ends the search.
							break;
						}
					}
					// If no user matched, the audit entry becomes a login failure.
					if (!ls.Success)
					{
						naa.Action = AuditBase.AuditActionEnum.UserLoginFailure;
						ls.Message = "Unable to login username/password are not valid.";
					}
					if (ls.Success)
					{
						// Only successful user logins are registered with ActiveUsersManager.
						// ClientProcessing removes the session again on disconnect.
						this.CDBServer.ActiveUsersManager.AddUserConnection(this, this.AuthenticatedUser);
					}

				}
				else if (logins.Token.Length > 0)
				{
					naa.SiteToken = logins.Token;
					// A site login succeeds when ActiveSitesManager accepts this connection for
					// the token.
					ActiveSiteClass asc = this.CDBServer.ActiveSitesManager.AssisgnConnectionToActiveSite(this, logins.Token);

					if (asc != null)
					{
						// Setting the site token satisfies HasPermission for plate queries and
						// ends the login deadline in ClientProcessing.
						CurrentSession.SiteToken = logins.Token;
						CurrentSession.SessionName = asc.SiteDetails.Name;

						ls.Success = true;
						ls.Message = "Site found.";
                        ls.ObvoBexDownloadURL = "http://www.client-downloads.example/";
                        ls.ObvoBexVersion = this.CDBServer.RecommendedClientVersion;
                        naa.SiteToken = logins.Token;
						naa.Action = AuditBase.AuditActionEnum.SiteLogin;
						// ConnectedSite is what marks this connection as a site for the plate,
						// status and verification handlers.
						this.ConnectedSite = this.CDBServer.ActiveSitesManager.GetSiteByToken(logins.Token);
						this.MainThread.Name = this.MainThread.Name + " - " + this.ConnectedSite.SiteDetails.Name;
					}
					else
					{
						ls.Success = false;
						ls.Message = "Unable to login, the site token used is not found.";
						naa.Action = AuditBase.AuditActionEnum.SiteLoginFailure;
						GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unsuccessful login by site with token: " + logins.Token);
					}
				}
			}
			else if (logins.Action == LoginDetails.LoginAction.ResetPassword)
			{
				// Password reset: the first user whose username matches exactly, including case,
				// gets a new generated password that is stored and emailed.
				List<User> Users = this.Database.GetAllObjects<User>();
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Password reset for user: " + logins.Username);
				naa.Username = logins.Username;
				naa.Action = AuditBase.AuditActionEnum.UserPasswordReset;
				

				ls.Success = false;
				ls.Message = "Username not found.";

				foreach (User u in Users)
				{
					// Unlike login, this username comparison is case-sensitive.
					if (u.UserName == logins.Username)
					{
						if (u.Email != null && u.Email.Length > 0) {
                            // The new password is 10 characters long with no required
                            // non-alphanumeric characters.
                            u.Password = System.Web.Security.Membership.GeneratePassword(10, 0);

                            // The email is sent only after the new password has been stored.
                            if (this.Database.UpdateObjectTable(CurrentSession, u.DatabaseID, u))
                            {
                                String body = @"
<html>
<body>
Dear LPR Vault User<br/>
<br/>
A password reset request has been received and a new password has been generated for you.<br/>
<br/>
Your new password is: <b>" + u.Password + @"</b><br/>
<br/>
If you did not request this change, please login and change the password and 
inform abuse@support-desk.example of this event.<br/>
<br/>
Regards<br/>
LPR Vault Team<br/>
</body>
</html>
";
                                // If the email fails after the store, the user's password has
                                // still changed, and the reply reports that.
                                if (SendEmail(u.Email, "Password Change", body))
                                {
                                    ls.Success = true;
                                    ls.Message = "New password sent to registered email address.";
                                }
                                else
                                {
                                    ls.Success = false;
                                    ls.Message = "Password changed, but unable to send email.";
                                }
                            }
						} else
                        {
                            ls.Message = "Invalid email address, unable to reset password.";
                        }
						break;
					}
				}
			}
			else if (logins.Action == LoginDetails.LoginAction.IsUserNameAvailable)
			{
				naa.Username = logins.Username;
				naa.Action = AuditBase.AuditActionEnum.IsUsernameAvailable;
				// ReserveUsername gets the client GUID along with the username, and its result
				// decides the availability reply.
				if (this.CDBServer.ReserveUsername(logins.Username, logins.ClientGUID))
				{
					ls.Success = true;
					ls.Message = "Username not found.";
				}
				else
				{
					ls.Success = false;
					ls.Message = "Username already registered.";
				}
			}
			// One audit entry is written for every login action that reaches this point.
			this.CDBServer.Database.RecordAuditDetails(0, "", naa);
			return CreateResponseStringWithHeader(LOGINSTATUS, ls, 0);
		}

        /// <summary>
        /// Sends an HTML email through the SMTP server named in the server configuration. It
        /// returns true on success, and on failure logs the exception with each inner exception
        /// message and returns false.
        /// </summary>
        protected Boolean SendEmail(String address, String subject, String body)
        {
            try
            {
                SmtpClient smtpClient = new SmtpClient();
                // The credentials are the SMTP login user and password from the server
                // configuration.
                System.Net.NetworkCredential loginCredentials = new System.Net.NetworkCredential(this.CDBServer.Configuration.SMTPLoginUser, this.CDBServer.Configuration.SMTPPassword);
                MailMessage msg = new MailMessage();
                // The configured reply-to address is used as the sender.
                MailAddress fromAddress = new MailAddress(this.CDBServer.Configuration.SMTPReplyToAddress);

                smtpClient.Host = this.CDBServer.Configuration.SMTPServerName;
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = loginCredentials;
                smtpClient.Timeout = 300000; // milliseconds = 5 mins
                // The port is fixed at 587 and the timeout is five minutes.
                smtpClient.Port = 587;

                msg.From = fromAddress;
                msg.Subject = subject;
                msg.IsBodyHtml = true;
                msg.To.Add(address.Trim());

                // The HTML body is attached as a "text/html" alternate view.
                AlternateView htmlType = AlternateView.CreateAlternateViewFromString(body, null, "text/html");

                msg.AlternateViews.Add(htmlType);

                smtpClient.Send(msg);

                return true;
            }
            catch (Exception ex)
            {
                String t = "To:" + address + System.Environment.NewLine;
                t += "Subject:" + subject;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending email: " + ex.Message, ex, t);
                // Each level of inner exception is logged as an indented line, because SMTP errors
                // often carry their detail there.
                Exception iex = ex.InnerException;
                while (iex != null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "  " + iex.Message);
                    iex = iex.InnerException;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the stored server configuration, or a new one owned by user 1 if none is stored.
        /// The requester needs EditServerPermissions on it.
        /// </summary>
        protected CDBCommunicationPacket GetServerConfigurationCallback(String command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetServerConfigurationCallback");

			// When several configurations are stored, only the first one returned is used.
			ServerConfiguration config = new ServerConfiguration();
			config.OwnerID = 1;
			List<ServerConfiguration> configs = this.Database.GetAllObjects<ServerConfiguration>();

			if (configs.Count > 0)
			{
				config = configs[0];
			}

			// The permission check runs against the configuration that would be returned.
			if (!CDBServer.HasPermission(AuthenticatedUser, config, ServerConfiguration.PermissionsEnum.EditServerPermissions))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			return CreateResponseStringWithHeader(SERVERCONFIGURATION, config);
		}

		/// <summary>
		/// Stores a server configuration sent by the client and makes the server reload its
		/// configuration on success.
		/// </summary>
		protected CDBCommunicationPacket UpdateServerConfigurationCallback(String command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateServerConfigurationCallback");

			CDBCommunicationPacket retval = null;

			ServerConfiguration config = (ServerConfiguration)obj;

			if (!CDBServer.HasPermission(AuthenticatedUser, config, ServerConfiguration.PermissionsEnum.EditServerPermissions))
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Permission denied.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			if (this.Database.StoreObject(CurrentSession, config) != null)
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_OK;
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
				// After a successful store, the server reloads its configuration so that the
				// change takes effect.
				this.CDBServer.ReloadServerConfiguration();
			}
			else
			{
				StatusMessage msg = new StatusMessage();
				msg.Status = StatusMessage.STATUS_ERROR;
				msg.Message = "Unable to update server configuration.";
				retval = CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
			}

			return retval;
		}

		/// <summary>
		/// Builds autocomplete value lists from every VOI in the requested VOI database: make,
		/// model, type, colour and offence.
		/// </summary>
		protected CDBCommunicationPacket GetVOIAutoCompleteCallback(String command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetVOIAutoCompleteCallback");
			VOIAutoComplete vac = (VOIAutoComplete)obj;
			// A null payload casts to a null VOIAutoComplete without throwing, so the null test
			// here catches a missing payload.
			if (obj == null)
			{
				StatusMessage sm = new StatusMessage();
				sm.Status = StatusMessage.STATUS_ERROR;
				sm.Message = "No VOI database was specified for the autocomplete.";
				return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, sm, 0);
			}

			VOIAutoComplete autoComplete = new VOIAutoComplete();
			// The list is fetched with a null session and the database id as the list token.
			List<VOI> vois = this.Database.GetAllObjects<VOI>(null, vac.VOIDatabaseID.ToString());
			foreach(VOI voi in vois)
			{
				// Values are added VOI by VOI, and offences only for VOIs that have crime details.
				autoComplete.VehicleMake.Add(voi.Make);
				autoComplete.VehicleModel.Add(voi.Model);
				autoComplete.VehicleType.Add(voi.VehicleType);
				autoComplete.VehicleColour.Add(voi.Color);
				if (voi.CrimeDetails != null)
				{
					autoComplete.CrimeType.Add(voi.CrimeDetails.Offence);
				}
			}
			return CreateResponseStringWithHeader(VOIAUTOCOMPLETE, autoComplete);
		}

		/// <summary>
		/// Pushes a plate query result to this connection.
		/// </summary>
		public void SendPlateQueryResult(PlateQueryResult pqr)
        {
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "SendPlateQueryResult");
			CDBCommunicationPacket retval = CreateResponseStringWithHeader(PLATEQUERYRESULT, pqr, 0);
            this.SendData(retval);
        }

        /// <summary>
        /// Pushes a VOI database hit to this connection.
        /// </summary>
        public void SendVOIDatabaseHitResult(VOIDatabaseHit voidbhit)
        {
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "SendVOIDatabaseHitResult");
			CDBCommunicationPacket retval = CreateResponseStringWithHeader(VOIDATABASEHIT, voidbhit, 0);
			this.SendData(retval);
		}

		/// <summary>
		/// Returns true when the session user owns the object, is the server's super admin id, or
		/// is flagged as a super administrator. Callers use it to decide whether to grant every
		/// permission or only group grants.
		/// </summary>
		public Boolean IsOwner(LPRCommon.CentralDatabase.Database.PermissionsObject obj)
		{
			if (this.CurrentSession.UserID == obj.OwnerID)
				return true;
			if (this.CurrentSession.UserID == this.CDBServer.SuperAdminID)
				return true;
			if (this.AuthenticatedUser.IsSuperAdministrator == true)
				return true;

			return false;
		}

        /// <summary>
        /// Fetches camera statistics for the request, limited to what CDBServer allows the user,
        /// and audits the query.
        /// </summary>
        protected CDBCommunicationPacket GetCameraStatisticsCallback(String command, Object obj, int messageid)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetCameraStatisticsCallback");

            CameraStatisticsRequest csr;
            // A missing payload gets an error reply before any statistics work.
            if (obj == null)
            {
                StatusMessage msg = new StatusMessage();
                msg.Status = StatusMessage.STATUS_ERROR;
                msg.Message = "Camera statistic request parameters were given.";
                return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
            }

            csr = (CameraStatisticsRequest)obj;

            CameraStatisticsForSitesResult csrs;
			// The statistics are fetched before the audit entry is written.
			csrs = CDBServer.GetCameraStatistics(csr, AuthenticatedUser);

			AuditNetworkAction naa = new AuditNetworkAction(CurrentSession);
			naa.Action = AuditBase.AuditActionEnum.CameraStatsQuery;
			naa.UserID = CurrentSession.UserID;
			this.CDBServer.Database.RecordAuditDetails(0, "", naa);


			return CreateResponseStringWithHeader(CAMERASTATISTICS, csrs);
        }

        /// <summary>
        /// Runs an audit query. Session queries return session records enriched with a user name or
        /// site name. Audit object queries return raw audit records. Both kinds of query are
        /// themselves audited.
        /// </summary>
        protected CDBCommunicationPacket GetAuditObjectsCallback(String command, Object obj, int messageid)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetAuditObjectsCallback");

            if (!HasPermission(command))
            {
                StatusMessage msg = new StatusMessage();
                msg.Status = StatusMessage.STATUS_ERROR;
                msg.Message = "Permission denied.";
                return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, msg, 0);
            }

            AuditObjectRequest auditor = (AuditObjectRequest)obj;
            AuditObjectResults audit_object_results;
            // Sites are loaded once so that site tokens can be turned into names without a lookup
            // per record.
            List<Site> sites = this.Database.GetAllObjects<Site>(CurrentSession);

	        // The three session query types share one path.
	        if (auditor.QueryType == AuditObjectRequest.QueryTypeEnum.Session 
			|| auditor.QueryType == AuditObjectRequest.QueryTypeEnum.UserSession 
			|| auditor.QueryType == AuditObjectRequest.QueryTypeEnum.SiteSession)
	         {
				audit_object_results = this.Database.GetSessionList(auditor);
				AuditNetworkAction naa = new AuditNetworkAction(CurrentSession);
				naa.Action = AuditBase.AuditActionEnum.SessionListQuery;
				naa.UserID = CurrentSession.UserID;
				naa.SetEmbeddedObject(auditor);
				this.CDBServer.Database.RecordAuditDetails(0, "", naa);

				// Process the records to extract the user detials and site details, these are not part of the session details so they are added as extra fields
				foreach (AuditRecord ar in audit_object_results.Records)
                {
                    // Records with a user id get the user's name. Records without a user id but
                    // with a site token get the name of the site with that token.
                    if (ar.UserID > 0)
                    {
                        User u = this.Database.GetObject<User>(CurrentSession, ar.UserID);
                        if (u != null)
                        {
                            ar.UserName = u.UserName;
                        }
                    }
                    else if (ar.UserID == 0 && ar.SiteToken != null)
                    {
                        // If more than one site has the token, the last match's name is kept.
                        foreach(Site s in sites)
                        {
                            if (s.Token == ar.SiteToken)
                            {
                                ar.SiteName = s.Name;
                            }
                        }
                    }
                }
            }
            else if (auditor.QueryType == AuditObjectRequest.QueryTypeEnum.AuditObject)
            {
                // AuditObject queries return the records without enrichment.
                audit_object_results = this.Database.GetAuditObjects(auditor);
	        	AuditNetworkAction naa = new AuditNetworkAction(CurrentSession);
	        	naa.Action = AuditBase.AuditActionEnum.AuditObjectQuery;
	        	naa.UserID = CurrentSession.UserID;
	        	naa.SetEmbeddedObject(auditor);
	        	this.CDBServer.Database.RecordAuditDetails(0, "", naa);
			}
			else
			{
                StatusMessage sm = new StatusMessage();
                sm.Status = StatusMessage.STATUS_ERROR;
                sm.Message = "No query type was specified in the audit query.";
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, sm.Message);
                return CreateResponseStringWithHeader(CDBBaseClass.STATUSMESSAGE, sm, 0);
            }


            // The QueryID is copied back so the client can pair this reply with its request.
            audit_object_results.QueryID = auditor.QueryID;

            return CreateResponseStringWithHeader(CDBBaseClass.AUDITOBJECTS, audit_object_results, 0);
        }

        /// <summary>
        /// Sets a new password for the session's own user. The reply is a GenericCommandParameters
        /// holding a "status" of "success" or "fail".
        /// </summary>
        protected CDBCommunicationPacket ChangePasswordCallback(String command, Object obj, int messageid)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ChangePasswordCallback");
            GenericCommandParameters gcp = obj as GenericCommandParameters;
            // The status stays "fail" unless the user is found, the password is non-empty and the
            // update succeeds.
            String status = "fail";
            if (gcp != null)
            {
                // Retrieve the user information
                User u = this.CDBServer.Database.GetObject<User>(CurrentSession, CurrentSession.UserID);
                // The user is always the session's own, so this command cannot change another
                // user's password.
                if (u != null)
                {
                    String p = gcp.GetStringParameter("password");
                    // An empty password leaves the stored one unchanged.
                    if (p.Length > 0)
                    {
                        u.Password = p;
                        // The new password is stored as it arrived, with no decryption step like
                        // the one in LoginCallback.
                        if (this.CDBServer.Database.UpdateObjectTable(CurrentSession, CurrentSession.UserID, u))
                        {
                            status = "success";

                        }
                    }
                }
            }
            GenericCommandParameters result = new GenericCommandParameters();
            result.AddStringParameter("status", status);
            return CreateResponseStringWithHeader(PASSWORDUPDATED, result);
        }

        /// <summary>
        /// Builds dashboard data for every active site where the user has Edit, CameraStats or
        /// Search, with connection, address, camera and site status.
        /// </summary>
        protected CDBCommunicationPacket GetDashBoardInformationCallback(String command, Object obj, int messageid)
        {
            DashboardResults dbr = new DashboardResults();
            // The "status" entry is added on every call.
            dbr.AddStat("status", "not implemented");
            foreach(KeyValuePair<string, ActiveSiteClass> kvp in this.CDBServer.ActiveSitesManager.ActiveSites)
            {
                ActiveSiteClass activeSite = kvp.Value;
                // Any one of the three permissions is enough to show a site.
                if (CDBServer.HasPermission(AuthenticatedUser, activeSite.SiteDetails, Site.PermissionsEnum.Edit)
                || CDBServer.HasPermission(AuthenticatedUser, activeSite.SiteDetails, Site.PermissionsEnum.CameraStats)
                || CDBServer.HasPermission(AuthenticatedUser, activeSite.SiteDetails, Site.PermissionsEnum.Search))
                {
                    DashboardSiteStatus dss = new DashboardSiteStatus();
                        
                    dss.GUID = activeSite.SiteDetails.GUID;
                    dss.Name = activeSite.SiteDetails.Name;
                    dss.Connected = activeSite.IsConnected();
                    dss.Address = activeSite.ConnectionAddress;
                    dss.CameraStatus = activeSite.CameraStatus;
                    dss.SiteStatus = activeSite.Status;
                    dbr.Sites.Add(dss);
                }
            }

            return CreateResponseStringWithHeader(DASHBOARDINFO, dbr);
        }

        /// <summary>
        /// Lists the active sites the user may search, each with its cameras that are not deleted,
        /// as sent to the search screen.
        /// </summary>
        protected CDBCommunicationPacket GetSearchAbleSitesCallback(String command, Object obj, int messageid)
        {
            SearchableSites ss = new SearchableSites();
            foreach (KeyValuePair<string, ActiveSiteClass> kvp in this.CDBServer.ActiveSitesManager.ActiveSites)
            {
                ActiveSiteClass activeSite = kvp.Value;

                if (CDBServer.HasPermission(AuthenticatedUser, activeSite.SiteDetails, Site.PermissionsEnum.Search))
                {
                    SearchableSiteDetails ssd = new SearchableSiteDetails();
                    ssd.GUID = activeSite.SiteDetails.GUID;
                    ssd.Name = activeSite.SiteDetails.Name;
                    foreach(Camera camera in activeSite.SiteDetails.Cameras)
                    {
                        // Deleted cameras are left out.
                        if (camera.Deleted == false)
                        {
                            ssd.Cameras.Add(new SearchableSiteDetails.Camera(camera.ID, camera.Name));
                        }
                    }
                    ss.Sites.Add(ssd);
                }
            }
            return CreateResponseStringWithHeader(SEARCHABLESITEDETAILS, ss);
        }

        /// <summary>
        /// Records the heartbeat reply. ConnectedStatus reads this time to decide whether the
        /// connection is still alive.
        /// </summary>
        protected CDBCommunicationPacket HeartBeatResponseCallback(String command, Object obj, int messageid)
        {
            LastHeartBeatResponseTime = DateTime.Now;
            return null;
        }

        /// <summary>
        /// Stores a status report from a site. Payloads of another type, and connections without a
        /// site, are ignored.
        /// </summary>
        protected CDBCommunicationPacket UpdateSiteStatusCallback(String command, Object obj, int messageid)
        {
            SiteStatus ss = obj as SiteStatus;
            if (ss != null && this.ConnectedSite != null)
            {
                this.ConnectedSite.Status = ss;
            }
            return null;
        }

		/// <summary>
		/// Builds a report on a worker thread and sends it as REPORTRESPONSE. Any exception is
		/// turned into an error STATUSMESSAGE carrying the exception text.
		/// </summary>
		protected void GenerateReport(ReportRequest request)
		{
			try
			{
				ReportResponse c = new ReportResponse(request);
				// Only the audit search report has content. Other report types get a response with
				// no results.
				if (request.ReportType == ReportRequest.ReportTypeEnum.AuditSearchReport)
				{
					c.AuditSearchReportResults = new AuditSearchReportResponse();

					AuditObjectRequest r = new AuditObjectRequest();
					r.Start = request.AuditSearchReportParameters.StartTime;
					r.End = request.AuditSearchReportParameters.EndTime;
					r.QueryType = AuditObjectRequest.QueryTypeEnum.Session;

					// Sessions in the requested time range are listed first, and then each
					// session's audit objects are read.
					AuditObjectResults audit_object_results = this.Database.GetSessionList(r);

					// Iterate through the sessions
					foreach(AuditRecord sessionRecord in audit_object_results.Records)
					{
						AuditObjectRequest sessionAuditor = new AuditObjectRequest();

						sessionAuditor.QuerySessionID = sessionRecord.SessionID;
						sessionAuditor.QueryType = AuditObjectRequest.QueryTypeEnum.AuditObject;
						// One query per session fetches that session's audit objects.
						AuditObjectResults sessionObjects = this.Database.GetAuditObjects(sessionAuditor);

						foreach(AuditRecord sessionObjectRecord in sessionObjects.Records)
						{
							// Only network action records are examined. Their stored JSON is
							// deserialized to find an embedded search.
							if (sessionObjectRecord.AuditObjectType == typeof(AuditNetworkAction).ToString())
							{
								AuditNetworkAction nar = Newtonsoft.Json.JsonConvert.DeserializeObject<AuditNetworkAction>(sessionObjectRecord.AuditObjectJson);
								// Only network actions whose embedded object is
								// VehicleSearchParameters become report rows.
								if (nar.EmbeddedObjectType == typeof(VehicleSearchParameters))
								{
									VehicleSearchParameters vsp = Newtonsoft.Json.JsonConvert.DeserializeObject<VehicleSearchParameters>(nar.EmbeddedObject);
									User u = this.Database.GetObject<User>(CurrentSession, sessionObjectRecord.UserID);

									AuditSearchReportResponse.Record x = new AuditSearchReportResponse.Record();
									x.Username = u.UserName;
									x.FirstName = u.FirstName;
									x.Surname = u.Surname;
									x.Organisation = u.Organisation;

									// A null or empty plate is shown as "<All Plates>".
									if (vsp.NumberPlate == null || vsp.NumberPlate == "")
									{
										x.SearchString = "<All Plates>";
									}
									else
									{
										x.SearchString = vsp.NumberPlate;
									}

									// The search string gets a second line saying whether the
									// search covered all sites or specific ones. No sites listed
									// means all sites.
									if (vsp.SearchSites.Count == 0)
									{
										x.SearchString += System.Environment.NewLine + "<All Sites/Cameras>";
									}
									else
									{
										x.SearchString += System.Environment.NewLine + "<Specific Sites/Cameras>";
									}
									x.Time = sessionObjectRecord.RecordTime;

									c.AuditSearchReportResults.Records.Add(x);
								}
							}
						}
					}
				}
				// The finished report is sent from this worker thread.
				CDBCommunicationPacket packet = null;

				packet = CreateResponseStringWithHeader(REPORTRESPONSE, c, 0);
				SendData(packet);
			}
			catch (Exception e)
			{
				// The failure reply carries the exception message as its description.
				StatusMessage m = new StatusMessage();
				m.Status = StatusMessage.STATUS_ERROR;
				m.Message = "Report request failed.";
				m.Description = e.Message;
				CDBCommunicationPacket p = CreateResponseStringWithHeader(STATUSMESSAGE, m, 0);
				SendData(p);
			}
		}

		/// <summary>
		/// Starts report generation on a worker thread named after the session user and returns
		/// nothing. A payload of the wrong type gets an immediate error.
		/// </summary>
		protected CDBCommunicationPacket ReportRequestCallback(String command, Object obj, int messageid)
		{
			ReportRequest request = obj as ReportRequest;
			if (request != null)
			{
				// Reports can be slow, so they run on a worker thread and the receive loop keeps
				// handling other packets.
				new TrackedThread(new ThreadStart(() => { GenerateReport(request); }))
				{ Name = "Generate Report: " + CurrentSession.Username }.Start();
				return null;
			}
			else
			{
				StatusMessage m = new StatusMessage();
				m.Status = StatusMessage.STATUS_ERROR;
				m.Message = "Report request failed.";
				return CreateResponseStringWithHeader(STATUSMESSAGE, m, 0);
			}
		}

		/// <summary>
		/// Handles a user's request for a site's data server configuration. A worker asks the
		/// active site and sends its answer as GETDATASERVERCONFIGURATIONRESPONSE.
		/// </summary>
		private CDBCommunicationPacket GetServerConfigurationRequestCallback(string command, object obj, int messageid)
		{
			if (obj != null)
			{
				if (obj is DataServerConfiguration)
				{
					DataServerConfiguration cnf = ((DataServerConfiguration)obj);
					// The blocking exchange with the site runs off the receive thread. A null or
					// wrongly typed payload sends nothing.
					new TrackedThread(new ThreadStart(() =>
					{
						ActiveSiteClass activesite = this.CDBServer.ActiveSitesManager.GetSite(cnf.SiteGUID);
						DataServerConfiguration config = activesite.GetConfiguration(cnf);
						CDBCommunicationPacket packet = CreateResponseStringWithHeader(GETDATASERVERCONFIGURATIONRESPONSE, config, 0);
						SendData(packet);
					}
					))
					{ Name = "Get DataServer configuration Request sent to site: " + cnf.SiteGUID }.Start();
				}
			}

			return null;
		}

		/// <summary>
		/// Handles a user's update to a site's data server configuration. A worker passes it to the
		/// active site and sends the site's answer as UPDATEDATASERVERCONFIGURATIONRESPONSE.
		/// </summary>
		private CDBCommunicationPacket UpdateServerConfigurationRequestCallback(string command, object obj, int messageid)
		{
			if (obj != null)
			{
				if (obj is DataServerConfiguration)
				{
					DataServerConfiguration cnf = ((DataServerConfiguration)obj);
					// Runs off the receive thread, like the get request above.
					new TrackedThread(new ThreadStart(() =>
					{
						ActiveSiteClass activesite = this.CDBServer.ActiveSitesManager.GetSite(cnf.SiteGUID);
						DataServerConfiguration config = activesite.UpdateConfiguration(cnf);
						CDBCommunicationPacket packet = CreateResponseStringWithHeader(UPDATEDATASERVERCONFIGURATIONRESPONSE, config, 0);
						SendData(packet);
					}
					))
					{ Name = "Update DataServer configuration request sent to site: " + cnf.SiteGUID }.Start();
				}
			}

			return null;
		}

		/// <summary>
		/// Runs on a site's connection when the site answers a configuration request. It stores the
		/// answer and wakes GetDataServerConfiguration.
		/// </summary>
		protected CDBCommunicationPacket GetServerConfigurationResponseCallback(string command, object obj, int messageid)
		{
			this.CurrentGetDataServerConfig = (DataServerConfiguration)obj;
			this.oWaitForGetDataServerConfigurationSignalEvent.Set();

			return null;
		}

		/// <summary>
		/// Runs on a site's connection when the site answers an update. It stores the answer and
		/// wakes UpdateDataServerConfiguration.
		/// </summary>
		protected CDBCommunicationPacket UpdateServerConfigurationResponseCallback(string command, object obj, int messageid)
		{
			this.CurrentUpdateDataServerConfig = (DataServerConfiguration)obj;
			this.oWaitForUpdateDataServerConfigurationSignalEvent.Set();

			return null;
		}

		/// <summary>
		/// Sends a configuration update to the site on this connection and blocks for up to 20
		/// seconds for UpdateServerConfigurationResponseCallback. Like the image request, it must
		/// not be called on this connection's receive thread.
		/// </summary>
		public DataServerConfiguration UpdateDataServerConfiguration(DataServerConfiguration config)
		{
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateDataServerConfiguration:" + config.SiteGUID);
			DataServerConfiguration response = new DataServerConfiguration();
			response.SiteGUID= config.SiteGUID;
			response.Status = "Error updating data server configuration:";

			// The lock allows only one outstanding update per connection, because the reply has a
			// single result slot.
			lock (this.WaitForUpdateDataServerConfigurationSignalEventLockObject)
			{
				// The event is reset before sending, so a late reply to an earlier request cannot
				// satisfy this one.
				this.oWaitForUpdateDataServerConfigurationSignalEvent.Reset();

				try
				{
					CDBCommunicationPacket packet = CreateResponseStringWithHeader(UPDATEDATASERVERCONFIGURATIONREQUEST, config, 0);
					SendData(packet);
					// A signal within 20000 ms means the response handler has stored the site's
					// answer.
					if (this.oWaitForUpdateDataServerConfigurationSignalEvent.WaitOne(20000))
					{
						response = this.CurrentUpdateDataServerConfig;
					}
					else
					{
						// On timeout, the default response returns with a timeout status and the
						// request's SiteGUID.
						response.Status = "Time out waiting for response from site.";
						return response;
					}
				}
				catch (Exception e)
				{
					String t = "";
					if (CurrentSession.SiteToken != null)
					{
						t += CurrentSession.SiteToken;
					}
					if (CurrentSession.Username != null)
					{
						t += CurrentSession.Username;
					}
					t += ":" + e.Message;
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to update data server configuration:" + t, e);
					response.Status += e.Message;
				}
			}

			// The slot is cleared after use.
			this.CurrentUpdateDataServerConfig = null;

			return response;
		}

		/// <summary>
		/// Same exchange as UpdateDataServerConfiguration, but it reads the configuration. It waits
		/// on the get event, and GetServerConfigurationResponseCallback supplies the answer.
		/// </summary>
		public DataServerConfiguration GetDataServerConfiguration(DataServerConfiguration config)
		{
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetDataServerConfiguration:" + config.SiteGUID);
			DataServerConfiguration response = new DataServerConfiguration();
			response.SiteGUID = config.SiteGUID;
			response.Status = "Error retrieving data server configuration.";

			// The lock allows only one outstanding read per connection.
			lock (this.WaitForGetDataServerConfigurationSignalEventLockObject)
			{
				// The event is reset before the request is sent.
				this.oWaitForGetDataServerConfigurationSignalEvent.Reset();

				try
				{
					CDBCommunicationPacket packet = CreateResponseStringWithHeader(GETDATASERVERCONFIGURATIONREQUEST, config, 0);
					SendData(packet);
					// Up to 20000 ms are allowed for the site's answer.
					if (this.oWaitForGetDataServerConfigurationSignalEvent.WaitOne(20000))
					{
						response = this.CurrentGetDataServerConfig;
					}
					else
					{
						response.Status = "Time out waiting for response from site.";
						return response;
					}
				}
				catch (Exception e)
				{
					String t = "";
					if (CurrentSession.SiteToken != null)
					{
						t += CurrentSession.SiteToken;
					}
					if (CurrentSession.Username != null)
					{
						t += CurrentSession.Username;
					}
					t += ":" + e.Message;
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to get data server configuration:" + t, e);
					response.Status += e.Message;
				}
			}

			// The slot is cleared after use.
			this.CurrentGetDataServerConfig = null;

			return response;
		}

		/// <summary>
		/// Returns the data stores of the stored server configuration, using the same "first
		/// stored, else new one owned by user 1" choice as GetServerConfigurationCallback.
		/// </summary>
		protected CDBCommunicationPacket GetDataStoreListCallback(String command, Object obj, int messageid)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetDataStoreListCallback");

			ServerConfiguration config = new ServerConfiguration();
			config.OwnerID = 1;
			List<ServerConfiguration> configs = this.Database.GetAllObjects<ServerConfiguration>();

			if (configs.Count > 0)
			{
				config = configs[0];
			}

			return CreateResponseStringWithHeader(CDBBaseClass.DATASTORELIST, config.DataStores);
		}

		/// <summary>
		/// Receives a VOI detection verification and, on a site connection, passes it with the site
		/// to CDBServer. On a user connection it is logged and otherwise ignored.
		/// </summary>
		protected CDBCommunicationPacket VOIDetectionVerificationCallback(string command, object obj, int messageid)
		{
			VOIDetectionVerificationClass vdv = (VOIDetectionVerificationClass)obj;
			GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Received VOIDetection Verification for " + vdv.VOIDetectionVerificationDetails.NumberPlate);
			// Only site connections forward the verification.
			if (this.ConnectedSite != null)
			{
				this.CDBServer.VOIDetectionVerificationUpdate(this.ConnectedSite, vdv);
			}
			return null;
		}

		/// <summary>
		/// Sends a verification response to this connection on a worker thread, so the caller does
		/// not wait for the write. A null argument sends nothing.
		/// </summary>
		public void VOIDetectionVerificationResponse(VOIDetectionVerificationClass vdv)
		{
			if (vdv != null)
			{
				// SendData runs inside the worker thread.
				new TrackedThread(new ThreadStart(() =>
				{
					CDBCommunicationPacket packet = CreateResponseStringWithHeader(VOIDETECTIONVERIFICATIONRESPONSE, vdv, 0);
					this.SendData(packet);
				}
				))
				{
					// The thread name reads ConnectedSite, so it assumes this is a site
					// connection.
					Name = "VOIDetectionVerificationResponse: " + this.ConnectedSite.SiteDetails.Name
				}.Start()
				;
			}
		}
	}
}
