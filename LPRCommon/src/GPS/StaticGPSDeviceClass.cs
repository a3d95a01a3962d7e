/*
 * Reports one fixed position: the constructor sets the configured latitude and longitude with zero
 * height, speed and heading, and Start has nothing to connect, so it returns true.
 */
using LPRCommon.Config;

namespace LPRCommon.GPS
{
    /// <summary>
    /// A fixed position typed into the configuration.
    /// </summary>
    public class StaticGPSDeviceClass : GPSDeviceClass
    {
        public StaticGPSDeviceClass(StaticGPSDeviceConfig config) : base(config)
        {
            UpdatePosition(config.Latitude, config.Longitude, 0, 0, 0);
        }

        public override bool Start()
        {
            return true;
        }

        public override void Shutdown()
        {
        }
    }
}
