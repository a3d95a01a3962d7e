/*
 * Holds the connection settings and schema-maintenance helpers for the MySQL object store, plus
 * typed column readers that turn SQL NULL into fixed fallbacks. CreateDatabase signs in with an
 * administrative account to create the schema and the application account. It then reconnects
 * through Connect with Server, Database, Username and Password to build the tables and seed
 * default records. CheckDatabaseStructure walks the Tables, AdditionalFields and Indexes arrays,
 * asks INFORMATION_SCHEMA whether each item exists, and issues DDL only for the ones that are
 * missing. Failures during creation are kept in ErrorMessage, read through LastError, and also
 * sent to the global log.
 */
using System;
using System.Text;
using Newtonsoft.Json;

using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;
using ObvoBex.WebClient.Types;
using MySql.Data.MySqlClient;
using LPRCommon.Utility.SystemTools;
using System.Security.Cryptography;

namespace LPRCommon.CentralDatabase.Database
{
    public partial class MySQLObjectDatabaseClass : ObjectDatabaseBaseClass
    {
        /// <summary>
        /// Set only by CreateDatabase, and only when it catches MySQL error number 0 or 1045; read
        /// back through LastError.
        /// </summary>
        protected string ErrorMessage;

        /// <summary>
        /// Server, Username and Password go into every connection string that Connect builds;
        /// Username and Password are also the account that CreateDatabase creates and grants rights
        /// to.
        /// </summary>
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Schema name, used as DATABASE= in Connect's connection string and as the TABLE_SCHEMA
        /// value in every INFORMATION_SCHEMA lookup below.
        /// </summary>
        public string Database { get; set; }

        public string LastError
        {
            get
            {
                return ErrorMessage;
            }
        }

        /// <summary>
        /// Doubles every backtick so a name can sit inside backtick quotes in SQL; for example
        /// my`db becomes my``db, which is written as `my``db`. Null comes back as null.
        /// </summary>
        protected static string EscapeIdentifier(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("`", "``");
        }

