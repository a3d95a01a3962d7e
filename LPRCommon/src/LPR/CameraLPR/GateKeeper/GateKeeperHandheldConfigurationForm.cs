/*
 * Edits a GateKeeperDeviceConfig supplied by the caller in a modal dialog. The constructor fills
 * the controls from that object and keeps the annotation settings returned by ObjectCopier.Clone
 * in a field, so annotation edits go to that field rather than to the config. The Setup button
 * edits a further clone, which replaces the field only when its dialog returns OK. Only
 * btnOK_Click writes back, so Cancel leaves the caller's object as it was.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.LPR.CameraLPR.GateKeeper
{
    public class GateKeeperHandheldConfigurationForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlSettings;
        private System.Windows.Forms.Button btnSetupAnnotation;
        private System.Windows.Forms.TextBox tbDeviceID;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbImageAnnotation;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbParam2;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.TextBox tbCameraName;
        private System.Windows.Forms.TextBox tbParam1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox tbCentralDBID;
        private System.Windows.Forms.TextBox tbCameraID;
        private System.Windows.Forms.CheckBox cbDisabled;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// The caller's object. It is changed in place, and only by btnOK_Click, so the caller sees
        /// the edits through its own reference after a DialogResult of OK.
        /// </summary>
        protected LPRCommon.Config.GateKeeperDeviceConfig Config;
        /// <summary>
        /// Working annotation settings. They are assigned to Config.ImageAnnotation only when OK is
        /// pressed.
        /// </summary>
        protected LPRCommon.Config.ImageAnnotateSettings localAnnotateSettings;
        public bool RemoteConfig { get; set; }

        public bool SuperUser { get; set; }

        public GateKeeperHandheldConfigurationForm(LPRCommon.Config.GateKeeperDeviceConfig cnf)
        {
            Config = cnf;

            RemoteConfig = false;
            SuperUser = false;

            // Must run first, because the controls filled below do not exist until it creates
            // them.
            InitializeComponent();

            //populate the display areas
            tbCameraName.Text = Config.CameraName;
            tbCameraID.Text = Config.CameraID;
            tbCentralDBID.Text = Config.CentralDBID;
            tbParam1.Text = Config.Param1;
            tbParam2.Text = Config.Param2;
            tbDeviceID.Text = Config.DeviceID;

            //copy image annotation settings to local class
            localAnnotateSettings = ObjectCopier.Clone<LPRCommon.Config.ImageAnnotateSettings>(Config.ImageAnnotation);

            // Setting Checked to true raises CheckedChanged, which runs
            // cbImageAnnotation_CheckedChanged and reads localAnnotateSettings.Fields, so the
            // clone above has to be in place before this line.
            cbImageAnnotation.Checked = localAnnotateSettings.Enabled;

            // When true, this raises cbDisabled_CheckedChanged, which disables the settings panel
            // as the dialog opens.
            cbDisabled.Checked = Config.Disabled;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            //copy all values into config
            Config.CameraName = tbCameraName.Text;
            Config.CameraID = tbCameraID.Text;
            Config.CentralDBID = tbCentralDBID.Text;
            Config.Param1 = tbParam1.Text;
            Config.Param2 = tbParam2.Text;
            Config.DeviceID = tbDeviceID.Text;
            Config.Disabled = cbDisabled.Checked;

            // The checkbox alone decides Enabled, whatever the Setup dialog left in it.
            localAnnotateSettings.Enabled = cbImageAnnotation.Checked;
            //copy local changes back to original config class
            Config.ImageAnnotation = localAnnotateSettings;

            // Set to true on every OK, since no control on this form offers it.
            Config.UseCameraGPS = true;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnSetupAnnotation_Click(object sender, EventArgs e)
        {
            // The Setup dialog works on this clone, so cancelling it throws the edits away and
            // leaves localAnnotateSettings unchanged.
            LPRCommon.Config.ImageAnnotateSettings temp = ObjectCopier.Clone<LPRCommon.Config.ImageAnnotateSettings>(localAnnotateSettings);
            //use my own local version
            ImageAnnotationSetupForm dlg = new ImageAnnotationSetupForm(temp, null);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                //if changed, copy changes
                localAnnotateSettings = temp;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void cbImageAnnotation_CheckedChanged(object sender, EventArgs e)
        {
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;

            // Seeds one default field only when annotation is switched on and no fields exist, and
            // unticking never removes it. Ticking for the first time with an empty list adds a
            // single field at 0,0 with a three-line label of position, speed and heading
            // placeholders.
            if (cbImageAnnotation.Checked && localAnnotateSettings.Fields.Count == 0)
            {
                LPRCommon.Config.ImageAnnotationField fld = new LPRCommon.Config.ImageAnnotationField();
                fld.PositionY = 0;
                fld.PositionX = 0;
                fld.Label = "Pos: %lat %lng" + Environment.NewLine + "Speed: %spd" + Environment.NewLine + "Heading: %hdg";
                localAnnotateSettings.Fields.Add(fld);
            }
        }

        private void cbDisabled_CheckedChanged(object sender, EventArgs e)
        {
            // The panel holds every setting except the Disabled box and the OK and Cancel buttons,
            // which stay usable.
            pnlSettings.Enabled = !cbDisabled.Checked;
        }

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
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.tbDeviceID = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSetupAnnotation = new System.Windows.Forms.Button();
            this.cbImageAnnotation = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbParam2 = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.tbCameraName = new System.Windows.Forms.TextBox();
            this.tbParam1 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.tbCentralDBID = new System.Windows.Forms.TextBox();
            this.tbCameraID = new System.Windows.Forms.TextBox();
            this.cbDisabled = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSettings
            // 
            this.pnlSettings.Controls.Add(this.tbDeviceID);
            this.pnlSettings.Controls.Add(this.label1);
            this.pnlSettings.Controls.Add(this.btnSetupAnnotation);
            this.pnlSettings.Controls.Add(this.cbImageAnnotation);
            this.pnlSettings.Controls.Add(this.label6);
            this.pnlSettings.Controls.Add(this.tbParam2);
            this.pnlSettings.Controls.Add(this.label36);
            this.pnlSettings.Controls.Add(this.tbCameraName);
            this.pnlSettings.Controls.Add(this.tbParam1);
            this.pnlSettings.Controls.Add(this.label7);
            this.pnlSettings.Controls.Add(this.label34);
            this.pnlSettings.Controls.Add(this.label35);
            this.pnlSettings.Controls.Add(this.tbCentralDBID);
            this.pnlSettings.Controls.Add(this.tbCameraID);
            this.pnlSettings.Location = new System.Drawing.Point(6, 32);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(450, 171);
            this.pnlSettings.TabIndex = 1;
            // 
            // tbDeviceID
            // 
            this.tbDeviceID.Location = new System.Drawing.Point(108, 137);
            this.tbDeviceID.Name = "tbDeviceID";
            this.tbDeviceID.Size = new System.Drawing.Size(219, 20);
            this.tbDeviceID.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 140);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Device ID";
            // 
            // btnSetupAnnotation
            // 
            this.btnSetupAnnotation.Enabled = false;
            this.btnSetupAnnotation.Location = new System.Drawing.Point(129, 108);
            this.btnSetupAnnotation.Name = "btnSetupAnnotation";
            this.btnSetupAnnotation.Size = new System.Drawing.Size(73, 23);
            this.btnSetupAnnotation.TabIndex = 6;
            this.btnSetupAnnotation.Text = "Setup";
            this.btnSetupAnnotation.UseVisualStyleBackColor = true;
            this.btnSetupAnnotation.Click += new System.EventHandler(this.btnSetupAnnotation_Click);
            // 
            // cbImageAnnotation
            // 
            this.cbImageAnnotation.AutoSize = true;
            this.cbImageAnnotation.Location = new System.Drawing.Point(11, 112);
            this.cbImageAnnotation.Name = "cbImageAnnotation";
            this.cbImageAnnotation.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cbImageAnnotation.Size = new System.Drawing.Size(101, 17);
            this.cbImageAnnotation.TabIndex = 5;
            this.cbImageAnnotation.Text = "Annotate Image";
            this.cbImageAnnotation.UseVisualStyleBackColor = true;
            this.cbImageAnnotation.CheckedChanged += new System.EventHandler(this.cbImageAnnotation_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 7);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Name";
            // 
            // tbParam2
            // 
            this.tbParam2.Location = new System.Drawing.Point(108, 82);
            this.tbParam2.Name = "tbParam2";
            this.tbParam2.Size = new System.Drawing.Size(334, 20);
            this.tbParam2.TabIndex = 4;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(9, 85);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(89, 13);
            this.label36.TabIndex = 7;
            this.label36.Text = "User Parameter 2";
            // 
            // tbCameraName
            // 
            this.tbCameraName.Location = new System.Drawing.Point(108, 4);
            this.tbCameraName.MaxLength = 60;
            this.tbCameraName.Name = "tbCameraName";
            this.tbCameraName.Size = new System.Drawing.Size(334, 20);
            this.tbCameraName.TabIndex = 0;
            // 
            // tbParam1
            // 
            this.tbParam1.Location = new System.Drawing.Point(108, 56);
            this.tbParam1.Name = "tbParam1";
            this.tbParam1.Size = new System.Drawing.Size(334, 20);
            this.tbParam1.TabIndex = 3;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(263, 33);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(69, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "LPR Vault ID";
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(9, 33);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(57, 13);
            this.label34.TabIndex = 9;
            this.label34.Text = "Camera ID";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(9, 59);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(89, 13);
            this.label35.TabIndex = 8;
            this.label35.Text = "User Parameter 1";
            // 
            // tbCentralDBID
            // 
            this.tbCentralDBID.Location = new System.Drawing.Point(343, 30);
            this.tbCentralDBID.Name = "tbCentralDBID";
            this.tbCentralDBID.Size = new System.Drawing.Size(99, 20);
            this.tbCentralDBID.TabIndex = 2;
            // 
            // tbCameraID
            // 
            this.tbCameraID.Location = new System.Drawing.Point(108, 30);
            this.tbCameraID.Name = "tbCameraID";
            this.tbCameraID.Size = new System.Drawing.Size(99, 20);
            this.tbCameraID.TabIndex = 1;
            // 
            // cbDisabled
            // 
            this.cbDisabled.AutoSize = true;
            this.cbDisabled.Location = new System.Drawing.Point(10, 9);
            this.cbDisabled.Name = "cbDisabled";
            this.cbDisabled.Size = new System.Drawing.Size(67, 17);
            this.cbDisabled.TabIndex = 0;
            this.cbDisabled.Text = "Disabled";
            this.cbDisabled.UseVisualStyleBackColor = true;
            this.cbDisabled.CheckedChanged += new System.EventHandler(this.cbDisabled_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(373, 209);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(292, 209);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // GateKeeperHandheldConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(461, 241);
            this.ControlBox = false;
            this.Controls.Add(this.pnlSettings);
            this.Controls.Add(this.cbDisabled);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Name = "GateKeeperHandheldConfigurationForm";
            this.Text = "GateKeeper Handheld Configuration";
            this.pnlSettings.ResumeLayout(false);
            this.pnlSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
