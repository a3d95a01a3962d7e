/*
 * Serializable settings for fetching images from one camera on a video management server: the
 * address, the authentication mode and credentials, the camera's object ID and name, and a
 * motion-detection switch. Every string starts null and the switch starts false until configured.
 */
using System;

using System.Xml.Serialization;


namespace LPRCommon.Config
{
    [Serializable]
    public class MilestoneServerConfig
    {
        public string ServerAddress;
        public string AuthenticationMode;
        public string Username;
        public string Password;
        public string CameraObjectID;
        public string CameraName;
        public bool UseCameraMotionDetection;

        public MilestoneServerConfig()
        {
            ServerAddress = null;
            AuthenticationMode = null;
            Username = null;
            Password = null;
            CameraObjectID = null;  // ID of the camera of which images should be fetched.
            CameraName = null;
            UseCameraMotionDetection = false; // if motion detection is enabled on the camera then use that instead of online algorithm

        }
    }
}
