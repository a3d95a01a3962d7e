/*
 * Brings a MySQL schema into the shape the rest of the program expects, and offers a few
 * maintenance actions on it. CheckDatabase is the main entry point. It copies the connection
 * settings from a DataServerConfig into the protected fields and connects through Connect with
 * retries. It then walks the Tables, AdditionalFields and Indexes arrays in that order: it creates
 * missing tables, adds, redefines or drops columns, and starts one background thread per missing
 * index. Every helper takes an open MySqlConnection and does nothing when given null. Connect,
 * CreateDatabase and the index threads all read the shared Server, Username, Password and Database
 * fields, so those must be set before any of them runs. GetSystemConfig and SetSystemConfig read
 * and upsert rows of systemconfig, and EnableDiskImageStorage drives a progress form that empties
 * lprframe and adds its ImageFile column.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using LPRCommon.UI;
using LPRCommon.UI.Database;
using System.Threading;

namespace LPRCommon.Database
{
    /// <summary>
    /// Keeps only connection settings between calls, never an open connection, so every connection
    /// a member opens belongs to whoever receives it. An instance must be configured through
    /// CheckDatabase or EnableDiskImageStorage before Connect or the other helpers can reach a
    /// server.
    /// </summary>
    public class MySQLDetectionDatabaseUpdate
    {
        /// <summary>
        /// Server, Username, Password and Database are filled from a DataServerConfig by
        /// CheckDatabase, EnableDiskImageStorage and frm_ProcessingFunction. Connect and
        /// CreateDatabase read them, and the existence queries use Database as the schema they
        /// search.
        /// </summary>
        protected string Server;
        protected string Username;
        protected string Password;
        protected string Database;
        /// <summary>
        /// Assigned only by CreateDatabase, and only for MySQL error numbers 0 and 1045. Any other
        /// failure leaves the earlier value, which starts as null.
        /// </summary>
        protected string ErrorMessage;

        public string LastError
        {
            get { return ErrorMessage; }
        }

        /// <summary>
        /// A database administrator account for a server without a user interface: when set and the
        /// database cannot be opened, CheckDatabase creates it with these credentials instead of
        /// asking for them.
        /// </summary>
        public string AdministratorUsername { get; set; }
        public string AdministratorPassword { get; set; }

        /// <summary>
        /// Describes one index that CheckDatabase ensures. Existence is checked by Name within
        /// Table, so the same Name may appear on different tables. The order of Fields is the
        /// column order of a composite index.
        /// </summary>
        protected class DBIndex
        {
            public string Name;
            public string Table;
            public string[] Fields;
        }

        /// <summary>
        /// Describes one column change. With neither flag set, the column is only added when it is
        /// missing. ChangeField also redefines an existing column whose type differs. DeleteField
        /// drops the column if it is present and never creates it.
        /// </summary>
        protected class DBField
        {
            public String Name;
            public String Table;
            public String Type;
            public String DefaultValue;
            
            /// <summary>
            /// NotNull and DefaultValue are appended after Type by CreateField. The entries in
            /// AdditionalFields leave them at their defaults and write such modifiers inside Type
            /// instead.
            /// </summary>
            public bool NotNull;
            public bool ChangeField;
            public bool DeleteField;
            /// <summary>
            /// Makes CreateField empty the whole table before it adds the column, so every existing
            /// row is lost.
            /// </summary>
            public bool TruncateTable;
            /// <summary>
            /// Invoked by CreateField right after its ALTER TABLE succeeds, on the same connection,
            /// to fill the new column in rows that already existed.
            /// </summary>
            public delegate void DBFieldCreateCallBack(DBField field, MySqlConnection connection);
            public DBFieldCreateCallBack CreateCallback;

            /// <summary>
            /// Every flag starts false and the callback null, so a new DBField is add-only until an
            /// initializer sets its flags.
            /// </summary>
            public DBField()
            {
                Name = null;
                Table = null;
                Type = null;
                DefaultValue = null;
                NotNull = false;
                CreateCallback = null;
                ChangeField = false;
                DeleteField = false;
                TruncateTable = false;
            }
        }

        /// <summary>
        /// CreateSQL runs as a single command, and only when no table named Name exists in the
        /// schema. It may hold more than one statement, as the contact entry does with its leading
        /// DROP TABLE IF EXISTS.
        /// </summary>
        protected class DBTable
        {
            public String Name;
            public String CreateSQL;
        }

        /// <summary>
        /// Indexes that CheckDatabase adds when missing. Several already appear in the CREATE TABLE
        /// scripts below, so on a fresh database only those the scripts lack are built. Each
        /// missing one gets its own thread; for example, Listname_GUID becomes ALTER TABLE
        /// `vehicleofinterest` ADD INDEX `Listname_GUID` (`Listname` ASC,`GUID` ASC);.
        /// </summary>
        protected DBIndex[] Indexes = new DBIndex[]{
                 new DBIndex(){Name = "GUID",Table = "vehicleofinterest",Fields = new string[]{"GUID"}},
                 new DBIndex(){Name = "ListName",Table = "vehicleofinterest",Fields = new string[]{"ListName"}},
                 new DBIndex(){Name = "Listname_GUID",Table = "vehicleofinterest",Fields = new string[]{"Listname","GUID"}},
                 new DBIndex(){Name = "VOI_Make_Index",Table = "vehicleofinterest",Fields = new string[]{"Make"}},
                 new DBIndex(){Name = "VOI_Model_Index",Table = "vehicleofinterest",Fields = new string[]{"Model"}},
                 new DBIndex(){Name = "VOI_Color_Index",Table = "vehicleofinterest",Fields = new string[]{"Colour"}},
                 new DBIndex(){Name = "VOI_VehicleType_Index",Table = "vehicleofinterest",Fields = new string[]{"vehicletype"}},
                 new DBIndex(){Name = "VOI_CrimeType_Index",Table = "vehicleofinterest",Fields = new string[]{"CrimeType"}},
                 new DBIndex(){Name = "VOI_StatusCode_Index",Table = "vehicleofinterest",Fields = new string[]{"StatusCode"}},
                   
                 new DBIndex(){Name = "GUID",Table = "vehicleofinterest_archive",Fields = new string[]{"GUID"}},
                 new DBIndex(){Name = "ListName",Table = "vehicleofinterest_archive",Fields = new string[]{"ListName"}},
                 new DBIndex(){Name = "Listname_GUID",Table = "vehicleofinterest_archive",Fields = new string[]{"Listname","GUID"}},

                 new DBIndex(){Name = "CameraIndex",Table = "lprentry",Fields = new string[]{"CameraName"}},
                 new DBIndex(){Name = "ServerNameIndex",Table = "lprentry",Fields = new string[]{"LPRServerName"}},
                 new DBIndex(){Name = "LPREntryDetectionTimeIndex",Table = "lprentry",Fields = new string[]{"DetectionTime"}},
                 new DBIndex(){Name = "NumberPlateINDEX",Table = "lprentry",Fields = new string[]{"NumberPlate"}},

                 new DBIndex(){Name = "DateIndex",Table = "lprframe",Fields = new string[]{"Date"}},

                 new DBIndex(){Name = "LPREntryIndex",Table = "voi_detection",Fields = new string[]{"LPREntryID"}},
        };

        /// <summary>
        /// Column changes that CheckDatabase applies in array order, after all tables exist. Tables
        /// just created from Tables already hold most of these columns, so for them only
        /// ChangeField entries with a differing type, and DeleteField entries for columns still
        /// present, do anything. The create callbacks run only when a column is added to an older
        /// table. They are static methods because an instance field initializer cannot refer to
        /// instance members.
        /// </summary>
        protected DBField[] AdditionalFields = new DBField[]{
                new DBField(){Table="vehicleofinterest",Name="Levels",Type="varchar(50)",CreateCallback=VOILevelCreate},
                new DBField(){Table="vehicleofinterest_archive",Name="Levels",Type="varchar(50)",CreateCallback=VOILevelCreate},

                new DBField(){Table="voi_detection",Name="VehicleOfInterestGUID",Type="VARCHAR(45) NOT NULL",CreateCallback=VOIDetectionUpdateGUID},
                new DBField(){Table="voi_detection",Name="Levels",Type="VARCHAR(50) NOT NULL",CreateCallback=VOIDetectionUpdateLevels},
                
                new DBField(){Table="vehicleofinterest",Name="ResidentFirstname",Type="varchar(50)"},
                new DBField(){Table="vehicleofinterest",Name="ResidentSurname",Type="varchar(50)"},
                new DBField(){Table="vehicleofinterest",Name="ResidentAddress",Type="varchar(150)"},
                new DBField(){Table="vehicleofinterest",Name="ResidentTelephone",Type="varchar(20)"},
                new DBField(){Table="vehicleofinterest",Name="ResidentCellphone",Type="varchar(20)"},

                new DBField(){Table="vehicleofinterest_archive",Name="ResidentFirstname",Type="varchar(50)"},
                new DBField(){Table="vehicleofinterest_archive",Name="ResidentSurname",Type="varchar(50)"},
                new DBField(){Table="vehicleofinterest_archive",Name="ResidentAddress",Type="varchar(150)"},
                new DBField(){Table="vehicleofinterest_archive",Name="ResidentTelephone",Type="varchar(20)"},
                new DBField(){Table="vehicleofinterest_archive",Name="ResidentCellphone",Type="varchar(20)"},

                new DBField(){Table="vehicleofinterest",Name="NumberPlate",Type="varchar(50) NOT NULL",ChangeField=true},
                new DBField(){Table="vehicleofinterest_archive",Name="NumberPlate",Type="varchar(50) NOT NULL",ChangeField=true},

                new DBField(){Table="users",Name="PhoneNumber",Type="varchar(20)",ChangeField=true},
                new DBField(){Table="users",Name="SeldelorRegistered",Type="bit DEFAULT 0",ChangeField=true},

                new DBField(){Table="lprentry",Name="DetectionReceivedTime",Type="DATETIME"},
                
                new DBField(){Table="users",Name="Password",Type="VARCHAR(100)",ChangeField=true},
                
                new DBField(){Table="users",Name="Pin",Type="varchar(100) DEFAULT null",ChangeField=true},

                new DBField(){Table="voi_detection",Name="DetectionDetails",Type="varchar(1024) DEFAULT null",ChangeField=true},
                new DBField(){Table="voi_detection",Name="CameraName",DeleteField = true},
                new DBField(){Table="voi_detection",Name="LPRServer",DeleteField = true},
                new DBField(){Table="voi_detection",Name="DetectionDetails",Type="varchar(1024) DEFAULT null",ChangeField=true},
                
                new DBField(){Table="lprentry",Name="UploadServerCount",Type="int(11) DEFAULT 0"},
                new DBField(){Table="lprentry",Name="UploadServerIDs",Type="varchar(100) DEFAULT null"},

                new DBField(){Table="lprentry",Name="CameraName",Type="varchar(60)",ChangeField=true},
                new DBField(){Table="lprentry",Name="LPRServerName",Type="varchar(60)",ChangeField=true},

                new DBField(){Table="lprentry",Name="VehicleRecognitionImageID",Type="varchar(200) DEFAULT null"},
                new DBField(){Table="lprentry",Name="VehicleRecognitionSuccessful",Type="bit DEFAULT 0"},
                new DBField(){Table="lprentry",Name="VehicleRecognitionFailed",Type="bit DEFAULT 0"},
                new DBField(){Table="lprentry",Name="ImageMissing",Type="bit DEFAULT 0"},

                new DBField(){Table="lprentry_metadata",Name="LPREntryID",Type="int(11) NOT NULL"},
                new DBField(){Table="lprentry_metadata",Name="CreatedTime",Type="DATETIME"},
                new DBField(){Table="lprentry_metadata",Name="Status",Type="varchar(60)"},

                new DBField(){Table="voi_detection",Name="VOIDetectionGUID",Type="varchar(40)"},

                new DBField(){Table="vehicleofinterest",Name="JSONData",Type="LONGTEXT"},
                new DBField(){Table="vehicleofinterest_archive",Name="JSONData",Type="LONGTEXT"},

                };

        /// <summary>
        /// Backfills voi_detection.VehicleOfInterestGUID after CreateField adds it. It reads each
        /// distinct vehicle ID that has a non-null GUID, joined from voi_detection, and writes that
        /// GUID into every detection row carrying that ID. All rows are read first and the UPDATE
        /// strings are kept in a list, because MySql.Data allows only one open data reader per
        /// connection, so the updates must wait until the reader is closed. Errors are logged as
        /// critical and not rethrown, so CreateField still reports the column as created.
        /// </summary>
        protected static void VOIDetectionUpdateGUID(DBField field, MySqlConnection connection)
        {
            try
            {
                List<string> queries = new List<string>();

                string query = "SELECT DISTINCT VehicleOfInterest.ID,GUID FROM voi_detection LEFT JOIN VehicleOfInterest ON voi_detection.VehicleOfInterestID=VehicleOfInterest.ID where GUID is not null;";
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(query, connection))
                    {
                        using (MySqlDataReader dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                int ID = dataReader.GetInt32(0);
                                string GUID = dataReader.GetString(1);
                                // The GUID is read from the database and escaped with
                                // MySqlHelper.EscapeString before it goes inside the quoted
                                // literal. ID is an int and is appended as it is.
                                string updateQuery = "UPDATE " + field.Table + " SET " + field.Name + " = '" + MySqlHelper.EscapeString(GUID) + "' WHERE VehicleOfInterestID = " + ID;
                                queries.Add(updateQuery);
                            }
                        }
                    }

                    foreach (string sql in queries)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(query, connection))
                        {
                            MySqlCommand cmdDb = new MySqlCommand(sql, connection);
                            cmdDb.Prepare();
                            cmdDb.ExecuteNonQuery();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", ex);
            }
        }

        /// <summary>
        /// Fills the new Levels column from the older integer Level column of the same table. Each
        /// row gets a 50-character string of '0' with a single '1' at the position given by Level,
        /// except that Level 10 sets position 49. Rows are read first and updated only after the
        /// reader closes, for the same one-reader-per-connection reason as in
        /// VOIDetectionUpdateGUID.
        /// </summary>
        protected static void VOILevelCreate(DBField field, MySqlConnection connection)
        {
            Console.WriteLine(field.Table);

            //Create all the bits as 0
            string level = "";
            // Builds 50 characters, the same length as the varchar(50) that AdditionalFields gives
            // Levels.
            for (int i = 0; i < 50; i++) level += "0";

            try
            {
                List<string> queries = new List<string>();
                String query = "SELECT ID,Level FROM " + field.Table;
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(query, connection))
                    {
                        using (MySqlDataReader dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                int ID = dataReader.GetInt32(0);
                                int vioLevel = dataReader.GetInt32(1);

                                // Example: Level 3 gives three '0', then '1', then 46 '0'; Level
                                // 10 gives 49 '0' and a final '1'. Any other Level below 0 or
                                // above 49 makes the indexer throw. The catch logs it, and none of
                                // the collected updates run, because they execute only after the
                                // read loop.
                                if (vioLevel == 10) vioLevel = 49;
                                StringBuilder sb = new StringBuilder(level);
                                sb[vioLevel] = '1';
                                string updateQuery = "UPDATE " + field.Table + " SET " + field.Name + " = '" + sb.ToString() + "' WHERE ID = " + ID;
                                queries.Add(updateQuery);
                            }
                        }
                    }

                    foreach (string sql in queries)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(query, connection))
                        {
                            MySqlCommand cmdDb = new MySqlCommand(sql, connection);
                            cmdDb.Prepare();
                            cmdDb.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", ex);
            }
        }

        /// <summary>
        /// Replaces NULL with an empty string in the newly added voi_detection.Levels column, so
        /// that older rows hold a value matching its NOT NULL definition. Errors are logged and not
        /// rethrown.
        /// </summary>
        protected static void VOIDetectionUpdateLevels(DBField field, MySqlConnection connection)
        {
            try
            {
                string query = "UPDATE " + field.Table + " SET " + field.Name + " = '' WHERE " + field.Name + "  IS NULL ";
                if (connection != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(query, connection))
                    {
                        cmd.Prepare();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", ex);
            }
        }

        /// <summary>
        /// Rows that InsertDefaultValues writes into users, only after CreateDatabase has built a
        /// new schema. CheckDatabase never inserts them, so an existing database gets no default
        /// users. Each Permissions value is a string of flag characters, used exactly as written.
        /// </summary>
        protected String[] TableValuesSQL = new string[]{

            @"INSERT INTO `users`(`Username`,`Password`,`Fullname`,`Deleted`,`Active`,`Email`,`Permissions`) 
            VALUES ('admin','admin_password','Default Administrator',0,1,'','1111111111111111111111111111111111111111101111111111111111');",
        
            @"INSERT INTO `users`(`Username`,`Password`,`Fullname`,`Deleted`,`Active`,`Email`,`Permissions`) 
            VALUES ('lprserver','lprserver_password','Default LPR Server User',0,1,'','0000000000000001000000000000000000000');"
        };

        /// <summary>
        /// Tables that CheckDatabase creates when missing, in this order. A script runs only when
        /// its table name is absent from INFORMATION_SCHEMA, so editing a script here never alters
        /// an existing table; that is the job of AdditionalFields. On a first run,
        /// daily_camera_reads is dropped by FirstRunAfterUpdateChanges and rebuilt from its script
        /// here within the same CheckDatabase call.
        /// </summary>
        protected DBTable[] Tables = new DBTable[]{
        
            new DBTable() {Name = "contact",CreateSQL = @"                
                        DROP TABLE IF EXISTS `contact`;
                        CREATE TABLE `contact` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `FirstName` varchar(45) DEFAULT NULL,
                          `Surname` varchar(45) DEFAULT NULL,
                          `CellPhone` varchar(45) DEFAULT NULL,
                          `Email` varchar(45) DEFAULT NULL,
                          `GUID` varchar(45) NOT NULL,
                          PRIMARY KEY (`ID`),
                          UNIQUE KEY `GUID_UNIQUE` (`GUID`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;"},

            new DBTable() {Name = "contactgroup",CreateSQL = @"                
                        CREATE TABLE `contactgroup` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `Name` varchar(45) NOT NULL,
                          `GUID` varchar(45) NOT NULL,
                          PRIMARY KEY (`ID`),
                          UNIQUE KEY `GUID_UNIQUE` (`GUID`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;
                    "},

            new DBTable() {Name = "contactgroupmembership",CreateSQL = @"                
                        CREATE TABLE `contactgroupmembership` (
                          `GroupID` int(11) NOT NULL,
                          `ContactID` int(11) NOT NULL
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;
                    "},

            new DBTable() {Name = "lprentry",CreateSQL = @"                
                        CREATE TABLE `lprentry` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `NumberPlate` varchar(20) NOT NULL,
                          `CameraName` varchar(60) NOT NULL,
                          `LPRServerName` varchar(60) NOT NULL,
                          `LPRServerType` varchar(20) NOT NULL,
                          `DetectionTime` datetime NOT NULL,
                          `Location` point DEFAULT NULL,
                          `XMLExtra` longblob,
                          `FrameID` int(11) DEFAULT NULL,
                          `NextFrameID` int(11) DEFAULT NULL,
                          `PreviousFrameID` int(11) DEFAULT NULL,
                          PRIMARY KEY (`ID`),
                          KEY `CameraIndex` (`CameraName`),
                          KEY `ServerNameIndex` (`LPRServerName`),
                          KEY `LPREntryDetectionTimeIndex` (`DetectionTime`) USING BTREE,
                          KEY `NumberPlateINDEX` (`NumberPlate`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;
                    "},

            new DBTable() {Name = "lprentry_metadata",CreateSQL = @"                
                            CREATE TABLE `lprentry_metadata` (
	                      `ID` int(11) NOT NULL AUTO_INCREMENT,
	                      `NumberPlate` varchar(20) NULL,
	                      `Class` varchar(60) NULL,
	                      `Make` varchar(60) NULL,
	                      `Color` varchar(20) NULL,
	                      `Confidence` float NOT NULL,
	                      PRIMARY KEY (`ID`)
	                    ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;
                    "},

            new DBTable() {Name = "lprframe",CreateSQL = @"                
                        CREATE TABLE `lprframe` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `Image` longblob,
                          `Date` datetime NOT NULL,
                          `FrameType` int(11) NOT NULL DEFAULT '0',
                          `DetectionBox` polygon DEFAULT NULL,
                          `PlatePolygon` polygon DEFAULT NULL,
                          `DetectionAreaPolygon` polygon DEFAULT NULL,
                          `FrameHeight` mediumint(9) NOT NULL,
                          `FrameWidth` mediumint(9) NOT NULL,
                          `ImageFile` varchar(300),
                          PRIMARY KEY (`ID`),
                          KEY `DateIndex` (`Date`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;
                    "},

            new DBTable() {Name = "systemconfig",CreateSQL = @"                
                        CREATE TABLE `systemconfig` (
                          `Parameter` varchar(45) NOT NULL,
                          `Value` varchar(45) DEFAULT NULL,
                          PRIMARY KEY (`Parameter`)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;
                    "},

            new DBTable() {Name = "users",CreateSQL = @"                
                        CREATE TABLE `users` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `Username` varchar(45) NOT NULL,
                          `Password` varchar(45) NOT NULL,
                          `Fullname` varchar(45) NOT NULL,
                          `Deleted` bit(1) NOT NULL DEFAULT b'0',
                          `Active` bit(1) NOT NULL DEFAULT b'1',
                          `Email` varchar(45) DEFAULT NULL,
                          `Permissions` varchar(80) NOT NULL,
                          PRIMARY KEY (`ID`,`Username`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COMMENT='		';
                    "},
            
            new DBTable() {Name = "vehicleofinterest",CreateSQL = @"                
                        CREATE TABLE `vehicleofinterest` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `NumberPlate` varchar(15) NOT NULL,
                          `Make` varchar(45) DEFAULT NULL,
                          `Model` varchar(45) DEFAULT NULL,
                          `Colour` varchar(45) DEFAULT NULL,
                          `VehicleFeatures` text,
                          `Level` int(11) NOT NULL,
                          `SiteName` varchar(45) DEFAULT NULL,
                          `SMSAlert` varchar(200) DEFAULT NULL,
                          `StatusCode` varchar(45) DEFAULT NULL,
                          `DateOfOffence` varchar(45) DEFAULT NULL,
                          `CaseNo` varchar(250) DEFAULT NULL,
                          `CapturedBy` varchar(75) DEFAULT NULL,
                          `ReportedBy` varchar(75) DEFAULT NULL,
                          `Datasource` varchar(75) DEFAULT NULL,
                          `Notes` longtext,
                          `ShortEmailAlerts` varchar(500) DEFAULT NULL,
                          `LongEmailAlerts` varchar(500) DEFAULT NULL,
                          `Deleted` bit(1) NOT NULL DEFAULT b'0',
                          `ListName` varchar(45) NOT NULL DEFAULT 'LocalList',
                          `GUID` varchar(45) NOT NULL,
                          `VehicleType` varchar(45) DEFAULT NULL,
                          `PlateStatus` varchar(45) DEFAULT NULL,
                          `CrimeType` varchar(150) DEFAULT NULL,
                          `DateCaptured` datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
                          `Version` int(11) NOT NULL DEFAULT '0',
                          `IOContact` varchar(75) DEFAULT NULL,
                          `Levels` varchar(50),
                          `ResidentFirstname` varchar(50),
                          `ResidentSurname` varchar(50),
                          `ResidentAddress` varchar(150),
                          `ResidentTelephone` varchar(20),
                          `ResidentCellphone` varchar(20),
                          PRIMARY KEY (`ID`),
                          KEY `GUID` (`GUID`),
                          KEY `Listname` (`ListName`),
                          KEY `Listname_GUID` (`ListName`,`GUID`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;
                    "},

             new DBTable() {Name = "vehicleofinterest_archive",CreateSQL = @"                
                        CREATE TABLE `vehicleofinterest_archive` (
                          `ID` int(11) NOT NULL,
                          `NumberPlate` varchar(15) NOT NULL,
                          `Make` varchar(45) DEFAULT NULL,
                          `Model` varchar(45) DEFAULT NULL,
                          `Colour` varchar(45) DEFAULT NULL,
                          `VehicleFeatures` text,
                          `Level` int(11) NOT NULL,
                          `SiteName` varchar(45) DEFAULT NULL,
                          `SMSAlert` varchar(200) DEFAULT NULL,
                          `StatusCode` varchar(45) DEFAULT NULL,
                          `DateOfOffence` varchar(45) DEFAULT NULL,
                          `CaseNo` varchar(250) DEFAULT NULL,
                          `CapturedBy` varchar(75) DEFAULT NULL,
                          `ReportedBy` varchar(75) DEFAULT NULL,
                          `Datasource` varchar(75) DEFAULT NULL,
                          `Notes` longtext,
                          `ShortEmailAlerts` varchar(500) DEFAULT NULL,
                          `LongEmailAlerts` varchar(500) DEFAULT NULL,
                          `Deleted` bit(1) NOT NULL DEFAULT b'0',
                          `ListName` varchar(45) NOT NULL DEFAULT 'LocalList',
                          `GUID` varchar(45) NOT NULL,
                          `VehicleType` varchar(45) DEFAULT NULL,
                          `PlateStatus` varchar(45) DEFAULT NULL,
                          `CrimeType` varchar(150) DEFAULT NULL,
                          `DateCaptured` datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
                          `Version` int(11) NOT NULL DEFAULT '0',
                          `IOContact` varchar(75) DEFAULT NULL,
                          `Levels` varchar(50),
                          `ResidentFirstname` varchar(50),
                          `ResidentSurname` varchar(50),
                          `ResidentAddress` varchar(150),
                          `ResidentTelephone` varchar(20),
                          `ResidentCellphone` varchar(20),
                          KEY `GUID` (`GUID`),
                          KEY `Listname` (`ListName`),
                          KEY `Listname_GUID` (`ListName`,`GUID`)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;
                    "},

            new DBTable() {Name = "voi_detection",CreateSQL = @"                
                        CREATE TABLE `voi_detection` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `LPREntryID` int(11) NOT NULL,
                          `VehicleOfInterestID` int(11) NOT NULL,
                          `VerifiedByID` int(11) DEFAULT NULL,
                          `VerificationTime` timestamp NULL DEFAULT NULL,
                          `VerificationStatus` char(15) NOT NULL DEFAULT 'unconfirmed' COMMENT 'This can be ''unconfirmed'', ''positive'',''negative'', ''auto''',
                          `VehicleOfInterestGUID` VARCHAR(45) NOT NULL,
                          `Levels` VARCHAR(50) NOT NULL,
                          `JSONType` char(65) DEFAULT NULL,
                          `JSONData` longtext DEFAULT NULL,
                          PRIMARY KEY (`ID`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;
                    "},

            new DBTable() {Name = "voi_annotation",CreateSQL = @"                
                        CREATE  TABLE `voi_annotation` (
                        `GUID` VARCHAR(45) NOT NULL ,
                        `Comments` LONGTEXT NULL ,
                        `ReplacementLevels` CHAR(50) NULL ,
                        `ExcludeFromNotifications` INT(10) NOT NULL DEFAULT 0,
                        PRIMARY KEY (`GUID`) 
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;
                    "},

             new DBTable() {Name = "ignore_vehicles",CreateSQL = @"                
                        CREATE  TABLE `ignore_vehicles` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `NumberPlate` varchar(20) NOT NULL,
                          `UserID` int(11) NOT NULL,
                          `Reason` varchar(512) NOT NULL,
                          `UpdateTime` DATETIME NOT NULL,
                          `OriginalSourceJSON` varchar(4096),
                          `Deleted` bit default 0,
                        PRIMARY KEY (`ID`), 
                        KEY `NumberplateIdx` (`NumberPlate`)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;
                    "},

             new DBTable() {Name = "daily_camera_reads",CreateSQL = @"                
                        CREATE  TABLE `daily_camera_reads` (
                          `CameraName` varchar(60) NOT NULL,
                          `ReadDate` DATETIME NOT NULL,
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
                        PRIMARY KEY (`CameraName`,`ReadDate`), 
                        KEY `ReadDateIdx` (`ReadDate`),
                        KEY `CameraNameIdx` (`CameraName`)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;
                    "}
        };

        /// <summary>
        /// Leaves every connection field null. CheckDatabase or EnableDiskImageStorage must supply
        /// a config before Connect can reach a server.
        /// </summary>
        public MySQLDetectionDatabaseUpdate()
        {
        }

        /// <summary>
        /// Opens a connection to the configured schema and returns it open, or returns null once it
        /// gives up; the caller owns the connection. Only MySQL error number 1042 is retried.
        /// Numbers 0 and 1045, any other MySQL number and any non-MySQL exception are logged and
        /// end the loop at once.
        /// </summary>
        public MySqlConnection Connect()
        {
            string connstr = "SERVER=" + Server + ";DATABASE=" + Database + ";UID=" + Username + ";PASSWORD=" + Password + ";";

            bool failed = false;
            int retryCount = 0;
            // With 30 retries and a 5000 ms sleep before each, a server that keeps returning 1042
            // is tried 31 times over at least 150 seconds, logged as attempts 0/30 through 30/30,
            // before null is returned.
            int maxRetries = 30;

            do
            {
                // Reset on each pass, so only a fresh 1042 with retries left sends the loop round
                // again.
                failed = false;
                try
                {
                    MySqlConnection conn = new MySqlConnection(connstr);
                    conn.Open();
                    return conn;
                }
                catch (MySqlException ex)
                {
                    switch (ex.Number)
                    {
                        // Number 0 is treated as a server or credential problem and is not
                        // retried; CreateDatabase maps it to the same message.
                        case 0:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination.");
                            break;
                        case 1042:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database server, attempt " + retryCount.ToString() + "/" + maxRetries.ToString() + ".");

                            //Retry up to maxRetries times, waiting 5 seconds between attempts, as the server might be in the process of rebooting.
                            if (retryCount < maxRetries)
                            {
                                retryCount++;
                                failed = true;
                                Thread.Sleep(5000);
                            }
                            break;
                        case 1045:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Invalid username/password, please try again");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database.", ex);
                }
            } while (failed == true);

            // Reached only when no attempt returned a connection.
            return null;
        }

        /// <summary>
        /// Looks up one systemconfig value with a bound parameter. Parameter is the table's primary
        /// key, so at most one row comes back. Returns null when the connection is null or no row
        /// matches.
        /// </summary>
        public String GetSystemConfig(String field, MySqlConnection connection)
        {
            String value = null;

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT Value FROM SystemConfig WHERE Parameter=@parameter;", connection))
                {
                    cmd.Parameters.AddWithValue("@parameter", field);
                    using (MySqlDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            value = dataReader.GetFieldValue<string>(0);
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Upserts a systemconfig row. It inserts when GetSystemConfig finds no value and updates
        /// otherwise, always with bound parameters. It does nothing when the connection is null,
        /// and the returned string is always empty.
        /// </summary>
        public string SetSystemConfig(String field, String value, MySqlConnection connection)
        {
            String retValue = "";

            if (connection != null)
            {
                if (GetSystemConfig(field, connection) == null)
                {
                    MySqlCommand cmd = new MySqlCommand("INSERT INTO `systemconfig` (`Parameter`,`Value`) VALUES (@parameter,@value);", connection);
                    cmd.Parameters.AddWithValue("@parameter", field);
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    MySqlCommand cmd = new MySqlCommand("UPDATE `systemconfig` SET `Value` = @value WHERE `Parameter`=@parameter;", connection);
                    cmd.Parameters.AddWithValue("@parameter", field);
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.ExecuteNonQuery();
                }
            }

            return retValue;
        }

        /// <summary>
        /// Adds the index with ALTER TABLE, every listed column ascending. Returns true once the
        /// statement has run, or false when the connection is null. Exceptions from ExecuteNonQuery
        /// reach the caller; in CheckDatabase that is the catch inside the index thread.
        /// </summary>
        protected Boolean CreateIndex(DBIndex index, MySqlConnection connection)
        {
            Boolean created = false;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Index '" + index.Name + "' on table '" + index.Table + "' does not exist creating...");

            if (connection != null)
            {
                String sql = "ALTER TABLE `" + index.Table + "` ADD INDEX `" + index.Name + "` (";
                Boolean first = true;
                foreach (String s in index.Fields)
                {
                    // The first flag places a comma only between names: Fields
                    // {"TimeSlot","CameraName"} gives (`TimeSlot` ASC,`CameraName` ASC).
                    if (!first) sql += ",";
                    sql += "`" + s + "` ASC";
                    first = false;
                }
                sql += ");";

                MySqlCommand cmd = new MySqlCommand(sql, connection);
                // 3600 seconds lets a build on a large table run for up to an hour before
                // MySql.Data times the command out.
                cmd.CommandTimeout = 3600;
                cmd.ExecuteNonQuery();
                created = true;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Index '" + index.Name + "' on table '" + index.Table + "' has been created.");
            return created;
        }

        /// <summary>
        /// STATISTICS holds one row per column of an index, so a two-column index returns two rows;
        /// any row at all sets exists. TABLE_CATALOG is always 'def' in MySQL, so the real filter
        /// is schema, table and index name. Returns false for a null connection, which makes
        /// CheckDatabase try to create the index.
        /// </summary>
        protected Boolean DoesIndexExist(DBIndex index, MySqlConnection connection)
        {
            Boolean exists = false;

            String sql = @"SELECT INDEX_NAME FROM INFORMATION_SCHEMA.STATISTICS WHERE
                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = @schema AND
                        `TABLE_NAME` = @table AND `INDEX_NAME` = @name";

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.Parameters.AddWithValue("@schema", Database);
                    cmd.Parameters.AddWithValue("@table", index.Table);
                    cmd.Parameters.AddWithValue("@name", index.Name);
                    using (MySqlDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read()) exists = true;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Runs the table's script as one command. Exceptions are not caught here; in CheckDatabase
        /// they reach the outer catch, which skips every remaining table, field and index step of
        /// that call.
        /// </summary>
        protected Boolean CreateTable(DBTable table, MySqlConnection connection)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Table '" + table.Name + "' does not exist creating...");

            Boolean created = false;

            if (connection != null)
            {
                MySqlCommand cmd = new MySqlCommand(table.CreateSQL, connection);
                cmd.ExecuteNonQuery();
                created = true;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Table '" + table.Name + "' has been created.");

            return created;
        }

        /// <summary>
        /// Uses the same INFORMATION_SCHEMA pattern as DoesIndexExist. The table counts as present
        /// when any row is returned, and as absent for a null connection.
        /// </summary>
        protected Boolean DoesTableExist(DBTable table, MySqlConnection connection)
        {
            Boolean exists = false;

            String sql = @"SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE
                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = @schema AND
                        `TABLE_NAME` = @table";

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.Parameters.AddWithValue("@schema", Database);
                    cmd.Parameters.AddWithValue("@table", table.Name);
                    using (MySqlDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read()) exists = true;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Adds the column with ALTER TABLE ... ADD COLUMN plus Type. For example,
        /// UploadServerCount gives ALTER TABLE lprentry ADD COLUMN `UploadServerCount` int(11)
        /// DEFAULT 0. The order is fixed: optional truncate, then the ALTER, then the callback,
        /// which needs the column to exist. Failures of the truncate or the ALTER propagate to the
        /// caller.
        /// </summary>
        protected Boolean CreateField(DBField field, MySqlConnection connection)
        {
            Boolean created = false;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' does not exist creating...");

            if (connection != null)
            {
                if (field.TruncateTable)
                {
                    MySqlCommand cmd2 = new MySqlCommand("TRUNCATE TABLE " + field.Table, connection);
                    // An hour-long timeout, so that emptying a large table does not time out.
                    cmd2.CommandTimeout = 3600;
                    cmd2.ExecuteNonQuery();
                }

                String sql = "ALTER TABLE " + field.Table + " ADD COLUMN `" + field.Name + "` " + field.Type;

                if (field.NotNull) sql += " NOT NULL ";
                if (field.DefaultValue != null) sql += " DEFAULT " + field.DefaultValue;

                MySqlCommand cmd = new MySqlCommand(sql, connection);
                cmd.CommandTimeout = 3600;
                cmd.ExecuteNonQuery();

                // The callbacks log their own errors, so a failed backfill still leaves created
                // true.
                if (field.CreateCallback != null)
                {
                    field.CreateCallback(field, connection);
                }

                created = true;
            }

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' has been created.");

            return created;
        }

        /// <summary>
        /// Checks whether the column exists by querying INFORMATION_SCHEMA.COLUMNS for schema,
        /// table and column name. CheckDatabase uses it to choose between add, change and drop, and
        /// EnableDiskImageStorage uses it to see whether lprframe.ImageFile already exists.
        /// </summary>
        protected Boolean DoesFieldExist(DBField field, MySqlConnection connection)
        {
            Boolean exists = false;

            String sql = @"SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE
                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = @schema AND
                            `TABLE_NAME` = @table AND COLUMN_NAME = @column";

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.Parameters.AddWithValue("@schema", Database);
                    cmd.Parameters.AddWithValue("@table", field.Table);
                    cmd.Parameters.AddWithValue("@column", field.Name);
                    using (MySqlDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read()) exists = true;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Reads the column's current DATA_TYPE, CHARACTER_MAXIMUM_LENGTH and NUMERIC_PRECISION,
        /// compares them with what field.Type describes, and redefines the column with CHANGE
        /// COLUMN only when they differ. If the column does not exist, existingType stays empty, so
        /// a change is attempted and the ALTER fails.
        /// </summary>
        protected void ChangeFieldType(DBField field, MySqlConnection connection)
        {
            if (connection != null)
            {
                Int64 existingStringSize = 0;
                Int64 existingIntSize = 0;
                string existingType = "";

                String sql = @"SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE
                        `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = @schema AND
                            `TABLE_NAME` = @table AND COLUMN_NAME = @column";

                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.Parameters.AddWithValue("@schema", Database);
                    cmd.Parameters.AddWithValue("@table", field.Table);
                    cmd.Parameters.AddWithValue("@column", field.Name);
                    using (MySqlDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // Length is NULL for non-string columns and precision is NULL for
                            // non-numeric ones; in those cases the size stays 0.
                            int ordinal = dataReader.GetOrdinal("CHARACTER_MAXIMUM_LENGTH");
                            if (!dataReader.IsDBNull(ordinal))
                            {
                                existingStringSize = dataReader.GetInt64(ordinal);
                            }

                            ordinal = dataReader.GetOrdinal("NUMERIC_PRECISION");
                            if (!dataReader.IsDBNull(ordinal))
                            {
                                existingIntSize = dataReader.GetInt64(ordinal);
                            }

                            existingType = dataReader.GetString("DATA_TYPE");
                        }
                    }
                }

                string searchType = "";
                Int64 searchSize = -1;
                bool changeType = false;

                // Example: "varchar(50) NOT NULL" has '(' at 7, so start is 8, and ')' at 10, so
                // length is 2. That gives searchType "varchar" and searchSize 50, compared with
                // CHARACTER_MAXIMUM_LENGTH. "int(11) DEFAULT 0" gives "int" and 11, compared with
                // NUMERIC_PRECISION. Other types with parentheses are compared by name only, and a
                // non-numeric size makes Int32.Parse throw.
                if (field.Type.Contains("("))
                {
                    int start = field.Type.IndexOf('(') + 1;
                    int length = field.Type.IndexOf(')') - start;
                    searchType = field.Type.Substring(0, start - 1);
                    searchSize = Int32.Parse(field.Type.Substring(start, length));

                    if (existingType.ToLower() == searchType.ToLower())
                    {
                        if (existingType.ToLower() == "varchar")
                        {
                            if (searchSize != existingStringSize)
                            {
                                changeType = true;
                            }
                        }
                        else if (existingType.ToLower() == "int")
                        {
                            if (searchSize != existingIntSize)
                            {
                                changeType = true;
                            }
                        }
                    }
                    else
                    {
                        changeType = true;
                    }
                }
                else
                {
                    // Without parentheses only the first word is compared: "bit DEFAULT 0" gives
                    // "bit", and "DATETIME" gives "DATETIME". The match against DATA_TYPE ignores
                    // case.
                    if (field.Type.Contains(" "))
                    {
                        int spacePos = field.Type.IndexOf(' ') + 1;
                        searchType = field.Type.Substring(0, spacePos - 1);
                    }
                    else
                    {
                        searchType = field.Type;
                    }

                    if (existingType.ToLower() != searchType.ToLower())
                    {
                        changeType = true;
                    }
                }

                if (changeType == true)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' being changed to '" + field.Type + "'...");
                    // CHANGE COLUMN with the same old and new name replaces the whole column
                    // definition with field.Type. NOT NULL, DEFAULT and similar attributes end up
                    // exactly as written in Type, and attributes not written there are not kept.
                    using (MySqlCommand cmd2 = new MySqlCommand("ALTER TABLE `" + field.Table + "` CHANGE COLUMN `" + field.Name + "` `" + field.Name + "` " + field.Type, connection))
                    {
                        cmd2.Prepare();
                        cmd2.CommandTimeout = 3600;
                        cmd2.ExecuteNonQuery();
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' update complete.");
                    }
                }
            }
        }


        /// <summary>
        /// Drops the column together with all the data it held. The drop is not undone, and
        /// exceptions propagate to the caller.
        /// </summary>
        protected void DeleteField(DBField field, MySqlConnection connection)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' being deleted.");

            if (connection != null)
            {
                using (MySqlCommand cmd2 = new MySqlCommand("ALTER TABLE `" + field.Table + "` DROP COLUMN `" + field.Name + "`", connection))
                {
                    cmd2.Prepare();
                    cmd2.ExecuteNonQuery();
                }
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' deletion complete.");
        }


        /// <summary>
        /// Connects, optionally runs the first-run changes, then ensures tables, columns and
        /// indexes in that order, and records dbversion. Returns false only when no connection
        /// could be opened and no new database was created. Otherwise it returns true, even when an
        /// exception was logged, and index threads may still be running. A null config keeps the
        /// fields already set, which is what CreateDatabase relies on.
        /// </summary>
        public Boolean CheckDatabase(DataServerConfig config, bool update)
        {
            // When FirstRun is 1, daily_camera_reads is dropped before the table loop, so the loop
            // rebuilds it from its script.
            bool firstRun = ApplicationConfig.GlobalApplicationConfig.FirstRun == 1;

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Checking database structure.");
            if (config != null)
            {
                Server = config.DatabaseServer;
                Username = config.DatabaseUsername;
                Password = config.DatabasePassword;
                this.Database = config.DatabaseDatabase;
            }

            MySqlConnection connection = this.Connect();
            if (connection == null)
            {
                string adminUsername = AdministratorUsername;
                AdministratorUsername = null;
                if (adminUsername != null)
                    return CreateDatabase(adminUsername, AdministratorPassword);
                // Reached after Connect has given up. The administrator credentials entered in
                // DatabaseLoginDetailsForm go only to CreateDatabase and are never stored in the
                // fields.
                if (MessageBox.Show("Unable to access the database, would you like to create a new database?", "Create New Database", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    DatabaseLoginDetailsForm frm = new DatabaseLoginDetailsForm();
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        return CreateDatabase(frm.UserName, frm.Password);
                    }
                }

                return false;
            }

            try
            {
                if (firstRun)
                {
                    this.FirstRunAfterUpdateChanges(connection);
                }

                foreach (DBTable table in Tables)
                {
                    if (!DoesTableExist(table, connection)) CreateTable(table, connection);
                }

                foreach (DBField field in AdditionalFields)
                {
                    // Missing and not DeleteField: add. Present and ChangeField: compare and
                    // perhaps redefine. Present and DeleteField: drop. ChangeField is tested
                    // first, so an entry with both flags is only changed, and a missing
                    // DeleteField column is left alone.
                    if (!DoesFieldExist(field, connection))
                    {
                        if(!field.DeleteField) CreateField(field, connection);
                    }
                    else if (field.ChangeField)
                    {
                        ChangeFieldType(field, connection);
                    }
                    else if(field.DeleteField)
                    {
                       DeleteField(field, connection);
                    }
                }

                String systemDBVersion = GetSystemConfig("dbversion", connection);

                foreach (DBIndex index in Indexes)
                {
                    if (!DoesIndexExist(index, connection))
                    {
                        // Each missing index gets its own TrackedThread with a fresh connection
                        // from Connect, so the method returns without waiting for builds that can
                        // take up to an hour, and several builds can run at once. If Connect
                        // returns null, CreateIndex returns false without running anything. In C#
                        // 5 and later each foreach iteration has its own index variable, so every
                        // lambda builds its own index.
                        new TrackedThread(() =>
                        {
                            try
                            {
                                MySqlConnection tmpConn = Connect();
                                CreateIndex(index, tmpConn);
                            }
                            catch (Exception ex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", ex);
                            }
                        })  { Name = "MySQL Check database" }.Start();
                    }
                }

                // Written on every call that gets this far, while the index builds may still be in
                // progress.
                SetSystemConfig("dbversion", "1.1", connection);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", ex);
            }


            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Completed checking database structure.");
            return true;
        }

        /// <summary>
        /// Drops daily_camera_reads with all its rows; CheckDatabase's table loop then recreates it
        /// empty. Any failure is logged with its message and does not stop CheckDatabase.
        /// </summary>
        protected void FirstRunAfterUpdateChanges(MySqlConnection connection)
        {
            try
            {
                //Daily camera reads table data must be removed due to data column structure change.
                using (MySqlCommand cmd = new MySqlCommand("DROP TABLE IF EXISTS `daily_camera_reads`", connection))
                {
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "First Run After Update Error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs each TableValuesSQL insert in turn on the given connection, with no handling of its
        /// own. In CreateDatabase a MySqlException is caught by the surrounding handler, and other
        /// exceptions reach CreateDatabase's caller.
        /// </summary>
        protected void InsertDefaultValues(MySqlConnection connection)
        {
            foreach (String sql in this.TableValuesSQL)
            {
                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Builds a fresh schema with administrator credentials. It connects without a database,
        /// creates the schema, creates the configured application user with its password, grants it
        /// every privilege on the schema and flushes privileges. It then reconnects as the
        /// application user, lets CheckDatabase build every table, and inserts the default users.
        /// Returns true on success, or false after a MySqlException.
        /// </summary>
        protected Boolean CreateDatabase(String dbUsername, String dbPassword)
        {
            //Create new database
            String sql = @"CREATE DATABASE IF NOT EXISTS `" + Database + @"`;";
            // The password is escaped as a string literal, with null treated as empty. CREATE USER
            // IF NOT EXISTS leaves an existing account and its password as they are.
            sql += "CREATE USER IF NOT EXISTS `" + this.Username + @"` IDENTIFIED BY '" + MySqlHelper.EscapeString(this.Password ?? "") + "';";
            sql += "GRANT ALL PRIVILEGES ON `" + Database + "`.* TO `" + this.Username + "`;";
            sql += "FLUSH PRIVILEGES;";

            MySqlConnection connection;
            // Has no DATABASE key because the schema may not exist yet. dbUsername and dbPassword
            // are the administrator credentials from the dialog.
            String connstr = "SERVER=" + Server + ";UID=" + dbUsername + ";PASSWORD=" + dbPassword + ";";
            try
            {
                connection = new MySqlConnection(connstr);
                connection.Open();

                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    // Not prepared: four statements in one command cannot be prepared on the server (MySql.Data 8.0.23+ no longer ignores Prepare).
                    cmd.ExecuteNonQuery();
                }

                //Check database structure
                connection.Close();
                // CheckDatabase opens its own connection and must finish before the inserts,
                // because users exists only after its table loop. The connection kept here is the
                // one InsertDefaultValues uses.
                connection = this.Connect();
                this.CheckDatabase(null, true);
                this.InsertDefaultValues(connection);
                return true;
            }
            catch (MySqlException ex)
            {
                // Only numbers 0 and 1045 set a message; other numbers are logged with whatever
                // ErrorMessage already held.
                switch (ex.Number)
                {
                    case 0:
                        this.ErrorMessage = "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination.";
                        break;
                    case 1045:
                        this.ErrorMessage = "Invalid username/password, please try again";
                        break;
                }
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, this.ErrorMessage, ex);
            }

            return false;
        }

        /// <summary>
        /// Removes ONLY_FULL_GROUP_BY from the server's global sql_mode. SET GLOBAL affects only
        /// sessions opened afterwards, which is why the same change is also applied to the session
        /// of the given connection, which stays open for the caller. A MySqlException, such as a
        /// lack of privilege, is logged and false is returned.
        /// </summary>
        protected bool UpdateMySqlSettings(MySqlConnection connection)
        {
            String sql = @"SET GLOBAL sql_mode=(SELECT REPLACE(@@sql_mode,'ONLY_FULL_GROUP_BY',''));";

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(sql, connection))
                {
                    cmd.ExecuteNonQuery();
                }
                using (MySqlCommand cmd = new MySqlCommand("SET SESSION sql_mode=(SELECT REPLACE(@@SESSION.sql_mode,'ONLY_FULL_GROUP_BY',''));", connection))
                {
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (MySqlException ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, this.ErrorMessage, ex);
            }

            return false;
        }

        /// <summary>
        /// Treats the presence of lprframe.ImageFile as the sign that disk storage is already
        /// enabled. The lprframe script in Tables includes ImageFile, so databases built by this
        /// class return true without a prompt. Otherwise the user must confirm, because the
        /// conversion deletes every stored frame. The method returns true only when the progress
        /// form's Start returns 1.
        /// </summary>
        public bool EnableDiskImageStorage(DataServerConfig config)
        {
            Server = config.DatabaseServer;
            Username = config.DatabaseUsername;
            Password = config.DatabasePassword;
            Database = config.DatabaseDatabase;

            MySqlConnection connection = this.Connect();
            if (connection == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to connect to database.");
                return false;
            }

            DBField field = new DBField() { Table = "lprframe", Name = "ImageFile", Type = "varchar(300)" };

            //If the database has already been updated return true
            if (this.DoesFieldExist(field, connection)) return true;

            if (MessageBox.Show("Changing the storage location will delete all existing images, are you sure you want to do this?", "Delete all images", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                ThreadedProcessProgressForm frm = new ThreadedProcessProgressForm(config);
                frm.ProcessingFunction += frm_ProcessingFunction;
                frm.Title = "Updating Database";
                // The four steps match the four SetProgress calls that frm_ProcessingFunction
                // makes after the initial 0.
                frm.ProgressSteps = 4;
                frm.SetProgress(0);
                int retVal = frm.Start();
                if (retVal == 1) { 
                    return true; 
                }
            }
            return false;
        }

        /// <summary>
        /// Processing callback for the progress form. It casts obj to DataServerConfig outside the
        /// try, so an object of another type throws, and it sets the connection fields again from
        /// that config. Returns -1 when no connection opens, 1 when all steps finish, and 0 when
        /// any step throws, which is logged.
        /// </summary>
        private int frm_ProcessingFunction(ThreadedProcessProgressForm form, object obj)
        {
            int retVal = 0;
            DataServerConfig config = (DataServerConfig)obj;
            Server = config.DatabaseServer;
            Username = config.DatabaseUsername;
            Password = config.DatabasePassword;
            Database = config.DatabaseDatabase;

            DBField field = new DBField() { Table = "lprframe", Name = "ImageFile", Type = "varchar(300)" };
            DBField fieldChange = new DBField() { Table = "lprframe", Name = "Image", Type = "LONGBLOB NULL",ChangeField = true };
            
            form.AddMessage("Starting...");
            MySqlConnection connection = this.Connect();
            if (connection == null)
            {
                return -1;
            }
            form.AddMessage("Created database connection.");
            form.SetProgress(1);

            try
            {
                if (connection != null)
                {
                    form.AddMessage("Starting to delete all images.");
                    form.AddMessage("This can take up to 60 minutes, depending on the size of the database.");
                    // Deletes every frame row and image before the schema change. The 3600-second
                    // timeout matches the hour-long wait shown to the user.
                    using (MySqlCommand cmd2 = new MySqlCommand("TRUNCATE lprframe", connection))
                    {
                        //Must allow enough time to delete all the images
                        cmd2.Prepare();
                        cmd2.CommandTimeout = 3600;
                        cmd2.ExecuteNonQuery();
                    }
                    form.AddMessage("Deleted all images.");
                    form.SetProgress(2);

                    // Adds ImageFile as varchar(300), then passes Image to ChangeFieldType, which
                    // compares its type with LONGBLOB and runs CHANGE COLUMN with the NULL
                    // definition only when the two differ.
                    CreateField(field, connection);
                    form.AddMessage("Created new database field.");
                    form.SetProgress(3);

                    ChangeFieldType(fieldChange, connection);
                    form.AddMessage("Changed field parameters.");
                    form.SetProgress(4);
                    retVal = 1;
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", ex);
            }
            return retVal;
        }


    }
}
