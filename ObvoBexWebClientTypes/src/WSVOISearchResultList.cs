/*
 * Wraps search results under the JSON key Records. The list starts empty, so a result with no
 * records still serializes as an empty array.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOISearchResultList
    {
        [JsonProperty(PropertyName = "Records", Required = Required.Always)]
        public List<WSVOISearchResult> Records { get; set; }

        public WSVOISearchResultList()
        {
            Records = new List<WSVOISearchResult>();

        }

    }
}
