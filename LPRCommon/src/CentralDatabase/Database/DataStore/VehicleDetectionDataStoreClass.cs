/*
 * Starts, stops and looks up the vehicle detection stores named in the central server's
 * configuration. VehicleDetectionDataStoreClass is the abstract contract every store implements.
 * VehicleDetectionDataStoreManagerClass builds a concrete store for each configuration entry whose
 * type it recognises, starts it and keeps it. Later it finds a store by its Guid string or shuts
 * them all down. Start must run before GetDataStore can return anything, since the list is filled
 * only there.
 */
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;
using System;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Database.DataStore
{
    /// <summary>
    /// Data store representation object. 
    /// Defines interface methods, the base object itself is meaningless. 
    /// </summary>
    public abstract class VehicleDetectionDataStoreClass
    {
        /// <summary>
        /// Identifier string that GetDataStore compares with ordinary string equality to pick a
        /// store.
        /// </summary>
        public abstract string Guid();
        public abstract void Start();
        public abstract void Shutdown();
        public abstract void CheckDatabase(Site sitedetails);
        public abstract void StoreVehicleDetection(VehicleDetection vd, Site sitedetails);
        public abstract VehicleSearchResult FindVehicleDetections(VehicleSearchParameters vsp, Site sitedetails);
        public abstract bool DoesDetectionExist(long DetectionID, Site sitedetails);
        public abstract List<VehicleDetectionDatabaseBaseClass.CameraSummaryStatistics> GetCameraSummaryStatistics(Site sitedetails);
        public abstract List<CameraStatDataPoint> GetCameraDetailStatistics(CameraStatisticsRequest csr, int CameraID, Site sitedetails);
        public abstract void UpdateCameraStatistics(DateTime date, Site sitedetails, bool deletefirst  = false);
        public abstract bool LowPriorityUpdateCameraStatistics(DateTime date, Site sitedetails, bool deletefirst = false);
        public abstract List<KeyValuePair<int,int>> GetCameraStatisticsForATimeSlot(DateTime date, int TimeSlot, Site sitedetails);
        public abstract void ProcessCameraStatsInvalidationList();
        protected class HoursInADay
        {
            /// <summary>
            /// One counter per hour of the day, indexed 0 to 23.
            /// </summary>
            public int[] slots = new int[24];
            public HoursInADay()
            {
            }
        }
    }
    public class VehicleDetectionDataStoreManagerClass
    {
        private List<VehicleDetectionDataStoreClass> DataStores;
        /// <summary>
        /// Supplies the configuration whose DataStores entries Start turns into stores.
        /// </summary>
        private CDBServer.CentralDatabaseServerClass CDBServer;

        public VehicleDetectionDataStoreManagerClass(CDBServer.CentralDatabaseServerClass server)
        {
            CDBServer = server; // Needed for the list of Camera's in the system for stats.
            DataStores = new List<VehicleDetectionDataStoreClass>();
        }

        /// <summary>
        /// Starts all threads/objects.
        /// </summary>
        public void Start()
        {
            foreach(VehicleDetectionDataStoreConfiguration conf in CDBServer.Configuration.DataStores.Configs)
            {
                // Only entries whose Type string equals the full type name of the MySQL
                // configuration class become stores; entries of any other type are passed over
                // without a message.
                if (conf.Type == typeof(MySQLVehicleDetectionDataStoreConfiguration).ToString())
                {
                    // The store-specific settings are held as JSON text in the entry and
                    // deserialised into the MySQL configuration object before the store is built.
                    MySQLVehicleDetectionDataStoreConfiguration confdata = Newtonsoft.Json.JsonConvert.DeserializeObject<MySQLVehicleDetectionDataStoreConfiguration>(conf.JSONTypeData);
                    MySQLVehicleDetectionDataStoreClass DS = new MySQLVehicleDetectionDataStoreClass(conf, confdata);
                    // Each store is started before it is added, so the list holds only stores
                    // whose Start returned; an exception there ends the loop and leaves later
                    // entries unbuilt.
                    DS.Start();
                    DataStores.Add(DS);
                }
            }
        }
        /// <summary>
        /// Stops all threads/objects..
        /// </summary>
        public void ShutDown()
        {
            // Calls Shutdown on every store but leaves them all in the list, so GetDataStore still
            // returns them afterwards.
            foreach(VehicleDetectionDataStoreClass VD in DataStores)
            {
                VD.Shutdown();
            }
        }
        public VehicleDetectionDataStoreClass GetDataStore(string guid)
        {
            foreach(VehicleDetectionDataStoreClass VD in DataStores)
            {
                // Linear search in start order, so if two stores report the same guid the first
                // one started is returned.
                if(VD.Guid() == guid)
                {
                    return VD;
                }
            }
            // Null means no started store has that guid, which is always the result before Start
            // has run.
            return null;
        }
    }
}
