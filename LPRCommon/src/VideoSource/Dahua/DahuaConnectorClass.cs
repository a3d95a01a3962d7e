/*
 * Logs in to a device through NetSDK, streams one channel, decodes it through PlaySDK and hands
 * throttled frames to the base class's pending-frame queue. Connect fills deviceInfo, which
 * GetCameraList reads. StartVideoCapture needs a login, calls Connect if there is none, and then
 * opens PlaySDK port 0 in a fixed order. Raw stream bytes arrive in RealDataCallBack and are fed
 * to port 0, and PlaySDK calls displayFunc with each decoded frame. displayFunc drops frames that
 * arrive too soon, converts the rest to BGR, checks for a frozen picture and queues the frame. A
 * frozen picture makes displayFunc queue a stop and restart of capture on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using VideoOS.Platform;

using NetSDKCS;
using LPRCommon.Utility.ErrorHandler;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV;
using AForge.Vision;
using System.Drawing;
using System.Drawing.Imaging;
using System.Management;

using System.Xml.Serialization;
using Emgu.CV.UI;
using LPRCommon.Utility;

namespace LPRCommon.VideoSource.Dahua
{
    public class DahuaConnectorClass : VideoSourceClass
    {
        /// <summary>
        /// One sampled pixel position, with the packed colour seen there on the previous checked
        /// frame.
        /// </summary>
        private class MovementCheckPointClass
        {
            public int x;
            public int y;
            public int color;
            public MovementCheckPointClass()
            {
            }
        }

        /// <summary>
        /// Holds 25 sample points, placed at random in the constructor and compared frame to frame
        /// by NoLongTermMovement.
        /// </summary>
        private MovementCheckPointClass[] CheckPoints;
        /// <summary>
        /// Counts checked frames in a row where every sample point kept its colour; any change
        /// resets it to 0.
        /// </summary>
        private int NumberOfConsecutiveFramesWithNoMovement;


        private const string pErrInfoFormatStyle = "Code :errcode;\nDescription :errmSG.";

        /// <summary>
        /// Static, so NETClient.Init runs once per process: later instances skip it once it has
        /// succeeded, but try again if it failed.
        /// </summary>
        private static bool bSDKInit;

        /// <summary>
        /// Runs from construction and restarts each time a frame is accepted, so its elapsed time
        /// is the gap since the last accepted frame.
        /// </summary>
        protected Stopwatch FPSTimer;

        protected int TargetFPS;
        /// <summary>
        /// Derived by the FPS setter; displayFunc drops frames that arrive sooner than this after
        /// the previous accepted one.
        /// </summary>
        protected int MinimumTimeBetweenFramesInMilliseconds;

        protected AutoResetEvent ConnectionWaitEvent;
        protected bool bConnected;

        protected int DahuaPort;

        /// <summary>
        /// The callback delegates are kept in fields so they stay referenced for as long as native
        /// code may call them.
        /// </summary>
        private fRealDataCallBackEx cbRealData;
        private fDisConnectCallBack disConnect;
        private static fDisConnectCallBack sdkDisConnect;
        private fRealPlayDisConnectCallBack realplayDisconnect;
        private PlaySDK.DisplayCBFun dCBFun;

        /// <summary>
        /// Filled by NETClient.Login; its nChanNum is the channel count that GetCameraList reports.
        /// </summary>
        private NET_DEVICEINFO_Ex deviceInfo;

        /// <summary>
        /// A channel entry for the settings drop-down; ToString returns Name so the combo box shows
        /// it.
        /// </summary>
        public class ChannelDetails
        {
            public string Name;
            public short CameraNumber;

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Zero means not logged in; StartVideoCapture tests it to decide whether to call Connect.
        /// </summary>
        IntPtr LoginID;
        IntPtr uRealHandle;

        bool blnSetRealDataCallBack;
        /// <summary>
        /// True only after every PlaySDK step in StartVideoCapture has succeeded; StopVideoCapture
        /// stops port 0 only when it is set.
        /// </summary>
        bool bCapturing;

        public bool IsConnected
        {
            get
            {
                return bConnected;
            }
        }
        public LPRCommon.Config.DahauConnectorConfigClass CameraConfig
        {
            get;
            set;
        }
        /// <summary>
        /// Setting FPS turns zero or negative values into 1 and recomputes the minimum gap with
        /// integer division: 20 gives 50 ms and 30 gives 33 ms. Anything above 1000 gives 0, so no
        /// frame is dropped.
        /// </summary>
        public int FPS
        {
            get
            {
                return TargetFPS;
            }
            set
            {
                if (value <= 0)
                    TargetFPS = 1;
                else
                    TargetFPS = value;

                MinimumTimeBetweenFramesInMilliseconds = 1000 / TargetFPS;
            }
        }

        /// <summary>
        /// Passed to NETClient.Init as the device-disconnect notification; it takes no action.
        /// </summary>
        private void DisConnectCB(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
        }

        // initial SDK and setup Dahua's Video Capture mode, configuration and callback function
        public DahuaConnectorClass()
        {
            if (!bSDKInit)
            {
                disConnect = new fDisConnectCallBack(DisConnectCB);//断线时，将会收到通知
                sdkDisConnect = disConnect;
                bSDKInit = NETClient.Init(disConnect, IntPtr.Zero);

                if (!bSDKInit)
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to init Dahua SDK");
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Init Dahua SDK successful");
            }

            DahuaPort = -1;
            deviceInfo.nChanNum = 0;

            FPSTimer = new Stopwatch();
            FPSTimer.Start();
            // Sets the default rate through the property, so
            // MinimumTimeBetweenFramesInMilliseconds becomes 50.
            FPS = 20;

            ConnectionWaitEvent = new AutoResetEvent(false);

            CameraConfig = null;
            bConnected = false;

            blnSetRealDataCallBack = false;

            bCapturing = false;

            // checkpoints used to capture movement on the screen to detect if the camera might be frozen
            CheckPoints = new MovementCheckPointClass[25];
            System.Random random = new System.Random();
            for (int i = 0; i < CheckPoints.Length; ++i)
            {
                CheckPoints[i] = new MovementCheckPointClass();
                // Each coordinate is a non-negative value below 400. All stored colours start at
                // 0, so the first checked frame counts as movement unless every sampled pixel is
                // black.
                CheckPoints[i].x = random.Next() % 400;
                CheckPoints[i].y = random.Next() % 400;
                CheckPoints[i].color = 0;
            }

            NumberOfConsecutiveFramesWithNoMovement = 0;
        }

        /// <summary>
        /// Throws ArgumentNullException when CameraConfig is null, but a failed login or an SDK
        /// exception is only logged. In that case it returns with bConnected false, so callers must
        /// check IsConnected or LoginID. An existing connection is closed first.
        /// </summary>
        public void Connect()
        {
            if (bConnected)
                Disconnect();
            bConnected = false;

            if (CameraConfig == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Camera config parameter is null.");
                throw new ArgumentNullException();
            }

            try
            {
                // A fresh structure is passed by ref so Login can fill in the device details,
                // including the channel count.
                deviceInfo = new NET_DEVICEINFO_Ex();
                int nError = 0;

                LoginID = NETClient.Login(CameraConfig.ServerName, CameraConfig.Port, CameraConfig.Username, CameraConfig.Password, EM_LOGIN_SPAC_CAP_TYPE.TCP, IntPtr.Zero, ref deviceInfo);
                if (LoginID == IntPtr.Zero)
                {
                    switch (nError)
                    {
                        case 1:
                            break;
                        case 2:
                            break;
                        case 3:
                            break;
                        case 4:
                            break;
                        case 5:
                            break;
                        case 6:
                            break;
                        case 7:
                            break;
                        case 8:
                            break;
                        case 9:
                            break;
                        case 10:
                            break;
                    }
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Connection failed.");
                    return;
                }

                bConnected = true;
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: " + e.Message, e);
                return;
            }

        }

        /// <summary>
        /// Capture is stopped before logout so PlaySDK port 0 is closed while the login is still
        /// valid; LoginID is cleared so the next StartVideoCapture logs in again.
        /// </summary>
        public void Disconnect()
        {
            StopVideoCapture();
            
            bConnected = false;
            NETClient.Logout(LoginID);
            LoginID = IntPtr.Zero;
        }

        // Real-time media streaming playback callback disconnection notification. SDK can attempt to reconnect to device. 
        // If failed, it will inform the caller in this callback.
        private void RealPlayDisConnectCallBack(IntPtr lOperateHandle, EM_REALPLAY_DISCONNECT_EVENT_TYPE dwEventType, IntPtr param, IntPtr dwUser)
        {

        }

        // start recieving and playing video from a camera
        public void StartVideoCapture()
        {
            // Frame processing is started before any login attempt, so it runs even if Connect
            // fails below.
            StartProcessingPendingFrames();
            if (LoginID == IntPtr.Zero)
            {
                Connect();
            }
            
            // check connection status just in case it has been lost
            if (LoginID != IntPtr.Zero && !bCapturing)
            {
                IntPtr windowHandle = IntPtr.Zero;

                // Matches the zero-based CameraNumber that GetCameraList produces.
                int nChannelID = CameraConfig.ChannelNumber;

                realplayDisconnect = new fRealPlayDisConnectCallBack(RealPlayDisConnectCallBack);
                cbRealData = new fRealDataCallBackEx(RealDataCallBack);
                // Raw stream data is delivered to RealDataCallBack; no window handle is given, so
                // frames reach the program only through the display callback registered below.
                uRealHandle = NETClient.StartRealPlay(LoginID, nChannelID, windowHandle, EM_RealPlayType.Realplay, cbRealData, realplayDisconnect, IntPtr.Zero, 1000);

                // Real play must have started; then the PlaySDK steps run in this order on port 0:
                // open the stream, switch to real-time mode, start playback, then register the
                // display callback. The first failure logs, flags a shutdown error and logs out,
                // leaving bCapturing false.
                if (uRealHandle == IntPtr.Zero)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Failed to start real play!");
                    GlobalErrorHandler.ShutdownErrorOccurred = true;
                    Disconnect();
                }
                else if(!PlaySDK.NETPlay.NETPlayControl(PlaySDK.PLAY_COMMAND.OpenStream, 0, IntPtr.Zero, 0, 921600))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Failed to open stream play!");
                    GlobalErrorHandler.ShutdownErrorOccurred = true;
                    Disconnect();
                }
                else if (!PlaySDK.NETPlay.NETSetStreamOpenMode(0, PlaySDK.PLAY_MODE.STREAME_REALTIME))  // Set stream mode: real-time
                {

                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Failed to set stream mode!");
                    GlobalErrorHandler.ShutdownErrorOccurred = true;
                    Disconnect();
                }
                else if (!PlaySDK.NETPlay.NETPlayControl(PlaySDK.PLAY_COMMAND.Start, 0, IntPtr.Zero))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Failed to stream play!");
                    GlobalErrorHandler.ShutdownErrorOccurred = true;
                    Disconnect();
                }
                else
                {            
                    // register function to get each frame            
                    // set for first play channel 
                    if (!blnSetRealDataCallBack)
                    {
                        dCBFun = new PlaySDK.DisplayCBFun(displayFunc);
                        if (!PlaySDK.NETPlay.NETSetDisplayCallBack(0, dCBFun))
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Failed to set display callback function!");
                            GlobalErrorHandler.ShutdownErrorOccurred = true;
                            Disconnect();
                        }
                        else
                        {
                            bCapturing = true;
                        }
                    }
                }
            }
        }

        // stop receiving and playing video signals
        // called when stopping the plugin
        public void StopVideoCapture()
        {
            // Stops playback and closes the stream on port 0 only when capture had fully started;
            // frame processing is stopped either way.
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "DahuaConnectorClass: Stop video capture.");

            if (uRealHandle != IntPtr.Zero)
            {
                NETClient.StopRealPlay(uRealHandle);
                uRealHandle = IntPtr.Zero;
            }

            if (IsConnected && bCapturing)
            {
                PlaySDK.NETPlay.NETPlayControl(PlaySDK.PLAY_COMMAND.Stop, 0);
                PlaySDK.NETPlay.NETPlayControl(PlaySDK.PLAY_COMMAND.CloseStream, 0);

                bCapturing = false;
            }

            StopProcessingPendingFrames();
        }

        // return a list of cameras available on the video source
        // called by the Control object
        public List<ChannelDetails> GetCameraList()
        {
            // Channel numbers are zero-based and names one-based: a device reporting 4 channels
            // gives Channel 1 to Channel 4 with CameraNumber 0 to 3. Before any login nChanNum is
            // 0 and the list is empty.
            List<ChannelDetails> cameras = new List<ChannelDetails>();

            if (deviceInfo.nChanNum != 0)
            {
                int nTotalChannel = deviceInfo.nChanNum;

                for (short i = 0; i < nTotalChannel; i++)
                {
                    ChannelDetails channel = new ChannelDetails();

                    channel.CameraNumber = i;
                    channel.Name = "Channel " + (i+1).ToString();

                    cameras.Add(channel);
                }
            }

            return cameras;
        }


        //回调函数会传出实时桢数据
        private void RealDataCallBack(IntPtr lRealHandle, UInt32 dwDataType, IntPtr pBuffer, UInt32 dwBufSize, Int32 param, IntPtr dwUser)
        {
            Console.WriteLine("New data " + dwBufSize.ToString() + " " + param.ToString());

            try
            {
                // Each block of raw stream data is pushed into PlaySDK port 0, which decodes it
                // and in turn calls displayFunc with whole frames.
                PlaySDK.NETPlay.NETPlayControl(PlaySDK.PLAY_COMMAND.InputData, 0, pBuffer, dwBufSize);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Exception in cbRealDataFun:" + e.Message, e);
            }
        }

        private void displayFunc(int nPort, IntPtr pBuf, int nSize, int nWidth, int nHeight, int nStamp, int nType, int nReceaved)
        {
            /*  Calling back every frame */
            try
            {
                // With the default 50 ms gap, a frame arriving 30 ms after the last accepted one
                // is dropped and the timer keeps running; a frame at 55 ms is accepted and the
                // timer restarts.
                if (FPSTimer.ElapsedMilliseconds < MinimumTimeBetweenFramesInMilliseconds)
                    return;

                FPSTimer.Restart();

                LPRCommon.LPR.VideoFrameClass frame = new LPRCommon.LPR.VideoFrameClass();
                // PlaySDK passes the decoded picture in pBuf; it is converted to a BGR image
                // before the movement check reads it.
                frame.Bitmap = HikVisionSupport.HikVisionUtility.ConvertYV12toBGR(pBuf, nWidth, nHeight);

                if (NoLongTermMovement(frame.Bitmap))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "DahuaConnectorClass: Too many consecutive identical frames detected.");
                    // Restarting closes and reopens port 0 and starts a new real-play session on
                    // the same login, so it runs on a worker thread rather than inside the
                    // callback; the frozen frame is not queued.
                    NumberOfConsecutiveFramesWithNoMovement = 0;
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        StopVideoCapture();
                        StartVideoCapture();
                    });
                    return;
                }

                frame.Width = frame.Bitmap.Width;
                frame.Height = frame.Bitmap.Height;
                // The time stamp is taken on arrival here, not from nStamp.
                frame.TimeStamp = DateTime.Now;
                EnqueuePendingFrame(frame);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "DahuaConnectorClass: Exception in displayfunc:" + e.Message, e);
            }
        }

        #region Connection Monitoring
        void DisConnectEvent(int lLoginID, StringBuilder pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
            // Logs the device as offline and logs out, which also stops capture.
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "DahuaConnectorClass: Device offline!");
            Disconnect();
        }
        #endregion

        /// <summary>
        /// Each sample pixel is packed with blue in the high byte, then green, then red, and the
        /// absolute changes are summed; only an exact match at all 25 points counts as no movement.
        /// Returns true from the 31st unchanged checked frame in a row, which takes at least about
        /// 1.5 s at the default 50 ms minimum gap.
        /// </summary>
        private bool NoLongTermMovement(Image<Bgr, byte> img)
        {
            int diff = 0;

            for (int i = 0; i < CheckPoints.Length; ++i)
            {
                Bgr pix = img[CheckPoints[i].y % img.Height, CheckPoints[i].x % img.Width];
                int color = ((int)pix.Blue << 16) + ((int)pix.Green << 8) + (int)pix.Red;

                diff += Math.Abs(color - CheckPoints[i].color);
                CheckPoints[i].color = color;
            }

            if (diff == 0)
            {
                NumberOfConsecutiveFramesWithNoMovement++;
                if (NumberOfConsecutiveFramesWithNoMovement > 30)
                    return true;
            }
            else
            {
                NumberOfConsecutiveFramesWithNoMovement = 0;
            }

            return false;
        }

    }
}
