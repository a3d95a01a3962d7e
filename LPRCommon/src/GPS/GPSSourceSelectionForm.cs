/*
 * First step of adding a GPS source to the data server configuration: the user picks the kind of
 * source and Config returns a new, empty configuration object of that kind.
 */
using System;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.UI;

namespace LPRCommon.GPS
{
    public class GPSSourceSelectionForm : Form
    {
        /// <summary>
        /// Holds null until OK is pressed; after OK it holds a new configuration object of the
        /// chosen kind, carrying only its constructor's defaults.
        /// </summary>
        public GPSDeviceConfig Config { get; protected set; }

        protected RadioButton rbHikVision, rbWindows, rbStatic, rbMikrotik, rbTeltonika;

        public GPSSourceSelectionForm()
        {
            Config = null;
            SimpleFormLayout.SetupDialog(this, "Select GPS Source", 300, 200);
            // HikVision starts checked so that one choice is already selected when the dialog
            // opens.
            rbHikVision = SimpleFormLayout.AddControl(this, new RadioButton() { Text = "HikVision Device GPS", Checked = true }, 0, 20, 250);
            rbWindows = SimpleFormLayout.AddControl(this, new RadioButton() { Text = "Windows Location" }, 1, 20, 250);
            rbStatic = SimpleFormLayout.AddControl(this, new RadioButton() { Text = "Static Location" }, 2, 20, 250);
            rbMikrotik = SimpleFormLayout.AddControl(this, new RadioButton() { Text = "Mikrotik HTTP" }, 3, 20, 250);
            rbTeltonika = SimpleFormLayout.AddControl(this, new RadioButton() { Text = "Teltonika Router GPS" }, 4, 20, 250);
            SimpleFormLayout.AddOkCancel(this, btnOK_Click);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Each branch constructs a fresh object, so pressing OK again replaces any earlier
            // one; if no button were checked, Config would keep its previous value.
            if (rbHikVision.Checked)
                Config = new HikVisionGPSDeviceConfig();
            else if (rbWindows.Checked)
                Config = new WindowsGPSDeviceConfig();
            else if (rbStatic.Checked)
                Config = new StaticGPSDeviceConfig();
            else if (rbMikrotik.Checked)
                Config = new MikrotikGPSDeviceConfig();
            else if (rbTeltonika.Checked)
                Config = new TeltonikaGPSDeviceConfig();
            // DialogResult becomes OK whichever branch ran, which closes the dialog when it is
            // shown modally.
            DialogResult = DialogResult.OK;
        }
    }
}
