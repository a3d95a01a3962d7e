/*
 * Edit dialogs for each kind of GPS source: every one shows the device name and the fields of its
 * configuration class, and writes them back only on OK.
 */
using System;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.UI;

namespace LPRCommon.GPS
{
    /// <summary>
    /// Base for each source's edit dialog: it builds the Device Name row at index 0 and the OK
    /// button, while subclasses append their own rows through AddTextRow and validate and store
    /// them in SaveSettings, which the OK handler calls before writing the name.
    /// </summary>
    public class GPSDeviceConfigFormBase : Form
    {
        public bool RemoteConfig { get; set; }

        protected GPSDeviceConfig DeviceConfig;
        protected TextBox tbDeviceName;
        /// <summary>
        /// Index of the next row to add; the base constructor sets it to 1 after the Device Name
        /// row, and AddTextRow advances it by one per call.
        /// </summary>
        protected int Rows;

        /// <summary>
        /// Leaves DeviceConfig, the name box and the row counter unset and attaches no OK handler.
        /// </summary>
        public GPSDeviceConfigFormBase()
        {
        }

        public GPSDeviceConfigFormBase(GPSDeviceConfig cnf, string title, int rows)
        {
            DeviceConfig = cnf;
            // The rows argument counts every row including Device Name, and the height leaves room
            // for one more row plus 70; for example the HikVision form passes 6 and gets 70 + 7 *
            // RowHeight.
            SimpleFormLayout.SetupDialog(this, title, 420, 70 + (rows + 1) * SimpleFormLayout.RowHeight);
            tbDeviceName = SimpleFormLayout.AddTextRow(this, 0, "Device Name", cnf.DeviceName);
            Rows = 1;
            SimpleFormLayout.AddOkCancel(this, btnOK_Click);
        }

        protected TextBox AddTextRow(string caption, string value, bool password = false)
        {
            // Post-increment places rows in call order: in the HikVision form the five calls take
            // indices 1 to 5 below the name at 0.
            return SimpleFormLayout.AddTextRow(this, Rows++, caption, value, password);
        }

