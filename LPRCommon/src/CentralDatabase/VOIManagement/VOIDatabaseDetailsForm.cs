/*
 * Shows and edits one watch-list record (a VOIDatabase) in a modal dialog that works over either
 * of two server connections: a CentralDatabaseAdminClientClass or an
 * ObvoBexWebSocketConnectionClass. The constructor copies the record into the controls through
 * InitialUpdateUI, which also shows or hides buttons from the user's permissions and keeps only
 * the server tab that matches the list type. The record is changed in place only in btnOK_Click.
 * The one exception is the set of permitted sites: btnSites_Click edits a working copy, and OK
 * assigns it back. Every server call runs under the lock object the caller passes in, so other
 * forms sharing that connection are not interleaved.
 */
using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Permissions;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Database;
using LPRCommon.UI;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace LPRCommon.CentralDatabase.VOIManagement
{
    /// <summary>
    /// Turns the record's typed values into editable text and back: confidential levels travel as a
    /// comma-separated label, the hit site as one drop-down choice, and ports and timeouts as digit
    /// strings parsed with TryParse. Construction order matters, because the controls exist only
    /// after InitializeComponent, and the record is read into them only once, in InitialUpdateUI.
    /// Each method that uses a connection has two parallel branches, one per connection type, and
    /// each constructor sets only one of them. The entry and permission forms receive the same
    /// record and lock and make their own changes. The level and site pickers change only this
    /// dialog's working state until OK.
    /// </summary>
    public class VOIDatabaseDetailsForm: Form
    {
        /// <summary>
        /// Exactly one of VaultConnection and CDBConnection is set, by whichever constructor ran.
        /// The other stays null, and every handler branches on which one is non-null.
        /// </summary>
        protected ObvoBexWebSocketConnectionClass VaultConnection;
        protected CentralDatabaseAdminClientClass CDBConnection;
        /// <summary>
        /// Lock object supplied by the caller and shared with the child forms opened from here.
        /// Calls on either connection are made while holding it.
        /// </summary>
        protected Object CDBConnectionLock;
        /// <summary>
        /// The record being edited. OK writes into this same object, so the caller sees the changes
        /// without any copy being handed back.
        /// </summary>
        protected VOIDatabase Database;
        /// <summary>
        /// Working copy of Database.ValidSiteGUIDs. btnSites_Click edits it, and only btnOK_Click
        /// assigns it to the record, so Cancel leaves the record's site list as it was.
        /// </summary>
        protected List<string> NewValidSiteGUIDs = null;
        /// <summary>
        /// All sites offered in the notification-site drop-down. They are read once by
        /// InitialUpdateUI.
        /// </summary>
        protected SiteList Sites = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox tbDescription;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbSiteNotification;
        private System.Windows.Forms.Button btnSecurity;
        private System.Windows.Forms.Button btnEditVOI;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// While the dialog is open, this box holds the only copy of the confidential levels. The
        /// designer makes it read-only and disabled, so only InitialUpdateUI and the level selector
        /// write its text, and btnOK_Click parses it back into numbers.
        /// </summary>
        private System.Windows.Forms.TextBox tbLevels;
        private System.Windows.Forms.Button btSelectLevels;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbOwner;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbOwnerAdress;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbContactPersonName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tbContactPersonEmail;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tbContactPersonTelephone;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tbContactPersonCell;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tbNotes;
        private System.Windows.Forms.Button btnSites;
        /// <summary>
        /// InitialUpdateUI never removes the Owner, Notes and Verification pages. Of the five
        /// server pages, it keeps only the one whose list type equals Database.ListType, so at most
        /// one server page is ever shown.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlInfo;
        private System.Windows.Forms.TabPage tabOwnerPage;
        private System.Windows.Forms.TabPage tabNotesPage;
        private System.Windows.Forms.TabPage tabSeldelorServerPage;
        private System.Windows.Forms.TextBox tbSeldelorServerAddress;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox tbSeldelorPort;
        private System.Windows.Forms.TabPage tabCLEServerPage;
        private System.Windows.Forms.TabPage tabITSServerPage;
        private System.Windows.Forms.TextBox tbITSServerAddress;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox tbITSPort;
        private System.Windows.Forms.CheckBox cbSeldelorUseSSL;
        private System.Windows.Forms.TextBox tbITSPath;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.CheckBox cbEnabled;
        private System.Windows.Forms.TextBox tbSeldelorTimeout;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TabPage tabCDSIServerPage;
        private System.Windows.Forms.TextBox tbGTAPApiKey;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox tbGTAPAddress;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox tbGTAPPort;
        private System.Windows.Forms.TabPage tabVerificationPage;
        private System.Windows.Forms.CheckBox cbVOIVerification;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox tbCustodianEmails;
        private System.Windows.Forms.CheckBox cbNotifyCustodians;
        private System.Windows.Forms.CheckBox cbNotifyCreator;
        private System.Windows.Forms.ComboBox cbCLEServiceBusEndPoint;
        private System.Windows.Forms.TextBox tbCLESiteID;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox tbCLEAPI2;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox tbCLEAPI1;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox tbCLESharedAccessKey;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TabPage tabCOVID19ServerPage;
        private System.Windows.Forms.TextBox tbCOVID19URL;
        private System.Windows.Forms.Label label14;
        /// <summary>
        /// The password character only masks the text on screen. btnOK_Click copies the text
        /// unchanged into COVID19Settings.Password, and InitialUpdateUI loads the stored value into
        /// this box.
        /// </summary>
        private System.Windows.Forms.TextBox tbCOVID19Password;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox tbCOVID19Username;
        private System.Windows.Forms.Label label15;

        /// <summary>
        /// Constructor for the central-database admin connection. InitializeComponent must run
        /// before InitialUpdateUI because the latter fills controls, and Sites must be set before
        /// it because InitialUpdateUI enumerates Sites.Sites.
        /// </summary>
        public VOIDatabaseDetailsForm(VOIDatabase database, SiteList sites, CentralDatabaseAdminClientClass connection, Object lockobject)
        {
            CDBConnection = connection;
            CDBConnectionLock = lockobject;
            // Only a reference is stored, so the settings objects that InitialUpdateUI creates and
            // every assignment in btnOK_Click act on the caller's own record object.
            Database = database;
            InitializeComponent();
            Sites = sites;
            InitialUpdateUI();
        }

        /// <summary>
        /// Same as the other constructor, but for the vault web-socket connection. Only
        /// VaultConnection is set here, so CDBConnection stays null for the dialog's lifetime.
        /// </summary>
        public VOIDatabaseDetailsForm(VOIDatabase database, SiteList sites, ObvoBexWebSocketConnectionClass connection, Object lockobject)
        {
            VaultConnection = connection;
            CDBConnectionLock = lockobject;
            Database = database;
            InitializeComponent();
            Sites = sites;
            InitialUpdateUI();
        }

        /// <summary>
        /// Loads every field of Database into the controls and sets which controls can be used. The
        /// steps that run after the permission block adjust btnEditVOI.Visible again, so the
        /// list-type checks must stay after the permission checks.
        /// </summary>
        protected void InitialUpdateUI()
        {
            // Each plain field is copied straight across, and btnOK_Click writes the same property
            // back from the same control. A field added here needs a matching line there, or its
            // edits are never saved.
            cbEnabled.Checked = Database.Enabled;
            tbName.Text = Database.Name;
            tbDescription.Text = Database.Description;
            tbOwner.Text = Database.OwnerName;
            tbOwnerAdress.Text = Database.OwnerAddress;
            tbContactPersonName.Text = Database.ContactPerson;
            tbContactPersonEmail.Text = Database.ContactPersonEmail;
            tbContactPersonTelephone.Text = Database.ContactPersonTelephone;
            tbContactPersonCell.Text = Database.ContactPersonCellphone;
            tbNotes.Text = Database.Notes;
            // Cloned rather than referenced so that site edits made in btnSites_Click do not touch
            // Database.ValidSiteGUIDs before OK.
            NewValidSiteGUIDs = ObjectCopier.Clone<List<string>>(Database.ValidSiteGUIDs);
            cbNotifyCreator.Checked = Database.NotifyCreatorOfChanges;
            cbNotifyCustodians.Checked = Database.NotifyCustodiansOfChanges;
            cbVOIVerification.Checked = Database.VerifyVOIs;
            tbCustodianEmails.Text = Database.CustodianEmailAddresses;

            // Index 0 is a placeholder string rather than a Site. On OK, "as Site" then yields
            // null for it, and the hit-site list is cleared.
            cbSiteNotification.Items.Add("<none>");
            cbSiteNotification.SelectedIndex = 0;
            foreach (Site s in Sites.Sites)
            {
                cbSiteNotification.Items.Add(s);
                // Only the first entry of SiteGUIDsForHits is compared, because the drop-down can
                // show one choice. The Count check keeps the [0] index from running on an empty
                // list, and the Length check keeps a site with an empty GUID from being
                // preselected. For example, stored ["g2"] with sites g1, g2 and g3 leaves g2
                // selected.
                if (s.GUID.Length > 0 && Database.SiteGUIDsForHits.Count > 0 && s.GUID == Database.SiteGUIDsForHits[0])
                {
                    // Each match overwrites SelectedItem, so if several sites carried the same
                    // GUID, the last one in Sites.Sites would stay selected.
                    cbSiteNotification.SelectedItem = s;
                }
            }

            // Builds a comma-separated label from the stored levels, which btnOK_Click parses
            // back. For example, levels [49, 3] become "Resident,L3".
            foreach (int confidentialLevel in Database.ConfidentialLevels)
            {
                // The designer sets no text on tbLevels, so it starts empty. A comma therefore
                // goes before every entry except the first, and the label never ends with a
                // separator.
                if (tbLevels.Text.Length > 0)
                {
                    tbLevels.Text += ",";
                }
                // The char literal '1' compares as its character code 49. That is the same number
                // btnOK_Click stores for "Resident", so the two conversions stay in step.
                if (confidentialLevel == '1')
                {
                    tbLevels.Text += "Resident";
                }
                else
                {
                    // Every other value, including 0, becomes "L" followed by its decimal digits.
                    // For example, 7 gives "L7" and 10 gives "L10", which is the form btnOK_Click
                    // strips and parses.
                    tbLevels.Text += "L" + confidentialLevel.ToString();
                }
            }

            // The list's per-user rights are read once into this local and reused by all eight
            // Exists checks below.
            List<string> permissions = Database.RequestingUserPermissions;
            // The lock spans the CheckUserPermission calls, which go to the connection shared with
            // other forms.
            lock (CDBConnectionLock)
            {
                // Stays false when neither connection is set, which leaves all detail fields
                // disabled.
                bool edit = false;

                // Each of the four checks below makes its own CheckUserPermission call for the
                // same CreateVOIDatabase abbreviation, so the connection is asked that question
                // four times while the lock is held.
                if (CDBConnection != null)
                {
                    // Each button is allowed if the list's own permissions for the requesting user
                    // contain the matching abbreviation, or if the connection reports the
                    // server-wide CreateVOIDatabase right. Visibility follows the same result as
                    // Enabled.
                    edit = permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.EditVOI)) ||
                    CDBConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateVOIDatabase));
                    btnEditVOI.Enabled = edit;
                    btnEditVOI.Visible = edit;
                    edit = permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.EditPermissions)) ||
                    CDBConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateVOIDatabase));
                    btnSecurity.Enabled = edit;
                    btnSecurity.Visible = edit;
                    edit = permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.AssigneSites)) ||
                    CDBConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateVOIDatabase));
                    btnSites.Enabled = edit;
                    btnSites.Visible = edit;
                    // The final value of edit, from EditListDetails, is the one applied to the
                    // text fields and level button after both branches. If both connections were
                    // somehow set, the vault result would win.
                    edit = permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.EditListDetails)) ||
                    CDBConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateVOIDatabase));
                }
                // This branch mirrors the one above call for call. Only the object that answers
                // CheckUserPermission differs.
                if (VaultConnection != null)
                {
                    edit = permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.EditVOI)) ||
                    VaultConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateVOIDatabase));
                    btnEditVOI.Enabled = edit;
                    btnEditVOI.Visible = edit;
                    edit = permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.EditPermissions)) ||
                    VaultConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateVOIDatabase));
                    btnSecurity.Enabled = edit;
                    btnSecurity.Visible = edit;
                    edit = permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.AssigneSites)) ||
                    VaultConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateVOIDatabase));
                    btnSites.Enabled = edit;
                    btnSites.Visible = edit;
                    edit = permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.EditListDetails)) ||
                    VaultConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateVOIDatabase));
                }
                // One result, the EditListDetails check, gates all of these fields. cbEnabled, the
                // Verification page and the server pages are not in this list, so they keep the
                // enabled state the designer gave them.
                tbDescription.Enabled = edit;
                tbName.Enabled = edit;
                cbSiteNotification.Enabled = edit;
                btSelectLevels.Enabled = edit;
                tbOwner.Enabled = edit;
                tbOwnerAdress.Enabled = edit;
                tbContactPersonName.Enabled = edit;
                tbContactPersonEmail.Enabled = edit;
                tbContactPersonTelephone.Enabled = edit;
                tbContactPersonCell.Enabled = edit;
                tbNotes.Enabled = edit;
            }

            // The five list-type blocks below share one pattern. When the list type matches, the
            // block creates missing settings, fills its page and hides Edit VOI. Otherwise it
            // removes the page. A list type outside these five keeps no server page and leaves
            // btnEditVOI as the permission checks set it.
            if (Database.ListType == VOIDatabase.VOIListType.Seldelor)
            {
                // A missing settings object is created here. btnOK_Click relies on this, because
                // it writes into the settings of the matching list type without a null check. The
                // created object stays attached to Database even if the user cancels.
                if (Database.SeldelorSettings == null)
                {
                    Database.SeldelorSettings = new SeldelorServerSettings();
                }
                tbSeldelorServerAddress.Text = Database.SeldelorSettings.ServerAddress;
                // Numbers are shown with ToString and parsed back with TryParse in btnOK_Click, so
                // a value the user leaves untouched, such as 8080, is stored again unchanged.
                tbSeldelorPort.Text = Database.SeldelorSettings.Port.ToString();
                // For each external list type, the Edit VOI button is hidden regardless of the
                // permission result above.
                btnEditVOI.Visible = false;
                tbSeldelorTimeout.Text = Database.SeldelorSettings.TimeOut.ToString();
                cbSeldelorUseSSL.Checked = Database.SeldelorSettings.UseSSL;
            }
            else
            {
                // Removing the page only detaches it from the tab control. Its text boxes still
                // exist, but btnOK_Click reads them only for the matching list type.
                tabControlInfo.TabPages.Remove(tabSeldelorServerPage);
            }

            if (Database.ListType == VOIDatabase.VOIListType.ITS)
            {
                if (Database.ITSSettings == null)
                {
                    Database.ITSSettings = new TransportHubITSServerSettings();
                }
                tbITSServerAddress.Text = Database.ITSSettings.ServerAddress;
                tbITSPort.Text = Database.ITSSettings.Port.ToString();
                tbITSPath.Text = Database.ITSSettings.Path;
                btnEditVOI.Visible = false;
            }
            else
            {
                tabControlInfo.TabPages.Remove(tabITSServerPage);
            }

            if (Database.ListType == VOIDatabase.VOIListType.CLE)
            {
                if (Database.CLESettings == null)
                {
                    Database.CLESettings = new TransportHubCLEServerSettings();
                }
                tbCLEAPI1.Text = Database.CLESettings.APIKey1;
                tbCLEAPI2.Text = Database.CLESettings.APIKey2;
                tbCLESharedAccessKey.Text = Database.CLESettings.SharedAccessKey;
                cbCLEServiceBusEndPoint.Text = Database.CLESettings.ServiceBusEndPoint;
                // SiteID is shown through ToString here and written back as raw text in
                // btnOK_Click.
                tbCLESiteID.Text = Database.CLESettings.SiteID.ToString();
                btnEditVOI.Visible = false;
            }
            else
            {
                tabControlInfo.TabPages.Remove(tabCLEServerPage);
            }

            if (Database.ListType == VOIDatabase.VOIListType.GTAP)
            {
                if (Database.GTAPSettings == null)
                {
                    Database.GTAPSettings = new GTAPServerSettings();
                }
                tbGTAPAddress.Text = Database.GTAPSettings.ServerAddress;
                tbGTAPPort.Text = Database.GTAPSettings.Port.ToString();
                tbGTAPApiKey.Text = Database.GTAPSettings.APIKey;
                btnEditVOI.Visible = false;
            }
            else
            {
                // The GTAP fields live on the page named tabCDSIServerPage.
                tabControlInfo.TabPages.Remove(tabCDSIServerPage);
            }

            if (Database.ListType == VOIDatabase.VOIListType.COVID19)
            {
                if (Database.COVID19Settings == null)
                {
                    Database.COVID19Settings = new COVID19ServerSettings();
                }
                tbCOVID19URL.Text = Database.COVID19Settings.URL;
                tbCOVID19Username.Text = Database.COVID19Settings.Username;
                tbCOVID19Password.Text = Database.COVID19Settings.Password;
                btnEditVOI.Visible = false;
            }
            else
            {
                tabControlInfo.TabPages.Remove(tabCOVID19ServerPage);
            }
        }

        /// <summary>
        /// Copies every control back into Database, then closes with DialogResult.OK, which the
        /// caller can test to know the record changed.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Every value is read from its control, including controls the permission checks
            // disabled. A disabled control still holds the value InitialUpdateUI loaded, so those
            // fields are written back unchanged.
            Database.Enabled = cbEnabled.Checked;
            Database.Name = tbName.Text;
            Database.Description = tbDescription.Text;
            Site site = cbSiteNotification.SelectedItem as Site;
            if (site != null)
            {
                // Clear followed by Add leaves exactly one hit site. Any entries after the first,
                // which InitialUpdateUI never showed, are dropped from the record.
                Database.SiteGUIDsForHits.Clear();
                Database.SiteGUIDsForHits.Add(site.GUID);
            }
            else
            {
                Database.SiteGUIDsForHits.Clear();
            }
            // Reverses the label built in InitialUpdateUI. For example, "Resident,L10" gives [49,
            // 10]. Entries that neither equal "Resident" nor start with "L" are dropped, so an
            // empty box yields one empty entry and no levels.
            string[] levels = tbLevels.Text.Split(new char[] { ',' });
            // The old levels are discarded before parsing, so the record ends up holding only what
            // the text box lists.
            Database.ConfidentialLevels.Clear();
            foreach (string level in levels)
            {
                if (level == "Resident")
                {
                    Database.ConfidentialLevels.Add(49);
                    continue;
                }
                // Because tbLevels is read-only, an entry reaching this point was produced either
                // by InitialUpdateUI or by the level selector's "L0" to "L10" keys.
                if (level.StartsWith("L"))
                {
                    // The text after the "L" is parsed as a short and widened to int. The
                    // selection dialog only offers L0 through L10.
                    int l = short.Parse(level.Substring(1));
                    Database.ConfidentialLevels.Add(l);
                    continue;
                }
            }
            Database.OwnerName = tbOwner.Text;
            Database.OwnerAddress = tbOwnerAdress.Text;
            Database.ContactPerson = tbContactPersonName.Text;
            Database.ContactPersonEmail = tbContactPersonEmail.Text;
            Database.ContactPersonTelephone = tbContactPersonTelephone.Text;
            Database.ContactPersonCellphone = tbContactPersonCell.Text;
            Database.Notes = tbNotes.Text;
            // This is the point where the site edits made through btnSites_Click reach the record.
            Database.ValidSiteGUIDs = NewValidSiteGUIDs;
            Database.NotifyCreatorOfChanges = cbNotifyCreator.Checked;
            Database.NotifyCustodiansOfChanges = cbNotifyCustodians.Checked;
            Database.VerifyVOIs = cbVOIVerification.Checked;
            Database.CustodianEmailAddresses = tbCustodianEmails.Text;

            // These blocks are independent ifs, but ListType holds one value, so at most one runs.
            // Each block reads the controls on the page that InitialUpdateUI kept for that type.
            if (Database.ListType == VOIDatabase.VOIListType.Seldelor)
            {
                Database.SeldelorSettings.ServerAddress = tbSeldelorServerAddress.Text;
                // The initial 0 is never stored, because Port is assigned only inside the success
                // branch of TryParse.
                UInt16 port = 0;
                // TryParse keeps the previous port when the text is blank or outside 0 to 65535.
                // For example, "70000" leaves the old value in place. The same rule applies to the
                // ITS and GTAP ports below.
                if (UInt16.TryParse(tbSeldelorPort.Text, out port))
                {
                    Database.SeldelorSettings.Port = port;
                }
                // For example, "30" stores 30, while "30s" fails to parse and leaves the old
                // TimeOut in place.
                int timeout = 0;
                // A timeout that is not an integer is ignored in the same way, and the stored
                // value stays.
                if (int.TryParse(tbSeldelorTimeout.Text, out timeout))
                {
                    Database.SeldelorSettings.TimeOut = timeout;
                }
                // UseSSL has no parsing step, so the checkbox state is written on every OK.
                Database.SeldelorSettings.UseSSL = cbSeldelorUseSSL.Checked;
            }
            if (Database.ListType == VOIDatabase.VOIListType.CLE)
            {
                // The shared access key and both API keys are copied exactly as typed, with no
                // trimming or validation.
                Database.CLESettings.APIKey1 = tbCLEAPI1.Text;
                Database.CLESettings.APIKey2 = tbCLEAPI2.Text;
                Database.CLESettings.SharedAccessKey = tbCLESharedAccessKey.Text;
                // The drop-down only accepts its listed items. When nothing is selected, an empty
                // string is stored.
                Database.CLESettings.ServiceBusEndPoint = cbCLEServiceBusEndPoint.SelectedItem?.ToString() ?? "";
                // SiteID is written as raw text, with no parsing.
                Database.CLESettings.SiteID = tbCLESiteID.Text;
            }
            if (Database.ListType == VOIDatabase.VOIListType.ITS)
            {
                Database.ITSSettings.ServerAddress = tbITSServerAddress.Text;
                UInt16 port = 0;
                if (UInt16.TryParse(tbITSPort.Text, out port))
                {
                    Database.ITSSettings.Port = port;
                }
                // Path is stored as typed, with no check of its form, and an empty box stores an
                // empty string.
                Database.ITSSettings.Path = tbITSPath.Text;
            }
            if (Database.ListType == VOIDatabase.VOIListType.GTAP)
            {
                // GTAP follows the same address, port and key pattern as ITS, with the same
                // TryParse rule for its port.
                Database.GTAPSettings.ServerAddress = tbGTAPAddress.Text;
                UInt16 port = 0;
                if (UInt16.TryParse(tbGTAPPort.Text, out port))
                {
                    Database.GTAPSettings.Port = port;
                }
                Database.GTAPSettings.APIKey = tbGTAPApiKey.Text;
            }
            if (Database.ListType == VOIDatabase.VOIListType.COVID19)
            {
                // The URL and credentials are copied as typed, with no check of their form.
                Database.COVID19Settings.URL = tbCOVID19URL.Text;
                Database.COVID19Settings.Username = tbCOVID19Username.Text;
                Database.COVID19Settings.Password = tbCOVID19Password.Text;
            }

            // DialogResult is set before Close so that ShowDialog returns OK to the caller.
            DialogResult = DialogResult.OK;
            // On a modal dialog, Close ends ShowDialog. The record has already been updated by
            // this point, so the caller only needs to check the result and read its own object.
            Close();
        }

        /// <summary>
        /// Closes without writing anything back. Settings objects created by InitialUpdateUI stay
        /// on Database.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // NewValidSiteGUIDs is discarded along with the form, so site picks made in this
            // session never reach the record.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Opens the entry editor for this list. A user whose list permissions include ViewList
        /// gets the full list form. Any other user gets the form for entering a single number
        /// plate. Nothing opens when the permission list is null.
        /// </summary>
        private void btnEditVOI_Click(object sender, EventArgs e)
        {
            List<string> permissions = Database.RequestingUserPermissions;
            if (permissions != null)
            {
                // ViewList alone decides which editor opens. EditVOI, the right that made this
                // button visible, is not checked again here.
                if (permissions.Exists(p => p == PermissionsObject.GetEnumAbbreviation(VOIDatabase.PermissionsEnum.ViewList)))
                {
                    // Each connection branch opens its own modal form. Only one branch runs,
                    // because only one connection is set.
                    if (CDBConnection != null)
                    {
                        // The list form receives the same record object and the shared lock, so it
                        // uses the connection under the same lock as this dialog.
                        VOIListForm voiForm = new VOIListForm(CDBConnection, CDBConnectionLock, Database);
                        // ShowDialog blocks until the child form closes, so this dialog can be
                        // used again only after that.
                        voiForm.ShowDialog();
                    }
                    if (VaultConnection != null)
                    {
                        VOIListForm voiForm = new VOIListForm(VaultConnection, CDBConnectionLock, Database);
                        voiForm.ShowDialog();
                    }
                }
                else
                {
                    if (CDBConnection != null)
                    {
                        // The number-plate form takes the same three arguments as the list form,
                        // in the same order.
                        VOIEditEnterNumberPlateForm voiForm = new VOIEditEnterNumberPlateForm(CDBConnection, CDBConnectionLock, Database);
                        voiForm.ShowDialog();
                    }
                    if (VaultConnection != null)
                    {
                        VOIEditEnterNumberPlateForm voiForm = new VOIEditEnterNumberPlateForm(VaultConnection, CDBConnectionLock, Database);
                        voiForm.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the generic permissions editor for this record. It is handed the VOIDatabase
        /// permission enum type, so only that enum's rights are offered. Any change is made by that
        /// form, not by btnOK_Click.
        /// </summary>
        private void btnSecurity_Click(object sender, EventArgs e)
        {
            if (CDBConnection != null)
            {
                ObjectPermissionsEditorForm frm = new ObjectPermissionsEditorForm(CDBConnection, CDBConnectionLock, Database, typeof(VOIDatabase.PermissionsEnum));
                // InitialUpdateUI runs only from the constructors, so permission changes made in
                // that editor do not update this dialog's buttons while it stays open.
                frm.ShowDialog();
            }
            if (VaultConnection != null)
            {
                ObjectPermissionsEditorForm frm = new ObjectPermissionsEditorForm(VaultConnection, CDBConnectionLock, Database, typeof(VOIDatabase.PermissionsEnum));
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// Lets the user pick levels L0 to L10. The current text of tbLevels is passed in as the
        /// preselection, and on OK the result replaces it. Cancel leaves the text unchanged.
        /// </summary>
        private void btSelectLevels_Click(object sender, EventArgs e)
        {
            // A new selector is built on each click, so nothing carries over between openings
            // except the text in tbLevels.
            MultipleSelectForm msf = new MultipleSelectForm();
            msf.Description = "Select the levels that apply to this vehicle.";
            msf.Title = "Level Selection";
            // These properties supply the text the selector uses when all or none of the options
            // are chosen.
            msf.AllSelectedResult = DetectionDatabase.HumanReadable_AllLevels;
            msf.NoneSelecteResult = DetectionDatabase.HumanReadable_NoLevels;
            // Zero is allowed, so the user can clear every level.
            msf.MinSelectionCount = 0;
            List<KeyValuePair<string, string>> options = new List<KeyValuePair<string, string>>();
            // The option keys use the "L" prefix that btnOK_Click strips before parsing, and the
            // values are the text shown to the user.
            options.Add(new KeyValuePair<string, string>("L0", "Level 0"));
            options.Add(new KeyValuePair<string, string>("L1", "Level 1"));
            options.Add(new KeyValuePair<string, string>("L2", "Level 2"));
            options.Add(new KeyValuePair<string, string>("L3", "Level 3"));
            options.Add(new KeyValuePair<string, string>("L4", "Level 4"));
            options.Add(new KeyValuePair<string, string>("L5", "Level 5"));
            options.Add(new KeyValuePair<string, string>("L6", "Level 6"));
            options.Add(new KeyValuePair<string, string>("L7", "Level 7"));
            options.Add(new KeyValuePair<string, string>("L8", "Level 8"));
            options.Add(new KeyValuePair<string, string>("L9", "Level 9"));
            options.Add(new KeyValuePair<string, string>("L10", "Level 10"));
            msf.SetAvailableOptions(options, MultipleSelectForm.SortOrder.none);
            msf.SetSelectedOptions(tbLevels.Text);
            if (msf.ShowDialog() == DialogResult.OK)
            {
                // The selector's output is stored as text, and it is turned into numbers only in
                // btnOK_Click.
                tbLevels.Text = msf.SelectedOptions;
            }
        }

        private void cbSiteNotification_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Asks the server which sites may be assigned to this list, then lets the user choose
        /// among them. The result goes only into NewValidSiteGUIDs.
        /// </summary>
        private void btnSites_Click(object sender, EventArgs e)
        {
            // If neither connection is set, this stays null and the error message below is shown.
            SiteList availableSites = null;
            // The site request goes over the shared connection, so it runs under the shared lock.
            // For the vault connection, the reply is converted into the same SiteList type.
            lock (CDBConnectionLock)
            {
                if (CDBConnection != null)
                {
                    SiteFilter sf = new SiteFilter();
                    // This list's GUID is the only entry in the filter, so the answer is limited
                    // to sites tied to this one list.
                    sf.VOIDatabaseGuids.Add(Database.GUID);
                    // The filter restricts the server's answer to sites tied to this list's GUID,
                    // using the "include" command.
                    sf.FilterCommand = "include";
                    availableSites = CDBConnection.GetSiteList(sf);
                }
                if (VaultConnection != null)
                {
                    WSSiteFilter sf = new WSSiteFilter();
                    sf.VOIDatabaseGuids.Add(Database.GUID);
                    sf.FilterCommand = "include";
                    // After the conversion, both connections yield a SiteList, so all the code
                    // after the lock is shared by the two branches.
                    availableSites = ClassConversionTool.Convert<SiteList>(VaultConnection.GetSiteList(sf));
                }
            }
            // A null result is the only failure handled here. The dialog shows a message and
            // leaves NewValidSiteGUIDs unchanged.
            if (availableSites == null)
            {
                MessageBox.Show("Unable to get list of sites from the server.");
                return;
            }
            // The selector is built after the lock is released, so the shared connection is free
            // while the user makes a choice.
            MultipleSelectForm msf = new MultipleSelectForm();
            msf.Description = "Select the sites which will have permission to check against this database.";
            msf.Title = "Site Selection";
            msf.MinSelectionCount = 0;
            List<KeyValuePair<string, string>> options = new List<KeyValuePair<string, string>>();
            // Option keys are site GUIDs, and the displayed values are site names, sorted by name.
            foreach (Site s in availableSites.Sites)
            {
                // Each key is a site GUID, so SelectedOptions returns GUIDs rather than names, and
                // those GUIDs are what NewValidSiteGUIDs stores.
                options.Add(new KeyValuePair<string, string>(s.GUID, s.Name));
            }
            msf.SetAvailableOptions(options, MultipleSelectForm.SortOrder.value);
            // Joins the current working GUIDs with commas for the preselection. For example,
            // ["a","b"] becomes "a,b".
            string selectedGUIDs = "";
            foreach (string site in NewValidSiteGUIDs)
            {
                if (selectedGUIDs != "")
                {
                    selectedGUIDs += ",";
                }
                selectedGUIDs += site;
            }
            // The joined GUIDs are handed over so that the sites already in the working list start
            // out selected.
            msf.SetSelectedOptions(selectedGUIDs);
            if (msf.ShowDialog() == DialogResult.OK)
            {
                // The working list is replaced, not merged. It holds whatever GUIDs the selector
                // returned, split on commas.
                NewValidSiteGUIDs.Clear();
                string[] sites = msf.SelectedOptions.Split(new char[] { ',' });
                foreach (string site in sites)
                {
                    NewValidSiteGUIDs.Add(site);
                }
            }
        }

        /// <summary>
        /// Disposes the designer's component container, if one was created, before the base form is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // base.Dispose releases the form's window handle and disposes the controls in its
            // Controls collection.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control and connects the button handlers. It must run before
        /// any code that touches a control, which is why both constructors call it before
        /// InitialUpdateUI.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbSiteNotification = new System.Windows.Forms.ComboBox();
            this.btnSecurity = new System.Windows.Forms.Button();
            this.btnEditVOI = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.tbLevels = new System.Windows.Forms.TextBox();
            this.btSelectLevels = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tbOwner = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbOwnerAdress = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbContactPersonName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tbContactPersonEmail = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbContactPersonTelephone = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tbContactPersonCell = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tbNotes = new System.Windows.Forms.TextBox();
            this.btnSites = new System.Windows.Forms.Button();
            this.tabControlInfo = new System.Windows.Forms.TabControl();
            this.tabOwnerPage = new System.Windows.Forms.TabPage();
            this.tabNotesPage = new System.Windows.Forms.TabPage();
            this.tabVerificationPage = new System.Windows.Forms.TabPage();
            this.cbNotifyCustodians = new System.Windows.Forms.CheckBox();
            this.cbNotifyCreator = new System.Windows.Forms.CheckBox();
            this.cbVOIVerification = new System.Windows.Forms.CheckBox();
            this.label23 = new System.Windows.Forms.Label();
            this.tbCustodianEmails = new System.Windows.Forms.TextBox();
            this.tabSeldelorServerPage = new System.Windows.Forms.TabPage();
            this.label19 = new System.Windows.Forms.Label();
            this.tbSeldelorTimeout = new System.Windows.Forms.TextBox();
            this.cbSeldelorUseSSL = new System.Windows.Forms.CheckBox();
            this.tbSeldelorServerAddress = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.tbSeldelorPort = new System.Windows.Forms.TextBox();
            this.tabCLEServerPage = new System.Windows.Forms.TabPage();
            this.cbCLEServiceBusEndPoint = new System.Windows.Forms.ComboBox();
            this.tbCLESiteID = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.tbCLEAPI2 = new System.Windows.Forms.TextBox();
            this.label25 = new System.Windows.Forms.Label();
            this.tbCLEAPI1 = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.tbCLESharedAccessKey = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.tabITSServerPage = new System.Windows.Forms.TabPage();
            this.tbITSPath = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.tbITSServerAddress = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.tbITSPort = new System.Windows.Forms.TextBox();
            this.tabCDSIServerPage = new System.Windows.Forms.TabPage();
            this.tbGTAPApiKey = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.tbGTAPAddress = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.tbGTAPPort = new System.Windows.Forms.TextBox();
            this.tabCOVID19ServerPage = new System.Windows.Forms.TabPage();
            this.tbCOVID19Password = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.tbCOVID19Username = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.tbCOVID19URL = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.cbEnabled = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.tabControlInfo.SuspendLayout();
            this.tabOwnerPage.SuspendLayout();
            this.tabNotesPage.SuspendLayout();
            this.tabVerificationPage.SuspendLayout();
            this.tabSeldelorServerPage.SuspendLayout();
            this.tabCLEServerPage.SuspendLayout();
            this.tabITSServerPage.SuspendLayout();
            this.tabCDSIServerPage.SuspendLayout();
            this.tabCOVID19ServerPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(406, 315);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(325, 315);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tbDescription
            // 
            this.tbDescription.Location = new System.Drawing.Point(115, 36);
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.Size = new System.Drawing.Size(366, 20);
            this.tbDescription.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 24;
            this.label1.Text = "Description";
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(115, 10);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(226, 20);
            this.tbName.TabIndex = 0;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 13);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 25;
            this.label6.Text = "Name";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(81, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Notification Site";
            // 
            // cbSiteNotification
            // 
            this.cbSiteNotification.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSiteNotification.FormattingEnabled = true;
            this.cbSiteNotification.Location = new System.Drawing.Point(115, 62);
            this.cbSiteNotification.Name = "cbSiteNotification";
            this.cbSiteNotification.Size = new System.Drawing.Size(226, 21);
            this.cbSiteNotification.TabIndex = 6;
            this.cbSiteNotification.SelectedIndexChanged += new System.EventHandler(this.cbSiteNotification_SelectedIndexChanged);
            // 
            // btnSecurity
            // 
            this.btnSecurity.Location = new System.Drawing.Point(94, 316);
            this.btnSecurity.Name = "btnSecurity";
            this.btnSecurity.Size = new System.Drawing.Size(77, 23);
            this.btnSecurity.TabIndex = 10;
            this.btnSecurity.Text = "Security";
            this.btnSecurity.UseVisualStyleBackColor = true;
            this.btnSecurity.Click += new System.EventHandler(this.btnSecurity_Click);
            // 
            // btnEditVOI
            // 
            this.btnEditVOI.Location = new System.Drawing.Point(12, 315);
            this.btnEditVOI.Name = "btnEditVOI";
            this.btnEditVOI.Size = new System.Drawing.Size(76, 23);
            this.btnEditVOI.TabIndex = 9;
            this.btnEditVOI.Text = "Edit VOI";
            this.btnEditVOI.UseVisualStyleBackColor = true;
            this.btnEditVOI.Click += new System.EventHandler(this.btnEditVOI_Click);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 92);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(100, 13);
            this.label12.TabIndex = 30;
            this.label12.Text = "Confidentual Levels";
            // 
            // tbLevels
            // 
            this.tbLevels.Enabled = false;
            this.tbLevels.Location = new System.Drawing.Point(115, 89);
            this.tbLevels.Name = "tbLevels";
            this.tbLevels.ReadOnly = true;
            this.tbLevels.Size = new System.Drawing.Size(226, 20);
            this.tbLevels.TabIndex = 7;
            // 
            // btSelectLevels
            // 
            this.btSelectLevels.Location = new System.Drawing.Point(347, 87);
            this.btSelectLevels.Name = "btSelectLevels";
            this.btSelectLevels.Size = new System.Drawing.Size(41, 22);
            this.btSelectLevels.TabIndex = 8;
            this.btSelectLevels.Text = "...";
            this.btSelectLevels.UseVisualStyleBackColor = true;
            this.btSelectLevels.Click += new System.EventHandler(this.btSelectLevels_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 25;
            this.label2.Text = "Owner";
            // 
            // tbOwner
            // 
            this.tbOwner.Location = new System.Drawing.Point(119, 17);
            this.tbOwner.Name = "tbOwner";
            this.tbOwner.Size = new System.Drawing.Size(226, 20);
            this.tbOwner.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 13);
            this.label4.TabIndex = 25;
            this.label4.Text = "Owner Address";
            // 
            // tbOwnerAdress
            // 
            this.tbOwnerAdress.Location = new System.Drawing.Point(119, 43);
            this.tbOwnerAdress.Name = "tbOwnerAdress";
            this.tbOwnerAdress.Size = new System.Drawing.Size(226, 20);
            this.tbOwnerAdress.TabIndex = 3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 13);
            this.label5.TabIndex = 25;
            this.label5.Text = "Name";
            // 
            // tbContactPersonName
            // 
            this.tbContactPersonName.Location = new System.Drawing.Point(71, 23);
            this.tbContactPersonName.Name = "tbContactPersonName";
            this.tbContactPersonName.Size = new System.Drawing.Size(137, 20);
            this.tbContactPersonName.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(220, 26);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(31, 13);
            this.label7.TabIndex = 25;
            this.label7.Text = "email";
            // 
            // tbContactPersonEmail
            // 
            this.tbContactPersonEmail.Location = new System.Drawing.Point(280, 23);
            this.tbContactPersonEmail.Name = "tbContactPersonEmail";
            this.tbContactPersonEmail.Size = new System.Drawing.Size(162, 20);
            this.tbContactPersonEmail.TabIndex = 1;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(7, 52);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(58, 13);
            this.label8.TabIndex = 25;
            this.label8.Text = "Telephone";
            // 
            // tbContactPersonTelephone
            // 
            this.tbContactPersonTelephone.Location = new System.Drawing.Point(71, 49);
            this.tbContactPersonTelephone.Name = "tbContactPersonTelephone";
            this.tbContactPersonTelephone.Size = new System.Drawing.Size(137, 20);
            this.tbContactPersonTelephone.TabIndex = 2;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(220, 52);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(54, 13);
            this.label9.TabIndex = 25;
            this.label9.Text = "Cellphone";
            // 
            // tbContactPersonCell
            // 
            this.tbContactPersonCell.Location = new System.Drawing.Point(280, 49);
            this.tbContactPersonCell.Name = "tbContactPersonCell";
            this.tbContactPersonCell.Size = new System.Drawing.Size(162, 20);
            this.tbContactPersonCell.TabIndex = 3;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbContactPersonCell);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.tbContactPersonTelephone);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.tbContactPersonName);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.tbContactPersonEmail);
            this.groupBox1.Location = new System.Drawing.Point(5, 69);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(453, 86);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Contact Person";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(9, 18);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(35, 13);
            this.label10.TabIndex = 25;
            this.label10.Text = "Notes";
            // 
            // tbNotes
            // 
            this.tbNotes.Location = new System.Drawing.Point(50, 15);
            this.tbNotes.Multiline = true;
            this.tbNotes.Name = "tbNotes";
            this.tbNotes.Size = new System.Drawing.Size(405, 125);
            this.tbNotes.TabIndex = 5;
            // 
            // btnSites
            // 
            this.btnSites.Location = new System.Drawing.Point(177, 316);
            this.btnSites.Name = "btnSites";
            this.btnSites.Size = new System.Drawing.Size(77, 23);
            this.btnSites.TabIndex = 11;
            this.btnSites.Text = "Sites";
            this.btnSites.UseVisualStyleBackColor = true;
            this.btnSites.Click += new System.EventHandler(this.btnSites_Click);
            // 
            // tabControlInfo
            // 
            this.tabControlInfo.Controls.Add(this.tabOwnerPage);
            this.tabControlInfo.Controls.Add(this.tabNotesPage);
            this.tabControlInfo.Controls.Add(this.tabVerificationPage);
            this.tabControlInfo.Controls.Add(this.tabSeldelorServerPage);
            this.tabControlInfo.Controls.Add(this.tabCLEServerPage);
            this.tabControlInfo.Controls.Add(this.tabITSServerPage);
            this.tabControlInfo.Controls.Add(this.tabCDSIServerPage);
            this.tabControlInfo.Controls.Add(this.tabCOVID19ServerPage);
            this.tabControlInfo.Location = new System.Drawing.Point(10, 115);
            this.tabControlInfo.Name = "tabControlInfo";
            this.tabControlInfo.SelectedIndex = 0;
            this.tabControlInfo.Size = new System.Drawing.Size(475, 195);
            this.tabControlInfo.TabIndex = 31;
            // 
            // tabOwnerPage
            // 
            this.tabOwnerPage.Controls.Add(this.label2);
            this.tabOwnerPage.Controls.Add(this.groupBox1);
            this.tabOwnerPage.Controls.Add(this.tbOwner);
            this.tabOwnerPage.Controls.Add(this.label4);
            this.tabOwnerPage.Controls.Add(this.tbOwnerAdress);
            this.tabOwnerPage.Location = new System.Drawing.Point(4, 22);
            this.tabOwnerPage.Name = "tabOwnerPage";
            this.tabOwnerPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabOwnerPage.Size = new System.Drawing.Size(467, 169);
            this.tabOwnerPage.TabIndex = 0;
            this.tabOwnerPage.Text = "Owner";
            this.tabOwnerPage.UseVisualStyleBackColor = true;
            // 
            // tabNotesPage
            // 
            this.tabNotesPage.Controls.Add(this.tbNotes);
            this.tabNotesPage.Controls.Add(this.label10);
            this.tabNotesPage.Location = new System.Drawing.Point(4, 22);
            this.tabNotesPage.Name = "tabNotesPage";
            this.tabNotesPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabNotesPage.Size = new System.Drawing.Size(467, 169);
            this.tabNotesPage.TabIndex = 1;
            this.tabNotesPage.Text = "Notes";
            this.tabNotesPage.UseVisualStyleBackColor = true;
            // 
            // tabVerificationPage
            // 
            this.tabVerificationPage.Controls.Add(this.cbNotifyCustodians);
            this.tabVerificationPage.Controls.Add(this.cbNotifyCreator);
            this.tabVerificationPage.Controls.Add(this.cbVOIVerification);
            this.tabVerificationPage.Controls.Add(this.label23);
            this.tabVerificationPage.Controls.Add(this.tbCustodianEmails);
            this.tabVerificationPage.Location = new System.Drawing.Point(4, 22);
            this.tabVerificationPage.Name = "tabVerificationPage";
            this.tabVerificationPage.Size = new System.Drawing.Size(467, 169);
            this.tabVerificationPage.TabIndex = 6;
            this.tabVerificationPage.Text = "Verification";
            this.tabVerificationPage.UseVisualStyleBackColor = true;
            // 
            // cbNotifyCustodians
            // 
            this.cbNotifyCustodians.AutoSize = true;
            this.cbNotifyCustodians.Location = new System.Drawing.Point(11, 57);
            this.cbNotifyCustodians.Name = "cbNotifyCustodians";
            this.cbNotifyCustodians.Size = new System.Drawing.Size(194, 17);
            this.cbNotifyCustodians.TabIndex = 28;
            this.cbNotifyCustodians.Text = "Notifiy Custodian of changes to VOI";
            this.cbNotifyCustodians.UseVisualStyleBackColor = true;
            // 
            // cbNotifyCreator
            // 
            this.cbNotifyCreator.AutoSize = true;
            this.cbNotifyCreator.Location = new System.Drawing.Point(12, 34);
            this.cbNotifyCreator.Name = "cbNotifyCreator";
            this.cbNotifyCreator.Size = new System.Drawing.Size(202, 17);
            this.cbNotifyCreator.TabIndex = 28;
            this.cbNotifyCreator.Text = "Notifiy VOI Creator of changes to VOI";
            this.cbNotifyCreator.UseVisualStyleBackColor = true;
            // 
            // cbVOIVerification
            // 
            this.cbVOIVerification.AutoSize = true;
            this.cbVOIVerification.Location = new System.Drawing.Point(12, 11);
            this.cbVOIVerification.Name = "cbVOIVerification";
            this.cbVOIVerification.Size = new System.Drawing.Size(158, 17);
            this.cbVOIVerification.TabIndex = 28;
            this.cbVOIVerification.Text = "All VOIs Require Verification";
            this.cbVOIVerification.UseVisualStyleBackColor = true;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(9, 79);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(140, 13);
            this.label23.TabIndex = 27;
            this.label23.Text = "Custodian Email Address(es)";
            // 
            // tbCustodianEmails
            // 
            this.tbCustodianEmails.Location = new System.Drawing.Point(12, 95);
            this.tbCustodianEmails.Name = "tbCustodianEmails";
            this.tbCustodianEmails.Size = new System.Drawing.Size(437, 20);
            this.tbCustodianEmails.TabIndex = 26;
            // 
            // tabSeldelorServerPage
            // 
            this.tabSeldelorServerPage.Controls.Add(this.label19);
            this.tabSeldelorServerPage.Controls.Add(this.tbSeldelorTimeout);
            this.tabSeldelorServerPage.Controls.Add(this.cbSeldelorUseSSL);
            this.tabSeldelorServerPage.Controls.Add(this.tbSeldelorServerAddress);
            this.tabSeldelorServerPage.Controls.Add(this.label11);
            this.tabSeldelorServerPage.Controls.Add(this.label13);
            this.tabSeldelorServerPage.Controls.Add(this.tbSeldelorPort);
            this.tabSeldelorServerPage.Location = new System.Drawing.Point(4, 22);
            this.tabSeldelorServerPage.Name = "tabSeldelorServerPage";
            this.tabSeldelorServerPage.Size = new System.Drawing.Size(467, 169);
            this.tabSeldelorServerPage.TabIndex = 2;
            this.tabSeldelorServerPage.Text = "Server";
            this.tabSeldelorServerPage.UseVisualStyleBackColor = true;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(9, 93);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(45, 13);
            this.label19.TabIndex = 33;
            this.label19.Text = "Timeout";
            // 
            // tbSeldelorTimeout
            // 
            this.tbSeldelorTimeout.Location = new System.Drawing.Point(64, 90);
            this.tbSeldelorTimeout.Name = "tbSeldelorTimeout";
            this.tbSeldelorTimeout.Size = new System.Drawing.Size(103, 20);
            this.tbSeldelorTimeout.TabIndex = 32;
            // 
            // cbSeldelorUseSSL
            // 
            this.cbSeldelorUseSSL.AutoSize = true;
            this.cbSeldelorUseSSL.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbSeldelorUseSSL.Location = new System.Drawing.Point(10, 67);
            this.cbSeldelorUseSSL.Name = "cbSeldelorUseSSL";
            this.cbSeldelorUseSSL.Size = new System.Drawing.Size(68, 17);
            this.cbSeldelorUseSSL.TabIndex = 31;
            this.cbSeldelorUseSSL.Text = "Use SSL";
            this.cbSeldelorUseSSL.UseVisualStyleBackColor = true;
            // 
            // tbSeldelorServerAddress
            // 
            this.tbSeldelorServerAddress.Location = new System.Drawing.Point(64, 15);
            this.tbSeldelorServerAddress.Name = "tbSeldelorServerAddress";
            this.tbSeldelorServerAddress.Size = new System.Drawing.Size(272, 20);
            this.tbSeldelorServerAddress.TabIndex = 0;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(9, 18);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(45, 13);
            this.label11.TabIndex = 25;
            this.label11.Text = "Address";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(9, 44);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(26, 13);
            this.label13.TabIndex = 24;
            this.label13.Text = "Port";
            // 
            // tbSeldelorPort
            // 
            this.tbSeldelorPort.Location = new System.Drawing.Point(64, 41);
            this.tbSeldelorPort.Name = "tbSeldelorPort";
            this.tbSeldelorPort.Size = new System.Drawing.Size(50, 20);
            this.tbSeldelorPort.TabIndex = 1;
            // 
            // tabCLEServerPage
            // 
            this.tabCLEServerPage.Controls.Add(this.cbCLEServiceBusEndPoint);
            this.tabCLEServerPage.Controls.Add(this.tbCLESiteID);
            this.tabCLEServerPage.Controls.Add(this.label24);
            this.tabCLEServerPage.Controls.Add(this.tbCLEAPI2);
            this.tabCLEServerPage.Controls.Add(this.label25);
            this.tabCLEServerPage.Controls.Add(this.tbCLEAPI1);
            this.tabCLEServerPage.Controls.Add(this.label26);
            this.tabCLEServerPage.Controls.Add(this.tbCLESharedAccessKey);
            this.tabCLEServerPage.Controls.Add(this.label27);
            this.tabCLEServerPage.Controls.Add(this.label28);
            this.tabCLEServerPage.Location = new System.Drawing.Point(4, 22);
            this.tabCLEServerPage.Name = "tabCLEServerPage";
            this.tabCLEServerPage.Size = new System.Drawing.Size(467, 169);
            this.tabCLEServerPage.TabIndex = 3;
            this.tabCLEServerPage.Text = "Server";
            this.tabCLEServerPage.UseVisualStyleBackColor = true;
            // 
            // cbCLEServiceBusEndPoint
            // 
            this.cbCLEServiceBusEndPoint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCLEServiceBusEndPoint.FormattingEnabled = true;
            this.cbCLEServiceBusEndPoint.Items.AddRange(new object[] {
            "sb-roadnet-dev.servicebus.example",
            "sb-roadnet-staging.servicebus.example",
            "sb-roadnet-prod.servicebus.example"});
            this.cbCLEServiceBusEndPoint.Location = new System.Drawing.Point(202, 113);
            this.cbCLEServiceBusEndPoint.Name = "cbCLEServiceBusEndPoint";
            this.cbCLEServiceBusEndPoint.Size = new System.Drawing.Size(195, 21);
            this.cbCLEServiceBusEndPoint.TabIndex = 39;
            // 
            // tbCLESiteID
            // 
            this.tbCLESiteID.Location = new System.Drawing.Point(110, 87);
            this.tbCLESiteID.Name = "tbCLESiteID";
            this.tbCLESiteID.Size = new System.Drawing.Size(287, 20);
            this.tbCLESiteID.TabIndex = 38;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(15, 90);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(39, 13);
            this.label24.TabIndex = 31;
            this.label24.Text = "Site ID";
            // 
            // tbCLEAPI2
            // 
            this.tbCLEAPI2.Location = new System.Drawing.Point(110, 61);
            this.tbCLEAPI2.Name = "tbCLEAPI2";
            this.tbCLEAPI2.Size = new System.Drawing.Size(287, 20);
            this.tbCLEAPI2.TabIndex = 37;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(15, 64);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(54, 13);
            this.label25.TabIndex = 32;
            this.label25.Text = "API Key 2";
            // 
            // tbCLEAPI1
            // 
            this.tbCLEAPI1.Location = new System.Drawing.Point(110, 35);
            this.tbCLEAPI1.Name = "tbCLEAPI1";
            this.tbCLEAPI1.Size = new System.Drawing.Size(287, 20);
            this.tbCLEAPI1.TabIndex = 33;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(15, 38);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(54, 13);
            this.label26.TabIndex = 34;
            this.label26.Text = "API Key 1";
            // 
            // tbCLESharedAccessKey
            // 
            this.tbCLESharedAccessKey.Location = new System.Drawing.Point(134, 9);
            this.tbCLESharedAccessKey.Name = "tbCLESharedAccessKey";
            this.tbCLESharedAccessKey.Size = new System.Drawing.Size(263, 20);
            this.tbCLESharedAccessKey.TabIndex = 30;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(15, 116);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(113, 13);
            this.label27.TabIndex = 35;
            this.label27.Text = "Service Bus End Point";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(15, 12);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(100, 13);
            this.label28.TabIndex = 36;
            this.label28.Text = "Shared Access Key";
            // 
            // tabITSServerPage
            // 
            this.tabITSServerPage.Controls.Add(this.tbITSPath);
            this.tabITSServerPage.Controls.Add(this.label18);
            this.tabITSServerPage.Controls.Add(this.tbITSServerAddress);
            this.tabITSServerPage.Controls.Add(this.label16);
            this.tabITSServerPage.Controls.Add(this.label17);
            this.tabITSServerPage.Controls.Add(this.tbITSPort);
            this.tabITSServerPage.Location = new System.Drawing.Point(4, 22);
            this.tabITSServerPage.Name = "tabITSServerPage";
            this.tabITSServerPage.Size = new System.Drawing.Size(467, 169);
            this.tabITSServerPage.TabIndex = 4;
            this.tabITSServerPage.Text = "Server";
            this.tabITSServerPage.UseVisualStyleBackColor = true;
            // 
            // tbITSPath
            // 
            this.tbITSPath.Location = new System.Drawing.Point(67, 62);
            this.tbITSPath.Name = "tbITSPath";
            this.tbITSPath.Size = new System.Drawing.Size(272, 20);
            this.tbITSPath.TabIndex = 26;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(10, 65);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(29, 13);
            this.label18.TabIndex = 29;
            this.label18.Text = "Path";
            // 
            // tbITSServerAddress
            // 
            this.tbITSServerAddress.Location = new System.Drawing.Point(67, 10);
            this.tbITSServerAddress.Name = "tbITSServerAddress";
            this.tbITSServerAddress.Size = new System.Drawing.Size(272, 20);
            this.tbITSServerAddress.TabIndex = 26;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(10, 13);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(45, 13);
            this.label16.TabIndex = 29;
            this.label16.Text = "Address";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(10, 39);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(26, 13);
            this.label17.TabIndex = 28;
            this.label17.Text = "Port";
            // 
            // tbITSPort
            // 
            this.tbITSPort.Location = new System.Drawing.Point(67, 36);
            this.tbITSPort.Name = "tbITSPort";
            this.tbITSPort.Size = new System.Drawing.Size(50, 20);
            this.tbITSPort.TabIndex = 27;
            // 
            // tabCDSIServerPage
            // 
            this.tabCDSIServerPage.Controls.Add(this.tbGTAPApiKey);
            this.tabCDSIServerPage.Controls.Add(this.label20);
            this.tabCDSIServerPage.Controls.Add(this.tbGTAPAddress);
            this.tabCDSIServerPage.Controls.Add(this.label21);
            this.tabCDSIServerPage.Controls.Add(this.label22);
            this.tabCDSIServerPage.Controls.Add(this.tbGTAPPort);
            this.tabCDSIServerPage.Location = new System.Drawing.Point(4, 22);
            this.tabCDSIServerPage.Name = "tabCDSIServerPage";
            this.tabCDSIServerPage.Size = new System.Drawing.Size(467, 169);
            this.tabCDSIServerPage.TabIndex = 5;
            this.tabCDSIServerPage.Text = "Server";
            this.tabCDSIServerPage.UseVisualStyleBackColor = true;
            // 
            // tbGTAPApiKey
            // 
            this.tbGTAPApiKey.Location = new System.Drawing.Point(67, 64);
            this.tbGTAPApiKey.Name = "tbGTAPApiKey";
            this.tbGTAPApiKey.Size = new System.Drawing.Size(272, 20);
            this.tbGTAPApiKey.TabIndex = 30;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(10, 67);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(45, 13);
            this.label20.TabIndex = 34;
            this.label20.Text = "API Key";
            // 
            // tbGTAPAddress
            // 
            this.tbGTAPAddress.Location = new System.Drawing.Point(67, 12);
            this.tbGTAPAddress.Name = "tbGTAPAddress";
            this.tbGTAPAddress.Size = new System.Drawing.Size(272, 20);
            this.tbGTAPAddress.TabIndex = 31;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(10, 15);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(45, 13);
            this.label21.TabIndex = 35;
            this.label21.Text = "Address";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(10, 41);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(26, 13);
            this.label22.TabIndex = 33;
            this.label22.Text = "Port";
            // 
            // tbGTAPPort
            // 
            this.tbGTAPPort.Location = new System.Drawing.Point(67, 38);
            this.tbGTAPPort.Name = "tbGTAPPort";
            this.tbGTAPPort.Size = new System.Drawing.Size(50, 20);
            this.tbGTAPPort.TabIndex = 32;
            // 
            // tabCOVID19ServerPage
            // 
            this.tabCOVID19ServerPage.Controls.Add(this.tbCOVID19Password);
            this.tabCOVID19ServerPage.Controls.Add(this.label29);
            this.tabCOVID19ServerPage.Controls.Add(this.tbCOVID19Username);
            this.tabCOVID19ServerPage.Controls.Add(this.label15);
            this.tabCOVID19ServerPage.Controls.Add(this.tbCOVID19URL);
            this.tabCOVID19ServerPage.Controls.Add(this.label14);
            this.tabCOVID19ServerPage.Location = new System.Drawing.Point(4, 22);
            this.tabCOVID19ServerPage.Name = "tabCOVID19ServerPage";
            this.tabCOVID19ServerPage.Size = new System.Drawing.Size(467, 169);
            this.tabCOVID19ServerPage.TabIndex = 7;
            this.tabCOVID19ServerPage.Text = "Server";
            this.tabCOVID19ServerPage.UseVisualStyleBackColor = true;
            // 
            // tbCOVID19Password
            // 
            this.tbCOVID19Password.Location = new System.Drawing.Point(67, 64);
            this.tbCOVID19Password.Name = "tbCOVID19Password";
            this.tbCOVID19Password.PasswordChar = '*';
            this.tbCOVID19Password.Size = new System.Drawing.Size(173, 20);
            this.tbCOVID19Password.TabIndex = 36;
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(10, 67);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(53, 13);
            this.label29.TabIndex = 37;
            this.label29.Text = "Password";
            // 
            // tbCOVID19Username
            // 
            this.tbCOVID19Username.Location = new System.Drawing.Point(67, 38);
            this.tbCOVID19Username.Name = "tbCOVID19Username";
            this.tbCOVID19Username.Size = new System.Drawing.Size(173, 20);
            this.tbCOVID19Username.TabIndex = 36;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(10, 41);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(55, 13);
            this.label15.TabIndex = 37;
            this.label15.Text = "Username";
            // 
            // tbCOVID19URL
            // 
            this.tbCOVID19URL.Location = new System.Drawing.Point(67, 12);
            this.tbCOVID19URL.Name = "tbCOVID19URL";
            this.tbCOVID19URL.Size = new System.Drawing.Size(371, 20);
            this.tbCOVID19URL.TabIndex = 36;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(10, 15);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(29, 13);
            this.label14.TabIndex = 37;
            this.label14.Text = "URL";
            // 
            // cbEnabled
            // 
            this.cbEnabled.AutoSize = true;
            this.cbEnabled.Location = new System.Drawing.Point(369, 12);
            this.cbEnabled.Name = "cbEnabled";
            this.cbEnabled.Size = new System.Drawing.Size(68, 17);
            this.cbEnabled.TabIndex = 32;
            this.cbEnabled.Text = "Enabled ";
            this.cbEnabled.UseVisualStyleBackColor = true;
            // 
            // VOIDatabaseDetailsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(497, 349);
            this.ControlBox = false;
            this.Controls.Add(this.cbEnabled);
            this.Controls.Add(this.tabControlInfo);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.tbLevels);
            this.Controls.Add(this.btSelectLevels);
            this.Controls.Add(this.btnSites);
            this.Controls.Add(this.btnSecurity);
            this.Controls.Add(this.btnEditVOI);
            this.Controls.Add(this.cbSiteNotification);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label6);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "VOIDatabaseDetailsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "VOI List Details";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControlInfo.ResumeLayout(false);
            this.tabOwnerPage.ResumeLayout(false);
            this.tabOwnerPage.PerformLayout();
            this.tabNotesPage.ResumeLayout(false);
            this.tabNotesPage.PerformLayout();
            this.tabVerificationPage.ResumeLayout(false);
            this.tabVerificationPage.PerformLayout();
            this.tabSeldelorServerPage.ResumeLayout(false);
            this.tabSeldelorServerPage.PerformLayout();
            this.tabCLEServerPage.ResumeLayout(false);
            this.tabCLEServerPage.PerformLayout();
            this.tabITSServerPage.ResumeLayout(false);
            this.tabITSServerPage.PerformLayout();
            this.tabCDSIServerPage.ResumeLayout(false);
            this.tabCDSIServerPage.PerformLayout();
            this.tabCOVID19ServerPage.ResumeLayout(false);
            this.tabCOVID19ServerPage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
