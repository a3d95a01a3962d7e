// Stand-in for the Uniview NETDEV SDK and its C# helper (namespace LPRCommon.LPR.CameraLPR.Unv.NETSDKHelper):
// the vendor SDK is a native Windows library and its helper is not in the repo. Holds what UnvLPRCameraClass (011)
// calls. Init succeeds (1), but no camera can be reached: Login returns IntPtr.Zero, so no picture arrives.
using System;
using System.Runtime.InteropServices;

namespace LPRCommon.LPR.CameraLPR.Unv.NETSDKHelper
{
    public struct NETDEV_DEVICE_INFO_S { }

    public class NETDEVSDK
    {
        /// <summary>Error code of the last failed call: the device could not be reached.</summary>
        const int ErrorConnectFailed = -1;
        static int lastError;

        public static IntPtr m_lpDevHandle = IntPtr.Zero;
        public static IntPtr m_lpTmsPicHandle = IntPtr.Zero;
        public static IntPtr m_oPicHandleMap = IntPtr.Zero;
        public static IntPtr m_oPlayHandleMap = IntPtr.Zero;

        public struct NETDEV_PIC_DATA_S
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] szCarPlate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] szPassTime;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] szTollgateID;
            public int ulPicNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public int[] aulDataLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public IntPtr[] apcData;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public int[] aulLPRRect;
        }

        public struct NETDEV_TMS_PARKINGSTATUS_S { }

        public delegate void NETDEV_ParkStatusReportCallBack_PF(IntPtr lpUserID, uint ulReportType, IntPtr pParam, IntPtr lpUserData);
        public delegate void NETDEV_PIC_UPLOAD_PF(ref NETDEV_PIC_DATA_S pstPicData, IntPtr lpUserData);
        public delegate void NETDEV_PARKING_STATUS_PF(IntPtr lpFindHandle, ref NETDEV_TMS_PARKINGSTATUS_S pstParkStatusData, IntPtr lpUserData);

        public static int NETDEV_Init() { return 1; }

        public static IntPtr NETDEV_Login(string ip, short port, string username, string password, ref NETDEV_DEVICE_INFO_S deviceInfo)
        {
            lastError = ErrorConnectFailed;
            return IntPtr.Zero;
        }

        public static int NETDEV_GetLastError() { return lastError; }

        public static int NETDEV_Logout(IntPtr handle) { return handle == IntPtr.Zero ? 0 : 1; }

        public static int NETDEV_SetParkStatusCallBack(IntPtr handle, NETDEV_ParkStatusReportCallBack_PF callback, IntPtr userData) { return 0; }

        public static IntPtr NETDEV_StartPicStream(IntPtr handle, IntPtr hWnd, bool bReserved, string reserved,
            NETDEV_PIC_UPLOAD_PF callback, IntPtr userData)
        {
            return IntPtr.Zero;
        }

        public static int NETDEV_SetParkingStatusCB(IntPtr handle, NETDEV_PARKING_STATUS_PF callback, IntPtr userData) { return 0; }
    }
}
