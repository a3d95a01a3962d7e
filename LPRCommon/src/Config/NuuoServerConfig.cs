/*
 * Serializable connection settings for one camera on a video server, with separate live-view and
 * playback ports that default to 5150 and 5160. The camera name starts null and the ID -1, and the
 * server name and credentials stay null through field defaults.
 */
using System;

namespace LPRCommon.Config
{
    [Serializable]
    public class NuuoServerConfig
    {
        public string ServerName;
        public int LiveViewPort;
        public int PlaybackPort;
        public string Username;
        public string Password;
        public string CameraName;
        public int CameraID;

        public NuuoServerConfig()
        {
            CameraName = null;
            CameraID = -1;

            LiveViewPort = 5150;
            PlaybackPort = 5160;


        }
    }
}
