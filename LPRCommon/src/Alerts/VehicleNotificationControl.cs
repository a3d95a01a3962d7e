/*
 * The alert list shown by the client's popup window. AddClient hooks a PopupNotificationClient;
 * each notification it receives is handled on the UI thread: a new alert is added at the top of
 * the list (plate, camera, time, level, status), sounds its alarm and flashes the background as
 * the rule asks (both stop after the notification's AudioVisualTimeout), and NewNotifications is
 * raised with the notification as sender. A verification update changes the status of the
 * matching alert. A plate-image check opens a CheckPlateImageForm whose verdict is passed on
 * through NumberPlateImageVerification; the server's "checked" message closes it. The Verify and
 * Reject buttons raise AcceptVehicleVerification / RejectVehicleVerification for the selected
 * alert.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Alerts
{
    /// <summary>
    /// Each PopupNotificationClient event can arrive on any thread, so it is moved onto the UI
    /// thread before ProcessNotification sorts it by status into one of four handlers. The alarm
    /// and flashing state is shared by every alert: one timer, one end time and the saved normal
    /// colour. Each new alert that asks for sound or flashing resets these for the whole control.
    /// Open plate-check forms are tracked by verification ID, so a later verdict or removal message
    /// can find its form. Shutdown undoes AddClient and ends any running alarm or open form.
    /// </summary>
    public class VehicleNotificationControl : UserControl
    {
        /// <summary>
        /// Receives the CheckPlateImageForm's Notification after the user gives a verdict, not the
        /// notification the check was opened with.
        /// </summary>
        public delegate void NumberPlateImageVerificationCallback(NetworkClientNotification notification);

        public class VehicleNotificationEventArgs : EventArgs
        {
            public NetworkClientNotification Notification { get; private set; }

            public VehicleNotificationEventArgs(NetworkClientNotification notification)
            {
                Notification = notification;
            }
        }

        /// <summary>
        /// Raised with the notification itself as sender and EventArgs.Empty, so handlers must cast
        /// the sender to get the alert.
        /// </summary>
        public event EventHandler NewNotifications;
        public event EventHandler AcceptVehicleVerification;
        public event EventHandler RejectVehicleVerification;
        public event NumberPlateImageVerificationCallback NumberPlateImageVerification;

        public int SoundEffect { get; set; } = 0;
        public float Volume { get; set; } = 0.75f;
        public bool Mute { get; set; }

        /// <summary>
        /// The getter reads only the Verify button; the setter always shows or hides both buttons
        /// together.
        /// </summary>
        public bool VerifyButtonVisible
        {
            get { return btnAccept.Visible; }
            set { btnAccept.Visible = value; btnReject.Visible = value; }
        }

        protected List<PopupNotificationClient> Clients = new List<PopupNotificationClient>();
        /// <summary>
        /// Holds at most one form per Detection.VerificationID. An entry is removed on a verdict,
        /// when its form closes, or on a CHECKPLATE_REMOVE message.
        /// </summary>
        protected Dictionary<long, CheckPlateImageForm> PlateChecks = new Dictionary<long, CheckPlateImageForm>();
        /// <summary>
        /// A later alert overwrites this value. For example, an alert with a 30 second timeout
        /// followed 5 seconds later by one with a 10 second timeout stops both the sound and the
        /// flashing 15 seconds after the first.
        /// </summary>
        protected DateTime AudioVisualEndTime;
        /// <summary>
        /// Captured after InitializeComponent and restored when flashing ends, so the red toggle
        /// always returns to the designer colour.
        /// </summary>
        protected Color NormalBackColor;

        private ListView lvNotifications;
        private PictureBox pbFrame;
        private PictureBox pbPlate;
        private Label lbDetails;
        private Button btnAccept;
        private Button btnReject;
        private Timer AudioVisualTimer;

        public VehicleNotificationControl()
        {
            InitializeComponent();
            NormalBackColor = BackColor;
        }

        /// <summary>
        /// A null client is ignored. Adding the same client twice subscribes it twice, so each of
        /// its notifications is then handled twice.
        /// </summary>
        public void AddClient(PopupNotificationClient client)
        {
            if (client == null)
                return;
            Clients.Add(client);
            client.NewNotification += Client_NewNotification;
        }

        /// <summary>
        /// Unhooks every client, then stops the alarm timer and the sound, and closes every open
        /// plate-check form.
        /// </summary>
        public void Shutdown()
        {
            foreach (PopupNotificationClient client in Clients)
                client.NewNotification -= Client_NewNotification;
            Clients.Clear();
            AudioVisualTimer.Enabled = false;
            AlertSoundEffectsClass.Stop();
            // The values are copied first because Close raises FormClosed, whose handler removes
            // the entry from PlateChecks while the loop would still be enumerating it.
            foreach (CheckPlateImageForm form in new List<CheckPlateImageForm>(PlateChecks.Values))
                form.Close();
            PlateChecks.Clear();
        }

        private void Client_NewNotification(PopupNotificationClient client, NetworkClientNotification notification)
        {
            // Before the handle exists, BeginInvoke cannot be used and the notification is handled
            // on the caller's thread. Afterwards it is queued without blocking the client's
            // thread.
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new Action(() => ProcessNotification(notification)));
                return;
            }
            ProcessNotification(notification);
        }

        protected void ProcessNotification(NetworkClientNotification notification)
        {
            // Any exception is logged here, so one bad notification does not reach the client's
            // event raise or the UI message loop.
            try
            {
                // Notifications with any other status are ignored.
                if (notification.NotificationStatus == NetworkClientNotification.NEW)
                    AddAlert(notification);
                else if (notification.NotificationStatus == NetworkClientNotification.VERIFYUPDATE)
                    UpdateVerification(notification);
                else if (notification.NotificationStatus == NetworkClientNotification.CHECKPLATE)
                    ShowPlateCheck(notification);
                else if (notification.NotificationStatus == NetworkClientNotification.CHECKPLATE_REMOVE)
                    RemovePlateCheck(notification);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error showing notification: " + ex.Message, ex);
            }
        }

        protected void AddAlert(NetworkClientNotification notification)
        {
            DetectionResult dr = notification.Detection;
            // The subitems follow the column order set in InitializeComponent (Time, Plate,
            // Camera, Level, Status). A null Detection leaves the first three columns empty.
            ListViewItem item = new ListViewItem(dr != null ? dr.DetectionTime.ToString("yyyy-MM-dd HH:mm:ss") : "");
            item.SubItems.Add(dr != null ? LPRCommon.Utility.StringFormattingClass.FormatNumberPlate(dr.NumberPlate) : "");
            item.SubItems.Add(dr != null ? dr.CameraName : "");
            item.SubItems.Add(notification.VOI != null ? notification.VOI.LevelString() : "");
            item.SubItems.Add(notification.VerificationRequired ? notification.VerificationStatus : "");
            item.Tag = notification;
            // Inserting at index 0 keeps the newest alert at the top and makes it the only
            // selected item.
            lvNotifications.Items.Insert(0, item);
            lvNotifications.SelectedItems.Clear();
            item.Selected = true;
            ShowNotification(notification);

            if (notification.PlaySound || notification.FlashBackground)
            {
                // The timeout is in seconds. With a timeout of 10 and the 500 ms timer, the tick
                // handler runs about 20 times before stopping everything.
                AudioVisualEndTime = DateTime.Now.AddSeconds(notification.AudioVisualTimeout);
                // Mute suppresses only the sound; flashing still follows FlashBackground.
                if (notification.PlaySound && !Mute)
                    AlertSoundEffectsClass.Play(SoundEffect, Volume, true);
                // The tick handler reads this flag to decide whether to toggle the background.
                AudioVisualTimer.Tag = notification.FlashBackground;
                AudioVisualTimer.Enabled = true;
            }

            NewNotifications?.Invoke(notification, EventArgs.Empty);
        }

        protected void UpdateVerification(NetworkClientNotification update)
        {
            // An update without VVD cannot be matched. Every list item with the same VVD ID is
            // updated, because the loop does not stop at the first match.
            if (update.VVD == null)
                return;
            foreach (ListViewItem item in lvNotifications.Items)
            {
                NetworkClientNotification n = (NetworkClientNotification)item.Tag;
                if (n.VVD != null && n.VVD.ID == update.VVD.ID)
                {
                    n.VVD = update.VVD;
                    n.VerificationStatus = update.VVD.VerificationStatus;
                    // Index 4 is the Status column.
                    item.SubItems[4].Text = n.VerificationStatus;
                }
            }
            // Redraws the details pane in case the selected alert was one of those just updated.
            if (lvNotifications.SelectedItems.Count > 0)
                ShowNotification((NetworkClientNotification)lvNotifications.SelectedItems[0].Tag);
        }

        protected void ShowPlateCheck(NetworkClientNotification notification)
        {
            long id = notification.Detection.VerificationID;
            // A repeat check for an ID whose form is still open is ignored.
            if (PlateChecks.ContainsKey(id))
                return;
            CheckPlateImageForm form = new CheckPlateImageForm(notification);
            form.SoundEffect = SoundEffect;
            form.Volume = Volume;
            form.Mute = Mute;
            form.PlateVerification += (s, e) =>
            {
                // The entry is removed before the event is raised. The later FormClosed removal
                // then finds no key, which Remove tolerates.
                PlateChecks.Remove(id);
                NumberPlateImageVerification?.Invoke(form.Notification);
            };
            form.FormClosed += (s, e) => PlateChecks.Remove(id);
            PlateChecks.Add(id, form);
            form.Show(this);
        }

        protected void RemovePlateCheck(NetworkClientNotification notification)
        {
            CheckPlateImageForm form;
            // The entry is removed before Close, so the removal that FormClosed triggers finds
            // nothing left to do.
            if (notification.Detection != null && PlateChecks.TryGetValue(notification.Detection.VerificationID, out form))
            {
                PlateChecks.Remove(notification.Detection.VerificationID);
                form.Close();
            }
        }

        protected void ShowNotification(NetworkClientNotification notification)
        {
            DetectionResult dr = notification.Detection;
            // Missing images clear the picture boxes, so no image from an earlier alert stays on
            // screen.
            pbFrame.Image = dr != null && dr.DetectionFrame != null ? dr.DetectionFrame.Bitmap : null;
            pbPlate.Image = dr != null && dr.NumberPlateImage != null ? dr.NumberPlateImage.Bitmap : null;
            string text = "";
            if (dr != null)
                text += "Plate: " + dr.NumberPlate + Environment.NewLine + "Camera: " + dr.CameraName + Environment.NewLine + "Time: " + dr.DetectionTime.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine;
            VehicleOfInterest voi = notification.VOI;
            if (voi != null)
                text += "Level: " + voi.LevelString() + Environment.NewLine + "Vehicle: " + voi.Make + " " + voi.Model + " " + voi.Colour + Environment.NewLine + "Notes: " + voi.Notes + Environment.NewLine;
            if (notification.VerificationRequired)
                text += "Verification: " + notification.VerificationStatus;
            lbDetails.Text = text;
            // Verify and Reject can be used only on alerts that need verification.
            btnAccept.Enabled = btnReject.Enabled = notification.VerificationRequired;
        }

        private NetworkClientNotification SelectedNotification()
        {
            // MultiSelect is off, so at most one item is selected.
            return lvNotifications.SelectedItems.Count > 0 ? (NetworkClientNotification)lvNotifications.SelectedItems[0].Tag : null;
        }

        private void lvNotifications_SelectedIndexChanged(object sender, EventArgs e)
        {
            NetworkClientNotification n = SelectedNotification();
            if (n != null)
                ShowNotification(n);
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            NetworkClientNotification n = SelectedNotification();
            if (n != null)
                AcceptVehicleVerification?.Invoke(this, new VehicleNotificationEventArgs(n));
        }

        private void btnReject_Click(object sender, EventArgs e)
        {
            NetworkClientNotification n = SelectedNotification();
            if (n != null)
                RejectVehicleVerification?.Invoke(this, new VehicleNotificationEventArgs(n));
        }

        private void AudioVisualTimer_Tick(object sender, EventArgs e)
        {
            // Once the end time has passed, the sound stops and the colour is restored, whether or
            // not flashing was asked for.
            if (DateTime.Now > AudioVisualEndTime)
            {
                AudioVisualTimer.Enabled = false;
                AlertSoundEffectsClass.Stop();
                BackColor = NormalBackColor;
                return;
            }
            // A null or false Tag leaves the colour alone. A true Tag swaps between red and the
            // normal colour on each 500 ms tick.
            if ((AudioVisualTimer.Tag as bool?) == true)
                BackColor = BackColor == Color.Red ? NormalBackColor : Color.Red;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is created in InitializeComponent without a components container, so it
            // has to be disposed here.
            if (disposing)
                AudioVisualTimer.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lvNotifications = new ListView();
            pbFrame = new PictureBox();
            pbPlate = new PictureBox();
            lbDetails = new Label();
            btnAccept = new Button();
            btnReject = new Button();
            AudioVisualTimer = new Timer();
            SuspendLayout();

            lvNotifications.View = View.Details;
            lvNotifications.FullRowSelect = true;
            lvNotifications.HideSelection = false;
            lvNotifications.MultiSelect = false;
            lvNotifications.Dock = DockStyle.Left;
            lvNotifications.Width = 460;
            lvNotifications.Columns.Add("Time", 130);
            lvNotifications.Columns.Add("Plate", 90);
            lvNotifications.Columns.Add("Camera", 100);
            lvNotifications.Columns.Add("Level", 60);
            lvNotifications.Columns.Add("Status", 75);
            lvNotifications.SelectedIndexChanged += lvNotifications_SelectedIndexChanged;

            pbFrame.Location = new Point(470, 8);
            pbFrame.Size = new Size(480, 300);
            pbFrame.SizeMode = PictureBoxSizeMode.Zoom;
            pbFrame.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            pbPlate.Location = new Point(470, 316);
            pbPlate.Size = new Size(240, 80);
            pbPlate.SizeMode = PictureBoxSizeMode.Zoom;
            pbPlate.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;

            lbDetails.Location = new Point(720, 316);
            lbDetails.Size = new Size(300, 160);
            lbDetails.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;

            btnAccept.Text = "Verify";
            btnAccept.Location = new Point(470, 410);
            btnAccept.Size = new Size(110, 40);
            btnAccept.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            btnAccept.Enabled = false;
            btnAccept.Click += btnAccept_Click;

            btnReject.Text = "Reject";
            btnReject.Location = new Point(590, 410);
            btnReject.Size = new Size(110, 40);
            btnReject.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            btnReject.Enabled = false;
            btnReject.Click += btnReject_Click;

            AudioVisualTimer.Interval = 500;
            AudioVisualTimer.Tick += AudioVisualTimer_Tick;

            Controls.Add(pbFrame);
            Controls.Add(pbPlate);
            Controls.Add(lbDetails);
            Controls.Add(btnAccept);
            Controls.Add(btnReject);
            Controls.Add(lvNotifications);
            Name = "VehicleNotificationControl";
            Size = new Size(1030, 470);
            ResumeLayout(false);
        }
    }
}
