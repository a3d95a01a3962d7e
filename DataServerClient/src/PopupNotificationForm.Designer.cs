namespace DataServerClient
{
    public partial class PopupNotificationForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private LPRCommon.Alerts.VehicleNotificationControl vehicleNotificationControl1;

        public PopupNotificationForm(LPRCommon.Alerts.PopupNotificationClient client)
        {
            InitializeComponent();

            if (!Program.CurrentUser.GetPermission(LPRCommon.Database.DetectionDatabase.PermissionEnum.VerifyDetection))
            {
                vehicleNotificationControl1.VerifyButtonVisible = false;
            }

            vehicleNotificationControl1.SoundEffect = Program.Config.DataServers[Program.Config.CurrentDataserver].AlertSound;
            vehicleNotificationControl1.Volume = ((float)Program.Config.DataServers[Program.Config.CurrentDataserver].AlertSoundVolume) / 100.0F;

            vehicleNotificationControl1.AddClient(client);
        }

        private void vehicleNotificationControl1_NumberPlateImageVerification(LPRCommon.Alerts.NetworkClientNotification notification)
        {
            Program.MainForm.NumberPlateImageVerification(notification);
        }

        private void PopupNotificationForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        private void PopupNotificationForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            vehicleNotificationControl1.Shutdown();
        }

        private void vehicleNotificationControl1_NewNotifications(object sender, System.EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => { vehicleNotificationControl1_NewNotifications(sender, e); }));
                return;
            }
            if (sender.GetType() == typeof(LPRCommon.Alerts.NetworkClientNotification))
            {
                LPRCommon.Alerts.NetworkClientNotification notification = (LPRCommon.Alerts.NetworkClientNotification)sender;

                // Show form automatically if config to open popup window is true and window is hidden.
                if (!Visible && Program.Config.CurrentDataServerConfig.OpenPopupWindow)
                    Show();

                // Bring form to the front of the other windows as needed.
                if (notification.BringWindowToFront)
                {
                    if (WindowState == System.Windows.Forms.FormWindowState.Minimized)
                    {
                        WindowState = System.Windows.Forms.FormWindowState.Normal;
                    }
                    else
                    {
                        TopMost = true;
                        Focus();
                        BringToFront();
                        TopMost = false;
                    }
                }
            }
        }

        private void vehicleNotificationControl1_RejectVehicleVerification(object sender, System.EventArgs e)
        {
            if (e.GetType() == typeof(LPRCommon.Alerts.VehicleNotificationControl.VehicleNotificationEventArgs))
            {
                LPRCommon.Alerts.NetworkClientNotification notification = ((e as LPRCommon.Alerts.VehicleNotificationControl.VehicleNotificationEventArgs).Notification);
                Program.MainForm.VerifyVehicle(notification, false);
            }
        }

        private void vehicleNotificationControl1_AcceptVehicleVerification(object sender, System.EventArgs e)
        {
            if (e.GetType() == typeof(LPRCommon.Alerts.VehicleNotificationControl.VehicleNotificationEventArgs))
            {
                LPRCommon.Alerts.NetworkClientNotification notification = ((e as LPRCommon.Alerts.VehicleNotificationControl.VehicleNotificationEventArgs).Notification);
                Program.MainForm.VerifyVehicle(notification, true);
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PopupNotificationForm));
            vehicleNotificationControl1 = new LPRCommon.Alerts.VehicleNotificationControl();
            SuspendLayout();
            // 
            // vehicleNotificationControl1
            // 
            vehicleNotificationControl1.BackColor = System.Drawing.SystemColors.Control;
            vehicleNotificationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            vehicleNotificationControl1.Location = new System.Drawing.Point(0, 0);
            vehicleNotificationControl1.Name = "vehicleNotificationControl2";
            vehicleNotificationControl1.Size = new System.Drawing.Size(1173, 587);
            vehicleNotificationControl1.SoundEffect = 0;
            vehicleNotificationControl1.TabIndex = 0;
            vehicleNotificationControl1.VerifyButtonVisible = true;
            vehicleNotificationControl1.Volume = 0.75F;
            vehicleNotificationControl1.NewNotifications += new System.EventHandler(vehicleNotificationControl1_NewNotifications);
            vehicleNotificationControl1.AcceptVehicleVerification += new System.EventHandler(vehicleNotificationControl1_AcceptVehicleVerification);
            vehicleNotificationControl1.RejectVehicleVerification += new System.EventHandler(vehicleNotificationControl1_RejectVehicleVerification);
            vehicleNotificationControl1.NumberPlateImageVerification += new LPRCommon.Alerts.VehicleNotificationControl.NumberPlateImageVerificationCallback(vehicleNotificationControl1_NumberPlateImageVerification);
            // 
            // PopupNotificationForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1173, 587);
            Controls.Add(vehicleNotificationControl1);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Name = "PopupNotificationForm";
            Text = "Vehicle Alert";
            FormClosing += PopupNotificationForm_FormClosing;
            FormClosed += PopupNotificationForm_FormClosed;
            ResumeLayout(false);
        }
    }
}
