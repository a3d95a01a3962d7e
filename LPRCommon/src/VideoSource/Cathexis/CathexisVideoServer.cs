/*
 * Wraps the Cathexis CatBrowser ActiveX control as a video source. It subscribes to the control's
 * events, turns the control's raw BGRA frames into Emgu BGR frames, and passes them to the base
 * class queue at no more than FPS frames per second. Connecting is asynchronous: StartConnection
 * asks the control to connect, and the control's connectionComplete event sets the connected flag
 * and raises ConnectionComplete. Only then should callers read the camera list or call
 * StartVideoCapture. SetAxControl must attach a control before any connect, capture or list call,
 * and Disconnect detaches it again, so callers must reattach before reconnecting.
 */
using LPRCommon.Config;
using LPRCommon.LPR;
using LPRCommon.Utility.ErrorHandler;
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;


using AxCATBROWSERLib;
using CATBROWSERLib;
using System.IO.Pipes;

namespace LPRCommon.VideoSource.Cathexis
{
    public partial class CathexisVideoServer : VideoSourceClass
    {
        /// <summary>
        /// This stopwatch is used to limit the number of frames which will be processed per second. The Cathexis control is a lot faster than the ALPR library, so if
        /// we didn't limit the number of frames then we would just end up discarding a lot of the frames which cost us time and memory.
        /// </summary>
        protected Stopwatch FPSTimer;

        /// <summary>
        /// Always at least 1, because the FPS setter clamps it.
        /// </summary>
        protected int TargetFPS;
        /// <summary>
        /// Derived from TargetFPS by the FPS setter and read on every frame by the image handler to
        /// decide whether the frame is dropped.
        /// </summary>
        protected int MinimumTimeBetweenFramesInMilliseconds;

        public delegate void CathexisConnectionComplete();
        public event CathexisConnectionComplete ConnectionComplete;
        protected System.Threading.AutoResetEvent ConnectionWaitEvent;

        protected bool bConnected;

        protected uint tstamp;
        protected uint tstamp_ns;

        protected AxCatbrowser CathexisControl;

        /// <summary>
        /// Base for the control's frame timestamps, which are seconds counted from this instant.
        /// Its Kind is Unspecified, which ToLocalTime treats as UTC.
        /// </summary>
        protected System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// This class is used as a temporary storage of up a cathexis camera information.
        /// </summary>
        public class CameraDetails
        {
            public String Name;
            /// <summary>
            /// Holds the number the server reports through cameraNumber, which is not necessarily
            /// the position in the list, and it is what startLive and cameraName take.
            /// </summary>
            public Int16 CameraNumber;

            /// <summary>
            /// This function is overridden so we can just place this element into a combobox.
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Becomes true only when the control raises connectionComplete, not when StartConnection
        /// returns.
        /// </summary>
        public bool IsConnected
        {
            get { return bConnected; }
        }


        public CathexisVideoServer()
        {
            FPSTimer = new Stopwatch();
            FPSTimer.Start();

            // Goes through the setter, so the gap between frames starts at 1000 / 20 = 50 ms.
            FPS = 20;

            CathexisControl = null;

            ConnectionWaitEvent = new System.Threading.AutoResetEvent(false);

            CameraConfig = null;

            bConnected = false;

            tstamp = 0;
            tstamp_ns = 0;
        }


        public int FPS
        {
            set
            {
                // Zero or negative rates become 1 fps, which also keeps the division below from
                // dividing by zero.
                if (value <= 0)
                {
                    TargetFPS = 1;
                }
                else
                {
                    TargetFPS = value;
                }

                // Integer division: 20 fps gives 50 ms and 3 fps gives 333 ms. Any rate above 1000
                // gives 0, so no frame is dropped.
                MinimumTimeBetweenFramesInMilliseconds = 1000 / TargetFPS;
            }

            get
            {
                return TargetFPS;
            }
        }

        /// <summary>
        /// Unsubscribes from the previous control before swapping, so a replaced control can no
        /// longer call into this object and handlers are never attached twice. Passing null only
        /// detaches.
        /// </summary>
        public void SetAxControl(AxCatbrowser browser)
        {
            if (CathexisControl != null)
            {
                CathexisControl.connectionComplete -= CathexisControl_connectionComplete;
                CathexisControl.handleRGBImage -= CathexisControl_handleRGBImage;
                CathexisControl.handleEventTriggered -= CathexisControl_handleEventTriggered;
                CathexisControl.handleCameraStatus -= CathexisControl_handleCameraStatus;
                CathexisControl.generalError -= CathexisControl_generalError;
                CathexisControl.debugMessage -= CathexisControl_debugMessage;
            }

            CathexisControl = browser;

            if (CathexisControl != null)
            {
                CathexisControl.connectionComplete += CathexisControl_connectionComplete;
                CathexisControl.handleRGBImage += CathexisControl_handleRGBImage;
                CathexisControl.handleEventTriggered += CathexisControl_handleEventTriggered;
                CathexisControl.handleCameraStatus += CathexisControl_handleCameraStatus;
                CathexisControl.generalError += CathexisControl_generalError;
                CathexisControl.debugMessage += CathexisControl_debugMessage;
            }
        }

        private void CathexisControl_debugMessage(object sender, _DCatbrowserEvents_debugMessageEvent e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Cathexis Debug Message:" + e.msg);
        }

        private void CathexisControl_generalError(object sender, _DCatbrowserEvents_generalErrorEvent e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Cathexis Error Message:" + e.error_code.ToString());
        }

        private void CathexisControl_handleCameraStatus(object sender, _DCatbrowserEvents_handleCameraStatusEvent e)
        {
            String message = "Camera '" + e.camera_name + "' is now ";
            message += (e.up) ? "Up" : "Down";

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Cathexis Message:" + message);
        }

