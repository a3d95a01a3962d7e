/*
 * Holds connection settings for a bridge server. The constructor gives it a fresh GUID and sixteen
 * default names, "Port 1" to "Port 16". Both ports are Int16, so values above 32767 cannot be
 * stored.
 */
using System;
using System.Collections.Generic;

namespace LPRCommon.Config
{
    [Serializable]
    public class BoschPOSBridgeConfig
    {
        public Guid GUID;
        public string ServerDescription;
        public string ServerName;
        public Int16 ServerPort;
        public Int16 ListeningPort;
        public List<string> Names;

        public BoschPOSBridgeConfig()
        {
            GUID = Guid.NewGuid();
            Names = new List<string>();
            for (int i1 = 1; i1 <= 16; i1++)
            {
                string s1 = "Port " + i1.ToString();
                Names.Add(s1);
            }
            ServerPort = 4200;
            ListeningPort = 4201;
        }

    }
}
