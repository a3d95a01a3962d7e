/*
 * Models the vehicle search exchange. WSSearchableSites lists each site with the cameras that can
 * be searched. WSVehicleSearchParameters names a plate, a time window, paging values and the
 * chosen sites and camera IDs. WSVehicleSearchSubmitted holds string pairs per site, and
 * WSVehicleSearchResult returns the detections for one site. Submissions and results carry a
 * SearchParametersGUID string, through which they can be paired with a parameters object's GUID.
 * Most members are Required.Always, and the constructors give lists empty instances so they
 * serialize as empty arrays rather than null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSSearchableSites
    {
        [JsonProperty(PropertyName = "Sites", Required = Required.Always)]
        public List<WSSearchableSiteDetails> Sites { get; set; }
        public WSSearchableSites()
        {
            Sites = new List<WSSearchableSiteDetails>();
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSSearchableSiteDetails
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class Camera
        {
            [JsonProperty(PropertyName = "Name", Required = Required.Always)]
            public string Name { get; set; }
            [JsonProperty(PropertyName = "ID", Required = Required.Always)]
            public int ID { get; set; }
            /// <summary>
            /// Camera has no parameterless constructor, so Json.NET builds it through this one,
            /// matching the id and name parameters to the ID and Name members by name, ignoring
            /// case.
            /// </summary>
            public Camera(int id, string name)
            {
                this.Name = name;
                this.ID = id;
            }
        }
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public string GUID { get; set; }
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "Cameras", Required = Required.Always)]
        public List<Camera> Cameras { get; set; }
        public WSSearchableSiteDetails()
        {
            // GUID and Name start non-null, so an unfilled object can still be serialized;
            // Required.Always rejects null when writing as well as when reading.
            GUID = Guid.Empty.ToString();
            Name = "";
            Cameras = new List<Camera>();
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVehicleSearchSite
    {
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public string GUID { get; set; }
        [JsonProperty(PropertyName = "CameraIDs", Required = Required.Always)]
        public List<int> CameraIDs { get; set; }
        public WSVehicleSearchSite()
        {
            GUID = Guid.Empty.ToString();
            CameraIDs = new List<int>();
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVehicleSearchParameters
    {
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public string GUID { get; set; }
        [JsonProperty(PropertyName = "NumberPlate", Required = Required.Always)]
        public string NumberPlate { get; set; }
        [JsonProperty(PropertyName = "Reason", Required = Required.Default)]
        public string Reason { get; set; }
        [JsonProperty(PropertyName = "StartTime", Required = Required.Always)]
        public DateTime StartTime { get; set; }
        [JsonProperty(PropertyName = "EndTime", Required = Required.Always)]
        public DateTime EndTime { get; set; }
        [JsonProperty(PropertyName = "Offset", Required = Required.Always)]
        public int Offset { get; set; }
        [JsonProperty(PropertyName = "ExactSearch", Required = Required.Always)]
        public bool ExactSearch { get; set; }
        [JsonProperty(PropertyName = "MaximumResults", Required = Required.Always)]
        public int MaximumResults { get; set; }
        [JsonProperty(PropertyName = "SearchSites", Required = Required.Default)]
        public List<WSVehicleSearchSite> SearchSites { get; set; }

        public WSVehicleSearchParameters()
        {
            // Each parameter set gets its own new GUID, so an untouched object has Offset 0,
            // ExactSearch false and MaximumResults 1000.
            GUID = Guid.NewGuid().ToString();
            MaximumResults = 1000;
            SearchSites = new List<WSVehicleSearchSite>();
            Reason = "<Unknown>";

            // StartTime and EndTime are non-nullable DateTime values, so they are always written;
            // if the caller never sets them, the request sends WSDefaults.UNSET_DATETIME.
            StartTime = WSDefaults.UNSET_DATETIME;
            EndTime = WSDefaults.UNSET_DATETIME;
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVehicleSearchSubmitted
    {
        [JsonProperty(PropertyName = "SearchParametersGUID", Required = Required.Always)]
        public string SearchParametersGUID { get; set; }
        /// <summary>
        /// Json.NET writes each pair as an object with Key and Value members.
        /// </summary>
        [JsonProperty(PropertyName = "Sites", Required = Required.Always)]
        public List<KeyValuePair<string, string>> Sites { get; set; }

        public WSVehicleSearchSubmitted()
        {
            Sites = new List<KeyValuePair<string, string>>();
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVehicleSearchResult
    {
        [JsonProperty(PropertyName = "Records", Required = Required.Always)]
        public List<WSVehicleDetection> Records { get; set; }
        [JsonProperty(PropertyName = "SearchParametersGUID", Required = Required.Always)]
        public string SearchParametersGUID { get; set; }
        [JsonProperty(PropertyName = "SiteGUID", Required = Required.Always)]
        public string SiteGUID { get; set; }
        public WSVehicleSearchResult()
        {
            Records = new List<WSVehicleDetection>();
        }
    }
}
