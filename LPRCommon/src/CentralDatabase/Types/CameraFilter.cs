/*
 * Payload of the getcameralist command: the GUID of the site whose cameras are asked for, and
 * whether cameras marked deleted are included.
 */
using System;

using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraFilter
    {
        [JsonProperty(PropertyName = "siteguid", Required = Required.Default)]
        public String SiteGUID { get; set; }

        [JsonProperty(PropertyName = "includedeleted", Required = Required.Default)]
        public Boolean IncludeDeleted { get; set; }
    }
}
