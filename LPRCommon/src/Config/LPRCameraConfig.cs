/*
 * Defines per-device settings for plate-recognition cameras: a base class with identity, location,
 * GPS link, annotation and enable flags, and one subclass per device kind that adds connection
 * details. Every subclass constructor runs after the base constructor and overwrites CameraType
 * with fixed text, so CameraType identifies the subclass. Fields a subclass constructor does not
 * set keep their type defaults, so a subclass's unset strings start null while the base class's
 * strings start empty.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using LPRCommon.Utility;

namespace LPRCommon.Config
{
    [Serializable, XmlInclude(typeof(ImageAnnotateSettings))]
    public class LPRCameraConfig
    {
        public string CameraName;
        public string CameraType;
        public string CameraID;
        public string CentralDBID;
        public string Param1;
        public string Param2;

        public float Latitude;
        public float Longitude;
        public bool UseCameraGPS;
        public bool Disabled;
        [System.Runtime.Serialization.OptionalField]
        public bool CheckConnectivityWithPing;
        [System.Runtime.Serialization.OptionalField]
        public Guid GPSDeviceGuid;

        [System.Runtime.Serialization.OptionalField]
        public ImageAnnotateSettings ImageAnnotation;

        [System.Runtime.Serialization.OptionalField]
        public string Path;

        [System.Runtime.Serialization.OptionalField]
        public Guid DeviceGuid;

        /// <summary>
        /// DeviceGuid gets a fresh GUID on each construction, while GPSDeviceGuid starts as
        /// Guid.Empty and so differs from any GUID that GPSDeviceConfig's constructor creates.
        /// XmlSerializer replaces both from stored elements, so a saved camera keeps them.
        /// </summary>
        public LPRCameraConfig()
        {
            CameraName = "<unknown>";
            CameraType = "<unknown>";
            UseCameraGPS = false;
            Latitude = 0;
            Longitude = 0;
            Disabled = false;
            CentralDBID = "";
            CameraID = "";
            Param1 = "";
            Param2 = "";
            // Ping checking defaults on, unlike UseCameraGPS and Disabled.
            CheckConnectivityWithPing = true;
            GPSDeviceGuid = Guid.Empty;
            // The annotation settings are created here, disabled and with no fields, so code
            // reading ImageAnnotation.Enabled on a new camera finds false instead of a null
            // reference.
            ImageAnnotation = new ImageAnnotateSettings();
            Path = "";
            DeviceGuid = Guid.NewGuid();
        }

    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]

    public class TMTLPRCameraConfig : LPRCameraConfig
    {
        public string Address;
        public int Port;
        public string Username;
        public string Password;

        /// <summary>
        /// Address is not set, so it starts null, while the port and credentials get fixed
        /// defaults.
        /// </summary>
        public TMTLPRCameraConfig()
        {
            CameraType = "iTrac";
            Port = 6004;
            Username = "guest";
            Password = "guest";
        }

    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class HikVisionLPRCameraConfig : LPRCameraConfig
    {
        public string Address;
        public int Port;
        public string Username;
        public string Password;
        public int Channel;
        public string ChannelName ;
        public bool RecordMissingPlates ;

        /// <summary>
        /// Channel starts at 0 and ChannelName starts empty; Address is not set here and starts
        /// null.
        /// </summary>
        public HikVisionLPRCameraConfig()
        {
            CameraType = "Hikvision";
            Port = 8000;
            Username = "";
            Password = "";
            Channel = 0;
            ChannelName = "";
            RecordMissingPlates = false;
        }
    }


    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class GeoVisionLPRCameraConfig : LPRCameraConfig
    {
        public string Address;
        public int Port;
        public string Username;
        public string Password;
        public bool UseSSL;
        public int PollPeriod;
        public int PlateRepeatTimeout;

        /// <summary>
        /// PollPeriod and PlateRepeatTimeout default to 5 and 30, and this class gives no unit for
        /// either; SSL defaults off with port 80.
        /// </summary>
        public GeoVisionLPRCameraConfig()
        {
            CameraType = "Geovision";
            Port = 80;
            Username = "";
            Password = "";
            PollPeriod = 5;
            UseSSL = false;
            PlateRepeatTimeout = 30;
        }
    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class GateKeeperDeviceConfig : LPRCameraConfig
    {
        /// <summary>
        /// DeviceID is the only field added, and it starts null.
        /// </summary>
        public string DeviceID;

        public GateKeeperDeviceConfig()
        {
            CameraType = "GateKeeper";
        }
    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class LPRServerCameraDeviceConfig : LPRCameraConfig
    {
        /// <summary>
        /// Adds no fields; only CameraType differs from the base.
        /// </summary>
        public LPRServerCameraDeviceConfig()
        {
            CameraType = "LPRServerCamera";
        }
    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class DahuaLPRCameraConfig : LPRCameraConfig
    {
        public string Address;
        public int Port;
        public string Username;
        public string Password;
        public Int16 ChannelNumber;
        public string ChannelName;

        /// <summary>
        /// ChannelNumber is an Int16, so it holds -32768 to 32767. ChannelName "Channel 0" is set
        /// once here, and this class does not keep it in step with ChannelNumber.
        /// </summary>
        public DahuaLPRCameraConfig()
        {
            CameraType = "Dahua";
            Address = "";
            Port = 37777;
            Username = "";
            Password = "";
            ChannelNumber = 0;
            ChannelName = "Channel 0";
        }
    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class TattileLPRCameraConfig : LPRCameraConfig
    {
        public string Address;
        public ushort Port;
        public string LocalAddress;
        public ushort LocalPort;

        /// <summary>
        /// Both ports are ushort; Address and LocalAddress are not set and start null.
        /// </summary>
        public TattileLPRCameraConfig()
        {
            CameraType = "Tattile";
            Port = 31000;
            LocalPort = 32000;
        }
    }

    [Serializable]
    [XmlInclude(typeof(LPRCameraConfig))]
    public class WisenetLPRCameraConfig : LPRCameraConfig
    {
        public string SensorID;

        /// <summary>
        /// SensorID starts empty; the Axis class below has the same shape with a different
        /// CameraType.
        /// </summary>
        public WisenetLPRCameraConfig()
        {
            CameraType = "Wisenet";
            SensorID = "";
        }
    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class AxisLPRCameraConfig : LPRCameraConfig
    {
        public string SensorID;

        public AxisLPRCameraConfig()
        {
            CameraType = "Axis";
            SensorID = "";
        }
    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class MileSightLPRCameraConfig : LPRCameraConfig
    {
        public string Address;
        public int Port;
        public string Username;
        public string Password;

        public MileSightLPRCameraConfig()
        {
            CameraType = "MileSight";
            Address = "";
            Port = 3344;
            Username = "";
            Password = "";
        }
    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class ProvisionLPRCameraConfig : LPRCameraConfig
    {
        public string CameraAddress;
        public int CameraPort;
        public string Username;
        public string Password;

        /// <summary>
        /// Password is not set here, so it starts null while Username starts empty.
        /// </summary>
        public ProvisionLPRCameraConfig()
        {
            CameraType = "Provision";
            CameraAddress = "";
            CameraPort = 8080;
            Username = "";
        }
    }

    [Serializable, XmlInclude(typeof(LPRCameraConfig))]
    public class UnvLPRCameraConfig : LPRCameraConfig
    {
        public string CameraAddress;
        public int CameraPort;
        public string Username;
        public string Password;

        /// <summary>
        /// As in the Provision class, Password is left null while Username starts empty.
        /// </summary>
        public UnvLPRCameraConfig()
        {
            CameraType = "Unv";
            CameraAddress = "";
            CameraPort = 80;
            Username = "";
        }
    }


}
