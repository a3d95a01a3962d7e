/*
 * Defines the JSON payloads that a number-plate data server and its clients exchange.
 * DataServerControlMessage carries client-to-server traffic and DataServerResponseMessage carries
 * server-to-client traffic; each holds a command enum plus JsonType and JsonData strings, and the
 * receiver picks a payload class from these and deserializes JsonData with Newtonsoft.Json. The
 * payload classes use OptIn serialization, so only members marked [JsonProperty] travel, under the
 * lowercase key names given there. Required.Always members must be present and non-null when read,
 * and non-null when written, or Newtonsoft throws; constructors therefore pre-fill most lists and
 * some strings. A report request carries a GUID that its response also carries, and
 * ReportDataResponseClass.GetReportData checks a type name before unpacking the inner report JSON.
 */
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Utility.ErrorHandler;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

#pragma warning disable CS1591

namespace LPRCommon.DataServer.RemoteCommunication
{
    /// <summary>
    /// Defines the realtime monitoring parameters used by Realtime monitoring sessions.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RealtimeMonitoringParameters
    {
        /// <summary>
        /// The PropertyName strings are the wire contract with the other side. Renaming the C#
        /// property is harmless, but changing a key breaks peers that still use the old one.
        /// Required.Default lets the key be missing; Newtonsoft runs the constructor first, so an
        /// absent key keeps the default set there.
        /// </summary>
        [JsonProperty(PropertyName = "imagewidth", Required = Required.Default)]
        public int ImageWidth { get; set; }
        /// <summary>
        /// Like the width, an omitted height stays at the constructor's 0, not an arbitrary value.
        /// </summary>
        [JsonProperty(PropertyName = "imageheight", Required = Required.Default)]
        public int ImageHeight { get; set; }
        /// <summary>
        /// Held as a plain int with no range check here, so values outside 0 to 100 pass through
        /// serialization unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "imagequalitypercentage", Required = Required.Default)]
        public int ImageQualityPercentage { get; set; }
        /// <summary>
        /// Same handling as the quality value: unchecked int, default 25 when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "imagescalingpercentage", Required = Required.Default)]
        public int ImageScalingPercentage { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RealtimeMonitoringParameters()
        {
            // These defaults are what a monitoring session gets when the client sends an empty
            // object or leaves out any of the four keys, for example {} gives 0, 0, 50 and 25.
            ImageWidth = 0;
            ImageHeight = 0;
            // Quality 50 and scaling 25 are the percentages used unless the client overrides them.
            ImageQualityPercentage = 50;
            ImageScalingPercentage = 25;
        }
    }

    /// <summary>
    /// Defines the System Status report.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SystemStatusClass
    {
        /// <summary>
        /// Clients is a list of plain strings; no structure is imposed on each entry here.
        /// </summary>
        [JsonProperty(PropertyName = "clients", Required = Required.Default)]
        public List<string> Clients { get; set; }
        /// <summary>
        /// CDBConnection is free text, not an enum, so readers must compare strings.
        /// </summary>
        [JsonProperty(PropertyName = "cdbconnection", Required = Required.Default)]
        public string CDBConnection { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemStatusClass()
        {
            // Starting with an empty list means a report with no clients serializes as [] rather
            // than null, and readers can iterate it without a null check.
            Clients = new List<string>();
            // The literal "Unknown" is what readers see when the server never filled in the
            // connection state.
            CDBConnection = "Unknown";
        }
    }

    /// <summary>
    /// Defines the single Camera statistics report.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SingleCamerastatisticsClass
    {
        /// <summary>
        /// CameraName is Required.Always, so a null name makes both serializing and deserializing
        /// throw. The constructor's empty string avoids that when a caller forgets to set it.
        /// </summary>
        [JsonProperty(PropertyName = "cameraname", Required = Required.Always)]
        public string CameraName { get; set; }
        /// <summary>
        /// Each detection count is Required.Default, so an omitted key reads as 0,
        /// indistinguishable from a real count of zero.
        /// </summary>
        [JsonProperty(PropertyName = "detectionsforlasthour", Required = Required.Default)]
        public int DetectionsForLastHour { get; set; }
        [JsonProperty(PropertyName = "detectionsforlast24hours", Required = Required.Default)]
        public int DetectionsForLast24Hours { get; set; }
        [JsonProperty(PropertyName = "detectionsforlast7days", Required = Required.Default)]
        public int DetectionsForLast7Days { get; set; }
        [JsonProperty(PropertyName = "detectionsforlastmonth", Required = Required.Default)]
        public int DetectionsForLastMonth { get; set; }
        [JsonProperty(PropertyName = "detectionsindatabase", Required = Required.Default)]
        public int DetectionsInDatabase { get; set; }
        /// <summary>
        /// CameraStatus is not set by the constructor and may be null. Required.Default permits
        /// that, so readers must null-check it.
        /// </summary>
        [JsonProperty(PropertyName = "camerastatus", Required = Required.Default)]
        public CameraStatusClass CameraStatus { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SingleCamerastatisticsClass()
        {
            // An empty name, not null, keeps Required.Always satisfied. A statistics entry built
            // without a name therefore still serializes, with "" as its name.
            CameraName = "";
        }
    }

    /// <summary>
    /// Defines the System statistics report.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SystemStatisticsClass
    {
        /// <summary>
        /// The list key must be present, but under Required.Always an empty list is acceptable.
        /// Individual entries must in turn satisfy their own cameraname requirement.
        /// </summary>
        [JsonProperty(PropertyName = "camerastatistics", Required = Required.Always)]
        public List<SingleCamerastatisticsClass> CameraStatistics { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemStatisticsClass()
        {
            // Pre-creating the list lets an empty statistics report serialize as
            // {"camerastatistics":[]} instead of failing on a null required value.
            CameraStatistics = new List<SingleCamerastatisticsClass>();
        }

    }

    /// <summary>
    /// Defines the data server XML configuration class
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DataServerConfigurationClass
    {
        /// <summary>
        /// The XML data
        /// </summary>
        [JsonProperty(PropertyName = "xmldata", Required = Required.Always)]
        public String XMLData { get; set; }
    }

    /// <summary>
    /// Defines the data server client information class
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DataServerClientSetupInformationClass
    {
        /// <summary>
        /// The version number
        /// </summary>
        [JsonProperty(PropertyName = "version", Required = Required.Always)]
        public string Version { get; set; }

        /// <summary>
        /// All six autocomplete lists are Required.Always. A peer that omits any one key, or sends
        /// null for it, cannot deserialize this class. The key strings are matched exactly as
        /// written, independent of the property names.
        /// </summary>
        [JsonProperty(PropertyName = "autocomplevehiclemake", Required = Required.Always)]
        public List<string> AutoCompleteVehicleMake { get; set; }
        /// <summary>
        /// Same rule as the make list: the key must appear, even if the list is empty.
        /// </summary>
        [JsonProperty(PropertyName = "autocomplevehiclemodel", Required = Required.Always)]
        public List<string> AutoCompleVehicleModel { get; set; }
        /// <summary>
        /// Same rule: must appear, may be empty.
        /// </summary>
        [JsonProperty(PropertyName = "autocomplevehiclecolour", Required = Required.Always)]
        public List<string> AutoCompleVehicleColour { get; set; }
        /// <summary>
        /// Same rule: must appear, may be empty.
        /// </summary>
        [JsonProperty(PropertyName = "autocomplevehicletype", Required = Required.Always)]
        public List<string> AutoCompleVehicleType { get; set; }
        /// <summary>
        /// Same rule: must appear, may be empty.
        /// </summary>
        [JsonProperty(PropertyName = "autocomplecrimetype", Required = Required.Always)]
        public List<string> AutoCompleCrimeType { get; set; }
        /// <summary>
        /// Same rule: must appear, may be empty. Features, below, is a public field rather than a
        /// property, but OptIn still serializes it because it carries [JsonProperty].
        /// </summary>
        [JsonProperty(PropertyName = "autocomplestatustype", Required = Required.Always)]
        public List<string> AutoCompleStatusType { get; set; }


        /// <summary>
        /// Features supportec by this DataServer version
        /// </summary>
        [JsonProperty(PropertyName = "features", Required = Required.Default)]
        public List<string> Features;

        /// <summary>
        /// Constructor
        /// </summary>
        public DataServerClientSetupInformationClass()
        {
            // Every required list is created here so that a freshly built object serializes
            // without tripping Required.Always. Only the lists the server actually has data for
            // need to be replaced or filled.
            AutoCompleCrimeType = new List<string>();
            AutoCompleStatusType = new List<string>();
            AutoCompleteVehicleMake = new List<string>();
            AutoCompleVehicleColour = new List<string>();
            AutoCompleVehicleModel = new List<string>();
            AutoCompleVehicleType = new List<string>();
            // Features is optional on the wire. Without this line an older peer that omits the key
            // would leave it null; with it, readers can call Contains safely.
            Features = new List<string>();
            Version = "0.0.0.0";
        }
    }

    /// <summary>
    /// Defines vehicle alert verification by an Operator
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VehicleAlertVerificationClass
    {
        /// <summary>
        /// Class for notification
        /// </summary>
        [JsonProperty(PropertyName = "verificationnotification", Required = Required.Always)]
        public String VerificationNotification { get; set; }
        /// <summary>
        /// Verification ID
        /// </summary>
        [JsonProperty(PropertyName = "verificationid", Required = Required.Always)]
        public long VerificationID { get; set; }
        /// <summary>
        /// Wheter verification was confirmed
        /// </summary>
        [JsonProperty(PropertyName = "confirmed", Required = Required.Always)]
        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// Clients send this variable to communicate with the server during all sessions
    /// </summary>
    [Serializable]
    public class DataServerControlMessage
    {
        /// <summary>
        /// The command to be processed by the server
        /// </summary>
        public enum CommandEnum
        {
            /// <summary>
            /// Sent by WinClient to retrieve System status
            /// </summary>
            clientdetails = 0x00,
            /// <summary>
            /// Sent by WinClient to probe connection
            /// </summary>
            ping = 0x01,
            /// <summary>
            /// Sent by WinClient to begin realtime monitoring
            /// </summary>
            startrealtimemonitoring = 0x02,
            /// <summary>
            /// Sent by WinClient to end realtime monitoring
            /// </summary>
            stoprealtimemonitoring = 0x03,
            /// <summary>
            /// Sent by WinClient to verify an opinion
            /// </summary>
            vehiclealertverification = 0x04,
            /// <summary>
            /// Sent by WinClient to perform a search
            /// </summary>
            vehiclesearch = 0x05,
            /// <summary>
            /// Sent by Admin client to request the configuration
            /// </summary>
            getconfiguration = 0x06,
            /// <summary>
            /// Sent by Admin client to update the configuration
            /// </summary>
            updateconfiguration = 0x07,
            /// <summary>
            /// Sent by Admin client to revoke all client privileges
            /// </summary>
            shutdown = 0x08,
            /// <summary>
            /// Sent by Winclient to inform server to start receiving alerts
            /// </summary>
            startreceivingalerts = 0x09,
            /// <summary>
            /// Sent by Winclient to inform server to stop receiving alerts
            /// </summary>
            stopreceivingalerts = 0x0a,
            /// <summary>
            /// Sent by reporting client to request a report
            /// </summary>
            reportrequest = 0x0b,
            /// <summary>
            /// Sent by WinClient to retrieve connected client information
            /// </summary>
            getclientinformation = 0x0c,
            /// <summary>
            /// Server to notify client of new detection
            /// </summary>
            newdetection = 0x0d,
            /// <summary>
            /// Sent by Winclient to retrieve system camera configuration
            /// </summary>
            cameraconfiguration = 0x0e,
            /// <summary>
            /// Sent by a Client to request camera names
            /// </summary>
            cameralist = 0x0f,
            /// <summary>
            /// Sent by a Client to request ignore list
            /// </summary>
            ignorevehiclelistrequest = 0x10,
            /// <summary>
            /// Sent by a Client to add/update/remove an ignore list entry
            /// </summary>
            updateignorevehicle = 0x11,
        };

        /// <summary>
        /// The command being sent
        /// </summary>
        public CommandEnum Command;

        /// <summary>
        /// The JSON class type, if any
        /// </summary>
        public string JsonType;

        /// <summary>
        /// The JSON data, if any
        /// </summary>
        public string JsonData;
    }

    /// <summary>
    /// The Server will send this variable to the clients to communicate.
    /// </summary>
    [Serializable]
    public class DataServerResponseMessage
    {
        /// <summary>
        /// Messages sent to the clients.
        /// </summary>
        public enum CommandEnum
        {
            /// <summary>
            /// Sent when a log messages is ready to be sent to a client
            /// </summary>
            logmessage = 0x00,
            /// <summary>
            /// Sent when a new detection has been stored to the database
            /// </summary>
            newdetection = 0x01,
            /// <summary>
            /// Sent in response to a ping command sent by a client
            /// </summary>
            ping = 0x02,
            /// <summary>
            /// Sent in response to a systemstatus command sent by a client
            /// </summary>
            systemstatus = 0x03,
            /// <summary>
            /// Sent in response to a camerastatistics command sent by a client
            /// </summary>
            camerastatistics = 0x04,
            /// <summary>
            /// Sent in response to a getclientinformation command sent by a client
            /// </summary>
            dataserverclientinformation = 0x05,
            /// <summary>
            /// Sent in response to a new alert
            /// </summary>
            vehiclealert = 0x06,
            /// <summary>
            /// Sent in response to an updated vehicle alert
            /// </summary>
            vehiclealertupdate = 0x07,
            /// <summary>
            /// Sent in response to a search
            /// </summary>
            searchresult = 0x08,
            /// <summary>
            /// Sent in response to a gteconfiguration command from the sender
            /// </summary>
            dataserverconfiguration = 0x09,
            /// <summary>
            /// Sent in response to a reportrequest
            /// </summary>
            reportdata = 0x0a,
            /// <summary>
            /// Sent in response to the clients request for a feature that they do not have access to
            /// </summary>
            permissiondenied = 0x0b,
            /// <summary>
            /// Sent in response to a clientstartupinformation to send generic startup information
            /// </summary>
            clientstartupinformation = 0x0c,
            /// <summary>
            /// Sent in response to a camerainformation, to send the camera list
            /// </summary>
            cameralist = 0x0d,
            /// <summary>
            /// Sent in response to an ignorevehiclelistrequest
            /// </summary>
            ignorevehiclelist = 0x0e,
            /// <summary>
            /// Sent in response to an updateignorevehicle
            /// </summary>
            updateignorevehiclestatus = 0x0f,
        };

        /// <summary>
        /// Command sent by the server
        /// </summary>
        public CommandEnum Command;

        /// <summary>
        /// JSON data type
        /// </summary>
        public string JsonType;

        /// <summary>
        /// The JSON payload
        /// </summary>
        public string JsonData;
    }

    /// <summary>
    /// Request for a Report
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ReportDataRequestClass
    {
        /// <summary>
        /// Types of reports
        /// </summary>
        public enum ReportTypeEnum
        {
            /// <summary>
            /// VOI detections
            /// </summary>
            VOIDetectionReport = 0x00,

            /// <summary>
            /// Plate reads
            /// </summary>
            CameraReadsReport = 0x01,

            /// <summary>
            /// Camera Status Report
            /// </summary>
            CameraStatusReport = 0x02,

            /// <summary>
            /// Camera VOI Detection Report
            /// </summary>
            CameraVOIDetectionReport = 0x03
        }

        /// <summary>
        /// Defines which image size to store for a report
        /// </summary>
        public enum ImageSizeEnum
        {
            /// <summary>
            /// One eighth
            /// </summary>
            eighth = 0,
            /// <summary>
            /// One quarter
            /// </summary>
            quarter = 1,
            /// <summary>
            /// One half
            /// </summary>
            half = 2,
            /// <summary>
            /// Full image
            /// </summary>
            full = 3
        };

        /// <summary>
        /// The GUID for the report
        /// </summary>
        [JsonProperty(PropertyName = "guid", Required = Required.Always)]
        public string GUID { get; set; }

        /// <summary>
        /// The start time (if any)
        /// </summary>
        [JsonProperty(PropertyName = "starttime", Required = Required.Default)]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The end time (if any)
        /// </summary>
        [JsonProperty(PropertyName = "endttime", Required = Required.Default)]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Comma seperated list of levels to query
        /// </summary>
        [JsonProperty(PropertyName = "levels", Required = Required.Default)]
        public string Levels { get; set; }

        /// <summary>
        /// List of Cameras to query
        /// </summary>
        [JsonProperty(PropertyName = "cameras", Required = Required.Default)]
        public List<string> Cameras { get; set; }

        /// <summary>
        /// Type of report being requested
        /// </summary>
        [JsonProperty(PropertyName = "reporttype", Required = Required.Always)]
        public ReportTypeEnum ReportType { get; set; }

        /// <summary>
        /// Image size to return
        /// </summary>
        [JsonProperty(PropertyName = "imagesize", Required = Required.Always)]
        public ImageSizeEnum ImageSize { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReportDataRequestClass()
        {
            // Each new request gets a fresh GUID string. ReportDataResponseClass has a guid key of
            // its own for pairing a reply with its request. On deserialization the constructor
            // still runs and makes a throwaway GUID, which is then overwritten by the required
            // guid value from the JSON.
            GUID = Guid.NewGuid().ToString();
            // ImageSize is Required.Always, so this default only matters when a client builds a
            // request and does not choose a size. With no enum converter here it is written as the
            // number 1. The numeric enum values are therefore part of the wire format, and
            // reordering the members changes what peers read.
            ImageSize = ImageSizeEnum.quarter;
            // Levels defaults to this literal string. StartTime and EndTime are left at
            // DateTime.MinValue and Cameras is left null unless the caller sets them, and all
            // three are sent as they stand.
            Levels = "[All Levels]";
        }
    }

    /// <summary>
    /// Defines a report response from the server
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ReportDataResponseClass
    {
        /// <summary>
        /// The GUID for the Report request
        /// </summary>
        [JsonProperty(PropertyName = "guid", Required = Required.Always)]
        public string GUID { get; set; }

        /// <summary>
        /// The report data type
        /// </summary>
        [JsonProperty(PropertyName = "reporttypedata", Required = Required.Default)]
        public string ReportTypeData { get; set; }

        /// <summary>
        /// The JSON block of data
        /// </summary>
        [JsonProperty(PropertyName = "reportdata", Required = Required.Default)]
        public string ReportData { get; set; }

        /// <summary>
        /// Retrieve the Report Data in the class type if possible
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetReportData<T>() where T : class
        {
            // Null is the result both when the type name does not match and when parsing fails.
            // Callers cannot tell the two apart and must null-check.
            T report = null;

            // typeof(T).ToString() gives the full type name including the namespace, for example
            // "LPRCommon.DataServer.RemoteCommunication.CameraReadsReport_ReportDataClass". A
            // nested class would use '+' before its own name. ReportTypeData must match this text
            // exactly. A mismatch skips parsing, writes no log entry and returns null.
            if (typeof(T).ToString() == ReportTypeData)
            {
                // The try block covers malformed JSON, a missing Required.Always key inside the
                // report (such as records), and a null ReportData, for which JsonConvert throws an
                // argument exception.
                try
                {
                    // The whole report, nested lists included, is built in one call. Any failure
                    // part-way leaves report null rather than partly filled.
                    report = JsonConvert.DeserializeObject<T>(ReportData);
                }
                catch (Exception e)
                {
                    // The raw ReportData text is attached to the log entry so the failing payload
                    // can be inspected. The error is not rethrown, so execution continues to the
                    // null return.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to extract class from JSON data.", e, ReportData);
                }
            }

            // Returns either the fully parsed report or null. The method never throws for bad
            // data.
            return report;
        }
    }

    /// <summary>
    /// Defines class to return data to populate the VOIDetectionReport_CreateAsync method
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VOIDetectionReport_ReportDataClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VOIDetectionReport_ReportDataClass()
        {
            // An empty list keeps Required.Always satisfied when a report finds no detections,
            // producing "records":[].
            Records = new List<VOIDetection>();
        }

        /// <summary>
        /// Required.Always means both sides must send the records key; an empty array is
        /// acceptable, but a missing key or null is not.
        /// </summary>
        [JsonProperty(PropertyName = "records", Required = Required.Always)]
        public List<VOIDetection> Records { get; set; }
    }

    /// <summary>
    /// Defines class to return data to populate the CameraReads_CreateAsync method
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraReadsReport_ReportDataClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CameraReadsReport_ReportDataClass()
        {
            // As with the VOI report, the list is created up front so an empty result still
            // serializes.
            Records = new List<CameraReads>();
        }

        /// <summary>
        /// Same contract: the key must always be present and non-null.
        /// </summary>
        [JsonProperty(PropertyName = "records", Required = Required.Always)]
        public List<CameraReads> Records { get; set; }
    }

    /// <summary>
    /// Defines class to return data to populate the CameraVOIDectections_CreateAsync method
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraVOIDetections_ReportDataClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CameraVOIDetections_ReportDataClass()
        {
            // Pre-created so a report with no cameras still serializes as an empty records array.
            Records = new List<CameraRecord>();
        }

        /// <summary>
        /// Records are grouped per camera, and each camera holds its own list of daily entries.
        /// </summary>
        [JsonProperty(PropertyName = "records", Required = Required.Always)]
        public List<CameraRecord> Records { get; set; }

        /// <summary>
        /// Define a CameraRecord
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class CameraRecord
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public CameraRecord()
            {
                // DailyRecords is required, so it is created here. CameraName has no constructor
                // default, though, and must be assigned before serializing or Newtonsoft throws on
                // the null required value.
                DailyRecords = new List<DailyCameraRecord>();
            }

            /// <summary>
            /// Required and with no default: a CameraRecord built and sent without a name fails
            /// serialization.
            /// </summary>
            [JsonProperty(PropertyName = "cameraname", Required = Required.Always)]
            public string CameraName { get; set; }

            /// <summary>
            /// The list may be empty, but the key must be present when reading.
            /// </summary>
            [JsonProperty(PropertyName = "dailyrecords", Required = Required.Always)]
            public List<DailyCameraRecord> DailyRecords { get; set; }
        };

        /// <summary>
        /// Define DailyCameraRecord
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class DailyCameraRecord
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public DailyCameraRecord()
            {
                // Created up front because Detections is required on the wire, and because
                // DetectionCount reads it directly.
                Detections = new List<VOIDetection>();
            }

            /// <summary>
            /// DateTime values go through Newtonsoft's default date handling, so both sides must
            /// agree on its format and time-zone behaviour.
            /// </summary>
            [JsonProperty(PropertyName = "date", Required = Required.Always)]
            public DateTime Date { get; set; }
            /// <summary>
            /// TimeSlot is a long carried as is; this class applies no unit or range to it.
            /// </summary>
            [JsonProperty(PropertyName = "timeslot", Required = Required.Always)]
            public long TimeSlot { get; set; }
            /// <summary>
            /// PlateReads is sent as its own number and is not derived from the Detections list, so
            /// the two can differ.
            /// </summary>
            [JsonProperty(PropertyName = "platereads", Required = Required.Always)]
            public int PlateReads { get; set; }
            /// <summary>
            /// DetectionCount has no [JsonProperty], so under OptIn it is never written to JSON. It
            /// is recomputed from Detections on each read, and throws a NullReferenceException if
            /// code sets Detections to null.
            /// </summary>
            public int DetectionCount { get { return Detections.Count; } }

            /// <summary>
            /// Required.Always: the detections key must appear even for a slot with no detections,
            /// for example "detections":[] gives a DetectionCount of 0.
            /// </summary>
            [JsonProperty(PropertyName = "detections", Required = Required.Always)]
            public List<VOIDetection> Detections { get; set; }
        };
    }

    /// <summary>
    /// Defines class to return data to populate the CameraStatusReport_CreateAsync method
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraStatusReport_ReportDataClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CameraStatusReport_ReportDataClass()
        {
            // Pre-created so a status report with no cameras still serializes as records [].
            Records = new List<CameraStatusClass>();
        }

        /// <summary>
        /// Entries are CameraStatusClass objects; this class wraps them only to give the list a
        /// required records key.
        /// </summary>
        [JsonProperty(PropertyName = "records", Required = Required.Always)]
        public List<CameraStatusClass> Records { get; set; }
    }

