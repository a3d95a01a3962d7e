namespace LPRCommon.LPR.CameraLPR.HikVision
{
    partial class HikVisionCameraConfigurationForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbUseGPSDevice = new System.Windows.Forms.RadioButton();
            this.cbGPSDevices = new System.Windows.Forms.ComboBox();
            this.rbUseCameraGPS = new System.Windows.Forms.RadioButton();
            this.btnCameraGPSTest = new System.Windows.Forms.Button();
            this.btnUseMap = new System.Windows.Forms.Button();
            this.label28 = new System.Windows.Forms.Label();
            this.rbUseStaticLocation = new System.Windows.Forms.RadioButton();
            this.tbLatitude = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.tbLongitude = new System.Windows.Forms.TextBox();
            this.tbParam2 = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.tbParam1 = new System.Windows.Forms.TextBox();
            this.label35 = new System.Windows.Forms.Label();
            this.tbCameraID = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.tbCameraName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnUpdateCameaList = new System.Windows.Forms.Button();
            this.cbCameras = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbDisabled = new System.Windows.Forms.CheckBox();
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.btnSetupAnnotation = new System.Windows.Forms.Button();
            this.cbImageAnnotation = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSettings = new System.Windows.Forms.Button();
            this.cbCheckConnectivityViaPing = new System.Windows.Forms.CheckBox();
            this.cbMissingPlates = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tbCentralDBID = new System.Windows.Forms.TextBox();
            this.groupBox2.SuspendLayout();
            this.pnlSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Address";

            this.tbAddress.Location = new System.Drawing.Point(96, 23);
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new System.Drawing.Size(189, 20);
            this.tbAddress.TabIndex = 0;

            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Port";

            this.tbPort.Location = new System.Drawing.Point(96, 49);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(64, 20);
            this.tbPort.TabIndex = 2;

            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 78);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Username";

            this.tbUsername.Location = new System.Drawing.Point(96, 75);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(99, 20);
            this.tbUsername.TabIndex = 4;

            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(232, 78);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(53, 13);
            this.lblPassword.TabIndex = 0;
            this.lblPassword.Text = "Password";
            this.lblPassword.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblPassword_MouseDown);
            this.lblPassword.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblPassword_MouseUp);

            this.tbPassword.Location = new System.Drawing.Point(331, 75);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(99, 20);
            this.tbPassword.TabIndex = 5;

            this.groupBox2.Controls.Add(this.rbUseGPSDevice);
            this.groupBox2.Controls.Add(this.cbGPSDevices);
            this.groupBox2.Controls.Add(this.rbUseCameraGPS);
            this.groupBox2.Controls.Add(this.btnCameraGPSTest);
            this.groupBox2.Controls.Add(this.btnUseMap);
            this.groupBox2.Controls.Add(this.label28);
            this.groupBox2.Controls.Add(this.rbUseStaticLocation);
            this.groupBox2.Controls.Add(this.tbLatitude);
            this.groupBox2.Controls.Add(this.label29);
            this.groupBox2.Controls.Add(this.tbLongitude);
            this.groupBox2.Location = new System.Drawing.Point(17, 131);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(456, 139);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Location";

            this.rbUseGPSDevice.AutoSize = true;
            this.rbUseGPSDevice.Location = new System.Drawing.Point(16, 110);
            this.rbUseGPSDevice.Name = "rbUseGPSDevice";
            this.rbUseGPSDevice.Size = new System.Drawing.Size(106, 17);
            this.rbUseGPSDevice.TabIndex = 6;
            this.rbUseGPSDevice.TabStop = true;
            this.rbUseGPSDevice.Text = "Use GPS Device";
            this.rbUseGPSDevice.UseVisualStyleBackColor = true;
            this.rbUseGPSDevice.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);

            this.cbGPSDevices.FormattingEnabled = true;
            this.cbGPSDevices.Location = new System.Drawing.Point(200, 109);
            this.cbGPSDevices.Name = "cbGPSDevices";
            this.cbGPSDevices.Size = new System.Drawing.Size(224, 21);
            this.cbGPSDevices.TabIndex = 7;

            this.rbUseCameraGPS.AutoSize = true;
            this.rbUseCameraGPS.Location = new System.Drawing.Point(16, 79);
            this.rbUseCameraGPS.Name = "rbUseCameraGPS";
            this.rbUseCameraGPS.Size = new System.Drawing.Size(108, 17);
            this.rbUseCameraGPS.TabIndex = 4;
            this.rbUseCameraGPS.TabStop = true;
            this.rbUseCameraGPS.Text = "Use Camera GPS";
            this.rbUseCameraGPS.UseVisualStyleBackColor = true;
            this.rbUseCameraGPS.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);

            this.btnCameraGPSTest.Location = new System.Drawing.Point(199, 76);
            this.btnCameraGPSTest.Name = "btnCameraGPSTest";
            this.btnCameraGPSTest.Size = new System.Drawing.Size(122, 23);
            this.btnCameraGPSTest.TabIndex = 5;
            this.btnCameraGPSTest.Text = "Test";
            this.btnCameraGPSTest.UseVisualStyleBackColor = true;
            this.btnCameraGPSTest.Click += new System.EventHandler(this.btnCameraGPSTest_Click);

            this.btnUseMap.Location = new System.Drawing.Point(349, 19);
            this.btnUseMap.Name = "btnUseMap";
            this.btnUseMap.Size = new System.Drawing.Size(73, 48);
            this.btnUseMap.TabIndex = 3;
            this.btnUseMap.Text = "Use Google Maps";
            this.btnUseMap.UseVisualStyleBackColor = true;
            this.btnUseMap.Click += new System.EventHandler(this.btnUseMap_Click);

            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(196, 24);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(45, 13);
            this.label28.TabIndex = 0;
            this.label28.Text = "Latitude";

            this.rbUseStaticLocation.AutoSize = true;
            this.rbUseStaticLocation.Location = new System.Drawing.Point(16, 24);
            this.rbUseStaticLocation.Name = "rbUseStaticLocation";
            this.rbUseStaticLocation.Size = new System.Drawing.Size(96, 17);
            this.rbUseStaticLocation.TabIndex = 0;
            this.rbUseStaticLocation.TabStop = true;
            this.rbUseStaticLocation.Text = "Static Location";
            this.rbUseStaticLocation.UseVisualStyleBackColor = true;
            this.rbUseStaticLocation.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);

            this.tbLatitude.Location = new System.Drawing.Point(253, 21);
            this.tbLatitude.Name = "tbLatitude";
            this.tbLatitude.Size = new System.Drawing.Size(90, 20);
            this.tbLatitude.TabIndex = 1;
            this.tbLatitude.Text = "0";

            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(197, 50);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(54, 13);
            this.label29.TabIndex = 0;
            this.label29.Text = "Longitude";

            this.tbLongitude.Location = new System.Drawing.Point(253, 47);
            this.tbLongitude.Name = "tbLongitude";
            this.tbLongitude.Size = new System.Drawing.Size(90, 20);
            this.tbLongitude.TabIndex = 2;
            this.tbLongitude.Text = "0";

            this.tbParam2.Location = new System.Drawing.Point(118, 82);
            this.tbParam2.Name = "tbParam2";
            this.tbParam2.Size = new System.Drawing.Size(334, 20);
            this.tbParam2.TabIndex = 4;

            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(19, 85);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(89, 13);
            this.label36.TabIndex = 7;
            this.label36.Text = "User Parameter 2";

            this.tbParam1.Location = new System.Drawing.Point(118, 56);
            this.tbParam1.Name = "tbParam1";
            this.tbParam1.Size = new System.Drawing.Size(334, 20);
            this.tbParam1.TabIndex = 3;

            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(19, 59);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(89, 13);
            this.label35.TabIndex = 8;
            this.label35.Text = "User Parameter 1";

            this.tbCameraID.Location = new System.Drawing.Point(118, 30);
            this.tbCameraID.Name = "tbCameraID";
            this.tbCameraID.Size = new System.Drawing.Size(99, 20);
            this.tbCameraID.TabIndex = 1;

            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(19, 33);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(57, 13);
            this.label34.TabIndex = 9;
            this.label34.Text = "Camera ID";

            this.tbCameraName.Location = new System.Drawing.Point(118, 4);
            this.tbCameraName.MaxLength = 60;
            this.tbCameraName.Name = "tbCameraName";
            this.tbCameraName.Size = new System.Drawing.Size(334, 20);
            this.tbCameraName.TabIndex = 0;

            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(19, 7);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Name";

            this.btnOK.Location = new System.Drawing.Point(403, 464);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

            this.btnCancel.Location = new System.Drawing.Point(322, 464);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            this.btnUpdateCameaList.Location = new System.Drawing.Point(253, 99);
            this.btnUpdateCameaList.Name = "btnUpdateCameaList";
            this.btnUpdateCameaList.Size = new System.Drawing.Size(114, 23);
            this.btnUpdateCameaList.TabIndex = 6;
            this.btnUpdateCameaList.Text = "Update Channel List";
            this.btnUpdateCameaList.UseVisualStyleBackColor = true;
            this.btnUpdateCameaList.Click += new System.EventHandler(this.btnUpdateCameaList_Click);

            this.cbCameras.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCameras.Enabled = false;
            this.cbCameras.FormattingEnabled = true;
            this.cbCameras.Location = new System.Drawing.Point(96, 101);
            this.cbCameras.Name = "cbCameras";
            this.cbCameras.Size = new System.Drawing.Size(136, 21);
            this.cbCameras.TabIndex = 7;

            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 104);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(46, 13);
            this.label5.TabIndex = 18;
            this.label5.Text = "Channel";

            this.cbDisabled.AutoSize = true;
            this.cbDisabled.Location = new System.Drawing.Point(12, 12);
            this.cbDisabled.Name = "cbDisabled";
            this.cbDisabled.Size = new System.Drawing.Size(67, 17);
            this.cbDisabled.TabIndex = 0;
            this.cbDisabled.Text = "Disabled";
            this.cbDisabled.UseVisualStyleBackColor = true;
            this.cbDisabled.CheckedChanged += new System.EventHandler(this.cbDisabled_CheckedChanged);

            this.pnlSettings.Controls.Add(this.btnSetupAnnotation);
            this.pnlSettings.Controls.Add(this.cbImageAnnotation);
            this.pnlSettings.Controls.Add(this.groupBox1);
            this.pnlSettings.Controls.Add(this.label6);
            this.pnlSettings.Controls.Add(this.groupBox2);
            this.pnlSettings.Controls.Add(this.tbParam2);
            this.pnlSettings.Controls.Add(this.label36);
            this.pnlSettings.Controls.Add(this.tbCameraName);
            this.pnlSettings.Controls.Add(this.tbParam1);
            this.pnlSettings.Controls.Add(this.label7);
            this.pnlSettings.Controls.Add(this.label34);
            this.pnlSettings.Controls.Add(this.label35);
            this.pnlSettings.Controls.Add(this.tbCentralDBID);
            this.pnlSettings.Controls.Add(this.tbCameraID);
            this.pnlSettings.Location = new System.Drawing.Point(-2, 35);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(490, 423);
            this.pnlSettings.TabIndex = 1;
            this.pnlSettings.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlSettings_Paint);

            this.btnSetupAnnotation.Location = new System.Drawing.Point(139, 108);
            this.btnSetupAnnotation.Name = "btnSetupAnnotation";
            this.btnSetupAnnotation.Size = new System.Drawing.Size(73, 23);
            this.btnSetupAnnotation.TabIndex = 6;
            this.btnSetupAnnotation.Text = "Setup";
            this.btnSetupAnnotation.UseVisualStyleBackColor = true;
            this.btnSetupAnnotation.Click += new System.EventHandler(this.btnSetupAnnotation_Click);

            this.cbImageAnnotation.AutoSize = true;
            this.cbImageAnnotation.Location = new System.Drawing.Point(22, 112);
            this.cbImageAnnotation.Name = "cbImageAnnotation";
            this.cbImageAnnotation.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cbImageAnnotation.Size = new System.Drawing.Size(101, 17);
            this.cbImageAnnotation.TabIndex = 5;
            this.cbImageAnnotation.Text = "Annotate Image";
            this.cbImageAnnotation.UseVisualStyleBackColor = true;
            this.cbImageAnnotation.CheckedChanged += new System.EventHandler(this.cbImageAnnotation_CheckedChanged);

            this.groupBox1.Controls.Add(this.btnSettings);
            this.groupBox1.Controls.Add(this.cbCheckConnectivityViaPing);
            this.groupBox1.Controls.Add(this.tbAddress);
            this.groupBox1.Controls.Add(this.cbMissingPlates);
            this.groupBox1.Controls.Add(this.tbPassword);
            this.groupBox1.Controls.Add(this.lblPassword);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tbUsername);
            this.groupBox1.Controls.Add(this.btnUpdateCameaList);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbPort);
            this.groupBox1.Controls.Add(this.cbCameras);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(17, 275);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(459, 140);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Network Settings";

            this.btnSettings.Location = new System.Drawing.Point(373, 99);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(75, 23);
            this.btnSettings.TabIndex = 8;
            this.btnSettings.Text = "Preview";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);

            this.cbCheckConnectivityViaPing.AutoSize = true;
            this.cbCheckConnectivityViaPing.Location = new System.Drawing.Point(300, 25);
            this.cbCheckConnectivityViaPing.Name = "cbCheckConnectivityViaPing";
            this.cbCheckConnectivityViaPing.Size = new System.Drawing.Size(156, 17);
            this.cbCheckConnectivityViaPing.TabIndex = 1;
            this.cbCheckConnectivityViaPing.Text = "Check Connecivity via Ping";
            this.cbCheckConnectivityViaPing.UseVisualStyleBackColor = true;
            this.cbCheckConnectivityViaPing.Visible = false;

            this.cbMissingPlates.AutoSize = true;
            this.cbMissingPlates.Location = new System.Drawing.Point(300, 51);
            this.cbMissingPlates.Name = "cbMissingPlates";
            this.cbMissingPlates.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbMissingPlates.Size = new System.Drawing.Size(129, 17);
            this.cbMissingPlates.TabIndex = 3;
            this.cbMissingPlates.Text = "Record missing plates";
            this.cbMissingPlates.UseVisualStyleBackColor = true;
            this.cbMissingPlates.CheckedChanged += new System.EventHandler(this.cbMissingPlates_CheckedChanged_1);

            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(274, 33);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(69, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "LPR Vault ID";

            this.tbCentralDBID.Location = new System.Drawing.Point(353, 30);
            this.tbCentralDBID.Name = "tbCentralDBID";
            this.tbCentralDBID.Size = new System.Drawing.Size(99, 20);
            this.tbCentralDBID.TabIndex = 2;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(490, 503);
            this.ControlBox = false;
            this.Controls.Add(this.pnlSettings);
            this.Controls.Add(this.cbDisabled);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "HikVisionCameraConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Hikvision LPR Camera Configuration";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.pnlSettings.ResumeLayout(false);
            this.pnlSettings.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbAddress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnUseMap;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox tbLatitude;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox tbLongitude;
        private System.Windows.Forms.TextBox tbParam2;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.TextBox tbParam1;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox tbCameraID;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.TextBox tbCameraName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnUpdateCameaList;
        private System.Windows.Forms.ComboBox cbCameras;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cbDisabled;
        private System.Windows.Forms.Panel pnlSettings;
        private System.Windows.Forms.CheckBox cbMissingPlates;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tbCentralDBID;
        private System.Windows.Forms.Button btnCameraGPSTest;
        private System.Windows.Forms.CheckBox cbCheckConnectivityViaPing;
        private System.Windows.Forms.ComboBox cbGPSDevices;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbUseStaticLocation;
        private System.Windows.Forms.RadioButton rbUseCameraGPS;
        private System.Windows.Forms.RadioButton rbUseGPSDevice;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Button btnSetupAnnotation;
        private System.Windows.Forms.CheckBox cbImageAnnotation;
    }
}
