/*
 * Hosts the single-camera client window. The constructor hands the video display and ActiveX
 * control to Program.Manager, subscribes to the shared Program.RemoteClient and can connect at
 * once. The debug panel lets an operator pick a camera index and start capture. Frames and plate
 * reads arrive through NewFrame and NewNumberPlate, and config updates from the remote client
 * retitle the window and tray icon on the UI thread. A 500 ms housekeeping timer watches the
 * global error counters and calls Shutdown, which detaches the display, stops capture, unhooks the
 * remote client and queues Close; because Shutdown and the thread-exit handler set
 * Program.RemoteClient to null, the config handler checks it when it runs.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.LPR;
using LPRCommon.UI.Video;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace LPRSingleChannelClient
{
    public class SingleChannelClientForm : Form
    {
        private List<Image<Bgr, byte>> imgs = new List<Image<Bgr, byte>>();

        /// <summary>
        /// Start of the current 30-second window, after which HouseKeepingTimer_Tick_1 lowers the
        /// global critical error count by one; it is reset each time that happens.
        /// </summary>
        protected DateTime LastCriticalErrorDecrementTime = DateTime.Now;
        /// <summary>
        /// Created once here and shown again by btnLog_Click, not recreated for each click.
        /// </summary>
        protected LoggerForm LoggerFrm;

        private PlateResult p = new PlateResult();

        private IContainer components;
        private Button button;
        private Panel DebugPanel;
        private Panel panel2;
        private VideoFrameDisplayControl videoFrameDisplayControl2;
        private Timer HouseKeepingTimer;
        private NotifyIcon notifyIcon1;
        private Panel panel1;
        private Label label1;
        private NumericUpDown numFPS;
        private CheckBox cbLPRBox;
        private CheckBox cbRenderEnabled;
        private CheckBox cbMotionDetection;
        private Button btnCrash;
        public PictureBox HikPictureBox;
        private AxCATBROWSERLib.AxCatbrowser axCathexisBrowser;
        private TextBox tbCameraNumber;
        private CheckBox cbStopCapture;
        private TextBox tbPlate;
        private Label label2;
        private Button btnLog;

        /// <summary>
        /// Program.Manager and Program.RemoteClient must already exist when the form is built,
        /// since both are used here without null checks.
        /// </summary>
        public SingleChannelClientForm()
        {
            InitializeComponent();

            LoggerFrm = new LoggerForm();

            Program.Manager.DisplayControl = videoFrameDisplayControl2;
            Program.Manager.CathexisAXControl = axCathexisBrowser;

            Program.RemoteClient.ConfigUpdate += RemoteClient_ConfigUpdate;
            Program.RemoteClient.RemoteClientThreadExit += RemoteClient_RemoteClientThreadExit;

            GlobalErrorHandler.LogMessage(LogLevelEnum.NOTICE, "SingleChannelClientForm: Starting to connect to LPR Server.",
                null, null);

            // When automatic connection is on and ConnectToServer reports failure, the form asks
            // to close itself once it is shown (closing it while it loads fails under Mono).
            if (Program.AutomaticConnect)
            {
                if (!Program.RemoteClient.ConnectToServer())
                {
                    Shown += (sender, e) => Close();
                }
            }

            // This choice overrides the Minimized state set in InitializeComponent.
            if (Program.ShowDebugPanel)
            {
                DebugPanel.Visible = true;
                axCathexisBrowser.Visible = true;
                HikPictureBox.Visible = true;

                WindowState = FormWindowState.Normal;

                btnCrash.Visible = true;
            }
            else
            {
                DebugPanel.Visible = false;
                axCathexisBrowser.Visible = false;
                HikPictureBox.Visible = false;

                WindowState = FormWindowState.Minimized;

                btnCrash.Visible = false;
            }

            // Setting Checked raises cbRenderEnabled_CheckedChanged when the value changes, which
            // writes the same flag back to the control.
            cbRenderEnabled.Checked = !videoFrameDisplayControl2.RenderDisabled;
        }

        /// <summary>
        /// Program.RemoteClient is cleared before the old client is unhooked and shut down. A
        /// second call, such as the one from Form1_FormClosing when the queued Close runs,
        /// therefore skips the client teardown. Close is queued with BeginInvoke so it runs on the
        /// UI thread after the current handler returns.
        /// </summary>
        public void Shutdown()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "Shutting down.",
                null, null);

            Program.Manager.CathexisAXControl = null;
            Program.Manager.DisplayControl = null;
            Program.Manager.StopVideoCapture();
            if (Program.RemoteClient != null)
            {
                var x = Program.RemoteClient;
                Program.RemoteClient = null;
                x.ConfigUpdate -= RemoteClient_ConfigUpdate;
                x.RemoteClientThreadExit -= RemoteClient_RemoteClientThreadExit;

                x.Shutdown();
            }

            BeginInvoke((Action)(Close));
        }

        /// <summary>
        /// This handler unhooks and nulls the client itself, so the Shutdown that follows skips
        /// x.Shutdown() and only stops capture and closes the form.
        /// </summary>
        private void RemoteClient_RemoteClientThreadExit()
        {
            Program.RemoteClient.ConfigUpdate -= RemoteClient_ConfigUpdate;
            Program.RemoteClient.RemoteClientThreadExit -= RemoteClient_RemoteClientThreadExit;

            Program.RemoteClient = null;

            Shutdown();
        }

        private void RemoteClient_ConfigUpdate()
        {
            // The event may be raised off the UI thread, so the update is marshalled.
            // Program.RemoteClient is read again inside because Shutdown may have cleared it
            // before the delegate runs.
            BeginInvoke((Action)(() =>
                                     {
                                         if (Program.RemoteClient != null)
                                         {
                                             notifyIcon1.Text = Program.RemoteClient.CameraSettings.CameraName;
                                             Text = Program.RemoteClient.CameraSettings.CameraName;
                                         }
                                         else
                                         {
                                             notifyIcon1.Text = "<unknown>";
                                             Text = "<unknown>";
                                         }
                                     }));
        }

        /// <summary>
        /// Minimizing stops rendering. It comes back through notifyIcon1_Click, which applies the
        /// Render checkbox, or by toggling that checkbox.
        /// </summary>
        private void Form1_Resize_1(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                videoFrameDisplayControl2.RenderDisabled = true;
            }
        }

        /// <summary>
        /// Runs every 500 ms. More than five recorded OutOfMemoryException entries, so the sixth,
        /// forces Shutdown, and so does the global shutdown flag.
        /// </summary>
        private void HouseKeepingTimer_Tick_1(object sender, EventArgs e)
        {
            if (GlobalErrorHandler.GetExceptionCount(typeof(OutOfMemoryException).ToString()) > 5)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.EMERG, "Multiple memory exceptions, shutting down.",
                    null, null);

                Shutdown();
            }

            if (GlobalErrorHandler.ShutdownErrorOccurred)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.EMERG, "Critical shutdown error occurred, shutting down to prevent problems.",
                    null, null);

                Shutdown();
            }

            // Lowers the critical error count once per 30 s. With 500 ms ticks, a window starting
            // at time t decrements on the first tick after t+30 s, about every 60th tick.
            if (LastCriticalErrorDecrementTime.AddSeconds(30) < DateTime.Now)
            {
                GlobalErrorHandler.DecrementCriticalErrorCount();
                LastCriticalErrorDecrementTime = DateTime.Now;
            }
        }

        /// <summary>
        /// A valid typed index replaces Program.CameraID. Text that does not parse, or lies outside
        /// 0..Count-1, is ignored and the earlier ID is kept: with three cameras "2" is taken and
        /// "3" is not.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            if (tbCameraNumber.Text.Length > 0)
            {
                int newCamId;
                if (int.TryParse(tbCameraNumber.Text, out newCamId) && newCamId >= 0 && newCamId < Program.Config.Cameras.Count)
                {
                    Program.CameraID = newCamId;
                }
            }

            // Checked again because CameraID may still hold an invalid value. Only a valid index
            // pushes that camera's settings to the manager before capture starts.
            if ((Program.CameraID >= 0) && (Program.CameraID < Program.Config.Cameras.Count))
            {
                Program.Manager.UpdateSettings(Program.Config.Cameras[Program.CameraID], Program.Config.DataServer);
                Program.Manager.StartVideoCapture();
                notifyIcon1.Text = Program.Config.Cameras[Program.CameraID].CameraName;
                Text = Program.Config.Cameras[Program.CameraID].CameraName;
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            Shutdown();
        }

        private void SingleChannelClientForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// IsHandleCreated skips clicks that come before the window exists. Rendering is re-applied
        /// from the checkbox because Form1_Resize_1 turned it off when the window was minimized.
        /// </summary>
        private void notifyIcon1_Click(object sender, EventArgs e)
        {
            if (IsHandleCreated)
            {
                WindowState = FormWindowState.Minimized;
                Show();
                WindowState = FormWindowState.Normal;
                videoFrameDisplayControl2.RenderDisabled = !cbRenderEnabled.Checked;
            }
        }

        /// <summary>
        /// Applied only on Click, so a typed value reaches the display when the control is next
        /// clicked. The designer limits the value to 0..30.
        /// </summary>
        private void numFPS_Click(object sender, EventArgs e)
        {
            int fps = (int)numFPS.Value;
            videoFrameDisplayControl2.FrameRate = fps;
        }

        private void cbLPRBox_CheckedChanged(object sender, EventArgs e)
        {
            videoFrameDisplayControl2.DrawLPRRegion = cbLPRBox.Checked;
        }

        private void cbRenderEnabled_CheckedChanged(object sender, EventArgs e)
        {
            videoFrameDisplayControl2.RenderDisabled = !cbRenderEnabled.Checked;
        }

        private void cbMotionDetection_CheckedChanged(object sender, EventArgs e)
        {
            videoFrameDisplayControl2.ShowMotionDetection = cbMotionDetection.Checked;
        }

        /// <summary>
        /// Sets the remote client's StopSendingFrameUpdates flag directly.
        /// </summary>
        private void btnCrash_Click(object sender, EventArgs e)
        {
            Program.RemoteClient.StopSendingFrameUpdates = true;
        }

        public void NewFrame(Image<Bgr, byte> image)
        {
            videoFrameDisplayControl2.SetFrame(this, image);
        }

        /// <summary>
        /// Callable from any thread: off the UI thread the text update is queued with BeginInvoke,
        /// otherwise it is applied directly.
        /// </summary>
        public void NewNumberPlate(string numberplate)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() =>
                                         {
                                             tbPlate.Text = numberplate;
                                         }));
            }
            else
            {
                tbPlate.Text = numberplate;
            }
        }

        /// <summary>
        /// Edits the remote client's camera settings in place, then pushes them with its data
        /// server settings to the manager. This needs a non-null Program.RemoteClient.
        /// </summary>
        private void cbStopCapture_CheckedChanged(object sender, EventArgs e)
        {
            Program.RemoteClient.CameraSettings.CaptureVideo = !cbStopCapture.Checked;
            Program.Manager.UpdateSettings(Program.RemoteClient.CameraSettings, Program.RemoteClient.DataServerSettings);
        }

        private void btnLog_Click(object sender, EventArgs e)
        {
            LoggerFrm.Show();
        }

        /// <summary>
        /// components owns the timer and tray icon, so disposing it stops the ticks and removes the
        /// icon.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls added later dock first, so DebugPanel takes the bottom, panel1 the right edge
        /// and panel2 fills the rest. The timer is enabled here and starts ticking once the message
        /// loop runs.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SingleChannelClientForm));
            button = new Button();
            DebugPanel = new Panel();
            tbCameraNumber = new TextBox();
            btnCrash = new Button();
            panel2 = new Panel();
            HouseKeepingTimer = new Timer(components);
            notifyIcon1 = new NotifyIcon(components);
            panel1 = new Panel();
            label2 = new Label();
            tbPlate = new TextBox();
            axCathexisBrowser = new AxCATBROWSERLib.AxCatbrowser();
            HikPictureBox = new PictureBox();
            cbStopCapture = new CheckBox();
            cbMotionDetection = new CheckBox();
            cbRenderEnabled = new CheckBox();
            cbLPRBox = new CheckBox();
            label1 = new Label();
            numFPS = new NumericUpDown();
            videoFrameDisplayControl2 = new VideoFrameDisplayControl();
            btnLog = new Button();
            DebugPanel.SuspendLayout();
            panel2.SuspendLayout();
            panel1.SuspendLayout();
            ((ISupportInitialize)axCathexisBrowser).BeginInit();
            ((ISupportInitialize)HikPictureBox).BeginInit();
            ((ISupportInitialize)numFPS).BeginInit();
            SuspendLayout();
            // 
            // button
            // 
            button.Location = new System.Drawing.Point(12, 15);
            button.Name = "button";
            button.Size = new System.Drawing.Size(116, 23);
            button.TabIndex = 1;
            button.Text = "Connect to Camera";
            button.UseVisualStyleBackColor = true;
            button.Click += button_Click;
            // 
            // DebugPanel
            // 
            DebugPanel.Controls.Add(tbCameraNumber);
            DebugPanel.Controls.Add(button);
            DebugPanel.Controls.Add(btnCrash);
            DebugPanel.Controls.Add(numFPS);
            DebugPanel.Controls.Add(label1);
            DebugPanel.Dock = DockStyle.Bottom;
            DebugPanel.Location = new System.Drawing.Point(0, 388);
            DebugPanel.Name = "DebugPanel";
            DebugPanel.Size = new System.Drawing.Size(631, 60);
            DebugPanel.TabIndex = 2;
            // 
            // tbCameraNumber
            // 
            tbCameraNumber.Location = new System.Drawing.Point(147, 17);
            tbCameraNumber.Name = "tbCameraNumber";
            tbCameraNumber.Size = new System.Drawing.Size(53, 20);
            tbCameraNumber.TabIndex = 2;
            // 
            // btnCrash
            // 
            btnCrash.Location = new System.Drawing.Point(569, 15);
            btnCrash.Name = "btnCrash";
            btnCrash.Size = new System.Drawing.Size(50, 23);
            btnCrash.TabIndex = 3;
            btnCrash.Text = "Crash";
            btnCrash.UseVisualStyleBackColor = true;
            btnCrash.Click += btnCrash_Click;
            // 
            // panel2
            // 
            panel2.Controls.Add(videoFrameDisplayControl2);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new System.Drawing.Point(0, 0);
            panel2.Name = "panel2";
            panel2.Padding = new Padding(10);
            panel2.Size = new System.Drawing.Size(501, 388);
            panel2.TabIndex = 3;
            // 
            // HouseKeepingTimer
            // 
            HouseKeepingTimer.Enabled = true;
            HouseKeepingTimer.Interval = 500;
            HouseKeepingTimer.Tick += HouseKeepingTimer_Tick_1;
            // 
            // notifyIcon1
            // 
            notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("notifyIcon1.Icon");
            notifyIcon1.Text = "LPR Client Connection";
            notifyIcon1.Click += notifyIcon1_Click;
            // 
            // panel1
            // 
            panel1.Controls.Add(btnLog);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(tbPlate);
            panel1.Controls.Add(axCathexisBrowser);
            panel1.Controls.Add(HikPictureBox);
            panel1.Controls.Add(cbStopCapture);
            panel1.Controls.Add(cbMotionDetection);
            panel1.Controls.Add(cbRenderEnabled);
            panel1.Controls.Add(cbLPRBox);
            panel1.Dock = DockStyle.Right;
            panel1.Location = new System.Drawing.Point(501, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(130, 388);
            panel1.TabIndex = 4;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(8, 10);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(54, 13);
            label2.TabIndex = 6;
            label2.Text = "Last Plate";
            // 
            // tbPlate
            // 
            tbPlate.Location = new System.Drawing.Point(11, 26);
            tbPlate.Name = "tbPlate";
            tbPlate.ReadOnly = true;
            tbPlate.Size = new System.Drawing.Size(102, 20);
            tbPlate.TabIndex = 2;
            // 
            // axCathexisBrowser
            // 
            axCathexisBrowser.Enabled = true;
            axCathexisBrowser.Location = new System.Drawing.Point(6, 320);
            axCathexisBrowser.Name = "axCathexisBrowser";
            axCathexisBrowser.OcxState = (AxHost.State)resources.GetObject("axCathexisBrowser.OcxState");
            axCathexisBrowser.Size = new System.Drawing.Size(112, 50);
            axCathexisBrowser.TabIndex = 5;
            // 
            // HikPictureBox
            // 
            HikPictureBox.Location = new System.Drawing.Point(6, 253);
            HikPictureBox.Name = "HikPictureBox";
            HikPictureBox.Size = new System.Drawing.Size(112, 61);
            HikPictureBox.TabIndex = 4;
            HikPictureBox.TabStop = false;
            // 
            // cbStopCapture
            // 
            cbStopCapture.Location = new System.Drawing.Point(11, 129);
            cbStopCapture.Name = "cbStopCapture";
            cbStopCapture.Size = new System.Drawing.Size(89, 20);
            cbStopCapture.TabIndex = 2;
            cbStopCapture.Text = "Stop Capture";
            cbStopCapture.UseVisualStyleBackColor = true;
            cbStopCapture.CheckedChanged += cbStopCapture_CheckedChanged;
            // 
            // cbMotionDetection
            // 
            cbMotionDetection.Location = new System.Drawing.Point(11, 98);
            cbMotionDetection.Name = "cbMotionDetection";
            cbMotionDetection.Size = new System.Drawing.Size(111, 25);
            cbMotionDetection.TabIndex = 2;
            cbMotionDetection.Text = "Motion Detection";
            cbMotionDetection.UseVisualStyleBackColor = true;
            cbMotionDetection.CheckedChanged += cbMotionDetection_CheckedChanged;
            // 
            // cbRenderEnabled
            // 
            cbRenderEnabled.AutoSize = true;
            cbRenderEnabled.Location = new System.Drawing.Point(11, 75);
            cbRenderEnabled.Name = "cbRenderEnabled";
            cbRenderEnabled.Size = new System.Drawing.Size(61, 17);
            cbRenderEnabled.TabIndex = 2;
            cbRenderEnabled.Text = "Render";
            cbRenderEnabled.UseVisualStyleBackColor = true;
            cbRenderEnabled.CheckedChanged += cbRenderEnabled_CheckedChanged;
            // 
            // cbLPRBox
            // 
            cbLPRBox.AutoSize = true;
            cbLPRBox.Location = new System.Drawing.Point(11, 52);
            cbLPRBox.Name = "cbLPRBox";
            cbLPRBox.Size = new System.Drawing.Size(84, 17);
            cbLPRBox.TabIndex = 2;
            cbLPRBox.Text = "LPR Region";
            cbLPRBox.UseVisualStyleBackColor = true;
            cbLPRBox.CheckedChanged += cbLPRBox_CheckedChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(477, 21);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(27, 13);
            label1.TabIndex = 1;
            label1.Text = "FPS";
            // 
            // numFPS
            // 
            numFPS.Location = new System.Drawing.Point(517, 18);
            numFPS.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
            numFPS.Name = "numFPS";
            numFPS.Size = new System.Drawing.Size(43, 20);
            numFPS.TabIndex = 0;
            numFPS.Click += numFPS_Click;
            // 
            // videoFrameDisplayControl2
            // 
            videoFrameDisplayControl2.BackColor = System.Drawing.Color.DarkGray;
            videoFrameDisplayControl2.CurrentLPRMotionDetectionLevel = 0F;
            videoFrameDisplayControl2.DisplayName = null;
            videoFrameDisplayControl2.Dock = DockStyle.Fill;
            videoFrameDisplayControl2.DrawLPRQueueDisplay = false;
            videoFrameDisplayControl2.DrawLPRRegion = false;
            videoFrameDisplayControl2.FrameRate = 0;
            videoFrameDisplayControl2.LastNumberPlate = null;
            videoFrameDisplayControl2.Location = new System.Drawing.Point(10, 10);
            videoFrameDisplayControl2.LPRMotionDetected = false;
            videoFrameDisplayControl2.LPRPolygon = null;
            videoFrameDisplayControl2.LPRStats = null;
            videoFrameDisplayControl2.Margin = new Padding(0);
            videoFrameDisplayControl2.MotionAlarmLevel = 0.13F;
            videoFrameDisplayControl2.Name = "videoFrameDisplayControl2";
            videoFrameDisplayControl2.OSDEnabled = true;
            videoFrameDisplayControl2.RenderDisabled = false;
            videoFrameDisplayControl2.Selected = false;
            videoFrameDisplayControl2.SelectedHighlightColor = System.Drawing.Color.Red;
            videoFrameDisplayControl2.ShowFrameReceiveUpdate = true;
            videoFrameDisplayControl2.ShowMotionDetection = false;
            videoFrameDisplayControl2.Size = new System.Drawing.Size(481, 368);
            videoFrameDisplayControl2.TabIndex = 0;
            videoFrameDisplayControl2.VideoStopped = false;
            // 
            // btnLog
            // 
            btnLog.Location = new System.Drawing.Point(11, 166);
            btnLog.Name = "btnLog";
            btnLog.Size = new System.Drawing.Size(102, 23);
            btnLog.TabIndex = 7;
            btnLog.Text = "Log";
            btnLog.UseVisualStyleBackColor = true;
            btnLog.Click += btnLog_Click;
            // 
            // SingleChannelClientForm
            // 
            ClientSize = new System.Drawing.Size(631, 448);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Controls.Add(DebugPanel);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "SingleChannelClientForm";
            WindowState = FormWindowState.Minimized;
            FormClosing += Form1_FormClosing;
            FormClosed += SingleChannelClientForm_FormClosed;
            Resize += Form1_Resize_1;
            DebugPanel.ResumeLayout(false);
            DebugPanel.PerformLayout();
            panel2.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)axCathexisBrowser).EndInit();
            ((ISupportInitialize)HikPictureBox).EndInit();
            ((ISupportInitialize)numFPS).EndInit();
            ResumeLayout(false);
        }
    }
}