        /// <summary>
        /// This function handles the image data and bitmap dimensions from the Cathexis SDK.
        /// It converts the raw bitmap data into a .NET Bitmap class.
        /// Arabic plate tech: If the Bgr function is used it converts the image to BRG, if the Bgra is used
        /// it converts it to BGRA.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CathexisControl_handleRGBImage(object sender, _DCatbrowserEvents_handleRGBImageEvent e)
        {
            // Frames arriving sooner than the minimum gap are dropped before any memory is
            // touched. At 20 fps, a frame 30 ms after the last accepted one is skipped.
            if (FPSTimer.ElapsedMilliseconds < MinimumTimeBetweenFramesInMilliseconds)
            {
                return;
            }

            // The timer restarts only for accepted frames, so the gap is measured between frames
            // that are actually queued.
            FPSTimer.Restart();

            IntPtr ptr = (IntPtr)e.data_ref;
            // Four bytes per pixel for BGRA. A 704-pixel-wide frame has rows of 2816 bytes.
            int stride = (int)e.width * 4;

            VideoFrameClass pendingFrame = new VideoFrameClass();

            // Uses the IntPtr constructor which wraps the existing buffer.
            // This is much more efficient than the normal constructer which attempts to copy the memory.
            Emgu.CV.Image<Emgu.CV.Structure.Bgra, byte> converted = new Emgu.CV.Image<Emgu.CV.Structure.Bgra, byte>((int)e.width, (int)e.height, stride, ptr);
            // Convert allocates a new three-channel image, so the queued frame holds its own
            // pixels rather than the wrapped buffer.
            pendingFrame.Bitmap = converted.Convert<Emgu.CV.Structure.Bgr, byte>();

            // A stamp of 60 becomes the epoch plus one minute in UTC, then shifted to the local
            // time zone.
            pendingFrame.TimeStamp = epoch.AddSeconds(e.tstamp).ToLocalTime();

            // The frame goes to the base class queue, which the thread started by
            // StartProcessingPendingFrames consumes.
            EnqueuePendingFrame(pendingFrame);
        }

        /// <summary>
        /// This function handles when we make a connection to the Cathexis server.
        /// </summary>
        private void CathexisControl_connectionComplete(object sender, EventArgs e)
        {
            // Set before the event is raised, so subscribers already see IsConnected as true.
            bConnected = true;

            if (ConnectionComplete != null)
            {
                ConnectionComplete();
            }
        }

        public CathexisServerConfig CameraConfig { get; set; }

        /// <summary>
        /// This function starts the process of a connection to the Cathexis server.
        /// Uses the camera config class to extract the server info.
        /// </summary>
        public void StartConnection()
        {
            // Cleared first, so IsConnected stays false until the control reports the new
            // connection.
            bConnected = false;

            if (CameraConfig == null)
            {
                throw new ArgumentNullException();
            }

            // Any live stream and its processing thread are stopped before the session is
            // replaced.
            StopVideoCapture();

            // Any earlier session on the control is closed before connecting again. The method
            // needs an attached control and returns before the connection completes.
            CathexisControl.disconnect();
            // The cast keeps the low 16 bits of the port, so a value of 40000 is passed as -25536.
            CathexisControl.connectUnit(CameraConfig.ServerName, (short)CameraConfig.Port, CameraConfig.Username, CameraConfig.Password);
        }

        /// <summary>
        /// This function disconnects an existing connection to the Cathexis server.
        /// </summary>
        public void Disconnect()
        {
            // Frame processing stops first, before the control is touched, so it happens even if
            // the control calls below throw.
            StopProcessingPendingFrames(); // Stop the processing thread
            bConnected = false;

            if (CathexisControl != null)
            {
                try
                {
                    StopVideoCapture();
                    CathexisControl.disconnect();

                    // Detaches all event handlers, so SetAxControl must be called again before the
                    // next StartConnection.
                    SetAxControl(null);
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// This function starts the video capture from the Cathexis server.
        /// </summary>
        public void StartVideoCapture()
        {
            // Create the processing thread
            StartProcessingPendingFrames();

            // The processing thread is started above, before frames are enabled here. This needs a
            // completed connection and CameraConfig set.
            CathexisControl.startLive(CameraConfig.CameraNumber, "H264", "4CIF");
            CathexisControl.enableCaptureRGBFrames();
        }

        /// <summary>
        /// This function disables the capture of frames from the Cathexis server.
        /// </summary>
        public void StopVideoCapture()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "CathexisVideoServer: Stop video capture.");
            if (CathexisControl != null)
            {
                try
                {
                    // Only a released COM object is caught and logged. Other exceptions from stop
                    // reach the caller.
                    CathexisControl.stop();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException err)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error:", err);
                }
            }

            // Runs even when no control is attached.
            StopProcessingPendingFrames(); // Stop the processing thread
        }


        /// <summary>
        /// This function reads the list of cameras from the connected Cathexis server
        /// and returns a list containing all cameras.
        /// </summary>
        /// <returns></returns>
        public List<CameraDetails> GetCameraList()
        {
            List<CameraDetails> cameraList = new List<CameraDetails>();

            if (CathexisControl != null)
            {
                // Returns an empty list when no control is attached.
                int numCameras = CathexisControl.numCameras();

                for (Int16 i = 0; i < numCameras; i++)
                {
                    CameraDetails c = new CameraDetails();
                    // The control's camera index is one-based, so list position i maps to index i
                    // + 1.
                    c.CameraNumber = CathexisControl.cameraNumber((short)(i + 1));
                    // The name is looked up by the server's camera number, not by the list index.
                    c.Name = CathexisControl.cameraName(c.CameraNumber);

                    cameraList.Add(c);
                }
            }

            return cameraList;
        }
    }
}
