/*
 * Holds two dashboard status records: a client with name, status and address, and a VOI database
 * with GUID, name and status, where every key is required.
 */
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DashboardClientStatus
    {
        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "status", Required = Required.Always)]
        public string Status { get; set; }
        [JsonProperty(PropertyName = "address", Required = Required.Always)]
        public string Address { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class DashboardVOIDatabaseStatus
    {
        [JsonProperty(PropertyName = "guid", Required = Required.Always)]
        public string GUID { get; set; }

        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "status", Required = Required.Always)]
        public string Status { get; set; }

        /// <summary>
        /// Copies the name and status from another record only when the GUID strings are equal; the
        /// GUID itself is never changed, and a mismatch leaves this record as it was.
        /// </summary>
        public void Update(DashboardVOIDatabaseStatus db)
        {
            if(GUID == db.GUID)
            {
                Name = db.Name;
                Status = db.Status;
            }
        }
    }

}
