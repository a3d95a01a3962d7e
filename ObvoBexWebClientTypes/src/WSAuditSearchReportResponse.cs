/*
 * Holds the result of an audit search report as a list of Record entries, each naming who
 * searched, when, from which organisation and with what criteria. Time, Username and SearchString
 * must be present and non-null on every record, otherwise deserializing the whole response throws;
 * the name and organisation fields may be missing. Records itself is required, so the array has to
 * be sent even when it holds no entries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    /// <summary>
    /// Defines an object that is returned as a response to an audit search request.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSAuditSearchReportResponse
    {
        /// <summary>
        /// Defines a single record of an audit search
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class Record
        {
            /// <summary>
            /// Defines the time that the search record occured.
            /// </summary>
            [JsonProperty(PropertyName = "Time", Required = Required.Always)]
            public DateTime Time { get; set; }

            /// <summary>
            /// Defines the username of the user that conducted the search.
            /// </summary>
            [JsonProperty(PropertyName = "Username", Required = Required.Always)]
            public String Username { get; set; }

            /// <summary>
            /// Defines the first name of the user that conducted the search.
            /// </summary>
            [JsonProperty(PropertyName = "FirstName", Required = Required.Default)]
            public String FirstName { get; set; }

            /// <summary>
            /// Defines the surname of the user that conducted the search.
            /// </summary>
            [JsonProperty(PropertyName = "Surname", Required = Required.Default)]
            public String Surname { get; set; }

            /// <summary>
            /// Defines the organisation of the user that conducted the search. This is the home site.
            /// </summary>
            [JsonProperty(PropertyName = "Organisation", Required = Required.Default)]
            public String Organisation { get; set; }

            /// <summary>
            /// Defines the search criteria that was used.
            /// </summary>
            [JsonProperty(PropertyName = "SearchString", Required = Required.Always)]
            public String SearchString { get; set; }

            /// <summary>
            /// Default constructor that creates the record.
            /// </summary>
            public Record()
            {
                // Replaces DateTime.MinValue with the shared unset marker; because Time is
                // Required.Always, a deserialized record always overwrites it with the value sent.
                Time = WSDefaults.UNSET_DATETIME;
            }
        }

        /// <summary>
        /// Defines the array of records returned.
        /// </summary>
        [JsonProperty(PropertyName = "Records", Required = Required.Always)]
        public List<Record> Records { get; set; }

        /// <summary>
        /// Default constructor that creates the list of Records.
        /// </summary>
        public WSAuditSearchReportResponse()
        {
            // Starts empty so code building a response can add records straight away; on
            // deserialization Newtonsoft adds into this existing list rather than replacing it.
            Records = new List<Record>();
        }
    }
}
