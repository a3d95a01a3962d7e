/*
 * Maps the nested send-message acknowledgement that a reply may carry. The metadata part holds a
 * request identifier, and the result part holds message identifiers and digests. Every property is
 * Required.Default, so an absent key leaves its property null instead of failing deserialization.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.VOIManagement.ITS
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JSON_ITSSendMessageResponseMetaData
    {
        [JsonProperty(PropertyName = "RequestId", Required = Required.Default)]
        public string RequestId { get; set; }
    }

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JSON_ITSSendMessageResult
    {
        /// <summary>
        /// The digests and the sequence number stay plain strings exactly as received; nothing here
        /// parses or checks them.
        /// </summary>
        [JsonProperty(PropertyName = "MD5OfMessageAttributes", Required = Required.Default)]
        public string MD5OfMessageAttributes { get; set; }

        [JsonProperty(PropertyName = "MD5OfMessageBody", Required = Required.Default)]
        public string MD5OfMessageBody { get; set; }

        [JsonProperty(PropertyName = "MessageId", Required = Required.Default)]
        public string MessageId { get; set; }

        [JsonProperty(PropertyName = "SequenceNumber", Required = Required.Default)]
        public string SequenceNumber { get; set; }
    }

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JSON_ITSSendMessageResponse
    {
        [JsonProperty(PropertyName = "ResponseMetadata", Required = Required.Default)]
        public JSON_ITSSendMessageResponseMetaData ResponseMetadata { get; set; }

        [JsonProperty(PropertyName = "SendMessageResult", Required = Required.Default)]
        public JSON_ITSSendMessageResult SendMessageResult { get; set; }
    }
}
