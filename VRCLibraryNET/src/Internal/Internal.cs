/*
 * Helpers of the library's own: the streamers' error codes, the live rescale argument and a
 * struct-to-bytes packer for such arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace VRCLibrary.NET.Internal
{
    /// <summary>Codes the live streamer returns; the shared ones equal VRC.DeviceControllerReturnType.</summary>
    public enum errorCode
    {
        NoError = VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK,
        ServerResponseWithError = VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_SERVER_ERROR,
        /// <summary>A poll that brought no buffer; the stream goes on.</summary>
        TimeOut = VRC.DeviceControllerReturnType.DSTATUS_OPERATION_COMPLETED,
        StreamerInvalidLiveRescaledSize = 8,
        InternalError = 9,
    }

    /// <summary>Live rescale argument: width and height in pixels, multiples of 4.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Type_Image_Size
    {
        public int width;
        public int height;
    }

    public static class Utils
    {
        public static class StructParser
        {
            /// <summary>Copies the struct's marshalled bytes into bytes; false if it cannot be marshalled.</summary>
            public static bool GetBytesFromStruct<T>(ref byte[] bytes, T value) where T : struct
            {
                IntPtr ptr = IntPtr.Zero;
                try
                {
                    int size = Marshal.SizeOf(typeof(T));
                    byte[] result = new byte[size];
                    ptr = Marshal.AllocHGlobal(size);
                    Marshal.StructureToPtr(value, ptr, false);
                    Marshal.Copy(ptr, result, 0, size);
                    bytes = result;
                    return true;
                }
                catch (ArgumentException)
                {
                    return false;
                }
                finally
                {
                    if (ptr != IntPtr.Zero) Marshal.FreeHGlobal(ptr);
                }
            }
        }
    }
}
