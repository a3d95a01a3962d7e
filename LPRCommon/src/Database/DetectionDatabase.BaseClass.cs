/*
 * Defines the abstract storage contract that every concrete detection database implements:
 * detections and their frame images, vehicle-of-interest watch lists, ignore lists, users and
 * permissions, contacts and camera statistics. The few concrete members sit on top of that
 * contract. The search and autocomplete wrappers call a derived Populate method and then return
 * whatever it left in a protected field, and the XML variants serialize that same object.
 * Watch-list access is a 50-character string of '0' and '1' indexed by level, and static helpers
 * convert between that string, a list of level numbers, a comma-separated display form and
 * per-level view and update permissions. Camera status objects live in a private list guarded by
 * one lock; GetCameraStatus finds or creates entries, and GetCameraStatuses returns cloned entries
 * enriched with the last day's read history and, optionally, a JPEG of the detection each entry
 * points at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;

using LPRCommon.VehicleRecognition;
using LPRCommon.Alerts;
using LPRCommon.Utility;

namespace LPRCommon.Database
{
    /// <summary>
    /// Derived classes supply all storage through the abstract members, while this base class owns
    /// the connection and retention settings and the shared list of camera statuses.
    /// </summary>
    public abstract class DetectionDatabase
    {
        #region properties

            /// <summary>
            /// In order to handle changes to levels in the future, the level string is a 50 character bit mask indicating if the item belongs to the corresponding level.
            /// Level 49 is the residents level.  Level 48 is the SAPS level.
            /// these 'Human Readable' level strings are used in human readability and entry forms only.
            /// </summary>
            public static string HumanReadable_AllLevels = "[All Levels]";
            /// <summary>
            /// ConvertHumanReadableLevelsToLevelString checks for this marker before the all-levels
            /// marker, so text that contains both gives no levels at all.
            /// </summary>
            public static string HumanReadable_NoLevels = "[None]";

            /// <summary>
            /// Maps a level index to its view permission with an explicit switch because
            /// PermissionEnum does not declare its level members in level order (L0 comes after
            /// L15, and L5 to L15 come after the update members), so no arithmetic on the level
            /// could reach the right member. Only 0 to 15 and 49 are mapped; any other value,
            /// including 48 and negatives, throws InvalidDataException, so a caller looping over
            /// CreateLevelsList output must expect that for any other set position.
            /// </summary>
            public static DetectionDatabase.PermissionEnum GetViewPermissionForLevel(int level)
            {
                switch (level)
                {
                    case 0: return DetectionDatabase.PermissionEnum.GetVOIList_L0;
                    case 1: return DetectionDatabase.PermissionEnum.GetVOIList_L1;
                    case 2: return DetectionDatabase.PermissionEnum.GetVOIList_L2;
                    case 3: return DetectionDatabase.PermissionEnum.GetVOIList_L3;
                    case 4: return DetectionDatabase.PermissionEnum.GetVOIList_L4;
                    case 5: return DetectionDatabase.PermissionEnum.GetVOIList_L5;
                    case 6: return DetectionDatabase.PermissionEnum.GetVOIList_L6;
                    case 7: return DetectionDatabase.PermissionEnum.GetVOIList_L7;
                    case 8: return DetectionDatabase.PermissionEnum.GetVOIList_L8;
                    case 9: return DetectionDatabase.PermissionEnum.GetVOIList_L9;
                    case 10: return DetectionDatabase.PermissionEnum.GetVOIList_L10;
                    case 11: return DetectionDatabase.PermissionEnum.GetVOIList_L11;
                    case 12: return DetectionDatabase.PermissionEnum.GetVOIList_L12;
                    case 13: return DetectionDatabase.PermissionEnum.GetVOIList_L13;
                    case 14: return DetectionDatabase.PermissionEnum.GetVOIList_L14;
                    case 15: return DetectionDatabase.PermissionEnum.GetVOIList_L15;
                    case 49: return DetectionDatabase.PermissionEnum.GetVOIList_Resident;
                    default: throw new InvalidDataException(); 
                }
            }

            /// <summary>
            /// Same mapping as GetViewPermissionForLevel, but to the update permissions: for
            /// example, level 3 gives UpdateVOIList_L3, 49 gives UpdateVOIList_Resident and 20
            /// throws InvalidDataException.
            /// </summary>
            public static DetectionDatabase.PermissionEnum GetUpdatePermissionForLevel(int level)
            {
                switch (level)
                {
                    case 0: return DetectionDatabase.PermissionEnum.UpdateVOIList_L0;
                    case 1: return DetectionDatabase.PermissionEnum.UpdateVOIList_L1;
                    case 2: return DetectionDatabase.PermissionEnum.UpdateVOIList_L2;
                    case 3: return DetectionDatabase.PermissionEnum.UpdateVOIList_L3;
                    case 4: return DetectionDatabase.PermissionEnum.UpdateVOIList_L4;
                    case 5: return DetectionDatabase.PermissionEnum.UpdateVOIList_L5;
                    case 6: return DetectionDatabase.PermissionEnum.UpdateVOIList_L6;
                    case 7: return DetectionDatabase.PermissionEnum.UpdateVOIList_L7;
                    case 8: return DetectionDatabase.PermissionEnum.UpdateVOIList_L8;
                    case 9: return DetectionDatabase.PermissionEnum.UpdateVOIList_L9;
                    case 10: return DetectionDatabase.PermissionEnum.UpdateVOIList_L10;
                    case 11: return DetectionDatabase.PermissionEnum.UpdateVOIList_L11;
                    case 12: return DetectionDatabase.PermissionEnum.UpdateVOIList_L12;
                    case 13: return DetectionDatabase.PermissionEnum.UpdateVOIList_L13;
                    case 14: return DetectionDatabase.PermissionEnum.UpdateVOIList_L14;
                    case 15: return DetectionDatabase.PermissionEnum.UpdateVOIList_L15;
                    case 49: return DetectionDatabase.PermissionEnum.UpdateVOIList_Resident;
                    default: throw new InvalidDataException(); 
                }
            }

            /// <summary>
            /// Contains the server IP addresss
            /// </summary>
            protected string _Server;
            public string Server { get { return _Server; } set { _Server = value; } }

            /// <summary>
            /// Contains the server username
            /// </summary>
            protected string _Username;
            public string Username { get { return _Username; } set { _Username = value; } }


            /// <summary>
            /// Contains the server password
            /// </summary>
            protected string _Password;
            public string Password { get { return _Password; } set { _Password = value; } }

            /// <summary>
            /// Contains the server database name
            /// </summary>
            protected string _Database;
            public string Database { get { return _Database; } set { _Database = value; } }

            /// <summary>
            /// Contains the number of days for which to keep Next/Previous frames
            /// </summary>
            protected int _NextPreviousFrameHistoryInDays = 0;
            /// <summary>
            /// The three retention values start at 0 days and are plain storage with no range
            /// check, so a negative value assigned here is kept as given.
            /// </summary>
            public int NextPreviousFrameHistoryInDays { get { return _NextPreviousFrameHistoryInDays; } set { _NextPreviousFrameHistoryInDays = value; } }

            /// <summary>
            /// Contains the number of days for which to keep Detection frames
            /// </summary>
            protected int _DetectionFrameHistoryInDays = 0;
            public int DetectionFrameHistoryInDays { get { return _DetectionFrameHistoryInDays; } set { _DetectionFrameHistoryInDays = value; } }

            /// <summary>
            /// Contains the number of days for which to keep Detection data and images
            /// </summary>
            protected int _DetectionHistoryInDays = 0;
            public int DetectionHistoryInDays { get { return _DetectionHistoryInDays; } set { _DetectionHistoryInDays = value; } }

            /// <summary>
            /// Starts false, and this base class only stores the flag; any effect comes from
            /// derived code that reads it.
            /// </summary>
            protected bool _AllowDeletingOfVOIDetections = false;
            public bool AllowDeletingOfVOIDetections { get { return _AllowDeletingOfVOIDetections; } set { _AllowDeletingOfVOIDetections = value; } }

            /// <summary>
            /// Null until assigned, because the auto-property has no initialiser.
            /// </summary>
            public string ImageStorageDirectory { get; set; }
            /// <summary>
            /// Stays null here; when PopulateSearchParameters returns true it must have assigned
            /// this field, otherwise GetSearchParametersXML throws on SearchParameters.GetType()
            /// and GetSearchParameters returns null as if it had succeeded.
            /// </summary>
            protected DBSearchParameters SearchParameters = null;
            /// <summary>
            /// Assigned by PopulateAutocompleteSuggestions and returned unchanged by
            /// GetAutoCompleteSuggestions.
            /// </summary>
            protected DBAutocompleteSuggestions AutocompleteSuggestions = null;

            #region Statistics
                /// <summary>
                /// Shared status entries, one per camera name; only GetCameraStatus adds to this
                /// list, and every access in this class happens while holding
                /// StatusOfCamerasLockObject, so any new code that touches the list must take the
                /// same lock.
                /// </summary>
                private List<CameraStatusClass> StatusOfCameras = new List<CameraStatusClass>();
                private Object StatusOfCamerasLockObject = new object();
            #endregion
        #endregion

        #region abstract methods
            //
            // Methods to be implemented in derived classes
            //

            public abstract bool Initialise();
            public abstract bool Shutdown();

            
            public abstract List<LPREntryDTO> GetLPREntriesWithImageFile(DateTime startProcessingDateTime);

            /// <summary>
            /// Record Detection in database
            /// </summary>
            public abstract bool RecordDetection(DetectionResult dr);

            public abstract int InsertLPREntryMetadata(VehicleRecognitionResult metadata, long lprEntryId);

            public abstract bool UpdateLPREntryVehicleRecognitionStatus(long lprEntryId);

            public abstract bool UpdateLPREntryVehicleRecognitionFailure(long lprEntryId);

            public abstract bool UpdateLPREntryImageMissingStatus(long lprEntryId);


            abstract public long GetFirstLPREntryIDByDateTime(DateTime dateTime);


            /// <summary>
            /// Selects which stored frame of a detection to read, and is also the frame-type
            /// argument of one DeleteOldImages overload.
            /// </summary>
            public enum DetectionFrameEnum {
                DetectionFrame,
                PreviousFrame,
                NextFrame,
                Unknown
            }

            /// <summary>
            /// Get frame image from database by id.  This data is retrieved from the database.
            /// </summary>
            public abstract Image GetImage(long id, DetectionFrameEnum frame);

            public abstract Image GetImageWithPlateRectangle(long id, out RectangleF platerect);

            public abstract byte[] GetImageJPG(long id, DetectionFrameEnum frame);

            public abstract byte[] GetImageJPGWithPlateRectangle(long id, out RectangleF platerect);

            /// <summary>
            /// Retrieve all detection results (meta data plus image data)
            /// </summary>
            public abstract DetectionResult GetDetectionResult(long id, bool IncludeDetectionFrame = true, bool IncludeOtherFrames = true);
            /// <summary>
            /// Defaults for optional parameters are fixed at compile time from the declaration the
            /// caller sees, so a call made through a DetectionDatabase reference gets these
            /// defaults even if an override declares different ones.
            /// </summary>
            public abstract DetectionResult GetDetectionResult(long id, DateTime TimeHint, bool IncludeDetectionFrame = true, bool IncludeOtherFrames = true);

            /// <summary>
            /// Retrieve the VehicleOfInterest
            /// </summary>
            public abstract VehicleOfInterest GetVehicleOfInterest(long id);

            /// <summary>
            /// Retrieve a VehicleOfInterestVerificationDetails (does not retrieve images)
            /// </summary>
            public abstract VehicleVerificationDetails GetVehicleVerification(long id, out VehicleOfInterestDetectionDetails detectionresultdetails);

            public abstract List<long> GetUnsynchronisedDetectionIDs(int MaxSyncs, DateTime Start);

            public abstract bool UpdateUploadServerDetails(long id, int count, string uploadids);

            /// <summary>
            /// <para>Get all Vehicle of Interest Detections between the times passed as parameters.</para>
            /// <para>The Levels parameter is a string of 0 and 1 that match up with levels 0..10, resident and SAPS thereby filtering the results returned to those found on the levels indicated</para>
            /// <para>Use the DetectionDatabase.CreateLevelsString and DetectionDatabase.CreateLevelsList functions/methods to construct the Levels string and convert to and from a List of levels</para>
            /// </summary>
            /// <param name="Start">Start time</param>
            /// <param name="End">End Time</param>
            /// <param name="Levels">Levels bitmask to get data from a subset of levels</param>
            /// <returns></returns>
            public abstract List<VOIDetection> GetVOIDetections(DateTime Start, DateTime End, string Levels);

            /// <summary>
            /// Get the camera read history for the summary page.
            /// </summary>
            public abstract List<CameraReads> GetCameraReads(DateTime Start, DateTime End);

            //
            // User Management
            //

            public enum PermissionEnum {
                /// <summary>
                /// Members take implicit values from their declaration order, starting at 0 here,
                /// so inserting or reordering a member shifts the number of every member after it;
                /// any permission held as a number outside this enum would then mean something
                /// else, which is why new members go at the end.
                /// </summary>
                GetSearchResults,
                GetFrameImage,
                GetVOIList,
                /// <summary>
                /// The level permissions are scattered through the enum: view L1 to L4 and Resident
                /// first, update L1 to L4 and Resident later, then update L5 to L15, view L5 to
                /// L15, and finally L0 for both.
                /// </summary>
                GetVOIList_L1,
                GetVOIList_L2,
                GetVOIList_L3,
                GetVOIList_L4,
                GetVOIList_Resident,
                UpdateVOIList,
                GetNotificationList,
                UpdateNotification,
                VerifyDetection,
                UpdateExternalVOIListEntries,
                GetUserList,
                UpdateUser,
                RecordDetections,
                ReceiveAlerts,
                GetExternalVOIListEntries,
                UpdateVOIList_L1,
                UpdateVOIList_L2,
                UpdateVOIList_L3,
                UpdateVOIList_L4,
                UpdateVOIList_Resident,
                UpdateMailTemplates,
                UpdateContacts,
                UpdateVOIList_L5,
                UpdateVOIList_L6,
                UpdateVOIList_L7,
                UpdateVOIList_L8,
                UpdateVOIList_L9,
                UpdateVOIList_L10,
                UpdateVOIList_L11,
                UpdateVOIList_L12,
                UpdateVOIList_L13,
                UpdateVOIList_L14,
                UpdateVOIList_L15,
                GetVOIList_L5,
                GetVOIList_L6,
                GetVOIList_L7,
                GetVOIList_L8,
                GetVOIList_L9,
                GetVOIList_L10,
                GetVOIList_L11,
                GetVOIList_L12,
                GetVOIList_L13,
                GetVOIList_L14,
                GetVOIList_L15,
                GetVOIList_L0,
                UpdateVOIList_L0,
                ViewResidentsInSearch,
                ExportVehiclesOfInterest,
                EncryptVehiclesOfInterest,
                DataServerMonitor,
                ReportRequest,
                DataServerConfigure,
                UpdateIgnoreList
            };

            public abstract bool CheckPermissions(long userid, PermissionEnum permission);
            public abstract int GetUserID(string username, string password);
            public abstract UserDetails GetUser(long id);
            public abstract UserDetails GetUser(string username, string password);
            public abstract UserDetails GetUser(string pin);
            public abstract List<UserDetails> GetUserList();
            public abstract bool UpdateUser(UserDetails user);
            public abstract bool DeleteUser(UserDetails user);

            //
            // VOI Management
            //

            /// <summary>
            /// Get a list of vehicles of interest. If ListName is non-blank, filter for that list.
            /// </summary>
            public abstract List<VehicleOfInterest> GetVehiclesOfInterest(string ListName = null, UserDetails user = null, bool includedeleted = false);

            /// <summary>
            /// Add a vehicle of interest
            /// </summary>
            public abstract bool AddVehicleOfInterest(VehicleOfInterest vehicle);

            /// <summary>
            /// Update a vehicle or interest by database ID.
            /// </summary>
            public abstract bool UpdateVehicleOfInterest(VehicleOfInterest vehicle, long DatabaseID);

            /// <summary>
            /// Update a vehicle of interest by GUID. This method is intended primarily to allow manged lists that a system does not control to be updated.
            /// </summary>
            public abstract bool UpdateVehicleOfInterest(VehicleOfInterest vehicle, string GUID);
            public abstract bool DeleteVehicleOfInterest(VehicleOfInterest vehicle);

            /// <summary>
            /// Update an entire list- generally used for lists that are populated by an external source, so we have a copy of their list
            /// </summary>
            public abstract bool UpdateVehicleOfInterestList(List<VehicleOfInterest> vehicles, string listname, bool deletemissing = false);
            public abstract void DeleteVOIList(string ListName);

            /// <summary>
            /// Retrieve an internal database ID given a GUID.
            /// </summary>
            public abstract int GetVehicleOfInterestID(string GUID);

            //
            // Manage the ignore vehicle list
            //

            public abstract List<IgnoreVehicle> GetIgnoreVehicles();
            public abstract bool UpdateIgnoreVehicle(IgnoreVehicle vehicle);

            //
            // Management
            //

            public abstract bool RecordVehicleOfInterestDetection(VehicleOfInterest vehicle, DetectionResult dr, out VehicleVerificationDetails vvd);

            /// <summary>
            /// Update the verification status of a VOIDetection
            /// </summary>
            /// <param name="status">The new verification status. One of Undetermined, VOIListEntryConfirmed, OtherVehicleConfirmed, Unreadable, Unknown</param>
            /// <returns>Returns one of noerror, errorupdating, statusalreadyset</returns>
            public enum VehicleVerificationUpdateStatus{ noerror, errorupdating, statusalreadyset};
            /// <summary>
            /// The new status arrives as a string, and the returned value keeps statusalreadyset
            /// separate from errorupdating, so a verification that was already set is reported
            /// differently from a failed write.
            /// </summary>
            public abstract VehicleVerificationUpdateStatus VerifyRecordVehicleOfInterestDetection(long VOIDetectionID, long UserID, string status, VehicleOfInterestDetectionDetails details = null);

            /// <summary>
            /// Each Populate method fills data and then signals: on true, the matching protected
            /// field (or qp.SearchResults for searches) holds what the public wrappers below
            /// return; on false, the wrappers return null, false or an empty string.
            /// </summary>
            protected abstract bool PopulateSearchResults(DBSearchQueryParameters qp);
            protected abstract bool PopulateSearchParameters();
            protected abstract bool PopulateAutocompleteSuggestions();

            /// <summary>
            /// Get the autocomplete suggestions for the Search user interface
            /// </summary>
            /// <returns></returns>
            public DBAutocompleteSuggestions GetAutoCompleteSuggestions()
            {
                // Repopulates on every call, so each call runs the full lookup and returns the
                // reference the derived class last assigned, which a later call may replace.
                if (PopulateAutocompleteSuggestions())
                {
                    return AutocompleteSuggestions;
                }

                return null;
            }

            // Return search results
            public bool GetSearchResults(DBSearchQueryParameters qp)
            {
                // Results come back inside qp, not through the return value; GetSearchResultsXML
                // reads them from qp.SearchResults after this same call.
                if (PopulateSearchResults(qp))
                {
                    return true;
                }

                return false;
            }


            // Return search parameters
            public DBSearchParameters GetSearchParameters()
            {
                // Returns null, not an empty object, when population fails.
                if (PopulateSearchParameters())
                {
                    return SearchParameters;
                }

                return null;
            }

            public string GetSearchParametersXML()
            {

                // Repopulates on each call, then serializes the parameters as indented XML into an
                // in-memory stream using UTF-16 (Encoding.Unicode).
                if (PopulateSearchParameters())
                {
                    Stream stream = new MemoryStream();
                    System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(stream, Encoding.Unicode);
                    xtw.Formatting = System.Xml.Formatting.Indented;
                    // The serializer is built from the runtime type of SearchParameters, so a
                    // subclass stored in the field is serialized with its own members.
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(SearchParameters.GetType());
                    xs.Serialize(xtw, SearchParameters);

                    // return XML data
                    stream.Position = 0;
                    // Reads back from the rewound stream; without the rewind just above, the
                    // reader would start at the end and get nothing.
                    string xmldata = new StreamReader(stream).ReadToEnd();

                    xtw.Close();
                    stream.Close();
                    return xmldata;
                }

                // Failure gives an empty string, whereas GetSearchParameters gives null.
                return "";
            }

            public string GetSearchResultsXML(DBSearchQueryParameters qp)
            {
                // Same serialization path as GetSearchParametersXML, applied to qp.SearchResults
                // once PopulateSearchResults has filled it; that property must be non-null on
                // success or GetType throws.
                if (PopulateSearchResults(qp))
                {
                    Stream stream = new MemoryStream();
                    System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(stream, Encoding.Unicode);
                    xtw.Formatting = System.Xml.Formatting.Indented;
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(qp.SearchResults.GetType());
                    xs.Serialize(xtw, qp.SearchResults);

                    // return XML data
                    stream.Position = 0;
                    string xmldata = new StreamReader(stream).ReadToEnd();

                    xtw.Close();
                    stream.Close();
                    return xmldata;
                }

                return "";
            }

            #region

            /// <summary>
            /// Create a list of levels from a levels string
            /// In order to handle changes to levels in the future, the level string is a 50 character bitmask indicating if the item belongs to the corresponding level.
            /// </summary>
            /// <param name="levels"></param>
            /// <returns></returns>
            public static List<int> CreateLevelsList(string levels)
            {
                // Scans every character instead of assuming a length of 50: the index of each '1'
                // becomes a level, any other character is skipped, and a null string gives an
                // empty list. Example: "0101" gives [1, 3], and a string with '1' only at index 49
                // gives [49], the resident level.
                List<int> result = new List<int>();
                if (levels != null)
                    for (int i = 0; i < levels.Length; i++)
                    if (levels[i] == '1')
                        result.Add(i);

                return result;
            }

            /// <summary>
            /// A 50 character string that contain 1 if the level is present and 0 if not.
            /// In order to handle changes to levels in the future, the level string is a 50 character bitmask indicating if the item belongs to the corresponding level.
            /// Level 49 is the residents level.  Level 48 is the SAPS level.
            /// </summary>
            /// <param name="levels"></param>
            /// <returns></returns>
            public static string CreateLevelsString(List<int> levels)
            {
                // Builds 50 '0' characters and sets the position of each listed level to '1'.
                // Example: [1, 3] gives "0101" followed by 46 zeros. Duplicate levels are
                // harmless, a level outside 0 to 49 makes the StringBuilder indexer throw
                // ArgumentOutOfRangeException, and a null list throws when the foreach starts.
                string empty = "";

                // 50 character string of 0 == "00000000000000000000000000000000000000000000000000"
                for (int i = 0; i < 50; i++)
                    empty = empty + "0";

                StringBuilder result = new StringBuilder(empty);
                foreach (int i in levels)
                    result[i] = '1';

                return result.ToString();
            }

            /// <summary>
            /// A human readable form of the levels string.  This is only used for user interface or emails
            /// </summary>
            /// <param name="levels"></param>
            /// <returns></returns>
            public static string LevelString(List<int> levels)
            {
                // Joins one token per level with commas and no spaces, in list order: 49 becomes
                // Resident, 48 becomes its fixed name, and every other number becomes L followed
                // by the number, with no range check. Example: [0, 3, 49] gives "L0,L3,Resident",
                // and an empty list gives an empty string.
                string result = "";
                foreach (int level in levels)
                {
                    if (result.Length > 0)
                        result = result + ",";
                    switch (level)
                    {
                        case 48:
                            result = result + "SAPS";
                            break;

                        case 49:
                            result = result + "Resident";
                            break;

                        default:
                            result = result + "L" + level;
                            break;
                    }
                }
                return result;
            }

            public static string ConvertHumanReadableLevelsToLevelString(string levels)
            {
                // Reverses LevelString and also accepts the two marker strings. Because Contains
                // is used, a marker anywhere in the text wins over every listed token. Otherwise
                // the text is split on commas and each token is matched exactly, so
                // "L0,L3,Resident" gives '1' at positions 0, 3 and 49, while a token with
                // surrounding spaces or an unknown word matches no branch and is dropped. A null
                // argument throws at the first Contains.
                string result = "";

                if (levels.Contains(HumanReadable_NoLevels))
                {
                    for (int i = 0; i < 50; i++)
                        result = result + "0";
                    return result;
                }

                if (levels.Contains(HumanReadable_AllLevels))
                {
                    for (int i = 0; i < 50; i++)
                        result = result + "1";
                    return result;
                }

                string[] levels_strs = levels.Split(',');

                List<int> levelslist = new List<int>();

                foreach (string level in levels_strs)
                {
                    if (level == "Resident")
                        levelslist.Add(49);
                    else
                        if (level == "SAPS")
                        levelslist.Add(48);
                    else
                        if (level.StartsWith("L"))
                    {
                        // Everything after the leading L must parse as a 16-bit integer, so a
                        // token such as "L" alone or "Level" throws FormatException; the parsed
                        // level must also lie between 0 and 49, or CreateLevelsString throws.
                        int l = Int16.Parse(level.Substring(1));
                        levelslist.Add(l);
                    }
                }


                result = CreateLevelsString(levelslist);
                return result;
            }

            /// <summary>
            /// Each key is a token that ConvertHumanReadableLevelsToLevelString accepts and each
            /// value is its display label. Only L0 to L10 and Resident are offered, while
            /// permissions exist up to L15; the level-48 option is added only when include_hidden
            /// is true.
            /// </summary>
            public static List<KeyValuePair<string, string>> LevelOptionsForMultipleSelectForm(bool include_hidden = false)
            {
                List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
                result.Add(new KeyValuePair<string, string>("L0", "Level 0"));
                result.Add(new KeyValuePair<string, string>("L1", "Level 1"));
                result.Add(new KeyValuePair<string, string>("L2", "Level 2"));
                result.Add(new KeyValuePair<string, string>("L3", "Level 3"));
                result.Add(new KeyValuePair<string, string>("L4", "Level 4"));
                result.Add(new KeyValuePair<string, string>("L5", "Level 5"));
                result.Add(new KeyValuePair<string, string>("L6", "Level 6"));
                result.Add(new KeyValuePair<string, string>("L7", "Level 7"));
                result.Add(new KeyValuePair<string, string>("L8", "Level 8"));
                result.Add(new KeyValuePair<string, string>("L9", "Level 9"));
                result.Add(new KeyValuePair<string, string>("L10", "Level 10"));
                result.Add(new KeyValuePair<string, string>("Resident", "Resident"));
                if (include_hidden)
                    result.Add(new KeyValuePair<string, string>("SAPS", "SAPS"));

                return result;
            }

            #endregion
            #region Statistics


            /// <summary>
            /// Twenty-four integer counters, all starting at zero because a new int array is
            /// zero-filled.
            /// </summary>
            protected class HoursInADay{ public int[] slots = new int[24]; }

        public abstract bool DeleteOldImages(int Days ,DetectionDatabase.DetectionFrameEnum type);
        public abstract bool DeleteOldImages(int number);
        public abstract bool DeleteOldDetectionsWithVOIDetection(int Days);
        public abstract bool DeleteOldDetectionsWithNoVOIDetection(int Days);

        /// <summary>
        /// Get all contact info so that notifications can be sent
        /// </summary>
        public abstract AllContactInformation GetAllContactInformation();
        public abstract bool UpdateContact(Contact contact);
        public abstract bool UpdateContactGroup(ContactGroup group);
        public abstract bool DeleteContact(Contact contact);
        public abstract bool DeleteContactGroup(ContactGroup group);

        /// <summary>
        /// Return a summary by camera of statistics for the hour it is run
        /// </summary>
        public abstract List<CameraSummaryStatistics> GetCameraSummaryStatistics();

        /// <summary>
        /// Return a summary by camera of statistics for the time in between start and end using timeslots of one hour if perHour is true, or one day if false
        /// </summary>
        public abstract List<CameraDetailStatistics> GetCameraDetailStatistics(DateTime start, DateTime end, bool perHour);

        /// <summary>
        /// Return a list of cameras and the count of detections for those cameras in the time slot indicated.  Typicaly a time slot is one hour
        /// </summary>
        public abstract List<KeyValuePair<string, int>> GetConnectedCameras(DateTime date);

        /// <summary>
        /// Update the statistics up until date
        /// </summary>
        public abstract void UpdateCameraStatistics(DateTime date, bool deletefirst = false);

        /// <summary>
        /// Get counts of detected cameras per time slot for the summary page
        /// </summary>
        public abstract List<KeyValuePair<string, int>> GetCameraStatisticsForATimeSlot(DateTime date, int TimeSlot);

        /// <summary>
        /// Delete statistics - for debugging
        /// </summary>
        public abstract void DeleteAllCameraStatistics();

            #endregion
        public abstract List<string> GetCameraNameList();
        public abstract void RenameCamera(string oldname, string newname);
        public abstract void DeleteCamera(string name);
        #endregion

        #region non-abstract methods
        /// <summary>
        ///  Get the list of current camera statuses (of the cameras known about by this data server)
        /// </summary>
        public List<CameraStatusClass> GetCameraStatuses(bool LoadImages = true)
        {
            // The read history for the last 24 hours is fetched once, before the lock is taken, so
            // this database query does not hold up GetCameraStatus; each entry is then matched
            // against it by camera name.
            var cameraReads = GetCameraReads(DateTime.Now.AddDays(-1), DateTime.Now);
            List<CameraStatusClass> result = new List<CameraStatusClass>();

            lock (StatusOfCamerasLockObject)
            {
                foreach (CameraStatusClass i in StatusOfCameras)
                {
                    // All the changes below go to the object returned by ObjectCopier.Clone, and
                    // that object is what ends up in the result list.
                    CameraStatusClass nc = ObjectCopier.Clone<CameraStatusClass>(i);
                    // Matches names exactly, with a case-sensitive comparison, sorts the matching
                    // reads oldest first by Date, and rebuilds them as new CameraReads objects
                    // after clearing whatever history the clone carried.
                    var armCams = cameraReads.FindAll(a => a.CameraName == nc.CameraName);
                    armCams = armCams.OrderBy(item => item.Date).ToList();
                    nc.HistoricalReads.Clear();
                    foreach(var a in armCams)
                    {
                        nc.HistoricalReads.Add(new CameraReads(a.CameraName, a.Date, a.TotalReads, a.AverageReads));
                    }
                    
                    // A DetectionID of -1 means no image is fetched, and with LoadImages false
                    // DetectionJpg keeps whatever the clone held. Otherwise the frame is loaded
                    // and converted to JPEG with the argument 50 while the lock is still held, so
                    // a slow image fetch delays every other status lookup.
                    if (nc.DetectionID != -1 && LoadImages)
                    {
                        Image img = GetImage(nc.DetectionID, DetectionFrameEnum.DetectionFrame);

                        var imageConverter = new JpgConversion();

                        byte[] imgJpg = imageConverter.ConvertImageToJpg(img, 50L);
                        nc.DetectionJpg = imgJpg;
                    }
                    result.Add(nc);
                }
            }

            return result;
        }

        public CameraStatusClass GetCameraStatus(string cameraname, bool bCreate = false)
        {
            // The search and the optional add run under one lock, so two callers creating the same
            // name cannot both add an entry. The returned object is the live list entry, not a
            // copy, so any change a caller makes after this returns happens outside the lock. An
            // unknown name gives null unless bCreate is true, in which case the new entry has only
            // CameraName set.
            lock (StatusOfCamerasLockObject)
            {
                foreach (CameraStatusClass i in StatusOfCameras)
                {
                    if (i.CameraName == cameraname)
                    {
                        return i;
                    }
                }
                if (bCreate)
                {
                    CameraStatusClass new_i = new CameraStatusClass();
                    new_i.CameraName = cameraname;
                    StatusOfCameras.Add(new_i);
                    return new_i;
                }
            }
            return null;
        }
        #endregion
    }
}
