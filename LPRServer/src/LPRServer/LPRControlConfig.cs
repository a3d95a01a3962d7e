/*
 * Copies one CameraConfig into the dialog's controls when the form is built, and copies the
 * controls back into that same config when Apply or Ok is pressed. The parent LPRControl is told
 * to apply the new values only after every field, including the vendor-specific sub-configs, has
 * been written. The video source is stored as a lowercase string, and the selected source tab
 * decides that string on the way back. The detection region dialog writes its polygon into the
 * config directly, outside ApplySettings. Closing the form by any route notifies the parent
 * through ConfigClosed.
 */
using Emgu.CV;
using LPRCommon;
using LPRCommon.Config;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LPRServer
{
    public partial class LPRControlConfig : Form
    {
        /// <summary>
        /// Owning control: ApplySettings calls its ApplySettings after writing the config,
        /// FormClosed calls its ConfigClosed, and the region setup form receives it.
        /// </summary>
        LPRControl cntrlLPR;
        /// <summary>
        /// Camera settings read by the constructor and overwritten by ApplySettings and by the
        /// detection region dialog.
        /// </summary>
        protected CameraConfig config;
        public LPRControlConfig(LPRControl parent, CameraConfig conf)
        {
            InitializeComponent();
            // Outside debug mode the Web Source and Record tabs are removed. Their controls are
            // still loaded below and written back by ApplySettings, so their loaded values
            // round-trip unchanged.
            if (Program.InDebugMode) { }
            else
            {
                tabControlVideoSource.TabPages.Remove(tabPageHTTP);
                tabControl.TabPages.Remove(tabPageRecord);
            }

            cntrlLPR = parent;
            config = conf;

            tbCameraName.Text = config.CameraName;
            tbLatitude.Text = config.Latitude.ToString();
            tbLongitude.Text = config.Longitude.ToString();
            tbRenderFPS.Text = config.RenderFrameRate.ToString();
            tbCameraID.Text = config.CameraID;
            tbCentralDBID.Text = config.CentralDBID;
            tbParam1.Text = config.CameraP1;
            tbParam2.Text = config.CameraP2;
            // When the GPS box is hidden it is never loaded from config and keeps its designer
            // default of unchecked, so ApplySettings then writes UseGPS as false.
            if (!Program.MobileMode)
#pragma warning disable CS0162 // Unreachable code detected
            {
                cbUseGPS.Visible = false;
            }
#pragma warning restore CS0162 // Unreachable code detected
            else
            {
                cbUseGPS.Visible = true;
                cbUseGPS.Checked = config.UseGPS;
            }
            txtIPCameraUserName.Text = config.IPCameraUsername;
            txtIPCameraPassword.Text = config.IPCameraPassword;
            txtIPCameraURL.Text = config.IPCameraURL;


            txtVideoFileName.Text = config.VideoPlaybackFile;

            tbHTTPURL.Text = config.HTTPURL;
            tbHTTPRefreshPeriod.Text = config.HTTPRefreshPeriod.ToString();
            tbHTTPPassword.Text = config.HTTPPassword;
            tbHTTPUsername.Text = config.HTTPUsername;

            tbRecordFileName.Text = config.RecordFile;
            checkBoxSaveToFile.Checked = config.RecordEnabled;

            // The match ignores case. Any unrecognised value, including "local", selects the Local
            // Source tab. VideoSource must not be null here, or ToLower throws.
            switch (config.VideoSource.ToLower())
            {
                case "ipcamera":
                    tabControlVideoSource.SelectedTab = tabPageIPCamera;
                    break;
                case "file":
                    tabControlVideoSource.SelectedTab = tabPageVideoFile;
                    break;
                case "nuuo":
                    tabControlVideoSource.SelectedTab = tabPageNuuoConfig;
                    break;
                case "milestone":
                    tabControlVideoSource.SelectedTab = tabPageMilestoneConfig;
                    break;
                case "cathexis":
                    tabControlVideoSource.SelectedTab = tabPageCathexis;
                    break;
                case "http":
                    tabControlVideoSource.SelectedTab = tabPageHTTP;
                    break;
                case "hik":
                    tabControlVideoSource.SelectedTab = TabPageHik;
                    break;
                case "dahua":
                    tabControlVideoSource.SelectedTab = tabDahua;
                    break;


                default:
                    tabControlVideoSource.SelectedTab = tabPageLocalSource;
                    break;
            }

            // Each vendor control loads its own sub-config here; UpdateConfig in ApplySettings
            // writes it back.
            nuuoVideoServerConfigControl1.SetConfig(config.NuuoConfig);
            milestoneVideoServerControl.SetConfig(config.MilestoneConfig);
            HikVisionVideoServerControl.SetConfig(config.HikConfig);
            CathexisVideoServerControl.SetConfig(config.CathexisConfig);
            DahuaConnectorControl.SetConfig(config.DahuaConfig);



            cbLPREnabled.Checked = config.LPRConfig.enabled;
            tbCountryCode.Text = config.LPRConfig.CountryCode;
            tbMinCharacterHeight.Text = config.LPRConfig.MinimumCharacterHeight.ToString();
            tbMaxCharacterHeight.Text = config.LPRConfig.MaximumCharacterHeight.ToString();
            cbContrastLevel.SelectedItem = config.LPRConfig.ContrastLevel;
            cbPrecisionMode.SelectedItem = config.LPRConfig.PrecisionMode;
            cbBlackOnWhite.Checked = config.LPRConfig.BlackOnWhite;
            cbWhiteOnBlack.Checked = config.LPRConfig.WhiteOnBlack;
            cbDeinterlaceVideo.Checked = config.LPRConfig.DeinterlaceVideo;
            cbVideoIsDeinterlaced.Checked = config.LPRConfig.VideoIsDeinterlaced;
            tbDeviationAngle.Text = config.LPRConfig.DeviationAngle.ToString();
            tbRotationAngle.Text = config.LPRConfig.RotationAngle.ToString();
            tbFPS.Text = config.LPRConfig.FramesPerSecond.ToString();
            tbPlatePresenceTime.Text = config.LPRConfig.PlatePresenceTime.ToString();
            cbPreviousNextFrame.Checked = config.LPRConfig.PreviousNextFrame;
            cbRecordMissingPlates.Checked = config.LPRConfig.RecordMissingPlates;
            tbMinPlateLength.Text = config.LPRConfig.MinimumPlateLength.ToString();
            tbMaxPlateLength.Text = config.LPRConfig.MaximumPlateLength.ToString();
            tbPlateRepeatTimeOut.Text = config.LPRConfig.PlateRepeatTimeOut.ToString();
            // The config holds a fraction and the control holds a percentage, so 0.35 shows as 35.
            // Values outside 0..1 fall outside the NumericUpDown's default 0..100 range, and the
            // assignment throws.
            MotionDetectionLevel.Value = (int)(config.LPRConfig.MotionDetectionLevel * 100);
            // Changing Checked raises CheckedChanged, which is already wired, so the level control
            // is disabled here when dynamic detection is on.
            cbDynamicMotionDetection.Checked = config.LPRConfig.UseMovingAverage;
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void tabControlVideoSource_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        void ApplySettings()
        {
            config.CameraName = tbCameraName.Text;
            // Parsed as double with the current culture, matching the ToString used in the
            // constructor, then narrowed to float.
            config.Latitude = (float)Convert.ToDouble(tbLatitude.Text);
            config.Longitude = (float)Convert.ToDouble(tbLongitude.Text);
            // tbRenderFPS is a NumericUpDown, and its Text is the displayed number.
            config.RenderFrameRate = Convert.ToInt32(tbRenderFPS.Text);
            config.CameraID = tbCameraID.Text;
            config.CentralDBID = tbCentralDBID.Text;
            config.CameraP1 = tbParam1.Text;
            config.CameraP2 = tbParam2.Text;
            config.UseGPS = cbUseGPS.Checked;

            // An index of -1 means no device is chosen, so the stored value is kept.
            config.LocalSource = cmbVideoSource.SelectedIndex >= 0 ? cmbVideoSource.SelectedItem.ToString() : config.LocalSource;
            config.IPCameraURL = txtIPCameraURL.Text;
            config.IPCameraUsername = txtIPCameraUserName.Text;
            config.IPCameraPassword = txtIPCameraPassword.Text;

            config.VideoPlaybackFile = txtVideoFileName.Text;

            config.HTTPURL = tbHTTPURL.Text;
            config.HTTPRefreshPeriod = Convert.ToInt32(tbHTTPRefreshPeriod.Text);
            config.HTTPPassword = tbHTTPPassword.Text;
            config.HTTPUsername = tbHTTPUsername.Text;

            // The visible tab, not the earlier stored value, decides the source. These strings
            // match the constructor's switch, so reopening the dialog selects the same tab.
            if (tabControlVideoSource.SelectedTab == tabPageLocalSource)
                config.VideoSource = "local";
            else if (tabControlVideoSource.SelectedTab == tabPageIPCamera)
                config.VideoSource = "ipcamera";
            else if (tabControlVideoSource.SelectedTab == tabPageVideoFile)
                config.VideoSource = "file";
            else if (tabControlVideoSource.SelectedTab == tabPageNuuoConfig)
                config.VideoSource = "nuuo";
            else if (tabControlVideoSource.SelectedTab == tabPageMilestoneConfig)
                config.VideoSource = "milestone";
            else if (tabControlVideoSource.SelectedTab == tabPageCathexis)
                config.VideoSource = "cathexis";
            else if (tabControlVideoSource.SelectedTab == tabPageHTTP)
                config.VideoSource = "http";
            else if (tabControlVideoSource.SelectedTab == TabPageHik)
                config.VideoSource = "hik";
            else if (tabControlVideoSource.SelectedTab == tabDahua)
                config.VideoSource = "dahua";


            // All vendor sub-configs are written back, whichever source tab is selected.
            nuuoVideoServerConfigControl1.UpdateConfig(config.NuuoConfig);
            milestoneVideoServerControl.UpdateConfig(config.MilestoneConfig);
            HikVisionVideoServerControl.UpdateConfig(config.HikConfig);
            CathexisVideoServerControl.UpdateConfig(config.CathexisConfig);
            DahuaConnectorControl.UpdateConfig(config.DahuaConfig);


            config.RecordVideoCodec = cmbVideoCodec.SelectedIndex >= 0 ? cmbVideoCodec.SelectedItem.ToString() : config.RecordVideoCodec;
            config.RecordFile = tbRecordFileName.Text;
            config.RecordEnabled = checkBoxSaveToFile.Checked;

            config.LPRConfig.enabled = cbLPREnabled.Checked;
            config.LPRConfig.MinimumCharacterHeight = Convert.ToInt32(tbMinCharacterHeight.Text);
            config.LPRConfig.MaximumCharacterHeight = Convert.ToInt32(tbMaxCharacterHeight.Text);
            config.LPRConfig.CountryCode = tbCountryCode.Text;
            config.LPRConfig.BlackOnWhite = cbBlackOnWhite.Checked;
            config.LPRConfig.WhiteOnBlack = cbWhiteOnBlack.Checked;
            config.LPRConfig.ContrastLevel = cbContrastLevel.SelectedItem.ToString();
            config.LPRConfig.PrecisionMode = cbPrecisionMode.SelectedItem.ToString();
            config.LPRConfig.DeinterlaceVideo = cbDeinterlaceVideo.Checked;
            config.LPRConfig.VideoIsDeinterlaced = cbVideoIsDeinterlaced.Checked;
            config.LPRConfig.DeviationAngle = Convert.ToInt32(tbDeviationAngle.Text);
            config.LPRConfig.RotationAngle = Convert.ToInt32(tbRotationAngle.Text);
            config.LPRConfig.FramesPerSecond = Convert.ToInt32(tbFPS.Text);
            config.LPRConfig.PlatePresenceTime = Convert.ToInt32(tbPlatePresenceTime.Text);
            config.LPRConfig.MinimumPlateLength = Convert.ToInt32(tbMinPlateLength.Text);
            config.LPRConfig.MaximumPlateLength = Convert.ToInt32(tbMaxPlateLength.Text);
            config.LPRConfig.PlateRepeatTimeOut = Convert.ToInt32(tbPlateRepeatTimeOut.Text);
            config.LPRConfig.PreviousNextFrame = cbPreviousNextFrame.Checked;
            config.LPRConfig.RecordMissingPlates = cbRecordMissingPlates.Checked;
            // Reverse of the constructor's scaling: 35 becomes 0.35f.
            config.LPRConfig.MotionDetectionLevel = ((float)MotionDetectionLevel.Value)/100.0f;
            config.LPRConfig.UseMovingAverage = cbDynamicMotionDetection.Checked;

            // Runs last, so the parent sees a fully updated config.
            cntrlLPR.ApplySettings();
        }
        private void btnUpate_Click(object sender, EventArgs e)
        {
            ApplySettings();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Only an OK result replaces the path; cancelling leaves the text as it was.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                txtVideoFileName.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Fires for Ok, Cancel and the window's close button alike.
        /// </summary>
        private void LPRControlConfig_FormClosed(object sender, FormClosedEventArgs e)
        {
            cntrlLPR.ConfigClosed();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            ApplySettings();
            // Close raises FormClosed, which calls ConfigClosed on the parent. If ApplySettings
            // throws, the form stays open.
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // Does not undo anything already written by Apply or by the detection region dialog.
            Close();
        }

        private void tbCountryCodeSelect_Click(object sender, EventArgs e)
        {
            // The current codes seed the picker. tbCountryCode is read-only, so this dialog is the
            // only way to change it.
            CountryCodesForm f = new CountryCodesForm(tbCountryCode.Text);
            if (f.ShowDialog() == DialogResult.OK)
            {
                tbCountryCode.Text = f.countryCodes;

            }
        }

        private void btnDetectionRegion_Click(object sender, EventArgs e)
        {
            // On OK the polygon goes straight into config, even if Cancel is pressed later. The
            // parent is not told until the next Apply or Ok.
            LPRRegionSetupForm f = new LPRRegionSetupForm(cntrlLPR);
            f.DetectionPolygon = config.LPRConfig.DetectionPolygon;
            if (f.ShowDialog() == DialogResult.OK)
            {
                config.LPRConfig.DetectionPolygon = f.DetectionPolygon;
            }
        }

        private void tabIPCamera_Click(object sender, EventArgs e)
        {

        }

        private void cbOutOfProcessCamera_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cbDynamicMotionDetection_CheckedChanged(object sender, EventArgs e)
        {
            // The fixed level is disabled while dynamic detection is checked, but its value is
            // still saved by ApplySettings.
            MotionDetectionLevel.Enabled = !cbDynamicMotionDetection.Checked;
        }

        private void btnUseMap_Click(object sender, EventArgs e)
        {
            double lat, lng;
            if (!double.TryParse(tbLatitude.Text, out lat) || !double.TryParse(tbLongitude.Text, out lng))
            {
                MessageBox.Show("Please enter a valid latitude and longitude.");
                return;
            }
            LPRCommon.Mapping.MappingGeoCoding mapForm = new LPRCommon.Mapping.MappingGeoCoding(lat, lng);
            if (mapForm.ShowDialog() == DialogResult.OK)
            {
                tbLatitude.Text = mapForm.Latitude.ToString();
                tbLongitude.Text = mapForm.Longitude.ToString();

            }

        }

        private void cbUseGPS_CheckedChanged(object sender, EventArgs e)
        {
            // With GPS checked, manual coordinates and the map picker are disabled. The boxes'
            // values are still written back by ApplySettings.
            tbLatitude.Enabled = !cbUseGPS.Checked;
            tbLongitude.Enabled = !cbUseGPS.Checked;
            btnUseMap.Enabled = !cbUseGPS.Checked;
        }
    }
}
