/*
 * Creates one GPSDeviceClass per configured GPS source (DataServerConfig.GPSDevices) and hands them to
 * the cameras by GUID.
 */
using System;
using System.Collections.Generic;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.GPS
{
    /// <summary>
    /// Devices are created in the constructor, started by Start and stopped by Shutdown; GetDevice
    /// searches the same list whenever it is called.
    /// </summary>
    public class GPSDeviceManagerClass
    {
        protected List<GPSDeviceClass> Devices;

        public GPSDeviceManagerClass(List<GPSDeviceConfig> configs)
        {
            Devices = new List<GPSDeviceClass>();
            // A null list yields a manager with no devices, so GetDevice returns null for every
            // GUID.
            if (configs == null)
            {
                return;
            }
            foreach (GPSDeviceConfig conf in configs)
            {
                GPSDeviceClass dev = CreateDevice(conf);
                // Configurations of an unknown type are skipped after a warning, so Devices can
                // hold fewer entries than configs.
                if (dev != null)
                {
                    Devices.Add(dev);
                }
            }
        }

        protected static GPSDeviceClass CreateDevice(GPSDeviceConfig conf)
        {
            // Checks run in this order and the first matching is test wins, so a configuration
            // deriving from one of these types gets that type's device.
            if (conf is HikVisionGPSDeviceConfig)
                return new HikVisionGPSDeviceClass((HikVisionGPSDeviceConfig)conf);
            if (conf is WindowsGPSDeviceConfig)
                return new WindowsGPSDeviceClass((WindowsGPSDeviceConfig)conf);
            if (conf is StaticGPSDeviceConfig)
                return new StaticGPSDeviceClass((StaticGPSDeviceConfig)conf);
            if (conf is MikrotikGPSDeviceConfig)
                return new MikrotikGPSDeviceClass((MikrotikGPSDeviceConfig)conf);
            if (conf is TeltonikaGPSDeviceConfig)
                return new TeltonikaGPSDeviceClass((TeltonikaGPSDeviceConfig)conf);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unknown GPS device type '" + conf.DeviceType + "' for '" + conf.DeviceName + "'");
            return null;
        }

        public void Start()
        {
            foreach (GPSDeviceClass dev in Devices)
            {
                // Each device is started in its own try so one failing device does not keep the
                // rest from starting; the bool that Start returns is not looked at.
                try
                {
                    dev.Start();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error starting GPS device '" + dev.Configuration.DeviceName + "'", ex);
                }
            }
        }

        public void Shutdown()
        {
            foreach (GPSDeviceClass dev in Devices)
            {
                // There is no exception handling here, so a device throwing from Shutdown stops
                // the loop and the devices after it are not shut down.
                dev.Shutdown();
            }
        }

        /// <summary>
        /// The device whose configuration GUID matches, or null when none does.
        /// </summary>
        public GPSDeviceClass GetDevice(Guid guid)
        {
            // Linear search in configuration order; with duplicate GUIDs the first matching device
            // is returned.
            foreach (GPSDeviceClass dev in Devices)
            {
                if (dev.Configuration.GUID == guid)
                {
                    return dev;
                }
            }
            return null;
        }
    }
}
