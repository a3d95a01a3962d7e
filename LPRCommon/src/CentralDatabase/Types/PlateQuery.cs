/*
 * Request and reply contracts for checking a detected number plate against watch lists, plus
 * search-audit reporting. A client fills a PlateQuery with the plate, camera, detection time and
 * detection ID. The reply is a PlateQueryResult carrying a result flag, the detection ID and
 * either matching VOI entries or an error. VOIDatabaseHit describes one match with camera, site,
 * position and image, and PositivePlateDetails extends a query with extra data. A ReportResponse
 * copies the GUID and type of its ReportRequest so the two can be paired; the audit search variant
 * sends a time range and site GUIDs and returns one Record per search.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LPRCommon.CentralDatabase.Database;
using ObvoBex.WebClient.Types;
using ObvoBex.WebClient;
using Newtonsoft.Json;
using VRCLibrary.NET;




namespace LPRCommon.CentralDatabase.Types
{

    [JsonObject(MemberSerialization.OptIn)]
    public class PlateQuery
    {

        /// <summary>
        /// The four detection keys from here on are required: deserializing a query without any of
        /// them throws, and NumberPlate must be non-null to serialize.
        /// </summary>
        [JsonProperty (PropertyName = "numberplate", Required = Required.Always)]
        public String NumberPlate { get; set; }

        [JsonProperty (PropertyName = "cameraid", Required = Required.Always)]
        public Int32 CameraID { get; set; }

        [JsonProperty (PropertyName = "detectiontime", Required = Required.Always)]
        public DateTime DetectionTime { get; set; }

        [JsonProperty (PropertyName = "detectionid", Required = Required.Always)]
        public Int64 DetectionID { get; set; }

        [JsonProperty (PropertyName = "token", Required = Required.Default)]
        public String Token { get; set; }

        [JsonProperty (PropertyName = "latitude", Required = Required.Default)]
        public Single Latitude { get; set; }

        /// <summary>
        /// The JSON key is spelled "longitdue", and VOIDatabaseHit uses the same spelling, so peers
        /// must read and write that exact key for the value to travel.
        /// </summary>
        [JsonProperty (PropertyName = "longitdue", Required = Required.Default)]
        public Single Longitude { get; set; }


        [JsonProperty (PropertyName = "seldelorapikey", Required = Required.Default)]
        public String SeldelorAPIKey { get; set; }

        [JsonProperty(PropertyName = "seldelorcameraid", Required = Required.Default)]
        public String SeldelorCameraID { get; set; }

        [JsonProperty(PropertyName = "seldelorurl", Required = Required.Default)]
        public String SeldelorURL { get; set; }

        [JsonProperty(PropertyName = "historicaldata", Required = Required.Default)]
        public Boolean HistoricalData { get; set; }

        [JsonProperty(PropertyName = "cdsiapikey", Required = Required.Default)]
        public string CDSIAPIKey { get; set; }

        [JsonProperty(PropertyName = "cdsiurl", Required = Required.Default)]
        public string CDSIURL { get; set; }

        [JsonProperty(PropertyName = "IncludeExpired", Required = Required.Default)]
        public bool IncludeExpired { get; set; }

        [JsonProperty(PropertyName = "IncludeSuspended", Required = Required.Default)]
        public bool IncludeSuspended { get; set; }

        /// <summary>
        /// DetectionTime defaults to the local clock at construction, so a query built without
        /// setting it reports the moment it was created. Deserializing overwrites it with the
        /// required JSON value. The three flags are set to false, which matches the C# default.
        /// </summary>
        public PlateQuery()
        {
            HistoricalData = false;
            DetectionTime = DateTime.Now;
            IncludeExpired = false;
            IncludeSuspended = false;
        }

    }

    
    [JsonObject(MemberSerialization.OptIn)]
    public class PlateQueryResult
    {

        [JsonProperty (PropertyName = "result", Required = Required.Always)]
        public bool Result { get; set; }

        [JsonProperty (PropertyName = "detectionid", Required = Required.Always)]
        public Int64 DetectionID { get; set; }

        [JsonProperty (PropertyName = "voilist", Required = Required.Default)]
        public List<VOI> VOIList { get; set; }

        [JsonProperty (PropertyName = "verifiedby", Required = Required.Default)]
        public User VerifiedBy { get; set; }

		[JsonProperty (PropertyName = "error", Required = Required.Default)]
		public bool Error { get; set; }

        [JsonProperty(PropertyName = "ErrorMessage", Required = Required.Default)]
        public String ErrorMessage { get; set; }


        /// <summary>
        /// A new result has an empty VOIList, no verifying user, Error set to false and an empty
        /// ErrorMessage. A reply that sends only the two required keys therefore reads as no error
        /// and no matches, rather than as nulls.
        /// </summary>
        public PlateQueryResult()
        {
            VOIList = new List<VOI>();
            VerifiedBy = null;
			Error = false;
            ErrorMessage = "";
        }

    }


    
    [JsonObject(MemberSerialization.OptIn)]
    public class VOIDatabaseHit
    {

        [JsonProperty (PropertyName = "numberplate", Required = Required.Default)]
        public String NumberPlate { get; set; }

        [JsonProperty (PropertyName = "voidetails", Required = Required.Default)]
        public VOI VOIDetails { get; set; }

        [JsonProperty (PropertyName = "cameradetails", Required = Required.Default)]
        public Camera CameraDetails { get; set; }

        [JsonProperty (PropertyName = "siteguid", Required = Required.Default)]
        public String SiteGUID { get; set; }

        [JsonProperty (PropertyName = "sitename", Required = Required.Default)]
        public String SiteName { get; set; }

        [JsonProperty (PropertyName = "sitedescription", Required = Required.Default)]
        public String SiteDescription { get; set; }

        /// <summary>
        /// Detection time is the only required key in a hit; every other field may be absent.
        /// </summary>
        [JsonProperty (PropertyName = "detectiontime", Required = Required.Always)]
        public DateTime DetectionTime { get; set; }

        [JsonProperty (PropertyName = "latitude", Required = Required.Default)]
        public Single Latitude { get; set; }

        [JsonProperty (PropertyName = "longitdue", Required = Required.Default)]
        public Single Longitude { get; set; }

        /// <summary>
        /// Json.NET writes the byte array as a base64 string; the default, null, is written as
        /// null.
        /// </summary>
        [JsonProperty (PropertyName = "imagedata", Required = Required.Default)]
        public Byte[] ImageData { get; set; }

        /// <summary>
        /// RectangleF is a struct, so it is never null; it defaults to RectangleF.Empty, with
        /// position and size all zero.
        /// </summary>
        [JsonProperty (PropertyName = "numberplateboundingbox", Required = Required.Default)]
        public RectangleF NumberPlateBoundingBox { get; set; }


        /// <summary>
        /// All reference fields start null explicitly, so a hit without image, VOI, camera or site
        /// details carries nulls rather than empty objects.
        /// </summary>
        public VOIDatabaseHit()
        {
            ImageData = null;
            VOIDetails = null;
            CameraDetails = null;
            SiteGUID = null;
            SiteName = null;
            SiteDescription = null;
            NumberPlateBoundingBox = RectangleF.Empty;
        }


    }


    /// <summary>
    /// Inherits every PlateQuery property, including its required keys and constructor defaults,
    /// and adds data.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PositivePlateDetails : PlateQuery
    {

        /// <summary>
        /// AllowNull means the data key must be present in incoming JSON but may hold null.
        /// </summary>
        [JsonProperty(PropertyName = "data", Required = Required.AllowNull)]
        public String data { get; set; }


    }

    
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditSearchReportRequest
    {

        /// <summary>
        /// All three keys are required. The constructor sets only SiteGUIDs, so StartTime and
        /// EndTime stay at DateTime.MinValue until a caller sets them.
        /// </summary>
        [JsonProperty(PropertyName = "starttime", Required = Required.Always)]
        public DateTime StartTime { get; set; }

        [JsonProperty(PropertyName = "endtime", Required = Required.Always)]
        public DateTime EndTime { get; set; }

        [JsonProperty(PropertyName = "siteguids", Required = Required.Always)]
        public List<String> SiteGUIDs { get; set; }


        public AuditSearchReportRequest()
        {
            this.SiteGUIDs = new List<string>();                
        }

    }

    
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditSearchReportResponse
    {

        #region "Child Classes"


        /// <summary>
        /// One audited search. Time, username and search text are required; the names and
        /// organisation are optional.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class Record
        {

            [JsonProperty(PropertyName = "Time", Required = Required.Always)]
            public DateTime Time { get; set; }

            [JsonProperty(PropertyName = "Username", Required = Required.Always)]
            public string Username { get; set; }

            [JsonProperty(PropertyName = "FirstName", Required = Required.Default)]
            public string FirstName { get; set; }

            [JsonProperty(PropertyName = "Surname", Required = Required.Default)]
            public string Surname { get; set; }

            [JsonProperty(PropertyName = "Organisation", Required = Required.Default)]
            public string Organisation { get; set; }

            [JsonProperty(PropertyName = "SearchString", Required = Required.Always)]
            public string SearchString { get; set; }

        }

        #endregion


        [JsonProperty(PropertyName = "Records", Required = Required.Always)]
        public List<Record> Records { get; set; }


        /// <summary>
        /// An empty Records list lets a report with no searches serialize as an empty array, which
        /// satisfies the required Records key.
        /// </summary>
        public AuditSearchReportResponse()
        {
            this.Records = new List<Record>();
        }

    }


    
    [JsonObject(MemberSerialization.OptIn)]
    public class ReportRequest
    {

        #region "Public Enumerations"


        /// <summary>
        /// By default Json.NET writes this enum as its number, so 0 and 1 are the values exchanged.
        /// Renumbering the entries changes what peers that already use those numbers receive.
        /// </summary>
        public enum ReportTypeEnum
        {

            [Abbreviation("ReportRequest.Unknown")]
            [ShortName("Unknown")]
            [System.ComponentModel.Description("Unknown.")]
            Unknown = 0,

            [Abbreviation("ReportRequest.AuditSearch")]
            [ShortName("Search")]
            [System.ComponentModel.Description("Report on searches performed.")]
            AuditSearchReport = 1,

        };


        #endregion


        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public Guid GUID { get; set; }

        [JsonProperty(PropertyName = "ReportType", Required = Required.Always)]
        public ReportTypeEnum ReportType { get; set; }

        [JsonProperty(PropertyName = "AuditSearchReportParameters", Required = Required.Default)]
        public AuditSearchReportRequest AuditSearchReportParameters { get; set; }


        /// <summary>
        /// Each new request gets a fresh GUID; when a request is deserialized, the required GUID
        /// from JSON replaces it. ReportType starts as Unknown (0), the enum default, and
        /// AuditSearchReportParameters stays null until set.
        /// </summary>
        public ReportRequest()
        {
            this.GUID = System.Guid.NewGuid();
        }
    }

    
    [JsonObject(MemberSerialization.OptIn)]
    public class ReportResponse
    {

        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public Guid GUID { get; set; }

        [JsonProperty(PropertyName = "ReportType", Required = Required.Always)]
        public ReportRequest.ReportTypeEnum ReportType { get; set; }

        [JsonProperty(PropertyName = "AuditSearchReportResults", Required = Required.Default)]
        public AuditSearchReportResponse AuditSearchReportResults { get; set; }


        /// <summary>
        /// This parameterless constructor, which deserialization also uses, starts the response
        /// with an empty GUID and the Unknown type until JSON or the caller fills them.
        /// </summary>
        public ReportResponse()
        {
            this.GUID = Guid.Empty;
            this.ReportType = ReportRequest.ReportTypeEnum.Unknown;
        }

        /// <summary>
        /// Copies the request's GUID and report type so the response can be paired with its
        /// request. AuditSearchReportResults stays null for the caller to fill, and a null request
        /// throws NullReferenceException.
        /// </summary>
        public ReportResponse(ReportRequest request)
        {
            this.ReportType = request.ReportType;
            this.GUID = request.GUID;
        }

    }

}
