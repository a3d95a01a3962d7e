/*
 * Carries one attachment of a VOI record: content bytes, storage GUID, MIME type, filename,
 * comment, MD5 text, creator, dates and the owning VOIDatabaseID.
 */
using Newtonsoft.Json;
using System;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVOIAttachment : WSDBObject
    {

        /// <summary>
        /// CreationDate is set to the local time of construction. JSON that supplies CreationDate
        /// overwrites it, while JSON without it keeps the time the object was built during reading.
        /// </summary>
        [JsonProperty(PropertyName = "CreationDate", Required = Required.Default)]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The constructor does not set UpdateDate, so it stays DateTime.MinValue until assigned.
        /// </summary>
        [JsonProperty(PropertyName = "UpdateDate", Required = Required.Default)]
        public DateTime UpdateDate { get; set; }

        [JsonProperty(PropertyName = "CreatorID", Required = Required.Default)]
        public long CreatorID { get; set; }

        [JsonProperty(PropertyName = "CreatorName", Required = Required.Default)]
        public string CreatorName { get; set; }

        [JsonProperty(PropertyName = "MimeType", Required = Required.Default)]
        public string MimeType { get; set; }

        [JsonProperty(PropertyName = "Comment", Required = Required.Default)]
        public string Comment { get; set; }

        /// <summary>
        /// Newtonsoft writes a byte array as a base64 string and reads it back from one.
        /// </summary>
        [JsonProperty(PropertyName = "Content", Required = Required.Default)]
        public byte[] Content { get; set; }

       

        [JsonProperty(PropertyName = "MD5Content", Required = Required.Default)]
        public string MD5Content { get; set; }


        [JsonProperty(PropertyName = "Filename", Required = Required.Default)]
        public string Filename { get; set; }

        [JsonProperty(PropertyName = "StorageGUID", Required = Required.Default)]
        public string StorageGUID { get; set; }


        [JsonProperty(PropertyName = "VOIDatabaseID", Required = Required.Default)]
        public long VOIDatabaseID { get; set; }

        public WSVOIAttachment ()
        {
            CreationDate = DateTime.Now;
        }

    }
}
