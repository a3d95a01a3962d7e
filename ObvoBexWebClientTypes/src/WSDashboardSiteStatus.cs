/*
 * Reports one site's dashboard state: its identity, address, connection flag and times, camera
 * statuses, and a status object plus a status string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSDashboardSiteStatus
    {
        /// <summary>
        /// GUID, Name and Address start null but are Required.Always, so each must be set before
        /// serializing and present in any JSON that is read. Connected must also appear in JSON.
        /// </summary>
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public string GUID { get; set; }

        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Connected", Required = Required.Always)]
        public bool Connected { get; set; }

        [JsonProperty(PropertyName = "Address", Required = Required.Always)]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "CameraStatus", Required = Required.Default)]
        public List<WSDashboardCameraStatus> CameraStatus { get; set; }

        [JsonProperty(PropertyName = "LastDisconnectionTime", Required = Required.Default)]
        public DateTime LastDisconnectionTime { get; set; }

        [JsonProperty(PropertyName = "ConnectTime", Required = Required.Default)]
        public DateTime ConnectTime { get; set; }

        [JsonProperty(PropertyName = "SiteStatus", Required = Required.Default)]
        public WSSiteStatus SiteStatus { get; set; }

        [JsonProperty(PropertyName = "Status", Required = Required.Default)]
        public string Status { get; set; }

        /// <summary>
        /// Both times start at WSDefaults.UNSET_DATETIME rather than DateTime.MinValue, and JSON
        /// that omits either time leaves that value in place.
        /// </summary>
        public WSDashboardSiteStatus ()
        {
            CameraStatus = new List<WSDashboardCameraStatus>();
            LastDisconnectionTime = WSDefaults.UNSET_DATETIME;
            ConnectTime =  WSDefaults.UNSET_DATETIME;
        }


    }
}
