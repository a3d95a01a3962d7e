/*
 * Keeps one running handler for each watch-list database record held by the central server, and
 * lets callers check plates or search records across every list the user may query. LoadDatabases
 * builds the set at start-up and ReloadDatabase restarts or adds a single list later. Both go from
 * the record's ListType to a handler, call Start on it and only then add it to DatabaseList. A
 * housekeeping thread runs next to the handlers and merges a downloaded make and model list into
 * the server's stored copy once every 24 hours. Shutdown stops that thread first, then each
 * handler.
 */
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.VOIManagement.CLEInterface;
using LPRCommon.CentralDatabase.VOIManagement.GTAP;
using LPRCommon.CentralDatabase.VOIManagement.ITS;
using LPRCommon.CentralDatabase.VOIManagement.Seldelor;
using LPRCommon.CentralDatabase.VOIManagement.COVID19;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex;
using ObvoBex.WebClient.Types;
using System;
using System.Collections.Generic;
using System.Threading;
using static LPRCommon.CentralDatabase.Types.VOIDatabase;

namespace LPRCommon.CentralDatabase.VOIManagement
{
    public class VOIDatabaseManagerClass
    {
        private List<VOIDatabaseClass> DatabaseList; //Our VOI Databases we are manager
        private CentralDatabaseServerClass CDBServer; //Our central server

        /// <summary>
        /// Set only by Shutdown; the housekeeping loop checks it between passes and exits when it
        /// is true.
        /// </summary>
        protected bool EndHousekeepingThread;
        protected TrackedThread HousekeepingThread;

        /// <summary>
        /// Starting at MinValue makes the first housekeeping pass treat the 24 hours as already
        /// past, so makes and models are fetched right after Start.
        /// </summary>
        protected DateTime LastMakeModeulUpdateTime = DateTime.MinValue;

        /// <summary>
        /// UpdateVehicleMakeModels replaces this whole list rather than changing it in place, so a
        /// caller holding the old reference keeps the older contents.
        /// </summary>
        public List<WSVehicleMake> MakeModelList;

        public VOIDatabaseManagerClass(CentralDatabaseServerClass server)
        {
            CDBServer = server;
            DatabaseList = new List<VOIDatabaseClass>();
            MakeModelList = new List<WSVehicleMake>();
        }

        public void Start()
        {
            // The housekeeping thread never touches DatabaseList, so starting it before the lists
            // load lets both run independently.
            HousekeepingThread = new TrackedThread(new ThreadStart(delegate { Housekeeping(); })) { Name = " Database Manager Housekeeping Thread" };
            HousekeepingThread.Start();

            LoadDatabases();
        }
        
