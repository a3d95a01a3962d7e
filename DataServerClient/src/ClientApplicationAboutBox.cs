/*
 * Help > About: the product name, the client's version and description taken from the executing
 * assembly, and the logo of the current branding.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using LPRCommon.Config;

namespace DataServerClient
{
    public class ClientApplicationAboutBox : Form
    {
        private PictureBox logoPictureBox;
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private TextBox textBoxDescription;
        private Button okButton;

        public ClientApplicationAboutBox()
        {
            // The labels and picture box are created in InitializeComponent, so it must run before
            // any of the assignments below.
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            Text = "About Data Server Client";
            labelProductName.Text = "Data Server Client";
            labelVersion.Text = "Version " + assembly.GetName().Version.ToString();
            AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));
            labelCopyright.Text = company != null ? company.Company : "";
            textBoxDescription.Text = "Searches the detections held by a Data Server, shows their frames, manages vehicles of interest, "
                + "notifications, users, templates and contacts, and shows live alerts and reports.";
            logoPictureBox.Image = ApplicationConfig.GlobalApplicationConfig.GetLogo();
        }

        /// <summary>
        /// The OK button is both AcceptButton and CancelButton and carries DialogResult.OK, so
        /// Enter, Escape and a click all close the dialog with OK.
        /// </summary>
        private void InitializeComponent()
        {
            logoPictureBox = new PictureBox { Location = new Point(12, 12), Size = new Size(160, 160), SizeMode = PictureBoxSizeMode.Zoom };
            labelProductName = new Label { Location = new Point(184, 12), Size = new Size(270, 20) };
            labelVersion = new Label { Location = new Point(184, 38), Size = new Size(270, 20) };
            labelCopyright = new Label { Location = new Point(184, 64), Size = new Size(270, 20) };
            textBoxDescription = new TextBox { Location = new Point(184, 90), Size = new Size(270, 82), Multiline = true, ReadOnly = true, TabStop = false };
            okButton = new Button { Text = "OK", Location = new Point(379, 184), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { logoPictureBox, labelProductName, labelVersion, labelCopyright, textBoxDescription, okButton });
            AcceptButton = okButton;
            CancelButton = okButton;
            ClientSize = new Size(466, 219);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
