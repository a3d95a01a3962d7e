/*
 * Edits one vehicle detection data store of the server configuration: its name, whether it is the
 * default store, and the MySQL connection kept as JSON in JSONTypeData. The store handed in is
 * changed only on OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;

using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.CentralDatabase.CDBClient
{
    public class MySQLDataStoreConfigForm : Form
    {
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
            nudPort.Value = Math.Max(nudPort.Minimum, Math.Min(nudPort.Maximum, mysql.Port));
            tbUsername.Text = mysql.Username;
            tbPassword.Text = mysql.Password;
            tbDatabaseName.Text = mysql.DatabaseName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (tbName.Text.Trim().Length == 0 || tbServer.Text.Trim().Length == 0 || tbDatabaseName.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter a name, the server address and the database name.", "Data Store", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            MySQLVehicleDetectionDataStoreConfiguration mysql = new MySQLVehicleDetectionDataStoreConfiguration();
            mysql.ServerAddress = tbServer.Text.Trim();
            mysql.Port = (int)nudPort.Value;
            mysql.Username = tbUsername.Text;
            mysql.Password = tbPassword.Text;
            mysql.DatabaseName = tbDatabaseName.Text.Trim();

            Config.Name = tbName.Text.Trim();
            Config.Default = cbDefault.Checked;
            Config.Type = typeof(MySQLVehicleDetectionDataStoreConfiguration).ToString();
            Config.JSONTypeData = JsonConvert.SerializeObject(mysql);
            DialogResult = DialogResult.OK;
            Close();
        }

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
            for (int i = 0; i < fields.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(8, 11 + i * 28), Size = new Size(100, 16) });
                fields[i].Location = new Point(112, 8 + i * 28);
                fields[i].Size = new Size(200, 20);
                Controls.Add(fields[i]);
            }
            Button btnOK = new Button { Text = "OK", Name = "btnOK", Location = new Point(156, 208), Size = new Size(75, 23) };
            Button btnCancel = new Button { Text = "Cancel", Name = "btnCancel", Location = new Point(237, 208), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(320, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "MySQLDataStoreConfigForm";
            Text = "MySQL Data Store";
        }
    }
}
