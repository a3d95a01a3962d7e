/*
 * Configuration dialog for a Wisenet camera: the sensor ID the camera sends with each plate event (the
 * data server finds the camera by it), on top of the settings LPRCameraConfigFormBase shows; the camera
 * can supply its own GPS position.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Config;

namespace LPRCommon.LPR.CameraLPR.Wisenet
{
    public class WisenetCameraConfigurationForm : LPRCameraConfigFormBase
    {
        protected WisenetLPRCameraConfig Config;
        protected TextBox tbSensorID;

        public WisenetCameraConfigurationForm(WisenetLPRCameraConfig cnf, List<GPSDeviceConfig> gpsdevices)
            : base(cnf, gpsdevices, "Wisenet Camera Configuration", true)
        {
            Config = cnf;
            tbSensorID = AddTextRow("Sensor ID", cnf.SensorID);
        }

        protected override bool SaveDeviceSettings()
        {
            Config.SensorID = tbSensorID.Text.Trim();
            return true;
        }
    }
}
