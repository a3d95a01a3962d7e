/*
 * The command connection to one Tattile camera. OpenConnection opens it through ntcpsdk's device
 * controller and keeps the handle, which the streamers (VRCLive, VRCDiagnosticLive, VRCVideoArchive)
 * take as ConnectionHandle; CloseConnection ends it. VRC_GetGpsStatus asks the camera for its GPS fix.
 * Every call returns a VRC.DeviceControllerReturnType code, 0 on success.
 */
using System;
using ntcpsdk.NET;

namespace VRCLibrary.NET
{
    public class VRCLibraryNET
    {
        private const int CommandTimeoutMs = 5000;

        /// <summary>GPS status request and the reply's data codes. The values are this library's
        /// choice: no device documentation is at hand.</summary>
        private enum GpsCode : uint
        {
            SC_CMD_GPS_STATUS_REQUEST = 25300,
            SC_DATA_CODE_GPS_VALID = 15400,
            SC_DATA_CODE_GPS_LATITUDE_UDEG = 15401,
            SC_DATA_CODE_GPS_LONGITUDE_UDEG = 15402,
        }

        private readonly object _lock = new object();
        private IntPtr _connectionHandle = IntPtr.Zero;

        /// <summary>Zero while no connection is open.</summary>
        public IntPtr ConnectionHandle
        {
            get { lock (_lock) return _connectionHandle; }
        }

        public VRCLibraryNET()
        {
        }

        /// <summary>Closes any open connection first, then connects to address:port.</summary>
        public int OpenConnection(string address, ushort port, bool keepAlive)
        {
            lock (_lock)
            {
                CloseConnection();
                if (string.IsNullOrEmpty(address))
                    return (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_NOT_CONNECTED;

                IntPtr handle = IntPtr.Zero;
                int ret = DeviceController.Connect(address, port, keepAlive, ref handle);
                if (ret == 0) _connectionHandle = handle;
                return ret;
            }
        }

        /// <summary>Returns 0 when nothing was open.</summary>
        public int CloseConnection()
        {
            lock (_lock)
            {
                if (_connectionHandle == IntPtr.Zero)
                    return (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK;
                int ret = DeviceController.Disconnect(_connectionHandle);
                _connectionHandle = IntPtr.Zero;
                return ret;
            }
        }

        /// <summary>Fills gpsStatus only when the whole reply was read.</summary>
        public int VRC_GetGpsStatus(ref VRC.C_GpsStatus gpsStatus)
        {
            byte[] reply = null;
            int deviceResult = 0;
            int ret;
            lock (_lock)
            {
                if (_connectionHandle == IntPtr.Zero)
                    return (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_NOT_CONNECTED;
                ret = DeviceController.SendCommand(_connectionHandle, (uint)GpsCode.SC_CMD_GPS_STATUS_REQUEST, 0, null, 0, ref reply, ref deviceResult, CommandTimeoutMs);
            }
            if (ret != 0) return ret;

            int valid = 0, latitude = 0, longitude = 0;
            if ((ret = BufferInterface.Interpreter_GetInt32(ref valid, (int)GpsCode.SC_DATA_CODE_GPS_VALID, reply)) != 0) return ret;
            if ((ret = BufferInterface.Interpreter_GetInt32(ref latitude, (int)GpsCode.SC_DATA_CODE_GPS_LATITUDE_UDEG, reply)) != 0) return ret;
            if ((ret = BufferInterface.Interpreter_GetInt32(ref longitude, (int)GpsCode.SC_DATA_CODE_GPS_LONGITUDE_UDEG, reply)) != 0) return ret;

            gpsStatus.DataValid = valid != 0;
            gpsStatus.Latitude_udeg = latitude;
            gpsStatus.Longitude_udeg = longitude;
            return 0;
        }
    }
}
