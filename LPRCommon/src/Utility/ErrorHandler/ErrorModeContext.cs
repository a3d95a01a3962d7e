using System;
using System.Runtime.InteropServices;

namespace LPRCommon.Utility.ErrorHandler
{
    /// <summary>
    /// Sets the process error mode (Windows SetErrorMode) so that a crash shows no dialog box.
    /// LogExceptions is this suite's own flag: unhandled exceptions are logged, not shown.
    /// On other systems there is no error mode and the call does nothing.
    /// </summary>
    public static class ErrorModeContext
    {
        [Flags]
        public enum ErrorModes : uint
        {
            SYSTEM_DEFAULT = 0x0,
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000,
            LogExceptions = SEM_FAILCRITICALERRORS | SEM_NOGPFAULTERRORBOX,
        }

        [DllImport("kernel32.dll")]
        private static extern ErrorModes SetErrorMode(ErrorModes uMode);

        public static void SetErrorMode(ErrorModes mode, bool unused = false)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetErrorMode(mode);
        }
    }
}
