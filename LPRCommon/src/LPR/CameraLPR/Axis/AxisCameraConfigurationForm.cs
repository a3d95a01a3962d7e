/*
 * Lets the user edit one Axis plate camera's settings in a modal dialog. The constructor copies
 * the passed config into the controls and picks a location radio button. That fires a shared
 * handler, which enables the latitude, longitude, map or GPS device controls that match the
 * choice. Annotation settings are edited on a separate working object, so nothing reaches the
 * config until OK. btnOK_Click then writes every control back; Cancel leaves the config untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.LPR.CameraLPR.Axis
{
	
	public class AxisCameraConfigurationForm : Form
	{
		public bool RemoteConfig { get; set; }
		public bool SuperUser { get; set; }

		/// <summary>
		/// The object passed to the constructor. Only btnOK_Click writes into it.
		/// </summary>
		protected Config.AxisLPRCameraConfig Config;
		/// <summary>
		/// Working annotation settings, taken from ObjectCopier.Clone of Config.ImageAnnotation.
		/// They are assigned back to Config only when OK is pressed.
		/// </summary>
		protected Config.ImageAnnotateSettings localAnnotateSettings;

		private IContainer components;
		private Panel pnlSettings;
		private Button btnSetupAnnotation;
		private CheckBox cbImageAnnotation;
		private GroupBox groupBox1;

		private TextBox tbSensorID;
		private Label label1;
		private Label label6;
		private GroupBox groupBox2;
		private RadioButton rbUseGPSDevice;
		private ComboBox cbGPSDevices;
		private RadioButton rbUseCameraGPS;
		private Button btnUseMap;
		private Label label28;
		private RadioButton rbUseStaticLocation;
		private TextBox tbLatitude;
		private Label label29;
		private TextBox tbLongitude;
		private TextBox tbParam2;
		private Label label36;
		private TextBox tbCameraName;
		private TextBox tbParam1;
		private Label label7;
		private Label label34;
		private Label label35;
		private TextBox tbCentralDBID;
		private TextBox tbCameraID;
		private CheckBox cbDisabled;
		private Button btnCancel;
		private Button btnOK;

		public AxisCameraConfigurationForm(Config.AxisLPRCameraConfig cnf, List<Config.GPSDeviceConfig> gpsdevices)
		{
			this.Config = cnf;
			// Must run before the controls are filled below. Setting Checked on cbDisabled and on
			// the radio buttons fires their CheckedChanged handlers here, so the panel and the
			// location controls start in the right enabled state.
			InitializeComponent();

			this.tbCameraName.Text = this.Config.CameraName;
			this.tbCameraID.Text = this.Config.CameraID;
			this.tbCentralDBID.Text = this.Config.CentralDBID;
			this.tbParam1.Text = this.Config.Param1;
			this.tbParam2.Text = this.Config.Param2;
			// Shown with the current culture, which float.TryParse in btnOK_Click also uses, so
			// both sides expect the same decimal separator.
			this.tbLatitude.Text = this.Config.Latitude.ToString();
			this.tbLongitude.Text = this.Config.Longitude.ToString();
			this.tbSensorID.Text = this.Config.SensorID;
			this.cbDisabled.Checked = this.Config.Disabled;

			// Every device is listed, and the one whose GUID matches the config is preselected.
			// With no match the combo box stays unselected.
			foreach (Config.GPSDeviceConfig gpsconf in gpsdevices)
			{
				this.cbGPSDevices.Items.Add(gpsconf);
				if (this.Config.GPSDeviceGuid == gpsconf.GUID)
				{
					this.cbGPSDevices.SelectedItem = gpsconf;
				}
			}

			// Camera GPS wins over a saved device GUID, and a device GUID wins over static
			// coordinates. NewDetectionResult in the camera class uses the same order.
			if (this.Config.UseCameraGPS)
			{
				this.rbUseCameraGPS.Checked = true;
			}
			else if (this.Config.GPSDeviceGuid != Guid.Empty)
			{
				this.rbUseGPSDevice.Checked = true;
			}
			else
			{
				this.rbUseStaticLocation.Checked = true;
			}

			// Must be assigned before cbImageAnnotation.Checked is set, because setting it fires
			// cbImageAnnotation_CheckedChanged, which reads localAnnotateSettings.Fields.
			this.localAnnotateSettings = ObjectCopier.Clone(this.Config.ImageAnnotation);
			this.cbImageAnnotation.Checked = localAnnotateSettings.Enabled;
			this.btnSetupAnnotation.Enabled = this.cbImageAnnotation.Checked;
		}

		private void btnSetupAnnotation_Click(object sender, EventArgs e)
		{
			// The setup dialog edits a second clone, so a cancelled setup leaves
			// localAnnotateSettings as it was.
			Config.ImageAnnotateSettings settings = ObjectCopier.Clone(this.localAnnotateSettings);
			ImageAnnotationSetupForm frm = new ImageAnnotationSetupForm(settings, null);
			if (frm.ShowDialog() == DialogResult.OK)
			{
				this.localAnnotateSettings = settings;
			}
		}

		private void btnUseMap_Click(object sender, EventArgs e)
		{
			// Opens the map picker at the coordinates currently in the text boxes. The chosen
			// point is copied back only when the picker returns OK.
			double lat, lng;
			if (!double.TryParse(this.tbLatitude.Text, out lat) || !double.TryParse(this.tbLongitude.Text, out lng))
			{
				return;
			}
			Mapping.MappingGeoCoding gc = new Mapping.MappingGeoCoding(lat, lng);
			if (gc.ShowDialog() == DialogResult.OK)
			{
				this.tbLatitude.Text = gc.Latitude.ToString();
				this.tbLongitude.Text = gc.Longitude.ToString();
			}
		}
		private void btnOK_Click(object sender, EventArgs e)
		{
			this.Config.CameraName = this.tbCameraName.Text;
			this.Config.CameraID = this.tbCameraID.Text;
			this.Config.CentralDBID = this.tbCentralDBID.Text;
			this.Config.Param1 = this.tbParam1.Text;
			this.Config.Param2 = this.tbParam2.Text;

			// Text that does not parse leaves the stored latitude unchanged instead of setting it
			// to zero; longitude below follows the same rule.
			float val = 0;
			if (float.TryParse(this.tbLatitude.Text, out val))
			{
				this.Config.Latitude = val;
			}

			float val2 = 0;
			if (float.TryParse(this.tbLongitude.Text, out val2))
			{
				this.Config.Longitude = val2;
			}
			Config.SensorID = tbSensorID.Text.Trim();
			this.localAnnotateSettings.Enabled = this.cbImageAnnotation.Checked;
			this.Config.ImageAnnotation = this.localAnnotateSettings;
			Config.Disabled = cbDisabled.Checked;

			this.Config.UseCameraGPS = this.rbUseCameraGPS.Checked;
			// Cleared first, so a GUID is saved only when the device option is chosen and a device
			// is selected. If the device radio is checked with no selection, Guid.Empty is saved
			// and the dialog reopens on Static Location.
			this.Config.GPSDeviceGuid = Guid.Empty;

			if (this.rbUseGPSDevice.Checked && this.cbGPSDevices.SelectedItem != null)
			{
				Config.GPSDeviceConfig deviceconf = this.cbGPSDevices.SelectedItem as Config.GPSDeviceConfig;
				if (deviceconf != null)
				{
					this.Config.GPSDeviceGuid = deviceconf.GUID;
				}
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void cbImageAnnotation_CheckedChanged(object sender, EventArgs e)
		{
			this.btnSetupAnnotation.Enabled = this.cbImageAnnotation.Checked;
			// When annotation is switched on and there are no fields, one default field at
			// position 0,0 with a three-line label is added. That field stays even if the box is
			// unchecked again.
			if (cbImageAnnotation.Checked && localAnnotateSettings.Fields.Count == 0)
			{
				Config.ImageAnnotationField info = new Config.ImageAnnotationField();
				info.PositionY = 0;
				info.PositionX = 0;
				info.Label = "Pos: %lat %lng" + Environment.NewLine + "Speed: %spd" + Environment.NewLine + "Heading: %hdg";
				localAnnotateSettings.Fields.Add(info);
			}
		}

		private void cbDisabled_CheckedChanged(object sender, EventArgs e)
		{
			// cbDisabled sits outside pnlSettings, so it stays usable while the other settings are
			// greyed out.
			pnlSettings.Enabled = !cbDisabled.Checked;
		}

		private void rbUseStaticLocation_CheckedChanged(object sender, EventArgs e)
		{
			// Shared by all three location radio buttons. Checking one raises the event for both
			// the newly checked and the unchecked button, so the state is taken from whichever
			// button is checked, not from sender.
			if (this.rbUseCameraGPS.Checked)
			{
				this.tbLatitude.Enabled = false;
				this.tbLongitude.Enabled = false;
				this.btnUseMap.Enabled = false;
				this.cbGPSDevices.Enabled = false;
			}
			else if (this.rbUseStaticLocation.Checked)
			{
				this.tbLatitude.Enabled = true;
				this.tbLongitude.Enabled = true;
				this.btnUseMap.Enabled = true;
				this.cbGPSDevices.Enabled = false;
			}
			else if (this.rbUseGPSDevice.Checked)
			{
				this.tbLatitude.Enabled = false;
				this.tbLongitude.Enabled = false;
				this.btnUseMap.Enabled = false;
				this.cbGPSDevices.Enabled = true;
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlSettings = new System.Windows.Forms.Panel();
			this.btnSetupAnnotation = new System.Windows.Forms.Button();
			this.cbImageAnnotation = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tbSensorID = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.rbUseGPSDevice = new System.Windows.Forms.RadioButton();
			this.cbGPSDevices = new System.Windows.Forms.ComboBox();
			this.rbUseCameraGPS = new System.Windows.Forms.RadioButton();
			this.btnUseMap = new System.Windows.Forms.Button();
			this.label28 = new System.Windows.Forms.Label();
			this.rbUseStaticLocation = new System.Windows.Forms.RadioButton();
			this.tbLatitude = new System.Windows.Forms.TextBox();
			this.label29 = new System.Windows.Forms.Label();
			this.tbLongitude = new System.Windows.Forms.TextBox();
			this.tbParam2 = new System.Windows.Forms.TextBox();
			this.label36 = new System.Windows.Forms.Label();
			this.tbCameraName = new System.Windows.Forms.TextBox();
			this.tbParam1 = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label34 = new System.Windows.Forms.Label();
			this.label35 = new System.Windows.Forms.Label();
			this.tbCentralDBID = new System.Windows.Forms.TextBox();
			this.tbCameraID = new System.Windows.Forms.TextBox();
			this.cbDisabled = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.pnlSettings.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlSettings
			// 
			this.pnlSettings.Controls.Add(this.btnSetupAnnotation);
			this.pnlSettings.Controls.Add(this.cbImageAnnotation);
			this.pnlSettings.Controls.Add(this.groupBox1);
			this.pnlSettings.Controls.Add(this.label6);
			this.pnlSettings.Controls.Add(this.groupBox2);
			this.pnlSettings.Controls.Add(this.tbParam2);
			this.pnlSettings.Controls.Add(this.label36);
			this.pnlSettings.Controls.Add(this.tbCameraName);
			this.pnlSettings.Controls.Add(this.tbParam1);
			this.pnlSettings.Controls.Add(this.label7);
			this.pnlSettings.Controls.Add(this.label34);
			this.pnlSettings.Controls.Add(this.label35);
			this.pnlSettings.Controls.Add(this.tbCentralDBID);
			this.pnlSettings.Controls.Add(this.tbCameraID);
			this.pnlSettings.Location = new System.Drawing.Point(12, 29);
			this.pnlSettings.Name = "pnlSettings";
			this.pnlSettings.Size = new System.Drawing.Size(490, 355);
			this.pnlSettings.TabIndex = 3;
			// 
			// btnSetupAnnotation
			// 
			this.btnSetupAnnotation.Location = new System.Drawing.Point(139, 108);
			this.btnSetupAnnotation.Name = "btnSetupAnnotation";
			this.btnSetupAnnotation.Size = new System.Drawing.Size(73, 23);
			this.btnSetupAnnotation.TabIndex = 6;
			this.btnSetupAnnotation.Text = "Setup";
			this.btnSetupAnnotation.UseVisualStyleBackColor = true;
			this.btnSetupAnnotation.Click += new System.EventHandler(this.btnSetupAnnotation_Click);
			// 
			// cbImageAnnotation
			// 
			this.cbImageAnnotation.AutoSize = true;
			this.cbImageAnnotation.Location = new System.Drawing.Point(22, 112);
			this.cbImageAnnotation.Name = "cbImageAnnotation";
			this.cbImageAnnotation.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbImageAnnotation.Size = new System.Drawing.Size(101, 17);
			this.cbImageAnnotation.TabIndex = 5;
			this.cbImageAnnotation.Text = "Annotate Image";
			this.cbImageAnnotation.UseVisualStyleBackColor = true;
			this.cbImageAnnotation.CheckedChanged += new System.EventHandler(this.cbImageAnnotation_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.tbSensorID);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(17, 275);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(459, 64);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Network Settings";
			// 
			// tbSensorID
			// 
			this.tbSensorID.Location = new System.Drawing.Point(96, 23);
			this.tbSensorID.Name = "tbSensorID";
			this.tbSensorID.Size = new System.Drawing.Size(247, 20);
			this.tbSensorID.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(54, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Sensor ID";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(19, 7);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(35, 13);
			this.label6.TabIndex = 11;
			this.label6.Text = "Name";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.rbUseGPSDevice);
			this.groupBox2.Controls.Add(this.cbGPSDevices);
			this.groupBox2.Controls.Add(this.rbUseCameraGPS);
			this.groupBox2.Controls.Add(this.btnUseMap);
			this.groupBox2.Controls.Add(this.label28);
			this.groupBox2.Controls.Add(this.rbUseStaticLocation);
			this.groupBox2.Controls.Add(this.tbLatitude);
			this.groupBox2.Controls.Add(this.label29);
			this.groupBox2.Controls.Add(this.tbLongitude);
			this.groupBox2.Location = new System.Drawing.Point(17, 131);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(456, 139);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Location";
			// 
			// rbUseGPSDevice
			// 
			this.rbUseGPSDevice.AutoSize = true;
			this.rbUseGPSDevice.Location = new System.Drawing.Point(16, 110);
			this.rbUseGPSDevice.Name = "rbUseGPSDevice";
			this.rbUseGPSDevice.Size = new System.Drawing.Size(106, 17);
			this.rbUseGPSDevice.TabIndex = 6;
			this.rbUseGPSDevice.TabStop = true;
			this.rbUseGPSDevice.Text = "Use GPS Device";
			this.rbUseGPSDevice.UseVisualStyleBackColor = true;
			this.rbUseGPSDevice.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
			// 
			// cbGPSDevices
			// 
			this.cbGPSDevices.FormattingEnabled = true;
			this.cbGPSDevices.Location = new System.Drawing.Point(200, 109);
			this.cbGPSDevices.Name = "cbGPSDevices";
			this.cbGPSDevices.Size = new System.Drawing.Size(224, 21);
			this.cbGPSDevices.TabIndex = 7;
			// 
			// rbUseCameraGPS
			// 
			this.rbUseCameraGPS.AutoSize = true;
			this.rbUseCameraGPS.Location = new System.Drawing.Point(16, 79);
			this.rbUseCameraGPS.Name = "rbUseCameraGPS";
			this.rbUseCameraGPS.Size = new System.Drawing.Size(108, 17);
			this.rbUseCameraGPS.TabIndex = 4;
			this.rbUseCameraGPS.TabStop = true;
			this.rbUseCameraGPS.Text = "Use Camera GPS";
			this.rbUseCameraGPS.UseVisualStyleBackColor = true;
			this.rbUseCameraGPS.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
			// 
			// btnUseMap
			// 
			this.btnUseMap.Location = new System.Drawing.Point(349, 19);
			this.btnUseMap.Name = "btnUseMap";
			this.btnUseMap.Size = new System.Drawing.Size(73, 48);
			this.btnUseMap.TabIndex = 3;
			this.btnUseMap.Text = "Use Google Maps";
			this.btnUseMap.UseVisualStyleBackColor = true;
			this.btnUseMap.Click += new System.EventHandler(this.btnUseMap_Click);
			// 
			// label28
			// 
			this.label28.AutoSize = true;
			this.label28.Location = new System.Drawing.Point(196, 24);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(45, 13);
			this.label28.TabIndex = 0;
			this.label28.Text = "Latitude";
			// 
			// rbUseStaticLocation
			// 
			this.rbUseStaticLocation.AutoSize = true;
			this.rbUseStaticLocation.Location = new System.Drawing.Point(16, 24);
			this.rbUseStaticLocation.Name = "rbUseStaticLocation";
			this.rbUseStaticLocation.Size = new System.Drawing.Size(96, 17);
			this.rbUseStaticLocation.TabIndex = 0;
			this.rbUseStaticLocation.TabStop = true;
			this.rbUseStaticLocation.Text = "Static Location";
			this.rbUseStaticLocation.UseVisualStyleBackColor = true;
			this.rbUseStaticLocation.CheckedChanged += new System.EventHandler(this.rbUseStaticLocation_CheckedChanged);
			// 
			// tbLatitude
			// 
			this.tbLatitude.Location = new System.Drawing.Point(253, 21);
			this.tbLatitude.Name = "tbLatitude";
			this.tbLatitude.Size = new System.Drawing.Size(90, 20);
			this.tbLatitude.TabIndex = 1;
			this.tbLatitude.Text = "0";
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.label29.Location = new System.Drawing.Point(197, 50);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(54, 13);
			this.label29.TabIndex = 0;
			this.label29.Text = "Longitude";
			// 
			// tbLongitude
			// 
			this.tbLongitude.Location = new System.Drawing.Point(253, 47);
			this.tbLongitude.Name = "tbLongitude";
			this.tbLongitude.Size = new System.Drawing.Size(90, 20);
			this.tbLongitude.TabIndex = 2;
			this.tbLongitude.Text = "0";
			// 
			// tbParam2
			// 
			this.tbParam2.Location = new System.Drawing.Point(118, 82);
			this.tbParam2.Name = "tbParam2";
			this.tbParam2.Size = new System.Drawing.Size(334, 20);
			this.tbParam2.TabIndex = 4;
			// 
			// label36
			// 
			this.label36.AutoSize = true;
			this.label36.Location = new System.Drawing.Point(19, 85);
			this.label36.Name = "label36";
			this.label36.Size = new System.Drawing.Size(89, 13);
			this.label36.TabIndex = 7;
			this.label36.Text = "User Parameter 2";
			// 
			// tbCameraName
			// 
			this.tbCameraName.Location = new System.Drawing.Point(118, 4);
			this.tbCameraName.MaxLength = 60;
			this.tbCameraName.Name = "tbCameraName";
			this.tbCameraName.Size = new System.Drawing.Size(334, 20);
			this.tbCameraName.TabIndex = 0;
			// 
			// tbParam1
			// 
			this.tbParam1.Location = new System.Drawing.Point(118, 56);
			this.tbParam1.Name = "tbParam1";
			this.tbParam1.Size = new System.Drawing.Size(334, 20);
			this.tbParam1.TabIndex = 3;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(274, 33);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(69, 13);
			this.label7.TabIndex = 9;
			this.label7.Text = "LPR Vault ID";
			// 
			// label34
			// 
			this.label34.AutoSize = true;
			this.label34.Location = new System.Drawing.Point(19, 33);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(57, 13);
			this.label34.TabIndex = 9;
			this.label34.Text = "Camera ID";
			// 
			// label35
			// 
			this.label35.AutoSize = true;
			this.label35.Location = new System.Drawing.Point(19, 59);
			this.label35.Name = "label35";
			this.label35.Size = new System.Drawing.Size(89, 13);
			this.label35.TabIndex = 8;
			this.label35.Text = "User Parameter 1";
			// 
			// tbCentralDBID
			// 
			this.tbCentralDBID.Location = new System.Drawing.Point(353, 30);
			this.tbCentralDBID.Name = "tbCentralDBID";
			this.tbCentralDBID.Size = new System.Drawing.Size(99, 20);
			this.tbCentralDBID.TabIndex = 2;
			// 
			// tbCameraID
			// 
			this.tbCameraID.Location = new System.Drawing.Point(118, 30);
			this.tbCameraID.Name = "tbCameraID";
			this.tbCameraID.Size = new System.Drawing.Size(99, 20);
			this.tbCameraID.TabIndex = 1;
			// 
			// cbDisabled
			// 
			this.cbDisabled.AutoSize = true;
			this.cbDisabled.Location = new System.Drawing.Point(26, 6);
			this.cbDisabled.Name = "cbDisabled";
			this.cbDisabled.Size = new System.Drawing.Size(67, 17);
			this.cbDisabled.TabIndex = 2;
			this.cbDisabled.Text = "Disabled";
			this.cbDisabled.UseVisualStyleBackColor = true;
			this.cbDisabled.CheckedChanged += new System.EventHandler(this.cbDisabled_CheckedChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(346, 390);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(427, 390);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// AxisCameraConfigurationForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(515, 422);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.pnlSettings);
			this.Controls.Add(this.cbDisabled);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AxisCameraConfigurationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Axis Camera Configuration";
			this.pnlSettings.ResumeLayout(false);
			this.pnlSettings.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
