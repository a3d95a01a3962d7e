/*
 * Stores and reads rows of the licencekeys table in a MySQL database. Each public query method
 * opens its own connection through Connect, builds a SQL command, runs it and then closes the
 * connection, so no connection is shared between calls. Connect decrypts the stored password when
 * it is encrypted, and returns null instead of throwing when opening fails; each caller skips its
 * query in that case. The read methods turn rows into pipe-separated text lines, and the insert
 * returns the new row's ID. All exceptions are logged with the SQL text and are not passed on to
 * the caller.
 */
using System;
using MySql.Data.MySqlClient;
using LPRCommon.Security;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Licensing
{
    /// <summary>
    /// Holds the connection settings for one database; the fields are protected so a derived class
    /// can replace the defaults set by the constructor.
    /// </summary>
    public class LicenceDatabaseClass
    {
        protected String Server;
        protected String Username;
		/// <summary>
		/// May hold either plain text or a value produced by the default string encryptor; Connect
		/// checks which before use.
		/// </summary>
		protected String Password;
        protected String Database;
        
		/// <summary>
		/// Points at a database on the local machine with fixed login details; no other code here
		/// sets these fields.
		/// </summary>
		public LicenceDatabaseClass()
        {
            this.Server = "127.0.0.1";
            this.Username = "root";
            this.Password = "password";
            this.Database = "itracklpr_lic";
        }

        /// <summary>
        /// Returns an open connection that the caller must close, or null when opening fails.
        /// </summary>
        public MySqlConnection Connect()
        {
            // Works on a local copy so the stored field keeps its encrypted form.
            String psw = this.Password;
            // IsEncrypted decides whether the value needs decrypting, so both plain and encrypted
            // passwords are accepted.
            if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(psw))
            {
                psw = StringEncryptionClass.DefaultEncryptor.Decrypt(psw);
            }

            // Builds semicolon-separated key=value pairs in the form that MySqlConnection parses.
            String connectionString = "SERVER=" + this.Server + ";" + "DATABASE=" + this.Database + ";" + "UID=" + this.Username + ";" + "PASSWORD=" + psw + ";";
            try
            {
                MySqlConnection connection = new MySqlConnection(connectionString);
                connection.Open();
                return connection;
            }
            catch (MySqlException ex)
            {
                // Only error numbers 0 and 1045 are logged, with the meanings given in their
                // messages; any other MySqlException number returns null without a log entry.
                switch (ex.Number)
                {
                    case 0:
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Cannot connect to the MySQL Server, please check the server/database/username/password combination.", ex);
                        break;
                    case 1045:
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Invalid username/password, please try again", ex);
                        break;
                }
                return null;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error connecting to database:" + ex.Message, ex);
            }
            // Reached only after a non-MySQL exception has been logged.
            return null;
        }

        /// <summary>
        /// Returns every row as one text line, with columns joined by '|' and each line ended by
        /// '\n'.
        /// </summary>
        public String ReturnAllLicenseKeys()
        {
            // Kept only when no reader is opened, for example when the connection or query fails;
            // an empty table yields an empty string instead.
            String retval = "No results found.\n";
            String sql = "";
            try
            {
                MySqlConnection connection = null;
                connection = Connect();
                if (connection != null)
                {
                    // Create SQL command
                    sql = "SELECT ID,HardwareID,LicenceKey,DATE_FORMAT(ExpiryDate,'%Y-%m-%d'),Organisation,Name,Email,Application,LicenceType,Version, CurrentVersion, Features ";
                    // The expiry date is selected as year-month-day text so that every column can
                    // be read with GetString; the twelve selected columns give twelve fields per
                    // line.
                    sql += "FROM licencekeys ";

                    // execute the command and read/list all entries from table
                    MySqlCommand cmd = new MySqlCommand(sql, connection);
                    cmd.Prepare();
                    using (MySqlDataReader dataReader = cmd.ExecuteReader())
                    {
                        retval = "";
                        while (dataReader.Read())
                        {
                            String line = "";
                            for (int i = 0; i < dataReader.FieldCount; i++)
                            {
                                // Worked example: a row with the fields a, b and c becomes
                                // "a|b|c", because the separator goes before every field except
                                // the first.
                                if (i > 0) line += "|";
                                line += dataReader.GetString(i);
                            }
                            retval += line + "\n";
                        }
                    }
                }
                connection.Close();
            }
            catch (Exception ex)
            {
                // The SQL text is passed to the log so the failing statement can be seen; the
                // caller still gets whatever retval held at that point.
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, ex.Message, ex, sql);
            }

            return retval;
        }

        /// <summary>
        /// Overwrites every column except ServerInfo in the row whose ID equals serverid; nothing
        /// is returned, so a missing row or a failure shows only in the log.
        /// </summary>
        public void UpdateLicenceKeyEntry(String serverid, String hardwareid, String licencekey, String expirydate, String organisation, String name, String email, String application, String licencetype, String max_version, String current_version, String features, String parameters)
        {
            String sql = "";
            try
            {
                MySqlConnection connection = null;
                connection = Connect();
                if (connection != null)
                {
                    // Create SQL command
                    sql = "UPDATE licencekeys SET HardwareID=?hardwareid,LicenceKey=?licencekey,ExpiryDate=str_to_date(?expirydate , '%Y-%m-%d'),";
                    sql += "Organisation =?organisation,Name=?name,Email=?email,Application=?application,LicenceType=?licencetype,Version=?max_version,";
                    sql += "CurrentVersion =?current_version,Features=?features,Parameters=?parameters ";
                    // serverid is matched against the ID column, which is the same key that
                    // CreateLicenceKeyEntry returns.
                    sql += "WHERE ID=?serverid";

                    // execute the command and update the entry in the database
                    MySqlCommand cmd = new MySqlCommand(sql, connection);
                    cmd.Prepare();
                    // Values are bound by the names used in the ?name placeholders, so their order
                    // does not matter, but each name must match its placeholder.
                    cmd.Parameters.AddWithValue("serverid", serverid);
                    cmd.Parameters.AddWithValue("hardwareid", hardwareid);
                    cmd.Parameters.AddWithValue("licencekey", licencekey);
                    // expirydate must be year-month-day text to match the str_to_date pattern in
                    // the statement.
                    cmd.Parameters.AddWithValue("expirydate", expirydate);
                    cmd.Parameters.AddWithValue("organisation", organisation);
                    cmd.Parameters.AddWithValue("name", name);
                    cmd.Parameters.AddWithValue("email", email);
                    cmd.Parameters.AddWithValue("application", application);
                    cmd.Parameters.AddWithValue("licencetype", licencetype);
                    cmd.Parameters.AddWithValue("max_version", max_version);
                    cmd.Parameters.AddWithValue("current_version", current_version);
                    cmd.Parameters.AddWithValue("features", features);
                    cmd.Parameters.AddWithValue("parameters", parameters);
                    cmd.ExecuteNonQuery();

                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, ex.Message, ex, sql);
            }
        }

        /// <summary>
        /// Inserts a new row and returns its ID, or -1 when no connection could be opened or the
        /// insert throws.
        /// </summary>
        public Int64 CreateLicenceKeyEntry(String hardwareid, String licencekey, String expirydate, String organisation, String name, String email, String application, String licencetype, String max_version, String current_version, String features, String serverinfo, String parameters)
        {
            Int64 retval = -1;
            String sql = "";
            try
            {
                MySqlConnection connection = null;
                connection = Connect();
                if (connection != null)
                {
                    // Create SQL command
                    sql = "INSERT INTO licencekeys (HardwareID, LicenceKey, ExpiryDate, Organisation, Name, Email, Application, LicenceType, Version, CurrentVersion, Features, ServerInfo, Parameters) ";
                    // ServerInfo is written only here; the update method leaves it unchanged.
                    sql += "VALUES(?hardwareid,?licencekey,str_to_date(?expirydate , '%Y-%m-%d'),?organisation,?name,?email,?application,?licencetype,?max_version,?current_version,?features,?serverinfo,?parameters) ";

                    // execute the command and add the entry to the database
                    MySqlCommand cmd = new MySqlCommand(sql, connection);
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("hardwareid", hardwareid);
                    cmd.Parameters.AddWithValue("licencekey", licencekey);
                    cmd.Parameters.AddWithValue("expirydate", expirydate);
                    cmd.Parameters.AddWithValue("organisation", organisation);
                    cmd.Parameters.AddWithValue("name", name);
                    cmd.Parameters.AddWithValue("email", email);
                    cmd.Parameters.AddWithValue("application", application);
                    cmd.Parameters.AddWithValue("licencetype", licencetype);
                    cmd.Parameters.AddWithValue("max_version", max_version);
                    cmd.Parameters.AddWithValue("current_version", (current_version));
                    cmd.Parameters.AddWithValue("features", features);
                    cmd.Parameters.AddWithValue("serverinfo", serverinfo);
                    cmd.Parameters.AddWithValue("parameters", parameters);
                    cmd.ExecuteNonQuery();
                    retval = cmd.LastInsertedId;

                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, ex.Message, ex, sql);
            }
            return retval;
        }

        /// <summary>
        /// Uses the same output format as ReturnAllLicenseKeys but limits it to rows whose ID
        /// equals serverid; when no row matches, the result is an empty string.
        /// </summary>
        public String ReturnLicenceKeyAsString(String serverid)
        {
            String retval = "No results found.\n";
            String sql = "";
            try
            {
                MySqlConnection connection = null;
                connection = Connect();
                if (connection != null)
                {
                    // Create SQL command
                    sql = "SELECT ID,HardwareID,LicenceKey,DATE_FORMAT(ExpiryDate,'%Y-%m-%d'),Organisation,Name,Email,Application,LicenceType,Version, CurrentVersion, Features ";
                    sql += "FROM licencekeys ";
                    sql += "WHERE ID=?serverid";

                    // execute the command and read the matching entry from table
                    MySqlCommand cmd = new MySqlCommand(sql, connection);
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("serverid", serverid);
                    // The reader is disposed by the using block before the connection is closed.
                    using (MySqlDataReader dataReader = cmd.ExecuteReader())
                    {
                        retval = "";
                        while (dataReader.Read())
                        {
                            String line = "";
                            for (int i = 0; i < dataReader.FieldCount; i++)
                            {
                                if (i > 0) line += "|";
                                line += dataReader.GetString(i);
                            }
                            retval += line + "\n";
                        }
                    }
                }
                connection.Close();
            }
            catch (Exception ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, ex.Message, ex, sql);
            }

            return retval;
        }
    }
}
