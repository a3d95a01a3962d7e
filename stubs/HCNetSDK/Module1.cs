// Stand-in for Module1, the HikVision HCNetSDK binding that HikVisionSupport calls (the vendor's native SDK is
// not available to this build). Compiled into the HikVisionSupport assembly. Only the calls, constants and
// types the assembly uses; the shapes of the login, live-view and alarm calls are this stand-in's own. No
// device is reached: every device call fails, and NET_DVR_GetLastError / NET_DVR_GetErrorMsg report why.
using System;
using System.Runtime.InteropServices;

namespace HikVisionSupport
{
    /// <summary>Who raised an alarm; the stand-in delivers no alarms, so it carries nothing.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NET_DVR_ALARMER
    {
    }

    public static unsafe class Module1
    {
        public const uint NET_DVR_SDK_UNAVAILABLE = 1;
        private static readonly IntPtr ErrorText =
            Marshal.StringToHGlobalAnsi("HikVision SDK not available in this build: no device can be reached");
        [ThreadStatic] private static uint lastError;

        public enum PTZCommand : uint
        {
            ZOOM_IN = 11,
            ZOOM_OUT = 12,
            FOCUS_NEAR = 13,
            FOCUS_FAR = 14,
            TILT_UP = 21,
            TILT_DOWN = 22,
            PAN_LEFT = 23,
            PAN_RIGHT = 24,
            UP_LEFT = 25,
            UP_RIGHT = 26,
            DOWN_LEFT = 27,
            DOWN_RIGHT = 28
        }

        public enum NET_DVR_SMART_ALARM_TYPE
        {
            ALARM_TYPE_SEM_ALARM = 0,
            ALARM_TYPE_SMART_DISK_FULL = 1,
            ALARM_TYPE_SMART_VIDEO_LOST = 2,
            ALARM_TYPE_SMART_MOTION_DETECT = 3,
            ALARM_TYPE_SMART_DISK_UNFORMAT = 4,
            ALARM_TYPE_SMART_DISK_ERROR = 5,
            ALARM_TYPE_SMART_TAMPER_PROOF = 6,
            ALARM_TYPE_SMART_VIDEO_TYPE = 7,
            ALARM_TYPE_SMART_ILLEGAL_ACCESS = 8,
            ALARM_TYPE_SMART_VIDEO_SIGNAL_ABNORMAL = 9,
            ALARM_TYPE_SMART_RECORD_SIGNAL_EXECPTION = 10,
            ALARM_TYPE_SMART_INTELLIGENT_SCENE_CHANGE = 11,
            ALARM_TYPE_SMART_RAID_EXECPTION = 12,
            ALARM_TYPE_SMART_REC_RESOLVING_NOT_MATCH = 13
        }

        /// <summary>Alarm message callback (lCommand selects the layout of pAlarmInfo).</summary>
        public delegate void MSGCallBack(int lCommand, NET_DVR_ALARMER* pAlarmer, sbyte* pAlarmInfo, uint dwBufLen, void* pUser);

        /// <summary>Decoded live-view frame callback: pBuf holds a YV12 frame of width x height.</summary>
        public delegate void DecodedFrameCallBack(IntPtr pBuf, int width, int height);

        /// <summary>What a successful login reports about the device.</summary>
        public class DeviceInfo
        {
            public string DeviceName = "";
            public string DeviceType = "";
            public string SerialNumber = "";
            public string FirmwareVersion = "";
            public int StartChannel;
            public int ChannelCount;
        }

        /// <summary>Milliseconds since start-up (wraps), like kernel32 GetTickCount.</summary>
        public static uint GetTickCount() => (uint)Environment.TickCount;

        public static uint NET_DVR_GetLastError() => lastError;

        /// <summary>Text of the last error, as a static ANSI string; pErrorNo (if not null) receives the code.</summary>
        public static sbyte* NET_DVR_GetErrorMsg(int* pErrorNo)
        {
            if (pErrorNo != null) *pErrorNo = (int)lastError;
            return (sbyte*)ErrorText;
        }

        private static int Fail(int result)
        {
            lastError = NET_DVR_SDK_UNAVAILABLE;
            return result;
        }

        /// <summary>Login: the user id (0 or more), or -1.</summary>
        public static int NET_DVR_Login(string sDVRIP, int wDVRPort, string sUserName, string sPassword, out DeviceInfo info)
        {
            info = null;
            return Fail(-1);
        }

        /// <summary>The calls below answer 1 on success, 0 on failure.</summary>
        public static int NET_DVR_Logout(int lUserID) => Fail(0);
        public static int NET_DVR_StopRealPlay(int lRealHandle) => Fail(0);
        public static int NET_DVR_FocusOnePush(int lUserID, int lChannel) => Fail(0);
        public static int NET_DVR_RebootDVR(int lUserID) => Fail(0);
        public static int NET_DVR_SetAlarmOut(int lUserID, int lAlarmOutPort, int lAlarmOutStatic) => Fail(0);
        public static int NET_DVR_PTZControl(int lRealHandle, uint dwPTZCommand, uint dwStop) => Fail(0);
        public static int NET_DVR_CloseAlarmChan(int lAlarmHandle) => Fail(0);

        /// <summary>Live view of a channel, frames through callback: the play handle, or -1.</summary>
        public static int NET_DVR_RealPlay(int lUserID, int lChannel, DecodedFrameCallBack callback) => Fail(-1);

        /// <summary>Alarm channel, messages through callback: the alarm handle, or -1.</summary>
        public static int NET_DVR_SetupAlarmChan(int lUserID, MSGCallBack callback, void* pUser) => Fail(-1);
    }
}
