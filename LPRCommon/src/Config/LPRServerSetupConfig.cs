/*
 * Defines the destinations that sightings are uploaded to. Each destination class derives from
 * DataSync_UploadServerBase, calls the base constructor to clear Name, Enabled and
 * HistoricalSyncPeriod, then sets ServerType to its own fixed text.
 * DataSync_DestinationServersSettings keeps all destinations in one list typed as the base class.
 * Its XmlInclude attributes tell XmlSerializer which derived types may appear in that list, so
 * each entry is written with its runtime type and read back as that subclass.
 */
using System;
using System.Collections.Generic;

namespace LPRCommon.Config
{
    [Serializable]
    public class DataSync_UploadObvoBex : DataSync_UploadServerBase
    {
        /// <summary>
        /// Created in the constructor, so a new LPR Vault destination carries a disabled
        /// ObvoBexConnectionConfig rather than null.
        /// </summary>
        public ObvoBexConnectionConfig Config;

        public DataSync_UploadObvoBex()
            : base()
        {
            Config = new ObvoBexConnectionConfig();
            ServerType = "LPR Vault";
        }
    }

    [Serializable]
    public class DataSync_UploadRedDot : DataSync_UploadServerBase
    {
        public string URL;
        public string AuthenticationToken;

        public DataSync_UploadRedDot()
            : base()
        {
            URL = "https://run-eu.journeyapps.com/api/v4/YOUR_APP_ID/objects/sighting.json";
            AuthenticationToken = "YOUR_AUTHENTICATION_TOKEN";
            ServerType = "RedDot";
        }
    }

    /// <summary>
    /// Adds no fields and sets no ServerType, so ServerType stays null for this class.
    /// </summary>
    [Serializable]
    public class DataSync_VehicleRecognition : DataSync_UploadServerBase
    {
        public DataSync_VehicleRecognition()
            : base()
        {
        }
    }

    [Serializable]
    public class DataSync_UploadITS : DataSync_UploadServerBase
    {
        public string ServerAddress;
        /// <summary>
        /// Port is a ushort, so its range is 0 to 65535.
        /// </summary>
        public ushort Port;
        public string Path;
        public string ApiKey;

        public DataSync_UploadITS()
            : base()
        {
            ServerAddress = "https://plateread-api.example";
            Path = "uat/plateread";
            Port = 443;
            ServerType = "ITS";
            ApiKey = string.Empty;

        }
    }

    [Serializable]
    public class DataSync_UploadCLE : DataSync_UploadServerBase
    {
        public string ServiceBusEndPoint;
        public string APIKey1;
        public string APIKey2;
        public string SharedAccessKey;
        public string SiteID;

        public DataSync_UploadCLE()
            : base()
        {
            ServiceBusEndPoint = "";
            APIKey1 = "";
            APIKey2 = "";
            ServerType = "CLE";
            SiteID = "<unknown>";
            SharedAccessKey = "GMT-VEH-SIG";
        }
    }

    [Serializable]
    public class DataSync_UploadDataServer : DataSync_UploadServerBase
    {
        public string ServerAddress;
        public ushort Port;
        public string UserName;
        public string Password;

        public DataSync_UploadDataServer()
            :base()
        {
            ServerAddress = "";
            Port = 6283;
            UserName = "";
            Password = "";
            ServerType = "Data Server";
        }
    }

    [Serializable]
    public class DataSync_UploadIndigoVision : DataSync_UploadServerBase
    {
        public string ExtSystemAddress;
        public string AlarmServerAddress;
        public string SourceFieldParameter;
        public DataSync_UploadIndigoVision()
            : base()
        {
            ExtSystemAddress = "";
            AlarmServerAddress = "";
            SourceFieldParameter = "CAMERA_ID";
            ServerType = "IndigoVision NVR";
        }
    }

    [Serializable]
    public class DataSync_UploadServerBase
    {
        public string Name;
        public string ServerType;
        /// <summary>
        /// No constructor here assigns UniqueID, so it starts at 0.
        /// </summary>
        public int UniqueID;
        public bool Enabled;
        public int HistoricalSyncPeriod;

        public DataSync_UploadServerBase()
        {
            Name = "";
            Enabled = false;
            HistoricalSyncPeriod = 0;
        }
    }

    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(DataSync_UploadServerBase))]
    [System.Xml.Serialization.XmlInclude(typeof(DataSync_UploadDataServer))]
    [System.Xml.Serialization.XmlInclude(typeof(DataSync_UploadCLE))]
    [System.Xml.Serialization.XmlInclude(typeof(DataSync_UploadRedDot))]
    [System.Xml.Serialization.XmlInclude(typeof(DataSync_UploadITS))]
    [System.Xml.Serialization.XmlInclude(typeof(DataSync_UploadObvoBex))]
    [System.Xml.Serialization.XmlInclude(typeof(DataSync_UploadIndigoVision))]
    [System.Xml.Serialization.XmlInclude(typeof(DataSync_VehicleRecognition))]
    public class DataSync_DestinationServersSettings
    {
        public bool Enabled;
        /// <summary>
        /// Holds any mix of destination subclasses, but an entry's subclass must appear in the
        /// XmlInclude list above for XmlSerializer to write it.
        /// </summary>
        public List<DataSync_UploadServerBase> Servers;
        public DateTime SyncStartDate;
        public int MaxServerIDUsed;

        public DataSync_DestinationServersSettings()
        {
            Enabled = false;
            Servers = new List<DataSync_UploadServerBase>();
            // SyncStartDate is the local time at construction, and on XML load the stored value
            // replaces it when its element is present; MaxServerIDUsed starts at 1.
            SyncStartDate = DateTime.Now;
            MaxServerIDUsed = 1;
        }
    }

    [Serializable]
    public class DataSync_IncomingServerSettings
    {
        /// <summary>
        /// The empty constructor leaves this at 0.
        /// </summary>
        public int TimeOutInSecondsForTriggeringNotifications;

        public DataSync_IncomingServerSettings()
        {
        }
    }

}
