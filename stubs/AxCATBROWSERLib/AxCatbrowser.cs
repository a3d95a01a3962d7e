/*
 * Stand-in for AxCatbrowser, the Windows Forms wrapper of the Cathexis CatBrowser ActiveX video
 * control. The ActiveX control is not available here, and an AxHost subclass throws under Mono as
 * soon as its handle is created, so this is a plain Control that hosts no COM object: it connects
 * to nothing, reports no cameras and raises no event by itself. Events reach handlers only through
 * AxCatbrowserEventMulticaster, which calls the RaiseOn* methods below. Holds only the members the
 * suite uses (designer code, CathexisVideoServer, the multicaster).
 */
namespace AxCATBROWSERLib
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class AxCatbrowser : Control, ISupportInitialize
    {
        public event _DCatbrowserEvents_debugMessageEventHandler debugMessage;
        public event _DCatbrowserEvents_resizeEventHandler resizeEvent;
        public event EventHandler configUpdated;
        public event EventHandler connectionComplete;
        public event _DCatbrowserEvents_connectionDownEventHandler connectionDown;
        public event EventHandler ClickEvent;
        public event _DCatbrowserEvents_generalErrorEventHandler generalError;
        public event _DCatbrowserEvents_handleRingsForCameraEventHandler handleRingsForCamera;
        public event _DCatbrowserEvents_handleReviewTimeEventHandler handleReviewTime;
        public event _DCatbrowserEvents_handleRGBFrameEventHandler handleRGBFrame;
        public event _DCatbrowserEvents_handleEventTriggeredEventHandler handleEventTriggered;
        public event _DCatbrowserEvents_handleCameraStatusEventHandler handleCameraStatus;
        public event _DCatbrowserEvents_handleFrameDumpedEventHandler handleFrameDumped;
        public event _DCatbrowserEvents_handleAudioConfigEventHandler handleAudioConfig;
        public event _DCatbrowserEvents_handleRGBImageEventHandler handleRGBImage;

        /// <summary>
        /// The designer's saved control state; kept as given (null too), there is no control to apply it to.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxHost.State OcxState { get; set; }

        public void BeginInit() { }

        public void EndInit() { }

        // The control's methods: with no control behind them, nothing is connected, started or listed.
        public virtual void connectUnit(string ip, short port, string login, string password) { }

        public virtual void disconnect() { }

        public virtual short startLive(short camera, string format, string res) { return 0; }

        public virtual void enableCaptureRGBFrames() { }

        public virtual void stop() { }

        public virtual short numCameras() { return 0; }

        public virtual short cameraNumber(short offset) { return 0; }

        public virtual string cameraName(short camera) { return string.Empty; }

        internal void RaiseOndebugMessage(object sender, _DCatbrowserEvents_debugMessageEvent e) { debugMessage?.Invoke(sender, e); }

        internal void RaiseOnresizeEvent(object sender, _DCatbrowserEvents_resizeEvent e) { resizeEvent?.Invoke(sender, e); }

        internal void RaiseOnconfigUpdated(object sender, EventArgs e) { configUpdated?.Invoke(sender, e); }

        internal void RaiseOnconnectionComplete(object sender, EventArgs e) { connectionComplete?.Invoke(sender, e); }

        internal void RaiseOnconnectionDown(object sender, _DCatbrowserEvents_connectionDownEvent e) { connectionDown?.Invoke(sender, e); }

        internal void RaiseOnClickEvent(object sender, EventArgs e) { ClickEvent?.Invoke(sender, e); }

        internal void RaiseOngeneralError(object sender, _DCatbrowserEvents_generalErrorEvent e) { generalError?.Invoke(sender, e); }

        internal void RaiseOnhandleRingsForCamera(object sender, _DCatbrowserEvents_handleRingsForCameraEvent e) { handleRingsForCamera?.Invoke(sender, e); }

        internal void RaiseOnhandleReviewTime(object sender, _DCatbrowserEvents_handleReviewTimeEvent e) { handleReviewTime?.Invoke(sender, e); }

        internal void RaiseOnhandleRGBFrame(object sender, _DCatbrowserEvents_handleRGBFrameEvent e) { handleRGBFrame?.Invoke(sender, e); }

        internal void RaiseOnhandleEventTriggered(object sender, _DCatbrowserEvents_handleEventTriggeredEvent e) { handleEventTriggered?.Invoke(sender, e); }

        internal void RaiseOnhandleCameraStatus(object sender, _DCatbrowserEvents_handleCameraStatusEvent e) { handleCameraStatus?.Invoke(sender, e); }

        internal void RaiseOnhandleFrameDumped(object sender, _DCatbrowserEvents_handleFrameDumpedEvent e) { handleFrameDumped?.Invoke(sender, e); }

        internal void RaiseOnhandleAudioConfig(object sender, _DCatbrowserEvents_handleAudioConfigEvent e) { handleAudioConfig?.Invoke(sender, e); }

        internal void RaiseOnhandleRGBImage(object sender, _DCatbrowserEvents_handleRGBImageEvent e) { handleRGBImage?.Invoke(sender, e); }
    }
}
