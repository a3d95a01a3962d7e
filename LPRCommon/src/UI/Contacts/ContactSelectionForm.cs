/*
 * Picks the recipients of a notification rule from the data server's contacts and contact groups.
 * It is given the rule's two GUID lists and fills them in place when OK is pressed; Cancel leaves
 * them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Database;

namespace LPRCommon.UI.Contacts
{
    /// <summary>
    /// The two lists are the caller's own objects. On OK their contents are overwritten, so the
    /// caller sees the choice without reading anything back.
    /// </summary>
    public class ContactSelectionForm : Form
    {
        protected List<Guid> ContactList;
        protected List<Guid> ContactGroupList;
        private CheckedListBox clbContacts;
        private CheckedListBox clbGroups;

        public ContactSelectionForm(List<Guid> contactList, List<Guid> contactGroupList, AllContactInformation allContacts)
        {
            ContactList = contactList;
            ContactGroupList = contactGroupList;
            InitializeComponent();
            foreach (Contact c in allContacts.Contacts)
            {
                // Entries carry GUIDs rather than objects and start checked if the GUID is already
                // listed. A listed GUID with no matching contact is not shown and is dropped on
                // OK.
                clbContacts.Items.Add(new ContactEditForm.Entry(c.FirstName + " " + c.Surname, c.GUID), contactList.Contains(c.GUID));
            }
            foreach (ContactGroup g in allContacts.ContactGroups)
            {
                clbGroups.Items.Add(new ContactEditForm.Entry(g.Name, g.GUID), contactGroupList.Contains(g.GUID));
            }
        }

        /// <summary>
        /// Clears the list, then adds the checked GUIDs in display order.
        /// </summary>
        private static void Store(CheckedListBox clb, List<Guid> list)
        {
            list.Clear();
            foreach (object item in clb.CheckedItems)
            {
                list.Add((Guid)((ContactEditForm.Entry)item).Value);
            }
        }

        /// <summary>
        /// OK has no DialogResult of its own, so the lists are stored first; then the result is set
        /// and the form closed.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Store(clbContacts, ContactList);
            Store(clbGroups, ContactGroupList);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            Controls.Add(new Label { Text = "Contacts", Location = new Point(12, 9), AutoSize = true });
            Controls.Add(new Label { Text = "Groups", Location = new Point(248, 9), AutoSize = true });
            clbContacts = new CheckedListBox { Location = new Point(12, 28), Size = new Size(226, 250), CheckOnClick = true };
            clbGroups = new CheckedListBox { Location = new Point(248, 28), Size = new Size(226, 250), CheckOnClick = true };
            Button ok = new Button { Text = "OK", Location = new Point(318, 288), Size = new Size(75, 23) };
            ok.Click += btnOK_Click;
            Button cancel = new Button { Text = "Cancel", Location = new Point(399, 288), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { clbContacts, clbGroups, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(486, 322);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Contacts";
        }
    }
}
