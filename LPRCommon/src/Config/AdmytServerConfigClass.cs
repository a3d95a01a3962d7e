/*
 * Serializable settings for one server: a name, a port and an on/off switch, starting disabled
 * with an empty name and port 80.
 */
using System;

namespace LPRCommon.Config
{
    [Serializable]
    public class AdmytServerConfigClass
    {
        public string ServerName;
        public short ServerPort;
        public bool Enabled;

        public AdmytServerConfigClass()
        {
            Enabled = false;
            ServerName = "";
            ServerPort = 80;
        }
    }
}
