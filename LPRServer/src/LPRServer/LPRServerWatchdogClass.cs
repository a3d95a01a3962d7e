/*
 * Watches the UI thread from a background thread. Once a second it posts a small heartbeat to the
 * watched form (by default the first open form that has a window) and records when the UI thread
 * runs it. When a posted heartbeat has gone unanswered for FailureWaitTime seconds the UI is taken
 * as hung: the watchdog logs it, raises UIHung and calls Program.Restart once, which starts a new
 * copy of the server that kills this one. While no form is open, nothing is measured.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRServer
{
    public class LPRServerWatchdogClass
    {
        /// <summary>
        /// Seconds a heartbeat may stay unanswered before the UI counts as hung.
        /// </summary>
        public int FailureWaitTime { get; set; }

        /// <summary>
        /// Milliseconds between heartbeats.
        /// </summary>
        public int CheckInterval { get; set; }

        /// <summary>
        /// The form whose thread is watched; when null, the first open form with a window.
        /// </summary>
        public Control WatchedForm { get; set; }

        /// <summary>
        /// Raised on the watchdog thread when a hung UI is detected, before the restart. Setting
        /// Handled stops the restart.
        /// </summary>
        public event EventHandler<UIHungEventArgs> UIHung;

        public class UIHungEventArgs : EventArgs
        {
            public double SecondsUnanswered;
            public bool Handled;
        }

        protected TrackedThread WatchThread;
        protected volatile bool bWatching;
        protected DateTime LastResponse;
        protected bool HeartbeatPending;
        protected readonly object StateLock = new object();

        public LPRServerWatchdogClass()
        {
            FailureWaitTime = 60;
            CheckInterval = 1000;
        }

        public void StartWatching()
        {
            if (bWatching)
                return;
            bWatching = true;
            lock (StateLock)
            {
                LastResponse = DateTime.Now;
                HeartbeatPending = false;
            }
            WatchThread = new TrackedThread(new ThreadStart(WatchLoop));
            WatchThread.Name = "LPR Server watchdog";
            WatchThread.Thread.IsBackground = true;
            WatchThread.Start();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Watchdog started, failure wait time " + FailureWaitTime.ToString() + "s.");
        }

        public void StopWatching()
        {
            bWatching = false;
            if (WatchThread != null && Thread.CurrentThread != WatchThread.Thread)
                WatchThread.Join(CheckInterval * 2);
            WatchThread = null;
        }

        protected Control FindForm()
        {
            Control c = WatchedForm;
            if (c != null)
                return (c.IsHandleCreated && !c.IsDisposed) ? c : null;
            try
            {
                FormCollection forms = Application.OpenForms;
                for (int i = 0; i < forms.Count; i++)
                {
                    Form f = forms[i];
                    if (f != null && f.IsHandleCreated && !f.IsDisposed)
                        return f;
                }
            }
            catch (Exception)
            {
                // The collection changed while it was read; try again next time.
            }
            return null;
        }

        protected void WatchLoop()
        {
            while (bWatching)
            {
                Thread.Sleep(CheckInterval);
                if (!bWatching)
                    break;

                Control form = FindForm();
                double unanswered;
                lock (StateLock)
                {
                    if (form == null)
                    {
                        LastResponse = DateTime.Now;
                        HeartbeatPending = false;
                        continue;
                    }
                    if (!HeartbeatPending)
                    {
                        HeartbeatPending = true;
                        LastResponse = DateTime.Now;
                        try
                        {
                            form.BeginInvoke(new MethodInvoker(Heartbeat));
                        }
                        catch (Exception)
                        {
                            // The window went away between the check and the post.
                            HeartbeatPending = false;
                        }
                        continue;
                    }
                    unanswered = DateTime.Now.Subtract(LastResponse).TotalSeconds;
                }

                if (unanswered > FailureWaitTime)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "Watchdog: user interface has not responded for " + ((int)unanswered).ToString() + " seconds.");
                    bWatching = false;
                    UIHungEventArgs args = new UIHungEventArgs { SecondsUnanswered = unanswered };
                    try
                    {
                        if (UIHung != null)
                            UIHung(this, args);
                        if (!args.Handled)
                            Program.Restart();
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "Watchdog restart failed: " + ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread.
        /// </summary>
        protected void Heartbeat()
        {
            lock (StateLock)
            {
                LastResponse = DateTime.Now;
                HeartbeatPending = false;
            }
        }
    }
}
