/*
 * Wraps a raw SQL query string for sending as JSON, and the reply with its status and rows of
 * results; both keys are required.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class ObvoBexSQLQuery
    {
        [JsonProperty(PropertyName = "Query", Required = Required.Always)]
        public string Query { get; set; }
    }
    
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class ObvoBexSQLResponse
    {
        [JsonProperty(PropertyName = "Status", Required = Required.Always)]
        public string Status { get; set; }
        
        /// <summary>
        /// Each inner list is one row, with every column value held as a string.
        /// </summary>
        [JsonProperty(PropertyName = "Records", Required = Required.Always)]
        public List<List<string>> Records { get; set; }
    }
}
