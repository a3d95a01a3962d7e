/*
 * Holds connection settings for an LPR Vault server; a new instance is disabled and uses SSL, and
 * its token and username stay empty until configured.
 */
using System;

namespace LPRCommon.Config
{
    [Serializable]
    public class ObvoBexConnectionConfig
    {
        public string ServerAddress;
        public int Port;
        public string UserToken;
        public bool Enabled;
        public string Username;
        public string ProfileName;
        public bool UseSSL;

        public ObvoBexConnectionConfig()
        {
            Enabled = false;
            ServerAddress = "za.vault-server.example";
            Port = 6285;
            UseSSL = true;
            UserToken = "";
            Username = "";
            ProfileName = "LPR Vault";
        }
    }
}
