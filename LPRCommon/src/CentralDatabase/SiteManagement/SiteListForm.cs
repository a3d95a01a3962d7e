/*
 * Shows the sites held by one of two back ends in a sortable list, and turns button clicks into
 * add, edit, delete and update calls against that back end. Each constructor stores exactly one
 * connection and leaves the other null. Every later method therefore tests both fields and talks
 * to whichever is set, converting sites to and from the WS types when the web-socket connection is
 * used. Calls on the connection, including those from the background load, are made inside
 * CDBConnectionLock. After most saves, PopulateSiteList reloads the whole list from the server,
 * and lvSites_SelectedIndexChanged then recomputes which buttons the user may press.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.CDBClient;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;
using LPRCommon.UI;

namespace LPRCommon.CentralDatabase.SiteManagement
{
    public class SiteListForm : Form
    {
        /// <summary>
        /// Holds the sort column and direction for lvSites; lvSites_ColumnClick changes both and
        /// then re-sorts.
        /// </summary>
        private ListViewItemComparer SiteListComparer;
        protected CentralDatabaseAdminClientClass CDBConnection;
        protected ObvoBexWebSocketConnectionClass VaultConnection;
        /// <summary>
        /// Supplied by the caller and handed on to the dialogs this form opens, so that connection
        /// calls made here and on the load thread are serialized.
        /// </summary>
        protected object CDBConnectionLock;
        /// <summary>
        /// Holds the last list fetched by PopulateSiteList; it is written on the load thread and
        /// read in the delegate that thread posts to the UI thread.
        /// </summary>
        protected SiteList Sites;
        /// <summary>
        /// Records whether the user holds the CreateSite right; this becomes the Delete button's
        /// state when the selected site carries no permission list.
        /// </summary>
        protected bool btnDeleteDefaultState;

        private IContainer components;
        private ListView lvSites;
        private ColumnHeader colSiteName;
        private ColumnHeader colDescription;
        private Panel panel2;
        private Panel panel4;
        private Button btnDelete;
        private Button btnEdit;
        private Button btnAdd;
        private Panel panel3;
        private Button btnClose;
        private Button btnEditCameras;
        private Button btnVOIDatabases;
        private Panel panel1;
        private Button btnSecurity;

        /// <summary>
        /// Used with a direct central-database connection, so VaultConnection stays null. The list
        /// load starts before the form is shown, which is why PopulateSiteList has to wait for the
        /// window handle.
        /// </summary>
        public SiteListForm(CentralDatabaseAdminClientClass connection, object lockobject)
        {
            CDBConnection = connection;
            CDBConnectionLock = lockobject;

            InitializeComponent();

            SiteListComparer = new ListViewItemComparer();
            lvSites.ListViewItemSorter = SiteListComparer;
            lvSites.Sorting = SortOrder.Ascending;

            lvSites.Sort();

            bool setting;
            lock (CDBConnectionLock)
            {
                setting = CDBConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateSite));
            }
            btnAdd.Enabled = setting;
            btnDeleteDefaultState = setting;

            PopulateSiteList();
        }

        /// <summary>
        /// Follows the same steps as the other constructor for the web-socket connection;
        /// CDBConnection stays null, so every handler takes its Vault branch.
        /// </summary>
        public SiteListForm(ObvoBexWebSocketConnectionClass connection, object lockobject)
        {
            VaultConnection = connection;
            CDBConnectionLock = lockobject;

            InitializeComponent();

            SiteListComparer = new ListViewItemComparer();
            lvSites.ListViewItemSorter = SiteListComparer;
            lvSites.Sorting = SortOrder.Ascending;

            lvSites.Sort();

            bool setting;
            lock (CDBConnectionLock)
            {
                setting = VaultConnection.CheckUserPermission(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateSite));
            }
            btnAdd.Enabled = setting;
            btnDeleteDefaultState = setting;

            PopulateSiteList();
        }


        /// <summary>
        /// Fetches the site list on a separate thread so the form stays responsive, then posts the
        /// list rebuild to the UI thread with BeginInvoke. It is called from both constructors and
        /// after saves, so it must cope with a form whose handle does not exist yet.
        /// </summary>
        private void PopulateSiteList()
        {
            LPRCommon.Utility.SystemTools.TrackedThread t = new LPRCommon.Utility.SystemTools.TrackedThread
                                                                (new ThreadStart(() =>
            {
                lock (CDBConnectionLock)
                {
                    if (CDBConnection != null)
                    {
                        Sites = CDBConnection.GetSiteList(null);
                    }

                    if (VaultConnection != null)
                    {
                        // A null reply leaves Sites at its previous value, so a reload shows the
                        // list from the last successful fetch; on the first load Sites is still
                        // null and the form closes.
                        WSSiteListResult backresults = VaultConnection.GetSiteList((WSSiteFilter)null);
                        if (backresults != null)
                        {
                            Sites = CDBServer.WSocketServer.ClassConversionTool.Convert<SiteList>(backresults);
                        }
                    }
                }

                // BeginInvoke throws when the handle has not been created, which happens when this
                // thread finishes before the form is first shown.
                if (IsHandleCreated == false)
                {
                    // ok, we haven't been displayed yet, so wait a second and then try again
                    System.Threading.Thread.Sleep(1000);

                    if (IsHandleCreated == false)
                    {
                        // the unthinkable, the person just gave up and closed the form, now what?
                        return;
                    }
                }

                this.BeginInvoke( (MethodInvoker) delegate()
                {
                    if (Sites != null)
                    {
                        // Rebuilding the items resets scrolling, so the index of the top visible
                        // row is kept and reapplied. For example, if row 12 was at the top and the
                        // reloaded list has 30 rows, row 12 is scrolled back to the top; with only
                        // 10 rows the restore is skipped.
                        int topindex = lvSites.Items.IndexOf(lvSites.TopItem);

                        lvSites.Items.Clear();
                        foreach (Site site in Sites.Sites)
                        {
                            SiteListViewItem newitem = new SiteListViewItem(site);
                            lvSites.Items.Add(newitem);
                        }

                        // restore where we where before
                        if ((topindex >= 0) && (topindex < lvSites.Items.Count))
                        {
                            lvSites.TopItem = lvSites.Items[topindex];
                        }

                        // Clearing the items drops the selection, so button states are recomputed
                        // as if the selection had changed, which leaves the per-site buttons
                        // disabled.
                        lvSites_SelectedIndexChanged(null, null);
                    }
                    else
                    {
                        // With no list the form has nothing to manage, so it reports the failure
                        // and closes.
                        MessageBox.Show("Unable to get list of sites.");
                        Close();
                    }
                });
            }));
            t.Name = "Query site list";
            t.Start();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Builds an empty site whose RequestingUserPermissions carries the CreateSite abbreviation
        /// and lets the details dialog fill it in. The site is saved through UpdateAddSite only
        /// when the dialog returns OK; a cancelled dialog discards it without a reload.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            Site newsite = new Site();
            newsite.RequestingUserPermissions.Add(PermissionsObject.GetEnumAbbreviation(ServerConfiguration.PermissionsEnum.CreateSite));

            SiteDetailsForm siteTarget;
            if (CDBConnection != null)
            {
                siteTarget = new SiteDetailsForm(newsite, CDBConnection, CDBConnectionLock);
            }
            else
            {
                siteTarget = new SiteDetailsForm(newsite, VaultConnection, CDBConnectionLock);
            }
            if (siteTarget.ShowDialog() == DialogResult.OK)
            {
                lock (CDBConnectionLock)
                {
                    if (CDBConnection != null)
                    {
                        CDBConnection.UpdateAddSite(newsite);
                    }
                    if (VaultConnection != null)
                    {
                        WSSite newSite = CDBServer.WSocketServer.ClassConversionTool.Convert<WSSite>(newsite);
                        VaultConnection.UpdateAddSite(newSite, null);
                    }
                }
                PopulateSiteList();
            }
        }

        /// <summary>
        /// Hands the selected item's own Site object to the details dialog and, on OK, saves that
        /// same object. The list is reloaded even on Cancel, which replaces every item with fresh
        /// objects from the server.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (lvSites.SelectedIndices.Count == 1)
            {
                SiteListViewItem currentitem = (SiteListViewItem)lvSites.SelectedItems[0];
                SiteDetailsForm siteTarget;
                if (CDBConnection != null)
                {
                    siteTarget = new SiteDetailsForm(currentitem.SiteObject, CDBConnection, CDBConnectionLock);
                }
                else
                {
                    siteTarget = new SiteDetailsForm(currentitem.SiteObject, VaultConnection, CDBConnectionLock);
                }
                if (siteTarget.ShowDialog() == DialogResult.OK)
                {
                    lock (CDBConnectionLock)
                    {
                        if (CDBConnection != null)
                        {
                            CDBConnection.UpdateAddSite(currentitem.SiteObject);
                        }
                        if (VaultConnection != null)
                        {
                            WSSite currentSite = CDBServer.WSocketServer.ClassConversionTool.Convert<WSSite>(currentitem.SiteObject);
                            VaultConnection.UpdateAddSite(currentSite, null);
                        }
                    }
                }
                PopulateSiteList();
            }
        }

        /// <summary>
        /// Nothing is sent and the list is not reloaded if the user answers No. MultiSelect is off,
        /// so the count check only rules out having nothing selected.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lvSites.SelectedIndices.Count == 1)
            {
                SiteListViewItem currentitem = (SiteListViewItem)lvSites.SelectedItems[0];
                if (MessageBox.Show("Are you sure you want to delete this Site?", "Delete Site", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    lock (CDBConnectionLock)
                    {
                        if (CDBConnection != null)
                        {
                            CDBConnection.DeleteSite(currentitem.SiteObject);
                        }
                        if (VaultConnection != null)
                        {
                            WSSite currentSite = CDBServer.WSocketServer.ClassConversionTool.Convert<WSSite>(currentitem.SiteObject);
                            VaultConnection.DeleteSite(currentSite, null);
                        }
                    }
                    PopulateSiteList();
                }
            }
        }

        /// <summary>
        /// Reads SelectedItems[0] without a check, relying on the button being enabled only while
        /// exactly one site is selected. The site is saved and the list reloaded whatever the
        /// camera dialog returns.
        /// </summary>
        private void btnEditCameras_Click(object sender, EventArgs e)
        {
            SiteListViewItem item = (SiteListViewItem)lvSites.SelectedItems[0];
            CameraListForm camerasform = new CameraListForm(item.SiteObject);
            camerasform.ShowDialog();
            lock (CDBConnectionLock)
            {
                if (CDBConnection != null)
                {
                    CDBConnection.UpdateAddSite(item.SiteObject);
                }
                if (VaultConnection != null)
                {
                    WSSite currentSite = CDBServer.WSocketServer.ClassConversionTool.Convert<WSSite>(item.SiteObject);
                    VaultConnection.UpdateAddSite(currentSite, null);
                }
            }
            PopulateSiteList();
        }

        /// <summary>
        /// Calls btnEdit_Click directly, so a double-click runs the edit path, with its
        /// single-selection check, regardless of the Edit button's enabled state.
        /// </summary>
        private void lvSites_DoubleClick(object sender, EventArgs e)
        {
            btnEdit_Click(null, null);
        }

        /// <summary>
        /// Starts with every per-site button disabled, so an empty selection leaves them all off.
        /// With one site selected, Delete first takes the CreateSite default. If the site carries a
        /// permission list, each button is then enabled only when the list holds the matching
        /// abbreviation, and Delete follows the Edit right instead. Example: a list holding only
        /// the Edit abbreviation enables Edit and Delete but leaves Cameras, Security and database
        /// selection off.
        /// </summary>
        private void lvSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnDelete.Enabled = false;
            btnEdit.Enabled = false;
            btnEditCameras.Enabled = false;
            btnVOIDatabases.Enabled = false;
            // Edit Cameras, Select Database and Security start hidden in InitializeComponent, so
            // their Enabled state shows only once they are made visible.
            btnSecurity.Enabled = false;

            if (lvSites.SelectedIndices.Count == 1)
            {
                btnDelete.Enabled = btnDeleteDefaultState;

                SiteListViewItem item = (SiteListViewItem)lvSites.SelectedItems[0];
                List<string> rights = item.SiteObject.RequestingUserPermissions;

                if (rights != null)
                {
                    bool testval = rights.Exists(p => p == PermissionsObject.GetEnumAbbreviation(LPRCommon.CentralDatabase.Types.Site.PermissionsEnum.EditCameras));
                    btnEditCameras.Enabled = testval;

                    testval = rights.Exists(p => p == PermissionsObject.GetEnumAbbreviation(LPRCommon.CentralDatabase.Types.Site.PermissionsEnum.Edit));
                    btnEdit.Enabled = testval;
                    btnDelete.Enabled = testval;

                    testval = rights.Exists(p => p == PermissionsObject.GetEnumAbbreviation(LPRCommon.CentralDatabase.Types.Site.PermissionsEnum.EditPermissions));
                    btnSecurity.Enabled = testval;

                    testval = rights.Exists(p => p == PermissionsObject.GetEnumAbbreviation(LPRCommon.CentralDatabase.Types.Site.PermissionsEnum.EditVOIDatabase));
                    btnVOIDatabases.Enabled = testval;
                }
            }
        }

        /// <summary>
        /// Clicking the column already used for sorting flips the direction, and clicking another
        /// column switches to that column in ascending order. For example, clicking Description
        /// once sorts it ascending, and a second click sorts it descending.
        /// </summary>
        private void lvSites_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (SiteListComparer.PrimaryComparisonField == e.Column)
            {
               // toggle the sorting direction
                SiteListComparer.PrimaryComparisonField = e.Column;
                if (SiteListComparer.Sorting == SortOrder.Ascending)
                {
                  SiteListComparer.Sorting = SortOrder.Descending;
                }
                else
                {
                  SiteListComparer.Sorting = SortOrder.Ascending;
                }
            }
            else
            {
                // comparer column changed
                SiteListComparer.PrimaryComparisonField = e.Column;
                SiteListComparer.Sorting = SortOrder.Ascending;
            }

            lvSites.Sort();
        }


        /// <summary>
        /// Fetches the watch-list databases offered for the selected site, filtered by its GUID. It
        /// then opens a multi-select dialog keyed by database GUID, with names as labels. If the
        /// fetch yields no list, the method returns without showing anything.
        /// </summary>
        private void btnVOIDatabases_Click(object sender, EventArgs e)
        {
            SiteListViewItem item = (SiteListViewItem)lvSites.SelectedItems[0];

            VOIDatabaseList databases = null;
            lock (CDBConnectionLock)
            {
                if (CDBConnection != null)
                {
                    VOIDatabaseFilter filter = new VOIDatabaseFilter();
                    filter.ValidSiteGUIDs.Add(item.SiteObject.GUID);
                    databases = CDBConnection.GetVOIDatabaseList(filter);
                }

                if (VaultConnection != null)
                {
                    WSVOIDatabaseFilter filter = new WSVOIDatabaseFilter();
                    filter.ValidSiteGUIDs.Add(item.SiteObject.GUID);
                    WSVOIDatabaseList backresults = VaultConnection.GetVOIDatabaseList(filter, null);
                    if (backresults != null)
                    {
                        databases = CDBServer.WSocketServer.ClassConversionTool.Convert<VOIDatabaseList>(backresults);
                    }
                }
            }
            if (databases == null)
            {
                return;
            }

            MultipleSelectForm msf = new MultipleSelectForm();
            msf.Description = "Select the databases against which this site will check all reads.";
            msf.Title = "VOI Database Selection";
            msf.MinSelectionCount = 0;

            // build up the items
            List<KeyValuePair<string, string>> availableitems = new List<KeyValuePair<string, string>>();
            foreach (VOIDatabase database in databases.DatabaseList)
            {
                availableitems.Add(new KeyValuePair<string, string>(database.GUID, database.Name));
            }
            msf.SetAvailableOptions(availableitems, MultipleSelectForm.SortOrder.none);

            // build the list of selected items
            string selecteditems = "";
            foreach (string id in item.SiteObject.VOIDatabaseGuids)
            {
                if (selecteditems != "")
                {
                    selecteditems += ",";
                }
                selecteditems += id;
            }
            msf.SetSelectedOptions(selecteditems);

            // and run it
            if (msf.ShowDialog() == DialogResult.OK)
            {
                // The site's list is replaced, not merged. RemoveEmptyEntries stops an empty
                // result from adding a blank GUID, so clearing every box, which a
                // MinSelectionCount of 0 allows, leaves the site with no databases.
                item.SiteObject.VOIDatabaseGuids.Clear();
                foreach (string id in msf.SelectedOptions.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries))
                {
                    item.SiteObject.VOIDatabaseGuids.Add(id);
                }

                lock (CDBConnectionLock)
                {
                    if (CDBConnection != null)
                    {
                        CDBConnection.UpdateAddSite(item.SiteObject);
                    }
                    if (VaultConnection != null)
                    {
                        WSSite currentSite = CDBServer.WSocketServer.ClassConversionTool.Convert<WSSite>(item.SiteObject);
                        VaultConnection.UpdateAddSite(currentSite, null);
                    }
                }

                PopulateSiteList();
            }
        }

        /// <summary>
        /// Opens the permissions editor on the selected site, passing the shared lock and
        /// typeof(Site.PermissionsEnum), and saves the site only on OK. The list is not reloaded
        /// afterwards.
        /// </summary>
        private void btnSecurity_Click(object sender, EventArgs e)
        {
            SiteListViewItem item = (SiteListViewItem)lvSites.SelectedItems[0];

            // call the new Object Permissions Editor
            LPRCommon.CentralDatabase.Permissions.ObjectPermissionsEditorForm editor = new Permissions.ObjectPermissionsEditorForm(CDBConnection, CDBConnectionLock, item.SiteObject, typeof(Site.PermissionsEnum));
            if (editor.ShowDialog() == DialogResult.OK)
            {
                lock (CDBConnectionLock)
                {
                    if (CDBConnection != null)
                    {
                        CDBConnection.UpdateAddSite(item.SiteObject);
                    }
                    if (VaultConnection != null)
                    {
                        WSSite currentSite = CDBServer.WSocketServer.ClassConversionTool.Convert<WSSite>(item.SiteObject);
                        VaultConnection.UpdateAddSite(currentSite, null);
                    }
                }
            }
        }

        /// <summary>
        /// Releases the designer container; base.Dispose then disposes the form and its child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the list fills panel1, and panel2 along the bottom holds the action
        /// buttons on the left and Close on the right. MultiSelect is off, which the handlers rely
        /// on when they read SelectedItems[0]. With ControlBox off the title bar shows no close
        /// button, leaving btnClose as the form's own close control.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvSites = new ListView();
            this.colSiteName = new ColumnHeader();
            this.colDescription = new ColumnHeader();
            this.panel2 = new Panel();
            this.panel4 = new Panel();
            this.btnSecurity = new Button();
            this.btnVOIDatabases = new Button();
            this.btnEditCameras = new Button();
            this.btnDelete = new Button();
            this.btnEdit = new Button();
            this.btnAdd = new Button();
            this.panel3 = new Panel();
            this.btnClose = new Button();
            this.panel1 = new Panel();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // lvSites
            //
            this.lvSites.Columns.AddRange(new ColumnHeader[] { this.colSiteName, this.colDescription });
            this.lvSites.Dock = DockStyle.Fill;
            this.lvSites.FullRowSelect = true;
            this.lvSites.GridLines = true;
            this.lvSites.HideSelection = false;
            this.lvSites.Location = new Point(3, 3);
            this.lvSites.MultiSelect = false;
            this.lvSites.Name = "lvSites";
            this.lvSites.Size = new Size(652, 449);
            this.lvSites.TabIndex = 0;
            this.lvSites.UseCompatibleStateImageBehavior = false;
            this.lvSites.View = View.Details;
            this.lvSites.ColumnClick += new ColumnClickEventHandler(this.lvSites_ColumnClick);
            this.lvSites.SelectedIndexChanged += new EventHandler(this.lvSites_SelectedIndexChanged);
            this.lvSites.DoubleClick += new EventHandler(this.lvSites_DoubleClick);
            //
            // colSiteName
            //
            this.colSiteName.Text = "Site Name";
            this.colSiteName.Width = 178;
            //
            // colDescription
            //
            this.colDescription.Text = "Description";
            this.colDescription.Width = 276;
            //
            // panel2
            //
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Location = new Point(0, 455);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(658, 34);
            this.panel2.TabIndex = 4;
            //
            // panel4
            //
            this.panel4.Controls.Add(this.btnSecurity);
            this.panel4.Controls.Add(this.btnVOIDatabases);
            this.panel4.Controls.Add(this.btnEditCameras);
            this.panel4.Controls.Add(this.btnDelete);
            this.panel4.Controls.Add(this.btnEdit);
            this.panel4.Controls.Add(this.btnAdd);
            this.panel4.Dock = DockStyle.Left;
            this.panel4.Location = new Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(554, 34);
            this.panel4.TabIndex = 2;
            //
            // btnSecurity
            //
            this.btnSecurity.Location = new Point(450, 3);
            this.btnSecurity.Name = "btnSecurity";
            this.btnSecurity.Size = new Size(96, 23);
            this.btnSecurity.TabIndex = 5;
            this.btnSecurity.Text = "Security";
            this.btnSecurity.UseVisualStyleBackColor = true;
            this.btnSecurity.Visible = false;
            this.btnSecurity.Click += new EventHandler(this.btnSecurity_Click);
            //
            // btnVOIDatabases
            //
            this.btnVOIDatabases.Location = new Point(348, 3);
            this.btnVOIDatabases.Name = "btnVOIDatabases";
            this.btnVOIDatabases.Size = new Size(96, 23);
            this.btnVOIDatabases.TabIndex = 4;
            this.btnVOIDatabases.Text = "Select Database";
            this.btnVOIDatabases.UseVisualStyleBackColor = true;
            this.btnVOIDatabases.Visible = false;
            this.btnVOIDatabases.Click += new EventHandler(this.btnVOIDatabases_Click);
            //
            // btnEditCameras
            //
            this.btnEditCameras.Location = new Point(246, 3);
            this.btnEditCameras.Name = "btnEditCameras";
            this.btnEditCameras.Size = new Size(96, 23);
            this.btnEditCameras.TabIndex = 3;
            this.btnEditCameras.Text = "Edit Cameras";
            this.btnEditCameras.UseVisualStyleBackColor = true;
            this.btnEditCameras.Visible = false;
            this.btnEditCameras.Click += new EventHandler(this.btnEditCameras_Click);
            //
            // btnDelete
            //
            this.btnDelete.Location = new Point(165, 3);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(75, 23);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            //
            // btnEdit
            //
            this.btnEdit.Location = new Point(84, 3);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new Size(75, 23);
            this.btnEdit.TabIndex = 1;
            this.btnEdit.Text = "Edit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
            //
            // btnAdd
            //
            this.btnAdd.Location = new Point(3, 3);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(75, 23);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            //
            // panel3
            //
            this.panel3.Controls.Add(this.btnClose);
            this.panel3.Dock = DockStyle.Right;
            this.panel3.Location = new Point(573, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(85, 34);
            this.panel3.TabIndex = 1;
            //
            // btnClose
            //
            this.btnClose.Location = new Point(3, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            //
            // panel1
            //
            this.panel1.Controls.Add(this.lvSites);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(3);
            this.panel1.Size = new Size(658, 455);
            this.panel1.TabIndex = 5;
            //
            // SiteListForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(658, 489);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "SiteListForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Sites";
            this.panel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Represents one list row bound to a Site: its Name fills the Site Name column and its
        /// Description the second column, in the same order as the column headers.
        /// </summary>
        protected class SiteListViewItem : ListViewItem
        {
            /// <summary>
            /// Lets the handlers reach the Site behind a row; they save changes made to this very
            /// object.
            /// </summary>
            protected Site CurrentSite;

            public Site SiteObject
            {
                get
                {
                    return CurrentSite;
                }
            }

            public SiteListViewItem(Site site)
            {
                CurrentSite = site;
                Text = site.Name;
                SubItems.Add(new ListViewItem.ListViewSubItem(this, site.Description));
            }
        }
    }
}
