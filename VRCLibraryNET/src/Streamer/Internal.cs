/*
 * Decoding helpers of the streamers. The class is named Internal so VRCDiagnosticLive's
 * Internal.diagSubBuffer calls bind here before the namespace VRCLibrary.NET.Internal.
 */
using ntcpsdk.NET;

namespace VRCLibrary.NET.Streamer
{
    internal static class Internal
    {
        /// <summary>Copies the sub-buffer under code into target; target is untouched on a nonzero return.</summary>
        internal static int diagSubBuffer(ref byte[] target, byte[] buffer, int code)
        {
            byte[] sub = null;
            int ret = BufferInterface.Interpreter_GetBuffer(ref sub, code, buffer);
            if (ret == 0) target = sub;
            return ret;
        }
    }
}