    /// <summary>
    /// Defines the response when permission is denied for a command send from a Client
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PermissionDeniedResponseClass
    {
        /// <summary>
        /// The message about the denied request
        /// </summary>
        [JsonProperty(PropertyName = "message", Required = Required.Default)]
        public string Message { get; set; }

        /// <summary>
        /// The Server command that was denied
        /// </summary>
        [JsonProperty(PropertyName = "command", Required = Required.Default)]
        public DataServerControlMessage.CommandEnum Command { get; set; }
    }

    /// <summary>
    /// Defines the client startup class
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ClientStartupRequestClass
    {
    }

    /// <summary>
    /// Defines class returned to Client upon startup
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ClientStartupInformationClass
    {
        /// <summary>
        /// List of forums available for messaging
        /// </summary>
        [JsonProperty(PropertyName = "forums", Required = Required.Default)]
        public List<PhpBBForumClass> Forums { get; set; }
    }

    /// <summary>
    /// Defines class used to send Camera names to client
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraListClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CameraListClass()
        {
            // Starting empty lets a server with no cameras send "cameras":[]. Because the key is
            // Required.Default, a reader may still receive null from a peer that omits it.
            Cameras = new List<Camera>();
        }

        /// <summary>
        /// Define a Camera
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class Camera
        {
            /// <summary>
            /// Name is a public field rather than a property, serialized because it carries
            /// [JsonProperty]. It is optional, so entries can arrive with a null name.
            /// </summary>
            [JsonProperty(PropertyName = "name", Required = Required.Default)]
            public String Name;
        }

