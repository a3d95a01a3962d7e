/*
 * Defines the shared pieces of the central object store: audit records that serialise to JSON and
 * render as pipe-delimited text, the session details those audits copy their IDs from, an abstract
 * object database with optional string encryption and GUID-named local file storage, and a
 * permissions object that maps group IDs to lists of numeric enum values. An audit is built from a
 * SessionDetails, optionally given an embedded object, and passed to RecordAuditDetails. Most
 * permission helpers create a group's list the first time they touch it. The generic string
 * helpers turn stored numbers back into enum members so they can read each member's Abbreviation
 * or ShortName attribute.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Newtonsoft.Json;

using LPRCommon.Security;
using ObvoBex.WebClient.Types;
using LPRCommon.Utility.ErrorHandler;

using LPRCommon.CentralDatabase.Types;


namespace LPRCommon.CentralDatabase.Database
{
    /// <summary>
    /// Only members marked JsonProperty are serialised (OptIn). Action is required when
    /// deserialising, and every other member may be absent.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AuditBase
    {
        /// <summary>
        /// A null session leaves SessionID and UserID at 0, which ActionDescription treats as
        /// absent. SiteToken is not taken from the session and must be set separately.
        /// </summary>
        public AuditBase(SessionDetails session)
        {
            if (session != null)
            {
                this.SessionID = session.SessionID;
                this.UserID = session.UserID;
            }
        }
        [JsonProperty(PropertyName = "action", Required = Required.Always)]
        public AuditActionEnum Action { get; set; }
        [JsonProperty(PropertyName = "userid", Required = Required.Default)]
        public long UserID { get; set; }
        [JsonProperty(PropertyName = "sitetoken", Required = Required.Default)]
        public string SiteToken { get; set; }
        [JsonProperty(PropertyName = "sessionid", Required = Required.Default)]
        public long SessionID { get; set; }
        [JsonProperty(PropertyName = "details", Required = Required.Default)]
        public string Details { get; set; }
        /// <summary>
        /// Newtonsoft writes the Type as its type name string. Together with EmbeddedObject, it
        /// lets GetEmbeddedObject rebuild an object of the original type.
        /// </summary>
        [JsonProperty(PropertyName = "embeddedobjecttype", Required = Required.Default)]
        public Type EmbeddedObjectType { get; set; }
        [JsonProperty(PropertyName = "embeddedobject", Required = Required.Default)]
        public string EmbeddedObject { get; set; }

        /// <summary>
        /// Builds a pipe-terminated list of fields, skipping IDs that are not positive and a null
        /// Details. Example: Action UserLogin, UserID 12, no session and Details null give
        /// "Action:User login|User ID:12|". Derived audits prefix and extend this text.
        /// </summary>
        public virtual string ActionDescription()
        {
            string str = $"Action:{GetEnumDescription(Action)}|";
            str += UserID > 0 ? $"User ID:{UserID.ToString()}|" : "";
            str += SessionID > 0 ? $"Session ID:{SessionID.ToString()}|" : "";
            str += Details != null ? $"Details:{Details}|" : "";
            // VehicleSearch audits expect SetEmbeddedObject to have been called with a
            // VehicleSearchParameters, because the cast below reads its NumberPlate.
            if (Action == AuditActionEnum.VehicleSearch)
            {
                VehicleSearchParameters vsp = (VehicleSearchParameters)GetEmbeddedObject();
                str += vsp != null && vsp.NumberPlate != null ? $"Number Plate:{vsp.NumberPlate}|" : "";
            }
            return str;
        }

        /// <summary>
        /// Records the runtime type before serialising, so GetEmbeddedObject can deserialise to the
        /// same type. Null properties are left out of the JSON. Any failure, including a null obj
        /// whose GetType throws, is logged and clears both fields, so the type and the JSON are
        /// never left disagreeing.
        /// </summary>
        public void SetEmbeddedObject(Object obj)
        {
            try
            {
                EmbeddedObjectType = obj.GetType();

                String str = JsonConvert.SerializeObject(
                    obj, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                EmbeddedObject = str.ToString();
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error embedding object in audit class:" + e.Message, e);
                EmbeddedObjectType = null;
                EmbeddedObject = null;
            }
        }

        /// <summary>
        /// Returns null after logging if deserialisation throws, for example when EmbeddedObject is
        /// null. Callers must be ready for a null result.
        /// </summary>
        public Object GetEmbeddedObject()
        {
            Object embobject = null;
            try
            {
                embobject = JsonConvert.DeserializeObject(EmbeddedObject, EmbeddedObjectType);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error extracting embedded object in audit class:" + e.Message, e);
            }

            return embobject;
        }

        /// <summary>
        /// Returns the Description attribute text of an enum member, or its name when it has none.
        /// The value must be a named member, because the attribute is read from the field of that
        /// name.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            System.ComponentModel.DescriptionAttribute[] attributes =
                (System.ComponentModel.DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        /// <summary>
        /// These Description texts are what ActionDescription prints after "Action:".
        /// </summary>
        public enum AuditActionEnum
        {
            [Description("Insert object into database")]
            InsertObject,
            [Description("Update object in database")]
            UpdateObject,
            [Description("Delete object from database")]
            DeleteObject,

            [Description("User login")]
            UserLogin,
            [Description("User login failure")]
            UserLoginFailure,
            [Description("Site login")]
            SiteLogin,
            [Description("Site login failure")]
            SiteLoginFailure,
            [Description("New network connection.")]
            NewConnection,
            [Description("Connection closed.")]
            ConnectionClosed,
            [Description("Number plate query.")]
            NumberPlateQuery,
            [Description("Vehicle search.")]
            VehicleSearch,
            [Description("Session list query.")]
            SessionListQuery,
            [Description("Audit object query.")]
            AuditObjectQuery,
            [Description("Query camera reads.")]
            CameraStatsQuery,
            [Description("User password reset.")]
            UserPasswordReset,
            [Description("New user registration.")]
            NewUserRegistration,
            [Description("Check for username availability.")]
            IsUsernameAvailable,
            [Description("Update server configuration.")]
            UpdateServerConfiguration,
            [Description("Update DataServer configuration.")]
            UpdateDataServerConfiguration,
            [Description("Report request created.")]
            ReportRequest
        }
    }


    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AuditDatabaseAction : AuditBase
    {
        public AuditDatabaseAction(SessionDetails session) : base(session)
        {
        }

        [JsonProperty(PropertyName = "objectype", Required = Required.Default)]
        public string ObjectType { get; set; }
        [JsonProperty(PropertyName = "objectid", Required = Required.Default)]
        public long ObjectID { get; set; }

        /// <summary>
        /// Prefixes the base text, for example "Database Action:|Action:Insert object into
        /// database|User ID:3|". ObjectType and ObjectID are serialised but do not appear in this
        /// text.
        /// </summary>
        public override string ActionDescription()
        {
            return $"Database Action:|{base.ActionDescription()}";
        }
    }


    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AuditNetworkAction : AuditBase
    {
        public AuditNetworkAction(SessionDetails session) : base(session)
        {
        }

        [JsonProperty(PropertyName = "sourceip", Required = Required.Default)]
        public string SourceIP { get; set; }
        [JsonProperty(PropertyName = "username", Required = Required.Default)]
        public string Username { get; set; }
        /// <summary>
        /// Appends the network fields after the base text. SiteToken is printed only here, never by
        /// the base description.
        /// </summary>
        public override string ActionDescription()
        {
            string str = $"Network Action:|{base.ActionDescription()}";
            str += SourceIP != null ? $"Source IP:{SourceIP}|" : "";
            str += SiteToken != null ? $"Site Token:{SiteToken}|" : "";
            str += Username != null ? $"Username:{Username}|" : "";
            return str;
        }
    }

    /// <summary>
    /// Defaults are zero IDs and empty strings, so audits built from a fresh SessionDetails leave
    /// User ID and Session ID out of their descriptions. SessionName defaults to "&lt;Unknown&gt;".
    /// </summary>
    public class SessionDetails
    {
        public SessionDetails()
        {
            SessionID = 0;
            UserID = 0;
            SiteToken = "";
            UserIP = "";
            Username = "";
            SessionName = "<Unknown>";
        }
        public long SessionID;
        public long UserID;
        public string SiteToken;
        public string UserIP;
        public string Username;
        public string SessionName;
    }

    public class MissingSessionException : Exception
    {
        public MissingSessionException()
        {
        }
    }


    /// <summary>
    /// Empty handle type. The abstract object-table methods take one as an optional connection, and
    /// GetLocalDatabaseConnection returns one.
    /// </summary>
    public class ObjectDatabaceConnection
    {
    }


    /// <summary>
    /// Subclasses implement the storage itself. This base supplies optional string encryption and
    /// local file storage.
    /// </summary>
    public abstract class ObjectDatabaseBaseClass
    {
        protected StringEncryptionClass StringEncryptor;
        public abstract Boolean CreateDatabase(String dbUsername, String dbPassword);
        public abstract void RecordAuditDetails(Int64 objectid, string objectype, AuditBase AuditObj);
        public abstract AuditObjectResults GetAuditObjects(AuditObjectRequest request);
        public abstract AuditObjectResults GetSessionList(AuditObjectRequest request);
        /// <summary>
        /// The object-table methods share optional subtype, connection and tablename parameters,
        /// with tablename defaulting to "object". SelectFromObjectTable puts localconnection before
        /// subtype, unlike insert, delete and update, so positional arguments differ between them.
        /// </summary>
        public abstract long InsertIntoObjectTable(SessionDetails session, string type, string json_str, string subtype = null, ObjectDatabaceConnection localconnection = null, string tablename = "object");
        public abstract Boolean DeleteFromObjectTable(SessionDetails session, long ID, string type, string subtype = null, ObjectDatabaceConnection localconnection = null, string tablename = "object");
        public abstract Boolean UpdateObjectTable(SessionDetails session, long ID, string type, string json_str, string subtype = null, ObjectDatabaceConnection localconnection = null, string tablename = "object");
        public abstract Boolean UpdateObjectTable(SessionDetails session, long ID, WSDBObject obj, ObjectDatabaceConnection localconnection = null, string tablename = "object");
        public abstract string SelectFromObjectTable(SessionDetails session, long ID, string type, ObjectDatabaceConnection localconnection = null, string subtype = null, string tablename = "object");
        public abstract List<String> SelectFromObjectTable(SessionDetails session, string type,ObjectDatabaceConnection localconnection = null, string subtype = null, string tablename = "object");
        public abstract ObjectType StoreObject<ObjectType>(SessionDetails session, ObjectType obj, ObjectDatabaceConnection localconnection = null) where ObjectType : WSDBObject;
        public abstract ObjectType GetObject<ObjectType>(SessionDetails session, long ID, ObjectDatabaceConnection localconnection = null) where ObjectType : WSDBObject;
        public abstract List<ObjectType> GetAllObjects<ObjectType>(SessionDetails session, string subtype = null, ObjectDatabaceConnection localconnection = null) where ObjectType : WSDBObject;
        /// <summary>
        /// Reads one object of type ObjectType by ID and subtype; null when no row matches.
        /// </summary>
        public ObjectType RetrieveObject<ObjectType>(SessionDetails session, long ID, string subtype) where ObjectType : WSDBObject
        {
            string json_str = SelectFromObjectTable(session, ID, typeof(ObjectType).ToString(), null, subtype);
            if (string.IsNullOrEmpty(json_str))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<ObjectType>(json_str);
        }

        /// <summary>
        /// Same as the session form, read under an empty session (no user, no session ID).
        /// </summary>
        public List<ObjectType> GetAllObjects<ObjectType>() where ObjectType : WSDBObject
        {
            return GetAllObjects<ObjectType>(new SessionDetails());
        }

        /// <summary>
        /// An encryptor is created only for a non-empty password. With a null or empty password,
        /// Encrypt and Decrypt return their input unchanged.
        /// </summary>
        public ObjectDatabaseBaseClass(string encryptionpassword = null)
        {
            if ((encryptionpassword != null) && (encryptionpassword.Length>0))
            {
                StringEncryptor = new StringEncryptionClass(encryptionpassword);
            }
            else
            {
                StringEncryptor = null;
            }
        }
        protected String Decrypt(String encrypted)
        {
            string decrypted = encrypted;
            if (StringEncryptor != null)
            {
                decrypted = StringEncryptor.Decrypt(encrypted);
            }
            return decrypted;
        }
        protected String Encrypt(String unencrypted)
        {
            string encrypted = unencrypted;
            if (StringEncryptor != null)
            {
                encrypted = StringEncryptor.Encrypt(encrypted);
            }
            return encrypted;
        }
        public abstract  ObjectDatabaceConnection GetLocalDatabaseConnection();

        /// <summary>
        /// Must name an existing directory before StoreLocalFile or RetrieveLocalFile is called. A
        /// null or missing directory makes both throw DirectoryNotFoundException.
        /// </summary>
        public string LocalFileStorageDirectory { get; set; }
        /// <summary>
        /// Writes content to a new file named by a fresh GUID and returns that GUID, which is the
        /// key RetrieveLocalFile needs to read it back. The directory and name are joined with a
        /// backslash.
        /// </summary>
        public string StoreLocalFile(byte[] content)
        {
            string guid = Guid.NewGuid().ToString();
            if (Directory.Exists(LocalFileStorageDirectory))
            {
                File.WriteAllBytes(LocalFileStorageDirectory + "\\" + guid, content);
            }
            else
            {
                throw new System.IO.DirectoryNotFoundException();
            }
            return guid;
        }
        /// <summary>
        /// Reads the file named GUID from the same directory. A GUID with no matching file makes
        /// File.ReadAllBytes throw rather than return null.
        /// </summary>
        public byte[] RetrieveLocalFile(string GUID)
        {
            byte[] content = null;
            if (Directory.Exists(LocalFileStorageDirectory))
            {
                content = File.ReadAllBytes(LocalFileStorageDirectory + "\\" + GUID);
            }
            else
            {
                throw new System.IO.DirectoryNotFoundException();
            }
            return content;
        }
    }


    /// <summary>
    /// Attached to enum members. GetEnumAbbreviation reads it and falls back to "Unknown" when a
    /// member has none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AbbreviationAttribute : Attribute
    {
        public string Abbreviation { get; set; }

        public AbbreviationAttribute(string abbreviation)
        {
            this.Abbreviation = abbreviation;
        }
    };

    /// <summary>
    /// GetEnumShortName reads this attribute and falls back to an empty string when a member has
    /// none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShortNameAttribute : Attribute
    {
        public string ShortName { get; set; }

        public ShortNameAttribute(string shortname)
        {
            this.ShortName = shortname;
        }
    };


    /// <summary>
    /// Each Permissions entry pairs a group ID with the numeric values of the permission enum
    /// members granted to that group. OwnerID starts at -1 and RequestingUserPermissions starts
    /// empty.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public abstract class PermissionsObject : WSDBObject
    {
        public PermissionsObject() : base()
        {
            Permissions = new List<KeyValuePair<long, List<long>>>();
            OwnerID = -1;
            RequestingUserPermissions = new List<string>();
        }
        [JsonProperty(PropertyName = "permissions", Required = Required.Default)]
        public List<KeyValuePair<long, List<long>>> Permissions { get; set; }
        [JsonProperty(PropertyName = "ownerid", Required = Required.Default)]
        public long OwnerID { get; set; }
        [JsonProperty(PropertyName = "requestinguserpermissions", Required = Required.Default)]
        public List<String> RequestingUserPermissions { get; set; }

        /// <summary>
        /// Used only as a cast target. Unboxing through it turns a permission enum into the numeric
        /// value that is stored and compared.
        /// </summary>
        private enum MyEnum { a, b, c };

        /// <summary>
        /// Empties the group's list but keeps its entry. A group with no entry gets an empty one
        /// added.
        /// </summary>
        public void ClearPermissions(long groupID)
        {
            var board = GetGroupPermissionList(groupID);
            board.Value.Clear();
        }
        /// <summary>
        /// Checks first, so a value is never stored twice for a group. The list returned by
        /// GetGroupPermissionList is the one held in Permissions, so adding to it updates the
        /// object directly.
        /// </summary>
        public void SetPermission(long groupID, Enum permissionEnum)
        {
            if (!CheckGroupPermission(groupID, permissionEnum))
            {
                var board = GetGroupPermissionList(groupID);
                long pv = (long)(MyEnum)(Object)permissionEnum;
                board.Value.Add(pv);
            }
        }

        /// <summary>
        /// Removes one occurrence. Removing an absent permission changes nothing, except that an
        /// unknown group gets an empty entry added.
        /// </summary>
        public void RemovePermission(long groupID, Enum permissionEnum)
        {
            var board = GetGroupPermissionList(groupID);
            long pv = (long)(MyEnum)(Object)permissionEnum;
            board.Value.Remove(pv);
        }

        /// <summary>
        /// Unlike the other helpers, this never adds an entry. List.Find returns a default pair
        /// with a null Value when no group matches, so a missing group and an empty list both give
        /// false. An exception from Find is swallowed and gives the same result.
        /// </summary>
        public bool DoesGroupHaveAnyPermissions(long groupID)
        {
            var board = new KeyValuePair<long, List<long>>(groupID, null);
            try
            {
                board = this.Permissions.Find(gid => gid.Key == groupID);
            }
            catch (Exception ex)
            {
            }
            if (board.Value == null)
            {
                return false;
            }

            if (board.Value.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans the group's values one by one. As with GetGroupPermissionList, asking about an
        /// unknown group adds an empty entry and returns false.
        /// </summary>
        public bool CheckGroupPermission(long groupID, Enum permissionEnum)
        {
            var board = GetGroupPermissionList(groupID);
            long pv = (long)(MyEnum)(Object)permissionEnum;
            foreach (var permission in board.Value)
            {
                if (permission == pv)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the group's entry, adding an empty one when Find yields the default pair with a
        /// null Value. The pair's Value is the same List stored in Permissions, so callers edit it
        /// in place. Find errors are logged, and then the empty entry is added.
        /// </summary>
        KeyValuePair<long, List<long>> GetGroupPermissionList(long groupID)
        {
            var board = new KeyValuePair<long, List<long>>(groupID, null);
            try
            {
                board = this.Permissions.Find(gid => gid.Key == groupID);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "GetGroupPermissionList: " + ex.Message, ex);
            }
            if (board.Value == null)
            {
                board = new KeyValuePair<long, List<long>>(groupID, new List<long> { });
                this.Permissions.Add(board);
            }
            return board;
        }
        /// <summary>
        /// Joins the ShortName of each value stored for the group with ", "; for example, two
        /// values whose short names are "View" and "Edit" give "View, Edit". Values are not
        /// deduplicated, and a member without a ShortName adds an empty item. The struct and
        /// IConvertible constraint does not guarantee an enum, hence the runtime check.
        /// </summary>
        protected String GetGroupPermissionsAsHumanString<T>(long group) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            string permissions = "";

            foreach(var perm in Permissions)
            {
                if (group == perm.Key)
                {
                    foreach (var permission in perm.Value)
                    {
                        var myenum = (Enum)(System.Enum.ToObject(typeof(T), permission));
                        string humanstring = GetEnumShortName(myenum);
                        if (permissions.Length > 0)
                        {
                            permissions += ", ";
                        }
                        permissions += humanstring;
                    }
                }
            }
            return permissions;
        }
        /// <summary>
        /// Gives the GetGroupsPermissionsAsString result for a single group, joined with ", ". It
        /// therefore uses abbreviations and has duplicates removed.
        /// </summary>
        protected String GetGroupPermissionsAsString<T>(long group) where T : struct, IConvertible
        {
            List<long> groups = new List<long>();
            groups.Add(group);
            var permissions = this.GetGroupsPermissionsAsString<T>(groups);
            string perms = "";
            foreach (var permission in permissions)
            {
                if (perms.Length > 0)
                {
                    perms += ", ";
                }
                perms += permission;
            }
            return perms;
        }
        /// <summary>
        /// Collects the abbreviations of every value held by any listed group, keeping the first
        /// occurrence of each, so a permission shared by two groups appears once. Members without
        /// an Abbreviation all map to "Unknown", which is also kept only once.
        /// </summary>
        protected List<string> GetGroupsPermissionsAsString<T>(List<long> groups) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            List<String> permissions = new List<String>();
            foreach (var perm in Permissions)
            {
                if (groups.Exists(v => v == perm.Key))
                { 
                    foreach (var permission in perm.Value)
                    {
                        var myenum = (Enum)(System.Enum.ToObject(typeof(T), permission));
                        string Abbr = GetEnumAbbreviation(myenum);
                        if (!permissions.Exists(str => str == Abbr))
                        {
                            permissions.Add(Abbr);
                        }
                    }
                }
            }
            return permissions;
        }
        /// <summary>
        /// Lists the abbreviation of every member of T in Enum.GetValues order, without removing
        /// duplicates.
        /// </summary>
        protected List<string> GetAllPermissionsAsString<T>() where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

                List<String> permissions = new List<String>();
            foreach (T i in Enum.GetValues(typeof(T)).Cast<T>())
            {
                var myenum = (Enum)(System.Enum.ToObject(typeof(T), i));
                string Abbr = GetEnumAbbreviation(myenum);
                permissions.Add(Abbr);
            }
            return permissions;
        }

        /// <summary>
        /// Same lookup as AuditBase.GetEnumDescription: the Description text, or the member name
        /// when there is none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            System.ComponentModel.DescriptionAttribute[] attributes =
                (System.ComponentModel.DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        public static string GetEnumAbbreviation(Enum value)
        {
            AbbreviationAttribute[] attributes =
                (AbbreviationAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(AbbreviationAttribute), false);

            return attributes.Length > 0 ? attributes[0].Abbreviation : "Unknown";
        }

        public static string GetEnumShortName(Enum value)
        {
            ShortNameAttribute[] attributes =
        (ShortNameAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(ShortNameAttribute), false);

            return attributes.Length > 0 ? attributes[0].ShortName : "";
        }

        /// <summary>
        /// Non-generic forms of the protected permission helpers, left for subclasses to implement.
        /// </summary>
        public abstract string GetGroupPermissionsAsHumanString(long group);
        public abstract string GetGroupPermissionsAsString(long group);
        public abstract List<string> GetGroupsPermissionsAsString(List<long> groups);
        public abstract List<string> GetAllPermissionsAsString();
    }
}
