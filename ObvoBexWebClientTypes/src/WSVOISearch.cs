/*
 * Describes a plate lookup: the plate, which record states to include, whether to return notes and
 * images, and optionally which VOI list by GUID or ID.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOISearch
    {
        [JsonProperty(PropertyName = "NumberPlate", Required = Required.Default)]
        public string NumberPlate {get;set;}

        [JsonProperty(PropertyName = "IncludeNotes", Required = Required.Default)]
        public bool IncludeNotes { get; set; }

        [JsonProperty(PropertyName = "IncludeImages", Required = Required.Default)]
        public bool IncludeImages { get; set; }

        [JsonProperty(PropertyName = "IncludeExpired", Required = Required.Default)]
        public bool IncludeExpired { get; set; }

        [JsonProperty(PropertyName = "IncludeSuspended", Required = Required.Default)]
        public bool IncludeSuspended { get; set; }

        [JsonProperty(PropertyName = "IncludeEmergency", Required = Required.Default)]
        public bool IncludeEmergency { get; set; }

        [JsonProperty(PropertyName = "IncludeVerified", Required = Required.Default)]
        public bool IncludeVerified { get; set; }

        [JsonProperty(PropertyName = "IncludePending", Required = Required.Default)]
        public bool IncludePending { get; set; }

        [JsonProperty(PropertyName = "DatabaseGUID", Required = Required.Default)]
        public string DatabaseGUID { get; set; }

        [JsonProperty(PropertyName = "VOIDBID", Required = Required.Default)]
        public long VOIDBID { get; set; }

        /// <summary>
        /// By default, verified and pending records are included, while expired, suspended and
        /// emergency records, notes and images are not. Every property is optional in JSON. For
        /// example, a payload with only NumberPlate and IncludeExpired true ends with
        /// IncludeExpired, IncludeVerified and IncludePending true and the rest false.
        /// </summary>
        public WSVOISearch ()
        {
            IncludeImages = false;
            IncludeNotes = false;
            IncludeExpired = false;
            IncludeSuspended = false;
            IncludeVerified = true;
            IncludeEmergency = false;
            IncludePending = true;
            NumberPlate = null;
            DatabaseGUID = null;
            VOIDBID = 0;
        }
    }
}
