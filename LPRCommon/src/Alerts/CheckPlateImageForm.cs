/*
 * A top-most dialog with no control box shows the plate image and formatted plate text and asks
 * the operator to mark the read Correct or Wrong. When the form is shown it may start a repeating
 * alarm, and a timer stops that alarm once the notification's timeout has passed. Either button,
 * or closing the form, stops both the timer and the sound. The buttons then store the verdict on
 * the notification and raise PlateVerification, so the owner can read the verdict through
 * Notification.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.Alerts
{
    public class CheckPlateImageForm : Form
    {
        protected NetworkClientNotification CurrentNotification;
        protected DateTime AudioVisualStartTime;
        /// <summary>
        /// Number of seconds the alarm may run before the timer stops it. It is replaced by the
        /// notification's AudioVisualTimeout.
        /// </summary>
        protected int AudioVisualDisplayTimeInSeconds = 20;

        private IContainer components;
        private Emgu.CV.UI.ImageBox imgNumberPlate;
        private Label lbNumberPlate;
        private Button btnCorrect;
        private Button btnWrong;
        private System.Windows.Forms.Timer SoundNotificationTimer;

        /// <summary>
        /// Index handed to AlertSoundEffectsClass.Play, which recognises 0 to 5.
        /// </summary>
        public int SoundEffect { get; set; } = 0;

        public float Volume { get; set; } = 0.75f;

        public bool Mute { get; set; }

        /// <summary>
        /// Raised with null event args after the verdict has been stored. Handlers read the result
        /// from Notification.
        /// </summary>
        public event EventHandler PlateVerification;

        public NetworkClientNotification Notification => CurrentNotification;

        public CheckPlateImageForm(NetworkClientNotification notification)
        {
            InitializeComponent();
            CurrentNotification = notification;
            imgNumberPlate.Image = (Emgu.CV.IImage)(notification.Detection.NumberPlateImage);
            lbNumberPlate.Text = LPRCommon.Utility.StringFormattingClass.FormatNumberPlate(notification.Detection.NumberPlate);

            // The Shown handler resets this timing again when the sound actually starts, so the
            // timeout counts from that moment.
            if (notification.FlashBackground || notification.PlaySound)
            {
                AudioVisualDisplayTimeInSeconds = notification.AudioVisualTimeout;
                AudioVisualStartTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Close triggers FormClosing, which repeats the stop. The verdict is stored before
        /// PlateVerification fires, so handlers always see it.
        /// </summary>
        private void btnWrong_Click(object sender, EventArgs e)
        {
            SoundNotificationTimer.Enabled = false;
            AlertSoundEffectsClass.Stop();
            Close();
            CurrentNotification.IsImageVerified = NetworkClientNotification.ImageVerification.Incorrect;
            if (PlateVerification != null)
                PlateVerification(this, null);
        }

        private void btnCorrect_Click(object sender, EventArgs e)
        {
            SoundNotificationTimer.Enabled = false;
            AlertSoundEffectsClass.Stop();
            Close();
            CurrentNotification.IsImageVerified = NetworkClientNotification.ImageVerification.Correct;
            if (PlateVerification != null)
                PlateVerification(this, null);
        }

        /// <summary>
        /// The handler polls elapsed time on each tick of the timer's default interval. For
        /// example, with a 20-second timeout the sound keeps repeating until the first tick more
        /// than 20 seconds after the start, and then the timer and the sound stop.
        /// </summary>
        private void SoundNotificationTimer_Tick(object sender, EventArgs e)
        {
            if ((DateTime.Now - AudioVisualStartTime).TotalSeconds <= AudioVisualDisplayTimeInSeconds)
                return;
            SoundNotificationTimer.Enabled = false;
            AlertSoundEffectsClass.Stop();
        }

        /// <summary>
        /// Sound plays only when the notification asks for it, the form is not muted, and a window
        /// handle exists, because Invoke needs one. The start time is reset inside the call, so the
        /// timeout is measured from when the sound begins.
        /// </summary>
        private void CheckPlateImageForm_Shown(object sender, EventArgs e)
        {
            if (!CurrentNotification.PlaySound || Mute || !IsHandleCreated)
                return;

            Invoke(new MethodInvoker(() =>
            {
                AlertSoundEffectsClass.Play(SoundEffect, Volume, true);
                SoundNotificationTimer.Enabled = true;
                AudioVisualDisplayTimeInSeconds = CurrentNotification.AudioVisualTimeout;
                AudioVisualStartTime = DateTime.Now;
                SoundNotificationTimer.Enabled = true;
            }));
        }

        private void CheckPlateImageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SoundNotificationTimer.Enabled = false;
            AlertSoundEffectsClass.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            imgNumberPlate = new Emgu.CV.UI.ImageBox();
            lbNumberPlate = new Label();
            btnCorrect = new Button();
            btnWrong = new Button();
            SoundNotificationTimer = new System.Windows.Forms.Timer(components);
            ((ISupportInitialize)imgNumberPlate).BeginInit();
            SuspendLayout();

            imgNumberPlate.Location = new Point(12, 12);
            imgNumberPlate.Name = "imgNumberPlate";
            imgNumberPlate.Size = new Size(413, 125);
            imgNumberPlate.SizeMode = PictureBoxSizeMode.Zoom;
            imgNumberPlate.TabIndex = 2;
            imgNumberPlate.TabStop = false;

            lbNumberPlate.Font = new Font("Arial Black", 35f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lbNumberPlate.Location = new Point(12, 151);
            lbNumberPlate.Name = "lbNumberPlate";
            lbNumberPlate.Size = new Size(413, 69);
            lbNumberPlate.TabIndex = 3;
            lbNumberPlate.Text = "label1";
            lbNumberPlate.TextAlign = ContentAlignment.MiddleCenter;

            btnCorrect.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnCorrect.Location = new Point(12, 223);
            btnCorrect.Name = "btnCorrect";
            btnCorrect.Size = new Size(107, 57);
            btnCorrect.TabIndex = 4;
            btnCorrect.Text = "Correct";
            btnCorrect.UseVisualStyleBackColor = true;
            btnCorrect.Click += new EventHandler(btnCorrect_Click);

            btnWrong.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnWrong.Location = new Point(311, 223);
            btnWrong.Name = "btnWrong";
            btnWrong.Size = new Size(114, 57);
            btnWrong.TabIndex = 5;
            btnWrong.Text = "Wrong";
            btnWrong.UseVisualStyleBackColor = true;
            btnWrong.Click += new EventHandler(btnWrong_Click);

            SoundNotificationTimer.Tick += new EventHandler(SoundNotificationTimer_Tick);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(437, 305);
            ControlBox = false;
            Controls.Add(btnWrong);
            Controls.Add(btnCorrect);
            Controls.Add(lbNumberPlate);
            Controls.Add(imgNumberPlate);
            Name = "CheckPlateImageForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Verify Plate Read";
            TopMost = true;
            FormClosing += new FormClosingEventHandler(CheckPlateImageForm_FormClosing);
            Shown += new EventHandler(CheckPlateImageForm_Shown);
            ((ISupportInitialize)imgNumberPlate).EndInit();
            ResumeLayout(false);
        }
    }
}
