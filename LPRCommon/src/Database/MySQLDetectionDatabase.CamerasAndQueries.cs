/*
 * Stores and maintains detection data in MySQL: it adds or updates ignore-list vehicles, renames
 * or removes cameras together with their frames, image files and daily read counts, runs ad hoc
 * SQL and builds per-camera read statistics. Each method opens its own connection through
 * Connect(), treats a null connection as "nothing to do", and closes it before returning. Database
 * errors are logged through GlobalErrorHandler rather than rethrown, so callers learn of failure
 * only from a false return, an unsuccessful result object or an empty list. After a camera rename
 * or delete the cached camera list is cleared and rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

using LPRCommon.Utility;
using LPRCommon.Alerts;
using LPRCommon.Utility.ErrorHandler;

using MySql.Data.MySqlClient;
using System.Security;

namespace LPRCommon.Database
{
    /// <summary>
    /// Implements the detection database in MySQL starting from an empty database.
    /// </summary>
    /// 
    public partial class MySQLDetectionDatabase : DetectionDatabase
    {
        #region Vehicles Of Interest

        /// <summary>
        /// Updates the database with the specified vehicle in the ignore list.
        /// </summary>
        /// <param name="vehicle">The vehicle to be updated.</param>
        /// <returns>Updated in the database or not.</returns>
        public override bool UpdateIgnoreVehicle(IgnoreVehicle vehicle)
        {
            // Declared outside both branches so that the shared close at the end can release
            // whichever connection the insert or update opened.
            MySqlConnection cn = null;
            bool retval = false;

            // A DatabaseID of -1 marks a vehicle that has no row yet; any other value is taken as
            // the ID of an existing row to overwrite.
            if (vehicle.DatabaseID == -1)
            {
                // Inserting a new record
                string sql = "INSERT INTO ignore_vehicles (NumberPlate,UserID,Reason,UpdateTime,OriginalSourceJSON) ";
                sql += "VALUES(";
                sql += "?NumberPlate,";
                sql += "?UserID,";
                sql += "?Reason,";
                sql += "?UpdateTime,";
                // The insert does not set Deleted, so a new row gets the column's default; only
                // the update path writes DeleteRecord.
                sql += "?OriginalSourceJSON);";
                try
                {
                    // If Connect() returns null, no command runs and the method returns false.
                    cn = Connect();
                    if (cn != null)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(sql, cn))
                        {
                            cmd.Parameters.AddWithValue("NumberPlate", vehicle.NumberPlate);
                            cmd.Parameters.AddWithValue("UserID", vehicle.UserID);
                            cmd.Parameters.AddWithValue("Reason", vehicle.Reason);
                            cmd.Parameters.AddWithValue("UpdateTime", vehicle.UpdateTime);
                            cmd.Parameters.AddWithValue("OriginalSourceJSON", vehicle.OriginalSourceJSON);
                            cmd.ExecuteNonQuery();
                            // The auto-increment ID is written back to the vehicle, so calling
                            // this method again with the same object takes the update path instead
                            // of inserting a duplicate row.
                            vehicle.DatabaseID = (int)cmd.LastInsertedId;
                        }
                        // Set only after ExecuteNonQuery returns without throwing, so true means
                        // the row was written.
                        retval = true;
                    }
                }
                catch (MySqlException ex)
                {
                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error,
                     "Error adding ignore vehicle:" + ex.Message, ex);
                }
            }
            else
            {
                // Updating existing record
                string sql = "UPDATE ignore_vehicles SET NumberPlate=?NumberPlate, UserID=?UserID, Reason=?Reason, UpdateTime=?UpdateTime, OriginalSourceJSON=?OriginalSourceJSON, Deleted=?Deleted WHERE ID=?ID";
                try
                {
                    cn = Connect();
                    if (cn != null)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(sql, cn))
                        {
                            // The row is matched only by ID, so every other column, including
                            // NumberPlate, can be changed by this update.
                            cmd.Parameters.AddWithValue("ID", vehicle.DatabaseID);
                            cmd.Parameters.AddWithValue("NumberPlate", vehicle.NumberPlate);
                            cmd.Parameters.AddWithValue("UserID", vehicle.UserID);
                            cmd.Parameters.AddWithValue("Reason", vehicle.Reason);
                            cmd.Parameters.AddWithValue("UpdateTime", vehicle.UpdateTime);
                            cmd.Parameters.AddWithValue("OriginalSourceJSON", vehicle.OriginalSourceJSON);
                            // The deleted flag is only written here, so marking a vehicle deleted
                            // needs a vehicle that is already stored.
                            cmd.Parameters.AddWithValue("Deleted", vehicle.DeleteRecord);
                            cmd.ExecuteNonQuery();
                            retval = true;
                        }
                    }
                }
                catch (MySqlException ex)
                {
                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error,
                     "Error adding ignore vehicle: " + ex.Message, ex);
                }
            }
            // Only MySqlException is caught above, and the connection is closed here once either
            // branch finishes or that exception has been logged.
            if (cn != null)
            {
                cn.Close();
                cn = null;
            }
            return retval;
        }

        #endregion Vehicles Of Interest

        #region Utils

        public override List<string> GetCameraNameList()
        {
            // The name list comes from GetCameraList; this override only passes its result
            // through.
            return GetCameraList();
        }

        /// <summary>
        /// Renames a camera in the database.
        /// </summary>
        /// <param name="oldname">The original camera name.</param>
        /// <param name="newname">The new camera name.</param>
        public override void RenameCamera(string oldname, string newname)
        {
            string sql = "";
            MySqlConnection cn = null;
            try
            {
                // Every detection entry that carries the old name is moved to the new name;
                // entries already stored under the new name are left as they are.
                sql = "UPDATE LPRENTRY SET cameraname = ?newname WHERE cameraname = ?oldname";
                cn = Connect();
                if (cn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, cn))
                    {
                        cmd.Parameters.AddWithValue("newname", newname);
                        cmd.Parameters.AddWithValue("oldname", oldname);
                        // 7200 seconds gives the bulk update up to two hours, since it may touch
                        // every entry the camera ever recorded.
                        cmd.CommandTimeout = 7200;
                        cmd.ExecuteNonQuery();
                    }
                    // Daily counts for both names are deleted rather than renamed, so after a
                    // rename neither name keeps its earlier daily_camera_reads rows.
                    sql = "DELETE FROM daily_camera_reads WHERE cameraname = ?newname OR cameraname =?oldname";
                    using (MySqlCommand cmd = new MySqlCommand(sql, cn))
                    {
                        cmd.Parameters.AddWithValue("newname", newname);
                        cmd.Parameters.AddWithValue("oldname", oldname);
                        cmd.CommandTimeout = 7200;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error,
                    "Error in renaming camera:" + ex.Message, ex);
            }

            // The connection is closed and the cache rebuilt even if a step above threw, so the
            // cached list is refreshed whether or not the rename fully succeeded.
            if (cn != null)
                cn.Close();

            // Clearing before the rebuild drops names that no longer exist, such as the old camera
            // name.
            CachedCameraList.Clear();
            UpdateCachedCameraList(true, true);

        }

        /// <summary>
        /// Deletes all entries of the specified camera
        /// and all associated detections.
        /// </summary>
        /// 
        public override void DeleteCamera(string name)
        {
            MySqlConnection cn = null;
            try
            {
                cn = Connect();
                if (cn != null)
                {
                    // Holds every frame ID linked to the camera's entries: the frame itself and
                    // its previous and next frames, so one entry can add up to three IDs and the
                    // same ID can appear more than once.
                    List<long> frameid = new List<long>();
                    using (MySqlCommand cmd = new MySqlCommand("SELECT * FROM lprentry WHERE cameraname = ?name", cn))
                    {
                        cmd.Parameters.AddWithValue("name", name);
                        cmd.CommandTimeout = 7200; // 2 hours

                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        // Each of the three frame columns is null-checked on its
                                        // own, so an entry with no previous or next frame adds
                                        // only the IDs it has.
                                        if (!reader.IsDBNull(reader.GetOrdinal("FrameID")))
                                        {
                                            frameid.Add(reader.GetInt64("FrameID"));
                                        }
                                        if (!reader.IsDBNull(reader.GetOrdinal("PreviousFrameID")))
                                        {
                                            frameid.Add(reader.GetInt64("PreviousFrameID"));
                                        }
                                        if (!reader.IsDBNull(reader.GetOrdinal("NextFrameID")))
                                        {
                                            frameid.Add(reader.GetInt64("NextFrameID"));
                                        }

                                    }
                                }
                            }
                        }

                        // The IDs are joined into a comma-separated list for an IN clause and sent
                        // in batches rather than as one statement.
                        string toDelete = null;
                        long count = 0;

                        for (int i = 0; i < frameid.Count; i++)
                        {
                            long item = frameid[i];
                            // count is incremented before the test, so a batch is sent once it
                            // holds 1001 IDs: with 2500 IDs the batches are 1001, 1001 and 498,
                            // the last one sent because i reaches the final index.
                            count++;

                            // An empty frame list skips this loop entirely, and the entries and
                            // daily counts below are still deleted.
                            if (toDelete == null)
                                toDelete = item.ToString();
                            else
                                toDelete += "," + item.ToString();

                            if (count > 1000 || i == frameid.Count - 1)
                            {
                                count = 0;

                                // Delete files first.
                                using (MySqlCommand cmd2 = new MySqlCommand("SELECT * FROM lprframe WHERE ID in (" + toDelete + ")", cn))
                                {
                                    cmd2.Parameters.AddWithValue("name", name);
                                    cmd2.CommandTimeout = 7200; // 2 hours

                                    using (MySqlDataReader reader = cmd2.ExecuteReader())
                                    {
                                        if (reader != null)
                                        {
                                            if (reader.HasRows)
                                            {
                                                while (reader.Read())
                                                {
                                                    try
                                                    {
                                                        // A failure here, such as a missing ImageFile
                                                        // column, is logged at Debug level and the next row
                                                        // is still processed.
                                                        int ordinal = reader.GetOrdinal("ImageFile");
                                                        if (!reader.IsDBNull(ordinal))
                                                        {
                                                            string ImageFile = reader.GetString(ordinal);
                                                            try
                                                            {
                                                                // The stored file name is appended straight to
                                                                // ImageStorageDirectory with no separator added, so
                                                                // that directory value must already end with one.
                                                                if (File.Exists(ImageStorageDirectory + ImageFile))
                                                                    File.Delete(ImageStorageDirectory + ImageFile);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                // A file that cannot be deleted is logged and
                                                                // skipped; its frame row is still deleted below, so
                                                                // the file stays on disk with no row pointing to it.
                                                                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error,
                                                                    "Unable to delete file:" + ImageFile, ex);
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Debug,
                                                            "Error getting ordinal: " + ex.Message, ex);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                using (MySqlCommand cmd2 = new MySqlCommand("DELETE FROM lprframe WHERE ID in (" + toDelete + ")", cn))
                                {
                                    cmd2.Prepare();
                                    cmd2.CommandTimeout = 7200; // 2 hours
                                    cmd2.ExecuteNonQuery();
                                }

                                // Resetting the list starts the next batch; count was already
                                // reset to zero above.
                                toDelete = null;
                            }
                        }

                        // Entries are deleted only after all their frames, so a failure in the
                        // frame loop leaves the entries in place.
                        using (MySqlCommand cmd2 = new MySqlCommand("DELETE FROM lprentry WHERE cameraname = ?name", cn))
                        {
                            cmd2.Parameters.AddWithValue("name", name);
                            cmd2.CommandTimeout = 7200; // 2 hours
                            cmd2.ExecuteNonQuery();
                        }

                        // The camera's daily read totals are removed as well, so statistics no
                        // longer list it.
                        using (MySqlCommand cmd2 = new MySqlCommand("DELETE FROM daily_camera_reads WHERE cameraname = ?name", cn))
                        {
                            cmd2.Parameters.AddWithValue("name", name);
                            cmd2.CommandTimeout = 7200; // 2 hours
                            cmd2.ExecuteNonQuery();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error,
                    "Error in deleting camera: " + ex.Message, ex);
            }

            // As in RenameCamera, the cache is cleared and rebuilt even when an exception
            // interrupted the deletion.
            if (cn != null)
                cn.Close();

            CachedCameraList.Clear();
            UpdateCachedCameraList(true, true);
        }

        /// <summary>
        /// Result of ExecuteSQLQuery: Success and ErrorMessage are always set, while RecordSet is
        /// non-null only when the query returned at least one row.
        /// </summary>
        public class MySQLQueryResult
        {
            public bool Success;
            public string ErrorMessage;
            public List<List<string>> RecordSet;
        };
        
        /// <summary>
        /// Executes a user-defined SQL query and returns results in a list of records.
        /// The query must be a SELECT query; no protections against INSERT, UPDATE or DELETE queries!
        /// </summary>
        /// <param name="query">A SQL SELECT query to be run against the database.</param>
        /// <returns>MySQLQueryResult structure containing the results and an error message (if any).</returns>
        public MySQLQueryResult ExecuteSQLQuery(string query)
        {
            MySQLQueryResult result = new MySQLQueryResult();
            MySqlConnection cn = null;
            try
            {
                cn = Connect();
                if (cn != null)
                {
                    // The query text is run exactly as given, with no parameters bound.
                    using (MySqlCommand cmd = new MySqlCommand(query, cn))
                    {
                        cmd.Prepare();
                        cmd.CommandTimeout = 7200; // 2 hours

                        // Only the first result set is read, so a query text holding several
                        // statements returns just the rows of the first one.
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                if (reader.HasRows)
                                {
                                    // Allocate space for record set.
                                    result.RecordSet = new List<List<string>>();
                                    
                                    // Get data from each record.
                                    while (reader.Read())
                                    {
                                        // Allocate space for each record.
                                        List<string> tempRecord = new List<string>();

                                        for (int i = 0; i < reader.FieldCount; i++)
                                        {
                                            // Store the results as strings.
                                            tempRecord.Add(reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i)));
                                        }

                                        // Add record to list.
                                        result.RecordSet.Add(tempRecord);
                                    }

                                    result.Success = true;
                                    result.ErrorMessage = "No error.";
                                }
                                else
                                {
                                    // An empty result still counts as success but leaves RecordSet
                                    // null, so callers must check it before reading rows.
                                    result.Success = true;
                                    result.ErrorMessage = "No rows were returned.";
                                }
                            }
                            else
                            {
                                result.Success = false;
                                result.ErrorMessage = "MySQL reader is null.";
                            }

                        }
                    }
                }
                else
                {
                    // A null connection is reported through the result object instead of an
                    // exception.
                    result.Success = false;
                    result.ErrorMessage = "Unable to connect to database.";
                }
            }
            catch (MySqlException ex)
            {
                // MySQL errors and all other exceptions are both logged and turned into a failed
                // result, prefixed so the caller can tell the two apart.
                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error,
                    "Error in executing SQL query:" + ex.Message, ex);
                result.Success = false;
                result.ErrorMessage = "MySQL Exception: " + ex.Message;
            }
            catch (Exception ex1)
            {
                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error,
                    "Error in executing SQL query:" + ex1.Message, ex1);
                result.Success = false;
                result.ErrorMessage = "General Exception: " + ex1.Message;
            }

            // Closed after the reader and command have been disposed, whatever the outcome.
            if (cn != null)
            {
                cn.Close();
            }

            return result;
        }

        #endregion Utils

        #region Camera detail statistics

        /// <summary>
        /// Reads daily_camera_reads between start and end (whole days): one entry per camera, in
        /// camera-name order. With perHour, HourlyReads holds one pair per hour ("yyyy-MM-dd HH:00",
        /// reads); otherwise DailyReads holds one pair per day ("yyyy-MM-dd", total reads).
        /// </summary>
        public override List<CameraDetailStatistics> GetCameraDetailStatistics(DateTime start, DateTime end, bool perHour)
        {
            List<CameraDetailStatistics> result = new List<CameraDetailStatistics>();
            // Rows are sorted by camera and then by date so that each camera's rows arrive
            // together and can be grouped in a single pass.
            string sql = "SELECT * FROM daily_camera_reads WHERE ReadDate >= ?start AND ReadDate <= ?end ORDER BY CameraName, ReadDate";
            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                    {
                        // Only the date parts of start and end go into the query, so whole days
                        // are fetched and the hourly filter below trims the edges.
                        cmd.Parameters.AddWithValue("start", start.Date);
                        cmd.Parameters.AddWithValue("end", end.Date);
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            string camera = null;
                            CameraDetailStatistics stats = null;
                            while (reader.Read())
                            {
                                // A new statistics entry starts whenever the camera name changes;
                                // this depends on the ORDER BY above, and rows out of camera order
                                // would split one camera into several entries.
                                if (stats == null || reader.GetString("CameraName") != camera)
                                {
                                    camera = reader.GetString("CameraName");
                                    // Both lists are created for every entry, but only one is
                                    // filled, depending on perHour.
                                    stats = new CameraDetailStatistics() { HourlyReads = new List<KeyValuePair<string, int>>(), DailyReads = new List<KeyValuePair<string, int>>() };
                                    result.Add(stats);
                                }
                                DateTime day = reader.GetDateTime("ReadDate");
                                if (perHour)
                                {
                                    for (int hour = 0; hour < 24; hour++)
                                    {
                                        DateTime slot = day.AddHours(hour);
                                        // The lower bound is start truncated to the hour and the
                                        // upper bound is end itself: for a start of 09:30 and an
                                        // end of 17:15, the first day's slots begin at 09:00 and
                                        // the last day's slots end at 17:00.
                                        if (slot >= start.Date.AddHours(start.Hour) && slot <= end)
                                            stats.HourlyReads.Add(new KeyValuePair<string, int>(slot.ToString("yyyy-MM-dd HH:00"), reader.GetInt32(hour.ToString("Reads_00"))));
                                    }
                                }
                                else
                                    stats.DailyReads.Add(new KeyValuePair<string, int>(day.ToString("yyyy-MM-dd"), reader.GetInt32("Total")));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged together with the SQL text, and whatever rows were added
                // before the failure are still returned.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "GetCameraDetailStatistics: " + ex.Message, ex, sql);
            }
            // Closed here instead of in a using block, so it also runs after an exception has been
            // caught.
            if (connection != null)
                connection.Close();
            return result;
        }

        #endregion

        #region Constants

        private static string PasswordKey = "PASSWORD_KEY_PLACEHOLDER";

        protected enum CameraStatisticPeriod
        {
            hour,
            day,
            week,
            month,
            all
        }

        #endregion
    }
}
