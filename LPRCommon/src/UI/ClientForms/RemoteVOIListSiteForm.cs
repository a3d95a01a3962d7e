/*
 * Edits one remote VOI list source: the other data server's address and login, how often the list
 * is copied, and which of its levels are copied (levels 1 to 10 and residents). The site changes
 * only when OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Config;

namespace LPRCommon.UI.ClientForms
{
    public class RemoteVOIListSiteForm : Form
    {
        private TextBox tbName, tbDescription, tbServer, tbUsername, tbPassword;
        private NumericUpDown nudPort, nudFrequency;
        /// <summary>
        /// Ten boxes, where index i stands for level i + 1, in the same order that Levels returns.
        /// </summary>
        private CheckBox[] cbLevels;
        private CheckBox cbResidents;

        /// <summary>
        /// The constructor is private, so only Edit creates this dialog.
        /// </summary>
        private RemoteVOIListSiteForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the ten level flags as an array with index 0 for L1, so that loops can walk them
        /// by position.
        /// </summary>
        private static bool[] Levels(RemoteVOIListSiteConfig s)
        {
            return new[] { s.L1, s.L2, s.L3, s.L4, s.L5, s.L6, s.L7, s.L8, s.L9, s.L10 };
        }

        /// <summary>
        /// With L1 and L3 set and Residents on, this gives "L1,L3,Resident". With nothing set, it
        /// gives an empty string.
        /// </summary>
        public static string LevelText(RemoteVOIListSiteConfig site)
        {
            List<string> levels = new List<string>();
            bool[] l = Levels(site);
            for (int i = 0; i < l.Length; i++)
            {
                if (l[i]) levels.Add("L" + (i + 1));
            }
            if (site.Residents) levels.Add("Resident");
            return string.Join(",", levels);
        }

        public static bool Edit(RemoteVOIListSiteConfig site)
        {
            RemoteVOIListSiteForm frm = new RemoteVOIListSiteForm();
            frm.tbName.Text = site.Name;
            frm.tbDescription.Text = site.Description;
            frm.tbServer.Text = site.Server;
            // NumericUpDown throws when Value falls outside Minimum..Maximum, so stored values are
            // clamped first. A port of 0 shows as 1, and a frequency of 20000 shows as 10080
            // (seven days in minutes).
            frm.nudPort.Value = Math.Max(1, Math.Min(65535, site.Port));
            frm.tbUsername.Text = site.Username;
            frm.tbPassword.Text = site.Password;
            frm.nudFrequency.Value = Math.Max(1, Math.Min(10080, site.UpdateFrequencyInMinutes));
            bool[] l = Levels(site);
            for (int i = 0; i < l.Length; i++) frm.cbLevels[i].Checked = l[i];
            frm.cbResidents.Checked = site.Residents;
            // On cancel the site is untouched, because nothing has been written to it yet.
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            site.Name = frm.tbName.Text;
            site.Description = frm.tbDescription.Text;
            // Only the server address is trimmed; the other texts are stored as typed.
            site.Server = frm.tbServer.Text.Trim();
            site.Port = (int)frm.nudPort.Value;
            site.Username = frm.tbUsername.Text;
            site.Password = frm.tbPassword.Text;
            site.UpdateFrequencyInMinutes = (int)frm.nudFrequency.Value;
            CheckBox[] c = frm.cbLevels;
            site.L1 = c[0].Checked; site.L2 = c[1].Checked; site.L3 = c[2].Checked; site.L4 = c[3].Checked; site.L5 = c[4].Checked;
            site.L6 = c[5].Checked; site.L7 = c[6].Checked; site.L8 = c[7].Checked; site.L9 = c[8].Checked; site.L10 = c[9].Checked;
            // The Levels list is rebuilt from the same boxes so that it agrees with L1..L10. For
            // example, L2 and L5 checked gives [2, 5].
            site.Levels = new List<int>();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i].Checked) site.Levels.Add(i + 1);
            }
            site.Residents = frm.cbResidents.Checked;
            return true;
        }

        private TextBox AddText(string label, int y)
        {
            Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), AutoSize = true });
            TextBox tb = new TextBox { Location = new Point(140, y), Size = new Size(260, 20) };
            Controls.Add(tb);
            return tb;
        }

        private NumericUpDown AddNumber(string label, int y, int max)
        {
            Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), AutoSize = true });
            // Every number here has a minimum of 1, so neither the port nor the frequency can be
            // saved as 0.
            NumericUpDown n = new NumericUpDown { Location = new Point(140, y), Size = new Size(80, 20), Minimum = 1, Maximum = max };
            Controls.Add(n);
            return n;
        }

        /// <summary>
        /// The level boxes sit six to a row, 62 pixels apart: L1 to L6 on the first row, then L7 to
        /// L10 at x 8, 70, 132 and 194 on the second row, with Residents after them at x 256.
        /// </summary>
        private void InitializeComponent()
        {
            tbName = AddText("Name", 12);
            tbDescription = AddText("Description", 38);
            tbServer = AddText("Data Server", 64);
            nudPort = AddNumber("Port", 90, 65535);
            tbUsername = AddText("Username", 116);
            tbPassword = AddText("Password", 142);
            tbPassword.UseSystemPasswordChar = true;
            nudFrequency = AddNumber("Update every (min)", 168, 10080);
            GroupBox gb = new GroupBox { Text = "Levels", Location = new Point(12, 196), Size = new Size(388, 70) };
            cbLevels = new CheckBox[10];
            for (int i = 0; i < 10; i++)
            {
                cbLevels[i] = new CheckBox { Text = "L" + (i + 1), Location = new Point(8 + (i % 6) * 62, 18 + (i / 6) * 22), AutoSize = true };
                gb.Controls.Add(cbLevels[i]);
            }
            cbResidents = new CheckBox { Text = "Residents", Location = new Point(8 + 4 * 62, 40), AutoSize = true };
            gb.Controls.Add(cbResidents);
            Controls.Add(gb);
            Button ok = new Button { Text = "OK", Location = new Point(244, 276), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(325, 276), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(412, 310);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Remote VOI List";
        }
    }
}
