/*
 * Edits one vehicle detection data store of the server configuration: its name, whether it is the
 * default store, and the MySQL connection kept as JSON in JSONTypeData. The store handed in is
 * changed only on OK.
 */
using System;
using System.Windows.Forms;
using LPRCommon.UI;
using Newtonsoft.Json;

using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.CentralDatabase.CDBClient
{
    /// <summary>
    /// Builds its controls in code and fills them from the store handed in, so the dialog can be
    /// shown as soon as it is constructed.
    /// </summary>
    public class MySQLDataStoreConfigForm : Form
    {
        /// <summary>
        /// This is the caller's own object, not a copy: btnOK_Click writes Name, Default, Type and
        /// JSONTypeData straight into it, and the caller sees the changes through the same
        /// reference.
        /// </summary>
        protected VehicleDetectionDataStoreConfiguration Config;

        private TextBox tbName;
        private CheckBox cbDefault;
        private TextBox tbServer;
        private NumericUpDown nudPort;
        private TextBox tbUsername;
        private TextBox tbPassword;
        private TextBox tbDatabaseName;

        public MySQLDataStoreConfigForm(VehicleDetectionDataStoreConfiguration config)
        {
            Config = config;
            InitializeComponent();

            // If JSONTypeData is null, empty or fails to parse, a new MySQL configuration with its
            // default values fills the fields, so the dialog still opens. A parse error is only
            // logged and is not shown to the user.
            MySQLVehicleDetectionDataStoreConfiguration mysql = null;
            try
            {
                if (config.JSONTypeData != null && config.JSONTypeData.Length > 0)
                {
                    mysql = JsonConvert.DeserializeObject<MySQLVehicleDetectionDataStoreConfiguration>(config.JSONTypeData);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error parsing MySQL data store settings: " + ex.Message, ex);
            }
            if (mysql == null)
            {
                mysql = new MySQLVehicleDetectionDataStoreConfiguration();
            }

            tbName.Text = config.Name;
            cbDefault.Checked = config.Default;
            tbServer.Text = mysql.ServerAddress;
            // NumericUpDown.Value throws when given a value outside Minimum..Maximum, so the
            // stored port is clamped into 1..65535 first. For example, a stored 0 shows as 1 and
            // 70000 shows as 65535.
            nudPort.Value = Math.Max(nudPort.Minimum, Math.Min(nudPort.Maximum, mysql.Port));
            tbUsername.Text = mysql.Username;
            tbPassword.Text = mysql.Password;
            tbDatabaseName.Text = mysql.DatabaseName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Name, server address and database name must hold more than whitespace. Username and
            // password may be empty. On failure the method returns without setting DialogResult,
            // so the dialog stays open.
            if (tbName.Text.Trim().Length == 0 || tbServer.Text.Trim().Length == 0 || tbDatabaseName.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter a name, the server address and the database name.", "Data Store", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // A new object is built rather than reusing the one parsed in the constructor. Values
            // in the old JSON that the form does not show are therefore not carried over; they get
            // the class defaults.
            MySQLVehicleDetectionDataStoreConfiguration mysql = new MySQLVehicleDetectionDataStoreConfiguration();
            mysql.ServerAddress = tbServer.Text.Trim();
            mysql.Port = (int)nudPort.Value;
            // Username and password are kept exactly as typed, including spaces. Name, server and
            // database name are trimmed.
            mysql.Username = tbUsername.Text;
            mysql.Password = tbPassword.Text;
            mysql.DatabaseName = tbDatabaseName.Text.Trim();

            Config.Name = tbName.Text.Trim();
            Config.Default = cbDefault.Checked;
            // Type is set to the full name of the class that JSONTypeData is serialized from, so
            // the two fields always match after OK.
            Config.Type = typeof(MySQLVehicleDetectionDataStoreConfiguration).ToString();
            Config.JSONTypeData = JsonConvert.SerializeObject(mysql);
            // DialogResult is set before Close, so the caller's ShowDialog returns OK. Cancel
            // never reaches this code and leaves Config untouched.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The fields and labels arrays pair up by index. The checkbox gets an empty label because
        /// it carries its own text. The password box masks its input.
        /// </summary>
        private void InitializeComponent()
        {
            tbName = new TextBox { Name = "tbName" };
            cbDefault = new CheckBox { Name = "cbDefault", Text = "Default store" };
            tbServer = new TextBox { Name = "tbServer" };
            nudPort = new NumericUpDown { Name = "nudPort", Minimum = 1, Maximum = 65535 };
            tbUsername = new TextBox { Name = "tbUsername" };
            tbPassword = new TextBox { Name = "tbPassword", UseSystemPasswordChar = true };
            tbDatabaseName = new TextBox { Name = "tbDatabaseName" };
            Control[] fields = { tbName, cbDefault, tbServer, nudPort, tbUsername, tbPassword, tbDatabaseName };
            string[] labels = { "Name", "", "Server address", "Port", "Username", "Password", "Database name" };
            SimpleFormLayout.SetupDialog(this, "MySQL Data Store", 400, 240);
            SimpleFormLayout.AddRows(this, fields, labels);
            SimpleFormLayout.AddOkCancel(this, btnOK_Click);
            Name = "MySQLDataStoreConfigForm";
        }
    }
}