        /// <summary>
        /// Builds ALTER TABLE ... ADD INDEX from the index's Fields in order, each column ascending
        /// and separated by commas. For Object_Type_SubType the text is ALTER TABLE `object` ADD
        /// INDEX `Object_Type_SubType` (`ObjectType` ASC,`SubType` ASC);. With a null connection
        /// nothing runs and false is returned.
        /// </summary>
        protected bool CreateIndex(DBIndex index, MySqlConnection connection)
        {
            bool ret = false;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Index '" + index.Name + "' on table '" + index.Table + "' does not exist creating...");
            if (connection != null)
            {
                string create_query = "ALTER TABLE `" + index.Table + "` ADD INDEX `" + index.Name + "` (";
                // first stays true only for the first column, so no comma is written before it.
                bool first = true;
                foreach (string field in index.Fields)
                {
                    if (first == false)
                    {
                        create_query += ",";
                    }

                    create_query += "`" + field + "` ASC";
                    first = false;
                }
                create_query += ");";

                using (MySqlCommand cmd = new MySqlCommand(create_query, connection))
                {
                    cmd.CommandTimeout = 3600; // create index can take a while - an hour should be more than enough
                    cmd.ExecuteNonQuery();
                    ret = true;
                }
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Index '" + index.Name + "' on table '" + index.Table + "' has been created.");
            return ret;
        }

        /// <summary>
        /// Returns true when INFORMATION_SCHEMA.STATISTICS has at least one row for this index name
        /// on this table in the Database schema. A composite index yields one row per column, so
        /// any row at all counts as found. A null connection gives false, which
        /// CheckDatabaseStructure reads as missing.
        /// </summary>
        protected bool DoesIndexExist(DBIndex index, MySqlConnection connection)
        {
            bool ret = false;
            // The schema, table and index names are bound as parameters, not joined into the text.
            string lookup_query = "SELECT INDEX_NAME FROM INFORMATION_SCHEMA.STATISTICS WHERE" +
                        " `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND" +
                        " `TABLE_NAME` = ?table AND `INDEX_NAME` = ?index";

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(lookup_query, connection))
                {
                    cmd.Parameters.AddWithValue("schema", Database);
                    cmd.Parameters.AddWithValue("table", index.Table);
                    cmd.Parameters.AddWithValue("index", index.Name);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs table.CreateSQL unchanged. The scripts in Tables begin with DROP TABLE IF EXISTS,
        /// so this is only reached after DoesTableExist has reported the table absent; running it
        /// on an existing table would drop its data.
        /// </summary>
        protected bool CreateTable(DBTable table, MySqlConnection connection)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Table '" + table.Name + "' does not exist creating...");
            bool ret = false;
            if (connection != null)
            {
                MySqlCommand create_cmd = new MySqlCommand(table.CreateSQL, connection);
                create_cmd.ExecuteNonQuery();
                ret = true;
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Table '" + table.Name + "' has been created.");
            return ret;
        }

        /// <summary>
        /// Same pattern as DoesIndexExist, checked against INFORMATION_SCHEMA.TABLES; any matching
        /// row makes the result true.
        /// </summary>
        protected bool DoesTableExist(DBTable table, MySqlConnection connection)
        {
            bool ret = false;
            string lookup_query = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE" +
                        " `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND" +
                        " `TABLE_NAME` = ?table";

            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(lookup_query, connection))
                {
                    cmd.Parameters.AddWithValue("schema", Database);
                    cmd.Parameters.AddWithValue("table", table.Name);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds ALTER TABLE ... ADD COLUMN from Name and Type, adds NOT NULL when NotNull is set,
        /// and adds DEFAULT followed by DefaultValue's raw text, so a string default must carry its
        /// own quotes. For SiteToken the text is ALTER TABLE audit ADD COLUMN `SiteToken`
        /// varchar(45). After the column exists, CreateCallback, if set, runs on the same
        /// connection.
        /// </summary>
        protected bool CreateField(DBField field, MySqlConnection connection)
        {
            bool ret = false;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' does not exist creating...");
            if (connection != null)
            {

                string create_query = "ALTER TABLE " + field.Table + " ADD COLUMN `" + field.Name + "` " + field.Type;
                if (field.NotNull)
                {
                    create_query += " NOT NULL ";
                }
                if (field.DefaultValue != null)
                {
                    create_query += " DEFAULT " + field.DefaultValue;
                }

                using (MySqlCommand cmd = new MySqlCommand(create_query, connection))
                {
                    cmd.CommandTimeout = 3600; // add a field can take a while - an hour should be more than enough
                    cmd.ExecuteNonQuery();

                    if (field.CreateCallback != null)
                    {
                        field.CreateCallback(field, connection);
                    }
                    ret = true;
                }
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Column '" + field.Name + "' on table '" + field.Table + "' has been created.");
            return ret;
        }

        /// <summary>
        /// Same existence pattern, checked against INFORMATION_SCHEMA.COLUMNS for this table and
        /// column name.
        /// </summary>
        protected bool DoesFieldExist(DBField field, MySqlConnection connection)
        {
            bool ret = false;
            string lookup_query = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE" +
                        " `TABLE_CATALOG` = 'def' AND `TABLE_SCHEMA` = ?schema AND" +
                            " `TABLE_NAME` = ?table AND COLUMN_NAME = ?column";
            if (connection != null)
            {
                using (MySqlCommand cmd = new MySqlCommand(lookup_query, connection))
                {
                    cmd.Parameters.AddWithValue("schema", Database);
                    cmd.Parameters.AddWithValue("table", field.Table);
                    cmd.Parameters.AddWithValue("column", field.Name);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reissues the column with CHANGE COLUMN, keeping its name and applying field.Type. Only
        /// the type follows the name, so NotNull and DefaultValue are not part of this statement.
        /// </summary>
        protected void ChangeFieldType(DBField field, MySqlConnection connection)
        {
            if (connection != null)
            {
                string query_text = "ALTER TABLE `" + field.Table + "` CHANGE COLUMN `" + field.Name + "` `" + field.Name + "` " + field.Type;

                using (MySqlCommand cmd = new MySqlCommand(query_text, connection))
                {
                    cmd.CommandTimeout = 3600; // change column can take a while - an hour should be more than enough
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Signs in with dbUsername/dbPassword and creates the Database schema and the Username
        /// account with Password. It grants that account all rights on the schema and flushes
        /// privileges, all in one multi-statement command. It then connects as the new account,
        /// runs CheckDatabase to build tables and indexes, and seeds the default user, group and
        /// configuration. It returns false after a MySqlException; other exception types are not
        /// caught here.
        /// </summary>
        public override bool CreateDatabase(string dbUsername, string dbPassword)
        {
            // The password sits inside single quotes in the SQL, so MySqlHelper.EscapeString
            // escapes it; the identifiers are backtick-escaped separately through
            // EscapeIdentifier.
            string escaped_password = Password == null ? null : MySqlHelper.EscapeString(Password);
            string create_query = "CREATE DATABASE IF NOT EXISTS `" + EscapeIdentifier(Database) + "`;";

            create_query += "CREATE USER IF NOT EXISTS `" + EscapeIdentifier(Username) + "` IDENTIFIED BY '" + escaped_password + "';";
            create_query += "GRANT ALL PRIVILEGES ON `" + EscapeIdentifier(Database) + "`.* TO `" + EscapeIdentifier(Username) + "`;";
            create_query += "FLUSH PRIVILEGES;";


            MySqlConnection conn;
            // No DATABASE= part here, because the schema may not exist until this command has run.
            string connect_str = "SERVER=" + Server + ";UID=" + dbUsername + ";PASSWORD=" + dbPassword + ";";
            try
            {
                conn = new MySqlConnection(connect_str);
                conn.Open();

                using (MySqlCommand cmd = new MySqlCommand(create_query, conn))
                {
                    cmd.ExecuteNonQuery();
                }

                // The admin connection is closed before the code switches to the application
                // account.
                conn.Close();

                // Connect uses the properties, not the admin credentials, so from here on
                // everything runs as the account just created. The StoreObject calls inside
                // InsertDefaultValues open their own connections.
                conn = Connect();
                CheckDatabase();
                InsertDefaultValues(conn);

                return true;
            }
            catch (MySqlException ex)
            {
                // Only numbers 0 and 1045 assign ErrorMessage; any other MySQL error number is
                // logged with whatever ErrorMessage already holds.
                switch (ex.Number)
                {
                    case 0:
                        ErrorMessage = "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination.";
                        break;

                    case 1045:
                        ErrorMessage = "Invalid username/password, please try again";
                        break;
                }
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, ErrorMessage, ex);
            }
            return false;
        }


        /// <summary>
        /// Brings the schema to the shape described by Tables, AdditionalFields and Indexes.
        /// Missing tables come first, because the column and index steps alter them. Missing
        /// columns are added next, and existing ones with ChangeField set are retyped. Missing
        /// indexes are built last, each on its own TrackedThread with its own connection, so this
        /// method returns before they finish. It returns false only when the first Connect fails;
        /// later exceptions are logged and true is still returned.
        /// </summary>
        public bool CheckDatabaseStructure()
        {
            MySqlConnection connection = Connect();
            if (connection == null)
            {
                return false;
            }

            try
            {
                foreach (DBTable table in Tables)
                {
                    if (!DoesTableExist(table, connection))
                    {
                        CreateTable(table, connection);
                    }
                }

                foreach (DBField field in AdditionalFields)
                {
                    if (DoesFieldExist(field, connection) == false)
                    {
                        CreateField(field, connection);
                    }
                    else if (field.ChangeField == true)
                    {
                        ChangeFieldType(field, connection);
                    }
                }

                foreach (DBIndex index in Indexes)
                {
                    if (DoesIndexExist(index, connection) == false)
                    {
                        // The delegate captures the foreach variable index; since C# 5 each
                        // iteration gets its own variable, so each thread builds the index it was
                        // started for.
                        TrackedThread fc_thread = new TrackedThread(delegate ()
                        {
                            try
                            {
                                MySqlConnection thread_connection = Connect();
                                CreateIndex(index, thread_connection);
                            }
                            catch (Exception ex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", ex);
                            }
                        });
                        fc_thread.Name = "SQL Object database check structure";
                        fc_thread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error updating database", ex);
            }

            return true;
        }

        /// <summary>
        /// Reports whether the named column is SQL NULL in the current row; GetOrdinal throws if
        /// the result has no column of that name.
        /// </summary>
        protected bool IsFieldNull(MySqlDataReader reader, string Column)
        {
            int ordinal = reader.GetOrdinal(Column);
            return reader.IsDBNull(ordinal);
        }

        /// <summary>
        /// These readers look up the column by name and return a fallback for NULL instead of
        /// throwing: null for strings, '\0' for chars, false for bools, Int32.MinValue for ints and
        /// DateTime.MinValue for dates. A stored value equal to the fallback reads the same as
        /// NULL.
        /// </summary>
        protected string GetString(MySqlDataReader reader, string Column)
        {
            int ordinal = reader.GetOrdinal(Column);
            if (reader.IsDBNull(ordinal))
            {
                return null;
            }

            return reader.GetString(ordinal);
        }

        protected char GetChar(MySqlDataReader reader, string Column)
        {
            int ordinal = reader.GetOrdinal(Column);
            if (reader.IsDBNull(ordinal))
            {
                return '\0';
            }

            return reader.GetChar(ordinal);
        }

        protected bool GetBool(MySqlDataReader reader, string Column)
        {
            int ordinal = reader.GetOrdinal(Column);
            if (reader.IsDBNull(ordinal))
            {
                return false;
            }

            return reader.GetBoolean(ordinal);
        }


        protected Int32 GetInt32(MySqlDataReader reader, string Column)
        {
            int ordinal = reader.GetOrdinal(Column);
            if (reader.IsDBNull(ordinal))
            {
                return Int32.MinValue;
            }

            return reader.GetInt32(ordinal);
        }

        protected DateTime GetDateTime(MySqlDataReader reader, string Column)
        {
            int ordinal = reader.GetOrdinal(Column);
            if (reader.IsDBNull(ordinal))
            {
                return DateTime.MinValue;
            }

            return reader.GetDateTime(ordinal);
        }
    }
}
