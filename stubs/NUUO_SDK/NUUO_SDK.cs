// Stand-in for the NUUO NVR client SDK (NUUO_SDK): the vendor SDK is a native Windows library not in the repo.
// Holds what the NUUO video server/stream classes (011) call. No recorder can be reached: creating a server
// handle, a live-view player or a session answers Np_Result_SOCKET_ERROR, so no device list and no frames exist.
using System;

namespace NUUO_SDK
{
    public enum Np_Result { Np_Result_OK = 0, Np_Result_USER_ERROR, Np_Result_SOCKET_ERROR }

    public enum Np_Error
    {
        Np_ERROR_CONNECT_SUCCESS, Np_ERROR_CONNECT_ERROR, Np_ERROR_DISCONNECT_SUCCESS,
        Np_ERROR_SESSION_NODATA, Np_ERROR_SESSION_LOST, Np_ERROR_EOF
    }

    public enum Np_ServerType { kMainConsoleLiveview, kMainConsolePlayback, kCorporate, kTitan }

    public enum Np_StreamProfile { kProfileNormal, kProfileOriginal, kProfileLow, kProfileMinimum }

    public enum Np_PixelFormat { kPixelFormatRGB24 }

    public enum Np_Source_Device_Type
    {
        Np_SOURCE_DEVICE_EMPTY, Np_SOURCE_DEVICE_SENSOR, Np_SOURCE_DEVICE_DIGITAL_INPUT, Np_SOURCE_DEVICE_SERVER
    }

    public enum Np_Event_Type
    {
        Np_EVENT_CODE_BASE, Np_EVENT_USER_DEFINED_CODE_BASE,
        Np_EVENT_GENERAL_MOTION_1, Np_EVENT_GENERAL_MOTION_2, Np_EVENT_GENERAL_MOTION_3,
        Np_EVENT_GENERAL_MOTION_4, Np_EVENT_GENERAL_MOTION_5, Np_EVENT_GENERAL_MOTION_DEVICE,
        Np_EVENT_FOREIGN_OBJECT, Np_EVENT_MISSING_OBJECT, Np_EVENT_FOCUS_LOST, Np_EVENT_CAMERA_OCCLUSION,
        Np_EVENT_COUNTING, Np_EVENT_COUNTING_STOP,
        Np_EVENT_SMART_GUARD_ON_SCREEN_DISPLAY_START, Np_EVENT_SMART_GUARD_ON_SCREEN_DISPLAY_STOP,
        Np_EVENT_SMART_GUARD_SOUND_ALERT_START, Np_EVENT_SMART_GUARD_SOUND_ALERT_STOP,
        Np_EVENT_RECORD_STATUS_UPDATE, Np_EVENT_SIGNAL_LOST, Np_EVENT_SIGNAL_RESTORE,
        Np_EVENT_MOTION_START, Np_EVENT_MOTION_STOP, Np_EVENT_SERVER_CONNECTION_LOST,
        Np_EVENT_SERVER_AUTO_BACKUP_START, Np_EVENT_SERVER_AUTO_BACKUP_STOP, Np_EVENT_SERVER_AUTO_BACKUP_FAIL,
        Np_EVENT_MANUAL_RECORD_MODE_START, Np_EVENT_MANUAL_RECORD_MODE_STOP,
        Np_EVENT_INPUT_OPENED, Np_EVENT_INPUT_CLOSED,
        Np_EVENT_RECORD_SETTING_CHANGE_TO_NONE, Np_EVENT_RECORD_SETTING_CHANGE_TO_SCHEDULE,
        Np_EVENT_RECORD_SETTING_CHANGE_TO_ALWAYS, Np_EVENT_CONNECTION_LOST, Np_EVENT_DEVICE_TREELIST_UPDATED,
        Np_EVENT_NETWORK_CONGESTION, Np_EVENT_SYSTEM_HEALTH_UNUSUAL, Np_EVENT_DISK_SPACE_EXHAUSTED,
        Np_EVENT_DISK_ABNORMAL, Np_EVENT_DAILY_REPORT, Np_UNABLE_ACCESS_FTP, Np_UNFINISHED_BACKUP,
        Np_EVENT_TALK_BE_RESERVED
    }

    public struct Np_DateTime
    {
        public int year, month, day, hour, minute, second, millisecond;
    }

    public struct Np_ID
    {
        public int centralID;
        public int localID;
    }

    public struct Np_Device_CS
    {
        public Np_ID ID;
        public string name;
    }

    /// <summary>An unmanaged array of <c>size</c> Np_Device_CS entries at <c>items</c>.</summary>
    public struct Np_Device_CS_List
    {
        public IntPtr items;
        public int size;
    }

    public struct Np_DeviceGroup_CS
    {
        public Np_Device_CS_List Camera;
    }

    /// <summary>An unmanaged array of <c>size</c> Np_DeviceGroup_CS entries at <c>items</c>.</summary>
    public struct Np_DeviceGroup_CS_List
    {
        public IntPtr items;
        public int size;
    }

    public struct Np_DeviceList_CS
    {
        public Np_DeviceGroup_CS_List LogicalGroup;
        public Np_DeviceGroup_CS_List PhysicalGroup;
    }

    public delegate void fnVideoHandle(Np_DateTime time, IntPtr buffer, int len, int width, int height, IntPtr ctx);
    public delegate void fnAudioHandle(Np_DateTime time, IntPtr buffer, int len, int bitsPerSample, int samplesPerSec, int channels, IntPtr ctx);
    public delegate void fnErrorHandle(Np_Error error, IntPtr ctx);

    public static class NpClient
    {
        public static Np_Result Create_HandleWChar(ref IntPtr handle, Np_ServerType type, string username, string password, string server, ushort port)
        {
            handle = IntPtr.Zero;
            return Np_Result.Np_Result_SOCKET_ERROR;
        }

        public static Np_Result Destroy_Handle(IntPtr handle) { return Np_Result.Np_Result_OK; }

        public static Np_Result Info_GetDeviceList_CS(IntPtr handle, ref Np_DeviceList_CS list)
        {
            list = new Np_DeviceList_CS();
            return Np_Result.Np_Result_SOCKET_ERROR;
        }

        public static Np_Result Info_ReleaseDeviceList_CS(IntPtr handle, ref Np_DeviceList_CS list)
        {
            list = new Np_DeviceList_CS();
            return Np_Result.Np_Result_OK;
        }

        public static Np_Result LiveView_CreatePlayer(IntPtr handle, ref IntPtr player)
        {
            player = IntPtr.Zero;
            return Np_Result.Np_Result_SOCKET_ERROR;
        }

        public static Np_Result LiveView_AttachSessionExt(IntPtr player, ref IntPtr session, Np_ID id, Np_StreamProfile profile,
            Np_PixelFormat format, fnVideoHandle videoCb, IntPtr videoCtx, fnAudioHandle audioCb, IntPtr audioCtx,
            fnErrorHandle errorCb, IntPtr errorCtx)
        {
            session = IntPtr.Zero;
            return Np_Result.Np_Result_SOCKET_ERROR;
        }

        public static Np_Result LiveView_DetachSession(IntPtr player, IntPtr session) { return Np_Result.Np_Result_OK; }

        public static Np_Result LiveView_DestroyPlayer(IntPtr player) { return Np_Result.Np_Result_OK; }
    }
}
