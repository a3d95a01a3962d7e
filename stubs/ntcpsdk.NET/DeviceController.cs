// Stand-in for the device connection calls of Tattile's ntcpsdk.NET SDK (vendor assembly, not available
// here). It keeps only the calls VRCLibraryNET and VRCClientStreamer make. The camera's command protocol
// is not known, so no connection is ever made: Connect fails and every call on a handle answers "not
// connected". Return codes follow VRCLibrary.NET's VRC.DeviceControllerReturnType (0 = OK).
using System;

namespace ntcpsdk.NET
{
    public static class DeviceController
    {
        private const int NotConnected = 1;

        /// <summary>Opens a command connection to a camera; the stand-in leaves handle zero and fails.</summary>
        public static int Connect(string address, ushort port, bool keepAlive, ref IntPtr handle)
        {
            handle = IntPtr.Zero;
            return NotConnected;
        }

        public static int Disconnect(IntPtr handle)
        {
            return NotConnected;
        }

        /// <summary>Sends a command with its argument buffer and waits for the reply buffer and the
        /// device's own result code.</summary>
        public static int SendCommand(IntPtr handle, uint command, int channel, byte[] args, int argsLength, ref byte[] reply, ref int deviceResult, int timeoutMs)
        {
            return NotConnected;
        }

        /// <summary>Waits up to timeoutMs (0 = do not wait) for the next data buffer of a stream command;
        /// 5 (operation completed) when none came in time.</summary>
        public static int ReadData(IntPtr handle, uint command, int channel, ref byte[] data, int timeoutMs)
        {
            return NotConnected;
        }
    }
}
