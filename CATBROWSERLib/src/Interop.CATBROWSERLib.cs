/*
 * Each method of the _DCatbrowserEvents interface checks whether its matching public delegate
 * field holds a handler and, if it does, calls that handler with the same arguments in the same
 * order. Events raised through the interface then reach whatever code has assigned those fields. A
 * field that is still null means the event is dropped without any error. The helper keeps no other
 * state beyond one integer, which starts at zero.
 */
namespace CATBROWSERLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Marked hidden in the type library and given no class interface, so COM clients see only the
    /// implemented _DCatbrowserEvents interface.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    sealed public class _DCatbrowserEvents_SinkHelper: _DCatbrowserEvents
    {
        /// <summary>
        /// Delegate fields are public and start null; assigning one attaches a handler, and
        /// combining delegates with += lets several handlers run for one event.
        /// </summary>
        public _DCatbrowserEvents_debugMessageEventHandler m_debugMessageDelegate;
        public _DCatbrowserEvents_resizeEventHandler m_resizeDelegate;
        public _DCatbrowserEvents_configUpdatedEventHandler m_configUpdatedDelegate;
        public _DCatbrowserEvents_connectionCompleteEventHandler m_connectionCompleteDelegate;
        public _DCatbrowserEvents_connectionDownEventHandler m_connectionDownDelegate;
        public _DCatbrowserEvents_ClickEventHandler m_ClickDelegate;
        public _DCatbrowserEvents_generalErrorEventHandler m_generalErrorDelegate;
        public _DCatbrowserEvents_handleRingsForCameraEventHandler m_handleRingsForCameraDelegate;
        public _DCatbrowserEvents_handleReviewTimeEventHandler m_handleReviewTimeDelegate;
        public _DCatbrowserEvents_handleRGBFrameEventHandler m_handleRGBFrameDelegate;
        public _DCatbrowserEvents_handleEventTriggeredEventHandler m_handleEventTriggeredDelegate;
        public _DCatbrowserEvents_handleCameraStatusEventHandler m_handleCameraStatusDelegate;
        public _DCatbrowserEvents_handleFrameDumpedEventHandler m_handleFrameDumpedDelegate;
        public _DCatbrowserEvents_handleAudioConfigEventHandler m_handleAudioConfigDelegate;
        public _DCatbrowserEvents_handleRGBImageEventHandler m_handleRGBImageDelegate;
        /// <summary>
        /// Set to 0 by the constructor and never read or changed by anything in this class.
        /// </summary>
        public Int32 m_dwCookie;
        /// <summary>
        /// Every forwarding method follows this shape: a null field skips the call, and any
        /// exception thrown by a handler propagates back to whoever raised the event.
        /// </summary>
        public void debugMessage (System.String a){ if (m_debugMessageDelegate != null) {m_debugMessageDelegate((System.String) a);} return;}
        public void resize (short a, short b){ if (m_resizeDelegate != null) {m_resizeDelegate((System.Int16) a, (System.Int16) b);} return;}
        public void configUpdated (){ if (m_configUpdatedDelegate != null) {m_configUpdatedDelegate();} return;}
        public void connectionComplete (){ if (m_connectionCompleteDelegate != null) {m_connectionCompleteDelegate();} return;}
        public void connectionDown (short a){ if (m_connectionDownDelegate != null) {m_connectionDownDelegate((System.Int16) a);} return;}
        public void Click (){ if (m_ClickDelegate != null) {m_ClickDelegate();} return;}
        public void generalError (short a, short b, short c){ if (m_generalErrorDelegate != null) {m_generalErrorDelegate((System.Int16) a, (System.Int16) b, (System.Int16) c);} return;}
        /// <summary>
        /// The short and the string pass through unchanged; each cast is to the type the argument
        /// already has.
        /// </summary>
        public void handleRingsForCamera (short a, System.String b){ if (m_handleRingsForCameraDelegate != null) {m_handleRingsForCameraDelegate((System.Int16) a, (System.String) b);} return;}
        public void handleReviewTime (Int32 a, short b){ if (m_handleReviewTimeDelegate != null) {m_handleReviewTimeDelegate((System.Int32) a, (System.Int16) b);} return;}
        /// <summary>
        /// The string is passed by reference, so a handler may assign a new string to it and the
        /// caller of handleRGBFrame receives that new value back in a.
        /// </summary>
        public void handleRGBFrame (ref System.String a, short b, short c, Int32 d, Int32 e, short f){ if (m_handleRGBFrameDelegate != null) {m_handleRGBFrameDelegate(ref a, (System.Int16) b, (System.Int16) c, (System.Int32) d, (System.Int32) e, (System.Int16) f);} return;}
        public void handleEventTriggered (short a, System.String b, short c, Int32 d, short e, System.String f){ if (m_handleEventTriggeredDelegate != null) {m_handleEventTriggeredDelegate((System.Int16) a, (System.String) b, (System.Int16) c, (System.Int32) d, (System.Int16) e, (System.String) f);} return;}
        public void handleCameraStatus (short a, bool b, System.String c){ if (m_handleCameraStatusDelegate != null) {m_handleCameraStatusDelegate((System.Int16) a, (System.Boolean) b, (System.String) c);} return;}
        public void handleFrameDumped (System.String a, Int32 b, Int32 c, short d, short e, short f){ if (m_handleFrameDumpedDelegate != null) {m_handleFrameDumpedDelegate((System.String) a, (System.Int32) b, (System.Int32) c, (System.Int16) d, (System.Int16) e, (System.Int16) f);} return;}
        public void handleAudioConfig (System.String a, System.String b){ if (m_handleAudioConfigDelegate != null) {m_handleAudioConfigDelegate((System.String) a, (System.String) b);} return;}
        /// <summary>
        /// The four uint values keep their unsigned type when forwarded, so values above
        /// Int32.MaxValue reach the handler intact.
        /// </summary>
        public void handleRGBImage (Int32 a, uint b, uint c, uint d, uint e, short f){ if (m_handleRGBImageDelegate != null) {m_handleRGBImageDelegate((System.Int32) a, (System.UInt32) b, (System.UInt32) c, (System.UInt32) d, (System.UInt32) e, (System.Int16) f);} return;}
        
        /// <summary>
        /// Internal, so only code in this assembly can create the helper; it starts with the
        /// integer at 0 and no handlers attached.
        /// </summary>
        internal _DCatbrowserEvents_SinkHelper() { m_dwCookie = 0; m_debugMessageDelegate = null;m_resizeDelegate = null;m_configUpdatedDelegate = null;m_connectionCompleteDelegate = null;m_connectionDownDelegate = null;m_ClickDelegate = null;m_generalErrorDelegate = null;m_handleRingsForCameraDelegate = null;m_handleReviewTimeDelegate = null;m_handleRGBFrameDelegate = null;m_handleEventTriggeredDelegate = null;m_handleCameraStatusDelegate = null;m_handleFrameDumpedDelegate = null;m_handleAudioConfigDelegate = null;m_handleRGBImageDelegate = null; }
    }
}
