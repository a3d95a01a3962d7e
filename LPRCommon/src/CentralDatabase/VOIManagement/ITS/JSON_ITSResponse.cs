/*
 * Top-level shape of a service reply, which QueryVOI queues. Both members are optional, so either
 * may stay null.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.VOIManagement.ITS
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JSON_ITSResponse
    {
        [JsonProperty(PropertyName = "imagerequest", Required = Required.Default)]
        public JSON_ITSImageRequest ImageRequest { get; set; }

        [JsonProperty(PropertyName = "SendMessageResponse", Required = Required.Default)]
        public JSON_ITSSendMessageResponse SendMessageResponse { get; set; }
    }
}
