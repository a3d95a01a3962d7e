/*
 * Stores the attachments sent with an "add voi attachment" request and links them to a VOI record.
 * The attachments travel in the packet's "Attachments" parameter as a JSON list of WSVOIAttachment;
 * each one is stored in the object store under the VOI database's ID as subtype, its ID is added to
 * the record's AttachmentIDs, and the stored list (without content) is kept in NewAttachmentInfo.
 * NewAttachmentInfo stays null when the request carries no attachment, so nothing is saved then.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Types;
using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.VOIManagement
{
    /// <summary>
    /// Kept as JSON in VOI.AdditionalData of a record that only points at another one: the ID of
    /// the record that holds the attachments.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UniqueIDClass
    {
        [JsonProperty(PropertyName = "AttachmentLinkID", Required = Required.Default)]
        public long AttachmentLinkID { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class VOIAttachmentInfo
    {
        [JsonProperty(PropertyName = "AttachmentList", Required = Required.Default)]
        public List<WSVOIAttachment> AttachmentList { get; set; }

        public VOIAttachmentInfo()
        {
            AttachmentList = new List<WSVOIAttachment>();
        }
    }

    public class VOIAttachments
    {
        public VOIAttachmentInfo NewAttachmentInfo { get; protected set; }

        /// <summary>
        /// voi is the stored record that gets the attachment IDs; update is the record as sent by
        /// the client, whose SubType names the VOI database.
        /// </summary>
        public VOIAttachments(VOIDatabaseClass database, VOI voi, SessionDetails session, WSPacket packet, VOI update)
        {
            string json = packet.GetParameter("Attachments");
            if (json == null || json.Length == 0)
            {
                return;
            }
            List<WSVOIAttachment> attachments = JsonConvert.DeserializeObject<List<WSVOIAttachment>>(json);
            if (attachments == null || attachments.Count == 0)
            {
                return;
            }

            VOIAttachmentInfo info = new VOIAttachmentInfo();
            foreach (WSVOIAttachment attachment in attachments)
            {
                attachment.DatabaseID = 0;
                attachment.SubType = update.SubType;
                attachment.VOIDatabaseID = database.DatabaseID;
                attachment.CreatorID = session.UserID;
                attachment.CreatorName = session.Username;
                attachment.UpdateDate = DateTime.Now;
                attachment.MD5Content = GetMD5(attachment.Content);
                if (attachment.StorageGUID == null || attachment.StorageGUID.Length == 0)
                {
                    attachment.StorageGUID = Guid.NewGuid().ToString();
                }
                WSVOIAttachment stored = database.CDBServer.Database.StoreObject(session, attachment);
                if (stored == null || stored.DatabaseID == 0)
                {
                    return;
                }
                voi.AttachmentIDs.Add(stored.DatabaseID);

                WSVOIAttachment listed = JsonConvert.DeserializeObject<WSVOIAttachment>(JsonConvert.SerializeObject(stored));
                listed.Content = null;
                info.AttachmentList.Add(listed);
            }
            NewAttachmentInfo = info;
        }

        protected static string GetMD5(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(data))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
