/*
 * Runs the main window of the plate-recognition server: it builds one LPRControl per CameraConfig
 * in Program.Config, arranges them in a square-ish grid and mirrors them in a camera list, and
 * shows the newest plates in a list capped at 300 entries. Camera controls report back through
 * NewNumberPlateEvent and ApplySettingsEvent, which this form moves onto the UI thread.
 * Program.Config is the shared state: adding or removing a camera edits config.Cameras and the
 * grid together, and SaveConfig writes window geometry into it before saving. Startup loads the
 * native engine DLL and checks its licence, then a one-shot timer starts the cameras. Closing only
 * minimizes the window; Shutdown stops every camera first and then lets the form close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LPRCommon;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Licensing;
using System.Runtime.InteropServices;
using DTKANPRLib;

namespace LPRServer
{
    public partial class ApplicationForm : Form
    {
        /// <summary>
        /// Created once in the constructor and fed every global log message; closing it elsewhere
        /// does not stop the feed, and the Show Logs menu item redisplays it.
        /// </summary>
        protected LoggerForm LogForm;
		/// <summary>
		/// Set only by Shutdown; while false, FormClosing cancels the close and minimizes instead.
		/// </summary>
		protected bool bShuttingDown = false;
		/// <summary>
		/// Same object as Program.Config; LoadConfig replaces it after Program.LoadConfig, so it
		/// must be reread there or camera edits would go to a stale object.
		/// </summary>
		protected LPRCommon.Config.SystemConfig config;
        /// <summary>
        /// Windows sends this message when the session is ending; WndProc reacts by shutting the
        /// cameras down.
        /// </summary>
        private const int WM_QUERYENDSESSION = 0x0011;
        #region VALMENO Engine DLL imports

        [DllImport("DTKANPR.dll", CharSet = CharSet.Unicode)]
        private static extern int CreateANPREngine(ref ANPREngine engine);

        [DllImport("DTKANPR.dll", CharSet = CharSet.Unicode)]
        private static extern int DestroyANPREngine(ANPREngine engine);
        
        /// <summary>
        ///Ensures the dll from the Server folder is loaded first
        /// </summary>
        /// <param name="libraryName"></param>
        /// <returns></returns>
        [DllImport("kernel32")]
        public static extern int LoadLibrary(string libraryName);
        #endregion 

        /// <summary>
        /// Order matters: InitializeComponent must run before saved geometry is applied so the
        /// designer size does not overwrite it, and the DLL must be loaded before
        /// CheckANPRLicencing touches Program.DTKLPREngine.
        /// </summary>
        public ApplicationForm()
		{
			config = Program.Config;
			InitializeComponent();

            LogForm = new LoggerForm();
            GlobalErrorHandler.NewLoggerEvent += new NewErrorHandlerEventHandler(GlobalErrorHandler_NewLoggerEvent);

            if (config.UISetup.IsMaximised)
			{
				WindowState = FormWindowState.Maximized;
			}

			// A value of -1 in both MainWindowLeft and MainWindowTop means no position was saved,
			// so the designer default size is kept.
			if ((config.UISetup.MainWindowLeft != -1) && (config.UISetup.MainWindowTop != -1))
			{
				Top = config.UISetup.MainWindowTop;
				Left = config.UISetup.MainWindowLeft;
				Width = config.UISetup.MainWindowWidth;
				Height = config.UISetup.MainWindowHeight;
			}

            // The first call uses the normal DLL search order; if that fails, the second call uses
            // the full path under the application base directory.
            int result;
            try { result = LoadLibrary("DTKANPR.DLL"); }
            catch (Exception ex) { result = -1; GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "LoadLibrary is not available (not Windows): " + ex.Message, ex); }
            
            if (result == 0)
            {
                result = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "DTKANPR.DLL");
                if (result == 0)
                {
                    MessageBox.Show("Unable to load the dll:" + AppDomain.CurrentDomain.BaseDirectory + "DTKANPR.DLL - " + result.ToString());
                }
            }

            if (result == 0)
            {
                MessageBox.Show("Unable to load the DTKANPR.DLL");
            }

            // A failed or expired licence only shows a message and gets logged; startup continues.
            try
            {
                if (!CheckANPRLicencing())
                {
                    MessageBox.Show("The licence for the software has expired.", "License Checking", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.LL_Exception, ex.ToString(), ex, null);

            }
            Program.LicenceManager.LicensingStatusEvent += new LicenceManagerClass.LicenceStatusChangeEventHandler(LicenceManager_LicensingStatusEvent);

            // Capture is not started here; ApplySettings runs for each control when
            // StartCameraCaptureTimer first ticks, after the window is up.
            foreach (CameraConfig ccfg in config.Cameras)
            {
                LPRControl cntrl = new LPRControl(this, ccfg, config.DataServer);
                cntrl.Enter += new System.EventHandler(this.cntrl_Enter);
				cntrl.NewNumberPlateEvent += new LPRControl.NewNumberPlateEventHandler(cntrl_NewNumberPlateEvent);
                cntrl.ApplySettingsEvent += new LPRControl.ApplySettingsEventHandler(cntrl_ApplySettingsEvent);
                tblCameras.Controls.Add(cntrl);
            }
			
			UpdateCameraLayout();
			StartCameraCaptureTimer.Enabled = true;
		}

        /// <summary>
        /// Raised by GlobalErrorHandler for every logged message and forwards it to LogForm;
        /// Shutdown detaches it.
        /// </summary>
        void GlobalErrorHandler_NewLoggerEvent(LogLevelEnum level, string message, string details, Exception excp)
        {
            LogForm.loggerControl.AddLogMessage(level, message, details);
        }

        protected override void WndProc(ref Message m)
        {
            // Shutdown closes the form through BeginInvoke, and the message still goes on to
            // base.WndProc for default handling.
            if (m.Msg == WM_QUERYENDSESSION)
            {
                Shutdown("LPR Server exiting due to operating system shutdown.");
            }
            base.WndProc(ref m);
        }

		/// <summary>
		/// Event trigger when change some settings
		/// </summary>
		/// <param name="control"></param>
		private void cntrl_ApplySettingsEvent(LPRControl control)
		{
			// BeginInvoke moves the work to the UI thread, because a camera control may raise the
			// event from another thread. Each list row then rereads its camera name from
			// CameraConfig, so renames show up, and the toolbar icons follow the control's new
			// state.
			listViewCamera.BeginInvoke((Action)(() =>
			{
				Program.SaveConfig(null);
				for (int i = 0; i < listViewCamera.Items.Count; i++)
				{
					CameraListViewItem item = (CameraListViewItem)listViewCamera.Items[i];
					item.Update();
				}
				UpdateControlButtons(control);
			}));
		}


        /// <summary>
        /// When validation finishes and finds no licence, a trial key is requested using
        /// placeholder organisation and email values and this machine's name.
        /// </summary>
        void LicenceManager_LicensingStatusEvent(LPRCommon.Licensing.LicenceServerClass.LicenceEntry status)
        {
            if (status.LicenceStatus == LPRCommon.Licensing.LicenceServerClass.LicenceEntry.LicenceStatusEnum.NoLicenceValidationComplete)
            {
                Program.LicenceManager.RequestTrialKey("<no organisation", "<no email>", Environment.MachineName);
            }
        }

		/// <summary>
		/// Removes the control from both the grid and config.Cameras, then rebuilds the layout and
		/// list, and only after that disposes the control, so the rebuild never touches a disposed
		/// control.
		/// </summary>
		public void RemoveCamera(LPRControl control)
		{
			tblCameras.Controls.Remove(control);
			control.Enter -= new System.EventHandler(this.cntrl_Enter);
			config.Cameras.Remove(control.CameraConfig);
			UpdateCameraLayout();
			control.Dispose();
		}

		/// <summary>
		/// Picks a grid from the camera count: 0 or 1 gives 1x1, 2 gives 1 column by 2 rows, 3-4
		/// give 2x2, 5-9 give 3x3, and 10 or more give 4x4. For example, 5 cameras give a 3x3 grid
		/// with every row and column at 1/3. Because all rows share one percent value, and all
		/// columns another, the cells come out equal. The camera list is then rebuilt in grid
		/// order.
		/// </summary>
		private void UpdateCameraLayout()
		{
			int count = tblCameras.Controls.Count;
			if (count > 9)
			{
				tblCameras.ColumnCount = 4;
				tblCameras.RowCount = 4;
			}
			else if (count > 4)
			{
				tblCameras.ColumnCount = 3;
				tblCameras.RowCount = 3;
			}
			else if (count > 2)
			{
				tblCameras.ColumnCount = 2;
				tblCameras.RowCount = 2;
			}
			else if (count > 1)
			{
				tblCameras.ColumnCount = 1;
				tblCameras.RowCount = 2;
			}
			else
			{
				tblCameras.ColumnCount = 1;
				tblCameras.RowCount = 1;
			}
            

			// SuspendLayout holds off re-layout until all row and column styles are replaced, so
			// the grid is laid out once and not once per style.
			tblCameras.SuspendLayout();
			float PercentageHeight = (float)(1.0 / (double)tblCameras.RowCount);
			tblCameras.RowStyles.Clear();
			for (int i = 0; i < tblCameras.RowCount; i++)
			{
				RowStyle rowStyle = new RowStyle(SizeType.Percent, PercentageHeight);
				tblCameras.RowStyles.Add(rowStyle);
			}

			float PercentageWidth = (float)(1.0 / (double)tblCameras.ColumnCount);
			tblCameras.ColumnStyles.Clear();
			for (int i = 0; i < tblCameras.ColumnCount; i++)
			{
				tblCameras.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, PercentageWidth));
			}

			foreach (LPRControl control in tblCameras.Controls)
			{
				control.Dock = DockStyle.Fill;
				control.Update();
				control.Padding = new Padding(2, 2, 2, 2);
				control.Margin = new Padding(0, 0, 0, 0);
			}
			tblCameras.Padding = new Padding(0);
			tblCameras.Margin = new Padding(0);
			tblCameras.ResumeLayout();


			// Clearing and recreating the rows drops any selection, so the camera buttons update
			// on the next SelectedIndexChanged.
			listViewCamera.Items.Clear();
			for (int i = 0; i < count; i++)
			{
				CameraListViewItem item = new CameraListViewItem((LPRControl)tblCameras.Controls[i]);
				listViewCamera.Items.Add(item);
			}

		}


        /// <summary>
        /// Update data grid on main form
        /// </summary>
        /// <param name="dr"></param>
        public void PlateUpdate(DetectionResult dr)
        {
            // The camera name is added here and null is passed as the control, so
            // cntrl_NewNumberPlateEvent does not add it a second time.
            string numplate = dr.NumberPlate + "  [" + dr.CameraName + "]";

            cntrl_NewNumberPlateEvent(numplate, null);
        }


		public delegate void PlateUpdateCallback(DetectionResult dr);

        /// <summary>
        /// Update number plate textbox on main plate window
        /// </summary>
        /// <param name="numberplate"></param>
		void cntrl_NewNumberPlateEvent(string numberplate, LPRControl control)
		{
            // Before the window handle exists Invoke cannot run, so plates reported that early are
            // dropped. Invoke is synchronous, so the reporting thread waits until the UI thread
            // has inserted the text.
            if (IsHandleCreated)
            {
                this.Invoke((Action)(() =>
                {
                    string np = numberplate;
                    if (control != null)
                    {
                        np = numberplate + "  [" + control.CameraName + "]";
                    }

                    // The newest plate goes to the top. When the 301st entry is inserted, index
                    // 300 (the oldest) is removed, so the list never holds more than 300 entries.
                    NumberPlateList.Items.Insert(0, np);
                    if (NumberPlateList.Items.Count > 300) NumberPlateList.Items.RemoveAt(300);
                }));
            }
		}

		
		/// <summary>
		/// Rebuilds the grid from the newly loaded file. Unlike the constructor, it calls
		/// ApplySettings on each control at once, because the startup timer has already fired and
		/// disabled itself.
		/// </summary>
		public void LoadConfig(string filename)
		{
			Program.LoadConfig(filename);
			config = Program.Config;


			List<LPRControl> oldControls = tblCameras.Controls.Cast<LPRControl>().ToList();
			foreach (LPRControl oldControl in oldControls)
			{
				oldControl.Enter -= new System.EventHandler(this.cntrl_Enter);
				oldControl.NewNumberPlateEvent -= new LPRControl.NewNumberPlateEventHandler(cntrl_NewNumberPlateEvent);
				oldControl.ApplySettingsEvent -= new LPRControl.ApplySettingsEventHandler(cntrl_ApplySettingsEvent);
				oldControl.Shutdown();
			}
			tblCameras.Controls.Clear();
			foreach (CameraConfig ccfg in config.Cameras)
			{
                LPRControl cntrl = new LPRControl(this, ccfg, config.DataServer);
                
				cntrl.Enter += new System.EventHandler(this.cntrl_Enter);
				cntrl.NewNumberPlateEvent += new LPRControl.NewNumberPlateEventHandler(cntrl_NewNumberPlateEvent);
                cntrl.ApplySettingsEvent += new LPRControl.ApplySettingsEventHandler(cntrl_ApplySettingsEvent);
				tblCameras.Controls.Add(cntrl);
			}

			UpdateCameraLayout();
			foreach (LPRControl oldControl in oldControls)
			{
				oldControl.Dispose();
			}

			foreach (object control in tblCameras.Controls)
			{
				((LPRControl)control).ApplySettings();
			}

			if (config.UISetup.IsMaximised)
			{
				WindowState = FormWindowState.Maximized;
			}

			if ((config.UISetup.MainWindowLeft != -1) && (config.UISetup.MainWindowTop != -1))
			{
				Top = config.UISetup.MainWindowTop;
				Left = config.UISetup.MainWindowLeft;
				Width = config.UISetup.MainWindowWidth;
				Height = config.UISetup.MainWindowHeight;
			}
			
		}

		/// <summary>
		/// Copies the current window state and bounds into config.UISetup first, so the file
		/// written by Program.SaveConfig holds the current geometry.
		/// </summary>
		public void SaveConfig(string filename)
		{
			
			config.UISetup.IsMaximised = (WindowState == FormWindowState.Maximized);
			config.UISetup.MainWindowTop = Top;
			config.UISetup.MainWindowLeft = Left;
			config.UISetup.MainWindowWidth = Width;
			config.UISetup.MainWindowHeight = Height;
			Program.SaveConfig(filename);
		}

		private void saveSettingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog configFileSaveDialog = new SaveFileDialog();

			if (configFileSaveDialog.ShowDialog() == DialogResult.OK)
			{
				string file = configFileSaveDialog.FileName;
				SaveConfig(file);
			}
		}

		private void loadSettingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog configFileOpenDialog = new OpenFileDialog();

			if (configFileOpenDialog.ShowDialog() == DialogResult.OK)
			{
				string file = configFileOpenDialog.FileName;
				LoadConfig(file);
			}
		}

		/// <summary>
		/// Focusing a camera in the grid selects its row in the list, colours the camera OrangeRed
		/// and syncs the toolbar icons; the other controls get Selected set to false.
		/// </summary>
		void cntrl_Enter(object sender, EventArgs e)
		{
			foreach (CameraListViewItem item in listViewCamera.Items)
			{
				if (item.Control == sender)
				{
					item.Selected = true;
					item.Control.BackColor = System.Drawing.Color.OrangeRed;
					UpdateControlButtons(item.Control);
				}
				else
				{
					item.Control.Selected = false;
				}
			}
		}

		/// <summary>
		/// Sets only the button images, from the control's RenderDisabled and IsCapturing flags;
		/// whether the buttons are enabled is handled in listViewCamera_SelectedIndexChanged.
		/// </summary>
		protected void UpdateControlButtons(LPRControl cntrl)
		{
			if (cntrl.RenderDisabled)
			{
				btnDisplayOff.Image = LPRServer.Properties.Resources.videodisplay;
			}
			else
			{
				btnDisplayOff.Image = LPRServer.Properties.Resources.novideodisplay;
			}
			if (cntrl.IsCapturing)
			{
				btPausePlay.Image = LPRServer.Properties.Resources.stopcapture;
			}
			else
			{
				btPausePlay.Image = LPRServer.Properties.Resources.startcapture;
			}
		}

		private void configToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SystemConfigDlg configForm = new SystemConfigDlg();

            if (configForm.ShowDialog() == DialogResult.OK)
            {
                foreach (object control in tblCameras.Controls)
                {
                    ((LPRControl)control).ApplySettings();
                }
            }
        }

		private void ApplicationForm_ResizeEnd(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Every camera goes back to black first, then only the selected one is highlighted.
		/// MultiSelect is off in the designer, so the count is either 0 (all per-camera buttons
		/// disabled) or 1.
		/// </summary>
		private void listViewCamera_SelectedIndexChanged(object sender, EventArgs e)
		{
			foreach (CameraListViewItem item in listViewCamera.Items)
			{
				item.Control.BackColor = System.Drawing.Color.Black;
			}
			if (listViewCamera.SelectedIndices.Count == 0)
			{
				btnConfig.Enabled = false;
				btnDisplayOff.Enabled = false;
				btDeleteCamera.Enabled = false;
				btPausePlay.Enabled = false;
				return;
			}
			else if (listViewCamera.SelectedIndices.Count == 1)
			{
				CameraListViewItem item = (CameraListViewItem)listViewCamera.SelectedItems[0];
				item.Control.BackColor = System.Drawing.Color.OrangeRed;
				UpdateControlButtons(item.Control);
				btnConfig.Enabled = true;
				btnDisplayOff.Enabled = true;
				btDeleteCamera.Enabled = true;
				btPausePlay.Enabled = true;
			}
		}


        /// <summary>
        /// Returns false only if the engine reports it is unlicensed and its runtime expiry date is
        /// already past, or if the check throws; with no LicenseManager it returns true.
        /// </summary>
        private bool CheckANPRLicencing()
        {
            // check to see if the ANPR licence is valid, if not disable
            try
            {
                if (Program.DTKLPREngine.LicenseManager != null)
                {
                    DateTime Expirydate = Program.DTKLPREngine.LicenseManager.GetRuntimeLicenseExpDate();
                    GlobalErrorHandler.LogMessage(LogLevelEnum.LL_Debug, "Expiry Date: " + Expirydate.ToLongDateString());

                    if (!Program.DTKLPREngine.LicenseManager.IsLicensed && Expirydate < DateTime.Now)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.LL_Exception, "Checking of Licence Failed:" + ex.Message, ex, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Show the logger form (all logging is sent to it, but if you dont want to see it use this option to show it)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void showLogsToolStripMenuItem_Click(object sender, EventArgs e)
		{
            LogForm.Show(); 
		}

        /// <summary>
        /// Allow the user to enter a license key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void licensingToolStripMenuItem_Click(object sender, EventArgs e)
		{
            ANPRLicensingForm alForm = new ANPRLicensingForm(Program.DTKLPREngine?.LicenseManager);
            alForm.ShowDialog();
		}

		/// <summary>
		/// The four toolbar handlers forward to the selected camera control's own handler, then
		/// rerun listViewCamera_SelectedIndexChanged with null arguments (they are not used there)
		/// so the highlight and icons match the new state.
		/// </summary>
		private void btnConfig_Click(object sender, EventArgs e)
		{
			if (listViewCamera.SelectedItems.Count == 1)
			{
				((CameraListViewItem)listViewCamera.SelectedItems[0]).Control.btnConfig_Click(null, null);
				listViewCamera_SelectedIndexChanged(null, null);
			}
		}

		private void btnDisplayOff_Click(object sender, EventArgs e)
		{
			if (listViewCamera.SelectedItems.Count == 1)
			{
				((CameraListViewItem)listViewCamera.SelectedItems[0]).Control.btnDisplayOff_Click(null, null);
				listViewCamera_SelectedIndexChanged(null, null);
			}
		}

		private void btPausePlay_Click(object sender, EventArgs e)
		{
			if (listViewCamera.SelectedItems.Count == 1)
			{
				((CameraListViewItem)listViewCamera.SelectedItems[0]).Control.btPausePlay_Click(null, null);
				listViewCamera_SelectedIndexChanged(null, null);
			}
		}

		private void btDeleteCamera_Click(object sender, EventArgs e)
		{
			if (listViewCamera.SelectedItems.Count == 1)
			{
				((CameraListViewItem)listViewCamera.SelectedItems[0]).Control.Remove(null, null);
				listViewCamera_SelectedIndexChanged(null, null);
			}
		}

		private void CheckRenteTraLPRLicensing()
		{
			string HardwareID = HardwareIDGenerator.Type1ID();
			GlobalErrorHandler.LogMessage(LogLevelEnum.LL_Debug, "Hardware ID:" + HardwareID);
		}

		/// <summary>
		/// Designer sets Interval to 2000 ms. Disabling the timer in the handler makes it fire just
		/// once. The hardware-ID logging runs on its own TrackedThread so it does not block the UI
		/// thread.
		/// </summary>
		private void StartCameraCaptureTimer_Tick(object sender, EventArgs e)
		{
			TrackedThread t = new TrackedThread(new System.Threading.ThreadStart(() =>
			{
				CheckRenteTraLPRLicensing();
			}));
			t.Name = "Check Licence";
			t.Start();

            StartCameraCaptureTimer.Enabled = false;
            
            foreach (object control in tblCameras.Controls)
			{
				((LPRControl)control).ApplySettings();
			}
		}

		private void ApplicationForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing the window keeps the server running in a minimized state; only Shutdown sets
			// bShuttingDown to let the close go through.
			if (!bShuttingDown)
			{
				e.Cancel = true;
				WindowState = FormWindowState.Minimized;
			}
		}

		private void cleanUpToolStripMenuItem_Click(object sender, EventArgs e)
		{

		}

		private void label1_Click(object sender, EventArgs e)
		{
			// Clicking the "Detected plates:" label turns Program.InDebugMode on or off.
			Program.InDebugMode = !Program.InDebugMode;
		}

		private void quitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show("Are you sure you want to exit the LPR Server?\nThis will stop all logging of plates.", "Exit LPR Server", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
			{
				Shutdown("User requested shutdown initiated.");
			}
		}

		public void Shutdown(string Reason)
		{
			
			GlobalErrorHandler.LogMessage(LogLevelEnum.LL_Debug, Reason);

			// The flag must be set before Close runs so FormClosing allows it. Each control's
			// event handlers are removed before it shuts down, so late plates or settings changes
			// never reach the form.
			bShuttingDown = true;
			foreach (LPRControl control in tblCameras.Controls)
			{
				control.NewNumberPlateEvent -= new LPRControl.NewNumberPlateEventHandler(cntrl_NewNumberPlateEvent);
                control.ApplySettingsEvent -= new LPRControl.ApplySettingsEventHandler(cntrl_ApplySettingsEvent);
				control.Shutdown();
			}

            GlobalErrorHandler.NewLoggerEvent -= new NewErrorHandlerEventHandler(GlobalErrorHandler_NewLoggerEvent);

			// Close is queued with BeginInvoke and runs after the current message, such as
			// WM_QUERYENDSESSION, has been handled.
			BeginInvoke((Action)(() =>
			{
                Close();
            }));
		}

		private void btAddCamera_Click(object sender, EventArgs e)
		{
			// The default name uses the count before adding: with two cameras the new one is
			// "Camera 2". It is added to config.Cameras before its control is built, so
			// RemoveCamera and saving can find it.
			CameraConfig ccfg = new CameraConfig();
			ccfg.ServerName = Program.Config.ServerName;
			ccfg.CameraName = "Camera " + tblCameras.Controls.Count;
			ccfg.VideoSource = "none";

			config.Cameras.Add(ccfg);

			LPRControl cntrl = new LPRControl(this, ccfg, config.DataServer);
			tblCameras.Controls.Add(cntrl);
			cntrl.Enter += new System.EventHandler(this.cntrl_Enter);
			cntrl.NewNumberPlateEvent += new LPRControl.NewNumberPlateEventHandler(cntrl_NewNumberPlateEvent);
            cntrl.ApplySettingsEvent += new LPRControl.ApplySettingsEventHandler(cntrl_ApplySettingsEvent);
			UpdateCameraLayout();
			cntrl.ApplySettings();
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			LPRServerAboutBox formAbout = new LPRServerAboutBox();
			formAbout.ShowDialog();
		}

		/// <summary>
		/// List entry holding a camera control
		/// </summary>
		private class CameraListViewItem : ListViewItem
		{
			public LPRControl Control;

			public CameraListViewItem(LPRControl control)
			{
				Control = control;
				Text = control.CameraConfig.CameraName;
				ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
				SubItems.Add(subItem);
			}

			public void Update()
			{
				Text = Control.CameraConfig.CameraName;
			}
		}

    }
}
