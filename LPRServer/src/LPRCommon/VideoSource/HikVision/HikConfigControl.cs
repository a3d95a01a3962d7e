/*
 * The HikVision tab of the camera dialog, laid out like the Dahua and Nuuo source controls: device
 * address, port, username, password and a channel drop-down. SetConfig copies a saved HikVision
 * configuration into the fields (a saved channel shows as the only drop-down entry, so nothing is
 * contacted to show it) and UpdateConfig copies them back. "Update Camera List" logs in to the
 * device just long enough to read its channels, then logs out; failures are shown in message
 * boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using HikVisionSupport;
using LPRCommon.Config;

namespace LPRCommon.VideoSource.HikVision
{
    public class HikConfigControl : UserControl
    {
        /// <summary>
        /// One drop-down entry: a device channel number and the name shown for it.
        /// </summary>
        protected class ChannelItem
        {
            public int ChannelID;
            public string Name;
            public override string ToString() { return Name; }
        }

        private TextBox tbServerAddress;
        private TextBox tbPort;
        private TextBox tbUsername;
        private TextBox tbPassword;
        private ComboBox cbCameras;
        private Button btnUpdateCameraList;

        public HikConfigControl()
        {
            InitializeComponent();
        }

        public void SetConfig(HikVisionConfig config)
        {
            if (config == null)
                return;
            tbServerAddress.Text = config.ServerName;
            tbPort.Text = config.Port.ToString();
            tbUsername.Text = config.Username;
            tbPassword.Text = config.Password;

            cbCameras.Items.Clear();
            if (config.ChannelID != -1)
            {
                ChannelItem item = new ChannelItem { ChannelID = config.ChannelID, Name = config.ChannelName };
                cbCameras.Items.Add(item);
                cbCameras.SelectedItem = item;
                cbCameras.Enabled = true;
            }
        }

        /// <summary>
        /// The channel fields are left unchanged when no channel is selected. Throws when the port
        /// is not a number.
        /// </summary>
        public void UpdateConfig(HikVisionConfig config)
        {
            if (config == null)
                return;
            config.ServerName = tbServerAddress.Text;
            config.Port = Convert.ToInt32(tbPort.Text);
            config.Username = tbUsername.Text;
            config.Password = tbPassword.Text;

            ChannelItem item = cbCameras.SelectedItem as ChannelItem;
            if (item != null)
            {
                config.ChannelID = item.ChannelID;
                config.ChannelName = item.Name;
            }
        }

        private void btnUpdateCameraList_Click(object sender, EventArgs e)
        {
            int port;
            if (tbServerAddress.Text.Length == 0)
            {
                MessageBox.Show("Please enter a valid server/DVR address.");
                return;
            }
            if (tbUsername.Text.Length == 0)
            {
                MessageBox.Show("Please enter a valid username.");
                return;
            }
            if (!int.TryParse(tbPort.Text, out port))
            {
                MessageBox.Show("Please enter a valid port.");
                return;
            }

            HikVisionDevice device = new HikVisionDevice();
            try
            {
                List<HikVisionSupport.HikVisionChannel> channels = device.Connect(tbServerAddress.Text, port, tbUsername.Text, tbPassword.Text) ? device.GetChannels() : new List<HikVisionSupport.HikVisionChannel>();
                if (channels.Count == 0)
                {
                    MessageBox.Show("Unable to retrieve list of cameras");
                    return;
                }
                cbCameras.Items.Clear();
                foreach (HikVisionSupport.HikVisionChannel channel in channels)
                    cbCameras.Items.Add(new ChannelItem { ChannelID = channel.ChannelNumber, Name = channel.Name ?? ("Channel " + channel.ChannelNumber.ToString()) });
                cbCameras.SelectedIndex = 0;
                cbCameras.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to retrieve list of cameras: " + ex.Message);
            }
            finally
            {
                try
                {
                    device.Disconnect();
                }
                catch (Exception)
                {
                }
            }
        }

        private TextBox AddField(string label, int top, bool password = false)
        {
            Controls.Add(new Label { Text = label, Location = new Point(13, top + 3), AutoSize = true });
            TextBox tb = new TextBox { Location = new Point(111, top), Size = new Size(136, 20) };
            if (password)
                tb.PasswordChar = '*';
            Controls.Add(tb);
            return tb;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            tbServerAddress = AddField("Server Address", 12);
            tbPort = AddField("Server Port", 38);
            tbUsername = AddField("Username", 64);
            tbPassword = AddField("Password", 90, true);
            btnUpdateCameraList = new Button { Text = "Update Camera List", Location = new Point(111, 116), Size = new Size(136, 23) };
            btnUpdateCameraList.Click += btnUpdateCameraList_Click;
            Controls.Add(btnUpdateCameraList);
            Controls.Add(new Label { Text = "Camera Name", Location = new Point(13, 148), AutoSize = true });
            cbCameras = new ComboBox { Location = new Point(111, 145), Size = new Size(136, 21), DropDownStyle = ComboBoxStyle.DropDownList, Enabled = false };
            Controls.Add(cbCameras);
            Name = "HikConfigControl";
            Size = new Size(270, 180);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
