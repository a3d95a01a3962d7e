/*
 * Keeps one ActiveSiteClass for every site stored in the central object store, keyed by the site's
 * GUID. CreateActiveSites brings the set in line with the stored sites, ReloadSite does the same for
 * one site, and the lookups find a running site by GUID or by the token a data server logs in with.
 * Every change to ActiveSites is made under ActiveSitesLock on a copy that then replaces the
 * dictionary, so callers that loop over ActiveSites are never disturbed by a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.CentralDatabase.SiteManagement
{
    public class ActiveSiteManagerClass
    {
        protected CentralDatabaseServerClass CDBServer;
        protected object ActiveSitesLock = new object();

        /// <summary>
        /// Running sites keyed by Site.GUID.
        /// </summary>
        public Dictionary<string, ActiveSiteClass> ActiveSites { get; protected set; }

        public ActiveSiteManagerClass(CentralDatabaseServerClass server)
        {
            CDBServer = server;
            ActiveSites = new Dictionary<string, ActiveSiteClass>();
        }

        public void Start()
        {
            CreateActiveSites();
        }

        public void Shutdown()
        {
            lock (ActiveSitesLock)
            {
                foreach (ActiveSiteClass site in ActiveSites.Values)
                {
                    site.Shutdown();
                }
                ActiveSites = new Dictionary<string, ActiveSiteClass>();
            }
        }

        /// <summary>
        /// Starts a site for every stored site that has none yet, and shuts down the sites whose
        /// record is gone. Running sites that are still stored keep their connection.
        /// </summary>
        public void CreateActiveSites()
        {
            List<Site> sites = CDBServer.Database.GetAllObjects<Site>();
            lock (ActiveSitesLock)
            {
                Dictionary<string, ActiveSiteClass> active = new Dictionary<string, ActiveSiteClass>();
                foreach (Site site in sites)
                {
                    if (site.GUID == null || active.ContainsKey(site.GUID))
                    {
                        continue;
                    }
                    ActiveSiteClass activesite;
                    if (ActiveSites.TryGetValue(site.GUID, out activesite))
                    {
                        activesite.UpdateSiteDetails(site);
                    }
                    else
                    {
                        activesite = StartSite(site);
                    }
                    if (activesite != null)
                    {
                        active.Add(site.GUID, activesite);
                    }
                }
                foreach (var entry in ActiveSites)
                {
                    if (!active.ContainsKey(entry.Key))
                    {
                        entry.Value.Shutdown();
                    }
                }
                ActiveSites = active;
            }
        }

        protected ActiveSiteClass StartSite(Site site)
        {
            try
            {
                ActiveSiteClass activesite = new ActiveSiteClass(CDBServer, site);
                activesite.Start();
                return activesite;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to start site '" + site.Name + "': " + ex.Message, ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the site again from the store: a running site takes the new details, a new site is
        /// started, and a site that is no longer stored is shut down.
        /// </summary>
        public void ReloadSite(string guid)
        {
            Site stored = CDBServer.Database.GetAllObjects<Site>().Find(s => s.GUID == guid);
            lock (ActiveSitesLock)
            {
                ActiveSiteClass activesite;
                bool running = ActiveSites.TryGetValue(guid, out activesite);
                if (stored == null)
                {
                    if (running)
                    {
                        activesite.Shutdown();
                        Dictionary<string, ActiveSiteClass> active = new Dictionary<string, ActiveSiteClass>(ActiveSites);
                        active.Remove(guid);
                        ActiveSites = active;
                    }
                }
                else if (running)
                {
                    activesite.UpdateSiteDetails(stored);
                }
                else
                {
                    activesite = StartSite(stored);
                    if (activesite != null)
                    {
                        Dictionary<string, ActiveSiteClass> active = new Dictionary<string, ActiveSiteClass>(ActiveSites);
                        active.Add(guid, activesite);
                        ActiveSites = active;
                    }
                }
            }
        }

        public ActiveSiteClass GetSite(string guid)
        {
            ActiveSiteClass site = null;
            if (guid != null)
            {
                lock (ActiveSitesLock)
                {
                    ActiveSites.TryGetValue(guid, out site);
                }
            }
            return site;
        }

        public ActiveSiteClass GetSiteByToken(string token)
        {
            if (token == null || token.Length == 0)
            {
                return null;
            }
            lock (ActiveSitesLock)
            {
                return ActiveSites.Values.FirstOrDefault(s => s.SiteDetails.Token == token);
            }
        }

        /// <summary>
        /// Hands a data server's socket connection to the site that owns the token; null when no
        /// site has it.
        /// </summary>
        public ActiveSiteClass AssisgnConnectionToActiveSite(SocketServerClientClass connection, string token)
        {
            ActiveSiteClass site = GetSiteByToken(token);
            if (site != null)
            {
                site.SetConnection(connection);
            }
            return site;
        }

        public ActiveSiteClass AssisgnConnectionToActiveSite(WebSocketClientClass connection, string token)
        {
            ActiveSiteClass site = GetSiteByToken(token);
            if (site != null)
            {
                site.SetConnection(connection);
            }
            return site;
        }

        /// <summary>
        /// Called when a VOI database record has been stored: the running database takes the stored
        /// record first, then the sites that list it take their details again, so whether a site may
        /// query it follows the new record.
        /// </summary>
        public void CheckSitesUsingVOIDatabase(VOIDatabase voidb)
        {
            CDBServer.VOIDatamanager.ReloadDatabase(voidb.DatabaseID);
            List<ActiveSiteClass> sites;
            lock (ActiveSitesLock)
            {
                sites = ActiveSites.Values.Where(s => s.SiteDetails.VOIDatabaseGuids != null && s.SiteDetails.VOIDatabaseGuids.Contains(voidb.GUID)).ToList();
            }
            foreach (ActiveSiteClass site in sites)
            {
                site.UpdateSiteDetails(site.SiteDetails);
            }
        }

        /// <summary>
        /// Stores a camera's reported position in its site record, unless the camera is locked to
        /// its location.
        /// </summary>
        public void UpdateCameraPosition(long siteDatabaseID, int cameraID, float latitude, float longitude)
        {
            ActiveSiteClass activesite;
            lock (ActiveSitesLock)
            {
                activesite = ActiveSites.Values.FirstOrDefault(s => s.SiteDetails.DatabaseID == siteDatabaseID);
            }
            if (activesite == null)
            {
                return;
            }
            Camera camera = activesite.SiteDetails.GetCamera(cameraID);
            if (camera != null && !camera.LockedToLocation)
            {
                camera.Latitude = latitude;
                camera.Longitude = longitude;
                CDBServer.Database.StoreObject(new SessionDetails(), activesite.SiteDetails);
            }
        }

        /// <summary>
        /// Collects the pending verification requests of every site whose alerts the user may
        /// verify.
        /// </summary>
        public List<VOIDetectionVerificationClass> GetAllPendingVOIVerifications(User user)
        {
            List<VOIDetectionVerificationClass> ret = new List<VOIDetectionVerificationClass>();
            List<ActiveSiteClass> sites;
            lock (ActiveSitesLock)
            {
                sites = ActiveSites.Values.ToList();
            }
            foreach (ActiveSiteClass site in sites)
            {
                if (CDBServer.HasPermission(user, site.SiteDetails, Site.PermissionsEnum.VerifyAlerts))
                {
                    ret.AddRange(site.GetAllPendingVOIRequests());
                }
            }
            return ret;
        }

        public void BackgroundProcessing()
        {
            List<ActiveSiteClass> sites;
            lock (ActiveSitesLock)
            {
                sites = ActiveSites.Values.ToList();
            }
            foreach (ActiveSiteClass site in sites)
            {
                try
                {
                    site.BackgroundProcessing();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Background processing of site '" + site.SiteDetails.Name + "': " + ex.Message, ex);
                }
            }
        }
    }
}
