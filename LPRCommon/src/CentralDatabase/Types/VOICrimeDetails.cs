/*
 * Optional crime record attached to a watched vehicle: offence and its date, case number, station,
 * IO contact, details and email, short and confidential descriptions, alert message and reporter.
 * Every field may be absent when read.
 */
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using System;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VOICrimeDetails
    {
        [JsonProperty(PropertyName = "Offence", Required = Required.Default)]
        public string Offence { get; set; }

        /// <summary>
        /// DateTime cannot be null, so a record without this field holds DateTime.MinValue; check
        /// for that value before showing or comparing dates.
        /// </summary>
        [JsonProperty(PropertyName = "DateOfOffence", Required = Required.Default)]
        public DateTime DateOfOffence { get; set; }

        [JsonProperty(PropertyName = "CaseNo", Required = Required.Default)]
        public string CaseNo { get; set; }

        [JsonProperty(PropertyName = "Station", Required = Required.Default)]
        public string Station { get; set; }

        [JsonProperty(PropertyName = "IOContact", Required = Required.Default)]
        public string IOContact { get; set; }

        [JsonProperty(PropertyName = "IODetails", Required = Required.Default)]
        public string IODetails { get; set; }

        [JsonProperty(PropertyName = "IOEmail", Required = Required.Default)]
        public string IOEmail { get; set; }

        [JsonProperty(PropertyName = "ShortDescription", Required = Required.Default)]
        public string ShortDescription { get; set; }

        [JsonProperty(PropertyName = "ConfidentialDescription", Required = Required.Default)]
        public string ConfidentialDescription { get; set; }

        [JsonProperty(PropertyName = "AlertMessage", Required = Required.Default)]
        public string AlertMessage { get; set; }

        [JsonProperty(PropertyName = "ReportedBy", Required = Required.Default)]
        public string ReportedBy { get; set; }

        /// <summary>
        /// Leaves every string null, so callers must handle null for fields the server did not
        /// send.
        /// </summary>
        public VOICrimeDetails()
        {

        }
    }
}
