/*
 * What a Telegram task sends: an HTML text message, or a JPEG image with the message as caption,
 * to a chat through a bot. ServerName is written onto images as a watermark.
 */
using System;

namespace LPRCommon.Scheduler.Tasks.TelegramTask
{
    [Serializable]
    public class TelegramTaskConfigClass : TaskConfigClass
    {
        public enum MessageTypeEnum { text, image }

        public MessageTypeEnum MessageType;
        public string BotAPIKey;
        public string ChatID;
        public string GroupChannelName;
        public string ServerName;
        public string Message;
        public byte[] ImageJPG;

        public TelegramTaskConfigClass() : base()
        {
            MessageType = MessageTypeEnum.text;
            BotAPIKey = "";
            ChatID = "";
            GroupChannelName = "";
            ServerName = "";
            Message = "";
            ImageJPG = null;
        }
    }
}
