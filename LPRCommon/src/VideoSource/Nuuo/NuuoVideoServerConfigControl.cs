/*
 * Edits the connection settings for a NUUO recorder. SetConfig fills the text boxes from a
 * NuuoServerConfig, and UpdateConfig writes them back; the chosen camera is held as a
 * CameraDetails item in cbCameras. The update button first checks that every field is filled. It
 * then disables the whole control and starts an asynchronous connection on a new NuuoVideoServer
 * kept in Server. Server_ServerConnectionComplete fills the camera list on success or shows a
 * message naming the likely bad setting, and re-enables the control in every case.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Config;
using NUUO_SDK;

namespace LPRCommon.VideoSource.Nuuo
{
    public partial class NuuoVideoServerConfigControl : UserControl
    {
        public string ServerName { get { return tbServerName.Text; } }
        public string UserName { get { return tbUsername.Text; } }
        public string Password { get { return tbPassword.Text; } }
        /// <summary>
        /// Convert.ToUInt16 throws a FormatException for non-numeric text and an OverflowException
        /// for values outside 0 to 65535.
        /// </summary>
        public ushort LiveViewPort { get { return Convert.ToUInt16(tbLiveViewPort.Text); } }

        /// <summary>
        /// Returns -1 when no camera is selected, the same value SetConfig treats as "no saved
        /// camera".
        /// </summary>
        public int CameraID
        {
            get
            {
                if (cbCameras.SelectedIndex == -1)
                    return -1;

                NuuoVideoServer.CameraDetails cam = (NuuoVideoServer.CameraDetails)cbCameras.SelectedItem;

                if (cam != null)
                    return cam.ID;

                return -1;
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when nothing is selected.
        /// </summary>
        public string CameraName
        {
            get
            {
                if (cbCameras.SelectedIndex == -1)
                    return "";

                NuuoVideoServer.CameraDetails cam = (NuuoVideoServer.CameraDetails)cbCameras.SelectedItem;

                if (cam != null)
                    return cam.Name;

                return "";
            }
        }

        /// <summary>
        /// Set on each press of the update button and read when the connection completes, to fetch
        /// the camera list.
        /// </summary>
        protected NuuoVideoServer Server;

        public NuuoVideoServerConfigControl()
        {
            InitializeComponent();
        }

        public void SetConfig(NuuoServerConfig config)
        {
            tbServerName.Text = config.ServerName;
            tbLiveViewPort.Text = config.LiveViewPort.ToString();
            tbUsername.Text = config.Username;
            tbPassword.Text = config.Password;

            // Adds the saved camera as the only list item and selects it, so the saved choice
            // shows and survives UpdateConfig before any connection is made. The combo box itself
            // stays disabled until a connection succeeds.
            if ((config.CameraName != null) && (config.CameraID != -1)) {
                NuuoVideoServer.CameraDetails cam = new NuuoVideoServer.CameraDetails();
                cam.Name = config.CameraName;
                cam.ID = config.CameraID;
                cbCameras.Items.Add(cam);
                cbCameras.SelectedIndex = 0;
            }
        }

        public void UpdateConfig(NuuoServerConfig config)
        {
            config.ServerName = tbServerName.Text;
            config.LiveViewPort = Convert.ToUInt16(tbLiveViewPort.Text);
            config.Username = tbUsername.Text;
            config.Password = tbPassword.Text;

            // The camera fields are only overwritten when something is selected, so a config with
            // no selection keeps its stored camera.
            if (cbCameras.SelectedIndex != -1)
            {
                NuuoVideoServer.CameraDetails cam = (NuuoVideoServer.CameraDetails)cbCameras.SelectedItem;

                if (cam != null)
                {
                    config.CameraID = cam.ID;
                    config.CameraName = cam.Name;
                }
            }
        }

        /// <summary>
        /// Every UI change here goes through Invoke, because this handler is raised by the server
        /// object and can run off the UI thread.
        /// </summary>
        private void Server_ServerConnectionComplete(object sender, Np_Result res)
        {
            if (res == Np_Result.Np_Result_OK)
            {
                List<NuuoVideoServer.CameraDetails> cameras = Server.GetCameraList();

                cbCameras.Invoke(new MethodInvoker(
                    delegate() {
                        foreach (NuuoVideoServer.CameraDetails camera in cameras)
                        {
                            cbCameras.Items.Add(camera);
                        }

                        cbCameras.Enabled = true;
                        btnViewCamera.Enabled = true;
                    }
                ));
            }
            else if (res == NUUO_SDK.Np_Result.Np_Result_USER_ERROR)
            {
                this.Invoke(new MethodInvoker(
                    delegate()
                    {
                        MessageBox.Show("Unable to connect to the server, please check the username/password.");
                    }
                    ));
            }
            else if (res == NUUO_SDK.Np_Result.Np_Result_SOCKET_ERROR)
            {
                this.Invoke(new MethodInvoker(
                    delegate() {
                        MessageBox.Show("Unable to connect to the server, please check the server name and port.");
                    }
                    ));
            }
            else
            {
                this.Invoke(new MethodInvoker(
                    delegate() {
                        MessageBox.Show("Unable to connect to the server, please check all settings.");
                    }
                    ));
            }

            // Runs for every result and undoes the disable done before Connect, so the user can
            // correct the settings after a failure.
            this.Invoke(new MethodInvoker(
                delegate()
                {
                    this.Enabled = true;
                }
                ));
        }

        private void btnUpdateCameaList_Click(object sender, EventArgs e)
        {
            // The checks run in field order and stop at the first empty one, so only one message
            // is shown per click.
            if (tbServerName.Text.Length == 0)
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

            if (tbLiveViewPort.Text.Length == 0)
            {
                MessageBox.Show("Please enter a valid port.");
                return;
            }

            if (tbServerName.Text.Length > 0)
            {
                // The control stays disabled until Server_ServerConnectionComplete re-enables it.
                // This blocks a second connection from starting while the first is pending.
                ushort port = Convert.ToUInt16(tbLiveViewPort.Text);
                this.Enabled = false;
                Server = new NuuoVideoServer();
                Server.UserName = tbUsername.Text;
                Server.ServerName = tbServerName.Text;
                Server.Password = tbPassword.Text;
                Server.Port = port;
                // The handler is attached before Connect so the completion event cannot be missed.
                Server.ServerConnectionComplete += new NuuoVideoServer.ConnectionCompleteEventHandler(Server_ServerConnectionComplete);
                Server.Connect();
            }
        }
    }
}
