/*
 * Runs the central database server: Start opens the MySQL object store, loads the server
 * configuration, then starts the data store, VOI, site and user managers, the socket and JSON
 * servers, the WebSocket server and a housekeeping thread. Stop shuts them down. The managers and
 * servers are built with a reference to this object and reach the database and configuration
 * through it, so Database and Configuration must be set before they are created. Searches,
 * permission checks, logins and username reservations run against the active sites and stored
 * objects. Username reservations are shared, under a lock, between request code and the
 * housekeeping loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Threading;
using System.Reflection;

using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.UserManagement;
using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.VOIManagement;
using LPRCommon.CentralDatabase.Database.DataStore;
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;
using LPRCommon.Scheduler;
using LPRCommon.UI.Database;
using System.Windows.Forms;

namespace LPRCommon.CentralDatabase.CDBServer
{
    public class CentralDatabaseServerClass
    {
        /// <summary>
        /// Called once per searched site from that site's own worker thread, so calls for several
        /// sites can run at the same time.
        /// </summary>
        public delegate void VehicleSearchCallback(VehicleSearchResult results, Site site);

        /// <summary>
        /// Pending username claims, each valid for ten minutes from ReservationTime;
        /// ReserveUsername and the housekeeping loop read and change it only while locking the list
        /// itself.
        /// </summary>
        protected List<UsernameReservationClass> UsernameReservations;
        /// <summary>
        /// Threads started by VehicleSearch, added and removed while locking the list itself.
        /// </summary>
        protected List<Thread> ActiveWorkerThreads;
        protected TrackedThread HousekeepingThread;
        /// <summary>
        /// Checked once per pass by BackgroundProcessing; setting it true lets the housekeeping
        /// loop end within about a second.
        /// </summary>
        protected bool EndHousekeepingThread;
        protected WebSocketServerClass RESTServer;

        public SocketServerClass DSServer { get; set; }
        public JSONServerClass ClientServer { get; set; }
        public ObjectDatabaseBaseClass Database { get; set; }
        public ActiveSiteManagerClass ActiveSitesManager { get; set; }
        public ActiveUsersManagerClass ActiveUsersManager { get; set; }
        public VOIDatabaseManagerClass VOIDatamanager { get; set; }
        public VehicleDetectionDataStoreManagerClass DataStoreManager { get; set; }
        public TaskSchedulerProcessorClass TaskScheduler { get; set; }

        public string RecommendedClientVersion { get { return Configuration.RecommendedClientVersion; } }

        /// <summary>
        /// Yields -1 until a configuration has been loaded, which Start does through
        /// ReloadServerConfiguration.
        /// </summary>
        public long SuperAdminID 
        { 
            get 
            {
                if (Configuration != null)
                {
                    return Configuration.SuperAdministratorID;
                }
                return -1; 
            } 
        }
        public long SuperAdminGroupID 
        { 
            get 
            {
                if (Configuration != null)
                {
                    return Configuration.SuperAdministratorGroupID;
                }
                return -1; 
            } 
        }

        /// <summary>
        /// Username is stored in lower case; ClientGUID lets the client that made a claim ask for
        /// the same name again without being refused.
        /// </summary>
        protected class UsernameReservationClass
        {
            public string Username;
            public DateTime ReservationTime;
            public string ClientGUID;
        }
        /// <summary>
        /// Assigned only by ReloadServerConfiguration, so it is null until Start has called that.
        /// </summary>
        public ServerConfiguration Configuration
        {
            get;
            protected set;
        }

        /// <summary>
        /// Key handed to the MySQL object database in Start; a non-null password argument to Start
        /// replaces it.
        /// </summary>
        string EncryptionPassword = "YOUR_ENCRYPTION_PASSWORD";

        /// <summary>
        /// Where Start finds the MySQL object store; set them before Start (a program reads them
        /// from its settings).
        /// </summary>
        public string DatabaseServer { get; set; } = "127.0.0.1";
        public string DatabaseName { get; set; } = "verifydb";
        public string DatabaseUsername { get; set; } = "admin";
        public string DatabasePassword { get; set; } = "YOUR_DB_PASSWORD";
        /// <summary>Ports Start listens on: the socket server, and the WebSocket server (https; ws on the next port).</summary>
        public int SocketPort { get; set; } = 6285;
        public int WebSocketPort { get; set; } = 7200;
        /// <summary>
        /// Only prepares the shared lists; nothing connects or listens until Start.
        /// </summary>
        public CentralDatabaseServerClass()
        {
            this.ActiveWorkerThreads = new List<Thread>();
            this.UsernameReservations = new List<UsernameReservationClass>();
        }

        /// <summary>
        /// Order matters: the database and configuration must be in place before the managers and
        /// servers are built, because each receives this object and reads Database or Configuration
        /// from it. For example, SocketServerClass copies Database in its constructor.
        /// </summary>
        public void Start(string password = null)
        {
            TaskScheduler = new TaskSchedulerProcessorClass();
            TaskScheduler.Start();
            if (password != null)
            {
                EncryptionPassword = password;
            }
            MySQLObjectDatabaseClass database = new MySQLObjectDatabaseClass(EncryptionPassword);
            database.Database = DatabaseName;
            database.Username = DatabaseUsername;
            database.Password = DatabasePassword;
            database.Server = DatabaseServer;
            // If the store can't be reached, the operator is asked through a message box whether
            // to create it, using credentials typed into a login form. Declining or cancelling
            // leaves the same database object in place, and startup goes on.
            if (!database.CheckDatabase())
            {
                if (MessageBox.Show("Unable to access the database, would you like to create a new database?", "Create New Database", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    DatabaseLoginDetailsForm loginForm = new DatabaseLoginDetailsForm();
                    if (loginForm.ShowDialog() == DialogResult.OK)
                    {
                        database.CreateDatabase(loginForm.UserName, loginForm.Password);
                    }
                }
            }
            this.Database = database;

            // At this point the data store and site managers are still null, so this call only
            // loads the configuration and restarts nothing.
            ReloadServerConfiguration();

            this.DataStoreManager = new VehicleDetectionDataStoreManagerClass(this);
            this.DataStoreManager.Start();

            this.VOIDatamanager = new VOIDatabaseManagerClass(this);
            this.VOIDatamanager.Start();

            this.ActiveSitesManager = new ActiveSiteManagerClass(this);
            this.ActiveSitesManager.Start();

            this.ActiveUsersManager = new ActiveUsersManagerClass(this);
            this.ActiveUsersManager.Start();

            // The object initializer runs after the SocketServerClass constructor, so SocketPort
            // overrides that class's own default port.
            this.DSServer = new SocketServerClass(this) { ListenPort = SocketPort };
            this.DSServer.StartServer();

            this.ClientServer = new JSONServerClass(this);
            this.ClientServer.StartServer();

            //Create housekeeping thread
            if (this.HousekeepingThread != null)
            {
                // A repeated Start first stops any earlier housekeeping thread, giving it 3
                // seconds to see the flag and exit before it is aborted.
                this.EndHousekeepingThread = true;
                if (!this.HousekeepingThread.Join(3000))
                {
                    this.HousekeepingThread.Abort();
                }
                this.HousekeepingThread = null;
            }

            this.RESTServer = new WebSocketServerClass(this, "*", WebSocketPort);
            this.RESTServer.Start();

            // Cleared before the new thread starts; otherwise, after an earlier Stop, its loop
            // would end at once.
            this.EndHousekeepingThread = false;
            this.HousekeepingThread = new TrackedThread(new ThreadStart(() => { BackgroundProcessing(); }));
            this.HousekeepingThread.Name = "Housekeeping Thread";
            this.HousekeepingThread.Start();
        }
        /// <summary>
        /// Requires a prior Start, because every manager and server is used here without a null
        /// check. The housekeeping thread stops first, so its loop no longer calls the site manager
        /// while that shuts down. Each later step is logged after it returns.
        /// </summary>
        public void Stop()
        {
            if (this.HousekeepingThread != null)
            {
                this.EndHousekeepingThread = true;
                if (!this.HousekeepingThread.Thread.Join(3000))
                {
                    this.HousekeepingThread.Thread.Abort();
                }
                this.HousekeepingThread = null;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Stopped housekeeping thread.");
            this.ClientServer.StopServer();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "JSON client server shut down.");
            this.DSServer.StopServer();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Data Server client server shut down.");
            this.ActiveSitesManager.Shutdown();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Site manager shut down.");
            this.ActiveUsersManager.Shutdown();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "User manager shut down.");
            this.VOIDatamanager.Shutdown();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "VOI database manager shut down.");
            this.DataStoreManager.ShutDown();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Data Store manager shut down.");
            this.RESTServer.Stop();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "REST Server shut down.");
            this.TaskScheduler.Shutdown();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "TaskScheduler shut down.");
        }
        public void ReloadServerConfiguration()
        {
            List<ServerConfiguration> servconfigs = this.Database.GetAllObjects<ServerConfiguration>();
            if (servconfigs.Count > 0)
            {
                Configuration = servconfigs[0];
            }
            if(servconfigs.Count==0)
            {
                Configuration = new ServerConfiguration();
            }
            if (Configuration.RecommendedClientVersion == null || Configuration.RecommendedClientVersion.Length == 0)
            {
                Configuration.RecommendedClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            if (this.DataStoreManager != null)
            {
                this.DataStoreManager.ShutDown();
                this.DataStoreManager.Start();
            }
            if (this.ActiveSitesManager != null)
            {
                this.ActiveSitesManager.Shutdown();
                this.ActiveSitesManager.Start();
            }
        }
        
        /// <summary>
        /// Starts one worker thread per active site that the user may search and that
        /// vsp.SearchSites names by GUID; an empty SearchSites selects every site. It returns at
        /// once with the name and GUID of each site a search was started for, and results arrive
        /// later through callback. Example: with three active sites, SearchSites naming two of
        /// them, and Search permission on only one of those two, one thread starts and the list
        /// holds one pair.
        /// </summary>
        public List<KeyValuePair<string,string>> VehicleSearch(VehicleSearchParameters vsp, User user, VehicleSearchCallback callback)
        {
            List<KeyValuePair<string,string>> SitesSearching = new List<KeyValuePair<string,string>>();

            //Loop through all sites
            foreach (var entry in this.ActiveSitesManager.ActiveSites)
            {
                // A failure while setting up one site is logged, and the loop goes on to the next
                // site.
                try
                {
                    ActiveSiteClass activesite = entry.Value;
                    bool siteselected = true;
                    if (vsp.SearchSites.Count > 0)
                    {
                        siteselected = vsp.SearchSites.FindIndex(a => a.GUID.ToString() == entry.Value.SiteDetails.GUID) != -1;
                    }
                    if(siteselected && HasPermission(user, activesite.SiteDetails, Site.PermissionsEnum.Search))
                    {
                        SitesSearching.Add(new KeyValuePair<string, string>(activesite.SiteDetails.Name,activesite.SiteDetails.GUID));

                        TrackedThread thread = new TrackedThread(new ThreadStart(() =>
                            {
                                try
                                {
                                    VehicleSearchResult result = activesite.FindVehicleDetections(vsp);
                                    result.SearchParametersGUID = vsp.GUID;
                                    result.SiteGUID = activesite.SiteDetails.GUID;

                                    callback(result,activesite.SiteDetails);

                                    // Reached only after the search and the callback both return;
                                    // an exception from either is logged instead.
                                    lock (this.ActiveWorkerThreads)
                                    {
                                        this.ActiveWorkerThreads.Remove(Thread.CurrentThread);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Error in performing search on site '"+entry.Value.SiteDetails.Name+"':"+ex.Message,ex);
                                }
                            }));
                        // The thread is registered before it starts, so the worker's own Remove
                        // can't run ahead of this Add.
                        lock (this.ActiveWorkerThreads)
                        {
                            this.ActiveWorkerThreads.Add(thread.Thread);
                        }
                        thread.Name = "CDB Database server Worker thread";
                        thread.Start();
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Error in initiating search on site '"+entry.Value.SiteDetails.Name+"':"+ex.Message,ex);
                }
            }
            return SitesSearching;
        }


        public bool HasPermission(User user, PermissionsObject dbobject, Enum Permission)
        {
            if (user == null)
            {
                return false;
            }
            return HasPermission(user.DatabaseID, dbobject, Permission);
        }

        /// <summary>
        /// Checks in order. A zero ID is refused, and the owner and the super administrator are
        /// granted. Otherwise every stored user group is loaded, and the user passes if any group
        /// listing them is the super administrator group or holds Permission on dbobject. Example:
        /// user 7 belongs to groups 3 and 5, and only group 5 holds the permission, so the check
        /// passes on reaching group 5.
        /// </summary>
        public bool HasPermission(long user_dbid, PermissionsObject dbobject, Enum Permission)
        {
            if (user_dbid == 0)
            {
                return false;
            }
            if (user_dbid == dbobject.OwnerID)
            {
                return true;
            }
            if (user_dbid == SuperAdminID)
            {
                return true;
            }

            SessionDetails sd = new SessionDetails();
            sd.SessionID = 0;
            sd.UserID = 0;

            List<UserGroup> groups = this.Database.GetAllObjects<UserGroup>(sd);
            foreach (UserGroup group in groups)
            {
                foreach (long memberid in group.MemberIDs)
                {
                    if (memberid == user_dbid)
                    {
                        if (group.DatabaseID == SuperAdminGroupID)
                        {
                            return true;
                        }
                        if (dbobject.CheckGroupPermission(group.DatabaseID, Permission))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Only the owner gets the permission list; any other user, including the super
        /// administrator, gets an empty list.
        /// </summary>
        public List<string> GetPermissions(User user, PermissionsObject dbobject)
        {
            if (dbobject.OwnerID == user.DatabaseID)
            {
                return dbobject.GetAllPermissionsAsString();
            }

            return new List<string>();
        }


        #region Graph Functionality
        /// <summary>
        /// Adds one entry for each active site that the user holds CameraStats permission on and
        /// that csr.SiteGUIDs names; an empty SiteGUIDs means every permitted site. The reply
        /// carries back csr.QueryID.
        /// </summary>
        public CameraStatisticsForSitesResult GetCameraStatistics(CameraStatisticsRequest csr, User user)
        {

            CameraStatisticsForSitesResult ret = new CameraStatisticsForSitesResult();
            ret.QueryID = csr.QueryID;
            ret.Sites = new List<SiteCameraStatisticsResult>(); 
            foreach (var entry in this.ActiveSitesManager.ActiveSites)
            {
                if (HasPermission(user, entry.Value.SiteDetails, Site.PermissionsEnum.CameraStats))
                {
                    bool selected = true;
                    if (csr.SiteGUIDs.Count > 0)
                    {
                        if (!csr.SiteGUIDs.Contains(entry.Value.SiteDetails.GUID))
                        {
                            selected = false;
                        }
                    }
                    if (selected)
                    {
                        SiteCameraStatisticsResult sitestat = new SiteCameraStatisticsResult();
                        sitestat.SiteGUID = entry.Value.SiteDetails.GUID;
                        sitestat.Name = entry.Value.SiteDetails.Name;
                        sitestat.CameraStats = entry.Value.GetCameraStats(csr);
                        ret.Sites.Add(sitestat);
                    }
                }
            }
            return ret;
        }
        #endregion


        #region User Management
        /// <summary>
        /// Looks for a stored user whose username and password both match exactly, with case
        /// mattering. It returns a SessionDetails holding the first match's ID, or null when none
        /// matches.
        /// </summary>
        public SessionDetails Login(string username, string password)
        {
            SessionDetails sd = null;
            SessionDetails sd2 = new SessionDetails();

            List<User> users = this.Database.GetAllObjects<User>(sd2);
            foreach (User user in users)
            {
                if (user.UserName == username && user.Password == password)
                {
                    sd = sd2;
                    sd.UserID = user.DatabaseID;
                    break;
                }
            }

            return sd;
        }

        /// <summary>
        /// Refuses the name if a stored user already has it, compared without regard to case, or if
        /// another client holds an unexpired claim on it. It returns true without renewing the
        /// claim when the same client GUID already holds it. Otherwise it adds a new ten-minute
        /// claim. Example: client A reserves "Bob" at 10:00; client B asking for "bob" at 10:05 is
        /// refused, but at 10:11 A's claim has expired and B gets a new claim.
        /// </summary>
        public bool ReserveUsername(string username, string GUID)
        {
            //Check if already present
            foreach (User user in this.Database.GetAllObjects<User>())
            {
                if (user.UserName.ToLower() == username.ToLower())
                {
                    return false;
                }
            }

            //Check if already reserved
            lock (this.UsernameReservations)
            foreach (UsernameReservationClass ur in this.UsernameReservations)
            {
                // A claim counts only while it is under ten minutes old; expired claims are
                // skipped here and removed later by BackgroundProcessing.
                if(ur.ReservationTime.AddMinutes(10)>DateTime.Now)
                {
                    if (ur.Username.ToLower() == username.ToLower())
                    {
                        if (GUID == ur.ClientGUID)
                        {
                            //Switch this into a re-reservation
                            return true;
                        }
                        return false;
                    }
                }
            }

            //Reserve username
            UsernameReservationClass urc = new UsernameReservationClass();
            urc.ReservationTime = DateTime.Now;
            urc.ClientGUID = GUID;
            urc.Username = username.ToLower();

            lock (this.UsernameReservations)
            this.UsernameReservations.Add(urc);

            return true;
        }
        #endregion
        #region VOI Management
        /// <summary>
        /// Each DatabaseSiteConfigs entry maps a VOI database ID to site GUID strings. An entry
        /// applies if its list holds guid or the string form of Guid.Empty, which makes it apply to
        /// every site. IDs that the VOI manager returns null for are left out.
        /// </summary>
        public List<VOIDatabaseClass> GetCompulsoryDatabases(string guid)
        {
            List<VOIDatabaseClass> ret = new List<VOIDatabaseClass>();
            List<string> voiids = new List<string>();

            //check this site
            Guid emptyguid = Guid.Empty;
            string emptystring = emptyguid.ToString();
            foreach (var entry in Configuration.CompulsoryDatabases.DatabaseSiteConfigs)
            {
                int res1 = entry.Value.FindIndex(a => a == guid);
                int res2 = entry.Value.FindIndex(a => a == emptystring);
                if (res1 >= 0 || res2>=0)
                {
                    voiids.Add(entry.Key);
                }
            }

            foreach (string id in voiids)
            {
                VOIDatabaseClass voidb = this.VOIDatamanager.GetVOIDatabase(id);
                if (voidb != null)
                {
                    ret.Add(voidb);
                }
            }

            return ret;
        }
        #endregion
        /// <summary>
        /// About once a second, lets the site manager do its periodic work and removes expired
        /// username reservations, until EndHousekeepingThread is set.
        /// </summary>
        public void BackgroundProcessing()
        {
            while (!EndHousekeepingThread)
            {
                Thread.Sleep(1000);
                ActiveSitesManager.BackgroundProcessing();

                //Username reservation cleanup system
                lock (this.UsernameReservations)
                foreach (UsernameReservationClass ur in this.UsernameReservations)
                {
                    if (ur.ReservationTime.AddMinutes(10) < DateTime.Now)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug,"Removing expired username reservation:"+ur.Username);
                        // Removes at most one expired reservation per pass. Breaking right after
                        // Remove stops the foreach from going on over a changed list, which would
                        // throw, so five expired claims take about five seconds to clear.
                        UsernameReservations.Remove(ur);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Hands the verification to the site first, then to the user manager.
        /// </summary>
        public void VOIDetectionVerificationUpdate(ActiveSiteClass site,VOIDetectionVerificationClass vdv)
        {
            site.VOIDetectionVerificationFromDataServer(vdv);

            this.ActiveUsersManager.VOIDetectionVerificationUpdate(site, vdv);
        }

    }
}