        /// <summary>
        /// List of Cameras
        /// </summary>
        [JsonProperty(PropertyName = "cameras", Required = Required.Default)]
        public List<Camera> Cameras { get; set; }
    }

    /// <summary>
    /// Defines class to send ignore list to client
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VehicleIgnoreListClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VehicleIgnoreListClass()
        {
            // Pre-created so an empty ignore list serializes as []. Since the key is optional,
            // readers may still get null from a peer that leaves it out.
            Vehicles = new List<IgnoreVehicle>();
        }

        /// <summary>
        /// Define a SingleIgnoreListClass
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class IgnoreVehicle
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public IgnoreVehicle()
            {
                // -1 is what an entry carries if the caller never assigns a database id. The key
                // is required, so incoming JSON always supplies its own value. NumberPlate and
                // Reason have no defaults and, being required, must be set before serializing.
                // UpdateTime starts at DateTime.MinValue.
                DatabaseID = -1;
                // Delete is optional on the wire. A peer that omits the key leaves this false, so
                // only an explicit true marks an entry for removal in an update.
                Delete = false;
            }

            /// <summary>
            /// The database id - only used for updates, not the ini file version
            /// </summary>
            [JsonProperty(PropertyName = "databaseid", Required = Required.Always)]
            public long DatabaseID;
            /// <summary>
            /// The number palte
            /// </summary>
            [JsonProperty(PropertyName = "numberplate", Required = Required.Always)]
            public String NumberPlate;
            /// <summary>
            /// The operator
            /// </summary>
            [JsonProperty(PropertyName = "userid", Required = Required.Always)]
            public long UserID;
            /// <summary>
            /// Ignore reason
            /// </summary>
            [JsonProperty(PropertyName = "reason", Required = Required.Always)]
            public String Reason;
            /// <summary>
            /// Last updated time
            /// </summary>
            [JsonProperty(PropertyName = "updatetime", Required = Required.Always)]
            public DateTime UpdateTime;
            /// <summary>
            /// Original ini file line if it exists and wa converted to a database entry
            /// </summary>
            [JsonProperty(PropertyName = "originalsourcejson", Required = Required.Default)]
            public String OriginalSourceJSON;
            /// <summary>
            /// For client updates only
            /// </summary>
            [JsonProperty(PropertyName = "delete",  Required = Required.Default)]
            public bool Delete;
        }

        /// <summary>
        /// List of ignore entries
        /// </summary>
        [JsonProperty(PropertyName = "vehicles", Required = Required.Default)]
        public List<IgnoreVehicle> Vehicles { get; set; }
    }

    /// <summary>
    /// Describe parameters for each camera that needs update for the given command
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraUpdateParametersRequestClass
    {

    };

    /// <summary>
    /// Defines class sent to server by an admin client to update camera parameters
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraUpdateRequestClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CameraUpdateRequestClass()
        {
            // UpdateCommand is Required.Always, so Unknown only appears when a caller builds a
            // request and never sets a command. CameraParameters is left null. The parameter class
            // has no serialized members, so each entry in that list would be written as {}.
            UpdateCommand = CameraUpdateCommandEnum.Unknown;
        }
        /// <summary>
        /// Defines camera update commands
        /// </summary>
        public enum CameraUpdateCommandEnum
        {
            /// <summary>
            /// Enum values travel as numbers, since no string converter is attached here, so these
            /// numeric assignments are the wire contract.
            /// </summary>
            Unknown = 0x00,
            /// <summary>
            /// A peer that sends a number outside the declared values still deserializes into this
            /// enum type; checking for that is left to the receiver.
            /// </summary>
            AutofocusAllCameras = 0x01

        };

        /// <summary>
        /// Command for camera
        /// </summary>
        [JsonProperty(PropertyName = "updatecommand", Required = Required.Always)]
        public CameraUpdateCommandEnum UpdateCommand { get; set; }

        /// <summary>
        /// List of camera update parameters
        /// </summary>
        [JsonProperty(PropertyName = "cameraparameters", Required = Required.Default)]
        public List<CameraUpdateParametersRequestClass> CameraParameters { get; set; }
    };

    /// <summary>
    /// Defines responses to clients requests
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ReplyStatusMessageClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReplyStatusMessageClass()
        {
            // Status is a required field, so a reply always carries some value. One sent without
            // setting Status goes out as 0, and Message is null unless assigned.
            Status = StatusEnum.Unknown;
        }

        /// <summary>
        /// Status enumeration
        /// </summary>
        public enum StatusEnum
        {
            /// <summary>
            /// Need to init with a valid Staus
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Request Succeeded
            /// </summary>
            Success = 1,
            /// <summary>
            /// Request Failed
            /// </summary>
            Failure = 2
        };

        /// <summary>
        /// Whether the request succeded or not
        /// </summary>
        [JsonProperty(PropertyName = "status", Required = Required.Always)]
        public StatusEnum Status;

        /// <summary>
        /// A human readable message
        /// </summary>
        [JsonProperty(PropertyName = "message", Required = Required.Default)]
        public string Message;
    };
}
