/*
 * Holds one page of VOI detection verification results as a list of
 * WSVOIDetectionVerificationClass entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    /// <summary>
    /// Defines a single page of results for a VOIDetectionVerification query.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVOIDetectionVerificationListClass
    {
        /// <summary>
        /// Defines the array of VOIDetectionVerifications that are within this page.
        /// </summary>
        [JsonProperty(PropertyName = "VOIVerifications", Required = Required.Default)]
        public List<WSVOIDetectionVerificationClass> VOIVerifications;

        public WSVOIDetectionVerificationListClass()
        {
            // Starts empty, so a page whose VOIVerifications member is absent reads as an empty
            // list, though an explicit JSON null still sets it to null.
            VOIVerifications = new List<WSVOIDetectionVerificationClass>();
        }
    }
}
