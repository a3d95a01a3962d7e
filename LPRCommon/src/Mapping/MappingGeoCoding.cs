/*
 * Dialog for choosing a position: latitude and longitude boxes, and a world grid (equirectangular,
 * 30-degree lines) where a click sets both values and a cross marks the current position. OK
 * accepts the values typed or clicked; Latitude and Longitude hold the result and start with the
 * values passed in. Latitudes are kept within -90..90 and longitudes within -180..180.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace LPRCommon.Mapping
{
    public class MappingGeoCoding : Form
    {
        private TextBox tbLatitude;
        private TextBox tbLongitude;
        private Panel pnlMap;
        private Button btnOK;
        private Button btnCancel;

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public MappingGeoCoding(double latitude, double longitude)
        {
            // Out-of-range input is clamped before any control exists, so 95 becomes 90 and -200
            // becomes -180.
            Latitude = Math.Max(-90, Math.Min(90, latitude));
            Longitude = Math.Max(-180, Math.Min(180, longitude));
            InitializeComponent();
            // Must follow InitializeComponent because it writes to the text boxes and the panel.
            ShowValues();
        }

        private void ShowValues()
        {
            // Six decimals in the current culture, the same culture ReadValues and tb_Leave parse
            // with, so the values shown read back unchanged.
            tbLatitude.Text = Latitude.ToString("0.000000");
            tbLongitude.Text = Longitude.ToString("0.000000");
            pnlMap.Invalidate();
        }

        /// <summary>
        /// Reads the boxes; returns false (and says which box) when one is not a number in range.
        /// </summary>
        private bool ReadValues()
        {
            double lat, lng;
            if (!double.TryParse(tbLatitude.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out lat) || lat < -90 || lat > 90)
            {
                MessageBox.Show("Please enter a latitude between -90 and 90.");
                return false;
            }
            if (!double.TryParse(tbLongitude.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out lng) || lng < -180 || lng > 180)
            {
                MessageBox.Show("Please enter a longitude between -180 and 180.");
                return false;
            }
            Latitude = lat;
            Longitude = lng;
            return true;
        }

        private void pnlMap_MouseClick(object sender, MouseEventArgs e)
        {
            Size s = pnlMap.ClientSize;
            // Inverse of the mapping in pnlMap_Paint. On a 540-pixel-wide panel, x=270 gives 0 and
            // x=0 gives -180, so a click never quite reaches 180. Math.Max keeps a collapsed panel
            // from dividing by zero.
            Longitude = Math.Round(e.X * 360.0 / Math.Max(1, s.Width) - 180.0, 6);
            // Top edge is 90 and the values fall as y grows; on a 270-pixel-high panel, y=135
            // gives 0.
            Latitude = Math.Round(90.0 - e.Y * 180.0 / Math.Max(1, s.Height), 6);
            ShowValues();
        }

        private void pnlMap_Paint(object sender, PaintEventArgs e)
        {
            Size s = pnlMap.ClientSize;
            Graphics g = e.Graphics;
            g.Clear(Color.LightSteelBlue);
            using (Pen grid = new Pen(Color.SteelBlue))
            {
                for (int lng = -180; lng <= 180; lng += 30)
                {
                    // Thirteen vertical lines from -180 to 180 and seven horizontal ones from -90
                    // to 90, scaled to the current size. This is why a resize repaints the panel.
                    float x = (float)((lng + 180) * s.Width / 360.0);
                    g.DrawLine(grid, x, 0, x, s.Height);
                }
                for (int lat = -90; lat <= 90; lat += 30)
                {
                    float y = (float)((90 - lat) * s.Height / 180.0);
                    g.DrawLine(grid, 0, y, s.Width, y);
                }
            }
            float px = (float)((Longitude + 180) * s.Width / 360.0);
            float py = (float)((90 - Latitude) * s.Height / 180.0);
            using (Pen mark = new Pen(Color.Red, 2))
            {
                // Each arm of the cross runs 6 pixels either side of the position.
                g.DrawLine(mark, px - 6, py, px + 6, py);
                g.DrawLine(mark, px, py - 6, px, py + 6);
            }
        }

        /// <summary>
        /// Only valid input closes the dialog with OK; otherwise ReadValues has shown its message
        /// and the form stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (ReadValues())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Updates the values only when both boxes hold numbers in range, and otherwise keeps the
        /// earlier values without a message. Clicks and this handler change Latitude and Longitude
        /// even if the dialog is later cancelled.
        /// </summary>
        private void tb_Leave(object sender, EventArgs e)
        {
            double lat, lng;
            if (double.TryParse(tbLatitude.Text, out lat) && double.TryParse(tbLongitude.Text, out lng) && Math.Abs(lat) <= 90 && Math.Abs(lng) <= 180)
            {
                Latitude = lat;
                Longitude = lng;
                pnlMap.Invalidate();
            }
        }

        /// <summary>
        /// The map panel is anchored on all sides and the buttons bottom-right, so the grid grows
        /// with the form. Cancel closes through its DialogResult and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            Label lblLat = new Label { Text = "Latitude", Location = new Point(12, 15), AutoSize = true };
            Label lblLng = new Label { Text = "Longitude", Location = new Point(220, 15), AutoSize = true };
            tbLatitude = new TextBox { Location = new Point(80, 12), Size = new Size(120, 20) };
            tbLongitude = new TextBox { Location = new Point(290, 12), Size = new Size(120, 20) };
            tbLatitude.Leave += tb_Leave;
            tbLongitude.Leave += tb_Leave;
            pnlMap = new Panel { Location = new Point(12, 44), Size = new Size(540, 270), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, BorderStyle = BorderStyle.FixedSingle, Cursor = Cursors.Cross };
            pnlMap.Paint += pnlMap_Paint;
            pnlMap.MouseClick += pnlMap_MouseClick;
            pnlMap.Resize += (s, e) => pnlMap.Invalidate();
            btnOK = new Button { Text = "OK", Location = new Point(396, 324), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            btnCancel = new Button { Text = "Cancel", Location = new Point(477, 324), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;

            SuspendLayout();
            ClientSize = new Size(564, 356);
            Controls.AddRange(new Control[] { lblLat, tbLatitude, lblLng, tbLongitude, pnlMap, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Location";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
