/*
 * Defines GPS source settings: a base class with a GUID, display name and type string, and one
 * subclass per source kind that adds its connection fields. Each subclass constructor runs after
 * the base constructor and overwrites DeviceType with its own fixed text, so the string names the
 * subclass.
 */
using System;
using System.Xml.Serialization;

namespace LPRCommon.Config
{
    [Serializable]
    public class GPSDeviceConfig
    {
        /// <summary>
        /// A new GUID is made on each construction, and XmlSerializer then overwrites it from the
        /// stored element, so a saved device keeps its identity across load and save.
        /// </summary>
        public Guid GUID;
        public string DeviceName;
        public string DeviceType;

        public GPSDeviceConfig()
        {
            GUID = Guid.NewGuid();
            DeviceName = "<unknown>";
            DeviceType = "<unknown>";
        }

        /// <summary>
        /// Returns DeviceName, so any code that formats the object as text, such as a list control,
        /// shows the device name.
        /// </summary>
        public override string ToString()
        {
            return DeviceName;
        }
    }

    [Serializable, XmlInclude(typeof(GPSDeviceConfig))]
    public class HikVisionGPSDeviceConfig : GPSDeviceConfig
    {
        public string Address;
        public string Username;
        public string Password;
        public int Port;
        public int Channel;

        public HikVisionGPSDeviceConfig()
        {
            DeviceType = "Hikvision";
            Port = 8000;
            Username = "";
            Password = "";
            Address = "";
            Channel = 0;
        }
    }

    [Serializable, XmlInclude(typeof(GPSDeviceConfig))]
    public class WindowsGPSDeviceConfig : GPSDeviceConfig
    {
        public WindowsGPSDeviceConfig()
        {
            DeviceType = "Windows";
        }
    }

    [Serializable, XmlInclude(typeof(GPSDeviceConfig))]
    public class StaticGPSDeviceConfig : GPSDeviceConfig
    {
        public float Latitude;
        public float Longitude;

        public StaticGPSDeviceConfig()
        {
            DeviceType = "Static";
        }
    }

    [Serializable, XmlInclude(typeof(GPSDeviceConfig))]
    public class MikrotikGPSDeviceConfig : GPSDeviceConfig
    {
        /// <summary>
        /// The field is a ushort, so its type limits the port to 0 to 65535.
        /// </summary>
        public ushort ListeningPort;

        public MikrotikGPSDeviceConfig()
        {
            DeviceType = "Mikrotik HTTP";
            ListeningPort = 2070;
        }
    }

    [Serializable, XmlInclude(typeof(GPSDeviceConfig))]
    public class TeltonikaGPSDeviceConfig : GPSDeviceConfig
    {
        public string Username;
        public string Password;
        public string IPAddress;

        public TeltonikaGPSDeviceConfig()
        {
            DeviceType = "Teltonika Router GPS";
            Username = "";
            Password = "";
            IPAddress = "";
        }
    }
}
