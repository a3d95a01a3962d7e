/*
 * A settings panel for entering a video server's address, authentication mode and credentials, and
 * for choosing one of its cameras. SetConfig fills the fields from a MilestoneServerConfig and
 * adds an entry carrying the stored camera name to the camera list. UpdateConfig writes the fields
 * back to the config. The Update Camera List button validates the inputs, logs in through the
 * VideoOS SDK and loads the server configuration. It then refills the camera list with the
 * de-duplicated cameras, reselecting the one whose object id SetConfig stored.
 */
namespace LPRCommon.VideoSource.Milestone
{
    using LPRCommon.Config;
    using LPRCommon.Utility.ErrorHandler;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net;
    using System.Windows.Forms;
    using VideoOS.Platform;
    using VideoOS.Platform.SDK.Platform;


    public class MilestoneVideoServerControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnViewCamera;
        private System.Windows.Forms.Button btnUpdateCameaList;
        private System.Windows.Forms.ComboBox cbCameras;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbServerAddress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbAuthentication;

        /// <summary>
        /// The object id remembered by SetConfig, used to reselect that camera after the list is
        /// refreshed. It is empty until SetConfig runs.
        /// </summary>
        protected string CameraObjectID = "";


        public MilestoneVideoServerControl()
        {
            InitializeComponent();

            // The designer's three entries are replaced by Basic alone, and Basic is selected by
            // default.
            cbAuthentication.Items.Clear();
            cbAuthentication.Items.Add("Basic");
            cbAuthentication.SelectedIndex = 0;
        }

        public void SetConfig(MilestoneServerConfig config)
        {

            tbServerAddress.Text = config.ServerAddress;
            // A null mode keeps the current selection, which is Basic from the constructor.
            if (config.AuthenticationMode != null)
            {
                cbAuthentication.SelectedItem = config.AuthenticationMode;
            }
            tbUsername.Text = config.Username;
            tbPassword.Text = config.Password;
            // Camera will be selected from this item on first update click
            Item item = new Item();
            // A null camera name becomes an empty name, so the entry can still be added and
            // selected.
            if (config.CameraName == null)
            {
                item.Name = "";
            }
            else
            {
                item.Name = config.CameraName;
            }
            // Each call adds another entry; the list is cleared only by a successful refresh.
            cbCameras.Items.Add(item);
            cbCameras.SelectedIndex = 0;
            CameraObjectID = config.CameraObjectID;
        }

        public void UpdateConfig(MilestoneServerConfig config)
        {
            config.ServerAddress = tbServerAddress.Text;
            // If nothing is selected, the stored authentication mode is left unchanged.
            if (cbAuthentication.SelectedItem != null)
            {
                config.AuthenticationMode = cbAuthentication.SelectedItem.ToString();
            }
            config.Username = tbUsername.Text;
            config.Password = tbPassword.Text;
            object obj = cbCameras.SelectedItem;

            if (obj != null)
            {
                VideoOS.Platform.Item item = obj as VideoOS.Platform.Item;
                if (item != null)
                {
                    // Only an item with an FQID updates the camera fields; otherwise CameraName
                    // and CameraObjectID keep their previous values.
                    if(item.FQID != null)
                    { 
                        config.CameraName = item.Name;
                        config.CameraObjectID = item.FQID.ObjectId.ToString();
                    }
                }

            }
        }

        private void btnUpdateCameaList_Click(object sender, EventArgs e)
        {
            if(tbServerAddress.Text.Length == 0)
            {
                MessageBox.Show("Please enter a valid server address.");
                return;
            }
            if(tbUsername.Text.Length == 0)
            {
                MessageBox.Show("Please enter a valid username.");
                return;
            }
            if(tbPassword.Text.Length == 0)
            {
                MessageBox.Show("Please enter a valid password.");
                return;
            }
            Uri url;
            if (!Uri.TryCreate("http://" + tbServerAddress.Text + "/", UriKind.Absolute, out url))
            {
                MessageBox.Show("Please enter a valid server address.");
                return;
            }

            // Add the server we'd like to login to.
            NetworkCredential netCredential = new NetworkCredential(tbUsername.Text, tbPassword.Text);
            CredentialCache cc = new CredentialCache();
            // The selected mode's text is used as the scheme paired with the entered credentials.
            cc.Add(url, cbAuthentication.SelectedItem.ToString(), netCredential);
            VideoOS.Platform.SDK.Environment.AddServer(url, cc, false);

            // Login now
            // Login as Basic as Windows use should be the user logged into the executing environment .. possible not the user that launched this plugin.

            bool loginOK = false;
            // Each failure shows a message and logs it; loginOK stays false and the camera list is
            // left as it was.
            try
            {
                VideoOS.Platform.SDK.Environment.Login(url, false); // This will throw an exception if it fails to login.
                loginOK = true;
            }
            catch(ServerNotFoundMIPException ex)
            {
                MessageBox.Show("Unable to connect to server.");
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Unable to connect to Milestone server.", ex);
            }
            catch(InvalidCredentialsMIPException ex)
            {
                MessageBox.Show("Unable to log into server, invalid username/password.");
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Unable to log into Milestone server.", ex);
            }
            catch(Exception ex)
            {
                MessageBox.Show("Unable to log into server:" + ex.ToString());
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Unable to connect to Milestone server.", ex);
            }

            if (loginOK)
            {
                // The configuration is loaded before the camera items below are read.
                VideoOS.Platform.SDK.Environment.LoadConfiguration(url);

                
                // Find our camera on the server
                List<Item> cameraList = RemoveDuplicates(FindAllCameras(Configuration.Instance.GetItemsByKind(Kind.Camera)));
                // Clearing here also removes any entry that SetConfig added.
                cbCameras.Items.Clear();
                foreach (Item finalItem in cameraList)
                {
                    cbCameras.Items.Add(finalItem);

                    // Force selection of the previously configured camera.
                    if (finalItem.FQID.ObjectId.ToString() == CameraObjectID)
                    {
                        // RemoveDuplicates leaves one item per id, so at most one item matches.
                        cbCameras.SelectedItem = finalItem;
                    }
                }
                // The list starts disabled in the designer and is enabled only after a successful
                // refresh.
                cbCameras.Enabled = true;
            }
        }

