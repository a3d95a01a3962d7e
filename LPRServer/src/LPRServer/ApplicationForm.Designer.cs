namespace LPRServer
{
    partial class ApplicationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btPausePlay = new System.Windows.Forms.Button();
            this.btAddCamera = new System.Windows.Forms.Button();
            this.btDeleteCamera = new System.Windows.Forms.Button();
            this.btnDisplayOff = new System.Windows.Forms.Button();
            this.btnConfig = new System.Windows.Forms.Button();
            this.listViewCamera = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.NumberPlateList = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.systemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licensingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tblCameras = new System.Windows.Forms.TableLayoutPanel();
            this.StartCameraCaptureTimer = new System.Windows.Forms.Timer(this.components);
            this.Tooltips = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btPausePlay);
            this.panel1.Controls.Add(this.btAddCamera);
            this.panel1.Controls.Add(this.btDeleteCamera);
            this.panel1.Controls.Add(this.btnDisplayOff);
            this.panel1.Controls.Add(this.btnConfig);
            this.panel1.Controls.Add(this.listViewCamera);
            this.panel1.Controls.Add(this.NumberPlateList);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.menuStrip1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 628);
            this.panel1.TabIndex = 1;
            // 
            // btPausePlay
            // 
            this.btPausePlay.Enabled = false;
            this.btPausePlay.Image = global::LPRServer.Properties.Resources.startcapture;
            this.btPausePlay.Location = new System.Drawing.Point(101, 407);
            this.btPausePlay.Name = "btPausePlay";
            this.btPausePlay.Size = new System.Drawing.Size(40, 40);
            this.btPausePlay.TabIndex = 25;
            this.Tooltips.SetToolTip(this.btPausePlay, "Start/Stop video capture for current camera.");
            this.btPausePlay.UseVisualStyleBackColor = true;
            this.btPausePlay.Click += new System.EventHandler(this.btPausePlay_Click);
            // 
            // btAddCamera
            // 
            this.btAddCamera.Image = global::LPRServer.Properties.Resources.addcamera;
            this.btAddCamera.Location = new System.Drawing.Point(189, 407);
            this.btAddCamera.Name = "btAddCamera";
            this.btAddCamera.Size = new System.Drawing.Size(40, 40);
            this.btAddCamera.TabIndex = 26;
            this.Tooltips.SetToolTip(this.btAddCamera, "Add new camera to server.");
            this.btAddCamera.UseVisualStyleBackColor = true;
            this.btAddCamera.Click += new System.EventHandler(this.btAddCamera_Click);
            // 
            // btDeleteCamera
            // 
            this.btDeleteCamera.Enabled = false;
            this.btDeleteCamera.Image = global::LPRServer.Properties.Resources.deletecamera;
            this.btDeleteCamera.Location = new System.Drawing.Point(145, 407);
            this.btDeleteCamera.Name = "btDeleteCamera";
            this.btDeleteCamera.Size = new System.Drawing.Size(40, 40);
            this.btDeleteCamera.TabIndex = 26;
            this.Tooltips.SetToolTip(this.btDeleteCamera, "Delete camera.");
            this.btDeleteCamera.UseVisualStyleBackColor = true;
            this.btDeleteCamera.Click += new System.EventHandler(this.btDeleteCamera_Click);
            // 
            // btnDisplayOff
            // 
            this.btnDisplayOff.Enabled = false;
            this.btnDisplayOff.Image = global::LPRServer.Properties.Resources.novideodisplay;
            this.btnDisplayOff.Location = new System.Drawing.Point(57, 407);
            this.btnDisplayOff.Name = "btnDisplayOff";
            this.btnDisplayOff.Size = new System.Drawing.Size(40, 40);
            this.btnDisplayOff.TabIndex = 27;
            this.Tooltips.SetToolTip(this.btnDisplayOff, "Turn video display on/off.");
            this.btnDisplayOff.UseVisualStyleBackColor = true;
            this.btnDisplayOff.Click += new System.EventHandler(this.btnDisplayOff_Click);
            // 
            // btnConfig
            // 
            this.btnConfig.Enabled = false;
            this.btnConfig.Image = global::LPRServer.Properties.Resources.tools;
            this.btnConfig.Location = new System.Drawing.Point(13, 407);
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new System.Drawing.Size(40, 40);
            this.btnConfig.TabIndex = 24;
            this.Tooltips.SetToolTip(this.btnConfig, "Configure current camera.");
            this.btnConfig.UseVisualStyleBackColor = true;
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // listViewCamera
            // 
            this.listViewCamera.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName});
            this.listViewCamera.FullRowSelect = true;
            this.listViewCamera.GridLines = true;
            this.listViewCamera.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewCamera.HideSelection = false;
            this.listViewCamera.Location = new System.Drawing.Point(13, 184);
            this.listViewCamera.MultiSelect = false;
            this.listViewCamera.Name = "listViewCamera";
            this.listViewCamera.Size = new System.Drawing.Size(219, 217);
            this.listViewCamera.TabIndex = 23;
            this.Tooltips.SetToolTip(this.listViewCamera, "List of currently configured cameras.");
            this.listViewCamera.UseCompatibleStateImageBehavior = false;
            this.listViewCamera.View = System.Windows.Forms.View.Details;
            this.listViewCamera.SelectedIndexChanged += new System.EventHandler(this.listViewCamera_SelectedIndexChanged);
            // 
            // columnName
            // 
            this.columnName.Text = "Name";
            this.columnName.Width = 213;
            // 
            // NumberPlateList
            // 
            this.NumberPlateList.FormattingEnabled = true;
            this.NumberPlateList.Location = new System.Drawing.Point(17, 52);
            this.NumberPlateList.Name = "NumberPlateList";
            this.NumberPlateList.Size = new System.Drawing.Size(206, 108);
            this.NumberPlateList.TabIndex = 20;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 168);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Cameras";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Detected plates:";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.systemToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(238, 24);
            this.menuStrip1.TabIndex = 19;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // systemToolStripMenuItem
            // 
            this.systemToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configToolStripMenuItem,
            this.showLogsToolStripMenuItem,
            this.licensingToolStripMenuItem,
            this.quitToolStripMenuItem});
            this.systemToolStripMenuItem.Name = "systemToolStripMenuItem";
            this.systemToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.systemToolStripMenuItem.Text = "System";
            // 
            // configToolStripMenuItem
            // 
            this.configToolStripMenuItem.Name = "configToolStripMenuItem";
            this.configToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.configToolStripMenuItem.Text = "Preferences";
            this.configToolStripMenuItem.Click += new System.EventHandler(this.configToolStripMenuItem_Click);
            // 
            // showLogsToolStripMenuItem
            // 
            this.showLogsToolStripMenuItem.Name = "showLogsToolStripMenuItem";
            this.showLogsToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.showLogsToolStripMenuItem.Text = "Show Logs";
            this.showLogsToolStripMenuItem.Click += new System.EventHandler(this.showLogsToolStripMenuItem_Click);
            // 
            // licensingToolStripMenuItem
            // 
            this.licensingToolStripMenuItem.Name = "licensingToolStripMenuItem";
            this.licensingToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.licensingToolStripMenuItem.Text = "Licensing";
            this.licensingToolStripMenuItem.Click += new System.EventHandler(this.licensingToolStripMenuItem_Click);
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.quitToolStripMenuItem.Text = "Quit";
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.quitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // tblCameras
            // 
            this.tblCameras.ColumnCount = 1;
            this.tblCameras.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblCameras.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblCameras.Location = new System.Drawing.Point(238, 0);
            this.tblCameras.Margin = new System.Windows.Forms.Padding(0);
            this.tblCameras.Name = "tblCameras";
            this.tblCameras.RowCount = 1;
            this.tblCameras.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblCameras.Size = new System.Drawing.Size(791, 628);
            this.tblCameras.TabIndex = 2;
            // 
            // StartCameraCaptureTimer
            // 
            this.StartCameraCaptureTimer.Interval = 2000;
            this.StartCameraCaptureTimer.Tick += new System.EventHandler(this.StartCameraCaptureTimer_Tick);
            // 
            // ApplicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1029, 628);
            this.Controls.Add(this.tblCameras);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ApplicationForm";
            this.Text = "renteTra LPR Application";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ApplicationForm_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tblCameras;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ListBox NumberPlateList;
        private System.Windows.Forms.ToolStripMenuItem systemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configToolStripMenuItem;
        private System.Windows.Forms.ListView listViewCamera;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btPausePlay;
        private System.Windows.Forms.Button btDeleteCamera;
        private System.Windows.Forms.Button btnDisplayOff;
        private System.Windows.Forms.Button btnConfig;
        private System.Windows.Forms.ToolStripMenuItem showLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licensingToolStripMenuItem;
        private System.Windows.Forms.Timer StartCameraCaptureTimer;
        private System.Windows.Forms.ToolStripMenuItem quitToolStripMenuItem;
        private System.Windows.Forms.Button btAddCamera;
        private System.Windows.Forms.ToolTip Tooltips;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
    }
}
