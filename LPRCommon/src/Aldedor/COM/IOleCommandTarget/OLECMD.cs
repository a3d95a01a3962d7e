/*
 * The OLECMD record that IOleCommandTarget.QueryStatus fills: one command ID and the flags saying
 * whether that command is supported and enabled.
 */
using System.Runtime.InteropServices;

namespace Aldedor.COM.IOleCommandTarget
{
    [StructLayout(LayoutKind.Sequential)]
    public struct OLECMD
    {
        public uint cmdID;
        public uint cmdf;
    }
}
