/*
 * Site-bound adapter that forwards every detection and camera-statistics call to a shared
 * VehicleDetectionDataStoreClass, adding this instance's SiteDetails to each call except the
 * invalidation-list one. A null data store is logged once at construction and never replaced. From
 * then on, every method does nothing and returns a fixed fallback: null for searches, empty lists
 * for statistics, and false for the Boolean checks.
 */
using System;
using System.Collections.Generic;


using LPRCommon.Utility.ErrorHandler;

using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.Database;

namespace LPRCommon.CentralDatabase.Database.DataStore
{
    public class DataStoreVehicleDetectionDatabaseClass : VehicleDetectionDatabaseBaseClass
    {
        private VehicleDetectionDataStoreClass DataStore;

        /// <summary>
        /// The site is passed to the base first and must not be null, because its Name is read when
        /// logging a null data store. A null data store is logged but does not throw.
        /// </summary>
        public DataStoreVehicleDetectionDatabaseClass(Site site, VehicleDetectionDataStoreClass datastore) : base (site)
        {
            this.DataStore = datastore;
            if (this.DataStore == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Datastore for site '" + site.Name + "' is null.");
            }
        }
        public override void CheckDatabase()
        {
            if (this.DataStore!=null)
            {
                this.DataStore.CheckDatabase(this.SiteDetails);
            }
        }
        /// <summary>
        /// Returns null rather than an empty result when there is no data store, so callers must
        /// check for null here, unlike the list-returning methods.
        /// </summary>
        public override VehicleSearchResult FindVehicleDetections(VehicleSearchParameters vsp)
        {
            if (this.DataStore!=null)
            {
                return this.DataStore.FindVehicleDetections(vsp, this.SiteDetails);
            }
            return null;
        }
        public override List<CameraStatDataPoint> GetCameraDetailStatistics(CameraStatisticsRequest csr, int CameraID)
        {
            if (this.DataStore!=null)
            {
                return this.DataStore.GetCameraDetailStatistics(csr, CameraID,this.SiteDetails);
            }
            return (new List<CameraStatDataPoint>());
        }
        public override List<KeyValuePair<int, int>> GetCameraStatisticsForATimeSlot(DateTime date, int TimeSlot)
        {
            if (this.DataStore!=null)
            {
                return this.DataStore.GetCameraStatisticsForATimeSlot(date, TimeSlot,this.SiteDetails);
            }
            return (new List<KeyValuePair<int, int>>());
        }

        public override List<CameraSummaryStatistics> GetCameraSummaryStatistics()
        {
            if (this.DataStore!=null)
            {
                return this.DataStore.GetCameraSummaryStatistics(this.SiteDetails);
            }
            return (new List<CameraSummaryStatistics>());

        }
        /// <summary>
        /// With no data store, the detection is dropped without any error or log entry.
        /// </summary>
        public override void StoreVehicleDetection(VehicleDetection vd)
        {
            if (this.DataStore!=null)
            {
                this.DataStore.StoreVehicleDetection(vd,this.SiteDetails);
            }
        }
        public override void UpdateCameraStatistics(DateTime date, bool deletefirst = false)
        {
            if (this.DataStore!=null)
            {
                this.DataStore.UpdateCameraStatistics(date, this.SiteDetails, deletefirst);
            }
        }
        /// <summary>
        /// A false result may mean either that the store reported false or that there is no data
        /// store at all.
        /// </summary>
        public override Boolean LowPriorityUpdateCameraStatistics(DateTime date, bool deletefirst = false)
        {
            if (this.DataStore!=null)
            {
                return this.DataStore.LowPriorityUpdateCameraStatistics(date, this.SiteDetails, deletefirst);
            }
            return false;
        }

        public override Boolean DoesDetectionExist(Int64 DetectionID)
        {
            if (this.DataStore != null)
            {
                return this.DataStore.DoesDetectionExist(DetectionID, this.SiteDetails);
            }
            return false;
        }

        /// <summary>
        /// The only forwarded call made without SiteDetails.
        /// </summary>
        public override void ProcessCameraStatsInvalidationList()
        {
            if (this.DataStore != null)
            {
                this.DataStore.ProcessCameraStatsInvalidationList();
            }
        }
    }
}
