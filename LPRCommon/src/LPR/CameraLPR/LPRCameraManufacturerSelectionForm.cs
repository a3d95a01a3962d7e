/*
 * Shows the camera brands as radio buttons in a modal dialog. When OK is pressed it builds a blank
 * configuration object of the matching type in Config, for the caller to read after ShowDialog
 * returns. Cancel closes without touching Config, which leaves it null.
 */
using LPRCommon.Config;
using System;
using System.Windows.Forms;

namespace LPRCommon.LPR.CameraLPR
{
    /// <summary>
    /// Form to select a camera manufacturer.
    /// When shown with dialog.ShowDialog cast the return value to DialogResult to see if the user clicked OK or Cancel.
    /// If they clicked OK then the Config member will contain the new LPR Camera Configuration for the chosen manufacturer.
    /// </summary>
    public partial class LPRCameraManufacturerSelectionForm : Form
    {
        /// <summary>
        /// New Configuration based on what the user has chosen option of.
        /// </summary>
        public LPRCameraConfig Config;

        /// <summary>
        /// Object constructor
        /// </summary>
        public LPRCameraManufacturerSelectionForm()
        {
            // Builds the radio buttons with the Hikvision option checked at first, so one brand is
            // always selected when the form opens.
            InitializeComponent();
        }

        /// <summary>
        /// Called when user clicks Cancel
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Config is not assigned on this path, so callers must check for Cancel before reading
            // it.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Called when user clicks OK
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Config is assigned after Close is called. The caller still sees it because
            // ShowDialog returns only once this handler has finished. All the radio buttons share
            // one panel, so only one is checked and at most one branch below matches.
            this.DialogResult = DialogResult.OK;
            this.Close();
            if (rbHik.Checked)
                Config = new HikVisionLPRCameraConfig();
            if (rbTMT.Checked)
                Config = new TMTLPRCameraConfig();
            if (rbTattile.Checked)
                Config = new TattileLPRCameraConfig();
            if (rbGeoVision.Checked)
                Config = new GeoVisionLPRCameraConfig();
            if (rbDahua.Checked)
                Config = new DahuaLPRCameraConfig();
            if (rbGateKeeper.Checked)
                Config = new GateKeeperDeviceConfig();
            if (rbLPRServerCamera.Checked)
                Config = new LPRServerCameraDeviceConfig();
            if (rbWisenetLPRCamera.Checked)
                Config = new WisenetLPRCameraConfig();
            if (rbAxisLPRCamera.Checked)
                Config = new AxisLPRCameraConfig();
            if (rbAxisLPRCamera.Checked)
                Config = new AxisLPRCameraConfig();
            if (rbMileSightLPRCamera.Checked)
                Config = new MileSightLPRCameraConfig();
            if (rbProvisionLPRCamera.Checked)
                Config = new ProvisionLPRCameraConfig();
            if (rbUnvLPRCamera.Checked)
                Config = new UnvLPRCameraConfig();

        }
    }
}
