/*
 * Notifications > Contacts: the contacts and contact groups the data server keeps for alerts, on
 * two tabs, each with Add, Edit and Delete. Membership is edited from either side (a contact's
 * groups, a group's members) and kept on both objects. Each change is raised as an event with the
 * changed object; the owner sends it to the data server, and a new object gets its database ID
 * from that reply.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Database;

namespace LPRCommon.UI.Contacts
{
    /// <summary>
    /// Has no server connection of its own. Each action changes the objects in AllContacts, raises
    /// an event with the object and redraws both tabs from AllContacts.
    /// </summary>
    public class ContactsListForm : Form
    {
        public delegate void ContactChangedEventHandler(Contact c);
        public delegate void ContactDeletedEventHandler(Contact c);
        public delegate void ContactGroupChangedEventHandler(ContactGroup c);
        public delegate void ContactGroupDeletedEventHandler(ContactGroup c);

        /// <summary>
        /// Raised for new objects as well as edited ones.
        /// </summary>
        public event ContactChangedEventHandler ContactChanged;
        public event ContactDeletedEventHandler ContactDeleted;
        public event ContactGroupChangedEventHandler ContactGroupChanged;
        public event ContactGroupDeletedEventHandler ContactGroupDeleted;

        protected AllContactInformation AllContacts;
        private ListView lvContacts;
        private ListView lvGroups;

        public ContactsListForm(AllContactInformation aci)
        {
            AllContacts = aci;
            InitializeComponent();
            // Filled here and after each of the form's own actions. Outside changes to AllContacts
            // appear only after the next action.
            FillLists();
        }

        /// <summary>
        /// Both tabs are refilled together because an edit on one side changes the other; for
        /// example, a group's member count follows contact edits. Each row's Tag holds its object
        /// for Selected.
        /// </summary>
        private void FillLists()
        {
            lvContacts.Items.Clear();
            foreach (Contact c in AllContacts.Contacts)
            {
                ListViewItem item = new ListViewItem(new string[] { c.FirstName ?? "", c.Surname ?? "", c.Email ?? "", c.CellPhone ?? "" });
                item.Tag = c;
                lvContacts.Items.Add(item);
            }
            lvGroups.Items.Clear();
            foreach (ContactGroup g in AllContacts.ContactGroups)
            {
                ListViewItem item = new ListViewItem(new string[] { g.Name ?? "", g.Members.Count.ToString() });
                item.Tag = g;
                lvGroups.Items.Add(item);
            }
        }

        /// <summary>
        /// Returns the tag only when exactly one row is selected; with no selection it returns
        /// null, and the action does nothing.
        /// </summary>
        private static object Selected(ListView lv)
        {
            return lv.SelectedItems.Count == 1 ? lv.SelectedItems[0].Tag : null;
        }

        private void AddContact()
        {
            Contact c = new Contact();
            if (ContactEditForm.Edit(c, AllContacts))
            {
                // A new contact joins AllContacts only after OK, so a cancelled Add leaves nothing
                // behind. The event is raised after the add.
                AllContacts.Contacts.Add(c);
                ContactChanged?.Invoke(c);
                FillLists();
            }
        }

        private void EditContact()
        {
            Contact c = Selected(lvContacts) as Contact;
            if (c != null && ContactEditForm.Edit(c, AllContacts))
            {
                ContactChanged?.Invoke(c);
                FillLists();
            }
        }

        private void DeleteContact()
        {
            Contact c = Selected(lvContacts) as Contact;
            if (c != null && MessageBox.Show("Delete the contact '" + c.FirstName + " " + c.Surname + "'?", "Delete Contact", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The contact is removed from AllContacts first; the event still receives the
                // removed object.
                AllContacts.RemoveContact(c);
                ContactDeleted?.Invoke(c);
                FillLists();
            }
        }

        private void AddGroup()
        {
            ContactGroup g = new ContactGroup();
            if (ContactEditForm.Edit(g, AllContacts))
            {
                AllContacts.ContactGroups.Add(g);
                ContactGroupChanged?.Invoke(g);
                FillLists();
            }
        }

        private void EditGroup()
        {
            ContactGroup g = Selected(lvGroups) as ContactGroup;
            if (g != null && ContactEditForm.Edit(g, AllContacts))
            {
                ContactGroupChanged?.Invoke(g);
                FillLists();
            }
        }

        private void DeleteGroup()
        {
            ContactGroup g = Selected(lvGroups) as ContactGroup;
            if (g != null && MessageBox.Show("Delete the group '" + g.Name + "'?", "Delete Group", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                AllContacts.RemoveGroup(g);
                ContactGroupDeleted?.Invoke(g);
                FillLists();
            }
        }

        /// <summary>
        /// Builds one tab: a list filling the page, an 88-pixel button column docked on the right,
        /// and a double-click that acts as Edit.
        /// </summary>
        private static ListView AddTab(TabControl tabs, string title, string[] columns, Action add, Action edit, Action delete)
        {
            TabPage page = new TabPage(title);
            tabs.TabPages.Add(page);
            ListView lv = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
            foreach (string c in columns)
            {
                lv.Columns.Add(c, 120);
            }
            lv.DoubleClick += (s, e) => edit();
            // Docked rather than anchored: the page has no size of its own until it is shown.
            Panel buttons = new Panel { Dock = DockStyle.Right, Width = 88 };
            string[] names = { "Add", "Edit", "Delete" };
            Action[] actions = { add, edit, delete };
            for (int i = 0; i < 3; i++)
            {
                // Copied into a local so each lambda keeps its own action; a lambda reading
                // actions[i] would see i after the loop, when it is 3.
                Action a = actions[i];
                // Buttons are 29 pixels apart starting at y = 6: 6, 35 and 64.
                Button b = new Button { Text = names[i], Location = new Point(8, 6 + 29 * i), Size = new Size(75, 23) };
                b.Click += (s, e) => a();
                buttons.Controls.Add(b);
            }
            // The panel is added after the list, so it is docked first and the filling list takes
            // only the space to its left.
            page.Controls.Add(lv);
            page.Controls.Add(buttons);
            return lv;
        }

        /// <summary>
        /// The tab control is anchored on all sides and grows with the form, and Close stays at the
        /// bottom right. Escape closes the form through CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            ClientSize = new Size(620, 418);
            TabControl tabs = new TabControl { Location = new Point(8, 8), Size = new Size(604, 370) };
            tabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvContacts = AddTab(tabs, "Contacts", new[] { "First Name", "Surname", "Email", "Cell Phone" }, AddContact, EditContact, DeleteContact);
            lvGroups = AddTab(tabs, "Groups", new[] { "Name", "Members" }, AddGroup, EditGroup, DeleteGroup);
            Button close = new Button { Text = "Close", Location = new Point(537, 386), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            close.Click += (s, e) => Close();
            Controls.Add(tabs);
            Controls.Add(close);
            CancelButton = close;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Contacts";
        }
    }
}
