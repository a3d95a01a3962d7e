/*
 * Edits a TattileLPRCameraConfig through a modal dialog. The constructor copies each config value
 * into the controls, fills the GPS device list and picks the location mode. OK parses the controls
 * back into the same config object and closes with DialogResult.OK; Cancel closes without writing
 * anything. The location radio buttons choose which position inputs are enabled, and the Disabled
 * checkbox enables or disables the whole settings panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LPRCommon.LPR.CameraLPR.Tattile
{
    public partial class TattileCameraConfigurationForm : Form
    {
        /// <summary>
        /// The object passed to the constructor; only btnOK_Click writes edited values back into
        /// it.
        /// </summary>
        private LPRCommon.Config.TattileLPRCameraConfig Config;
        public bool RemoteConfig { get; set; }
        public bool SuperUser { get; set; }
        public TattileCameraConfigurationForm(LPRCommon.Config.TattileLPRCameraConfig cnf, List<LPRCommon.Config.GPSDeviceConfig> gpsdevices)
        {
            Config = cnf;
            RemoteConfig = false;
            SuperUser = false;
            // Must run before the controls are filled, because it creates them and wires their
            // event handlers.
            InitializeComponent();
            tbCameraName.Text = Config.CameraName;
            tbCameraID.Text = Config.CameraID;
            tbCentralDBID.Text = Config.CentralDBID;
            tbParam1.Text = Config.Param1;
            tbParam2.Text = Config.Param2;
            // Shown with the current culture; btnUseMap_Click and btnOK_Click also parse with the
            // current culture, so the text round-trips.
            tbLatitude.Text = Config.Latitude.ToString();
            tbLongitude.Text = Config.Longitude.ToString();
            tbAddress.Text = Config.Address;
            tbPort.Text = Config.Port.ToString();
            tbLocalAddress.Text = Config.LocalAddress;
            tbLocalPort.Text = Config.LocalPort.ToString();
            // CheckedChanged fires only when the value actually changes, so setting true runs
            // cbDisabled_CheckedChanged and disables the panel, while false keeps the designer
            // default of an enabled panel.
            cbDisabled.Checked = Config.Disabled;
            cbImageAnnotation.Checked = Config.ImageAnnotation.Enabled;

            // Each device is added as an object, so the combo box shows its ToString(); the device
            // whose GUID matches the config is preselected, and if none matches nothing is
            // selected.
            foreach (LPRCommon.Config.GPSDeviceConfig gpsd in gpsdevices)
            {
                cbGPSDevices.Items.Add(gpsd);

                if (Config.GPSDeviceGuid == gpsd.GUID)
                    cbGPSDevices.SelectedItem = gpsd;
            }

            // Camera GPS takes precedence over a stored device GUID, and a non-empty GUID takes
            // precedence over the static point. Checking a button raises CheckedChanged, which
            // enables the matching inputs.
            if (Config.UseCameraGPS)
                rbUseCameraGPS.Checked = true;
            else if (Config.GPSDeviceGuid != Guid.Empty)
                rbUseGPSDevice.Checked = true;
            else
                rbUseStaticLocation.Checked = true;

        }

        private void btnUseMap_Click(object sender, EventArgs e)
        {
            // The map dialog opens at the typed coordinates; nothing happens if the text is not
            // a number, and the result is copied back only when the dialog returns OK.
            double latitude, longitude;
            if (!double.TryParse(tbLatitude.Text, out latitude) || !double.TryParse(tbLongitude.Text, out longitude))
                return;
            LPRCommon.Mapping.MappingGeoCoding mapping = new LPRCommon.Mapping.MappingGeoCoding(latitude, longitude);
            if (mapping.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tbLatitude.Text = mapping.Latitude.ToString();
                tbLongitude.Text = mapping.Longitude.ToString();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            float latitude, longitude;
            UInt16 localPort;
            if (!float.TryParse(tbLatitude.Text, out latitude) || !float.TryParse(tbLongitude.Text, out longitude) || !UInt16.TryParse(tbLocalPort.Text, out localPort))
            {
                MessageBox.Show("Invalid number.");
                return;
            }
            Config.CameraName = tbCameraName.Text;
            Config.CameraID = tbCameraID.Text;
            Config.CentralDBID = tbCentralDBID.Text;
            Config.Param1 = tbParam1.Text;
            Config.Param2 = tbParam2.Text;
            // The numeric fields were parsed before anything was written into Config.
            Config.Latitude = latitude;
            Config.Longitude = longitude;
            Config.ImageAnnotation.Enabled = cbImageAnnotation.Checked;
            Config.Address = tbAddress.Text;
            // The camera port is replaced only when the text parses as 0–65535; otherwise the
            // previous port stays. The local port below was validated at the start.
            UInt16 port = 0;
            if (UInt16.TryParse(tbPort.Text, out port))
                Config.Port = port;
            Config.LocalAddress = tbLocalAddress.Text;
            Config.LocalPort = localPort;
            Config.UseCameraGPS = rbUseCameraGPS.Checked;
            Config.Disabled = cbDisabled.Checked;
            // Cleared first, so a GUID is stored only in device mode with a device selected;
            // choosing static or camera GPS drops any earlier device.
            Config.GPSDeviceGuid = Guid.Empty;
            if(rbUseGPSDevice.Checked && cbGPSDevices.SelectedItem!=null)
            {
                LPRCommon.Config.GPSDeviceConfig gpscnf = cbGPSDevices.SelectedItem as  LPRCommon.Config.GPSDeviceConfig;
                if (gpscnf != null)
                    Config.GPSDeviceGuid = gpscnf.GUID;
            }
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void cbDisabled_CheckedChanged(object sender, EventArgs e)
        {
            // OK, Cancel and this checkbox sit outside the panel, so they stay usable while the
            // panel is disabled.
            pnlSettings.Enabled = !cbDisabled.Checked;
        }

        private void label2_Click(object sender, EventArgs e)
        {


        }

        /// <summary>
        /// Shared by all three radio buttons. It reads their states instead of the sender, so
        /// either of the two events raised by a single switch leaves the inputs consistent.
        /// </summary>
        private void rbUseStaticLocation_CheckedChanged(object sender, EventArgs e)
        {
            if(rbUseCameraGPS.Checked)
            {
                tbLatitude.Enabled = false;
                tbLongitude.Enabled = false;
                btnUseMap.Enabled = false;
                cbGPSDevices.Enabled = false;
            }
            else if (rbUseStaticLocation.Checked)
            {
                tbLatitude.Enabled = true;
                tbLongitude.Enabled = true;
                btnUseMap.Enabled = true;
                cbGPSDevices.Enabled = false;
            }
            else if (rbUseGPSDevice.Checked)
            {
                tbLatitude.Enabled = false;
                tbLongitude.Enabled = false;
                btnUseMap.Enabled = false;
                cbGPSDevices.Enabled = true;
            }
        }

        private void cbImageAnnotation_CheckedChanged(object sender, EventArgs e)
        {
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;
        }

        private void btnSetupAnnotation_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Not Implemented");
        }

        /// <summary>
        /// ToString returns ChannelName so list controls display the name.
        /// </summary>
        protected class HikChannel
        {
            public int ChannelNumber;
            public string ChannelName;
            public override string ToString()
            {
                return ChannelName;
            }
        }
    }
}
