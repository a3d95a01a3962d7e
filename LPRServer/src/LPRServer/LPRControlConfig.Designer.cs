namespace LPRServer
{
    partial class LPRControlConfig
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlVideoSource = new System.Windows.Forms.TabControl();
            this.tabPageLocalSource = new System.Windows.Forms.TabPage();
            this.btnDeviceProperties = new System.Windows.Forms.Button();
            this.cmbVideoSource = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageIPCamera = new System.Windows.Forms.TabPage();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtIPCameraPassword = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtIPCameraUserName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtIPCameraURL = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.TabPageHik = new System.Windows.Forms.TabPage();
            this.HikVisionVideoServerControl = new LPRCommon.VideoSource.HikVision.HikConfigControl();
            this.tabDahua = new System.Windows.Forms.TabPage();
            this.DahuaConnectorControl = new LPRCommon.VideoSource.Dahua.DahuaConnectorControl();
            this.tabPageNuuoConfig = new System.Windows.Forms.TabPage();
            this.nuuoVideoServerConfigControl1 = new LPRCommon.VideoSource.Nuuo.NuuoVideoServerConfigControl();
            this.tabPageMilestoneConfig = new System.Windows.Forms.TabPage();
            this.milestoneVideoServerControl = new LPRCommon.VideoSource.Milestone.MilestoneVideoServerControl();
            this.tabPageCathexis = new System.Windows.Forms.TabPage();
            this.CathexisVideoServerControl = new LPRCommon.VideoSource.Cathexis.CathexisVideoServerControl();
            this.tabPageVideoFile = new System.Windows.Forms.TabPage();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtVideoFileName = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tabPageHTTP = new System.Windows.Forms.TabPage();
            this.tbHTTPPassword = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.tbHTTPUsername = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.tbHTTPTest = new System.Windows.Forms.Button();
            this.label22 = new System.Windows.Forms.Label();
            this.tbHTTPRefreshPeriod = new System.Windows.Forms.TextBox();
            this.tbHTTPURL = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbUseGPS = new System.Windows.Forms.CheckBox();
            this.btnUseMap = new System.Windows.Forms.Button();
            this.label28 = new System.Windows.Forms.Label();
            this.tbLatitude = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.tbLongitude = new System.Windows.Forms.TextBox();
            this.tbRenderFPS = new System.Windows.Forms.NumericUpDown();
            this.label30 = new System.Windows.Forms.Label();
            this.tbParam2 = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.tbParam1 = new System.Windows.Forms.TextBox();
            this.label35 = new System.Windows.Forms.Label();
            this.tbCentralDBID = new System.Windows.Forms.TextBox();
            this.label37 = new System.Windows.Forms.Label();
            this.tbCameraID = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.tbCameraName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tabPageSource = new System.Windows.Forms.TabPage();
            this.tabPageLPR = new System.Windows.Forms.TabPage();
            this.cbDynamicMotionDetection = new System.Windows.Forms.CheckBox();
            this.MotionDetectionLevel = new System.Windows.Forms.NumericUpDown();
            this.label33 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbVideoIsDeinterlaced = new System.Windows.Forms.CheckBox();
            this.cbDeinterlaceVideo = new System.Windows.Forms.CheckBox();
            this.cbRecordMissingPlates = new System.Windows.Forms.CheckBox();
            this.cbPreviousNextFrame = new System.Windows.Forms.CheckBox();
            this.btnDetectionRegion = new System.Windows.Forms.Button();
            this.cbBlackOnWhite = new System.Windows.Forms.CheckBox();
            this.cbWhiteOnBlack = new System.Windows.Forms.CheckBox();
            this.cbLPREnabled = new System.Windows.Forms.CheckBox();
            this.cbPrecisionMode = new System.Windows.Forms.ComboBox();
            this.cbContrastLevel = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.tbCountryCodeSelect = new System.Windows.Forms.Button();
            this.tbCountryCode = new System.Windows.Forms.TextBox();
            this.tbMaxPlateLength = new System.Windows.Forms.TextBox();
            this.tbMaxCharacterHeight = new System.Windows.Forms.TextBox();
            this.tbPlatePresenceTime = new System.Windows.Forms.TextBox();
            this.tbPlateRepeatTimeOut = new System.Windows.Forms.TextBox();
            this.tbFPS = new System.Windows.Forms.TextBox();
            this.tbRotationAngle = new System.Windows.Forms.TextBox();
            this.tbDeviationAngle = new System.Windows.Forms.TextBox();
            this.tbMinPlateLength = new System.Windows.Forms.TextBox();
            this.tbMinCharacterHeight = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tabPageRecord = new System.Windows.Forms.TabPage();
            this.btnVideoCodecProperties = new System.Windows.Forms.Button();
            this.cmbVideoCodec = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.FileBrowseButton = new System.Windows.Forms.Button();
            this.checkBoxSaveToFile = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbRecordFileName = new System.Windows.Forms.TextBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.tabControlVideoSource.SuspendLayout();
            this.tabPageLocalSource.SuspendLayout();
            this.tabPageIPCamera.SuspendLayout();
            this.TabPageHik.SuspendLayout();
            this.tabDahua.SuspendLayout();
            this.tabPageNuuoConfig.SuspendLayout();
            this.tabPageMilestoneConfig.SuspendLayout();
            this.tabPageCathexis.SuspendLayout();
            this.tabPageVideoFile.SuspendLayout();
            this.tabPageHTTP.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbRenderFPS)).BeginInit();
            this.tabPageSource.SuspendLayout();
            this.tabPageLPR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MotionDetectionLevel)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.tabPageRecord.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlVideoSource
            // 
            this.tabControlVideoSource.Controls.Add(this.tabPageLocalSource);
            this.tabControlVideoSource.Controls.Add(this.tabPageIPCamera);
            this.tabControlVideoSource.Controls.Add(this.TabPageHik);
            this.tabControlVideoSource.Controls.Add(this.tabDahua);
            this.tabControlVideoSource.Controls.Add(this.tabPageNuuoConfig);
            this.tabControlVideoSource.Controls.Add(this.tabPageMilestoneConfig);
            this.tabControlVideoSource.Controls.Add(this.tabPageCathexis);
            this.tabControlVideoSource.Controls.Add(this.tabPageVideoFile);
            this.tabControlVideoSource.Controls.Add(this.tabPageHTTP);
            this.tabControlVideoSource.Location = new System.Drawing.Point(6, 20);
            this.tabControlVideoSource.Multiline = true;
            this.tabControlVideoSource.Name = "tabControlVideoSource";
            this.tabControlVideoSource.SelectedIndex = 0;
            this.tabControlVideoSource.Size = new System.Drawing.Size(550, 260);
            this.tabControlVideoSource.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.tabControlVideoSource.TabIndex = 0;
            this.tabControlVideoSource.SelectedIndexChanged += new System.EventHandler(this.tabControlVideoSource_SelectedIndexChanged);
            // 
            // tabPageLocalSource
            // 
            this.tabPageLocalSource.BackColor = System.Drawing.Color.Transparent;
            this.tabPageLocalSource.Controls.Add(this.btnDeviceProperties);
            this.tabPageLocalSource.Controls.Add(this.cmbVideoSource);
            this.tabPageLocalSource.Controls.Add(this.label1);
            this.tabPageLocalSource.Location = new System.Drawing.Point(4, 40);
            this.tabPageLocalSource.Name = "tabPageLocalSource";
            this.tabPageLocalSource.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLocalSource.Size = new System.Drawing.Size(542, 216);
            this.tabPageLocalSource.TabIndex = 0;
            this.tabPageLocalSource.Text = "Local Source";
            this.tabPageLocalSource.UseVisualStyleBackColor = true;
            // 
            // btnDeviceProperties
            // 
            this.btnDeviceProperties.Location = new System.Drawing.Point(6, 54);
            this.btnDeviceProperties.Name = "btnDeviceProperties";
            this.btnDeviceProperties.Size = new System.Drawing.Size(176, 23);
            this.btnDeviceProperties.TabIndex = 1;
            this.btnDeviceProperties.Text = "Video Source Properties";
            this.btnDeviceProperties.UseVisualStyleBackColor = true;
            // 
            // cmbVideoSource
            // 
            this.cmbVideoSource.FormattingEnabled = true;
            this.cmbVideoSource.Location = new System.Drawing.Point(6, 27);
            this.cmbVideoSource.Name = "cmbVideoSource";
            this.cmbVideoSource.Size = new System.Drawing.Size(365, 21);
            this.cmbVideoSource.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 22;
            this.label1.Text = "Video Source:";
            // 
            // tabPageIPCamera
            // 
            this.tabPageIPCamera.Controls.Add(this.textBox1);
            this.tabPageIPCamera.Controls.Add(this.label10);
            this.tabPageIPCamera.Controls.Add(this.txtIPCameraPassword);
            this.tabPageIPCamera.Controls.Add(this.label8);
            this.tabPageIPCamera.Controls.Add(this.txtIPCameraUserName);
            this.tabPageIPCamera.Controls.Add(this.label7);
            this.tabPageIPCamera.Controls.Add(this.txtIPCameraURL);
            this.tabPageIPCamera.Controls.Add(this.label5);
            this.tabPageIPCamera.Location = new System.Drawing.Point(4, 40);
            this.tabPageIPCamera.Name = "tabPageIPCamera";
            this.tabPageIPCamera.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageIPCamera.Size = new System.Drawing.Size(542, 216);
            this.tabPageIPCamera.TabIndex = 1;
            this.tabPageIPCamera.Text = "IP Camera";
            this.tabPageIPCamera.UseVisualStyleBackColor = true;
            this.tabPageIPCamera.Click += new System.EventHandler(this.tabIPCamera_Click);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.HideSelection = false;
            this.textBox1.Location = new System.Drawing.Point(9, 47);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(450, 66);
            this.textBox1.TabIndex = 11;
            this.textBox1.Text = "Example:\r\nSony - rtsp://<IPADDRESS>:554/media/video1\r\nDahua - rtsp://<IPADDRESS>:554" +
    "/cam/realmonitor\r\nAxis - rtsp://<IPADDRESS>:554/axis-media/media.amp?videocodec=" +
    "h264&audio=0\r\n";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(96, 6);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(95, 13);
            this.label10.TabIndex = 10;
            this.label10.Text = "( rtsp:// or http:// )";
            // 
            // txtIPCameraPassword
            // 
            this.txtIPCameraPassword.Location = new System.Drawing.Point(75, 142);
            this.txtIPCameraPassword.Name = "txtIPCameraPassword";
            this.txtIPCameraPassword.PasswordChar = '*';
            this.txtIPCameraPassword.Size = new System.Drawing.Size(113, 20);
            this.txtIPCameraPassword.TabIndex = 2;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 145);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(56, 13);
            this.label8.TabIndex = 6;
            this.label8.Text = "Password:";
            // 
            // txtIPCameraUserName
            // 
            this.txtIPCameraUserName.Location = new System.Drawing.Point(75, 119);
            this.txtIPCameraUserName.Name = "txtIPCameraUserName";
            this.txtIPCameraUserName.Size = new System.Drawing.Size(113, 20);
            this.txtIPCameraUserName.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 122);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 4;
            this.label7.Text = "User Name:";
            // 
            // txtIPCameraURL
            // 
            this.txtIPCameraURL.Location = new System.Drawing.Point(9, 24);
            this.txtIPCameraURL.Name = "txtIPCameraURL";
            this.txtIPCameraURL.Size = new System.Drawing.Size(515, 20);
            this.txtIPCameraURL.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 6);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(84, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "IP Camera URL:";
            // 
            // TabPageHik
            // 
            this.TabPageHik.Controls.Add(this.HikVisionVideoServerControl);
            this.TabPageHik.Location = new System.Drawing.Point(4, 40);
            this.TabPageHik.Name = "TabPageHik";
            this.TabPageHik.Size = new System.Drawing.Size(542, 216);
            this.TabPageHik.TabIndex = 6;
            this.TabPageHik.Text = "Hik Vision";
            this.TabPageHik.UseVisualStyleBackColor = true;
            // 
            // HikVisionVideoServerControl
            // 
            this.HikVisionVideoServerControl.Location = new System.Drawing.Point(3, 3);
            this.HikVisionVideoServerControl.Name = "HikVisionVideoServerControl";
            this.HikVisionVideoServerControl.Size = new System.Drawing.Size(265, 188);
            this.HikVisionVideoServerControl.TabIndex = 0;
            // 
            // tabDahua
            // 
            this.tabDahua.Controls.Add(this.DahuaConnectorControl);
            this.tabDahua.Location = new System.Drawing.Point(4, 40);
            this.tabDahua.Name = "tabDahua";
            this.tabDahua.Padding = new System.Windows.Forms.Padding(3);
            this.tabDahua.Size = new System.Drawing.Size(542, 216);
            this.tabDahua.TabIndex = 8;
            this.tabDahua.Text = "Dahua";
            this.tabDahua.UseVisualStyleBackColor = true;
            // 
            // DahuaConnectorControl
            // 
            this.DahuaConnectorControl.Location = new System.Drawing.Point(6, 4);
            this.DahuaConnectorControl.Name = "DahuaConnectorControl";
            this.DahuaConnectorControl.Size = new System.Drawing.Size(286, 206);
            this.DahuaConnectorControl.TabIndex = 0;
            // 
            // tabPageNuuoConfig
            // 
            this.tabPageNuuoConfig.Controls.Add(this.nuuoVideoServerConfigControl1);
            this.tabPageNuuoConfig.Location = new System.Drawing.Point(4, 40);
            this.tabPageNuuoConfig.Name = "tabPageNuuoConfig";
            this.tabPageNuuoConfig.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageNuuoConfig.Size = new System.Drawing.Size(542, 216);
            this.tabPageNuuoConfig.TabIndex = 4;
            this.tabPageNuuoConfig.Text = "Nuuo Server";
            this.tabPageNuuoConfig.UseVisualStyleBackColor = true;
            // 
            // nuuoVideoServerConfigControl1
            // 
            this.nuuoVideoServerConfigControl1.Location = new System.Drawing.Point(6, 6);
            this.nuuoVideoServerConfigControl1.Name = "nuuoVideoServerConfigControl1";
            this.nuuoVideoServerConfigControl1.Size = new System.Drawing.Size(264, 212);
            this.nuuoVideoServerConfigControl1.TabIndex = 0;
            // 
            // tabPageMilestoneConfig
            // 
            this.tabPageMilestoneConfig.Controls.Add(this.milestoneVideoServerControl);
            this.tabPageMilestoneConfig.Location = new System.Drawing.Point(4, 40);
            this.tabPageMilestoneConfig.Name = "tabPageMilestoneConfig";
            this.tabPageMilestoneConfig.Size = new System.Drawing.Size(542, 216);
            this.tabPageMilestoneConfig.TabIndex = 5;
            this.tabPageMilestoneConfig.Text = "Milestone";
            this.tabPageMilestoneConfig.UseVisualStyleBackColor = true;
            // 
            // milestoneVideoServerControl
            // 
            this.milestoneVideoServerControl.Location = new System.Drawing.Point(10, 4);
            this.milestoneVideoServerControl.Name = "milestoneVideoServerControl";
            this.milestoneVideoServerControl.Size = new System.Drawing.Size(269, 215);
            this.milestoneVideoServerControl.TabIndex = 0;
            // 
            // tabPageCathexis
            // 
            this.tabPageCathexis.Controls.Add(this.CathexisVideoServerControl);
            this.tabPageCathexis.Location = new System.Drawing.Point(4, 40);
            this.tabPageCathexis.Name = "tabPageCathexis";
            this.tabPageCathexis.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCathexis.Size = new System.Drawing.Size(542, 216);
            this.tabPageCathexis.TabIndex = 7;
            this.tabPageCathexis.Text = "Cathexis";
            this.tabPageCathexis.UseVisualStyleBackColor = true;
            // 
            // CathexisVideoServerControl
            // 
            this.CathexisVideoServerControl.Location = new System.Drawing.Point(6, 6);
            this.CathexisVideoServerControl.Name = "CathexisVideoServerControl";
            this.CathexisVideoServerControl.Size = new System.Drawing.Size(530, 222);
            this.CathexisVideoServerControl.TabIndex = 0;
            // 
            // tabPageVideoFile
            // 
            this.tabPageVideoFile.Controls.Add(this.btnBrowse);
            this.tabPageVideoFile.Controls.Add(this.txtVideoFileName);
            this.tabPageVideoFile.Controls.Add(this.label9);
            this.tabPageVideoFile.Location = new System.Drawing.Point(4, 40);
            this.tabPageVideoFile.Name = "tabPageVideoFile";
            this.tabPageVideoFile.Size = new System.Drawing.Size(542, 216);
            this.tabPageVideoFile.TabIndex = 2;
            this.tabPageVideoFile.Text = "Video File";
            this.tabPageVideoFile.UseVisualStyleBackColor = true;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(406, 27);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(33, 23);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // txtVideoFileName
            // 
            this.txtVideoFileName.Location = new System.Drawing.Point(10, 29);
            this.txtVideoFileName.Name = "txtVideoFileName";
            this.txtVideoFileName.Size = new System.Drawing.Size(390, 20);
            this.txtVideoFileName.TabIndex = 0;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(7, 13);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(87, 13);
            this.label9.TabIndex = 0;
            this.label9.Text = "Video File Name:";
            // 
            // tabPageHTTP
            // 
            this.tabPageHTTP.Controls.Add(this.tbHTTPPassword);
            this.tabPageHTTP.Controls.Add(this.label23);
            this.tabPageHTTP.Controls.Add(this.tbHTTPUsername);
            this.tabPageHTTP.Controls.Add(this.label24);
            this.tabPageHTTP.Controls.Add(this.tbHTTPTest);
            this.tabPageHTTP.Controls.Add(this.label22);
            this.tabPageHTTP.Controls.Add(this.tbHTTPRefreshPeriod);
            this.tabPageHTTP.Controls.Add(this.tbHTTPURL);
            this.tabPageHTTP.Controls.Add(this.label21);
            this.tabPageHTTP.Controls.Add(this.label20);
            this.tabPageHTTP.Location = new System.Drawing.Point(4, 40);
            this.tabPageHTTP.Name = "tabPageHTTP";
            this.tabPageHTTP.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageHTTP.Size = new System.Drawing.Size(542, 216);
            this.tabPageHTTP.TabIndex = 3;
            this.tabPageHTTP.Text = "Web Source";
            this.tabPageHTTP.UseVisualStyleBackColor = true;
            // 
            // tbHTTPPassword
            // 
            this.tbHTTPPassword.Location = new System.Drawing.Point(93, 96);
            this.tbHTTPPassword.Name = "tbHTTPPassword";
            this.tbHTTPPassword.PasswordChar = '*';
            this.tbHTTPPassword.Size = new System.Drawing.Size(113, 20);
            this.tbHTTPPassword.TabIndex = 3;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(13, 99);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(53, 13);
            this.label23.TabIndex = 10;
            this.label23.Text = "Password";
            // 
            // tbHTTPUsername
            // 
            this.tbHTTPUsername.Location = new System.Drawing.Point(93, 70);
            this.tbHTTPUsername.Name = "tbHTTPUsername";
            this.tbHTTPUsername.Size = new System.Drawing.Size(113, 20);
            this.tbHTTPUsername.TabIndex = 2;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(13, 73);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(60, 13);
            this.label24.TabIndex = 8;
            this.label24.Text = "User Name";
            // 
            // tbHTTPTest
            // 
            this.tbHTTPTest.Location = new System.Drawing.Point(405, 42);
            this.tbHTTPTest.Name = "tbHTTPTest";
            this.tbHTTPTest.Size = new System.Drawing.Size(49, 23);
            this.tbHTTPTest.TabIndex = 1;
            this.tbHTTPTest.Text = "Test";
            this.tbHTTPTest.UseVisualStyleBackColor = true;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(13, 125);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(130, 13);
            this.label22.TabIndex = 4;
            this.label22.Text = "Refresh period in seconds";
            // 
            // tbHTTPRefreshPeriod
            // 
            this.tbHTTPRefreshPeriod.Location = new System.Drawing.Point(157, 122);
            this.tbHTTPRefreshPeriod.Name = "tbHTTPRefreshPeriod";
            this.tbHTTPRefreshPeriod.Size = new System.Drawing.Size(49, 20);
            this.tbHTTPRefreshPeriod.TabIndex = 4;
            this.tbHTTPRefreshPeriod.Text = "5";
            // 
            // tbHTTPURL
            // 
            this.tbHTTPURL.Location = new System.Drawing.Point(51, 44);
            this.tbHTTPURL.Name = "tbHTTPURL";
            this.tbHTTPURL.Size = new System.Drawing.Size(348, 20);
            this.tbHTTPURL.TabIndex = 0;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(13, 47);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(29, 13);
            this.label21.TabIndex = 1;
            this.label21.Text = "URL";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(13, 18);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(106, 13);
            this.label20.TabIndex = 0;
            this.label20.Text = "Not Implemented Yet";
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageGeneral);
            this.tabControl.Controls.Add(this.tabPageSource);
            this.tabControl.Controls.Add(this.tabPageLPR);
            this.tabControl.Controls.Add(this.tabPageRecord);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(579, 359);
            this.tabControl.TabIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.groupBox2);
            this.tabPageGeneral.Controls.Add(this.tbRenderFPS);
            this.tabPageGeneral.Controls.Add(this.label30);
            this.tabPageGeneral.Controls.Add(this.tbParam2);
            this.tabPageGeneral.Controls.Add(this.label36);
            this.tabPageGeneral.Controls.Add(this.tbParam1);
            this.tabPageGeneral.Controls.Add(this.label35);
            this.tabPageGeneral.Controls.Add(this.tbCentralDBID);
            this.tabPageGeneral.Controls.Add(this.label37);
            this.tabPageGeneral.Controls.Add(this.tbCameraID);
            this.tabPageGeneral.Controls.Add(this.label34);
            this.tabPageGeneral.Controls.Add(this.tbCameraName);
            this.tabPageGeneral.Controls.Add(this.label6);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGeneral.Size = new System.Drawing.Size(571, 333);
            this.tabPageGeneral.TabIndex = 3;
            this.tabPageGeneral.Text = "General";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbUseGPS);
            this.groupBox2.Controls.Add(this.btnUseMap);
            this.groupBox2.Controls.Add(this.label28);
            this.groupBox2.Controls.Add(this.tbLatitude);
            this.groupBox2.Controls.Add(this.label29);
            this.groupBox2.Controls.Add(this.tbLongitude);
            this.groupBox2.Location = new System.Drawing.Point(20, 156);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(361, 82);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Location";
            // 
            // cbUseGPS
            // 
            this.cbUseGPS.AutoSize = true;
            this.cbUseGPS.Location = new System.Drawing.Point(203, 51);
            this.cbUseGPS.Name = "cbUseGPS";
            this.cbUseGPS.Size = new System.Drawing.Size(136, 17);
            this.cbUseGPS.TabIndex = 3;
            this.cbUseGPS.Text = "Use Windows Location";
            this.cbUseGPS.UseVisualStyleBackColor = true;
            this.cbUseGPS.CheckedChanged += new System.EventHandler(this.cbUseGPS_CheckedChanged);
            // 
            // btnUseMap
            // 
            this.btnUseMap.Location = new System.Drawing.Point(203, 21);
            this.btnUseMap.Name = "btnUseMap";
            this.btnUseMap.Size = new System.Drawing.Size(136, 23);
            this.btnUseMap.TabIndex = 2;
            this.btnUseMap.Text = "Use Google Maps";
            this.btnUseMap.UseVisualStyleBackColor = true;
            this.btnUseMap.Click += new System.EventHandler(this.btnUseMap_Click);
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(7, 26);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(45, 13);
            this.label28.TabIndex = 0;
            this.label28.Text = "Latitude";
            // 
            // tbLatitude
            // 
            this.tbLatitude.Location = new System.Drawing.Point(64, 23);
            this.tbLatitude.Name = "tbLatitude";
            this.tbLatitude.Size = new System.Drawing.Size(131, 20);
            this.tbLatitude.TabIndex = 0;
            this.tbLatitude.Text = "0";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(8, 52);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(54, 13);
            this.label29.TabIndex = 0;
            this.label29.Text = "Longitude";
            // 
            // tbLongitude
            // 
            this.tbLongitude.Location = new System.Drawing.Point(64, 49);
            this.tbLongitude.Name = "tbLongitude";
            this.tbLongitude.Size = new System.Drawing.Size(131, 20);
            this.tbLongitude.TabIndex = 1;
            this.tbLongitude.Text = "0";
            // 
            // tbRenderFPS
            // 
            this.tbRenderFPS.Location = new System.Drawing.Point(188, 250);
            this.tbRenderFPS.Name = "tbRenderFPS";
            this.tbRenderFPS.Size = new System.Drawing.Size(40, 20);
            this.tbRenderFPS.TabIndex = 4;
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(17, 252);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(159, 13);
            this.label30.TabIndex = 0;
            this.label30.Text = "Render Frame Rate (0 unlimited)";
            // 
            // tbParam2
            // 
            this.tbParam2.Location = new System.Drawing.Point(116, 130);
            this.tbParam2.Name = "tbParam2";
            this.tbParam2.Size = new System.Drawing.Size(334, 20);
            this.tbParam2.TabIndex = 3;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(17, 133);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(89, 13);
            this.label36.TabIndex = 0;
            this.label36.Text = "User Parameter 2";
            // 
            // tbParam1
            // 
            this.tbParam1.Location = new System.Drawing.Point(116, 104);
            this.tbParam1.Name = "tbParam1";
            this.tbParam1.Size = new System.Drawing.Size(334, 20);
            this.tbParam1.TabIndex = 2;
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(17, 107);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(89, 13);
            this.label35.TabIndex = 0;
            this.label35.Text = "User Parameter 1";
            // 
            // tbCentralDBID
            // 
            this.tbCentralDBID.Location = new System.Drawing.Point(116, 77);
            this.tbCentralDBID.Name = "tbCentralDBID";
            this.tbCentralDBID.Size = new System.Drawing.Size(334, 20);
            this.tbCentralDBID.TabIndex = 1;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(17, 80);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(69, 13);
            this.label37.TabIndex = 0;
            this.label37.Text = "LPR Vault ID";
            // 
            // tbCameraID
            // 
            this.tbCameraID.Location = new System.Drawing.Point(116, 51);
            this.tbCameraID.Name = "tbCameraID";
            this.tbCameraID.Size = new System.Drawing.Size(334, 20);
            this.tbCameraID.TabIndex = 1;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(17, 54);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(57, 13);
            this.label34.TabIndex = 0;
            this.label34.Text = "Camera ID";
            // 
            // tbCameraName
            // 
            this.tbCameraName.Location = new System.Drawing.Point(116, 25);
            this.tbCameraName.Name = "tbCameraName";
            this.tbCameraName.Size = new System.Drawing.Size(334, 20);
            this.tbCameraName.TabIndex = 0;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(17, 28);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Name";
            // 
            // tabPageSource
            // 
            this.tabPageSource.Controls.Add(this.tabControlVideoSource);
            this.tabPageSource.Location = new System.Drawing.Point(4, 22);
            this.tabPageSource.Name = "tabPageSource";
            this.tabPageSource.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSource.Size = new System.Drawing.Size(571, 333);
            this.tabPageSource.TabIndex = 0;
            this.tabPageSource.Text = "Source";
            this.tabPageSource.UseVisualStyleBackColor = true;
            // 
            // tabPageLPR
            // 
            this.tabPageLPR.Controls.Add(this.cbDynamicMotionDetection);
            this.tabPageLPR.Controls.Add(this.MotionDetectionLevel);
            this.tabPageLPR.Controls.Add(this.label33);
            this.tabPageLPR.Controls.Add(this.groupBox1);
            this.tabPageLPR.Controls.Add(this.cbRecordMissingPlates);
            this.tabPageLPR.Controls.Add(this.cbPreviousNextFrame);
            this.tabPageLPR.Controls.Add(this.btnDetectionRegion);
            this.tabPageLPR.Controls.Add(this.cbBlackOnWhite);
            this.tabPageLPR.Controls.Add(this.cbWhiteOnBlack);
            this.tabPageLPR.Controls.Add(this.cbLPREnabled);
            this.tabPageLPR.Controls.Add(this.cbPrecisionMode);
            this.tabPageLPR.Controls.Add(this.cbContrastLevel);
            this.tabPageLPR.Controls.Add(this.label15);
            this.tabPageLPR.Controls.Add(this.label14);
            this.tabPageLPR.Controls.Add(this.label13);
            this.tabPageLPR.Controls.Add(this.tbCountryCodeSelect);
            this.tabPageLPR.Controls.Add(this.tbCountryCode);
            this.tabPageLPR.Controls.Add(this.tbMaxPlateLength);
            this.tabPageLPR.Controls.Add(this.tbMaxCharacterHeight);
            this.tabPageLPR.Controls.Add(this.tbPlatePresenceTime);
            this.tabPageLPR.Controls.Add(this.tbPlateRepeatTimeOut);
            this.tabPageLPR.Controls.Add(this.tbFPS);
            this.tabPageLPR.Controls.Add(this.tbRotationAngle);
            this.tabPageLPR.Controls.Add(this.tbDeviationAngle);
            this.tabPageLPR.Controls.Add(this.tbMinPlateLength);
            this.tabPageLPR.Controls.Add(this.tbMinCharacterHeight);
            this.tabPageLPR.Controls.Add(this.label12);
            this.tabPageLPR.Controls.Add(this.label32);
            this.tabPageLPR.Controls.Add(this.label26);
            this.tabPageLPR.Controls.Add(this.label31);
            this.tabPageLPR.Controls.Add(this.label11);
            this.tabPageLPR.Controls.Add(this.label27);
            this.tabPageLPR.Controls.Add(this.label19);
            this.tabPageLPR.Controls.Add(this.label18);
            this.tabPageLPR.Controls.Add(this.label17);
            this.tabPageLPR.Controls.Add(this.label16);
            this.tabPageLPR.Controls.Add(this.label25);
            this.tabPageLPR.Controls.Add(this.label4);
            this.tabPageLPR.Location = new System.Drawing.Point(4, 22);
            this.tabPageLPR.Name = "tabPageLPR";
            this.tabPageLPR.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLPR.Size = new System.Drawing.Size(571, 333);
            this.tabPageLPR.TabIndex = 1;
            this.tabPageLPR.Text = "LPR";
            this.tabPageLPR.UseVisualStyleBackColor = true;
            // 
            // cbDynamicMotionDetection
            // 
            this.cbDynamicMotionDetection.AutoSize = true;
            this.cbDynamicMotionDetection.Location = new System.Drawing.Point(233, 201);
            this.cbDynamicMotionDetection.Name = "cbDynamicMotionDetection";
            this.cbDynamicMotionDetection.Size = new System.Drawing.Size(180, 17);
            this.cbDynamicMotionDetection.TabIndex = 24;
            this.cbDynamicMotionDetection.Text = "Dynamic Motion Detection Level";
            this.cbDynamicMotionDetection.UseVisualStyleBackColor = true;
            this.cbDynamicMotionDetection.CheckedChanged += new System.EventHandler(this.cbDynamicMotionDetection_CheckedChanged);
            // 
            // MotionDetectionLevel
            // 
            this.MotionDetectionLevel.Location = new System.Drawing.Point(388, 172);
            this.MotionDetectionLevel.Name = "MotionDetectionLevel";
            this.MotionDetectionLevel.Size = new System.Drawing.Size(56, 20);
            this.MotionDetectionLevel.TabIndex = 23;
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(230, 174);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(117, 13);
            this.label33.TabIndex = 22;
            this.label33.Text = "Motion Detection Level";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbVideoIsDeinterlaced);
            this.groupBox1.Controls.Add(this.cbDeinterlaceVideo);
            this.groupBox1.Location = new System.Drawing.Point(354, 90);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(198, 73);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Interlaced video settings";
            // 
            // cbVideoIsDeinterlaced
            // 
            this.cbVideoIsDeinterlaced.AutoSize = true;
            this.cbVideoIsDeinterlaced.Location = new System.Drawing.Point(20, 45);
            this.cbVideoIsDeinterlaced.Name = "cbVideoIsDeinterlaced";
            this.cbVideoIsDeinterlaced.Size = new System.Drawing.Size(170, 17);
            this.cbVideoIsDeinterlaced.TabIndex = 16;
            this.cbVideoIsDeinterlaced.Text = "Incoming Video is deinterlaced";
            this.cbVideoIsDeinterlaced.UseVisualStyleBackColor = true;
            // 
            // cbDeinterlaceVideo
            // 
            this.cbDeinterlaceVideo.AutoSize = true;
            this.cbDeinterlaceVideo.Location = new System.Drawing.Point(20, 22);
            this.cbDeinterlaceVideo.Name = "cbDeinterlaceVideo";
            this.cbDeinterlaceVideo.Size = new System.Drawing.Size(156, 17);
            this.cbDeinterlaceVideo.TabIndex = 15;
            this.cbDeinterlaceVideo.Text = "Deinterlace Incoming Video";
            this.cbDeinterlaceVideo.UseVisualStyleBackColor = true;
            // 
            // cbRecordMissingPlates
            // 
            this.cbRecordMissingPlates.AutoSize = true;
            this.cbRecordMissingPlates.Location = new System.Drawing.Point(232, 252);
            this.cbRecordMissingPlates.Name = "cbRecordMissingPlates";
            this.cbRecordMissingPlates.Size = new System.Drawing.Size(131, 17);
            this.cbRecordMissingPlates.TabIndex = 20;
            this.cbRecordMissingPlates.Text = "Record Missing Plates";
            this.cbRecordMissingPlates.UseVisualStyleBackColor = true;
            // 
            // cbPreviousNextFrame
            // 
            this.cbPreviousNextFrame.AutoSize = true;
            this.cbPreviousNextFrame.Location = new System.Drawing.Point(233, 227);
            this.cbPreviousNextFrame.Name = "cbPreviousNextFrame";
            this.cbPreviousNextFrame.Size = new System.Drawing.Size(159, 17);
            this.cbPreviousNextFrame.TabIndex = 20;
            this.cbPreviousNextFrame.Text = "Save Next/Previous Frames";
            this.cbPreviousNextFrame.UseVisualStyleBackColor = true;
            // 
            // btnDetectionRegion
            // 
            this.btnDetectionRegion.Location = new System.Drawing.Point(399, 296);
            this.btnDetectionRegion.Name = "btnDetectionRegion";
            this.btnDetectionRegion.Size = new System.Drawing.Size(159, 23);
            this.btnDetectionRegion.TabIndex = 19;
            this.btnDetectionRegion.Text = "Setup Detection Region";
            this.btnDetectionRegion.UseVisualStyleBackColor = true;
            this.btnDetectionRegion.Click += new System.EventHandler(this.btnDetectionRegion_Click);
            // 
            // cbBlackOnWhite
            // 
            this.cbBlackOnWhite.AutoSize = true;
            this.cbBlackOnWhite.Checked = true;
            this.cbBlackOnWhite.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbBlackOnWhite.Location = new System.Drawing.Point(128, 144);
            this.cbBlackOnWhite.Name = "cbBlackOnWhite";
            this.cbBlackOnWhite.Size = new System.Drawing.Size(99, 17);
            this.cbBlackOnWhite.TabIndex = 7;
            this.cbBlackOnWhite.Text = "Black on White";
            this.cbBlackOnWhite.UseVisualStyleBackColor = true;
            // 
            // cbWhiteOnBlack
            // 
            this.cbWhiteOnBlack.AutoSize = true;
            this.cbWhiteOnBlack.Location = new System.Drawing.Point(232, 144);
            this.cbWhiteOnBlack.Name = "cbWhiteOnBlack";
            this.cbWhiteOnBlack.Size = new System.Drawing.Size(99, 17);
            this.cbWhiteOnBlack.TabIndex = 8;
            this.cbWhiteOnBlack.Text = "White on Black";
            this.cbWhiteOnBlack.UseVisualStyleBackColor = true;
            // 
            // cbLPREnabled
            // 
            this.cbLPREnabled.AutoSize = true;
            this.cbLPREnabled.Location = new System.Drawing.Point(18, 19);
            this.cbLPREnabled.Name = "cbLPREnabled";
            this.cbLPREnabled.Size = new System.Drawing.Size(65, 17);
            this.cbLPREnabled.TabIndex = 0;
            this.cbLPREnabled.Text = "Enabled";
            this.cbLPREnabled.UseVisualStyleBackColor = true;
            // 
            // cbPrecisionMode
            // 
            this.cbPrecisionMode.FormattingEnabled = true;
            this.cbPrecisionMode.Items.AddRange(new object[] {
            "Normal",
            "JPG Compensation",
            "Night"});
            this.cbPrecisionMode.Location = new System.Drawing.Point(128, 198);
            this.cbPrecisionMode.Name = "cbPrecisionMode";
            this.cbPrecisionMode.Size = new System.Drawing.Size(81, 21);
            this.cbPrecisionMode.TabIndex = 10;
            this.cbPrecisionMode.Text = "Normal";
            // 
            // cbContrastLevel
            // 
            this.cbContrastLevel.FormattingEnabled = true;
            this.cbContrastLevel.Items.AddRange(new object[] {
            "High",
            "Medium",
            "Low"});
            this.cbContrastLevel.Location = new System.Drawing.Point(128, 171);
            this.cbContrastLevel.Name = "cbContrastLevel";
            this.cbContrastLevel.Size = new System.Drawing.Size(81, 21);
            this.cbContrastLevel.TabIndex = 9;
            this.cbContrastLevel.Text = "Medium";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(15, 201);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(80, 13);
            this.label15.TabIndex = 6;
            this.label15.Text = "Precision Mode";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(15, 174);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(75, 13);
            this.label14.TabIndex = 5;
            this.label14.Text = "Contrast Level";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(15, 146);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(103, 13);
            this.label13.TabIndex = 3;
            this.label13.Text = "Plate Color Scheme:";
            // 
            // tbCountryCodeSelect
            // 
            this.tbCountryCodeSelect.Location = new System.Drawing.Point(318, 91);
            this.tbCountryCodeSelect.Name = "tbCountryCodeSelect";
            this.tbCountryCodeSelect.Size = new System.Drawing.Size(28, 23);
            this.tbCountryCodeSelect.TabIndex = 6;
            this.tbCountryCodeSelect.Text = "...";
            this.tbCountryCodeSelect.UseVisualStyleBackColor = true;
            this.tbCountryCodeSelect.Click += new System.EventHandler(this.tbCountryCodeSelect_Click);
            // 
            // tbCountryCode
            // 
            this.tbCountryCode.Location = new System.Drawing.Point(165, 93);
            this.tbCountryCode.Name = "tbCountryCode";
            this.tbCountryCode.ReadOnly = true;
            this.tbCountryCode.Size = new System.Drawing.Size(147, 20);
            this.tbCountryCode.TabIndex = 5;
            this.tbCountryCode.Text = "ZA";
            // 
            // tbMaxPlateLength
            // 
            this.tbMaxPlateLength.Location = new System.Drawing.Point(354, 64);
            this.tbMaxPlateLength.Name = "tbMaxPlateLength";
            this.tbMaxPlateLength.Size = new System.Drawing.Size(30, 20);
            this.tbMaxPlateLength.TabIndex = 4;
            this.tbMaxPlateLength.Text = "10";
            // 
            // tbMaxCharacterHeight
            // 
            this.tbMaxCharacterHeight.Location = new System.Drawing.Point(354, 40);
            this.tbMaxCharacterHeight.Name = "tbMaxCharacterHeight";
            this.tbMaxCharacterHeight.Size = new System.Drawing.Size(30, 20);
            this.tbMaxCharacterHeight.TabIndex = 2;
            this.tbMaxCharacterHeight.Text = "64";
            // 
            // tbPlatePresenceTime
            // 
            this.tbPlatePresenceTime.Location = new System.Drawing.Point(150, 250);
            this.tbPlatePresenceTime.Name = "tbPlatePresenceTime";
            this.tbPlatePresenceTime.Size = new System.Drawing.Size(59, 20);
            this.tbPlatePresenceTime.TabIndex = 12;
            // 
            // tbPlateRepeatTimeOut
            // 
            this.tbPlateRepeatTimeOut.Location = new System.Drawing.Point(237, 118);
            this.tbPlateRepeatTimeOut.Name = "tbPlateRepeatTimeOut";
            this.tbPlateRepeatTimeOut.Size = new System.Drawing.Size(42, 20);
            this.tbPlateRepeatTimeOut.TabIndex = 17;
            // 
            // tbFPS
            // 
            this.tbFPS.Location = new System.Drawing.Point(150, 224);
            this.tbFPS.Name = "tbFPS";
            this.tbFPS.Size = new System.Drawing.Size(59, 20);
            this.tbFPS.TabIndex = 11;
            // 
            // tbRotationAngle
            // 
            this.tbRotationAngle.Location = new System.Drawing.Point(150, 299);
            this.tbRotationAngle.Name = "tbRotationAngle";
            this.tbRotationAngle.Size = new System.Drawing.Size(59, 20);
            this.tbRotationAngle.TabIndex = 14;
            // 
            // tbDeviationAngle
            // 
            this.tbDeviationAngle.Location = new System.Drawing.Point(150, 273);
            this.tbDeviationAngle.Name = "tbDeviationAngle";
            this.tbDeviationAngle.Size = new System.Drawing.Size(59, 20);
            this.tbDeviationAngle.TabIndex = 13;
            // 
            // tbMinPlateLength
            // 
            this.tbMinPlateLength.Location = new System.Drawing.Point(250, 64);
            this.tbMinPlateLength.Name = "tbMinPlateLength";
            this.tbMinPlateLength.Size = new System.Drawing.Size(27, 20);
            this.tbMinPlateLength.TabIndex = 3;
            this.tbMinPlateLength.Text = "3";
            // 
            // tbMinCharacterHeight
            // 
            this.tbMinCharacterHeight.Location = new System.Drawing.Point(250, 40);
            this.tbMinCharacterHeight.Name = "tbMinCharacterHeight";
            this.tbMinCharacterHeight.Size = new System.Drawing.Size(27, 20);
            this.tbMinCharacterHeight.TabIndex = 1;
            this.tbMinCharacterHeight.Text = "8";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(15, 96);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(136, 13);
            this.label12.TabIndex = 0;
            this.label12.Text = "Country Code (ZA, US, etc)";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(193, 67);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(48, 13);
            this.label32.TabIndex = 0;
            this.label32.Text = "Minimum";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(297, 67);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(51, 13);
            this.label26.TabIndex = 0;
            this.label26.Text = "Maximum";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(193, 43);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(48, 13);
            this.label31.TabIndex = 0;
            this.label31.Text = "Minimum";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(297, 43);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(51, 13);
            this.label11.TabIndex = 0;
            this.label11.Text = "Maximum";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(15, 121);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(164, 13);
            this.label27.TabIndex = 0;
            this.label27.Text = "Plate Repeat Time Out (seconds)";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(15, 253);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(127, 13);
            this.label19.TabIndex = 0;
            this.label19.Text = "Plate Presence Time (ms)";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(15, 227);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(99, 13);
            this.label18.TabIndex = 0;
            this.label18.Text = "Frames per Second";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(15, 302);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(116, 13);
            this.label17.TabIndex = 0;
            this.label17.Text = "Rotation Angle (0..360)";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(15, 276);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(82, 13);
            this.label16.TabIndex = 0;
            this.label16.Text = "Deviation Angle";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(15, 67);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(131, 13);
            this.label25.TabIndex = 0;
            this.label25.Text = "Plate Length in characters";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(128, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Character Height in Pixels";
            // 
            // tabPageRecord
            // 
            this.tabPageRecord.Controls.Add(this.btnVideoCodecProperties);
            this.tabPageRecord.Controls.Add(this.cmbVideoCodec);
            this.tabPageRecord.Controls.Add(this.label3);
            this.tabPageRecord.Controls.Add(this.FileBrowseButton);
            this.tabPageRecord.Controls.Add(this.checkBoxSaveToFile);
            this.tabPageRecord.Controls.Add(this.label2);
            this.tabPageRecord.Controls.Add(this.tbRecordFileName);
            this.tabPageRecord.Location = new System.Drawing.Point(4, 22);
            this.tabPageRecord.Name = "tabPageRecord";
            this.tabPageRecord.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageRecord.Size = new System.Drawing.Size(571, 333);
            this.tabPageRecord.TabIndex = 2;
            this.tabPageRecord.Text = "Record";
            this.tabPageRecord.UseVisualStyleBackColor = true;
            // 
            // btnVideoCodecProperties
            // 
            this.btnVideoCodecProperties.Location = new System.Drawing.Point(15, 132);
            this.btnVideoCodecProperties.Name = "btnVideoCodecProperties";
            this.btnVideoCodecProperties.Size = new System.Drawing.Size(75, 23);
            this.btnVideoCodecProperties.TabIndex = 4;
            this.btnVideoCodecProperties.Text = "Properties";
            this.btnVideoCodecProperties.UseVisualStyleBackColor = true;
            // 
            // cmbVideoCodec
            // 
            this.cmbVideoCodec.FormattingEnabled = true;
            this.cmbVideoCodec.Location = new System.Drawing.Point(15, 107);
            this.cmbVideoCodec.Name = "cmbVideoCodec";
            this.cmbVideoCodec.Size = new System.Drawing.Size(268, 21);
            this.cmbVideoCodec.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 89);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 13);
            this.label3.TabIndex = 29;
            this.label3.Text = "Video Codec:";
            // 
            // FileBrowseButton
            // 
            this.FileBrowseButton.Location = new System.Drawing.Point(431, 53);
            this.FileBrowseButton.Name = "FileBrowseButton";
            this.FileBrowseButton.Size = new System.Drawing.Size(32, 23);
            this.FileBrowseButton.TabIndex = 2;
            this.FileBrowseButton.Text = "...";
            this.FileBrowseButton.UseVisualStyleBackColor = true;
            // 
            // checkBoxSaveToFile
            // 
            this.checkBoxSaveToFile.AutoSize = true;
            this.checkBoxSaveToFile.Location = new System.Drawing.Point(15, 16);
            this.checkBoxSaveToFile.Name = "checkBoxSaveToFile";
            this.checkBoxSaveToFile.Size = new System.Drawing.Size(59, 17);
            this.checkBoxSaveToFile.TabIndex = 0;
            this.checkBoxSaveToFile.Text = "Enable";
            this.checkBoxSaveToFile.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 28;
            this.label2.Text = "File Name:";
            // 
            // tbRecordFileName
            // 
            this.tbRecordFileName.Location = new System.Drawing.Point(15, 55);
            this.tbRecordFileName.Name = "tbRecordFileName";
            this.tbRecordFileName.Size = new System.Drawing.Size(410, 20);
            this.tbRecordFileName.TabIndex = 1;
            this.tbRecordFileName.Text = "c:\\VALMENOCaptureTest.avi";
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(350, 377);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 1;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnUpate_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(512, 377);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 3;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(431, 377);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 2;
            this.btOK.Text = "Ok";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // LPRControlConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 408);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.tabControl);
            this.Name = "LPRControlConfig";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Video Source Configuration";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LPRControlConfig_FormClosed);
            this.tabControlVideoSource.ResumeLayout(false);
            this.tabPageLocalSource.ResumeLayout(false);
            this.tabPageLocalSource.PerformLayout();
            this.tabPageIPCamera.ResumeLayout(false);
            this.tabPageIPCamera.PerformLayout();
            this.TabPageHik.ResumeLayout(false);
            this.tabDahua.ResumeLayout(false);
            this.tabPageNuuoConfig.ResumeLayout(false);
            this.tabPageMilestoneConfig.ResumeLayout(false);
            this.tabPageCathexis.ResumeLayout(false);
            this.tabPageVideoFile.ResumeLayout(false);
            this.tabPageVideoFile.PerformLayout();
            this.tabPageHTTP.ResumeLayout(false);
            this.tabPageHTTP.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbRenderFPS)).EndInit();
            this.tabPageSource.ResumeLayout(false);
            this.tabPageLPR.ResumeLayout(false);
            this.tabPageLPR.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MotionDetectionLevel)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageRecord.ResumeLayout(false);
            this.tabPageRecord.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlVideoSource;
        private System.Windows.Forms.TabPage tabPageLocalSource;
        private System.Windows.Forms.Button btnDeviceProperties;
        private System.Windows.Forms.ComboBox cmbVideoSource;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabPageIPCamera;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtIPCameraPassword;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtIPCameraUserName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtIPCameraURL;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TabPage tabPageVideoFile;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.TextBox txtVideoFileName;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageSource;
        private System.Windows.Forms.TabPage tabPageLPR;
        private System.Windows.Forms.TabPage tabPageRecord;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.TextBox tbCameraName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbMinCharacterHeight;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button tbCountryCodeSelect;
        private System.Windows.Forms.TextBox tbCountryCode;
        private System.Windows.Forms.TextBox tbMaxCharacterHeight;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox cbPrecisionMode;
        private System.Windows.Forms.ComboBox cbContrastLevel;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox tbPlatePresenceTime;
        private System.Windows.Forms.TextBox tbFPS;
        private System.Windows.Forms.TextBox tbRotationAngle;
        private System.Windows.Forms.TextBox tbDeviationAngle;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.CheckBox cbVideoIsDeinterlaced;
        private System.Windows.Forms.CheckBox cbDeinterlaceVideo;
        private System.Windows.Forms.CheckBox cbLPREnabled;
        private System.Windows.Forms.TabPage tabPageHTTP;
        private System.Windows.Forms.Button btnVideoCodecProperties;
        private System.Windows.Forms.ComboBox cmbVideoCodec;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button FileBrowseButton;
        private System.Windows.Forms.CheckBox checkBoxSaveToFile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbRecordFileName;
        private System.Windows.Forms.Button tbHTTPTest;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox tbHTTPRefreshPeriod;
        private System.Windows.Forms.TextBox tbHTTPURL;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox tbHTTPPassword;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox tbHTTPUsername;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.CheckBox cbBlackOnWhite;
        private System.Windows.Forms.CheckBox cbWhiteOnBlack;
        private System.Windows.Forms.TextBox tbMaxPlateLength;
        private System.Windows.Forms.TextBox tbMinPlateLength;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox tbPlateRepeatTimeOut;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.TextBox tbLongitude;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox tbLatitude;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.NumericUpDown tbRenderFPS;
        private System.Windows.Forms.Button btnDetectionRegion;
        private System.Windows.Forms.CheckBox cbPreviousNextFrame;
        private System.Windows.Forms.TabPage tabPageNuuoConfig;
        private LPRCommon.VideoSource.Nuuo.NuuoVideoServerConfigControl nuuoVideoServerConfigControl1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.TabPage tabPageMilestoneConfig;
        private LPRCommon.VideoSource.Milestone.MilestoneVideoServerControl milestoneVideoServerControl;
        private System.Windows.Forms.NumericUpDown MotionDetectionLevel;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.CheckBox cbDynamicMotionDetection;
        private System.Windows.Forms.TabPage TabPageHik;
        private LPRCommon.VideoSource.HikVision.HikConfigControl HikVisionVideoServerControl;
        private System.Windows.Forms.CheckBox cbRecordMissingPlates;
        private System.Windows.Forms.Button btnUseMap;
        private System.Windows.Forms.TextBox tbParam2;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.TextBox tbParam1;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox tbCameraID;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox cbUseGPS;
        private System.Windows.Forms.TabPage tabPageCathexis;
        private LPRCommon.VideoSource.Cathexis.CathexisVideoServerControl CathexisVideoServerControl;

        private System.Windows.Forms.TabPage tabDahua;
        private LPRCommon.VideoSource.Dahua.DahuaConnectorControl DahuaConnectorControl;
        private System.Windows.Forms.TextBox tbCentralDBID;
        private System.Windows.Forms.Label label37;
    }
}
