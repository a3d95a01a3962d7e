/*
 * Serializable connection settings for one camera on a video server: host, port and credentials,
 * plus the camera name and number. Everything starts unset (null, or -1 for the number) except the
 * port, which defaults to 30014.
 */
using System;




namespace LPRCommon.Config
{
    [Serializable]
    public class CathexisServerConfig
    {
        public string ServerName;
        public UInt16 Port;
        public string Username;
        public string Password;
        public string CameraName;
        public Int16 CameraNumber;

        public CathexisServerConfig()
        {
            ServerName = null;
            CameraName = null;
            CameraNumber = -1;

            Port = 30014;
            Username = null;
            Password = null;

        }
    }


}
