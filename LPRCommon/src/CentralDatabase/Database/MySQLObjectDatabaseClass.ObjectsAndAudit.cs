/*
 * Opens connections and carries out the object store's reads and writes. Objects are serialized to
 * JSON with Newtonsoft.Json, encrypted, and kept in the object table, keyed by auto-increment ID,
 * .NET type name and an optional subtype. Every insert, update and soft delete also writes an
 * audit row through RecordAuditDetails, and the audit table can be listed per session or
 * summarised by session. StoreObject, GetObject and GetAllObjects sit on top of the Insert, Update
 * and Select methods. Those methods either open and close their own connection or use one from
 * GetLocalDatabaseConnection, which stays with the caller. Failures are logged and come back as 0,
 * false, empty or default results; the insert, update and delete methods throw
 * MissingSessionException on a null session.
 */
using LPRCommon.CentralDatabase.Types;
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography;
using LPRCommon.Utility.ErrorHandler;
using ObvoBex.WebClient.Types;
using MySql.Data.MySqlClient;
using LPRCommon.Utility.SystemTools;
using MySql.Data.Types;
using System.Data.Common;
using System.Threading;

namespace LPRCommon.CentralDatabase.Database
{
    public partial class MySQLObjectDatabaseClass : ObjectDatabaseBaseClass
    {
        /// <summary>
        /// encryptionpassword goes to the base constructor; the default is null.
        /// </summary>
        public MySQLObjectDatabaseClass(string encryptionpassword = null) : base(encryptionpassword)
        {
        }

        /// <summary>
        /// Same as CheckDatabaseStructure; CreateDatabase calls it right after creating the schema.
        /// </summary>
        public bool CheckDatabase()
        {
            return CheckDatabaseStructure();
        }

        /// <summary>
        /// Opens a new connection from the four properties on every call; the caller owns it and
        /// must close it. Error 1042, reported as an unreachable server, is retried every 5
        /// seconds. After the first try up to 30 retries follow, so about 150 seconds of waiting
        /// pass before null is returned. Any other error, including 0 and 1045, is logged once and
        /// returns null at once.
        /// </summary>
        public MySqlConnection Connect()
        {
            string connect_str = "SERVER=" + Server + ";DATABASE=" + Database +
                            ";UID=" + Username + ";PASSWORD=" + Password + ";";

            bool needs_retry = false;
            int retry_attempt = 0;
            int retry_count_limit = 30;
            do
            {
                needs_retry = false;

                try
                {
                    MySqlConnection conn = new MySqlConnection(connect_str);
                    conn.Open();
                    return conn;

                }
                catch (MySqlException ex)
                {
                    switch (ex.Number)
                    {
                        case 0:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Cannot connect to the MySQL Server, please check the server/database/useranme/password combination.");
                            break;

                        case 1042:
                            // The logged count runs from 0/30 on the first failure up to 30/30 on
                            // the last, which is not retried.
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database server, attempt " + retry_attempt.ToString() +
                                    "/" + retry_count_limit.ToString() + " - " + Server + " - " + Database + ".");
                            if (retry_attempt < retry_count_limit)
                            {
                                retry_attempt++;
                                needs_retry = true;
                                Thread.Sleep(5000);
                            }
                            break;

                        case 1045:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Invalid username/password, please try again");
                            break;

                        default:
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "MySQL Error:" + ex.Message, ex);
                            break;                        
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to database.", ex);
                }
            }
            while (needs_retry == true);

            return null;
        }

        /// <summary>
        /// Seeds a new database with a super administrator user, a group containing that user, and
        /// a ServerConfiguration that points at both. The user is stored first so its DatabaseID
        /// exists for the group's member list, and both IDs must exist before the configuration is
        /// stored. The session's UserID of -1 makes RecordAuditDetails skip these writes, so
        /// seeding leaves no audit rows.
        /// </summary>
        protected void InsertDefaultValues(MySqlConnection connection)
        {
            SessionDetails session = new SessionDetails();
            session.UserID = -1;

            User super = new User();
            super.UserName = "administrator";
            super.Password = "p4ssw0rd";
            super.FirstName = "Super";
            super.Surname = "Administrator";
            super = StoreObject(session, super);

            UserGroup group = new UserGroup();
            group.GroupName = "Super Administrators";
            group.MemberIDs.Add(super.DatabaseID);
            group = StoreObject(session, group);

            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Super admin:" + super.DatabaseID.ToString() + " Group:" + group.DatabaseID.ToString());

            ServerConfiguration config = new ServerConfiguration();
            config.AdministratorEmail = "";
            config.SuperAdministratorGroupID = group.DatabaseID;
            config.SuperAdministratorID = super.DatabaseID;
            StoreObject(session, config);
        }

