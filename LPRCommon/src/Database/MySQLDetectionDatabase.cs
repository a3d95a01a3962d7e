/*
 * Stores and reads licence plate detections in MySQL, opening a new connection through Connect for
 * each call and closing it before returning. Connect decrypts the stored password when it is
 * encrypted and returns null on failure, and the public methods log exceptions instead of throwing
 * them, returning false, -1, null or an empty or partial list. Initialise reads the server
 * version, whose major number decides which spatial function RecordDetection writes, and then
 * starts the housekeeping thread that Shutdown stops through a volatile flag. The vehicle
 * recognition methods fetch batches of entries that have an image file, then mark each entry as
 * succeeded, failed or image missing so that later batches pass over it. The image getters find
 * the frame row through its lprentry row, and the polygon and point helpers parse WKT text into
 * drawing types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using LPRCommon.Utility.ErrorHandler;
using MySql.Data.MySqlClient;

namespace LPRCommon.Database
{
    public partial class MySQLDetectionDatabase : DetectionDatabase
    {
        #region Declarations
        /// <summary>
        /// Volatile so that the housekeeping thread reads the value Shutdown sets, instead of a
        /// cached copy.
        /// </summary>
        protected volatile bool EndHouseKeepingThread = false;
        /// <summary>
        /// Created and started in Initialise and stopped in Shutdown; it stays null until
        /// Initialise succeeds.
        /// </summary>
        protected LPRCommon.Utility.SystemTools.TrackedThread HouseKeepingThread = null;
        protected DateTime LastHouseKeepingRun = DateTime.MinValue;
        /// <summary>
        /// The housekeeping interval, six hours by default.
        /// </summary>
        protected int HouseKeepingRunPeriodInHours = 6;
        /// <summary>
        /// Created once in the constructor, so every thread locking on it shares the same instance.
        /// </summary>
        protected object RemoveVOIListUpdateSync;

        /// <summary>
        /// Starts at DateTime.MinValue, which is earlier than any real timestamp.
        /// </summary>
        protected DateTime LastCachedCameraListUpdate;
        protected List<string> CamerasToIgnore; //These are cameras from other application instances that need to be ignored - migrated from old VRD

        protected DateTime LastCachedServerListUpdate;

        /// <summary>
        /// Each pair holds a string key and a two-dimensional int array; the list starts empty
        /// rather than null.
        /// </summary>
        protected List<KeyValuePair<string, int[,]>> CachedHourlyAverages;
        protected DateTime LastHourlyAverageCalculationTime;

        /// <summary>
        /// Each pair holds a string key and a one-dimensional int array; the list starts empty
        /// rather than null.
        /// </summary>
        protected List<KeyValuePair<string, int[]>> CachedDailyAverages;
        protected DateTime LastDailyAverageCalculationTime;

        protected Security.StringEncryptionClass StringEncryptor = new Security.StringEncryptionClass(PasswordKey);

        /// <summary>
        /// Holds the raw text that SELECT VERSION() returns in Initialise; it stays empty if that
        /// query fails.
        /// </summary>
        protected string VersionStr;
        /// <summary>
        /// The minor part of VersionStr, parsed in Initialise; V3 holds the third part.
        /// </summary>
        protected int V2;
        protected int V3;
        #endregion

        #region Constructor 
        /// <summary>
        /// Sets every cache list to an empty list and every timestamp to DateTime.MinValue, so
        /// members read before Initialise are never null.
        /// </summary>
        public MySQLDetectionDatabase() : base()
        {
            this.RemoveVOIListUpdateSync = new object();

            this.LastCachedCameraListUpdate = DateTime.MinValue;
            this.CachedCameraList = new List<string>();

            this.LastCachedServerListUpdate = DateTime.MinValue;
            this.CachedServerList = new List<string>();

            this.LastHourlyAverageCalculationTime = DateTime.MinValue;
            this.CachedHourlyAverages = new List<KeyValuePair<string, int[,]>>();

            this.LastDailyAverageCalculationTime = DateTime.MinValue;
            this.CachedDailyAverages = new List<KeyValuePair<string, int[]>>();

            // With V1 at zero, RecordDetection uses GeomFromText until Initialise parses a major
            // version of 8 or more.
            this.VersionStr = "";
            this.V1 = 0;
            this.V2 = 0;
            this.V3 = 0;
        }
        #endregion

        #region Initialise & Shutdown
        /// <summary>
        /// Returns false only when Connect fails. A failed version query is logged, the
        /// housekeeping thread still starts, and the method returns true with the version numbers
        /// left at zero.
        /// </summary>
        public override bool Initialise()
        {
            MySqlConnection conn = Connect();
            if (conn == null)
                return false;

            //Get the MySQL version
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("Select VERSION()", conn))
                {
                    // Prepares the statement on the server before it runs; the query takes no
                    // parameters.
                    cmd.Prepare();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            // VERSION() returns a single row, so the result of Read is not checked
                            // before column 0 is read.
                            reader.Read();
                            this.VersionStr = reader.GetString(0);
                        }
                    }
                }

                if (this.VersionStr.Length > 0)
                {
                    // Example: "8.0.36" gives V1=8, V2=0 and V3=36. For "5.7.44-log", TryParse
                    // fails on "44-log" and sets V3 to 0, while V1=5 and V2=7.
                    string[] versionparts = this.VersionStr.Split('.');
                    if (versionparts.Length >= 1)
                        int.TryParse(versionparts[0], out this.V1);
                    if (versionparts.Length >= 2)
                        int.TryParse(versionparts[1], out this.V2);
                    if (versionparts.Length >= 3)
                        int.TryParse(versionparts[2], out this.V3);
                }
            }
            catch (Exception ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception in querying database version:" + ex.Message, ex);
            }
            // The catch above does not rethrow, so the connection is closed whether or not the
            // version query failed.
            conn.Close();

            // The thread starts only after the connection is closed, and it runs HouseKeeping
            // until EndHouseKeepingThread is set.
            this.HouseKeepingThread = new Utility.SystemTools.TrackedThread(() => { HouseKeeping(); });
            this.HouseKeepingThread.Name = "Detection Database Housekeeping";
            this.HouseKeepingThread.Start();

            return true;
        }

        /// <summary>
        /// Sets the flag first so the housekeeping loop can exit by itself, waits up to 5000 ms,
        /// and aborts the thread only if it is still running. If Initialise never created the
        /// thread, only the flag changes. It returns true in every case.
        /// </summary>
        public override bool Shutdown()
        {
            this.EndHouseKeepingThread = true;
            if (this.HouseKeepingThread != null)
            {
                if (!this.HouseKeepingThread.Join(5000))
                    this.HouseKeepingThread.Abort();
            }
                
            return true;
        }
        #endregion

        #region Connect
        /// <summary>
        /// Each call returns a newly opened connection that the caller owns and must close. On
        /// failure it logs and returns null, so every caller checks for null before using the
        /// result.
        /// </summary>
        public MySqlConnection Connect()
        {
            //Check for plain text passwords and decrypt if necessary
            string password = this.Password;
            // The stored password can be plain text or encrypted; it is decrypted only when
            // IsEncrypted reports that it is encrypted.
            if (Security.StringEncryptionClass.DefaultEncryptor.IsEncrypted(password))
                password = (Security.StringEncryptionClass.DefaultEncryptor.Decrypt(password));

            // Built as semicolon-separated key=value pairs from the Server, Database, Username and
            // decrypted password properties.
            string connectionString = "SERVER=" + this.Server + ";" + "DATABASE=" + this.Database + ";" + "UID=" + this.Username + ";" + "PASSWORD=" + password + "; ";

            try
            {
                MySqlConnection conn = new MySqlConnection(connectionString);
                conn.Open();
                return conn;
            }
            catch (MySqlException ex)
            {
                //When handling errors, you can your application's response based on the error number.
                //The two most common error numbers when connecting are as follows:
                //0: Cannot connect to server.
                //1045: Invalid user name and/or password.
                switch (ex.Number)
                {
                    case 0:
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Cannot connect to the MySQL Server, please check the server/database/username/password combination.", ex);
                        break;

                    case 1045:
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Invalid username/password, please try again", ex);
                        break;
                }
                // A MySqlException with a number other than 0 or 1045 matches no case, so it
                // returns null without being logged.
                return null;
            }
            catch (Exception ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error connecting to database:" + ex.Message, ex);
                return null;
            }
        }
        #endregion

        #region RecordDetection
        /// <summary>
        /// When the result asks for a credential check, an unknown user or one without
        /// RecordDetections permission returns false before any database work and before the camera
        /// status update. Otherwise the three frames are inserted, then the LPREntry row that
        /// points to them, and DatabaseID is set from its new key. The camera status is updated
        /// even when the insert fails, but the method returns true only when the insert succeeded.
        /// </summary>
        public override bool RecordDetection(LPRCommon.DetectionResult dr)
        {
            //Check permissions...
            if (dr.CheckUserNamePassword)
            {
                UserDetails ud = GetUser(dr.Username, dr.Password);
                if (ud == null)
                    return false;
                if (!ud.GetPermission(LPRCommon.Database.DetectionDatabase.PermissionEnum.RecordDetections))
                    return false;
            }

            bool udpsuccess = false;
            string query = "";
            try
            {
                using (MySqlConnection conn = Connect())
                {
                    if (conn != null)
                    {
                        // Frames go in first because the entry row stores their IDs. A returned -1
                        // means no frame row, and that becomes NULL in the entry.
                        int id1 = InsertDetectionFrame(dr, DetectionDatabase.DetectionFrameEnum.DetectionFrame, conn);
                        int id2 = InsertDetectionFrame(dr, DetectionDatabase.DetectionFrameEnum.NextFrame, conn);
                        int id3 = InsertDetectionFrame(dr, DetectionDatabase.DetectionFrameEnum.PreviousFrame, conn);

                        //MySQL uses STR_TO_DATE(date, format)
                        string dateString = "STR_TO_DATE(\"" + dr.DetectionTime.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"%Y-%m-%d %H:%i:%s\")";
                        // DetectionTime is the time from the detection result and
                        // DetectionReceivedTime is the local time now. Both are written into the
                        // SQL text as STR_TO_DATE literals in a fixed 24-hour format, so the
                        // server parses them the same way whatever the machine's culture.
                        string dateString2 = "STR_TO_DATE(\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"%Y-%m-%d %H:%i:%s\")";

                        string edit_cameraName = dr.CameraName;
                        // Names of 60 characters or more are cut to their first 60; for example, a
                        // 75-character camera name is stored as its first 60 characters.
                        if(edit_cameraName.Length >= 60)
                        {
                            edit_cameraName = edit_cameraName.Substring(0, 60);
                        }

                        string edit_serverName = dr.LPRServerName;
                        if (edit_serverName.Length >= 60)
                        {
                            edit_serverName = edit_serverName.Substring(0, 60);
                        }

                        // The text values go in as ?name parameters, while the dates and the
                        // location point are built into the SQL string itself.
                        query = "INSERT INTO LPREntry (NumberPlate, CameraName, LPRServerName, LPRServerType,DetectionTime, DetectionReceivedTime,";
                        query += " Location,XMLExtra,FrameID,NextFrameID,PreviousFrameID) VALUES (";
                        query += "?numberplate, ?cameraname, ?servername, ?servertype, " + dateString + "," + dateString2 + ",";
                        // MySQL 8 and later accept only the ST_ prefixed spatial functions. The
                        // point is written as longitude then latitude, using round-trip "r"
                        // formatting with the invariant culture so the decimal separator is always
                        // a dot, as in POINT(-0.1276 51.5072).
                        if (this.V1 >= 8)
                            query += "ST_GeomFromText('POINT(" + dr.Longitude.ToString("r", System.Globalization.CultureInfo.InvariantCulture) + " " + dr.Latitude.ToString("r", System.Globalization.CultureInfo.InvariantCulture) + ")'),";
                        else
                            query += "GeomFromText('POINT(" + dr.Longitude.ToString("r", System.Globalization.CultureInfo.InvariantCulture) + " " + dr.Latitude.ToString("r", System.Globalization.CultureInfo.InvariantCulture) + ")'),";
                        query += "?xmlextra,?frameid,?nextframeid,?previousframeid)";

                        using (MySqlCommand cmd = new MySqlCommand(query, conn))
                        {
                            cmd.Parameters.AddWithValue("numberplate", dr.NumberPlate);
                            cmd.Parameters.AddWithValue("cameraname", edit_cameraName);
                            cmd.Parameters.AddWithValue("servername", edit_serverName);
                            cmd.Parameters.AddWithValue("servertype", dr.LPRServerType);
                            cmd.Parameters.AddWithValue("xmlextra", dr.XMLExtra);

                            // InsertDetectionFrame returns -1 when it stores no frame; passing
                            // null writes SQL NULL into the frame ID column.
                            if (id1 != -1)
                                cmd.Parameters.AddWithValue("frameid", id1);
                            else
                                cmd.Parameters.AddWithValue("frameid", null);
                            if (id2 != -1)
                                cmd.Parameters.AddWithValue("nextframeid", id2);
                            else
                                cmd.Parameters.AddWithValue("nextframeid", null);
                            if (id3 != -1)
                                cmd.Parameters.AddWithValue("previousframeid", id3);
                            else
                                cmd.Parameters.AddWithValue("previousframeid", null);
                            cmd.ExecuteNonQuery();
                            // LastInsertedId is the auto-increment key of the LPREntry row just
                            // inserted, which the caller can read back from dr.
                            dr.DatabaseID = cmd.LastInsertedId;
                        }//using (MySqlCommand cmd = new MySqlCommand(query, conn))
                        udpsuccess = true;
                        // Closes the connection explicitly; the using block would also dispose it
                        // if the insert threw.
                        conn.Close();
                    }
                    else
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database server.");
                }//using (MySqlConnection conn = Connect())
            }
            catch (Exception ex)
            {
                // Logs the SQL text along with the exception so a failed statement can be seen;
                // query is still empty if the failure came before it was built.
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query);
            }

            //Very bad practice to do this but at this stage lets just stick the code code in for updating the camera status table
            GetCameraStatus(dr.CameraName, true).UpdateStatusFromDetection(dr);

            return udpsuccess;
        }
        #endregion

        /// <summary>
        /// Returns at most 20 entries detected strictly after startProcessingDateTime, oldest
        /// first, that are not yet marked as succeeded, failed or missing their image, together
        /// with each entry's ImageFile from its detection frame. Once a caller marks an entry with
        /// one of the three update methods, the filter drops it, so repeated calls move through the
        /// backlog. On an error, any rows already read stay in the returned list.
        /// </summary>
        public override List<LPRCommon.VehicleRecognition.LPREntryDTO> GetLPREntriesWithImageFile(DateTime startProcessingDateTime)
        {
            MySqlConnection conn = null;           
            List<LPRCommon.VehicleRecognition.LPREntryDTO> result = new List<LPRCommon.VehicleRecognition.LPREntryDTO>();
            string sql = @"select e.ID, e.FrameID, e.DetectionTime, f.ImageFile from lprentry e
                            inner join lprframe f on e.frameId = f.id
                            where e.VehicleRecognitionSuccessful = 0 and e.ImageMissing = 0 and e.DetectionTime > ?startProcessingDateTime
                            and VehicleRecognitionFailed = 0
                            order by DetectionTime asc
                            limit 20";
            try
            {
                conn = Connect();
                if (conn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    {
                        // Allows 300 seconds here, compared with 10 seconds in the single-row
                        // updates.
                        cmd.CommandTimeout = 300; // Increase timeout, because the query is slow
                        cmd.Parameters.AddWithValue("startProcessingDateTime", startProcessingDateTime);                        
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    LPRCommon.VehicleRecognition.LPREntryDTO lprEntry = new LPRCommon.VehicleRecognition.LPREntryDTO();
                                    lprEntry.ID = reader.GetInt32("ID");
                                    // The inner join keeps only entries whose FrameID matches a
                                    // frame row, so a NULL FrameID never reaches GetInt32.
                                    lprEntry.FrameID = reader.GetInt32("FrameID");
                                    lprEntry.DetectionTime = reader.GetDateTime("DetectionTime");
                                    lprEntry.ImageFile = reader.GetString("ImageFile");
                                    result.Add(lprEntry);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exGeneral)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, exGeneral.Message, exGeneral, null);
            }

            // Closed outside the try so the connection is also released after a logged exception.
            if (conn != null)
            {
                conn.Close();
                conn = null;
            }

            return result;
        }

        /// <summary>
        /// Sets VehicleRecognitionFailed so the entry leaves later GetLPREntriesWithImageFile
        /// batches. Returns true when the update reports at least one row, and false for an unknown
        /// ID, a failed connection or an exception.
        /// </summary>
        public override bool UpdateLPREntryVehicleRecognitionFailure(long lprEntryId)
        {
            bool result = false;
            string sql;
            MySqlConnection conn = null;

            try
            {
                sql = "UPDATE lprentry SET VehicleRecognitionFailed=1 WHERE ID=?lprEntryId";

                conn = Connect();
                if (conn != null)
                {                    
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("lprEntryId", lprEntryId);
                        // A 10-second limit, because the update affects at most one row, matched
                        // by ID.
                        cmd.CommandTimeout = 10;
                        result = cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (MySqlException exSQL)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, "Error updating lprentry with upload servers: " + exSQL.Message, exSQL, null);
            }
            catch (Exception exGeneral)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, "Error updating lprentry with upload servers: " + exGeneral.Message, exGeneral, null);
            }
            if (conn != null)
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Marks the entry as recognised, which also removes it from later
        /// GetLPREntriesWithImageFile batches. The return value follows the same rules as
        /// UpdateLPREntryVehicleRecognitionFailure.
        /// </summary>
        public override bool UpdateLPREntryVehicleRecognitionStatus(long lprEntryId)
        {
            bool result = false;
            string sql;
            MySqlConnection conn = null;

            try
            {
                sql = "UPDATE lprentry SET VehicleRecognitionSuccessful=1 WHERE ID=?lprEntryId";

                conn = Connect();
                if (conn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("lprEntryId", lprEntryId);
                        cmd.CommandTimeout = 10;
                        result = cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (MySqlException exSQL)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, "Error updating lprentry with upload servers: " + exSQL.Message, exSQL, null);
            }
            catch (Exception exGeneral)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, "Error updating lprentry with upload servers: " + exGeneral.Message, exGeneral, null);
            }
            if (conn != null)
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Sets ImageMissing for an entry whose image could not be used, which takes it out of
        /// later recognition batches. Returns true when the update reports at least one row.
        /// </summary>
        public override bool UpdateLPREntryImageMissingStatus(long lprEntryId)
        {
            bool result = false;            
            string sql;
            MySqlConnection conn=null;

            try
            {
                sql = "UPDATE lprentry SET ImageMissing=1 WHERE ID=?lprEntryId";

                conn = Connect();
                if (conn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("lprEntryId", lprEntryId);
                        cmd.CommandTimeout = 10;
                        result = cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (MySqlException exSQL)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, "Error updating lprentry with upload servers: " + exSQL.Message, exSQL, null);
            }
            catch (Exception exGeneral)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, "Error updating lprentry with upload servers: " + exGeneral.Message, exGeneral, null);
            }
            if (conn != null)
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Finds two candidates: the earliest entry detected after dateTime and the latest entry at
        /// or before it. It returns the smaller ID of the two, or -1 if the table is empty or the
        /// query fails. Example: ID 10 at 09:59 and ID 11 at 10:01 with dateTime 10:00 gives A=11
        /// and B=10, so the result is 10.
        /// </summary>
        public override long GetFirstLPREntryIDByDateTime(DateTime dateTime)
        {
            long result = -1;
            string sql = "";
            MySqlConnection conn = null;

            try
            {
                sql = @"SELECT ID FROM (
                          SELECT ID, DetectionTime
                          FROM lprentry
                          WHERE DetectionTime > ?dateTime
                          ORDER BY DetectionTime ASC
                          LIMIT 1
                        ) AS A
                        UNION ALL
                        SELECT ID FROM (
                          SELECT ID, DetectionTime
                          FROM lprentry
                          WHERE DetectionTime <= ?dateTime
                          ORDER BY DetectionTime DESC
                          LIMIT 1
                        ) AS B
                        ORDER BY ID ASC
                        LIMIT 1;";

                conn = Connect();
                if (conn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    {
                        // The same ?dateTime parameter is used in both subqueries.
                        cmd.Parameters.AddWithValue("dateTime", dateTime);
                        cmd.CommandTimeout = 10;
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                // The outer LIMIT 1 gives at most one row; with no rows, result
                                // stays -1.
                                while (reader.Read())
                                {
                                    result = reader.GetInt64("ID");
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException exSQL)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, "Error fetching LPREntry ID: " + exSQL.Message, exSQL, null);
            }
            catch (Exception exGeneral)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                    LogLevelEnum.Error, "Error fetching LPREntry ID: " + exGeneral.Message, exGeneral, null);
            }
            if (conn != null)
            {
                conn.Close();
            }
            return result;
        }

        #region PolyStuff
        /// <summary>
        /// Scans every vertex of a WKT polygon for its minimum and maximum X and Y. Example:
        /// POLYGON((200 200,200 50,250 50,250 200,200 200)) gives X 200 to 250 and Y 50 to 200,
        /// which is RectangleF(200, 50, 50, 150). Text that does not start with the polygon prefix
        /// returns an empty rectangle.
        /// </summary>
        protected System.Drawing.RectangleF GetBoundingBoxFromPolygonGeom(string poly)
        {
            float XMin = 1000000.0f;
            float XMax = -1.0f;
            float YMin = 1000000.0f;
            float YMax = -1.0f;

            System.Drawing.RectangleF result = new System.Drawing.RectangleF();

            //Geom is in the format POLYGON((200 200,200 50,250 50,250 200,200 200))
            poly = poly.ToUpper();
            if (poly.StartsWith("POLYGON(("))
            {
                poly = poly.Remove(0, "POLYGON((".Length);
                // TrimEnd removes both closing brackets, leaving only comma-separated "x y" pairs.
                poly = poly.TrimEnd(new char[] { ')' });
                string[] polypointlist = poly.Split(new char[] { ',' });
                foreach (string pointstr in polypointlist)
                {
                    // Each pair must be separated by a single space with no space after the comma;
                    // otherwise coords[0] is empty and double.Parse throws.
                    string[] coords = pointstr.Split(new char[] { ' ' });
                    float x = (float)double.Parse(coords[0], System.Globalization.CultureInfo.InvariantCulture);
                    float y = (float)double.Parse(coords[1], System.Globalization.CultureInfo.InvariantCulture);
                    XMin = (x < XMin) ? x : XMin;
                    XMax = (x > XMax) ? x : XMax;
                    YMin = (y < YMin) ? y : YMin;
                    YMax = (y > YMax) ? y : YMax;
                }//foreach (string pointstr in polypointlist)
                if(XMin != -1)
                {
                    result = new System.Drawing.RectangleF(XMin, YMin, XMax - XMin, YMax - YMin);
                }
            }//if (poly.StartsWith("POLYGON(("))
            return result;
        }

        /// <summary>
        /// Returns the vertices in the order written, including the closing point that repeats the
        /// first, so the example square gives five points. Non-polygon text gives an empty list,
        /// and a malformed number throws out of the method.
        /// </summary>
        protected List<System.Drawing.PointF> ParsePolygonGeom(string poly)
        {
            List<System.Drawing.PointF> result = new List<System.Drawing.PointF>();
            //Geom is in the format POLYGON((200 200,200 50,250 50,250 200,200 200))
            poly = poly.ToUpper();
            if (poly.StartsWith("POLYGON(("))
            {
                poly = poly.Remove(0, "POLYGON((".Length);
                poly = poly.TrimEnd(new char[] { ')' });
                string[] polypointlist = poly.Split(new char[] { ',' });
                foreach(string pointstr in polypointlist)
                {
                    string[] coords = pointstr.Split(new char[]{' '});
                    double x = double.Parse(coords[0], System.Globalization.CultureInfo.InvariantCulture);
                    double y = double.Parse(coords[1], System.Globalization.CultureInfo.InvariantCulture);
                    result.Add(new System.Drawing.PointF((float)x,(float)y));
                }//foreach (string pointstr in polypointlist)
            }//if (poly.StartsWith("POLYGON(("))
            return result;
        }

        /// <summary>
        /// The prefix check is case-sensitive here, unlike the polygon parsers. The first number
        /// becomes X, so for the POINT(longitude latitude) form that RecordDetection writes, X is
        /// the longitude. Text without the prefix gives the point (0,0).
        /// </summary>
        protected System.Drawing.PointF ParsePointGeom(string location)
        {
            System.Drawing.PointF result = new System.Drawing.PointF();
            if (location.StartsWith("POINT("))
            {
                location = location.Remove(0, "POINT(".Length);
                location = location.TrimEnd(new char[] { ')' });
                string[] coords = location.Split(new char[] { ' ' });

                double x = double.Parse(coords[0], System.Globalization.CultureInfo.InvariantCulture);
                double y = double.Parse(coords[1], System.Globalization.CultureInfo.InvariantCulture);

                result = new System.Drawing.PointF((float)x, (float)y);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Makes two separate lookups: the detection result gives the plate bounding box and
        /// GetImageJPG gives the image bytes. When the detection is not found, platerect is an
        /// empty rectangle, but the image is still fetched.
        /// </summary>
        public override byte[] GetImageJPGWithPlateRectangle(long id, out System.Drawing.RectangleF platerect)
        {
            DetectionResult dr = GetDetectionResult(id, DateTime.MinValue, true, true);
            if (dr != null)
            {
                platerect = new System.Drawing.RectangleF();
                platerect = dr.NumberPlateBoundingBox;
            }
            else
                platerect = new System.Drawing.RectangleF();
            return this.GetImageJPG(id, DetectionDatabase.DetectionFrameEnum.DetectionFrame);
        }

        /// <summary>
        /// Works like GetImageJPGWithPlateRectangle but returns a decoded Image instead of JPEG
        /// bytes.
        /// </summary>
        public override System.Drawing.Image GetImageWithPlateRectangle(long id, out System.Drawing.RectangleF platerect)
        {
            DetectionResult dr = GetDetectionResult(id, DateTime.MinValue, true, true);
            if (dr != null)
            {
                platerect = new System.Drawing.RectangleF();
                platerect = dr.NumberPlateBoundingBox;
            }
            else
                platerect = new System.Drawing.RectangleF();
            return this.GetImage(id, DetectionDatabase.DetectionFrameEnum.DetectionFrame);
        }
        

        /// <summary>
        /// Retrieve the image (not the thumbnail) from the LPRFrame table
        /// </summary>
        /// <param name="id">The ID of the lprentry (not the lprframe table)</param>
        /// <returns></returns>
        public override System.Drawing.Image GetImage(long id, DetectionDatabase.DetectionFrameEnum frametype)
        {                       
            // The subquery reads the frame column chosen by frametype from the lprentry row, so id
            // is an entry ID that is mapped to an LPRFrame ID.
            string sql = @"SELECT * FROM LPRFrame WHERE ID = (SELECT ";
            switch(frametype)
            {
                case DetectionDatabase.DetectionFrameEnum.DetectionFrame:
                    sql += "FrameID";
                    break;
                case DetectionDatabase.DetectionFrameEnum.NextFrame:
                    sql += "NextFrameID";
                    break;
                case DetectionDatabase.DetectionFrameEnum.PreviousFrame:
                    sql += "PreviousFrameID";
                    break;
            }            
            // For example, id 42 with NextFrame gives SELECT * FROM LPRFrame WHERE ID = (SELECT
            // NextFrameID FROM lprentry WHERE ID = 42).
            sql = sql + " FROM lprentry WHERE ID = " + id.ToString() + ")";

            MySqlConnection conn = null;
            System.Drawing.Image result = null;

            try
            {
                conn = Connect();
                if (conn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    {                        
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {                            
                            if (reader != null)
                            {
                                // The image stored in the Image column is tried first, and the
                                // ImageFile column only when that gives null. An error for one row
                                // is logged at Debug level, and result keeps whatever was last
                                // assigned.
                                while (reader.Read())
                                {
                                    try
                                    {
                                        //Try to get image from the database first!
                                        int ordinal = reader.GetOrdinal("Image");
                                        result = this.GetImage(reader, ordinal);
                                        if (result == null)
                                        {
                                            result = this.GetImage(reader, "ImageFile");
                                        } 
                                    }
                                    catch (Exception e1)
                                    {
                                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                                            LogLevelEnum.Debug, "Error getting ordinal: " + e1.Message, e1);
                                    }
                                }//while (reader.Read())
                            }//if (reader != null)
                        }//using (MySqlDataReader reader = cmd.ExecuteReader())
                    }//using (MySqlCommand cmd = new MySqlCommand(query, conn))
                }//if (conn != null)
            }
            catch (Exception e)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }

            // Closed after the catch so the connection is released on both the success path and
            // the error path.
            if (conn != null)
            {
                conn.Close();
                conn = null;
            }

            return result;
        }


        /// <summary>
        /// Uses the same frame lookup as GetImage but returns the raw JPEG bytes, preferring the
        /// Image column and falling back to ImageFile. Returns null when no row matches or no image
        /// can be read.
        /// </summary>
        public override byte[] GetImageJPG(long id, DetectionDatabase.DetectionFrameEnum frametype)
        {
            string sql = @"SELECT * FROM LPRFrame WHERE ID = (SELECT ";
            switch(frametype)
            {
                case DetectionDatabase.DetectionFrameEnum.DetectionFrame:
                    sql += "FrameID";
                    break;
                case DetectionDatabase.DetectionFrameEnum.NextFrame:
                    sql += "NextFrameID";
                    break;
                case DetectionDatabase.DetectionFrameEnum.PreviousFrame:
                    sql += "PreviousFrameID";
                    break;
            }
            sql = sql + " FROM lprentry WHERE ID = " + id.ToString() + ")";

            MySqlConnection conn = null;
            byte[] result = null;

            try
            {
                conn = Connect();
                if (conn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    {
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    try
                                    {
                                        // GetOrdinal throws when the row has no Image column; the
                                        // inner catch logs that at Debug level and leaves result
                                        // null.
                                        int ordinal = reader.GetOrdinal("Image");
                                        result = this.GetImageJPG(reader, ordinal);
                                        if (result == null)
                                        {
                                            result = this.GetImageJPG(reader, "ImageFile");
                                        } 
                                    } 
                                    catch (Exception e1)
                                    {
                                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                                            LogLevelEnum.Debug, "Error getting ordinal: " + e1.Message, e1);
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }

            if (conn != null)
            {
                conn.Close();
                conn = null;
            }

            return result;
        }//public override byte[] GetImageJPG(long id)
    }//public class MySQLDetectionDatabase : DetectionDatabase
}
