/*
 * Configuration dialog for a TMT camera: address, port and login, on top of the settings
 * LPRCameraConfigFormBase shows.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Config;

namespace LPRCommon.LPR.CameraLPR.TMT
{
    /// <summary>
    /// The constructor fills four text rows from the config, and SaveDeviceSettings copies their
    /// text back into that same config object, so the edits land in the object the caller passed
    /// in.
    /// </summary>
    public class TMTCameraConfigurationForm : LPRCameraConfigFormBase
    {
        protected TMTLPRCameraConfig Config;
        protected TextBox tbAddress, tbPort, tbUsername, tbPassword;

        public TMTCameraConfigurationForm(TMTLPRCameraConfig cnf, List<GPSDeviceConfig> gpsdevices)
            : base(cnf, gpsdevices, "TMT Camera Configuration", false)
        {
            Config = cnf;
            tbAddress = AddTextRow("Address", cnf.Address);
            tbPort = AddTextRow("Port", cnf.Port.ToString());
            tbUsername = AddTextRow("Username", cnf.Username);
            tbPassword = AddTextRow("Password", cnf.Password, true);
        }

        protected override bool SaveDeviceSettings()
        {
            // Only the address is trimmed; the username and password are stored exactly as typed,
            // spaces included.
            Config.Address = tbAddress.Text.Trim();
            Config.Port = ParseInt(tbPort, Config.Port);
            Config.Username = tbUsername.Text;
            Config.Password = tbPassword.Text;
            // Always returns true, so no entry is rejected here.
            return true;
        }
    }
}
