/*
 * Shared dialog for the camera makes whose configuration forms are built in code (GeoVision, TMT,
 * MileSight, Provision, Unv, Wisenet). It shows the settings every LPRCameraConfig has, as the Axis form
 * does: name, IDs, parameters, the location source (static position, the camera's own GPS or a GPS
 * device), image annotation and the disabled flag. A derived form adds its make's connection fields on
 * the "Device" group through AddTextRow and writes them back in SaveDeviceSettings. Nothing reaches the
 * config until OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.UI;

namespace LPRCommon.LPR.CameraLPR
{
    public class LPRCameraConfigFormBase : Form
    {
        public bool RemoteConfig { get; set; }
        public bool SuperUser { get; set; }

        protected LPRCameraConfig CameraConfig;
        /// <summary>
        /// A clone of the config's annotation settings; the checkbox and the annotation dialog work
        /// on it, and it replaces cnf.ImageAnnotation only on OK.
        /// </summary>
        protected ImageAnnotateSettings localAnnotateSettings;

        protected GroupBox gbDevice;
        /// <summary>
        /// Next free row in the Device group; each AddTextRow or AddCheckRow call takes it and
        /// moves it on, so derived forms get rows in call order.
        /// </summary>
        protected int DeviceRows;
        protected TextBox tbCameraName, tbCameraID, tbCentralDBID, tbParam1, tbParam2, tbLatitude, tbLongitude;
        protected RadioButton rbUseStaticLocation, rbUseCameraGPS, rbUseGPSDevice;
        protected ComboBox cbGPSDevices;
        protected Button btnUseMap, btnSetupAnnotation;
        protected CheckBox cbImageAnnotation, cbDisabled;

        /// <summary>
        /// Builds no controls and holds no config.
        /// </summary>
        public LPRCameraConfigFormBase()
        {
        }

        public LPRCameraConfigFormBase(LPRCameraConfig cnf, List<GPSDeviceConfig> gpsdevices, string title, bool cameraHasGPS)
        {
            CameraConfig = cnf;
            SimpleFormLayout.SetupDialog(this, title, 420, 640);

            GroupBox gbCamera = new GroupBox() { Text = "Camera", Location = new Point(8, 8), Size = new Size(404, 160) };
            Controls.Add(gbCamera);
            tbCameraName = SimpleFormLayout.AddTextRow(gbCamera, 0, "Camera Name", cnf.CameraName);
            tbCameraID = SimpleFormLayout.AddTextRow(gbCamera, 1, "Camera ID", cnf.CameraID);
            tbCentralDBID = SimpleFormLayout.AddTextRow(gbCamera, 2, "LPR Vault ID", cnf.CentralDBID);
            tbParam1 = SimpleFormLayout.AddTextRow(gbCamera, 3, "Parameter 1", cnf.Param1);
            tbParam2 = SimpleFormLayout.AddTextRow(gbCamera, 4, "Parameter 2", cnf.Param2);

            // Left empty here; derived constructors run after this one and fill it through
            // AddTextRow and AddCheckRow, within its fixed 200-pixel height.
            gbDevice = new GroupBox() { Text = "Device", Location = new Point(8, 172), Size = new Size(404, 200) };
            Controls.Add(gbDevice);
            DeviceRows = 0;

            GroupBox gbLocation = new GroupBox() { Text = "Location", Location = new Point(8, 376), Size = new Size(404, 170) };
            Controls.Add(gbLocation);
            rbUseStaticLocation = SimpleFormLayout.AddControl(gbLocation, new RadioButton() { Text = "Use Static Location" }, 0, 10, 180);
            tbLatitude = SimpleFormLayout.AddTextRow(gbLocation, 1, "Latitude", cnf.Latitude.ToString(), false, 120);
            tbLongitude = SimpleFormLayout.AddTextRow(gbLocation, 2, "Longitude", cnf.Longitude.ToString(), false, 120);
            btnUseMap = SimpleFormLayout.AddButton(gbLocation, "Map...", 300, SimpleFormLayout.RowY(1), 80, btnUseMap_Click);
            // Camera GPS can be picked only on makes whose form passes cameraHasGPS as true.
            rbUseCameraGPS = SimpleFormLayout.AddControl(gbLocation, new RadioButton() { Text = "Use Camera GPS", Enabled = cameraHasGPS }, 3, 10, 180);
            rbUseGPSDevice = SimpleFormLayout.AddControl(gbLocation, new RadioButton() { Text = "Use GPS Device" }, 4, 10, 150);
            cbGPSDevices = SimpleFormLayout.AddControl(gbLocation, new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList }, 4);
            rbUseStaticLocation.CheckedChanged += rbLocation_CheckedChanged;
            rbUseCameraGPS.CheckedChanged += rbLocation_CheckedChanged;
            rbUseGPSDevice.CheckedChanged += rbLocation_CheckedChanged;

            // A device whose GUID matches the config is preselected; if none matches, the combo
            // stays empty and OK will store Guid.Empty.
            if (gpsdevices != null)
            {
                foreach (GPSDeviceConfig gpsconf in gpsdevices)
                {
                    cbGPSDevices.Items.Add(gpsconf);
                    if (cnf.GPSDeviceGuid == gpsconf.GUID)
                    {
                        cbGPSDevices.SelectedItem = gpsconf;
                    }
                }
            }

            // Same order as the cameras use: camera GPS, then a GPS device, then the static position.
            if (cnf.UseCameraGPS)
            {
                rbUseCameraGPS.Checked = true;
            }
            else if (cnf.GPSDeviceGuid != Guid.Empty)
            {
                rbUseGPSDevice.Checked = true;
            }
            else
            {
                rbUseStaticLocation.Checked = true;
            }
            // Applies the enabled states for whichever option was chosen above.
            rbLocation_CheckedChanged(null, null);

            // A missing annotation setting starts from a new default object; cloning keeps the
            // dialog's edits off the config until OK.
            localAnnotateSettings = ObjectCopier.Clone(cnf.ImageAnnotation ?? new ImageAnnotateSettings());
            cbImageAnnotation = SimpleFormLayout.AddControl(this, new CheckBox() { Text = "Image Annotation", Checked = localAnnotateSettings.Enabled }, 20, 16, 150);
            btnSetupAnnotation = SimpleFormLayout.AddButton(this, "Setup Annotation...", 170, SimpleFormLayout.RowY(20), 140, btnSetupAnnotation_Click);
            // The setup button follows the checkbox, here for the initial state and in
            // cbImageAnnotation_CheckedChanged afterwards.
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;
            cbImageAnnotation.CheckedChanged += cbImageAnnotation_CheckedChanged;

            cbDisabled = SimpleFormLayout.AddControl(this, new CheckBox() { Text = "Disabled", Checked = cnf.Disabled }, 21, 16, 150);

            SimpleFormLayout.AddOkCancel(this, btnOK_Click);
        }

        /// <summary>
        /// Adds one captioned text box to the Device group.
        /// </summary>
        protected TextBox AddTextRow(string caption, string value, bool password = false)
        {
            // The post-increment hands this row the current index: the first call uses row 0, the
            // second row 1.
            return SimpleFormLayout.AddTextRow(gbDevice, DeviceRows++, caption, value, password);
        }

        protected CheckBox AddCheckRow(string caption, bool value)
        {
            return SimpleFormLayout.AddControl(gbDevice, new CheckBox() { Text = caption, Checked = value }, DeviceRows++, SimpleFormLayout.ControlX);
        }

        /// <summary>
        /// Writes the make's own fields back to the config; return false to keep the dialog open.
        /// </summary>
        protected virtual bool SaveDeviceSettings()
        {
            return true;
        }

        /// <summary>
        /// Parses an int field; text that does not parse keeps the current value.
        /// </summary>
        protected static int ParseInt(TextBox tb, int current)
        {
            int v;
            // "8080" gives 8080, while "abc" or an empty box leaves the current value, so a typing
            // slip does not zero a setting.
            return int.TryParse(tb.Text, out v) ? v : current;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The make's fields are saved first, so a derived form that returns false stops the
            // dialog before any common setting is written.
            if (!SaveDeviceSettings())
            {
                return;
            }
            CameraConfig.CameraName = tbCameraName.Text;
            CameraConfig.CameraID = tbCameraID.Text;
            CameraConfig.CentralDBID = tbCentralDBID.Text;
            CameraConfig.Param1 = tbParam1.Text;
            CameraConfig.Param2 = tbParam2.Text;
            float val;
            // Latitude or longitude text that does not parse leaves the stored value as it was.
            if (float.TryParse(tbLatitude.Text, out val))
            {
                CameraConfig.Latitude = val;
            }
            if (float.TryParse(tbLongitude.Text, out val))
            {
                CameraConfig.Longitude = val;
            }
            // The checkbox state goes into the local copy, which then replaces the config's
            // annotation object.
            localAnnotateSettings.Enabled = cbImageAnnotation.Checked;
            CameraConfig.ImageAnnotation = localAnnotateSettings;
            CameraConfig.Disabled = cbDisabled.Checked;
            CameraConfig.UseCameraGPS = rbUseCameraGPS.Checked;
            // Reset first so that only the device option with a device chosen stores a GUID:
            // picking Use GPS Device with nothing selected saves Guid.Empty, and since
            // UseCameraGPS is false the dialog reopens on Use Static Location.
            CameraConfig.GPSDeviceGuid = Guid.Empty;
            GPSDeviceConfig deviceconf = cbGPSDevices.SelectedItem as GPSDeviceConfig;
            if (rbUseGPSDevice.Checked && deviceconf != null)
            {
                CameraConfig.GPSDeviceGuid = deviceconf.GUID;
            }
            DialogResult = DialogResult.OK;
        }

        private void rbLocation_CheckedChanged(object sender, EventArgs e)
        {
            tbLatitude.Enabled = tbLongitude.Enabled = btnUseMap.Enabled = rbUseStaticLocation.Checked;
            cbGPSDevices.Enabled = rbUseGPSDevice.Checked;
        }

        private void btnUseMap_Click(object sender, EventArgs e)
        {
            double lat, lng;
            // TryParse leaves 0 when the text does not parse, so the map then opens at 0, 0.
            double.TryParse(tbLatitude.Text, out lat);
            double.TryParse(tbLongitude.Text, out lng);
            Mapping.MappingGeoCoding gc = new Mapping.MappingGeoCoding(lat, lng);
            if (gc.ShowDialog() == DialogResult.OK)
            {
                // The picked position goes to the text boxes only; it reaches the config through
                // OK.
                tbLatitude.Text = gc.Latitude.ToString();
                tbLongitude.Text = gc.Longitude.ToString();
            }
        }

        private void btnSetupAnnotation_Click(object sender, EventArgs e)
        {
            // A second copy lets Cancel in the annotation dialog discard its edits; on OK the
            // edited copy becomes the local settings.
            ImageAnnotateSettings settings = ObjectCopier.Clone(localAnnotateSettings);
            // No sample image is passed, so the preview draws the labels on a grey frame.
            ImageAnnotationSetupForm frm = new ImageAnnotationSetupForm(settings, null);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                localAnnotateSettings = settings;
            }
        }

        private void cbImageAnnotation_CheckedChanged(object sender, EventArgs e)
        {
            btnSetupAnnotation.Enabled = cbImageAnnotation.Checked;
            // Turning annotation on with no fields seeds one field with position, speed and
            // heading placeholders; it stays in the local settings even if the box is unchecked
            // again.
            if (cbImageAnnotation.Checked && localAnnotateSettings.Fields.Count == 0)
            {
                ImageAnnotationField info = new ImageAnnotationField();
                info.Label = "Pos: %lat %lng" + Environment.NewLine + "Speed: %spd" + Environment.NewLine + "Heading: %hdg";
                localAnnotateSettings.Fields.Add(info);
            }
        }
    }
}
