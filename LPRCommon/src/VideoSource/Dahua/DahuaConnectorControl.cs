/*
 * Provides a settings panel for the device connection: text boxes for address, port, username and
 * password, and a drop-down of channels. SetConfig copies a saved configuration into the fields
 * and UpdateConfig copies the fields back out. The update button uses UpdateConfig to build a
 * temporary configuration, then logs in with its own DahuaConnectorClass just long enough to read
 * the channel list before logging out. Errors raised by that connector are shown to the user in
 * message boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.Structure;

using LPRCommon.Utility.ErrorHandler;



namespace LPRCommon.VideoSource.Dahua
{
    public class DahuaConnectorControl : UserControl
    {

        /// <summary>
        /// Created by this control and used here for short logins that read the channel list.
        /// </summary>
        protected DahuaConnectorClass Server;

        protected bool bStartViewing;
        protected bool bGetCameraList;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnUpdateCameaList;
        private System.Windows.Forms.ComboBox cbCameras;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbServerAddress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbPort;

        public DahuaConnectorControl()
        {
            InitializeComponent();
            Server = new DahuaConnectorClass();
            Server.ErrorEvent += new VideoSourceClass.ErrorEventCB(Server_ErrorEvent);
        }

        void Server_ErrorEvent(object sender, LogLevelEnum level, string Message)
        {
            MessageBox.Show(Message);
        }

        public void SetConfig(Config.DahauConnectorConfigClass config)
        {
            if (config != null)
            {
                tbServerAddress.Text = config.ServerName;
                tbUsername.Text = config.Username;
                tbPassword.Text = config.Password;
                tbPort.Text = config.Port.ToString();

                // A saved channel is shown as the only drop-down entry, so the stored selection
                // appears without contacting the device; -1 marks no saved channel.
                if (config.ChannelName != null && config.ChannelNumber != -1)
                {
                    DahuaConnectorClass.ChannelDetails channel = new DahuaConnectorClass.ChannelDetails();
                    
                    channel.Name = config.ChannelName;
                    channel.CameraNumber = config.ChannelNumber;

                    cbCameras.Items.Add(channel);
                    cbCameras.SelectedIndex = 0;
                }
            }
        }

        public void UpdateConfig(Config.DahauConnectorConfigClass config)
        {
            config.ServerName = tbServerAddress.Text;
            config.Username = tbUsername.Text;
            config.Password = tbPassword.Text;
            // Convert.ToUInt16 throws if the port text is not a number from 0 to 65535.
            config.Port = Convert.ToUInt16(tbPort.Text);

            // The channel fields are left unchanged when nothing is selected or the item is not a
            // ChannelDetails.
            object item = cbCameras.SelectedItem;
            if (item != null)
            {
                DahuaConnectorClass.ChannelDetails channel = item as DahuaConnectorClass.ChannelDetails;

                if (channel != null)
                {
                    config.ChannelName = channel.Name;
                    config.ChannelNumber = channel.CameraNumber;
                }
            }
        }

        /// <summary>
        /// Fills the drop-down from the connector's channel list through cbCameras.Invoke, so the
        /// items are added on the control's own thread, and then logs out. After that it starts
        /// capture when bStartViewing is set, which logs in again if needed.
        /// </summary>
        void Server_ConnectionComplete()
        {
            List<DahuaConnectorClass.ChannelDetails> cameras;

            if (bGetCameraList)
            {
                cameras = Server.GetCameraList();

                MethodInvoker invoker = delegate
                {
                    foreach (DahuaConnectorClass.ChannelDetails channel in cameras)
                        cbCameras.Items.Add(channel);

                    cbCameras.Enabled = true;
                };
                cbCameras.Invoke(invoker);

                Enabled = true;
                bGetCameraList = false;
                Server.Disconnect();
            }

            if (bStartViewing)
            {
                Server.StartVideoCapture();
                bStartViewing = false;
            }
        }

        private void btnUpdateCameaList_Click(object sender, EventArgs e)
        {
            List<DahuaConnectorClass.ChannelDetails> cameras;

            // All four fields must be non-empty, and the port a number from 0 to 65535, before a
            // login is tried; the first invalid one is reported and the click ends.
            if (tbServerAddress.Text.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Please enter a valid server/DVR address.");
                return;
            }
            if(tbUsername.Text.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Please enter a valid username.");
                return;
            }
            if (tbPassword.Text.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Please enter a valid password.");
                return;
            }
            ushort port;
            if (!UInt16.TryParse(tbPort.Text, out port))
            {
                System.Windows.Forms.MessageBox.Show("Please enter a valid port.");
                return;
            }

            if (tbServerAddress.Text.Length > 0)
            {
                bGetCameraList = true;

                Config.DahauConnectorConfigClass cfg = new Config.DahauConnectorConfigClass();
                // UpdateConfig also copies the current drop-down selection into the temporary
                // configuration.
                UpdateConfig(cfg);

                Server.CameraConfig = cfg;
                // Connect logs failures instead of throwing, so a failed login shows up below as
                // an empty channel list.
                Server.Connect();

                cameras = Server.GetCameraList();

                if (cameras.Count > 0)
                {
                    MethodInvoker invoker = delegate
                    {
                        foreach (DahuaConnectorClass.ChannelDetails channel in cameras)
                            cbCameras.Items.Add(channel);
                        cbCameras.Enabled = true;
                    };
                    cbCameras.Invoke(invoker);

                    Enabled = true;
                    bGetCameraList = false;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Unable to retrieve list of cameras");
                }
                // The login is closed whether or not channels were found.
                Server.Disconnect();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and positions the controls; the drop-down starts disabled and is enabled once a
        /// channel list is loaded.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnUpdateCameaList = new System.Windows.Forms.Button();
            this.cbCameras = new System.Windows.Forms.ComboBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbServerAddress = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnUpdateCameaList
            // 
            this.btnUpdateCameaList.Location = new System.Drawing.Point(111, 116);
            this.btnUpdateCameaList.Name = "btnUpdateCameaList";
            this.btnUpdateCameaList.Size = new System.Drawing.Size(136, 23);
            this.btnUpdateCameaList.TabIndex = 24;
            this.btnUpdateCameaList.Text = "Update Camera List";
            this.btnUpdateCameaList.UseVisualStyleBackColor = true;
            this.btnUpdateCameaList.Click += new System.EventHandler(this.btnUpdateCameaList_Click);
            // 
            // cbCameras
            // 
            this.cbCameras.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCameras.Enabled = false;
            this.cbCameras.FormattingEnabled = true;
            this.cbCameras.Location = new System.Drawing.Point(111, 145);
            this.cbCameras.Name = "cbCameras";
            this.cbCameras.Size = new System.Drawing.Size(136, 21);
            this.cbCameras.TabIndex = 26;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(111, 90);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(136, 20);
            this.tbPassword.TabIndex = 23;
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(111, 64);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(136, 20);
            this.tbUsername.TabIndex = 22;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 148);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(74, 13);
            this.label5.TabIndex = 25;
            this.label5.Text = "Camera Name";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 93);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 13);
            this.label4.TabIndex = 27;
            this.label4.Text = "Password";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 28;
            this.label3.Text = "Username";
            // 
            // tbServerAddress
            // 
            this.tbServerAddress.Location = new System.Drawing.Point(111, 12);
            this.tbServerAddress.Name = "tbServerAddress";
            this.tbServerAddress.Size = new System.Drawing.Size(136, 20);
            this.tbServerAddress.TabIndex = 21;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 29;
            this.label1.Text = "Server Address";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 29;
            this.label2.Text = "Server Port";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(111, 38);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(136, 20);
            this.tbPort.TabIndex = 21;
            // 
            // DahuaConnectorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnUpdateCameaList);
            this.Controls.Add(this.cbCameras);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.tbUsername);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbPort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbServerAddress);
            this.Controls.Add(this.label1);
            this.Name = "DahuaConnectorControl";
            this.Size = new System.Drawing.Size(286, 206);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
