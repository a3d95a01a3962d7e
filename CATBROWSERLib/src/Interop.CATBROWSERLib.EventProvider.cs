/*
 * Subscribes .NET delegates to a COM control's outgoing event interface and unsubscribes them
 * through the control's connection point. The constructor keeps the control as a connection point
 * container, and the first add_ call runs Init to look up the single connection point that every
 * event type here shares. Each add_ call creates its own sink object, registers it with Advise,
 * stores the returned cookie and the one delegate in that sink, and appends the sink to a shared
 * list. Each remove_ call finds the first sink holding an equal delegate, calls Unadvise with its
 * cookie, and releases the connection point once the list would become empty, so the next add_
 * starts over with Init. All add_ and remove_ calls lock on this instance, so they are serialized
 * against each other.
 */
namespace CATBROWSERLib {
    internal sealed partial class _DCatbrowserEvents_EventProvider : _DCatbrowserEvents_Event, System.IDisposable {

        /// <summary>
        /// The control, cast to IConnectionPointContainer in the constructor; Init asks it for the
        /// connection point again after each full teardown, so this reference is never cleared
        /// here.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// One entry per live subscription, across all event types together. Its Count drives
        /// teardown: when the last entry is removed, the whole connection is released. It is null
        /// before the first add_ and after that teardown, and remove_ methods treat null as having
        /// nothing to remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Null means not connected, and add_ methods test this field, not the list, to decide
        /// whether Init must run. It is only non-null while the list is also non-null, because Init
        /// sets both and teardown clears both.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        
        /// <summary>
        /// Called from the add_ methods while they hold the lock and only when m_ConnectionPoint is
        /// null. It always creates a fresh, empty sink list, so any earlier list is never reused
        /// after teardown.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Identifier of the outgoing interface that the container is asked for;
            // FindConnectionPoint takes it by reference, which is why it sits in a local.
            System.Guid tmp = new System.Guid(new byte[] {
                        220,
                        174,
                        199,
                        71,
                        90,
                        252,
                        201,
                        70,
                        172,
                        139,
                        144,
                        248,
                        206,
                        170,
                        78,
                        160});
            // A failing HRESULT from the control becomes an exception here, leaving
            // m_ConnectionPoint null and the list unchanged, so the calling add_ registers nothing
            // and a later add_ retries Init.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            // The out value already has this type, so the cast only assigns it; from here on every
            // Advise and Unadvise goes through this one connection point.
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            // Created after the lookup succeeds, so a failed lookup never leaves a list without a
            // connection point.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Adding the same delegate twice creates two sinks with two cookies, so the handler runs
        /// twice per event until remove_debugMessage has been called twice.
        /// </summary>
        public void add_debugMessage(_DCatbrowserEvents_debugMessageEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            // Monitor.Enter sets this flag to true only once the lock is actually taken, so the
            // finally block exits only a lock that this call holds.
            bool bInitAndAdvise_11 = false;
            try {
                // Locking on this instance serializes every add_ and remove_ method, because all
                // of them share m_ConnectionPoint and the sink list.
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_11);
                // The first subscription of any event type, or the first after the last one was
                // removed, connects here; later calls reuse the existing connection point.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // A new sink per subscription, so each delegate has its own cookie and can be
                // unadvised without touching the others.
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                // Registers the sink with the control. If Advise throws, the sink is never added
                // to the list and no cookie is stored, so remove_ cannot find it later.
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                // The cookie is the only handle Unadvise accepts, so it must be kept on the sink
                // that remove_ will find.
                pSink.m_dwCookie = cookie;
                // Only this field is set, which is how remove_debugMessage recognizes this sink
                // among sinks for other event types in the same list.
                pSink.m_debugMessageDelegate = pDelegate;
                // Added last, so the list holds only sinks whose Advise succeeded.
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                // When Enter throws before taking the lock, the flag stays false and Exit is
                // skipped, because exiting a monitor that is not held would throw.
                if ((bInitAndAdvise_11 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes at most one subscription per call: the first sink whose debugMessage delegate
        /// equals pDelegate. An unknown or null delegate matches nothing and the call does nothing.
        /// A sink with a null delegate here belongs to another event type and is skipped.
        /// </summary>
        public void remove_debugMessage(_DCatbrowserEvents_debugMessageEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            // As in the add_ methods, true only after the lock has been taken.
            bool bUnadvise_15 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_15);
                // Null means no connection has been made yet, or the last subscription was already
                // removed, so there is nothing to unadvise.
                if ((this.m_aEventSinkHelpers != null)) {
                    // The count before removal decides whether this is the last subscription; it
                    // is read once so that RemoveAt inside the loop cannot change the bound.
                    oldCount = this.m_aEventSinkHelpers.Count;
                    // The loop always breaks right after the one removal, so the index shift
                    // caused by RemoveAt never affects which entry is visited next.
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // Delegate equality compares target and method, so a newly created
                        // delegate for the same instance method still matches the one that was
                        // added.
                        if ((((pSink.m_debugMessageDelegate != null)
                                    && (pSink.m_debugMessageDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            // Taken out of the list before Unadvise, so if Unadvise throws, the
                            // list already no longer holds this sink.
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            // Tells the control to stop calling this sink, using the cookie Advise
                            // returned for it.
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            // Example: with three sinks, removing one leaves two and the
                            // connection stays open; with one sink, oldCount is 1, so the code
                            // falls through to teardown.
                            if ((oldCount > 1)) {
                                break;
                            }
                            // Runs only when the removed sink was the last subscription of any
                            // event type, dropping this wrapper's reference to the connection
                            // point.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            // Nulling this field makes the next add_ of any event run Init again.
                            this.m_ConnectionPoint = null;
                            // Nulling the list makes later remove_ calls return at once until a
                            // new add_ connects again.
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_15 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Same subscription sequence as for debugMessage, but the delegate is stored in the resize
        /// field of the new sink.
        /// </summary>
        public void add_resize(_DCatbrowserEvents_resizeEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_17 = false;
            try {
                // The same lock as every other add_ and remove_, so a resize subscription cannot
                // interleave with teardown from another event type.
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_17);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                // remove_resize matches only on this field.
                pSink.m_resizeDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_17 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Finds the first sink with an equal resize delegate; removing it can release the
        /// connection shared with every other event type when it is the last one.
        /// </summary>
        public void remove_resize(_DCatbrowserEvents_resizeEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_21 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_21);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_resizeDelegate != null)
                                    && (pSink.m_resizeDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            // Removal from the list comes before Unadvise, as in
                            // remove_debugMessage.
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            // More than one sink before removal means other subscriptions, of any
                            // event type, still need the connection point.
                            if ((oldCount > 1)) {
                                break;
                            }
                            // Last subscription gone: the connection point is released and both
                            // fields are cleared below.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_21 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// A third event type on the same connection point and the same sink list; only the
        /// configUpdated field of the new sink is set.
        /// </summary>
        public void add_configUpdated(_DCatbrowserEvents_configUpdatedEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_23 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_23);
                // Init runs only when no subscription of any type exists yet.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                // Each Advise yields a separate cookie, even when an equal delegate is already
                // subscribed.
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                pSink.m_configUpdatedDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_23 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Unsubscribes one configUpdated handler; no matching sink leaves everything unchanged.
        /// </summary>
        public void remove_configUpdated(_DCatbrowserEvents_configUpdatedEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_27 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_27);
                if ((this.m_aEventSinkHelpers != null)) {
                    // Counts sinks of all event types, not just configUpdated ones.
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_configUpdatedDelegate != null)
                                    && (pSink.m_configUpdatedDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            // Example: a configUpdated sink and a resize sink exist; removing the
                            // first gives oldCount 2, so it breaks and the resize sink stays
                            // connected.
                            if ((oldCount > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_27 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a connectionComplete handler with its own sink and cookie, connecting first
        /// if no subscription exists.
        /// </summary>
        public void add_connectionComplete(_DCatbrowserEvents_connectionCompleteEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_29 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_29);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                // The cookie is written into the local before it is copied to the sink, so a sink
                // never holds a cookie from a failed Advise.
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                // Set after Advise succeeds, so the sink is complete only once it is added to the
                // list below.
                pSink.m_connectionCompleteDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_29 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one connectionComplete subscription and disconnects entirely when it was the
        /// only one left.
        /// </summary>
        public void remove_connectionComplete(_DCatbrowserEvents_connectionCompleteEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_33 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_33);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // The null check skips sinks made for other event types, whose
                        // connectionComplete field was never set.
                        if ((((pSink.m_connectionCompleteDelegate != null)
                                    && (pSink.m_connectionCompleteDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            if ((oldCount > 1)) {
                                break;
                            }
                            // Reached only when oldCount was 1, which means the list is empty
                            // after RemoveAt.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_33 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscription path for connectionDown; identical in lock, lazy Init, Advise and list
        /// order to the other add_ methods.
        /// </summary>
        public void add_connectionDown(_DCatbrowserEvents_connectionDownEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_35 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_35);
                // A failure in Init propagates from here, and the finally block still releases the
                // lock.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                // The one delegate field this sink carries.
                pSink.m_connectionDownDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_35 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Matches on the connectionDown field only, and removes at most one sink even when several
        /// hold equal delegates.
        /// </summary>
        public void remove_connectionDown(_DCatbrowserEvents_connectionDownEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_39 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_39);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_connectionDownDelegate != null)
                                    && (pSink.m_connectionDownDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            // Taken out before the cookie is released.
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            // Break at once so that the captured oldCount bound is never used
                            // after the list has shrunk.
                            if ((oldCount > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_39 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a Click handler through the shared connection point.
        /// </summary>
        public void add_Click(_DCatbrowserEvents_ClickEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_41 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_41);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                // Registers the new sink before storing the cookie and delegate; if this throws,
                // nothing is added.
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                pSink.m_ClickDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_41 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the first sink whose Click delegate equals pDelegate.
        /// </summary>
        public void remove_Click(_DCatbrowserEvents_ClickEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_45 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_45);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // Two sinks with equal Click delegates are removed one per call, first one
                        // in list order first.
                        if ((((pSink.m_ClickDelegate != null)
                                    && (pSink.m_ClickDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            if ((oldCount > 1)) {
                                break;
                            }
                            // The connection point is released only on the last removal; earlier
                            // removals keep it alive for the remaining sinks.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_45 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a generalError handler with its own sink and cookie.
        /// </summary>
        public void add_generalError(_DCatbrowserEvents_generalErrorEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_47 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_47);
                // Lazy connection, shared with all other event types.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                pSink.m_generalErrorDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_47 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Unsubscribes one generalError handler and tears down the connection if it was the last
        /// subscription.
        /// </summary>
        public void remove_generalError(_DCatbrowserEvents_generalErrorEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_51 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_51);
                // Null list: nothing was ever subscribed, or everything has already been removed.
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_generalErrorDelegate != null)
                                    && (pSink.m_generalErrorDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            if ((oldCount > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            // After this, both shared fields are null until some add_ runs Init
                            // again.
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_51 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handleRingsForCamera handler; the sink keeps only this delegate and the
        /// cookie.
        /// </summary>
        public void add_handleRingsForCamera(_DCatbrowserEvents_handleRingsForCameraEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_53 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_53);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                // The control gets a separate advise for each subscription, so it calls every
                // subscribed sink on its own.
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                pSink.m_handleRingsForCameraDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_53 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the first sink holding an equal handleRingsForCamera delegate.
        /// </summary>
        public void remove_handleRingsForCamera(_DCatbrowserEvents_handleRingsForCameraEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_57 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_57);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_handleRingsForCameraDelegate != null)
                                    && (pSink.m_handleRingsForCameraDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            // The list shrinks before Unadvise, as in every remove_ method here.
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            if ((oldCount > 1)) {
                                break;
                            }
                            // Only reached when this removal emptied the list.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_57 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handleReviewTime handler with its own sink, under the shared lock.
        /// </summary>
        public void add_handleReviewTime(_DCatbrowserEvents_handleReviewTimeEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_59 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_59);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                // A failure here leaves the list without the new sink, while any connection set up
                // by Init above stays in place.
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                pSink.m_handleReviewTimeDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_59 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one handleReviewTime subscription and releases the connection if none remain.
        /// </summary>
        public void remove_handleReviewTime(_DCatbrowserEvents_handleReviewTimeEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_63 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_63);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_handleReviewTimeDelegate != null)
                                    && (pSink.m_handleReviewTimeDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            // Example: four sinks before removal give oldCount 4, so it breaks and
                            // three remain connected.
                            if ((oldCount > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_63 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handleRGBFrame handler with its own sink and cookie.
        /// </summary>
        public void add_handleRGBFrame(_DCatbrowserEvents_handleRGBFrameEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_65 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_65);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                // remove_handleRGBFrame looks only at this field when searching the list.
                pSink.m_handleRGBFrameDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_65 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the first sink whose handleRGBFrame delegate equals pDelegate; a null pDelegate
        /// never matches.
        /// </summary>
        public void remove_handleRGBFrame(_DCatbrowserEvents_handleRGBFrameEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_69 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_69);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_handleRGBFrameDelegate != null)
                                    && (pSink.m_handleRGBFrameDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            // The cookie stored by add_handleRGBFrame identifies this sink to the
                            // connection point.
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            if ((oldCount > 1)) {
                                break;
                            }
                            // Drops the shared connection point once no sink of any event type is
                            // left.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_69 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handleEventTriggered handler; connection setup happens here when nothing is
        /// subscribed yet.
        /// </summary>
        public void add_handleEventTriggered(_DCatbrowserEvents_handleEventTriggeredEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_71 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_71);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                // Stored after Advise and before the sink is added to the list.
                pSink.m_handleEventTriggeredDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_71 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one handleEventTriggered subscription, matching on delegate equality.
        /// </summary>
        public void remove_handleEventTriggered(_DCatbrowserEvents_handleEventTriggeredEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_75 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_75);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_handleEventTriggeredDelegate != null)
                                    && (pSink.m_handleEventTriggeredDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            // Other sinks, of any event type, keep the connection open.
                            if ((oldCount > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_75 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handleCameraStatus handler through the shared connection point.
        /// </summary>
        public void add_handleCameraStatus(_DCatbrowserEvents_handleCameraStatusEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_77 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_77);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                // One cookie per sink; equal delegates subscribed twice give two independent
                // registrations.
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                pSink.m_handleCameraStatusDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_77 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the first sink with an equal handleCameraStatus delegate and disconnects after
        /// the last one.
        /// </summary>
        public void remove_handleCameraStatus(_DCatbrowserEvents_handleCameraStatusEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_81 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_81);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_handleCameraStatusDelegate != null)
                                    && (pSink.m_handleCameraStatusDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            if ((oldCount > 1)) {
                                break;
                            }
                            // Reached with oldCount equal to 1, so no other subscriptions remain.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_81 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handleFrameDumped handler with its own sink.
        /// </summary>
        public void add_handleFrameDumped(_DCatbrowserEvents_handleFrameDumpedEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_83 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_83);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                // The field remove_handleFrameDumped compares against.
                pSink.m_handleFrameDumpedDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_83 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Unsubscribes one handleFrameDumped handler; with no matching sink it changes nothing.
        /// </summary>
        public void remove_handleFrameDumped(_DCatbrowserEvents_handleFrameDumpedEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_87 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_87);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_handleFrameDumpedDelegate != null)
                                    && (pSink.m_handleFrameDumpedDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            // The sink leaves the list first, then the control is told to stop
                            // calling it.
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            if ((oldCount > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_87 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handleAudioConfig handler, connecting first if no subscription exists.
        /// </summary>
        public void add_handleAudioConfig(_DCatbrowserEvents_handleAudioConfigEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_89 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_89);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                // Registration happens before the sink is added to the list, so the list never
                // holds an unregistered sink.
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                pSink.m_handleAudioConfigDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_89 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one handleAudioConfig subscription and releases the connection point when it was
        /// the last of any type.
        /// </summary>
        public void remove_handleAudioConfig(_DCatbrowserEvents_handleAudioConfigEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_93 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_93);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_handleAudioConfigDelegate != null)
                                    && (pSink.m_handleAudioConfigDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            // Example: a single sink gives oldCount 1, so the release below runs.
                            if ((oldCount > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_93 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handleRGBImage handler with its own sink and cookie, under the same lock as
        /// all other subscriptions.
        /// </summary>
        public void add_handleRGBImage(_DCatbrowserEvents_handleRGBImageEventHandler pDelegate) {
            _DCatbrowserEvents_SinkHelper pSink;
            int cookie;
            bool bInitAndAdvise_95 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bInitAndAdvise_95);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                pSink = new _DCatbrowserEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(pSink)), out cookie);
                pSink.m_dwCookie = cookie;
                // The only delegate field set on this sink; remove_handleRGBImage matches on it.
                pSink.m_handleRGBImageDelegate = pDelegate;
                this.m_aEventSinkHelpers.Add(((object)(pSink)));
            }
            finally {
                if ((bInitAndAdvise_95 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the first sink with an equal handleRGBImage delegate; an unmatched delegate
        /// leaves the connection and list as they were.
        /// </summary>
        public void remove_handleRGBImage(_DCatbrowserEvents_handleRGBImageEventHandler pDelegate) {
            int oldCount;
            int i;
            _DCatbrowserEvents_SinkHelper pSink;
            bool bUnadvise_99 = false;
            try {
                System.Threading.Monitor.Enter(this, ref bUnadvise_99);
                if ((this.m_aEventSinkHelpers != null)) {
                    oldCount = this.m_aEventSinkHelpers.Count;
                    for (i = 0; (i < oldCount); i = (i + 1)) {
                        pSink = ((_DCatbrowserEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((((pSink.m_handleRGBImageDelegate != null)
                                    && (pSink.m_handleRGBImageDelegate.Equals(pDelegate) != false))
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                            if ((oldCount > 1)) {
                                break;
                            }
                            // Last subscription removed: release the connection point, then clear
                            // both shared fields so the next add_ reconnects.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                if ((bUnadvise_99 == true)) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Only stores the control; no connection point is looked up until the first add_ call.
        /// </summary>
        public _DCatbrowserEvents_EventProvider(object cp) {
            // The cast throws if cp does not implement IConnectionPointContainer, so a provider
            // cannot be built for an object that has no connection points.
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(cp));
        }

        /// <summary>
        /// Dispose runs the finalizer logic directly, then removes the object from the finalization
        /// queue.
        /// </summary>
        public void Dispose() {
            // The sinks are released here, at disposal time instead of at garbage collection.
            this.ReleaseAllSinks();
            // After this, the garbage collector does not call the finalizer again for this
            // instance.
            System.GC.SuppressFinalize(this);
        }
    }
}
