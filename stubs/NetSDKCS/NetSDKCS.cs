// Stand-in for the Dahua NetSDK C# wrapper (NetSDKCS): the vendor SDK is a native Windows library not in the repo.
// Holds what the Dahua video connector and LPR camera (011) call. Init succeeds, but no device can be reached:
// Login returns IntPtr.Zero and leaves the device info empty, so no stream or analysis event ever arrives.
using System;
using System.Runtime.InteropServices;

namespace NetSDKCS
{
    public enum EM_LOGIN_SPAC_CAP_TYPE { TCP = 0 }
    public enum EM_RealPlayType { Realplay = 0 }
    public enum EM_REALPLAY_DISCONNECT_EVENT_TYPE { }
    public enum EM_EVENT_IVS_TYPE : uint { ALL = 0, TRAFFICJUNCTION = 1 }

    public delegate void fDisConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);
    public delegate void fRealDataCallBackEx(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, int param, IntPtr dwUser);
    public delegate void fRealPlayDisConnectCallBack(IntPtr lOperateHandle, EM_REALPLAY_DISCONNECT_EVENT_TYPE dwEventType, IntPtr param, IntPtr dwUser);
    public delegate int fAnalyzerDataCallBack(IntPtr lAnalyzerHandle, uint dwEventType, IntPtr pEventInfo, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser, int nSequence, IntPtr reserved);

    public struct NET_DEVICEINFO_Ex
    {
        public int nChanNum;
    }

    public struct NET_TIME_EX
    {
        public uint dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;
    }

    public struct NET_RECT
    {
        public int nLeft, nTop, nRight, nBottom;
    }

    public struct NET_OBJECT_INFO
    {
        public NET_RECT stuOriginalBoundingBox;
    }

    public struct NET_RESOLUTION_INFO
    {
        public ushort snWidth, snHight;
    }

    public struct NET_TRAFFIC_CAR_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szPlateNumber;
    }

    public struct NET_DEV_EVENT_TRAFFICJUNCTION_INFO
    {
        public NET_TIME_EX UTC;
        public NET_OBJECT_INFO stuObject;
        public NET_RESOLUTION_INFO stuResolution;
        public NET_TRAFFIC_CAR_INFO stTrafficCar;
    }

    public class NETClientExcetion : Exception
    {
        public NETClientExcetion(string message) : base(message) { }
    }

    public static class NETClient
    {
        public static bool Init(fDisConnectCallBack cbDisConnect, IntPtr dwUser, object initParam = null) { return true; }

        /// <summary>No device is reachable: answers IntPtr.Zero (login failed) with an empty device info.</summary>
        public static IntPtr Login(string ip, ushort port, string username, string password, EM_LOGIN_SPAC_CAP_TYPE type,
            IntPtr param, ref NET_DEVICEINFO_Ex deviceInfo)
        {
            deviceInfo = new NET_DEVICEINFO_Ex();
            return IntPtr.Zero;
        }

        public static bool Logout(IntPtr loginID) { return loginID != IntPtr.Zero; }

        public static IntPtr StartRealPlay(IntPtr loginID, int channel, IntPtr hWnd, EM_RealPlayType type, fRealDataCallBackEx cbRealData,
            fRealPlayDisConnectCallBack cbDisconnect, IntPtr dwUser, uint waitTime)
        {
            return IntPtr.Zero;
        }

        public static bool StopRealPlay(IntPtr realHandle) { return realHandle != IntPtr.Zero; }
    }

    public static class OriginalSDK
    {
        public static IntPtr CLIENT_RealLoadPictureEx(IntPtr lLoginID, int nChannelID, uint dwAlarmType, bool bNeedPicFile,
            fAnalyzerDataCallBack cbAnalyzerData, IntPtr dwUser, IntPtr reserved)
        {
            return IntPtr.Zero;
        }
    }
}
