/*
 * Keeps the licence state for one application on this machine. It loads a saved licence entry from
 * the current user's registry, asks a remote licence server to confirm or replace it, writes the
 * result back and raises events so callers can react. Every server call goes through
 * QueryLicenceServer, which encrypts a JSON query, posts it and decrypts the JSON reply; each
 * caller then checks the reply's Result and Type strings before decoding its Data. CurrentStatus
 * is the shared state: the constructor fills it from the registry, InternalCheckLicensingJSON and
 * InternalRequestTrialKey replace it with the server's entry and persist it, and the read-only
 * properties expose parts of it. A second group of methods manages all licence keys and the server
 * preferences using the credentials that Login stores; apart from Login, each of them starts its
 * own TrackedThread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System.Net;
using System.Xml.Serialization;
using LPRCommon.Utility;
using System.Threading;
using LPRCommon.Utility.SystemTools;
using System.Net.Http;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using ErrorHandler = LPRCommon.Utility.ErrorHandler;
using Newtonsoft.Json;

namespace LPRCommon.Licensing
{
    public class LicenceManagerClass : IDisposable
    {
        protected string _HardwareID;

        /// <summary>
        /// Name, version and registry subkey path passed to the constructor; a null LicenceRegKey
        /// turns both registry methods into no-ops.
        /// </summary>
        protected string ApplicationName;
        protected string ApplicationVersion;
        protected string LicenceRegKey;

        /// <summary>
        /// Stay empty until Login gets an "OK" reply, and are then sent with every key and
        /// preferences request.
        /// </summary>
        protected string Username = "";
        protected string Password = "";

        /// <summary>
        /// Each delegate below has a matching event; handlers are called on whichever thread
        /// finishes the request, which for most of them is a TrackedThread started by this class.
        /// </summary>
        public delegate void LicenceStatusChangeEventHandler(LicenceServerClass.LicenceEntry status);
        public delegate void LicenceKeysDownloadedEventHandler(bool success);
        public delegate void LoginStatusEventHandler(bool success);
        public delegate void LicenceKeyCreateEventHandler(LicenceServerClass.LicenceEntry licence);
        public delegate void LicenceKeyUpdateEventHandler(LicenceServerClass.LicenceEntry licence);
        public delegate void LicenceKeyDeleteEventHandler(LicenceServerClass.LicenceEntry licence);
        public delegate void LicencePreferencesEventHandler(LicenceServerClass.PreferencesClass preferences);

        public event LicenceStatusChangeEventHandler LicensingStatusEvent;
        public event LicenceKeysDownloadedEventHandler DownloadAllLicenceKeysEvent;
        public event LoginStatusEventHandler LoginStatusEvent;
        public event LicenceKeyCreateEventHandler CreateLicenceKeyEvent;
        public event LicenceKeyUpdateEventHandler UpdateLicenceKeyEvent;
        public event LicenceKeyDeleteEventHandler DeleteLicenceKeyEvent;
        public event LicencePreferencesEventHandler LicencePreferencesEvent;

        /// <summary>
        /// The entry every licence property reads from. Several methods replace the whole object
        /// rather than editing it, so do not keep a reference to an old instance and expect it to
        /// change.
        /// </summary>
        public LicenceServerClass.LicenceEntry CurrentStatus;
        /// <summary>
        /// Null until GetPreferences or UpdatePreferences gets a matching reply.
        /// </summary>
        public LicenceServerClass.PreferencesClass Preferences = null;

        public DateTime ExpiryDate
        {
            get
            {
                return CurrentStatus.ExpiryDate;
            }
        }

        /// <summary>
        /// Trial and annual licences count only while ExpiryDate is later than the local clock; a
        /// full licence counts whatever its expiry date is. Every other status, including Error,
        /// InvalidVersion and Unlicensed, returns false.
        /// </summary>
        public bool IsLicensed
        {
            get
            {
                if ((CurrentStatus.LicenceStatus == LicenceServerClass.LicenceEntry.LicenceStatusEnum.TrialLicence && CurrentStatus.ExpiryDate > DateTime.Now) ||
                    (CurrentStatus.LicenceStatus == LicenceServerClass.LicenceEntry.LicenceStatusEnum.FullLicence) ||
                    (CurrentStatus.LicenceStatus == LicenceServerClass.LicenceEntry.LicenceStatusEnum.AnnualLicence && CurrentStatus.ExpiryDate > DateTime.Now))
                {
                    return true;
                }

                return false;
            }
        }

        public string LicenceKey
        {
            get
            {
                return CurrentStatus.LicenceKey;
            }

            // Only changes the in-memory entry; the new key reaches the registry on the next
            // WriteLicensingToRegistry and the server on the next licence check.
            set
            {
                CurrentStatus.LicenceKey = value;

            }
        }

        public LicenceServerClass.LicenceEntry.LicenceStatusEnum LicensingStatus
        {
            get
            {
                return CurrentStatus.LicenceStatus;
            }
        }

        public int LPRCameras
        {
            get
            {
                return CurrentStatus.LPRCameras;
            }
        }


        public int Handhelds
        {
            get
            {
                return CurrentStatus.Handhelds;
            }
        }
        /// <summary>
        /// Older flat record of a licence that ReadLicensingFromRegistry still reads from the
        /// binary "Parameters" registry value. It also round-trips through XML with ToXML and
        /// FromXML.
        /// </summary>
        [Serializable]
        public class LicenceParameters
        {
            /// <summary>
            /// The parameterless constructor lets XmlSerializer and BinaryFormatter create
            /// instances, and it is the only constructor that initialises Features to an empty
            /// list.
            /// </summary>
            public LicenceParameters()
            {
                Features = new List<string>();
            }

            /// <summary>
            /// Copies eight fields from a licence entry. Features stays null and Handhelds stays
            /// zero here, and DatabaseID becomes its decimal text in ServerID.
            /// </summary>
            public LicenceParameters(LicenceServerClass.LicenceEntry details)
            {
                this.LicenceType = details.LicenceStatus;
                this.ExpiryDate = details.ExpiryDate;
                this.HardwareID = details.HardwareID;
                this.ServerID = details.DatabaseID.ToString();
                this.LicenceKey = details.LicenceKey;
                this.MaxVersion = details.MaxVersion;
                this.LPRCameras = details.LPRCameras;
                this.MachineGUID = details.MachineGUID;
            }

            /// <summary>
            /// Writes this record back onto an existing entry. MachineGUID, Handhelds and Features
            /// are not copied, and DatabaseID is changed only when ServerID parses as a long, so a
            /// null or non-numeric ServerID leaves the entry's value untouched.
            /// </summary>
            public void UpdateStatus(LicenceServerClass.LicenceEntry details)
            {
                details.LicenceStatus = this.LicenceType;
                details.ExpiryDate = this.ExpiryDate;
                details.HardwareID = this.HardwareID;

                long databaseId = -1;
                if (long.TryParse(this.ServerID, out databaseId))
                {
                    details.DatabaseID = databaseId;
                }

                details.LicenceKey = this.LicenceKey;
                details.MaxVersion = this.MaxVersion;
                details.LPRCameras = this.LPRCameras;
            }

            public LicenceServerClass.LicenceEntry.LicenceStatusEnum LicenceType;
            public DateTime ExpiryDate;
            public string HardwareID;
            public string ServerID;
            public string LicenceKey;
            public List<string> Features;
            public int LPRCameras;
            /// <summary>
            /// OptionalField lets BinaryFormatter read stored data that has no Handhelds or
            /// MachineGUID field; those fields then keep their defaults.
            /// </summary>
            [OptionalField]
            public int Handhelds;
            /// <summary>
            /// Default used when no maximum version is stored; it also matches the fallback that
            /// InternalCheckLicensingJSON applies to an empty MaxVersion.
            /// </summary>
            public string MaxVersion = "99.99.99";
            [OptionalField]
            public string MachineGUID;

            public string ToXML()
            {
                StringWriter writer = new StringWriter();
                XmlSerializer serializer = new XmlSerializer(typeof(LicenceManagerClass.LicenceParameters));
                serializer.Serialize(writer, this);

                return writer.ToString();
            }

            /// <summary>
            /// Returns null and logs the error when the text is not valid XML for this type, so
            /// callers must check for null.
            /// </summary>
            static public LicenceManagerClass.LicenceParameters FromXML(string xmlText)
            {
                try
                {
                    System.IO.StringReader xmlreader = new System.IO.StringReader(xmlText);

                    XmlSerializer XmlSerialiser = new XmlSerializer(typeof(LicenceManagerClass.LicenceParameters));
                    var answer = XmlSerialiser.Deserialize(xmlreader) as LicenceManagerClass.LicenceParameters;

                    return answer;
                }
                catch (Exception ex)
                {
                    ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, ex.Message, ex);
                }

                return null;
            }
        }

        /// <summary>
        /// Restricts what BinaryFormatter may build while reading the registry. Only the four
        /// listed types are matched, by full name, and the assembly name is ignored; any other type
        /// name makes deserialisation fail with SerializationException, which
        /// ReadLicensingFromRegistry does not catch.
        /// </summary>
        private sealed class LicenceDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type[] allowed = { typeof(LicenceParameters), typeof(LicenceServerClass.LicenceEntry.LicenceStatusEnum), typeof(List<string>), typeof(string[]) };
                foreach (Type type in allowed)
                {
                    if (type.FullName == typeName)
                    {
                        return type;
                    }
                }

                throw new SerializationException("Unexpected type in licence data: " + typeName);
            }
        }

        /// <summary>
        /// Stays null until a caller sets it, and UpdateConnectedCameras sends nothing while it is
        /// null.
        /// </summary>
        public LicenceServerClass.ConnectedCameras CurrentCameras { get; set; }

        static protected string BaseURL = "http://licence.vendor.example/";
        /// <summary>
        /// Every query made through QueryLicenceServer is posted to this address.
        /// </summary>
        static protected string NewURL = BaseURL + "newlicence.php";

        /// <summary>
        /// Returns an empty string for a null object or when serialisation throws, so the encrypted
        /// payload can end up being an encrypted empty string.
        /// </summary>
        protected string JSONSerialise(object obj)
        {
            try
            {
                if (obj != null)
                {
                    var json = JsonConvert.SerializeObject(obj).ToString();
                    return json;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error creating JSON response string: " + ex.Message, ex);
            }

            return "";
        }

        /// <summary>
        /// Returns default(T) when the text cannot be parsed, which is null for the reference types
        /// used in this class, and logs the raw data with the error.
        /// </summary>
        protected T JSONDeserialise<T>(string data)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(data);
            }
            catch (Exception ex)
            {
                ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode packet:", ex, data);
            }

            return default(T);
        }

        /// <summary>
        /// Time of the last successful server reply, moved on by QueryLicenceServer after failures.
        /// CheckLicensing with PeriodicCheck set runs only once this time plus
        /// LicenceCheckPeriodInHours has passed.
        /// </summary>
        protected DateTime LastLicenceCheckTime = DateTime.MinValue;
        protected int LicenceCheckPeriodInHours = 12;
        /// <summary>
        /// ReadLicensingFromRegistry must run before the lines below, because it may replace
        /// CurrentStatus with a stored entry; the machine details, application name, version and
        /// type are then stamped onto whichever entry is current. No server call is made here.
        /// </summary>
        public LicenceManagerClass(string appName, string version, string licenceregkey, LicenceServerClass.LicenceEntry.ValidApplicationEnum ApplicationType)
        {
            CurrentCameras = null;
            ApplicationName = appName;
            ApplicationVersion = version;
            CurrentStatus = new LicenceServerClass.LicenceEntry();
            LicenceRegKey = licenceregkey;
            ReadLicensingFromRegistry();

            ServerInformationClass si = new ServerInformationClass();
            si.GatherData();
            CurrentStatus.ServerInfo = LPRCommon.Config.ServerInformationClass.ToXML(si);
            CurrentStatus.MachineGUID = HardwareIDGenerator.MachineGUID();
            CurrentStatus.Application = this.ApplicationName;
            CurrentStatus.CurrentVersion = ApplicationVersion;
            CurrentStatus.ApplicationType = ApplicationType;

            AllLicences = new List<LicenceServerClass.LicenceEntry>();

            Preferences = null;
        }

        public void Dispose()
        {

        }

        public void EndThread()
        {
        }

        #region Licensing functions

        /// <summary>
        /// Loads the stored licence in two stages. First the "LicenceData" value is unwrapped: it
        /// is read as a binary-formatted string, decrypted, and parsed as a JSON licence entry.
        /// Then any older individual values are applied on top, so they override the entry when
        /// both are present. WriteLicensingToRegistry deletes those older values, so after one
        /// write only "LicenceData" remains.
        /// </summary>
        public void ReadLicensingFromRegistry()
        {
            if (LicenceRegKey == null)
                return;

            using (RegistryKey CYLAVANRegistryKey = Registry.CurrentUser.OpenSubKey(LicenceRegKey, true))
            {
                if (CYLAVANRegistryKey != null)
                {
                    var licenceDataBinary = (Byte[])CYLAVANRegistryKey.GetValue("LicenceData");
                    if (licenceDataBinary != null)
                    {
                        IFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new LicenceDataBinder();

                        // Rewind the stream and deserialize the object.
                        using (MemoryStream stream = new System.IO.MemoryStream(licenceDataBinary))
                        {
                            // The stream is freshly created, so the seek leaves the position at
                            // zero; the Deserialize call below expects a string at the top of the
                            // data.
                            stream.Seek(0, System.IO.SeekOrigin.Begin);
                            var reg = (string)formatter.Deserialize(stream);

                            reg = LicenceServerClass.GetEncryptor().Decrypt(reg);

                            // A null result from JSONDeserialise, for example after a decryption
                            // that yields no valid JSON, leaves CurrentStatus as the constructor
                            // made it.
                            var licData = JSONDeserialise<LicenceServerClass.LicenceEntry>(reg);
                            if (licData != null)
                            {
                                // The stored entry is accepted when its MachineGUID matches this
                                // machine, or failing that when its HardwareID matches the current
                                // Type1ID. If neither matches, the value is deleted, so a licence
                                // copied from another machine is dropped instead of loaded.
                                if (licData.MachineGUID == HardwareIDGenerator.MachineGUID())
                                {
                                    CurrentStatus = licData;
                                }
                                else if (licData.HardwareID == HardwareIDGenerator.Type1ID())
                                {
                                    CurrentStatus = licData;
                                }
                                else
                                { 
                                    CYLAVANRegistryKey.DeleteValue("LicenceData", false);                         
                                }
                            }
                        }
                    }

                    string licencekey = (string)CYLAVANRegistryKey.GetValue("Licence Key");
                    if (licencekey != null)
                    {
                        CurrentStatus.LicenceKey = licencekey;
                    }

                    // Expects exactly the yyyy-MM-dd form; any other text makes ParseExact throw,
                    // and nothing in this method catches it.
                    string expirydate = (string)CYLAVANRegistryKey.GetValue("Expiry Date");
                    if (expirydate != null)
                    {
                        CurrentStatus.ExpiryDate = DateTime.ParseExact(expirydate, "yyyy-MM-dd", null);
                    }

                    string licence = (string)CYLAVANRegistryKey.GetValue("Licence Status");
                    if (licence != null)
                    {
                        CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.StringToLicenceStatusEnum(licence);
                    }

                    // Applied last, so the fields that UpdateStatus copies override both the JSON
                    // entry and the individual values above.
                    var licenceDataBinary2 = (Byte[])CYLAVANRegistryKey.GetValue("Parameters");
                    if (licenceDataBinary2 != null)
                    {
                        IFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new LicenceDataBinder();

                        // Rewind the stream and deserialize the object.
                        using (MemoryStream stream = new System.IO.MemoryStream(licenceDataBinary2))
                        {
                            stream.Seek(0, System.IO.SeekOrigin.Begin);
                            var licData = (LicenceParameters)formatter.Deserialize(stream);
                            licData.UpdateStatus(CurrentStatus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves CurrentStatus as encrypted JSON wrapped by BinaryFormatter, the exact reverse of
        /// the first stage of ReadLicensingFromRegistry, and then removes the older individual
        /// values.
        /// </summary>
        public void WriteLicensingToRegistry()
        {
            if (LicenceRegKey == null)
                return;

            RegistryKey CYLAVANRegistryKey = Registry.CurrentUser.OpenSubKey(LicenceRegKey, true);
            if (CYLAVANRegistryKey == null)
            {
                // Opens or creates each ancestor in turn under HKEY_CURRENT_USER. For
                // "Software\A\B" it visits "Software", "Software\A" and "Software\A\B", creating
                // any that are missing, before opening the full path for writing.
                string[] folders = LicenceRegKey.Split('\\');

                string path = null;
                foreach (string sub in folders)
                {
                    if (path != null)
                    {
                        path = path + "\\" + sub;
                    }
                    else
                    {
                        path = sub;
                    }

                    RegistryKey RegSecPoint = Registry.CurrentUser.OpenSubKey(path, true);
                    if (RegSecPoint == null)
                    {
                        Registry.CurrentUser.CreateSubKey(path);
                    }
                }

                CYLAVANRegistryKey = Registry.CurrentUser.CreateSubKey(LicenceRegKey);
            }

            if (CYLAVANRegistryKey != null)
            {
                string json = JSONSerialise(CurrentStatus);
                json = LicenceServerClass.GetEncryptor().Encrypt(json);

                Byte[] licenceDataBinary = null;
                using (MemoryStream stream = new System.IO.MemoryStream())
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, json);
                    licenceDataBinary = stream.ToArray();
                }
                CYLAVANRegistryKey.SetValue("LicenceData", licenceDataBinary, RegistryValueKind.Binary);

                // Passing false means a value that is already absent is skipped instead of
                // throwing.
                CYLAVANRegistryKey.DeleteValue("Licence Key", false);
                CYLAVANRegistryKey.DeleteValue("Expiry Date", false);
                CYLAVANRegistryKey.DeleteValue("Licence Status", false);
                CYLAVANRegistryKey.DeleteValue("Features", false);
                CYLAVANRegistryKey.DeleteValue("Parameters", false);
            }
        }

        /// <summary>
        /// With PeriodicCheck false the server is always asked. With it true the call is skipped
        /// until the check period has passed: after a successful check at 08:00 with a 12-hour
        /// period, a call at 19:00 does nothing and one after 20:00 checks. Every exception is
        /// logged and swallowed.
        /// </summary>
        public void CheckLicensing(bool PeriodicCheck = false)
        {
            try
            {
                if (!PeriodicCheck || LastLicenceCheckTime.AddHours(LicenceCheckPeriodInHours) < DateTime.Now)
                {
                    InternalCheckLicensingJSON();
                    // Runs after the licence check so the connected-camera report is sent with the
                    // refreshed CurrentStatus.
                    UpdateConnectedCameras();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.GlobalErrorHandler.LogMessage(ErrorHandler.LogLevelEnum.Error, "Error in LicenceManager:" + ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Runs CheckLicensing on a TrackedThread and then raises LicensingStatusEvent, even when
        /// the check was skipped or the server gave no answer. InternalCheckLicensingJSON may
        /// already have raised the event during the same run.
        /// </summary>
        public void BackgroundCheckLicensing(bool PeriodicCheck = false)
        {
            TrackedThread t = new TrackedThread(new ThreadStart(delegate ()
            {
                CheckLicensing(PeriodicCheck);

                if (LicensingStatusEvent != null)
                {
                    LicensingStatusEvent(CurrentStatus);
                }
            }));
            t.Name = "Background check licence";
            t.Start();

        }

        /// <summary>
        /// Builds a key in groups separated by hyphens: with the defaults, a hyphen goes in before
        /// characters 4 and 8, giving 12 characters in the form XXXX-XXXX-XXXX. Each character
        /// comes from four bytes of the cryptographic generator read as an unsigned integer and
        /// reduced modulo. A breakpoint of zero makes the modulo throw DivideByZeroException.
        /// </summary>
        public static string GenerateRandomString(int length = 12, int breakpoint = 4)
        {
            string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string output = "";

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];

                for (int i = 0; i < length; i++)
                {
                    if (i % breakpoint == 0 && i != 0)
                    {
                        output += "-";
                    }

                    random.GetBytes(buffer);
                    output += chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)(chars.Length - 1))];
                }
            }

            return output;
        }

        /// <summary>
        /// Sends one request and waits for it to finish. Returns the decoded result only when the
        /// server answers with HTTP 200; any other status code or exception gives null, and callers
        /// treat null as "no answer".
        /// </summary>
        protected LicenceServerClass.LicenceActionResult QueryLicenceServer(LicenceServerClass.LicenceActionQuery query)
        {
            LicenceServerClass.LicenceActionResult result = null;
            var content = new MultipartFormDataContent();

            var json = JSONSerialise(query);
            json = LicenceServerClass.GetEncryptor().Encrypt(json);
            // The server receives the encrypted JSON as the multipart form field named "query".
            content.Add(new StringContent(json), "query");

            using (var client = new HttpClient(new HttpClientHandler()))
            {
                try
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, NewURL);
                    // Turns off the Expect: 100-continue header, so the body goes out with the
                    // request instead of waiting for an interim reply from the server.
                    request.Headers.ExpectContinue = false;
          
                    request.Content = content;

                    // Blocks the calling thread until the response arrives; failures surface as an
                    // AggregateException in the catch below.
                    var task = client.SendAsync(request);
                    task.Wait();
                    var response = task.Result;

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var stream = new StreamReader(response.Content.ReadAsStreamAsync().Result, Encoding.UTF8);
                        string strResponse = stream.ReadToEnd();
                        strResponse = LicenceServerClass.GetEncryptor().Decrypt(strResponse);

                        result = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenceServerClass.LicenceActionResult>(strResponse);
                        // Only a successful reply resets the timer used by periodic checks.
                        LastLicenceCheckTime = DateTime.Now;
                    }
                    else
                    {
                        // A non-200 status marks the licence as Error, so IsLicensed reports false
                        // until a later check succeeds. The timer then moves only five minutes
                        // past the last success: if that was long ago, or never happened
                        // (MinValue), the next periodic check still runs at once.
                        CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.Error;

                        string error = response.StatusCode.ToString();
                        ErrorHandler.GlobalErrorHandler.LogMessage(ErrorHandler.LogLevelEnum.Error, "Unable to query licence server.", null, error);

                        LastLicenceCheckTime = LastLicenceCheckTime.AddMinutes(5);                     
                    }
                }
                catch (Exception ex)
                {
                    string error = "";
                    var inner = ex.InnerException;
                    // Collects the whole inner-exception chain, because Wait wraps the real
                    // network failure inside an AggregateException.
                    while (inner != null)
                    {
                        error += inner.Message + Environment.NewLine;

                        inner = inner.InnerException;
                    }
                    ErrorHandler.GlobalErrorHandler.LogMessage(ErrorHandler.LogLevelEnum.Error, "Error validating software licence.", ex, error);

                    // After an exception the licence status is kept, and the next periodic check
                    // is put off: the timer is set one hour ahead, so with a 12-hour period the
                    // next check runs 13 hours later.
                    LastLicenceCheckTime = DateTime.Now;
                    LastLicenceCheckTime = LastLicenceCheckTime.AddHours(1);
                }
            }

            content.Dispose();

            return result;
        }


        /// <summary>
        /// Reports the current camera set together with the licence entry. The server's reply is
        /// not read, but a successful reply still resets LastLicenceCheckTime.
        /// </summary>
        protected void UpdateConnectedCameras()
        {
            if (CurrentCameras == null)
            {
                return;
            }

            LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
            query.Action = new LicenceServerClass.LicenceAction();
            query.Action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.ConnectedCameras;
            query.Licence = CurrentStatus;
            query.Cameras = CurrentCameras;

            QueryLicenceServer(query);
        }

        /// <summary>
        /// Asks the server for camera read data for a key and time range. Returns the decoded data
        /// only when Result is "OK" and Type is exactly the full name of
        /// ConnectedCamerasReadsResult (nested types use '+' in that name). Any other reply, or a
        /// Data string that cannot be parsed, returns null.
        /// </summary>
        public LicenceServerClass.ConnectedCamerasReadsResult QueryConnectedCameras(string LicenceKey, DateTime start, DateTime end)
        {
            LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
            query.Action = new LicenceServerClass.LicenceAction();
            query.Action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.GetConnectedCameras;
            query.CameraReadQuery = new LicenceServerClass.ConnectedCamerasQuery();
            query.CameraReadQuery.StartDate = start;
            query.CameraReadQuery.EndDate = end;
            query.CameraReadQuery.LicenceKey = LicenceKey;

            var result = QueryLicenceServer(query);
            if (result != null)
            {
                if (result.Result == "OK")
                {
                    if (typeof(LicenceServerClass.ConnectedCamerasReadsResult).ToString() == result.Type)
                    {
                        try
                        {
                            var reads = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenceServerClass.ConnectedCamerasReadsResult>(result.Data);
                            return reads;
                        }
                        catch (Exception ex)
                        {
                            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(ErrorHandler.LogLevelEnum.Error, "Error interpreting licence server response:", ex);
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Sends a RequestExpiryDate query and, on a matching "OK" reply, replaces CurrentStatus
        /// with the server's entry, then marks it InvalidVersion when this build is newer than the
        /// allowed maximum.
        /// </summary>
        protected void InternalCheckLicensingJSON()
        {


            // The machine identifiers are refreshed on CurrentStatus first, so they are both sent
            // now and kept if the server's entry is not used.
            CurrentStatus.HardwareID = HardwareIDGenerator.Type1ID();
            CurrentStatus.HardwareID2 = HardwareIDGenerator.Type2ID();
            CurrentStatus.MachineGUID = HardwareIDGenerator.MachineGUID();
            // Only identifying fields are copied into the query entry, so the request carries no
            // local status, expiry date or counts.
            LicenceServerClass.LicenceEntry q = new LicenceServerClass.LicenceEntry();
            q.HardwareID = CurrentStatus.HardwareID;
            q.HardwareID2 = CurrentStatus.HardwareID2;
            q.MachineGUID = CurrentStatus.MachineGUID;
            q.LicenceKey = CurrentStatus.LicenceKey;
            q.Application = CurrentStatus.Application;
            q.CurrentVersion = CurrentStatus.CurrentVersion;
            q.ServerInfo = CurrentStatus.ServerInfo;
            q.ApplicationType = CurrentStatus.ApplicationType;

            LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
            query.Action = new LicenceServerClass.LicenceAction();
            query.Action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.RequestExpiryDate;
            query.Licence = q;

            var result = QueryLicenceServer(query);
            if (result != null)
            {
                if (result.Result == "OK")
                {
                    if (typeof(LicenceServerClass.LicenceEntry).ToString() == result.Type)
                    {
                        try
                        {
                            // The whole entry is replaced, so fields that the constructor set
                            // locally now hold whatever the server sent.
                            CurrentStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenceServerClass.LicenceEntry>(result.Data);

                            // Versions are packed as major*1,000,000 + minor*1,000 + patch, so
                            // "2.5.13" becomes 2,005,013 and the default "99.99.99" becomes
                            // 99,099,099. This assumes each part is below 1000. A version with
                            // fewer than three parts, non-numeric parts or a null MaxVersion
                            // throws here; the error is logged and the server's entry is kept
                            // without the version check.
                            string[] components = this.ApplicationVersion.Split('.');
                            int currentVersion = 0;
                            currentVersion += (int.Parse(components[0]) * 1000 * 1000);
                            currentVersion += (int.Parse(components[1]) * 1000);
                            currentVersion += int.Parse(components[2]);

                            if (CurrentStatus.MaxVersion.Length == 0)
                            {
                                CurrentStatus.MaxVersion = "99.99.99";
                            }
                            string[] appMaxVersion = CurrentStatus.MaxVersion.Split('.');

                            int maxVersion = 0;
                            maxVersion += (int.Parse(appMaxVersion[0]) * 1000 * 1000);
                            maxVersion += (int.Parse(appMaxVersion[1]) * 1000);
                            maxVersion += int.Parse(appMaxVersion[2]);

                            // Equal versions pass; only a build strictly newer than the maximum is
                            // refused.
                            if (maxVersion < currentVersion)
                            {
                                CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.InvalidVersion;
                            }
                        }
                        catch (Exception ex)
                        {
                            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(ErrorHandler.LogLevelEnum.Error, "Error interpreting licence server response:", ex);
                        }
                    }
                }
                else if (result.Result == "Unlicensed")
                {
                    CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.Unlicensed;
                }

                // Runs for any non-null reply, including results other than "OK" and "Unlicensed",
                // so the registry is rewritten and the event raised even when CurrentStatus did
                // not change. A null reply skips both.
                WriteLicensingToRegistry();
                if (LicensingStatusEvent != null)
                {
                    LicensingStatusEvent(CurrentStatus);
                }
            }
        }

        protected void InterpretNewLicenseServerResponse(string response)
        {
            response = LicenceServerClass.GetEncryptor().Decrypt(response);
        }

        #endregion

        /// <summary>
        /// Hands the trial request to a TrackedThread; any exception thrown there is logged instead
        /// of escaping.
        /// </summary>
        public void RequestTrialKey(string organisation, string email, string fullname)
        {
            TrackedThread t = new TrackedThread(new ThreadStart(delegate ()
            {
                try
                {
                    InternalRequestTrialKey(organisation, email, fullname);

                }
                catch (Exception ex)
                {
                    ErrorHandler.GlobalErrorHandler.LogMessage(ErrorHandler.LogLevelEnum.Error, "Error in LicenceManager:" + ex.ToString(), ex);
                }
            }));

            t.Name = "Request trial key";
            t.Start();
        }

        /// <summary>
        /// Follows the same reply handling as InternalCheckLicensingJSON, but the query carries the
        /// contact details and machine identifiers instead of a licence key, server information or
        /// application type. A granted trial replaces CurrentStatus and is saved to the registry.
        /// </summary>
        public void InternalRequestTrialKey(string organisation, string email, string fullname)
        {
            LicenceServerClass.LicenceAction action = new LicenceServerClass.LicenceAction();
            action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.RequestTrialKey;

            LicenceServerClass.LicenceEntry requested = new LicenceServerClass.LicenceEntry();
            requested.Organisation = organisation;
            requested.Email = email;
            requested.Name = fullname;
            requested.HardwareID = HardwareIDGenerator.Type1ID();
            requested.HardwareID2 = HardwareIDGenerator.Type2ID();
            requested.MachineGUID = HardwareIDGenerator.MachineGUID();
            requested.Application = CurrentStatus.Application;
            requested.CurrentVersion = CurrentStatus.CurrentVersion;

            LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
            query.Action = action;
            query.Licence = requested;

            var result = QueryLicenceServer(query);
            if (result != null)
            {
                if (result.Result == "OK")
                {
                    if (typeof(LicenceServerClass.LicenceEntry).ToString() == result.Type)
                    {
                        try
                        {
                            CurrentStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenceServerClass.LicenceEntry>(result.Data);

                            string[] components = this.ApplicationVersion.Split('.');
                            int currentVersion = 0;
                            currentVersion += (int.Parse(components[0]) * 1000 * 1000);
                            currentVersion += (int.Parse(components[1]) * 1000);
                            currentVersion += int.Parse(components[2]);

                            if (CurrentStatus.MaxVersion.Length == 0)
                            {
                                CurrentStatus.MaxVersion = "99.99.99";
                            }
                            string[] appMaxVersion = CurrentStatus.MaxVersion.Split('.');

                            int maxVersion = 0;
                            maxVersion += (int.Parse(appMaxVersion[0]) * 1000 * 1000);
                            maxVersion += (int.Parse(appMaxVersion[1]) * 1000);
                            maxVersion += int.Parse(appMaxVersion[2]);

                            if (maxVersion < currentVersion)
                            {
                                CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.InvalidVersion;
                            }
                        }
                        catch (Exception ex)
                        {
                            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(ErrorHandler.LogLevelEnum.Error, "Error interpreting licence server response:", ex);
                        }
                    }
                }
                else if (result.Result == "Unlicensed")
                {
                    CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.Unlicensed;
                }

                WriteLicensingToRegistry();
                if (LicensingStatusEvent != null)
                {
                    LicensingStatusEvent(CurrentStatus);
                }
            }
        }

        /// <summary>
        /// Re-sends the current entry to subscribers without contacting the server, for example so
        /// that a newly attached handler gets the present state.
        /// </summary>
        public void ForceLicenceStatusUpdateEvent()
        {
            if (LicensingStatusEvent != null)
            {
                LicensingStatusEvent(CurrentStatus);
            }
        }

        /// <summary>
        /// Filled by DownloadAllKeys, and replaced as a whole list rather than edited in place.
        /// </summary>
        public List<LicenceServerClass.LicenceEntry> AllLicences;

        /// <summary>
        /// Runs synchronously on the caller's thread. Credentials are checked by sending a
        /// GetAllKeys request, and they are stored only when the reply is "OK". LoginStatusEvent is
        /// raised with the same value that is returned, including false when the server gives no
        /// answer.
        /// </summary>
        public bool Login(string username, string password)
        {
            LicenceServerClass.LicenceAction action = new LicenceServerClass.LicenceAction();
            action.Username = username;
            action.Password = password;
            action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.GetAllKeys;

            LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
            query.Action = action;

            var result = QueryLicenceServer(query);
            if (result != null)
            {
                if (result.Result == "OK")
                {
                    this.Username = username;
                    this.Password = password;

                    if (LoginStatusEvent != null)
                    {
                        LoginStatusEvent(true);
                    }

                    return true;
                }
            }

            if (LoginStatusEvent != null)
            {
                LoginStatusEvent(false);
            }
            return false;
        }

        /// <summary>
        /// The caller's query object is changed: its Action is overwritten with a GetAllKeys action
        /// built from the stored credentials.
        /// </summary>
        public void DownloadAllKeys(LicenceServerClass.LicenceActionQuery query)
        {
            TrackedThread t = new TrackedThread(new ThreadStart(delegate ()
            {
                LicenceServerClass.LicenceAction action = new LicenceServerClass.LicenceAction();
                action.Username = this.Username;
                action.Password = this.Password;
                action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.GetAllKeys;
                query.Action = action;

                var result = QueryLicenceServer(query);
                if (result != null)
                {
                    if (result.Result == "OK")
                    {
                        if (typeof(LicenceServerClass.LicenceEntryList).ToString() == result.Type)
                        {
                            try
                            {
                                // The list is cleared before decoding, so if the reply cannot be
                                // parsed AllLicences stays empty instead of keeping the previous
                                // keys.
                                AllLicences.Clear();

                                var licences = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenceServerClass.LicenceEntryList>(result.Data);
                                AllLicences = licences.List;
                            }
                            catch (Exception ex)
                            {
                                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
                            }
                        }
                    }
                }

                // Raised with true once the request has finished, whether or not keys were
                // received.
                if (DownloadAllLicenceKeysEvent != null)
                {
                    DownloadAllLicenceKeysEvent(true);
                }
            }));

            t.Name = "Download all keys";
            t.Start();
        }

        /// <summary>
        /// Sends the caller's entry with UpdateLicenceKey. A non-"OK" reply is logged together with
        /// the server's error message when it has one.
        /// </summary>
        public void UpdateLicence(LicenceServerClass.LicenceEntry lic)
        {
            TrackedThread t = new TrackedThread(new ThreadStart(delegate ()
            {
                LicenceServerClass.LicenceAction action = new LicenceServerClass.LicenceAction();
                action.Username = this.Username;
                action.Password = this.Password;
                action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.UpdateLicenceKey;

                LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
                query.Action = action;
                query.Licence = lic;

                var result = QueryLicenceServer(query);
                if (result != null)
                {
                    if (result.Result == "OK")
                    {
                        if (typeof(LicenceServerClass.LicenceEntry).ToString() == result.Type)
                        {
                            try
                            {
                                AllLicences.Clear();

                                var licence = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenceServerClass.LicenceEntryList>(result.Data);
                                AllLicences = licence.List;
                            }
                            catch (Exception ex)
                            {
                                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
                            }
                        }
                    }
                    else
                    {
                        string errMsg = "Unable to update licence";
                        if (result.ErrorMessage != null)
                        {
                            errMsg += " : " + result.ErrorMessage;
                        }
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, errMsg);
                    }
                }

                // Raised with the entry the caller passed in, after every outcome, including a
                // request that got no answer.
                if (UpdateLicenceKeyEvent != null)
                {
                    UpdateLicenceKeyEvent(lic);
                }
            }));

            t.Name = "Update licence";
            t.Start();
        }

        /// <summary>
        /// CreateLicenceKeyEvent is raised with the caller's entry only when the reply is "OK" with
        /// the LicenceEntry type. A non-"OK" reply is logged, and a null reply is silent.
        /// </summary>
        public void CreateLicence(LicenceServerClass.LicenceEntry lic)
        {
            TrackedThread t = new TrackedThread(new ThreadStart(delegate ()
            {
                LicenceServerClass.LicenceAction action = new LicenceServerClass.LicenceAction();
                action.Username = this.Username;
                action.Password = this.Password;
                action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.CreateLicenceKey;

                LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
                query.Action = action;
                query.Licence = lic;

                var result = QueryLicenceServer(query);
                if (result != null)
                {
                    if (result.Result == "OK")
                    {
                        if (typeof(LicenceServerClass.LicenceEntry).ToString() == result.Type)
                        {
                            if (CreateLicenceKeyEvent != null)
                            {
                                CreateLicenceKeyEvent(lic);
                            }
                        }
                    }
                    else
                    {
                        string errMsg = "Unable to create licence";
                        if (result.ErrorMessage != null)
                        {
                            errMsg += " : " + result.ErrorMessage;
                        }
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, errMsg);
                    }
                }
            }));

            t.Name = "Create Licence";
            t.Start();
        }

        /// <summary>
        /// Mirrors CreateLicence: DeleteLicenceKeyEvent fires only on an "OK" reply of the
        /// LicenceEntry type, and other replies are logged or ignored the same way.
        /// </summary>
        public void DeleteLicence(LicenceServerClass.LicenceEntry lic)
        {
            TrackedThread t = new TrackedThread(new ThreadStart(delegate ()
            {
                LicenceServerClass.LicenceAction action = new LicenceServerClass.LicenceAction();
                action.Username = this.Username;
                action.Password = this.Password;
                action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.DeleteLicenceKey;

                LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
                query.Action = action;
                query.Licence = lic;

                var result = QueryLicenceServer(query);
                if (result != null)
                {
                    if (result.Result == "OK")
                    {
                        if (typeof(LicenceServerClass.LicenceEntry).ToString() == result.Type)
                        {
                            if (DeleteLicenceKeyEvent != null)
                            {
                                DeleteLicenceKeyEvent(lic);
                            }
                        }
                    }
                    else
                    {
                        string errMsg = "Unable to delete licence";
                        if (result.ErrorMessage != null)
                        {
                            errMsg += " : " + result.ErrorMessage;
                        }
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, errMsg);
                    }
                }
            }));

            t.Name = "Delete Licence";
            t.Start();
        }

        /// <summary>
        /// On an "OK" reply of the PreferencesClass type, Preferences is replaced and
        /// LicencePreferencesEvent is raised with the new object. Error replies are logged, and
        /// Preferences keeps its old value.
        /// </summary>
        public void GetPreferences()
        {
            TrackedThread t = new TrackedThread(new ThreadStart(delegate ()
            {
                LicenceServerClass.LicenceAction action = new LicenceServerClass.LicenceAction();
                action.Username = this.Username;
                action.Password = this.Password;
                action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.GetPreferences;

                LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
                query.Action = action;

                var result = QueryLicenceServer(query);
                if (result != null)
                {
                    if (result.Result == "OK")
                    {
                        if (typeof(LicenceServerClass.PreferencesClass).ToString() == result.Type)
                        {
                            Preferences = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenceServerClass.PreferencesClass>(result.Data);

                            if (LicencePreferencesEvent != null)
                            {
                                LicencePreferencesEvent(Preferences);
                            }
                        }
                    }
                    else
                    {
                        string errMsg = "Unable to get preferences";
                        if (result.ErrorMessage != null)
                        {
                            errMsg += " : " + result.ErrorMessage;
                        }
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, errMsg);
                    }
                }
            }));

            t.Name = "Get Preferences";
            t.Start();
        }

        /// <summary>
        /// Sends the current Preferences, which may still be null, and replaces them with the
        /// server's copy when the reply matches. No event is raised, so callers that need to know
        /// the result must call GetPreferences.
        /// </summary>
        public void UpdatePreferences()
        {
            TrackedThread t = new TrackedThread(new ThreadStart(delegate ()
            {
                LicenceServerClass.LicenceAction action = new LicenceServerClass.LicenceAction();
                action.Username = this.Username;
                action.Password = this.Password;
                action.Action = LicenceServerClass.LicenceAction.LicenceActionEnum.UpdatePreferences;

                LicenceServerClass.LicenceActionQuery query = new LicenceServerClass.LicenceActionQuery();
                query.Action = action;
                query.Preferences = this.Preferences;

                var result = QueryLicenceServer(query);
                if (result != null)
                {
                    if (result.Result == "OK")
                    {
                        if (typeof(LicenceServerClass.PreferencesClass).ToString() == result.Type)
                        {
                            Preferences = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenceServerClass.PreferencesClass>(result.Data);
                        }
                    }
                    else
                    {
                        string errMsg = "Unable to update preferences";
                        if (result.ErrorMessage != null)
                        {
                            errMsg += " : " + result.ErrorMessage;
                        }
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, errMsg);
                    }
                }
            }));

            t.Name = "Update Preferences";
            t.Start();
        }
    }
}
