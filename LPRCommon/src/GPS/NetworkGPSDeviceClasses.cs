/*
 * Mikrotik (the router pushes its GPS fix over HTTP to ListeningPort) and Teltonika (router GPS read with
 * a login) sources. The message formats of these devices are not known from the project's files, so these
 * devices start, log that they cannot read a position, and keep no fix (all values 0).
 */
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.GPS
{
    public class MikrotikGPSDeviceClass : GPSDeviceClass
    {
        public MikrotikGPSDeviceClass(MikrotikGPSDeviceConfig config) : base(config)
        {
        }

        public override bool Start()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "GPS device '" + Configuration.DeviceName + "': Mikrotik GPS messages are not supported, no position will be reported.");
            return false;
        }

        public override void Shutdown()
        {
        }
    }

    public class TeltonikaGPSDeviceClass : GPSDeviceClass
    {
        public TeltonikaGPSDeviceClass(TeltonikaGPSDeviceConfig config) : base(config)
        {
        }

        public override bool Start()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "GPS device '" + Configuration.DeviceName + "': Teltonika router GPS is not supported, no position will be reported.");
            return false;
        }

        public override void Shutdown()
        {
        }
    }
}
