/*
 * Help > About: the product name, version, company and copyright of the running program, read
 * from its assembly attributes, with the application licence state reported by the licence
 * manager and the machine's hardware ID (what a licence is issued against). OK closes it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using LPRCommon.Utility.SystemTools;

namespace LPRServer
{
    public class LPRServerAboutBox : Form
    {
        private TextBox tbDescription;
        private Button okButton;

        public LPRServerAboutBox()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            string product = Attribute<AssemblyProductAttribute>(assembly)?.Product ?? "LPR Server";
            Text = "About " + product;

            string licence = "Unknown";
            try
            {
                if (Program.LicenceManager != null && Program.LicenceManager.CurrentStatus != null)
                    licence = Program.LicenceManager.CurrentStatus.LicenceStatus.ToString();
            }
            catch (Exception)
            {
            }
            string hardwareID = "";
            try
            {
                hardwareID = HardwareIDGenerator.Type1ID();
            }
            catch (Exception)
            {
            }

            tbDescription.Text = string.Join(Environment.NewLine, new string[]
            {
                product,
                "Version " + assembly.GetName().Version.ToString(),
                Attribute<AssemblyCompanyAttribute>(assembly)?.Company ?? "",
                Attribute<AssemblyCopyrightAttribute>(assembly)?.Copyright ?? "",
                "",
                "Licence: " + licence,
                "Hardware ID: " + hardwareID,
                "Runtime: " + Environment.Version.ToString() + (Type.GetType("Mono.Runtime") != null ? " (Mono)" : ""),
            });
        }

        private static T Attribute<T>(Assembly assembly) where T : System.Attribute
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }

        private void InitializeComponent()
        {
            tbDescription = new TextBox { Location = new Point(12, 12), Size = new Size(380, 150), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, TabStop = false };
            okButton = new Button { Text = "&OK", Location = new Point(317, 172), Size = new Size(75, 23), DialogResult = DialogResult.OK };

            SuspendLayout();
            ClientSize = new Size(404, 207);
            Controls.Add(tbDescription);
            Controls.Add(okButton);
            AcceptButton = okButton;
            CancelButton = okButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
