/*
 * Configuration dialog for a Uniview (Unv) camera: the camera's address, port and login (used by the NETDEV SDK
 * to log in and receive plate alarms), on top of the settings LPRCameraConfigFormBase shows.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Config;

namespace LPRCommon.LPR.CameraLPR.Unv
{
    public class UnvCameraConfigurationForm : LPRCameraConfigFormBase
    {
        protected UnvLPRCameraConfig Config;
        protected TextBox tbAddress, tbPort, tbUsername, tbPassword;

        public UnvCameraConfigurationForm(UnvLPRCameraConfig cnf, List<GPSDeviceConfig> gpsdevices)
            : base(cnf, gpsdevices, "Uniview Camera Configuration", false)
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
