/*
 * Represents an LPR server camera whose plate reads are pushed in from outside. The device has no
 * connection or power state of its own to manage: it always reports connected, Start and Shutdown
 * report success, and Reboot and Autofocus are unsupported. Each read goes through
 * NewDetectionResult, which fills in the location according to the config's mode and copies the
 * camera's identity fields. It then hands the result to the base class's NewResult.
 */
using System;
using LPRCommon.Config;
using LPRCommon.GPS;

namespace LPRCommon.LPR.CameraLPR.LPRServer
{
    /// <summary>
    /// Class for LPR Server
    /// </summary>
    public class LPRServerCameraDeviceClass : LPRCameraClass
    {
        /// <summary>
        /// Object with the device's configuration settings
        /// </summary>
        protected LPRServerCameraDeviceConfig Config;
        /// <summary>
        /// Used only in the constructor, to resolve the configured GPS device.
        /// </summary>
        protected GPSDeviceManagerClass GPSDeviceManager;
        /// <summary>
        /// Resolved once at construction and stays null when no device GUID is configured; a later
        /// change of device in the config is not picked up.
        /// </summary>
        protected GPSDeviceClass GPSDevice;

        /// <summary>
        /// Creates a new LPR Server Camera device
        /// </summary>
        /// <param name="conf">Device configruation settings</param>
        /// <param name="gpsdm">GPS device manager used to look up a network-connected GPS device</param>
        public LPRServerCameraDeviceClass(LPRServerCameraDeviceConfig conf, GPSDeviceManagerClass gpsdm)
            : base(conf)
        {
            Config = conf;
            GPSDeviceManager = gpsdm;
            GPSDevice = null;
            if (conf.GPSDeviceGuid != Guid.Empty)
            {
                GPSDevice = GPSDeviceManager.GetDevice(conf.GPSDeviceGuid);
            }
        }

        /// <summary>
        /// Returns flag indicating wether this device supports autofocusing
        /// </summary>
        public override bool Autofocus()
        {
            return false;
        }

        /// <summary>
        /// Should indicate wether this device is connected
        /// </summary>
        /// <returns></returns>
        public override bool IsCameraConnected()
        {
            // Always true; no connection to the server is checked.
            return true;
        }

        public override void PerformHealthCheck()
        {
            // No device-specific checks are added to the base health check.
            base.PerformHealthCheck();
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <returns></returns>
        public override bool Reboot()
        {
            return false;
        }

        /// <summary>
        /// Returns true to indicate that the device has completed the request.  
        /// Sinc this device is always on, there is no action to perform
        /// </summary>
        /// <returns></returns>
        public override bool Shutdown()
        {
            return true;
        }


        /// <summary>
        /// Returns true to indicate that the device has completed the request.  
        /// Sinc this device is always on, there is no action to perform
        /// </summary>
        /// <returns></returns>
        public override bool Start()
        {
            return true;
        }

        /// <summary>
        /// Adds the plate result to the detection queue and fires an event to notify subscribers of a new result
        /// </summary>
        /// <param name="dr"></param>
        public void NewDetectionResult(DetectionResult dr)
        {
            // In camera GPS mode the location fields are left exactly as they arrived in the
            // result.
            if (Config.UseCameraGPS == false)
            {
                // check if the device is using a static location
                if (Config.GPSDeviceGuid == Guid.Empty)
                {
                    // Static location uses the configured coordinates and sets speed, heading and
                    // height to zero for a fixed camera.
                    dr.Latitude = Config.Latitude;
                    dr.Longitude = Config.Longitude;
                    dr.Speed = 0;
                    dr.Heading = 0;
                    dr.Height = 0;
                }
                // otherwise see if it has a network-connected GPS device
                else if (GPSDevice != null)
                {
                    // Takes the GPS device's current readings at the moment the read arrives; if a
                    // GUID is set but no device was resolved, the location is left as it arrived.
                    dr.Latitude = GPSDevice.Latitude;
                    dr.Longitude = GPSDevice.Longitude;
                    dr.Speed = GPSDevice.Speed;
                    dr.Heading = GPSDevice.Heading;
                    dr.Height = GPSDevice.Height;
                }
            }
            // Identity fields are copied in every location mode; the CentralDBID value goes into
            // ObvoBexID.
            dr.CameraName = Config.CameraName;
            dr.CameraP1 = Config.Param1;
            dr.CameraP2 = Config.Param2;
            dr.ObvoBexID = Config.CentralDBID;
            dr.CameraID = Config.CameraID;
            // Called only after every field is set, so whatever NewResult passes the result on to
            // gets the completed result.
            NewResult(dr);
        }
    }
}
