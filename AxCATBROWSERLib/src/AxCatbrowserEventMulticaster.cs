/*
 * Implements the viewer component's event interface and turns each notification into a call on the
 * owning AxCatbrowser. Each method packs its arguments into a matching event object, or an empty
 * EventArgs when there are none, and hands the parent as sender with that object to the parent's
 * matching Raise method. The only state kept is the parent reference, which must be set through
 * the constructor before any notification arrives. The RGB frame notification alone writes a value
 * back to its caller once handlers have run.
 */
namespace AxCATBROWSERLib
{
    using System;

    /// <summary>
    /// ClassInterfaceType.None stops COM from generating a class interface, so callers reach these
    /// methods only through the implemented event interface.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxCatbrowserEventMulticaster : CATBROWSERLib._DCatbrowserEvents
    {
        /// <summary>
        /// Every method dereferences this field, so a null parent makes the first notification
        /// throw NullReferenceException.
        /// </summary>
        private AxCatbrowser parent;

        public AxCatbrowserEventMulticaster(AxCatbrowser parent)
        {
            this.parent = parent;
        }

        public virtual void debugMessage(string msg)
        {
            _DCatbrowserEvents_debugMessageEvent e = new _DCatbrowserEvents_debugMessageEvent(msg);
            parent.RaiseOndebugMessage(parent, e);
        }

        public virtual void resize(short width, short height)
        {
            _DCatbrowserEvents_resizeEvent e = new _DCatbrowserEvents_resizeEvent(width, height);
            parent.RaiseOnresizeEvent(parent, e);
        }

        public virtual void configUpdated()
        {
            // Argument-less notifications follow this pattern: a new, empty EventArgs per call, so
            // no instance is shared between raises.
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnconfigUpdated(parent, e);
        }

        public virtual void connectionComplete()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnconnectionComplete(parent, e);
        }

        public virtual void connectionDown(short reason)
        {
            _DCatbrowserEvents_connectionDownEvent e = new _DCatbrowserEvents_connectionDownEvent(reason);
            parent.RaiseOnconnectionDown(parent, e);
        }

        public virtual void Click()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnClickEvent(parent, e);
        }

        public virtual void generalError(short error_code, short sub0, short sub1)
        {
            // The three shorts are forwarded unchanged and in order; no check or mapping happens
            // here.
            _DCatbrowserEvents_generalErrorEvent e = new _DCatbrowserEvents_generalErrorEvent(error_code, sub0, sub1);
            parent.RaiseOngeneralError(parent, e);
        }

        public virtual void handleRingsForCamera(short camera_number, string rings)
        {
            _DCatbrowserEvents_handleRingsForCameraEvent e = new _DCatbrowserEvents_handleRingsForCameraEvent(camera_number, rings);
            parent.RaiseOnhandleRingsForCamera(parent, e);
        }

        public virtual void handleReviewTime(int tstamp, short dto)
        {
            _DCatbrowserEvents_handleReviewTimeEvent e = new _DCatbrowserEvents_handleReviewTimeEvent(tstamp, dto);
            parent.RaiseOnhandleReviewTime(parent, e);
        }

        /// <summary>
        /// data is taken by reference so that a handler's result can flow back to the caller.
        /// </summary>
        public virtual void handleRGBFrame(ref System.String data, short width, short height, int tstamp, int tstamp_ns, short dto)
        {
            _DCatbrowserEvents_handleRGBFrameEvent e = new _DCatbrowserEvents_handleRGBFrameEvent(data, width, height, tstamp, tstamp_ns, dto);
            parent.RaiseOnhandleRGBFrame(parent, e);
            // Copies back whatever a handler stored in e.data; without this step a replacement
            // string would be lost. If no handler touches it, the original value is written back
            // unchanged.
            data = e.data;
        }

        public virtual void handleEventTriggered(short event_number, string event_name, short ring_number, int tstamp, short dto, string cameras)
        {
            _DCatbrowserEvents_handleEventTriggeredEvent e = new _DCatbrowserEvents_handleEventTriggeredEvent(event_number, event_name, ring_number, tstamp, dto, cameras);
            parent.RaiseOnhandleEventTriggered(parent, e);
        }

        public virtual void handleCameraStatus(short camera, bool up, string camera_name)
        {
            _DCatbrowserEvents_handleCameraStatusEvent e = new _DCatbrowserEvents_handleCameraStatusEvent(camera, up, camera_name);
            parent.RaiseOnhandleCameraStatus(parent, e);
        }

        public virtual void handleFrameDumped(string filename, int tstamp, int tstamp_ns, short dto, short width, short height)
        {
            _DCatbrowserEvents_handleFrameDumpedEvent e = new _DCatbrowserEvents_handleFrameDumpedEvent(filename, tstamp, tstamp_ns, dto, width, height);
            parent.RaiseOnhandleFrameDumped(parent, e);
        }

        public virtual void handleAudioConfig(string inputs, string outputs)
        {
            _DCatbrowserEvents_handleAudioConfigEvent e = new _DCatbrowserEvents_handleAudioConfigEvent(inputs, outputs);
            parent.RaiseOnhandleAudioConfig(parent, e);
        }

        /// <summary>
        /// Unlike handleRGBFrame, the pixels arrive only as the int data_ref with unsigned sizes
        /// and times, and nothing is written back.
        /// </summary>
        public virtual void handleRGBImage(int data_ref, uint width, uint height, uint tstamp, uint tstamp_ns, short dto)
        {
            _DCatbrowserEvents_handleRGBImageEvent e = new _DCatbrowserEvents_handleRGBImageEvent(data_ref, width, height, tstamp, tstamp_ns, dto);
            parent.RaiseOnhandleRGBImage(parent, e);
        }

    }
}
