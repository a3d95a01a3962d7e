/*
 * Settings types for the individual notification channels. Each derives from NotificationConfig
 * and sets a fixed NotificationType label in its constructor. The public fields are what gets
 * serialized, and every type also registers NotificationConfig with XmlSerializer through
 * XmlInclude. The constructors give every string field a value, so a new instance serializes
 * without nulls.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace LPRCommon.Config
{
    [Serializable]
    [XmlInclude(typeof(NotificationConfig))]
    public class MilestoneEventNotificationConfig : NotificationConfig
    {
        /// <summary>
        /// Adds no fields of its own; only the type label differs from the base.
        /// </summary>
        public MilestoneEventNotificationConfig() : base()
        {
            NotificationType = "Milestone Event";
        }
    }

    //API Docs found here
    //https://lms.gatekeeper.org.za:50001/viewapi/
    //Need an API key set on the GateKeeper API to register
    [Serializable]
    [XmlInclude(typeof(NotificationConfig))]
    public class GateKeeperNotificationConfig : NotificationConfig
    {
        public string Server;
        public string Path;
        public string SourceID;
        public int Port;
        public string Message;
        public bool SendPlateImage;
        public bool SendFrameImage;

        /// <summary>
        /// Defaults point at the live service on port 50002. SourceID and Message start empty, and
        /// both image options are off.
        /// </summary>
        public GateKeeperNotificationConfig()
        {
            NotificationType = "GateKeeper";
            //Live Settings
            Server = "www.gatekeeper.org.za";
            Port = 50002;
            Path = "api/renteTraLPR";
            SourceID=""; 
            SendPlateImage = false;
            SendFrameImage = false;
            Message = "";
        }
    }

    //See https://core.telegram.org/bots#3-how-do-i-create-a-bot for instructions 
    //on creating a telegram bot.
    [Serializable]
    [XmlInclude(typeof(NotificationConfig))]
    public class TelegramNotificationConfig : NotificationConfig
    {
        public string BotAPIKey;
        public string ChatID;
        public string GroupChannelName;
        public string UserName;
        public string Message;
        public bool SendPlateImage;
        public bool SendFrameImage;

        public TelegramNotificationConfig():base()
        {
            NotificationType = "Telegram";
            Message = "";
            ChatID = "";
            GroupChannelName = "";
            UserName = "";
            // Here the plate image is sent by default while the frame image is not, whereas the
            // GateKeeper defaults turn both off.
            SendPlateImage = true;
            SendFrameImage = false;
            BotAPIKey = "";
        }

    }


    // Enabled notifications on topics on your PHPBB forum.
    // Login Auth require the forum username and password
    [Serializable]
    [XmlInclude(typeof(NotificationConfig))]
    public class PhpBBNotificationConfig : NotificationConfig
    {        
        public Guid ForumGUID;
        public String ForumID;
        public String ForumName;
        public String Password;
        public String UserName;
        public String Subject;
        public Guid MessageTemplateGUID;

        public PhpBBNotificationConfig() : base()
        {
            NotificationType = "Forum Post";
            // Both GUID fields start as Guid.Empty, and the strings start empty except Password.
            MessageTemplateGUID = System.Guid.Empty;
            ForumID = "";
            ForumName = "";
            Password = "@";
            UserName = "";
            ForumGUID = System.Guid.Empty;
            Subject = "";
        }

    }

   
}
