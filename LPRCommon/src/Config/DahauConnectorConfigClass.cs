/*
 * Serializable connection settings for one channel on a video device: host, port, credentials, and
 * the channel number and name. Everything starts null or -1 except the port, which defaults to
 * 37777.
 */
using System;

namespace LPRCommon.Config
{
    [Serializable]
    public class DahauConnectorConfigClass
    {
        public string ServerName;
        public UInt16 Port;
        public string Username;
        public string Password;
        public Int16 ChannelNumber;
        public string ChannelName;

        public DahauConnectorConfigClass()
        {
            ServerName = null;
            ChannelNumber = -1;
            Port = 37777;
            Username = null;
            Password = null;
            ChannelName = null;
        }
    }
}
