namespace LPRCommon.LPR.CameraLPR.Tattile
{
    partial class TattileCameraConfigurationForm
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
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbUseCameraGPS = new System.Windows.Forms.RadioButton();
            this.btnUseMap = new System.Windows.Forms.Button();
            this.rbUseGPSDevice = new System.Windows.Forms.RadioButton();
            this.tbLongitude = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.cbGPSDevices = new System.Windows.Forms.ComboBox();
            this.tbLatitude = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.rbUseStaticLocation = new System.Windows.Forms.RadioButton();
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
            this.cbDisabled = new System.Windows.Forms.CheckBox();
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.btnSetupAnnotation = new System.Windows.Forms.Button();
            this.cbImageAnnotation = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbLocalPort = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbLocalAddress = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tbCentralDBID = new System.Windows.Forms.TextBox();
            this.groupBox2.SuspendLayout();
            this.pnlSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Camera Address";
            // 
            // tbAddress
            // 
            this.tbAddress.Location = new System.Drawing.Point(111, 19);
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new System.Drawing.Size(178, 20);
            this.tbAddress.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(301, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Port";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(343, 19);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(64, 20);
            this.tbPort.TabIndex = 6;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbUseCameraGPS);
            this.groupBox2.Controls.Add(this.btnUseMap);
            this.groupBox2.Controls.Add(this.rbUseGPSDevice);
            this.groupBox2.Controls.Add(this.tbLongitude);
            this.groupBox2.Controls.Add(this.label29);
            this.groupBox2.Controls.Add(this.cbGPSDevices);
            this.groupBox2.Controls.Add(this.tbLatitude);
            this.groupBox2.Controls.Add(this.label28);
            this.groupBox2.Controls.Add(this.rbUseStaticLocation);
            this.groupBox2.Location = new System.Drawing.Point(3, 147);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(463, 107);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Location";
            // 
            // rbUseCameraGPS
            // 
            this.rbUseCameraGPS.AutoSize = true;
            this.rbUseCameraGPS.Location = new System.Drawing.Point(14, 48);
            this.rbUseCameraGPS.Name = "rbUseCameraGPS";
            this.rbUseCameraGPS.Size = new System.Drawing.Size(108, 17);
            this.rbUseCameraGPS.TabIndex = 33;
            this.rbUseCameraGPS.TabStop = true;
            this.rbUseCameraGPS.Text = "Use Camera GPS";
            this.rbUseCameraGPS.UseVisualStyleBackColor = true;
            this.rbUseCameraGPS.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
            // 
            // btnUseMap
            // 
            this.btnUseMap.Location = new System.Drawing.Point(374, 19);
            this.btnUseMap.Name = "btnUseMap";
            this.btnUseMap.Size = new System.Drawing.Size(75, 48);
            this.btnUseMap.TabIndex = 31;
            this.btnUseMap.Text = "Use Google Maps";
            this.btnUseMap.UseVisualStyleBackColor = true;
            this.btnUseMap.Click += new System.EventHandler(this.btnUseMap_Click);
            // 
            // rbUseGPSDevice
            // 
            this.rbUseGPSDevice.AutoSize = true;
            this.rbUseGPSDevice.Location = new System.Drawing.Point(14, 73);
            this.rbUseGPSDevice.Name = "rbUseGPSDevice";
            this.rbUseGPSDevice.Size = new System.Drawing.Size(106, 17);
            this.rbUseGPSDevice.TabIndex = 35;
            this.rbUseGPSDevice.TabStop = true;
            this.rbUseGPSDevice.Text = "Use GPS Device";
            this.rbUseGPSDevice.UseVisualStyleBackColor = true;
            this.rbUseGPSDevice.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
            // 
            // tbLongitude
            // 
            this.tbLongitude.Location = new System.Drawing.Point(278, 45);
            this.tbLongitude.Name = "tbLongitude";
            this.tbLongitude.Size = new System.Drawing.Size(90, 20);
            this.tbLongitude.TabIndex = 32;
            this.tbLongitude.Text = "0";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(222, 48);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(54, 13);
            this.label29.TabIndex = 30;
            this.label29.Text = "Longitude";
            // 
            // cbGPSDevices
            // 
            this.cbGPSDevices.FormattingEnabled = true;
            this.cbGPSDevices.Location = new System.Drawing.Point(224, 73);
            this.cbGPSDevices.Name = "cbGPSDevices";
            this.cbGPSDevices.Size = new System.Drawing.Size(225, 21);
            this.cbGPSDevices.TabIndex = 36;
            // 
            // tbLatitude
            // 
            this.tbLatitude.Location = new System.Drawing.Point(278, 19);
            this.tbLatitude.Name = "tbLatitude";
            this.tbLatitude.Size = new System.Drawing.Size(90, 20);
            this.tbLatitude.TabIndex = 29;
            this.tbLatitude.Text = "0";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(221, 22);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(45, 13);
            this.label28.TabIndex = 28;
            this.label28.Text = "Latitude";
            // 
            // rbUseStaticLocation
            // 
            this.rbUseStaticLocation.AutoSize = true;
            this.rbUseStaticLocation.Location = new System.Drawing.Point(14, 22);
            this.rbUseStaticLocation.Name = "rbUseStaticLocation";
            this.rbUseStaticLocation.Size = new System.Drawing.Size(96, 17);
            this.rbUseStaticLocation.TabIndex = 34;
            this.rbUseStaticLocation.TabStop = true;
            this.rbUseStaticLocation.Text = "Static Location";
            this.rbUseStaticLocation.UseVisualStyleBackColor = true;
            this.rbUseStaticLocation.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
            // 
            // tbParam2
            // 
            this.tbParam2.Location = new System.Drawing.Point(118, 97);
            this.tbParam2.Name = "tbParam2";
            this.tbParam2.Size = new System.Drawing.Size(334, 20);
            this.tbParam2.TabIndex = 3;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(19, 100);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(89, 13);
            this.label36.TabIndex = 7;
            this.label36.Text = "User Parameter 2";
            // 
            // tbParam1
            // 
            this.tbParam1.Location = new System.Drawing.Point(118, 71);
            this.tbParam1.Name = "tbParam1";
            this.tbParam1.Size = new System.Drawing.Size(334, 20);
            this.tbParam1.TabIndex = 2;
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(19, 74);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(89, 13);
            this.label35.TabIndex = 8;
            this.label35.Text = "User Parameter 1";
            // 
            // tbCameraID
            // 
            this.tbCameraID.Location = new System.Drawing.Point(118, 45);
            this.tbCameraID.Name = "tbCameraID";
            this.tbCameraID.Size = new System.Drawing.Size(99, 20);
            this.tbCameraID.TabIndex = 1;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(19, 48);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(57, 13);
            this.label34.TabIndex = 9;
            this.label34.Text = "Camera ID";
            // 
            // tbCameraName
            // 
            this.tbCameraName.Location = new System.Drawing.Point(118, 19);
            this.tbCameraName.MaxLength = 60;
            this.tbCameraName.Name = "tbCameraName";
            this.tbCameraName.Size = new System.Drawing.Size(334, 20);
            this.tbCameraName.TabIndex = 0;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(19, 22);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Name";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(393, 400);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 11;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(312, 400);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cbDisabled
            // 
            this.cbDisabled.AutoSize = true;
            this.cbDisabled.Location = new System.Drawing.Point(12, 12);
            this.cbDisabled.Name = "cbDisabled";
            this.cbDisabled.Size = new System.Drawing.Size(67, 17);
            this.cbDisabled.TabIndex = 19;
            this.cbDisabled.Text = "Disabled";
            this.cbDisabled.UseVisualStyleBackColor = true;
            this.cbDisabled.CheckedChanged += new System.EventHandler(this.cbDisabled_CheckedChanged);
            // 
            // pnlSettings
            // 
            this.pnlSettings.Controls.Add(this.btnSetupAnnotation);
            this.pnlSettings.Controls.Add(this.cbImageAnnotation);
            this.pnlSettings.Controls.Add(this.groupBox1);
            this.pnlSettings.Controls.Add(this.label7);
            this.pnlSettings.Controls.Add(this.label6);
            this.pnlSettings.Controls.Add(this.tbCentralDBID);
            this.pnlSettings.Controls.Add(this.groupBox2);
            this.pnlSettings.Controls.Add(this.tbParam2);
            this.pnlSettings.Controls.Add(this.label36);
            this.pnlSettings.Controls.Add(this.tbCameraName);
            this.pnlSettings.Controls.Add(this.tbParam1);
            this.pnlSettings.Controls.Add(this.label34);
            this.pnlSettings.Controls.Add(this.label35);
            this.pnlSettings.Controls.Add(this.tbCameraID);
            this.pnlSettings.Location = new System.Drawing.Point(2, 35);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(470, 359);
            this.pnlSettings.TabIndex = 20;
            // 
            // btnSetupAnnotation
            // 
            this.btnSetupAnnotation.Location = new System.Drawing.Point(133, 123);
            this.btnSetupAnnotation.Name = "btnSetupAnnotation";
            this.btnSetupAnnotation.Size = new System.Drawing.Size(73, 23);
            this.btnSetupAnnotation.TabIndex = 15;
            this.btnSetupAnnotation.Text = "Setup";
            this.btnSetupAnnotation.UseVisualStyleBackColor = true;
            this.btnSetupAnnotation.Visible = false;
            this.btnSetupAnnotation.Click += new System.EventHandler(this.btnSetupAnnotation_Click);
            // 
            // cbImageAnnotation
            // 
            this.cbImageAnnotation.AutoSize = true;
            this.cbImageAnnotation.Location = new System.Drawing.Point(22, 127);
            this.cbImageAnnotation.Name = "cbImageAnnotation";
            this.cbImageAnnotation.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cbImageAnnotation.Size = new System.Drawing.Size(101, 17);
            this.cbImageAnnotation.TabIndex = 14;
            this.cbImageAnnotation.Text = "Annotate Image";
            this.cbImageAnnotation.UseVisualStyleBackColor = true;
            this.cbImageAnnotation.CheckedChanged += new System.EventHandler(this.cbImageAnnotation_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbPort);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbLocalPort);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbAddress);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbLocalAddress);
            this.groupBox1.Location = new System.Drawing.Point(3, 260);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(463, 81);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Network Settings";
            // 
            // tbLocalPort
            // 
            this.tbLocalPort.Location = new System.Drawing.Point(343, 45);
            this.tbLocalPort.Name = "tbLocalPort";
            this.tbLocalPort.Size = new System.Drawing.Size(64, 20);
            this.tbLocalPort.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(74, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Local Address";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(301, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(26, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Port";
            this.label3.Click += new System.EventHandler(this.label2_Click);
            // 
            // tbLocalAddress
            // 
            this.tbLocalAddress.Location = new System.Drawing.Point(111, 45);
            this.tbLocalAddress.Name = "tbLocalAddress";
            this.tbLocalAddress.Size = new System.Drawing.Size(178, 20);
            this.tbLocalAddress.TabIndex = 5;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(272, 48);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(69, 13);
            this.label7.TabIndex = 22;
            this.label7.Text = "LPR Vault ID";
            // 
            // tbCentralDBID
            // 
            this.tbCentralDBID.Location = new System.Drawing.Point(353, 45);
            this.tbCentralDBID.Name = "tbCentralDBID";
            this.tbCentralDBID.Size = new System.Drawing.Size(99, 20);
            this.tbCentralDBID.TabIndex = 21;
            // 
            // TattileCameraConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(475, 435);
            this.ControlBox = false;
            this.Controls.Add(this.pnlSettings);
            this.Controls.Add(this.cbDisabled);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "TattileCameraConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tattile LPR Camera Configuration";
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
        private System.Windows.Forms.GroupBox groupBox2;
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
        private System.Windows.Forms.CheckBox cbDisabled;
        private System.Windows.Forms.Panel pnlSettings;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbLocalAddress;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbLocalPort;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tbCentralDBID;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbUseCameraGPS;
        private System.Windows.Forms.Button btnUseMap;
        private System.Windows.Forms.RadioButton rbUseGPSDevice;
        private System.Windows.Forms.TextBox tbLongitude;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.ComboBox cbGPSDevices;
        private System.Windows.Forms.TextBox tbLatitude;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.RadioButton rbUseStaticLocation;
        private System.Windows.Forms.Button btnSetupAnnotation;
        private System.Windows.Forms.CheckBox cbImageAnnotation;
    }
}
