/*
 * Edits one DahuaLPRCameraConfig in place. The constructor copies its values into the controls,
 * and btnOK_Click writes them back; Cancel leaves the object untouched. Image annotation settings
 * are edited on a cloned working copy, which reaches the config only on OK. The channel list
 * starts with the stored channel. "Update Channel List" can replace that list by briefly
 * connecting a temporary camera with the typed login. Three radio buttons pick the location source
 * and share one handler that enables the matching inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.Mapping;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPR.CameraLPR.Dahua
{
    public class DahuaCameraConfigurationForm : Form
    {
        /// <summary>
        /// The caller's object. Nothing is written to it until btnOK_Click runs.
        /// </summary>
        protected LPRCommon.Config.DahuaLPRCameraConfig Config;
        /// <summary>
        /// Working copy of the annotation settings. It is cloned here and cloned again before each
        /// setup dialog, so edits stay local until OK assigns this object to
        /// Config.ImageAnnotation.
        /// </summary>
        protected ImageAnnotateSettings localAnnotateSettings;
        public bool RemoteConfig { get; set; }
        /// <summary>
        /// Gates the press-to-reveal behaviour on the Password label.
        /// </summary>
        public bool SuperUser { get; set; }

        public DahuaCameraConfigurationForm(LPRCommon.Config.DahuaLPRCameraConfig cnf, List<GPSDeviceConfig> gpsdevices)
        {
            this.Config = cnf;

            RemoteConfig = false;
            SuperUser = false;

            // Must run before the control assignments below. It also hooks the CheckedChanged
            // handlers, so later Checked assignments in this constructor fire them.
            InitializeComponent();

            tbCameraName.Text = Config.CameraName;
            tbCameraID.Text = Config.CameraID;
            tbCentralDBID.Text = Config.CentralDBID;
            tbParam1.Text = Config.Param1;
            tbParam2.Text = Config.Param2;
            tbLatitude.Text = Config.Latitude.ToString();
            tbLongitude.Text = Config.Longitude.ToString();

            // Cloned so that toggling or editing annotation here never changes
            // Config.ImageAnnotation before OK.
            localAnnotateSettings = ObjectCopier.Clone<ImageAnnotateSettings>(Config.ImageAnnotation);
            // If this turns the box on while the settings have no fields,
            // cbImageAnnotation_CheckedChanged adds the default caption field.
            cbImageAnnotation.Checked = localAnnotateSettings.Enabled;
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;

            tbAddress.Text = Config.Address;
            tbPort.Text = Config.Port.ToString();
            tbUsername.Text = Config.Username;
            tbPassword.Text = Config.Password;

            // Seeds the list with the stored channel so index 0 exists. OK then saves the same
            // channel back unless the list is refreshed. cbCameras stays disabled until a
            // successful refresh.
            DahuaLPRCameraClass.ChannelDetails channel = new DahuaLPRCameraClass.ChannelDetails();
            channel.Name = Config.ChannelName;
            channel.CameraNumber = Config.ChannelNumber;
            cbCameras.Items.Add(channel);
            cbCameras.SelectedIndex = 0;

            cbDisabled.Checked = Config.Disabled;

            // Selects the device whose GUID matches the stored one. If there is no match, nothing
            // is selected; if several match, the last one wins.
            foreach (GPSDeviceConfig device in gpsdevices)
            {
                cbGPSDevices.Items.Add(device);
                if (Config.GPSDeviceGuid == device.GUID)
                {
                    cbGPSDevices.SelectedItem = device;
                }
            }

            // Camera GPS takes priority, then a non-empty device GUID, then static location. A
            // stored GUID whose device is missing from the list still selects the device option,
            // with an empty combo box.
            if (Config.UseCameraGPS)
            {
                rbUseCameraGPS.Checked = true;
            } else if (Config.GPSDeviceGuid != Guid.Empty)
            {
                rbUseGPSDevice.Checked = true;
            } else
            {
                rbUseStaticLocation.Checked = true;
            }

            if (RemoteConfig)
            {
                btnSettings.Enabled = false;
                btnUpdateCameraList.Enabled = false;
            }
        }

        /// <summary>
        /// Port is overwritten only when the text parses as 0–65535; otherwise the previous value
        /// stays. GPSDeviceGuid is cleared first and set only for the device option with a
        /// selection. Static and camera-GPS modes therefore save Guid.Empty, which the constructor
        /// reads back as "not device".
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // float.TryParse uses the current culture, the same culture ToString used to fill these
            // boxes.
            float latitude, longitude;
            if (!float.TryParse(tbLatitude.Text, out latitude) || !float.TryParse(tbLongitude.Text, out longitude))
            {
                MessageBox.Show("Please enter a valid latitude and longitude.");
                return;
            }

            // After a successful refresh, items are added but none is selected, so the index is
            // -1. The user must pick a channel or answer this prompt. Choosing Yes saves without
            // changing the stored channel.
            if (cbCameras.SelectedIndex < 0)
            {
                if (MessageBox.Show("No channel is selected for the camera, without this it will not work. Continue?", "Error", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
            }

            Config.CameraName = tbCameraName.Text;
            Config.CameraID = tbCameraID.Text;
            Config.CentralDBID = tbCentralDBID.Text;
            Config.Param1 = tbParam1.Text;
            Config.Param2 = tbParam2.Text;
            Config.Latitude = latitude;
            Config.Longitude = longitude;
            Config.Address = tbAddress.Text;
            ushort port;
            if (UInt16.TryParse(tbPort.Text, out port))
            {
                Config.Port = port;
            }
            Config.Username = tbUsername.Text;
            Config.Password = tbPassword.Text;
            Config.UseCameraGPS = rbUseCameraGPS.Checked;
            Config.Disabled = cbDisabled.Checked;
            localAnnotateSettings.Enabled = cbImageAnnotation.Checked;
            // Assigns the working copy itself, not a clone. Config and localAnnotateSettings then
            // refer to the same object.
            Config.ImageAnnotation = localAnnotateSettings;
            Config.GPSDeviceGuid = Guid.Empty;
            if (rbUseGPSDevice.Checked == true && cbGPSDevices.SelectedItem != null)
            {
                var device = cbGPSDevices.SelectedItem as GPSDeviceConfig;
                if (device != null)
                {
                    Config.GPSDeviceGuid = device.GUID;
                }
            }

            Config.ImageAnnotation.Enabled = cbImageAnnotation.Checked;

            if (cbCameras.SelectedIndex >= 0)
            {
                var cam = cbCameras.SelectedItem as DahuaLPRCameraClass.ChannelDetails;
                if (cam != null)
                {
                    Config.ChannelNumber = cam.CameraNumber;
                    Config.ChannelName = cam.Name;
                }
            }

            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void btnUseMap_Click(object sender, EventArgs e)
        {
            // Opens the map at the current box values. The chosen coordinates are copied back only
            // if that dialog returns OK.
            double mapLatitude, mapLongitude;
            if (!System.Double.TryParse(tbLatitude.Text, out mapLatitude) || !System.Double.TryParse(tbLongitude.Text, out mapLongitude))
            {
                MessageBox.Show("Please enter a valid latitude and longitude.");
                return;
            }
            var map = new MappingGeoCoding(mapLatitude, mapLongitude);
            if (map.ShowDialog() == DialogResult.OK)
            {
                tbLatitude.Text = map.Latitude.ToString();
                tbLongitude.Text = map.Longitude.ToString();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void btnSetupAnnotation_Click(object sender, EventArgs e)
        {
            // The setup dialog edits a fresh clone, and the clone replaces the working copy only
            // on OK. A cancelled setup therefore keeps the earlier edits intact.
            ImageAnnotateSettings annotateSettings = ObjectCopier.Clone<ImageAnnotateSettings>(localAnnotateSettings);

            var form = new ImageAnnotationSetupForm(annotateSettings, null);
            if (form.ShowDialog() == DialogResult.OK)
            {
                localAnnotateSettings = annotateSettings;
            }
        }

        /// <summary>
        /// Shared by all three radio buttons. It fires both for the button being unchecked and for
        /// the one being checked. Because the chain reads the current state, the order of those
        /// calls does not matter. If no button is checked, nothing changes. The camera GPS button
        /// is hidden but can still be checked by the constructor.
        /// </summary>
        private void rbUseStaticLocation_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUseCameraGPS.Checked == true)
            {
                this.tbLatitude.Enabled = false;
                this.tbLongitude.Enabled = false;
                this.btnUseMap.Enabled = false;
                this.cbGPSDevices.Enabled = false;
            } else if (rbUseStaticLocation.Checked == true)
            {
                this.tbLatitude.Enabled = true;
                this.tbLongitude.Enabled = true;
                this.btnUseMap.Enabled = true;
                this.cbGPSDevices.Enabled = false;
            } else if (rbUseGPSDevice.Checked == true)
            {
                this.tbLatitude.Enabled = false;
                this.tbLongitude.Enabled = false;
                this.btnUseMap.Enabled = false;
                this.cbGPSDevices.Enabled = true;
            }
        }

        private void cbImageAnnotation_CheckedChanged(object sender, EventArgs e)
        {
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;
            // Adds a default caption at 0,0 with position, speed and heading placeholders. This
            // happens only when the list is empty, so re-checking the box never duplicates fields.
            if (cbImageAnnotation.Checked == true && localAnnotateSettings.Fields.Count == 0)
            {
                ImageAnnotationField f = new ImageAnnotationField();
                f.PositionY = 0;
                f.PositionX = 0;
                f.Label = "Pos: %lat %lng" + Environment.NewLine + "Speed: %spd" + Environment.NewLine + "Heading: %hdg";
                localAnnotateSettings.Fields.Add(f);
            }
        }

        private void cbDisabled_CheckedChanged(object sender, EventArgs e)
        {
            // cbDisabled, OK and Cancel sit outside pnlSettings, so they stay usable while every
            // other setting is greyed out.
            this.pnlSettings.Enabled = !cbDisabled.Checked;
        }

        /// <summary>
        /// Validates address, username, password and port in that order. Each must be non-empty,
        /// and the first failure shows a message and stops. The temporary config carries only
        /// address, port and login. A port that fails to parse keeps the default from
        /// DahuaLPRCameraConfig. Exceptions are logged, not shown.
        /// </summary>
        private void btnUpdateCameraList_Click(object sender, EventArgs e)
        {
            try
            {
                //start the camera in isolation, get the channel info, then shut it down
                if (tbAddress.Text.Length == 0)
                {
                    MessageBox.Show("Please enter a valid server/DVR address.");
                    return;
                }
                if (tbUsername.Text.Length == 0)
                {
                    MessageBox.Show("Please enter a valid username.");
                    return;
                }
                if (tbPassword.Text.Length == 0)
                {
                    MessageBox.Show("Please enter a valid password.");
                    return;
                }
                if (tbPort.Text.Length == 0)
                {
                    MessageBox.Show("Please enter a valid port.");
                    return;
                }

                var cnf = new DahuaLPRCameraConfig();
                cnf.Address = tbAddress.Text;
                ushort port;
                if (UInt16.TryParse(tbPort.Text, out port))
                {
                    cnf.Port = port;
                }
                cnf.Username = tbUsername.Text;
                cnf.Password = tbPassword.Text;

                // Cleared before connecting. A failed connection leaves the list empty, so OK will
                // show the no-channel prompt.
                cbCameras.Items.Clear();
                DahuaLPRCameraClass dahuaLPRCamera = new DahuaLPRCameraClass(cnf, null);
                dahuaLPRCamera.Start();

                if (dahuaLPRCamera.IsCameraConnected())
                {
                    foreach (DahuaLPRCameraClass.ChannelDetails channel in dahuaLPRCamera.GetCameraList())
                    {
                        cbCameras.Items.Add(channel);
                    }
                    cbCameras.Enabled = true;

                    // Shutdown is called only on the connected branch.
                    dahuaLPRCamera.Shutdown();
                } else
                {
                    MessageBox.Show("Unable to connect to camera" + Environment.NewLine + dahuaLPRCamera.LastErrorMessage, "Error Connecting", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            } catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Error get camera/channel list.", ex);
            }
        }

        private void cbCameras_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// While the mouse is held on the Password label, PasswordChar '\0' shows the text in plain
        /// form. Releasing the mouse restores '*' in label4_MouseUp.
        /// </summary>
        private void label4_MouseDown(object sender, MouseEventArgs e)
        {
            if (SuperUser)
            {
                this.tbPassword.PasswordChar = '\0';
            }
        }

        private void label4_MouseUp(object sender, MouseEventArgs e)
        {
            if (SuperUser)
            {
                this.tbPassword.PasswordChar = '*';
            }
        }

        /// <summary>
        /// Designer container released by Dispose. InitializeComponent never assigns it, so the
        /// null check skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out all controls and hooks their events. Controls whose Enabled state is
        /// not set here start enabled until the radio-button and checkbox handlers adjust them.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbDisabled = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.tbParam2 = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.tbCameraName = new System.Windows.Forms.TextBox();
            this.tbParam1 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.tbCentralDBID = new System.Windows.Forms.TextBox();
            this.tbCameraID = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbImageAnnotation = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbUseCameraGPS = new System.Windows.Forms.RadioButton();
            this.rbUseGPSDevice = new System.Windows.Forms.RadioButton();
            this.btnUseMap = new System.Windows.Forms.Button();
            this.cbGPSDevices = new System.Windows.Forms.ComboBox();
            this.label28 = new System.Windows.Forms.Label();
            this.rbUseStaticLocation = new System.Windows.Forms.RadioButton();
            this.tbLatitude = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.tbLongitude = new System.Windows.Forms.TextBox();
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.btnSetupAnnotation = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnUpdateCameraList = new System.Windows.Forms.Button();
            this.cbCameras = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            this.pnlSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbDisabled
            // 
            this.cbDisabled.AutoSize = true;
            this.cbDisabled.Location = new System.Drawing.Point(22, 5);
            this.cbDisabled.Name = "cbDisabled";
            this.cbDisabled.Size = new System.Drawing.Size(67, 17);
            this.cbDisabled.TabIndex = 27;
            this.cbDisabled.Text = "Disabled";
            this.cbDisabled.UseVisualStyleBackColor = true;
            this.cbDisabled.CheckedChanged += new System.EventHandler(this.cbDisabled_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(398, 436);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 25;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tbParam2
            // 
            this.tbParam2.Location = new System.Drawing.Point(118, 82);
            this.tbParam2.Name = "tbParam2";
            this.tbParam2.Size = new System.Drawing.Size(334, 20);
            this.tbParam2.TabIndex = 3;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(19, 85);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(89, 13);
            this.label36.TabIndex = 7;
            this.label36.Text = "User Parameter 2";
            // 
            // tbCameraName
            // 
            this.tbCameraName.Location = new System.Drawing.Point(118, 4);
            this.tbCameraName.MaxLength = 60;
            this.tbCameraName.Name = "tbCameraName";
            this.tbCameraName.Size = new System.Drawing.Size(334, 20);
            this.tbCameraName.TabIndex = 0;
            // 
            // tbParam1
            // 
            this.tbParam1.Location = new System.Drawing.Point(118, 56);
            this.tbParam1.Name = "tbParam1";
            this.tbParam1.Size = new System.Drawing.Size(334, 20);
            this.tbParam1.TabIndex = 2;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(273, 33);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(69, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "LPR Vault ID";
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(19, 33);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(57, 13);
            this.label34.TabIndex = 9;
            this.label34.Text = "Camera ID";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(19, 59);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(89, 13);
            this.label35.TabIndex = 8;
            this.label35.Text = "User Parameter 1";
            // 
            // tbCentralDBID
            // 
            this.tbCentralDBID.Location = new System.Drawing.Point(353, 30);
            this.tbCentralDBID.Name = "tbCentralDBID";
            this.tbCentralDBID.Size = new System.Drawing.Size(99, 20);
            this.tbCentralDBID.TabIndex = 1;
            // 
            // tbCameraID
            // 
            this.tbCameraID.Location = new System.Drawing.Point(118, 30);
            this.tbCameraID.Name = "tbCameraID";
            this.tbCameraID.Size = new System.Drawing.Size(99, 20);
            this.tbCameraID.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(317, 436);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 26;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cbImageAnnotation
            // 
            this.cbImageAnnotation.AutoSize = true;
            this.cbImageAnnotation.Location = new System.Drawing.Point(22, 112);
            this.cbImageAnnotation.Name = "cbImageAnnotation";
            this.cbImageAnnotation.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cbImageAnnotation.Size = new System.Drawing.Size(101, 17);
            this.cbImageAnnotation.TabIndex = 28;
            this.cbImageAnnotation.Text = "Annotate Image";
            this.cbImageAnnotation.UseVisualStyleBackColor = true;
            this.cbImageAnnotation.CheckedChanged += new System.EventHandler(this.cbImageAnnotation_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(19, 7);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Name";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbUseCameraGPS);
            this.groupBox2.Controls.Add(this.rbUseGPSDevice);
            this.groupBox2.Controls.Add(this.btnUseMap);
            this.groupBox2.Controls.Add(this.cbGPSDevices);
            this.groupBox2.Controls.Add(this.label28);
            this.groupBox2.Controls.Add(this.rbUseStaticLocation);
            this.groupBox2.Controls.Add(this.tbLatitude);
            this.groupBox2.Controls.Add(this.label29);
            this.groupBox2.Controls.Add(this.tbLongitude);
            this.groupBox2.Location = new System.Drawing.Point(3, 141);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(460, 106);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Location";
            // 
            // rbUseCameraGPS
            // 
            this.rbUseCameraGPS.AutoSize = true;
            this.rbUseCameraGPS.Location = new System.Drawing.Point(9, 48);
            this.rbUseCameraGPS.Name = "rbUseCameraGPS";
            this.rbUseCameraGPS.Size = new System.Drawing.Size(108, 17);
            this.rbUseCameraGPS.TabIndex = 25;
            this.rbUseCameraGPS.TabStop = true;
            this.rbUseCameraGPS.Text = "Use Camera GPS";
            this.rbUseCameraGPS.UseVisualStyleBackColor = true;
            this.rbUseCameraGPS.Visible = false;
            this.rbUseCameraGPS.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
            // 
            // rbUseGPSDevice
            // 
            this.rbUseGPSDevice.AutoSize = true;
            this.rbUseGPSDevice.Location = new System.Drawing.Point(9, 73);
            this.rbUseGPSDevice.Name = "rbUseGPSDevice";
            this.rbUseGPSDevice.Size = new System.Drawing.Size(106, 17);
            this.rbUseGPSDevice.TabIndex = 26;
            this.rbUseGPSDevice.TabStop = true;
            this.rbUseGPSDevice.Text = "Use GPS Device";
            this.rbUseGPSDevice.UseVisualStyleBackColor = true;
            this.rbUseGPSDevice.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
            // 
            // btnUseMap
            // 
            this.btnUseMap.Location = new System.Drawing.Point(369, 19);
            this.btnUseMap.Name = "btnUseMap";
            this.btnUseMap.Size = new System.Drawing.Size(75, 48);
            this.btnUseMap.TabIndex = 1;
            this.btnUseMap.Text = "Use Google Maps";
            this.btnUseMap.UseVisualStyleBackColor = true;
            this.btnUseMap.Click += new System.EventHandler(this.btnUseMap_Click);
            // 
            // cbGPSDevices
            // 
            this.cbGPSDevices.FormattingEnabled = true;
            this.cbGPSDevices.Location = new System.Drawing.Point(219, 73);
            this.cbGPSDevices.Name = "cbGPSDevices";
            this.cbGPSDevices.Size = new System.Drawing.Size(225, 21);
            this.cbGPSDevices.TabIndex = 27;
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(216, 22);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(45, 13);
            this.label28.TabIndex = 0;
            this.label28.Text = "Latitude";
            // 
            // rbUseStaticLocation
            // 
            this.rbUseStaticLocation.AutoSize = true;
            this.rbUseStaticLocation.Location = new System.Drawing.Point(9, 22);
            this.rbUseStaticLocation.Name = "rbUseStaticLocation";
            this.rbUseStaticLocation.Size = new System.Drawing.Size(96, 17);
            this.rbUseStaticLocation.TabIndex = 25;
            this.rbUseStaticLocation.TabStop = true;
            this.rbUseStaticLocation.Text = "Static Location";
            this.rbUseStaticLocation.UseVisualStyleBackColor = true;
            this.rbUseStaticLocation.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
            // 
            // tbLatitude
            // 
            this.tbLatitude.Location = new System.Drawing.Point(273, 19);
            this.tbLatitude.Name = "tbLatitude";
            this.tbLatitude.Size = new System.Drawing.Size(90, 20);
            this.tbLatitude.TabIndex = 0;
            this.tbLatitude.Text = "0";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(217, 48);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(54, 13);
            this.label29.TabIndex = 0;
            this.label29.Text = "Longitude";
            // 
            // tbLongitude
            // 
            this.tbLongitude.Location = new System.Drawing.Point(273, 45);
            this.tbLongitude.Name = "tbLongitude";
            this.tbLongitude.Size = new System.Drawing.Size(90, 20);
            this.tbLongitude.TabIndex = 2;
            this.tbLongitude.Text = "0";
            // 
            // pnlSettings
            // 
            this.pnlSettings.Controls.Add(this.btnSetupAnnotation);
            this.pnlSettings.Controls.Add(this.groupBox1);
            this.pnlSettings.Controls.Add(this.cbImageAnnotation);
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
            this.pnlSettings.Location = new System.Drawing.Point(10, 28);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(470, 402);
            this.pnlSettings.TabIndex = 28;
            // 
            // btnSetupAnnotation
            // 
            this.btnSetupAnnotation.Location = new System.Drawing.Point(139, 108);
            this.btnSetupAnnotation.Name = "btnSetupAnnotation";
            this.btnSetupAnnotation.Size = new System.Drawing.Size(73, 23);
            this.btnSetupAnnotation.TabIndex = 29;
            this.btnSetupAnnotation.Text = "Setup";
            this.btnSetupAnnotation.UseVisualStyleBackColor = true;
            this.btnSetupAnnotation.Click += new System.EventHandler(this.btnSetupAnnotation_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnSettings);
            this.groupBox1.Controls.Add(this.btnUpdateCameraList);
            this.groupBox1.Controls.Add(this.cbCameras);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.tbAddress);
            this.groupBox1.Controls.Add(this.tbPassword);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbUsername);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbPort);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(3, 250);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(460, 140);
            this.groupBox1.TabIndex = 25;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Network Settings";
            // 
            // btnSettings
            // 
            this.btnSettings.Location = new System.Drawing.Point(374, 100);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(75, 23);
            this.btnSettings.TabIndex = 23;
            this.btnSettings.Text = "Preview";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Visible = false;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnUpdateCameraList
            // 
            this.btnUpdateCameraList.Location = new System.Drawing.Point(254, 100);
            this.btnUpdateCameraList.Name = "btnUpdateCameraList";
            this.btnUpdateCameraList.Size = new System.Drawing.Size(114, 23);
            this.btnUpdateCameraList.TabIndex = 20;
            this.btnUpdateCameraList.Text = "Update Channel List";
            this.btnUpdateCameraList.UseVisualStyleBackColor = true;
            this.btnUpdateCameraList.Click += new System.EventHandler(this.btnUpdateCameraList_Click);
            // 
            // cbCameras
            // 
            this.cbCameras.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCameras.Enabled = false;
            this.cbCameras.FormattingEnabled = true;
            this.cbCameras.Location = new System.Drawing.Point(97, 102);
            this.cbCameras.Name = "cbCameras";
            this.cbCameras.Size = new System.Drawing.Size(136, 21);
            this.cbCameras.TabIndex = 21;
            this.cbCameras.SelectedIndexChanged += new System.EventHandler(this.cbCameras_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 105);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(46, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "Channel";
            // 
            // tbAddress
            // 
            this.tbAddress.Location = new System.Drawing.Point(97, 19);
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new System.Drawing.Size(219, 20);
            this.tbAddress.TabIndex = 5;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(345, 71);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(99, 20);
            this.tbPassword.TabIndex = 8;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(246, 74);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Password";
            this.label4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label4_MouseDown);
            this.label4.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label4_MouseUp);
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(97, 71);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(112, 20);
            this.tbUsername.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Address";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 74);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Username";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(97, 45);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(77, 20);
            this.tbPort.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Port";
            // 
            // DahuaCameraConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(486, 470);
            this.Controls.Add(this.cbDisabled);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pnlSettings);
            this.Name = "DahuaCameraConfigurationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "DahuaCameraConfigurationForm";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.pnlSettings.ResumeLayout(false);
            this.pnlSettings.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Controls created in InitializeComponent. pnlSettings holds every control except
        /// cbDisabled, btnOK and btnCancel.
        /// </summary>
        private System.Windows.Forms.CheckBox cbDisabled;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox tbParam2;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.TextBox tbCameraName;
        private System.Windows.Forms.TextBox tbParam1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox tbCentralDBID;
        private System.Windows.Forms.TextBox tbCameraID;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox cbImageAnnotation;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbUseCameraGPS;
        private System.Windows.Forms.RadioButton rbUseGPSDevice;
        private System.Windows.Forms.Button btnUseMap;
        private System.Windows.Forms.ComboBox cbGPSDevices;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.RadioButton rbUseStaticLocation;
        private System.Windows.Forms.TextBox tbLatitude;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox tbLongitude;
        private System.Windows.Forms.Panel pnlSettings;
        private System.Windows.Forms.Button btnSetupAnnotation;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tbAddress;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Button btnUpdateCameraList;
        private System.Windows.Forms.ComboBox cbCameras;
        private System.Windows.Forms.Label label5;
    }
}
