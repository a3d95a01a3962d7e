/*
 * Hosts one camera's video tile. The constructor builds the layout, then starts capture on a
 * background thread. That thread gets a channel ID from Program.Server, creates the out-of-process
 * channel and subscribes to its frame, plate, error and status events. Those events feed frames,
 * motion levels, queue levels and the last plate into the VideoFrameDisplayControl, and raise
 * NewNumberPlateEvent. CamConfig is the shared state: menu handlers and ApplySettingsCB change it,
 * then send the whole config over the channel with UpdateSettings so the other process follows.
 * UpdateMenuState copies the config and display flags back into the menu check marks, on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AxCATBROWSERLib;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Config;
using LPRCommon.LPR;
using LPRCommon.Networking;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using LPRCommon.UI.Video;

namespace LPRServer
{
    public class LPRControl : UserControl
    {
        #region Delegates

        /// <summary>
        /// Signature matching ApplySettingsCB; ASFunctionDelegate holds an instance of it.
        /// </summary>
        private delegate void ApplySettingsDelegate();
        #endregion

        #region Events

        /// <summary>
        /// Raised from NewLPRDetection with each plate string the channel reports and this control
        /// as its source; nothing here moves the call onto the UI thread.
        /// </summary>
        public event NewNumberPlateEventHandler NewNumberPlateEvent;

        public delegate void NewNumberPlateEventHandler(String numberplate, LPRControl control);

        public delegate void ApplySettingsEventHandler(LPRControl control);

        /// <summary>
        /// Raised after ApplySettingsCB, btnDisplayOff_Click and btPausePlay_Click change
        /// CamConfig, so a listener can act on the updated configuration.
        /// </summary>
        public event ApplySettingsEventHandler ApplySettingsEvent;

        #endregion

        /// <summary>
        /// The constructor leaves this null; Shutdown shuts it down and clears it only when it has
        /// been set.
        /// </summary>
        protected ImageAquisitionAndProcessorClass Manager = null;
        protected CameraConfig CamConfig;
        protected DataServerConnectionConfig DSConnectionConfig;
        protected LPRControlConfig frmConfig;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer updateTimer;
        protected ApplicationForm parentForm;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel4;
        private LPRCommon.UI.Video.VideoFrameDisplayControl videoDisplayControl;
        /// <summary>
        /// Starts true in the constructor. btPausePlay_Click flips it and copies it into
        /// CamConfig.CaptureVideo, and ApplySettingsCB shows "Video Stopped" while it is false.
        /// </summary>
        protected bool bCapturingVideo;
        protected System.Threading.Timer ReconnectCameraTimer;
        private System.Windows.Forms.ContextMenuStrip RightClickMenu;
        private System.Windows.Forms.ToolStripMenuItem ShowLPRBoxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showLPRFrameQueueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopVideoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopRenderingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteCameraToolStripMenuItem;
        protected bool bInReconnectionState;
        /// <summary>
        /// btPausePlay_Click resets CameraReconnectTimerInterval to this value when it discards
        /// ReconnectCameraTimer.
        /// </summary>
        private int CameraReconnectInterval_Min = 15000;
        protected int CameraReconnectTimerInterval = 5000;
        /// <summary>
        /// -1 means no channel has been allocated. StartVideoCapture replaces it with an ID from
        /// GenerateUniqueChannelID, and StopVideoCapture never resets it, so later starts reuse the
        /// same channel.
        /// </summary>
        protected int OutOfProcessChannelID = -1;
        protected System.Diagnostics.Stopwatch FPSTimer;
        /// <summary>
        /// Set by ApplySettingsCB as 1000 / FPS with integer division; for example, 25 FPS gives 40
        /// ms and 3 FPS gives 333 ms.
        /// </summary>
        protected int MinimumTimeBetweenFramesInMilliseconds;
        private ApplySettingsDelegate ASFunctionDelegate;
        private System.Windows.Forms.ToolStripMenuItem showMotionDetectionToolStripMenuItem;
        private System.Windows.Forms.Panel UIHostingPanel;
        private global::System.Windows.Forms.PictureBox HikPictureBox;
        private global::System.Windows.Forms.Panel panel1;
        private global::System.Windows.Forms.Panel panel3;
        private AxCatbrowser axCathexisControl;

        /// <summary>
        /// Reads and writes go straight to CamConfig, so a new name reaches the display only when
        /// ApplySettingsCB copies it to DisplayName.
        /// </summary>
        public string CameraName
        {
            get { return CamConfig.CameraName; }
            set { CamConfig.CameraName = value; }
        }

        public CameraConfig CameraConfig
        {
            get { return CamConfig; }
        }

        public bool IsCapturing
        {
            get { return bCapturingVideo; }
        }

        /// <summary>
        /// Returns true when there is no display control, so a missing display counts as not
        /// rendering.
        /// </summary>
        public bool RenderDisabled
        {
            get
            {
                return (videoDisplayControl != null) ? videoDisplayControl.RenderDisabled : true;
            }
        }

        public bool Selected
        {
            get
            {
                return (videoDisplayControl != null) ? videoDisplayControl.Selected : false;
            }
            set
            {
                if (videoDisplayControl != null) videoDisplayControl.Selected = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LPRControl(ApplicationForm f, CameraConfig conf, DataServerConnectionConfig dsConf)
        {
            parentForm = f;
            DSConnectionConfig = dsConf;
            CamConfig = conf;
            InitializeComponent();

            Manager = null;
            UIHostingPanel.Visible = false;
            OutOfProcessChannelID = -1;
            ASFunctionDelegate = new ApplySettingsDelegate(ApplySettingsCB);
            // Capture counts as on from the start because the constructor itself launches
            // StartVideoCapture below.
            bCapturingVideo = true;
            bInReconnectionState = false;

            // Sets the check marks from the display's flags and from CamConfig; it runs again
            // after each settings change and toggle.
            UpdateMenuState();


            if (videoDisplayControl != null)
            {
                videoDisplayControl.MouseButtonClick += videoDisplayControl_MouseButtonClick;
                // Overlay flags come from the saved camera config, so each tile starts with the
                // overlays it was configured with.
                videoDisplayControl.ShowMotionDetection = CamConfig.ShowMotionDetection;
                videoDisplayControl.DrawLPRRegion = CamConfig.ShowLPRRegion;
                videoDisplayControl.DrawLPRQueueDisplay = CamConfig.ShowLPRQueue;
            }

            FPSTimer = new Stopwatch();
            FPSTimer.Start();
            // Capture starts on a TrackedThread so the constructor returns without waiting for the
            // channel to be created; StartVideoCapture catches and logs its own exceptions.
            TrackedThread ThreadCapture = new TrackedThread(new ThreadStart(() => { StartVideoCapture(); }));
            ThreadCapture.Name = "Start video capture";
            ThreadCapture.Start();
        }
        #region control events
        void videoDisplayControl_MouseButtonClick(object sender, EventArgs e)
        {
            // Expects the display control to raise MouseButtonClick with MouseEventArgs; any other
            // EventArgs type would make this cast throw InvalidCastException.
            MouseEventArgs me = (MouseEventArgs)e;
            if (me.Button == MouseButtons.Right)
            {
                // The menu is shown relative to the clicked control, so me.Location is used as a
                // point in that control's client area.
                RightClickMenu.Show((Control)sender, me.Location);
            }
            if (me.Button == MouseButtons.Left)
                this.Focus();
        }
        #endregion

        #region Public routines

        /// <summary>
        /// Shutdown all connections and video capture.
        /// </summary>
        public void Shutdown()
        {
            // Rendering is switched off before the channel is told to stop capturing.
            if (videoDisplayControl != null)
            {
                videoDisplayControl.RenderDisabled = true;
            }
            StopVideoCapture();
            LPRNetworkClientConnection c = Program.Server.GetClientConnection(OutOfProcessChannelID);
            if (c != null)
            {
                c.NewFrameEvent -= client_NewFrameEvent;
                c.NewNumberPlateEvent -= NewLPRDetection;
                c.ErrorMessageEvent -= client_ErrorMessageEvent;
                c.NewLPRStatusEvent -= client_NewLPRStatusEvent;
            }
            // Stopping the timer ends the periodic Invalidate calls made by updateTimer_Tick.
            updateTimer.Stop();
            updateTimer.Enabled = false;
            if (Manager != null)
            {
                Manager.Shutdown();
                // Cleared so that a second Shutdown call skips Manager.
                Manager = null;
            }
        }
        #endregion
        #region Manager events

        private void Manager_ErrorMessageHandler(string msg)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, msg, null);
        }

        private void Manager_NewLPRMotionDetection(float level, bool MotionDetected, float MotionTriggerLevel)
        {
            if (videoDisplayControl != null)
            {
                videoDisplayControl.CurrentLPRMotionDetectionLevel = level;
                videoDisplayControl.LPRMotionDetected = MotionDetected;
                videoDisplayControl.MotionAlarmLevel = MotionTriggerLevel;
            }
        }

        private void Manager_NewFrame(Image<Bgr, byte> image)
        {
            if (videoDisplayControl != null)
            {
                videoDisplayControl.SetFrame(null, image);
            }
        }

        /// <summary>
        /// Apply the settings.
        /// </summary>
        public void ApplySettings()
        {

            // Runs ApplySettingsCB on a TrackedThread so the caller does not wait on the channel's
            // UpdateSettings; UpdateMenuState inside it moves its own work onto the UI thread.
            TrackedThread ThreadApplySettings = new TrackedThread(new ThreadStart(() => { ApplySettingsCB(); }));
            ThreadApplySettings.Name = "Apply settings";
            ThreadApplySettings.Start();
        }
        /// <summary>
        /// Use the current state of the CamConfig to update the capture channel and the display.
        /// </summary>
        public void ApplySettingsCB()
        {
            try
            {
                // FPS falls back to 1 when the configured rate is zero or negative, which also
                // keeps the division below from dividing by zero; for example, 10 FPS gives 100
                // ms.
                int FPS = 1;
                if (CamConfig.LPRConfig.FramesPerSecond > 0)
                {
                    FPS = CamConfig.LPRConfig.FramesPerSecond;
                }
                MinimumTimeBetweenFramesInMilliseconds = (1000 / FPS);

                if (videoDisplayControl != null)
                {
                    videoDisplayControl.SetStatusMessage("Connecting...", true);
                }

                // Puts the server name from Program.Config onto the camera config before it is
                // sent over the channel.
                CamConfig.ServerName = Program.Config.ServerName;

                // An empty polygon is filled once, from DetectionRectangle or, when that is empty,
                // with the square (0,0)-(1,1). Points are added to CamConfig itself, so later
                // calls find Count > 0 and leave it alone. For example, Left 10, Top 20, Right
                // 110, Bottom 70 gives (10,20), (110,20), (110,70), (10,70) in that order.
                if (CamConfig.LPRConfig.DetectionPolygon.Count == 0)
                {
                    if (!CamConfig.LPRConfig.DetectionRectangle.IsEmpty)
                    {
                        CamConfig.LPRConfig.DetectionPolygon.Add(new PointF(CamConfig.LPRConfig.DetectionRectangle.Left, CamConfig.LPRConfig.DetectionRectangle.Top));
                        CamConfig.LPRConfig.DetectionPolygon.Add(new PointF(CamConfig.LPRConfig.DetectionRectangle.Right, CamConfig.LPRConfig.DetectionRectangle.Top));
                        CamConfig.LPRConfig.DetectionPolygon.Add(new PointF(CamConfig.LPRConfig.DetectionRectangle.Right, CamConfig.LPRConfig.DetectionRectangle.Bottom));
                        CamConfig.LPRConfig.DetectionPolygon.Add(new PointF(CamConfig.LPRConfig.DetectionRectangle.Left, CamConfig.LPRConfig.DetectionRectangle.Bottom));
                    }
                    else
                    {
                        CamConfig.LPRConfig.DetectionPolygon.Add(new PointF(0, 0));
                        CamConfig.LPRConfig.DetectionPolygon.Add(new PointF(1, 0));
                        CamConfig.LPRConfig.DetectionPolygon.Add(new PointF(1, 1));
                        CamConfig.LPRConfig.DetectionPolygon.Add(new PointF(0, 1));
                    }
                }

                // If there is no connection for the current ID, nothing is sent here;
                // StartVideoCapture sends the whole CamConfig when it creates or finds the
                // channel.
                LPRNetworkClientConnection c = Program.Server.GetClientConnection(OutOfProcessChannelID);
                if (c != null)
                {
                    c.UpdateSettings(CamConfig, Program.Config.DataServer);
                }

                if (videoDisplayControl != null)
                {
                    videoDisplayControl.DisplayName = CamConfig.CameraName;
                    videoDisplayControl.LPRPolygon = CamConfig.LPRConfig.DetectionPolygon;
                    videoDisplayControl.FrameRate = CamConfig.RenderFrameRate;
                    videoDisplayControl.RenderDisabled = CamConfig.RenderDisabled;
                    videoDisplayControl.MotionAlarmLevel = CamConfig.LPRConfig.MotionDetectionLevel;
                }

                // Runs after the "Connecting..." message set above, so while capture is off that
                // message is replaced.
                if (!bCapturingVideo)
                {
                    if (videoDisplayControl != null)
                    {
                        videoDisplayControl.SetStatusMessage("Video Stopped", true);
                    }
                }
                UpdateMenuState();

                if (ApplySettingsEvent != null)
                {
                    ApplySettingsEvent.Invoke(this);
                }

            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Exception:" + ex.Message, ex);
            }
        }
        #endregion

        #region Utility Routines

        public void StopVideoCapture()
        {
            try
            {
                // Only an allocated channel is told to stop: CaptureVideo is set false and the
                // full config is sent again. The channel and its ID stay allocated, so
                // StartVideoCapture can resume on the same channel.
                if (OutOfProcessChannelID != -1)
                {
                    CamConfig.CaptureVideo = false;
                    LPRNetworkClientConnection c = Program.Server.GetClientConnection(OutOfProcessChannelID);
                    if (c != null)
                    {
                        c.UpdateSettings(CamConfig, Program.Config.DataServer);
                    }
                }
                // The display is marked stopped even when no channel was ever allocated.
                if (videoDisplayControl != null)
                {
                    videoDisplayControl.VideoStopped = true;
                    videoDisplayControl.SetStatusMessage("Disconnected", true);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Exception:" + ex.Message, ex);
            }
        }


        public void StartVideoCapture()
        {
            try
            {
                if (videoDisplayControl != null)
                {
                    videoDisplayControl.VideoStopped = false;
                    videoDisplayControl.SetStatusMessage("Connecting...", true);
                    videoDisplayControl.Invalidate();
                }
                // Set before any UpdateSettings, so the channel receives CaptureVideo true whether
                // it is new or reused.
                CamConfig.CaptureVideo = true;
                if (OutOfProcessChannelID == -1)
                {
                    OutOfProcessChannelID = Program.Server.GenerateUniqueChannelID();
                }
                LPRNetworkClientConnection c = Program.Server.GetClientConnection(OutOfProcessChannelID);
                // Event handlers are attached only when the channel is first created here. A
                // reused channel keeps the subscriptions made the first time, so they are not
                // added twice.
                if (c == null)
                {
                    Program.Server.CreateNewChannel(OutOfProcessChannelID, this.CameraConfig, Program.Config.DataServer);
                    c = Program.Server.GetClientConnection(OutOfProcessChannelID);
                    if (c != null)
                    {
                        c.NewFrameEvent += client_NewFrameEvent;
                        c.NewNumberPlateEvent += NewLPRDetection;
                        c.ErrorMessageEvent += client_ErrorMessageEvent;
                        c.NewLPRStatusEvent += client_NewLPRStatusEvent;
                    }
                }
                // Sent to both new and existing channels, so the channel always holds the latest
                // CamConfig after a start.
                if (c != null)
                {
                    c.UpdateSettings(CamConfig, Program.Config.DataServer);
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.WARNING, "Unable to create out of process client.");
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Exception:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Updates the queue gauge and, only in debug mode, the stats text; for example, 3 dropped
        /// frames with 7 queued shows "LF:3 QS:7", otherwise the text is cleared.
        /// </summary>
        private void client_NewLPRStatusEvent(int LPRQueueSize, int LPRMaxQueueSize, int DroppedFrames, List<float> DetectionLevels, bool MotionDetected)
        {
            if (videoDisplayControl != null)
            {
                videoDisplayControl.SetLPRQueueLevel(LPRQueueSize, LPRMaxQueueSize);
                if (Program.InDebugMode)
                {
                    videoDisplayControl.LPRStats = "LF:" + DroppedFrames.ToString() + " QS:" + LPRQueueSize.ToString();
                }
                else
                {
                    videoDisplayControl.LPRStats = "";
                }
                videoDisplayControl.LPRMotionDetected = MotionDetected;
                // Each level is assigned in list order to CurrentLPRMotionDetectionLevel; an empty
                // list leaves the current value untouched.
                foreach (float i in DetectionLevels)
                {
                    videoDisplayControl.CurrentLPRMotionDetectionLevel = i;
                }
            }
        }

        private void client_ErrorMessageEvent(string msg)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.WARNING, msg);
        }

        /// <summary>
        /// Handles frames from the channel: the bitmap and motion values go straight to the
        /// display, and detection levels are applied in list order as in client_NewLPRStatusEvent.
        /// </summary>
        private void client_NewFrameEvent(Bitmap bmp, List<float> DetectionLevels, bool MotionDetected, float MotionTriggerLevel)
        {
            if (videoDisplayControl != null)
            {
                videoDisplayControl.SetFrame(null, bmp);
                videoDisplayControl.LPRMotionDetected = MotionDetected;
                videoDisplayControl.MotionAlarmLevel = MotionTriggerLevel;
                foreach (float i in DetectionLevels)
                {
                    videoDisplayControl.CurrentLPRMotionDetectionLevel = i;
                }
            }
        }
        #endregion

        /// <summary>
        /// Only one LPRControlConfig window exists per control, and a second request just focuses
        /// the open one. ConfigClosed clears frmConfig so the next request creates a new window.
        /// </summary>
        public void btnConfig_Click(object sender, EventArgs e)
        {
            if (frmConfig != null)
            {
                frmConfig.Focus();
            }
            else
            {
                frmConfig = new LPRControlConfig(this, CamConfig);
                frmConfig.Show();
            }
        }

        /// <summary>
        /// Fires every 200 ms, set by the timer's Interval in InitializeComponent, on the UI thread
        /// and repaints this control until Shutdown stops it.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            this.Invalidate();
        }



        /// <summary>
        /// The config window has to call this when it closes; without it frmConfig stays set and
        /// btnConfig_Click never opens a new window.
        /// </summary>
        public void ConfigClosed()
        {
            this.frmConfig = null;
        }

        /// <summary>
        /// Subscribed to the channel's NewNumberPlateEvent. The display shows the plate as the last
        /// one read, then NewNumberPlateEvent is raised with this control as the source.
        /// </summary>
        public void NewLPRDetection(string numberplate)
        {
            if(videoDisplayControl!=null)
            {
                videoDisplayControl.LastNumberPlate = numberplate;
            }
            if (NewNumberPlateEvent != null)
            {
                NewNumberPlateEvent.Invoke(numberplate, this);
            }
        }

        /// <summary>
        /// On OK, capture is shut down before the parent form removes this control; Cancel leaves
        /// everything running.
        /// </summary>
        public void Remove(Object sender, EventArgs e)
        {
            if (MessageBox.Show(
                "Are you sure you want to remove the video source?",
                "Remove Video Source",
                MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                this.Shutdown();
                parentForm.RemoveCamera(this);
            }
        }
    

        /// <summary>
        /// Toggles CamConfig.RenderDisabled and the display's flag together, then sends the config
        /// again so the channel learns of the change; for example, false becomes true and the
        /// display stops drawing.
        /// </summary>
        public void btnDisplayOff_Click(object sender, EventArgs e)
        {
            try
            {
                if (CamConfig.RenderDisabled == false)
                {
                    if (videoDisplayControl != null)
                    {
                        videoDisplayControl.RenderDisabled = true;
                    }
                    CamConfig.RenderDisabled = true;
                }
                else
                {
                    if (videoDisplayControl != null)
                    {
                        videoDisplayControl.RenderDisabled = false;
                    }
                    CamConfig.RenderDisabled = false;
                }
                LPRNetworkClientConnection c = Program.Server.GetClientConnection(OutOfProcessChannelID);
                if (c != null)
                {
                    c.UpdateSettings(CamConfig, Program.Config.DataServer);
                }
                if (ApplySettingsEvent != null)
                {
                    ApplySettingsEvent.Invoke(this);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Exception:" + ex.Message, ex);
            }
            // Called outside the try, so the menu is refreshed even when sending the settings
            // throws.
            UpdateMenuState();
        }

        public void btPausePlay_Click(object sender, EventArgs e)
        {

            // The toggle is kept in both the field and CamConfig.CaptureVideo; StartVideoCapture
            // and StopVideoCapture then set CaptureVideo to the same value again.
            bCapturingVideo = (!bCapturingVideo);
            CameraConfig.CaptureVideo = bCapturingVideo;
            if (bCapturingVideo)
            {
                StartVideoCapture();
            }
            else
            {
                StopVideoCapture();

                if (videoDisplayControl != null)
                {
                    videoDisplayControl.SetStatusMessage("Video Stopped", true);
                }
            }
            // A manual start or stop discards any pending reconnect timer, resets the interval to
            // CameraReconnectInterval_Min (15000 ms) and clears the reconnection flag.
            if (ReconnectCameraTimer != null)
            {
                ReconnectCameraTimer.Dispose();
                ReconnectCameraTimer = null;

                CameraReconnectTimerInterval = CameraReconnectInterval_Min;
                bInReconnectionState = false;
            }

            UpdateMenuState();
            if (ApplySettingsEvent != null)
            {
                ApplySettingsEvent.Invoke(this);
            }
        }

        /// <summary>
        /// Returns null when there is no display control.
        /// </summary>
        public Image<Bgr, byte> GetCurrentFrame()
        {
            if (videoDisplayControl != null)
            {
                return videoDisplayControl.GetCurrentFrame();

            }
            return null;
        }

        /// <summary>
        /// CheckOnClick has already flipped Checked before Click fires, so the item's new check
        /// state is the value stored in CamConfig.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.CamConfig.ShowLPRRegion = ShowLPRBoxToolStripMenuItem.Checked;
            if (videoDisplayControl != null)
            {
                videoDisplayControl.DrawLPRRegion = CamConfig.ShowLPRRegion;
            }
        }

        /// <summary>
        /// Same pattern as the LPR region item: the flipped check state goes into CamConfig, then
        /// to the display.
        /// </summary>
        private void showLPRFrameQueueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CamConfig.ShowLPRQueue = showLPRFrameQueueToolStripMenuItem.Checked;
            if (videoDisplayControl != null)
            {
                videoDisplayControl.DrawLPRQueueDisplay = CamConfig.ShowLPRQueue;
            }
        }

        private void configureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            btnConfig_Click(sender, e);
        }

        /// <summary>
        /// This item is not CheckOnClick, so its check is set from bCapturingVideo after the
        /// toggle: checked means capture is off.
        /// </summary>
        private void stopVideoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            btPausePlay_Click(sender, e);
            stopVideoToolStripMenuItem.Checked = !bCapturingVideo;
        }

        /// <summary>
        /// Not CheckOnClick either; the check follows CamConfig.RenderDisabled after
        /// btnDisplayOff_Click has flipped it.
        /// </summary>
        private void stopRenderingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            btnDisplayOff_Click(sender, e);
            stopRenderingToolStripMenuItem.Checked = this.CamConfig.RenderDisabled;
        }

        private void deleteCameraToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Remove(sender, e);
        }

        /// <summary>
        /// CheckOnClick has already flipped the item, so its state is copied into CamConfig and
        /// then to the display.
        /// </summary>
        private void showMotionDetectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CamConfig.ShowMotionDetection = showMotionDetectionToolStripMenuItem.Checked;
            if (videoDisplayControl != null)
            {
                videoDisplayControl.ShowMotionDetection = CameraConfig.ShowMotionDetection;
            }
        }

        /// <summary>
        /// Menu items must be changed on the UI thread. Calls from capture or settings threads go
        /// through Invoke, which blocks until the UI thread has run the same body.
        /// </summary>
        private void UpdateMenuState()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    if (videoDisplayControl != null)
                    {
                        showMotionDetectionToolStripMenuItem.Checked = videoDisplayControl.ShowMotionDetection;
                        showLPRFrameQueueToolStripMenuItem.Checked = videoDisplayControl.DrawLPRQueueDisplay;
                        ShowLPRBoxToolStripMenuItem.Checked = videoDisplayControl.DrawLPRRegion;
                    }
                    stopRenderingToolStripMenuItem.Checked = this.CamConfig.RenderDisabled;
                    stopVideoToolStripMenuItem.Checked = !CamConfig.CaptureVideo;
                }));
            }
            else
            {
                if (videoDisplayControl != null)
                {
                    showMotionDetectionToolStripMenuItem.Checked = videoDisplayControl.ShowMotionDetection;
                    showLPRFrameQueueToolStripMenuItem.Checked = videoDisplayControl.DrawLPRQueueDisplay;
                    ShowLPRBoxToolStripMenuItem.Checked = videoDisplayControl.DrawLPRRegion;
                }
                stopRenderingToolStripMenuItem.Checked = this.CamConfig.RenderDisabled;
                stopVideoToolStripMenuItem.Checked = !CamConfig.CaptureVideo;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// components holds the timer and context menu created with it; child controls are disposed
        /// by base.Dispose. Capture is not stopped here, which is Shutdown's job.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nests the panels with the video display docked to fill and UIHostingPanel docked right,
        /// which the constructor hides. Also creates the 200 ms repaint timer and the right-click
        /// menu: the overlay items use CheckOnClick, while the video and rendering items set their
        /// checks in code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LPRControl));
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel1 = new global::System.Windows.Forms.Panel();
            this.panel3 = new global::System.Windows.Forms.Panel();
            this.videoDisplayControl = new LPRCommon.UI.Video.VideoFrameDisplayControl();
            this.UIHostingPanel = new System.Windows.Forms.Panel();
            this.axCathexisControl = new AxCATBROWSERLib.AxCatbrowser();
            this.HikPictureBox = new System.Windows.Forms.PictureBox();
            this.RightClickMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ShowLPRBoxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showLPRFrameQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showMotionDetectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopVideoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopRenderingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteCameraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.UIHostingPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axCathexisControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.HikPictureBox)).BeginInit();
            this.RightClickMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            this.updateTimer.Enabled = true;
            this.updateTimer.Interval = 200;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Black;
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(4, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(916, 540);
            this.panel2.TabIndex = 5;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.panel1);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(916, 540);
            this.panel4.TabIndex = 6;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.UIHostingPanel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(916, 540);
            this.panel1.TabIndex = 1;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.videoDisplayControl);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(671, 540);
            this.panel3.TabIndex = 7;
            // 
            // videoDisplayControl
            // 
            this.videoDisplayControl.BackColor = System.Drawing.Color.DarkGray;
            this.videoDisplayControl.CurrentLPRMotionDetectionLevel = 0F;
            this.videoDisplayControl.DisplayName = null;
            this.videoDisplayControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.videoDisplayControl.DrawLPRQueueDisplay = false;
            this.videoDisplayControl.DrawLPRRegion = false;
            this.videoDisplayControl.FrameRate = 0;
            this.videoDisplayControl.LastNumberPlate = null;
            this.videoDisplayControl.Location = new System.Drawing.Point(0, 0);
            this.videoDisplayControl.LPRMotionDetected = false;
            this.videoDisplayControl.LPRPolygon = null;
            this.videoDisplayControl.LPRStats = null;
            this.videoDisplayControl.Margin = new System.Windows.Forms.Padding(0);
            this.videoDisplayControl.MotionAlarmLevel = 0.13F;
            this.videoDisplayControl.Name = "videoDisplayControl";
            this.videoDisplayControl.OSDEnabled = true;
            this.videoDisplayControl.RenderDisabled = false;
            this.videoDisplayControl.Selected = false;
            this.videoDisplayControl.SelectedHighlightColor = System.Drawing.Color.Red;
            this.videoDisplayControl.ShowMotionDetection = false;
            this.videoDisplayControl.Size = new System.Drawing.Size(671, 540);
            this.videoDisplayControl.TabIndex = 0;
            this.videoDisplayControl.VideoStopped = false;
            // 
            // UIHostingPanel
            // 
            this.UIHostingPanel.BackColor = System.Drawing.Color.Gray;
            this.UIHostingPanel.Controls.Add(this.axCathexisControl);
            this.UIHostingPanel.Controls.Add(this.HikPictureBox);
            this.UIHostingPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.UIHostingPanel.Location = new System.Drawing.Point(671, 0);
            this.UIHostingPanel.Name = "UIHostingPanel";
            this.UIHostingPanel.Size = new System.Drawing.Size(245, 540);
            this.UIHostingPanel.TabIndex = 6;
            // 
            // axCathexisControl
            // 
            this.axCathexisControl.Enabled = true;
            this.axCathexisControl.Location = new System.Drawing.Point(6, 289);
            this.axCathexisControl.Name = "axCathexisControl";
            this.axCathexisControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axCathexisControl.OcxState")));
            this.axCathexisControl.Size = new System.Drawing.Size(198, 139);
            this.axCathexisControl.TabIndex = 2;
            // 
            // HikPictureBox
            // 
            this.HikPictureBox.Location = new System.Drawing.Point(6, 143);
            this.HikPictureBox.Name = "HikPictureBox";
            this.HikPictureBox.Size = new System.Drawing.Size(192, 140);
            this.HikPictureBox.TabIndex = 1;
            this.HikPictureBox.TabStop = false;
            // 
            // RightClickMenu
            // 
            this.RightClickMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ShowLPRBoxToolStripMenuItem,
            this.showLPRFrameQueueToolStripMenuItem,
            this.showMotionDetectionToolStripMenuItem,
            this.stopVideoToolStripMenuItem,
            this.stopRenderingToolStripMenuItem,
            this.configureToolStripMenuItem,
            this.deleteCameraToolStripMenuItem});
            this.RightClickMenu.Name = "RightClickMenu";
            this.RightClickMenu.Size = new System.Drawing.Size(201, 158);
            // 
            // ShowLPRBoxToolStripMenuItem
            // 
            this.ShowLPRBoxToolStripMenuItem.CheckOnClick = true;
            this.ShowLPRBoxToolStripMenuItem.Name = "ShowLPRBoxToolStripMenuItem";
            this.ShowLPRBoxToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.ShowLPRBoxToolStripMenuItem.Text = "Show LPR Region";
            this.ShowLPRBoxToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // showLPRFrameQueueToolStripMenuItem
            // 
            this.showLPRFrameQueueToolStripMenuItem.CheckOnClick = true;
            this.showLPRFrameQueueToolStripMenuItem.Name = "showLPRFrameQueueToolStripMenuItem";
            this.showLPRFrameQueueToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.showLPRFrameQueueToolStripMenuItem.Text = "Show LPR Frame Queue";
            this.showLPRFrameQueueToolStripMenuItem.Click += new System.EventHandler(this.showLPRFrameQueueToolStripMenuItem_Click);
            // 
            // showMotionDetectionToolStripMenuItem
            // 
            this.showMotionDetectionToolStripMenuItem.CheckOnClick = true;
            this.showMotionDetectionToolStripMenuItem.Name = "showMotionDetectionToolStripMenuItem";
            this.showMotionDetectionToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.showMotionDetectionToolStripMenuItem.Text = "Show Motion Detection";
            this.showMotionDetectionToolStripMenuItem.Click += new System.EventHandler(this.showMotionDetectionToolStripMenuItem_Click);
            // 
            // stopVideoToolStripMenuItem
            // 
            this.stopVideoToolStripMenuItem.Name = "stopVideoToolStripMenuItem";
            this.stopVideoToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.stopVideoToolStripMenuItem.Text = "Video Capture Disabled";
            this.stopVideoToolStripMenuItem.Click += new System.EventHandler(this.stopVideoToolStripMenuItem_Click);
            // 
            // stopRenderingToolStripMenuItem
            // 
            this.stopRenderingToolStripMenuItem.Name = "stopRenderingToolStripMenuItem";
            this.stopRenderingToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.stopRenderingToolStripMenuItem.Text = "Rendering Disabled";
            this.stopRenderingToolStripMenuItem.Click += new System.EventHandler(this.stopRenderingToolStripMenuItem_Click);
            // 
            // configureToolStripMenuItem
            // 
            this.configureToolStripMenuItem.Name = "configureToolStripMenuItem";
            this.configureToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.configureToolStripMenuItem.Text = "Configure";
            this.configureToolStripMenuItem.Click += new System.EventHandler(this.configureToolStripMenuItem_Click);
            // 
            // deleteCameraToolStripMenuItem
            // 
            this.deleteCameraToolStripMenuItem.Name = "deleteCameraToolStripMenuItem";
            this.deleteCameraToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.deleteCameraToolStripMenuItem.Text = "Delete Camera";
            this.deleteCameraToolStripMenuItem.Click += new System.EventHandler(this.deleteCameraToolStripMenuItem_Click);
            // 
            // LPRControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ContextMenuStrip = this.RightClickMenu;
            this.Controls.Add(this.panel2);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "LPRControl";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Size = new System.Drawing.Size(924, 548);
            this.panel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.UIHostingPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axCathexisControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.HikPictureBox)).EndInit();
            this.RightClickMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
