/*
 * Keeps per-camera read counts in the daily_camera_reads table and reports them.
 * UpdateCameraStatistics turns one day of lprentry detections into a row per cached camera, with
 * one column per hour and a Total. GetCameraSummaryStatistics then builds an entry per cached
 * camera and fills it through GetCameraStatistic, whose GetTotalCameraReads overloads sum those
 * rows over a period. Each method opens its own connection through Connect and closes it before
 * returning, except DoesCameraStatisticExist, which borrows the caller's connection. Failures are
 * logged through GlobalErrorHandler and not rethrown, so callers get empty lists, false or
 * unchanged state instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Data;
using System.Web;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Database
{
    public partial class MySQLDetectionDatabase : DetectionDatabase
    {
        /// <summary>
        /// Removes the group row and then its membership rows, using one connection for both. The
        /// two deletes are separate statements, so if the second one fails the group row is already
        /// gone and false is returned. A null connection also returns false without running
        /// anything.
        /// </summary>
        public override bool DeleteContactGroup(ContactGroup group)
        {
            MySqlConnection connection = null;
            bool res = false;

            string query = "DELETE FROM contactgroup WHERE ID=?ID";

            try
            {
                connection = Connect();

                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {

                        command.Parameters.AddWithValue("ID", group.ID);

                        command.ExecuteNonQuery();
                    }

                    // Membership rows point at the group through GroupID, so the same group.ID
                    // value is bound under the same ?ID name.
                    query = "DELETE FROM contactgroupmembership WHERE GroupID=?ID";

                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {

                        command.Parameters.AddWithValue("ID", group.ID);

                        command.ExecuteNonQuery();
                    }

                    // Only reached when both ExecuteNonQuery calls returned, so true means both
                    // statements ran.
                    res = true;
                }
            }
            catch (MySqlException ex)
            {
                // Only MySqlException is caught here; any other exception type goes to the caller.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + ex.Message, ex);
            }

            // Runs after both success and a logged MySqlException, so the connection is closed on
            // either path.
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }

            return res;
        }

        /// <summary>
        /// Returns the shared CachedCameraList and refreshes it only when it is empty. A non-empty
        /// cache is returned as it is, so cameras added since the last refresh are missing until
        /// the cache is emptied or refreshed elsewhere. If the refresh throws, the error is logged
        /// and the cache is returned in whatever state it has, possibly still empty.
        /// </summary>
        protected List<string> GetCameraList()
        {
            try
            {
                //Quick and dirty, if the cache is empty, assume it has to be updated
                if (CachedCameraList.Count == 0)
                    UpdateCachedCameraList(true, true);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating cache list:" + ex.Message, ex);
            }

            return CachedCameraList;
        }

        /// <summary>
        /// Counts straight from lprentry rather than from daily_camera_reads, using rolling windows
        /// measured back from the database server's Now(). For example, hour covers the last 60
        /// minutes up to the moment of the query, not a clock hour. Only entries in currentstats
        /// whose name matches a result row are changed. Counters of cameras with no detections in
        /// the window are left as they were.
        /// </summary>
        protected void GetCameraStatistic1(CameraStatisticPeriod period, List<CameraSummaryStatistics> currentstats)
        {
            MySqlConnection connection = null;

            string query = "select cameraname, count(*) as total from lprentry";

            switch (period)
            {
                case CameraStatisticPeriod.hour:
                    query += " where (lprentry.detectiontime > DATE_SUB(Now(), interval 1 hour)) ";
                    break;
                case CameraStatisticPeriod.day:
                    query += " where (lprentry.detectiontime > DATE_SUB(Now(), interval 1 day)) ";
                    break;
                case CameraStatisticPeriod.week:
                    query += " where (lprentry.detectiontime > DATE_SUB(Now(), interval 1 week)) ";
                    break;
                case CameraStatisticPeriod.month:
                    query += " where (lprentry.detectiontime > DATE_SUB(Now(), interval 1 month)) ";
                    break;
                // No WHERE clause is added, so every lprentry row is counted.
                case CameraStatisticPeriod.all:
                    break;
            }

            // Each WHERE fragment begins and ends with a space, so appending GROUP BY still gives
            // valid SQL whether or not a filter was added.
            query += " group by cameraname";
            try
            {
                connection = Connect();

                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {
                        command.Prepare();
                        // The long timeout allows for the grouped count over the whole table when
                        // period is all.
                        command.CommandTimeout = 600;

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    string CameraName = GetString(reader, "cameraname");
                                    int total = GetInt32(reader, "total");

                                    // Names are trimmed and lowercased on both sides, so "Gate1 "
                                    // in the database matches "gate1" in the list. The break after
                                    // the switch stops at the first match, so a duplicate name in
                                    // currentstats only has its first entry filled.
                                    foreach (CameraSummaryStatistics stat in currentstats)
                                        if (stat.CameraName.Trim().ToLower() == CameraName.Trim().ToLower())
                                        {
                                            switch (period)
                                            {
                                                case CameraStatisticPeriod.hour:
                                                    stat.DetectionsForLastHour = total;
                                                    break;
                                                case CameraStatisticPeriod.day:
                                                    stat.DetectionsForLast24Hours = total;
                                                    break;
                                                case CameraStatisticPeriod.week:
                                                    stat.DetectionsForLast7Days = total;
                                                    break;
                                                case CameraStatisticPeriod.month:
                                                    stat.DetectionsForLastMonth = total;
                                                    break;
                                                case CameraStatisticPeriod.all:
                                                    stat.DetectionsInDatabase = total;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting camera stastics:" + ex.Message, ex);
            }

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }


        /// <summary>
        /// Creates one entry per cached camera name, then fills the five counters with five period
        /// queries run one after another, each on its own connection. A counter stays at its
        /// initial value when the camera has no daily_camera_reads rows in that period. Cameras
        /// that appear in the table but not in the cache are not reported.
        /// </summary>
        public override List<CameraSummaryStatistics> GetCameraSummaryStatistics()
        {
            List<CameraSummaryStatistics> stats = new List<CameraSummaryStatistics>();

            try
            {
                foreach (string cameraname in GetCameraList())
                {
                    CameraSummaryStatistics sum = new CameraSummaryStatistics();
                    sum.CameraName = cameraname;
                    stats.Add(sum);
                }

                GetCameraStatistic(CameraStatisticPeriod.hour, stats);
                GetCameraStatistic(CameraStatisticPeriod.day, stats);
                GetCameraStatistic(CameraStatisticPeriod.week, stats);
                GetCameraStatistic(CameraStatisticPeriod.month, stats);
                GetCameraStatistic(CameraStatisticPeriod.all, stats);
            }
            catch (MySqlException ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics:" + ex.Message, ex);

                // On a MySqlException the partly filled list is replaced, so the caller gets an
                // empty list instead of partial figures.
                stats = new List<CameraSummaryStatistics>();
            }

            return stats;
        }

        /// <summary>
        /// Empties daily_camera_reads completely. lprentry is not touched, so the daily rows can be
        /// rebuilt with UpdateCameraStatistics one date at a time.
        /// </summary>
        public override void DeleteAllCameraStatistics()
        {
            MySqlConnection connection = null;

            string query = "TRUNCATE daily_camera_reads";
            try
            {
                connection = Connect();

                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {
                        command.CommandTimeout = 300;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        /// <summary>
        /// Fills one counter of each matching entry from the daily_camera_reads totals. The windows
        /// are whole calendar days ending at today's midnight, and today is excluded. For example,
        /// at 10:15 the day case covers yesterday 00:00 up to today 00:00, week covers the seven
        /// days before today, and month covers the thirty days before today. The hour case reads
        /// today's Reads_10 column, which holds only what the last UpdateCameraStatistics run for
        /// today stored.
        /// </summary>
        protected void GetCameraStatistic(CameraStatisticPeriod period, List<CameraSummaryStatistics> currentstats)
        {
            List<KeyValuePair<string, int>> cameraStat;
            DateTime StartDate;
            DateTime EndDate;

            switch (period)
            {
                case CameraStatisticPeriod.hour:
                    cameraStat = GetTotalCameraReads(DateTime.Now);
                    break;
                case CameraStatisticPeriod.day:
                    StartDate = DateTime.Now.AddDays(-1);
                    // Drops the time of day so the range starts at midnight, which matches how
                    // ReadDate is stored.
                    StartDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, 0, 0, 0);
                    // The end is exclusive in the query, so this is today's midnight and today's
                    // row is left out.
                    EndDate = StartDate.AddDays(1);

                    cameraStat = GetTotalCameraReads(StartDate, EndDate);
                    break;
                case CameraStatisticPeriod.week:
                    StartDate = DateTime.Now.AddDays(-7);
                    StartDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, 0, 0, 0);
                    EndDate = StartDate.AddDays(7);

                    cameraStat = GetTotalCameraReads(StartDate, EndDate);
                    break;
                case CameraStatisticPeriod.month:
                    StartDate = DateTime.Now.AddDays(-30);
                    StartDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, 0, 0, 0);
                    EndDate = StartDate.AddDays(30);

                    cameraStat = GetTotalCameraReads(StartDate, EndDate);
                    break;
                case CameraStatisticPeriod.all:
                default:
                    // These two values together tell the range overload to leave out the WHERE
                    // clause and sum every row.
                    cameraStat = GetTotalCameraReads(DateTime.MinValue, DateTime.MaxValue);
                    break;
            }
            
            foreach (KeyValuePair<string, int> pair in cameraStat)
            {
                string CameraName = pair.Key;
                int total = pair.Value;

                foreach (CameraSummaryStatistics stat in currentstats)
                {
                    // The match is case-insensitive and ignores surrounding spaces, and only the
                    // first matching entry is updated because of the break below.
                    if (stat.CameraName.Trim().ToLower() == CameraName.Trim().ToLower())
                    {
                        switch (period)
                        {
                            case CameraStatisticPeriod.hour:
                                stat.DetectionsForLastHour = total;
                                break;
                            case CameraStatisticPeriod.day:
                                stat.DetectionsForLast24Hours = total;
                                break;
                            case CameraStatisticPeriod.week:
                                stat.DetectionsForLast7Days = total;
                                break;
                            case CameraStatisticPeriod.month:
                                stat.DetectionsForLastMonth = total;
                                break;
                            case CameraStatisticPeriod.all:
                                stat.DetectionsInDatabase = total;
                                break;
                            default:
                                break;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sums a single hour column across all rows stored for Date's calendar day, grouped by
        /// camera. The column comes from Date's 24-hour hour, for example 14:30 picks Reads_14. The
        /// date is written with a literal 00:00:00 so it equals the midnight value stored in
        /// ReadDate. If the query fails, the error is logged and the pairs read so far are
        /// returned.
        /// </summary>
        protected List<KeyValuePair<string, int>> GetTotalCameraReads(DateTime Date)
        {
            MySqlConnection connection = null;
            List<KeyValuePair<string, int>> pairs = new List<KeyValuePair<string, int>>();

            string query = "SELECT CameraName, sum(Reads_" + Date.ToString("HH") + ") as Value FROM daily_camera_reads ";
            query += "WHERE ReadDate = STR_TO_DATE('" + Date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') ";
            query += " GROUP BY CameraName";
            try
            {
                connection = Connect();

                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {
                        command.Prepare();
                        command.CommandTimeout = 600;

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    pairs.Add(new KeyValuePair<string, int>(reader.GetString("CameraName"), reader.GetInt32("Value")));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + ex.Message, ex);
            }

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }

            return pairs;
        }

        /// <summary>
        /// Sums the Total column per camera for rows with StartDate's day &lt;= ReadDate &lt;
        /// EndDate's day. Both bounds are reduced to midnight by the format string, so times of day
        /// passed in are ignored.
        /// </summary>
        protected List<KeyValuePair<string, int>> GetTotalCameraReads(DateTime StartDate, DateTime EndDate)
        {
            MySqlConnection connection = null;
            List<KeyValuePair<string, int>> pairs = new List<KeyValuePair<string, int>>();

            string query = "SELECT CameraName, sum(Total) as Total FROM daily_camera_reads ";
            // The filter is dropped only when both sentinels are passed together. MinValue with a
            // real EndDate still gets a WHERE clause, with MinValue formatted as the start.
            if (StartDate != DateTime.MinValue || EndDate != DateTime.MaxValue)
            {
                query += "WHERE ReadDate >= STR_TO_DATE('" + StartDate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') AND ";
                query += "ReadDate < STR_TO_DATE('" + EndDate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') ";
            }
            query += " GROUP BY CameraName";
            try
            {
                connection = Connect();

                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {
                        command.Prepare();
                        command.CommandTimeout = 600;

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    pairs.Add(new KeyValuePair<string, int>(reader.GetString("CameraName"), reader.GetInt32("Total")));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + ex.Message, ex);
            }

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }

            return pairs;
        }

        /// <summary>
        /// Returns one pair per camera row stored for date's day, taken from the chosen hour
        /// column. Values are not summed, and all columns are read with SELECT * so the hour can be
        /// picked on the client.
        /// </summary>
        public override List<KeyValuePair<string, int>> GetCameraStatisticsForATimeSlot(DateTime date, int HourSlot)
        {
            MySqlConnection connection = null;
            // A custom numeric format string: "Reads_" is copied literally and 00 pads to two
            // digits, so 7 gives "Reads_07". A HourSlot outside 0 to 23 gives a column name the
            // table does not have, so reading the first row throws; the error is logged and an
            // empty list is returned.
            string Reads = HourSlot.ToString("Reads_00");
            List<KeyValuePair<string, int>> pairs = new List<KeyValuePair<string, int>>();

            string query = "SELECT * FROM daily_camera_reads ";
            query += "WHERE ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') ";
            try
            {
                connection = Connect();

                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {
                        command.Prepare();
                        command.CommandTimeout = 600;

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    pairs.Add(new KeyValuePair<string, int>(reader.GetString("CameraName"), reader.GetInt32(Reads)));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "GetCameraStatisticsForATimeSlot: Error querying for camera statistics for a time period:" + ex.Message, ex);
            }

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }

            return pairs;
        }

        /// <summary>
        /// Gives three results: true or false when the count query ran, and null when no connection
        /// was passed or the query failed. The connection belongs to the caller and is left open
        /// here.
        /// </summary>
        protected bool? DoesCameraStatisticExist(MySqlConnection connection, DateTime date, string CameraName)
        {
            if (connection == null)
                return null;

            try
            {
                string query = "SELECT COUNT(*) FROM daily_camera_reads ";
                query += "WHERE CameraName = ?CameraName AND ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
                using (MySqlCommand command = new MySqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("CameraName", CameraName);
                    command.CommandTimeout = 600;

                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader != null && reader.Read())
                            return reader.GetInt32(0) > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time slot:" + ex.Message, ex);
            }

            return null;
        }

        /// <summary>
        /// Deletes the rows of every camera for that day, on a connection of its own.
        /// </summary>
        protected void DeleteCameraStatistics(DateTime date)
        {
            MySqlConnection connection = null;
            try
            {
                string query = "DELETE FROM daily_camera_reads ";
                query += "WHERE ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";

                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {
                        command.Prepare();
                        command.CommandTimeout = 600;

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time slot:" + ex.Message, ex);
            }

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        /// <summary>
        /// Rebuilds one day's rows in daily_camera_reads from lprentry. The steps are: optionally
        /// delete that day's rows, count detections per camera and hour for the day, then update or
        /// insert one row per cached camera. Cameras that are not in the cached list are skipped.
        /// Cameras in the list that had no detections still get a row, with their slots as
        /// HoursInADay starts them.
        /// </summary>
        public override void UpdateCameraStatistics(DateTime date, bool deletefirst = false)
        {
            MySqlConnection connection = null;

            // Runs on its own connection, which is closed before the counting query starts.
            if (deletefirst)
                DeleteCameraStatistics(date);

            List<KeyValuePair<string, HoursInADay>> PerCameraSlot = new List<KeyValuePair<string,HoursInADay>>();
            foreach (string CameraName in GetCameraList())
                PerCameraSlot.Add(new KeyValuePair<string, HoursInADay>(CameraName, new HoursInADay()));

            // Covers the half-open range from this day's midnight to the next midnight, so
            // detections exactly at the next midnight belong to the following day.
            DateTime StartDate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
            DateTime EndDate = StartDate.AddDays(1);

            // hour(DetectionTime) gives 0 to 23, which is then used directly as an index into
            // slots.
            string query = "SELECT CameraName, count(*) as Total, hour(DetectionTime) as HourSlot FROM LPREntry WHERE ";
            query += "DetectionTime >= STR_TO_DATE('" + StartDate.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') AND ";
            query += "DetectionTime < STR_TO_DATE('" + EndDate.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') ";
            query += "GROUP BY CameraName, HourSlot";
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {
                        command.CommandTimeout = 300;

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    string CameraName = reader.GetString("CameraName");
                                    int Total = reader.GetInt32("Total");
                                    int HourSlot = reader.GetInt32("HourSlot");

                                    // The comparison is exact and case-sensitive, unlike the
                                    // summary matching. There is no break, so every cache entry
                                    // with the same name receives the count.
                                    foreach (KeyValuePair<string, HoursInADay> kvp in PerCameraSlot)
                                    {
                                        if (kvp.Key == CameraName)
                                        {
                                            // The write goes into the slots array held by the list
                                            // entry, so it persists even though the foreach
                                            // variable is a read-only KeyValuePair.
                                            kvp.Value.slots[HourSlot] = Total;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    DateTime date2 = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                    foreach(KeyValuePair<string, HoursInADay> kvp in PerCameraSlot)
                    {
                        // Only a true result leads to UPDATE. Both false and null lead to INSERT,
                        // so a failed check on a day that already has a row gives an insert that
                        // the database rejects.
                        bool? exist = DoesCameraStatisticExist(connection, date2, kvp.Key);
                        if (exist == true)
                        {
                            //It's an update
                            query = "UPDATE daily_camera_reads SET ";
                            int total = 0;
                            for (int loop = 0; loop < 24; loop++)
                            {
                                // Builds "Reads_00 = 5, Reads_01 = 0, ..." for all 24 hours. The
                                // trailing comma is followed by the Total assignment.
                                query = query + loop.ToString("Reads_00") + " = " + kvp.Value.slots[loop].ToString() + ", ";
                                // Only positive slots add to Total. For example, slots of -1, 5
                                // and 3 give a Total of 8.
                                total += kvp.Value.slots[loop] > 0 ? kvp.Value.slots[loop] : 0;
                            }
                            query = query + "Total = " + total.ToString() + " WHERE ";
                            // The time part of the format string is the literal 00:00:00, which
                            // matches the midnight text produced by date2.ToString.
                            query = query + "ReadDate = STR_TO_DATE('" + date2.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d 00:00:00') AND ";
                            query = query + "CameraName = ?CameraName";
                        }
                        else
                        {
                            //It's an insert
                            query = "INSERT INTO daily_camera_reads (ReadDate,CameraName,";
                            query += "Reads_00,Reads_01,Reads_02,Reads_03,Reads_04,Reads_05,Reads_06,Reads_07,Reads_08,Reads_09,Reads_10,Reads_11,Reads_12,";
                            query += "Reads_13,Reads_14,Reads_15,Reads_16,Reads_17,Reads_18,Reads_19,Reads_20,Reads_21,Reads_22,Reads_23,Total) VALUES ";
                            query += "(";
                            query = query + "STR_TO_DATE('" + date2.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d 00:00:00')";
                            // The camera name is bound as a parameter. The counts and the date are
                            // written into the SQL text.
                            query = query + ",?CameraName";
                            int total = 0;
                            for (int loop = 0; loop < 24; loop++)
                            {
                                query = query + "," + kvp.Value.slots[loop].ToString();
                                total += kvp.Value.slots[loop] > 0 ? kvp.Value.slots[loop] : 0;
                            }
                            query = query + "," + total.ToString();
                            query += ")";
                        }

                        using (MySqlCommand command = new MySqlCommand(query, connection))
                        {
                            // The full statement is logged at VeryVerboseDebug level before it is
                            // run.
                            GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "SQL update statistics query:", null, query);

                            command.Parameters.AddWithValue("CameraName", kvp.Key);

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The catch is outside the per-camera loop, so any failure stops the run and the
                // cameras after the failing one are not written for that date. MySqlException
                // number 1062 is logged at Debug level, and every other error at Error level.
                if (e is MySqlException)
                {
                    if (((MySqlException)e).Number == 1062)
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, e.Message, e);
                    else
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
                }
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        /// <summary>
        /// Puts a backslash in front of every single quote, for example O'Neil becomes O\'Neil.
        /// Nothing else in the string is changed.
        /// </summary>
        protected string PrepareSQLString(string sql)
        {
            return sql.Replace("'", @"\'");
        }

        /// <summary>
        /// Returns a table as rows of strings: a header row first, then one row per distinct camera
        /// name and location seen in the 7 days before the server's NOW(). A camera recorded at two
        /// positions appears twice. ID, Address and Description are left as empty strings, and only
        /// the name and coordinates are filled.
        /// </summary>
        public List<List<string>> GetCentralDBCameraList()
        {
            MySqlConnection connection = null;
            List<List<string>> results = new List<List<string>>();

            // Latitude is read from the point's Y coordinate and longitude from its X coordinate.
            string query = "select lprentry.CameraName as Name,Y(Location) as Latitude, X(Location) as Longitude ";
            query += "from lprentry where lprentry.DetectionTime >= DATE_ADD(NOW(), INTERVAL -7 DAY) group by CameraName, Latitude, Longitude";
            try
            {
                connection = Connect();

                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(query, connection))
                    {
                        command.CommandTimeout = 300;

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            List<string> row;

                            // The header row is added only after the query has run, so a null
                            // connection or a failed query gives an empty list with no header.
                            row = new List<string>();
                            row.Add("ID");
                            row.Add("Name");
                            row.Add("Address");
                            row.Add("Description");
                            row.Add("Latitude");
                            row.Add("Longitude");
                            results.Add(row);

                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    string name = reader.GetString("Name");
                                    string latitude = reader.GetString("Latitude");
                                    string longitude = reader.GetString("Longitude");

                                    row = new List<string>();
                                    row.Add("");
                                    row.Add(name);
                                    row.Add("");
                                    row.Add("");
                                    row.Add(latitude);
                                    row.Add(longitude);
                                    results.Add(row);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }

            return results;
        }
    }
}
