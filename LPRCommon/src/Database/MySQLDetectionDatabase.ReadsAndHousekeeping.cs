/*
 * Reads and updates licence-plate detection data in MySQL: per-day camera counts,
 * vehicle-of-interest hits filtered by alert level, per-camera read totals set against weekday
 * averages, cloud upload bookkeeping, and the ignored-vehicle list. Each query method opens its
 * own connection through Connect, builds its statement, turns the rows into result objects, logs
 * any exception through GlobalErrorHandler and returns what it has gathered so far, so a failure
 * gives an empty or partial result instead of throwing. HouseKeeping keeps the shared cache fields
 * fresh on timers: the server list, the camera list and the hourly and daily average tables.
 * GetCameraReads fills in its averages only from CachedHourlyAverages and CachedDailyAverages, so
 * they must already have been loaded by UpdateCachedAverageReads. The camera list is refreshed on
 * its own TrackedThread and replaced in a single assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using System.Threading;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using VALMENO.LPR;
using LPRCommon.Utility;
using System.Data;
using LPRCommon.Alerts;

namespace LPRCommon.Database
{
    public partial class MySQLDetectionDatabase : DetectionDatabase
    {
        /// <summary>
        /// Returns a list of cameras that have had LPR detections done on a given day
        /// </summary>
        /// <param name="date">The date (it only uses the date, not the time of the day, so you can pass DateTime.Now to get todays cameras)</param>
        /// <returns></returns>
        public override List<KeyValuePair<string, int>> GetConnectedCameras(DateTime date)
        {
            // Connection is declared outside the try so that it can be closed after the catch
            // whether or not the query succeeded. Every method in this class follows the same
            // pattern.
            MySqlConnection Connection = null;
            List<KeyValuePair<string, int>> Cameras = new List<KeyValuePair<string, int>>();
            // Counts detections per camera for one calendar day. Only the date part of the
            // argument is used, and both comparisons are strict, so rows stamped exactly at
            // 00:00:00 or 23:59:59 of that day are left out.
            string Stm = "SELECT LPREntry.Cameraname, count(ID) as total from LPREntry WHERE ";
            Stm += "DetectionTime > STR_TO_DATE(\"" + date.ToString("yyyy-MM-dd 00:00:00") + "\", \"%Y-%m-%d %H:%i:%s\") AND ";
            Stm += "DetectionTime < STR_TO_DATE(\"" + date.ToString("yyyy-MM-dd 23:59:59") + "\", \"%Y-%m-%d %H:%i:%s\") ";
            Stm += "GROUP BY CameraName";
            try
            {
                Connection = Connect();
                if (Connection != null)
                {
                    using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                    {
                        // The 300-second timeout allows for a full-day scan of a large LPREntry
                        // table.
                        Command.CommandTimeout = 300;
                        using (MySqlDataReader Reader = Command.ExecuteReader())
                        {
                            if (Reader != null)
                            {
                                while (Reader.Read())
                                {
                                    string Camera = Reader.GetString("CameraName");
                                    int total=Reader.GetInt32("total");
                                    // The key is the camera name and the value is its detection
                                    // count for the day. Cameras with no detections that day
                                    // produce no row, so they are absent from the list, not
                                    // present with zero.
                                    Cameras.Add(new KeyValuePair<string, int>(Camera, total));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // If the read fails part way through, the cameras collected before the error are
                // still returned.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            if (Connection != null)
            {
                // This runs after the catch, so the connection is released on both the success and
                // the failure path.
                Connection.Close();
                Connection = null;
            }
            return Cameras;
        }
        /// <summary>
        /// Retrieves all VOI detections between the specified Start and End
        /// </summary>
        /// <param name="Start">Start of time frame</param>
        /// <param name="End">End of time frame</param>
        /// <returns></returns>
        public override List<VOIDetection> GetVOIDetections(DateTime Start, DateTime End, string Levels)
        {
            // This is obtaining a list of levels based on the levels of a given vehicle of interest
            // i.e.: If the VOI is at level 1, These are targets that we should notifly when this VOI
            // is detected. Other VOI's may have other levels, so overlap may occur but we should not
            // show duplicates

            List<int> LevelsList = CreateLevelsList(Levels);
            
            
            
            // LevelsList holds the levels requested by the caller. It is compared against each
            // row's own Levels column further down, after the rows have been read.
            List<VOIDetection> retVal = new List<VOIDetection>();
            MySqlConnection Connection = null;
            // Each VOI detection is joined to its LPR entry (plate, camera and time), to the user
            // who verified it, and to its vehicle of interest. The time window is applied to
            // lprentry.DetectionTime with strict bounds, and rows come back newest VOI detection
            // first.
            string Stm = "SELECT lprentry.Numberplate, lprentry.CameraName, voi_detection.VerificationTime, ";
            Stm += "voi_detection.VerificationStatus,lprentry.DetectionTime,voi_detection.Levels, users.FullName, users.Email, users.PhoneNumber, ";
            Stm += "voi_detection.DetectionDetails, voi_detection.VerifiedByID ";
            Stm += "FROM voi_detection ";
            Stm += "left join lprentry on voi_detection.LPREntryID=lprentry.ID ";
            Stm += "left join users on voi_detection.VerifiedByID = users.ID ";
            Stm += "left join vehicleofinterest on voi_detection.VehicleOfInterestGUID = vehicleofinterest.GUID ";
            Stm += "WHERE ";
            Stm += "lprentry.DetectionTime > STR_TO_DATE(\"" + Start.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"%Y-%m-%d %H:%i:%s\") AND ";
            Stm += "lprentry.DetectionTime < STR_TO_DATE(\"" + End.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"%Y-%m-%d %H:%i:%s\") ";
            Stm += "order by voi_detection.ID desc;";
            try
            {
                Connection = Connect();
                if (Connection != null)
                {
                    using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                    {
                        Command.CommandTimeout = 300;
                        using (MySqlDataReader Reader = Command.ExecuteReader())
                        {
                            if (Reader != null)
                            {

                                while (Reader.Read())
                                {
                                    // match starts true so that a request of "[all levels]"
                                    // (compared case-insensitively) keeps every row without
                                    // parsing any levels.
                                    bool match = true;

                                    VOIDetection p = new VOIDetection();
                                    p.NumberPlate = GetString(Reader, "Numberplate");
                                    p.CameraName = GetString(Reader, "CameraName");
                                    p.Levels = GetString(Reader, "Levels");

                                    // Level filtering happens here in C#, not in SQL. A row is
                                    // kept when any of its own levels equals any requested level.
                                    // For example, requested levels {1,3} and row levels {2,3}
                                    // match on 3, while row levels {2} alone would be dropped. The
                                    // loops keep running after a hit, but the result is the same.
                                    if (Levels.ToLower() != "[all levels]")
                                    {
                                        match = false;
                                        // The same CreateLevelsList helper that parsed the
                                        // requested levels parses the row's levels, so both sides
                                        // are read in the same format.
                                        List<int> DetectionLevelsList = DetectionDatabase.CreateLevelsList(p.Levels);
                                        foreach (int wantedLevel in DetectionLevelsList)
                                        {
                                            foreach (int availableLevel in LevelsList)
                                            {
                                                if (wantedLevel == availableLevel)
                                                    match = true;
                                            }
                                        }
                                    }
                                    
                                    // The verification fields are read for every row, including
                                    // rows that the level check has already rejected.
                                    p.VerificationTime = GetDateTime(Reader, "VerificationTime");
                                    p.DetectionTime = GetDateTime(Reader, "DetectionTime");
                                    p.VerificationStatus = GetString(Reader, "VerificationStatus");
                                    // A VerifiedByID of -1 marks a verification that has no row in
                                    // the local users table. The verifier's identity then has to
                                    // come from the DetectionDetails JSON stored with the
                                    // detection.
                                    if (GetInt32(Reader, "VerifiedByID") == -1)
                                    {
                                        // These placeholder values stay in place only if the JSON
                                        // step below throws. That exception is logged and the
                                        // detection is still added.
                                        p.VerifierName = "LPR Vault User";
                                        p.VerifierDetails = "Details of LPR Vault user are not available";
                                        // See if we sent the name and organisation
                                        try
                                        {
                                            // When the JSON parses, its VerifierName and
                                            // VerifierOrganisation replace both placeholders, even
                                            // if either of them is empty.
                                            VehicleOfInterestDetectionDetails details=Newtonsoft.Json.JsonConvert.DeserializeObject<VehicleOfInterestDetectionDetails>(GetString(Reader, "DetectionDetails"));
                                            p.VerifierName = details.VerifierName;
                                            p.VerifierDetails = details.VerifierOrganisation;
                                        }
                                        catch (Exception e)
                                        {
                                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
                                        }
                                    }
                                    else
                                    {
                                        // For a local user, the verifier's name comes from the
                                        // joined users row and the details field shows the email
                                        // address.
                                        p.VerifierName = GetString(Reader, "FullName");
                                        p.VerifierDetails = GetString(Reader, "Email");
                                    }
                                    // Rows are added in query order, so the list stays newest
                                    // first after filtering.
                                    if (match)
                                        retVal.Add(p);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An error from the outer query ends the loop, and the detections already added
                // are returned.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }

            return retVal;
        }
        

        /// <summary>
        /// Gets a list of hourly average reads from the database
        /// This will be cached on a timer
        /// </summary>
        /// <returns></returns>
        protected List<KeyValuePair<string, int[,]>> GetHourlyAverages()
        {
            // Each entry pairs a camera name with a 7×24 table indexed [day of week, hour], where
            // day 0 is Sunday.
            List<KeyValuePair<string, int[,]>> ret = new List<KeyValuePair<string, int[,]>>();
            MySqlConnection Connection = null;

            // Only the last 6 months worth of data is queried
            string Stm;
            // The averaging window starts at midnight of the day six months before now.
            DateTime Last = DateTime.Now.AddMonths(-6);

            // The loop appends 24 averaged columns, Reads_00 to Reads_23, aliased Avg_00 to
            // Avg_23. For example, i = 7 adds ", Avg(Reads_07) as Avg_07".
            Stm = "select CameraName, DayOfWeek(ReadDate) as dow";
            for (int i = 0; i < 24; i++)
                Stm += ", Avg(Reads_" + i.ToString("00") + ") as Avg_" + i.ToString("00");

            Stm += " from daily_camera_reads ";
            Stm += "where ReadDate >= STR_TO_DATE(\"" + Last.ToString("yyyy-MM-dd 00:00:00") + "\", \"%Y-%m-%d %H:%i:%s\") ";
            // The query yields one row per camera per weekday. Ordering by camera keeps each
            // camera's rows together.
            Stm += "group by CameraName, dow ";
            
            Stm += "order by CameraName, dow ";
            try
            {
                Connection = Connect();
                if (Connection != null)
                {
                    using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                    {
                        Command.CommandTimeout = 300;
                        using (MySqlDataReader Reader = Command.ExecuteReader())
                        {
                            if (Reader != null)
                            {

                                while (Reader.Read())
                                {

                                    string Cameraname = Reader.GetString("CameraName");
                                    // The lookup trims and lowercases both names, so spellings
                                    // that differ only in case or surrounding spaces share one
                                    // table. The first spelling seen becomes the key.
                                    int resultIndex = ret.FindIndex(a => a.Key.Trim().ToLower() == Cameraname.Trim().ToLower());

                                    KeyValuePair<string, int[,]> result;
                                    if (resultIndex == -1)
                                    {
                                        // A new camera's table starts at all zeros, so a weekday
                                        // with no data in the window reads as an average of 0.
                                        int[,] temp = new int[7, 24];
                                        result = new KeyValuePair<string, int[,]>(Cameraname, temp);
                                        ret.Add(result);
                                    }
                                    else
                                    {
                                        // KeyValuePair is a struct, but its Value is a reference
                                        // to the array. Writing through result therefore updates
                                        // the table already stored in ret.
                                        result = ret[resultIndex];
                                    }
                                    // MySQL DAYOFWEEK returns 1 for Sunday through 7 for Saturday.
                                    // Subtracting 1 gives 0 to 6 with Sunday as 0, the same
                                    // numbering as .NET DayOfWeek, which GetCameraReads uses to
                                    // index these tables.
                                    int dayOfWeek = Reader.GetInt32("dow")-1;
                                    for (int i = 0; i < 24; i++)
                                    {
                                        string tag = "Avg_" + i.ToString("00");
                                        // Each average is read as a float and truncated toward
                                        // zero when cast to int. For example, 12.8 is stored as
                                        // 12.
                                        float hourlyAverage = Reader.GetFloat(tag);
                                        result.Value[dayOfWeek,i] = (int)hourlyAverage;
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The failing statement is logged with the error, and any cameras filled in so far
                // are returned.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e, Stm);
            }
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }
            return ret;
        }
        
        /// <summary>
        /// Gets a list of daily cumulative totals for each camera
        /// This will be cached on a timer
        /// </summary>
        /// <returns></returns>
        protected List<KeyValuePair<string, int[]>> GetDailyAverages()
        {
            // Each entry pairs a camera name with a 7-element array of average daily totals,
            // indexed by weekday with 0 as Sunday.
            List<KeyValuePair<string, int[]>> ret = new List<KeyValuePair<string, int[]>>();
            MySqlConnection Connection = null;

            // Only the last 6 months worth of data is queried
            string Stm;
            DateTime Last = DateTime.Now.AddMonths(-6);

            // This averages the Total column per camera and weekday over the same six-month window
            // that GetHourlyAverages uses.
            Stm = "select CameraName, DayOfWeek(ReadDate) as dow, Avg(total) as average from daily_camera_reads ";
            Stm += "where ReadDate >= STR_TO_DATE(\"" + Last.ToString("yyyy-MM-dd 00:00:00") + "\", \"%Y-%m-%d %H:%i:%s\") ";
            Stm += "group by CameraName, dow ";
            
            Stm += "order by CameraName, dow ";
            try
            {
                Connection = Connect();
                if (Connection != null)
                {
                    using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                    {
                        Command.CommandTimeout = 300;
                        using (MySqlDataReader Reader = Command.ExecuteReader())
                        {
                            if (Reader != null)
                            {

                                while (Reader.Read())
                                {

                                    string Cameraname = Reader.GetString("CameraName");
                                    // Names are matched the same trimmed, case-insensitive way as
                                    // in GetHourlyAverages, so both caches key cameras alike.
                                    int resultIndex = ret.FindIndex(a => a.Key.Trim().ToLower() == Cameraname.Trim().ToLower());

                                    KeyValuePair<string, int[]> result;
                                    if (resultIndex == -1)
                                    {
                                        int[] temp = new int[7];
                                        result = new KeyValuePair<string, int[]>(Cameraname, temp);
                                        ret.Add(result);
                                    }
                                    else
                                    {
                                        result = ret[resultIndex];
                                    }
                                    // The shift from DAYOFWEEK's 1–7 to 0–6 lines the index up
                                    // with .NET DayOfWeek.
                                    int dayOfWeek = Reader.GetInt32("dow") - 1;
                                    float dailyAverage = Reader.GetFloat("average");
                                    // The average is truncated when cast to int. For example,
                                    // 1530.6 becomes 1530.
                                    result.Value[dayOfWeek] = (int)dailyAverage;
                                    

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the statement is logged and the arrays filled so far are returned.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e, Stm);
            }
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }
            return ret;
        }
        /// <summary>
        /// This will return a list of camera reads between the start and end dates
        /// The average reads are retreived from the cached values for this database
        /// 
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="End"></param>
        /// <returns></returns>
        public override List<CameraReads> GetCameraReads(DateTime Start, DateTime End)
        {
            // Midnight of the start day and of the end day. Each row's ReadDate is compared with
            // these to tell whether the row is the first or the last day of the range.
            DateTime startdate = new DateTime(Start.Year, Start.Month, Start.Day);
            DateTime enddate = new DateTime(End.Year, End.Month, End.Day);



            List<CameraReads> retVal = new List<CameraReads>();
            MySqlConnection Connection = null;
            string Stm;
            bool hourly = false;
            // Hourly output is used when the span is 24 whole hours or less. For example, 09:30 to
            // 09:30 the next day is 24 hours and gives hourly records, while 09:30 to 10:30 the
            // next day floors to 25 and gives one record per day.
            hourly = Math.Floor(End.Subtract(Start).TotalHours) <= 24;
            // Both bounds are taken at midnight, so the hour parts of Start and End do not narrow
            // the SQL. Hours are trimmed later, in the hourly branch.
            Stm = "select * from daily_camera_reads ";
            Stm += "where ReadDate >= STR_TO_DATE(\"" + Start.ToString("yyyy-MM-dd 00:00:00") + "\", \"%Y-%m-%d %H:%i:%s\") ";
            Stm += "and ReadDate <= STR_TO_DATE(\"" + End.ToString("yyyy-MM-dd 00:00:00") + "\", \"%Y-%m-%d %H:%i:%s\") ";
            Stm += "order by CameraName, ReadDate";
            try
            {
                Connection = Connect();
                if (Connection != null)
                {
                    using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                    {
                        Command.CommandTimeout = 300;
                        using (MySqlDataReader Reader = Command.ExecuteReader())
                        {
                            CameraReads record=null;

                            if (Reader != null)
                            {
                                while (Reader.Read())
                                {
                                    DateTime readdate = Reader.GetDateTime("ReadDate");
                                    // The row's weekday, with 0 as Sunday, indexes the cached
                                    // average tables.
                                    int dayofweek = (int)readdate.DayOfWeek;
                                    if (hourly)
                                    {
                                        // Every day spans hours 0 to 23 unless it is the start
                                        // day, which begins at Start.Hour, or the end day, which
                                        // stops at End.Hour inclusive. For example, 22:15 to 03:40
                                        // the next day gives hours 22 and 23 from the first row
                                        // and 0 to 3 from the second, six records in all.
                                        int starthour2 = 0, endhour2 = 23;
                                        if (readdate == startdate)
                                            starthour2 = Start.Hour;
                                        if (readdate == enddate)
                                            endhour2 = End.Hour;



                                        for (int i = starthour2; i <= endhour2; i++)
                                        {
                                            record = new CameraReads();
                                            record.CameraName = Reader.GetString("CameraName");
                                            record.AverageReads = 0;
                                            // Each record is stamped with the row's day plus the
                                            // hour offset, so it marks the start of that hour.
                                            record.Date = readdate.AddHours(i);
                                            // The custom format "Reads_00" produces the column
                                            // name. For example, i = 7 gives "Reads_07", the same
                                            // column that GetHourlyAverages averages.
                                            record.TotalReads = Reader.GetInt32(i.ToString("Reads_00"));

                                            // The average for this weekday and hour comes from the
                                            // hourly cache. It stays 0 when the camera has no
                                            // cached entry.
                                            int resultIndex = CachedHourlyAverages.FindIndex(a => a.Key.Trim().ToLower() == record.CameraName.Trim().ToLower());
                                            if (resultIndex != -1)
                                            {
                                                
                                                var result=CachedHourlyAverages[resultIndex];
                                                record.AverageReads = result.Value[dayofweek, i];
                                            }
                                            retVal.Add(record);

                                        }
                                    }
                                    else
                                    {
                                        // In daily mode each row becomes one record, with its
                                        // total from the Total column and its average from the
                                        // daily cache for that weekday.
                                        record = new CameraReads();
                                        record.CameraName = Reader.GetString("CameraName");
                                        record.AverageReads = 0;
                                        record.Date = readdate;
                                        record.TotalReads = Reader.GetInt32("Total");

                                        int resultIndex = CachedDailyAverages.FindIndex(a => a.Key.Trim().ToLower() == record.CameraName.Trim().ToLower());
                                        if (resultIndex != -1)
                                        {
                                            var result = CachedDailyAverages[resultIndex];
                                            record.AverageReads = result.Value[dayofweek];
                                        }
                                        retVal.Add(record);
                                    }


                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The statement is logged, and the records built before the failure are returned.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e, Stm);
            }
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }
            return retVal;
        }


        /// <summary>
        /// Updates the cache of the average hourly and daily reads
        /// </summary>
        /// <param name="bForceUpdate"></param>
        protected void UpdateCachedAverageReads(bool bForceUpdate = false, bool wait = false)
        {
            

            // If the list hasnt been obtained from the database, or more than 6 hours have passed, refresh the data.
            if ((LastHourlyAverageCalculationTime.AddHours(6) < DateTime.Now) || (bForceUpdate == true))
            {
                // Each cache is reloaded when its timestamp is more than six hours old or when a
                // refresh is forced. This runs on the caller's thread. The timestamp is set even
                // if the query failed and returned an empty list, so the next attempt waits
                // another six hours.
                CachedHourlyAverages = GetHourlyAverages();
                LastHourlyAverageCalculationTime = DateTime.Now;
            }

            if ((LastDailyAverageCalculationTime.AddHours(6) < DateTime.Now) || (bForceUpdate == true))
            {
                CachedDailyAverages = GetDailyAverages();
                LastDailyAverageCalculationTime = DateTime.Now;
            }
        }


        /// <summary>
        /// Refreshes CachedCameraList at most every 10 minutes, or when forced, on a background
        /// TrackedThread. For each camera that has no status entry yet, it also creates one with
        /// the camera's first known location.
        /// </summary>
        protected void UpdateCachedCameraList(bool bForceUpdate=false, bool wait=false)
        {
            TrackedThread UpdateCachedCameraListThread;
            // If the list hasnt been obtained from the database, or more than 10 minutes has passed, refresh the data.
            if ((LastCachedCameraListUpdate.AddMinutes(10) < DateTime.Now) || (bForceUpdate == true))
            {
                // The timestamp is set before the thread starts, so HouseKeeping passes during the
                // next 10 minutes do not launch a second refresh while this one is still running.
                LastCachedCameraListUpdate = DateTime.Now;

                // As this is a slow function, just spawn a and update on a separate thread
                // give it up to 60 seconds to finish if we are intentionally waiting
                UpdateCachedCameraListThread = new TrackedThread(() =>
                {
                    MySqlConnection Connection = null;
                    List<string> Cameras = new List<string>();
                    // Collects every camera name that has ever recorded a detection.
                    string Stm = "select distinct cameraname from lprentry";
                    try
                    {
                        Connection = Connect();
                        if (Connection != null)
                        {
                            using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                            {
                                Command.Prepare();
                                Command.CommandTimeout = 240; // 4 minutes
                                using (MySqlDataReader Reader = Command.ExecuteReader())
                                {
                                    if (Reader != null)
                                    {
                                        while (Reader.Read())
                                        {
                                            string CameraName = GetString(Reader, "cameraname");
                                            Cameras.Add(CameraName);
                                            // Only when the lookup with false returns null is the
                                            // status from the call with true used. That status
                                            // then gets its name, a LastPlateTime of
                                            // DateTime.MinValue and a location.
                                            CameraStatusClass status=GetCameraStatus(CameraName, false);
                                            if (status==null)
                                            {
                                                status=GetCameraStatus(CameraName, true);
                                                status.CameraName = CameraName;
                                                status.LastPlateTime = DateTime.MinValue;
                                                // A second connection is needed because the first
                                                // one still has an open reader, and MySql.Data
                                                // allows one active reader per connection. The
                                                // camera's earliest entry by ID supplies its
                                                // coordinates: x() of the point as longitude and y()
                                                // as latitude.
                                                string stm2 = "select x(location) as longitude, y(location) as latitude from lprentry where cameraname = ?cameraname order by id limit 1;";
                                                try
                                                {
                                                    MySqlConnection Connection2 = Connect();
                                                    if (Connection2 != null)
                                                    {
                                                        using (MySqlCommand Command2 = new MySqlCommand(stm2, Connection2))
                                                        {
                                                            Command2.Parameters.AddWithValue("cameraname", CameraName);
                                                            Command2.CommandTimeout = 240; // 4 minutes
                                                            using (MySqlDataReader Reader2 = Command2.ExecuteReader())
                                                            {
                                                                if (Reader2 != null)
                                                                {
                                                                    // With limit 1, this loop reads at most one row. A
                                                                    // camera whose entries have no location row keeps
                                                                    // its default coordinates.
                                                                    while (Reader2.Read())
                                                                    {
                                                                        status.Latitude = Reader2.GetFloat("Latitude");
                                                                        status.Longitude = Reader2.GetFloat("Longitude");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // The second connection is closed after each camera,
                                                        // so each status lookup uses a new connection.
                                                        Connection2.Close();
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // A location error is logged for that camera only.
                                                    // Its status keeps the values already set, and the
                                                    // outer loop continues.
                                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting camera position:" + e.Message, e, stm2);
                                                }


                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The list is replaced in one assignment, and only after all rows have
                        // been read. Readers therefore see either the old list or the complete new
                        // one. If an exception occurs before this line, the old list stays.
                        CachedCameraList = Cameras;
                        LastCachedCameraListUpdate = DateTime.Now;
                        UpdateCachedCameraListThread = null;
                        
                    }
                    catch (Exception e)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting camera list:" + e.Message, e, Stm);
                    }
                    if (Connection != null)
                    {
                        Connection.Close();
                        Connection = null;
                    }
                });
                // The thread name identifies this worker in diagnostics.
                UpdateCachedCameraListThread.Name = "Update Cached Camera List";
                TrackedThread threadToJoin = UpdateCachedCameraListThread;
                threadToJoin.Start();
                // With wait set, the caller blocks for up to 60000 ms. After that it carries on
                // with the current cache while the thread keeps running.
                if (wait == true)
                {
                    // Only wait for a minute. If it takes longer, let go,
                    // and use whatever is in the cache by then
                    threadToJoin.Join(60000);
                }
            }
        }

       
        /// <summary>
        /// Refreshes CachedServerList on the caller's thread when more than 10 minutes have passed
        /// since the last successful refresh, or when forced.
        /// </summary>
        protected void UpdateCachedServerList(bool bForceUpdate = false)
        {
            // If the list hasnt been obtained from the database, or more than 10 minutes has passed, refresh the data.
            if (DateTime.Now.Subtract(LastCachedServerListUpdate).TotalMinutes > 10 || (bForceUpdate == true))
            {

                MySqlConnection Connection = null;
                List<string> Servers = new List<string>();
                // DISTINCT and GROUP BY each reduce the rows to one per server name, sorted
                // ascending.
                string Stm = "SELECT DISTINCT LPRServerName FROM LPREntry GROUP BY LPRServerName ORDER BY LPRServerName ASC;";
                try
                {
                    Connection = Connect();
                    if (Connection != null)
                    {
                        using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                        {
                            using (MySqlDataReader Reader = Command.ExecuteReader())
                            {
                                if (Reader != null)
                                {
                                    while (Reader.Read())
                                    {
                                        // The value is read by position, column 0, which is
                                        // LPRServerName.
                                        string Camera = Reader.GetFieldValue<string>(0);
                                        Servers.Add(Camera);
                                    }
                                }
                            }
                        }
                        // The cache and its timestamp change only when a connection was obtained
                        // and the query finished. After a failure the timestamp stays old, so the
                        // next HouseKeeping pass tries again about five seconds later.
                        CachedServerList = Servers;
                        LastCachedServerListUpdate = DateTime.Now;
                    }
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error geting server list:" + e.Message, e, Stm);
                }
                if (Connection != null)
                {
                    Connection.Close();
                    Connection = null;
                }
            }
        }
        /// <summary>
        /// Threaded method that updates our cached data
        /// </summary>
        protected void HouseKeeping()
        {
            // Runs until EndHouseKeepingThread becomes true. Because each pass sleeps first,
            // stopping can take up to five seconds plus one pass. The server list and averages
            // refresh synchronously on this thread, while the camera list starts its own thread.
            while (EndHouseKeepingThread == false)
            {
                // Only check every 5 seconds, since we obviously dont want to spam the DB every mS
                // If a "manual" refresh happens (i.e. some UI is updated etc.), then we just do that
                Thread.Sleep(5000);
                UpdateCachedServerList(false);
                UpdateCachedCameraList();
                UpdateCachedAverageReads();

            }
        }

        

        

            
       

        /// <summary>
        /// This will return all LPR database entries that need to be synchronised with a cloud server
        /// Any entries that have previously been synchronised the maximum number of times are ignored
        /// </summary>
        /// <param name="MaxSyncs"></param>
        /// <returns></returns>
        public override List<long> GetUnsynchronisedDetectionIDs(int MaxSyncs, DateTime Start)
        {

            // The result stays null, not an empty list, when no rows match or the query fails, so
            // callers must check for null.
            List<long> ret = null;
            String Stm;
            // Selects entries detected strictly after Start that have been uploaded to fewer than
            // MaxSyncs servers. For example, with MaxSyncs of 2, entries uploaded to 0 or 1
            // servers are returned.
            Stm = "SELECT ID FROM lprentry WHERE DetectionTime > ?date AND UploadServerCount < ?count";
            MySqlConnection Connection=null;
            try
            {
                Connection = Connect();
                if (Connection != null)
                {
                    using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                    {
                        Command.Parameters.AddWithValue("date", Start);
                        Command.Parameters.AddWithValue("count", MaxSyncs);
                        // The 7200-second timeout allows for a long scan of lprentry.
                        Command.CommandTimeout = 7200; // 2 hours
                        using (MySqlDataReader Reader = Command.ExecuteReader())
                        {
                            if (Reader != null)
                            {
                                if (Reader.HasRows)
                                {
                                    ret = new List<long>();
                                    // Reading stops early once EndHouseKeepingThread is set, and
                                    // the IDs read so far are returned, which may be an empty
                                    // list.
                                    while (Reader.Read() && EndHouseKeepingThread == false)
                                    {
                                        ret.Add(Reader.GetInt32("ID"));
                                    }
                                }
                            }
                        }

                    }
                }

            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in getting list of detections to upload:" + e.Message, e);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in getting list of detections to upload:" + e.Message, e);
            }
            if (Connection != null)
            {
                Connection.Close();
            }
            return ret;
        }

        /// <summary>
        /// This allows us to update the lprentry with the number of servers as well as the list of servers
        /// that this detection has been uploaded to. The UploadServerCount field in the database as well
        /// as the UploadServerIDs field
        /// </summary>
        /// <param name="id"></param>
        /// <param name="count"></param>
        /// <param name="uploadids"></param>
        /// <returns></returns>
        public override bool UpdateUploadServerDetails(long id, int count, string uploadids)
        {
            // Returns true only when the update reported at least one affected row. It returns
            // false when no connection was obtained or an exception was logged.
            bool ret = false;
            MySqlConnection Connection = null;
            String Stm;
            // Both columns are overwritten with the caller's values. The method does not derive
            // the count from the ID list, so the caller must keep the two consistent.
            Stm = "UPDATE lprentry SET UploadServerCount=?count, UploadServerIDs=?ids WHERE ID=?id";
            try
            {

                Connection = Connect();
                if (Connection != null)
                {
                    using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                    {
                        // The parameter names omit the ? prefix and bind to ?id, ?count and ?ids
                        // in the statement.
                        Command.Parameters.AddWithValue("id", id);
                        Command.Parameters.AddWithValue("count", count);
                        Command.Parameters.AddWithValue("ids", uploadids);
                        Command.CommandTimeout = 7200; // 2 hours. Database might be talking to the cloud
                        ret = (Command.ExecuteNonQuery() > 0);

                    }
                }

            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating lprentry with upload servers: " + e.Message, e);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating lprentry with upload servers: " + e.Message, e);
            }
            if (Connection != null)
                Connection.Close();
            return ret;
        }

        /// <summary>
        /// Gets all current ignore vehicles from the database (non deleted)
        /// </summary>
        /// <returns></returns>
        public override List<IgnoreVehicle> GetIgnoreVehicles()
        {
            MySqlConnection Connection = null;
            List<IgnoreVehicle> ret = new List<IgnoreVehicle>();

            // Only rows with deleted = 0 are loaded.
            string Stm = "select ID,NumberPlate,UserID,Reason,UpdateTime,OriginalSourceJSON,Deleted from ignore_vehicles where deleted = 0";
            try
            {
                Connection = Connect();
                if (Connection != null)
                {
                    using (MySqlCommand Command = new MySqlCommand(Stm, Connection))
                    {
                        Command.CommandTimeout = 300;
                        using (MySqlDataReader Reader = Command.ExecuteReader())
                        {
                            if (Reader != null)
                            {
                                while (Reader.Read())
                                {
                                    IgnoreVehicle IV = new IgnoreVehicle();
                                    // ID and UserID are read as 64-bit values into the
                                    // IgnoreVehicle.
                                    IV.DatabaseID = Reader.GetInt64("ID");
                                    IV.NumberPlate = Reader.GetString("NumberPlate");
                                    IV.UserID = Reader.GetInt64("UserID");
                                    IV.Reason = Reader.GetString("Reason");
                                    IV.UpdateTime = Reader.GetDateTime("UpdateTime");
                                    // OriginalSourceJSON is at position 5 in this select list, so
                                    // the ordinal test always passes and only the null check
                                    // decides. A NULL column leaves the property at its default.
                                    int ordinal = Reader.GetOrdinal("OriginalSourceJSON");
                                    if (ordinal > 0 && !Reader.IsDBNull(ordinal))
                                        IV.OriginalSourceJSON = Reader.GetString("OriginalSourceJSON");
                                    ret.Add(IV);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An error is logged, and the vehicles read before it are returned.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }
            return ret;
        }
    }
}
