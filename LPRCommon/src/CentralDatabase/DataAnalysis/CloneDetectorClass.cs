/*
 * Finds likely cloned number plates in one day's table of plate reads. The caller sets Date, the
 * thresholds and the connection settings, or keeps the constructor defaults, may subscribe to
 * OnProgress, then calls CalculateCloneTable. That method opens a connection through Connect,
 * counts the rows, downloads every read sorted by plate and time into ClonePlateReads, and walks
 * the list once, comparing each read with the one before it. When two consecutive reads of one
 * plate are farther apart than MinDistanceKm and imply a speed above MinSpeedKph, the pair is
 * returned as a WSClonePlateEntry holding its start and end reads.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Text;
using ObvoBex.WebClient.Types;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.CentralDatabase.DataAnalysis
{
    public class CloneDetectorClass
    {
        /// <summary>
        /// Date for the table we wish to examine
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Minimum length for a plate
        /// </summary>
        public int MinPlateLength { get; set; }
        /// <summary>
        /// Minimum speed (Assumes MinDistance)
        /// </summary>
        public int MinSpeedKph { get; set; }

        /// <summary>
        /// Minimum distance in Km for travel.
        /// </summary>
        public int MinDistanceKm { get; set; }
        /// <summary>
        /// Database IP
        /// </summary>
        public string DatabaseServer { get; set; }
        /// <summary>
        /// Database name
        /// </summary>
        public string DatabaseName { get; set; }
        /// <summary>
        /// Database Password
        /// </summary>
        public string DatabasePassword { get; set; }
        /// <summary>
        /// Database username
        /// </summary>
        public string DatabaseUsername { get; set; }

        /// <summary>
        /// List of regular expressions to ignore in numberplate parsing. Will be Regex.IsMatch(PlateRead.NumberPlate, item) 
        /// </summary>
        public List<string> IgnorePlateRegExp { get; set; }

        /// <summary>
        /// With these defaults plates shorter than 5 characters are screened, a pair is flagged
        /// only above 10 km and 150 km/h, and the empty IgnorePlateRegExp list ignores no plate.
        /// </summary>
        public CloneDetectorClass()
        {
            IgnorePlateRegExp = new List<string>();
            MinPlateLength = 5;
            MinSpeedKph = 150;
            MinDistanceKm = 10;
            DatabaseServer = "127.0.0.1";
            DatabaseName = "clones";
            DatabaseUsername = "clonechecking";
            DatabasePassword = "DATABASE_PASSWORD_PLACEHOLDER";
        }

        // connect to MYSQL
        public MySqlConnection Connect()
        {
            String connectionString = "SERVER=" + DatabaseServer + "; DATABASE=" + DatabaseName + ";UID=" + DatabaseUsername + "; PASSWORD='" + DatabasePassword + "';";
            // retry is set only for error 1042, so only an unreachable server is tried again;
            // every other failure is logged once and the loop ends, returning null.
            bool retry = false;
            int Attempts = 0;
            int MaximumAttempts = 5;
            do
            {
                retry = false;
                try
                {
                    MySqlConnection conn = new MySqlConnection(connectionString);
                    conn.Open();
                    return conn;
                }
                catch (MySqlException ex)
                {
                    // ex.Number is the MySQL error code; for 0 the code looks at the inner
                    // MySqlException to tell a missing database (1049) from other connection
                    // failures.
                    switch (ex.Number)
                    {
                        case 0:
                            MySqlException sqlex = ex.InnerException as MySqlException;
                            if (sqlex != null)
                            {
                                // invalid db
                                if (sqlex.Number == 1049)
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Database does not exist:" + sqlex.Message, sqlex);
                                    return null;
                                }
                            }
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination." + ex.Message, sqlex);
                            break;

                        case 1042: // cannot connect to server
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database server, attempt " + Attempts.ToString() + "/" + MaximumAttempts.ToString(), ex);
                            // Attempts starts at 0 and must stay below MaximumAttempts to retry,
                            // so with 5 the server is tried up to six times with a 5-second wait
                            // between tries, about 25 seconds of waiting; the logged attempt
                            // number starts at 0.
                            if (Attempts < MaximumAttempts)
                            {
                                ++Attempts;
                                retry = true;
                                System.Threading.Thread.Sleep(1000 * 5);
                            }
                            break;

                        case 1045: //invalid username/password
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Invalid username/password, please try again:" + ex.Message, ex);
                            break;

                        default:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "MySQL Error:" + ex.Message, ex);
                            break;
                    }
                }
                catch(Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database." + ex.Message, ex);
                }
            }
            while (retry);
            // Reached after any error that is not retried or once the retries run out, so callers
            // must check for null.
            return null;
        }
        public void PreparerCloneTables()
        {

        }
        
        /// <summary>
        /// Returns the flagged pairs; any exception is written to the console and the list
        /// collected so far is returned, which may be empty.
        /// </summary>
        public List<WSClonePlateEntry> CalculateCloneTable()
        {            
            List<WSClonePlateEntry> ret = new List<WSClonePlateEntry>();
            // Distance is in metres, TimeDiff in seconds and KmPerHour is derived from both; all
            // three are overwritten for each compared pair.
            float Distance = 0f; // meters 
            float TimeDiff = 0f; //seconds
            float KmPerHour = 0f; //
            Int64 TotalReads = 0;
            Int64 ReadCounter = 0;
            try
            {
                using (MySqlConnection conn = Connect())
                if (conn != null)
                {
                    try
                    {
                        // Each Date maps to one table named by its year, month and day digits; if
                        // that table is absent the count query throws and the method returns an
                        // empty list.
                        string CloneTableName = "tbl_" + this.Date.ToString("yyyyMMdd") + "_cloneplatereads";
                        // The row count serves only as the denominator for the progress fractions
                        // below.
                        using (MySqlCommand cmd = new MySqlCommand("SELECT count(*) FROM " + CloneTableName +";", conn)) // Get the total number of DetectionIDs.
                        {
                            cmd.CommandTimeout = 600;
                            using (MySqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    TotalReads = reader.GetInt64(0);
                                }
                            }
                        } // using cmd
                        // Replaced on every call, so it holds the reads of the latest run only.
                        ClonePlateReads = new List<ClonePlateReadClass>();
                        // Sorting by plate then time puts all reads of a plate side by side in
                        // time order, which the single pass below depends on to compare only
                        // neighbouring reads.
                        String CloneDetectionQueryString = "SELECT DetectionTime,Numberplate,Latitude,Longitude, CameraID, TableName, DetectionID FROM " + CloneTableName + " order by NumberPlate,DetectionTime;";
                        OnProgress?.Invoke("Stage 1/3: Querying Database.", 0);
                        using (MySqlCommand cmd = new MySqlCommand(CloneDetectionQueryString, conn))
                        {
                            cmd.CommandTimeout = 600;
                            using (MySqlDataReader reader = cmd.ExecuteReader())
                            {
                                // Store all reads in an array to allow for some processing speed overhead.
                                while (reader.Read())
                                {
                                    ClonePlateReadClass reading = new ClonePlateReadClass();
                                    reading.DetectionTime = reader.GetDateTime(0);
                                    reading.NumberPlate = reader.GetString(1);
                                    reading.Latitude = reader.GetFloat(2);
                                    reading.Longitude = reader.GetFloat(3);
                                    reading.CameraID = reader.GetInt64(4);
                                    reading.TableName = reader.GetString(5);
                                    reading.DetectionID = reader.GetInt64(6);
                                    ClonePlateReads.Add(reading);
                                    ReadCounter++;
                                    // Progress is reported every 1000 rows as a 0 to 1 fraction of
                                    // the counted total.
                                    if (ReadCounter % 1000 == 0)
                                    {
                                        Console.WriteLine("Reading Record: " + ReadCounter + "/" + TotalReads);
                                        float Progress = ((float)ReadCounter / (float)TotalReads);
                                        OnProgress?.Invoke("Stage 2/3: Downloading records.", Progress);
                                    }
                                }
                            }
                        }
                        // Reset so the processing stage reports its own progress from zero.
                        ReadCounter = 0;
                        // Holds the previous read in sort order; null means the current read has
                        // nothing to be compared with.
                        ClonePlateReadClass OldReading = null;
                        ret = new List<WSClonePlateEntry>();
                        foreach (ClonePlateReadClass read in ClonePlateReads)
                        {
                            ReadCounter++;
                            if (ReadCounter%1000 == 0)
                            {
                                Console.WriteLine("Processing Record: " + ReadCounter + "/" + TotalReads);
                                float Progress = ((float)ReadCounter / (float)TotalReads);
                                OnProgress?.Invoke("Stage 3/3: Processing records.", Progress);
                            }
                            // check to see if the NumberPlate is smaller than the minimum length. This suppresses non plates.
                            if(read.NumberPlate.Length < MinPlateLength)
                            {
                                // Clearing OldReading stops this read being compared with the read
                                // before it.
                                OldReading = null;
                                Console.WriteLine("Dropping short plate:" + read.NumberPlate);
                            }
                            // Check to see if we want to ignore any number plates.
                            foreach(var item in IgnorePlateRegExp)
                            {
                                // Regex.IsMatch looks for the pattern anywhere in the plate unless
                                // the pattern is anchored; the first match clears OldReading the
                                // same way and skips the remaining patterns.
                                if(System.Text.RegularExpressions.Regex.IsMatch(read.NumberPlate,item))
                                {
                                    OldReading = null;
                                    Console.WriteLine("Dropping ignore plate:" + read.NumberPlate);
                                    break;
                                }
                            }
                            // A distance is measured only when both reads carry the same plate and
                            // both their latitude and their longitude differ.
                            if (OldReading != null && read.NumberPlate == OldReading.NumberPlate && OldReading.Longitude != read.Longitude && OldReading.Latitude != read.Latitude) // if this isn't the first plate read and its numberplate matches
                            {
                                System.Device.Location.GeoCoordinate coord1 = new System.Device.Location.GeoCoordinate((double)OldReading.Latitude, (double)OldReading.Longitude);
                                System.Device.Location.GeoCoordinate coord2 = new System.Device.Location.GeoCoordinate((double)read.Latitude, (double)read.Longitude);
                                // GetDistanceTo returns the great-circle distance in metres
                                // between the two coordinates.
                                Distance = (float)coord1.GetDistanceTo(coord2);
                                TimeDiff = (float)(read.DetectionTime.Subtract(OldReading.DetectionTime).TotalSeconds);
                                // Converts metres to kilometres and seconds to hours: 30,000 m in
                                // 600 s gives 30 / (600 / 3600) = 180 km/h.
                                KmPerHour = (float)(Distance / 1000.0 / (TimeDiff / 3600.0));
                                // MinDistanceKm is turned into metres to match Distance; with the
                                // defaults the 30 km, 180 km/h pair passes both tests (30,000 >
                                // 10,000 and 180 > 150), while the same 30 km over an hour, 30
                                // km/h, does not.
                                if (Distance > (MinDistanceKm * 1000) && KmPerHour > MinSpeedKph)
                                {
                                    // Start is the earlier read and End the later, since within
                                    // one plate the list is in time order.
                                    WSClonePlateEntry pl1 = new WSClonePlateEntry();
                                    pl1.NumberPlate = read.NumberPlate;
                                    pl1.Distance = Distance;
                                    pl1.ElapsedSeconds = TimeDiff;
                                    pl1.SpeedKph = (float)KmPerHour;
                                    pl1.Start.DetectionTime = OldReading.DetectionTime;
                                    pl1.Start.CameraID = OldReading.CameraID;
                                    pl1.Start.TableName = OldReading.TableName;
                                    pl1.Start.DetectionID = OldReading.DetectionID;
                                    pl1.Start.Latitude = OldReading.Latitude;
                                    pl1.Start.Longitude = OldReading.Longitude;
                                    pl1.End.DetectionTime = read.DetectionTime;
                                    pl1.End.CameraID = read.CameraID;
                                    pl1.End.TableName = read.TableName;
                                    pl1.End.DetectionID = read.DetectionID;
                                    pl1.End.Latitude = read.Latitude;
                                    pl1.End.Longitude = read.Longitude;
                                    ret.Add(pl1);
                                }
                            }
                            // Every read becomes the next comparison base, so a run of one plate
                            // is checked pair by pair: reads A, B and C give the pairs A-B and
                            // B-C, never A-C.
                            OldReading = read;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception:" + ex.Message);
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Exception:" + ex.Message);
            }
            // Completion is reported even when an exception or a failed connection ended the run
            // early.
            OnProgress?.Invoke("Stage 3/3: Complete.", 1f);
            return ret;
        }

        /// <summary>
        /// One downloaded row, filled column by column in the order of the select query.
        /// </summary>
        protected class ClonePlateReadClass
        {
            public System.DateTime DetectionTime;
            public string NumberPlate;
            public float Latitude;
            public float Longitude;
            public string TableName;
            public Int64 CameraID;
            public Int64 DetectionID;
        }
        /// <summary>
        /// Filled by CalculateCloneTable and kept after it returns.
        /// </summary>
        protected List<ClonePlateReadClass> ClonePlateReads;
        public delegate void OnProgressHandler(string message, float progress);
        /// <summary>
        /// Raised with a stage message and a 0 to 1 progress value; handlers run on the calling
        /// thread in the middle of CalculateCloneTable, so a slow handler slows the whole run.
        /// </summary>
        public event OnProgressHandler OnProgress;
    }
}
