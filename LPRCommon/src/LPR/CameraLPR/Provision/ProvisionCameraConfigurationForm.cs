/*
 * Configuration dialog for a Provision camera: the camera's address, port and login (used to subscribe
 * the data server for the camera's alarm messages), on top of the settings LPRCameraConfigFormBase shows.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Config;

namespace LPRCommon.LPR.CameraLPR.Provision
{
    public class ProvisionCameraConfigurationForm : LPRCameraConfigFormBase
    {
        protected ProvisionLPRCameraConfig Config;
        protected TextBox tbAddress, tbPort, tbUsername, tbPassword;

        public ProvisionCameraConfigurationForm(ProvisionLPRCameraConfig cnf, List<GPSDeviceConfig> gpsdevices)
            : base(cnf, gpsdevices, "Provision Camera Configuration", false)
        {
            Config = cnf;
            tbAddress = AddTextRow("Camera Address", cnf.CameraAddress);
            tbPort = AddTextRow("Camera Port", cnf.CameraPort.ToString());
            tbUsername = AddTextRow("Username", cnf.Username);
            tbPassword = AddTextRow("Password", cnf.Password, true);
        }

        protected override bool SaveDeviceSettings()
        {
            Config.CameraAddress = tbAddress.Text.Trim();
            Config.CameraPort = ParseInt(tbPort, Config.CameraPort);
            Config.Username = tbUsername.Text;
            Config.Password = tbPassword.Text;
            return true;
        }
    }
}
