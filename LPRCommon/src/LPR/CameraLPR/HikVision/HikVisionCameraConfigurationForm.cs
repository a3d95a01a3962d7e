/*
 * Binds one Hikvision camera's settings to a modal dialog. The constructor copies every field of
 * Config into the controls, and btnOK_Click copies them back only when OK is pressed, so Cancel
 * leaves Config unchanged. The three location radio buttons share one handler that enables the
 * controls for the chosen mode. The channel-list, GPS-test and preview buttons read the network
 * fields as currently typed and talk to a HikVisionDevice or viewer without saving first. Image
 * annotation is edited on a separate working object that is written back to Config only on OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using HikVisionSupport;
using LPRCommon.Utility.ErrorHandler;

using LPRCommon.Config;

using System.Security.Cryptography;


namespace LPRCommon.LPR.CameraLPR.HikVision
{
    public partial class HikVisionCameraConfigurationForm : Form
    {
        /// <summary>
        /// Settings object passed in by the caller; read in the constructor and written only by
        /// btnOK_Click.
        /// </summary>
        protected HikVisionLPRCameraConfig Config;
        /// <summary>
        /// Working annotation settings taken from ObjectCopier.Clone, so the annotation checkbox
        /// and setup form never touch Config.ImageAnnotation until OK assigns this object to it.
        /// </summary>
        protected ImageAnnotateSettings localAnnotateSettings;

        public bool RemoteConfig { get; set; }
        /// <summary>
        /// When true, holding the mouse on the Password label reveals the password text.
        /// </summary>
        public bool SuperUser { get; set; }

        public HikVisionCameraConfigurationForm(HikVisionLPRCameraConfig cnf, List<GPSDeviceConfig> gpsdevices)
        {
            Config = cnf;
            RemoteConfig = false;
            SuperUser = false;
            InitializeComponent();

            tbCameraName.Text = Config.CameraName;
            tbCameraID.Text = Config.CameraID;

            tbCentralDBID.Text = Config.CentralDBID;

            tbParam1.Text = Config.Param1;
            tbParam2.Text = Config.Param2;

            tbLatitude.Text = Config.Latitude.ToString();
            tbLongitude.Text = Config.Longitude.ToString();

            tbAddress.Text = Config.Address;
            tbPort.Text = Config.Port.ToString();
            tbUsername.Text = Config.Username;
            tbPassword.Text = Config.Password;

            cbCheckConnectivityViaPing.Checked = Config.CheckConnectivityWithPing;

            // Seeds the channel box with the saved channel as its only item, already selected. The
            // box starts disabled in the designer, so OK can save this channel back unchanged
            // without connecting to the device.
            HikChannel chan = new HikChannel();
            chan.ChannelName = Config.ChannelName;
            chan.ChannelNumber = Config.Channel;
            cbCameras.Items.Add(chan);
            cbCameras.SelectedIndex = 0;

            cbDisabled.Checked = Config.Disabled;

            // The Checked value is set before the prompting handler is subscribed on the next
            // line, so loading a saved true value does not show the line-crossing question.
            cbMissingPlates.Checked = Config.RecordMissingPlates;
            //this will prompt the user to setup the line crossing in the hik vision camera,

            cbMissingPlates.CheckedChanged += new EventHandler(cbMissingPlates_CheckedChanged);
            cbMissingPlates.Visible = false;

            //GPS Devices 
            foreach (GPSDeviceConfig gpsdev in gpsdevices)
            {
                cbGPSDevices.Items.Add(gpsdev);
                // If no device GUID matches, nothing is selected and the combo box stays empty.
                if (Config.GPSDeviceGuid == gpsdev.GUID) //matching GPS Device GUID
                {
                    cbGPSDevices.SelectedItem = gpsdev;
                }
            }


            // Camera GPS takes precedence over a stored device GUID; with neither, static location
            // is used. Setting a radio raises rbUseStaticLocation_CheckedChanged, which sets the
            // initial enabled state of the location controls.
            if (Config.UseCameraGPS)
            {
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


            // Works on a separate annotation object, so pressing Cancel discards annotation edits.
            localAnnotateSettings = ObjectCopier.Clone(Config.ImageAnnotation);
            cbImageAnnotation.Checked = localAnnotateSettings.Enabled;
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;

            if (RemoteConfig)
            {
                btnCameraGPSTest.Enabled = false;
                btnSettings.Enabled = false;
                btnUpdateCameaList.Enabled = false;
                
            }

            
        }

        private void btnUseMap_Click(object sender, EventArgs e)
        {
            // double.TryParse rejects text that is not a number in the current culture, so both
            // boxes must hold valid numbers before the map opens.
            double lat, lng;
            if (!double.TryParse(tbLatitude.Text, out lat) || !double.TryParse(tbLongitude.Text, out lng))
            {
                MessageBox.Show("Please enter a valid latitude and longitude.");
                return;
            }
            LPRCommon.Mapping.MappingGeoCoding mapform = new LPRCommon.Mapping.MappingGeoCoding(lat, lng);
            if (mapform.ShowDialog() == DialogResult.OK)
            {
                tbLatitude.Text = mapform.Latitude.ToString();
                tbLongitude.Text = mapform.Longitude.ToString();
            }
        }

        /// <summary>
        /// Item type for cbCameras; ToString supplies the text the combo box shows.
        /// </summary>
        protected class HikChannel
        {
            public int ChannelNumber;
            public string ChannelName;

            public override string ToString()
            {
                return this.ChannelName;
            }

        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (cbCameras.SelectedIndex < 0)
            {
                // Answering No returns before DialogResult is set, so the dialog stays open.
                if (MessageBox.Show("No channel is selected for the camera, without this it will not work. Continue?", "Error", MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
            }

            Config.CameraName = tbCameraName.Text;
            Config.CameraID = tbCameraID.Text;

            Config.CentralDBID = tbCentralDBID.Text;

            Config.Param1 = tbParam1.Text;
            Config.Param2 = tbParam2.Text;
            // A failed parse keeps the previous value; for example, "abc" in Latitude leaves
            // Config.Latitude as it was.
            float res = 0;
            if (float.TryParse(tbLatitude.Text, out res))
            {
                Config.Latitude = res;
            }
            if (float.TryParse(tbLongitude.Text, out res))
            {
                Config.Longitude = res;
            }

            Config.Address = tbAddress.Text;
            ushort nport;
            // Non-numeric text or a value outside 0 to 65535, such as "70000", fails TryParse and
            // keeps the old port.
            if (ushort.TryParse(tbPort.Text, out nport))
                Config.Port = nport;
            Config.Username = tbUsername.Text;
            Config.Password = tbPassword.Text;

            Config.CheckConnectivityWithPing = cbCheckConnectivityViaPing.Checked;

            localAnnotateSettings.Enabled = cbImageAnnotation.Checked;
            Config.ImageAnnotation = localAnnotateSettings;

            // SelectedIndex is below zero only after btnUpdateCameaList has cleared the list,
            // because the refilled DropDownList has no selection until the user picks one. If the
            // device returned no channels, the list is empty.
            if (cbCameras.SelectedIndex >= 0)
            {
                HikChannel curChannel= cbCameras.SelectedItem as HikChannel; 
                if (curChannel != null)
                {
                    Config.Channel = curChannel.ChannelNumber;
                    Config.ChannelName = curChannel.ChannelName; 
                }
            }

            Config.Disabled = cbDisabled.Checked;
            Config.RecordMissingPlates = cbMissingPlates.Checked;
            Config.UseCameraGPS = rbUseCameraGPS.Checked;

            //GPS STUFF: 

            Config.GPSDeviceGuid = Guid.Empty;

            // The GUID is kept only in device mode. On reopening, an empty GUID together with
            // UseCameraGPS false selects Static Location in the constructor.
            if (rbUseGPSDevice.Checked)
            {
                if (cbGPSDevices.SelectedItem != null)
                {
                    GPSDeviceConfig dev = cbGPSDevices.SelectedItem as GPSDeviceConfig;
                    if (dev != null)
                    {
                        Config.GPSDeviceGuid = dev.GUID;
                    }
                }
            }


            // Setting DialogResult on a modal form closes it and returns OK to ShowDialog's
            // caller.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void cbUseGPS_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the channel list from the device using the typed address, port and credentials.
        /// Each field is only checked for being non-empty. A non-numeric or out-of-range port makes
        /// ushort.Parse throw, which the catch block logs.
        /// </summary>
        private void btnUpdateCameaList_Click(object sender, EventArgs e)
        {
            //connect to the camera and then populate the channel box with the camera channels 
            try
            {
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

                string address = tbAddress.Text;


                ushort port = ushort.Parse(tbPort.Text);

                string username = tbUsername.Text;
                string password = tbPassword.Text;

                //clear the existing channel data

                cbCameras.Items.Clear();

                HikVisionDevice dev = new HikVisionDevice();

                // Device errors during Connect or GetChannels are shown and logged by
                // MyDevice_ErrorEvent. The handler is detached after the calls.
                dev.ErrorEvent += new ErrorEventHandler(MyDevice_ErrorEvent);


                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Connecting to device.");
                if (dev.Connect(address, port, username, password))
                {
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Connection successful.");

                    List<HikVisionChannel> channels = dev.GetChannels();

                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Got list of channels " + channels.Count);
                    foreach (HikVisionChannel channel in channels)
                    {
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Adding channel:" + channel.Name);

                        HikChannel nchan = new HikChannel();

                        nchan.ChannelName = channel.Name;
                        nchan.ChannelNumber = channel.ChannelNumber;

                        cbCameras.Items.Add(nchan); 
                    }
                    // The box is enabled only after a successful connection, so the user can
                    // choose among the fetched channels.
                    cbCameras.Enabled = true; 
                    
                }
                else
                {
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Failed to connect.");
                }




                dev.ErrorEvent -= new ErrorEventHandler(MyDevice_ErrorEvent);
                dev = null;

                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Finished.");



            }
            catch (Exception ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error get camera/channel list.", ex);
            }

        }

        /// <summary>
        /// Shared by the channel-list and GPS-test paths; shows the device's message and logs it
        /// with its description at Info level.
        /// </summary>
        private void MyDevice_ErrorEvent(ErrorLevel Level, string errmsg, string description)
        {
            MessageBox.Show("Error connection to cameras:" + errmsg);
            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, errmsg, null, description);
        }

        /// <summary>
        /// cbDisabled sits outside pnlSettings, so it stays usable after the panel and all its
        /// children are disabled.
        /// </summary>
        private void cbDisabled_CheckedChanged(object sender, EventArgs e)
        {
            //minor optimization to disable the pnl if the camera is disabled.
            pnlSettings.Enabled = !cbDisabled.Checked;

        }

        /// <summary>
        /// Attached in the constructor. Setting Checked to false re-raises this event, but that
        /// pass skips the prompt because Checked is false.
        /// </summary>
        private void cbMissingPlates_CheckedChanged(object sender, EventArgs e)
        {
            if (cbMissingPlates.Checked)
            {
                if (MessageBox.Show("To record missing plates the Line Crossing Event on the camera needs to be set up. Has this been setup?", "Line Crossing Setup", MessageBoxButtons.YesNo) == DialogResult.No) 
                {
                    cbMissingPlates.Checked = false;
                }
            }
        }

        /// <summary>
        /// Reads a position from the camera using the typed connection fields. The latitude and
        /// longitude boxes are filled only when result.Valid is true. OK then saves these values
        /// through float.TryParse, just like a typed static location.
        /// </summary>
        private void btnCameraGPSTest_Click(object sender, EventArgs e)
        {
            try
            {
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

                string address = tbAddress.Text;


                ushort port = ushort.Parse(tbPort.Text); //PORT

                string username = tbUsername.Text;
                string password = tbPassword.Text;
                
                HikVisionDevice dev = new HikVisionDevice();

                dev.ErrorEvent += new ErrorEventHandler(MyDevice_ErrorEvent);


                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Connecting to device.");
                if (dev.Connect(address, port, username, password))
                {
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Connection successful.");

                    HikVisionGPSResult result = dev.GetGPSData();

                    if (result.Valid)
                    {
                        tbLatitude.Text = result.Latitude.ToString();
                        tbLongitude.Text = result.Longitude.ToString();

                    }

                }
                else
                {
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Failed to connect.");
                }




                
                
                
                dev.ErrorEvent -= new ErrorEventHandler(MyDevice_ErrorEvent);
                dev = null;
                
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Finished.");
                

            }
            catch (Exception ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error get GPS data.", ex);
            }
            
        }

        /// <summary>
        /// Wired to all three radio buttons. Switching mode raises it twice, once for the button
        /// being unchecked and once for the one being checked. Both calls read the current Checked
        /// states, so the final enabled state matches the selected mode.
        /// </summary>
        private void rbUseStaticLocation_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUseCameraGPS.Checked)
            {
                tbLatitude.Enabled = false;
                tbLongitude.Enabled = false;
                btnUseMap.Enabled = false;

                btnCameraGPSTest.Enabled = true;
                cbGPSDevices.Enabled = false;


            }
            else if (rbUseStaticLocation.Checked)
            {
                tbLatitude.Enabled = true;
                tbLongitude.Enabled = true;
                btnUseMap.Enabled = true;

                btnCameraGPSTest.Enabled = false;
                cbGPSDevices.Enabled = false;

            }
            else if (rbUseGPSDevice.Checked)
            {
                tbLatitude.Enabled = false;
                tbLongitude.Enabled = false;
                btnUseMap.Enabled = false;

                btnCameraGPSTest.Enabled = false;
                cbGPSDevices.Enabled = true;
            }


        }

        private void cbMissingPlates_CheckedChanged_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens a live preview from a temporary config built only from the connection fields and
        /// channel, so unsaved edits are used and Config is untouched.
        /// </summary>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            
            HikVisionLPRCameraConfig cameraconfig = new HikVisionLPRCameraConfig(); 
            

            cameraconfig.Address= tbAddress.Text;
            ushort nport;
            // On a failed parse the port keeps whatever HikVisionLPRCameraConfig's constructor
            // gives it.
            if (ushort.TryParse(tbPort.Text, out nport))
                cameraconfig.Port = nport;
            cameraconfig.Username = tbUsername.Text;
            cameraconfig.Password = tbPassword.Text;

            if (cbCameras.SelectedIndex >= 0)
            {
                HikChannel curChannel = cbCameras.SelectedItem as HikChannel;
                if (curChannel != null)
                {
                    cameraconfig.Channel = curChannel.ChannelNumber;
                }
            }
            else
            {
                if (MessageBox.Show("No channel is selected for the camera, without this it will not work. Continue?", "Error", MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
            }
            

            HikVisionCameraViewerForm camviewer = new HikVisionCameraViewerForm(cameraconfig); 
            camviewer.ShowDialog();


        }

        /// <summary>
        /// Checking the box with no fields adds one default field at 0,0 with a three-line label.
        /// Unchecking keeps the fields; Enabled is written only in btnOK_Click.
        /// </summary>
        private void cbImageAnnotation_CheckedChanged(object sender, EventArgs e)
        {
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;

            if (cbImageAnnotation.Checked)
            {
                //pre load
                if (localAnnotateSettings.Fields.Count == 0)
                {
                    ImageAnnotationField field = new ImageAnnotationField();
                    field.PositionY = 0;
                    field.PositionX = 0;
                    field.Label = "Pos: %lat %lng" + Environment.NewLine + "Speed: %spd" + Environment.NewLine + "Heading: %hdg";
                    localAnnotateSettings.Fields.Add(field);
                }
            }


        }

        private void btnSetupAnnotation_Click(object sender, EventArgs e)
        {
            // The setup form edits a second working object, so Cancel in that form leaves
            // localAnnotateSettings as it was.
            ImageAnnotateSettings tempsettings = ObjectCopier.Clone(localAnnotateSettings);
            ImageAnnotationSetupForm frm = new ImageAnnotationSetupForm(tempsettings, null);
            
            if (frm.ShowDialog() == DialogResult.OK)
            {
                localAnnotateSettings = tempsettings;
            }
            
        }

        private void lblPassword_MouseDown(object sender, MouseEventArgs e)
        {
            // The null character makes the TextBox show plain text while the mouse is held down on
            // the label.
            if (this.SuperUser)
                tbPassword.PasswordChar = '\0'; //show the plain text
        }

        private void lblPassword_MouseUp(object sender, MouseEventArgs e)
        {
            // Restores the mask character set in the designer.
            if (this.SuperUser)
                tbPassword.PasswordChar = '*';
        }

        private void pnlSettings_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