        /// <summary>
        /// Writes one audit row holding the serialized AuditObj, its runtime type name, the user,
        /// the site token and the session, with the JSON encrypted like object rows. A UserID of -1
        /// turns auditing off for that call. A serialization or database failure is logged and
        /// swallowed, so the change that triggered the audit still counts as done. This method
        /// always opens and closes its own connection.
        /// </summary>
        public override void RecordAuditDetails(long objectid, string objectype, AuditBase AuditObj)
        {
            if (AuditObj.UserID == -1)
            {
                return;
            }
            string json_type = "";
            string str_json = "";
            if (AuditObj != null)
            {
                try
                {
                    // The full runtime type name is stored in JSONObjectType and returned as
                    // AuditObjectType by GetAuditObjects.
                    json_type = AuditObj.GetType().ToString();
                    str_json = JsonConvert.SerializeObject(AuditObj).ToString();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                    return;
                }
            }

            string query_text = "";
            MySqlConnection conn = null;
            try
            {

                conn = Connect();
                if (conn != null)
                {
                    query_text = "INSERT INTO audit (UserID, SiteToken, SessionID, JSONObjectType, JSON) VALUES (?userid, ?sitetoken, ?sessionid, ?jsonobjtype, ?json);";

                    MySqlCommand cmd = new MySqlCommand(query_text, conn);
                    // UserID 0 is stored as SQL NULL; the readers below then skip setting UserID
                    // on the record.
                    if (AuditObj.UserID == 0)
                        cmd.Parameters.AddWithValue("userid", null);
                    else
                        cmd.Parameters.AddWithValue("userid", AuditObj.UserID);
                    cmd.Parameters.AddWithValue("sitetoken", AuditObj.SiteToken);
                    cmd.Parameters.AddWithValue("sessionid", AuditObj.SessionID);
                    cmd.Parameters.AddWithValue("jsonobjtype", json_type);
                    cmd.Parameters.AddWithValue("json", Encrypt(str_json));
                    cmd.ExecuteNonQuery();
                    Int64 audit_id = cmd.LastInsertedId;
                }

            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// Returns every audit row for request.QuerySessionID, with the JSON decrypted back to text
        /// and the stored type name. A row that fails to read or decrypt is logged and skipped, so
        /// the result can hold fewer records than the table has. A failed connection gives an empty
        /// result.
        /// </summary>
        public override AuditObjectResults GetAuditObjects(AuditObjectRequest request)
        {
            AuditObjectResults results = new AuditObjectResults();

            string query_text = "";
            MySqlConnection conn = null;
            try
            {
                conn = Connect();
                if (conn != null)
                {
                    query_text = "SELECT * FROM audit ";
                    query_text += "WHERE SessionID = " + request.QuerySessionID.ToString();

                    MySqlCommand cmd = new MySqlCommand(query_text, conn);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                AuditRecord auditrecord = new AuditRecord();
                                auditrecord.RecordTime = reader.GetDateTime("RecordTime");
                                auditrecord.SessionID = reader.GetInt64("Sessionid");
                                int ordinal = reader.GetOrdinal("userid");
                                if (!reader.IsDBNull(ordinal))
                                {
                                    auditrecord.UserID = reader.GetInt32("UserID");
                                }
                                ordinal = reader.GetOrdinal("sitetoken");
                                if (!reader.IsDBNull(ordinal))
                                {
                                    auditrecord.SiteToken = reader.GetString("sitetoken");
                                }

                                auditrecord.AuditObjectJson = Decrypt(reader.GetString("JSON"));
                                auditrecord.AuditObjectType = reader.GetString("JSONObjectType");

                                results.Records.Add(auditrecord);
                            }
                            catch (Exception ex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
            }

            return results;
        }

        /// <summary>
        /// Summarises audit sessions between request.Start and request.End, one row per SessionID,
        /// with the highest UserID, the earliest RecordTime and a SiteToken, newest session ID
        /// first. When QueryUserID is not -1, only that user's rows are counted. The QueryType then
        /// filters the summaries in code.
        /// </summary>
        public override AuditObjectResults GetSessionList(AuditObjectRequest request)
        {
            AuditObjectResults results = new AuditObjectResults();

            string query_text = "";
            MySqlConnection conn = null;
            try
            {
                Boolean return_site_sessions = false;
                Boolean return_user_sessions = false;

                // UserSession keeps summaries with a UserID above 0, SiteSession keeps those with
                // a non-null SiteToken, and AllSessions keeps either. Any other QueryType leaves
                // both flags false and returns nothing. For example, under SiteSession a session
                // with UserID 5 and no SiteToken is dropped, while one with a SiteToken is kept
                // whatever its UserID.
                if (request.QueryType == AuditObjectRequest.QueryTypeEnum.Session)
                {
                    return_site_sessions = true;
                    return_user_sessions = true;
                }
                else
                {
                    if (request.QueryType == AuditObjectRequest.QueryTypeEnum.SiteSession)
                    {
                        return_site_sessions = true;
                    }
                    if (request.QueryType == AuditObjectRequest.QueryTypeEnum.UserSession)
                    {
                        return_user_sessions = true;
                    }
                }

                conn = Connect();
                if (conn != null)
                {
                    query_text = "SELECT HIGH_PRIORITY SessionID, Max(UserID) as UserID, MIN(RecordTime) as RecordTime, SiteToken FROM audit ";
                    // Both bounds are formatted as yyyy-MM-dd HH:mm:ss and parsed back by
                    // STR_TO_DATE with the matching pattern, so the range includes both ends to
                    // the second.
                    query_text += "WHERE RecordTime >= STR_TO_DATE('" + request.Start.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') ";
                    query_text += " AND RecordTime <= STR_TO_DATE('" + request.End.ToString("yyyy-MM-dd HH:mm:ss") + "', '%Y-%m-%d %H:%i:%s') ";
                    if (request.QueryUserID != -1)
                    {
                        query_text += " AND Userid = " + request.QueryUserID.ToString()  + " ";
                    }
                    query_text += "group by SessionID order by SessionID DESC; ";

                    MySqlCommand cmd = new MySqlCommand(query_text, conn) { CommandTimeout = 30000}; //might take a  while if start and end date is far apart

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                AuditRecord auditrecord = new AuditRecord();
                                auditrecord.RecordTime = reader.GetDateTime("RecordTime");
                                auditrecord.SessionID = reader.GetInt64("Sessionid");
                                int ordinal = reader.GetOrdinal("userid");
                                if (!reader.IsDBNull(ordinal))
                                {
                                    auditrecord.UserID = reader.GetInt32("UserID");
                                }

                                ordinal = reader.GetOrdinal("sitetoken");
                                if (!reader.IsDBNull(ordinal))
                                {
                                    auditrecord.SiteToken = reader.GetString("sitetoken");
                                }

                                if ((auditrecord.UserID > 0 && return_user_sessions == true) ||
                                    (auditrecord.SiteToken != null && return_site_sessions == true))
                                {
                                    results.Records.Add(auditrecord);
                                }
                            }
                            catch (Exception ex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
            }

            return results;
        }

        /// <summary>
        /// Adds one row with the type name, subtype and encrypted JSON, then audits the insert. It
        /// returns the new auto-increment ID, or 0 when no connection could be opened or any step
        /// failed. When localconnection is given, its DatabaseConnection is used and left open;
        /// otherwise a connection is opened here and closed in finally.
        /// </summary>
        public override long InsertIntoObjectTable(SessionDetails session, string type, string json_str, string subtype = null,
            ObjectDatabaceConnection localconnection = null, string tablename = "object")
        {
            if (session == null)
            {
                throw new MissingSessionException();
            }

            Int64 ret = 0;

            string query_text = "";
            MySqlConnection conn = null;
            try
            {
                if (localconnection == null)
                {
                    conn = Connect();
                }
                else
                {
                    // A local connection is expected to be a MySQLObjectDatabaseConnect; its
                    // connection stays open for the caller.
                    conn = (localconnection as MySQLObjectDatabaseConnect).DatabaseConnection;
                }
                if (conn != null)
                {
                    query_text = "INSERT INTO " + tablename + " (ObjectType, SubType, JSON) VALUES (?type,?subtype, ?json)";

                    MySqlCommand cmd = new MySqlCommand(query_text, conn);
                    cmd.Parameters.AddWithValue("type", type);
                    cmd.Parameters.AddWithValue("subtype", subtype);
                    cmd.Parameters.AddWithValue("json", Encrypt(json_str));
                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the ID that MySQL gave this row on this connection; the
                    // audit entry is written only once it is known.
                    ret = cmd.LastInsertedId;

                    AuditDatabaseAction audit = new AuditDatabaseAction(session);
                    audit.ObjectID = ret;
                    audit.ObjectType = type;
                    audit.Action = AuditBase.AuditActionEnum.InsertObject;
                    // The audit row is written over a separate connection that RecordAuditDetails
                    // opens, not over the one used for the insert.
                    RecordAuditDetails(ret, type, audit);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
            }
            finally
            {
                // Only a connection opened in this method is closed; a caller-supplied one stays
                // open.
                if (localconnection == null)
                {
                    if (conn != null)
                    {
                        conn.Close();
                        conn = null;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Soft delete: sets Deleted=1 on the row that matches ID and type, and subtype when given,
        /// instead of removing it. The select methods filter on Deleted=0, so the object vanishes
        /// from reads but stays in the table. It returns true once the statement runs, whether or
        /// not a row matched, and records the delete in the audit trail either way.
        /// </summary>
        public override bool DeleteFromObjectTable(SessionDetails session, Int64 ID, string type, string subtype = null,
            ObjectDatabaceConnection localconnection = null, string tablename = "object")
        {
            if (session == null)
            {
                throw new MissingSessionException();
            }

            bool ret = false;

            string query_text = "";
            MySqlConnection conn = null;
            try
            {
                if (localconnection == null)
                {
                    conn = Connect();
                }
                else
                {
                    conn = (localconnection as MySQLObjectDatabaseConnect).DatabaseConnection;
                }
                if (conn != null)
                {
                    // With subtype null the text is UPDATE object SET Deleted=1 WHERE ID=?id AND
                    // ObjectType=?type; a subtype adds AND SubType=?subtype together with its
                    // parameter.
                    query_text = "UPDATE " + tablename + " SET Deleted=1 WHERE ID=?id AND ObjectType=?type";
                    if (subtype != null)
                    {
                        query_text += " AND SubType=?subtype";
                    }

                    MySqlCommand cmd = new MySqlCommand(query_text, conn);
                    cmd.Parameters.AddWithValue("type", type);
                    if (subtype != null)
                    {
                        cmd.Parameters.AddWithValue("subtype", subtype);
                    }
                    cmd.Parameters.AddWithValue("id", ID);

                    cmd.ExecuteNonQuery();
                    ret = true;

                    AuditDatabaseAction audit = new AuditDatabaseAction(session);
                    audit.ObjectID = ID;
                    audit.ObjectType = type;
                    audit.Action = AuditBase.AuditActionEnum.DeleteObject;
                    RecordAuditDetails(ID, type, audit);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
            }
            finally
            {
                if (localconnection == null)
                {
                    if (conn != null)
                    {
                        conn.Close();
                        conn = null;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Serializes obj and passes its runtime type name and SubType to the string overload, so
        /// the type written matches what StoreObject writes.
        /// </summary>
        public override bool UpdateObjectTable(SessionDetails session, Int64 ID, WSDBObject obj,
            ObjectDatabaceConnection localconnection = null, string tablename = "object")
        {
            string str_json = JsonConvert.SerializeObject(obj);
            string type = str_json.ToString();

            string obj_type = (obj as object).GetType().ToString();
            string subtype = obj.SubType;
            return UpdateObjectTable(session, ID, obj_type, str_json, subtype, localconnection, tablename);
        }

        /// <summary>
        /// Replaces the encrypted JSON of the row that matches ID, type and, when given, subtype,
        /// then audits the change. It returns true whenever the statement runs, whether or not a
        /// row matched, and false on a null connection or an error. The WHERE clause does not test
        /// Deleted, so a soft-deleted row can still be updated.
        /// </summary>
        public override bool UpdateObjectTable(SessionDetails session, Int64 ID, string type, string json_str,
            string subtype = null, ObjectDatabaceConnection localconnection = null, string tablename = "object")
        {
            if (session == null)
            {
                throw new MissingSessionException();
            }

            bool ret = false;

            string query_text = "";
            MySqlConnection conn = null;
            try
            {
                if (localconnection == null)
                {
                    conn = Connect();
                }
                else
                {
                    conn = (localconnection as MySQLObjectDatabaseConnect).DatabaseConnection;
                }
                if (conn != null)
                {
                    query_text = "UPDATE " + tablename + " SET JSON=?json WHERE ID=?id AND ObjectType=?type";
                    if (subtype != null)
                    {
                        query_text += " AND SubType=?subtype";
                    }

                    MySqlCommand cmd = new MySqlCommand(query_text, conn);
                    if (subtype != null)
                    {
                        cmd.Parameters.AddWithValue("subtype", subtype);
                    }
                    cmd.Parameters.AddWithValue("type", type);
                    cmd.Parameters.AddWithValue("id", ID);
                    cmd.Parameters.AddWithValue("json", Encrypt(json_str));
                    cmd.ExecuteNonQuery();

                    ret = true;

                    AuditDatabaseAction audit = new AuditDatabaseAction(session);
                    audit.ObjectID = ID;
                    audit.ObjectType = type;
                    audit.Action = AuditBase.AuditActionEnum.UpdateObject;
                    RecordAuditDetails(ID, type, audit);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
            }
            finally
            {
                if (localconnection == null)
                {
                    if (conn != null)
                    {
                        conn.Close();
                        conn = null;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the decrypted JSON of the non-deleted row that matches ID, type and optional
        /// subtype. With no match, no connection or an error, the result is the empty string; if
        /// several rows matched, the last one read would win. Unlike insert, update and delete,
        /// subtype comes after localconnection in the parameter list.
        /// </summary>
        public override string SelectFromObjectTable(SessionDetails session, Int64 ID, string type,
            ObjectDatabaceConnection localconnection = null, string subtype = null, string tablename = "object")
        {
            string ret = "";

            string query_text = "";
            MySqlConnection conn = null;
            try
            {
                if (localconnection == null)
                {
                    conn = Connect();
                }
                else
                {
                    conn = (localconnection as MySQLObjectDatabaseConnect).DatabaseConnection;
                }
                if (conn != null)
                {
                    query_text = "SELECT json FROM " + tablename + " WHERE ID=?id AND ObjectType=?type AND Deleted=0";
                    if (subtype != null)
                    {
                        query_text += " AND SubType=?subtype";
                    }

                    MySqlCommand cmd = new MySqlCommand(query_text, conn);
                    cmd.Parameters.AddWithValue("type", type);
                    if (subtype != null)
                    {
                        cmd.Parameters.AddWithValue("subtype", subtype);
                    }
                    cmd.Parameters.AddWithValue("id", ID);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // GetString turns a NULL JSON column into null before Decrypt receives
                            // it.
                            ret = Decrypt(GetString(reader, "json"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
            }
            finally
            {
                if (localconnection == null)
                {
                    if (conn != null)
                    {
                        conn.Close();
                        conn = null;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the decrypted JSON of every non-deleted row of the given type, filtered by
        /// subtype when one is given, in the order the server returns them. It opens its own
        /// connection and closes it after the try. An error partway through leaves the list with
        /// the rows read before it.
        /// </summary>
        public override List<string> SelectFromObjectTable(SessionDetails session, string type,
            ObjectDatabaceConnection localconnection = null, string subtype = null, string tablename = "object")
        {
            List<string> ret = new List<string>();
            string query_text = "";
            MySqlConnection conn = null;
            try
            {
                conn = Connect();
                if (conn != null)
                {
                    query_text = "SELECT json FROM " + tablename + " WHERE ObjectType=?type AND Deleted=0";
                    if (subtype != null)
                    {
                        query_text += " AND SubType=?subtype";
                    }

                    MySqlCommand cmd = new MySqlCommand(query_text, conn);
                    cmd.Parameters.AddWithValue("type", type);
                    if (subtype != null)
                    {
                        cmd.Parameters.AddWithValue("subtype", subtype);
                    }
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string json_str = GetString(reader, "json");
                            string raw_decrypt = Decrypt(json_str);
                            ret.Add(raw_decrypt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, query_text);
            }
            if (conn != null)
            {
                conn.Close();
            }

            return ret;
        }

        /// <summary>
        /// Saves obj and returns it with DatabaseID set. A DatabaseID of 0 means the object is not
        /// stored yet: it is inserted to get an ID, serialized again with that ID and written back,
        /// so the stored JSON carries its own DatabaseID. For example, a new User inserted as row 7
        /// gets DatabaseID 7, and its JSON is rewritten to include 7. Any other DatabaseID updates
        /// that row directly. A false update gives default(ObjectType); an exception is logged and
        /// the original obj is returned.
        /// </summary>
        public override ObjectType StoreObject<ObjectType>(SessionDetails session, ObjectType obj, ObjectDatabaceConnection localconnection = null)
        {
            try
            {
                string str_json = JsonConvert.SerializeObject(obj).ToString();
                // The runtime type name is stored here, but GetObject and GetAllObjects look rows
                // up by typeof(ObjectType), so they match only when obj's runtime type is exactly
                // ObjectType.
                string type = (obj as object).GetType().ToString();
                string subtype = obj.SubType;

                if (obj.DatabaseID == 0)
                {
                    Int64 id = InsertIntoObjectTable(session, type, str_json, subtype, localconnection);
                    if (id == 0)
                    {
                        return default(ObjectType);
                    }
                    obj.DatabaseID = id;
                    str_json = JsonConvert.SerializeObject(obj).ToString();
                    if (UpdateObjectTable(session, obj.DatabaseID, type, str_json, subtype, localconnection))
                    {
                        return obj;
                    }
                    return default(ObjectType);
                }
                else
                {
                    if (UpdateObjectTable(session, obj.DatabaseID, type, str_json, subtype, localconnection))
                    {
                        return obj;
                    }
                    return default(ObjectType);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
            }

            return obj;
        }

        /// <summary>
        /// Looks the row up by the generic type's full name and deserializes its JSON; rows stored
        /// under a derived runtime type are not found.
        /// </summary>
        public override ObjectType GetObject<ObjectType>(SessionDetails session, Int64 ID, ObjectDatabaceConnection localconnection = null)
        {
            string type = typeof(ObjectType).ToString();
            string json_str = SelectFromObjectTable(session, ID, type, localconnection);
            if (json_str != null)
            {
                return JsonConvert.DeserializeObject<ObjectType>(json_str);
            }
            return default(ObjectType);
        }

        /// <summary>
        /// Deserializes every non-deleted row stored under ObjectType's full name, filtered by
        /// subtype when one is given; each JSON string becomes one object, in the same order.
        /// </summary>
        public override List<ObjectType> GetAllObjects<ObjectType>(SessionDetails session, string subtype = null, ObjectDatabaceConnection localconnection = null)
        {
            string type = typeof(ObjectType).ToString();
            List<ObjectType> ret = new List<ObjectType>();
            List<string> json_strings = SelectFromObjectTable(session, type, localconnection, subtype);
            foreach (string json_str in json_strings)
            {
                ObjectType obj = JsonConvert.DeserializeObject<ObjectType>(json_str);
                ret.Add(obj);
            }
            return ret;
        }

        /// <summary>
        /// Opens a connection that the caller can pass as localconnection to several calls; the
        /// caller owns it and must close it. When Connect fails, null is returned instead of a
        /// wrapper around a null connection.
        /// </summary>
        public override ObjectDatabaceConnection GetLocalDatabaseConnection()
        {
            MySQLObjectDatabaseConnect ret = new MySQLObjectDatabaseConnect();
            ret.DatabaseConnection = Connect();
            if (ret.DatabaseConnection == null)
            {
                return null;
            }
            return ret;
        }
    }
}
