/*
 * Holds one required timestamp, written under the capitalized key "Time" because only attributed
 * members are serialized.
 */
using Newtonsoft.Json;
using System;

namespace LPRCommon.CentralDatabase.VOIManagement.ITS
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JSONHeartBeat
    {
        [JsonProperty(PropertyName = "Time", Required = Required.Always)]
        public DateTime Time { get; set; }

        public JSONHeartBeat()
        {

        }
    }
}
