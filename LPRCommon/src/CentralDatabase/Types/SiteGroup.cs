/*
 * A tree of sites: each SiteGroup has a GUID string, the sites it contains as strings, and nested
 * subgroups. Both lists start empty and the GUID starts null.
 */
using System;
using System.Collections.Generic;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    
    
    [JsonObject(MemberSerialization.OptIn)]
    public class SiteGroup : WSDBObject
    {

        [JsonProperty (PropertyName = "guid", Required = Required.Default)]
        public String GUID { get; set; }
        
        [JsonProperty (PropertyName = "sites", Required = Required.Default)]
        public List<string> Sites { get; set; }

        /// <summary>
        /// Subgroups nest recursively. A group that contains itself would make Json.NET stop with a
        /// reference loop error under its default settings.
        /// </summary>
        [JsonProperty (PropertyName = "subgroups", Required = Required.Default)]
        public List<SiteGroup> SubGroups { get; set; }


        public SiteGroup()
        {
            Sites = new List<string>();
            SubGroups = new List<SiteGroup>();
        }


    }

}
