/*
 * Edits a server configuration record and the lists that go with it, using one of two connections,
 * and then writes the record back. With the direct admin client, the form loads everything
 * synchronously under the shared lock when it is first shown, and OK saves and closes at once.
 * With the web-socket connection, the constructor subscribes to five reply events and sends five
 * requests. A timer then polls until all five results are stored and fills the controls. A
 * web-socket save sends a tagged update, and the same timer waits for the status that the status
 * handler records. Data store and compulsory database edits change the Configuration object in
 * place, and nothing is sent until OK.
 */
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Permissions;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.UI;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace LPRCommon.CentralDatabase.CDBClient
{
    /// <summary>
    /// Exactly one of the two connection fields is set, depending on the constructor used, and
    /// every load, save and security path branches on which one is non-null.
    /// </summary>
    public class ServerConfigurationForm : Form
    {
        /// <summary>
        /// Set only by the web-socket constructor; it stays null when the form was built with the
        /// direct admin client.
        /// </summary>
        protected ObvoBexWebSocketConnectionClass VaultConnection;

        /// <summary>
        /// Set only by the direct constructor; every call made on it is wrapped in a lock on
        /// CDBConnectionLock.
        /// </summary>
        protected CentralDatabaseAdminClientClass CDBConnection;
        /// <summary>
        /// Supplied by the caller, so other code sharing the same connection takes turns with this
        /// form's calls.
        /// </summary>
        protected object CDBConnectionLock;
        /// <summary>
        /// The record being edited. OK copies the controls into it, and the data store and
        /// compulsory database buttons change its nested lists directly, so it must be loaded
        /// before any of them run.
        /// </summary>
        protected ServerConfiguration Configuration;
        /// <summary>
        /// In web-socket mode, these four lists and Configuration stay null until their replies
        /// arrive; the timer treats all five being non-null as the end of loading.
        /// </summary>
        protected UserGroupList GroupList;
        protected UserList AllUserList;
        protected VOIDatabaseList AllDatabaseList;
        protected SiteList AllSiteList;

        /// <summary>
        /// Start of the current wait, reset both when the load requests go out and when a save is
        /// sent; the timer gives up once this is more than 15 seconds old.
        /// </summary>
        protected DateTime ReqestSubmissionTime;

        /// <summary>
        /// Switches the timer tick from waiting for the five load replies to waiting for the save
        /// status.
        /// </summary>
        protected bool InSaveMode = false;
        /// <summary>
        /// Null until a tagged status reply arrives. The timer treats "ok" as success and any other
        /// non-null text as failure, adding SaveStatusMessage to the error when it is present.
        /// </summary>
        protected string SaveStatus;
        protected string SaveStatusMessage;

        /// <summary>
        /// Direct mode: nothing is fetched here; the Shown handler loads everything synchronously.
        /// </summary>
        public ServerConfigurationForm(CentralDatabaseAdminClientClass connection, object lockobject)
        {
            CDBConnection = connection;
            CDBConnectionLock = lockobject;
            InitializeComponent();            
        }

        /// <summary>
        /// Web-socket mode: the handlers are attached before the requests are sent, because a reply
        /// raised before subscription would not reach this form. The handlers only store results,
        /// and the Windows Forms timer started below fills the controls on the UI thread.
        /// </summary>
        public ServerConfigurationForm(ObvoBexWebSocketConnectionClass connection, object lockobject)
        {
            VaultConnection = connection;
            CDBConnectionLock = lockobject;
            InitializeComponent();

            VaultConnection.OnServerConfiguration += VaultConnection_OnServerConfiguration;
            VaultConnection.OnUserGroupListReceived += VaultConnection_OnUserGroupListReceived;
            VaultConnection.OnUserListReceived += VaultConnection_OnUserListReceived;
            VaultConnection.OnSiteListReceived += VaultConnection_OnSiteListReceived;
            VaultConnection.OnVOIDatabaseListReceived += VaultConnection_OnVOIDatabaseListReceived;
            VaultConnection.OnStatus += VaultConnection_OnStatus;

            this.Text = "Retrieving server configuration....";
            VaultConnection.RequestServerConfiguration(null);
            VaultConnection.RequestUserList(null);
            VaultConnection.RequestSiteList(null);
            VaultConnection.RequestUserGroupList(null);
            VaultConnection.RequestVOIDatabaseList(null);

            // The designer leaves Interval unset, so the timer ticks at the Windows Forms default
            // of 100 ms; the timestamp taken next is the start of the 15-second load timeout.
            WaitForConfigurationTimer.Enabled = true;
            ReqestSubmissionTime = DateTime.Now;
        }

        /// <summary>
        /// Records save progress only for replies carrying both the "serverconfigsave" key, which
        /// btnOK_Click adds to its update, and a "status" key. The values of those keys are not
        /// read; the result comes from the status object. Any other status traffic on the shared
        /// connection is left alone.
        /// </summary>
        private void VaultConnection_OnStatus(WSStatusMessage status, Dictionary<string, string> paramaters)
        {
            // Look for save progress
            string tag;
            if (paramaters.TryGetValue("serverconfigsave", out tag))
            {
                if (paramaters.TryGetValue("status", out tag))
                {
                    SaveStatus = status.Status;
                    SaveStatusMessage = status.Message;
                }
            }
        }

        /// <summary>
        /// Each reply handler converts the wire type into the shared type and stores it. None of
        /// them touches a control; that is left to UpdateUI once all five results have arrived.
        /// </summary>
        private void VaultConnection_OnVOIDatabaseListReceived(WSVOIDatabaseList databases, Dictionary<string, string> paramaters)
        {
            AllDatabaseList = ClassConversionTool.Convert<VOIDatabaseList>(databases);
        }

        private void VaultConnection_OnSiteListReceived(WSSiteListResult sites, Dictionary<string, string> paramaters)
        {
            AllSiteList = ClassConversionTool.Convert<SiteList>(sites);
        }

        private void VaultConnection_OnUserListReceived(WSUserList users, Dictionary<string, string> paramaters)
        {            
            AllUserList = ClassConversionTool.Convert<UserList>(users);
        }

        private void VaultConnection_OnUserGroupListReceived(WSUserGroupList groups, Dictionary<string, string> paramaters)
        {
            GroupList = ClassConversionTool.Convert<UserGroupList>(groups);
        }

        /// <summary>
        /// The arrival of Configuration is only one of the five load conditions, and the record is
        /// not used until the rest are present too.
        /// </summary>
        private void VaultConnection_OnServerConfiguration(WSServerConfiguration config, Dictionary<string, string> paramaters)
        {
            Configuration = ClassConversionTool.Convert<ServerConfiguration>(config);
        }

        #region Form Events
        /// <summary>
        /// Closing here sends nothing, so any in-place edits to Configuration are dropped with the
        /// form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Copies the controls into Configuration, then saves through whichever connection the form
        /// holds. The super admin and group are required: if either is missing, a message is shown
        /// and nothing is sent, but fields copied before the check stay changed in Configuration.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Configuration.AdministratorEmail = tbAdminEmail.Text;

            // The cast holds because the combo box is only ever filled with User objects.
            User super = (User)cbSuperAdmin.SelectedItem;
            if (super == null) { MessageBox.Show("Please select a super admin."); return; }
            Configuration.SuperAdministratorID = super.DatabaseID;

            UserGroup supergroup = (UserGroup)cbSuperAdminGroup.SelectedItem;
            if (supergroup == null) { MessageBox.Show("Please select a super admin group."); return; }            
            Configuration.SuperAdministratorGroupID = supergroup.DatabaseID;

            Configuration.SMTPServerName = tbSMTPServer.Text;
            Configuration.SMTPLoginUser = tbSMTPUserName.Text;
            Configuration.SMTPPassword = tbSMTPPassword.Text;
            short port = 587;
            short.TryParse(tbSMTPPort.Text, out port);
            Configuration.SMTPServerPort = port;
            Configuration.SMTPReplyToAddress = tbSMTPReplyToAddress.Text;


            Configuration.RecommendedClientVersion = tbRecommendedClientVersion.Text;

            // Direct mode saves synchronously under the shared lock and closes with OK straight
            // away.
            if (CDBConnection != null)
            {
                lock (CDBConnectionLock)
                {
                    CDBConnection.UpdateServerConfiguration(Configuration);
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            // Web-socket mode cannot close yet. It flags save mode and restarts the timer and its
            // 15-second clock, and the tick handler closes the form once the tagged status reports
            // "ok".
            if (VaultConnection != null)
            {
                InSaveMode = true;
                SaveStatus = null;
                SaveStatusMessage = null;
                ReqestSubmissionTime = DateTime.Now;
                WaitForConfigurationTimer.Enabled = true;

                Dictionary<string, string> paramaters = new Dictionary<string, string>();
                // This tag lets VaultConnection_OnStatus pick out the reply to this save from
                // other status messages.
                paramaters.Add("serverconfigsave", "true");
                WSServerConfiguration cfg = ClassConversionTool.Convert<WSServerConfiguration>(Configuration);
                VaultConnection.UpdateServerConfiguration(cfg, paramaters);
            }
        }

        /// <summary>
        /// Opens the permissions editor for the configuration record itself, passing the type of
        /// ServerConfiguration.PermissionsEnum, over whichever connection this form was built with.
        /// </summary>
        private void btnSecurity_Click(object sender, EventArgs e)
        {
            ObjectPermissionsEditorForm form = null;
            if (CDBConnection != null)
            {
                form = new ObjectPermissionsEditorForm(CDBConnection, CDBConnectionLock, (PermissionsObject)Configuration, typeof(ServerConfiguration.PermissionsEnum));                
            }
            if (VaultConnection != null)
            {
                form = new ObjectPermissionsEditorForm(VaultConnection, CDBConnectionLock, (PermissionsObject)Configuration, typeof(ServerConfiguration.PermissionsEnum));
            }
            // The form stays null only if neither connection is set, and then no editor is shown.
            if (form != null)
            {
                form.ShowDialog();
            }           
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs the whole direct-mode load on the UI thread. Only the configuration fetch happens
        /// with the form disabled and a wait cursor; the later user, group, site and database
        /// fetches run with the form enabled. In web-socket mode CDBConnection is null, so this
        /// does nothing.
        /// </summary>
        private void ServerConfigurationForm_Shown(object sender, EventArgs e)
        {            
            if (CDBConnection != null)
            {
                this.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                lock (CDBConnectionLock)
                {
                    Configuration = CDBConnection.GetServerConfiguration();
                }                
                this.Cursor = Cursors.Arrow;
                this.Enabled = true;

                if (Configuration != null)
                {
                    
                    tbAdminEmail.Text = Configuration.AdministratorEmail;

                    lock (CDBConnectionLock)
                    {
                        AllUserList = CDBConnection.GetUserList((User)null);
                    }
                    foreach (User user in AllUserList.Users)
                    {
                        cbSuperAdmin.Items.Add(user);
                        // Preselects the entry whose DatabaseID matches the stored super
                        // administrator. If none matches, the combo box stays empty and OK refuses
                        // to save until one is chosen.
                        if (user.DatabaseID == Configuration.SuperAdministratorID)
                        {
                            cbSuperAdmin.SelectedItem = user;
                        }
                    }


                    lock (CDBConnectionLock)
                    {
                        GroupList = CDBConnection.GetUserGroupList(null);
                    }
                    foreach (UserGroup group in GroupList.UserGroups)
                    {
                        cbSuperAdminGroup.Items.Add(group);
                        if (group.DatabaseID == Configuration.SuperAdministratorGroupID)
                        {
                            cbSuperAdminGroup.SelectedItem = group;
                        }
                    }

                    tbSMTPServer.Text= Configuration.SMTPServerName;
                    tbSMTPUserName.Text = Configuration.SMTPLoginUser;
                    tbSMTPPassword.Text = Configuration.SMTPPassword;
                    tbSMTPPort.Text = Configuration.SMTPServerPort.ToString();
                    tbSMTPReplyToAddress.Text = Configuration.SMTPReplyToAddress;

                    // Data stores come from Configuration itself, so they can be listed before the
                    // site and database lists are fetched.
                    UpdateDataStoreList();
                    
                    lock (CDBConnectionLock)
                    {
                        AllSiteList = CDBConnection.GetSiteList(null);
                    }

                    lock (CDBConnectionLock)
                    {
                        VOIDatabaseFilter filter = new VOIDatabaseFilter();
                        AllDatabaseList = CDBConnection.GetVOIDatabaseList(filter);
                    }

                    foreach (VOIDatabase db in AllDatabaseList.DatabaseList)
                    {
                        // Picker entries carry an empty site list; btnSiteAdd only reads their
                        // DatabaseDetail and builds its own pair.
                        DatabaseListViewItem item = new DatabaseListViewItem(new KeyValuePair<string, List<string>>(db.GUID, new List<string>()), db);
                        cbAllDatabases.Items.Add(item);
                    }

                    tbRecommendedClientVersion.Text = Configuration.RecommendedClientVersion;

                    // Must come after AllDatabaseList is fetched, because UpdateDatabaseList looks
                    // up each compulsory entry's database there.
                    UpdateDatabaseList();
                }
                else
                {
                    // Without a configuration record nothing on the form can be filled, so it
                    // closes.
                    MessageBox.Show("Unable to get server configuration from the server.");
                    Close();
                }
            }
        }

        /// <summary>
        /// The web-socket counterpart of the Shown handler, called once by the timer; it fills the
        /// controls from the stored fields instead of fetching them.
        /// </summary>
        protected void UpdateUI()
        {
            if (Configuration != null)
            {
                tbAdminEmail.Text = Configuration.AdministratorEmail;

                // Users
                foreach (User user in AllUserList.Users)
                {
                    cbSuperAdmin.Items.Add(user);
                    if (user.DatabaseID == Configuration.SuperAdministratorID)
                    {
                        cbSuperAdmin.SelectedItem = user;
                    }
                }

                // User Groups
                foreach (UserGroup group in GroupList.UserGroups)
                {
                    cbSuperAdminGroup.Items.Add(group);
                    if (group.DatabaseID == Configuration.SuperAdministratorGroupID)
                    {
                        cbSuperAdminGroup.SelectedItem = group;
                    }
                }                

                // Email
                tbSMTPServer.Text = Configuration.SMTPServerName;
                tbSMTPUserName.Text = Configuration.SMTPLoginUser;
                tbSMTPPassword.Text = Configuration.SMTPPassword;
                tbSMTPPort.Text = Configuration.SMTPServerPort.ToString();
                tbSMTPReplyToAddress.Text = Configuration.SMTPReplyToAddress;

                // Data Stores
                UpdateDataStoreList();

                // Databases
                foreach (VOIDatabase db in AllDatabaseList.DatabaseList)
                {
                    DatabaseListViewItem item = new DatabaseListViewItem(new KeyValuePair<string, List<string>>(db.GUID, new List<string>()), db);
                    cbAllDatabases.Items.Add(item);
                }

                // Other
                tbRecommendedClientVersion.Text = Configuration.RecommendedClientVersion;

                // As in the direct path, the compulsory list is built last, after the database
                // list it resolves names from.
                UpdateDatabaseList();
            }
            else
            {
                MessageBox.Show("Unable to get server configuration from the server.");
                Close();
            }
        }

        /// <summary>
        /// List row for one data store. It keeps a reference to the config object held in
        /// Configuration, so edits made through the row change Configuration directly. The shown
        /// text marks the default store while ToString gives the bare name, so a store named Main
        /// with Default set shows as "Main (Default)".
        /// </summary>
        protected class DataStoreListViewItem : ListViewItem
        {
            public VehicleDetectionDataStoreConfiguration Config;

            public DataStoreListViewItem(VehicleDetectionDataStoreConfiguration cnf)
            {
                Config = cnf;
                if (Config.Default)
                {
                    Text = Config.Name + " (Default)";
                }
                else
                {
                    Text = Config.Name;
                }
            }

            public override string ToString()
            {
                return Config.Name;
            }
        }


        /// <summary>
        /// Rebuilds every row from Configuration.DataStores.Configs, so after any change the rows
        /// and their Config references match the list again; the selection is cleared as a result.
        /// </summary>
        protected void UpdateDataStoreList()
        {
            lvDataStores.Items.Clear();

            foreach (VehicleDetectionDataStoreConfiguration config in Configuration.DataStores.Configs)
            {                
                lvDataStores.Items.Add(new DataStoreListViewItem(config));
            }
        }

        /// <summary>
        /// The new config is typed as the MySQL data store by its full type name. It is added to
        /// Configuration only if the editor returns OK; on cancel it is discarded.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            VehicleDetectionDataStoreConfiguration cnf = new VehicleDetectionDataStoreConfiguration();
            cnf.Type = typeof(LPRCommon.CentralDatabase.Types.MySQLVehicleDetectionDataStoreConfiguration).ToString();

            MySQLDataStoreConfigForm form = new MySQLDataStoreConfigForm(cnf);
            DialogResult dr = form.ShowDialog();
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                Configuration.DataStores.Configs.Add(cnf);
                UpdateDataStoreList();
            }
        }

        /// <summary>
        /// Acts only when exactly one row is selected. The editor is given listitem.Config, which
        /// is the same object Configuration holds, so any change it makes lands there; the rebuild
        /// only refreshes the shown name and default marker.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (lvDataStores.SelectedItems.Count == 1)
            {
                DataStoreListViewItem listitem = lvDataStores.SelectedItems[0] as DataStoreListViewItem;
                if (listitem != null)
                {
                    MySQLDataStoreConfigForm form = new MySQLDataStoreConfigForm(listitem.Config);
                    DialogResult dr = form.ShowDialog();
                    if (dr == System.Windows.Forms.DialogResult.OK)
                    {
                        UpdateDataStoreList();
                    }
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lvDataStores.SelectedItems.Count == 1)
            {
                DataStoreListViewItem listitem = lvDataStores.SelectedItems[0] as DataStoreListViewItem;
                if (listitem != null)
                {
                    UpdateDataStoreList();
                }
            }
        }

        /// <summary>
        /// Clears Default on every store and then sets it on the selected one. Because the row's
        /// Config is one of those same objects, exactly one store is default afterwards: with A as
        /// default and B chosen, A ends false and B true.
        /// </summary>
        private void btnDefault_Click(object sender, EventArgs e)
        {
            if (lvDataStores.SelectedItems.Count == 1)
            {
                DataStoreListViewItem listitem = lvDataStores.SelectedItems[0] as DataStoreListViewItem;
                if (listitem != null)
                {
                    foreach (VehicleDetectionDataStoreConfiguration cnf in Configuration.DataStores.Configs)
                    {
                        cnf.Default = false;
                    }
                    listitem.Config.Default = true;
                    UpdateDataStoreList();
                }
            }
        }

        /// <summary>
        /// Edit and Default need a single row; with several rows selected, only Delete stays
        /// enabled.
        /// </summary>
        private void lvDataStores_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvDataStores.SelectedItems.Count == 0)
            {
                btnEdit.Enabled = false;
                btnDelete.Enabled = false;
                btnDefault.Enabled = false;
            }
            else if (lvDataStores.SelectedItems.Count == 1)
            {
                btnEdit.Enabled = true;
                btnDelete.Enabled = true;
                btnDefault.Enabled = true;
            }
            else if (lvDataStores.SelectedItems.Count > 1)
            {
                btnEdit.Enabled = false;
                btnDelete.Enabled = true;
                btnDefault.Enabled = false;
            }            
        }
                
        /// <summary>
        /// Passing nulls is harmless because the Edit handler ignores its arguments and applies its
        /// own single-selection check.
        /// </summary>
        private void lvDataStores_DoubleClick(object sender, EventArgs e)
        {
            // Invoke the edit button click            
            btnEdit_Click(null, null);            
        }

        /// <summary>
        /// Row for one compulsory database: Sites pairs the database GUID with the GUIDs of the
        /// sites that use it. KeyValuePair is a struct, but its List value is a reference, so
        /// changing Sites.Value changes the list stored in Configuration.
        /// </summary>
        protected class DatabaseListViewItem : ListViewItem
        {
            public KeyValuePair<string, List<string>> Sites;
            public VOIDatabase DatabaseDetail;

            public DatabaseListViewItem(KeyValuePair<string, List<string>> sites, VOIDatabase databasedetail)
            {
                DatabaseDetail = databasedetail;
                Sites = sites;
                Text = DatabaseDetail.Name;
            }

            public override string ToString()
            {
                return DatabaseDetail.Name;
            }
        }

        /// <summary>
        /// Shows one row for each compulsory entry whose GUID matches a database in
        /// AllDatabaseList, stopping at the first match. Entries with no matching database stay in
        /// Configuration but are not listed. Each row is built from the entry itself, so its Sites
        /// list is the one Configuration holds.
        /// </summary>
        protected void UpdateDatabaseList()
        {
            lvSites.Items.Clear();

            foreach (KeyValuePair<string, List<string>> entry in Configuration.CompulsoryDatabases.DatabaseSiteConfigs)
            {
                foreach (VOIDatabase db in AllDatabaseList.DatabaseList)
                {
                    if (db.GUID == entry.Key)
                    {
                        lvSites.Items.Add(new DatabaseListViewItem(entry, db));
                        break;
                    }
                }                
            }
        }

        /// <summary>
        /// Adds the database picked in the combo box as a new compulsory entry. A database already
        /// present by GUID is refused with an error. The site dialog offers every site by GUID and
        /// name, and the entry is added only on OK.
        /// </summary>
        private void btnSiteAdd_Click(object sender, EventArgs e)
        {
            DatabaseListViewItem item = cbAllDatabases.SelectedItem as DatabaseListViewItem;
            if (item == null)
            {
                return;
            }
            foreach(KeyValuePair<string,List<string>> test in Configuration.CompulsoryDatabases.DatabaseSiteConfigs)
            {
                if(test.Key==item.DatabaseDetail.GUID)
                {
                    MessageBox.Show("Database is already in the list.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            KeyValuePair<string, List<string>> sites = new KeyValuePair<string, List<string>>(item.DatabaseDetail.GUID, new List<string>());

            MultipleSelectForm f = new MultipleSelectForm();
            f.Description = "Select the sites which will use this database to check all reads.";
            f.Title = "Site Selection";
            f.MinSelectionCount = 0;
            f.AllSelectedResult = Guid.Empty.ToString();

            List<KeyValuePair<string, string>> options = new List<KeyValuePair<string, string>>();
            foreach (Site site in AllSiteList.Sites)
            {
                options.Add(new KeyValuePair<string, string>(site.GUID, site.Name));
            }
            f.SetAvailableOptions(options, MultipleSelectForm.SortOrder.value);

            // Joins the current site GUIDs with commas, so sites s1 and s2 give "s1,s2"; for a new
            // entry the list is empty and the string stays empty.
            string selecteds = "";
            foreach (string guid in sites.Value)
            {
                if (selecteds != "")
                {
                    selecteds += ",";
                }
                selecteds += guid;
            }

            f.SetSelectedOptions(selecteds);

            if (f.ShowDialog() == DialogResult.OK)
            {
                // The dialog's answer replaces the list as a whole, split back on commas as the
                // reverse of the join above.
                sites.Value.Clear();
                string[] newselecteds = f.SelectedOptions.Split(',');

                foreach (string newsel in newselecteds)
                {
                    sites.Value.Add(newsel);
                }

                Configuration.CompulsoryDatabases.DatabaseSiteConfigs.Add(sites);
                UpdateDatabaseList();
            }
        }

        /// <summary>
        /// Uses the same dialog as Add, but on the selected row's pair. Since the copied pair
        /// shares its List with Configuration, clearing and refilling sites.Value updates the
        /// stored entry without adding it again.
        /// </summary>
        private void btnSiteEdit_Click(object sender, EventArgs e)
        {
            if (lvSites.SelectedItems.Count == 1)
            {
                DatabaseListViewItem item = lvSites.SelectedItems[0] as DatabaseListViewItem;
                if (item != null)
                {
                    KeyValuePair<string, List<string>> sites = item.Sites;

                    MultipleSelectForm f = new MultipleSelectForm();
                    f.Description = "Select the sites which will use this database to check all reads.";
                    f.Title = "Site Selection";
                    f.MinSelectionCount = 0;
                    f.AllSelectedResult = Guid.Empty.ToString();

                    List<KeyValuePair<string, string>> options = new List<KeyValuePair<string, string>>();
                    foreach (Site site in AllSiteList.Sites)
                    {
                        options.Add(new KeyValuePair<string, string>(site.GUID, site.Name));
                    }
                    f.SetAvailableOptions(options, MultipleSelectForm.SortOrder.value);

                    string selecteds = "";
                    foreach (string guid in sites.Value)
                    {
                        if (selecteds != "")
                        {
                            selecteds += ",";
                        }
                        selecteds += guid;
                    }

                    f.SetSelectedOptions(selecteds);

                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        sites.Value.Clear();
                        string[] newselecteds = f.SelectedOptions.Split(',');

                        foreach (string newsel in newselecteds)
                        {
                            sites.Value.Add(newsel);
                        }

                        UpdateDatabaseList();
                    }
                }
            }
        }

        private void btnSiteDelete_Click(object sender, EventArgs e)
        {
            if (lvSites.SelectedItems.Count == 1)
            {
                DatabaseListViewItem item = lvSites.SelectedItems[0] as DatabaseListViewItem;
                if (item != null)
                {
                    KeyValuePair<string, List<string>> sites = item.Sites;
                    // Removes the pair this row was built from; the refresh then drops its row.
                    Configuration.CompulsoryDatabases.DatabaseSiteConfigs.Remove(sites);
                    UpdateDatabaseList();
                }
            }
        }

        /// <summary>
        /// Edit needs a single row; Delete stays enabled for several rows, although its handler
        /// acts only when exactly one is selected.
        /// </summary>
        private void lvSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvSites.SelectedItems.Count == 0)
            {
                btnSiteEdit.Enabled = false;
                btnSiteDelete.Enabled = false;
            }
            else if (lvSites.SelectedItems.Count == 1)
            {
                btnSiteEdit.Enabled = true;
                btnSiteDelete.Enabled = true;
            }
            else if (lvSites.SelectedItems.Count > 1)
            {
                btnSiteEdit.Enabled = false;
                btnSiteDelete.Enabled = true;
            }           
        }
        #endregion

        /// <summary>
        /// Passing nulls is harmless because the Edit handler ignores its arguments.
        /// </summary>
        private void lvSites_DoubleClick(object sender, EventArgs e)
        {
            btnSiteEdit_Click(null, null);            
        }

        /// <summary>
        /// Polls for the web-socket replies. In save mode, an "ok" status closes the form with OK,
        /// and any other status stops the timer and shows the error, leaving the form open to retry
        /// or cancel. In load mode, the form stays disabled until all five results are present.
        /// </summary>
        private void WaitForConfigurationTimer_Tick(object sender, EventArgs e)
        {
            if (InSaveMode)
            {
                if (SaveStatus != null)
                {
                    if (SaveStatus == "ok")
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else
                    {
                        WaitForConfigurationTimer.Enabled = false;
                        string msg = "Error saving configuration to server.";
                        if( SaveStatusMessage != null)
                        {
                            msg = msg + System.Environment.NewLine + SaveStatusMessage;
                        }
                        MessageBox.Show(msg);
                    }
                }
                else
                {
                    // If the save was sent at time 0, the first tick after 15 seconds reports the
                    // timeout and stops the timer, leaving the form open.
                    if (ReqestSubmissionTime.AddSeconds(15) < DateTime.Now)
                    {
                        WaitForConfigurationTimer.Enabled = false;
                        MessageBox.Show("Timeout waiting for getting response from the server.");
                    }
                }
            }
            else
            {
                // All five are required because UpdateUI reads each of them without a null check.
                // OnStatus stays attached here because later saves depend on it.
                if (Configuration != null && AllDatabaseList != null && AllSiteList != null && AllUserList != null && GroupList != null)
                {
                    VaultConnection.OnServerConfiguration -= VaultConnection_OnServerConfiguration;
                    VaultConnection.OnUserGroupListReceived -= VaultConnection_OnUserGroupListReceived;
                    VaultConnection.OnUserListReceived -= VaultConnection_OnUserListReceived;
                    VaultConnection.OnSiteListReceived -= VaultConnection_OnSiteListReceived;
                    VaultConnection.OnVOIDatabaseListReceived -= VaultConnection_OnVOIDatabaseListReceived;

                    WaitForConfigurationTimer.Enabled = false;
                    UpdateUI();
                    this.Enabled = true;
                }
                else
                {
                    this.Enabled = false;
                }

                // Unlike the save timeout, the load timeout closes the form, because nothing can
                // be edited without the data.
                if (ReqestSubmissionTime.AddSeconds(15) < DateTime.Now)
                {
                    WaitForConfigurationTimer.Enabled = false;
                    MessageBox.Show("Timeout waiting for getting response from the server.");
                    Close();
                }
            }
        }

        /// <summary>
        /// Detaches all six handlers, including OnStatus, which the timer leaves attached. The five
        /// list handlers may already be detached, and removing a handler that is not attached has
        /// no effect on a standard event.
        /// </summary>
        private void ServerConfigurationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (VaultConnection != null)
            {
                VaultConnection.OnServerConfiguration -= VaultConnection_OnServerConfiguration;
                VaultConnection.OnUserGroupListReceived -= VaultConnection_OnUserGroupListReceived;
                VaultConnection.OnUserListReceived -= VaultConnection_OnUserListReceived;
                VaultConnection.OnSiteListReceived -= VaultConnection_OnSiteListReceived;
                VaultConnection.OnVOIDatabaseListReceived -= VaultConnection_OnVOIDatabaseListReceived;
                VaultConnection.OnStatus -= VaultConnection_OnStatus;
            }
        }

        #region Windows Form Designer generated code

        private IContainer components = null;
        private Button btnCancel;
        private Button btnOK;
        private Button btnSecurity;
        private Label label1;
        private TextBox tbAdminEmail;
        private ComboBox cbSuperAdmin;
        private Label label3;
        private Label label4;
        private ComboBox cbSuperAdminGroup;
        private TabControl tabControl1;
        private TabPage tabSecurityPage;
        private TabPage tabEmailPage;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private GroupBox groupBox1;
        private TextBox tbSendTestEmailTo;
        private Label label20;
        private Button btnSendTestEmail;
        private TextBox tbSMTPReplyToAddress;
        private Label label10;
        private Label label11;
        private TextBox tbSMTPServer;
        private TextBox tbSMTPPassword;
        private Label label9;
        private Label label7;
        private TextBox tbSMTPPort;
        private TextBox tbSMTPUserName;
        private Label label8;
        private TabPage tabDataStorePage;
        private ListView lvDataStores;
        private Button btnDefault;
        private Button btnDelete;
        private Button btnEdit;
        private Button btnAdd;
        private ColumnHeader colName;
        private TabPage tabCompulsoryDatabasesPage;
        private Button btnSiteDelete;
        private Button btnSiteEdit;
        private Button btnSiteAdd;
        private ListView lvSites;
        private ColumnHeader columnHeader1;
        private ComboBox cbAllDatabases;
        private TextBox tbRecommendedClientVersion;
        private Label label2;
        /// <summary>
        /// Created with the components container, so Dispose releases it along with the form.
        /// </summary>
        private System.Windows.Forms.Timer WaitForConfigurationTimer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out four tabs (security, e-mail, data stores and compulsory databases) above a
        /// panel holding OK and Cancel. ControlBox is off, so the title bar has no close box, and
        /// the Shown and FormClosed events are wired here to the load and cleanup handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.btnSecurity = new Button();
            this.label1 = new Label();
            this.tbAdminEmail = new TextBox();
            this.cbSuperAdmin = new ComboBox();
            this.label3 = new Label();
            this.label4 = new Label();
            this.cbSuperAdminGroup = new ComboBox();
            this.tabControl1 = new TabControl();
            this.tabSecurityPage = new TabPage();
            this.tbRecommendedClientVersion = new TextBox();
            this.label2 = new Label();
            this.tabEmailPage = new TabPage();
            this.groupBox1 = new GroupBox();
            this.tbSendTestEmailTo = new TextBox();
            this.label20 = new Label();
            this.btnSendTestEmail = new Button();
            this.tbSMTPReplyToAddress = new TextBox();
            this.label10 = new Label();
            this.label11 = new Label();
            this.tbSMTPServer = new TextBox();
            this.tbSMTPPassword = new TextBox();
            this.label9 = new Label();
            this.label7 = new Label();
            this.tbSMTPPort = new TextBox();
            this.tbSMTPUserName = new TextBox();
            this.label8 = new Label();
            this.tabDataStorePage = new TabPage();
            this.btnDefault = new Button();
            this.btnDelete = new Button();
            this.btnEdit = new Button();
            this.btnAdd = new Button();
            this.lvDataStores = new ListView();
            this.colName = new ColumnHeader();
            this.tabCompulsoryDatabasesPage = new TabPage();
            this.cbAllDatabases = new ComboBox();
            this.btnSiteDelete = new Button();
            this.btnSiteEdit = new Button();
            this.btnSiteAdd = new Button();
            this.lvSites = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.WaitForConfigurationTimer = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabSecurityPage.SuspendLayout();
            this.tabEmailPage.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabDataStorePage.SuspendLayout();
            this.tabCompulsoryDatabasesPage.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(85, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(4, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnSecurity
            // 
            this.btnSecurity.Location = new Point(296, 95);
            this.btnSecurity.Name = "btnSecurity";
            this.btnSecurity.Size = new Size(75, 23);
            this.btnSecurity.TabIndex = 3;
            this.btnSecurity.Text = "Security";
            this.btnSecurity.UseVisualStyleBackColor = true;
            this.btnSecurity.Click += new EventHandler(this.btnSecurity_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(64, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Admin Email";
            // 
            // tbAdminEmail
            // 
            this.tbAdminEmail.Location = new Point(113, 15);
            this.tbAdminEmail.Name = "tbAdminEmail";
            this.tbAdminEmail.Size = new Size(258, 20);
            this.tbAdminEmail.TabIndex = 0;
            // 
            // cbSuperAdmin
            // 
            this.cbSuperAdmin.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSuperAdmin.FormattingEnabled = true;
            this.cbSuperAdmin.Location = new Point(113, 41);
            this.cbSuperAdmin.Name = "cbSuperAdmin";
            this.cbSuperAdmin.Size = new Size(258, 21);
            this.cbSuperAdmin.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(8, 44);
            this.label3.Name = "label3";
            this.label3.Size = new Size(67, 13);
            this.label3.TabIndex = 30;
            this.label3.Text = "Super Admin";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(8, 71);
            this.label4.Name = "label4";
            this.label4.Size = new Size(99, 13);
            this.label4.TabIndex = 30;
            this.label4.Text = "Super Admin Group";
            // 
            // cbSuperAdminGroup
            // 
            this.cbSuperAdminGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSuperAdminGroup.FormattingEnabled = true;
            this.cbSuperAdminGroup.Location = new Point(113, 68);
            this.cbSuperAdminGroup.Name = "cbSuperAdminGroup";
            this.cbSuperAdminGroup.Size = new Size(258, 21);
            this.cbSuperAdminGroup.TabIndex = 2;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabSecurityPage);
            this.tabControl1.Controls.Add(this.tabEmailPage);
            this.tabControl1.Controls.Add(this.tabDataStorePage);
            this.tabControl1.Controls.Add(this.tabCompulsoryDatabasesPage);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(417, 284);
            this.tabControl1.TabIndex = 0;
            // 
            // tabSecurityPage
            // 
            this.tabSecurityPage.Controls.Add(this.tbRecommendedClientVersion);
            this.tabSecurityPage.Controls.Add(this.tbAdminEmail);
            this.tabSecurityPage.Controls.Add(this.cbSuperAdminGroup);
            this.tabSecurityPage.Controls.Add(this.btnSecurity);
            this.tabSecurityPage.Controls.Add(this.label2);
            this.tabSecurityPage.Controls.Add(this.label4);
            this.tabSecurityPage.Controls.Add(this.label1);
            this.tabSecurityPage.Controls.Add(this.cbSuperAdmin);
            this.tabSecurityPage.Controls.Add(this.label3);
            this.tabSecurityPage.Location = new Point(4, 22);
            this.tabSecurityPage.Name = "tabSecurityPage";
            this.tabSecurityPage.Padding = new Padding(3);
            this.tabSecurityPage.Size = new Size(409, 258);
            this.tabSecurityPage.TabIndex = 0;
            this.tabSecurityPage.Text = "Security";
            this.tabSecurityPage.UseVisualStyleBackColor = true;
            // 
            // tbRecommendedClientVersion
            // 
            this.tbRecommendedClientVersion.Location = new Point(159, 151);
            this.tbRecommendedClientVersion.Name = "tbRecommendedClientVersion";
            this.tbRecommendedClientVersion.Size = new Size(83, 20);
            this.tbRecommendedClientVersion.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(8, 154);
            this.label2.Name = "label2";
            this.label2.Size = new Size(134, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Recommend Client Version";
            // 
            // tabEmailPage
            // 
            this.tabEmailPage.Controls.Add(this.groupBox1);
            this.tabEmailPage.Controls.Add(this.tbSMTPReplyToAddress);
            this.tabEmailPage.Controls.Add(this.label10);
            this.tabEmailPage.Controls.Add(this.label11);
            this.tabEmailPage.Controls.Add(this.tbSMTPServer);
            this.tabEmailPage.Controls.Add(this.tbSMTPPassword);
            this.tabEmailPage.Controls.Add(this.label9);
            this.tabEmailPage.Controls.Add(this.label7);
            this.tabEmailPage.Controls.Add(this.tbSMTPPort);
            this.tabEmailPage.Controls.Add(this.tbSMTPUserName);
            this.tabEmailPage.Controls.Add(this.label8);
            this.tabEmailPage.Location = new Point(4, 22);
            this.tabEmailPage.Name = "tabEmailPage";
            this.tabEmailPage.Padding = new Padding(3);
            this.tabEmailPage.Size = new Size(409, 258);
            this.tabEmailPage.TabIndex = 1;
            this.tabEmailPage.Text = "Email";
            this.tabEmailPage.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbSendTestEmailTo);
            this.groupBox1.Controls.Add(this.label20);
            this.groupBox1.Controls.Add(this.btnSendTestEmail);
            this.groupBox1.Location = new Point(10, 146);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(385, 77);
            this.groupBox1.TabIndex = 23;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Send Test Email";
            // 
            // tbSendTestEmailTo
            // 
            this.tbSendTestEmailTo.Location = new Point(85, 24);
            this.tbSendTestEmailTo.Name = "tbSendTestEmailTo";
            this.tbSendTestEmailTo.Size = new Size(291, 20);
            this.tbSendTestEmailTo.TabIndex = 0;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new Point(6, 27);
            this.label20.Name = "label20";
            this.label20.Size = new Size(48, 13);
            this.label20.TabIndex = 12;
            this.label20.Text = "Send To";
            // 
            // btnSendTestEmail
            // 
            this.btnSendTestEmail.Location = new Point(301, 48);
            this.btnSendTestEmail.Name = "btnSendTestEmail";
            this.btnSendTestEmail.Size = new Size(75, 23);
            this.btnSendTestEmail.TabIndex = 1;
            this.btnSendTestEmail.Text = "Send";
            this.btnSendTestEmail.UseVisualStyleBackColor = true;
            // 
            // tbSMTPReplyToAddress
            // 
            this.tbSMTPReplyToAddress.Location = new Point(98, 110);
            this.tbSMTPReplyToAddress.Name = "tbSMTPReplyToAddress";
            this.tbSMTPReplyToAddress.Size = new Size(232, 20);
            this.tbSMTPReplyToAddress.TabIndex = 3;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(7, 9);
            this.label10.Name = "label10";
            this.label10.Size = new Size(71, 13);
            this.label10.TabIndex = 18;
            this.label10.Text = "SMTP Server";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(7, 113);
            this.label11.Name = "label11";
            this.label11.Size = new Size(50, 13);
            this.label11.TabIndex = 19;
            this.label11.Text = "Reply To";
            // 
            // tbSMTPServer
            // 
            this.tbSMTPServer.Location = new Point(98, 6);
            this.tbSMTPServer.Name = "tbSMTPServer";
            this.tbSMTPServer.Size = new Size(232, 20);
            this.tbSMTPServer.TabIndex = 0;
            // 
            // tbSMTPPassword
            // 
            this.tbSMTPPassword.Location = new Point(98, 84);
            this.tbSMTPPassword.Name = "tbSMTPPassword";
            this.tbSMTPPassword.PasswordChar = '*';
            this.tbSMTPPassword.Size = new Size(232, 20);
            this.tbSMTPPassword.TabIndex = 2;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(7, 35);
            this.label9.Name = "label9";
            this.label9.Size = new Size(26, 13);
            this.label9.TabIndex = 20;
            this.label9.Text = "Port";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(7, 87);
            this.label7.Name = "label7";
            this.label7.Size = new Size(53, 13);
            this.label7.TabIndex = 21;
            this.label7.Text = "Password";
            // 
            // tbSMTPPort
            // 
            this.tbSMTPPort.Location = new Point(98, 32);
            this.tbSMTPPort.Name = "tbSMTPPort";
            this.tbSMTPPort.Size = new Size(52, 20);
            this.tbSMTPPort.TabIndex = 14;
            // 
            // tbSMTPUserName
            // 
            this.tbSMTPUserName.Location = new Point(98, 58);
            this.tbSMTPUserName.Name = "tbSMTPUserName";
            this.tbSMTPUserName.Size = new Size(232, 20);
            this.tbSMTPUserName.TabIndex = 1;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(7, 61);
            this.label8.Name = "label8";
            this.label8.Size = new Size(60, 13);
            this.label8.TabIndex = 22;
            this.label8.Text = "User Name";
            // 
            // tabDataStorePage
            // 
            this.tabDataStorePage.Controls.Add(this.btnDefault);
            this.tabDataStorePage.Controls.Add(this.btnDelete);
            this.tabDataStorePage.Controls.Add(this.btnEdit);
            this.tabDataStorePage.Controls.Add(this.btnAdd);
            this.tabDataStorePage.Controls.Add(this.lvDataStores);
            this.tabDataStorePage.Location = new Point(4, 22);
            this.tabDataStorePage.Name = "tabDataStorePage";
            this.tabDataStorePage.Padding = new Padding(3);
            this.tabDataStorePage.Size = new Size(409, 258);
            this.tabDataStorePage.TabIndex = 2;
            this.tabDataStorePage.Text = "Data Stores";
            this.tabDataStorePage.UseVisualStyleBackColor = true;
            // 
            // btnDefault
            // 
            this.btnDefault.Location = new Point(325, 93);
            this.btnDefault.Name = "btnDefault";
            this.btnDefault.Size = new Size(75, 23);
            this.btnDefault.TabIndex = 4;
            this.btnDefault.Text = "Default";
            this.btnDefault.UseVisualStyleBackColor = true;
            this.btnDefault.Click += new EventHandler(this.btnDefault_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new Point(325, 64);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(75, 23);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Location = new Point(325, 35);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new Size(75, 23);
            this.btnEdit.TabIndex = 2;
            this.btnEdit.Text = "Edit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new Point(325, 6);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(75, 23);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // lvDataStores
            // 
            this.lvDataStores.Columns.AddRange(new ColumnHeader[] { this.colName });
            this.lvDataStores.Location = new Point(6, 6);
            this.lvDataStores.Name = "lvDataStores";
            this.lvDataStores.Size = new Size(313, 246);
            this.lvDataStores.TabIndex = 0;
            this.lvDataStores.UseCompatibleStateImageBehavior = false;
            this.lvDataStores.View = View.Details;
            this.lvDataStores.SelectedIndexChanged += new EventHandler(this.lvDataStores_SelectedIndexChanged);
            this.lvDataStores.DoubleClick += new EventHandler(this.lvDataStores_DoubleClick);
            // 
            // colName
            // 
            this.colName.Text = "Data Store Name";
            this.colName.Width = 305;
            // 
            // tabCompulsoryDatabasesPage
            // 
            this.tabCompulsoryDatabasesPage.Controls.Add(this.cbAllDatabases);
            this.tabCompulsoryDatabasesPage.Controls.Add(this.btnSiteDelete);
            this.tabCompulsoryDatabasesPage.Controls.Add(this.btnSiteEdit);
            this.tabCompulsoryDatabasesPage.Controls.Add(this.btnSiteAdd);
            this.tabCompulsoryDatabasesPage.Controls.Add(this.lvSites);
            this.tabCompulsoryDatabasesPage.Location = new Point(4, 22);
            this.tabCompulsoryDatabasesPage.Name = "tabCompulsoryDatabasesPage";
            this.tabCompulsoryDatabasesPage.Padding = new Padding(3);
            this.tabCompulsoryDatabasesPage.Size = new Size(409, 258);
            this.tabCompulsoryDatabasesPage.TabIndex = 3;
            this.tabCompulsoryDatabasesPage.Text = "Compulsory Databases";
            this.tabCompulsoryDatabasesPage.UseVisualStyleBackColor = true;
            // 
            // cbAllDatabases
            // 
            this.cbAllDatabases.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbAllDatabases.FormattingEnabled = true;
            this.cbAllDatabases.Location = new Point(8, 223);
            this.cbAllDatabases.Name = "cbAllDatabases";
            this.cbAllDatabases.Size = new Size(309, 21);
            this.cbAllDatabases.TabIndex = 3;
            // 
            // btnSiteDelete
            // 
            this.btnSiteDelete.Location = new Point(323, 35);
            this.btnSiteDelete.Name = "btnSiteDelete";
            this.btnSiteDelete.Size = new Size(75, 23);
            this.btnSiteDelete.TabIndex = 2;
            this.btnSiteDelete.Text = "Delete";
            this.btnSiteDelete.UseVisualStyleBackColor = true;
            this.btnSiteDelete.Click += new EventHandler(this.btnSiteDelete_Click);
            // 
            // btnSiteEdit
            // 
            this.btnSiteEdit.Location = new Point(323, 6);
            this.btnSiteEdit.Name = "btnSiteEdit";
            this.btnSiteEdit.Size = new Size(75, 23);
            this.btnSiteEdit.TabIndex = 1;
            this.btnSiteEdit.Text = "Edit";
            this.btnSiteEdit.UseVisualStyleBackColor = true;
            this.btnSiteEdit.Click += new EventHandler(this.btnSiteEdit_Click);
            // 
            // btnSiteAdd
            // 
            this.btnSiteAdd.Location = new Point(323, 221);
            this.btnSiteAdd.Name = "btnSiteAdd";
            this.btnSiteAdd.Size = new Size(75, 23);
            this.btnSiteAdd.TabIndex = 4;
            this.btnSiteAdd.Text = "Add";
            this.btnSiteAdd.UseVisualStyleBackColor = true;
            this.btnSiteAdd.Click += new EventHandler(this.btnSiteAdd_Click);
            // 
            // lvSites
            // 
            this.lvSites.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
            this.lvSites.Location = new Point(6, 6);
            this.lvSites.Name = "lvSites";
            this.lvSites.Size = new Size(311, 211);
            this.lvSites.TabIndex = 0;
            this.lvSites.UseCompatibleStateImageBehavior = false;
            this.lvSites.View = View.Details;
            this.lvSites.SelectedIndexChanged += new EventHandler(this.lvSites_SelectedIndexChanged);
            this.lvSites.DoubleClick += new EventHandler(this.lvSites_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Database Name";
            this.columnHeader1.Width = 305;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Dock = DockStyle.Right;
            this.panel1.Location = new Point(252, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(165, 31);
            this.panel1.TabIndex = 32;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel1);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Location = new Point(0, 284);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(417, 31);
            this.panel2.TabIndex = 0;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.tabControl1);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(417, 284);
            this.panel3.TabIndex = 34;
            // 
            // WaitForConfigurationTimer
            // 
            this.WaitForConfigurationTimer.Tick += new EventHandler(this.WaitForConfigurationTimer_Tick);
            // 
            // ServerConfigurationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(417, 315);
            this.ControlBox = false;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Name = "ServerConfigurationForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Server Configuration";
            this.FormClosed += new FormClosedEventHandler(this.ServerConfigurationForm_FormClosed);
            this.Shown += new EventHandler(this.ServerConfigurationForm_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabSecurityPage.ResumeLayout(false);
            this.tabSecurityPage.PerformLayout();
            this.tabEmailPage.ResumeLayout(false);
            this.tabEmailPage.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabDataStorePage.ResumeLayout(false);
            this.tabCompulsoryDatabasesPage.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
