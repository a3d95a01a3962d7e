/*
 * Receives live video from a NUUO recorder through the SDK's native callbacks and turns it into
 * rate-limited frames for recognition. NuuoCBClass owns the three SDK callback delegates and
 * forwards each call to a .NET event. NuuoVideoStream subscribes to those events, creates a
 * live-view player on the server handle passed to its constructor, and attaches a session for one
 * camera. Each accepted frame is wrapped as an Emgu image with its timestamp and queued with
 * EnqueuePendingFrame. Disconnect undoes Connect in reverse order: stop the queue, unsubscribe,
 * detach the session, destroy the player. Results and SDK errors reach callers only through the
 * StreamConnectionStatus and StreamError events.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.LPR;
using LPRCommon.Utility.ErrorHandler;
using NUUO_SDK;
using System;
using System.Diagnostics;

namespace LPRCommon.VideoSource.Nuuo
{
    public class NuuoCBClass
    {
        public NuuoCBClass()
        {
            // The delegates are created once and kept in fields because they are passed to
            // LiveView_AttachSessionExt. Holding them here keeps them reachable for as long as
            // this instance lives.
            m_vcb = new NUUO_SDK.fnVideoHandle(VideoHandler);
            m_acb = new NUUO_SDK.fnAudioHandle(AudioHandler);
            m_ecb = new NUUO_SDK.fnErrorHandle(ErrorHandler);
        }
        public NUUO_SDK.fnVideoHandle m_vcb;
        public NUUO_SDK.fnAudioHandle m_acb;
        public NUUO_SDK.fnErrorHandle m_ecb;

        public delegate void VideoHandlerEvent(NUUO_SDK.Np_DateTime time, IntPtr pBuffer, Int32 len, Int32 width, Int32 height, IntPtr ctx);
        public event VideoHandlerEvent NewVideoFrameReceivedEvent;
        public delegate void ErrorHandlerEvent(NUUO_SDK.Np_Error error, IntPtr ctx);
        public event ErrorHandlerEvent NewErrorEvent;
        public delegate void AudioHandlerEven(NUUO_SDK.Np_DateTime time, IntPtr pBuffer, Int32 len, Int32 bitsPerSample, Int32 samplesPerSec, Int32 channels, IntPtr ctx);
        public event AudioHandlerEven NewAudioReceivedEvent;

        public void VideoHandler(NUUO_SDK.Np_DateTime time, IntPtr pBuffer, Int32 len, Int32 width, Int32 height, IntPtr ctx)
        {
            // The event is copied to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            VideoHandlerEvent iHandler = NewVideoFrameReceivedEvent;

            if (iHandler != null)
                iHandler(time, pBuffer, len, width, height, ctx);
        }

        public void ErrorHandler(NUUO_SDK.Np_Error error, IntPtr ctx)
        {
            ErrorHandlerEvent iHandler = NewErrorEvent;

            if (iHandler != null)
                iHandler(error, ctx);
        }

        public void AudioHandler(NUUO_SDK.Np_DateTime time, IntPtr pBuffer, Int32 len, Int32 bitsPerSample, Int32 samplesPerSec, Int32 channels, IntPtr ctx)
        {
            AudioHandlerEven iHandler = NewAudioReceivedEvent;

            if (iHandler != null)
                iHandler(time, pBuffer, len, bitsPerSample, samplesPerSec, channels, ctx);
        }
    }

    public class NuuoVideoStream : VideoSourceClass, IDisposable
    {
        /// <summary>
        /// One callback object per stream, so each stream's native callbacks reach only its own
        /// VideoHandler and NuuoErrorHandler.
        /// </summary>
        public NuuoCBClass CallbackClass = new NuuoCBClass();
        public enum ConnectionStatus
        {
            Unknown,
            Connected,
            ErrorUnauthorised,
            ErrorServerNotFound
        }
        public delegate void NuuoVideoStreamConnectionStatus(object sender, NUUO_SDK.Np_Result status);
        public delegate void NuuoVideoStreamError(object sender, StreamErrorStatus error);

        public int FPS
        {
            get
            {
                // Values of zero or less are stored as 1. The minimum gap is 1000 divided by the
                // rate in integer division: 20 gives 50 ms and 3 gives 333 ms. Any rate above 1000
                // gives 0, which lets every frame through.
                return TargetFPS;
            }
            set
            {
                if (value <= 0)
                    TargetFPS = 1;
                else
                    TargetFPS = value;

                MinimumTimeBetweenFramesInMilliseconds = (int)(1000 / TargetFPS);
            }
        }

        /// <summary>
        /// Returns the assigned Device/Camera ID.
        /// </summary>
        public int DeviceID
        {
            get
            {
                // LocalID becomes Session.id.localID, so a new value only takes effect at the next
                // Connect.
                return LocalID;
            }
            set
            {
                LocalID = value;
            }
        }

        protected Image<Bgr, byte> EmguCurrentFrame = null;
        protected System.Drawing.Bitmap CurrentFrame = null;
        protected int CentralID;
        protected int LocalID;
        protected IntPtr ServerHandle;
        /// <summary>
        /// Session.session is the SDK session handle. IntPtr.Zero means no session is attached, and
        /// Disconnect and NuuoErrorHandler both rely on that.
        /// </summary>
        protected stSession Session;
        protected IntPtr LiveViewPlayer = IntPtr.Zero;
        protected byte[] LocalBuffer;
        protected int LocalBufferLength;
        protected Stopwatch FPSTimer;
        protected int TargetFPS;
        protected int MinimumTimeBetweenFramesInMilliseconds;

        protected struct stSession
        {
            public IntPtr session;
            public Np_ID id;
            public int width;
            public int height;
        }

        public event NuuoVideoStreamConnectionStatus StreamConnectionStatus;
        public event NuuoVideoStreamError StreamError;

        public NuuoVideoStream(IntPtr server)
        {
            ServerHandle = server;
            FPSTimer = new Stopwatch();
            FPSTimer.Start();
            // The two random IDs together form the Np_ID used to attach the session.
            LocalID = new Random().Next();
            CentralID = new Random().Next();
            EmguCurrentFrame = null;
            // Setting the property rather than the field also derives the 50 ms minimum frame gap.
            FPS = 20;
        }

        public void Dispose()
        {
            // Disconnect checks both handles against IntPtr.Zero before releasing them, so Dispose
            // can be called more than once.
            Disconnect();
        }

        public void Connect()
        {
            try
            {
                // The event is copied once, so the same handler list receives both the player
                // result and the attach result.
                NuuoVideoStreamConnectionStatus Status = StreamConnectionStatus;
                NUUO_SDK.Np_Result res = NUUO_SDK.NpClient.LiveView_CreatePlayer(ServerHandle, ref LiveViewPlayer);

                // If player creation fails, the SDK result is reported and nothing is attached or
                // subscribed.
                if (res != Np_Result.Np_Result_OK)
                {
                    if (Status != null)
                        Status(this, res);

                    return;
                }

                res = NUUO_SDK.Np_Result.Np_Result_OK;

                Session = new stSession();
                Session.id.centralID = CentralID;
                Session.id.localID = LocalID;
                IntPtr ctx = IntPtr.Zero;
                NUUO_SDK.Np_StreamProfile profile = NuuoVideoServer.checkStreamProfile("Original");
                // The handlers are subscribed before attaching, so frames and errors raised as
                // soon as the session starts are not lost.
                CallbackClass.NewErrorEvent += new NuuoCBClass.ErrorHandlerEvent(NuuoErrorHandler);
                CallbackClass.NewVideoFrameReceivedEvent += new NuuoCBClass.VideoHandlerEvent(VideoHandler);
                // Frames are requested as RGB24, which is the 3-bytes-per-pixel layout
                // VideoHandler assumes when it builds each image.
                res = NUUO_SDK.NpClient.LiveView_AttachSessionExt(LiveViewPlayer, ref Session.session, Session.id, profile, NUUO_SDK.Np_PixelFormat.kPixelFormatRGB24,
                                                                        CallbackClass.m_vcb, ctx, CallbackClass.m_acb, ctx, CallbackClass.m_ecb, ctx);
                // The attach result is reported whether or not it is OK, and frame processing then
                // starts in either case.
                if (Status != null)
                    Status(this, res);

                StartProcessingPendingFrames();
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so callers learn the outcome only
                // through StreamConnectionStatus.
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error:", e);
            }
        }

        /// <summary>
        /// Disconnects from the video stream
        /// </summary>
        /// <returns>The result of the disconnect</returns>
        public NUUO_SDK.Np_Result Disconnect()
        {
            NUUO_SDK.Np_Result Res = NUUO_SDK.Np_Result.Np_Result_OK;

            // The frame queue is stopped first, before the session and player it draws frames from
            // are released.
            StopProcessingPendingFrames();

            try
            {
                // Removing a new delegate instance works because delegate removal matches by
                // target and method.
                CallbackClass.NewErrorEvent -= new NuuoCBClass.ErrorHandlerEvent(NuuoErrorHandler);
                CallbackClass.NewVideoFrameReceivedEvent -= new NuuoCBClass.VideoHandlerEvent(VideoHandler);

                if (Session.session != IntPtr.Zero)
                {

                    try
                    {
                        Res = NUUO_SDK.NpClient.LiveView_DetachSession(LiveViewPlayer, Session.session);
                    }
                    catch (AccessViolationException e)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "System Access Violation Exception:" + e.Message, e);
                    }


                    // If detach returns an error, Disconnect returns early with that error. The
                    // session handle and player are left as they were.
                    if (Res != NUUO_SDK.Np_Result.Np_Result_OK)
                        return Res;
                    Session.session = IntPtr.Zero;
                }

                // When the player is destroyed, the returned Res is the destroy result, not the
                // detach result.
                if (LiveViewPlayer != IntPtr.Zero)
                    Res = NUUO_SDK.NpClient.LiveView_DestroyPlayer(LiveViewPlayer);

                LiveViewPlayer = IntPtr.Zero;

                if (CurrentFrame != null)
                    CurrentFrame.Dispose();
                CurrentFrame = null;
            }
            catch (Exception e)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error:", e);
            }

            return Res;
        }

        public void VideoHandler(NUUO_SDK.Np_DateTime time, IntPtr pBuffer, Int32 len, Int32 width, Int32 height, IntPtr ctx)
        {
            // Kinda sorta throttle the frame rate without using an event timer
            if (FPSTimer.ElapsedMilliseconds < MinimumTimeBetweenFramesInMilliseconds)
                return;

            FPSTimer.Restart();

            LPR.VideoFrameClass VideoFrame = new VideoFrameClass();

            // The timestamp comes from the SDK's own time fields, not from when the callback ran.
            VideoFrame.TimeStamp = new DateTime(time.year, time.month, time.day, time.hour, time.minute, time.second, time.millisecond);

            // The stride is width * 3 bytes per row for RGB24; for a 1920-wide frame that is 5760
            // bytes.
            Image<Bgr, byte> Bitmap;
            using (Image<Bgr, byte> Wrapped = new Image<Bgr, byte>(width, height, width * 3, pBuffer))
                Bitmap = Wrapped.Clone();
            VideoFrame.Bitmap = Bitmap;

            EnqueuePendingFrame(VideoFrame);
        }

       
        public void AudioHandler(NUUO_SDK.Np_DateTime time, IntPtr pBuffer, Int32 len, Int32 bitsPerSample, Int32 samplesPerSec, Int32 channels, IntPtr ctx)
        {
         
        }

        /// <summary>
        /// Equals 1 GiB plus 24 MiB, which is 1,098,907,648 bytes.
        /// </summary>
        public static long MAX_MEMORY_THRESHOLD = (1024L * 1024L * 1024L) + (24L * 1024L * 1024L);

        public enum StreamErrorStatus
        {
            NoError,
            ConnectionError,
            DisconnectSuccess,
            NoDataError,
            SessionLost,
            ErrorEOF,
            OutOfMemoryFrameLoss
        }


        protected int FramesDiscardedWithoutProcessing;
        /// <summary>
        /// Maps SDK error codes to StreamErrorStatus values and raises StreamError. Codes not
        /// listed in the switch are reported as NoError.
        /// </summary>
        public void NuuoErrorHandler(NUUO_SDK.Np_Error error, IntPtr ctx)
        {
            try
            {
                NuuoVideoStreamError iStreamError = StreamError;
                // The switch sits inside this check, so Session.session is cleared only when
                // StreamError has a subscriber.
                if (iStreamError != null)
                {
                    StreamErrorStatus Status = StreamErrorStatus.NoError;
                    switch (error)
                    {
                        case NUUO_SDK.Np_Error.Np_ERROR_CONNECT_SUCCESS:
                            Status = StreamErrorStatus.NoError;
                            break;

                        case NUUO_SDK.Np_Error.Np_ERROR_CONNECT_ERROR:
                            Status = StreamErrorStatus.ConnectionError;
                            break;

                        case NUUO_SDK.Np_Error.Np_ERROR_DISCONNECT_SUCCESS:
                            Status = StreamErrorStatus.DisconnectSuccess;
                            // The session has already ended on the SDK side, so the handle is
                            // cleared. Disconnect then skips LiveView_DetachSession for it.
                            Session.session = IntPtr.Zero;
                            break;

                        case NUUO_SDK.Np_Error.Np_ERROR_SESSION_NODATA:
                            Status = StreamErrorStatus.NoDataError;
                            break;

                        case NUUO_SDK.Np_Error.Np_ERROR_SESSION_LOST:
                            Status = StreamErrorStatus.SessionLost;
                            Session.session = IntPtr.Zero;
                            break;


                        case (Np_Error.Np_ERROR_EOF):
                            {
                                Status = StreamErrorStatus.ErrorEOF;
                                break;
                            }
                    }

                    iStreamError(this, Status);
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error:", e);
            }
        }
    }
}
