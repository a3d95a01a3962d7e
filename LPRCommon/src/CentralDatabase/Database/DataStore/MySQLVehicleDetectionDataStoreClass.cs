/*
 * Stores licence-plate detections for each site in MySQL tables named tbl_ plus the site's 8-digit
 * DatabaseID plus a suffix, and keeps a companion table of per-camera daily read counts split into
 * 24 hourly columns, a Total and an Invalid flag. CheckDatabaseStructure creates missing tables
 * and columns on the calling thread and missing indexes on background threads; several operations
 * call it and try again when the server reports a missing table. Each stored detection queues its
 * camera and day in an in-memory list. ProcessCameraStatsInvalidationList later marks those daily
 * rows Invalid=1, and UpdateCameraStatistics recounts from the detections any row that is invalid
 * or absent. Summary figures are sums of these daily rows over hour, day, week, month and all-time
 * windows, and every operation opens its own connection through Connect and closes it before
 * returning.
 */
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Types;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace LPRCommon.CentralDatabase.Database.DataStore
{
    /// <summary>
    /// MySQL implementation of the vehicle detection store. It holds no open connection between
    /// calls; the only state shared across calls is the configuration, the single statistics-update
    /// slot and the pending invalidation list.
    /// </summary>
    public class MySQLVehicleDetectionDataStoreClass : VehicleDetectionDataStoreClass
    {
        #region "Local data structures"
        /// <summary>
        /// Result of GetCameraStatisticState for one camera and day: unknown when there is no
        /// connection or the query failed, notexistant when there is no row, invalid when the row's
        /// Invalid column is nonzero, and valid when it is 0. UpdateCameraStatistics uses it to
        /// choose between returning early, UPDATE and INSERT.
        /// </summary>
        protected enum CameraStatisticEntryStateEnum
        {
            unknown = 0,
            notexistant = 1,
            invalid = 2,
            valid = 3
        }
        /// <summary>
        /// Summary window requested from GetCameraStatistic. Each value selects both the query
        /// window and the CameraSummaryStatistics field that receives the counts; all and any
        /// unlisted value read the whole table.
        /// </summary>
        protected enum CameraStatisticPeriod
        {
            hour = 0,
            day,
            week,
            month,
            all
        }
        /// <summary>
        /// Key of one daily statistics row waiting to be flagged invalid. SiteDBID is kept instead
        /// of the Site object so ProcessCameraStatsInvalidationList can build the table name with
        /// the numeric CreateTableName overload. InvalidStatistics compares all three fields to
        /// avoid duplicates, and it passes a Date already cut back to midnight.
        /// </summary>
        protected class CameraStatsInvalidationClass
        {
            public int CameraID;
            public DateTime Date;
            public long SiteDBID;
            public CameraStatsInvalidationClass(int cameraid, DateTime date, long dbid)
            {
                this.CameraID = cameraid;
                this.Date = date;
                this.SiteDBID = dbid;
            }
        }

        /// <summary>
        /// Secondary index that CheckDatabaseStructure adds when INFORMATION_SCHEMA does not list
        /// it. Table is the unprefixed name and goes through CreateTableName; Fields become the key
        /// columns in the given order, each ascending.
        /// </summary>
        protected class DBIndex
        {
            public string Name;
            public string Table;
            public string[] Fields;
        }

        /// <summary>
        /// Column that CheckDatabaseStructure adds to an existing table. Type is pasted verbatim
        /// after the column name, so it may carry its own DEFAULT clause, as the Invalid entry
        /// does; NotNull and DefaultValue append further clauses only when set. ChangeField makes
        /// an existing column get CHANGE COLUMN with Type, and CreateCallback runs on the same
        /// connection after the column is added.
        /// </summary>
        protected class DBField
        {
            public string Name;
            public string Table;
            public string Type;
            public string DefaultValue;
            public bool NotNull;
            public bool ChangeField;
            public delegate void DBFieldCreateCallBack(DBField field, MySqlConnection connection);
            public DBFieldCreateCallBack CreateCallback;
            public DBField()
            {
                Name = null;
                Table = null;
                Type = null;
                DefaultValue = null;
                NotNull = false;
                CreateCallback = null;
                ChangeField = false;
            }
        }

        /// <summary>
        /// Table definition: Name is the unprefixed name, and ColumnsAndIndexSQL is everything that
        /// follows CREATE TABLE and the quoted name, starting with the opening parenthesis.
        /// </summary>
        protected class DBTable
        {
            public string Name;
            public string ColumnsAndIndexSQL;
            public string GetSQL()
            {
                return "CREATE TABLE `" + Name + "` " + ColumnsAndIndexSQL;
            }
        }

        #endregion

        //Stat stuff
        protected int AvailableUpdateStatsSlots = 1; //Limit to one thread at a time to update stats
        /// <summary>
        /// Guards AvailableUpdateStatsSlots; LowPriorityUpdateCameraStatistics takes the slot and
        /// returns it only while holding this lock, so the count cannot go below zero.
        /// </summary>
        protected object UpdateSlotsLockObject = new object();

        /// <summary>
        /// Supplies the store GUID returned by Guid and the Name written into connection error
        /// details.
        /// </summary>
        protected VehicleDetectionDataStoreConfiguration Config = null;
        /// <summary>
        /// Server address, database name, user name and password used by every connection string
        /// and as the schema filter in the INFORMATION_SCHEMA lookups.
        /// </summary>
        public MySQLVehicleDetectionDataStoreConfiguration MySQL_Config = null;
        /// <summary>
        /// Set only by CreateDatabase when it fails, to either the driver message or the friendlier
        /// text chosen from the error number.
        /// </summary>
        protected string ErrorMessage;

        //Database structure definitions


        protected DBIndex[] Indexes = new DBIndex[] { new DBIndex() {
                                                                // The detections table definition already indexes
                                                                // DetectionTime, CameraID and NumberPlate.
                                                                // DetectionID, which DoesDetectionExist filters on,
                                                                // is indexed through this list, so a detections
                                                                // table that lacks the index gets it from
                                                                // CheckDatabaseStructure in the background.
                                                                Name = "DetectionIDIndex",
                                                                Table = "detections",
                                                                Fields = new string[] { "DetectionID" }
                                                    }
                    };

        /// <summary>
        /// Invalid is also in the daily_camera_reads CREATE statement; listing it here adds it to a
        /// daily table that lacks it. Its DEFAULT 1 means such rows read as invalid and are
        /// recounted the next time UpdateCameraStatistics reaches them.
        /// </summary>
        protected DBField[] AdditionalFields = new DBField[] {  new DBField() {
                                                                    Table = "daily_camera_reads",
                                                                    Name = "Invalid",
                                                                    Type = "int(11) DEFAULT 1"
                                                                }
                    };
        /// <summary>
        /// detections is hash-partitioned on MONTH(DetectionTime) into 12 partitions, and MySQL
        /// requires the partitioning column in every unique key, which is why DetectionTime is part
        /// of the primary key next to ID; reads from the same calendar month of different years
        /// land in the same partition. daily_camera_reads holds one row per CameraID and midnight
        /// ReadDate, with Reads_00 to Reads_23 for the hour of day, a Total, and Invalid where 0
        /// means the counts match the detections.
        /// </summary>
        protected DBTable[] Tables = new DBTable[] {    new DBTable() { Name = "detections",
                                                                ColumnsAndIndexSQL = " (\r\n" +
                                                        "                          `ID` int(11) NOT NULL AUTO_INCREMENT,\r\n" +
                                                        "                          `DetectionTime` datetime NOT NULL,\r\n" +
                                                        "                          `DetectionID` int(11) NOT NULL,\r\n" +
                                                        "                          `NumberPlate` char(20) NOT NULL,\r\n" +
                                                        "                          `CameraID` int NOT NULL,\r\n" +
                                                        "                          `Latitude` float DEFAULT NULL,\r\n" +
                                                        "                          `Longitude` float DEFAULT NULL,\r\n" +
                                                        "                          PRIMARY KEY (`ID`,`DetectionTime`),\r\n" +
                                                        "                          KEY `DetectionTimeIndex` (`DetectionTime`) USING BTREE,\r\n" +
                                                        "                          KEY `CameraIDIndex` (`CameraID`),\r\n" +
                                                        "                          KEY `NumberPlateIndex` (`NumberPlate`) USING BTREE\r\n" +
                                                        "                        )  ENGINE=InnoDB DEFAULT CHARSET=utf8\r\n" +
                                                        "                        PARTITION BY HASH( MONTH(DetectionTime) )\r\n" +
                                                        "                        PARTITIONS 12;\r\n" +
                                                        "                    "
                                                        },
                                        new DBTable() { Name = "daily_camera_reads",
                                                    ColumnsAndIndexSQL = " (\r\n" +
                                                        "                          `CameraID` int(11) NOT NULL,\r\n" +
                                                        "                          `ReadDate` datetime NOT NULL,\r\n" +
                                                        "                          `Reads_00` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_01` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_02` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_03` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_04` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_05` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_06` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_07` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_08` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_09` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_10` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_11` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_12` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_13` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_14` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_15` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_16` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_17` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_18` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_19` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_20` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_21` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_22` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Reads_23` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Total` int(11) DEFAULT 0,\r\n" +
                                                        "                          `Invalid` int(11) DEFAULT 1,\r\n" +
                                                        "                        PRIMARY KEY (`CameraID`,`ReadDate`), \r\n" +
                                                        "                        KEY `ReadDateIdx` (`ReadDate`)\r\n" +
                                                        "                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;\r\n" +
                                                        "                    "
                                                        }
                    };


        //Specific methods for the DataStore structure definitions
        protected bool CreateIndex(DBIndex index, MySqlConnection connection, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            // Index, table and column names cannot be passed as parameters, so the per-site table
            // name is built here and pasted into the statement.
            string tablename = CreateTableName(index.Table, sitedetails);
            bool success = false;

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Index '" + index.Name + "' on table '" + tablename + "' does not exist creating...");
            if (connection != null)
            {
                // Builds the ALTER statement from the field list; for DetectionIDIndex on site 12
                // it becomes ALTER TABLE `tbl_00000012_detections` ADD INDEX `DetectionIDIndex`
                // (`DetectionID` ASC);.
                string Sql = "ALTER TABLE `" + tablename + "` ADD INDEX `"+ index.Name + "` (";

                // Puts a comma before every field except the first, so a two-field index yields
                // (`A` ASC,`B` ASC).
                bool first = true;
                foreach (var field in index.Fields)
                {
                    if (!first)
                        Sql = Sql + ",";
                    Sql = Sql + "`" + field + "` ASC";
                    first = false;
                }
                Sql = Sql + ");";

                DbCommand command = new MySqlCommand(Sql, connection);
                // Adding an index reads the whole table, so the timeout is raised to 600 seconds
                // from the driver's default of 30. Any failure throws out of this method;
                // CheckDatabaseStructure's background thread catches and logs it.
                command.CommandTimeout = 600;
                command.ExecuteNonQuery();
                success = true;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Index '" + index.Name + "' on table '" + tablename + "' has been created.");
            return success;
        }

        /// <summary>
        /// Returns true when INFORMATION_SCHEMA.STATISTICS has any row for this index name on the
        /// site's table in the configured schema. A multi-column index has one row per column, so
        /// the loop only sets the flag. With a null connection it returns false, and the caller
        /// then tries to create the index.
        /// </summary>
        protected bool DoesIndexExist(DBIndex index, MySqlConnection connection, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string tablename = CreateTableName(index.Table, sitedetails);
            bool success = false;

            // TABLE_CATALOG is always 'def' in MySQL, so that condition matches every row; the
            // ?name markers are Connector/NET parameter placeholders filled in below.
            string Sql = "SELECT INDEX_NAME FROM INFORMATION_SCHEMA.STATISTICS WHERE\r\n" +
                         "                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND\r\n" +
                         "                        `TABLE_NAME` = ?tablename AND `INDEX_NAME` = ?indexname";

            if (connection != null)
            {
                using (MySqlCommand command = new MySqlCommand(Sql, connection))
                {
                    command.Parameters.AddWithValue("schema", MySQL_Config.DatabaseName);
                    command.Parameters.AddWithValue("tablename", tablename);
                    command.Parameters.AddWithValue("indexname", index.Name);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            success = true;
                        }
                    }
                }
            }
            return success;
        }



        /// <summary>
        /// Issues CREATE TABLE without IF NOT EXISTS, so callers check DoesTableExist first; if the
        /// table appears in the meantime the server error is thrown to CheckDatabaseStructure,
        /// which logs it and returns false. With a null connection nothing runs and it returns
        /// false.
        /// </summary>
        protected bool CreateTable(DBTable table, MySqlConnection connection, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string tablename = CreateTableName(table.Name, sitedetails);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Table '" + tablename + "' does not exist creating...");
            bool success = false;

            if (connection != null)
            {
                DbCommand command = new MySqlCommand("CREATE TABLE `" + tablename + "` " + table.ColumnsAndIndexSQL, connection);
                command.ExecuteNonQuery();
                success = true;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Table '" + tablename + "' has been created.");
            return success;
        }

        /// <summary>
        /// Returns true when INFORMATION_SCHEMA.TABLES lists the per-site table in the configured
        /// schema, and false when it does not or when the connection is null. The result decides
        /// whether CheckDatabaseStructure calls CreateTable.
        /// </summary>
        protected bool DoesTableExist(DBTable table, MySqlConnection connection, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string tablename = CreateTableName(table.Name, sitedetails);
            bool success = false;

            string Sql = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE\r\n" +
                         "                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND\r\n" +
                         "                        `TABLE_NAME` = ?tablename";

            if (connection != null)
            {
                using (MySqlCommand command = new MySqlCommand(Sql, connection))
                {
                    command.Parameters.AddWithValue("schema", MySQL_Config.DatabaseName);
                    command.Parameters.AddWithValue("tablename", tablename);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            success = true;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Adds a column and then runs its CreateCallback, so a callback can rely on the column
        /// existing. For the Invalid entry on site 12 the statement is ALTER TABLE
        /// tbl_00000012_daily_camera_reads ADD COLUMN `Invalid` int(11) DEFAULT 1; NotNull is false
        /// and DefaultValue is null there, so nothing else is appended.
        /// </summary>
        protected bool CreateField(DBField field, MySqlConnection connection, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            bool success = false;
            string tablename = CreateTableName(field.Table, sitedetails);

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + tablename + "' does not exist creating...");
            if (connection != null)
            {
                string Sql = "ALTER TABLE " + tablename + " ADD COLUMN `" + field.Name + "` " + field.Type;
                if (field.NotNull)
                    Sql = Sql + " NOT NULL ";
                if (field.DefaultValue != null)
                    Sql = Sql + " DEFAULT " + field.DefaultValue;
                DbCommand command = new MySqlCommand(Sql, connection);
                // Adding a column can rebuild the whole table, so the timeout is an hour; unlike
                // index creation this runs on the calling thread and holds up
                // CheckDatabaseStructure until it finishes.
                command.CommandTimeout = 3600;
                command.ExecuteNonQuery();
                if (field.CreateCallback != null)
                    field.CreateCallback(field, connection);
                success = true;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + tablename + "' has been created.");
            return success;
        }

        /// <summary>
        /// Returns true when INFORMATION_SCHEMA.COLUMNS has the named column on the site's table,
        /// and false when it does not or when the connection is null.
        /// </summary>
        protected bool DoesFieldExist(DBField field, MySqlConnection connection, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string tablename = CreateTableName(field.Table, sitedetails);
            bool success = false;
            string Sql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE\r\n" +
                         "                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND\r\n" +
                         "                            `TABLE_NAME` = ?tablename AND COLUMN_NAME = ?columnname";

            if (connection != null)
            {
                using (MySqlCommand command = new MySqlCommand(Sql, connection))
                {
                    command.Parameters.AddWithValue("schema", MySQL_Config.DatabaseName);
                    command.Parameters.AddWithValue("tablename", tablename);
                    command.Parameters.AddWithValue("columnname", field.Name);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            success = true;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// CHANGE COLUMN repeats the old name as the new name, so only the definition changes, to
        /// exactly Type. NotNull, DefaultValue and CreateCallback are not applied on this path.
        /// CheckDatabaseStructure calls it only for fields marked ChangeField that already exist.
        /// </summary>
        protected void ChangeFieldType(DBField field, MySqlConnection connection, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string tablename = CreateTableName(field.Table, sitedetails);
            if (connection != null)
            {
                using (MySqlCommand command = new MySqlCommand("ALTER TABLE `" + tablename + "` CHANGE COLUMN `" + field.Name + "` `" + field.Name + "` " + field.Type, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        #region "Utilities"
        /// <summary>
        /// Connects to the server with the given credentials and no DATABASE in the connection
        /// string, because the database may not exist yet. One command then runs three statements:
        /// create the database if missing, grant the configured user rights on it, and flush
        /// privileges. Returns true on success; on a MySqlException it logs Critical, stores the
        /// message in ErrorMessage and returns false, while other exception types pass to the
        /// caller.
        /// </summary>
        protected bool CreateDatabase(string dbUsername, string dbPassword)
        {
            string Sql = "CREATE DATABASE IF NOT EXISTS `" + MySQL_Config.DatabaseName + "`;";
            Sql = Sql + "GRANT ALL PRIVILEGES ON `" + MySQL_Config.DatabaseName + "`.* TO " + MySQL_Config.Username + "@" + MySQL_Config.ServerAddress + " IDENTIFIED BY '" + MySQL_Config.Password + "';";
            Sql = Sql + "FLUSH PRIVILEGES;";


            MySqlConnection connection;

            string tmpConStr = "SERVER=" + MySQL_Config.ServerAddress + ";" +
                 "UID=" + dbUsername + ";" +
                 "PASSWORD=" + dbPassword + ";";

            try
            {
                connection = new MySqlConnection(tmpConStr);
                connection.Open();

                using (MySqlCommand command = new MySqlCommand(Sql, connection))
                {
                    command.ExecuteNonQuery();
                }
                connection.Close();

                connection = Connect();
                return true;
            }
            catch (MySqlException e)
            {
                ErrorMessage = e.Message;
                // Error 0 and 1045 get the readable texts below; every other number keeps the
                // driver's own message.
                switch (e.Number)
                {
                    case 0:
                        ErrorMessage = "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination.";
                        break;
                    case 1045:
                        ErrorMessage = "Invalid username/password, please try again";
                        break;
                }

                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, ErrorMessage, e);
            }

            return false;
        }

        /// <summary>
        /// Brings the site's schema up to the definitions in Tables, AdditionalFields and Indexes.
        /// Tables come first because the column and index steps query and alter them. Tables and
        /// columns are handled on the calling thread and any failure there stops the remaining
        /// steps and returns false. Missing indexes are each built on their own TrackedThread, so
        /// the result does not wait for them or reflect their outcome. Callers that caught a
        /// missing-table error use a true result to retry their operation.
        /// </summary>
        protected bool CheckDatabaseStructure(LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            MySqlConnection connection = null;
            bool success = true;
            try
            {
                connection = Connect();
                // Connect has already logged why it failed; returning false keeps the callers that
                // retry on true from looping.
                if (connection == null)
                    return false;

                foreach (var table in Tables)
                    if (!DoesTableExist(table, connection, sitedetails))
                        CreateTable(table, connection, sitedetails);

                // A column missing from an existing table is added; a column that exists is
                // redefined only when ChangeField is set. With the current list nothing is
                // changed, only added.
                foreach (var field in AdditionalFields)
                {
                    if (!DoesFieldExist(field, connection, sitedetails))
                        CreateField(field, connection, sitedetails);
                    else
                    {
                        if (field.ChangeField)
                            ChangeFieldType(field, connection, sitedetails);
                    }
                }

                foreach (var index in Indexes)
                {
                    if (!DoesIndexExist(index, connection, sitedetails))
                    {
                        // Each thread opens its own connection because the outer one is closed at
                        // the end of this method while the index may still be building. The
                        // foreach variable is a fresh variable on each pass, so each thread's
                        // delegate captures its own index.
                        new TrackedThread(delegate ()
                        {
                            try
                            {
                                using (MySqlConnection conn = Connect())
                                {
                                        CreateIndex(index, conn, sitedetails);
                                        conn.Close();
                                    }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions inside the thread cannot reach the caller, so they
                                // are logged here with the index and site names.
                                string str = "Unable to create index '" + index.Name + "' for site '" + sitedetails.Name + "'";
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database: " + str, ex);
                            }
                        }) { Name = "MySQL Vehicle Detection Database check structure:" + MySQL_Config.DatabaseName }.Start();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while checking or creating tables or columns ends up here and makes
                // the method return false.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", e);
                success = false;
            }
            // Closes only the connection used for tables and columns; the index threads close
            // their own.
            if (connection != null)
                connection.Close();
            return success;
        }

        //Utilities
        protected bool IsFieldNull(MySqlDataReader reader, string Column)
        {
            // Looks the column up by name; GetOrdinal throws if the result has no such column.
            int Index = reader.GetOrdinal(Column);
            return reader.IsDBNull(Index);
        }

        /// <summary>
        /// Returns null for a database NULL instead of letting the reader throw.
        /// </summary>
        protected string GetString(MySqlDataReader reader, string Column)
        {
            int Index = reader.GetOrdinal(Column);
            if (reader.IsDBNull(Index))
                return null;
            else
                return reader.GetString(Index);
        }

        /// <summary>
        /// Returns '\0' for a database NULL.
        /// </summary>
        protected char GetChar(MySqlDataReader reader, string Column)
        {
            int Index = reader.GetOrdinal(Column);
            if (reader.IsDBNull(Index))
                return '\0';
            else
                return reader.GetChar(Index);
        }

        /// <summary>
        /// Returns false for a database NULL, so a stored false and a missing value read the same.
        /// </summary>
        protected bool GetBool(MySqlDataReader reader, string Column)
        {
            int Index = reader.GetOrdinal(Column);
            if (reader.IsDBNull(Index))
                return false;
            else
                return reader.GetBoolean(Index);
        }

        /// <summary>
        /// Returns int.MinValue for a database NULL, so callers must treat that value as meaning no
        /// value; GetCameraList reads its ids through this helper.
        /// </summary>
        protected int GetInt32(MySqlDataReader reader, string Column)
        {
            int Index = reader.GetOrdinal(Column);
            if (reader.IsDBNull(Index))
                return int.MinValue;
            else
                return reader.GetInt32(Index);
        }

        /// <summary>
        /// Returns DateTime.MinValue for a database NULL, the same sentinel the search and
        /// statistics code uses for an unset start time.
        /// </summary>
        protected DateTime GetDateTime(MySqlDataReader reader, string Column)
        {
            int Index = reader.GetOrdinal(Column);
            if (reader.IsDBNull(Index))
                return DateTime.MinValue;
            else
                return reader.GetDateTime(Index);
        }
        #endregion

        /// <summary>
        /// Creates the invalidation list and its lock here, so StoreVehicleDetection and
        /// ProcessCameraStatsInvalidationList can use them from the first call.
        /// </summary>
        public MySQLVehicleDetectionDataStoreClass(LPRCommon.CentralDatabase.Types.VehicleDetectionDataStoreConfiguration config, LPRCommon.CentralDatabase.Types.MySQLVehicleDetectionDataStoreConfiguration myconfig)
        {
            this.Config = config;
            MySQL_Config = myconfig;
            CameraStatRecordsToBeInvalidated = new List<CameraStatsInvalidationClass>();
            CameraStatRecordsToBeInvalidatedLockObject = new object();
        }


        /// <summary>
        /// Opens and returns a new connection that the caller owns and must close, or returns null
        /// after logging. Error 0 with an inner 1049 creates the database and tries again. Error
        /// 1042 retries after waiting five seconds, until RetryCount reaches 5. Error 1045, other
        /// MySQL errors and non-MySQL exceptions are logged and give up at once. Every caller in
        /// this class checks for null before using the result.
        /// </summary>
        public MySqlConnection Connect()
        {
            string connStr = "SERVER=" + MySQL_Config.ServerAddress + ";DATABASE=" + MySQL_Config.DatabaseName + ";UID=" + MySQL_Config.Username + ";PASSWORD=" + MySQL_Config.Password + ";";
            // Same connection string without the password; only this one goes into log details.
            string logConnStr = "SERVER=" + MySQL_Config.ServerAddress + ";DATABASE=" + MySQL_Config.DatabaseName + ";UID=" + MySQL_Config.Username + ";";
            bool WillRetry = false;

            int RetryCount = 0;
            int maxcount = 5;
            do
            {
                WillRetry = false;
                try
                {
                    MySqlConnection tmpConn = new MySqlConnection(connStr);
                    tmpConn.Open();
                    return tmpConn;
                }
                catch (MySqlException mex)
                {
                    string details = "Database: " + Config.Name + Environment.NewLine + logConnStr;
                    switch (mex.Number)
                    {
                        case 0:
                            MySqlException mySQLInnerException = mex.InnerException as MySqlException;
                            // The server answered but the configured database is missing, so it is
                            // created and the loop tries again; the error below is still logged
                            // for this attempt.
                            if ((mySQLInnerException != null) && (mySQLInnerException.Number == 1049)) //Unknown database
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Creating the database.", mex);
                                WillRetry = this.CreateDatabase(MySQL_Config.Username, MySQL_Config.Password);
                            }

                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination.", mex,details);
                            break;
                        case 1042:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database server, attempt " + RetryCount.ToString() + "/" + maxcount.ToString() + " - " + MySQL_Config.ServerAddress + " - " + MySQL_Config.DatabaseName + ".", mex, details);
                            // Trace: each failure logs attempt n/5 with the current count, then
                            // increments it and sleeps. Attempts run at counts 0 to 5, which is
                            // six attempts and up to 25 seconds of waiting before the loop gives
                            // up on this error.
                            if (RetryCount < maxcount)
                            {
                                RetryCount++;
                                WillRetry = true;
                                Thread.Sleep(5000);
                            }
                            break;
                        case 1045:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Invalid username/password, please try again", mex, details);
                            break;
                        default:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "MySQL Error:" + mex.Message, mex, details);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Non-MySQL failures such as a malformed connection string are not retried.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database.", ex, logConnStr);
                }
            } while (WillRetry == true);
            return null;
        }

        public static void InsertDefaultValues(MySqlConnection connection, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
        }

        /// <summary>
        /// Builds the per-site name, for example DatabaseID 42 and "detections" give
        /// "tbl_00000042_detections". The format pads to at least eight digits; a longer id is
        /// written in full.
        /// </summary>
        protected string CreateTableName(string name, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string siteidstr = sitedetails.DatabaseID.ToString("00000000");
            return "tbl_" + siteidstr + "_" + name;
        }

        /// <summary>
        /// Same naming as the Site overload, used where only the stored numeric site id is at hand.
        /// </summary>
        protected string CreateTableName(string name, long sitedbid)
        {
            string siteidstr = sitedbid.ToString("00000000");
            return "tbl_" + siteidstr + "_" + name;
        }

        /// <summary>
        /// The name returned depends only on the site's DatabaseID and matches CreateTableName with
        /// "detections".
        /// </summary>
        protected string CreateDetectionTableName(VehicleDetection vd, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string yearstr;
            string monthstr;
            if (vd != null)
            {
                yearstr = vd.DetectionTime.Year.ToString("0000");
                monthstr = vd.DetectionTime.Month.ToString("00");
            }

            string siteidstr = sitedetails.DatabaseID.ToString("00000000");
            return "tbl_" + siteidstr + "_detections";
        }

        #region "DataStore methods"

        /// <summary>
        /// Returns the GUID from the store configuration.
        /// </summary>
        public override string Guid() { return Config.GUID; }
        public override void Start() { }
        public override void Shutdown() { }

        /// <summary>
        /// Runs the structure check for one site and logs any exception at Error level instead of
        /// letting it reach the caller; the check's true or false result is not passed on.
        /// </summary>
        public override void CheckDatabase(LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            try
            {
                CheckDatabaseStructure(sitedetails);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
        }

        /// <summary>
        /// Builds one SELECT on the site's detections table from up to three filters joined by AND
        /// (time range, plate pattern, cameras), runs it and turns each row into a VehicleDetection
        /// carrying camera and site names. Wildcard plate searches fetch a LIKE prefix match and
        /// filter the rows again with a regular expression here. Exceptions are logged and the
        /// result is returned with whatever records were read before the failure.
        /// </summary>
        public override VehicleSearchResult FindVehicleDetections(VehicleSearchParameters vsp, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string tablename = CreateTableName("detections", sitedetails);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            VehicleSearchResult vssa = new VehicleSearchResult();
            vssa.SiteGUID = sitedetails.GUID;
            vssa.SearchParametersGUID = vsp.GUID;
            bool UsesRegEx = false;
            string NumberPlateParameter = null;


            MySqlConnection connection = null;
            try
            {
                connection = Connect();

                if (connection != null)
                {
                    List<string> wheres = new List<string>();
                    // HIGH_PRIORITY asks MySQL to run this read ahead of waiting writes on the
                    // table. The conditions collected in wheres are appended after WHERE below.
                    string Sql = "SELECT HIGH_PRIORITY ID, DetectionTime, DetectionID, NumberPlate, CameraID, Latitude, Longitude FROM " + tablename + " ";
                    //check time
                    if ((vsp.StartTime != DateTime.MinValue) && (vsp.EndTime != DateTime.MinValue))
                    {
                        // The time filter applies only when both ends are set, and both bounds are
                        // inclusive. Each time is formatted as text and parsed back by
                        // STR_TO_DATE, so whatever fractions of a second the values hold are
                        // dropped.
                        wheres.Add("DetectionTime >= STR_TO_DATE('" + vsp.StartTime.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s')");
                        wheres.Add("DetectionTime <= STR_TO_DATE('" + vsp.EndTime.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s')");
                    }

                    //check number plate
                    if (vsp.NumberPlate.Length > 0)
                    {
                        // Non-exact searches send the server the plate text up to the first
                        // wildcard as a LIKE prefix. For example "AB?12*" has '*' at 5 and '?' at
                        // 2, so the LIKE value is "AB%" and the regex decides the rest. With no
                        // wildcard the search is still a prefix match: "AB12" also finds "AB12CD".
                        // A wildcard in front gives an empty prefix, so LIKE '%' returns every row
                        // and only the regex filters.
                        if (!vsp.ExactSearch)
                        {
                            //If it's not a die eactly search then check for wildcards ('*') and ('?')
                            string NumberPlateSearch = vsp.NumberPlate;
                            string matchstring = null;

                            int astrAt = NumberPlateSearch.IndexOf('*');
                            int queAt = NumberPlateSearch.IndexOf('?');

                            if ((astrAt == -1) && (queAt == -1))
                            {
                                //no wildcards
                                matchstring = NumberPlateSearch;
                            }
                            else if ((astrAt >= 0) && (queAt >= 0))
                            {
                                //Both wildcards in the match string
                                UsesRegEx = true;
                                int FirstWildCardAt = astrAt < queAt ? astrAt : queAt;
                                matchstring = NumberPlateSearch.Substring(0, FirstWildCardAt);
                            }
                            else if (queAt >= 0)
                            {
                                //single ? wildcard
                                UsesRegEx = true;
                                matchstring = NumberPlateSearch.Substring(0, queAt);
                            }
                            else if (astrAt >= 0)
                            {
                                //single * wildcard
                                UsesRegEx = true;
                                matchstring = NumberPlateSearch.Substring(0, astrAt);
                            }

                            if (matchstring != null)
                            {
                                wheres.Add("NumberPlate LIKE ?numberplate");
                                // The pattern is passed as a parameter rather than pasted into the
                                // SQL text.
                                NumberPlateParameter = matchstring + "%";
                            }
                        }
                        else
                        {
                            // Exact searches compare the whole plate with =, which can use
                            // NumberPlateIndex.
                            wheres.Add("NumberPlate = ?numberplate");
                            NumberPlateParameter = vsp.NumberPlate;
                        }
                    }
                    if (vsp.SearchSites.Count > 0)
                    {
                        // The site entry is found by comparing the GUID's string form with the
                        // site's GUID string. Its camera ids are written into an IN list; for
                        // example ids 3 and 7 give "CameraID in (3,7)".
                        VehicleSearchSite vss = vsp.SearchSites.Find((VehicleSearchSite a) => { return (a.GUID.ToString() == sitedetails.GUID); });
                        if (vss.CameraIDs.Count > 0)
                        {
                            //do camera check
                            string CameraIDLine = null;
                            foreach (int cameraid in vss.CameraIDs)
                            {
                                if (CameraIDLine == null)
                                {
                                    CameraIDLine = cameraid.ToString();
                                }
                                else
                                {
                                    CameraIDLine = CameraIDLine + "," + cameraid.ToString();
                                }
                            }
                            wheres.Add("CameraID in (" + CameraIDLine + ")");
                        }
                    }

                    // Joins the collected conditions with AND; the first one follows WHERE
                    // directly.
                    bool first = true;
                    foreach (string wherestring in wheres)
                    {
                        if (first)
                        {
                            first = false;
                            Sql = Sql + " WHERE " + wherestring;
                        }
                        else
                        {
                            Sql = Sql + " AND " + wherestring;
                        }
                    }

                    // Newest detections come first, and detections with the same time are ordered
                    // by plate.
                    Sql = Sql + " ORDER BY DetectionTime DESC, Numberplate ASC";
                    // A MaximumResults of -1 means no limit, a positive value is used as given,
                    // and 0 or any other negative value gives 200. When the regex is in use no
                    // LIMIT is added, because rows are dropped after they are fetched and a limit
                    // applied first could cut off matches further down.
                    if ((vsp.MaximumResults != -1) && (!UsesRegEx))
                    {
                        if (vsp.MaximumResults > 0)
                            Sql = Sql + " LIMIT " + vsp.MaximumResults.ToString() + " ";
                        else
                            Sql = Sql + " LIMIT 200 ";
                    }

                    Regex numberplateregex = null;
                    // Turns the search text into an anchored regex, appending '*' when missing so
                    // it matches the same open-ended prefix as the LIKE. Trace for "AB?1":
                    // "AB?1*", then "^AB?1*$", then '*' to ".*" gives "^AB?1.*$", then '?' to '.'
                    // gives "^AB.1.*$".
                    if (UsesRegEx)
                    {
                        string searchterm = vsp.NumberPlate;
                        if (!searchterm.EndsWith("*"))
                            searchterm = searchterm + "*";
                        searchterm = "^" + searchterm + "$";
                        searchterm = searchterm.Replace("*", ".*");
                        searchterm = searchterm.Replace('?', '.');
                        numberplateregex = new Regex(searchterm);
                    }

                    using (MySqlCommand command = new MySqlCommand(Sql, connection))
                    {
                        // A broad or wildcard search can scan a large table, so the command gets
                        // 300 seconds.
                        command.CommandTimeout = 300;
                        if (NumberPlateParameter != null)
                            command.Parameters.AddWithValue("numberplate", NumberPlateParameter);
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string NumberPlate = reader.GetString("NumberPlate");

                                // The plate is read first so that rows the regex rejects are
                                // skipped before any record is built.
                                if ((!UsesRegEx) || numberplateregex.Match(NumberPlate).Success)
                                {
                                    VehicleDetection vd = new VehicleDetection();
                                    vd.DatabaseID = reader.GetInt32("ID");
                                    vd.DetectionTime = reader.GetDateTime("DetectionTime");
                                    vd.DetectionID = reader.GetInt32("DetectionID");
                                    vd.NumberPlate = NumberPlate;
                                    vd.CameraID = reader.GetInt32("CameraID");
                                    // GetCamera may return null for an id the site does not list;
                                    // CameraName is then left unset and the record is still
                                    // returned.
                                    Camera tmpcamera = sitedetails.GetCamera(vd.CameraID, false);
                                    if (tmpcamera != null)
                                        vd.CameraName = tmpcamera.Name;
                                    vd.Latitude = reader.GetFloat("Latitude");
                                    vd.Longitude = reader.GetFloat("Longitude");
                                    vd.SiteName = sitedetails.Name;
                                    vd.SiteGUID = sitedetails.GUID;

                                    vssa.Records.Add(vd);
                                }
                            }
                        }
                    }
                    // Elapsed time covers connecting, building the query, running it and reading
                    // every row.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Processing time for retrieving all results : " + sw.ElapsedMilliseconds.ToString() + "ms");
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            finally
            {
                // The connection is closed on success and on error, and the result object is
                // returned in both cases.
                if (connection != null)
                    connection.Close();
            }
            return vssa;
        }

        /// <summary>
        /// Reads the camera's daily rows between the days of csr.Start and csr.End, in date order,
        /// and reshapes them by GroupBy. "hour" gives one point for each hour in range, "day" one
        /// point per row holding its Total, "total" one point summing every row's Total, and any
        /// other value an empty list. A missing table makes it run the structure check and call
        /// itself again.
        /// </summary>
        public override List<CameraStatDataPoint> GetCameraDetailStatistics(CameraStatisticsRequest csr, int CameraID, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string cstablename = CreateTableName("daily_camera_reads", sitedetails);

            List<CameraStatDataPoint> csdps = new List<CameraStatDataPoint>();

            string Sql = "";

            Sql = "SELECT ReadDate,CameraID,Reads_00,Reads_01,Reads_02,Reads_03,Reads_04,Reads_05,Reads_06,Reads_07,Reads_08,Reads_09,Reads_10,Reads_11,Reads_12,Reads_13,Reads_14,Reads_15,Reads_16,Reads_17,Reads_18,Reads_19,Reads_20,Reads_21,Reads_22,Reads_23,Total FROM " + cstablename + " WHERE CameraID = " + CameraID.ToString() + " ";
            // DateTime.MinValue leaves the start open and DateTime.MaxValue the end; each bound is
            // cut back to midnight, so the whole first and last day's rows are read and hour
            // grouping trims them afterwards.
            if (csr.Start != DateTime.MinValue)
                Sql = Sql + "AND ReadDate >= STR_TO_DATE('" + csr.Start.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
            if (csr.End != DateTime.MaxValue)
                Sql = Sql + "AND ReadDate <= STR_TO_DATE('" + csr.End.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
            Sql = Sql + " ORDER BY ReadDate";

            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(Sql, connection))
                    {
                        command.CommandTimeout = 600;
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                DateTime rd = reader.GetDateTime(0);
                                if (csr.GroupBy.ToLower() == "hour")
                                {
                                    // Each row holds 24 hourly counts starting at its midnight
                                    // ReadDate. An hour is kept only when its start lies between
                                    // Start and End inclusive; with Start at 14:30 the 14:00 slot
                                    // is dropped and 15:00 to 23:00 are kept.
                                    for (int i = 0; i < 24; i++)
                                    {
                                        DateTime rdinslot = rd.AddHours(i);
                                        if ((rdinslot >= csr.Start) && (rdinslot <= csr.End))
                                        {
                                            CameraStatDataPoint csdp = new CameraStatDataPoint();
                                            // Reads_00 is at ordinal 2 because the SELECT lists
                                            // ReadDate and CameraID first; a negative count is
                                            // reported as 0.
                                            csdp.Value = reader.GetInt32(2 + i);
                                            if (csdp.Value < 0) csdp.Value = 0;
                                            // The slot key is computed by TimeSlot from the hour's
                                            // start time.
                                            csdp.Slot = new TimeSlot(rdinslot).ToInt();
                                            csdps.Add(csdp);
                                        }
                                    }
                                }
                                else if (csr.GroupBy.ToLower() == "day")
                                {
                                    CameraStatDataPoint csdp = new CameraStatDataPoint();
                                    int CameraID_Column_Index = reader.GetOrdinal("Total");
                                    csdp.Value = reader.GetInt32(CameraID_Column_Index);
                                    csdp.Slot = new TimeSlot(rd).ToInt();
                                    csdps.Add(csdp);
                                }
                                else if (csr.GroupBy.ToLower() == "total")
                                {
                                    // The first row creates the single point, slotted at
                                    // csr.Start; every row then adds its Total to it. With no rows
                                    // the list stays empty instead of holding a zero point.
                                    if (csdps.Count == 0)
                                    {
                                        CameraStatDataPoint csdp = new CameraStatDataPoint();
                                        csdp.Slot = new TimeSlot(csr.Start).ToInt();
                                        csdps.Add(csdp);
                                    }
                                    int CameraID_Column_Index = reader.GetOrdinal("Total");
                                    csdps[0].Value = csdps[0].Value + reader.GetInt32("Total");
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException e)
            {
                // Error 1146 makes it create the schema and call itself again, returning the
                // second call's list. The finally block closes this call's connection only after
                // that nested call returns.
                if (e.Number == 1146)
                {
                    //Table doesn't exist
                    if (CheckDatabaseStructure(sitedetails))
                        return GetCameraDetailStatistics(csr, CameraID, sitedetails);
                }
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
            }
            finally
            {
                if (connection != null)
                    connection.Close();
            }
            return csdps;
        }

        /// <summary>
        /// One-hour view: delegates with the same start and end hour, so each camera gets the value
        /// of that hour's column for the given day.
        /// </summary>
        public override List<KeyValuePair<int, int>> GetCameraStatisticsForATimeSlot(DateTime date, int HourSlot, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            return GetTotalCameraReads(date, HourSlot, HourSlot, sitedetails);
        }

        /// <summary>
        /// Starts with one entry per distinct CameraID in the detections table, then fills the five
        /// windows in turn, each with its own query and connection. A camera with no daily rows
        /// inside a window keeps that field's default value, and cameras that appear only in the
        /// daily table are ignored.
        /// </summary>
        public override List<VehicleDetectionDatabaseBaseClass.CameraSummaryStatistics> GetCameraSummaryStatistics(LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            List<VehicleDetectionDatabaseBaseClass.CameraSummaryStatistics> CameraSummaryStats = new List<VehicleDetectionDatabaseBaseClass.CameraSummaryStatistics>();
            try
            {
                List<int> cameraids = GetCameraList(sitedetails);
                foreach (var cameraid in cameraids)
                {
                    VehicleDetectionDatabaseBaseClass.CameraSummaryStatistics cs = new VehicleDetectionDatabaseBaseClass.CameraSummaryStatistics();
                    cs.CameraID = cameraid;
                    CameraSummaryStats.Add(cs);
                }

                GetCameraStatistic(CameraStatisticPeriod.hour, CameraSummaryStats, sitedetails);
                GetCameraStatistic(CameraStatisticPeriod.day, CameraSummaryStats, sitedetails);
                GetCameraStatistic(CameraStatisticPeriod.week, CameraSummaryStats, sitedetails);
                GetCameraStatistic(CameraStatisticPeriod.month, CameraSummaryStats, sitedetails);
                GetCameraStatistic(CameraStatisticPeriod.all, CameraSummaryStats, sitedetails);
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics:" + e.Message, e);
                CameraSummaryStats = new List<VehicleDetectionDatabaseBaseClass.CameraSummaryStatistics>();
            }
            return CameraSummaryStats;
        }

        /// <summary>
        /// Inserts one detection with parameters, writes the new auto-increment ID back into
        /// vd.DatabaseID, and only after a successful insert queues the camera and day for
        /// invalidation. A missing table makes it create the schema and call itself again; other
        /// errors are logged and not rethrown, so the caller cannot tell whether the row was stored
        /// except through vd.DatabaseID.
        /// </summary>
        public override void StoreVehicleDetection(VehicleDetection vd, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string dtablename = CreateTableName("detections", sitedetails);

            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    //Store DetectionTime, DetectionID, NumberPlate, CameraID
                    MySqlCommand cmd = new MySqlCommand("INSERT INTO " + dtablename + " (DetectionTime, DetectionID, NumberPlate, CameraID," +
                                                        "Latitude, Longitude) VALUES (" +
                                                       "?detectiontime,?detectionid,?numberplate,?cameraid,?latitude,?longitude)", connection);
                    cmd.Parameters.AddWithValue("detectiontime", vd.DetectionTime);
                    cmd.Parameters.AddWithValue("detectionid", vd.DetectionID);
                    cmd.Parameters.AddWithValue("numberplate", vd.NumberPlate);
                    cmd.Parameters.AddWithValue("cameraid", vd.CameraID);
                    cmd.Parameters.AddWithValue("latitude", vd.Latitude);
                    cmd.Parameters.AddWithValue("longitude", vd.Longitude);


                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the ID generated by this insert on this connection, so
                    // other connections inserting at the same time do not affect it.
                    vd.DatabaseID = cmd.LastInsertedId;

                    // The daily counts are not touched here; the camera and day are queued in
                    // memory, and ProcessCameraStatsInvalidationList later flags the row.
                    InvalidStatistics(vd.CameraID, vd.DetectionTime, sitedetails);
                }
            }
            catch (MySqlException e)
            {
                if (e.Number == 1146)
                {
                    //Table doesn't exist
                    if (CheckDatabaseStructure(sitedetails))
                        StoreVehicleDetection(vd, sitedetails);
                }
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            finally
            {
                if (connection != null)
                    connection.Close();
            }
            return;
        }

        /// <summary>
        /// Recomputes one day's statistics for every camera that has ever recorded a detection for
        /// the site, so a camera with no reads on that day gets a row of zeros. With deletefirst
        /// every camera's row for that date is deleted first, so each is then notexistant and is
        /// inserted again from the counts. The camera list and the delete each open their own
        /// connection; the per-camera work shares the one opened here.
        /// </summary>
        public override void UpdateCameraStatistics(DateTime date, LPRCommon.CentralDatabase.Types.Site sitedetails, bool deletefirst = false)
        {
            string diptablename = CreateTableName("detections", sitedetails);
            string cstablename = CreateTableName("daily_camera_reads", sitedetails);

            MySqlConnection connection = null;
            if (deletefirst)
                DeleteCameraStatistics(date, sitedetails);

            try
            {
                connection = Connect();
                if (connection != null)
                {
                    List<int> cameraidlist = GetCameraList(sitedetails);
                    foreach (var cameraid in cameraidlist)
                    {
                        // forceupdate false means rows already marked valid are left alone; only
                        // invalid or missing rows are recounted.
                        UpdateCameraStatistics(connection, date, cameraid, sitedetails, false);
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating stats for site '" + sitedetails.Name + "':" + e.Message, e);
            }
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }
        #endregion

        /// <summary>
        /// Looks up the Invalid flag of the camera's row for the date's midnight and turns it into
        /// a state: 0 gives valid, any other number invalid, no row notexistant. A null connection
        /// or any error gives unknown.
        /// </summary>
        protected CameraStatisticEntryStateEnum GetCameraStatisticState(MySqlConnection connection, DateTime date, int cameraid, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            if (connection == null)
                return CameraStatisticEntryStateEnum.unknown;
            string cstablename = CreateTableName("daily_camera_reads", sitedetails);
            try
            {
                string Sql = "SELECT Invalid FROM " + cstablename + " " +
                                "WHERE CameraID = ?CameraID AND ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
                using (MySqlCommand command = new MySqlCommand(Sql, connection))
                {
                    command.Parameters.AddWithValue("CameraID", cameraid);
                    command.CommandTimeout = 600;
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            if (reader.Read())
                            {
                                int ad = reader.GetInt32(0);
                                if (ad == 0)
                                    return CameraStatisticEntryStateEnum.valid;
                                else
                                    return CameraStatisticEntryStateEnum.invalid;
                            }
                            else
                                return CameraStatisticEntryStateEnum.notexistant;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time slot:" + e.Message, e);
            }
            return CameraStatisticEntryStateEnum.unknown;
        }

        /// <summary>
        /// Recounts one camera's detections for one day by hour and writes the counts with Invalid
        /// 0, updating an invalid row or inserting a missing one. A valid row is left as it is
        /// unless forceupdate is set, in which case it is treated as invalid and overwritten.
        /// Errors are logged here, so the per-camera loop in the public overload carries on with
        /// the next camera.
        /// </summary>
        protected void UpdateCameraStatistics(MySqlConnection connection, DateTime date, int cameraid, LPRCommon.CentralDatabase.Types.Site sitedetails, bool forceupdate)
        {
            if (connection == null)
                return;
            string diptablename = CreateTableName("detections", sitedetails);
            string cstablename = CreateTableName("daily_camera_reads", sitedetails);

            CameraStatisticEntryStateEnum cesrs = GetCameraStatisticState(connection, date, cameraid, sitedetails);
            // Forcing turns a valid row into the UPDATE path; without forcing there is nothing to
            // recount.
            if (cesrs == CameraStatisticEntryStateEnum.valid)
            {
                if (!forceupdate)
                    return;
                else
                    cesrs = CameraStatisticEntryStateEnum.invalid;
            }

            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Calculating stats for site '" + sitedetails.Name + "' for camera '" + cameraid.ToString() + "' for " + date.ToString("yyyy-MM-dd"));

            HoursInADay hiad = new HoursInADay();
            // The window runs from midnight up to but not including the next midnight, so a
            // detection at exactly midnight is counted on one day only.
            DateTime StartDate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
            DateTime EndDate = StartDate.AddDays(1);

            // Grouping by hour(DetectionTime) yields indexes 0 to 23 that map straight onto the
            // slots. For example three reads in the 08:00 hour and one in the 09:00 hour give
            // slots[8]=3, slots[9]=1, and Total 4 below.
            string Sql = "SELECT CameraID, count(*) as Total, hour(DetectionTime) as HourSlot FROM " + diptablename + " WHERE CameraID = " + cameraid.ToString() + " AND ";
            Sql = Sql + "DetectionTime >= STR_TO_DATE('" + StartDate.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') AND ";
            Sql = Sql + "DetectionTime < STR_TO_DATE('" + EndDate.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') ";
            Sql = Sql + "GROUP BY HourSlot";
            try
            {
                using (MySqlCommand command = new MySqlCommand(Sql, connection))
                {
                    command.CommandTimeout = 300;
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                int Total = reader.GetInt32("Total");
                                int HourSlot = reader.GetInt32("HourSlot");
                                // Hours with no detections return no row and keep whatever
                                // HoursInADay set them to initially.
                                hiad.slots[HourSlot] = Total;
                            }
                        }
                    }
                }

                DateTime ReadDate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);

                // UPDATE writes all 24 columns, clears Invalid and writes the recomputed Total for
                // this camera's row on that date. Total adds only positive slots, so a negative
                // slot value is written to its Reads column but left out of Total.
                if (cesrs == CameraStatisticEntryStateEnum.invalid)
                {
                    Sql = "UPDATE " + cstablename + " SET ";
                    int Total = 0;
                    for (int i = 0; i < 24; i++)
                    {
                        Sql = Sql + string.Format("Reads_{0:00}", i) + " = " + hiad.slots[i] + ", ";
                        Total += (hiad.slots[i] > 0) ? hiad.slots[i] : 0;
                    }
                    Sql = Sql + "Invalid = " + 0 + ", ";
                    Sql = Sql + "Total = " + Total + " WHERE ";
                    Sql = Sql + "ReadDate = STR_TO_DATE('" + ReadDate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') AND ";
                    Sql = Sql + "CameraID = " + cameraid + "";
                }
                else if (cesrs == CameraStatisticEntryStateEnum.notexistant)
                {
                    // INSERT writes the full row with Invalid 0, in the same column order as the
                    // VALUES built below: date, camera, 24 hours, Total, Invalid.
                    Sql = "INSERT INTO " + cstablename + " (ReadDate,CameraID,";
                    Sql = Sql + "Reads_00,Reads_01,Reads_02,Reads_03,Reads_04,Reads_05,Reads_06,Reads_07,Reads_08,Reads_09,Reads_10,Reads_11,Reads_12,";
                    Sql = Sql + "Reads_13,Reads_14,Reads_15,Reads_16,Reads_17,Reads_18,Reads_19,Reads_20,Reads_21,Reads_22,Reads_23,Total,Invalid) VALUES ";
                    Sql = Sql + "(";
                    Sql = Sql + "STR_TO_DATE('" + ReadDate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
                    Sql = Sql + "," + cameraid;
                    int Total = 0;
                    for (int i = 0; i < 24; i++)
                    {
                        Sql = Sql + "," + hiad.slots[i];
                        Total += (hiad.slots[i] > 0) ? hiad.slots[i] : 0;
                    }
                    Sql = Sql + "," + Total + ",0";
                    Sql = Sql + ")";
                }
                using (MySqlCommand command = new MySqlCommand(Sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating stats for site '" + sitedetails.Name + "':" + e.Message, e);
            }
            return;
        }

        /// <summary>
        /// Deletes every camera's daily row for the given date, so the next update inserts them all
        /// again. A missing table makes it create the schema and call itself again; other errors
        /// are logged.
        /// </summary>
        protected void DeleteCameraStatistics(DateTime date, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string cstablename = CreateTableName("daily_camera_reads", sitedetails);

            MySqlConnection connection = null;
            try
            {
                string Sql = "DELETE FROM " + cstablename + " " + "WHERE ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";

                connection = Connect();
                if (connection != null)
                {
                    DbCommand command = new MySqlCommand(Sql, connection);
                    command.CommandTimeout = 600;
                    command.ExecuteNonQuery();
                }
            }
            catch (MySqlException e)
            {
                if (e.Number == 1146)
                {
                    //Table doesn't exist
                    if (CheckDatabaseStructure(sitedetails))
                        DeleteCameraStatistics(date, sitedetails);
                }
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time slot:" + e.Message, e);
            }
            finally
            {
                if (connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// Sums Total per camera over daily rows whose ReadDate is on or after StartDate's day and
        /// before EndDate's day, since both are cut back to midnight. For example a start on day D
        /// and an end on day D+3 cover D, D+1 and D+2. The WHERE clause is added when either bound
        /// differs from its sentinel. Errors are logged and an empty or partial list is returned.
        /// </summary>
        protected List<KeyValuePair<int, int>> GetTotalCameraReads(DateTime StartDate, DateTime EndDate, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string cstablename = CreateTableName("daily_camera_reads", sitedetails);

            MySqlConnection connection = null;
            List<KeyValuePair<int, int>> tcrevents = new List<KeyValuePair<int, int>>();


            string Sql = "SELECT CameraID, sum(Total) as Total FROM " + cstablename + " ";
            // With both sentinels (DateTime.MinValue and DateTime.MaxValue), as the all-time
            // period passes, the whole table is summed.
            if ((StartDate != DateTime.MinValue) || (EndDate != DateTime.MaxValue))
            {
                Sql = Sql + "WHERE ReadDate >= STR_TO_DATE('" + StartDate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') AND ";
                Sql = Sql + "ReadDate < STR_TO_DATE('" + EndDate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') ";
            }
            Sql = Sql + " GROUP BY CameraID";

            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(Sql, connection))
                    {
                        command.CommandTimeout = 600;
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    tcrevents.Add(new KeyValuePair<int, int>(reader.GetInt32("CameraID"), reader.GetInt32("Total")));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            return tcrevents;
        }

        /// <summary>
        /// Adds up the Reads columns from StartHour to EndHour inclusive, per camera, on the given
        /// date's row. Hours are clamped to 0 to 23 and an empty list is returned when the end
        /// comes before the start. For example hours 13 to 14 give Reads_13 plus Reads_14 for each
        /// camera.
        /// </summary>
        protected List<KeyValuePair<int, int>> GetTotalCameraReads(DateTime date, int StartHour, int EndHour, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            MySqlConnection connection = null;
            List<KeyValuePair<int, int>> tcrevents = new List<KeyValuePair<int, int>>();

            if (StartHour < 0)
                StartHour = 0;

            if (EndHour > 23)
                EndHour = 23;

            if (EndHour < StartHour)
                return tcrevents;

            string cstablename = CreateTableName("daily_camera_reads", sitedetails);

            string Sql = "SELECT * FROM " + cstablename + " ";

            Sql = Sql + "WHERE ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') ";
            // The primary key allows one row per camera per date, so grouping by CameraID does not
            // merge anything here.
            Sql = Sql + " GROUP BY CameraID";

            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(Sql, connection))
                    {
                        command.CommandTimeout = 600;
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    int summer = 0;
                                    for (int i = StartHour; i <= EndHour; i++)
                                        summer += reader.GetInt32(string.Format("Reads_{0:00}", i));

                                    int ID_Index = reader.GetOrdinal("CameraID");
                                    tcrevents.Add(new KeyValuePair<int, int>(reader.GetInt32(ID_Index), summer));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            return tcrevents;
        }

        /// <summary>
        /// Chooses the window for the period, fetches per-camera sums and copies each sum into the
        /// matching camera's field in currentstats. The hour period reads today's row for the
        /// previous and current hour; the other periods call the date-range overload with dates
        /// relative to the local clock. Only the first entry with a matching CameraID is updated;
        /// sums for cameras not in currentstats are dropped.
        /// </summary>
        protected void GetCameraStatistic(CameraStatisticPeriod period, List<VehicleDetectionDatabaseBaseClass.CameraSummaryStatistics> currentstats, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            List<KeyValuePair<int, int>> stat = null;
            int nowhour = DateTime.Now.Hour;
            switch (period)
            {
                case CameraStatisticPeriod.hour:
                    stat = GetTotalCameraReads(DateTime.Now, nowhour - 1, nowhour, sitedetails);
                    break;
                case CameraStatisticPeriod.day:
                    stat = GetTotalCameraReads(DateTime.Now.AddDays(-1), DateTime.Now, sitedetails);
                    break;
                case CameraStatisticPeriod.week:
                    stat = GetTotalCameraReads(DateTime.Now.AddDays(-7), DateTime.Now, sitedetails);
                    break;
                case CameraStatisticPeriod.month:
                    stat = GetTotalCameraReads(DateTime.Now.AddDays(-30), DateTime.Now, sitedetails);
                    break;
                case CameraStatisticPeriod.all:
                default:
                    stat = GetTotalCameraReads(DateTime.MinValue, DateTime.MaxValue, sitedetails);
                    break;
            }
            foreach (var each in stat)
            {
                int cameraid = each.Key;
                int tcrevents = each.Value;
                foreach (var css in currentstats)
                {
                    if (css.CameraID == cameraid)
                    {
                        switch (period)
                        {
                            case CameraStatisticPeriod.hour:
                                css.DetectionsForLastHour = tcrevents;
                                break;
                            case CameraStatisticPeriod.day:
                                css.DetectionsForLast24Hours = tcrevents;
                                break;
                            case CameraStatisticPeriod.week:
                                css.DetectionsForLast7Days = tcrevents;
                                break;
                            case CameraStatisticPeriod.month:
                                css.DetectionsForLastMonth = tcrevents;
                                break;
                            case CameraStatisticPeriod.all:
                                css.DetectionsInDatabase = tcrevents;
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
        /// Returns every distinct CameraID in the site's detections table, which scans the table. A
        /// missing table makes it create the schema and return the result of calling itself again;
        /// other errors are logged and the list read so far is returned.
        /// </summary>
        protected List<int> GetCameraList(LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            string dtablename = CreateTableName("detections", sitedetails);

            List<int> cameralist = new List<int>();
            string Sql = "select distinct cameraid as cameraid from " + dtablename;

            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(Sql, connection))
                    {
                        command.CommandTimeout = 600;
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // CameraID is NOT NULL in the table definition, so the
                                // int.MinValue sentinel of GetInt32 does not come back here.
                                int id = GetInt32(reader, "cameraid");
                                cameralist.Add(id);
                            }
                        }
                    }
                }
            }
            catch (MySqlException e)
            {
                if (e.Number == 1146)
                {
                    //Table doesn't exist
                    if (CheckDatabaseStructure(sitedetails))
                        return GetCameraList(sitedetails);
                }
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            return cameralist;
        }
        /// <summary>
        /// Allows one statistics update at a time across threads. A caller that finds the slot
        /// taken gets false at once and nothing is recomputed, so it can try again later. The lock
        /// covers only the counter, so the long-running update itself runs outside it and the slot
        /// is handed back once the update returns. The result reports whether this call ran the
        /// update, not whether the update succeeded.
        /// </summary>
        public override bool LowPriorityUpdateCameraStatistics(DateTime date, LPRCommon.CentralDatabase.Types.Site sitedetails, bool deletefirst = false)
        {
            bool dostats = false;
            lock (UpdateSlotsLockObject)
            {
                if (AvailableUpdateStatsSlots > 0)
                {
                    AvailableUpdateStatsSlots--;
                    dostats = true;
                }
            }
            if (dostats)
            {
                UpdateCameraStatistics(date, sitedetails, deletefirst);
                lock (UpdateSlotsLockObject)
                {
                    AvailableUpdateStatsSlots++;
                }
            }
            return dostats;
        }
        /// <summary>
        /// Returns true when any row has this DetectionID, using DetectionIDIndex when it exists.
        /// Errors are logged and reported as false, so a failed lookup reads the same as a missing
        /// detection.
        /// </summary>
        public override bool DoesDetectionExist(long DetectionID, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            bool exists = false;

            string dtablename = CreateTableName("detections", sitedetails);

            MySqlConnection connection = null;

            try
            {
                connection = Connect();

                string Sql = "SELECT ID, DetectionID FROM " + dtablename + " WHERE DetectionID = ?id";

                if (connection != null)
                {
                    using (MySqlCommand command = new MySqlCommand(Sql, connection))
                    {
                        command.CommandTimeout = 240;
                        command.Parameters.AddWithValue("id", DetectionID);
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                                exists = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            return exists;
        }

        protected string PrepareSQLString(string sql)
        {
            return sql.Replace("'", @"\'");
        }
        /// <summary>
        /// Queues the camera, the day (cut back to midnight) and the site id for
        /// ProcessCameraStatsInvalidationList. The key is added only when no entry with the same
        /// three values is queued, so a hundred reads from one camera on one day leave one entry.
        /// </summary>
        protected void InvalidStatistics(int cameraid, DateTime date, LPRCommon.CentralDatabase.Types.Site sitedetails)
        {
            DateTime statDate = new DateTime(date.Year, date.Month, date.Day);
            CameraStatsInvalidationClass cs = new CameraStatsInvalidationClass(cameraid, statDate, sitedetails.DatabaseID);
            if (!CameraStatRecordsToBeInvalidated.Exists((CameraStatsInvalidationClass a) => { return ((a.CameraID == cs.CameraID) && (a.Date == cs.Date) && (a.SiteDBID == cs.SiteDBID)); }))
            {
                lock (CameraStatRecordsToBeInvalidatedLockObject)
                {
                    CameraStatRecordsToBeInvalidated.Add(cs);
                }
            }
            return;
        }

        /// <summary>
        /// Pending invalidations. ProcessCameraStatsInvalidationList swaps in a new list under the
        /// lock below, so code must always go through this field rather than keep an older
        /// reference to the list.
        /// </summary>
        protected List<CameraStatsInvalidationClass> CameraStatRecordsToBeInvalidated = null;
        protected object CameraStatRecordsToBeInvalidatedLockObject = null;

        /// <summary>
        /// Marks the queued daily rows Invalid=1 so the next statistics update recounts them. The
        /// pending list is swapped for an empty one under the lock, so StoreVehicleDetection can
        /// keep queueing while the old list is worked through. A queued day with no row yet matches
        /// nothing and is inserted by the next update. If Connect returns null the list is not
        /// taken, and the entries wait for the next call.
        /// </summary>
        public override void ProcessCameraStatsInvalidationList()
        {
            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    //Copy the list to be update in to a local list
                    List<CameraStatsInvalidationClass> camstatstobeupdated;
                    lock (CameraStatRecordsToBeInvalidatedLockObject)
                    {
                        camstatstobeupdated = this.CameraStatRecordsToBeInvalidated;
                        CameraStatRecordsToBeInvalidated = new List<CameraStatsInvalidationClass>();
                    }
                    foreach (CameraStatsInvalidationClass css in camstatstobeupdated)
                    {
                        // Entries can come from different sites, so each one builds its table name
                        // from its own stored site id.
                        string cstablename = CreateTableName("daily_camera_reads", css.SiteDBID);
                        string Sql = "UPDATE " + cstablename + " SET " +
                                 "Invalid = 1 WHERE " + "ReadDate = STR_TO_DATE('" + css.Date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') AND " +
                                 "CameraID = " + css.CameraID;
                        using (MySqlCommand command = new MySqlCommand(Sql, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error invaliding stats: " + e.Message, e);
            }
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }


    }
}
