/*
 * Names one site and the IDs of its cameras to include in a search; both fields must be present in
 * the JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VehicleSearchSite
    {
        [JsonProperty(PropertyName = "guid", Required = Required.Always)]
        public string GUID { get; set; }

        [JsonProperty(PropertyName = "cameraids", Required = Required.Always)]
        public List<int> CameraIDs { get; set; }

        public VehicleSearchSite()
        {
            // Starts from Guid.Empty's text so the required guid is never null when serialised.
            Guid g = Guid.Empty;

            GUID = g.ToString();
            CameraIDs = new List<int>();
        }
    }
}
