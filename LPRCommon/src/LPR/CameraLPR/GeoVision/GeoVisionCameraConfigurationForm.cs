/*
 * Configuration dialog for a GeoVision camera: the camera's address, port, login, SSL flag, the poll
 * period (seconds between /LiveLog.cgi queries) and the plate repeat timeout (seconds a plate is ignored
 * after it was reported), on top of the settings LPRCameraConfigFormBase shows.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Config;

namespace LPRCommon.LPR.CameraLPR.GeoVision
{
    public class GeoVisionCameraConfigurationForm : LPRCameraConfigFormBase
    {
        protected GeoVisionLPRCameraConfig Config;
        protected TextBox tbAddress, tbPort, tbUsername, tbPassword, tbPollPeriod, tbPlateRepeatTimeout;
        protected CheckBox cbUseSSL;

        public GeoVisionCameraConfigurationForm(GeoVisionLPRCameraConfig cnf, List<GPSDeviceConfig> gpsdevices)
            : base(cnf, gpsdevices, "GeoVision Camera Configuration", false)
        {
            Config = cnf;
            tbAddress = AddTextRow("Address", cnf.Address);
            tbPort = AddTextRow("Port", cnf.Port.ToString());
            tbUsername = AddTextRow("Username", cnf.Username);
            tbPassword = AddTextRow("Password", cnf.Password, true);
            cbUseSSL = AddCheckRow("Use SSL", cnf.UseSSL);
            tbPollPeriod = AddTextRow("Poll Period (s)", cnf.PollPeriod.ToString());
            tbPlateRepeatTimeout = AddTextRow("Plate Repeat Timeout (s)", cnf.PlateRepeatTimeout.ToString());
        }

        protected override bool SaveDeviceSettings()
        {
            Config.Address = tbAddress.Text.Trim();
            Config.Port = ParseInt(tbPort, Config.Port);
            Config.Username = tbUsername.Text;
            Config.Password = tbPassword.Text;
            Config.UseSSL = cbUseSSL.Checked;
            Config.PollPeriod = ParseInt(tbPollPeriod, Config.PollPeriod);
            Config.PlateRepeatTimeout = ParseInt(tbPlateRepeatTimeout, Config.PlateRepeatTimeout);
            return true;
        }
    }
}
