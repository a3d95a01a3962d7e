/*
 * Gathers dashboard data: name/value statistics, per-list status and per-site status. Each list
 * starts empty, so an instance serializes even with no data.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSDashboardResults
    {

        /// <summary>
        /// A list of pairs rather than a dictionary keeps insertion order and allows repeated
        /// names. Newtonsoft writes each pair as an object with Key and Value.
        /// </summary>
        [JsonProperty(PropertyName = "Stats", Required = Required.Default)]
        public List<KeyValuePair<string, string>> Stats { get; set; }

        [JsonProperty(PropertyName = "VOIDatabases", Required = Required.Default)]
        public List<WSDashboardVOIDatabaseStatus> VOIDatabases { get; set; }

        [JsonProperty(PropertyName = "Sites", Required = Required.Default)]
        public List<WSDashboardSiteStatus> Sites { get; set; }

        public WSDashboardResults ()
        {
            Stats = new List<KeyValuePair<string, string>>();
            VOIDatabases = new List<WSDashboardVOIDatabaseStatus>();
            Sites = new List<WSDashboardSiteStatus>();
         }

    }
}
