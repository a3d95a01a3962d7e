/*
 * Declares a COM interface for asking a COM object which commands it supports and running them by
 * command group and ID.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Aldedor.COM.IOleCommandTarget
{
    /// <summary>
    /// The runtime obtains this interface from a COM object by its GUID, so the GUID and method
    /// order must match the native layout.
    /// </summary>
    [ComImport, ComVisible(true), System.Runtime.InteropServices.Guid("b722bccb-4e68-101b-a2bc-00aa00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleCommandTarget
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT instead of throwing, so callers must check the
        /// returned int.
        /// </summary>
        [PreserveSig()]
        int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD[] prgCmds, ref System.IntPtr pCmdText);
        /// <summary>
        /// pvaIn and pvaOut marshal as VARIANTs for command arguments and results.
        /// </summary>
        [PreserveSig()]
        int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdExecOpt, ref object pvaIn, ref object pvaOut);
    }
}
