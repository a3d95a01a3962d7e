using System;

namespace LPRCommon.Config
{
    [Serializable]
    public class HikVisionConfig
    {
        public string ServerName;
        public int Port;
        public string Username;
        public string Password;
        public int ChannelID;
        public string ChannelName;

        public HikVisionConfig()
        {
            ChannelID = -1;

            Port = 8000;
            ChannelName = "<none>";

        }
    }
}
