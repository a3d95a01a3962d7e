// Stand-in for the Dahua PlaySDK decoder wrapper (PlaySDK): the vendor decoder is a native Windows library not in
// the repo. Holds what the Dahua video connector and LPR camera (011) call. There is no decoder, so every play
// command answers false and the display callback is never called.
using System;

namespace PlaySDK
{
    public enum PLAY_COMMAND { OpenStream, Start, Stop, CloseStream, InputData, SET_SRCBUF }

    public enum PLAY_MODE { STREAME_REALTIME }

    public delegate void DisplayCBFun(int nPort, IntPtr pBuf, int nSize, int nWidth, int nHeight, int nStamp, int nType, int nReserved);

    public static class NETPlay
    {
        public static bool NETPlayControl(PLAY_COMMAND command, int port, IntPtr data = default(IntPtr), uint size = 0, uint bufferSize = 0)
        {
            return false;
        }

        public static bool NETSetStreamOpenMode(int port, PLAY_MODE mode) { return false; }

        public static bool NETSetDisplayCallBack(int port, DisplayCBFun callback) { return false; }
    }
}

