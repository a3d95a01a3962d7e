/*
 * Reads GPS positions from a HikVision device through the HikVisionSupport wrapper and feeds them
 * into the base GPSDeviceClass position through UpdatePosition. Start connects with the configured
 * address and login, registers for alarms on the configured channel, then pushes the current
 * reading through the same handler the alarm event uses. Shutdown detaches the handler,
 * unregisters the channel and disconnects.
 */
using System;
using HikVisionSupport;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.GPS
{
    /// <summary>
    /// A HikVision device (mobile NVR / camera) that reports GPS alarms through the HCNetSDK (005).
    /// </summary>
    public class HikVisionGPSDeviceClass : GPSDeviceClass
    {
        protected HikVisionDevice Device;
        protected HikVisionGPSDeviceConfig Config;

        public HikVisionGPSDeviceClass(HikVisionGPSDeviceConfig config) : base(config)
        {
            Config = config;
        }

        public override bool Start()
        {
            try
            {
                Device = new HikVisionDevice();
                // The handler is attached before Connect, so it is already in place when
                // RegisterForAlarms can start raising events.
                Device.NewGPSEvent += Device_NewGPSEvent;
                if (!Device.Connect(Config.Address, Config.Port, Config.Username, Config.Password))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to HikVision GPS device '" + Config.DeviceName + "' at " + Config.Address);
                    return false;
                }
                Device.RegisterForAlarms(Config.Channel);
                // Seeds the position at once instead of waiting for the first alarm; going through
                // the handler means a null or invalid reading is dropped the same way an alarm
                // reading would be.
                Device_NewGPSEvent(Device.GetGPSData());
                return true;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error starting HikVision GPS device '" + Config.DeviceName + "'", ex);
                return false;
            }
        }

        private void Device_NewGPSEvent(HikVisionGPSResult GPSResult)
        {
            // A reading that is null or not flagged valid leaves the last reported position
            // unchanged.
            if (GPSResult != null && GPSResult.Valid)
            {
                UpdatePosition(GPSResult.Latitude, GPSResult.Longitude, GPSResult.Height, GPSResult.Speed, GPSResult.Heading);
            }
        }

        public override void Shutdown()
        {
            if (Device != null)
            {
                try
                {
                    // Detached first, so this object stops taking events before the alarm channel
                    // and the connection are torn down.
                    Device.NewGPSEvent -= Device_NewGPSEvent;
                    Device.UnregisterForAlarms(Config.Channel);
                    Device.Disconnect();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error stopping HikVision GPS device '" + Config.DeviceName + "'", ex);
                }
                // Cleared even when teardown threw, so a second Shutdown call does nothing.
                Device = null;
            }
        }
    }
}