        /// <summary>
        /// Writes the source's own fields; false keeps the dialog open.
        /// </summary>
        protected virtual bool SaveSettings()
        {
            return true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The name is written only after SaveSettings succeeds, so a rejected entry leaves
            // both the name and the source fields of the configuration unchanged and the dialog
            // stays open.
            if (SaveSettings())
            {
                DeviceConfig.DeviceName = tbDeviceName.Text;
                // Setting DialogResult closes a form shown modally and returns OK to the caller.
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Trims the text before parsing but quotes the untrimmed text in the message; on failure
        /// value holds whatever the parser set, and callers do not use it.
        /// </summary>
        protected static bool ParseOrWarn<T>(TextBox tb, string caption, TryParser<T> parse, out T value)
        {
            if (parse(tb.Text.Trim(), out value))
            {
                return true;
            }
            MessageBox.Show("'" + tb.Text + "' is not a valid " + caption + ".", "GPS Device");
            return false;
        }

        /// <summary>
        /// Matches the shape of int.TryParse, float.TryParse and ushort.TryParse, which subclasses
        /// pass as method groups.
        /// </summary>
        protected delegate bool TryParser<T>(string s, out T value);
    }

    public class HikvisionGPSDeviceConfigurationForm : GPSDeviceConfigFormBase
    {
        protected HikVisionGPSDeviceConfig Config;
        protected TextBox tbAddress, tbPort, tbUsername, tbPassword, tbChannel;

        public HikvisionGPSDeviceConfigurationForm(HikVisionGPSDeviceConfig cnf) : base(cnf, "HikVision GPS Device", 6)
        {
            Config = cnf;
            tbAddress = AddTextRow("Address", cnf.Address);
            tbPort = AddTextRow("Port", cnf.Port.ToString());
            tbUsername = AddTextRow("Username", cnf.Username);
            tbPassword = AddTextRow("Password", cnf.Password, true);
            tbChannel = AddTextRow("Channel", cnf.Channel.ToString());
        }

        protected override bool SaveSettings()
        {
            int port, channel;
            // With || the channel is checked only when the port parsed, so at most one warning
            // appears, and no field is written unless both parse.
            if (!ParseOrWarn(tbPort, "port", int.TryParse, out port) || !ParseOrWarn(tbChannel, "channel", int.TryParse, out channel))
            {
                return false;
            }
            // Address is trimmed while username and password keep their whitespace.
            Config.Address = tbAddress.Text.Trim();
            Config.Port = port;
            Config.Username = tbUsername.Text;
            Config.Password = tbPassword.Text;
            Config.Channel = channel;
            return true;
        }
    }

    public class WindowsGPSDeviceConfigForm : GPSDeviceConfigFormBase
    {
        /// <summary>
        /// Passes 1 row because this source has no fields beyond the name, so SaveSettings keeps
        /// the base version that always accepts.
        /// </summary>
        public WindowsGPSDeviceConfigForm(WindowsGPSDeviceConfig cnf) : base(cnf, "Windows Location GPS", 1)
        {
        }
    }

    public class StaticGPSDeviceConfigForm : GPSDeviceConfigFormBase
    {
        protected StaticGPSDeviceConfig Config;
        protected TextBox tbLatitude, tbLongitude;

        public StaticGPSDeviceConfigForm(StaticGPSDeviceConfig cnf) : base(cnf, "Static GPS Location", 3)
        {
            Config = cnf;
            // ToString here and float.TryParse in SaveSettings both use the current culture, so
            // the values read back the way they are shown.
            tbLatitude = AddTextRow("Latitude", cnf.Latitude.ToString());
            tbLongitude = AddTextRow("Longitude", cnf.Longitude.ToString());
        }

        protected override bool SaveSettings()
        {
            float lat, lng;
            if (!ParseOrWarn(tbLatitude, "latitude", float.TryParse, out lat) || !ParseOrWarn(tbLongitude, "longitude", float.TryParse, out lng))
            {
                return false;
            }
            Config.Latitude = lat;
            Config.Longitude = lng;
            return true;
        }
    }

    public class MikrotikGPSConfigurationForm : GPSDeviceConfigFormBase
    {
        protected MikrotikGPSDeviceConfig Config;
        protected TextBox tbListeningPort;

        public MikrotikGPSConfigurationForm(MikrotikGPSDeviceConfig cnf) : base(cnf, "Mikrotik HTTP GPS", 2)
        {
            Config = cnf;
            tbListeningPort = AddTextRow("Listening Port", cnf.ListeningPort.ToString());
        }

        protected override bool SaveSettings()
        {
            ushort port;
            // Parsing as ushort limits the port to 0 to 65535; "70000" or "-1" is refused with a
            // warning.
            if (!ParseOrWarn(tbListeningPort, "port", ushort.TryParse, out port))
            {
                return false;
            }
            Config.ListeningPort = port;
            return true;
        }
    }

    public class TeltonikaGPSDeviceConfigForm : GPSDeviceConfigFormBase
    {
        protected TeltonikaGPSDeviceConfig Config;
        protected TextBox tbIPAddress, tbUsername, tbPassword;

        public TeltonikaGPSDeviceConfigForm(TeltonikaGPSDeviceConfig cnf) : base(cnf, "Teltonika Router GPS", 4)
        {
            Config = cnf;
            tbIPAddress = AddTextRow("IP Address", cnf.IPAddress);
            tbUsername = AddTextRow("Username", cnf.Username);
            tbPassword = AddTextRow("Password", cnf.Password, true);
        }

        protected override bool SaveSettings()
        {
            // Nothing is parsed here, so this override always accepts; only the IP address is
            // trimmed.
            Config.IPAddress = tbIPAddress.Text.Trim();
            Config.Username = tbUsername.Text;
            Config.Password = tbPassword.Text;
            return true;
        }
    }
}
