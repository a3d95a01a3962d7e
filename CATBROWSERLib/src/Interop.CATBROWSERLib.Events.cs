/*
 * Completes this interop assembly: the pieces the other interop files name but do not hold.
 * _DCatbrowserEvents_Event is the .NET event view of the control's outgoing interface; the runtime
 * routes its add/remove calls on a COM object to _DCatbrowserEvents_EventProvider.
 * Catbrowser is the coclass interface (new Catbrowser() creates CatbrowserClass).
 * The provider's piece here binds the interface events to its add_/remove_ methods and releases
 * every sink on Dispose or finalization (C# may not call Finalize directly: CS0245).
 */
namespace CATBROWSERLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Gives the browser control a managed event surface wired to COM connection points. A handler
    /// added to an event on a Catbrowser object arrives at the provider's explicit accessor, which
    /// passes the delegate unchanged to the add_ or remove_ method of the same name. The same
    /// fifteen event names appear, in the same order, on the event interface, on CatbrowserClass
    /// and in the provider, so a new event needs an entry in all three places. Teardown goes
    /// through ReleaseAllSinks under a lock on the provider: it unadvises each stored sink by its
    /// cookie, then lets go of the connection point.
    /// </summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(_DCatbrowserEvents), typeof(_DCatbrowserEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _DCatbrowserEvents_Event
    {
        /// <summary>
        /// Each event here is implemented explicitly in the provider below, and CatbrowserClass
        /// declares an event of the same name and handler type; renaming or retyping one means
        /// changing all three.
        /// </summary>
        event _DCatbrowserEvents_debugMessageEventHandler debugMessage;
        event _DCatbrowserEvents_resizeEventHandler resize;
        event _DCatbrowserEvents_configUpdatedEventHandler configUpdated;
        event _DCatbrowserEvents_connectionCompleteEventHandler connectionComplete;
        event _DCatbrowserEvents_connectionDownEventHandler connectionDown;
        event _DCatbrowserEvents_ClickEventHandler Click;
        event _DCatbrowserEvents_generalErrorEventHandler generalError;
        event _DCatbrowserEvents_handleRingsForCameraEventHandler handleRingsForCamera;
        event _DCatbrowserEvents_handleReviewTimeEventHandler handleReviewTime;
        event _DCatbrowserEvents_handleRGBFrameEventHandler handleRGBFrame;
        event _DCatbrowserEvents_handleEventTriggeredEventHandler handleEventTriggered;
        event _DCatbrowserEvents_handleCameraStatusEventHandler handleCameraStatus;
        event _DCatbrowserEvents_handleFrameDumpedEventHandler handleFrameDumped;
        event _DCatbrowserEvents_handleAudioConfigEventHandler handleAudioConfig;
        event _DCatbrowserEvents_handleRGBImageEventHandler handleRGBImage;
    }

    /// <summary>
    /// The coclass interface: same Guid as its default interface _DCatbrowser.
    /// </summary>
    [ComImport]
    [Guid("A14035CB-89BA-4C62-8D70-56D72B47CAEA")]
    [CoClass(typeof(CatbrowserClass))]
    public interface Catbrowser : _DCatbrowser, _DCatbrowserEvents_Event
    {
    }

    /// <summary>
    /// The coclass's events; the runtime serves them through the event provider.
    /// </summary>
    public partial class CatbrowserClass
    {
        /// <summary>
        /// These events have no accessor bodies; extern leaves their implementation to the runtime,
        /// so subscribing here does not store the delegate in this class.
        /// </summary>
        public virtual extern event _DCatbrowserEvents_debugMessageEventHandler debugMessage;
        public virtual extern event _DCatbrowserEvents_resizeEventHandler resize;
        public virtual extern event _DCatbrowserEvents_configUpdatedEventHandler configUpdated;
        public virtual extern event _DCatbrowserEvents_connectionCompleteEventHandler connectionComplete;
        public virtual extern event _DCatbrowserEvents_connectionDownEventHandler connectionDown;
        public virtual extern event _DCatbrowserEvents_ClickEventHandler Click;
        public virtual extern event _DCatbrowserEvents_generalErrorEventHandler generalError;
        public virtual extern event _DCatbrowserEvents_handleRingsForCameraEventHandler handleRingsForCamera;
        public virtual extern event _DCatbrowserEvents_handleReviewTimeEventHandler handleReviewTime;
        public virtual extern event _DCatbrowserEvents_handleRGBFrameEventHandler handleRGBFrame;
        public virtual extern event _DCatbrowserEvents_handleEventTriggeredEventHandler handleEventTriggered;
        public virtual extern event _DCatbrowserEvents_handleCameraStatusEventHandler handleCameraStatus;
        public virtual extern event _DCatbrowserEvents_handleFrameDumpedEventHandler handleFrameDumped;
        public virtual extern event _DCatbrowserEvents_handleAudioConfigEventHandler handleAudioConfig;
        public virtual extern event _DCatbrowserEvents_handleRGBImageEventHandler handleRGBImage;
    }

    internal sealed partial class _DCatbrowserEvents_EventProvider
    {
        /// <summary>
        /// Explicit implementations make these events reachable only through a
        /// _DCatbrowserEvents_Event reference, not as public members of the provider; each accessor
        /// is a one-line forward, so any locking or sink bookkeeping lives in the add_ and remove_
        /// methods.
        /// </summary>
        event _DCatbrowserEvents_debugMessageEventHandler _DCatbrowserEvents_Event.debugMessage { add { add_debugMessage(value); } remove { remove_debugMessage(value); } }
        event _DCatbrowserEvents_resizeEventHandler _DCatbrowserEvents_Event.resize { add { add_resize(value); } remove { remove_resize(value); } }
        event _DCatbrowserEvents_configUpdatedEventHandler _DCatbrowserEvents_Event.configUpdated { add { add_configUpdated(value); } remove { remove_configUpdated(value); } }
        event _DCatbrowserEvents_connectionCompleteEventHandler _DCatbrowserEvents_Event.connectionComplete { add { add_connectionComplete(value); } remove { remove_connectionComplete(value); } }
        event _DCatbrowserEvents_connectionDownEventHandler _DCatbrowserEvents_Event.connectionDown { add { add_connectionDown(value); } remove { remove_connectionDown(value); } }
        event _DCatbrowserEvents_ClickEventHandler _DCatbrowserEvents_Event.Click { add { add_Click(value); } remove { remove_Click(value); } }
        event _DCatbrowserEvents_generalErrorEventHandler _DCatbrowserEvents_Event.generalError { add { add_generalError(value); } remove { remove_generalError(value); } }
        event _DCatbrowserEvents_handleRingsForCameraEventHandler _DCatbrowserEvents_Event.handleRingsForCamera { add { add_handleRingsForCamera(value); } remove { remove_handleRingsForCamera(value); } }
        event _DCatbrowserEvents_handleReviewTimeEventHandler _DCatbrowserEvents_Event.handleReviewTime { add { add_handleReviewTime(value); } remove { remove_handleReviewTime(value); } }
        event _DCatbrowserEvents_handleRGBFrameEventHandler _DCatbrowserEvents_Event.handleRGBFrame { add { add_handleRGBFrame(value); } remove { remove_handleRGBFrame(value); } }
        event _DCatbrowserEvents_handleEventTriggeredEventHandler _DCatbrowserEvents_Event.handleEventTriggered { add { add_handleEventTriggered(value); } remove { remove_handleEventTriggered(value); } }
        event _DCatbrowserEvents_handleCameraStatusEventHandler _DCatbrowserEvents_Event.handleCameraStatus { add { add_handleCameraStatus(value); } remove { remove_handleCameraStatus(value); } }
        event _DCatbrowserEvents_handleFrameDumpedEventHandler _DCatbrowserEvents_Event.handleFrameDumped { add { add_handleFrameDumped(value); } remove { remove_handleFrameDumped(value); } }
        event _DCatbrowserEvents_handleAudioConfigEventHandler _DCatbrowserEvents_Event.handleAudioConfig { add { add_handleAudioConfig(value); } remove { remove_handleAudioConfig(value); } }
        event _DCatbrowserEvents_handleRGBImageEventHandler _DCatbrowserEvents_Event.handleRGBImage { add { add_handleRGBImage(value); } remove { remove_handleRGBImage(value); } }

        /// <summary>
        /// Runs on the finalizer thread when the provider is collected, so connection points are
        /// unadvised even if the owner never released them.
        /// </summary>
        ~_DCatbrowserEvents_EventProvider()
        {
            // Called here without a disposing flag, so it must neither throw nor depend on other
            // managed objects that may already be finalized.
            ReleaseAllSinks();
        }

        /// <summary>
        /// Unadvises every remaining sink and releases the connection point; safe to call twice.
        /// </summary>
        private void ReleaseAllSinks()
        {
            // Monitor.Enter sets this to true only once the lock is actually held, so the finally
            // block never calls Exit on a lock it does not own.
            bool taken = false;
            try
            {
                // Locking on the provider itself keeps this release from interleaving with any
                // other code that locks the same object.
                System.Threading.Monitor.Enter(this, ref taken);
                // A null connection point means the sinks were already released (or never set up),
                // so a second call, from Dispose and then the finalizer, returns without touching
                // anything.
                if (this.m_ConnectionPoint == null)
                {
                    return;
                }
                // Each sink helper holds the cookie its Advise call returned; that cookie is the
                // only handle Unadvise accepts.
                foreach (_DCatbrowserEvents_SinkHelper pSink in this.m_aEventSinkHelpers)
                {
                    // Unadvising stops the COM source from calling into this sink, which would
                    // otherwise keep receiving events after release.
                    this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                }
                // Drops this runtime wrapper's reference to the COM connection point now instead
                // of waiting for garbage collection.
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                // Clearing both fields makes the null check above end every later call
                // immediately.
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Any exception from Unadvise or ReleaseComObject is caught and discarded above,
                // so nothing escapes to the finalizer thread, where an unhandled exception would
                // end the process.
                if (taken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
    }
}
