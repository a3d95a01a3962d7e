/*
 * Takes positions from the Windows location service: Start creates a GeoCoordinateWatcher, hooks
 * its PositionChanged event and starts it. Each change then updates latitude and longitude, and
 * Shutdown unhooks and stops the watcher.
 */
using System;
using System.Device.Location;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.GPS
{
    /// <summary>
    /// The Windows location service (System.Device.Location); each position change updates the device.
    /// </summary>
    public class WindowsGPSDeviceClass : GPSDeviceClass
    {
        protected GeoCoordinateWatcher Watcher;

        public WindowsGPSDeviceClass(WindowsGPSDeviceConfig config) : base(config)
        {
        }

        public override bool Start()
        {
            try
            {
                Watcher = new GeoCoordinateWatcher();
                Watcher.PositionChanged += Watcher_PositionChanged;
                Watcher.Start();
                return true;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to start Windows location service for GPS device '" + Configuration.DeviceName + "'", ex);
                return false;
            }
        }

        private void Watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // A change that carries no location is skipped.
            if (e.Position != null && e.Position.Location != null)
            {
                // Only latitude and longitude come from the watcher; the current Height, Speed and
                // Heading are passed back unchanged, and the doubles are narrowed to float.
                UpdatePosition((float)e.Position.Location.Latitude, (float)e.Position.Location.Longitude, Height, Speed, Heading);
            }
        }

        public override void Shutdown()
        {
            if (Watcher != null)
            {
                Watcher.PositionChanged -= Watcher_PositionChanged;
                Watcher.Stop();
                // Cleared so a repeated Shutdown does nothing.
                Watcher = null;
            }
        }
    }
}
