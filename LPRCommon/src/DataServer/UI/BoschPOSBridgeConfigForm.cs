/*
 * Edits one Bosch POS bridge (BVMS) entry of the data server configuration: server name, description,
 * the bridge's server and listening ports, and the names of its 16 ports. Values are written back to
 * the config object only on OK.
 */
using System;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.UI;

namespace LPRCommon.Alerts.Bosch
{
    public class BoschPOSBridgeConfigForm : Form
    {
        protected BoschPOSBridgeConfig Config;
        protected TextBox tbServerName;
        protected TextBox tbServerDescription;
        protected TextBox tbServerPort;
        protected TextBox tbListeningPort;
        /// <summary>
        /// There is one text box per bridge port, fixed at 16, and box i maps to entry i of Names.
        /// </summary>
        protected TextBox[] tbNames;

        public BoschPOSBridgeConfigForm(BoschPOSBridgeConfig cnf)
        {
            Config = cnf;
            SimpleFormLayout.SetupDialog(this, "Bosch POS Bridge", 420, 630);
            tbServerName = SimpleFormLayout.AddTextRow(this, 0, "Server Name", cnf.ServerName);
            tbServerDescription = SimpleFormLayout.AddTextRow(this, 1, "Description", cnf.ServerDescription);
            tbServerPort = SimpleFormLayout.AddTextRow(this, 2, "Server Port", cnf.ServerPort.ToString());
            tbListeningPort = SimpleFormLayout.AddTextRow(this, 3, "Listening Port", cnf.ListeningPort.ToString());
            tbNames = new TextBox[16];
            for (int i = 0; i < tbNames.Length; i++)
            {
                // Missing names fall back to a default label. If Names has 3 entries, rows 4 to 16
                // show "Port 4" to "Port 16".
                string name = (cnf.Names != null && i < cnf.Names.Count) ? cnf.Names[i] : "Port " + (i + 1).ToString();
                // Rows 0 to 3 hold the fixed fields, so the port name rows start at row 4.
                tbNames[i] = SimpleFormLayout.AddTextRow(this, 4 + i, "Port " + (i + 1).ToString() + " Name", name);
            }
            SimpleFormLayout.AddOkCancel(this, btnOK_Click);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Int16 serverPort, listeningPort;
            // Both ports must parse as Int16. If either fails, the message appears and the method
            // returns before anything is written, so Config keeps its old values and the form
            // stays open.
            if (!Int16.TryParse(tbServerPort.Text, out serverPort) || !Int16.TryParse(tbListeningPort.Text, out listeningPort))
            {
                MessageBox.Show("The ports must be numbers from 0 to 32767.", "Bosch POS Bridge");
                return;
            }
            Config.ServerName = tbServerName.Text;
            Config.ServerDescription = tbServerDescription.Text;
            Config.ServerPort = serverPort;
            Config.ListeningPort = listeningPort;
            // Names is cleared and refilled from all 16 boxes, so after OK it holds exactly 16
            // entries in port order.
            Config.Names.Clear();
            foreach (TextBox tb in tbNames)
            {
                Config.Names.Add(tb.Text);
            }
            // Setting DialogResult closes the modal dialog and reports OK to the caller of
            // ShowDialog.
            DialogResult = DialogResult.OK;
        }
    }
}
