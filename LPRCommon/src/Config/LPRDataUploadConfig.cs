/*
 * Holds two settings types: a forum entry with its own GUID, domain and active flag that displays
 * as its Name, and an upload server's address, credentials, storage path and last upload time,
 * disabled by default.
 */
using System;

namespace LPRCommon.Config
{
    [Serializable]
    public class PhpBBForumClass
    {
        public Guid GUID;
        public string Name;
        public string Domain;
        public bool Active;

        public PhpBBForumClass()
        {
            Active = false;
            GUID = Guid.NewGuid();
            Name = "";
            Domain = "";
        }

        public override string ToString()
        {
            
            return this.Name;
        }
    }

    [Serializable]
    public class LPRDataUploadConfig
    {
        public string ServerAddress;
        public int Port;
        public string UserName;
        public string Password;
        public string StoragePath;
        public bool Enabled;
        public DateTime LastUploadTime;

        public LPRDataUploadConfig()
        {
            Enabled = false;
            ServerAddress = "lprdata.upload-server.example";
            Port = 21;
            UserName = "";
            Password = "";
            StoragePath = "";
            // MinValue is earlier than any other DateTime, so a new config's last upload time is
            // older than every real timestamp.
            LastUploadTime = DateTime.MinValue;
        }
    }
}
