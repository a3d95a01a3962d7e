namespace LPRCommon.LPR.CameraLPR
{
    partial class LPRCameraManufacturerSelectionForm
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
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.rbHik = new System.Windows.Forms.RadioButton();
            this.rbTMT = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbProvisionLPRCamera = new System.Windows.Forms.RadioButton();
            this.rbMileSightLPRCamera = new System.Windows.Forms.RadioButton();
            this.rbAxisLPRCamera = new System.Windows.Forms.RadioButton();
            this.rbWisenetLPRCamera = new System.Windows.Forms.RadioButton();
            this.rbLPRServerCamera = new System.Windows.Forms.RadioButton();
            this.rbGateKeeper = new System.Windows.Forms.RadioButton();
            this.rbDahua = new System.Windows.Forms.RadioButton();
            this.rbGeoVision = new System.Windows.Forms.RadioButton();
            this.rbTattile = new System.Windows.Forms.RadioButton();
            this.rbUnvLPRCamera = new System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(12, 304);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(102, 304);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // rbHik
            // 
            this.rbHik.AutoSize = true;
            this.rbHik.Checked = true;
            this.rbHik.Location = new System.Drawing.Point(19, 8);
            this.rbHik.Name = "rbHik";
            this.rbHik.Size = new System.Drawing.Size(131, 17);
            this.rbHik.TabIndex = 0;
            this.rbHik.TabStop = true;
            this.rbHik.Text = "Hikvision LPR Camera";
            this.rbHik.UseVisualStyleBackColor = true;
            // 
            // rbTMT
            // 
            this.rbTMT.AutoSize = true;
            this.rbTMT.Location = new System.Drawing.Point(19, 31);
            this.rbTMT.Name = "rbTMT";
            this.rbTMT.Size = new System.Drawing.Size(111, 17);
            this.rbTMT.TabIndex = 1;
            this.rbTMT.Text = "TMT LPR Camera";
            this.rbTMT.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rbUnvLPRCamera);
            this.panel1.Controls.Add(this.rbProvisionLPRCamera);
            this.panel1.Controls.Add(this.rbMileSightLPRCamera);
            this.panel1.Controls.Add(this.rbAxisLPRCamera);
            this.panel1.Controls.Add(this.rbWisenetLPRCamera);
            this.panel1.Controls.Add(this.rbLPRServerCamera);
            this.panel1.Controls.Add(this.rbGateKeeper);
            this.panel1.Controls.Add(this.rbDahua);
            this.panel1.Controls.Add(this.rbGeoVision);
            this.panel1.Controls.Add(this.rbTattile);
            this.panel1.Controls.Add(this.rbTMT);
            this.panel1.Controls.Add(this.rbHik);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(165, 286);
            this.panel1.TabIndex = 0;
            // 
            // rbProvisionLPRCamera
            // 
            this.rbProvisionLPRCamera.AutoSize = true;
            this.rbProvisionLPRCamera.Location = new System.Drawing.Point(19, 238);
            this.rbProvisionLPRCamera.Name = "rbProvisionLPRCamera";
            this.rbProvisionLPRCamera.Size = new System.Drawing.Size(107, 17);
            this.rbProvisionLPRCamera.TabIndex = 8;
            this.rbProvisionLPRCamera.Text = "Provision Camera";
            this.rbProvisionLPRCamera.UseVisualStyleBackColor = true;
            // 
            // rbMileSightLPRCamera
            // 
            this.rbMileSightLPRCamera.AutoSize = true;
            this.rbMileSightLPRCamera.Location = new System.Drawing.Point(19, 215);
            this.rbMileSightLPRCamera.Name = "rbMileSightLPRCamera";
            this.rbMileSightLPRCamera.Size = new System.Drawing.Size(107, 17);
            this.rbMileSightLPRCamera.TabIndex = 8;
            this.rbMileSightLPRCamera.Text = "MileSight Camera";
            this.rbMileSightLPRCamera.UseVisualStyleBackColor = true;
            // 
            // rbAxisLPRCamera
            // 
            this.rbAxisLPRCamera.AutoSize = true;
            this.rbAxisLPRCamera.Location = new System.Drawing.Point(19, 192);
            this.rbAxisLPRCamera.Name = "rbAxisLPRCamera";
            this.rbAxisLPRCamera.Size = new System.Drawing.Size(83, 17);
            this.rbAxisLPRCamera.TabIndex = 8;
            this.rbAxisLPRCamera.Text = "Axis Camera";
            this.rbAxisLPRCamera.UseVisualStyleBackColor = true;
            // 
            // rbWisenetLPRCamera
            // 
            this.rbWisenetLPRCamera.AutoSize = true;
            this.rbWisenetLPRCamera.Location = new System.Drawing.Point(19, 169);
            this.rbWisenetLPRCamera.Name = "rbWisenetLPRCamera";
            this.rbWisenetLPRCamera.Size = new System.Drawing.Size(103, 17);
            this.rbWisenetLPRCamera.TabIndex = 7;
            this.rbWisenetLPRCamera.Text = "Wisenet Camera";
            this.rbWisenetLPRCamera.UseVisualStyleBackColor = true;
            // 
            // rbLPRServerCamera
            // 
            this.rbLPRServerCamera.AutoSize = true;
            this.rbLPRServerCamera.Location = new System.Drawing.Point(19, 146);
            this.rbLPRServerCamera.Name = "rbLPRServerCamera";
            this.rbLPRServerCamera.Size = new System.Drawing.Size(119, 17);
            this.rbLPRServerCamera.TabIndex = 6;
            this.rbLPRServerCamera.Text = "LPR Server Camera";
            this.rbLPRServerCamera.UseVisualStyleBackColor = true;
            // 
            // rbGateKeeper
            // 
            this.rbGateKeeper.AutoSize = true;
            this.rbGateKeeper.Location = new System.Drawing.Point(19, 123);
            this.rbGateKeeper.Name = "rbGateKeeper";
            this.rbGateKeeper.Size = new System.Drawing.Size(131, 17);
            this.rbGateKeeper.TabIndex = 5;
            this.rbGateKeeper.Text = "GateKeeper Handheld";
            this.rbGateKeeper.UseVisualStyleBackColor = true;
            // 
            // rbDahua
            // 
            this.rbDahua.AutoSize = true;
            this.rbDahua.Location = new System.Drawing.Point(19, 100);
            this.rbDahua.Name = "rbDahua";
            this.rbDahua.Size = new System.Drawing.Size(96, 17);
            this.rbDahua.TabIndex = 4;
            this.rbDahua.Text = "Dahua Camera";
            this.rbDahua.UseVisualStyleBackColor = true;
            // 
            // rbGeoVision
            // 
            this.rbGeoVision.AutoSize = true;
            this.rbGeoVision.Location = new System.Drawing.Point(19, 77);
            this.rbGeoVision.Name = "rbGeoVision";
            this.rbGeoVision.Size = new System.Drawing.Size(112, 17);
            this.rbGeoVision.TabIndex = 3;
            this.rbGeoVision.Text = "GeoVision Camera";
            this.rbGeoVision.UseVisualStyleBackColor = true;
            // 
            // rbTattile
            // 
            this.rbTattile.AutoSize = true;
            this.rbTattile.Location = new System.Drawing.Point(19, 54);
            this.rbTattile.Name = "rbTattile";
            this.rbTattile.Size = new System.Drawing.Size(117, 17);
            this.rbTattile.TabIndex = 2;
            this.rbTattile.Text = "Tattile LPR Camera";
            this.rbTattile.UseVisualStyleBackColor = true;
            // 
            // rbUnvLPRCamera
            // 
            this.rbUnvLPRCamera.AutoSize = true;
            this.rbUnvLPRCamera.Location = new System.Drawing.Point(19, 261);
            this.rbUnvLPRCamera.Name = "rbUnvLPRCamera";
            this.rbUnvLPRCamera.Size = new System.Drawing.Size(84, 17);
            this.rbUnvLPRCamera.TabIndex = 8;
            this.rbUnvLPRCamera.Text = "Unv Camera";
            this.rbUnvLPRCamera.UseVisualStyleBackColor = true;
            // 
            // LPRCameraManufacturerSelectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(192, 337);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "LPRCameraManufacturerSelectionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select LPR Camera";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.RadioButton rbHik;
        private System.Windows.Forms.RadioButton rbTMT;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton rbTattile;
        private System.Windows.Forms.RadioButton rbGeoVision;
        private System.Windows.Forms.RadioButton rbDahua;
        private System.Windows.Forms.RadioButton rbGateKeeper;
        private System.Windows.Forms.RadioButton rbLPRServerCamera;
        private System.Windows.Forms.RadioButton rbWisenetLPRCamera;
        private System.Windows.Forms.RadioButton rbAxisLPRCamera;
        private System.Windows.Forms.RadioButton rbMileSightLPRCamera;
        private System.Windows.Forms.RadioButton rbProvisionLPRCamera;
        private System.Windows.Forms.RadioButton rbUnvLPRCamera;
    }
}
