/*
 * Shows the live view of the HikVision camera channel being configured, so the installer can check the
 * address, login and channel. The device is opened when the window is shown and closed with the window;
 * a failed login or live view start is reported in the title and status line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using HikVisionSupport;
using LPRCommon.Config;

namespace LPRCommon.LPR.CameraLPR.HikVision
{
    public class HikVisionCameraViewerForm : Form
    {
        protected HikVisionLPRCameraConfig Config;
        protected HikVisionDevice Device;
        protected PictureBox pbVideo;
        protected Label lblStatus;

        public HikVisionCameraViewerForm(HikVisionLPRCameraConfig cnf)
        {
            Config = cnf;
            Text = "Camera View: " + cnf.CameraName;
            ClientSize = new Size(660, 520);
            StartPosition = FormStartPosition.CenterParent;
            lblStatus = new Label() { Dock = DockStyle.Bottom, Height = 20, Text = "Connecting to " + cnf.Address + "..." };
            pbVideo = new PictureBox() { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };
            // The fill control is added before the bottom-docked label; WinForms docks the
            // last-added control first, so the label takes the bottom strip and the picture fills
            // the rest.
            Controls.Add(pbVideo);
            Controls.Add(lblStatus);
            Shown += HikVisionCameraViewerForm_Shown;
            FormClosing += HikVisionCameraViewerForm_FormClosing;
        }

        /// <summary>
        /// Connecting in Shown rather than in the constructor lets the window appear first with its
        /// "Connecting" status; on either failure the device stays set, so FormClosing still
        /// releases it.
        /// </summary>
        private void HikVisionCameraViewerForm_Shown(object sender, EventArgs e)
        {
            Device = new HikVisionDevice();
            Device.NewFrameEvent += Device_NewFrameEvent;
            if (!Device.Connect(Config.Address, Config.Port, Config.Username, Config.Password))
            {
                lblStatus.Text = "Unable to connect to the camera at " + Config.Address + ":" + Config.Port.ToString();
                return;
            }
            Device.SetFrameRate(5);
            if (!Device.Start(Config.Channel))
            {
                lblStatus.Text = "Unable to start the live view of channel " + Config.Channel.ToString();
                return;
            }
            lblStatus.Text = "Channel " + Config.Channel.ToString() + " of " + Device.GetDeviceName();
        }

        private void Device_NewFrameEvent(Image<Bgr, byte> image)
        {
            // Frames that arrive after the window is disposed or before its handle exists are
            // dropped, because BeginInvoke needs a live handle.
            if (image == null || IsDisposed || !IsHandleCreated)
            {
                return;
            }
            // Converted here, so only the Bitmap is handed to the UI thread through BeginInvoke.
            Bitmap bmp = image.ToBitmap();
            BeginInvoke(new Action(() =>
            {
                // The previous frame is disposed only after the picture box holds the new one, so
                // one bitmap per frame does not pile up.
                Image old = pbVideo.Image;
                pbVideo.Image = bmp;
                if (old != null)
                {
                    old.Dispose();
                }
            }));
        }

        private void HikVisionCameraViewerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Device != null)
            {
                // Unhooking before Stop means no further frames are queued onto a closing form.
                Device.NewFrameEvent -= Device_NewFrameEvent;
                Device.Stop();
                Device.Disconnect();
                Device.Dispose();
                Device = null;
            }
        }
    }
}
