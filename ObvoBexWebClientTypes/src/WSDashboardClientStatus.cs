/*
 * Carries a client's name, status and address as strings; all three are Required.Always, so a
 * reply that omits any of them, or sends null, is rejected.
 */
using Newtonsoft.Json;
using System;

namespace ObvoBex.WebClient.Types
{ 
    [JsonObject(MemberSerialization.OptIn)]
    public class WSDashboardClientStatus
    {
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public String Name { get; set; }
        [JsonProperty(PropertyName = "Status", Required = Required.Always)]
        public String Status { get; set; }
        [JsonProperty(PropertyName = "Address", Required = Required.Always)]
        public String Address { get; set; }
    }
}
