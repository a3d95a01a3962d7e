/*
 * Fetches one frame of a detection from a data server, shows it in a picture box inside a panel,
 * and lets the user pan by dragging, zoom with the mouse wheel and save the image as JPEG. The
 * constructor stores the detection and server settings, and only then calls
 * PopulateDetectionFrame, which reads them. The drag handlers and the wheel handler both compute a
 * new location and pass it through SetPictureFramePosition. That method keeps the picture box's
 * edges at or beyond the panel's edges.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using LPRCommon.Config;
using LPRCommon.Database;

namespace LPRCommon.UI
{
    public partial class DetailedImagedViewForm : Form
    {
        /// <summary>
        /// Point inside pbFrame where the left button was last pressed; the move and up handlers
        /// measure the drag offset from it.
        /// </summary>
        private Point mouseDown;
        private DetectionResult Detection;
        private DataServerConnectionConfig Dataserver;

        /// <summary>
        /// The fields must be set before PopulateDetectionFrame reads them. The picture box is then
        /// sized to the image's own pixel size, so the first view is one to one.
        /// </summary>
        public DetailedImagedViewForm(DetectionResult dr, DataServerConnectionConfig ds, DetectionDatabase.DetectionFrameEnum frame)
        {
            this.Detection = dr;
            this.Dataserver = ds;
            InitializeComponent();

            pbFrame.Image = PopulateDetectionFrame(frame);
            if (pbFrame.Image != null)
            {
                this.pbFrame.Width = pbFrame.Image.Width;
                this.pbFrame.Height = pbFrame.Image.Height;                
            }

        }

        /// <summary>
        /// Posts a multipart form with the credentials, detection id, fixed framesize and quality
        /// values, and a frametype chosen from the enum. Returns the decoded image, or logs the
        /// exception and returns null.
        /// </summary>
        private Image PopulateDetectionFrame(DetectionDatabase.DetectionFrameEnum frame)
        {
            HttpContent username = new StringContent(this.Dataserver.Username);
            HttpContent password = new StringContent(this.Dataserver.Password);
            HttpContent detectionid = new StringContent(this.Detection.DatabaseID.ToString());

            MultipartFormDataContent formContent = new MultipartFormDataContent();
            formContent.Add(username, "Username");
            formContent.Add(password, "Password");
            formContent.Add(detectionid, "DetectionID");
            formContent.Add(new StringContent("full"), "framesize");
            formContent.Add(new StringContent("95"), "quality");
            switch (frame)
            {
                case DetectionDatabase.DetectionFrameEnum.DetectionFrame:
                    formContent.Add(new StringContent("frame"), "frametype");
                    break;
                case DetectionDatabase.DetectionFrameEnum.NextFrame:
                    formContent.Add(new StringContent("nextframe"), "frametype");
                    break;
                case DetectionDatabase.DetectionFrameEnum.PreviousFrame:
                    formContent.Add(new StringContent("previousframe"), "frametype");
                    break;
                // Any other enum value sends the form with no frametype field.
                default:
                    break;
            }

            string httpUrl = "http://" + this.Dataserver.Server;
            if (this.Dataserver.Port != 80 && this.Dataserver.Port != 0)
            {
                httpUrl = httpUrl + ":" + this.Dataserver.Port.ToString();
            }
            httpUrl = httpUrl + "/client/getframe";

            HttpClientHandler hh = new HttpClientHandler();
            HttpClient h = new HttpClient(hh);
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, httpUrl);
                req.Headers.ExpectContinue = false; //so it works against apache proxied servers
                req.Content = formContent;
                // Blocks the calling thread until the response arrives, so the form's constructor
                // waits on the network. A failed send surfaces through Wait and is caught below.
                Task<HttpResponseMessage> response = h.SendAsync(req);
                response.Wait();

                // The status code is not checked; a response body that is not an image makes
                // Image.FromStream throw into the catch.
                return (Bitmap)Image.FromStream(response.Result.Content.ReadAsStreamAsync().Result);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message,
                                        ex, null, "PopulateDetectionFrame", "DetailedImagedViewForm.cs", 101);
            }
            // With a null image the constructor skips sizing, and the wheel and save handlers
            // return early.
            return null;

        }

        private void pbFrame_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
                this.mouseDown = e.Location;
        }

        private void pbFrame_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // pbFrame moves with the drag, so the cursor's offset from the press point inside
                // the box is the shift needed. For example, a press at (100,50) and a release at
                // (110,45) move the box by +10 and -5.
                Point currentlocation = e.Location;
                int xdiff = (currentlocation.X - this.mouseDown.X);
                int ydiff = (currentlocation.Y - this.mouseDown.Y);

                int newpicbox_x = pbFrame.Location.X + xdiff;
                int newpicbox_y = pbFrame.Location.Y + ydiff;

                SetPictureFramePosition(newpicbox_x, newpicbox_y);
            }
        }

        private void pbFrame_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs on each move while the left button is held, so the grabbed point keeps
            // following the cursor.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                Point currentlocation = e.Location;
                int xdiff = (currentlocation.X - this.mouseDown.X);
                int ydiff = (currentlocation.Y - this.mouseDown.Y);

                int newpicbox_x = pbFrame.Location.X + xdiff;
                int newpicbox_y = pbFrame.Location.Y + ydiff;

                SetPictureFramePosition(newpicbox_x, newpicbox_y);
            }
        }

        /// <summary>
        /// Each wheel event grows or shrinks the box by a tenth and shifts it by half that change.
        /// For example, a width of 600 at x=0 becomes 660 at x=-30, or 540 at x=30. With a zero
        /// Delta the width and height fall back to the image's size.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            Image img = pbFrame.Image;
            if (img == null)
                return;
            int width = img.Width;
            int height = img.Height;
            int x = pbFrame.Location.X;
            int y = pbFrame.Location.Y;

            if (e.Delta > 0)
            {
                width = pbFrame.Size.Width + (pbFrame.Size.Width / 10);
                height = pbFrame.Size.Height + (pbFrame.Size.Height / 10);
                x = pbFrame.Location.X - (pbFrame.Size.Width / 10 / 2);
                y = pbFrame.Location.Y - (pbFrame.Size.Height / 10 / 2);
            }
            else if (e.Delta < 0)
            {
                width = pbFrame.Size.Width - (pbFrame.Size.Width / 10);
                height = pbFrame.Size.Height - (pbFrame.Size.Height / 10);
                x = pbFrame.Location.X + (pbFrame.Size.Width / 10 / 2);
                y = pbFrame.Location.Y + (pbFrame.Size.Height / 10 / 2);
            }
            if (x > 0)
                x = 0;
            if (y > 0)
                y = 0;
            // The box never shrinks below the panel, so zooming out stops at panel size.
            if (width < pnlFramePanel.Width) width = pnlFramePanel.Width;
            if (height < pnlFramePanel.Height) height = pnlFramePanel.Height;
            SetPictureFramePositionAndSize(x, y, width, height);
        }

        /// <summary>
        /// Keeps x between panel.Width - pbFrame.Width and 0, and likewise for y. If the box is
        /// narrower than the panel, the second check wins and the box sits against the right edge.
        /// </summary>
        private void SetPictureFramePosition(int x, int y)
        {
            if (x > 0) x = 0;
            if (y > 0) y = 0;
            if (x + pbFrame.Width < pnlFramePanel.Width) x = pnlFramePanel.Width - pbFrame.Width;
            if (y + pbFrame.Height < pnlFramePanel.Height) y = pnlFramePanel.Height - pbFrame.Height;

            pbFrame.Location = new Point(x, y);
        }

        private void SetPictureFramePositionAndSize(int x, int y, int width, int height)
        {
            if (width < pnlFramePanel.Width) width = pnlFramePanel.Width;
            if (height < pnlFramePanel.Height) height = pnlFramePanel.Height;

            // The size is applied first because SetPictureFramePosition clamps against pbFrame's
            // current Width and Height.
            pbFrame.Size = new Size(width, height);
            SetPictureFramePosition(x, y);
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnToolStripSave_Click(object sender, EventArgs e)
        {
            if (pbFrame.Image == null)
                return;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "JPG Files (*.jpg)|*.jpg|All Files (*.*)|*.*";
            // The file is always written in JPEG format, whatever extension or filter the user
            // picks.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                FileStream fileStream = (FileStream)saveFileDialog.OpenFile();
                pbFrame.Image.Save(fileStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                fileStream.Close();
            }
        }
    }
}
