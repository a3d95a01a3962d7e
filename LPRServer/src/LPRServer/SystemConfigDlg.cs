/*
 * The System > Preferences dialog. It shows the server-wide settings held in Program.Config: the
 * name this server reports with its cameras, and the data server that the camera channels send
 * their detections to (address, port, path, username and password). OK checks the port, writes
 * the values back into Program.Config and closes with DialogResult.OK, after which the main form
 * re-applies every camera's settings so the channels get the new data server. Cancel changes
 * nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Config;

namespace LPRServer
{
    public class SystemConfigDlg : Form
    {
        private TextBox tbServerName;
        private TextBox tbDataServerAddress;
        private TextBox tbDataServerPort;
        private TextBox tbDataServerPath;
        private TextBox tbDataServerUsername;
        private TextBox tbDataServerPassword;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The boxes are filled from Program.Config. When DataServer is null, a fresh
        /// DataServerConnectionConfig supplies the default values, and Program.Config itself stays
        /// unchanged until OK.
        /// </summary>
        public SystemConfigDlg()
        {
            InitializeComponent();

            SystemConfig config = Program.Config;
            tbServerName.Text = config.ServerName;
            DataServerConnectionConfig ds = config.DataServer ?? new DataServerConnectionConfig();
            tbDataServerAddress.Text = ds.Server;
            tbDataServerPort.Text = ds.Port.ToString();
            tbDataServerPath.Text = ds.Path;
            tbDataServerUsername.Text = ds.Username;
            tbDataServerPassword.Text = ds.Password;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int port;
            // TryParse rejects text that is not a number or lies outside the int range, and the
            // range test rejects values such as 0 or 70000. In either case the dialog stays open
            // and nothing is written.
            if (!int.TryParse(tbDataServerPort.Text, out port) || port < 1 || port > 65535)
            {
                MessageBox.Show("Please enter a data server port between 1 and 65535.", "Preferences");
                return;
            }

            SystemConfig config = Program.Config;
            // The object is created only when absent, so the assignments below always have an
            // object to set.
            if (config.DataServer == null)
                config.DataServer = new DataServerConnectionConfig();
            config.ServerName = tbServerName.Text;
            config.DataServer.Server = tbDataServerAddress.Text;
            config.DataServer.Port = port;
            config.DataServer.Path = tbDataServerPath.Text;
            config.DataServer.Username = tbDataServerUsername.Text;
            config.DataServer.Password = tbDataServerPassword.Text;

            // Setting DialogResult before Close makes ShowDialog return OK. Cancel needs no
            // handler, because its button's DialogResult property ends the dialog.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The label sits 3 pixels lower than the box so their text lines up. The box is returned
        /// so the caller can keep it in a field.
        /// </summary>
        private TextBox AddField(Control parent, string label, int top, bool password = false)
        {
            parent.Controls.Add(new Label { Text = label, Location = new Point(12, top + 3), AutoSize = true });
            TextBox tb = new TextBox { Location = new Point(110, top), Size = new Size(220, 20) };
            if (password)
                tb.PasswordChar = '*';
            parent.Controls.Add(tb);
            return tb;
        }

        /// <summary>
        /// Field rows are placed 27 pixels apart, starting at 20. This must run before the
        /// constructor fills the text boxes, since it creates them.
        /// </summary>
        private void InitializeComponent()
        {
            GroupBox gbServer = new GroupBox { Text = "LPR Server", Location = new Point(12, 12), Size = new Size(345, 55) };
            tbServerName = AddField(gbServer, "Server name", 20);

            GroupBox gbDataServer = new GroupBox { Text = "Data Server", Location = new Point(12, 75), Size = new Size(345, 160) };
            tbDataServerAddress = AddField(gbDataServer, "Address", 20);
            tbDataServerPort = AddField(gbDataServer, "Port", 47);
            tbDataServerPath = AddField(gbDataServer, "Path", 74);
            tbDataServerUsername = AddField(gbDataServer, "Username", 101);
            tbDataServerPassword = AddField(gbDataServer, "Password", 128, true);

            btnOK = new Button { Text = "OK", Location = new Point(201, 245), Size = new Size(75, 23) };
            btnOK.Click += btnOK_Click;
            btnCancel = new Button { Text = "Cancel", Location = new Point(282, 245), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };

            SuspendLayout();
            ClientSize = new Size(369, 280);
            Controls.AddRange(new Control[] { gbServer, gbDataServer, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Preferences";
            ResumeLayout(false);
        }
    }
}