        /// <summary>
        /// Shuts down and drops every current handler before rebuilding, so calling this again
        /// never leaves two handlers running for the same record.
        /// </summary>
        protected void LoadDatabases()
        {
            foreach (VOIDatabaseClass d in DatabaseList)
            {
                d.Shutdown();
            }
                      
            DatabaseList.Clear();

            try
            {
                // With no database object the method returns an empty DatabaseList without raising
                // an error.
                if (CDBServer.Database != null)
                {
                    List<LPRCommon.CentralDatabase.Types.VOIDatabase> SysDatabase = CDBServer.Database.GetAllObjects<LPRCommon.CentralDatabase.Types.VOIDatabase>();

                    foreach (LPRCommon.CentralDatabase.Types.VOIDatabase db in SysDatabase)
                    {
                        VOIDatabaseClass x = null;

                        if (db.ListType == VOIListType.Internal)
                        {
                            x = new VOIListVaultDatabaseClass(CDBServer, db);
                        }
                        else if (db.ListType == VOIListType.Seldelor)
                        {
                            x = new VOIListSeldelorServerClass(CDBServer, db);
                        }
                        else if (db.ListType == VOIListType.ITS)
                        {
                            x = new VOIListITSServerClass(CDBServer, db);
                        }
                        else if (db.ListType == VOIListType.CLE)
                        {
                            x = new VOIListCLEServerClass(CDBServer, db);
                        }
                        else if (db.ListType == VOIListType.GTAP)
                        {
                            x = new GTAPVersionOneServerClass(CDBServer, db);
                        }
                        else if (db.ListType == VOIListType.COVID19)
                        {
                            x = new VOIListCovid19ServerClass(CDBServer, db);
                        }

                        // A ListType matching none of the branches leaves x null, so that record
                        // is skipped and gets no handler.
                        if (x != null)
                        {
                            x.Start();
                            DatabaseList.Add(x);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // One failing record stops the loop, but handlers already started and added stay
                // in DatabaseList.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error loading databases: " + e.Message, e);
            }
        }

        public void Shutdown()
        {
            EndHousekeepingThread = true;
            // Waits up to 3000 ms; the loop sleeps 250 ms between checks, so it normally ends in
            // time unless a make and model update is still running.
            if (!HousekeepingThread.Join(3000))
            {
                HousekeepingThread.Abort();
            }

            foreach (VOIDatabaseClass d in DatabaseList)
            {
                d.Shutdown();
            }
            DatabaseList.Clear();
        }

        /// <summary>
        /// Returns the first handler whose GUID matches exactly with an ordinal string compare, or
        /// null if none does.
        /// </summary>
        public VOIDatabaseClass GetVOIDatabase(string guid)
        {
            foreach (VOIDatabaseClass d in DatabaseList)
            {
                if (d.GUID == guid) return d;
            }

            return null;
        }

        public List<VOIDatabaseClass> GetVOIDatabases()
        {
            // Returns the live field, not a copy, so later loads, reloads and shutdowns show up in
            // the caller's list.
            return DatabaseList;
        }

        /// <summary>
        /// A handler already running for this ID is restarted with a freshly read record; otherwise
        /// the record is read and a new handler is built the same way LoadDatabases does it.
        /// </summary>
        public void ReloadDatabase(long databaseid)
        {
            foreach (VOIDatabaseClass db in DatabaseList)
            {
                if (db.DatabaseID == databaseid)
                {
                    LPRCommon.CentralDatabase.Types.VOIDatabase voiDB = CDBServer.Database.GetObject<LPRCommon.CentralDatabase.Types.VOIDatabase>(null, databaseid);
                    db.Shutdown();
                    db.Start(voiDB);
                    return;
                }
            }

            LPRCommon.CentralDatabase.Types.VOIDatabase newDB = CDBServer.Database.GetObject<LPRCommon.CentralDatabase.Types.VOIDatabase>(null, databaseid);

            // An ID with no stored record adds nothing.
            if (newDB != null)
            {
                VOIDatabaseClass x = null;

                if (newDB.ListType == VOIListType.Internal)
                {
                    x = new VOIListVaultDatabaseClass(CDBServer, newDB);
                }
                else if (newDB.ListType == VOIListType.Seldelor)
                {
                    x = new VOIListSeldelorServerClass(CDBServer, newDB);
                }
                else if (newDB.ListType == VOIListType.ITS)
                {
                    x = new VOIListITSServerClass(CDBServer, newDB);
                }
                else if (newDB.ListType == VOIListType.CLE)
                {
                    x = new VOIListCLEServerClass(CDBServer, newDB);
                }
                else if (newDB.ListType == VOIListType.GTAP)
                {
                    x = new GTAPVersionOneServerClass(CDBServer, newDB);
                }
                else if (newDB.ListType == VOIListType.COVID19)
                {
                    x = new VOIListCovid19ServerClass(CDBServer, newDB);
                }

                if (x != null)
                {
                    x.Start();
                    DatabaseList.Add(x);
                }
            }
        }

        public WSVOISearchResultList FindVOI(LPRCommon.CentralDatabase.Types.User user, WSVOISearch search)
        {
            PlateQuery pq = new PlateQuery();
            pq.NumberPlate = search.NumberPlate;
            pq.IncludeExpired = search.IncludeExpired;
            pq.IncludeSuspended = search.IncludeSuspended;
            WSVOISearchResultList voiList = new WSVOISearchResultList() { Records = new List<WSVOISearchResult>() };

            // A search is limited to one list only when it has both a GUID and a nonzero VOIDBID;
            // if either is missing, every list the user may query is searched.
            if (search.DatabaseGUID != null && search.VOIDBID != 0)
            {
                foreach (VOIDatabaseClass db in DatabaseList)
                {
                    // Permission is still checked when a list is named, so a named list the user
                    // may not query gives an empty result rather than an error.
                    if (db.GUID == search.DatabaseGUID && db.CanUserQueryDatabase(user))
                    {
                        WSVOISearchResultList results = db.FindVOI(search, user);
                        // A handler may return null; that counts as no matches, so the merged list
                        // only ever holds real records.
                        if (results != null)
                        {
                            voiList.Records.AddRange(results.Records);
                        }
                    }
                }
            }
            else
            {
                foreach (VOIDatabaseClass db in DatabaseList)
                {
                    if (db.CanUserQueryDatabase(user))
                    {
                        WSVOISearchResultList results = db.FindVOI(search, user);
                        if (results != null)
                        {
                            voiList.Records.AddRange(results.Records);
                        }
                    }
                }
            }

            return voiList;
        }

        /// <summary>
        /// Result starts false and turns true once any permitted list returns at least one record,
        /// so an empty or null answer from every list leaves it false.
        /// </summary>
        public PlateQueryResult UserCheckPlate(LPRCommon.CentralDatabase.Types.User user, PlateQuery pq)
        {
            PlateQueryResult result = new PlateQueryResult();
            result.Result = false;

            foreach (VOIDatabaseClass db in DatabaseList)
            {
                if (db.CanUserQueryDatabase(user))
                {
                    List<LPRCommon.CentralDatabase.Types.VOI> voiList = db.QueryVOI(pq, user);
                    if (voiList != null)
                    {
                        foreach (LPRCommon.CentralDatabase.Types.VOI voi in voiList)
                        {
                            // Each hit is tagged with the GUID and name of the list it came from,
                            // because the results of all lists are merged into one VOIList.
                            voi.VOIDatabaseGUID = db.GUID;
                            voi.VOIDatabaseName = db.Name;
                            result.VOIList.Add(voi);
                            result.Result = true;
                        }
                    }
                }
            }

            return result;
        }

        protected void Housekeeping()
        {
            while (!EndHousekeepingThread)
            {
                // The time is stored before the update runs, so the next update starts 24 hours
                // after this one began; a run started at 09:00 is next due once Now passes 09:00
                // the following day.
                if (LastMakeModeulUpdateTime.AddHours(24) < DateTime.Now)
                {
                    LastMakeModeulUpdateTime = DateTime.Now;
                    try
                    {
                        UpdateVehicleMakeModels();
                    }
                    catch (Exception e)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating vehicle makes and models: " + e.Message, e);
                    }
                }
                else
                {
                    //Sleep for a bit
                    Thread.Sleep(250);
                }
            }
        }

        public void UpdateVehicleMakeModels()
        {
            // One session is used for the read, every store and the final reload.
            LPRCommon.CentralDatabase.Database.SessionDetails session = new LPRCommon.CentralDatabase.Database.SessionDetails();

            //Lets pull down the list of VehicleMakes & Models
            VehicleMakeModelDownloader vmDownloader = new VehicleMakeModelDownloader();
            List<WSVehicleMake> downloadedList = vmDownloader.GetVehicleMakeModels();
            List<WSVehicleMake> existList = CDBServer.Database.GetAllObjects<WSVehicleMake>(session);
            // Holds each make name that gained a new entry or new models, at most once, so each
            // changed make is stored only one time.
            List<string> updatedMakes = new List<string>();

            foreach (WSVehicleMake dlVM in downloadedList)
            {
                // Existing makes are matched by exact make name.
                WSVehicleMake Current = existList.Find(a => a.Make == dlVM.Make);
                if (Current == null)
                {
                    // A new make is added to existList, so a later entry with the same name in the
                    // download is merged into it instead of being added again.
                    existList.Add(dlVM);
                    if (updatedMakes.FindIndex(a => a == dlVM.Make) == -1)
                    {
                        updatedMakes.Add(dlVM.Make);
                    }
                }
                else
                {
                    // Only models that are missing get appended, so existing models are never
                    // removed; if A has [X] and the download gives A [X, Y], Y is appended and A
                    // is stored once.
                    foreach (string model in dlVM.Models)
                    {
                        if (Current.Models.FindIndex(a => a == model) == -1)
                        {
                            Current.Models.Add(model);
                            if (updatedMakes.FindIndex(a => a == dlVM.Make) == -1)
                            {
                                updatedMakes.Add(dlVM.Make);
                            }
                        }
                    }
                }
            }

            // Makes that did not change are not written back.
            foreach (string make in updatedMakes)
            {
                WSVehicleMake Current = existList.Find(a => a.Make == make);
                if (Current != null)
                {
                    CDBServer.Database.StoreObject<WSVehicleMake>(session, Current);
                }
            }

            // The list is read back from the database instead of reusing existList, so
            // MakeModelList holds exactly what the server stores.
            MakeModelList = CDBServer.Database.GetAllObjects<WSVehicleMake>(session);
        }
    }
}
