/*
 * Edits the per-group permissions of one PermissionsObject (a site, a VOI database, the server
 * configuration). The user groups come from whichever connection the form was given; selecting a
 * group shows every member of the permission enum as a check box, ticked when the object grants it
 * to that group. Ticks change the object at once; closing without OK puts the permissions back as
 * they were, OK leaves them for the caller to save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Types;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.Permissions
{
    /// <summary>
    /// Lets the user edit the permissions an object grants, one group at a time. Setup snapshots
    /// the object's permission lists, builds the controls, fills the permission box from the enum
    /// and then loads the groups under the shared lock. Selecting a group refreshes the ticks with
    /// Loading set, so the ItemCheck handler writes to the object only for the user's own clicks.
    /// OnFormClosing alone decides the outcome: any close without DialogResult OK restores the
    /// snapshot, including a close from the window's close button.
    /// </summary>
    public class ObjectPermissionsEditorForm : Form
    {
        protected CentralDatabaseAdminClientClass CDBConnection;
        protected ObvoBexWebSocketConnectionClass VaultConnection;
        /// <summary>
        /// Lock shared with other users of the connection. Setup replaces null with a private
        /// object, so the lock statement in LoadGroups never receives null.
        /// </summary>
        protected object CDBConnectionLock;
        protected PermissionsObject EditedObject;
        protected Type PermissionsEnumType;
        /// <summary>
        /// Per-group snapshot taken in Setup. Each inner list is a new copy, so later ticks that
        /// change the object's lists leave the snapshot untouched.
        /// </summary>
        protected List<KeyValuePair<long, List<long>>> OriginalPermissions;
        /// <summary>
        /// True while lbGroups_SelectedIndexChanged sets the ticks itself, so
        /// clbPermissions_ItemCheck ignores those changes.
        /// </summary>
        protected bool Loading;

        private ListBox lbGroups;
        private CheckedListBox clbPermissions;
        private Button btnOK;
        private Button btnCancel;

        public ObjectPermissionsEditorForm(CentralDatabaseAdminClientClass connection, object lockobject, PermissionsObject obj, Type permissionsenum)
        {
            CDBConnection = connection;
            Setup(lockobject, obj, permissionsenum);
        }

        public ObjectPermissionsEditorForm(ObvoBexWebSocketConnectionClass connection, object lockobject, PermissionsObject obj, Type permissionsenum)
        {
            VaultConnection = connection;
            Setup(lockobject, obj, permissionsenum);
        }

        protected void Setup(object lockobject, PermissionsObject obj, Type permissionsenum)
        {
            CDBConnectionLock = lockobject ?? new object();
            EditedObject = obj;
            PermissionsEnumType = permissionsenum;
            OriginalPermissions = new List<KeyValuePair<long, List<long>>>();
            foreach (var entry in obj.Permissions)
            {
                OriginalPermissions.Add(new KeyValuePair<long, List<long>>(entry.Key, new List<long>(entry.Value)));
            }
            // Must come after the EditedObject assignment, because the form title calls
            // EditedObject.ToString(). It must also come before the loop below, which fills the
            // clbPermissions created here.
            InitializeComponent();
            foreach (Enum value in Enum.GetValues(permissionsenum))
            {
                string name = PermissionsObject.GetEnumShortName(value);
                // When the short name is empty, the enum member's description is used as the label
                // instead.
                clbPermissions.Items.Add(new PermissionItem { Value = value, Text = name.Length > 0 ? name : PermissionsObject.GetEnumDescription(value) });
            }
            LoadGroups();
        }

        protected void LoadGroups()
        {
            UserGroupList groups = null;
            lock (CDBConnectionLock)
            {
                // Each constructor sets only one of the two connections.
                if (CDBConnection != null)
                {
                    groups = CDBConnection.GetUserGroupList();
                }
                if (VaultConnection != null)
                {
                    WSUserGroupList wsgroups = VaultConnection.GetUserGroupList();
                    if (wsgroups != null)
                    {
                        // The vault's web socket group list is converted to the same UserGroupList
                        // type that the central database returns.
                        groups = CDBServer.WSocketServer.ClassConversionTool.Convert<UserGroupList>(wsgroups);
                    }
                }
            }
            if (groups != null && groups.UserGroups != null)
            {
                foreach (UserGroup group in groups.UserGroups)
                {
                    lbGroups.Items.Add(new GroupItem { DatabaseID = group.DatabaseID, Text = group.GroupName });
                }
            }
            // No group is selected yet, so the boxes stay disabled until
            // lbGroups_SelectedIndexChanged enables them.
            clbPermissions.Enabled = false;
        }

        private void lbGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            GroupItem group = lbGroups.SelectedItem as GroupItem;
            clbPermissions.Enabled = group != null;
            Loading = true;
            for (int i = 0; i < clbPermissions.Items.Count; i++)
            {
                bool granted = false;
                // For a group with no permission entries, every box is shown unticked and
                // CheckGroupPermission is not called.
                if (group != null && EditedObject.DoesGroupHaveAnyPermissions(group.DatabaseID))
                {
                    granted = EditedObject.CheckGroupPermission(group.DatabaseID, ((PermissionItem)clbPermissions.Items[i]).Value);
                }
                clbPermissions.SetItemChecked(i, granted);
            }
            Loading = false;
        }

        private void clbPermissions_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            GroupItem group = lbGroups.SelectedItem as GroupItem;
            if (Loading || group == null)
            {
                return;
            }
            Enum value = ((PermissionItem)clbPermissions.Items[e.Index]).Value;
            // ItemCheck is raised before the box changes, so the new state comes from e.NewValue
            // rather than from the item's checked state.
            if (e.NewValue == CheckState.Checked)
            {
                EditedObject.SetPermission(group.DatabaseID, value);
            }
            else
            {
                EditedObject.RemovePermission(group.DatabaseID, value);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Covers Cancel, Escape and the window's close button alike; only btnOK_Click sets OK
            // before closing.
            if (DialogResult != DialogResult.OK)
            {
                EditedObject.Permissions = OriginalPermissions;
            }
            base.OnFormClosing(e);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            // The size comes first, so the anchored controls keep the distances laid out here.
            ClientSize = new Size(484, 329);
            Label lblGroups = new Label { Text = "User groups", Location = new Point(8, 8), Size = new Size(200, 16) };
            Label lblPermissions = new Label { Text = "Permissions of the selected group", Location = new Point(216, 8), Size = new Size(260, 16) };
            lbGroups = new ListBox { Location = new Point(8, 28), Size = new Size(200, 260), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left, Name = "lbGroups" };
            clbPermissions = new CheckedListBox { Location = new Point(216, 28), Size = new Size(260, 260), CheckOnClick = true, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Name = "clbPermissions" };
            btnOK = new Button { Text = "OK", Location = new Point(320, 298), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Name = "btnOK" };
            btnCancel = new Button { Text = "Cancel", Location = new Point(401, 298), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Name = "btnCancel" };
            lbGroups.SelectedIndexChanged += lbGroups_SelectedIndexChanged;
            clbPermissions.ItemCheck += clbPermissions_ItemCheck;
            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;
            Controls.AddRange(new Control[] { lblGroups, lblPermissions, lbGroups, clbPermissions, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            Name = "ObjectPermissionsEditorForm";
            Text = "Permissions - " + EditedObject.ToString();
        }

        /// <summary>
        /// ListBox entry: ToString supplies the displayed group name, and DatabaseID identifies the
        /// group in the permission calls.
        /// </summary>
        protected class GroupItem
        {
            public long DatabaseID;
            public string Text;
            public override string ToString() { return Text; }
        }

        /// <summary>
        /// CheckedListBox entry that pairs an enum member with its label; ToString supplies the
        /// displayed text.
        /// </summary>
        protected class PermissionItem
        {
            public Enum Value;
            public string Text;
            public override string ToString() { return Text; }
        }
    }
}