        /// <summary>
        /// Same walk as in MilestoneServer: leaf items are kept only when they are cameras, and
        /// server, camera and folder nodes that are folders are descended recursively.
        /// </summary>
        static List<Item> FindAllCameras(List<Item> folders)
        {
            List<Item> cameras = new List<Item>();
            foreach (Item folder in folders)
            {
                if (folder.FQID.FolderType == FolderType.No)
                {
                    if (folder.FQID.Kind == Kind.Camera)
                    {
                        cameras.Add(folder);
                    }
                }
                else if(folder.FQID.Kind == Kind.Server || folder.FQID.Kind == Kind.Camera || folder.FQID.Kind == Kind.Folder)
                {
                    cameras.AddRange(FindAllCameras(folder.GetChildren()));
                }
            }
            return cameras;
        }

        /// <summary>
        /// Keeps the first item for each ObjectId, in the original order.
        /// </summary>
        static List<Item> RemoveDuplicates(List<Item> list)
        {
            Hashtable cameraTable = new Hashtable(); // A quick and dirty HashSet
            List<Item> resultItemList = new List<Item>();
            foreach (Item item in list)
            {
                if (cameraTable[item.FQID.ObjectId] == null) // This makes sure we skip duplicates
                {
                    cameraTable[item.FQID.ObjectId] = "AllReadyAdded";
                    resultItemList.Add(item);
                }
            }
            return resultItemList;
        }

        private void cbCameras_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Designer components are disposed only when called with disposing true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls. The View Video Feed button is created hidden and disabled, and
        /// the camera list stays disabled until a refresh succeeds.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnViewCamera = new System.Windows.Forms.Button();
            this.btnUpdateCameaList = new System.Windows.Forms.Button();
            this.cbCameras = new System.Windows.Forms.ComboBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbServerAddress = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbAuthentication = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // btnViewCamera
            // 
            this.btnViewCamera.Enabled = false;
            this.btnViewCamera.Location = new System.Drawing.Point(101, 170);
            this.btnViewCamera.Name = "btnViewCamera";
            this.btnViewCamera.Size = new System.Drawing.Size(136, 23);
            this.btnViewCamera.TabIndex = 17;
            this.btnViewCamera.Text = "View Video Feed";
            this.btnViewCamera.UseVisualStyleBackColor = true;
            this.btnViewCamera.Visible = false;
            // 
            // btnUpdateCameaList
            // 
            this.btnUpdateCameaList.Location = new System.Drawing.Point(101, 114);
            this.btnUpdateCameaList.Name = "btnUpdateCameaList";
            this.btnUpdateCameaList.Size = new System.Drawing.Size(136, 23);
            this.btnUpdateCameaList.TabIndex = 13;
            this.btnUpdateCameaList.Text = "Update Camera List";
            this.btnUpdateCameaList.UseVisualStyleBackColor = true;
            this.btnUpdateCameaList.Click += new System.EventHandler(this.btnUpdateCameaList_Click);
            // 
            // cbCameras
            // 
            this.cbCameras.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCameras.Enabled = false;
            this.cbCameras.FormattingEnabled = true;
            this.cbCameras.Location = new System.Drawing.Point(101, 143);
            this.cbCameras.Name = "cbCameras";
            this.cbCameras.Size = new System.Drawing.Size(136, 21);
            this.cbCameras.TabIndex = 15;
            this.cbCameras.SelectedIndexChanged += new System.EventHandler(this.cbCameras_SelectedIndexChanged);
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(101, 88);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(136, 20);
            this.tbPassword.TabIndex = 12;
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(101, 62);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(136, 20);
            this.tbUsername.TabIndex = 11;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 146);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(74, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "Camera Name";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 91);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 13);
            this.label4.TabIndex = 16;
            this.label4.Text = "Password";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Username";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "Authentication";
            // 
            // tbServerAddress
            // 
            this.tbServerAddress.Location = new System.Drawing.Point(101, 10);
            this.tbServerAddress.Name = "tbServerAddress";
            this.tbServerAddress.Size = new System.Drawing.Size(136, 20);
            this.tbServerAddress.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 20;
            this.label1.Text = "Server Address";
            // 
            // cbAuthentication
            // 
            this.cbAuthentication.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAuthentication.FormattingEnabled = true;
            this.cbAuthentication.Items.AddRange(new object[] {
            "Basic",
            "Windows (current user)",
            "Windows"});
            this.cbAuthentication.Location = new System.Drawing.Point(101, 36);
            this.cbAuthentication.Name = "cbAuthentication";
            this.cbAuthentication.Size = new System.Drawing.Size(136, 21);
            this.cbAuthentication.TabIndex = 15;
            // 
            // MilestoneVideoServerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnViewCamera);
            this.Controls.Add(this.btnUpdateCameaList);
            this.Controls.Add(this.cbAuthentication);
            this.Controls.Add(this.cbCameras);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.tbUsername);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbServerAddress);
            this.Controls.Add(this.label1);
            this.Name = "MilestoneVideoServerControl";
            this.Size = new System.Drawing.Size(269, 215);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
