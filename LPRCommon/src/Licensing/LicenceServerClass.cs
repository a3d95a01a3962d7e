/*
 * Runs an HTTP licence server that accepts multipart POST requests, matches the licence data they
 * carry against LicenceEntry records kept in a MySQL-backed object database, and writes back a
 * result. The constructor opens the database and loads or creates the single preferences record.
 * Start then runs a listener thread whose loop hands each incoming context to the thread pool,
 * where ProcessHTTPRequest routes it by URL. Requests ending in newlicence.php carry encrypted
 * JSON parts and get an encrypted JSON LicenceActionResult back. Other requests ending in
 * licence.php carry plain form fields and get pipe-delimited text. Both paths share the static
 * listener, the static string encryptor and the database helpers such as RequestExpiryDate,
 * RequestTrialKey and GenerateLicenceKey.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.Config;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Security;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using Newtonsoft.Json;

namespace LPRCommon.Licensing
{
   /// <summary>
   /// Holds the wire types for both request protocols as nested classes. It also holds the server
   /// state: one database helper, one preferences record and a listener that is static and so
   /// shared by all instances.
   /// </summary>
   public class LicenceServerClass
    {

      /// <summary>
      /// Credentials plus the operation a client asks for. With opt-in serialization only the three
      /// marked members travel, as "username", "password" and "action". IsAdminUser compares
      /// Username and Password for the administrative actions; the other actions ignore them.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class LicenceAction
      {
         [JsonPropertyAttribute("username", Required = Required.Default)]
         public string Username { get; set; }
         [JsonPropertyAttribute("password", Required = Required.Default)]
         public string Password { get; set; }
         /// <summary>
         /// With Json.NET's default settings, as used by JSONSerialise, these values are written as
         /// integers. Reordering or inserting members therefore changes what the numbers already
         /// sent by clients mean.
         /// </summary>
         public enum LicenceActionEnum
         {
            RequestExpiryDate,
            RequestTrialKey,
            GetAllKeys,
            UpdateLicenceKey,
            CreateLicenceKey,
            DeleteLicenceKey,
            GetLicence,
            ConnectedCameras,
            GetConnectedCameras,
            Login,
            GetPreferences,
            UpdatePreferences
         }
         [JsonPropertyAttribute("action", Required = Required.Default)]
         public LicenceActionEnum Action { get; set; }
      }

      /// <summary>
      /// Reply envelope for the encrypted protocol. The handler sets Result to "OK", "Error",
      /// "Unlicensed" or "Permission Denied". Type holds the payload's CLR type name, and Data
      /// holds that payload already serialized to a JSON string, so a client decodes JSON twice.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class LicenceActionResult
      {
         [JsonPropertyAttribute("result", Required = Required.Always)]
         public string Result { get; set; }
         [JsonPropertyAttribute("type", Required = Required.Default)]
         public string Type { get; set; }
         [JsonPropertyAttribute("data", Required = Required.Default)]
         public string Data { get; set; }
         [JsonPropertyAttribute("errormessage", Required = Required.Default)]
         public string ErrorMessage { get; set; }
      }

      /// <summary>
      /// One camera's name and read count. The constructor starts Name as an empty string rather
      /// than null.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class CameraReadDetail : ObvoBex.WebClient.Types.WSDBObject
      {
         public CameraReadDetail()
         {
            Name = "";
            Reads = 0;
         }
         [JsonPropertyAttribute("name", Required = Required.Always)]
         public string Name { get; set; }
         [JsonPropertyAttribute("reads", Required = Required.Always)]
         public int Reads { get; set; }
      }

      /// <summary>
      /// Daily camera report from a client. Older clients send parallel Cameras and CameraReads
      /// lists; newer ones send ReadDetails. The server keeps one object per licence key and Date,
      /// found through the SubType string that RecordConnectedCameras builds.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class ConnectedCameras : ObvoBex.WebClient.Types.WSDBObject
      {
         public ConnectedCameras()
         {
            Cameras = new List<string>();
            CameraReads = new List<int>();
            ReadDetails = new List<CameraReadDetail>();
         }

         /// <summary>
         /// Folds the old parallel lists into ReadDetails by pairing Cameras[i] with
         /// CameraReads[i], then empties both old lists. It only acts when ReadDetails is empty and
         /// both old lists have entries, so a second call, or a call on a new-format object, does
         /// nothing. CameraReads must hold at least as many entries as Cameras. Example: Cameras
         /// ["A","B"] with CameraReads [5,7] gives ReadDetails {A,5},{B,7} and two empty old lists.
         /// </summary>
         public void UpgradeToNewFormat()
         {
            if ( ReadDetails.Count == 0 && Cameras.Count > 0 && CameraReads.Count > 0)
            {
               for (int i = 0; i <Cameras.Count; ++i)
               {
                  CameraReadDetail ccr = new CameraReadDetail();
                  ccr.Name = Cameras[i];
                  ccr.Reads = CameraReads[i];
                  ReadDetails.Add(ccr);
               }
               Cameras.Clear();
               CameraReads.Clear();
            }
         }
         /// <summary>
         /// Date selects the day bucket. RecordConnectedCameras formats it as -yyyy-MM-dd to build
         /// the storage subtype, so only its date part tells records apart.
         /// </summary>
         [JsonPropertyAttribute("date", Required = Required.Always)]
         public DateTime Date { get; set; }
         [JsonPropertyAttribute("cameras", Required = Required.Default)]
         public List<string> Cameras { get; set; }
         [JsonPropertyAttribute("camerareads", Required = Required.Default)]
         public List<int> CameraReads { get; set; }
         [JsonPropertyAttribute("camerareaddetails", Required = Required.Default)]
         public List<CameraReadDetail> ReadDetails { get; set; }

      }

      /// <summary>
      /// Server-wide settings stored as a single object in the database. The constructor keeps the
      /// first one found, and GetPreferences returns it to admin users.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class PreferencesClass : ObvoBex.WebClient.Types.WSDBObject
      {
         [JsonPropertyAttribute("forums", Required = Required.Always)]
         public List<PhpBBForumClass> Forums { get; set; }
         public PreferencesClass()
         {
            Forums = new List<PhpBBForumClass>();
         }
      }

      /// <summary>
      /// Wrapper that lets the GetAllKeys reply serialize a list of licences as one object under
      /// "list".
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class LicenceEntryList
      {
         [JsonPropertyAttribute("list", Required = Required.Always)]
         public List<LicenceEntry>  List { get; set; }
      }

      /// <summary>
      /// Request for daily camera reports. LicenceKey picks the licence, and the
      /// GetConnectedCameras action walks from StartDate to EndDate one day at a time with both
      /// ends included.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class ConnectedCamerasQuery 
      {
         [JsonPropertyAttribute("licencekey", Required = Required.Always)]
         public string LicenceKey { get; set; }
            [JsonPropertyAttribute("startdate", Required = Required.Always)]
         public DateTime StartDate { get; set; }
         [JsonPropertyAttribute("enddate", Required = Required.Always)]
         public DateTime EndDate { get; set; }
      }

      /// <summary>
      /// Reply to GetConnectedCameras. ReadDetails pairs each day that had a stored report with
      /// that report's camera details, in ascending day order. Days without a report add no entry.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class ConnectedCamerasReadsResult 
      {
         public ConnectedCamerasReadsResult()
         {
            ReadDetails = new List<KeyValuePair<DateTime, List<CameraReadDetail> > >();
         }
         [JsonPropertyAttribute("licencekey", Required = Required.Always)]
         public string LicenceKey { get; set; }
         [JsonPropertyAttribute("startdate", Required = Required.Always)]
         public DateTime StartDate { get; set; }
         [JsonPropertyAttribute("enddate", Required = Required.Always)]
         public DateTime EndDate { get; set; }
         [JsonPropertyAttribute("camerareads", Required = Required.Default)]
         public List<KeyValuePair<DateTime, List<CameraReadDetail> > > ReadDetails { get; set; }
      }

      /// <summary>
      /// Container for the "query" form part. When present it supplies the action, licence, camera
      /// report, camera query and preferences all at once, replacing any separately sent parts
      /// decoded before it. LicenceStatus, Applications and HideExpired are the GetLicenceKeys
      /// filters. The constructor starts them as empty lists and false, so an unset filter means no
      /// restriction.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class LicenceActionQuery : ObvoBex.WebClient.Types.WSDBObject
      {
         public LicenceActionQuery()
         {
            LicenceStatus = new List<LicenceEntry.LicenceStatusEnum>();
            Applications = new List<string>();
            HideExpired = false;
         }

         [JsonPropertyAttribute("action", Required = Required.Default)]
         public LicenceAction Action { get; set; }
         [JsonPropertyAttribute("licence", Required = Required.Default)]
         public LicenceEntry Licence { get; set; }
         [JsonPropertyAttribute("cameras", Required = Required.Default)]
         public ConnectedCameras Cameras { get; set; }
         [JsonPropertyAttribute("licencestatus", Required = Required.Default)]
         public List<LicenceEntry.LicenceStatusEnum> LicenceStatus { get; set; }
         [JsonPropertyAttribute("applications", Required = Required.Default)]
         public List<string> Applications { get; set; }
         [JsonPropertyAttribute("hideexpired", Required = Required.Default)]
         public bool HideExpired { get; set; }
         [JsonPropertyAttribute("camerareadquery", Required = Required.Default)]
         public ConnectedCamerasQuery CameraReadQuery { get; set; }
         [JsonPropertyAttribute("preferences", Required = Required.Default)]
         public PreferencesClass Preferences { get; set; }

      }

      /// <summary>
      /// One licence record, as stored in the database and as exchanged with clients.
      /// RequestExpiryDate and RequestTrialKey look records up by LicenceKey, MachineGUID or
      /// HardwareID together with Application. The constructor sets non-null defaults, such as the
      /// empty VALMENOLicence that RequestExpiryDate reads through its Length.
      /// </summary>
      [JsonObjectAttribute(MemberSerialization.OptIn)]
      public class LicenceEntry : ObvoBex.WebClient.Types.WSDBObject
      {
         /// <summary>
         /// Application name strings. Wherever this class compares Application, the match is exact
         /// and case-sensitive.
         /// </summary>
         public static string DATASERVER_APPLICATION = "renteTra Data Server";
         public static string LPRSERVER_APPLICATION = "renteTra LPR Server";
         public static string ADVANCED_CLIENT_APPLICATION = "renteTra Advanced Client";
         public static string CONTROLROOM_CLIENT_APPLICATION = "renteTra Control Room Client";

         //  feature flags

         public static string FEATURE_JUSTPARK_NOTIFICATION = "FEATURE_JUSTPARK_NOTIFICATION";
         /// <summary>
         /// Feature flag names; each constant's value equals its own name.
         /// </summary>
         public static string FEATURE_STATIC_IMAGE_LPR = "FEATURE_STATIC_IMAGE_LPR";
         public static string FEATURE_2_LANE_LPR_SERVER = "FEATURE_2_LANE_LPR_SERVER";
         public static string FEATURE_ENCRYPT_PLATES = "FEATURE_ENCRYPT_PLATES";

         /// <summary>
         /// Starts the counts at zero, LastUpdate at DateTime.MinValue and ApplicationType at
         /// Unknown, so a new record has defined values before a client or the database fills it.
         /// </summary>
         public LicenceEntry()
         {
            LPRCameras = 0;
            Handhelds = 0;
            ServerInfo = "";
            BillingEntity =  null;
            LastUpdate = DateTime.MinValue;
            VALMENOLicence = "";
            ApplicationType = ValidApplicationEnum.Unknown;
            Forums = new List<PhpBBForumClass>();
         }
         /// <summary>
         /// Reads the ShortName attribute on the enum member by reflection and returns its text. It
         /// returns an empty string when the member has no such attribute or reflection throws; a
         /// throw is also logged. Example: LicenceStatusEnum.TrialLicence gives "Trial Licence".
         /// </summary>
         public static string GetEnumShortName(Enum value)
         {
            try
            {
               ShortNameAttribute[] attribs =
                  (ShortNameAttribute[]) value.GetType().GetField(value.ToString()).
                     GetCustomAttributes(typeof(ShortNameAttribute), false);

               if (attribs != null && attribs.Length > 0)
                  return attribs[0].ShortName;
            }
            catch (Exception ex)
            {
               GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in GetEnumShortName:" + ex.Message, ex);
            }
            return "";
         }

         /// <summary>
         /// Same reflection lookup as GetEnumShortName, but for the Abbreviation attribute. When
         /// nothing is found it returns null rather than an empty string, and
         /// LicenceStatusEnumToString tests for that null.
         /// </summary>
         public static string GetEnumAbbreviation(Enum value)
         {
            try
            {
               AbbreviationAttribute[] attribs =
                  (AbbreviationAttribute[]) value.GetType().GetField(value.ToString()).
                     GetCustomAttributes(typeof(AbbreviationAttribute), false);

               if (attribs != null && attribs.Length > 0)
                  return attribs[0].Abbreviation;
            }
            catch (Exception ex)
            {
               GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in GetEnumAbbreviation:" + ex.Message, ex);
            }
            return null;
         }

         /// <summary>
         /// Compares the text case-insensitively with each member's Abbreviation in declaration
         /// order and returns the first match. Null or unmatched text gives Unknown. Example:
         /// "triallicence" matches TrialLicence. Every LicenceStatusEnum member carries an
         /// Abbreviation, so the ToLower call on the lookup result always has a string to work on.
         /// </summary>
         public static LicenceStatusEnum StringToLicenceStatusEnum(string val)
         {
            if (val != null)
            {
               foreach (LicenceStatusEnum _ls in (LicenceStatusEnum[]) Enum.GetValues(typeof (LicenceStatusEnum)))
               {
                  if (val.ToLower() == GetEnumAbbreviation(_ls).ToLower())
                     return _ls;
               }
            }
            return LicenceStatusEnum.Unknown;
         }

         /// <summary>
         /// Inverse of StringToLicenceStatusEnum: returns the value's Abbreviation. A value with
         /// none, such as a number cast to the enum outside its members, falls back to Unknown's
         /// abbreviation.
         /// </summary>
         public static string LicenceStatusEnumToString(LicenceStatusEnum val)
         {
            string ls = GetEnumAbbreviation(val);
            if (ls == null)
               ls = GetEnumAbbreviation(LicenceStatusEnum.Unknown);
            return ls;
         }

         /// <summary>
         /// Each Abbreviation equals its member's name. So LicenceStatus.ToString(), used in the
         /// pipe-delimited replies, gives text that StringToLicenceStatusEnum parses back to the
         /// same value.
         /// </summary>
         public enum LicenceStatusEnum
         {
            [Abbreviation("Unknown")]
            [ShortName("Uknown")] [Description("Uknown licensing state")]
            Unknown,
            [Abbreviation("TrialLicence")]
            [ShortName("Trial Licence")] [Description("A Trial licence has been issued")]
            TrialLicence,
            [Abbreviation("TrialLicenceRequested")]
            [ShortName("Trial Requested")] [Description("A Trial licence has been requested.")]
            TrialLicenceRequested,
            [Abbreviation("FullLicence")]
            [ShortName("Full Licence")] [Description("Fully licensed software")]
            FullLicence,
            [Abbreviation("AnnualLicence")]
            [ShortName("Annual Licence")] [Description("The software is licensed on an annual basis")]
            AnnualLicence,
            [Abbreviation("ExpiredLicence")]
            [ShortName("Expired Licence")] [Description("The licence is expired.")]
            ExpiredLicence,
            [Abbreviation("InvalidVersion")]
            [ShortName("Invalid Version")] [Description("The software is not licensed to run this version of the software.")]
            InvalidVersion,
            [Abbreviation("Unlicensed")]
            [ShortName("Unlicensed")] [Description("The software is no licensed.")]
            Unlicensed,
            [Abbreviation("Revoked")]
            [ShortName("Revoked")] [Description("The licence has been revoked for some reason.")]
            Revoked,
            [Abbreviation("Error")]
            [ShortName("Error")] [Description("There is an error in determining the licence.")]
            Error,
            [Abbreviation("NoLicenceValidationComplete")]
            [ShortName("No Licence")] [Description("Validation with the licence server is complete and found no licence.")]
            NoLicenceValidationComplete
         }

         /// <summary>
         /// Application kind declared by the client. RequestExpiryDate only creates a licence on
         /// its own for LPRServer.
         /// </summary>
         public enum ValidApplicationEnum
         {
            Unknown,
            DataServer,
            LPRServer,
            AdvancedClient,
            ObvoBexClient,
            ObvoBex,
            DataServerHostServer,
            ControlRoomClient
         }

         /// <summary>
         /// Hardware identity used by the older matching path. RequestExpiryDate and
         /// RequestTrialKey fall back to it only when the client sends no MachineGUID.
         /// </summary>
         [JsonPropertyAttribute("hardwareid", Required = Required.Default)]
         public string HardwareID { get; set; }
         [JsonPropertyAttribute("hardwareid2", Required = Required.Default)]
         public string HardwareID2 { get; set; }
         [JsonPropertyAttribute("machineguid", Required = Required.Default)]
         public string MachineGUID { get; set; }
         /// <summary>
         /// Key in the dash-grouped form that GenerateLicenceKey produces. UpdateLicenceKey and
         /// CreateLicenceKey replace an empty key with a fresh one before storing.
         /// </summary>
         [JsonPropertyAttribute("licencekey", Required = Required.Default)]
         public string LicenceKey { get; set; }
         [JsonPropertyAttribute("expirydate", Required = Required.Default)]
         public DateTime ExpiryDate { get; set; }
         [JsonPropertyAttribute("lastupdate", Required = Required.Default)]
         public DateTime LastUpdate { get; set; }
         [JsonPropertyAttribute("organisation", Required = Required.Default)]
         public string Organisation { get; set; }
         [JsonPropertyAttribute("name", Required = Required.Default)]
         public string Name { get; set; }
         [JsonPropertyAttribute("email", Required = Required.Default)]
         public string Email { get; set; }
         [JsonPropertyAttribute("application", Required = Required.Default)]
         public string Application { get; set; }
         /// <summary>
         /// Text view of LicenceStatus under the JSON name "licencetype". The getter returns the
         /// status abbreviation, and the setter parses one, with null giving Unknown. It holds no
         /// state of its own, so when a JSON document has both "licencetype" and "licencestatus",
         /// whichever is applied last sets the status.
         /// </summary>
         [JsonPropertyAttribute("licencetype", Required = Required.Default)]
         public string LicenceType
         {
            get { return LicenceStatusEnumToString(LicenceStatus); }
            set 
            { 
               if ( value != null )
                  LicenceStatus = StringToLicenceStatusEnum(value); 
               else
                  LicenceStatus = LicenceStatusEnum.Unknown;
            }

         }
         [JsonPropertyAttribute("licencestatus", Required = Required.Default)]
         public LicenceStatusEnum LicenceStatus { get; set; }
         [JsonPropertyAttribute("max_version", Required = Required.Default)]
         public string MaxVersion { get; set; }
         [JsonPropertyAttribute("current_version", Required = Required.Default)]
         public string CurrentVersion { get; set; }
         [JsonPropertyAttribute("serverinfo", Required = Required.Default)]
         public string ServerInfo { get; set; }
         [JsonPropertyAttribute("lprcameras", Required = Required.Default)]
         public int LPRCameras { get; set; }
         [JsonPropertyAttribute("handhelds", Required = Required.Default)]
         public int Handhelds { get; set; }
         [JsonPropertyAttribute("notes", Required = Required.Default)]
         public string Notes { get; set; }
         [JsonPropertyAttribute("telephone", Required = Required.Default)]
         public string Telephone { get; set; }
         [JsonPropertyAttribute("billingentity", Required = Required.Default)]
         public string BillingEntity { get; set; }
         /// <summary>
         /// Stored under the JSON name "dtklicence". RequestExpiryDate copies the client's value
         /// when the stored one is empty. It also promotes a trial to a full licence when the
         /// client's value starts with "licensed" in any case.
         /// </summary>
         [JsonPropertyAttribute("dtklicence", Required = Required.Default)]
         public string VALMENOLicence { get; set; }
         [JsonPropertyAttribute("applicationtype", Required = Required.Default)]
         public ValidApplicationEnum ApplicationType { get; set; }
         [JsonPropertyAttribute("forums", Required = Required.Default)]
         public List<PhpBBForumClass> Forums { get; set; }

         /// <summary>
         /// Multi-line text of the identifying fields, used as the detail text of request log
         /// entries. ExpiryDate is printed as yyyy-MM-dd and the status as its enum name.
         /// </summary>
         public override string ToString()
         {
            string output = "";
            output += "HardwareID:" + HardwareID + "\n";
            output += "HardwareID2:" + HardwareID2 + "\n";
            output += "MachineGUID:" + MachineGUID + "\n";
            output += "LicenceKey:" + LicenceKey + "\n";
            output += "ExpiryDate:" + ExpiryDate.ToString("yyyy-MM-dd") + "\n";
            output += "Organisation:" + Organisation + "\n";
            output += "Name:" + Name + "\n";
            output += "Email:" + Email + "\n";
            output += "LicenceType:" + LicenceStatus.ToString() + "\n";
            output += "MaxVersion:" + MaxVersion + "\n";
            output += "CurrentVersion:" + CurrentVersion + "\n";
            return output;
         }
      }

      /// <summary>
      /// Key that StringEncryptionClass is built from. It is read only when an encryptor is built,
      /// by the constructor or a first GetEncryptor call, so changing it later does not affect an
      /// encryptor that already exists.
      /// </summary>
      public static string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

      /// <summary>
      /// Shared across all instances and threads. Every request handled on the thread pool calls
      /// Decrypt and Encrypt on this same object.
      /// </summary>
      protected static StringEncryptionClass StringEncryptor;
      /// <summary>
      /// Builds the encryptor from EncryptionKey only when none exists yet. The constructor always
      /// assigns a new one, so once a server is created this returns that instance.
      /// </summary>
      public static StringEncryptionClass GetEncryptor()
      {
         if (StringEncryptor == null)
         {
            StringEncryptor = new StringEncryptionClass(EncryptionKey);
         }
         return StringEncryptor;
      }

      /// <summary>
      /// Object database helper set up in the constructor. Every lookup below goes through it, and
      /// several of them load all LicenceEntry objects and filter them in memory.
      /// </summary>
      protected LPRCommon.CentralDatabase.Database.MySQLObjectDatabaseClass Database;
      /// <summary>
      /// Static, so Start, Shutdown and the listener thread all act on the last listener created by
      /// any instance.
      /// </summary>
      protected static HttpListener ClientListener;
      protected uint ListenPort;
      /// <summary>
      /// Preferences record chosen at construction. GetPreferences returns it only to admin users
      /// and leaves the result as Error when it is null.
      /// </summary>
      protected PreferencesClass Preferences;

      /// <summary>
      /// Credentials that IsAdminUser compares with those sent by clients. The constructor does not
      /// assign them, so they must be set from outside.
      /// </summary>
      public string AdminUser { get; set; }
      public string AdminPassword { get; set; }

      /// <summary>
      /// Points the database helper at a local MySQL server, checks its structure and builds the
      /// shared encryptor. It then makes sure exactly one preferences object is in use. If several
      /// are stored it logs a critical message and keeps the first; if none exist it creates one
      /// and keeps the object StoreObject returns.
      /// </summary>
      public LicenceServerClass()
      {
         ListenPort = 80;
         Database = new MySQLObjectDatabaseClass(null);
         Database.Server = "127.0.0.1";
         Database.Database = "itracklpr_lic";
       Database.Username = "root";
         Database.Password = "DB_PASSWORD_PLACEHOLDER";
         Database.CheckDatabaseStructure();
         StringEncryptor = new StringEncryptionClass(EncryptionKey);

         LPRCommon.CentralDatabase.Database.SessionDetails sessssion = new SessionDetails();
         List<PreferencesClass> prefs = Database.GetAllObjects<PreferencesClass>(sessssion, null, null);
         if (prefs.Count > 0)
         {
            if ( prefs.Count >1)
               GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Multiple preference objects in the database, only the first is being used.");
            Preferences = prefs[0];
         }
         else if (prefs.Count == 0)
         {
            Preferences = new PreferencesClass();
            Preferences = Database.StoreObject(sessssion, Preferences);
         }
      }

      /// <summary>
      /// Creates and starts the HTTP listener, registers a wildcard prefix on ListenPort, and runs
      /// ClientListeningWorkerProc on a tracked thread. Any exception in these steps is logged and
      /// not rethrown, so the caller cannot tell from the call whether the server started.
      /// </summary>
      public void Start()
      {
         try
         {
            ClientListener = new HttpListener();
            ClientListener.Start();

            ClientListener.Prefixes.Add("http://*:" + ListenPort.ToString() + "/");

            TrackedThread thrClientListener = new TrackedThread(ClientListeningWorkerProc);
            thrClientListener.Name = "Client Connection Listener";
            thrClientListener.Start();
         }
         catch (Exception ex)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in starting licence manager server:" + ex.Message, ex);
         }

      }

      /// <summary>
      /// Stops the shared listener. That turns IsListening false and ends the accept loop in
      /// ClientListeningWorkerProc. Start must run first, because ClientListener is null until
      /// then.
      /// </summary>
      public void Shutdown()
      {
         ClientListener.Stop();
      }

      /// <summary>
      /// Blocks in GetContext for each request and hands the context to the thread pool, so one
      /// slow request never holds up accepting the next. An HttpListenerException with error code
      /// 995 is passed over silently, while other errors are logged. The loop keeps going until the
      /// listener stops listening.
      /// </summary>
      public void ClientListeningWorkerProc()
      {
         while (ClientListener.IsListening)
            try
            {
               HttpListenerContext context = ClientListener.GetContext();
               ThreadPool.QueueUserWorkItem(ProcessHTTPRequest, context);
            }
            catch (HttpListenerException e)
            {
               if (e.ErrorCode != 995)
               {
                  GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ClientListener:" + e.Message, e);
               }
            }
            catch (Exception e)
            {
               GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ClientListener:" + e.Message, e);
            }
      }

      /// <summary>
      /// Routes a pooled request. A POST goes to the encrypted or the plain protocol handler
      /// according to how its URL ends. A GET gets a small HTML page confirming the server runs.
      /// Any exception is logged here, so none escapes onto the thread pool.
      /// </summary>
      public void ProcessHTTPRequest(object listenerContext)
      {
         HttpListenerContext context = (HttpListenerContext)listenerContext;
         try
         {
            if (context.Request.HttpMethod.ToLower() == "post")
            {
               try
               {
                  // newlicence.php is tested first because it also ends with licence.php. Swapping
                  // the two tests would send new-protocol requests to the plain-field handler.
                  if (context.Request.RawUrl.ToLower().EndsWith("newlicence.php"))
                  {
                     InternalProcessNewHTTPRequest(context);
                  }
                  else if (context.Request.RawUrl.ToLower().EndsWith("licence.php"))
                  {
                     InternalProcessOldHTTPRequest(context);
                  }
               }
               catch (Exception ex)
               {
                  GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Process HTTP Error:" + ex.Message, ex);
               }
            }
            else if (context.Request.HttpMethod.ToLower() == "get")
            {
               // Status check page: a chunked 200 reply whose writer is flushed by its using block
               // before the response is closed.
               context.Response.StatusCode = (int)HttpStatusCode.OK;
               context.Response.SendChunked = true;
               using (TextWriter writer = new StreamWriter(context.Response.OutputStream))
               {
                  writer.WriteLine("<html><body><h1>renteTraLPR Licence Server is running.</h1>");
                   writer.WriteLine("</body></html>");
               }
               context.Response.Close();
            }
         }
         catch (Exception ex)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Process HTTP Error:" + ex.Message, ex);

         }

      }

      /// <summary>
      /// Handles the encrypted protocol. Each multipart part named action, licence,
      /// connectedcameras or query is decrypted with the shared encryptor and deserialized from
      /// JSON; a part that fails is logged and its variable keeps its earlier value. The action
      /// then picks the operation, and the outcome goes into a LicenceActionResult that starts as
      /// "Error". That result is serialized, encrypted and written back. Without a decodable action
      /// the reply is a bare 400.
      /// </summary>
      protected void InternalProcessNewHTTPRequest(HttpListenerContext context)
      {
         try
         {
            LPRCommon.CentralDatabase.Database.SessionDetails session = new LPRCommon.CentralDatabase.Database.SessionDetails();
            // The client address is recorded in the session that every database call for this
            // request receives.
            session.UserIP = context.Request.RemoteEndPoint.Address.ToString();
            MultipartFormDataParser parser = new MultipartFormDataParser(context.Request.InputStream);
            string decryptedvalue = "";
            LicenceEntry clientLicence = null;
            LicenceAction action = null;
            ConnectedCameras camerasConnected = null;
            LicenceActionQuery query = null;
            ConnectedCamerasQuery camerasQuery = null;
            PreferencesClass pref = null;
            
            // Parts are applied in the parser's order, so a later part overwrites values set by an
            // earlier one. A query part resets all five values, setting to null any that the query
            // lacks.
            foreach (KeyValuePair<string, ParameterPart> part in parser.Parameters)
            {
               switch (part.Key.ToLower())
               {
                  case "action":
                     try
                     {
                        decryptedvalue = StringEncryptor.Decrypt(part.Value.Data);
                        action = JsonConvert.DeserializeObject<LicenceAction>(decryptedvalue);
                     }
                     catch (Exception ee)
                     {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode action object:", ee, null);
                     }
                     break;
                  case "licence":
                     try
                     {
                        decryptedvalue = StringEncryptor.Decrypt(part.Value.Data);
                        clientLicence = JsonConvert.DeserializeObject<LicenceEntry>(decryptedvalue);
                     }
                     catch (Exception ee)
                     {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode licence entry:", ee, decryptedvalue);
                     }
                     break;
                  case "connectedcameras":
                     try
                     {
                        decryptedvalue = StringEncryptor.Decrypt(part.Value.Data);
                        camerasConnected = JsonConvert.DeserializeObject<ConnectedCameras>(decryptedvalue);
                        // Old-format camera lists are folded into ReadDetails at once, so
                        // everything stored afterwards uses the new format.
                        camerasConnected.UpgradeToNewFormat();
                     }
                     catch (Exception ee)
                     {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode licence entry:", ee, decryptedvalue);
                     }
                     break;
                  case "query":
                     try
                     {
                        decryptedvalue = StringEncryptor.Decrypt(part.Value.Data);
                        query = JsonConvert.DeserializeObject<LicenceActionQuery>(decryptedvalue);
                        action = query.Action;
                        clientLicence = query.Licence;
                        camerasConnected = query.Cameras;
                        camerasQuery = query.CameraReadQuery;
                        pref = query.Preferences;
                     }
                     catch (Exception ee)
                     {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode licence query action:", ee, null);
                     }
                     break;
               }
            }
            // Defaults to Error, so any branch that does not set Result, such as a failed delete,
            // still reports failure.
            LicenceActionResult result = new LicenceActionResult();
            result.Result = "Error";
            if (action !=  null)
            {
               // Logging happens before dispatch, so every decoded action is recorded even if its
               // handler throws later.
               string output = "Action: " + action + "\n";
               if ( clientLicence != null )
                  output += clientLicence.ToString();
               GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"New request:" + context.Request.RemoteEndPoint.Address + " - " + action,null,output);
               switch (action.Action)
               {
                  case LicenceAction.LicenceActionEnum.RequestExpiryDate:
                     // A null return means no stored licence matched and none was created. The
                     // client is told "Unlicensed", with empty Type and Data.
                     LicenceEntry licresult = RequestExpiryDate(session, clientLicence);
                     if ( licresult != null)
                     {
                        result.Type = licresult.GetType().ToString();
                        result.Data = JSONSerialise(licresult);
                        result.Result = "OK";
                        output = licresult.ToString();
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Request Expiry Date:" + context.Request.RemoteEndPoint.Address + " - " + licresult.Organisation + ":" + licresult.LicenceStatus,null,output);
                     }
                     else
                     {
                        result.Type = "";
                        result.Data = "";
                        result.Result = "Unlicensed"; 
                     }
                     break;
                  case LicenceAction.LicenceActionEnum.RequestTrialKey:
                     // RequestTrialKey returns the existing record for this machine if there is
                     // one, and otherwise a newly stored trial. Repeated trial requests from one
                     // machine therefore get the same record back.
                     licresult = RequestTrialKey(session, clientLicence);
                     if (licresult != null)
                     {
                        result.Type = licresult.GetType().ToString();
                        result.Data = JSONSerialise(licresult);
                        result.Result = "OK";
                        output = licresult.ToString();
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Request trial key result:" + context.Request.RemoteEndPoint.Address + " - " + licresult.Organisation + ":" + licresult.LicenceStatus,null,output);
                     }
                     else
                     {
                        result.Type = "";
                        result.Data = "";
                        result.Result = "Unlicensed"; 
                     }
                     break;
                  case LicenceAction.LicenceActionEnum.GetAllKeys:
                     // Admin-only: returns every licence that passes the query's application,
                     // status and expiry filters. Those filters come from the query part, so this
                     // action is sent inside one.
                     if (IsAdminUser(action.Username,action.Password))
                     {
                        LicenceEntryList licencelist = new LicenceEntryList();
                        licencelist.List = GetLicenceKeys(session, query);
                        result.Type = licencelist.GetType().ToString();
                        result.Data = JSONSerialise(licencelist);
                        result.Result = "OK";
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Request all keys:" + context.Request.RemoteEndPoint.Address,null,output);

                     }
                     else
                        result.Result = "Permission Denied";
                     break;
                  case LicenceAction.LicenceActionEnum.UpdateLicenceKey:
                     if (IsAdminUser(action.Username,action.Password))
                     {
                        // An empty key is replaced with a fresh unique key. StoreObject's return
                        // value then replaces the local copy, so the reply carries what was
                        // stored.
                        if (clientLicence.LicenceKey == "")
                           clientLicence.LicenceKey = GenerateLicenceKey();
                        clientLicence = Database.StoreObject<LicenceEntry>(session, clientLicence);
                        result.Type = clientLicence.GetType().ToString();
                        result.Data = JSONSerialise(clientLicence);
                        result.Result = "OK";
                        output = clientLicence.ToString();
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Update Licence:" + context.Request.RemoteEndPoint.Address + " - " + clientLicence.Organisation + ":" + clientLicence.LicenceStatus,null,output);

                     }
                     else
                        result.Result = "Permission Denied";
                     break;
                  case LicenceAction.LicenceActionEnum.CreateLicenceKey:
                     if (IsAdminUser(action.Username,action.Password))
                     {
                        // Same steps as UpdateLicenceKey; the stored result does not depend on
                        // which of the two actions was sent.
                        if (clientLicence.LicenceKey == "")
                           clientLicence.LicenceKey = GenerateLicenceKey();
                        clientLicence = Database.StoreObject<LicenceEntry>(session, clientLicence);
                        result.Type = clientLicence.GetType().ToString();
                        result.Data = JSONSerialise(clientLicence);
                        result.Result = "OK";
                        output = clientLicence.ToString();
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Create Licence:" + context.Request.RemoteEndPoint.Address + " - " + clientLicence.Organisation + ":" + clientLicence.LicenceStatus,null,output);
                     }
                     else
                        result.Result = "Permission Denied";
                     break;
                  case LicenceAction.LicenceActionEnum.DeleteLicenceKey:
                     if (IsAdminUser(action.Username,action.Password))
                     {
                        // Deletes the first stored licence whose key equals the client's key. When
                        // nothing matches or the delete fails, Result stays at its default of
                        // Error rather than Permission Denied.
                        if ( DeleteLicenceKey(session, clientLicence.LicenceKey))
                        {
                           result.Result = "OK";
                           output = clientLicence.ToString();
                           GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Delete Licence:" + context.Request.RemoteEndPoint.Address + " - " + clientLicence.Organisation + ":" + clientLicence.LicenceStatus,null,output);
                        }
                     }
                     else
                        result.Result = "Permission Denied";
                     break;
                  case LicenceAction.LicenceActionEnum.GetLicence:
                     // Looks the licence up by the DatabaseID the client sent; a missing record
                     // gives Error with no payload.
                     LicenceEntry lic = Database.GetObject<LicenceEntry>(session, clientLicence.DatabaseID);
                     if ( lic == null)
                     {
                        result.Result = "Error";
                     }
                     else
                     {
                        result.Type = lic.GetType().ToString();
                        result.Data = JSONSerialise(lic);
                        result.Result = "OK";
                        output = lic.ToString();
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Get Licence:" + context.Request.RemoteEndPoint.Address + " - " + lic.Organisation + ":" + lic.LicenceStatus,null,output);
                     }
                     break;
                  case LicenceAction.LicenceActionEnum.ConnectedCameras:
                     // Needs both the client's licence, for its key, and the camera report.
                     // RecordConnectedCameras stores the report under the licence key and report
                     // date, replacing any earlier report for that day.
                     if ( clientLicence != null && camerasConnected != null )
                     {
                        if(RecordConnectedCameras(session, clientLicence, camerasConnected ))
                        {
                           result.Result = "OK";
                           GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Recorded connected cameras:" + context.Request.RemoteEndPoint.Address + " - " + clientLicence.Organisation + ":" + camerasConnected.Cameras.Count,null,null);
                        }
                        else
                        {
                           result.Result = "Error";
                           GlobalErrorHandler.LogMessage(LogLevelEnum.Warning,"Unable to recorded connected cameras:" + context.Request.RemoteEndPoint.Address + " - " + clientLicence.Organisation + ":" + camerasConnected.Cameras.Count,null,null);
                        }
                     }
                     else
                     {
                        result.ErrorMessage = "Missing licence or camera list data field.";
                        result.Result = "Error";
                     }
                     break;
                  case LicenceAction.LicenceActionEnum.GetConnectedCameras:
                     if ( camerasQuery != null )
                     {
                        ConnectedCamerasReadsResult ccrr = new ConnectedCamerasReadsResult();
                        // Walks the date range one day at a time, rebuilding the same
                        // key-plus-date subtype that RecordConnectedCameras stored under. Example:
                        // a range of three consecutive days queries three subtypes, and only days
                        // with a stored report add a pair. An EndDate before StartDate gives an
                        // empty list but still an OK result.
                        for (DateTime d = camerasQuery.StartDate; d <= camerasQuery.EndDate; d = d.AddDays(1))
                        {
                           string subtype = camerasQuery.LicenceKey + d.ToString("-yyyy-MM-dd");

                           List<ConnectedCameras> cclist = Database.GetAllObjects<ConnectedCameras>(session, subtype, null);
                           if (cclist.Count > 0)
                           {
                              // Only the first stored report for a day is used. It is upgraded to
                              // the new format before its details are copied, so older stored
                              // reports come back in the same shape.
                              ConnectedCameras cc = cclist[0];
                              cc.UpgradeToNewFormat();
                              ccrr.ReadDetails.Add(new KeyValuePair<DateTime, List<CameraReadDetail>>(cc.Date, cc.ReadDetails));
                           }
                        }
                        ccrr.LicenceKey = camerasQuery.LicenceKey;
                        result.Type = ccrr.GetType().ToString();
                        result.Data = JSONSerialise(ccrr);
                        result.Result = "OK";
                     }
                     else
                     {
                        result.ErrorMessage = "Missing connected camera query field.";
                        result.Result = "Error";
                     }
                     break;
                  case LicenceAction.LicenceActionEnum.GetPreferences:
                     if (IsAdminUser(action.Username,action.Password))
                     {
                        // With no preferences loaded, nothing is returned and Result stays Error.
                        if (Preferences != null )
                        {
                           result.Type = Preferences.GetType().ToString();
                           result.Data = JSONSerialise(Preferences);
                           result.Result = "OK";
                        }
                     }
                     else
                        result.Result = "Permission Denied";
                     break;
                  case LicenceAction.LicenceActionEnum.UpdatePreferences:
                     if (IsAdminUser(action.Username,action.Password))
                     {
                        // Stores the client's preferences object from the preferences part or
                        // query and echoes the stored copy back.
                        pref = Database.StoreObject<PreferencesClass>(session, pref);
                        result.Type = pref.GetType().ToString();
                        result.Data = JSONSerialise(pref);
                        result.Result = "OK";
                     }
                     else
                        result.Result = "Permission Denied";
                     break;

                  // Checks the credentials only, replying OK or Permission Denied.
                  case LicenceAction.LicenceActionEnum.Login:
                     if (IsAdminUser(action.Username,action.Password))
                     {
                        result.Result = "OK";
                     }
                     else
                        result.Result = "Permission Denied";
                     break;
                  default:
                     result.Result = "Error";
                     GlobalErrorHandler.LogMessage(LogLevelEnum.Warning,"Unknown licence action received:" + context.Request.RemoteEndPoint.Address);
                     break;
               }

               // The whole result envelope is serialized and encrypted as one string, so a client
               // must decrypt it before it can read even the Result field.
               context.Response.StatusCode = (int)HttpStatusCode.OK;
               context.Response.SendChunked = true;
               using (TextWriter writer = new StreamWriter(context.Response.OutputStream))
               {
                  string _result = JSONSerialise(result);
                  _result = StringEncryptor.Encrypt(_result);
                  writer.Write(_result);
               }
               context.Response.Close();
            }
            else
            {
               //  bad request
               context.Response.SendChunked = true;
               // No action could be decoded, so the client gets a 400 with an empty body.
               context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
               context.Response.Close();
            }
         }
         catch (Exception ex)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Process HTTP Error:" + ex.Message, ex);
         }

      }

      /// <summary>
      /// Loads all licences and keeps those that pass every active filter. An empty Applications or
      /// LicenceStatus list applies no restriction. A non-empty list keeps a licence only when its
      /// value equals some entry exactly. HideExpired drops only trial licences whose ExpiryDate
      /// has passed; other statuses stay whatever their date. Example: one application name with
      /// HideExpired true keeps that application's full licences plus its trials that have not yet
      /// expired.
      /// </summary>
      protected List<LicenceEntry> GetLicenceKeys(LPRCommon.CentralDatabase.Database.SessionDetails session, LicenceActionQuery query)
      {
         List<LicenceEntry> _list = Database.GetAllObjects<LicenceEntry>(session);
         List<LicenceEntry> _matchList = new List<LicenceEntry>();
         foreach (LicenceEntry licence in _list)
         {
            bool match = true;

            //  check application filter
            if (query.Applications.Count > 0)
            {
               bool m = false;
               foreach (string a in query.Applications)
               {
                  if (a == licence.Application)
                  {
                     m = true;
                  }
               }
               match &= m;
            }

            //  check status filter
            if (query.LicenceStatus.Count > 0)
            {
               bool m = false;
               foreach (LicenceEntry.LicenceStatusEnum a in query.LicenceStatus)
               {
                  if (a == licence.LicenceStatus)
                  {
                     m = true;
                  }
               }
               match &= m;
            }

            //  check expired
            if (query.HideExpired)
            {
               if (licence.LicenceStatus == LicenceEntry.LicenceStatusEnum.TrialLicence)
               {
                  // Compared with the local current time, so a trial that expires today stays
                  // listed until the expiry's own time of day passes.
                  match = match && licence.ExpiryDate >= DateTime.Now;
               }
            }

            if (match)
            {
               _matchList.Add(licence);
            }
         }

         return _matchList;
      }

      /// <summary>
      /// Serializes with default Json.NET settings. Null input or a serialization failure gives an
      /// empty string, which callers then put in Data or encrypt as is.
      /// </summary>
      protected string JSONSerialise(object obj)
      {
         try
         {
            if (obj != null)
            {
               return JsonConvert.SerializeObject(obj).ToString();
            }
         }
         catch (Exception ex)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error creating JSON response string: " + ex.Message, ex);
         }

         return "";
      }

      /// <summary>
      /// Generic JSON decode: on any failure it logs the raw text and returns the type's default
      /// value instead of throwing.
      /// </summary>
      protected T JSONDeserialise<T>(string data)
      {
         try
         {
            return (T)JsonConvert.DeserializeObject<T>(data);
         }
         catch (Exception ee)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode packet:", ee, data);
            return default(T);
         }
      }

      /// <summary>
      /// Keeps one report per licence key and day. The subtype is the key followed by the report
      /// date as -yyyy-MM-dd, so the key ABCD-EFGH-JKLM gives ABCD-EFGH-JKLM- followed by the date.
      /// If a report with that subtype exists it is overwritten in place under its database id.
      /// Otherwise a row is inserted first to get an id, then updated with the full object. The
      /// method returns true whenever it returns.
      /// </summary>
      protected bool RecordConnectedCameras(LPRCommon.CentralDatabase.Database.SessionDetails session, LicenceEntry licence, ConnectedCameras cameras)
      {

         cameras.SubType = licence.LicenceKey + cameras.Date.ToString("-yyyy-MM-dd");
         List<ConnectedCameras> _list = Database.GetAllObjects<ConnectedCameras>(session, cameras.SubType);
         if (_list.Count > 0)
         {
            //  existing object
            Database.UpdateObjectTable(session, _list[0].DatabaseID, cameras);
         }
         else
         {
            //  new object
            string data = JSONSerialise(cameras);

            // The insert creates the row and returns its id. That id is put on the object before
            // the follow-up update writes the object under it.
            cameras.DatabaseID = Database.InsertIntoObjectTable(session, typeof(ConnectedCameras).ToString(), data,
                                                                cameras.SubType);
            Database.UpdateObjectTable(session, cameras.DatabaseID, cameras);
         }

         return true;
      }

      /// <summary>
      /// Finds a client's stored licence and refreshes it. Records are scanned in database order,
      /// and the first record that meets any of three tests wins; each test also requires the same
      /// Application. With a MachineGUID the tests are key plus GUID, GUID alone, or key alone;
      /// without one, HardwareID takes the GUID's place. So an earlier record matching only by key
      /// is chosen over a later one matching both key and machine.
      /// </summary>
      protected LicenceEntry RequestExpiryDate(LPRCommon.CentralDatabase.Database.SessionDetails session, LicenceEntry clientlicence)
      {
         LicenceEntry recordedlicence = null;

         List<LicenceEntry> _list = Database.GetAllObjects<LicenceEntry>(session);

         foreach (LicenceEntry licence in _list)
         {
            if (clientlicence.MachineGUID != null)
            {
               if (licence.LicenceKey == clientlicence.LicenceKey && licence.MachineGUID == clientlicence.MachineGUID &&
                   licence.Application == clientlicence.Application)
               {
                  recordedlicence = licence;
                  break;
               }
               else if (licence.MachineGUID == clientlicence.MachineGUID && licence.Application == clientlicence.Application)
               {
                  recordedlicence = licence;
                  break;
               }
               else if (licence.LicenceKey == clientlicence.LicenceKey && licence.Application == clientlicence.Application)
               {
                  recordedlicence = licence;
                  break;
               }
            }
               //    old database
            else
            {
               if (licence.LicenceKey == clientlicence.LicenceKey && licence.HardwareID == clientlicence.HardwareID &&
                   licence.Application == clientlicence.Application)
               {
                  recordedlicence = licence;
                  break;
               }
               else if (licence.HardwareID == clientlicence.HardwareID && licence.Application == clientlicence.Application)
               {
                  recordedlicence = licence;
                  break;
               }
               else if (licence.LicenceKey == clientlicence.LicenceKey && licence.Application == clientlicence.Application)
               {
                  recordedlicence = licence;
                  break;
               }
            }
         }
         // An unknown LPR server gets a new full licence record instead of none. It has a fresh
         // key, max version "99.99.99" and ExpiryDate set to now, and the block below stores it.
         if (recordedlicence ==  null && clientlicence.ApplicationType == LicenceEntry.ValidApplicationEnum.LPRServer)
         {
            recordedlicence = new LicenceEntry();
            recordedlicence.Application = clientlicence.Application;
            recordedlicence.ApplicationType = clientlicence.ApplicationType;
            recordedlicence.CurrentVersion = clientlicence.CurrentVersion;
            recordedlicence.VALMENOLicence = clientlicence.VALMENOLicence;
            recordedlicence.ExpiryDate = DateTime.Now;
            recordedlicence.HardwareID = clientlicence.HardwareID;
            recordedlicence.HardwareID2 = clientlicence.HardwareID2;
            recordedlicence.MaxVersion = "99.99.99";
            recordedlicence.Name = "<unknown>";
            recordedlicence.LicenceKey = GenerateLicenceKey();
            recordedlicence.LicenceStatus = LicenceEntry.LicenceStatusEnum.FullLicence;

         }

         // Every matched or created record takes the client's version, server info and machine id
         // plus a new LastUpdate, and is then written back. LastUpdate therefore records the time
         // of the latest check.
         if (recordedlicence != null)
         {
            recordedlicence.CurrentVersion = clientlicence.CurrentVersion;
            recordedlicence.ServerInfo = clientlicence.ServerInfo;
            recordedlicence.MachineGUID = clientlicence.MachineGUID;
            recordedlicence.LastUpdate = DateTime.Now;
            // Reading Length needs a non-null stored value, which the constructor's empty default
            // gives new records. A stored value is kept; only an empty one is filled from the
            // client.
            if (recordedlicence.VALMENOLicence.Length == 0)
               recordedlicence.VALMENOLicence = clientlicence.VALMENOLicence;

            //  see if the licence is licensed
            if (recordedlicence.LicenceStatus == LicenceEntry.LicenceStatusEnum.TrialLicence &&
                clientlicence.VALMENOLicence.ToLower().StartsWith("licensed"))
            {
               // A trial becomes a full licence once the client's VALMENOLicence starts with
               // "licensed", compared in lower case. The StoreObject call below saves the
               // promotion.
               recordedlicence.LicenceStatus = LicenceEntry.LicenceStatusEnum.FullLicence;
            }

            Database.StoreObject(session, recordedlicence);
         }

         return recordedlicence;

      }

      /// <summary>
      /// Removes the first licence whose key equals the given key exactly and returns the
      /// database's result, or false when no key matches. Any later records with the same key are
      /// left in place.
      /// </summary>
      protected bool DeleteLicenceKey(LPRCommon.CentralDatabase.Database.SessionDetails session, string licencekey)
      {
         List<LicenceEntry> _list = Database.GetAllObjects<LicenceEntry>(session);
         foreach (LicenceEntry licence in _list)
         {
            if (licence.LicenceKey == licencekey)
            {
               return Database.DeleteFromObjectTable(session, licence.DatabaseID, typeof(LicenceEntry).ToString(), null, null);
            }
         }
         return false;
      }

      /// <summary>
      /// Exact, case-sensitive comparison of both values with the configured admin credentials.
      /// </summary>
      protected bool IsAdminUser(string username, string password)
      {
         return username == AdminUser && password == AdminPassword;
      }

      /// <summary>
      /// Builds a key of length characters drawn from digits and uppercase letters, with a dash
      /// before every grouping-th character after the first. With the defaults 12 and 4 that is
      /// three groups joined by dashes, 14 characters in all. Each character comes from four random
      /// bytes taken as an unsigned integer modulo 36. If the key already exists the method calls
      /// itself again with the default length and grouping, and repeats until it finds a new key.
      /// </summary>
      protected string GenerateLicenceKey(int length = 12, int grouping = 4)
      {
         string allowedChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
         string licencekey = "";
         using (RandomNumberGenerator random = RandomNumberGenerator.Create())
         {
            byte[] buffer = new byte[4];
            for (int i = 0; i < length; i++)
            {
               // With the defaults, the dash goes before the characters at positions 4 and 8,
               // never at the start or end.
               if (i%grouping == 0 && i != 0)
                  licencekey += "-";
               random.GetBytes(buffer);
               // Example: bytes read as the value 40 give index 40 % 36 = 4, which is the
               // character '4'.
               int randomIndex = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)allowedChars.Length);
               licencekey += allowedChars[randomIndex].ToString();
            }
         }

         // Uniqueness is checked by loading every stored licence, so each generated key costs one
         // full read of the licence objects.
         LPRCommon.CentralDatabase.Database.SessionDetails session = new SessionDetails();
         foreach (LicenceEntry licence in Database.GetAllObjects<LicenceEntry>(session))
         {
            if (licence.LicenceKey == licencekey)
               return GenerateLicenceKey();
         }

         return licencekey;
      }

      /// <summary>
      /// Returns the client's existing licence if one is found; otherwise it stores the client's
      /// own record as a new one-month trial. A client that sends a MachineGUID is matched only by
      /// MachineGUID and Application, never by HardwareID. A client without one is matched by
      /// HardwareID and Application.
      /// </summary>
      protected LicenceEntry RequestTrialKey(LPRCommon.CentralDatabase.Database.SessionDetails session, LicenceEntry clientlicence)
      {
         LicenceEntry recordedlicence = null;

         List<LicenceEntry> _list = Database.GetAllObjects<LicenceEntry>(session);

         foreach (LicenceEntry licence in _list)
         {
            if (clientlicence.MachineGUID != null)
            {
               if (licence.MachineGUID != null && licence.MachineGUID == clientlicence.MachineGUID &&
                   licence.Application == clientlicence.Application)
               {
                  recordedlicence = licence;
                  break;
               }
               // When the client sent a MachineGUID, records that fail the GUID test are skipped
               // here and never reach the HardwareID test below.
               continue;
            }
            if (licence.HardwareID == clientlicence.HardwareID && licence.Application == clientlicence.Application)
            {
               recordedlicence = licence;
               break;
            }
         }
         if (recordedlicence == null)
         {
            // New trial: it expires one month from now and gets a fresh key, max version 99.99.99
            // and 2 LPR cameras. The caller receives the copy that StoreObject returns.
            clientlicence.ExpiryDate = DateTime.Now.AddMonths(1);
            clientlicence.LicenceKey = GenerateLicenceKey();
            clientlicence.MaxVersion = "99.99.99";
            clientlicence.LicenceStatus = LicenceEntry.LicenceStatusEnum.TrialLicence;
            clientlicence.LPRCameras = 2;
            recordedlicence = Database.StoreObject(session,clientlicence);
         }

         return recordedlicence;
      }

      /// <summary>
      /// Handles the older plain-text protocol. Form fields arrive unencrypted, and each recognised
      /// field fills either a LicenceEntry or the credentials; unknown fields are ignored. The
      /// reply is pipe-delimited text or a single word. An unknown action, or an admin action with
      /// wrong credentials, gets an empty reply.
      /// </summary>
      protected void InternalProcessOldHTTPRequest(HttpListenerContext context)
      {
         try
         {
            LPRCommon.CentralDatabase.Database.SessionDetails session = new LPRCommon.CentralDatabase.Database.SessionDetails();
            session.UserIP = context.Request.RemoteEndPoint.Address.ToString();

            string username = "";
            string password = "";
            string action = "";

            MultipartFormDataParser parser = new MultipartFormDataParser(context.Request.InputStream);
            LicenceEntry clientlicence = new LicenceEntry();
            foreach (KeyValuePair<string, ParameterPart> part in parser.Parameters)
            {
               switch (part.Key.ToLower())
               {
                  case "username":
                     username = part.Value.Data;
                     // The username is also put on the session, which every database call in this
                     // request receives.
                     session.Username = username;
                     break;
                  case "password":
                     password = part.Value.Data;
                     break;
                  case "action":
                     action = part.Value.Data;
                     break;
                  case "serverid":
                     try
                     {
                        // A serverid that does not parse leaves DatabaseID at its default, so the
                        // id-based actions then look up that default id.
                        clientlicence.DatabaseID = long.Parse(part.Value.Data);
                     }
                     catch (Exception)
                     {
                     }
                     break;
                  case "hardwareid":
                     clientlicence.HardwareID = part.Value.Data;
                     break;
                  case "machineguid":
                     clientlicence.MachineGUID = part.Value.Data;
                     break;
                  case "licencekey":
                     clientlicence.LicenceKey = part.Value.Data;
                     break;
                  case "organisation":
                     clientlicence.Organisation = part.Value.Data;
                     break;
                  case "fullname":
                     clientlicence.Name = part.Value.Data;
                     break;
                  case "emailaddress":
                     clientlicence.Email = part.Value.Data;
                     break;
                  case "application":
                     clientlicence.Application = part.Value.Data;
                     break;
                  case "max_version":
                     clientlicence.MaxVersion = part.Value.Data;
                     break;
                  case "current_version":
                     clientlicence.CurrentVersion = part.Value.Data;
                     break;
                  case "expirydate":
                     // DateTime.Parse throws on text it cannot read. The exception reaches the
                     // outer catch, which logs it, and no response body is written.
                     clientlicence.ExpiryDate = DateTime.Parse(part.Value.Data);
                     break;
                  case "licencetype":
                     clientlicence.LicenceStatus = LicenceEntry.StringToLicenceStatusEnum(part.Value.Data);
                     break;
                  case "server_info":
                     clientlicence.ServerInfo = part.Value.Data;
                     break;
                  case "parameters":
                     // A non-empty XML parameters field that parses updates the licence's status
                     // from its contents.
                     if (part.Value.Data != "")
                     {
                        LicenceManagerClass.LicenceParameters parameters =
                           LicenceManagerClass.LicenceParameters.FromXML(part.Value.Data);
                        if (parameters != null)
                           parameters.UpdateStatus(clientlicence);
                     }
                     break;
               }
            }
            string result = "";
            string output = "Action: " + action + "\n";
            output += clientlicence.ToString();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"New request:" + context.Request.RemoteEndPoint.Address + " - " + action,null,output);
            // Action names are matched exactly, including case.
            switch (action)
            {
               case "RequestExpiryDate":
                  result = OldRequestExpiryDate(session, clientlicence);
                  break;
               case "RequestTrialKey":
                  result = OldRequestTrialKey(session, clientlicence);
                  break;
               case "GetAllKeys":
                  if (IsAdminUser(username, password))
                  {
                     result = ReturnAllLicenseKeys(session);
                  }
                  break;
               case "UpdateLicenceKey":
                  if (IsAdminUser(username, password))
                  {
                     // As in the encrypted handler, an empty key gets a fresh one. The stored
                     // record is then read back by id and returned as pipe-delimited text.
                     if (clientlicence.LicenceKey == "")
                        clientlicence.LicenceKey = GenerateLicenceKey();
                     clientlicence = Database.StoreObject<LicenceEntry>(session, clientlicence);
                     result = ReturnLicenceKeyAsString(session, clientlicence.DatabaseID);
                  }
                  break;
               case "CreateLicenceKey":
                  if (IsAdminUser(username, password))
                  {
                     if (clientlicence.LicenceKey == "")
                        clientlicence.LicenceKey = GenerateLicenceKey();
                     clientlicence = Database.StoreObject<LicenceEntry>(session, clientlicence);
                     result = ReturnLicenceKeyAsString(session, clientlicence.DatabaseID);
                  }
                  break;
               case "DeleteLicenceKey":
                  if (IsAdminUser(username, password))
                  {
                     if (DeleteLicenceKey(session, clientlicence.LicenceKey))
                        result = "Success";
                     else
                        result = "Fail";
                  }
                  break;
               case "GetServerInfo":
                  result = ReturnServerInfo(session, clientlicence.DatabaseID);
                  break;
               case "GetLicenceParameters":
                  result = ReturnLicenceParameters(session, clientlicence.DatabaseID);
                  break;

            }
            output = "Result:"+result;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Response:" + context.Request.RemoteEndPoint.Address + " - " + action,null,output);

            // The reply is written as plain text, and no status code is set here, so the
            // listener's default applies.
            context.Response.SendChunked = true;
            using (TextWriter writer = new StreamWriter(context.Response.OutputStream))
            {
               writer.Write(result);
            }
            context.Response.Close();
         }
         catch (Exception ex)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Process HTTP Error:" + ex.Message, ex);
         }
      }

      /// <summary>
      /// Lists every licence, one per line with lines separated by newlines. Each line has eleven
      /// pipe-terminated fields: id, hardware id, key, expiry as yyyy-MM-dd, organisation, name,
      /// email, application, status name, max version and current version. No stored licences gives
      /// an empty string.
      /// </summary>
      protected string ReturnAllLicenseKeys(LPRCommon.CentralDatabase.Database.SessionDetails session)
      {
         string result = "";

         List<LicenceEntry> _list = Database.GetAllObjects<LicenceEntry>(session);

         foreach (LicenceEntry licence in _list)
         {
            string r = "";
            r += licence.DatabaseID.ToString() + "|";
            r += licence.HardwareID + "|";
            r += licence.LicenceKey + "|";
            r += licence.ExpiryDate.ToString("yyyy-MM-dd") + "|";
            r += licence.Organisation + "|";
            r += licence.Name + "|";
            r += licence.Email + "|";
            r += licence.Application + "|";
            r += licence.LicenceStatus.ToString() + "|";
            r += licence.MaxVersion + "|";
            r += licence.CurrentVersion + "|";
            if (result.Length > 0)
               result += "\n";
            result += r;
         }
         return result;
      }

      /// <summary>
      /// Reads the stored licence by id and returns nine pipe-separated fields with no trailing
      /// pipe: id, hardware id, key, expiry, name, email, application, status name and max version.
      /// Unlike ReturnAllLicenseKeys, it leaves out organisation and current version. A missing id
      /// gives "Error".
      /// </summary>
      protected string ReturnLicenceKeyAsString(LPRCommon.CentralDatabase.Database.SessionDetails session, long id)
      {
         LicenceEntry licence = Database.GetObject<LicenceEntry>(session, id);
         if (licence != null)
         {
            return
               licence.DatabaseID + "|" +
               licence.HardwareID + "|" +
               licence.LicenceKey + "|" +
               licence.ExpiryDate.ToString("yyyy-MM-dd") + "|" +
               licence.Name + "|" +
               licence.Email + "|" +
               licence.Application + "|" +
               licence.LicenceStatus.ToString() + "|" +
               licence.MaxVersion;
         }

         return "Error";
      }

      /// <summary>
      /// Returns the stored server info for the id, or an empty string when the record or its info
      /// is missing.
      /// </summary>
      protected string ReturnServerInfo(LPRCommon.CentralDatabase.Database.SessionDetails session, long id)
      {
         LicenceEntry licence = Database.GetObject<LicenceEntry>(session, id);
         if (licence == null)
            return "";
         if (licence.ServerInfo == null)
            return "";
         return licence.ServerInfo;
      }

      /// <summary>
      /// Copies the stored licence's expiry, hardware id, key, status, camera count, max version
      /// and id into a LicenceParameters object and returns that object's XML. An unknown id gives
      /// an empty string.
      /// </summary>
      protected string ReturnLicenceParameters(LPRCommon.CentralDatabase.Database.SessionDetails session, long id)
      {
         LicenceEntry licence = Database.GetObject<LicenceEntry>(session, id);
         if (licence == null)
            return "";

         LicenceManagerClass.LicenceParameters parameters = new LicenceManagerClass.LicenceParameters();
         parameters.ExpiryDate = licence.ExpiryDate;
         parameters.HardwareID = licence.HardwareID;
         parameters.LicenceKey = licence.LicenceKey;
         parameters.LicenceType = licence.LicenceStatus;
         parameters.LPRCameras = licence.LPRCameras;
         parameters.MaxVersion = licence.MaxVersion;
         parameters.ServerID = licence.DatabaseID.ToString();
         return parameters.ToXML();
      }

      /// <summary>
      /// Old-protocol reply to a trial request: "Success|key|expiry|status|maxversion|", ending in
      /// a trailing pipe.
      /// </summary>
      protected string OldRequestTrialKey(LPRCommon.CentralDatabase.Database.SessionDetails session, LicenceEntry clientlicence)
      {
         string result = "";
         LicenceEntry recordedlicence = RequestTrialKey(session, clientlicence);
         if (recordedlicence != null)
            result = "Success|" + recordedlicence.LicenceKey + "|" + recordedlicence.ExpiryDate.ToString("yyyy-MM-dd") +
                     "|" + recordedlicence.LicenceStatus.ToString() + "|" + recordedlicence.MaxVersion + "|";
         else
            result = "";
         return result;
      }

      /// <summary>
      /// Old-protocol reply to an expiry check, with seven fields: Success, key, expiry, status,
      /// max version, an empty field and the database id. Without a record the reply is Success
      /// with empty fields and Unlicensed in the status position, six fields in all. Clients
      /// therefore tell the two cases apart by the status field, not the first field.
      /// </summary>
      protected string OldRequestExpiryDate(LPRCommon.CentralDatabase.Database.SessionDetails session, LicenceEntry clientlicence)
      {
         string result;
         LicenceEntry recordedlicence = RequestExpiryDate(session, clientlicence);
         if (recordedlicence == null)
            result = "Success|||Unlicensed||";
         else
            result = "Success|" + recordedlicence.LicenceKey + "|" + recordedlicence.ExpiryDate.ToString("yyyy-MM-dd") +
         "|" + recordedlicence.LicenceStatus.ToString() + "|" + recordedlicence.MaxVersion + "||" + recordedlicence.DatabaseID;

         return result;
      }

      /// <summary>
      /// Imports rows from the legacy licencekeys table into the object store, skipping any row
      /// whose key is already among the stored licences. An error, including a failed connection,
      /// is logged and ends the import; rows already imported stay stored.
      /// </summary>
      protected void ConvertOldLicences()
      {
         LPRCommon.CentralDatabase.Database.SessionDetails session = new SessionDetails();
         List<LicenceEntry> _list = Database.GetAllObjects<LicenceEntry>(session);

         try
         {
            MySql.Data.MySqlClient.MySqlConnection connection = null;
            connection = Database.Connect();

            if (connection != null)
            {
               MySql.Data.MySqlClient.MySqlCommand _commandRead =
                  new MySql.Data.MySqlClient.MySqlCommand("SELECT * FROM licencekeys", connection);
               _commandRead.Prepare();
               using (MySql.Data.MySqlClient.MySqlDataReader reader = _commandRead.ExecuteReader())
               {
                  while (reader.Read())
                  {
                     string licencekey = reader.GetString("LicenceKey");
                     bool exists = false;
                     foreach (LicenceEntry licence in _list)
                     {
                        if (licence.LicenceKey == licencekey)
                           exists = true;
                     }
                     if (!exists)
                     {
                        LicenceEntry newlicence = new LicenceEntry();
                        newlicence.Application = GetString(reader, "Application");
                        newlicence.LicenceKey = GetString(reader, "LicenceKey");
                        newlicence.CurrentVersion = GetString(reader, "CurrentVersion");
                        newlicence.Email = GetString(reader, "Email");
                        // ExpiryDate is read directly, unlike the string columns, so it does not
                        // go through the null check in GetString.
                        newlicence.ExpiryDate = reader.GetDateTime("ExpiryDate");
                        newlicence.HardwareID = GetString(reader, "HardwareID");
                        newlicence.LicenceStatus =
                           LicenceEntry.StringToLicenceStatusEnum(GetString(reader, "LicenceType"));
                        newlicence.MaxVersion = GetString(reader, "Version");
                        newlicence.Name = GetString(reader, "Name");
                        newlicence.Organisation = GetString(reader, "Organisation");
                        string parameters = GetString(reader, "Parameters");
                        if (parameters != null && parameters != "")
                        {
                           LicenceManagerClass.LicenceParameters parameterss =
                              LicenceManagerClass.LicenceParameters.FromXML(parameters);
                           if (parameterss != null)
                              parameterss.UpdateStatus(newlicence);
                        }
                        newlicence.DatabaseID = 0;
                        newlicence.ServerInfo = GetString(reader, "ServerInfo");

                        Database.StoreObject(session, newlicence);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info,"Converted Licence:" + newlicence.LicenceKey);
                     }
                  }
               }
               connection.Close();
            }
         }
         catch (Exception ex)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
         }
      }

      /// <summary>
      /// Reads a string column by name and returns null for a database NULL instead of throwing;
      /// the import relies on this for optional columns.
      /// </summary>
      protected string GetString(MySql.Data.MySqlClient.MySqlDataReader reader, string Column)
      {
         int Ordinal = reader.GetOrdinal(Column);
         if (reader.IsDBNull(Ordinal))
            return null;
         return reader.GetString(Ordinal);
      }

    }
}
