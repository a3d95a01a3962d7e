/*
 * Acquires frames from one video source, chosen by the configured VideoSource string, and passes
 * every frame to LPRProcessor for plate recognition while sending a rate-limited copy to NewFrame
 * subscribers. Every source's frame callback ends in NewFrameForLPR. Raw frames from the
 * VideoCapture callback take a longer path: they are throttled, copied into ImageQueue, and
 * converted to BGR by a background thread before reaching the same sink. ApplySettings is the
 * single restart point. It stops every source, recomputes throttling and starts the configured
 * source, and it runs for UpdateSettings, for LPRProcessor's restart request and for the reconnect
 * timer. Each source object has its own lock, taken with a 500 ms TryEnter, and a lost connection
 * schedules a one-shot timer whose delay doubles up to a cap.
 */
using AxCATBROWSERLib;
using VALMENOVideoCapLib;
using VALMENO.LPR;
using Emgu.CV;
using Emgu.CV.Structure;
using HikVisionSupport;
using LPRCommon.Config;
using LPRCommon.UI.Video;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using LPRCommon.VideoSource;
using LPRCommon.VideoSource.Cathexis;
using LPRCommon.VideoSource.Dahua;
using LPRCommon.VideoSource.HikVision;
using LPRCommon.VideoSource.Milestone;
using LPRCommon.VideoSource.Nuuo;
using LPRCommon.VideoSource.VideoFile;
using NUUO_SDK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace LPRCommon.LPR
{
    public partial class ImageAquisitionAndProcessorClass
    {
        /// <summary>
        /// Its developer licence key is set in the constructor before any capture object is used.
        /// </summary>
        public VideoCaptureUtils utils = new VideoCaptureUtilsClass();
        /// <summary>
        /// Delay in milliseconds before the next reconnect attempt. It starts at 5000 and is
        /// doubled by each timer callback. ReconnectCamera clamps it to
        /// CameraReconnectInterval_Max, and it is reset to CameraReconnectInterval_Min whenever a
        /// source reports that capture is running or has stopped cleanly.
        /// </summary>
        protected int CameraReconnectTimerInterval = 5000;
        /// <summary>
        /// Lower and upper bounds for the reconnect delay, 15 s and 300 s.
        /// </summary>
        private int CameraReconnectInterval_Min = 15000;
        private int CameraReconnectInterval_Max = 300000;
        /// <summary>
        /// Raw frame copies from videocapture_FrameReceived waiting for ImageQueueProcessorThread.
        /// The producer stops adding at 20 entries, and StopVideoCapture clears the queue when it
        /// tears down VALMENOVideoCapture.
        /// </summary>
        protected Queue<ImageBufferClass> ImageQueue;
        protected TrackedThread ImageQueueProcessorThread;
        /// <summary>
        /// Set by Shutdown. The processor thread checks it once per loop, so it exits after the
        /// frame it is working on or after its current 50 ms sleep.
        /// </summary>
        protected bool EndImageQueueProcessorThread;
        protected LPRProcessorClass LPRProcessor;
        protected object LPRProcessorLock;
        private DataServerWorkerThread DSWorkerThread;
        private VideoFrameDisplayControl videoDisplayControl;
        /// <summary>
        /// Set to true at the very start of Shutdown, before capture is stopped.
        /// </summary>
        protected Boolean bShutdownStarted;
        /// <summary>
        /// True while the active source reports that capture is running. The reconnect callback
        /// only calls ApplySettings while this is false.
        /// </summary>
        protected Boolean bCapturingVideo;
        /// <summary>
        /// Added to LPRProcessor.LostFrames to give DroppedFrames.
        /// </summary>
        protected int InternalDroppedFrames;
        /// <summary>
        /// Render throttle for SendFrameUpdate. FrameRenderInterval is in milliseconds, 1000 /
        /// RenderFrameRate, so a RenderFrameRate of 10 gives 100 ms between frames sent to
        /// NewFrame.
        /// </summary>
        private Stopwatch FrameRateTimer;
        private float FrameRenderInterval;
        /// <summary>
        /// One-shot timer for the pending reconnect attempt. ReconnectCamera replaces it, so at
        /// most one attempt is scheduled at a time.
        /// </summary>
        protected System.Threading.Timer ReconnectCameraTimer;
        /// <summary>
        /// True from the moment a reconnect is scheduled until a source reports capture running or
        /// stopped.
        /// </summary>
        protected bool bInReconnectionState;
        protected DateTime LastFrameReceivedTime;

        /// <summary>
        /// Managed copy of one captured frame. Data holds Height * Stride bytes laid out as
        /// PixelFormat describes, so ProcessImageFrame can work on it after the capture callback
        /// has returned.
        /// </summary>
        protected class ImageBufferClass
        {
            public byte[] Data;
            public int Width;
            public int Height;
            public int Stride;
            public int TimeStamp;
            public PixelFormatEnum PixelFormat;
        }

        /// <summary>
        /// Each source field below is null when that source is not in use. Each one is guarded by
        /// its paired lock object, always taken with a 500 ms Monitor.TryEnter.
        /// </summary>
        protected NuuoVideoServer NuuoServer;
        protected object NuuoServerLock;

        protected VideoCapture VALMENOVideoCapture;
        protected IPCameraClass VALMENOVideoCaptureCamera;
        protected Object VALMENOVideoCaptureLock;
        /// <summary>
        /// FPSTimer has run since construction and is restarted for every accepted raw frame.
        /// MinimumTimeBetweenFramesInMilliseconds is recalculated by ApplySettings as 1000 /
        /// FramesPerSecond.
        /// </summary>
        protected Stopwatch FPSTimer;
        protected int MinimumTimeBetweenFramesInMilliseconds;

        protected MilestoneServer MilestoneServer;
        protected object MilestoneServerLock;

        protected LPRCommon.VideoSource.HikVision.HikVisionChannel HikChannel;
        protected object HikChannelLock;

        protected CathexisVideoServer CathexisServer;
        protected object CathexisServerLock;
        /// <summary>
        /// The ActiveX browser control set through CathexisAXControl. It is handed to every new
        /// CathexisServer in ConnectToCathexisServer.
        /// </summary>
        protected AxCatbrowser CathexisControl;

        protected DahuaConnectorClass DahuaConnector;
        protected object DahuaConnectorLock;

        protected VideoFileClass VideoFile;

        private static int count;

        #region "Events"

        /// <summary>
        /// Raised with user-facing text when a NuuoServer connection or stream fails to connect.
        /// </summary>
        public event ErrorMessageEventHandler ErrorMessageHandler;
        public delegate void ErrorMessageEventHandler(String msg);

        /// <summary>
        /// Raised from SendFrameUpdate, at most once per FrameRenderInterval when a render frame
        /// rate is configured.
        /// </summary>
        public event NewFrameEventHandler NewFrame;
        public delegate void NewFrameEventHandler(Image<Bgr, byte> image);

        /// <summary>
        /// Relays each plate string from LPRProcessor.NewNumberPlateDetected.
        /// </summary>
        public event NewLPRDetectionEventHandler NewLPRDetection;
        public delegate void NewLPRDetectionEventHandler(string Numberplate);

        /// <summary>
        /// Relays motion level, detection flag and trigger level after the display overlay has been
        /// updated.
        /// </summary>
        public event NewLPRMotionDetectionEventHandler NewLPRMotionDetection;
        public delegate void NewLPRMotionDetectionEventHandler(float level, bool MotionDetected, float MotionTriggerLevel);

        /// <summary>
        /// Raised through FireCriticalError, for example when a NuuoServer stream reports
        /// out-of-memory frame loss.
        /// </summary>
        public event CriticalErrorEventHandler CriticalError;
        public delegate void CriticalErrorEventHandler(string message);


        #endregion "Events"

        #region "Properties"

        /// <summary>
        /// Display control
        /// </summary>
        public VideoFrameDisplayControl DisplayControl
        {
            get { return videoDisplayControl; }
            set { videoDisplayControl = value; }
        }

        public AxCatbrowser CathexisAXControl
        {
            // Write-only. The control is only stored here and takes effect the next time a
            // cathexis source is connected, so it must be set before ApplySettings or
            // StartVideoCapture picks that source.
            set
            {
                SetCathexisControl(value);
            }
        }

        /// <summary>
        /// incoming frame queue size
        /// </summary>
        public int LPRFrameQueueSize
        {
            get
            {
                // Reads straight from LPRProcessor, so this and the two properties below can only
                // be read before Shutdown, which sets LPRProcessor to null.
                return LPRProcessor.FrameQueueSize;
            }
        }

        /// <summary>
        /// Modified to include frames internally discarded by the system
        /// </summary>
        public int DroppedFrames
        {
            get
            {
                // Frames lost inside the LPR processor plus frames this class counts as discarded.
                return (LPRProcessor.LostFrames + InternalDroppedFrames);
            }
        }

        /// <summary>
        /// Maximum allowable frame queue size. If the queue grows bigger than this then frames will be dropped
        /// </summary>
        public int MaxFrameBufferSize
        {
            get
            {
                return LPRProcessor.MaxFrameBufferSize;
            }
        }

        #endregion "Properties"

        /// <summary>
        /// Imported from gdi32 to free GDI object handles such as HBITMAPs.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Builds the processing pipeline in dependency order. The data server worker starts first
        /// because LPRProcessor is constructed with it. Processor handlers are attached before
        /// LPRProcessor.Start so no event is missed. The queue and its consumer thread come last.
        /// No video source is connected here; the caller has to call ApplySettings or
        /// StartVideoCapture.
        /// </summary>
        public ImageAquisitionAndProcessorClass(CameraConfig camera, DataServerConnectionConfig dataserver)
        {
            // A failure to set the licence key is logged as critical, and construction carries on.
            try
            {
                utils.SetDeveloperLicenseKey("YOUR-VALMENO-LICENSE-KEY");
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
            }

            bShutdownStarted = false;
            videoDisplayControl = null;

            FrameRateTimer = new Stopwatch();

            NuuoServerLock = new object();
            MilestoneServerLock = new object();

            VALMENOVideoCaptureLock = new object();
            HikChannelLock = new object();
            CathexisServerLock = new object();
            DahuaConnectorLock = new object();
            FPSTimer = new Stopwatch();
            // Started immediately so the first raw frame already passes the minimum-gap check.
            FPSTimer.Start();

            MilestoneServer = null;
            NuuoServer = null;
            HikChannel = null;
            DahuaConnector = null;
            CathexisServer = null;
            VideoFile = null;
            VALMENOVideoCapture = null;

            DSWorkerThread = new DataServerWorkerThread();
            DSWorkerThread.Config = dataserver;
            DSWorkerThread.Start();

            LPRProcessorLock = new object();
            LPRProcessor = new LPRProcessorClass(DSWorkerThread);
            LPRProcessor.Config = camera;
            LPRProcessor.NewNumberPlateDetected += new LPRProcessorClass.NewNumberPlateEventHandler(LPRThread_NewNumberPlateDetected);
            LPRProcessor.MotionDetectionLevel += new LPRProcessorClass.MotionDetectionLevelHandler(LPRThread_MotionDetectionLevel);
            LPRProcessor.RestartVideoFeed += new LPRProcessorClass.RestartVideoFeedEventHandler(LPRThread_RestartVideoFeed);
            LPRProcessor.Start();

            ImageQueue = new Queue<ImageBufferClass>();
            EndImageQueueProcessorThread = false;
            // Single consumer of ImageQueue. It dequeues and converts one frame at a time and
            // sleeps 50 ms when the queue is empty, so a frame can wait up to about 50 ms before
            // conversion starts.
            ImageQueueProcessorThread = new TrackedThread(() =>
                {
                    while (!EndImageQueueProcessorThread)
                    {
                        ImageBufferClass frame = null;
                        lock (ImageQueue)
                        {
                            if (ImageQueue.Count > 0)
                                frame = ImageQueue.Dequeue();
                        }
                        if (frame != null)
                        {
                            // pop first frame and process it
                            ProcessImageFrame(frame);
                        }
                        else
                            Thread.Sleep(50);

                    }
                });
            ImageQueueProcessorThread.Start();
        }

        /// <summary>
        /// Raises CriticalError only when someone has subscribed; otherwise the message is dropped.
        /// </summary>
        protected void FireCriticalError(string message)
        {
            if (CriticalError != null)
            {
                CriticalError(message);
            }
        }

        /// <summary>
        /// Runs on the processor's thread. It pushes the motion values onto the display overlay
        /// first, when a display is attached, and then relays them to NewLPRMotionDetection.
        /// </summary>
        private void LPRThread_MotionDetectionLevel(float level, Boolean MotionDetected, float MotionTriggerLevel)
        {
            if (videoDisplayControl != null)
            {
                videoDisplayControl.CurrentLPRMotionDetectionLevel = level;
                videoDisplayControl.LPRMotionDetected = MotionDetected;
                videoDisplayControl.MotionAlarmLevel = MotionTriggerLevel;
            }

            if (NewLPRMotionDetection != null)
            {
                NewLPRMotionDetection(level, MotionDetected, MotionTriggerLevel);
            }
        }

        /// <summary>
        /// Capture is stopped first so no new frames reach a processor that is being stopped.
        /// LPRProcessor is given up to 2000 ms, its handlers are detached and the field is cleared.
        /// Then the data server worker is stopped and the queue thread is told to end. The queue
        /// thread is not joined. Shutdown can run only once, because it nulls DSWorkerThread and
        /// the second call would dereference it.
        /// </summary>
        public void Shutdown()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "ImageAquistionAndProcessortClass: Shut down started.");

            // stop LPR processor
            bShutdownStarted = true;
            // LPRProcessor is still set at this point, which StopVideoCapture needs for
            // ClearFrames.
            StopVideoCapture();
            if (LPRProcessor != null)
            {
                try
                {
                    // stop processing
                    LPRProcessor.Stop(2000);

                    // Removing a new delegate instance works because delegates compare equal when
                    // they have the same target and method.
                    LPRProcessor.NewNumberPlateDetected -= new LPRProcessorClass.NewNumberPlateEventHandler(LPRThread_NewNumberPlateDetected);
                    LPRProcessor.MotionDetectionLevel -= new LPRProcessorClass.MotionDetectionLevelHandler(LPRThread_MotionDetectionLevel);
                    LPRProcessor.RestartVideoFeed -= new LPRProcessorClass.RestartVideoFeedEventHandler(LPRThread_RestartVideoFeed);

                    LPRProcessor = null;
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                }
            }

            // Stop DS worker thread
            DSWorkerThread.RequestStop(0);
            DSWorkerThread = null;
            // The queue thread stops after its current iteration; any frames still queued are not
            // processed.
            EndImageQueueProcessorThread = true;

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "ImageAquistionAndProcessortClass: Shut down complete.");
        }

        private void LPRThread_NewNumberPlateDetected(String numberplate)
        {
            if (NewLPRDetection != null)
            {
                NewLPRDetection(numberplate);
            }
        }

        /// <summary>
        /// Logs a generic LPR video error without touching capture state.
        /// </summary>
        private void LPRThread_VideoError()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Video Error in LPRThread");
        }

        /// <summary>
        /// Runs ApplySettings on a separate named thread. That keeps the processor thread that
        /// raised the event from waiting on source teardown, lock timeouts and reconnection.
        /// </summary>
        private void LPRThread_RestartVideoFeed()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Restarting Video Feed.");

            TrackedThread t = new TrackedThread(() =>
                {
                    ApplySettings();
                })
                {
                    Name = "Restart video"
                };
            t.Start();
        }

        /// <summary>
        /// The new configurations are assigned before ApplySettings so the restart uses them. The
        /// restart runs synchronously on the caller's thread.
        /// </summary>
        public void UpdateSettings(CameraConfig camera, DataServerConnectionConfig dataserver)
        {
            LPRProcessor.Config = camera;
            DSWorkerThread.Config = dataserver;

            if (videoDisplayControl != null)
            {
                videoDisplayControl.MotionAlarmLevel = camera.LPRConfig.MotionDetectionLevel;
            }

            ApplySettings();
        }

        #region "Camera Functions"

        /// <summary>
        /// When RenderFrameRate is positive, a frame that arrives less than FrameRenderInterval ms
        /// after the last one sent is dropped. With RenderFrameRate 5 the interval is 200 ms, so a
        /// frame at 150 ms is dropped and one at 210 ms is sent and restarts the timer. When
        /// RenderFrameRate is 0 or less, every frame is sent. LPRProcessor has already received the
        /// frame before this throttle applies.
        /// </summary>
        protected void SendFrameUpdate(Image<Bgr, Byte> bmp)
        {
            if (LPRProcessor != null && LPRProcessor.Config.RenderFrameRate > 0)
            {
                if (FrameRateTimer.ElapsedMilliseconds < FrameRenderInterval)
                {
                    return;
                }
            }
            FrameRateTimer.Restart();

            if (NewFrame != null)
            {
                NewFrame(bmp);
            }
        }

        /// <summary>
        /// Tears down every source type, not only the configured one, so a change of VideoSource
        /// leaves nothing connected. If a source's lock cannot be taken within 500 ms, that source
        /// is left as it is and the method moves on. Every exception is logged, never rethrown.
        /// </summary>
        public void StopVideoCapture()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Stop Video Capture");
            try
            {
                if (Monitor.TryEnter(VALMENOVideoCaptureLock, 500))
                {
                    try
                    {
                        if (VALMENOVideoCapture != null)
                        {
                            VALMENOVideoCapture.StopCapture();
                            VALMENOVideoCapture = null;
                            // Raw frames left from the old VALMENOVideoCapture session are dropped so
                            // they do not reach the next session.
                            lock (ImageQueue) ImageQueue.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    }
                    finally
                    {
                        Monitor.Exit(VALMENOVideoCaptureLock);
                    }
                }
                if (Monitor.TryEnter(NuuoServerLock, 500))
                {
                    try
                    {
                        if (NuuoServer != null)
                        {
                            // Only stream 0 is ever used. All handlers are detached before the
                            // stream disconnects so late callbacks no longer reach this object.
                            NuuoVideoStream stream = NuuoServer.GetVideoStream(0);
                            if (stream != null)
                            {
                                stream.NewFrameReceived -= new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                                stream.ErrorEvent -= new VideoSourceClass.ErrorEventCB(ErrorEvent);

                                if (videoDisplayControl != null)
                                {
                                    stream.NewFrameReceived -= new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                                }

                                stream.StreamConnectionStatus -= new NuuoVideoStream.NuuoVideoStreamConnectionStatus(NuuoStream_StreamConnectionStatus);
                                stream.StreamError -= new NuuoVideoStream.NuuoVideoStreamError(NuuoStream_StreamError);

                                stream.Disconnect();
                                NuuoServer.CloseVideoStream(0);
                            }
                            NuuoServer.Disconnect();
                            NuuoServer = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    }
                    finally
                    {
                        Monitor.Exit(NuuoServerLock);
                    }
                }
                if (Monitor.TryEnter(MilestoneServerLock, 500))
                {
                    try
                    {
                        if (MilestoneServer != null)
                        {
                            MilestoneServer.Disconnect();
                            MilestoneServer = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    }
                    finally
                    {
                        Monitor.Exit(MilestoneServerLock);
                    }
                }

                // disconnect hik
                DisconnectHikChannel();
                // disconnect dahua
                DisconnectDahuaChannel();
                // disconnect cathexis
                DisconnectCathexisServer();
                // file
                if (VideoFile != null)
                {
                    VideoFile.StopPlaying();
                    VideoFile = null;
                }

                if (videoDisplayControl != null)
                {
                    videoDisplayControl.SetStatusMessage("Disconnected", true);
                }

                // Frames already handed to the LPR processor from the old source are discarded.
                LPRProcessor.ClearFrames();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Connects the source named by the configuration and does not stop any existing one;
        /// ApplySettings calls StopVideoCapture first. The name is compared in lower case, so
        /// "Nuuo" and "nuuo" select the same source. "http" and any unrecognised value connect
        /// nothing and leave the status at "Connecting...".
        /// </summary>
        public void StartVideoCapture()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Start Video Capture");

            if (LPRProcessor == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "LPRThread is null.");
                return;
            }

            if (LPRProcessor.Config == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "LPRThread.Config is null.");
                return;
            }

            try
            {
                if (videoDisplayControl != null)
                {
                    videoDisplayControl.SetStatusMessage("Connecting...", true);
                }

                switch (LPRProcessor.Config.VideoSource.ToLower())
                {
                    case "file":
                        // Each source below follows the same pattern. NewFrameForLPR feeds
                        // recognition, ErrorEvent feeds the log, and the display's SetFrame, when
                        // a display is attached, receives every frame directly without the render
                        // throttle.
                        if (VideoFile != null)
                        {
                            VideoFile.StopPlaying(); // a second start must not leave the first file playing
                        }
                        VideoFile = new VideoFileClass();
                        VideoFile.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                        VideoFile.ErrorEvent += new VideoSourceClass.ErrorEventCB(ErrorEvent);

                        if (videoDisplayControl != null)
                        {
                            VideoFile.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                    }

                        VideoFile.StartPlaying(LPRProcessor.Config.VideoPlaybackFile);
                        break;
                    case "ipcamera":
                        ConnectToIPCamera();
                        break;
                    case "nuuo":
                        ConnectToNuuoServer();
                        break;
                    case "milestone":
                        ConnectToMilestoneServer();
                        break;
                    case "cathexis":
                        ConnectToCathexisServer();
                        break;
                    case "hik":
                        ConnectToHikChannel();
                        break;
                    case "dahua":
                        ConnectToDahuaChannel();
                        break;
                    case "http":
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Shared sink for every source. It runs on whichever thread the source raises frames on,
        /// or on the queue thread for raw frames. The frame goes to LPRProcessor, unless shutdown
        /// has cleared it, and then its bitmap goes to the throttled NewFrame path.
        /// </summary>
        protected void NewFrameForLPR(object sender, VideoFrameClass frame)
        {
            if (LPRProcessor != null)
            {
                LPRProcessor.AddFrame(frame);
            }
            SendFrameUpdate(frame.Bitmap);
        }

        private void ErrorEvent(object sender, LogLevelEnum level, string Message)
        {
            GlobalErrorHandler.LogMessage(level, Message);
        }

        /// <summary>
        /// Restarts capture with the current configuration. FramesPerSecond of 0 or less is treated
        /// as 1, which gives a 1000 ms minimum gap. Integer division rounds down, so 8 fps gives
        /// 125 ms and 3 fps gives 333 ms, and above 1000 fps the gap becomes 0 and raw frames are
        /// not throttled.
        /// </summary>
        public void ApplySettings()
        {
            try
            {
                int fps = 1;
                if (LPRProcessor.Config.LPRConfig.FramesPerSecond > 0)
                {
                    fps = LPRProcessor.Config.LPRConfig.FramesPerSecond;
                }
                MinimumTimeBetweenFramesInMilliseconds = 1000 / fps;
                // Everything is stopped before settings are applied, so the restart always begins
                // from a disconnected state.
                StopVideoCapture();

                if (videoDisplayControl != null)
                {
                    videoDisplayControl.SetStatusMessage("Connecting...", true);
                }

                if (videoDisplayControl != null)
                {
                    videoDisplayControl.DisplayName = LPRProcessor.Config.CameraName;
                    videoDisplayControl.LPRPolygon = LPRProcessor.Config.LPRConfig.DetectionPolygon;
                }

                // Starts the render throttle timer and computes its interval when a render frame
                // rate is set, or stops the timer otherwise. A stopped timer no longer advances,
                // but SendFrameUpdate ignores it when RenderFrameRate is 0 or less.
                if (LPRProcessor.Config.RenderFrameRate > 0)
                {
                    FrameRateTimer.Start();
                    FrameRenderInterval = (1.0f / (float)LPRProcessor.Config.RenderFrameRate) * 1000.0f;
                }
                else
                {
                    FrameRateTimer.Stop();
                }

                // With CaptureVideo false the sources stay stopped and the display shows "Video
                // Stopped".
                if (!LPRProcessor.Config.CaptureVideo)
                {
                    if (videoDisplayControl != null)
                    {
                        videoDisplayControl.SetStatusMessage("Video Stopped", true);
                    }
                    return;
                }

                StartVideoCapture();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Both a running capture and a clean stop end the reconnection state and put the reconnect
        /// delay back to its minimum.
        /// </summary>
        private void VALMENOVideoCapture_StateChanged(VideoCapture vidCap, VideoCaptureStateEnum State)
        {
            if (State == VideoCaptureStateEnum.vcsCapturing)
            {
                bCapturingVideo = true;
                bInReconnectionState = false;
                CameraReconnectTimerInterval = CameraReconnectInterval_Min;
            }
            else if (State == VideoCaptureStateEnum.vcsNoCapture)
            {
                bCapturingVideo = false;
                bInReconnectionState = false;
                CameraReconnectTimerInterval = CameraReconnectInterval_Min;
            }
        }

        /// <summary>
        /// The error code is not inspected; any capture error schedules a reconnect attempt.
        /// </summary>
        private void VALMENOVideoCapture_Error(VideoCapture vidCap, int errorCode)
        {
            ReconnectCamera();
        }

        /// <summary>
        /// Frames arriving sooner than MinimumTimeBetweenFramesInMilliseconds after the last
        /// accepted one are discarded, and FPSTimer restarts only for accepted frames. With a 125
        /// ms gap and frames every 40 ms, roughly every fourth frame is kept. Accepted frames are
        /// copied only while fewer than 20 are queued; beyond that they are discarded.
        /// </summary>
        private void videocapture_FrameReceived(VideoCapture vidCap, FrameImage frame)
        {
            if (FPSTimer.ElapsedMilliseconds < MinimumTimeBetweenFramesInMilliseconds)
                return;

            FPSTimer.Restart();

            lock (ImageQueue)
            if (ImageQueue.Count < 20)
            {
                ImageBufferClass b = new ImageBufferClass();
                b.Data = new byte[frame.Height * frame.Stride];
                // Copies the pixel bytes out of frame.DataPtr into a managed array, so the queued
                // buffer no longer depends on the native frame once the callback returns.
                Marshal.Copy(frame.DataPtr, b.Data, 0, frame.Height * frame.Stride);
                b.Width = frame.Width;
                b.Height = frame.Height;
                b.Stride = frame.Stride;
                b.PixelFormat = frame.PixelFormat;
                ImageQueue.Enqueue(b);
            }
        }

        /// <summary>
        /// Turns a raw buffer into a BGR image. Greyscale and 32-bit BGRA are loaded into their own
        /// image types and converted, 24-bit data is loaded directly, and YUV data goes through the
        /// YV12 converter. For an unknown format f.Bitmap stays unset, but the frame is still
        /// passed to NewFrameForLPR.
        /// </summary>
        private void ProcessImageFrame(ImageBufferClass frame)
        {
            try
            {
                VideoFrameClass f = new VideoFrameClass();
                Byte[] data = frame.Data;

                switch (frame.PixelFormat)
                {
                    case PixelFormatEnum.vcpfGrayScale:
                        Image<Gray, Byte> bmp = new Image<Gray, byte>(frame.Width, frame.Height);
                        bmp.Bytes = data;
                        f.Bitmap = bmp.Convert<Bgr, Byte>();
                        break;

                    case PixelFormatEnum.vcpfRGB24bit:
                        f.Bitmap = new Image<Bgr, Byte>(frame.Width, frame.Height);
                        f.Bitmap.Bytes = data;
                        break;

                    case PixelFormatEnum.vcpfRGB32bit:
                        Image<Bgra, Byte> bmpA = new Image<Bgra, byte>(frame.Width, frame.Height);
                        bmpA.Bytes = data;
                        f.Bitmap = bmpA.Convert<Bgr, Byte>();
                        break;

                    case PixelFormatEnum.vcpfYUV:
                        {
                            // Marshal.SizeOf of a byte is 1, so this allocates exactly data.Length
                            // bytes. An empty Data array throws on data[0], and that exception is
                            // caught and logged below. The unmanaged copy is always freed in the
                            // finally block, even when conversion throws.
                            IntPtr bufPtr = Marshal.AllocHGlobal(Marshal.SizeOf(data[0]) * data.Length);
                            try
                            {
                                Marshal.Copy(data, 0, bufPtr, data.Length);
                                f.Bitmap = HikVisionUtility.ConvertYV12toBGR(bufPtr, frame.Width, frame.Height);
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(bufPtr);
                            }
                            break;
                        }

                    case PixelFormatEnum.vcpfUnknown:
                    default:
                        // don't know how to convert it, don't try

                        break;
                }

                // TimeStamp records when conversion happened, not when the camera produced the
                // frame. FrameNumber takes the buffer's TimeStamp field.
                f.TimeStamp = DateTime.Now;
                f.FrameNumber = frame.TimeStamp;
                NewFrameForLPR(null, f);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
            }
        }
        #endregion "Camera Functions"

        #region "Nuuo"

        /// <summary>
        /// First phase of a two-step connect. It replaces any existing server, applies the
        /// credentials and the port, and starts Connect. The stream itself is set up in
        /// NuuoServer_ServerConnectionComplete once the server reports a result. If the lock is
        /// busy for 500 ms, nothing happens.
        /// </summary>
        protected void ConnectToNuuoServer()
        {
            if (Monitor.TryEnter(NuuoServerLock, 500))
            {
                try
                {
                    if (NuuoServer != null)
                    {
                        NuuoServer.Disconnect();
                        NuuoServer.Dispose();
                    }

                    NuuoServer = new NuuoVideoServer();
                    NuuoServer.UserName = LPRProcessor.Config.NuuoConfig.Username;
                    NuuoServer.ServerName = LPRProcessor.Config.NuuoConfig.ServerName;
                    NuuoServer.Password = LPRProcessor.Config.NuuoConfig.Password;
                    NuuoServer.Port = (UInt16)LPRProcessor.Config.NuuoConfig.LiveViewPort;
                    NuuoServer.ServerConnectionComplete += new NuuoVideoServer.ConnectionCompleteEventHandler(NuuoServer_ServerConnectionComplete);
                    NuuoServer.Connect();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    NuuoServer = null;
                }
                finally
                {
                    Monitor.Exit(NuuoServerLock);
                }
            }
        }

        /// <summary>
        /// An OK status marks capture as running and resets the reconnect delay. Any other status
        /// only produces a user message: credentials for USER_ERROR, server name and port for
        /// SOCKET_ERROR, and a generic message otherwise. No reconnect is scheduled here.
        /// </summary>
        void NuuoStream_StreamConnectionStatus(object sender, Np_Result status)
        {
            if (status == Np_Result.Np_Result_OK)
            {
                bCapturingVideo = true;
                bInReconnectionState = false;
                CameraReconnectTimerInterval = CameraReconnectInterval_Min;
            }
            else
            {
                if (status == Np_Result.Np_Result_USER_ERROR)
                {
                    if (ErrorMessageHandler != null)
                    {
                        ErrorMessageHandler("Unable to connect to the server, please check the username/password.");
                    }
                }
                else if (status == Np_Result.Np_Result_SOCKET_ERROR)
                {
                    if (ErrorMessageHandler != null)
                    {
                        ErrorMessageHandler("Unable to connect to the server, please check the server name and port.");
                    }
                }
                else
                {
                    if (ErrorMessageHandler != null)
                    {
                        ErrorMessageHandler("Unable to connect to the server, please check all settings.");
                    }
                }
            }
        }

        /// <summary>
        /// Second phase of the NuuoServer connect. On success it binds stream 0 to the configured
        /// camera ID, attaches the frame, error, status and stream-error handlers, connects, and
        /// then sets the FPS. On failure it reports the same user messages as
        /// NuuoStream_StreamConnectionStatus.
        /// </summary>
        private void NuuoServer_ServerConnectionComplete(object sender, Np_Result res)
        {
            if (res == Np_Result.Np_Result_OK)
            {
                if (Monitor.TryEnter(NuuoServerLock, 500))
                {
                    try
                    {
                        if (NuuoServer != null)
                        {
                            NuuoVideoStream stream = NuuoServer.GetVideoStream(0);
                            if (stream != null)
                            {
                                stream.DeviceID = LPRProcessor.Config.NuuoConfig.CameraID;
                                stream.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                                stream.ErrorEvent += new VideoSourceClass.ErrorEventCB(ErrorEvent);
                                if (videoDisplayControl != null)
                                {
                                    stream.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                                }
                                stream.StreamConnectionStatus += new NuuoVideoStream.NuuoVideoStreamConnectionStatus(NuuoStream_StreamConnectionStatus);
                                stream.StreamError += new NuuoVideoStream.NuuoVideoStreamError(NuuoStream_StreamError);

                                stream.Connect();
                                stream.FPS = LPRProcessor.Config.LPRConfig.FramesPerSecond;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                        NuuoServer = null;
                    }
                    finally
                    {
                        Monitor.Exit(NuuoServerLock);
                    }
                }
            }
            else
            {
                if (res == Np_Result.Np_Result_USER_ERROR)
                {
                    if (ErrorMessageHandler != null)
                    {
                        ErrorMessageHandler("Unable to connect to the server, please check the username/password.");
                    }
                }
                else if (res == Np_Result.Np_Result_SOCKET_ERROR)
                {
                    if (ErrorMessageHandler != null)
                    {
                        ErrorMessageHandler("Unable to connect to the server, please check the server name and port.");
                    }
                }
                else
                {
                    if (ErrorMessageHandler != null)
                    {
                        ErrorMessageHandler("Unable to connect to the server, please check all settings.");
                    }
                }
            }
        }

        /// <summary>
        /// Connection errors, EOF, no data and lost sessions schedule a reconnect. Out-of-memory
        /// frame loss is escalated to CriticalError. NoError and DisconnectSuccess are ignored, so
        /// a deliberate disconnect does not trigger a reconnect.
        /// </summary>
        private void NuuoStream_StreamError(object sender, NuuoVideoStream.StreamErrorStatus error)
        {
            switch (error)
            {
                case NuuoVideoStream.StreamErrorStatus.ConnectionError:
                    ReconnectCamera();
                    break;
                case NuuoVideoStream.StreamErrorStatus.DisconnectSuccess:
                    break;
                case NuuoVideoStream.StreamErrorStatus.ErrorEOF:
                    ReconnectCamera();
                    break;
                case NuuoVideoStream.StreamErrorStatus.NoDataError:
                    ReconnectCamera();
                    break;
                case NuuoVideoStream.StreamErrorStatus.NoError:
                    break;
                case NuuoVideoStream.StreamErrorStatus.OutOfMemoryFrameLoss:
                    FireCriticalError("Out of memory error in Nuuo Stream");
                    break;
                case NuuoVideoStream.StreamErrorStatus.SessionLost:
                    ReconnectCamera();
                    break;
            }
        }
        #endregion "Nuuo"

        #region "Milestone"

        /// <summary>
        /// ConnectToServer connects in one call and returns a success flag. Handlers and FPS are
        /// set only when it returns true. On false, MilestoneServer stays set with no handlers and
        /// no reconnect is scheduled.
        /// </summary>
        protected void ConnectToMilestoneServer()
        {
            if (Monitor.TryEnter(MilestoneServerLock, 500))
            {
                try
                {
                    if (MilestoneServer != null)
                    {
                        MilestoneServer.Disconnect();
                        MilestoneServer = null;
                    }

                    MilestoneServer = new MilestoneServer();
                    if (MilestoneServer.ConnectToServer(LPRProcessor.Config.MilestoneConfig.ServerAddress, LPRProcessor.Config.MilestoneConfig.Username, LPRProcessor.Config.MilestoneConfig.Password, LPRProcessor.Config.MilestoneConfig.AuthenticationMode, LPRProcessor.Config.MilestoneConfig.CameraObjectID))
                    {
                        MilestoneServer.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                        MilestoneServer.ErrorEvent += new VideoSourceClass.ErrorEventCB(ErrorEvent);

                        if (videoDisplayControl != null)
                        {
                            MilestoneServer.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                        }
                        MilestoneServer.FPS = LPRProcessor.Config.LPRConfig.FramesPerSecond;
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    MilestoneServer = null;
                }
                finally
                {
                    Monitor.Exit(MilestoneServerLock);
                }
            }
        }

        #endregion "Milestone"

        #region "Hik"

        /// <summary>
        /// DisconnectHikChannel takes HikChannelLock again; Monitor locks are re-entrant, so its
        /// TryEnter succeeds at once on this thread. FPS and the handlers are set before Connect so
        /// the first frames are already routed and throttled.
        /// </summary>
        protected void ConnectToHikChannel()
        {
            if (Monitor.TryEnter(HikChannelLock, 500))
            {
                try
                {
                    if (HikChannel != null)
                    {
                        DisconnectHikChannel();
                    }

                    HikChannel = new LPRCommon.VideoSource.HikVision.HikVisionChannel(LPRProcessor.Config.HikConfig);
                    HikChannel.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                    HikChannel.ErrorEvent += new VideoSourceClass.ErrorEventCB(ErrorEvent);
                    HikChannel.FPS = LPRProcessor.Config.LPRConfig.FramesPerSecond;

                    if (videoDisplayControl != null)
                    {
                        HikChannel.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                    }
                    HikChannel.Connect();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    HikChannel = null;
                }
                finally
                {
                    Monitor.Exit(HikChannelLock);
                }
            }
        }

        /// <summary>
        /// Detaches all handlers before Disconnect so no frame arrives after teardown. The field is
        /// cleared even when Disconnect throws.
        /// </summary>
        protected void DisconnectHikChannel()
        {
            if (Monitor.TryEnter(HikChannelLock, 500))
            {
                try
                {
                    if (HikChannel != null)
                    {
                        HikChannel.NewFrameReceived -= new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                        HikChannel.ErrorEvent -= new VideoSourceClass.ErrorEventCB(ErrorEvent);

                        if (videoDisplayControl != null)
                        {
                            HikChannel.NewFrameReceived -= new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                        }
                        HikChannel.Disconnect();
                        HikChannel = null;
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    HikChannel = null;
                }
                finally
                {
                    Monitor.Exit(HikChannelLock);
                }
            }
        }

        #endregion "Hik"

        #region "Dahua"

        /// <summary>
        /// Same re-entrant replace pattern as the Hik channel. Capture starts only if Connect left
        /// the connector connected; otherwise the connector stays set without capturing, and
        /// nothing here retries.
        /// </summary>
        protected void ConnectToDahuaChannel()
        {
            if (Monitor.TryEnter(DahuaConnectorLock, 500))
            {
                try
                {
                    if (DahuaConnector != null)
                    {
                        DisconnectDahuaChannel();
                    }

                    DahuaConnector = new DahuaConnectorClass();
                    DahuaConnector.CameraConfig = LPRProcessor.Config.DahuaConfig;
                    DahuaConnector.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                    DahuaConnector.ErrorEvent += new VideoSourceClass.ErrorEventCB(ErrorEvent);
                    DahuaConnector.FPS = LPRProcessor.Config.LPRConfig.FramesPerSecond;

                    if (videoDisplayControl != null)
                    {
                        DahuaConnector.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                    }
                    DahuaConnector.Connect();

                    if (DahuaConnector.IsConnected)
                        DahuaConnector.StartVideoCapture();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    DahuaConnector = null;
                }
                finally
                {
                    Monitor.Exit(DahuaConnectorLock);
                }
            }
        }

        /// <summary>
        /// Capture is stopped before Disconnect, and the field is cleared whether or not either
        /// call throws.
        /// </summary>
        protected void DisconnectDahuaChannel()
        {
            if (Monitor.TryEnter(DahuaConnectorLock, 500))
            {
                try
                {
                    if (DahuaConnector != null)
                    {
                        DahuaConnector.NewFrameReceived -= new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                        DahuaConnector.ErrorEvent -= new VideoSourceClass.ErrorEventCB(ErrorEvent);

                        if (videoDisplayControl != null)
                        {
                            DahuaConnector.NewFrameReceived -= new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                        }
                        DahuaConnector.StopVideoCapture();
                        DahuaConnector.Disconnect();
                        DahuaConnector = null;
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    DahuaConnector = null;
                }
                finally
                {
                    Monitor.Exit(DahuaConnectorLock);
                }
            }
        }

        #endregion "Dahua"

        /// <summary>
        /// Starts an asynchronous connection using the stored CathexisControl. Video capture itself
        /// begins in CathexisServer_ConnectionComplete. Any earlier CathexisServer is not
        /// disconnected here; ApplySettings has already done that through StopVideoCapture.
        /// </summary>
        protected void ConnectToCathexisServer()
        {
            if (Monitor.TryEnter(CathexisServerLock, 500))
            {
                try
                {
                    CathexisServer = new CathexisVideoServer();
                    CathexisServer.CameraConfig = LPRProcessor.Config.CathexisConfig;
                    CathexisServer.SetAxControl(CathexisControl);
                    CathexisServer.FPS = LPRProcessor.Config.LPRConfig.FramesPerSecond;
                    CathexisServer.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                    CathexisServer.ErrorEvent += new VideoSourceClass.ErrorEventCB(ErrorEvent);
                    CathexisServer.ConnectionComplete += new CathexisVideoServer.CathexisConnectionComplete(CathexisServer_ConnectionComplete);
                    if (videoDisplayControl != null)
                    {
                        CathexisServer.NewFrameReceived += new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                    }
                    CathexisServer.StartConnection();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    CathexisServer = null;
                }
                finally
                {
                    Monitor.Exit(CathexisServerLock);
                }
            }
        }

        /// <summary>
        /// Second phase of the cathexis connect. It starts capture on the server that has just
        /// connected, under the same 500 ms lock.
        /// </summary>
        private void CathexisServer_ConnectionComplete()
        {
            if (Monitor.TryEnter(CathexisServerLock, 500))
            {
                try
                {
                    CathexisServer.StartVideoCapture();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    CathexisServer = null;
                }
                finally
                {
                    Monitor.Exit(CathexisServerLock);
                }
            }
        }

        /// <summary>
        /// Detaches handlers and disconnects, clearing the field even when Disconnect throws.
        /// </summary>
        protected void DisconnectCathexisServer()
        {
            if (Monitor.TryEnter(CathexisServerLock, 500))
            {
                try
                {
                    if (CathexisServer != null)
                    {
                        CathexisServer.NewFrameReceived -= new VideoSourceClass.FrameReceivedCB(NewFrameForLPR);
                        CathexisServer.ErrorEvent -= new VideoSourceClass.ErrorEventCB(ErrorEvent);
                        if (videoDisplayControl != null)
                        {
                            CathexisServer.NewFrameReceived -= new VideoSourceClass.FrameReceivedCB(videoDisplayControl.SetFrame);
                        }
                        CathexisServer.Disconnect();
                        CathexisServer = null;
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    CathexisServer = null;
                }
                finally
                {
                    Monitor.Exit(CathexisServerLock);
                }
            }
        }

        #region "Reconnection Code"

        /// <summary>
        /// Schedules a single reconnect attempt after the current delay, replacing any pending one;
        /// a period of -1 makes the timer fire only once. Before any success has reset it, the
        /// delays run 5, 10, 20, 40, 80 and 160 s, and the next, 320 s, is clamped to 300 s. After
        /// a reset they start again at 15 s.
        /// </summary>
        protected void ReconnectCamera()
        {
            if (CameraReconnectTimerInterval > CameraReconnectInterval_Max)
            {
                CameraReconnectTimerInterval = CameraReconnectInterval_Max;
            }

            if (ReconnectCameraTimer != null)
            {
                ReconnectCameraTimer.Dispose();
                ReconnectCameraTimer = null;
            }

            ReconnectCameraTimer = new System.Threading.Timer(new System.Threading.TimerCallback(CameraReconnectTimerCB),
                                                              null, CameraReconnectTimerInterval, -1);
            bInReconnectionState = true;
            bCapturingVideo = false;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Connection to camera lost - " + LPRProcessor.Config.CameraName);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The delay is doubled whether or not an attempt is made.
        /// ApplySettings runs only if no source has reported capture since the loss and the
        /// reconnection state is still set.
        /// </summary>
        public void CameraReconnectTimerCB(Object stateInfo)
        {
            ReconnectCameraTimer = null;
            CameraReconnectTimerInterval *= 2;
            LPRProcessorClass processor = LPRProcessor;
            if (processor == null)
                return;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Attempting reconnection of camera - " + processor.Config.CameraName);

            if (!bCapturingVideo && bInReconnectionState)
            {
                ApplySettings();
            }
        }

        #endregion "Reconnection Code"

        /// <summary>
        /// While reconnecting, a stop marks capture as running, which makes a pending reconnect
        /// callback skip ApplySettings; otherwise it marks capture as stopped.
        /// </summary>
        private void axVALMENOVideoCapture_VideoStopped(object sender, EventArgs e)
        {
            if (bInReconnectionState)
                bCapturingVideo = true;
            else
                bCapturingVideo = false;
        }

        /// <summary>
        /// A started capture ends the reconnection state and resets the reconnect delay to its
        /// minimum.
        /// </summary>
        private void axVALMENOVideoCapture_VideoStarted(object sender, EventArgs e)
        {
            bCapturingVideo = true;
            bInReconnectionState = false;
            CameraReconnectTimerInterval = CameraReconnectInterval_Min;
        }

        #region "Cathexis"

        /// <summary>
        /// Only stores the control; ConnectToCathexisServer passes it to the next server it
        /// creates.
        /// </summary>
        protected void SetCathexisControl(AxCatbrowser control)
        {
            CathexisControl = control;
        }
        #endregion Cathexis
    }
}
