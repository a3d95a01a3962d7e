/*
 * Keeps one site's plate reads in a MySQL database and derives per-camera hourly read counts from
 * them. CheckDatabase opens a connection, creating the database if none opens, and
 * CheckDatabaseStructure then adds any missing tables, columns and indexes. StoreVehicleDetection
 * inserts a row into detection and queues that camera and day in an in-memory list.
 * ProcessCameraStatsInvalidationList later flags those daily_camera_reads rows as Invalid, and
 * UpdateCameraStatistics recounts invalid or absent rows from detection. Searches and summaries
 * read both tables, each call getting its own connection from Connect, and a static slot counter
 * lets only one low-priority recount run at a time across all instances.
 */
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading;

namespace LPRCommon.CentralDatabase.Database
{
    /// <summary>
    /// The search, store and statistics methods open a fresh connection with Connect and close it
    /// in a finally block. Helpers that take a MySqlConnection parameter leave closing it to the
    /// caller.
    /// </summary>
    class MySQLVehicleDetectionDatabase : VehicleDetectionDatabaseBaseClass
    {
        /// <summary>
        /// One pending camera/day pair whose daily_camera_reads row must be flagged as Invalid.
        /// InvalidStatistics always stores Date cut to midnight, so two pairs from the same day
        /// compare equal.
        /// </summary>
        protected class CameraStatsInvalidationClass
        {
            public int CameraID;
            public DateTime Date;

            public CameraStatsInvalidationClass(int cameraid, DateTime date)
            {
                this.CameraID = cameraid;
                this.Date = date;
            }
        }
        /// <summary>
        /// Static, so the count is shared by every instance in the process. Starting at 1 lets
        /// LowPriorityUpdateCameraStatistics run only one statistics recount at a time, and every
        /// read or change of it happens under UpdateSlotsLockObject.
        /// </summary>
        protected static int AvailableUpdateStatsSlots = 1;
        protected static Object UpdateSlotsLockObject = new Object();

        /// <summary>
        /// Camera/day pairs queued by StoreVehicleDetection and drained by
        /// ProcessCameraStatsInvalidationList, which replaces the whole list under the lock instead
        /// of clearing it.
        /// </summary>
        protected List<CameraStatsInvalidationClass> CameraStatRecordsToBeInvalidated;
        /// <summary>
        /// Guards adding to and swapping CameraStatRecordsToBeInvalidated between the threads that
        /// store reads and the call that processes the list.
        /// </summary>
        protected Object CameraStatRecordsToBeInvalidatedLockObject;

        /// <summary>
        /// Supplies the server address, database name and credentials for every connection string
        /// built in Connect and CreateDatabase, and the schema name for the INFORMATION_SCHEMA
        /// checks.
        /// </summary>
        protected MySQLVehicleDetectionDataStoreConfiguration Config;
        protected string ErrorMessage;
        /// <summary>
        /// Holds the message that CreateDatabase sets when it fails; no other method in this class
        /// writes it.
        /// </summary>
        public string LastError { get { return this.ErrorMessage;  } }

        /// <summary>
        /// Describes an index that CheckDatabaseStructure adds when INFORMATION_SCHEMA has no entry
        /// with this Name on this Table. Fields are indexed in the given order, each ascending.
        /// </summary>
        protected class DBIndex
        {
            public string Name;
            public string Table;
            public string[] Fields;
        };

        /// <summary>
        /// Checked after tables and columns; each missing index is built on its own background
        /// thread.
        /// </summary>
        protected DBIndex[] Indexes = new DBIndex[]
        {
            new DBIndex() { Name = "DetectionIDIndex", Table = "detection", Fields = new string[] { "DetectionID" } }
        };

