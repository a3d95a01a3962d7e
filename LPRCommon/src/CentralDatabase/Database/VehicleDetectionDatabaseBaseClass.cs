/*
 * Abstract per-site store of vehicle detections. It keeps the Site given at construction for
 * subclasses and declares the storage, search and camera-statistics operations they must supply.
 */
using System;
using System.Collections.Generic;

using LPRCommon.CentralDatabase.Types;

namespace LPRCommon.CentralDatabase.Database
{
    public abstract class VehicleDetectionDatabaseBaseClass
    {
        /// <summary>
        /// Detection counts for one camera over each named period and in the whole database. Marked
        /// Serializable so it can be serialised as a unit.
        /// </summary>
        [Serializable]
        public class CameraSummaryStatistics
        {
            public Int32 CameraID;
            public Int32 DetectionsForLastHour;
            public Int32 DetectionsForLast24Hours;
            public Int32 DetectionsForLast7Days;
            public Int32 DetectionsForLastMonth;
            public Int32 DetectionsInDatabase;
        };

        /// <summary>
        /// Set once by the constructor and read by subclasses, which pass it on with every call.
        /// </summary>
        protected Site SiteDetails;
        public VehicleDetectionDatabaseBaseClass(LPRCommon.CentralDatabase.Types.Site site)
        {
            this.SiteDetails = site;
        }
        public abstract void CheckDatabase();
        public abstract void StoreVehicleDetection(VehicleDetection vd);
        public abstract VehicleSearchResult FindVehicleDetections(VehicleSearchParameters vsp);
        public abstract Boolean DoesDetectionExist(Int64 DetectionID);
        public abstract List<CameraSummaryStatistics> GetCameraSummaryStatistics();
        public abstract List<CameraStatDataPoint> GetCameraDetailStatistics(CameraStatisticsRequest csr, int CameraID);
        public abstract void UpdateCameraStatistics(DateTime date, Boolean deletefirst=false);
        public abstract Boolean LowPriorityUpdateCameraStatistics(DateTime date, Boolean deletefirst = false);
        public abstract List<KeyValuePair<Int32, Int32>> GetCameraStatisticsForATimeSlot(DateTime date, Int32 TimeSlot);
        public abstract void ProcessCameraStatsInvalidationList();
        /// <summary>
        /// Holds 24 ints, at indexes 0 to 23, one per hour of a day.
        /// </summary>
        protected class HoursInADay
        {
            public int[] slots = new int[24];
        }
    }
}
