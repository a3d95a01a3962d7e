/*
 * MileSight plate camera, reached at Address:Port (3344) with a username and password. Its message protocol is
 * not known from the project's files: only the connection is monitored (ConnectionMonitoredLPRCameraClass).
 */
using LPRCommon.Config;
using LPRCommon.GPS;

namespace LPRCommon.LPR.CameraLPR.MileSight
{
    public class MileSightLPRCameraClass : ConnectionMonitoredLPRCameraClass
    {
        protected MileSightLPRCameraConfig Config;

        public MileSightLPRCameraClass(MileSightLPRCameraConfig conf, GPSDeviceManagerClass gpsdm) : base(conf, "MileSight")
        {
            Config = conf;
        }

        protected override string Address { get { return Config.Address; } }
        protected override int Port { get { return Config.Port; } }
    }
}
