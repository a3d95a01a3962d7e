/*
 * A plate camera whose message protocol is not known from the project's files (TMT, MileSight). It only keeps a
 * TCP connection to the camera's address and port open, for the connection and health checks of
 * LPRCameraManagerClass, and reports no plate reads. Each make names itself and where its camera is reached.
 */
using System;
using System.Net.Sockets;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPR.CameraLPR
{
    public abstract class ConnectionMonitoredLPRCameraClass : LPRCameraClass
    {
        protected TcpClient Connection;
        private readonly string Make;

        protected ConnectionMonitoredLPRCameraClass(LPRCameraConfig conf, string make) : base(conf)
        {
            Make = make;
        }

        protected abstract string Address { get; }
        protected abstract int Port { get; }

        public override bool Start()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, Make + " camera '" + CameraConfiguration.CameraName + "': the camera's plate messages are not supported, only the connection is monitored.");
            try
            {
                Connection = new TcpClient();
                Connection.Connect(Address, Port);
                return true;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Make + " camera '" + CameraConfiguration.CameraName + "': unable to connect to " + Address + ":" + Port, ex);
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
