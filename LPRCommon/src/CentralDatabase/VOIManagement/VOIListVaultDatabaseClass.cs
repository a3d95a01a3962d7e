/*
 * Holds one watch list database in memory and answers plate lookups against it. Start loads every
 * stored entry into a list of exact plates and a list of wildcard plates, then creates the
 * housekeeping thread that expires entries every five minutes. The detection paths (GetVOI and
 * both QueryVOI overloads) compare a detected plate with both lists, alert the configured hit
 * sites, drop entries carrying a confidential level and, when verification is on, keep only
 * verified ones. FindVOI serves user searches under permission checks. Every entry point shares
 * the same pending, total, discarded and error counters, which GetStats reports.
 */
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace LPRCommon.CentralDatabase.VOIManagement
{
    public class VOIListVaultDatabaseClass : VOIDatabaseClass
    {
        /// <summary>
        /// Entries whose plate has no '*' or '?'. They are matched by case-insensitive string
        /// equality. The reference is replaced as a whole on reload and is read under the same lock
        /// as RegularExpressionVOI.
        /// </summary>
        protected List<VOI> VehiclesOfInterest;
        /// <summary>
        /// Entries whose plate contains '*' or '?'. On detection the stored plate is turned into an
        /// anchored pattern and tested against the detected plate.
        /// </summary>
        protected List<VOI> RegularExpressionVOI;
        /// <summary>
        /// Exact-plate entries grouped by VOI.hash of their plate, so several entries whose hash is
        /// equal share one list.
        /// </summary>
        protected SortedList<ulong, List<VOI>> HashVOIList;
        /// <summary>
        /// Time of the last expiry pass. Start resets it to DateTime.MinValue so the first
        /// housekeeping loop runs a pass at once.
        /// </summary>
        protected DateTime LastExpiryCheckRunTime;
        protected TrackedThread HousekeepingThread;
        /// <summary>
        /// Stop flag polled by Housekeeping. Shutdown sets it to end the loop.
        /// </summary>
        protected bool bEndHouseKeepingThread;
        /// <summary>
        /// Number of queries currently running. Every entry point reads it first, then raises it
        /// before working and lowers it after.
        /// </summary>
        protected long PendingQueries = 0;
        protected long DiscardedQueries = 0;
        protected long TotalQueries = 0;
        protected long ErrorQueries = 0;
        /// <summary>
        /// The base constructor receives the server and database. The lists start empty so that the
        /// lock in LoadVehicleDatabase and the query paths always has an object to lock on.
        /// </summary>
        public VOIListVaultDatabaseClass(CentralDatabaseServerClass server, VOIDatabase voi_db) : base(server, voi_db)
        {
            VehiclesOfInterest = new List<VOI>();
            RegularExpressionVOI = new List<VOI>();
            HashVOIList = new SortedList<ulong, List<VOI>>();
        }
        /// <summary>
        /// A database passed in replaces ActiveVOIDatabase before loading. Loading runs before the
        /// expiry time and stop flag are reset and before the housekeeping thread is created, so
        /// the thread's first pass sees the loaded lists.
        /// </summary>
        public override void Start(VOIDatabase voi_db = null)
        {
            if (voi_db != null)
            {
                ActiveVOIDatabase = voi_db;
            }
            LoadVehicleDatabase();
            LastExpiryCheckRunTime = DateTime.MinValue;
            bEndHouseKeepingThread = false;
            HousekeepingThread = new TrackedThread(() => { Housekeeping(); });
            HousekeepingThread.Start();
        }
        /// <summary>
        /// Builds new exact and wildcard lists from every stored entry of this database, then swaps
        /// both in under one lock. Readers therefore see either the old pair or the new pair, never
        /// one of each.
        /// </summary>
        protected void LoadVehicleDatabase()
        {
            List<VOI> new_vois = new List<VOI>();
            List<VOI> new_regx_vois = new List<VOI>();
            // The database record is fetched again by DatabaseID, so settings such as VerifyVOIs
            // and Enabled reflect what is stored.
            ActiveVOIDatabase = CDBServer.Database.GetObject<VOIDatabase>(null, DatabaseID);
            if (CDBServer.Database != null)
            {
                foreach (VOI voi in CDBServer.Database.GetAllObjects<VOI>(null, ActiveVOIDatabase.DatabaseID.ToString()))
                {
                    // Unverified entries get a status from the database setting. With VerifyVOIs
                    // they become PENDING and are withheld from detection results until verified.
                    // Without it they become VERIFIED. The change is made only on the loaded
                    // object and is not stored here.
                    if (voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Unknown)
                    {
                        if (ActiveVOIDatabase.VerifyVOIs)
                        {
                            voi.VehicleVerificationStatus = WSDefaults.VOIVerificationStatesEnum.Pending;
                        }
                        else
                        {
                            voi.VehicleVerificationStatus = WSDefaults.VOIVerificationStatesEnum.Verified;
                        }
                    }
                    // An entry that throws, for example one whose plate is null, is logged and
                    // skipped so that the rest of the list still loads.
                    try
                    {
                        // Any '*' or '?' sends the entry to the wildcard list. For example,
                        // "AB*12" goes there and "AB1234" goes to the exact list.
                        if (voi.NumberPlate.Contains("*") || voi.NumberPlate.Contains("?"))
                        {
                            new_regx_vois.Add(voi);
                        }
                        else
                        {
                            new_vois.Add(voi);
                            ulong vh = VOI.hash(voi.NumberPlate);
                            // The first entry for a hash creates its list. Later entries with the
                            // same hash are appended to that list.
                            if (HashVOIList.IndexOfKey(vh) >= 0)
                            {
                                HashVOIList[vh].Add(voi);
                            }
                            else
                            {
                                List<VOI> new_list = new List<VOI>();
                                new_list.Add(voi);
                                HashVOIList.Add(vh, new_list);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Unable to add vehicle to list: " + ex.ToString(), ex);
                    }
                }
            }
            // Both references are replaced inside the lock that the query paths also take before
            // copying them.
            lock (VehiclesOfInterest)
            {
                VehiclesOfInterest = new_vois;
                RegularExpressionVOI = new_regx_vois;
            }
        }

        /// <summary>
        /// The stop flag lets the loop finish its current pass. Because the idle loop sleeps only
        /// 500 ms, it normally exits well within the 3-second join. If it does not, the thread is
        /// aborted.
        /// </summary>
        public override void Shutdown()
        {
            if (HousekeepingThread.IsAlive)
            {
                bEndHouseKeepingThread = true;
                if (!HousekeepingThread.Join(3000))
                {
                    HousekeepingThread.Abort();
                }
            }
        }

        /// <summary>
        /// Loops until the stop flag is set. At most once every five minutes it walks both lists
        /// and handles entries whose ExpiryDate has passed. Such an entry gets ExpiryDate set to
        /// UNSET_DATETIME and its status set to VehicleVerificationStatusAfterExpiry, and it is
        /// stored through one session shared by the whole pass.
        /// </summary>
        protected void Housekeeping()
        {
            while (!bEndHouseKeepingThread)
            {
                // The pass runs only when the last run is more than five minutes old. Otherwise
                // the thread sleeps 500 ms, which keeps the stop flag checked about twice a
                // second.
                if (LastExpiryCheckRunTime.AddMinutes(5) < DateTime.Now)
                {
                    LastExpiryCheckRunTime = DateTime.Now;
                    LPRCommon.CentralDatabase.Database.SessionDetails session = new LPRCommon.CentralDatabase.Database.SessionDetails();
                    // The lists are read through the fields, not through a copy taken under the
                    // lock. A reload during the pass leaves this loop on the list it started with.
                    foreach (VOI voi in VehiclesOfInterest)
                    {
                        if (voi.ExpiryDate < DateTime.Now)
                        {
                            voi.ExpiryDate = WSDefaults.UNSET_DATETIME;
                            voi.VehicleVerificationStatus = voi.VehicleVerificationStatusAfterExpiry;
                            CDBServer.Database.StoreObject<VOI>(session, voi);
                        }
                    }
                    foreach (VOI voi in RegularExpressionVOI)
                    {
                        if (voi.ExpiryDate < DateTime.Now)
                        {
                            voi.ExpiryDate = WSDefaults.UNSET_DATETIME;
                            voi.VehicleVerificationStatus = voi.VehicleVerificationStatusAfterExpiry;
                            CDBServer.Database.StoreObject<VOI>(session, voi);
                        }
                    }
                }
                else
                {
                    Thread.Sleep(500);
                }
            }
        }
        /// <summary>
        /// Matches a detected plate against both lists. It sends every hit to each site in
        /// SiteGUIDsForHits and returns the hits that carry no confidential level. Verification
        /// status is not checked here; QueryVOI(PlateQuery, User) applies it afterwards.
        /// </summary>
        protected List<VOI> GetVOI(PlateQuery query)
        {
            // A disabled database returns null rather than an empty list. Callers must tell these
            // two cases apart.
            if (!ActiveVOIDatabase.Enabled)
            {
                return null;
            }
            List<VOI> results = new List<VOI>();
            Interlocked.Increment(ref TotalQueries);
            // The limit is checked before this query is counted as pending. A new query is dropped
            // once more than 50 are running: at 50 pending it proceeds and the count becomes 51,
            // at 51 it is dropped. A dropped query still counts toward TotalQueries and returns an
            // empty list.
            if(Interlocked.Read(ref PendingQueries) > 50)
            {
                Interlocked.Increment(ref DiscardedQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too many pending queries, query has been discarded.");
                return results;
            }

            Interlocked.Increment(ref PendingQueries);
            try
            {
                List<VOI> temp, temp2;
                // Copies both list references under the lock so this query works on one consistent
                // pair even if a reload swaps them midway.
                lock (VehiclesOfInterest)
                {
                    temp = VehiclesOfInterest;
                    temp2 = RegularExpressionVOI;
                }
                MicroStopwatch mc1 = new MicroStopwatch();
                mc1.Start();
                foreach (VOI voi in temp)
                {
                    // Unless the query asks for expired entries, an entry is skipped when its
                    // ExpiryDate is at or before the detection time.
                    if (!query.IncludeExpired && voi.ExpiryDate <= query.DetectionTime)
                    {
                        continue;
                    }
                    if (voi.NumberPlate.ToUpper() == query.NumberPlate.ToUpper())
                    {
                        VOI link_voi = voi;
                        // Sites are alerted before the confidential check. A hit that is later
                        // kept out of the results is still sent to every configured site.
                        if (ActiveVOIDatabase.SiteGUIDsForHits.Count > 0)
                        {
                            foreach (string site_guid in ActiveVOIDatabase.SiteGUIDsForHits)
                            {
                                CDBServer.ActiveSitesManager.GetSite(site_guid).SendVehicleDetection(query, link_voi);
                            }
                        }
                        bool include = true;
                        // Excludes the hit if any of its Levels appears in the database's
                        // ConfidentialLevels. For example, with confidential levels {3} an entry
                        // at levels {1, 3} is alerted but not returned.
                        if (ActiveVOIDatabase.ConfidentialLevels.Count > 0)
                        {
                            foreach (int level in ActiveVOIDatabase.ConfidentialLevels)
                            {
                                if (link_voi.Levels.Contains(level))
                                {
                                    include = false;
                                    break;
                                }
                            }

                        }
                        if (include)
                        {
                            results.Add(link_voi);
                        }
                    }
                }
                foreach (VOI voi in temp2)
                {
                    // Builds an anchored pattern from the stored plate: '*' becomes ".*" and '?'
                    // becomes ".". For example, "AB*1?" becomes "^AB.*1.$", which matches "ABX12"
                    // and, because of IgnoreCase, "abx12". As in the exact loop, expired entries
                    // are skipped unless the query asks for them.
                    if (!query.IncludeExpired && voi.ExpiryDate <= query.DetectionTime)
                    {
                        continue;
                    }
                    string temp3 = "^" + voi.NumberPlate + "$";
                    temp3 = temp3.Replace("*", ".*");
                    temp3 = temp3.Replace('?', '.');
                    if (Regex.IsMatch(query.NumberPlate, temp3, RegexOptions.IgnoreCase))
                    {
                        VOI link_voi = voi;
                        if (ActiveVOIDatabase.SiteGUIDsForHits.Count > 0)
                        {
                            foreach (string site_guid in ActiveVOIDatabase.SiteGUIDsForHits)
                            {
                                CDBServer.ActiveSitesManager.GetSite(site_guid).SendVehicleDetection(query, link_voi);
                            }
                        }
                        bool include = true;
                        if (ActiveVOIDatabase.ConfidentialLevels.Count > 0)
                        {
                            foreach (int level in ActiveVOIDatabase.ConfidentialLevels)
                            {
                                if (link_voi.Levels.Contains(level))
                                {
                                    include = false;
                                    break;
                                }
                            }

                        }
                        if (include)
                        {
                            results.Add(link_voi);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Interlocked.Increment(ref ErrorQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListVaultDatabase Error:" + er.Message, er);
            }
            Interlocked.Decrement(ref PendingQueries);
            return results;
        }

        /// <summary>
        /// Detection lookup made on behalf of a user. It runs GetVOI and then, with VerifyVOIs,
        /// keeps only VERIFIED and EMERGENCY_VERIFIED hits. The query is counted here and again
        /// inside GetVOI, so it adds two to TotalQueries and holds two pending slots while GetVOI
        /// runs.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, User user)
        {
            // Starts as null, so a query dropped by the pending limit returns null here, while
            // GetVOI and the site overload return an empty list.
            List<VOI> results = null;

            Interlocked.Increment(ref TotalQueries);
            if(Interlocked.Read(ref PendingQueries) > 50)
            {
                Interlocked.Increment(ref DiscardedQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too many pending queries, query from '" + user.UserName + "' has been discarded.");
                return results;
            }

            Interlocked.Increment(ref PendingQueries);
            try
            {
                List<VOI> vv = GetVOI(query);
                if (ActiveVOIDatabase.VerifyVOIs)
                {
                    results = new List<VOI>();
                    foreach (VOI voi in vv)
                    {
                        if (voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Emergency ||
                            voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Verified)
                        {
                            results.Add(voi);
                        }
                    }
                }
                else
                {
                    // Without verification, GetVOI's list is returned as it is, including null
                    // when the database is disabled.
                    results = vv;
                }
            }
            catch (Exception er)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListVaultDatabase Error:" + er.Message, er);
            }
            Interlocked.Decrement(ref PendingQueries);
            return results;
        }

        /// <summary>
        /// Detection lookup made for a site. It does the same matching, site alerts and
        /// confidential filtering as GetVOI but applies the verification filter inline, so it
        /// counts the query only once. The site is used only to name the sender in the discard
        /// message.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, ActiveSiteClass site)
        {
            if (!ActiveVOIDatabase.Enabled)
            {
                return null;
            }
            List<VOI> results = new List<VOI>();
            Interlocked.Increment(ref TotalQueries);
            if (Interlocked.Read(ref PendingQueries) > 50)
            {
                Interlocked.Increment(ref DiscardedQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too many pending queries, query from '" + site.SiteDetails.Name + "' has been discarded.");
                return results;
            }

            Interlocked.Increment(ref PendingQueries);
            try
            {
                List<VOI> temp, temp2;
                lock (VehiclesOfInterest)
                {
                    temp = VehiclesOfInterest;
                    temp2 = RegularExpressionVOI;
                }
                MicroStopwatch mc1 = new MicroStopwatch();
                mc1.Start();
                foreach (VOI voi in temp)
                {
                    if (!query.IncludeExpired && voi.ExpiryDate <= query.DetectionTime)
                    {
                        continue;
                    }
                    if (voi.NumberPlate.ToUpper() == query.NumberPlate.ToUpper())
                    {
                        VOI link_voi = voi;
                        if (ActiveVOIDatabase.SiteGUIDsForHits.Count > 0)
                        {
                            foreach (string site_guid in ActiveVOIDatabase.SiteGUIDsForHits)
                            {
                                CDBServer.ActiveSitesManager.GetSite(site_guid).SendVehicleDetection(query, link_voi);
                            }
                        }
                        bool include = true;
                        if (ActiveVOIDatabase.ConfidentialLevels.Count > 0)
                        {
                            foreach (int level in ActiveVOIDatabase.ConfidentialLevels)
                            {
                                if (link_voi.Levels.Contains(level))
                                {
                                    include = false;
                                    break;
                                }
                            }

                        }
                        if (include)
                        {
                            // With VerifyVOIs, only VERIFIED or EMERGENCY_VERIFIED hits are
                            // returned. Hits with any other status are still sent to the hit sites
                            // above.
                            if (ActiveVOIDatabase.VerifyVOIs)
                            {
                                if (voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Emergency ||
                                    voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Verified)
                                {
                                    results.Add(link_voi);
                                }
                            }
                            else
                            {
                                results.Add(link_voi);
                            }
                        }
                    }
                }
                foreach (VOI voi in temp2)
                {
                    // Same wildcard conversion as in GetVOI: the stored plate is the pattern and
                    // the detected plate is the input. Expired entries are skipped as above.
                    if (!query.IncludeExpired && voi.ExpiryDate <= query.DetectionTime)
                    {
                        continue;
                    }
                    string temp3 = "^" + voi.NumberPlate + "$";
                    temp3 = temp3.Replace("*", ".*");
                    temp3 = temp3.Replace('?', '.');
                    if (Regex.IsMatch(query.NumberPlate, temp3, RegexOptions.IgnoreCase))
                    {
                        VOI link_voi = voi;
                        if (ActiveVOIDatabase.SiteGUIDsForHits.Count > 0)
                        {
                            foreach (string site_guid in ActiveVOIDatabase.SiteGUIDsForHits)
                            {
                                CDBServer.ActiveSitesManager.GetSite(site_guid).SendVehicleDetection(query, link_voi);
                            }
                        }
                        bool include = true;
                        if (ActiveVOIDatabase.ConfidentialLevels.Count > 0)
                        {
                            foreach (int level in ActiveVOIDatabase.ConfidentialLevels)
                            {
                                if (link_voi.Levels.Contains(level))
                                {
                                    include = false;
                                    break;
                                }
                            }

                        }
                        if (include)
                        {
                            if (ActiveVOIDatabase.VerifyVOIs)
                            {
                                if (voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Emergency ||
                                    voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Verified)
                                {
                                    results.Add(link_voi);
                                }
                            }
                            else
                            {
                                results.Add(link_voi);
                            }
                        }
                    }
                }
                mc1.Stop();
            }
            catch (Exception er)
            {
                Interlocked.Increment(ref ErrorQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListVaultDatabase Error:" + er.Message, er);
            }
            Interlocked.Decrement(ref PendingQueries);
            return results;
        }

        /// <summary>
        /// User search. The user needs ViewList, ViewVOI or EditVOI on this database, or the result
        /// stays empty. With a plate in the query, both lists are searched by plate. Without one,
        /// every entry whose DatabaseID equals VOIDBID is listed. Status flags in the query decide
        /// which verification states are kept.
        /// </summary>
        public override WSVOISearchResultList FindVOI(WSVOISearch query, User user)
        {
            WSVOISearchResultList ret = new WSVOISearchResultList();

            Interlocked.Increment(ref TotalQueries);
            if (Interlocked.Read(ref PendingQueries) > 50)
            {
                Interlocked.Increment(ref DiscardedQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too many pending queries, query from '" + user.UserName + "' has been discarded.");
                // A dropped search returns an empty result list, not null.
                return ret;
            }

            Interlocked.Increment(ref PendingQueries);
            try
            {
                if (HasPermission(user.DatabaseID, VOIDatabase.PermissionsEnum.ViewList) ||
                    HasPermission(user.DatabaseID, VOIDatabase.PermissionsEnum.ViewVOI) ||
                    HasPermission(user.DatabaseID, VOIDatabase.PermissionsEnum.EditVOI))
                {
                    if (query.NumberPlate != null && query.NumberPlate.Length > 0)
                    {
                        foreach (VOI voi in VehiclesOfInterest)
                        {
                            // These filters go by verification status only. Expiry here means the
                            // EXPIRED status, not a comparison of ExpiryDate with a time as in the
                            // detection paths.
                            if (!query.IncludeSuspended && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Suspended)
                            {
                                continue;
                            }
                            if (!query.IncludePending && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Pending)
                            {
                                continue;
                            }
                            if (!query.IncludeEmergency && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Emergency)
                            {
                                continue;
                            }
                            if (!query.IncludeVerified && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Verified)
                            {
                                continue;
                            }
                            if (!query.IncludeExpired && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Expired)
                            {
                                continue;
                            }
                            bool match = voi.NumberPlate.ToLower() == query.NumberPlate.ToLower();
                            // Only users with ViewList may use wildcards in their search text.
                            // Users without it get exact, case-insensitive matches only.
                            if (!match && HasPermission(user.DatabaseID, VOIDatabase.PermissionsEnum.ViewList))
                            {
                                // The search text is escaped first, so only '*' and '?' act as
                                // wildcards and other characters match literally. For example,
                                // "AB?1*" escapes to "AB\?1\*" and becomes "^AB.1.*$", which
                                // matches a stored "ABC123".
                                string temp = Regex.Escape(query.NumberPlate);
                                temp = temp.Replace(@"\*", ".*");
                                temp = temp.Replace(@"\?", ".");
                                temp = "^" + temp + "$";
                                match = Regex.IsMatch(voi.NumberPlate, temp, RegexOptions.IgnoreCase);
                            }
                            if(match)
                            {
                                // Entries that convert to null are left out of the results without
                                // an error.
                                var vv = LPRCommon.CentralDatabase.CDBServer.WSocketServer.ClassConversionTool.Convert<WSVOI>(voi);
                                if(vv != null)
                                {
                                    WSVOISearchResult result = new WSVOISearchResult();
                                    result.Vehicle = vv;
                                    // Each result carries the user's permissions and this
                                    // database's GUID and name, so results from several databases
                                    // can be told apart.
                                    result.DatabasePermissions = GetPermissions(user);
                                    result.DatabaseGUID = GUID;
                                    result.DatabaseName = Name;
                                    ret.Records.Add(result);
                                }
                            }
                        }
                        foreach (VOI voi in RegularExpressionVOI)
                        {
                            if (!query.IncludeSuspended && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Suspended)
                            {
                                continue;
                            }
                            if (!query.IncludePending && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Pending)
                            {
                                continue;
                            }
                            if (!query.IncludeEmergency && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Emergency)
                            {
                                continue;
                            }
                            if (!query.IncludeVerified && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Verified)
                            {
                                continue;
                            }
                            if (!query.IncludeExpired && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Expired)
                            {
                                continue;
                            }
                            // For wildcard entries the roles are reversed: the stored plate is the
                            // pattern and the search text is the input. A search for "AB123"
                            // therefore finds the stored "AB*". This needs no ViewList permission.
                            string temp = "^" + voi.NumberPlate + "$";
                            temp = temp.Replace("*", ".*");
                            temp = temp.Replace('?', '.');
                            if (Regex.IsMatch(query.NumberPlate, temp, RegexOptions.IgnoreCase))
                            {
                                var vv = LPRCommon.CentralDatabase.CDBServer.WSocketServer.ClassConversionTool.Convert<WSVOI>(voi);
                                if (vv != null)
                                {
                                    WSVOISearchResult result = new WSVOISearchResult();
                                    result.Vehicle = vv;
                                    result.DatabasePermissions = GetPermissions(user);
                                    result.DatabaseGUID = GUID;
                                    result.DatabaseName = Name;
                                    ret.Records.Add(result);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no plate given, a listing is made only when VOIDBID is positive.
                        // Otherwise the result stays empty.
                        if (query.VOIDBID > 0)
                        {
                            // Exact and wildcard entries are joined into one list so both are
                            // filtered by the same status and database checks.
                            List<VOI> arl = new List<VOI>();
                            arl.AddRange(VehiclesOfInterest);
                            arl.AddRange(RegularExpressionVOI);
                            foreach (VOI voi in arl)
                            {
                                if (!query.IncludeSuspended && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Suspended)
                                {
                                    continue;
                                }
                                if (!query.IncludePending && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Pending)
                                {
                                    continue;
                                }
                                if (!query.IncludeEmergency && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Emergency)
                                {
                                    continue;
                                }
                                if (!query.IncludeVerified && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Verified)
                                {
                                    continue;
                                }
                                if (!query.IncludeExpired && voi.VehicleVerificationStatus == WSDefaults.VOIVerificationStatesEnum.Expired)
                                {
                                    continue;
                                }
                                // An entry is returned only when its DatabaseID equals the
                                // requested VOIDBID.
                                if (voi.DatabaseID == query.VOIDBID)
                                {
                                    var vv = LPRCommon.CentralDatabase.CDBServer.WSocketServer.ClassConversionTool.Convert<WSVOI>(voi);
                                    if (vv != null)
                                    {
                                        WSVOISearchResult result = new WSVOISearchResult();
                                        result.Vehicle = vv;
                                        result.DatabasePermissions = GetPermissions(user);
                                        result.DatabaseGUID = GUID;
                                        result.DatabaseName = Name;
                                        ret.Records.Add(result);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListVaultDatabase Error:" + er.Message, er);
                Interlocked.Increment(ref ErrorQueries);
            }
            Interlocked.Decrement(ref PendingQueries);
            return ret;
        }
        /// <summary>
        /// Reports the shared counters with the database's GUID and name. Status is always "OK",
        /// whatever the error count.
        /// </summary>
        public override WSDashboardVOIDatabaseStatus GetStats()
        {
            return new WSDashboardVOIDatabaseStatus() { PendingQueries = PendingQueries, DiscardedQueries = DiscardedQueries, TotalQueries = TotalQueries, Errors = ErrorQueries, Status = "OK", GUID = ActiveVOIDatabase.GUID, Name = ActiveVOIDatabase.Name };
        }
    }
}
