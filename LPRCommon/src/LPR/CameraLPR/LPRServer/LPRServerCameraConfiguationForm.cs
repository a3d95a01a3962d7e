/*
 * Shows one LPR server camera's settings in a dialog and writes the edits back into the same
 * LPRServerCameraDeviceConfig object the caller passed in. The constructor copies the config into
 * the controls. Only btnOK_Click writes values back, so Cancel leaves the config as it was.
 * Annotation settings are edited on cloned copies and only replace the config's copy on OK. The
 * three location radio buttons map to two config fields: UseCameraGPS and GPSDeviceGuid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using LPRCommon.Config;
using LPRCommon.GPS;
using LPRCommon.Mapping;

namespace LPRCommon.LPR.CameraLPR.LPRServer
{
    /// <summary>
    /// Configuration form for an LPR Server camera device
    /// </summary>
    public class LPRServerCameraConfiguationForm : Form
    {
        /// <summary>
        /// Object with the settings
        /// </summary>
        protected LPRServerCameraDeviceConfig Config;
        /// <summary>
        /// Working copy of the annotation settings, cloned from Config so that edits stay out of
        /// the config until OK assigns this object to Config.ImageAnnotation.
        /// </summary>
        protected ImageAnnotateSettings localAnnotateSettings;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlSettings;
        private System.Windows.Forms.TextBox tbGUID;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSetupAnnotation;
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
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbUseGPSDevice;
        private System.Windows.Forms.ComboBox cbGPSDevices;
        private System.Windows.Forms.RadioButton rbUseCameraGPS;
        private System.Windows.Forms.Button btnUseMap;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.RadioButton rbUseStaticLocation;
        private System.Windows.Forms.TextBox tbLatitude;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox tbLongitude;
        private System.Windows.Forms.Button btnGenerate;

        /// <summary>
        /// Indicates the remote config flag
        /// </summary>
        public bool RemoteConfig { get; set; }
        public bool SuperUser { get; set; }

        /// <summary>
        /// Creates a new instance of this configuration form
        /// </summary>
        /// <param name="cnf">Settings</param>
        public LPRServerCameraConfiguationForm(LPRServerCameraDeviceConfig cnf, List<GPSDeviceConfig> gpsdevices)
        {
            Config = cnf;

            RemoteConfig = false;
            SuperUser = false;
            // Must run first, because the controls filled in below are created there.
            InitializeComponent();

            // These strings go into the boxes as they are; MaxLength 60 on tbCameraName limits
            // only what the user types, so a longer stored name is still shown in full and saved
            // back in full on OK.
            tbCameraName.Text = Config.CameraName;
            tbCameraID.Text = Config.CameraID;
            tbCentralDBID.Text = Config.CentralDBID;
            tbParam1.Text = Config.Param1;
            tbParam2.Text = Config.Param2;

            // Written with the current culture's ToString, which matches the culture btnOK_Click
            // uses to parse them back.
            tbLatitude.Text = Config.Latitude.ToString();
            tbLongitude.Text = Config.Longitude.ToString();
            // Guid.ToString gives the hyphenated 36-character form, which Guid.TryParse in
            // btnOK_Click accepts, so an untouched GUID always passes the check on OK.
            tbGUID.Text = Config.DeviceGuid.ToString();

            cbDisabled.Checked = Config.Disabled;

            // The clone has to be made before cbImageAnnotation.Checked is set below, because the
            // CheckedChanged handler reads localAnnotateSettings.Fields and would find null
            // otherwise.
            localAnnotateSettings = ObjectCopier.Clone(Config.ImageAnnotation);
            // The CheckedChanged handler is already wired, so setting Checked to true here runs
            // it, and that can add a default field if Fields is empty.
            cbImageAnnotation.Checked = localAnnotateSettings.Enabled;
            // Keeps the Setup button in step with the box even when no CheckedChanged event fired,
            // which happens when Checked stays false.
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;

            // The combo holds the GPSDeviceConfig objects themselves, and the one whose GUID
            // matches is preselected; with no match, nothing is selected.
            foreach (GPSDeviceConfig o in gpsdevices)
            {
                // No DisplayMember is set, so the combo shows each device through its ToString.
                cbGPSDevices.Items.Add(o);
                // If several devices share the GUID, each match overwrites the selection, so the
                // last one stays selected.
                if (Config.GPSDeviceGuid == o.GUID)
                {
                    cbGPSDevices.SelectedItem = o;
                }
            }

            // Camera GPS takes precedence, then a non-empty device GUID, else static; e.g.
            // UseCameraGPS false with GPSDeviceGuid empty selects Static Location.
            if (Config.UseCameraGPS)
            {
                // The three radio buttons share groupBox2, so checking one clears the other two.
                rbUseCameraGPS.Checked = true;
            }
            else if (Config.GPSDeviceGuid != Guid.Empty)
            {
                rbUseGPSDevice.Checked = true;
            }
            else
            {
                rbUseStaticLocation.Checked = true;
            }
        }

        /// <summary>
        /// Opens the map picker at the coordinates now typed, and on OK only rewrites the two text
        /// boxes; Config changes only when the main OK parses them.
        /// </summary>
        private void btnUseMap_Click(object sender, EventArgs e)
        {
            double lat;
            double lng;
            // On unparsable text TryParse yields 0, so the map dialog then opens at 0,0.
            double.TryParse(tbLatitude.Text, out lat);
            double.TryParse(tbLongitude.Text, out lng);
            MappingGeoCoding frm = new MappingGeoCoding(lat, lng);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                tbLatitude.Text = frm.Latitude.ToString();
                tbLongitude.Text = frm.Longitude.ToString();
            }
        }

        /// <summary>
        /// Copies every control back into Config, validating only the GUID; the other text fields
        /// are stored as typed and the coordinates only when they parse.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Checked first; on a bad GUID the handler returns before the other fields are copied
            // and the dialog stays open.
            Guid deviceGuid;
            if (Guid.TryParse(tbGUID.Text, out deviceGuid) == false)
            {
                MessageBox.Show("GUID is in the wrong format, please correct", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Config.DeviceGuid = deviceGuid;
            Config.CameraName = tbCameraName.Text;
            Config.CameraID = tbCameraID.Text;
            Config.CentralDBID = tbCentralDBID.Text;
            Config.Param1 = tbParam1.Text;
            Config.Param2 = tbParam2.Text;

            // Text that does not parse keeps the config's previous value; e.g. "abc" leaves
            // Latitude unchanged rather than setting 0.
            float lat = 0;
            // Coordinates are stored as float, which keeps about seven significant digits, so
            // extra decimal places typed or returned by the map may be rounded away.
            if (float.TryParse(tbLatitude.Text, out lat))
            {
                Config.Latitude = lat;
            }
            float lon = 0;
            if (float.TryParse(tbLongitude.Text, out lon))
            {
                Config.Longitude = lon;
            }

            // The checkbox decides Enabled, overriding whatever value the setup dialog left in the
            // copy.
            localAnnotateSettings.Enabled = cbImageAnnotation.Checked;
            // From here the config and this form share the same annotation object.
            Config.ImageAnnotation = localAnnotateSettings;

            Config.Disabled = cbDisabled.Checked;
            // True only when Use Camera GPS is the checked button; the device and static choices
            // both store false.
            Config.UseCameraGPS = rbUseCameraGPS.Checked;
            // Cleared first so that choosing static location or camera GPS removes an earlier
            // device. If "Use GPS Device" is checked with no device selected, the GUID stays
            // empty, and reopening the form then shows Static Location.
            Config.GPSDeviceGuid = Guid.Empty;
            if (rbUseGPSDevice.Checked && cbGPSDevices.SelectedItem != null)
            {
                // The as cast yields null for an item that is not a GPSDeviceConfig, and the GUID
                // then stays empty.
                GPSDeviceConfig gpsconfig = cbGPSDevices.SelectedItem as GPSDeviceConfig;
                if (gpsconfig != null)
                {
                    Config.GPSDeviceGuid = gpsconfig.GUID;
                }
            }
            // OK tells the caller that Config now holds the edits.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Nothing is written to Config here, and the cloned annotation settings are dropped along
        /// with the form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Runs on both checking and unchecking; unchecking only disables Setup and keeps any
        /// existing fields, so they return if annotation is switched back on.
        /// </summary>
        private void cbImageAnnotation_CheckedChanged(object sender, EventArgs e)
        {
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;
            // When annotation is switched on with no fields, a default field is added at the
            // top-left corner, with position, speed and heading placeholders on separate lines.
            if (cbImageAnnotation.Checked && localAnnotateSettings.Fields.Count == 0)
            {
                ImageAnnotationField newField = new ImageAnnotationField();
                newField.PositionY = 0;
                newField.PositionX = 0;
                newField.Label = "Pos: %lat %lng" + Environment.NewLine + "Speed: %spd" + Environment.NewLine + "Heading: %hdg";
                localAnnotateSettings.Fields.Add(newField);
            }
        }

        private void btnSetupAnnotation_Click(object sender, EventArgs e)
        {
            // A second clone, so cancelling the setup dialog throws away its edits and keeps the
            // working copy.
            ImageAnnotateSettings temp = ObjectCopier.Clone<ImageAnnotateSettings>(localAnnotateSettings);
            // The setup form edits temp in place, and localAnnotateSettings is not touched unless
            // that dialog returns OK.
            ImageAnnotationSetupForm iasf = new ImageAnnotationSetupForm(temp, null);
            if (iasf.ShowDialog() == DialogResult.OK)
            {
                // Replaces the working copy with the edited clone; Config still holds its own copy
                // until the main OK.
                localAnnotateSettings = temp;
            }
        }

        private void btnGenerate_Click(object sender, EventArgs e)
        {
            // Only fills the text box; the GUID reaches Config when OK validates and parses it.
            Guid id = Guid.NewGuid();
            tbGUID.Text = id.ToString();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when Dispose is called with disposing true and the
            // container exists; base.Dispose then releases the form and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the Click handlers of the map, Setup, OK, Cancel and
        /// Generate buttons plus the annotation CheckedChanged handler. The radio buttons and combo
        /// get no handlers, so the location choice is only read in btnOK_Click. The latitude and
        /// longitude boxes start as "0" until the constructor overwrites them. ControlBox is false,
        /// so the dialog has no title-bar close box and is normally closed through OK or Cancel,
        /// which set DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbUseGPSDevice = new System.Windows.Forms.RadioButton();
            this.cbGPSDevices = new System.Windows.Forms.ComboBox();
            this.rbUseCameraGPS = new System.Windows.Forms.RadioButton();
            this.btnUseMap = new System.Windows.Forms.Button();
            this.label28 = new System.Windows.Forms.Label();
            this.rbUseStaticLocation = new System.Windows.Forms.RadioButton();
            this.tbLatitude = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.tbLongitude = new System.Windows.Forms.TextBox();
            this.tbGUID = new System.Windows.Forms.TextBox();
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
            this.btnGenerate = new System.Windows.Forms.Button();
            this.pnlSettings.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSettings
            // 
            this.pnlSettings.Controls.Add(this.btnGenerate);
            this.pnlSettings.Controls.Add(this.groupBox2);
            this.pnlSettings.Controls.Add(this.tbGUID);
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
            this.pnlSettings.Location = new System.Drawing.Point(8, 35);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(450, 309);
            this.pnlSettings.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbUseGPSDevice);
            this.groupBox2.Controls.Add(this.cbGPSDevices);
            this.groupBox2.Controls.Add(this.rbUseCameraGPS);
            this.groupBox2.Controls.Add(this.btnUseMap);
            this.groupBox2.Controls.Add(this.label28);
            this.groupBox2.Controls.Add(this.rbUseStaticLocation);
            this.groupBox2.Controls.Add(this.tbLatitude);
            this.groupBox2.Controls.Add(this.label29);
            this.groupBox2.Controls.Add(this.tbLongitude);
            this.groupBox2.Location = new System.Drawing.Point(9, 163);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(433, 139);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Location";
            // 
            // rbUseGPSDevice
            // 
            this.rbUseGPSDevice.AutoSize = true;
            this.rbUseGPSDevice.Location = new System.Drawing.Point(16, 110);
            this.rbUseGPSDevice.Name = "rbUseGPSDevice";
            this.rbUseGPSDevice.Size = new System.Drawing.Size(106, 17);
            this.rbUseGPSDevice.TabIndex = 6;
            this.rbUseGPSDevice.TabStop = true;
            this.rbUseGPSDevice.Text = "Use GPS Device";
            this.rbUseGPSDevice.UseVisualStyleBackColor = true;
            // 
            // cbGPSDevices
            // 
            this.cbGPSDevices.FormattingEnabled = true;
            this.cbGPSDevices.Location = new System.Drawing.Point(200, 109);
            this.cbGPSDevices.Name = "cbGPSDevices";
            this.cbGPSDevices.Size = new System.Drawing.Size(224, 21);
            this.cbGPSDevices.TabIndex = 7;
            // 
            // rbUseCameraGPS
            // 
            this.rbUseCameraGPS.AutoSize = true;
            this.rbUseCameraGPS.Location = new System.Drawing.Point(16, 79);
            this.rbUseCameraGPS.Name = "rbUseCameraGPS";
            this.rbUseCameraGPS.Size = new System.Drawing.Size(108, 17);
            this.rbUseCameraGPS.TabIndex = 4;
            this.rbUseCameraGPS.TabStop = true;
            this.rbUseCameraGPS.Text = "Use Camera GPS";
            this.rbUseCameraGPS.UseVisualStyleBackColor = true;
            // 
            // btnUseMap
            // 
            this.btnUseMap.Location = new System.Drawing.Point(349, 19);
            this.btnUseMap.Name = "btnUseMap";
            this.btnUseMap.Size = new System.Drawing.Size(73, 48);
            this.btnUseMap.TabIndex = 3;
            this.btnUseMap.Text = "Use Google Maps";
            this.btnUseMap.UseVisualStyleBackColor = true;
            this.btnUseMap.Click += new System.EventHandler(this.btnUseMap_Click);
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(196, 24);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(45, 13);
            this.label28.TabIndex = 0;
            this.label28.Text = "Latitude";
            // 
            // rbUseStaticLocation
            // 
            this.rbUseStaticLocation.AutoSize = true;
            this.rbUseStaticLocation.Location = new System.Drawing.Point(16, 24);
            this.rbUseStaticLocation.Name = "rbUseStaticLocation";
            this.rbUseStaticLocation.Size = new System.Drawing.Size(96, 17);
            this.rbUseStaticLocation.TabIndex = 0;
            this.rbUseStaticLocation.TabStop = true;
            this.rbUseStaticLocation.Text = "Static Location";
            this.rbUseStaticLocation.UseVisualStyleBackColor = true;
            // 
            // tbLatitude
            // 
            this.tbLatitude.Location = new System.Drawing.Point(253, 21);
            this.tbLatitude.Name = "tbLatitude";
            this.tbLatitude.Size = new System.Drawing.Size(90, 20);
            this.tbLatitude.TabIndex = 1;
            this.tbLatitude.Text = "0";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(197, 50);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(54, 13);
            this.label29.TabIndex = 0;
            this.label29.Text = "Longitude";
            // 
            // tbLongitude
            // 
            this.tbLongitude.Location = new System.Drawing.Point(253, 47);
            this.tbLongitude.Name = "tbLongitude";
            this.tbLongitude.Size = new System.Drawing.Size(90, 20);
            this.tbLongitude.TabIndex = 2;
            this.tbLongitude.Text = "0";
            // 
            // tbGUID
            // 
            this.tbGUID.Location = new System.Drawing.Point(108, 137);
            this.tbGUID.Name = "tbGUID";
            this.tbGUID.Size = new System.Drawing.Size(244, 20);
            this.tbGUID.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 140);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "GUID";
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
            this.cbDisabled.Location = new System.Drawing.Point(12, 12);
            this.cbDisabled.Name = "cbDisabled";
            this.cbDisabled.Size = new System.Drawing.Size(67, 17);
            this.cbDisabled.TabIndex = 0;
            this.cbDisabled.Text = "Disabled";
            this.cbDisabled.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(383, 350);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(302, 350);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnGenerate
            // 
            this.btnGenerate.Location = new System.Drawing.Point(356, 135);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(75, 23);
            this.btnGenerate.TabIndex = 12;
            this.btnGenerate.Text = "Generate";
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
            // 
            // LPRServerCameraConfiguationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(469, 381);
            this.ControlBox = false;
            this.Controls.Add(this.pnlSettings);
            this.Controls.Add(this.cbDisabled);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "LPRServerCameraConfiguationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "LPR Server Camera Configuation";
            this.pnlSettings.ResumeLayout(false);
            this.pnlSettings.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
