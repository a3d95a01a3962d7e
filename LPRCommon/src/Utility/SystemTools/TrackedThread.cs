/*
 * Wraps a Thread so that every instance created is recorded in one static list until its work
 * ends. Each constructor registers the wrapper immediately, before Start is called. The private
 * start methods run the caller's delegate and remove the wrapper in a finally block, and Abort and
 * Interrupt remove it as well. Count, ThreadList and ThreadListClone read the shared list under a
 * lock on the list itself.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Runtime.InteropServices;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Utility.SystemTools
{
    public class TrackedThread
    {
        private readonly Thread thread;
        private readonly ParameterizedThreadStart start1;
        private readonly ThreadStart start2;
        /// <summary>
        /// Shared across all instances; all code here that touches it locks the list itself.
        /// </summary>
        private static readonly IList<TrackedThread> threadList = new List<TrackedThread>();

        /// <summary>
        /// Set only by StartThread, to the operating-system thread ID from GetCurrentThreadId.
        /// Threads started through the parameterized delegate keep 0.
        /// </summary>
        public uint ThreadID { get; set; }
        
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                try
                {
                    thread.Name = value;

                }
                catch (Exception)
                {
                    //thread name can only be set once
                }
            }
        }

        /// <summary>
        /// Returns the Name of this thread and the method that created it
        /// </summary>
        public string FullName
        {
            get
            {
                // CreatingMethod is filled in only by the ThreadStart constructor, so other
                // instances show just Name.
                if (CreatingMethod.Length > 0)
                {
                    return CreatingMethod + "::" + Name;
                }
                else
                {
                    return Name;
                }
            }
        }

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        private string CreatingMethod = "";
        private string CreatingClass = "";
        protected string _name;
        public TrackedThread(ParameterizedThreadStart start)
        {
            start1 = start;
            thread = new Thread(StartThreadParameterized);
            lock (threadList)
            {
                threadList.Add(this);
            }
        }

        public TrackedThread(ThreadStart start)
        {
            StackTrace st = new StackTrace();
            // Frame 1 is the method that called this constructor; for example, a creator named
            // InitCamera gives a FullName of InitCamera::Worker.
            CreatingMethod = st.GetFrame(1).GetMethod().Name;

            start2 = start;
            thread = new Thread(StartThread);
            lock (threadList)
            {
                threadList.Add(this);
            }
        }

        public TrackedThread(ParameterizedThreadStart start, int maxStackSize)
        {          
            start1 = start;
            thread = new Thread(StartThreadParameterized, maxStackSize);
            lock (threadList)
            {
                threadList.Add(this);
            }
        }

        public TrackedThread(ThreadStart start, int maxStackSize)
        {
            start2 = start;
            thread = new Thread(StartThread, maxStackSize);
            lock (threadList)
            {
                threadList.Add(this);
            }
        }

        public static int Count
        {
            get
            {
                lock (threadList)
                    return threadList.Count;
            }
        }

        public static IEnumerable<TrackedThread> ThreadList
        {
            get
            {
                // Wraps a copy taken under the lock, so readers outside it can enumerate while
                // threads come and go.
                lock (threadList)
                    return new ReadOnlyCollection<TrackedThread>(new List<TrackedThread>(threadList));
            }
        }

        public static List<TrackedThread> ThreadListClone
        {
            get
            {
                // A snapshot copy taken under the lock, skipping null entries, which does not
                // change as threads come and go.
                lock (threadList)
                {
                    List<TrackedThread> CloneList = new List<TrackedThread>();
                    foreach (TrackedThread mainThread in threadList)
                    {
                        if (mainThread != null)
                        {
                            CloneList.Add(mainThread);
                        }
                    }
                    return CloneList;
                }
            }
        }

        public Thread Thread
        {
            get
            {
                return thread;
            }
        }

        private void StartThreadParameterized(object obj)
        {
            try
            {
                start1.Invoke(obj);
            }
            finally
            {
                // Runs even when the delegate throws, so a failed thread still leaves the list.
                lock (threadList)
                {
                    threadList.Remove(this);
                }
            }
        }



        private void StartThread()
        {
            try
            {
                // Recorded inside the new thread, so this is the ID of the worker rather than of
                // the caller of Start.
                try { ThreadID = GetCurrentThreadId(); }
                catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException) { } // no kernel32 (Mono on Linux): ThreadID stays 0
                start2.Invoke();
            }
            finally
            {
                lock (threadList)
                {
                    threadList.Remove(this);
                }
            }
        }

        public void Start()
        {
            Thread.Start();
        }

        public void Abort()
        {
            try
            {
                // The entry is removed when the call returns or throws, whether or not the thread
                // has actually stopped yet.
                Thread.Abort();
            }
            finally
            {
                lock (threadList)
                {
                    threadList.Remove(this);
                }
            }
        }

        public void Interrupt()
        {
            try
            {
                // The entry is dropped immediately, without waiting for the interrupted thread to
                // finish.
                Thread.Interrupt();
            }
            finally
            {
                lock (threadList)
                {
                    threadList.Remove(this);
                }
            }
        }

        public bool Join(int milliseconds)
        {
            // Returns false if the thread is still running when the timeout expires.
            return Thread.Join(milliseconds);
        }

        public bool IsAlive
        {
            get { return thread.IsAlive; }
        }
    }
}
