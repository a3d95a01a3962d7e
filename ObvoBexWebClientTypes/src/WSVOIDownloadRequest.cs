/*
 * Identifies a VOI list for download by DatabaseGUID and VOIDBID. Both keys must appear in JSON,
 * and a null DatabaseGUID, as left by the constructor, makes serialization throw.
 */
using Newtonsoft.Json;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOIDownloadRequest
    {
        [JsonProperty(PropertyName = "DatabaseGUID", Required = Required.Always)]
        public string DatabaseGUID { get; set; }

        [JsonProperty(PropertyName = "VOIDBID", Required = Required.Always)]
        public long VOIDBID { get; set; }


        public WSVOIDownloadRequest()
        {
        }

    }
}
