/*
 * Shows one Site in a modal dialog, fills the controls from it, and writes the edited values back
 * into that same object when OK is pressed. The form works against one of two back ends: a central
 * database admin client or an ObvoBex web-socket client. Each constructor sets only one of them,
 * and every remote call checks both and runs under a lock object supplied by the caller. UpdateUI
 * runs once at construction. It uses the site's permission list and the connection's own
 * permission checks to decide which fields are editable, which buttons appear and how tall the
 * form is. The camera, VOI list, MySQL storage and notification editors change the Site directly,
 * and the permissions editor receives the Site too. The remote data server configuration is
 * fetched, edited as XML and sent back at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using LPRCommon.CentralDatabase.Database;
using Newtonsoft.Json;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using LPRCommon.CentralDatabase.Types;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;
using LPRCommon.UI;
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;
using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.Permissions;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.DataServer.UI;

namespace LPRCommon.CentralDatabase.SiteManagement
{
    public partial class SiteDetailsForm : Form
    {
        /// <summary>
        /// The site being edited. Every handler reads and writes this object directly, so changes
        /// made through sub-dialogs stay on it even if the form is then cancelled.
        /// </summary>
        protected Site SiteDetails = null;

        /// <summary>
        /// Only one of the two connections is set, depending on which constructor was used. Where
        /// code checks both, the Vault call runs last, so its result would win if both were set.
        /// </summary>
        protected ObvoBexWebSocketConnectionClass VaultConnection = null;
        protected CentralDatabaseAdminClientClass CDBConnection = null;
        /// <summary>
        /// Lock supplied by the caller and taken around the remote calls made in this form. It must
        /// not be null, since locking on null throws.
        /// </summary>
        protected object CDBConnectionLock = null;

        /// <summary>
        /// List row for a camera: the ID fills the first column, name and address follow as
        /// sub-items, and the Camera itself stays reachable through CameraObject.
        /// </summary>
        protected class CameraListViewItem : ListViewItem
        {
            protected Camera CurrentCamera = null;
            public Camera CameraObject
            {
                get { return CurrentCamera; }
            }

            public CameraListViewItem(Camera camera)
            {
                CurrentCamera = camera;

                Text = camera.ID.ToString();
                SubItems.Add(new ListViewItem.ListViewSubItem(this, camera.Name));
                SubItems.Add(new ListViewItem.ListViewSubItem(this, camera.Address));
            }
        }


 
        /// <summary>
        /// Central-database variant. InitializeComponent must run before UpdateUI, because UpdateUI
        /// writes into the designer-created controls.
        /// </summary>
        public SiteDetailsForm(Site site, CentralDatabaseAdminClientClass connection, object lockobject)
        {
            CDBConnection = connection;
            CDBConnectionLock = lockobject;

           
            SiteDetails = site;
 
            InitializeComponent();

            UpdateUI();
        }

        /// <summary>
        /// ObvoBex variant, with the same order of steps and only VaultConnection set.
        /// </summary>
        public SiteDetailsForm(Site site, ObvoBex.WebClient.Connection.ObvoBexWebSocketConnectionClass connection, object lockobject)
        {
            VaultConnection = connection;
            CDBConnectionLock = lockobject;

            SiteDetails = site;

            InitializeComponent();

            UpdateUI();
        }

        
        /// <summary>
        /// Called from the constructors. A second call would add the data store items again, since
        /// cbDataStore is never cleared.
        /// </summary>
        protected void UpdateUI()
        {
            tbSiteName.Text = SiteDetails.Name;
            tbDescription.Text = SiteDetails.Description;

            cbDatabaseType.Text = SiteDetails.StorageDatabaseServerType;
            tbSiteToken.Text = SiteDetails.Token;
            tbOwner.Text = SiteDetails.OwnerName;
            tbOwnerAdress.Text = SiteDetails.OwnerAddress;
            tbContactPersonName.Text = SiteDetails.ContactPerson;
            tbContactPersonEmail.Text = SiteDetails.ContactPersonEmail;
            tbContactPersonTelephone.Text = SiteDetails.ContactPersonTelephone;
            tbContactPersonCell.Text = SiteDetails.ContactPersonCellphone;
            tbNotes.Text = SiteDetails.Notes;
            tbSeldelorAPI.Text = SiteDetails.SeldelorAPI;

            // A null permission list skips the per-field rules below, so every text field stays
            // enabled as the designer left it.
            var requestingUserPermission = SiteDetails.RequestingUserPermissions;
            if(requestingUserPermission != null)
            {
                // Site Edit permission unlocks the text fields and the token and configure
                // buttons. So does the account-wide CreateSite permission from whichever
                // connection is set.
                bool enable = requestingUserPermission.Exists(p => p == PermissionsObject.GetEnumAbbreviation(Types.Site.PermissionsEnum.Edit));
                if (CDBConnection != null)
                    enable |= CDBConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateSite));
                if(VaultConnection != null)
                    enable |= VaultConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateSite));

                btnEditCameras.Enabled = enable;
                btnEditCameras.Visible = enable;

                tbSiteName.Enabled = enable;
                tbDescription.Enabled = enable;
                cbDatabaseType.Enabled = enable;
                tbSiteToken.Enabled = enable;
                tbOwner.Enabled = enable;
                tbOwnerAdress.Enabled = enable;
                tbContactPersonName.Enabled = enable;
                tbContactPersonEmail.Enabled = enable;
                tbContactPersonTelephone.Enabled = enable;
                tbContactPersonCell.Enabled = enable;
                tbNotes.Enabled = enable;
                tbSeldelorAPI.Enabled = enable;
                btnGenerateToken.Visible = enable;
                btnDBConfigure.Visible = enable;

                // This overwrites the camera button state set above, so the camera editor depends
                // only on EditCameras, not on Edit or CreateSite.
                enable = requestingUserPermission.Exists(p => p == PermissionsObject.GetEnumAbbreviation(Types.Site.PermissionsEnum.EditCameras));
                btnEditCameras.Enabled = enable;
                btnEditCameras.Visible = enable;

                enable = requestingUserPermission.Exists(p => p == PermissionsObject.GetEnumAbbreviation(Types.Site.PermissionsEnum.EditPermissions));
                btnSecurity.Enabled = enable;
                btnSecurity.Visible = enable;

                enable = requestingUserPermission.Exists(p => p == PermissionsObject.GetEnumAbbreviation(Types.Site.PermissionsEnum.EditVOIDatabase));
                btnVOIDatabases.Enabled = enable;
                btnVOIDatabases.Visible = enable;

                enable = requestingUserPermission.Exists(p => p == PermissionsObject.GetEnumAbbreviation(Types.Site.PermissionsEnum.EditDataServerConfig));
                btnDataServerConfiguration.Enabled = enable;
                btnDataServerConfiguration.Visible = enable;
            }
            else
            {
                // Without a permission list, the camera, security and VOI buttons are shown. The
                // data server and notifications buttons keep their designer state, which is
                // visible.
                btnEditCameras.Enabled = true;
                btnEditCameras.Visible = true;
                btnSecurity.Enabled = true;
                btnSecurity.Visible = true;
                btnVOIDatabases.Enabled = true;
                btnVOIDatabases.Visible = true;
            }

            // Fetched from whichever connection exists; the Vault result is converted to the local
            // DataStoreList type.
            DataStoreList dsl = null;
            lock (CDBConnectionLock)
            {
                if (CDBConnection != null)
                    dsl = CDBConnection.GetDataStoreList();
                if (VaultConnection != null)
                    dsl = ClassConversionTool.Convert<DataStoreList>(VaultConnection.GetDataStoreList());
            }
            // A plain string comes first, so OK can tell "no data store" apart: it is not a
            // configuration, so the cast in btnOK_Click yields null and clears the site's store.
            cbDataStore.Items.Add("<None>");
            if (dsl != null)
            {
                foreach (VehicleDetectionDataStoreConfiguration dssc in dsl.Configs)
                {
                    cbDataStore.Items.Add(dssc);

                    // A site of type DataStore whose GUID equals the empty-Guid text adopts the
                    // first store flagged Default. Because this runs before the match below, that
                    // default is also selected in the same pass. The type check ignores case, so
                    // "DataStore" and "datastore" both qualify.
                    if (SiteDetails.StorageDatabaseServerType.ToLower() == "datastore")
                    {
                        if ((SiteDetails.DataStoreGUID == Guid.Empty.ToString()) && dssc.Default)
                            SiteDetails.DataStoreGUID = dssc.GUID;
                    }
                    // A GUID that matches no configuration leaves the combo with no selection, so
                    // OK keeps the site's stored GUID unchanged.
                    if (dssc.GUID == SiteDetails.DataStoreGUID)
                        cbDataStore.SelectedItem = dssc;
                }
            }

            lock (CDBConnectionLock)
            { 
                bool ok = false;

                // ChangeDataStore decides how much of the storage section is shown; if both
                // connections were set, the Vault answer would replace the central one.
                if (CDBConnection != null)
                    ok = CDBConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.ChangeDataStore));
                if (VaultConnection != null)
                    ok = VaultConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.ChangeDataStore));

                if (ok == true)
                {
                    // The ID is zero-padded to seven digits, so 42 shows as "Database ID:
                    // 0000042". The form grows by 60 pixels to make room for the storage rows.
                    lblDatabaseID.Text = "Database ID: " + SiteDetails.DatabaseID.ToString("0000000");
                    lblDatabaseID.Visible = true;

                    label2.Visible = true;
                    label13.Visible = true;
                    cbDatabaseType.Visible = true;
                    cbDataStore.Visible = true;
                    btnDBConfigure.Visible = true;
                    Size s = this.Size;
                    s.Height += 60;
                    this.Size = s;
                }
                else
                {
                    // A site with DatabaseID 0 still gets the data store selector, with the height
                    // fixed at 461. Any other site hides the whole storage section and shrinks to
                    // MinimumSize (488 by 434).
                    if(SiteDetails.DatabaseID == 0)
                    {
                        label13.Visible = true;
                        cbDataStore.Visible = true;
                        Size s = this.Size;
                        s.Height = 461;
                        this.Size = s;
                    }
                    else
                    {
                        lblDatabaseID.Visible = false;
                        label2.Visible = false;
                        label13.Visible = false;
                        cbDatabaseType.Visible = false;
                        cbDataStore.Visible = false;
                        btnDBConfigure.Visible = false;
                        this.Size = MinimumSize;
                    }
                }
            }

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Copies every control into SiteDetails before closing with OK. The database type taken
        /// from cbDatabaseType can then be overwritten by the data store choice below.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            SiteDetails.Name = tbSiteName.Text;
            SiteDetails.Description = tbDescription.Text;
            SiteDetails.StorageDatabaseServerType = cbDatabaseType.Text;
            SiteDetails.Token = tbSiteToken.Text;
            SiteDetails.OwnerName = tbOwner.Text;
            SiteDetails.OwnerAddress = tbOwnerAdress.Text;
            SiteDetails.ContactPerson = tbContactPersonName.Text;
            SiteDetails.ContactPersonEmail = tbContactPersonEmail.Text;
            SiteDetails.ContactPersonTelephone = tbContactPersonTelephone.Text;
            SiteDetails.ContactPersonCellphone = tbContactPersonCell.Text;
            SiteDetails.Notes = tbNotes.Text;
            SiteDetails.SeldelorAPI = tbSeldelorAPI.Text;
            // A chosen configuration forces the type to "DataStore", and the "<None>" string sets
            // both GUID and type to empty. With no selection at all, the GUID stays as it was and
            // the type comes from the combo above.
            if(cbDataStore.SelectedItem != null)
            {
                VehicleDetectionDataStoreConfiguration dssc = cbDataStore.SelectedItem as VehicleDetectionDataStoreConfiguration;
                if(dssc != null)
                {
                    SiteDetails.DataStoreGUID = dssc.GUID;
                    SiteDetails.StorageDatabaseServerType = "DataStore";
                }
                else 
                {
                    SiteDetails.DataStoreGUID = "";
                    SiteDetails.StorageDatabaseServerType = "";
                }
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// A new random GUID in its standard hyphenated text form becomes the token; it reaches the
        /// site only when OK is pressed.
        /// </summary>
        private void btnGenerateToken_Click(object sender, EventArgs e)
        {
            tbSiteToken.Text = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Only a "mysql" type (any case) opens an editor; other types do nothing. The connection
        /// settings are kept as JSON in StorageDatabaseServerConnection.
        /// </summary>
        private void btnDBConfigure_Click(object sender, EventArgs e)
        {
            if (cbDatabaseType.Text.ToLower() == "mysql")
            {
                MySQLVehicleDetectionDataStoreConfiguration mysqlConfig = null;

                try
                {
                    mysqlConfig = JsonConvert.DeserializeObject<MySQLVehicleDetectionDataStoreConfiguration>(SiteDetails.StorageDatabaseServerConnection);
                }
                catch(Exception ex)
                {
                    // Unparsable JSON is logged and replaced below by a fresh configuration, so
                    // the editor still opens.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error parsing MySQL connection parameters: " + ex.Message, ex);
                    mysqlConfig = null;
                }

                // This also covers text that parses to null, so the editor always gets an object.
                if (mysqlConfig == null)
                    mysqlConfig = new MySQLVehicleDetectionDataStoreConfiguration();

                MySQLDetectionDBConfigure mysqlEdit = new MySQLDetectionDBConfigure(mysqlConfig);
                if(mysqlEdit.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The instance handed to the editor is serialized back, so only changes made
                    // to that object are kept. The site is updated right away, not on OK of this
                    // form.
                    SiteDetails.StorageDatabaseServerConnection = JsonConvert.SerializeObject(mysqlConfig).ToString();
                }
            }
        }

        /// <summary>
        /// The camera editor gets the Site itself, so its edits apply directly to SiteDetails.
        /// </summary>
        private void btnEditCameras_Click(object sender, EventArgs e)
        {
            CameraListForm cameraListForm = new CameraListForm(SiteDetails);
            cameraListForm.ShowDialog();
        }

        /// <summary>
        /// Lets the user pick which VOI databases this site checks against and stores their GUIDs
        /// in VOIDatabaseGuids.
        /// </summary>
        private void btnVOIDatabases_Click(object sender, EventArgs e)
        {
            VOIDatabaseList allVOILists = null;
            // Both clients get an "include" filter with this site's GUID. The Vault result is
            // null-checked and converted to the local list type.
            lock (CDBConnectionLock)
            {
                if (CDBConnection != null)
                {
                    VOIDatabaseFilter filter = new VOIDatabaseFilter();
                    filter.ValidSiteGUIDs.Add(SiteDetails.GUID);
                    filter.FilterCommand = "include";
                    allVOILists = CDBConnection.GetVOIDatabaseList(filter);
                }
                if (VaultConnection != null)
                {
                    WSVOIDatabaseFilter filter = new WSVOIDatabaseFilter();
                    filter.FilterCommand = "include";
                    filter.ValidSiteGUIDs.Add(SiteDetails.GUID);
                    WSVOIDatabaseList wslists = VaultConnection.GetVOIDatabaseList(filter);
                    if (wslists != null)
                        allVOILists = ClassConversionTool.Convert<VOIDatabaseList>(wslists);
                }
            }

            // Null from either path stops here and leaves the site's VOI list untouched.
            if (allVOILists == null)
            {
                MessageBox.Show("Unable to retrieve all the VOI Lists");
                return;
            }


            MultipleSelectForm selectForm = new MultipleSelectForm();
            selectForm.Description = "Select the databases against which this site will check all reads.";
            selectForm.Title = "VOI Database Selection";
            selectForm.MinSelectionCount = 0;
            List<KeyValuePair<string, string>> options = new List<KeyValuePair<string, string>>();
            // Options use the GUID as key and the name for display, sorted by value.
            foreach (VOIDatabase vl in allVOILists.DatabaseList)
            {
                options.Add(new KeyValuePair<string, string>(vl.GUID, vl.Name));
            }
            selectForm.SetAvailableOptions(options, MultipleSelectForm.SortOrder.value);

            // select the VOI lists that are current included.
            string selected = "";
            // The current GUIDs are joined with commas, so "g1" and "g2" become "g1,g2", matching
            // the comma split used on the way back.
            foreach (string vl_guid in SiteDetails.VOIDatabaseGuids)
            {
                if (selected != "")
                    selected += ",";
                selected += vl_guid;
            }
            selectForm.SetSelectedOptions(selected);


            if (selectForm.ShowDialog() == DialogResult.OK)
            {
                // The list is rebuilt from scratch. RemoveEmptyEntries means an empty selection
                // leaves it empty instead of holding one blank GUID.
                SiteDetails.VOIDatabaseGuids.Clear();
                foreach (string vl_guid in selectForm.SelectedOptions.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    SiteDetails.VOIDatabaseGuids.Add(vl_guid);
                }
            }

        }

        /// <summary>
        /// No lock is taken here; the shared lock is handed to the permissions editor along with
        /// the site and the Site permission enum type. If neither connection is set, nothing opens.
        /// </summary>
        private void btnSecurity_Click(object sender, EventArgs e)
        {
            ObjectPermissionsEditorForm ope = null;

            if (CDBConnection != null)
                ope = new ObjectPermissionsEditorForm(CDBConnection, CDBConnectionLock, SiteDetails, typeof(Site.PermissionsEnum));
            if (VaultConnection != null)
                ope = new ObjectPermissionsEditorForm(VaultConnection, CDBConnectionLock, SiteDetails, typeof(Site.PermissionsEnum));

            if(ope != null)
            {
                ope.ShowDialog();
            }
        }

        /// <summary>
        /// Fetches this site's remote data server configuration, edits it and saves it back
        /// immediately, whether or not this form later ends with OK or Cancel.
        /// </summary>
        private void btnDataServerConfiguration_Click(object sender, EventArgs e)
        {
            // The central client receives this object as the request, so SiteGUID must be set
            // before the call; the Vault client takes the GUID directly.
            DataServerConfiguration dsc = new DataServerConfiguration();
            dsc.SiteGUID = SiteDetails.GUID;
            bool superAdmin = false;

            lock (CDBConnectionLock)
            {
                // Locking the same object again succeeds at once for the thread that already holds
                // it, so this nests without blocking.
                lock (CDBConnectionLock)
                {
                    if (CDBConnection != null)
                    {
                        dsc = CDBConnection.GetDataServerConfiguration(dsc);
                        superAdmin = CDBConnection.IsSuperAdmin;
                    }
                    if (VaultConnection != null)
                    {
                        dsc = ClassConversionTool.Convert<DataServerConfiguration>(VaultConnection.GetDataServerConfiguration(SiteDetails.GUID));
                        superAdmin = VaultConnection.IsSuperAdmin;
                    }
                }
            }


            if (dsc != null)
            {
                // Any Status other than "OK" shows the server's text and stops.
                if (dsc.Status == "OK")
                {
                    try
                    {
                        string xml = dsc.ConfigXML;
                        // If the second character is '<', the first character is dropped so
                        // parsing starts at the tag. Text shorter than two characters throws and
                        // ends in the catch below.
                        if (xml[1] == 0x3c)
                            xml = xml.Substring(1);


                        // DTD processing is prohibited and no resolver is set, so no DTD or
                        // external resource is read while parsing.
                        XmlReader xreader = new XmlTextReader(new StringReader(xml)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                        XmlSerializer deserializer = new XmlSerializer(typeof(LPRCommon.Config.DataServerConfig));

                        LPRCommon.Config.DataServerConfig sdsc = (LPRCommon.Config.DataServerConfig)deserializer.Deserialize(xreader);
                        xreader.Close();

                        // The editor is flagged as remote, and SuperUser carries the IsSuperAdmin
                        // value read under the lock above.
                        DataServerConfigureForm configForm = new DataServerConfigureForm(sdsc);
                        configForm.RemoteConfig = true;
                        configForm.SuperUser = superAdmin;
                        if (configForm.ShowDialog() == DialogResult.OK)
                        {
                            // The edited object is serialized back as indented XML into ConfigXML
                            // before it is sent.
                            using (StringWriter sw = new StringWriter())
                            {
                                using (XmlTextWriter xw = new XmlTextWriter(sw))
                                {
                                    xw.Formatting = System.Xml.Formatting.Indented;
                                    XmlSerializer serializer = new XmlSerializer(sdsc.GetType());
                                    serializer.Serialize(xw, sdsc);
                                    xw.Close();
                                }
                                dsc.ConfigXML = sw.ToString();
                            };

                            lock (CDBConnectionLock)
                            {
                                lock (CDBConnectionLock)
                                {
                                    if (CDBConnection != null)
                                    {
                                        // The returned object replaces dsc; a null reply or a
                                        // Status other than "OK" is shown as a warning.
                                        dsc = CDBConnection.UpdateDataServerConfiguration(dsc);
                                        if (dsc != null)
                                        {
                                            if (dsc.Status != "OK")
                                                MessageBox.Show("Unable to update DataServer Configuration:\n" + dsc.Status, "Error Update DataServer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        }
                                        else
                                            MessageBox.Show("Unable to update DataServer Configuration.", "Error Update DataServer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                    if (VaultConnection != null)
                                    {
                                        // The Vault client takes its own wire type, so dsc is
                                        // converted first, and failure is judged by IsOK on the
                                        // reply.
                                        WSDataServerConfiguration wssdsc = ClassConversionTool.Convert<WSDataServerConfiguration>(dsc);
                                        if (!VaultConnection.UpdateDataServerConfiguration(wssdsc).IsOK())
                                            MessageBox.Show("Unable to update DataServer Configuration.", "Error Update DataServer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Exceptions from parsing, serializing or sending are only logged; the
                        // user sees no message.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating config:" + ex.ToString(), ex);
                    }
                }
                else
                {
                    MessageBox.Show("Unable to get DataServer Configuration:\n" + dsc.Status, "Error Getting DataServer Configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            else
            {
                MessageBox.Show("Unable to get DataServer Configuration", "Error Getting DataServer Configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btnNotifications_Click(object sender, EventArgs e)
        {
            // The monitoring setup is created on demand and attached to the site before the editor
            // opens. The editor therefore always gets an object, and a newly created one stays on
            // the site even if the editor is dismissed.
            if(SiteDetails.MonitoringSetup == null)
            {
                SiteDetails.MonitoringSetup = new WSSiteStatusMonitoring();
            }
            SiteMonitoringSetupForm statusMonitoringForm = new SiteMonitoringSetupForm(SiteDetails.MonitoringSetup);
            statusMonitoringForm.ShowDialog();


        }
    }
}
