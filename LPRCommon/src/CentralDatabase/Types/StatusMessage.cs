/*
 * Carries a status word with an optional message and description; the static strings give the
 * three status values defined here.
 */
using LPRCommon.CentralDatabase.Database;
using LPRCommon.Utility.ErrorHandler;
using Newtonsoft.Json;
using System;


namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// Stuff that should go to LPR Dashboard
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StatusMessage
    {
        public static String STATUS_OK = "ok";
        public static String STATUS_WARNING = "warning";
        public static String STATUS_ERROR = "error";

        /// <summary>
        /// The setters are internal, so code outside this assembly cannot assign these values
        /// directly and gets them through deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "status", Required = Required.Always)]
        public String Status { get; internal set; }

        [JsonProperty(PropertyName = "message", Required = Required.Default)]
        public String Message { get; internal set; }

        [JsonProperty(PropertyName = "description", Required = Required.Default)]
        public String Description { get; internal set; }

    }
}
