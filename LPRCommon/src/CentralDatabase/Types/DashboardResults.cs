/*
 * Bundles a whole dashboard reply for JSON transfer: free-form name/value statistics plus site and
 * VOI database snapshots. Update merges a newer reply into this one. Statistics are replaced
 * wholesale, while sites and databases are matched by GUID and either refreshed in place or
 * appended.
 */
using LPRCommon.CentralDatabase.Database;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class DashboardResults
    {
        /// <summary>
        /// A list of pairs keeps insertion order and allows repeated names; GetStat returns the
        /// first match.
        /// </summary>
        [JsonProperty("stats", Required = Required.Default)]
        public List<KeyValuePair<string, string>> Stats { get; set; }
        [JsonProperty("voidatabases", Required = Required.Default)]
        public List<DashboardVOIDatabaseStatus> VOIDatabases { get; set; }
        [JsonProperty("sites", Required = Required.Default)]
        public List<DashboardSiteStatus> Sites { get; set; }

        #region Construction

        public DashboardResults()
        {
            VOIDatabases = new List<DashboardVOIDatabaseStatus>();
            Sites = new List<DashboardSiteStatus>();
            Stats = new List<KeyValuePair<string, string>>();
        }
        #endregion

        #region Methods

        public void AddStat(string name, string value)
        {
            // Recreates the list when Stats is null, as it is after deserializing an explicit null
            // or after Update copies one in.
            if (Stats == null)
                Stats = new List<KeyValuePair<string, string>>();
            Stats.Add(new KeyValuePair<string, string>(name, value));
        }

        public string GetStat(string name)
        {
            if (Stats != null)
            {
                foreach(KeyValuePair<string, string> k in Stats)
                {
                    if (k.Key == name)
                        return k.Value;
                }
            }
            // An unknown name and a null list both yield an empty string, so callers cannot tell
            // them apart.
            return "";
        }

        public void Update(DashboardResults result)
        {
            // The incoming list object is taken over, not copied.
            Stats = result.Stats;

            // Entries absent from the incoming reply stay in place, so sites and databases are
            // only ever added or refreshed here.
            foreach (DashboardSiteStatus dss in result.Sites)
            {
                int index = Sites.FindIndex(s => s.GUID == dss.GUID);
                if (index >= 0)
                {
                    Sites[index].Update(dss);
                }
                else
                {
                    Sites.Add(dss);
                }
            }
            foreach (DashboardVOIDatabaseStatus voidb in result.VOIDatabases)
            {
                int index = VOIDatabases.FindIndex(db => db.GUID == voidb.GUID);
                if (index >= 0)
                {
                    VOIDatabases[index].Update(voidb);
                }
                else
                {
                    VOIDatabases.Add(voidb);
                }
            }
        }
        #endregion
    }
}
