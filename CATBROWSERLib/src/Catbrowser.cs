/*
 * Declares the event dispinterface that a COM viewer control calls on its host, plus one delegate
 * per event whose signature mirrors the matching interface method. Calls arrive through IDispatch,
 * so each event is identified by its DispId rather than by its name or position. Strings cross the
 * boundary as BSTRs, and numbers arrive as the 16-bit or 32-bit integers declared. A managed sink
 * implementing this interface, or a wrapper exposing the delegate-typed events, must keep every
 * signature identical, or the dispatch call cannot bind its arguments.
 */
namespace CATBROWSERLib
{
    using System.Runtime.InteropServices;


    /// <summary>
    /// ComImport marks the interface as defined outside managed code, so the runtime gives it no
    /// managed implementation of its own and matches it to the control by the GUID below.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("47C7AEDC-FC5A-46C9-AC8B-90F8CEAA4EA0")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface _DCatbrowserEvents
    {

        /// <summary>
        /// DispIds 1 to 14 and -600 must each stay unique, because the dispatcher finds a member by
        /// its id alone.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void debugMessage([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);

        /// <summary>
        /// Width and height are shorts, so each can carry at most 32767; handleRGBImage declares
        /// its dimensions as uint instead.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void resize(short width, short height);

        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void configUpdated();

        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void connectionComplete();

        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void connectionDown(short reason);

        /// <summary>
        /// -600 is the standard stock DISPID for Click, so hosts that already handle stock events
        /// recognize it without custom wiring.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-600)]
        void Click();

        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void generalError(short error_code, short sub0, short sub1);

        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void handleRingsForCamera(short camera_number, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string rings);

        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void handleReviewTime(int tstamp, short dto);

        /// <summary>
        /// The data string is a BSTR passed by reference, so a handler can assign a new string and
        /// the marshaler returns it to the caller.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void handleRGBFrame([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string data, short width, short height, int tstamp, int tstamp_ns, short dto);

        [System.Runtime.InteropServices.DispIdAttribute(10)]
        void handleEventTriggered(short event_number, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string event_name, short ring_number, int tstamp, short dto, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string cameras);

        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void handleCameraStatus(short camera, bool up, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string camera_name);

        [System.Runtime.InteropServices.DispIdAttribute(12)]
        void handleFrameDumped([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename, int tstamp, int tstamp_ns, short dto, short width, short height);

        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void handleAudioConfig([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string inputs, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string outputs);

        /// <summary>
        /// This event passes the frame as an int data_ref with unsigned dimensions and timestamps,
        /// unlike the string and signed values that handleRGBFrame uses.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        void handleRGBImage(int data_ref, uint width, uint height, uint tstamp, uint tstamp_ns, short dto);
    }

    /// <summary>
    /// ComVisible(false) hides these delegates from COM, so they serve only managed subscribers,
    /// and each must match the interface method whose name follows the prefix.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_debugMessageEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_resizeEventHandler(short width, short height);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_configUpdatedEventHandler();

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_connectionCompleteEventHandler();

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_connectionDownEventHandler(short reason);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_ClickEventHandler();

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_generalErrorEventHandler(short error_code, short sub0, short sub1);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_handleRingsForCameraEventHandler(short camera_number, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string rings);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_handleReviewTimeEventHandler(int tstamp, short dto);

    /// <summary>
    /// The ref on data must stay so that this delegate keeps matching handleRGBFrame; without it, a
    /// sink could not forward that call to a handler of this type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_handleRGBFrameEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string data, short width, short height, int tstamp, int tstamp_ns, short dto);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_handleEventTriggeredEventHandler(short event_number, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string event_name, short ring_number, int tstamp, short dto, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string cameras);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_handleCameraStatusEventHandler(short camera, bool up, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string camera_name);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_handleFrameDumpedEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename, int tstamp, int tstamp_ns, short dto, short width, short height);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_handleAudioConfigEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string inputs, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string outputs);

    /// <summary>
    /// The unsigned parameter types are kept to match handleRGBImage, since a signed variant would
    /// no longer share that method's signature.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DCatbrowserEvents_handleRGBImageEventHandler(int data_ref, uint width, uint height, uint tstamp, uint tstamp_ns, short dto);
}
