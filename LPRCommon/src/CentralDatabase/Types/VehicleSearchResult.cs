/*
 * Carries one site's vehicle detections for a search, tagged with the search parameters GUID and
 * the site GUID.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class VehicleSearchResult
    {
        [JsonProperty("records", Required = Required.Always)]
        public List<VehicleDetection> Records { get; set; }
        /// <summary>
        /// Both GUIDs are required and the constructor leaves them null, so they must be set before
        /// the object is serialized.
        /// </summary>
        [JsonProperty("searchparametersguid", Required = Required.Always)]
        public string SearchParametersGUID { get; set; }
        [JsonProperty("siteguid", Required = Required.Always)]
        public string SiteGUID { get; set; }


        #region Construction
        public VehicleSearchResult()
        {
            Records = new List<VehicleDetection>();
        }

        #endregion

    }
}
