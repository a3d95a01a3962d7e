/*
 * Shows one detection: a caption with the plate, camera, time and confidence, the detection frame
 * with the plate outlined, and a strip with the previous frame, the plate close-up and the next
 * frame. With no detection the logo (if one is set) fills the frame area. Setting Detection, or
 * calling UpdateImages after the detection's frames have been filled in (callers do that from a
 * worker thread), redraws the images; the work is moved onto the control's own thread.
 * DataServerConnection names the data server the detection came from, for the callers that keep
 * it with the detection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.UI
{
    public class DetectionDisplayControl : UserControl
    {
        private DetectionResult _Detection;
        private Image Logo;

        private Label lblCaption;
        private PictureBox pbDetectionFrame;
        private TableLayoutPanel tblStrip;
        private PictureBox pbPreviousFrame;
        private PictureBox pbNumberPlate;
        private PictureBox pbNextFrame;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataServerConnectionConfig DataServerConnection { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DetectionResult Detection
        {
            get { return _Detection; }
            set
            {
                _Detection = value;
                UpdateImages();
            }
        }

        public DetectionDisplayControl()
        {
            lblCaption = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
            pbDetectionFrame = NewPictureBox();
            pbPreviousFrame = NewPictureBox();
            pbNumberPlate = NewPictureBox();
            pbNextFrame = NewPictureBox();
            tblStrip = new TableLayoutPanel { Dock = DockStyle.Bottom, Height = 120, ColumnCount = 3, RowCount = 1 };
            for (int i = 0; i < 3; i++)
                tblStrip.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
            tblStrip.Controls.Add(pbPreviousFrame, 0, 0);
            tblStrip.Controls.Add(pbNumberPlate, 1, 0);
            tblStrip.Controls.Add(pbNextFrame, 2, 0);

            SuspendLayout();
            Controls.Add(pbDetectionFrame);
            Controls.Add(tblStrip);
            Controls.Add(lblCaption);
            BackColor = Color.Black;
            ForeColor = Color.White;
            Size = new Size(640, 480);
            ResumeLayout(false);
        }

        private static PictureBox NewPictureBox()
        {
            return new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black, Margin = new Padding(2) };
        }

        /// <summary>
        /// Shown in the frame area while no detection is displayed.
        /// </summary>
        public void SetLogo(Image logo)
        {
            Logo = logo;
            UpdateImages();
        }

        /// <summary>
        /// Rereads the caption and the frames from Detection. Safe to call from any thread; before
        /// the control has a window the call waits for nothing and the next call shows the state.
        /// </summary>
        public void UpdateImages()
        {
            if (InvokeRequired)
            {
                if (IsHandleCreated && !IsDisposed)
                    BeginInvoke(new MethodInvoker(UpdateImages));
                return;
            }

            DetectionResult dr = _Detection;
            try
            {
                if (dr == null)
                {
                    lblCaption.Text = "";
                    SetImage(pbDetectionFrame, Logo == null ? null : new Bitmap(Logo));
                    SetImage(pbPreviousFrame, null);
                    SetImage(pbNumberPlate, null);
                    SetImage(pbNextFrame, null);
                    return;
                }

                lblCaption.Text = dr.NumberPlate + "   " + dr.CameraName + "   " + dr.DetectionTime.ToString("yyyy-MM-dd HH:mm:ss") + "   " + dr.ConfidenceLevel.ToString();

                Bitmap frame = ToBitmap(dr.DetectionFrame);
                if (frame != null && !dr.NumberPlateBoundingBox.IsEmpty)
                {
                    using (Graphics g = Graphics.FromImage(frame))
                    using (Pen pen = new Pen(Color.Red, Math.Max(2, frame.Width / 300)))
                    {
                        // The box is held as fractions (0..1) of the frame.
                        RectangleF box = dr.NumberPlateBoundingBox;
                        g.DrawRectangle(pen, box.X * frame.Width, box.Y * frame.Height, box.Width * frame.Width, box.Height * frame.Height);
                    }
                }
                SetImage(pbDetectionFrame, frame);
                SetImage(pbPreviousFrame, ToBitmap(dr.PreviousFrame));
                SetImage(pbNumberPlate, ToBitmap(dr.NumberPlateImage));
                SetImage(pbNextFrame, ToBitmap(dr.NextFrame));
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to display detection: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Copies to a 32bpp bitmap, which can be drawn on, and lets the image go.
        /// </summary>
        private static Bitmap ToBitmap(Image<Bgr, byte> image)
        {
            if (image == null)
                return null;
            using (image)
            using (Bitmap bmp = image.ToBitmap())
            {
                Bitmap copy = new Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(copy))
                    g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
                return copy;
            }
        }

        private static void SetImage(PictureBox pb, Image image)
        {
            Image old = pb.Image;
            pb.Image = image;
            if (old != null)
                old.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SetImage(pbDetectionFrame, null);
                SetImage(pbPreviousFrame, null);
                SetImage(pbNumberPlate, null);
                SetImage(pbNextFrame, null);
            }
            base.Dispose(disposing);
        }
    }
}
