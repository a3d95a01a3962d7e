/*
 * Base of every video source (file, Nuuo stream, Milestone, Cathexis, Hik, Dahua). A source's
 * capture callback wraps each frame in a VideoFrameClass and hands it to EnqueuePendingFrame,
 * which only queues it, so the capture thread returns at once. The thread started by
 * StartProcessingPendingFrames takes the frames in order and raises NewFrameReceived for each,
 * so subscribers (recognition, display) run on that thread. When the subscribers fall behind, the
 * oldest queued frame is dropped to keep the latency bounded. Errors reach subscribers through
 * ErrorEvent with a log level, or go to the global log when nobody subscribes.
 */
using System.Collections.Generic;
using System.Threading;
using LPRCommon.LPR;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.VideoSource
{
    public abstract class VideoSourceClass
    {
        public delegate void FrameReceivedCB(object sender, VideoFrameClass frame);
        public delegate void ErrorEventCB(object sender, LogLevelEnum level, string Message);

        public event FrameReceivedCB NewFrameReceived;
        public event ErrorEventCB ErrorEvent;

        /// <summary>
        /// Frames waiting for the processing thread; beyond this count the oldest is dropped.
        /// </summary>
        public int MaxPendingFrames { get; set; } = 10;

        /// <summary>
        /// Frames dropped because the queue was full.
        /// </summary>
        public int DroppedFrames { get; protected set; }

        private readonly Queue<VideoFrameClass> PendingFrames = new Queue<VideoFrameClass>();
        private readonly object PendingFramesLock = new object();
        private TrackedThread PendingFramesThread;
        private volatile bool StopPendingFramesThread;

        protected void EnqueuePendingFrame(VideoFrameClass frame)
        {
            if (frame == null)
                return;

            lock (PendingFramesLock)
            {
                while (PendingFrames.Count >= MaxPendingFrames && PendingFrames.Count > 0)
                {
                    PendingFrames.Dequeue();
                    DroppedFrames++;
                }
                PendingFrames.Enqueue(frame);
                Monitor.Pulse(PendingFramesLock);
            }
        }

        /// <summary>
        /// Starts the thread that raises NewFrameReceived for queued frames; a running one is kept.
        /// </summary>
        protected void StartProcessingPendingFrames()
        {
            lock (PendingFramesLock)
            {
                if (PendingFramesThread != null && PendingFramesThread.IsAlive)
                    return;

                StopPendingFramesThread = false;
                PendingFramesThread = new TrackedThread(ProcessPendingFrames);
                PendingFramesThread.Name = GetType().Name + " frames";
                PendingFramesThread.Start();
            }
        }

        /// <summary>
        /// Stops the processing thread (waiting up to 2 s, never from itself) and drops queued frames.
        /// </summary>
        protected void StopProcessingPendingFrames()
        {
            TrackedThread thread;
            lock (PendingFramesLock)
            {
                StopPendingFramesThread = true;
                PendingFrames.Clear();
                Monitor.PulseAll(PendingFramesLock);
                thread = PendingFramesThread;
                PendingFramesThread = null;
            }

            if (thread != null && thread.Thread != Thread.CurrentThread)
                thread.Join(2000);
        }

        private void ProcessPendingFrames()
        {
            while (!StopPendingFramesThread)
            {
                VideoFrameClass frame = null;
                lock (PendingFramesLock)
                {
                    if (PendingFrames.Count == 0)
                        Monitor.Wait(PendingFramesLock, 100);
                    if (!StopPendingFramesThread && PendingFrames.Count > 0)
                        frame = PendingFrames.Dequeue();
                }

                if (frame == null)
                    continue;

                try
                {
                    FireNewFrameReceived(frame);
                }
                catch (System.Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, GetType().Name + ": error handling a frame.", ex);
                }
            }
        }

        protected void FireNewFrameReceived(VideoFrameClass frame)
        {
            FrameReceivedCB handler = NewFrameReceived;
            if (handler != null)
                handler(this, frame);
        }

        protected void FireErrorEvent(LogLevelEnum level, string Message)
        {
            ErrorEventCB handler = ErrorEvent;
            if (handler != null)
                handler(this, level, Message);
            else
                GlobalErrorHandler.LogMessage(level, Message);
        }
    }
}
