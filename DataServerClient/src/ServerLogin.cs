/*
 * The login dialog opened by Server > Connect. It lists the connection profiles held in the
 * client config, lets the user add, delete and edit them, and on Connect stores the edited
 * profiles back into the config, makes the shown profile the current one and hands the typed
 * password to the caller through Password. The edits are made on copies, so Cancel leaves the
 * config as it was. With lockProfile set only the password can be typed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon;
using LPRCommon.Config;

namespace DataServerClient
{
    public class ServerLogin : Form
    {
        protected ClientConfig Config;
        protected List<DataServerConnectionConfig> Profiles;
        /// <summary>
        /// Index in Profiles of the profile the fields currently show, or -1 when they show none.
        /// StoreShownProfile writes back only to this index, so it is set to -1 before the list is
        /// refilled or an entry is removed; otherwise the fields would be copied over whichever
        /// profile now holds that index.
        /// </summary>
        protected int ShownProfile;

        /// <summary>
        /// The password typed for this login; the caller uses it in place of the stored one when
        /// it is not empty.
        /// </summary>
        public string Password
        {
            get { return tbPassword.Text; }
        }

        private ComboBox cbProfiles;
        private Button btnNew;
        private Button btnDelete;
        private TextBox tbProfileName;
        private TextBox tbServer;
        private NumericUpDown nudPort;
        private NumericUpDown nudRemotePort;
        private NumericUpDown nudNotificationPort;
        private TextBox tbUsername;
        private TextBox tbPassword;
        private CheckBox cbOpenPopupWindow;
        private CheckBox cbAutomaticLogin;
        private NumericUpDown nudAlertSound;
        private NumericUpDown nudAlertVolume;
        private Button btnConnect;
        private Button btnCancel;

        public ServerLogin(ClientConfig config, bool lockProfile)
        {
            Config = config;
            InitializeComponent();

            Profiles = new List<DataServerConnectionConfig>();
            foreach (DataServerConnectionConfig profile in config.DataServers)
            {
                // The clones are what the dialog edits. The objects in config.DataServers stay
                // untouched until btnConnect_Click swaps the clones in.
                Profiles.Add(ObjectCopier.Clone(profile));
            }
            ShownProfile = -1;
            FillProfileList(config.CurrentDataserver);

            if (lockProfile)
            {
                // Only the form's top-level controls are walked, and every field here is added
                // directly to Controls. With the combo box, New, Delete and the other fields
                // disabled, the shown profile cannot be switched or changed.
                foreach (Control c in Controls)
                {
                    if (c != tbPassword && c != btnConnect && c != btnCancel && !(c is Label))
                    {
                        c.Enabled = false;
                    }
                }
            }
        }

        private void FillProfileList(int select)
        {
            cbProfiles.Items.Clear();
            foreach (DataServerConnectionConfig profile in Profiles)
            {
                cbProfiles.Items.Add(profile.ProfileName);
            }
            // Reset first because setting SelectedIndex below raises SelectedIndexChanged. That
            // handler stores the fields before showing the new profile, and the fields must not be
            // written into whatever entry now has the old index.
            ShownProfile = -1;
            if (Profiles.Count > 0)
            {
                // The index is clamped into range. For example, select 5 with 3 profiles gives 2,
                // and select -1 (after deleting the first profile) gives 0. The list was just
                // cleared, so this always changes the selection and ShowProfile runs through the
                // event.
                cbProfiles.SelectedIndex = Math.Max(0, Math.Min(select, Profiles.Count - 1));
            }
            else
            {
                // With no profiles, the fields show a new default config and ShowProfile(-1)
                // disables Delete and Connect.
                ShowProfile(-1);
            }
        }

        /// <summary>
        /// Copies the fields into the profile being shown before another one is shown.
        /// </summary>
        private void StoreShownProfile()
        {
            if (ShownProfile < 0 || ShownProfile >= Profiles.Count)
            {
                return;
            }
            DataServerConnectionConfig p = Profiles[ShownProfile];
            p.ProfileName = tbProfileName.Text;
            p.Server = tbServer.Text.Trim();
            p.Port = (int)nudPort.Value;
            // The cast cannot overflow because nudRemotePort's Maximum is short.MaxValue.
            p.RemoteManagerPort = (short)nudRemotePort.Value;
            p.NotificationPort = (int)nudNotificationPort.Value;
            p.Username = tbUsername.Text;
            p.Password = tbPassword.Text;
            p.OpenPopupWindow = cbOpenPopupWindow.Checked;
            p.AutomaticaLogin = cbAutomaticLogin.Checked;
            p.AlertSound = (int)nudAlertSound.Value;
            p.AlertSoundVolume = (int)nudAlertVolume.Value;
        }

        private void ShowProfile(int index)
        {
            ShownProfile = index;
            DataServerConnectionConfig p = (index >= 0) ? Profiles[index] : new DataServerConnectionConfig();
            tbProfileName.Text = p.ProfileName;
            tbServer.Text = p.Server;
            // Stored values outside a control's range are clamped before display. A stored Port of
            // 0 shows as 1, the minimum, and is saved as 1 the next time the fields are stored.
            nudPort.Value = Math.Max(nudPort.Minimum, Math.Min(nudPort.Maximum, p.Port));
            nudRemotePort.Value = Math.Max(nudRemotePort.Minimum, Math.Min(nudRemotePort.Maximum, p.RemoteManagerPort));
            nudNotificationPort.Value = Math.Max(nudNotificationPort.Minimum, Math.Min(nudNotificationPort.Maximum, p.NotificationPort));
            tbUsername.Text = p.Username;
            tbPassword.Text = p.Password;
            cbOpenPopupWindow.Checked = p.OpenPopupWindow;
            cbAutomaticLogin.Checked = p.AutomaticaLogin;
            nudAlertSound.Value = Math.Max(nudAlertSound.Minimum, Math.Min(nudAlertSound.Maximum, p.AlertSound));
            nudAlertVolume.Value = Math.Max(nudAlertVolume.Minimum, Math.Min(nudAlertVolume.Maximum, p.AlertSoundVolume));
            btnDelete.Enabled = index >= 0;
            btnConnect.Enabled = index >= 0;
        }

        private void cbProfiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The order matters: the outgoing profile is stored while ShownProfile still names it,
            // then ShownProfile moves to the new selection.
            StoreShownProfile();
            ShowProfile(cbProfiles.SelectedIndex);
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            StoreShownProfile();
            DataServerConnectionConfig p = new DataServerConnectionConfig();
            // The name comes from the count. With 2 profiles the new one is "Profile 3", so after
            // a deletion the name can repeat an existing one.
            p.ProfileName = "Profile " + (Profiles.Count + 1).ToString();
            p.Server = "127.0.0.1";
            Profiles.Add(p);
            // FillProfileList resets ShownProfile and then selects the new last entry. The fields
            // stored above are therefore not written a second time.
            FillProfileList(Profiles.Count - 1);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (ShownProfile < 0)
            {
                return;
            }
            if (MessageBox.Show("Delete the profile '" + Profiles[ShownProfile].ProfileName + "'?", "Delete Profile", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            int index = ShownProfile;
            Profiles.RemoveAt(index);
            // Cleared before the refill so that the event raised by FillProfileList does not store
            // this deleted profile's fields into the profile that moved up into its index.
            ShownProfile = -1;
            // Selects the profile before the deleted one. Deleting index 0 passes -1, which
            // FillProfileList clamps to 0.
            FillProfileList(index - 1);
        }

        private void tbProfileName_Leave(object sender, EventArgs e)
        {
            if (ShownProfile >= 0 && ShownProfile < cbProfiles.Items.Count)
            {
                // This only renames the combo box entry. The profile object gets the new name when
                // StoreShownProfile runs.
                cbProfiles.Items[ShownProfile] = tbProfileName.Text;
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // The shown profile is stored before validation, so the edits are kept in Profiles
            // even when a check below rejects the Connect.
            StoreShownProfile();
            if (ShownProfile < 0)
            {
                return;
            }
            if (tbServer.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter the address of the Data Server.");
                return;
            }
            if (tbUsername.Text.Length == 0)
            {
                MessageBox.Show("Please enter a username.");
                return;
            }
            // The config's list is replaced wholesale, so profiles deleted in the dialog disappear
            // from it. The current index points into this new list.
            Config.DataServers.Clear();
            Config.DataServers.AddRange(Profiles);
            Config.CurrentDataserver = ShownProfile;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private Label AddLabel(string text, int y)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            // Labels sit 3 pixels below their field's top so the text lines up with the field
            // contents.
            l.Location = new Point(12, y + 3);
            Controls.Add(l);
            return l;
        }

        private T AddField<T>(T c, int y, int width) where T : Control
        {
            // Every field starts at x = 150 with height 20. Only the width differs between fields.
            c.Location = new Point(150, y);
            c.Size = new Size(width, 20);
            Controls.Add(c);
            return c;
        }

        private NumericUpDown NewNumber(int min, int max)
        {
            NumericUpDown n = new NumericUpDown();
            n.Minimum = min;
            n.Maximum = max;
            return n;
        }

        /// <summary>
        /// The layout is built in code at fixed pixel positions. The constructor calls this before
        /// any profile exists, so the combo box starts empty.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AddLabel("Profile", 12);
            cbProfiles = AddField(new ComboBox(), 12, 160);
            cbProfiles.DropDownStyle = ComboBoxStyle.DropDownList;
            cbProfiles.SelectedIndexChanged += cbProfiles_SelectedIndexChanged;
            btnNew = new Button { Text = "New", Location = new Point(316, 11), Size = new Size(55, 23) };
            btnNew.Click += btnNew_Click;
            btnDelete = new Button { Text = "Delete", Location = new Point(375, 11), Size = new Size(55, 23) };
            btnDelete.Click += btnDelete_Click;
            Controls.Add(btnNew);
            Controls.Add(btnDelete);

            AddLabel("Profile name", 44);
            tbProfileName = AddField(new TextBox(), 44, 280);
            tbProfileName.Leave += tbProfileName_Leave;
            AddLabel("Data Server", 70);
            tbServer = AddField(new TextBox(), 70, 280);
            AddLabel("Port", 96);
            nudPort = AddField(NewNumber(1, 65535), 96, 80);
            AddLabel("Remote control port", 122);
            nudRemotePort = AddField(NewNumber(1, short.MaxValue), 122, 80);
            AddLabel("Alert port", 148);
            nudNotificationPort = AddField(NewNumber(1, 65535), 148, 80);
            AddLabel("Username", 180);
            tbUsername = AddField(new TextBox(), 180, 280);
            AddLabel("Password", 206);
            tbPassword = AddField(new TextBox(), 206, 280);
            tbPassword.UseSystemPasswordChar = true;
            cbOpenPopupWindow = AddField(new CheckBox { Text = "Open the alert window when connected" }, 238, 280);
            cbAutomaticLogin = AddField(new CheckBox { Text = "Connect automatically at start" }, 262, 280);
            AddLabel("Alert sound", 292);
            nudAlertSound = AddField(NewNumber(0, 20), 292, 80);
            AddLabel("Alert volume (%)", 318);
            nudAlertVolume = AddField(NewNumber(0, 100), 318, 80);

            btnConnect = new Button { Text = "Connect", Location = new Point(274, 354), Size = new Size(75, 23) };
            btnConnect.Click += btnConnect_Click;
            btnCancel = new Button { Text = "Cancel", Location = new Point(355, 354), Size = new Size(75, 23) };
            btnCancel.Click += btnCancel_Click;
            Controls.Add(btnConnect);
            Controls.Add(btnCancel);

            AcceptButton = btnConnect;
            CancelButton = btnCancel;
            ClientSize = new Size(445, 390);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Connect to Data Server";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
