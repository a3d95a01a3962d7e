/*
 * Holds every searchable site and answers whether the whole selection is ticked.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SearchableSites
    {
        [JsonProperty(PropertyName = "sites", Required = Required.Always)]
        public List<SearchableSiteDetails> Sites { get; set; }

        public SearchableSites()
        {
            Sites = new List<SearchableSiteDetails>();
        }

        /// <summary>
        /// Returns true only when every site reports true. Once one site is false or mixed, the
        /// remaining sites are not examined. An empty list returns true.
        /// </summary>
        public bool AllCamerasSelected()
        {
            bool bAll = true;

            foreach (var site in Sites)
            {
                if (bAll == true)
                {
                    //Can be true or null                    
                    bAll = (site.Selected == true);
                }
            }
            return bAll;
        }
    }
}
