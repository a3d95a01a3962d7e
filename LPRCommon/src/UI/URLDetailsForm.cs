/*
 * Edits one timed request of a notification rule: the URL (or the parameter string, for camera
 * triggers) and the delay in seconds after the detection before it is sent. The values are read
 * back through URL and DelayInSeconds after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.UI
{
    public class URLDetailsForm : Form
    {
        private TextBox tbURL;
        private NumericUpDown nudDelay;

        public string URL { get { return tbURL.Text; } }
        public int DelayInSeconds { get { return (int)nudDelay.Value; } }

        public URLDetailsForm(string url, int delayInSeconds)
        {
            InitializeComponent();
            tbURL.Text = url ?? "";
            nudDelay.Value = Math.Max(nudDelay.Minimum, Math.Min(nudDelay.Maximum, delayInSeconds));
        }

        private void InitializeComponent()
        {
            Controls.Add(new Label { Text = "URL", Location = new Point(12, 15), AutoSize = true });
            tbURL = new TextBox { Location = new Point(120, 12), Size = new Size(440, 20) };
            Controls.Add(new Label { Text = "Delay (seconds)", Location = new Point(12, 41), AutoSize = true });
            nudDelay = new NumericUpDown { Location = new Point(120, 38), Size = new Size(80, 20), Minimum = 0, Maximum = 86400 };
            Button ok = new Button { Text = "OK", Location = new Point(404, 70), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(485, 70), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { tbURL, nudDelay, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(572, 104);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Request Details";
        }
    }
}
