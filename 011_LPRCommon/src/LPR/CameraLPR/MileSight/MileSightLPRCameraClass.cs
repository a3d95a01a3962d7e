/*
 * MileSight plate camera, reached at Address:Port (3344) with a username and password. The camera's
 * message protocol is not known from the project's files, so this class only keeps a TCP connection to the
 * camera open (for the connection and health checks of LPRCameraManagerClass) and reports no plate reads.
 */
using System;
using System.Net.Sockets;
using LPRCommon.Config;
using LPRCommon.GPS;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPR.CameraLPR.MileSight
{
    public class MileSightLPRCameraClass : LPRCameraClass
    {
        protected MileSightLPRCameraConfig Config;
        protected GPSDeviceManagerClass GPSDeviceManager;
        protected GPSDeviceClass GPSDevice;
        protected TcpClient Connection;

        public MileSightLPRCameraClass(MileSightLPRCameraConfig conf, GPSDeviceManagerClass gpsdm) : base(conf)
        {
            Config = conf;
            GPSDeviceManager = gpsdm;
            GPSDevice = null;
            if (conf.GPSDeviceGuid != Guid.Empty && gpsdm != null)
            {
                GPSDevice = gpsdm.GetDevice(conf.GPSDeviceGuid);
            }
        }

        public override bool Start()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "MileSight camera '" + Config.CameraName + "': the camera's plate messages are not supported, only the connection is monitored.");
            try
            {
                Connection = new TcpClient();
                Connection.Connect(Config.Address, Config.Port);
                return true;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "MileSight camera '" + Config.CameraName + "': unable to connect to " + Config.Address + ":" + Config.Port, ex);
                return false;
            }
        }

        public override bool Shutdown()
        {
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }
            return true;
        }

        public override bool IsCameraConnected()
        {
            return Connection != null && Connection.Connected;
        }

        public override bool Autofocus()
        {
            return false;
        }

        public override bool Reboot()
        {
            return false;
        }
    }
}
