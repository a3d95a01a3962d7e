/*
 * Declares the JSON contracts that the client and server exchange. A WSPacket envelope names an
 * Action, carries a payload already serialised to a string in JSONData, and holds string
 * parameters that the typed GetParameter overloads read back. Payload records derive from
 * WSBaseType, whose constructor stamps the short runtime class name into Type; WSDBObject and
 * WSPermissionsObject add database identity and permission fields on top of it. Every class opts
 * in, so only members marked with JsonProperty are serialised, and a Required.Always member makes
 * Newtonsoft throw when it is missing or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Diagnostics.Tracing;
using System.Drawing;
using System.Globalization;

namespace ObvoBex.WebClient.Types
{
    /// <summary>
    /// Outer envelope. The payload is nested as a JSON string inside JSONData rather than as an
    /// object, so it is serialised and parsed in a second, separate step.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSPacket
    {
        /// <summary>
        /// Required, so deserialising a packet without Action, or with a null Action, throws.
        /// </summary>
        [JsonProperty(PropertyName = "Action", Required = Required.Always)]
        public string Action
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "JSONData", Required = Required.Default)]
        public string JSONData
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Parameters", Required = Required.Default)]
        public Dictionary<string, string> Parameters
        {
            get;
            set;
        }


        /// <summary>
        /// Always starts with a new empty dictionary, so Parameters is non-null after construction.
        /// Entries from echoparams are copied one at a time, so later changes to either dictionary
        /// do not affect the other.
        /// </summary>
        public WSPacket(Dictionary<string,string> echoparams=null)
        {
            Parameters = new Dictionary<string, string>();

            if (echoparams != null)
            {
                foreach (KeyValuePair<string, string> entry in echoparams)
                {
                    Parameters.Add(entry.Key, entry.Value);
                }
            }
        }

        /// <summary>
        /// Matches names without regard to case by lower-casing both sides and scanning every
        /// entry, so "SessionID" finds a key stored as "sessionid"; the first match in enumeration
        /// order wins. A missing key or a null Parameters returns defaultvalue, and a null
        /// parametername throws when it is lower-cased.
        /// </summary>
        public String GetParameter(string parametername, string defaultvalue=null)
        {
            if (Parameters != null)
            {
                foreach (KeyValuePair<string, string> entry in Parameters)
                {
                    if (entry.Key.ToLower() == parametername.ToLower())
                        return entry.Value;
                }
            }

            return defaultvalue;
        }

        /// <summary>
        /// Accepts only the exact invariant-culture pattern yyyy-MM-dd HH:mm:ss with a 24-hour
        /// clock. A value with a T separator, fractional seconds or no time part fails to parse and
        /// returns defaultvalue, the same as a missing key.
        /// </summary>
        public DateTime GetParameter(string parametername, DateTime defaultvalue)
        {
            string parametervalue = GetParameter(parametername, null);
            if (parametervalue != null)
            {
                DateTime newvalue;

                if (DateTime.TryParseExact(parametervalue, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture,
                                      System.Globalization.DateTimeStyles.None, out newvalue))
                    return newvalue;
            }
            return defaultvalue;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, with surrounding spaces
        /// allowed; "1", "yes" and any other text fall back to defaultvalue.
        /// </summary>
        public bool GetParameter(string parametername, bool defaultvalue)
        {
            string parametervalue = GetParameter(parametername, null);
            if (parametervalue != null)
            {
                bool newvalue;

                if (bool.TryParse(parametervalue, out newvalue))
                    return newvalue;
            }
            return defaultvalue;
        }

        /// <summary>
        /// No culture is passed, so the current culture's number format applies. Text outside the
        /// long range, such as a 20-digit number, fails and returns defaultvalue rather than
        /// throwing.
        /// </summary>
        public long GetParameter(string parametername, long defaultvalue)
        {
            string parametervalue = GetParameter(parametername, null);
            if (parametervalue != null)
            {
                long newvalue=0;

                if (long.TryParse(parametervalue, out newvalue))
                    return newvalue;
            }
            return defaultvalue;
        }

        /// <summary>
        /// Parses with the invariant culture, so "1.5" reads as 1.5 whatever the current culture's
        /// decimal separator is. Failure returns defaultvalue.
        /// </summary>
        public float GetParameter(string parametername, float defaultvalue)
        {
            string parametervalue = GetParameter(parametername, null);
            if (parametervalue != null)
            {
                float newvalue = 0;

                if (float.TryParse(parametervalue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out newvalue))
                    return newvalue;
            }
            return defaultvalue;
        }



        /// <summary>
        /// Unlike GetParameter, this lookup is case-sensitive, so setting "ID" when "id" already
        /// exists adds a second entry instead of replacing the first; GetParameter then returns
        /// whichever of the two comes first in enumeration order. Throws if Parameters or
        /// parametername is null.
        /// </summary>
        public void SetParameter(string parametername, string value)
        {
            string ExistingValue;

            if (Parameters.TryGetValue(parametername, out ExistingValue))
            {
                Parameters[parametername] = value;
            }
            else
            {
                Parameters.Add(parametername, value);
            }
        }
    }

    /// <summary>
    /// Root of the payload records; Type is the only member it serialises.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSBaseType
    {
        [JsonProperty(PropertyName = "Type", Required = Required.Default)]
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// GetType returns the runtime class, so each subclass gets its own name. For
        /// WSVehicleDetection, the full name ObvoBex.WebClient.Types.WSVehicleDetection is cut
        /// after the last dot to WSVehicleDetection. During deserialisation, a Type value in the
        /// JSON replaces this default.
        /// </summary>
        public WSBaseType()
        {
            Type = GetType().ToString();
            Type = Type.Substring(Type.LastIndexOf('.')+1);
        }
    }


    /// <summary>
    /// Adds database identity fields to WSBaseType; WSVOI inherits them alongside its own members.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSDBObject : WSBaseType
    {
        [JsonProperty(PropertyName = "DatabaseID", Required = Required.Default)]
        public long DatabaseID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "SubType", Required = Required.Default)]
        public string SubType
        {
            get;
            set;
        }


        [JsonProperty(PropertyName = "FilterCommand", Required = Required.Default)]
        public string FilterCommand
        {
            get;
            set;
        }


        public WSDBObject()
        {
            DatabaseID = 0;
            SubType = "";
            FilterCommand = null;
        }
    }

    /// <summary>
    /// Abstract, so only subclasses can be created. Permissions pairs one long key with a list of
    /// long values, and Newtonsoft writes each KeyValuePair as an object with Key and Value
    /// members. OwnerID starts at -1 rather than 0.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class WSPermissionsObject : WSDBObject
    {
        [JsonProperty(PropertyName = "Permissions", Required = Required.Default)]
        public List< KeyValuePair<long, List<long> > > Permissions
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "OwnerID", Required = Required.Default)]
        public long OwnerID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "RequestingUserPermissions", Required = Required.Default)]
        public List< string > RequestingUserPermissions
        {
            get;
            set;
        }

        public WSPermissionsObject()
        {
            Permissions = new List<KeyValuePair<long, List<long>>>();
            OwnerID = -1L;
            RequestingUserPermissions = new List<string>();
        }
    }


    [JsonObject(MemberSerialization.OptIn)]
    public class WSErrorMessage : WSBaseType
    {   
        /// <summary>
        /// Members take implicit values 0 to 5 in declaration order. Under Newtonsoft's default
        /// settings an enum is written as its integer, so reordering or inserting members changes
        /// the numbers the other side reads.
        /// </summary>
        public enum ErrorCodeEnum
        {
            invalidsesssion,
            expiredsession,
            changedip,
            invalidurl,
            notauthorised,
            internalerror
        };

        [JsonProperty(PropertyName = "ErrorCode", Required = Required.Always)]
        public ErrorCodeEnum ErrorCode
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ErrorMessage", Required = Required.Always)]
        public String ErrorMessage
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ErrorMessageDetails", Required = Required.Default)]
        public String ErrorMessageDetails
        {
            get;
            set;
        }

        /// <summary>
        /// Performs the same steps as the base constructor and yields the same short name,
        /// WSErrorMessage.
        /// </summary>
        public WSErrorMessage()
        {
            Type = GetType().ToString();
            Type = Type.Substring(Type.LastIndexOf('.')+1);
        }
    };


    /// <summary>
    /// Only SessionGUID is required, so a reply that lacks it, or carries it as null, fails to
    /// deserialise. Permissions starts empty, and UserDetails stays null unless assigned.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSSessionDetails : WSBaseType
    {
        [JsonProperty(PropertyName = "SessionGUID", Required = Required.Always)]
        public String SessionGUID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Permissions", Required = Required.Default)]
        public List<String> Permissions
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "UserDetails", Required = Required.Default)]
        public WSUser UserDetails
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "IsSuperAdmin", Required = Required.Default)]
        public bool IsSuperAdmin
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ObvoBexVersion", Required = Required.Default)]
        public String ObvoBexVersion
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ObvoBexDownloadURL", Required = Required.Default)]
        public String ObvoBexDownloadURL
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Status", Required = Required.Default)]
        public String Status
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "StatusMessage", Required = Required.Default)]
        public String StatusMessage
        {
            get;
            set;
        }

        public WSSessionDetails()
        {
            Permissions = new List<string>();
        }
    };

    /// <summary>
    /// Plain holder of optional contact fields. It does not derive from WSBaseType, so its JSON has
    /// no Type key.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVOIResidentDetails
    {
        /// <summary>
        /// The JSON key is Firstname, with a lower-case n, while the property is FirstName.
        /// </summary>
        [JsonProperty(PropertyName = "Firstname", Required = Required.Default)]
        public string FirstName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Surname", Required = Required.Default)]
        public string Surname
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "Address", Required = Required.Default)]
        public string Address
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Telephone", Required = Required.Default)]
        public string Telephone
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "Cellphone", Required = Required.Default)]
        public string Cellphone
        {
            get;
            set;
        }

        public WSVOIResidentDetails()
        {
        }
    };

    /// <summary>
    /// Every member is optional. DateOfOffence is a non-nullable DateTime, so the constructor
    /// stores UNSET_DATETIME, and JSON that omits the key leaves that sentinel in place.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVOICrimeDetails
    {
        [JsonProperty(PropertyName = "Offence", Required = Required.Default)]
        public string Offence
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "DateOfOffence", Required = Required.Default)]
        public DateTime DateOfOffence
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "CaseNo", Required = Required.Default)]
        public string CaseNo
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Station", Required = Required.Default)]
        public string Station
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "IOContact", Required = Required.Default)]
        public string IOContact
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "IOEmail", Required = Required.Default)]
        public string IOEmail
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "IODetails", Required = Required.Default)]
        public string IODetails
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ShortDescription", Required = Required.Default)]
        public string ShortDescription
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ConfidentialDescription", Required = Required.Default)]
        public string ConfidentialDescription
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "AlertMessage", Required = Required.Default)]
        public string AlertMessage
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ReportedBy", Required = Required.Default)]
        public string ReportedBy
        {
            get;
            set;
        }

        public WSVOICrimeDetails()
        {
            DateOfOffence = WSDefaults.UNSET_DATETIME;
        }
    };

    /// <summary>
    /// Record for one vehicle of interest; NumberPlate is its only required member. It inherits
    /// DatabaseID, SubType and FilterCommand from WSDBObject.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVOI : WSDBObject
    {
        /// <summary>
        /// The keys creationdate and creatorid are lower case, unlike the other keys. The
        /// constructor does not set CreationDate, so it holds DateTime.MinValue until assigned.
        /// </summary>
        [JsonProperty(PropertyName = "creationdate", Required = Required.Default)]
        public DateTime CreationDate
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "creatorid", Required = Required.Default)]
        public long CreatorID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Status", Required = Required.Default)]
        public string Status
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "NumberPlate", Required = Required.Always)]
        public string NumberPlate
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "HashedNumberPlate", Required = Required.Default)]
        public string HashedNumberPlate
        {
            get;
            set;
        }


        [JsonProperty(PropertyName = "PlateStatus", Required = Required.Default)]
        public string PlateStatus
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Make", Required = Required.Default)]
        public string Make
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Model", Required = Required.Default)]
        public string Model
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Color", Required = Required.Default)]
        public string Color
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "CrimeDetails", Required = Required.Default)]
        public WSVOICrimeDetails CrimeDetails
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "ResidentDetails", Required = Required.Default)]
        public WSVOIResidentDetails ResidentDetails
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VehicleFeatures", Required = Required.Default)]
        public string VehicleFeatures
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "IgnoreVehicleFeatures", Required = Required.Default)]
        public string IgnoreVehicleFeatures
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VehicleType", Required = Required.Default)]
        public string VehicleType
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VehicleGUID", Required = Required.Default)]
        public string VehicleGUID
        {
            get;
            set;
        }


        [JsonProperty(PropertyName = "Levels", Required = Required.Default)]
        public List<int> Levels
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Notes", Required = Required.Default)]
        public string Notes
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "SecondaryEmail", Required = Required.Default)]
        public string SecondaryEmail
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "PrimaryEmail", Required = Required.Default)]
        public string PrimaryEmail
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "DataSource", Required = Required.Default)]
        public string DataSource
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to UNSET_DATETIME rather than DateTime.MinValue, so an unassigned expiry can be
        /// recognised by comparing against that sentinel.
        /// </summary>
        [JsonProperty(PropertyName = "ExpiryDate", Required = Required.Default)]
        public DateTime ExpiryDate
        {
            get;
            set;
        }

        /// <summary>
        /// A public field rather than a property; under opt-in serialisation its JsonProperty
        /// attribute still includes it.
        /// </summary>
        [JsonProperty(PropertyName = "ExpiryReason", Required = Required.Default)]
        public string ExpiryReason;


        /// <summary>
        /// Both verification states are VOIVerificationStatesEnum values that default to Unknown
        /// (0) when neither the constructor nor the JSON sets them.
        /// </summary>
        [JsonProperty(PropertyName = "VehicleVerificationStatusAfterExpiry", Required = Required.Default)]
        public WSDefaults.VOIVerificationStatesEnum VehicleVerificationStatusAfterExpiry
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VehicleVerificationStatus", Required = Required.Default)]
        public WSDefaults.VOIVerificationStatesEnum VehicleVerificationStatus
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VerifiedByUserName", Required = Required.Default)]
        public string VerifiedByUserName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VehicleCategory", Required = Required.Default)]
        public string VehicleCategory
        {
            get;
            set;
        }

        /// <summary>
        /// Starts null, not empty, so a caller must create the list before adding to it.
        /// </summary>
        [JsonProperty(PropertyName = "AttachmentIDs", Required = Required.Default)]
        public List<long> AttachmentIDs
        {
            get;
            set;
        }

        /// <summary>
        /// Only Levels and ExpiryDate get defaults; CrimeDetails and ResidentDetails stay null
        /// until assigned.
        /// </summary>
        public WSVOI()
        {
            Levels = new List<int>();
            ExpiryDate = WSDefaults.UNSET_DATETIME;
        }

    };


    /// <summary>
    /// Element type of WSVehicleDetection.VOIRecords. DatabaseGUID, DatabaseName and VOIDBID are
    /// required, while Levels is optional and stays null when absent.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVehicleDetectionVOI
    {
        [JsonProperty(PropertyName = "DatabaseGUID", Required = Required.Always)]
        public string DatabaseGUID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "DatabaseName", Required = Required.Always)]
        public string DatabaseName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Levels", Required = Required.Default)]
        public List<int> Levels
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VOIDBID", Required = Required.Always)]
        public long VOIDBID
        {
            get;
            set;
        }
    };



    /// <summary>
    /// NumberPlate and DetectionTime are required. The constructor presets DetectionTime to
    /// UNSET_DATETIME, so an unassigned time is serialised as that sentinel rather than
    /// DateTime.MinValue. VOIRecords stays null until assigned, and CameraID, Latitude and
    /// Longitude default to 0.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVehicleDetection : WSBaseType
    {
        [JsonProperty(PropertyName = "NumberPlate", Required = Required.Always)]
        public string NumberPlate
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "DetectionTime", Required = Required.Always)]
        public DateTime DetectionTime
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "CameraID", Required = Required.Default)]
        public int CameraID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "CameraName", Required = Required.Default)]
        public string CameraName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "SiteName", Required = Required.Default)]
        public string SiteName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "SiteGUID", Required = Required.Default)]
        public string SiteGUID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Latitude", Required = Required.Default)]
        public float Latitude
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Longitude", Required = Required.Default)]
        public float Longitude
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "DetectionID", Required = Required.Default)]
        public long DetectionID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VOIRecords", Required = Required.Default)]
        public List<WSVehicleDetectionVOI> VOIRecords
        {
            get;
            set;
        }

        public WSVehicleDetection()
        {
            DetectionTime  = WSDefaults.UNSET_DATETIME;
        }
    };

     /// <summary>
     /// All three members are required, and Newtonsoft checks Required.Always when serialising as
     /// well as when deserialising, so setting VOIList or VOIDeleteDatabaseIDs to null makes
     /// serialisation throw. The constructor starts both lists empty and DatabaseGUID as an empty
     /// string, so a new request passes that check.
     /// </summary>
     [JsonObject(MemberSerialization.OptIn)]
    public class WSVOIUpdateRequest : WSBaseType
    {
        //Database to update with these changes.
        [JsonProperty(PropertyName = "DatabaseGUID", Required = Required.Always)]
        public string DatabaseGUID
        {
            get;
            set;
        }

        //List of VOI's to be updated or added in the database
        [JsonProperty(PropertyName = "VOIList", Required = Required.Always)]
        public List<WSVOI> VOIList
        {
            get;
            set;
        }

        //List of records to delete from the DB
        [JsonProperty(PropertyName = "VOIDeleteDatabaseIDs", Required = Required.Always)]
        public List<long> VOIDeleteDatabaseIDs
        {
            get;
            set;
        }

        public WSVOIUpdateRequest()
        {
            VOIList = new List<WSVOI>();
            VOIDeleteDatabaseIDs = new List<long>();
            DatabaseGUID = "";
        }
    }


    /// <summary>
    /// Does not derive from WSBaseType, so its JSON has no Type key. Attachments is a required
    /// public field, so the constructor's empty list keeps serialisation from failing when there
    /// are no attachments.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSAttachmentListResult
    {
        [JsonProperty(PropertyName = "VOI_ID", Required = Required.Always)]
        public long VOI_ID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VOIDatabaseGUID", Required = Required.Always)]
        public string VOIDatabaseGUID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Attachments", Required = Required.Always)]
        public List<WSVOIAttachment> Attachments;

        public WSAttachmentListResult()
        {
            Attachments = new List<WSVOIAttachment>();
        }
    }

    /// <summary>
    /// VOI_ID, VOIDatabaseGUID and VOIDatabaseID are required. The two IDs are longs and always
    /// have a value to write, and the constructor gives VOIDatabaseGUID an empty string to meet the
    /// same check.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVOIAttachmentRequest : WSBaseType
    {
        [JsonProperty(PropertyName = "VOI_ID", Required = Required.Always)]
        public long VOI_ID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VOIDatabaseGUID", Required = Required.Always)]
        public string VOIDatabaseGUID
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "VOIDatabaseID", Required = Required.Always)]
        public long VOIDatabaseID
        {
            get;
            set;
        }


        /// <summary>
        /// These two public fields are included by their JsonProperty attributes; the constructor
        /// sets them to false and 0.
        /// </summary>
        [JsonProperty(PropertyName = "DownloadFileContents", Required = Required.Default)]
        public bool DownloadFileContents;

        [JsonProperty(PropertyName = "AttachmentDatabaseID", Required = Required.Default)]
        public long AttachmentDatabaseID;
        
        [JsonProperty(PropertyName = "Attachment", Required = Required.Default)]
        public WSVOIAttachment Attachment
        {
            get;
            set;
        }

        /// <summary>
        /// The property VOIAttachmentDeleteDatabaseIDs is written under the JSON key
        /// VOIDeleteDatabaseIDs, the same key WSVOIUpdateRequest uses for its own delete list.
        /// </summary>
        [JsonProperty(PropertyName = "VOIDeleteDatabaseIDs", Required = Required.Default)]
        public List<long> VOIAttachmentDeleteDatabaseIDs
        {
            get;
            set;
        }

        public WSVOIAttachmentRequest()
        {
            VOIAttachmentDeleteDatabaseIDs = new List<long>();
            VOIDatabaseGUID = "";
            AttachmentDatabaseID = 0;
            DownloadFileContents = false;
        }
    }



    /// <summary>
    /// Carries a list of typed entries, each holding one object that was serialised separately to a
    /// JSON string.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSHeartBeat : WSBaseType
    {

        /// <summary>
        /// Has no JsonObject attribute, so Newtonsoft's default opt-out rule applies and both
        /// public properties are serialised anyway.
        /// </summary>
        public class ReturnedData
        {
            [JsonProperty(PropertyName = "Type", Required = Required.Default)]
            public String Type
            {
                get;
                set;
            }

            [JsonProperty(PropertyName = "Data", Required = Required.Default)]
            public String Data
            {
                get;
                set;
            }
        }


        [JsonProperty(PropertyName = "Data", Required = Required.Default)]
        public List<WSHeartBeat.ReturnedData> Data
        {
            get;
            set;
        }

        public WSHeartBeat()
        {
            Data = new List<ReturnedData>();
        }


        /// <summary>
        /// Records the full type name from ToString, for example
        /// ObvoBex.WebClient.Types.WSVehicleDetection, not the short name WSBaseType stores. It
        /// then serialises obj with default settings, so when the heartbeat itself is serialised
        /// that JSON becomes an escaped string inside Data. A null obj throws at GetType.
        /// </summary>
        public void AddJSONDataEntry(Object obj)
        {
            ReturnedData newentry = new ReturnedData();

	        newentry.Type = obj.GetType().ToString();

	        String strjson = Newtonsoft.Json.JsonConvert.SerializeObject(obj);

	        // strjson is already a string, so ToString returns it unchanged.
	        newentry.Data = strjson.ToString();

	        Data.Add(newentry);
        }

        /// <summary>
        /// Indexes follow the order in which AddJSONDataEntry added the entries. An index at or
        /// beyond Count returns a null payload and an empty type instead of throwing, so a caller
        /// can read from 0 upward until null comes back. A negative index is not caught and throws
        /// from the list indexer.
        /// </summary>
        public string GetDataEntry(int index, out String type)
        {
            if (index >= Data.Count)
            {
                type = "";
                return null;
            }
            else
            {
                type = Data[index].Type;
                return Data[index].Data;
            }
        }

    }



    /// <summary>
    /// Only NumberPlate is required. The class has no constructor of its own, so Latitude and
    /// Longitude stay 0 when not given.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSCheckVehicle : WSBaseType
    {
        //Number Plate
        [JsonProperty(PropertyName = "NumberPlate", Required = Required.Always)]
        public String NumberPlate
        {
            get;
            set;
        }

        //Latitude of the detection location
        [JsonProperty(PropertyName = "Latitude", Required = Required.Default)]
        public float Latitude
        {
            get;
            set;
        }

        //Longitude of the detection location
        [JsonProperty(PropertyName = "Longitude", Required = Required.Default)]
        public float Longitude
        {
            get;
            set;
        }
    }
}
