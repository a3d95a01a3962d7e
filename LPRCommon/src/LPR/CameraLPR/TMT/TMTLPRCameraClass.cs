/*
 * TMT ("iTrac") plate camera, reached at Address:Port (6004) with a username and password. Its message protocol
 * is not known from the project's files: only the connection is monitored (ConnectionMonitoredLPRCameraClass).
 */
using LPRCommon.Config;
using LPRCommon.GPS;

namespace LPRCommon.LPR.CameraLPR.TMT
{
    public class TMTLPRCameraClass : ConnectionMonitoredLPRCameraClass
    {
        protected TMTLPRCameraConfig Config;

        public TMTLPRCameraClass(TMTLPRCameraConfig conf, GPSDeviceManagerClass gpsdm) : base(conf, "TMT")
        {
            Config = conf;
        }

        protected override string Address { get { return Config.Address; } }
        protected override int Port { get { return Config.Port; } }
    }
}
