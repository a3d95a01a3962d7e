/*
 * Reads and writes watch-list vehicle rows in MySQL for the detection database.
 * GetVehiclesOfInterest builds a filtered SELECT joined to voi_annotation, maps each row through
 * the null-tolerant Get helpers, and drops rows the given user may not view. The two update paths
 * first copy the stored row to the archive table. They then rewrite it only where the ID or GUID
 * and the caller's version still match, and raise the version. The ID path also inserts or updates
 * the vehicle's annotation. Each method opens its own connection unless one is passed in, in which
 * case the caller owns that connection and any transaction.
 */
using System;
using System.Collections.Generic;
using System.Web;

using MySql.Data.MySqlClient;

using LPRCommon.Alerts;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Database
{
    public partial class MySQLDetectionDatabase : DetectionDatabase
    {
        /// <summary>
        /// Reads a boolean column by name and maps SQL NULL to false, so callers never see DBNull;
        /// a column name missing from the result set makes GetOrdinal throw.
        /// </summary>
        protected bool GetBool(MySqlDataReader reader, string Column)
        {
            int index = reader.GetOrdinal(Column);
            if (reader.IsDBNull(index))
            {
                return false;
            }
            return reader.GetBoolean(index);
        }

        /// <summary>
        /// Returns Int32.MinValue for a NULL column, so callers must treat that value as "no data"
        /// rather than a real number; for example, a NULL ExcludeFromNotification becomes MinValue
        /// and then false.
        /// </summary>
        protected int GetInt32(MySqlDataReader reader, string Column)
        {
            int index = reader.GetOrdinal(Column);
            if (reader.IsDBNull(index))
            {
                return Int32.MinValue;
            }
            return reader.GetInt32(index);
        }

        /// <summary>
        /// Maps a NULL column to DateTime.MinValue, which callers receive as the "not set" marker.
        /// </summary>
        protected DateTime GetDateTime(MySqlDataReader reader, string Column)
        {
            int index = reader.GetOrdinal(Column);
            if (reader.IsDBNull(index))
            {
                return DateTime.MinValue;
            }
            return reader.GetDateTime(index);
        }

        /// <summary>
        /// Returns vehicles outside the UnicodeVOI and CentralDatabase lists. It can narrow the
        /// result to one list and to undeleted rows, and when a user is given it keeps only the
        /// vehicles that user may view. Any exception is logged and the rows gathered so far are
        /// returned, so an empty list can mean either no matches or a failure.
        /// </summary>
        override public List<VehicleOfInterest> GetVehiclesOfInterest(string ListName = null, UserDetails user = null, bool includedeleted = false)
        {
            List<VehicleOfInterest> result = new List<VehicleOfInterest>();

            MySqlConnection conn = null;
            try
            {
                string SQL = "SELECT ID,NumberPlate,Make,";
                SQL += "Model,Colour,VehicleFeatures,";
                SQL += "Level,SiteName,SMSAlert,StatusCode,DateOfOffence,CaseNo,IOContact,";
                SQL += "CapturedBy,ReportedBy,Datasource,Notes,ShortEmailAlerts,";
                SQL += "LongEmailAlerts,Deleted,ListName,vehicleofinterest.GUID,PlateStatus,Version,VehicleType,CrimeType,DateCaptured,Levels, ";
                SQL += "ResidentFirstName, ResidentSurname, ResidentAddress, ResidentTelephone, ResidentCellphone, JSONData,";
                // Annotation columns are aliased so they can be read by name without clashing with
                // vehicleofinterest columns; GUID is qualified above for the same reason.
                SQL += "voi_annotation.Comments as Comments, voi_annotation.ExcludeFromNotifications as ExcludeFromNotification, ";
                SQL += "voi_annotation.ReplacementLevels as ReplacementLevels, voi_annotation.GUID as AnnotationGUID ";                

                SQL += "FROM VehicleOfInterest ";
                // The LEFT JOIN keeps vehicles that have no annotation row; for those vehicles the
                // annotation columns come back NULL.
                SQL += "LEFT JOIN voi_annotation ON VehicleOfInterest.GUID=voi_annotation.GUID ";

                // conditionCount counts the WHERE clauses still to write, so an AND goes only
                // between clauses. The list exclusion is always counted, so WHERE is always
                // emitted. Example: ListName "A" and includedeleted false give 3, producing the
                // exclusion, AND Deleted=0, AND ListName = ?ListName. With ListName null and
                // includedeleted true the count is 1 and only the exclusion is written.
                int conditionCount = ListName == null ? 0 : 1;
                conditionCount += includedeleted == false ? 1 : 0;
                conditionCount++;

                if (conditionCount > 0)
                {
                    SQL += " WHERE ";
                    SQL += "(Listname <> 'UnicodeVOI' AND Listname <> 'CentralDatabase')";
                    conditionCount--;

                    if(conditionCount > 0)
                    {
                        SQL += " AND ";
                    }

                    if (includedeleted == false)
                    {
                        SQL += "Deleted=0";
                        conditionCount--;
                        if (conditionCount > 0)
                        {
                            SQL += " AND ";
                        }
                    }

                    if (ListName != null)
                    {
                        // ListName is the last clause, so no AND follows it; its value is bound as
                        // a parameter below rather than pasted into the SQL.
                        SQL += "ListName = ?ListName;";
                    }
                }

                // Connect may return null; then no query runs and an empty list is returned.
                conn = Connect();

                if (conn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(SQL, conn))
                    {

                        if (ListName != null)
                        {
                            // The parameter is added only when the clause that references it was
                            // written above.
                            cmd.Parameters.AddWithValue("ListName", ListName);
                        }

                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    VehicleOfInterest newvoi = new VehicleOfInterest();

                                    // A NULL ID or Version arrives as Int32.MinValue, and a NULL
                                    // DateCaptured as DateTime.MinValue, through the helpers
                                    // above.
                                    newvoi.DatabaseID = GetInt32(reader, "ID");
                                    newvoi.NumberPlate = GetString(reader, "NumberPlate");
                                    newvoi.Make = GetString(reader, "Make");
                                    newvoi.Model = GetString(reader, "Model");
                                    newvoi.Colour = GetString(reader, "Colour");
                                    newvoi.VehicleFeatures = GetString(reader, "VehicleFeatures");
                                    // Levels is stored as a string and turned into a list by
                                    // CreateLevelsList; the permission check below reads its Count
                                    // and iterates over it.
                                    newvoi.Levels = CreateLevelsList(GetString(reader, "Levels") );
                                    newvoi.SiteName = GetString(reader, "SiteName");
                                    newvoi.SMSAlert = GetString(reader, "SMSAlert");
                                    newvoi.StatusCode = GetString(reader, "StatusCode");
                                    newvoi.DateOfOffence = GetString(reader, "DateOfOffence");
                                    newvoi.CaseNo = GetString(reader, "CaseNo");
                                    newvoi.IOContact = GetString(reader, "IOContact");
                                    newvoi.CapturedBy = GetString(reader, "CapturedBy");
                                    newvoi.ReportedBy = GetString(reader, "ReportedBy");
                                    newvoi.DataSource = GetString(reader, "Datasource");
                                    newvoi.Notes = GetString(reader, "Notes");
                                    newvoi.SecondaryEmail = GetString(reader, "ShortEmailAlerts");
                                    newvoi.PrimaryEmail = GetString(reader, "LongEmailAlerts");
                                    newvoi.Deleted = GetBool(reader, "Deleted");
                                    newvoi.ListName = GetString(reader, "ListName");
                                    newvoi.VehicleGUID = GetString(reader, "GUID");
                                    newvoi.PlateStatus = GetString(reader, "PlateStatus");
                                    newvoi.CrimeType = GetString(reader, "CrimeType");
                                    newvoi.VehicleType = GetString(reader, "VehicleType");
                                    newvoi.Version = GetInt32(reader, "Version");
                                    newvoi.DateCaptured = GetDateTime(reader, "DateCaptured");
                                    newvoi.ResidentFirstName = GetString(reader, "ResidentFirstName");
                                    newvoi.ResidentSurname = GetString(reader, "ResidentSurname");
                                    newvoi.ResidentAddress = GetString(reader, "ResidentAddress");
                                    newvoi.ResidentTelephone = GetString(reader, "ResidentTelephone");
                                    newvoi.ResidentCellphone = GetString(reader, "ResidentCellphone");
                                    newvoi.JSONData = GetString(reader, "JSONData");
                                    // Annotation stays null unless the joined row had an
                                    // annotation GUID, so code that uses vehicle.Annotation must
                                    // check for null.
                                    if (GetString(reader, "AnnotationGUID") != null)
                                    {
                                        newvoi.Annotation = new VehicleOfInterestAnnotation();
                                        int val = GetInt32(reader, "ExcludeFromNotification");
                                        // Only a stored 1 counts as excluded; 0, NULL (read as
                                        // Int32.MinValue) or any other value gives false.
                                        newvoi.Annotation.ExcludeFromNotification = val == 1 ? true : false;
                                        newvoi.Annotation.Comments = GetString(reader, "Comments");
                                        newvoi.Annotation.ReplacementLevels = CreateLevelsList(GetString(reader, "ReplacementLevels"));

                                    }

                                    // Without a user no permission filter applies, and every row
                                    // read is returned.
                                    if (user == null)
                                    {
                                        result.Add(newvoi);
                                    }
                                    else
                                    {
                                        bool viewvoi = false;
                                        if (newvoi.Levels.Count == 0)
                                        { //Allow users to view vois with no defined security level
                                            viewvoi = true;
                                        }
                                        else
                                        {
                                            // A vehicle is visible if the user holds the view
                                            // permission for any one of its levels. Example: for
                                            // levels 2 and 5, where the user may view only level
                                            // 5, the vehicle is still added.
                                            foreach (int level in newvoi.Levels)
                                            {
                                                PermissionEnum Permission = GetViewPermissionForLevel(level);
                                                if (user.GetPermission(Permission))
                                                {
                                                    viewvoi = true;
                                                }
                                                else
                                                {
                                                    // This debug line is written once for each level the
                                                    // user cannot view, even when another level lets the
                                                    // vehicle through.
                                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "No permision to view " + newvoi.NumberPlate, null, null, "GetVehiclesOfInterest", "D:\\Projects\\SourceCode\\VTrackLPR\\VTrackLPRCommon\\Database\\MySQLDetectionDatabase.cs", 2350);
                                                }
                                            }
                                        }

                                        if (viewvoi)
                                        {
                                            result.Add(newvoi);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Closing and nulling the connection here means the close after the catch runs
                    // only when an exception left the connection open.
                    conn.Close();
                    conn = null;
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.StackTrace, ex, null, "GetVehiclesOfInterest", "D:\\Projects\\SourceCode\\VTrackLPR\\VTrackLPRCommon\\Database\\MySQLDetectionDatabase.cs", 2380);
            }

            // Reached after an exception, this closes the connection that the try block could not
            // close.
            if (conn != null)
            {
                conn.Close();
                conn = null;
            }

            return result;
        }

        /// <summary>
        /// Public update by row ID; it opens its own connection and transaction and always archives
        /// the previous version.
        /// </summary>
        override public bool UpdateVehicleOfInterest(VehicleOfInterest vehicle, long DatabaseID)
        {
            return Internal_UpdateVehicleOfInterest(vehicle, DatabaseID, null, true);
        }

        /// <summary>
        /// Archives the stored row, rewrites it by ID, then inserts or updates its voi_annotation
        /// row, all on one connection. With a null conn the method opens a connection, wraps the
        /// work in its own transaction and closes the connection afterwards. With a supplied conn
        /// it starts no transaction and leaves the connection open. MaintainArchive true raises the
        /// version by one; false rewrites the row at the same version and skips the archive copy.
        /// </summary>
        protected bool Internal_UpdateVehicleOfInterest(VehicleOfInterest vehicle, long DatabaseID, MySqlConnection conn, bool MaintainArchive)
        {
            bool result = false;

            MySqlTransaction trans = null;
            MySqlConnection myconn = null;
            try
            {
                // Copies the current row into the archive table before it is overwritten; the
                // version test means nothing is copied when the stored version differs from
                // vehicle.Version. Example: vehicle.Version 4 copies the row stored at version 4,
                // and the update below then stores version 5.
                string archiveSQL = "INSERT INTO vehicleofinterest_archive SELECT * FROM vehicleofinterest WHERE ID = " + DatabaseID.ToString() + " AND Version = " + vehicle.Version.ToString();

                string sql = "";
                sql += "UPDATE vehicleofinterest ";
                sql += "SET ";
                sql += "NumberPlate = ?NumberPlate, ";
                sql += "Make = ?Make, ";
                sql += "Model = ?Model, ";
                sql += "Colour = ?Colour, ";
                sql += "VehicleFeatures = ?VehicleFeatures, ";
                sql += "Levels = ?Levels, ";
                sql += "SiteName = ?SiteName, ";
                sql += "SMSAlert = ?SMSAlert, ";
                sql += "StatusCode = ?StatusCode, ";
                sql += "DateOfOffence = ?DateOfOffence, ";
                sql += "CaseNo = ?CaseNo, ";
                sql += "IOContact = ?IOContact, ";
                sql += "CapturedBy = ?CapturedBy, ";
                sql += "ReportedBy = ?ReportedBy, ";
                sql += "Datasource = ?Datasource, ";
                sql += "Notes = ?Notes, ";
                sql += "ShortEmailAlerts = ?ShortEmailAlerts, ";
                sql += "LongEmailAlerts = ?LongEmailAlerts, ";
                sql += "Deleted = ?Deleted, ";
                sql += "ListName = ?ListName, ";
                sql += "GUID = ?GUID, ";
                sql += "VehicleType = ?VehicleType, ";
                sql += "PlateStatus = ?PlateStatus, ";
                sql += "CrimeType = ?CrimeType,";
                sql += "Version = ?NewVersion, ";
                sql += "ResidentFirstName = ?ResidentFirstName, ";
                sql += "ResidentSurname = ?ResidentSurname, ";
                sql += "ResidentAddress = ?ResidentAddress, ";
                sql += "ResidentTelephone = ?ResidentTelephone, ";
                sql += "ResidentCellphone = ?ResidentCellphone, ";
                sql += "JSONData = ?JSONData, ";

                string captured = vehicle.DateCaptured.ToString("dd-MM-yyyy HH:mm:ss");
                // DateCaptured is formatted into the SQL as day-month-year with 24-hour time, and
                // STR_TO_DATE parses it with the matching pattern; changing either format string
                // on its own would break the parse.
                sql += "DateCaptured = STR_TO_DATE('" + captured + "','%d-%m-%Y %H:%i:%s') ";

                // Matching the current version makes the update optimistic: if another writer has
                // already raised the version, no row is changed.
                sql += "WHERE ID = ?ID AND Version = ?CurrentVersion; ";

                // myconn is the working connection either way; later checks of conn == null mark
                // that this method owns the connection and the transaction.
                myconn = conn;
                if (conn == null)
                {
                    myconn = Connect();
                }

                if (myconn != null)
                {
                    if (conn == null)
                    {
                        trans = myconn.BeginTransaction();
                    }

                    int updated = 0;

                    // The archive copy runs before the UPDATE so that it captures the old values.
                    if (MaintainArchive)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(archiveSQL, myconn))
                        {
                            cmd.Prepare();
                            cmd.ExecuteNonQuery();
                        }
                    }

                    using (MySqlCommand cmd = new MySqlCommand(sql, myconn))
                    {

                        cmd.Parameters.AddWithValue("ID", DatabaseID);
                        // Plates are stored upper-cased with every space removed, so " ab 12 cd "
                        // becomes "AB12CD". A null NumberPlate throws here; that exception is not
                        // a MySqlException and so is not caught below.
                        string numberplate = vehicle.NumberPlate.ToUpper();
                        numberplate = numberplate.Trim();
                        numberplate = numberplate.Replace(" ", "");
                        cmd.Parameters.AddWithValue("NumberPlate", numberplate);
                        cmd.Parameters.AddWithValue("Make", vehicle.Make);
                        cmd.Parameters.AddWithValue("Model", vehicle.Model);
                        cmd.Parameters.AddWithValue("Colour", vehicle.Colour);
                        cmd.Parameters.AddWithValue("VehicleFeatures", vehicle.VehicleFeatures);
                        cmd.Parameters.AddWithValue("Levels", CreateLevelsString(vehicle.Levels));
                        cmd.Parameters.AddWithValue("SiteName", vehicle.SiteName);
                        cmd.Parameters.AddWithValue("SMSAlert", vehicle.SMSAlert);
                        cmd.Parameters.AddWithValue("StatusCode", vehicle.StatusCode);
                        cmd.Parameters.AddWithValue("DateOfOffence", vehicle.DateOfOffence);
                        cmd.Parameters.AddWithValue("CaseNo", vehicle.CaseNo);
                        cmd.Parameters.AddWithValue("IOContact", vehicle.IOContact);
                        cmd.Parameters.AddWithValue("CapturedBy", vehicle.CapturedBy);
                        cmd.Parameters.AddWithValue("ReportedBy", vehicle.ReportedBy);
                        cmd.Parameters.AddWithValue("Datasource", vehicle.DataSource);
                        cmd.Parameters.AddWithValue("Notes", vehicle.Notes);
                        cmd.Parameters.AddWithValue("ShortEmailAlerts", vehicle.SecondaryEmail);
                        cmd.Parameters.AddWithValue("LongEmailAlerts", vehicle.PrimaryEmail);
                        // Deleted is written as 1 or 0, which GetBool reads back as a boolean.
                        cmd.Parameters.AddWithValue("Deleted", vehicle.Deleted ? 1 : 0);
                        cmd.Parameters.AddWithValue("ListName", vehicle.ListName);
                        cmd.Parameters.AddWithValue("GUID", vehicle.VehicleGUID);
                        cmd.Parameters.AddWithValue("VehicleType", vehicle.VehicleType);
                        cmd.Parameters.AddWithValue("PlateStatus", vehicle.PlateStatus);
                        cmd.Parameters.AddWithValue("CrimeType", vehicle.CrimeType);
                        cmd.Parameters.AddWithValue("ResidentFirstName", vehicle.ResidentFirstName);
                        cmd.Parameters.AddWithValue("ResidentSurname", vehicle.ResidentSurname);
                        cmd.Parameters.AddWithValue("ResidentAddress", vehicle.ResidentAddress);
                        cmd.Parameters.AddWithValue("ResidentTelephone", vehicle.ResidentTelephone);
                        cmd.Parameters.AddWithValue("ResidentCellphone", vehicle.ResidentCellphone);
                        cmd.Parameters.AddWithValue("JSONData", vehicle.JSONData);

                        // Without archiving the version stays unchanged, so a later archived
                        // update that holds the same version still matches the row.
                        if (MaintainArchive)
                        {
                            cmd.Parameters.AddWithValue("NewVersion", (vehicle.Version + 1));
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("NewVersion", (vehicle.Version));
                        }
                        // CurrentVersion is bound as the version's text; MySQL compares it with
                        // the numeric column by value.
                        cmd.Parameters.AddWithValue("CurrentVersion", vehicle.Version.ToString());

                        updated = cmd.ExecuteNonQuery();
                    }

                    // The annotation is upserted by GUID: a lookup decides between UPDATE and
                    // INSERT. The lookup's reader is closed before the second command runs,
                    // because a MySQL connection cannot run another command while a reader is
                    // open.
                    if (updated > 0 && vehicle.Annotation != null)
                    {
                        string annotationsql;
                        string insertsql = "INSERT INTO voi_annotation (GUID, Comments, ReplacementLevels, ExcludeFromNotifications) VALUES (?guid, ?comments, ?levels, ?exclude);";
                        string updatesql = "UPDATE voi_annotation SET comments = ?comments, ExcludeFromNotifications = ?exclude, ReplacementLevels = ?levels WHERE GUID = ?guid";
                        // The lookup runs on myconn, so it sits inside the same transaction when
                        // this method began one.
                        using (MySqlCommand cmd = new MySqlCommand("SELECT * FROM voi_annotation WHERE GUID = ?guid", myconn))
                        {
                            cmd.Parameters.AddWithValue("guid", vehicle.VehicleGUID);

                            using (MySqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null && reader.Read())
                                {
                                    annotationsql = updatesql;
                                }
                                else
                                {
                                    annotationsql = insertsql;
                                }
                            }
                        }

                        using (MySqlCommand cmd = new MySqlCommand(annotationsql, myconn))
                        {
                            cmd.Parameters.AddWithValue("guid", vehicle.VehicleGUID);
                            cmd.Parameters.AddWithValue("comments", vehicle.Annotation.Comments);
                            cmd.Parameters.AddWithValue("exclude", vehicle.Annotation.ExcludeFromNotification ? 1 : 0);
                            // Null replacement levels are stored as an empty string.
                            if (vehicle.Annotation.ReplacementLevels != null)
                            {
                                cmd.Parameters.AddWithValue("levels", CreateLevelsString(vehicle.Annotation.ReplacementLevels));
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("levels", "");
                            }
                            
                            cmd.ExecuteNonQuery();
                        }
                    }

                    // Only a transaction this method began is committed here; with a supplied
                    // connection the caller commits.
                    if (conn == null)
                    {
                        trans.Commit();
                    }

                    result = updated > 0;
                }
            }
            catch (MySqlException ex)
            {
                // Only MySqlException is handled here; any other exception propagates to the
                // caller.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating vehicle of interest: " + ex.Message, ex, null, "Internal_UpdateVehicleOfInterest", "D:\\Projects\\SourceCode\\VTrackLPR\\VTrackLPRCommon\\Database\\MySQLDetectionDatabase.cs", 2597);
                // trans is null when the caller supplied the connection, so rolling back that work
                // is left to the caller.
                if (trans != null)
                {
                    try
                    {
                        trans.Rollback();
                    }
                    catch (Exception inner)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error rolling back transation: " + inner.Message, inner, null, "Internal_UpdateVehicleOfInterest", "D:\\Projects\\SourceCode\\VTrackLPR\\VTrackLPRCommon\\Database\\MySQLDetectionDatabase.cs", 2606);
                    }
                }
            }

            // A supplied connection is never closed here; only a connection this method opened is
            // closed.
            if (myconn != null)
            {
                if (conn == null)
                {
                    myconn.Close();
                }

                myconn = null;
            }

            return result;
        }

        /// <summary>
        /// Public update by GUID; it uses its own connection and transaction and always archives
        /// the previous version.
        /// </summary>
        override public bool UpdateVehicleOfInterest(VehicleOfInterest vehicle, string GUID)
        {
            return Internal_UpdateVehicleOfInterest(vehicle, GUID, null, true);
        }

        /// <summary>
        /// Archives and rewrites a vehicle row chosen by GUID and version, using the same
        /// connection, transaction and version rules as the ID overload. Unlike that overload, it
        /// writes NumberPlate as given, leaves the GUID column itself unchanged and does not touch
        /// voi_annotation.
        /// </summary>
        protected bool Internal_UpdateVehicleOfInterest(VehicleOfInterest vehicle, string GUID, MySqlConnection conn, bool MaintainArchive)
        {
            bool result = false;

            MySqlTransaction trans = null;
            MySqlConnection myconn = null;
            try
            {
                // Only the version is concatenated into this SQL; the GUID is bound as
                // ?ArchiveGUID from the GUID argument.
                string archiveSQL = "INSERT INTO vehicleofinterest_archive SELECT * FROM vehicleofinterest WHERE GUID = ?ArchiveGUID AND Version = " + vehicle.Version.ToString();

                string sql = "";
                sql += "UPDATE vehicleofinterest ";
                sql += "SET ";
                sql += "NumberPlate = ?NumberPlate, ";
                sql += "Make = ?Make, ";
                sql += "Model = ?Model, ";
                sql += "Colour = ?Colour, ";
                sql += "VehicleFeatures = ?VehicleFeatures, ";
                sql += "Levels = ?Levels, ";
                sql += "SiteName = ?SiteName, ";
                sql += "SMSAlert = ?SMSAlert, ";
                sql += "StatusCode = ?StatusCode, ";
                sql += "DateOfOffence = ?DateOfOffence, ";
                sql += "CaseNo = ?CaseNo, ";
                sql += "IOContact = ?IOContact, ";
                sql += "CapturedBy = ?CapturedBy, ";
                sql += "ReportedBy = ?ReportedBy, ";
                sql += "Datasource = ?Datasource, ";
                sql += "Notes = ?Notes, ";
                sql += "ShortEmailAlerts = ?ShortEmailAlerts, ";
                sql += "LongEmailAlerts = ?LongEmailAlerts, ";
                sql += "Deleted = ?Deleted, ";
                sql += "ListName = ?ListName, ";
                sql += "VehicleType = ?VehicleType, ";
                sql += "PlateStatus = ?PlateStatus, ";
                sql += "CrimeType = ?CrimeType,";
                sql += "Version = ?NewVersion, ";
                sql += "ResidentFirstName = ?ResidentFirstName, ";
                sql += "ResidentSurname = ?ResidentSurname, ";
                sql += "ResidentAddress = ?ResidentAddress, ";
                sql += "ResidentTelephone = ?ResidentTelephone, ";
                sql += "ResidentCellphone = ?ResidentCellphone, ";
                sql += "JSONData = ?JSONData, ";

                string captured = vehicle.DateCaptured.ToString("dd-MM-yyyy HH:mm:ss");
                sql += "DateCaptured = STR_TO_DATE('" + captured + "','%d-%m-%Y %H:%i:%s') ";

                sql += "WHERE GUID = ?GUID AND Version = ?CurrentVersion; ";

                myconn = conn;
                if (conn == null)
                {
                    myconn = Connect();
                }

                if (myconn != null)
                {
                    if (conn == null)
                    {
                        trans = myconn.BeginTransaction();
                    }

                    if (MaintainArchive)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(archiveSQL, myconn))
                        {
                            // The archive row is selected by the GUID argument passed to this
                            // method.
                            cmd.Parameters.AddWithValue("ArchiveGUID", GUID);

                            cmd.ExecuteNonQuery();
                        }
                    }


                    using (MySqlCommand cmd = new MySqlCommand(sql, myconn))
                    {

                        cmd.Parameters.AddWithValue("NumberPlate", vehicle.NumberPlate);
                        cmd.Parameters.AddWithValue("Make", vehicle.Make);
                        cmd.Parameters.AddWithValue("Model", vehicle.Model);
                        cmd.Parameters.AddWithValue("Colour", vehicle.Colour);
                        cmd.Parameters.AddWithValue("VehicleFeatures", vehicle.VehicleFeatures);
                        cmd.Parameters.AddWithValue("Levels", CreateLevelsString(vehicle.Levels));
                        cmd.Parameters.AddWithValue("SiteName", vehicle.SiteName);
                        cmd.Parameters.AddWithValue("SMSAlert", vehicle.SMSAlert);
                        cmd.Parameters.AddWithValue("StatusCode", vehicle.StatusCode);
                        cmd.Parameters.AddWithValue("DateOfOffence", vehicle.DateOfOffence);
                        cmd.Parameters.AddWithValue("CaseNo", vehicle.CaseNo);
                        cmd.Parameters.AddWithValue("IOContact", vehicle.IOContact);
                        cmd.Parameters.AddWithValue("CapturedBy", vehicle.CapturedBy);
                        cmd.Parameters.AddWithValue("ReportedBy", vehicle.ReportedBy);
                        cmd.Parameters.AddWithValue("Datasource", vehicle.DataSource);
                        cmd.Parameters.AddWithValue("Notes", vehicle.Notes);
                        cmd.Parameters.AddWithValue("ShortEmailAlerts", vehicle.SecondaryEmail);
                        cmd.Parameters.AddWithValue("LongEmailAlerts", vehicle.PrimaryEmail);
                        cmd.Parameters.AddWithValue("Deleted", vehicle.Deleted ? 1 : 0);
                        cmd.Parameters.AddWithValue("ListName", vehicle.ListName);
                        // ?GUID feeds only the WHERE clause and is bound from vehicle.VehicleGUID,
                        // so the row rewritten is the one that carries the vehicle's own GUID.
                        cmd.Parameters.AddWithValue("GUID", vehicle.VehicleGUID);
                        cmd.Parameters.AddWithValue("VehicleType", vehicle.VehicleType);
                        cmd.Parameters.AddWithValue("PlateStatus", vehicle.PlateStatus);
                        cmd.Parameters.AddWithValue("CrimeType", vehicle.CrimeType);
                        cmd.Parameters.AddWithValue("ResidentFirstName", vehicle.ResidentFirstName);
                        cmd.Parameters.AddWithValue("ResidentSurname", vehicle.ResidentSurname);
                        cmd.Parameters.AddWithValue("ResidentAddress", vehicle.ResidentAddress);
                        cmd.Parameters.AddWithValue("ResidentTelephone", vehicle.ResidentTelephone);
                        cmd.Parameters.AddWithValue("ResidentCellphone", vehicle.ResidentCellphone);
                        cmd.Parameters.AddWithValue("JSONData", vehicle.JSONData);

                        // Same version rule as the ID overload. Example: Version 7 with archiving
                        // stores 8, but only where the stored version was 7.
                        if (MaintainArchive)
                        {
                            cmd.Parameters.AddWithValue("NewVersion", (vehicle.Version + 1));
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("NewVersion", (vehicle.Version));
                        }
                        cmd.Parameters.AddWithValue("CurrentVersion", vehicle.Version.ToString());

                        cmd.ExecuteNonQuery();
                    }

                    // Only a transaction begun here is committed; with a supplied connection the
                    // caller commits.
                    if (conn == null)
                    {
                        trans.Commit();
                    }

                    result = true;
                }
            }
            catch (MySqlException ex)
            {
                // Handling matches the ID overload: the error is logged, a transaction this method
                // began is rolled back, and false is returned. With a supplied connection the error
                // is passed on, so the caller's transaction is rolled back.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating vehicle of interest:" + ex.Message, ex, null, "Internal_UpdateVehicleOfInterest", "D:\\Projects\\SourceCode\\VTrackLPR\\VTrackLPRCommon\\Database\\MySQLDetectionDatabase.cs", 2752);
                if (conn != null)
                {
                    throw;
                }
                if (trans != null)
                {
                    try
                    {
                        trans.Rollback();
                    }
                    catch (Exception inner)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error rolling back transation: " + inner.Message, inner, null, "Internal_UpdateVehicleOfInterest", "D:\\Projects\\SourceCode\\VTrackLPR\\VTrackLPRCommon\\Database\\MySQLDetectionDatabase.cs", 2761);
                    }
                }
            }

            if (myconn != null)
            {
                // A connection supplied by the caller stays open for the caller to use and close.
                if(conn == null)
                {
                    myconn.Close();
                }

                myconn = null;
            }

            return result;
        }

        /// <summary>
        /// Returns the GUIDs of undeleted vehicles in one list. If the connection or query fails,
        /// the failure is logged and an empty or partial list is returned.
        /// </summary>
        List<string> GetVehicleOfInterestGuidsForList(string listname)
        {
            List<string> result = new List<string>();

            MySqlConnection conn = null;
            try
            {
                string SQL = "SELECT GUID FROM VehicleOfInterest WHERE ListName = ?listname AND DELETED = 0";

                conn = Connect();

                if (conn != null)
                {
                    using (MySqlCommand cmd = new MySqlCommand(SQL, conn))
                    {

                        if (listname != null)
                        {
                            cmd.Parameters.AddWithValue("listname", listname);
                        }

                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    result.Add(GetString(reader, "GUID"));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting list of guids: " + ex.Message, ex, null, "GetVehicleOfInterestGuidsForList", "D:\\Projects\\SourceCode\\VTrackLPR\\VTrackLPRCommon\\Database\\MySQLDetectionDatabase.cs", 2810);
            }

            // The connection is closed on both the success path and the failure path, since the
            // try block never closes it itself.
            if(conn != null)
            {
                conn.Close();
            }

            return result;
        }
    }
}
