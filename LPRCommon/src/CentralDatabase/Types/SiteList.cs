/*
 * Wraps sites under the required JSON key "sites"; the constructor's empty list keeps a new
 * instance from serializing a null where the key is required.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// The SiteList object holds a list of sites. This is here to receive
    /// JSON objects.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SiteList
    {
        [JsonProperty(PropertyName = "sites", Required = Required.Always)]
        public List<Site> Sites { get; set; }

        public SiteList() : base()
        {
            Sites = new List<Site>();
        }
    }
}
