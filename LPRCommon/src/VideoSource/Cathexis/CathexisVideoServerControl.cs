/*
 * Settings panel for a Cathexis server: text boxes for address, port, username and password, a
 * camera drop-down, and a hidden CatBrowser control that the panel's CathexisVideoServer drives.
 * Both buttons build a config from the fields, reattach the control and start an asynchronous
 * connection, then set a flag telling the shared Server_ConnectionComplete handler what to do once
 * connected. bGetCameraList fills the drop-down and disconnects, while bStartViewing starts the
 * video stream. SetConfig and UpdateConfig copy values between the fields and a
 * CathexisServerConfig.
 */
using LPRCommon.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.VideoSource.Cathexis
{
    public class CathexisVideoServerControl : UserControl
    {
        protected CathexisVideoServer Server;
        private System.ComponentModel.IContainer components;
        private Button btnUpdateCameaList;
        private ComboBox cbCameras;
        private TextBox tbPassword;
        private TextBox tbUsername;
        private Label label5;
        private Label label4;
        private Label label3;
        private TextBox tbServerAddress;
        private Label label1;
        private Label label2;
        private TextBox tbPort;
        private AxCATBROWSERLib.AxCatbrowser axCathexisBrowser;
        private Button btnView;
        /// <summary>
        /// Set by btnView_Click and cleared by Server_ConnectionComplete after capture starts.
        /// </summary>
        protected bool bStartViewing;
        /// <summary>
        /// Set by the camera list button and cleared once the list has been loaded.
        /// </summary>
        protected bool bGetCameraList;

        public CathexisVideoServerControl()
        {
            InitializeComponent();

            Server = new CathexisVideoServer();
            // The same hidden browser is reattached before every connection, because
            // Server.Disconnect detaches it.
            Server.SetAxControl(axCathexisBrowser);
            Server.ConnectionComplete += Server_ConnectionComplete;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// This function is used for ensuring the connection to the Cathexis server is terminated when the user closes the assigned parent form.
        /// It may not be used if the user chooses to put this control in a panel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Server != null)
            {
                Server.Disconnect();
            }
        }

        /// <summary>
        /// This function is used when we need to populate the fields in this control from a camera configuration class.
        /// </summary>
        /// <param name="config"></param>
        public void SetConfig(CathexisServerConfig config)
        {
            tbServerAddress.Text = config.ServerName;
            tbUsername.Text = config.Username;
            tbPassword.Text = config.Password;
            tbPort.Text = config.Port.ToString();

            // A stored camera is shown only when it has a name and its number is not -1. It is
            // appended to whatever items are already present and then selected.
            if (config.CameraName != null && config.CameraNumber != -1)
            {
                CathexisVideoServer.CameraDetails cd = new CathexisVideoServer.CameraDetails();
                cd.Name = config.CameraName;
                cd.CameraNumber = config.CameraNumber;

                cbCameras.Items.Add(cd);
                cbCameras.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// This function is used to update the assigned configuration class with the parameters in this class.
        /// </summary>
        /// <param name="config"></param>
        public void UpdateConfig(CathexisServerConfig config)
        {
            config.ServerName = tbServerAddress.Text;
            config.Username = tbUsername.Text;
            config.Password = tbPassword.Text;
            // Throws FormatException for text that is not a number and OverflowException for
            // values above 65535.
            config.Port = Convert.ToUInt16(tbPort.Text);

            Object selection = cbCameras.SelectedItem;

            // With no selection, the camera fields of config are left as they were.
            if (selection != null)
            {
                // Items that are not CameraDetails are ignored, leaving the camera fields
                // unchanged.
                CathexisVideoServer.CameraDetails cd = selection as CathexisVideoServer.CameraDetails;

                if (cd != null)
                {
                    config.CameraName = cd.Name;
                    config.CameraNumber = cd.CameraNumber;
                }
            }
        }

        #region Button Handlers

        /// <summary>
        /// This function is triggered on the selection of the button for updating the camera list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdateCameaList_Click(object sender, EventArgs e)
        {
            // Each required field is checked in turn, and only the first empty one is reported.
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

            if (tbPassword.Text.Length == 0)
            {
                MessageBox.Show("Please enter a valid password.");
                return;
            }

            ushort port;
            if (!ushort.TryParse(tbPort.Text, out port))
            {
                MessageBox.Show("Please enter a valid port.");
                return;
            }

            if (tbServerAddress.Text.Length > 0)
            {
                // The flag must be set before connecting, because the completion handler reads it.
                bGetCameraList = true;

                CathexisServerConfig config = new CathexisServerConfig();
                // Builds a fresh config, so the server connects with whatever the fields hold now.
                UpdateConfig(config);

                Server.CameraConfig = config;
                Server.SetAxControl(axCathexisBrowser);
                // Returns at once. The list is loaded later in Server_ConnectionComplete.
                Server.StartConnection();
            }
        }

        /// <summary>
        /// This function is called when the Server reports it has successfully established a connection to the Cathexis server.
        /// </summary>
        private void Server_ConnectionComplete()
        {
            // Runs when the control raises connectionComplete. The two flags choose between
            // loading cameras and starting the stream.
            if (bGetCameraList)
            {
                // Read from the server before marshalling, and only the drop-down update runs
                // through Invoke on the control's thread.
                var cameras = Server.GetCameraList();

                cbCameras.Invoke(new MethodInvoker(delegate
                {
                    foreach (CathexisVideoServer.CameraDetails cd in cameras)
                    {
                        // New cameras are appended after any existing items, including one added
                        // by SetConfig.
                        cbCameras.Items.Add(cd);
                    }

                    cbCameras.Enabled = true;
                }));

                Enabled = true;

                bGetCameraList = false;

                // With the control detached first, Disconnect only stops frame processing and
                // clears the connected flag. The control's session is closed by the disconnect
                // call at the start of the next StartConnection.
                Server.SetAxControl(null);
                Server.Disconnect();
            }

            if (bStartViewing)
            {
                // The connection has completed at this point, so startLive has a live session.
                Server.StartVideoCapture();

                bStartViewing = false;
            }
        }

        #endregion

        /// <summary>
        /// This function is triggered on the selection of the button for viewing the Cathexis stream.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnView_Click(object sender, EventArgs e)
        {
            ushort viewPort;
            if (!ushort.TryParse(tbPort.Text, out viewPort))
            {
                MessageBox.Show("Please enter a valid port.");
                return;
            }

            // An open connection is dropped first. Disconnect clears the flag, so the block below
            // always reconnects.
            if (Server.IsConnected)
            {
                Server.Disconnect();
            }

            if (!Server.IsConnected)
            {
                // Read by Server_ConnectionComplete to start capture once the new connection
                // completes.
                bStartViewing = true;

                CathexisServerConfig config = new CathexisServerConfig();
                UpdateConfig(config);

                Server.CameraConfig = config;
                // Reattached because Disconnect leaves the server without a control.
                Server.SetAxControl(axCathexisBrowser);
                Server.StartConnection();

                // Register an event handler so we can disconnect the Cathexis control when the user is done with it.
                ParentForm.FormClosing += ParentForm_FormClosing;
            }
        }

        #region Auto Generated Code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CathexisVideoServerControl));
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
            this.axCathexisBrowser = new AxCATBROWSERLib.AxCatbrowser();
            this.btnView = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.axCathexisBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // btnUpdateCameaList
            // 
            this.btnUpdateCameaList.Location = new System.Drawing.Point(103, 111);
            this.btnUpdateCameaList.Name = "btnUpdateCameaList";
            this.btnUpdateCameaList.Size = new System.Drawing.Size(136, 23);
            this.btnUpdateCameaList.TabIndex = 4;
            this.btnUpdateCameaList.Text = "Update Camera List";
            this.btnUpdateCameaList.UseVisualStyleBackColor = true;
            this.btnUpdateCameaList.Click += new System.EventHandler(this.btnUpdateCameaList_Click);
            // 
            // cbCameras
            // 
            this.cbCameras.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCameras.Enabled = false;
            this.cbCameras.FormattingEnabled = true;
            this.cbCameras.Location = new System.Drawing.Point(103, 140);
            this.cbCameras.Name = "cbCameras";
            this.cbCameras.Size = new System.Drawing.Size(136, 21);
            this.cbCameras.TabIndex = 5;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(103, 85);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(136, 20);
            this.tbPassword.TabIndex = 3;
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(103, 59);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(136, 20);
            this.tbUsername.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 143);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(74, 13);
            this.label5.TabIndex = 25;
            this.label5.Text = "Camera Name";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 88);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 13);
            this.label4.TabIndex = 28;
            this.label4.Text = "Password";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 62);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 30;
            this.label3.Text = "Username";
            // 
            // tbServerAddress
            // 
            this.tbServerAddress.Location = new System.Drawing.Point(103, 7);
            this.tbServerAddress.Name = "tbServerAddress";
            this.tbServerAddress.Size = new System.Drawing.Size(136, 20);
            this.tbServerAddress.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 32;
            this.label1.Text = "Server Address";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 32;
            this.label2.Text = "Port";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(103, 33);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(136, 20);
            this.tbPort.TabIndex = 1;
            // 
            // axCathexisBrowser
            // 
            this.axCathexisBrowser.Enabled = true;
            this.axCathexisBrowser.Location = new System.Drawing.Point(261, 10);
            this.axCathexisBrowser.Name = "axCathexisBrowser";
            this.axCathexisBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axCathexisBrowser.OcxState")));
            this.axCathexisBrowser.Size = new System.Drawing.Size(218, 146);
            this.axCathexisBrowser.TabIndex = 6;
            this.axCathexisBrowser.Visible = false;
            // 
            // btnView
            // 
            this.btnView.Location = new System.Drawing.Point(421, 162);
            this.btnView.Name = "btnView";
            this.btnView.Size = new System.Drawing.Size(58, 23);
            this.btnView.TabIndex = 7;
            this.btnView.Text = "View";
            this.btnView.UseVisualStyleBackColor = true;
            this.btnView.Visible = false;
            this.btnView.Click += new System.EventHandler(this.btnView_Click);
            // 
            // CathexisVideoServerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnView);
            this.Controls.Add(this.axCathexisBrowser);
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
            this.Name = "CathexisVideoServerControl";
            this.Size = new System.Drawing.Size(503, 197);
            ((System.ComponentModel.ISupportInitialize)(this.axCathexisBrowser)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion
    }
}