        /// <summary>
        /// Builds the ALTER TABLE statement from the DBIndex and runs it on the given connection.
        /// For DetectionIDIndex the text becomes "ALTER TABLE `detection` ADD INDEX
        /// `DetectionIDIndex` (`DetectionID` ASC);". Returns false only when connection is null. A
        /// server error throws to the caller, which here is the background thread in
        /// CheckDatabaseStructure that logs it.
        /// </summary>
        protected bool CreateIndex(DBIndex index, MySqlConnection connection)
        {
            bool result = false;

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Index '" + index.Name + "' on table '" + index.Table + "' does not exist creating...");
            if(connection != null)
            {
                string sql = "ALTER TABLE `" + index.Table + "` ADD INDEX `" + index.Name + "` (";
                bool first = true;
                // The first flag puts a comma before every field but the first, so two fields give
                // (`A` ASC,`B` ASC).
                foreach(string s in index.Fields)
                {
                    if(!first)
                    {
                        sql += ",";
                    }
                    sql += "`" + s + "` ASC";
                    first = false;
                }
                sql += ");";
                DbCommand command = new MySqlCommand(sql, connection);
                // Adding an index to a large detection table can take a long time, so the command
                // gets 600 seconds instead of the provider default.
                command.CommandTimeout = 600;
                command.ExecuteNonQuery();
                result = true;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Index '" + index.Name + "' on table '" + index.Table + "' has been created.");

            return result;
        }

        /// <summary>
        /// Returns true when at least one INFORMATION_SCHEMA.STATISTICS row matches the configured
        /// schema, the table and the index name. A multi-column index yields one row per column,
        /// which the loop tolerates. Returns false when connection is null or nothing matches;
        /// query errors throw.
        /// </summary>
        protected bool DoesIndexExist(DBIndex index, MySqlConnection connection)
        {
            bool result = false;
            // The schema is passed as the ?schema parameter, while the table and index names come
            // from the fixed Indexes array and are written into the text.
            string query = @"SELECT INDEX_NAME FROM INFORMATION_SCHEMA.STATISTICS WHERE
                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND
                        `TABLE_NAME` = '" + index.Table + @"' AND `INDEX_NAME` = '" + index.Name + "'";

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(query, connection))
                {
                    cmd.Parameters.AddWithValue("schema", this.Config.DatabaseName);
                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        // Any returned row sets the result; the loop only drains the reader.
                        while (rdr.Read())
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Pairs a table name with the full CREATE TABLE statement run when the table is missing.
        /// DoesTableExist looks up Name, so it must match the name inside CreateSQL.
        /// </summary>
        protected class DBTable
        {
            public String Name;
            public String CreateSQL;
        };

        /// <summary>
        /// detection holds one row per read. Its primary key includes DetectionTime because MySQL
        /// requires every unique key on a partitioned table to contain the partitioning column.
        /// Hashing MONTH() spreads rows over 12 partitions by calendar month, so the same month of
        /// different years shares a partition. daily_camera_reads holds one row per camera per day,
        /// keyed by (CameraID, ReadDate), with Reads_00 to Reads_23 for each hour and their Total.
        /// Its Invalid column defaults to 1, so a row inserted without that column counts as stale.
        /// </summary>
        protected DBTable[] Tables = new DBTable[]
        {
            new DBTable(){Name="detection", CreateSQL=@"                
                        CREATE TABLE `detection` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `DetectionTime` datetime NOT NULL,
                          `DetectionID` int(11) NOT NULL,
                          `NumberPlate` char(20) NOT NULL,
                          `CameraID` int NOT NULL,
                          `Latitude` float DEFAULT NULL,
                          `Longitude` float DEFAULT NULL,
                          PRIMARY KEY (`ID`,`DetectionTime`),
                          KEY `DetectionTimeIndex` (`DetectionTime`) USING BTREE,
                          KEY `CameraIDIndex` (`CameraID`),
                          KEY `NumberPlateIndex` (`NumberPlate`) USING BTREE
                        )  ENGINE=InnoDB DEFAULT CHARSET=utf8
                        PARTITION BY HASH( MONTH(DetectionTime) )
                        PARTITIONS 12;
                    "},
            new DBTable(){Name="daily_camera_reads", CreateSQL=@"                
                        CREATE  TABLE `daily_camera_reads` (
                          `CameraID` int(11) NOT NULL,
                          `ReadDate` datetime NOT NULL,
                          `Reads_00` int(11) DEFAULT 0,
                          `Reads_01` int(11) DEFAULT 0,
                          `Reads_02` int(11) DEFAULT 0,
                          `Reads_03` int(11) DEFAULT 0,
                          `Reads_04` int(11) DEFAULT 0,
                          `Reads_05` int(11) DEFAULT 0,
                          `Reads_06` int(11) DEFAULT 0,
                          `Reads_07` int(11) DEFAULT 0,
                          `Reads_08` int(11) DEFAULT 0,
                          `Reads_09` int(11) DEFAULT 0,
                          `Reads_10` int(11) DEFAULT 0,
                          `Reads_11` int(11) DEFAULT 0,
                          `Reads_12` int(11) DEFAULT 0,
                          `Reads_13` int(11) DEFAULT 0,
                          `Reads_14` int(11) DEFAULT 0,
                          `Reads_15` int(11) DEFAULT 0,
                          `Reads_16` int(11) DEFAULT 0,
                          `Reads_17` int(11) DEFAULT 0,
                          `Reads_18` int(11) DEFAULT 0,
                          `Reads_19` int(11) DEFAULT 0,
                          `Reads_20` int(11) DEFAULT 0,
                          `Reads_21` int(11) DEFAULT 0,
                          `Reads_22` int(11) DEFAULT 0,
                          `Reads_23` int(11) DEFAULT 0,
                          `Total` int(11) DEFAULT 0,
                          `Invalid` int(11) DEFAULT 1,
                        PRIMARY KEY (`CameraID`,`ReadDate`), 
                        KEY `ReadDateIdx` (`ReadDate`)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;
                    "}
        };

        /// <summary>
        /// Runs the stored CREATE TABLE text as is. It has no IF NOT EXISTS, so callers check
        /// DoesTableExist first or the server rejects the duplicate. Returns false only for a null
        /// connection.
        /// </summary>
        protected bool CreateTable(DBTable table, MySqlConnection connection)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Table '" + table.Name + "' does not exist creating...");
            bool result = false;
            if(connection != null)
            {
                DbCommand command = new MySqlCommand(table.CreateSQL, connection);
                command.ExecuteNonQuery();
                result = true;
            }

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Table '" + table.Name + "' has been created.");

            return result;
        }

        /// <summary>
        /// Works like DoesIndexExist against INFORMATION_SCHEMA.TABLES: returns true if any row
        /// names the table in the configured schema.
        /// </summary>
        protected bool DoesTableExist (DBTable table, MySqlConnection connection)
        {
            bool result = false;
            string query = @"SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE
                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND
                        `TABLE_NAME` = '" + table.Name + "'";

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(query, connection))
                {
                    cmd.Parameters.AddWithValue("schema", this.Config.DatabaseName);
                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Describes a column that must exist on an existing table. CreateField uses Type, NotNull
        /// and DefaultValue to add it. When the column already exists and ChangeField is set,
        /// ChangeFieldType rewrites its type instead. CreateCallback runs only right after a
        /// successful add.
        /// </summary>
        protected class DBField
        {
            /// <summary>
            /// Receives the field just added and the open connection, so it can fill the new column
            /// in existing rows; CreateTimeSlotField has this signature.
            /// </summary>
            public delegate void DBFieldCreateCallBack(DBField field, MySqlConnection connection);
            public String Name;
            public String Table;
            public String Type;
            public String DefaultValue;
            public bool NotNull;
            public bool ChangeField;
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
        };

        /// <summary>
        /// Columns added to tables that may predate them. Invalid defaults to 1, so when it is
        /// added to an existing daily_camera_reads every old row reads as invalid and the next
        /// UpdateCameraStatistics recounts it.
        /// </summary>
        protected DBField[] AdditionalFields = new DBField[]
        {
            new DBField() {Table="daily_camera_reads", Name="Invalid", Type="int(11)", DefaultValue="1"}
        };

        /// <summary>
        /// For the Invalid entry the statement becomes "ALTER TABLE daily_camera_reads ADD COLUMN
        /// `Invalid` int(11) DEFAULT 1". NOT NULL comes before DEFAULT only when NotNull is set,
        /// and DEFAULT is left out when DefaultValue is null.
        /// </summary>
        protected bool CreateField(DBField field, MySqlConnection connection)
        {
            bool result = false;

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' does not exist creating...");
            if (connection != null)
            {
                string sql = "ALTER TABLE " + field.Table + " ADD COLUMN `" + field.Name + "` " + field.Type;
                if(field.NotNull)
                {
                    sql += " NOT NULL ";
                }
                if(field.DefaultValue != null)
                {
                    sql += " DEFAULT " + field.DefaultValue;
                }

                DbCommand command = new MySqlCommand(sql, connection);
                // Adding a column can rewrite the whole table, so the timeout is raised to an
                // hour.
                command.CommandTimeout = 3600;
                command.ExecuteNonQuery();
                // The callback runs only after ALTER TABLE has returned, so the column it fills
                // already exists. An exception in either step goes to the caller.
                if(field.CreateCallback != null)
                {
                    field.CreateCallback(field, connection);
                }
                result = true;
            }

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' has been created.");

            return result;
        }

        /// <summary>
        /// Works like DoesTableExist against INFORMATION_SCHEMA.COLUMNS, matching the table and
        /// column name in the configured schema.
        /// </summary>
        protected bool DoesFieldExist(DBField field, MySqlConnection connection)
        {
            bool result = false;
            string query = @"SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE
                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND
                            `TABLE_NAME` = '" + field.Table + "' AND COLUMN_NAME = '" + field.Name + "'";

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(query, connection))
                {
                    cmd.Parameters.AddWithValue("schema", this.Config.DatabaseName);
                    using (MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Redefines an existing column under the same name. Only field.Type goes into the
        /// statement, so NotNull and DefaultValue are not applied here. Does nothing for a null
        /// connection.
        /// </summary>
        protected void ChangeFieldType(DBField field, MySqlConnection connection)
        {
            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(@"ALTER TABLE `" + field.Table + "` CHANGE COLUMN `" + field.Name + "` `" + field.Name + "` " + field.Type, connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Connects to the server without selecting a database, using the credentials passed in. It
        /// sends one batch that creates the configured database if absent, grants the configured
        /// user all privileges on it for the host given by ServerAddress, and flushes privileges.
        /// It then reconnects through Connect, which now names the database, and builds the tables.
        /// Returns true only when every step finished without a MySqlException; other exception
        /// types are not caught here.
        /// </summary>
        protected bool CreateDatabase(string dbUsername, string dbPassword)
        {
            // IF NOT EXISTS lets the batch go on to the grant when the database is already there.
            string sql = "CREATE DATABASE IF NOT EXISTS `" + this.Config.DatabaseName + "`;";
            sql += "GRANT ALL PRIVILEGES ON `" + this.Config.DatabaseName + "`.* TO " + this.Config.Username + "@" + this.Config.ServerAddress + " IDENTIFIED BY '" + this.Config.Password + "';";
            sql += "FLUSH PRIVILEGES;";
            // Unlike Connect, this string names no DATABASE, because the database may not exist
            // yet.
            string connectionString = "SERVER=" + this.Config.ServerAddress + ";" + "UID=" + dbUsername + ";PASSWORD=" + dbPassword + ";";

            MySqlConnection connection;
            try
            {
                connection = new MySqlConnection(connectionString);
                connection.Open();
                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
                // This connection is used only for InsertDefaultValues; CheckDatabaseStructure
                // opens its own.
                connection = Connect();
                CheckDatabaseStructure();
                InsertDefaultValues(connection);
                return true;
            }
            catch (MySqlException e)
            {
                ErrorMessage = e.Message;
                // Error numbers 0 and 1045 get fixed messages. Any other number keeps the server's
                // own text in ErrorMessage, which LastError exposes.
                switch (e.Number)
                {
                    case 0:
                        ErrorMessage = "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination.";
                        break;

                    case 1045:
                        // Invalid username/password, login denied
                        ErrorMessage = "Invalid username/password, please try again";
                        break;
                }
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, ErrorMessage, e);
            }
            return false;
        }

        /// <summary>
        /// Brings the schema up to the Tables, AdditionalFields and Indexes arrays, in that order,
        /// since the columns and indexes belong to those tables. Existence checks mean repeated
        /// calls add nothing already present, and existing tables are not compared with CreateSQL.
        /// Returns false when Connect gives null or when a step threw; the exception is logged and
        /// swallowed. GetCameraDetailStatistics and
        /// DeleteCameraStatistics repeat their work whenever it returns true.
        /// </summary>
        protected bool CheckDatabaseStructure()
        {
            MySqlConnection connection = Connect();
            if (connection == null) return false;

            try
            {
                // A failure on one table stops the whole check here, leaving later tables, columns
                // and indexes unchecked until the next call.
                foreach (DBTable table in Tables)
                {
                    if (!DoesTableExist(table, connection))
                    {
                        CreateTable(table, connection);
                    }
                }

                foreach (DBField field in AdditionalFields)
                {
                    if (!DoesFieldExist(field, connection))
                    {
                        CreateField(field, connection);
                    }
                    else if (field.ChangeField)
                    {
                        // Runs on every check while ChangeField is set, even when the type already
                        // matches; the Invalid entry leaves ChangeField false.
                        ChangeFieldType(field, connection);
                    }
                }

                foreach (DBIndex index in Indexes)
                {
                    if(!DoesIndexExist(index, connection))
                    {
                        // The index build runs on a TrackedThread with its own connection, so this
                        // method returns without waiting for it. Errors are logged from that
                        // thread after this method has already returned true.
                        TrackedThread createindex = new TrackedThread(
                            () =>
                            {
                                try
                                {
                                    MySqlConnection indexconnection = Connect();
                                    CreateIndex(index, indexconnection);
                                }
                                catch (Exception e)
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", e);
                                }
                            }
                            ) { Name = "MySQL Vehicle Detection Database check structure:" + this.Config.DatabaseName };
                        createindex.Start();
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// These reader helpers look a column up by name and map SQL NULL to a fixed value instead
        /// of throwing.
        /// </summary>
        protected bool IsFieldNull(MySqlDataReader reader, string Column)
        {
            int fieldNo = reader.GetOrdinal(Column);
            return reader.IsDBNull(fieldNo);
        }
        /// <summary>
        /// NULL becomes null, so callers must test for null before using the string.
        /// </summary>
        protected string GetString(MySqlDataReader reader, string Column)
        {
            int fieldNo = reader.GetOrdinal(Column);
            if(reader.IsDBNull(fieldNo))
            {
                return null;
            }
            return reader.GetString(fieldNo);
        }

        /// <summary>
        /// NULL becomes the zero character.
        /// </summary>
        protected char GetChar(MySqlDataReader reader, string Column)
        {
            int fieldNo = reader.GetOrdinal(Column);
            if (reader.IsDBNull(fieldNo))
            {
                return (char)0;
            }
            return reader.GetChar(fieldNo);
        }

        /// <summary>
        /// NULL becomes false, so a NULL and a stored false read the same.
        /// </summary>
        protected Boolean GetBool(MySqlDataReader reader, string Column)
        {
            int fieldNo = reader.GetOrdinal(Column);
            if (reader.IsDBNull(fieldNo))
            {
                return false;
            }
            return reader.GetBoolean(fieldNo);
        }

        /// <summary>
        /// NULL becomes Int32.MinValue, so a stored Int32.MinValue cannot be told apart from NULL.
        /// GetCameraList reads camera IDs through this helper.
        /// </summary>
        protected int GetInt32(MySqlDataReader reader, string Column)
        {
            int fieldNo = reader.GetOrdinal(Column);
            if (reader.IsDBNull(fieldNo))
            {
                return Int32.MinValue;
            }
            return reader.GetInt32(fieldNo);
        }

        /// <summary>
        /// NULL becomes DateTime.MinValue, the same value FindVehicleDetections treats as an unset
        /// time bound.
        /// </summary>
        protected DateTime GetDateTime(MySqlDataReader reader, string Column)
        {
            int fieldNo = reader.GetOrdinal(Column);
            if (reader.IsDBNull(fieldNo))
            {
                return DateTime.MinValue;
            }
            return reader.GetDateTime(fieldNo);
        }

        /// <summary>
        /// Keeps the configuration for every later connection and starts an empty invalidation list
        /// with its own lock object. No database access happens until a method is called.
        /// </summary>
        public MySQLVehicleDetectionDatabase(MySQLVehicleDetectionDataStoreConfiguration config, Types.Site site) : base(site)
        {
            this.Config = config;
            this.CameraStatRecordsToBeInvalidated = new List<CameraStatsInvalidationClass>();
            this.CameraStatRecordsToBeInvalidatedLockObject = new Object();
        }

        /// <summary>
        /// Opens and returns a new connection to the configured database, or returns null after
        /// logging when it cannot. The caller owns the returned connection and must close it.
        /// </summary>
        public MySqlConnection Connect()
        {
            string connectionString = "SERVER=" + this.Config.ServerAddress + ";" + "DATABASE=" +
                this.Config.DatabaseName + ";" + "UID=" + this.Config.Username + ";" + "PASSWORD=" + this.Config.Password + ";";

            // Only error number 1042 sets retry. attempt counts from 0 and increments while below
            // MaxRetries, so there are at most six tries with five 5-second pauses, about 25
            // seconds. They are logged as attempt 0/5 through 5/5.
            bool retry = false;
            int attempt = 0;
            const int MaxRetries = 5;
            do
            {
                retry = false;
                try
                {
                    MySqlConnection connection = new MySqlConnection(connectionString);
                    connection.Open();
                    return connection;
                }
                catch (MySqlException e)
                {
                    String siteconnection = "Database:" + this.Config.DatabaseName;
                    switch (e.Number)
                    {
                        case 0:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination.", e);
                            break;

                        case 1042:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database server, attempt " + attempt.ToString() + "/" + MaxRetries.ToString() + " - " + this.Config.ServerAddress + " - " + this.Config.DatabaseName + ".", e);
                            if(attempt < MaxRetries)
                            {
                                attempt++;
                                retry = true;
                                Thread.Sleep(5000);
                            }
                            break;
                        case 1045:
                            // Invalid username/password, login denied
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Invalid username/password, please try again", e);
                            break;
                        default:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "MySQL Error:" + e.Message, e);
                            break;
                    }
                    // continue in a do-while jumps to the while test. With retry still false the
                    // loop ends and the method returns null.
                    continue;
                }
                catch (Exception e)
                {
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database.", e);
                        // Non-MySQL failures, such as a malformed connection string, are logged
                        // and never retried.
                        continue;
                    }
                }
            } while (retry);
            return null;
        }

        /// <summary>
        /// Has no statements, so the call in CreateDatabase adds no rows.
        /// </summary>
        public static void InsertDefaultValues (MySqlConnection connection)
        {
        }

        /// <summary>
        /// A null from Connect is taken to mean the database is missing, so CreateDatabase is tried
        /// with the configured user's own credentials as the server login; it can only succeed if
        /// that user may create databases. When the database exists, the probe connection is closed
        /// and only the structure check runs. After a successful CreateDatabase the structure check
        /// runs a second time, finds everything present and changes nothing.
        /// </summary>
        public override void CheckDatabase()
        {
            // Check the database exists!, if not create it
            MySqlConnection connection = Connect();
            if (connection == null)
            {
                // Create the database
                if (!CreateDatabase(this.Config.Username, this.Config.Password))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to create the database");
                    return;
                }
            }
            else
            {
                connection.Close();
            }

            CheckDatabaseStructure();
        }

        /// <summary>
        /// Fills the named column of every row in field.Table with one number that packs the year
        /// minus 2000, the month, the day and an HourSlot column into decimal digits. Each part
        /// below the year takes two digits: month 5, day 7 and HourSlot 14 contribute 50000 + 700 +
        /// 14 = 50714. It reads ReadDate and HourSlot, so the table needs both. Errors are logged
        /// rather than thrown, so CreateField still returns true.
        /// </summary>
        protected static void CreateTimeSlotField(DBField field, MySqlConnection connection)
        {
            try
            {
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand("UPDATE " + field.Table + " SET " + field.Name + " = (YEAR(ReadDate) - 2000) * 1000000 + MONTH(ReadDate) * 10000 + DAY(ReadDate) * 100 + HourSlot", connection))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", e);
            }
        }

        /// <summary>
        /// Builds one SELECT on detection from the search parameters, runs it, and copies the
        /// matching rows into a VehicleSearchResult tagged with this site's GUID and the search
        /// GUID. Any failure is logged, and the result is returned with whatever records were read
        /// before it.
        /// </summary>
        public override VehicleSearchResult FindVehicleDetections(VehicleSearchParameters vsp)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            VehicleSearchResult result = new VehicleSearchResult();
            result.SiteGUID = this.SiteDetails.GUID;
            result.SearchParametersGUID = vsp.GUID;
            // When true, the plate pattern has wildcards that SQL LIKE alone cannot express. Rows
            // are then filtered again with a regex after reading, and no LIMIT is applied.
            bool evalexpression = false;

            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    List<String> param = new List<String>();
                    string numberPlateParameter = null;
                    string sqlQuery = "SELECT HIGH_PRIORITY ID, DetectionTime, DetectionID, NumberPlate, CameraID, Latitude, Longitude FROM detection ";
                    // Time bounds apply only when both StartTime and EndTime are set; either one
                    // at DateTime.MinValue drops both. Both ends are inclusive.
                    if (vsp.StartTime != DateTime.MinValue && vsp.EndTime != DateTime.MinValue)
                    {
                        param.Add("DetectionTime >= STR_TO_DATE('" + vsp.StartTime.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s')");
                        param.Add("DetectionTime <= STR_TO_DATE('" + vsp.EndTime.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s')");
                    }
                    // An empty NumberPlate adds no plate condition.
                    if (vsp.NumberPlate.Length > 0)
                    {
                        if (!vsp.ExactSearch)
                        {
                            // Do wildcard search
                            string pattern = vsp.NumberPlate;
                            string subPattern = null;
                            // Only the text before the first * or ? goes to SQL, as a prefix LIKE.
                            // For "AB?12", question is 2 and star is -1, so subPattern is "AB",
                            // the parameter is "AB%", and evalexpression is set for the regex
                            // pass. A plate without wildcards becomes a prefix search, so "AB12"
                            // also returns "AB123".
                            int star = pattern.IndexOf('*');
                            int question = pattern.IndexOf('?');
                            if (star == -1 && question == -1)
                            {
                                subPattern = pattern;
                            }
                            else if (star >= 0 && question >= 0)
                            {
                                // With both wildcards present the earlier one cuts the prefix, so
                                // "A*B?C" is cut at 1 and sends "A%".
                                evalexpression = true;
                                int position = star < question ? star : question;
                                subPattern = pattern.Substring(0, position);
                            }
                            else if (question >= 0)
                            {
                                subPattern = pattern.Substring(0, question);
                                evalexpression = true;
                            }
                            else if( star >= 0)
                            {
                                subPattern = pattern.Substring(0, star);
                                evalexpression = true;
                            }

                            // subPattern is never null after the branches above. A pattern that
                            // starts with a wildcard gives an empty prefix and LIKE "%", which
                            // matches every plate.
                            if (subPattern != null)
                            {
                                // Do query
                                param.Add("NumberPlate LIKE ?numberplate");
                                numberPlateParameter = subPattern + "%";
                            }
                            
                        }
                        else
                        {
                            // Exact search
                            param.Add("NumberPlate = ?numberplate");
                            // ExactSearch compares the whole plate with = and no wildcard
                            // handling, so * and ? are matched as literal characters.
                            numberPlateParameter = vsp.NumberPlate;
                        }
                    }

                    // Only the entry whose GUID string equals this site's GUID is used. Its camera
                    // IDs are written into an IN list, so 3, 7 and 9 give "CameraID in (3,7,9)".
                    // An empty CameraIDs list applies no camera filter.
                    if(vsp.SearchSites.Count > 0)
                    {
                        VehicleSearchSite search = vsp.SearchSites.Find((a) => { return a.GUID.ToString() == SiteDetails.GUID; });
                        if (search.CameraIDs.Count > 0)
                        {
                            string cameraList = null;
                            foreach (int i in search.CameraIDs)
                            {
                                if (cameraList == null)
                                {
                                    cameraList = i.ToString();
                                }
                                else
                                {
                                    cameraList = cameraList + "," + i.ToString();
                                }
                            }
                            // Do query for specific cameras
                            param.Add("CameraID in (" + cameraList + ")");
                        }
                    }

                    // Conditions are joined with AND in the order they were added: time, plate,
                    // cameras.
                    bool first = true;
                    foreach (String s in param)
                    {
                        if(first)
                        {
                            first = false;
                            sqlQuery += " WHERE " + s;
                        }
                        else
                        {
                            sqlQuery += " AND " + s;
                        }
                    }

                    sqlQuery += " ORDER BY DetectionTime DESC, Numberplate ASC";
                    // A MaximumResults of -1 means no limit, a positive value is used as the
                    // limit, and 0 or any other negative value falls back to 200. No LIMIT is
                    // added on the regex path, because limiting before the regex pass could cut
                    // off rows that match.
                    if (vsp.MaximumResults != -1 && evalexpression == false)
                    {
                        // Only restrict the number of results we get
                        if (vsp.MaximumResults > 0)
                        {
                            sqlQuery += " LIMIT " + vsp.MaximumResults.ToString() + " ";
                        }
                        else
                        {
                            sqlQuery += " LIMIT 200 ";
                        }
                    }


                    // Turns the wildcard pattern into an anchored regex: * becomes .* and ?
                    // becomes one character. A trailing * is added to keep the prefix behaviour of
                    // the SQL side. "AB?12" becomes "AB?12*", then "^AB?12*$", then "^AB?12.*$",
                    // then "^AB.12.*$". Other characters are passed to Regex as written.
                    string pattern2 = null;
                    Regex regex = null;
                    if (evalexpression)
                    {
                        pattern2 = vsp.NumberPlate;
                        if (!pattern2.EndsWith("*"))
                        {
                            pattern2 += "*";
                        }
                        pattern2 = "^" + pattern2 + "$";
                        pattern2 = pattern2.Replace("*", ".*");
                        pattern2 = pattern2.Replace('?', '.');
                        regex = new Regex(pattern2);
                    }
                    // execute
                    using (MySqlCommand cmd = new MySqlCommand(sqlQuery, connection) { CommandTimeout = 300 })
                    {
                        if (numberPlateParameter != null)
                        {
                            cmd.Parameters.AddWithValue("numberplate", numberPlateParameter);
                        }
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string NumberPlate = reader.GetString("NumberPlate");
                                // Rows come ordered newest first, so on the SQL-limited path the
                                // LIMIT keeps the most recent reads.
                                if (evalexpression == false || regex.Match(NumberPlate).Success == true)
                                {
                                    VehicleDetection vd = new VehicleDetection();
                                    vd.DatabaseID = reader.GetInt32("ID");
                                    vd.DetectionTime = reader.GetDateTime("DetectionTime");
                                    vd.DetectionID = reader.GetInt32("DetectionID");
                                    vd.NumberPlate = NumberPlate;
                                    vd.CameraID = reader.GetInt32("CameraID");
                                    // Camera names come from the site's own camera list. A camera
                                    // missing there leaves CameraName unset instead of failing the
                                    // row.
                                    Camera cam = SiteDetails.GetCamera(vd.CameraID, false);
                                    if (cam != null)
                                    {
                                        vd.CameraName = cam.Name;
                                    }
                                    vd.Latitude = reader.GetFloat("Latitude");
                                    vd.Longitude = reader.GetFloat("Longitude");
                                    vd.SiteName = this.SiteDetails.Name;
                                    vd.SiteGUID = this.SiteDetails.GUID;
                                    result.Records.Add(vd);
                                }
                            }
                        }
                    }
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Processing time for retrieving all results : " + stopWatch.ElapsedMilliseconds.ToString() + "ms");
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts one read, stores the new auto-increment ID back into vd.DatabaseID, and queues
        /// the camera and day so that day's statistics row gets marked stale. Errors are logged and
        /// not rethrown, so after a failed insert DatabaseID keeps its earlier value and the caller
        /// gets no other signal.
        /// </summary>
        public override void StoreVehicleDetection (VehicleDetection vd)
        {
            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if(connection != null)
                {
                    MySqlCommand cmd = new MySqlCommand("INSERT INTO detection (DetectionTime, DetectionID, NumberPlate, CameraID," +
                        "Latitude, Longitude) VALUES (" +
                        "?detectiontime,?detectionid,?numberplate,?cameraid,?latitude,?longitude)", connection);
                    cmd.Parameters.AddWithValue("detectiontime", vd.DetectionTime);
                    cmd.Parameters.AddWithValue("detectionid", vd.DetectionID);
                    cmd.Parameters.AddWithValue("numberplate", vd.NumberPlate);
                    cmd.Parameters.AddWithValue("cameraid", vd.CameraID);
                    cmd.Parameters.AddWithValue("latitude", vd.Latitude);
                    cmd.Parameters.AddWithValue("longitude", vd.Longitude);
                    cmd.ExecuteNonQuery();
                    vd.DatabaseID = cmd.LastInsertedId;
                    // Queuing happens only after the insert succeeded, so a failed insert never
                    // invalidates statistics.
                    InvalidStatistics(vd.CameraID, vd.DetectionTime);
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
        }

        /// <summary>
        /// Makes one entry per camera seen in detection, then five passes fill each period's count
        /// from daily_camera_reads, each pass with its own connection. A MySqlException from the
        /// camera list or from a pass empties the whole result. Most query errors are already
        /// logged and swallowed inside the helpers, which leaves those counts unset.
        /// </summary>
        public override List<CameraSummaryStatistics> GetCameraSummaryStatistics()
        {
            List<CameraSummaryStatistics> result = new List<CameraSummaryStatistics>();
            try
            {
                List<int> cameras = GetCameraList();
                foreach (int cameraid in cameras)
                {
                    CameraSummaryStatistics css = new CameraSummaryStatistics();
                    css.CameraID = cameraid;
                    result.Add(css);
                }

                GetCameraStatistic(CameraStatisticPeriod.hour, result);
                GetCameraStatistic(CameraStatisticPeriod.day, result);
                GetCameraStatistic(CameraStatisticPeriod.week, result);
                GetCameraStatistic(CameraStatisticPeriod.month, result);
                GetCameraStatistic(CameraStatisticPeriod.all, result);
                
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics:" + e.Message, e);
                result = new List<CameraSummaryStatistics>();
            }
            return result;
        }

        /// <summary>
        /// Sums Total per camera from daily_camera_reads. Both dates are cut to midnight, the start
        /// day is included and the end day excluded. A start on day 10 at 15:30 and an end on day
        /// 13 therefore cover days 10, 11 and 12. Returns an empty list on error or when no
        /// connection opens.
        /// </summary>
        protected List<KeyValuePair<int, int>> GetTotalCameraReads(DateTime StartDate, DateTime EndDate)
        {
            string tablename = "daily_camera_reads";
            MySqlConnection connection = null;
            List<KeyValuePair<int, int>> result = new List<KeyValuePair<int, int>>();
            string sqlQuery = "SELECT CameraID, sum(Total) as Total FROM " + tablename + " ";
            // The WHERE clause is dropped only when the start is exactly DateTime.MinValue and the
            // end exactly DateTime.MaxValue, which is how the all-time summary asks for every row.
            // Any other pair adds both bounds.
            if (StartDate != DateTime.MinValue || EndDate != DateTime.MaxValue)
            {
                sqlQuery += "WHERE ReadDate >= STR_TO_DATE('" + StartDate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') AND ";
                sqlQuery += "ReadDate < STR_TO_DATE('" + EndDate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') ";
            }

            sqlQuery += " GROUP BY CameraID";

            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sqlQuery, connection))
                    {
                        cmd.CommandTimeout = 600;
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    result.Add(new KeyValuePair<int, int>(reader.GetInt32("CameraID"), reader.GetInt32("Total")));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Sums, per camera, the hour columns StartHour through EndHour of the one
        /// daily_camera_reads day that matches date. Hours below 0 become 0 and hours above 23
        /// become 23, so a request for -3 to 2 reads Reads_00 to Reads_02. An inverted range
        /// returns an empty list without querying.
        /// </summary>
        protected List<KeyValuePair<int, int>> GetTotalCameraReads(DateTime date, int StartHour, int EndHour)
        {
            MySqlConnection connection = null;
            List<KeyValuePair<int, int>> result = new List<KeyValuePair<int, int>>();

            if (StartHour < 0)
            {
                StartHour = 0;
            }
            if (EndHour > 23)
            {
                EndHour = 23;
            }
            if (EndHour < StartHour)
            {
                return result;
            }

            string tablename = "daily_camera_reads";
            string sqlQuery = "SELECT * FROM " + tablename + " ";
            sqlQuery += "WHERE ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') ";
            sqlQuery += " GROUP BY CameraID";

            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sqlQuery, connection))
                    {
                        cmd.CommandTimeout = 600;
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    int readcount = 0;
                                    // The custom format "Reads_00" keeps the letters and pads the
                                    // number to two digits, so hour 5 names the column Reads_05.
                                    for (int curHour = StartHour; curHour <= EndHour; curHour++)
                                    {
                                        readcount += reader.GetInt32(curHour.ToString("Reads_00"));
                                    }
                                    result.Add(new KeyValuePair<int, int>(reader.GetInt32("CameraID"), readcount));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the daily rows of one camera between csr.Start and csr.End and turns them into
        /// data points according to csr.GroupBy. "hour" gives one point per hour, "day" one point
        /// per row, and "total" a single summed point. Any other GroupBy value returns an empty
        /// list.
        /// </summary>
        public override List<CameraStatDataPoint> GetCameraDetailStatistics(CameraStatisticsRequest csr, int CameraID)
        {
            string tablename = "daily_camera_reads";
            List<CameraStatDataPoint> result = new List<CameraStatDataPoint>();

            string sqlQuery = "";
            {
                sqlQuery = "SELECT ReadDate,CameraID,Reads_00,Reads_01,Reads_02,Reads_03,Reads_04,Reads_05,Reads_06,Reads_07,Reads_08,Reads_09,Reads_10,Reads_11,Reads_12,";
                sqlQuery += "Reads_13,Reads_14,Reads_15,Reads_16,Reads_17,Reads_18,Reads_19,Reads_20,Reads_21,Reads_22,Reads_23,Total FROM " + tablename + " ";

                sqlQuery += "WHERE CameraID = " + CameraID.ToString() + " ";
                // The bounds compare ReadDate, which holds midnight, with dates cut to midnight.
                // DateTime.MinValue or DateTime.MaxValue leaves that side open. Both ends are
                // inclusive, so the row for the End day is read.
                if (csr.Start != DateTime.MinValue)
                {
                    sqlQuery += "AND ReadDate >= STR_TO_DATE('" + csr.Start.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
                }
                if (csr.End != DateTime.MaxValue)
                {
                    sqlQuery += "AND ReadDate <= STR_TO_DATE('" + csr.End.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
                }
                sqlQuery += " ORDER BY ReadDate";
            }

            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sqlQuery, connection))
                    {
                        cmd.CommandTimeout = 600;
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Ordinal 0 is ReadDate and ordinal 1 is CameraID, matching the
                                // select list; the hour columns follow from ordinal 2.
                                DateTime readdate = reader.GetDateTime(0);
                                if (csr.GroupBy.ToLower() == "hour")
                                {
                                    for (int i = 0; i < 24; i++)
                                    {
                                        DateTime read2 = readdate.AddHours(i);
                                        // Hours are checked against the exact Start and End times.
                                        // A Start of 10:00 therefore drops hours 0 to 9 of the
                                        // first day, although the SQL day filter kept the whole
                                        // row.
                                        if (read2 >= csr.Start && read2 <= csr.End)
                                        {
                                            Types.CameraStatDataPoint csdp = new Types.CameraStatDataPoint();
                                            // Hour i sits at ordinal 2 + i, so Reads_13 is at 15.
                                            // Negative counts are reported as 0.
                                            csdp.Value = reader.GetInt32(2 + i);
                                            if (csdp.Value < 0)
                                            {
                                                csdp.Value = 0;
                                            }
                                            csdp.Slot = new LPRCommon.Types.TimeSlot(read2).ToInt();
                                            result.Add(csdp);
                                        }
                                    }
                                }
                                else if (csr.GroupBy.ToLower() == "day")
                                {
                                    // In day mode the Total column is used as stored.
                                    Types.CameraStatDataPoint csdp = new Types.CameraStatDataPoint();
                                    int ordinal = reader.GetOrdinal("Total");
                                    csdp.Value = reader.GetInt32(ordinal);
                                    csdp.Slot = new LPRCommon.Types.TimeSlot(readdate).ToInt();
                                    result.Add(csdp);
                                }
                                else if (csr.GroupBy.ToLower() == "total")
                                {
                                    // The first row creates the single point, with Slot taken from
                                    // csr.Start. Every row, the first included, then adds its
                                    // Total to result[0]. With no rows the list stays empty.
                                    if (result.Count == 0)
                                    {
                                        Types.CameraStatDataPoint csdp = new Types.CameraStatDataPoint();
                                        csdp.Slot = new LPRCommon.Types.TimeSlot(csr.Start).ToInt();
                                        result.Add(csdp);
                                    }
                                    int ordinal = reader.GetOrdinal("Total");
                                    result[0].Value += reader.GetInt32("Total");
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException e)
            {
                // For error number 1146 the structure check runs; if it returns true, the whole
                // call is repeated and its result returned. That error is not logged here.
                if (e.Number == 1146)
                {
                    // Check database structure
                    if (CheckDatabaseStructure())
                    {
                        return GetCameraDetailStatistics(csr, CameraID);
                    }
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
                }
            }
            catch (Exception e)
            {
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            return result;
        }


        
        /// <summary>
        /// Per-camera read counts for one hour column of one day. An HourSlot outside 0 to 23
        /// yields an empty list, because clamping one end leaves the range inverted: 25 becomes 25
        /// to 23, and -1 becomes 0 to -1.
        /// </summary>
        public override List<KeyValuePair<int, int>> GetCameraStatisticsForATimeSlot(DateTime date, int HourSlot)
        {
            return GetTotalCameraReads(date, HourSlot, HourSlot);
        }

        /// <summary>
        /// Recounts every camera's row for one day from detection, skipping rows that are already
        /// valid. With deletefirst, the day's rows for all cameras are deleted first, so each one
        /// is rebuilt by INSERT. The camera list covers every camera ever seen in detection, so
        /// cameras with no reads that day still get a row.
        /// </summary>
        public override void UpdateCameraStatistics(DateTime date, bool deletefirst = false)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Calculating stats for database '" + this.Config.DatabaseName + "' for " + date.ToString("yyyy-MM-dd"));
            MySqlConnection connection = null;

            // First delete all the camera statistics for the specified day
            if (deletefirst)
            {
                DeleteCameraStatistics(date);
            }

            try
            {
                connection = Connect();
                if (connection != null)
                {
                    List<int> cameraids = this.GetCameraList();
                    foreach (int cameraid in cameraids)
                    {
                        // forceupdate is false, so rows whose Invalid is 0 are left alone. The one
                        // connection is shared across all cameras.
                        UpdateCameraStatistics(connection, date, cameraid, false);
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating stats for database '" + this.Config.DatabaseName + "':" + e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }

            return;
        }

        /// <summary>
        /// The state of one camera's daily_camera_reads row: unknown when it could not be read,
        /// notexistant when absent, invalid when Invalid is not 0, and valid when it is 0.
        /// </summary>
        protected enum CameraStatisticEntryStateEnum
        {
            unknown,
            notexistant,
            invalid,
            valid
        }

        /// <summary>
        /// Reads Invalid from the camera's row for the given day, cut to midnight. Returns unknown
        /// for a null connection or any error, which is logged.
        /// </summary>
        protected CameraStatisticEntryStateEnum GetCameraStatisticState(MySqlConnection connection, DateTime date, int cameraid)
        {
            CameraStatisticEntryStateEnum result = CameraStatisticEntryStateEnum.unknown;
            string tablename = "daily_camera_reads";

            if (connection == null) return result;

            try
            {
                string sql = @"SELECT Invalid FROM " + tablename + " " +
                    "WHERE CameraID = ?CameraID AND ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";

                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.Parameters.AddWithValue("CameraID", cameraid);
                    cmd.CommandTimeout = 600;
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            if (reader.Read())
                            {
                                // Only 0 counts as valid; the column default 1 and any other value
                                // count as invalid.
                                if (reader.GetInt32(0) == 0)
                                {
                                    result = CameraStatisticEntryStateEnum.valid;
                                }
                                else
                                {
                                    result = CameraStatisticEntryStateEnum.invalid;
                                }
                            }
                            else
                            {
                                result = CameraStatisticEntryStateEnum.notexistant;
                            }
                            return result;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time slot:" + e.Message, e);
                }
            }

            return CameraStatisticEntryStateEnum.unknown;
        }

        /// <summary>
        /// Recounts one camera's reads for one day, grouped by hour, and writes them to
        /// daily_camera_reads with Invalid set to 0. A valid row is kept unless forceupdate is set,
        /// in which case it is rewritten like an invalid one. An invalid row is updated in place
        /// and a missing row is inserted. Errors are logged, not thrown, and the connection stays
        /// open for the caller.
        /// </summary>
        protected void UpdateCameraStatistics(MySqlConnection connection, DateTime date, int cameraid, bool forceupdate)
        {
            if (connection == null)
            {
                return;
            }

            string tablename = "detection";
            string statstable = "daily_camera_reads";
            // The row's state decides whether it is left alone, updated or inserted.
            CameraStatisticEntryStateEnum state = GetCameraStatisticState(connection, date, cameraid);
            if (state == CameraStatisticEntryStateEnum.valid)
            {
                if (!forceupdate)
                {
                    return;
                }
                state = CameraStatisticEntryStateEnum.invalid;
            }

            HoursInADay hoursinday = new HoursInADay();
            DateTime startday = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
            DateTime endday = startday.AddDays(1);
            // The start is inclusive and the next midnight exclusive, so a read at exactly
            // midnight counts for the new day. MySQL hour() returns 0 to 23, which matches the
            // slot indexes.
            string query = "SELECT CameraID, count(*) as Total, hour(DetectionTime) as HourSlot FROM " + tablename + " WHERE " +
                "CameraID = " + cameraid.ToString() + " AND ";
            query += "DetectionTime >= STR_TO_DATE('" + startday.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') AND ";
            query += "DetectionTime < STR_TO_DATE('" + endday.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') ";
            query += "GROUP BY HourSlot";

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(query, connection) { CommandTimeout = 300 })
                {
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                int total = reader.GetInt32("Total");
                                int hourslot = reader.GetInt32("HourSlot");
                                // Hours without reads return no row and keep whatever value
                                // HoursInADay starts with.
                                hoursinday.slots[hourslot] = total;
                            }
                        }
                    }
                }

                DateTime statsdate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                // The total adds only positive slots, so a negative slot value is written to its
                // column but left out of Total. Counts of 4, 0 and 6 in three hours, with zero
                // elsewhere, give a Total of 10.
                if (state == CameraStatisticEntryStateEnum.invalid)
                {
                    query = "UPDATE " + statstable + " SET ";
                    int total = 0;
                    for (int i = 0; i < 24; i++)
                    {
                        query += i.ToString("Reads_00") + " = " + hoursinday.slots[i].ToString() + ", ";
                        total += hoursinday.slots[i] > 0 ? hoursinday.slots[i] : 0;
                    }
                    query += "Invalid = 0, ";
                    query += "Total = " + total.ToString() + " WHERE ";
                    query += "ReadDate = STR_TO_DATE('" + statsdate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') AND ";
                    query += "CameraID = " + cameraid.ToString();
                }
                else if (state == CameraStatisticEntryStateEnum.notexistant)
                {
                    // The column list puts the 24 hour columns before Total and Invalid, and the
                    // value loop writes slots 0 to 23 in the same order, then the total and
                    // Invalid as 0.
                    query = "INSERT INTO " + statstable + " (ReadDate,CameraID,";
                    query += "Reads_00,Reads_01,Reads_02,Reads_03,Reads_04,Reads_05,Reads_06,Reads_07,Reads_08,Reads_09,Reads_10,Reads_11,Reads_12,";
                    query += "Reads_13,Reads_14,Reads_15,Reads_16,Reads_17,Reads_18,Reads_19,Reads_20,Reads_21,Reads_22,Reads_23,Total,Invalid) VALUES ";
                    query += "(";
                    query += "STR_TO_DATE('" + statsdate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
                    query += "," + cameraid.ToString();
                    int total = 0;
                    for (int i = 0; i < 24; i++)
                    {

                        query += "," + hoursinday.slots[i].ToString();
                        total += hoursinday.slots[i] > 0 ? hoursinday.slots[i] : 0;
                    }
                    query += "," + total.ToString() + ",0";
                    query += ")";
                }

                using (MySqlCommand cmd = new MySqlCommand(query, connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating stats for database '" + this.Config.DatabaseName + "':" + e.Message, e);
                }
            }

            return;
        }

        /// <summary>
        /// Recounts all cameras for a day with one grouped query instead of one query per camera,
        /// then writes each camera's row. Unlike UpdateCameraStatistics it ignores the Invalid flag
        /// and rewrites every row. It uses UPDATE when DoesCameraStatisticExist returns true, and
        /// INSERT when it returns false or null.
        /// </summary>
        public void UpdateCameraStatistics1(DateTime date, bool deletefirst = false)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Calculating stats for database '" + this.Config.DatabaseName + "' for " + date.ToString("yyyy-MM-dd"));
            string tablename = "detection";
            string statstable = "daily_camera_reads";
            MySqlConnection connection = null;

            // First delete all the camera statistics for the specified day
            if (deletefirst)
            {
                DeleteCameraStatistics(date);
            }

            // New way to calulate stats
            List<KeyValuePair<int, HoursInADay>> stats = new List<KeyValuePair<int, HoursInADay>>();
            // Only cameras returned by GetCameraList get a row. Grouped results for any other
            // camera ID find no match in stats and are dropped.
            List<int> cameraids = this.GetCameraList();
            foreach (int i in cameraids)
            {
                stats.Add(new KeyValuePair<int, HoursInADay>(i, new HoursInADay()));
            }

            DateTime startday = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
            DateTime endday = startday.AddDays(1);
            string query = "SELECT CameraID, count(*) as Total, hour(DetectionTime) as HourSlot FROM " + tablename + " WHERE ";
            query += "DetectionTime >= STR_TO_DATE('" + startday.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') AND ";
            query += "DetectionTime < STR_TO_DATE('" + endday.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') ";
            // Grouping by camera and hour returns at most 24 rows per camera, each holding that
            // hour's count.
            query += "GROUP BY CameraID, HourSlot";
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(query, connection) { CommandTimeout = 300 })
                    {
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    int cameraid = reader.GetInt32("CameraID");
                                    int total = reader.GetInt32("Total");
                                    int hourslot = reader.GetInt32("HourSlot");
                                    // A linear search per result row; the first entry with the
                                    // same camera ID receives the count.
                                    foreach (KeyValuePair<int, HoursInADay> hd in stats)
                                    {
                                        if (hd.Key == cameraid)
                                        {
                                            hd.Value.slots[hourslot] = total;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    DateTime statsdate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                    foreach (KeyValuePair<int, HoursInADay> hd in stats)
                    {
                        bool? exists = DoesCameraStatisticExist(connection, statsdate, hd.Key);
                        if (exists == true)
                        {
                            query = "UPDATE " + statstable + " SET ";
                            int total = 0;
                            for (int i = 0; i < 24; i++)
                            {
                                query += i.ToString("Reads_00") + " = " + hd.Value.slots[i].ToString() + ", ";
                                total += hd.Value.slots[i] > 0 ? hd.Value.slots[i] : 0;
                            }
                            query += "Invalid = 0, ";
                            query += "Total = " + total.ToString() + " WHERE ";
                            query += "ReadDate = STR_TO_DATE('" + statsdate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') AND ";
                            query += "CameraID = " + hd.Key.ToString();
                        }
                        else
                        {
                            query = "INSERT INTO " + statstable + " (ReadDate,CameraID,";
                            query += "Reads_00,Reads_01,Reads_02,Reads_03,Reads_04,Reads_05,Reads_06,Reads_07,Reads_08,Reads_09,Reads_10,Reads_11,Reads_12,";
                            query += "Reads_13,Reads_14,Reads_15,Reads_16,Reads_17,Reads_18,Reads_19,Reads_20,Reads_21,Reads_22,Reads_23,Total, Invalid) VALUES ";
                            query += "(";
                            query += "STR_TO_DATE('" + statsdate.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
                            query += "," + hd.Key.ToString();
                            int total = 0;
                            for (int i = 0; i < 24; i++)
                            {

                                query += "," + hd.Value.slots[i].ToString();
                                total += hd.Value.slots[i] > 0 ? hd.Value.slots[i] : 0;
                            }
                            query += "," + total.ToString() + ",0";
                            query += ")";
                        }

                        using (MySqlCommand cmd = new MySqlCommand(query, connection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating stats for database '" + this.Config.DatabaseName + "':" + e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }

            return;
        }

        /// <summary>
        /// Returns true when the camera has a row for the day, false when it has none, and null for
        /// a null connection or an error, which is logged.
        /// </summary>
        protected bool? DoesCameraStatisticExist(MySqlConnection connection, DateTime date, int CameraID)
        {
            if (connection == null) return null;

            string tablename = "daily_camera_reads";

            try
            {
                string sql = @"SELECT COUNT(*) FROM " + tablename + " " +
                    "WHERE CameraID = ?CameraID AND ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";

                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.Parameters.AddWithValue("CameraID", CameraID);
                    cmd.CommandTimeout = 600;
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            if (reader.Read())
                            {
                                // COUNT(*) always yields one row, so a missing statistics row
                                // shows as 0 and gives false.
                                return reader.GetInt32(0) > 0;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time slot:" + e.Message, e);
                }
            }

            return null;

        }

        /// <summary>
        /// Deletes the rows of every camera for the given day, cut to midnight. For error number
        /// 1146 it runs the structure check and, if that returns true, calls itself again.
        /// </summary>
        protected void DeleteCameraStatistics(DateTime date)
        {
            string tablename = "daily_camera_reads";
            MySqlConnection connection = null;

            try
            {
                String query = "DELETE FROM " + tablename + " WHERE ReadDate = STR_TO_DATE('" + date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s')";
                connection = Connect();
                if (connection != null)
                {
                    DbCommand command = new MySqlCommand(query, connection);
                    command.CommandTimeout = 600;
                    command.ExecuteNonQuery();
                }
            }
            catch (MySqlException e)
            {
                if (e.Number == 1146)
                {
                    // Check database structure
                    if (CheckDatabaseStructure())
                    {
                        DeleteCameraStatistics(date);
                    }
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
                }
            }
            catch (Exception e)
            {
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time slot:" + e.Message, e);
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }

            return;
        }

        /// <summary>
        /// Sets the order of the summary passes. Each value picks the date range in
        /// GetCameraStatistic and the CameraSummaryStatistics field that receives the count.
        /// </summary>
        protected enum CameraStatisticPeriod
        {
            hour = 0,
            day = 1,
            week = 2,
            month = 3,
            all = 4
        }

        /// <summary>
        /// Fetches per-camera counts for one period and copies each into the matching entry of
        /// currentstats. Counts for cameras without an entry are dropped, and entries without
        /// counts keep their earlier value.
        /// </summary>
        protected void GetCameraStatistic(CameraStatisticPeriod period, List<CameraSummaryStatistics> currentstats)
        {
            List <KeyValuePair<int, int>> cameracounts;

            int currentHour = DateTime.Now.Hour;
            switch (period)
            {
                case CameraStatisticPeriod.hour:
                    // Sums today's hour columns for the previous hour and the current hour, so at
                    // 14:xx it reads Reads_13 and Reads_14. Before 01:00 the start is clamped to
                    // Reads_00.
                    cameracounts = GetTotalCameraReads(DateTime.Now, currentHour - 1, currentHour);
                    break;
                case CameraStatisticPeriod.day:
                    cameracounts = GetTotalCameraReads(DateTime.Now.AddDays(-1), DateTime.Now);
                    break;
                case CameraStatisticPeriod.week:
                    cameracounts = GetTotalCameraReads(DateTime.Now.AddDays(-7), DateTime.Now);
                    break;
                case CameraStatisticPeriod.month:
                    cameracounts = GetTotalCameraReads(DateTime.Now.AddDays(-30), DateTime.Now);
                    break;
                // DateTime.MinValue together with DateTime.MaxValue removes the date filter, so
                // Total is summed over every stored day.
                case CameraStatisticPeriod.all:
                default:
                    cameracounts = GetTotalCameraReads(DateTime.MinValue, DateTime.MaxValue);
                    break;
            }

            foreach (KeyValuePair<int, int> record in cameracounts)
            {
                int cameraid = record.Key;
                int count = record.Value;
                foreach (CameraSummaryStatistics css in currentstats)
                {
                    if (css.CameraID == cameraid)
                    {
                        switch (period)
                        {
                            case CameraStatisticPeriod.hour:
                                css.DetectionsForLastHour = count;
                                break;
                            case CameraStatisticPeriod.day:
                                css.DetectionsForLast24Hours = count;
                                break;
                            case CameraStatisticPeriod.week:
                                css.DetectionsForLast7Days = count;
                                break;
                            case CameraStatisticPeriod.month:
                                css.DetectionsForLastMonth = count;
                                break;
                            case CameraStatisticPeriod.all:
                                css.DetectionsInDatabase = count;
                                break;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the distinct camera IDs found anywhere in detection, scanning the whole table
        /// with a 240-second timeout. On error the list gathered so far is returned after logging.
        /// </summary>
        protected List<int> GetCameraList()
        {
            List<int> cameraids = new List<int>();

            String sql = "select distinct detection.cameraid as cameraid from detection";

            MySqlConnection connection = Connect();
            try
            {
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                    {
                        cmd.CommandTimeout = 240;
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int cameraid = GetInt32(reader, "cameraid");

                                cameraids.Add(cameraid);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera list." + e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            return cameraids;
        }

        /// <summary>
        /// Runs UpdateCameraStatistics only if the shared slot is free, and returns whether it ran.
        /// A caller that gets false has had no work done and can try again later. The slot is taken
        /// and given back under the lock, while the update itself runs outside it, so other callers
        /// return at once.
        /// </summary>
        public override bool LowPriorityUpdateCameraStatistics(DateTime date, bool deletefirst = false)
        {
            bool success = false;
            lock (UpdateSlotsLockObject)
            {
                if (AvailableUpdateStatsSlots > 0)
                {
                    AvailableUpdateStatsSlots--;
                    success = true;
                }
            }

            if (success)
            {
                // We got an update stats slot, so do ot
                UpdateCameraStatistics(date, deletefirst);
                lock (UpdateSlotsLockObject)
                {
                    AvailableUpdateStatsSlots++;
                }
            }

            return success;
        }

        /// <summary>
        /// Looks for a read by DetectionID, the ID supplied with the read, not the auto-increment
        /// ID column. Returns false on error as well as when no row is found.
        /// </summary>
        public override bool DoesDetectionExist(long DetectionID)
        {
            bool success = false;
            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                String query = "SELECT ID, DetectionID FROM detection WHERE DetectionID = ?id";
                {
                    if (connection != null)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(query, connection))
                        {
                            cmd.CommandTimeout = 240;
                            cmd.Parameters.AddWithValue("id", DetectionID);
                            using (MySqlDataReader reader = cmd.ExecuteReader())
                            {
                                // HasRows answers without reading any row.
                                if(reader.HasRows)
                                {
                                    success = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for camera statistics for a time period:" + e.Message, e);
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }

            return success;
        }

        /// <summary>
        /// Queues the camera and the day of date, cut to midnight, so
        /// ProcessCameraStatsInvalidationList can flag that statistics row. Reads at 09:15 and
        /// 17:40 on the same day for camera 3 give one entry, because the second finds the first
        /// already queued.
        /// </summary>
        protected void InvalidStatistics(int cameraid, DateTime date)
        {
            DateTime dstart = new DateTime(date.Year, date.Month, date.Day);
            CameraStatsInvalidationClass invalidate = new CameraStatsInvalidationClass(cameraid, dstart);
            if(!CameraStatRecordsToBeInvalidated.Exists((CameraStatsInvalidationClass a) => { return (a.CameraID == invalidate.CameraID) && (a.Date == invalidate.Date); }))
            {
                lock(CameraStatRecordsToBeInvalidatedLockObject)
                {
                    CameraStatRecordsToBeInvalidated.Add(invalidate);
                }
            }
        }

        /// <summary>
        /// Detaches the queued camera/day pairs and sets Invalid = 1 on each matching
        /// daily_camera_reads row. Pairs with no row change nothing, and the next recount inserts
        /// that row anyway. The list is detached before any update runs, so pairs not reached after
        /// an exception are not queued again.
        /// </summary>
        public override void ProcessCameraStatsInvalidationList()
        {
            MySqlConnection connection = null;
            try
            {
                connection = Connect();
                if (connection != null)
                {
                    List<CameraStatsInvalidationClass> invalidatelist;
                    // Swapping in a new list under the lock lets StoreVehicleDetection keep
                    // queuing while the detached list is processed without holding the lock.
                    lock (CameraStatRecordsToBeInvalidatedLockObject)
                    {
                        invalidatelist = CameraStatRecordsToBeInvalidated;
                        CameraStatRecordsToBeInvalidated = new List<CameraStatsInvalidationClass>();
                    }

                    foreach (CameraStatsInvalidationClass invalidate in invalidatelist)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(@"UPDATE daily_camera_reads SET " +
                            "Invalid = 1 WHERE " +
                            "ReadDate = STR_TO_DATE('" + invalidate.Date.ToString("yyyy-MM-dd 00:00:00") + "', '%Y-%m-%d %H:%i:%s') AND " +
                            "CameraID = " + invalidate.CameraID.ToString(), connection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error invaliding stats: " + e.Message, e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }

            return;
        }
    }
}
