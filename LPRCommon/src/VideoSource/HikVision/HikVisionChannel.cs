/*
 * Wraps one Hikvision device channel as a video source. Connect creates the device, hooks its
 * frame and error events, logs in, requests the target rate, starts the configured channel, then
 * starts pending-frame processing. Frames are throttled by a shared stopwatch, wrapped with size
 * and timestamp, and queued. Device errors are passed on with a matching log level, and Disconnect
 * reverses the setup.
 */
namespace LPRCommon.VideoSource.HikVision;

using System;
using Emgu.CV;
using Emgu.CV.Structure;
using HikVisionSupport;
using LPRCommon.Config;
using System.Diagnostics;
using LPRCommon.LPR;
using LPRCommon.Utility;
using ErrorHandler = LPRCommon.Utility.ErrorHandler;

public class HikVisionChannel
    : VideoSourceClass
{
    protected HikVisionDevice MyDevice;
    protected HikVisionConfig Config;
    protected Stopwatch FPSTimer;
    protected int TargetFPS = 0;
    /// <summary>
    /// Throttle interval derived from TargetFPS by the FPS setter; 0 until the constructor sets
    /// FPS.
    /// </summary>
    protected int MinimumTimeBetweenFramesInMilliseconds = 0;
    public int FPS
    {
        get
        {
            return TargetFPS;
        }
        set
        {
            // Zero or negative rates become 1, so the division below never divides by zero.
            if (value <= 0)
            {
                TargetFPS = 1;
            }
            else
            {
                TargetFPS = value;
            }
            // Integer division: 20 gives 50 ms, 3 gives 333 ms, and rates above 1000 give 0, which
            // lets every frame through.
            MinimumTimeBetweenFramesInMilliseconds = 1000 / TargetFPS;
        }
    }

    public HikVisionChannel(HikVisionConfig config)
    {
        MyDevice = null;
        this.Config = config;
        // Started here so that the first frame is accepted once the interval has passed since
        // construction.
        FPSTimer = new Stopwatch();
        FPSTimer.Start();
        FPS = 20;
    }

    public void Disconnect()
    {
        if (MyDevice != null)
        {
            MyDevice.Disconnect();
            MyDevice.NewFrameEvent -= MyDevice_NewFrameEvent;
            MyDevice.ErrorEvent -= MyDevice_ErrorEvent;
            MyDevice = null;
        }
        StopProcessingPendingFrames();
    }

    protected void MyDevice_NewFrameEvent(Image<Bgr, byte> bmp)
    {
        // Early frames are dropped, not queued; the timer restarts only when a frame is accepted.
        if (FPSTimer.ElapsedMilliseconds < MinimumTimeBetweenFramesInMilliseconds)
        {
            return;
        }

        FPSTimer.Restart();

        VideoFrameClass Holder = new VideoFrameClass();
        Holder.Bitmap = bmp;
        Holder.Width = bmp.Width;
        Holder.Height = bmp.Height;
        Holder.TimeStamp = DateTime.Now;

        EnqueuePendingFrame(Holder);
    }

    private void MyDevice_ErrorEvent(ErrorLevel Level, string Message, string Description)
    {
        switch (Level)
        {
            case ErrorLevel.Debug:
            // Unknown levels fall through to Debug.
            default:
                FireErrorEvent(ErrorHandler.LogLevelEnum.Debug, "HikVisionChannel: " + Message);
                break;
            case ErrorLevel.Info:
                FireErrorEvent(ErrorHandler.LogLevelEnum.Info, "HikVisionChannel: " + Message);
                break;
            case ErrorLevel.Warning:
                FireErrorEvent(ErrorHandler.LogLevelEnum.Warning, "HikVisionChannel: " + Message);
                break;
            case ErrorLevel.Error:
                FireErrorEvent(ErrorHandler.LogLevelEnum.Error, "HikVisionChannel: " + Message);
                break;
            case ErrorLevel.Critical:
                FireErrorEvent(ErrorHandler.LogLevelEnum.Critical, "HikVisionChannel: " + Message);
                break;
        }
    }

    /// <summary>
    /// Connect to device
    /// </summary>
    public void Connect()
    {
        if (this.MyDevice != null)
        {
            // Releases any existing device first, so two devices never feed this channel.
            this.Disconnect();
        }

        this.MyDevice = new HikVisionDevice();
        // Handlers are attached before Connect, so errors raised while connecting are reported.
        this.MyDevice.NewFrameEvent += MyDevice_NewFrameEvent;
        this.MyDevice.ErrorEvent += MyDevice_ErrorEvent;
        this.MyDevice.Connect(Config.ServerName, Config.Port, Config.Username, Config.Password);
        // Uses the rate current at connect time; later FPS changes only alter the local throttle.
        this.MyDevice.SetFrameRate(TargetFPS);
        this.MyDevice.Start(this.Config.ChannelID);

        this.StartProcessingPendingFrames();
    }
}
