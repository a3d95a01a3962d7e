/*
 * The dialog ContactsListForm opens to edit one contact (name, email, cell phone and the groups it
 * belongs to) or one contact group (name and members). Membership is written to both the contact
 * and the group objects. The object changes only when OK is pressed.
 */
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Database;

namespace LPRCommon.UI.Contacts
{
    /// <summary>
    /// One dialog class covers both edits. The private constructor lays out a text box per label
    /// and a checked list; each static Edit fills it, shows it and copies the values back only on
    /// OK.
    /// </summary>
    public class ContactEditForm : Form
    {
        /// <summary>
        /// In the same order as the labels. Edit reads them back by index, so the label, value and
        /// index orders must match.
        /// </summary>
        private readonly TextBox[] Fields;
        private readonly CheckedListBox clbMembership;

        /// <summary>
        /// labels and values must be the same length. Rows are 26 pixels apart starting at y = 12:
        /// four labels put the list at 116, the buttons at 266 and the client height at 301.
        /// </summary>
        private ContactEditForm(string title, string[] labels, string[] values, string listTitle)
        {
            Text = title;
            Fields = new TextBox[labels.Length];
            int y = 12;
            for (int i = 0; i < labels.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(12, y + 3), AutoSize = true });
                // A null value is shown as an empty box, so saving writes an empty string where
                // null was.
                Fields[i] = new TextBox { Text = values[i] ?? "", Location = new Point(110, y), Size = new Size(250, 20) };
                Controls.Add(Fields[i]);
                y += 26;
            }
            Controls.Add(new Label { Text = listTitle, Location = new Point(12, y + 3), AutoSize = true });
            clbMembership = new CheckedListBox { Location = new Point(110, y), Size = new Size(250, 140), CheckOnClick = true };
            Controls.Add(clbMembership);
            y += 150;
            Button ok = new Button { Text = "OK", Location = new Point(204, y), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(285, y), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(374, y + 35);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public static bool Edit(Contact c, AllContactInformation all)
        {
            ContactEditForm frm = new ContactEditForm("Contact", new[] { "First Name", "Surname", "Email", "Cell Phone" },
                new[] { c.FirstName, c.Surname, c.Email, c.CellPhone }, "Groups");
            foreach (ContactGroup g in all.ContactGroups)
            {
                // Each entry carries the group object and starts checked if the contact is already
                // a member.
                frm.clbMembership.Items.Add(new Entry(g.Name, g), c.IsMemberOfGroup(g));
            }
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            c.FirstName = frm.Fields[0].Text;
            c.Surname = frm.Fields[1].Text;
            c.Email = frm.Fields[2].Text;
            c.CellPhone = frm.Fields[3].Text;
            // Every group goes to SetMembership, checked or not, so unticking a group removes an
            // existing membership.
            for (int i = 0; i < frm.clbMembership.Items.Count; i++)
            {
                SetMembership(c, (ContactGroup)((Entry)frm.clbMembership.Items[i]).Value, frm.clbMembership.GetItemChecked(i));
            }
            return true;
        }

        public static bool Edit(ContactGroup g, AllContactInformation all)
        {
            ContactEditForm frm = new ContactEditForm("Contact Group", new[] { "Name" }, new[] { g.Name }, "Members");
            foreach (Contact c in all.Contacts)
            {
                // Contacts are listed as first name and surname; each entry carries the Contact
                // object.
                frm.clbMembership.Items.Add(new Entry(c.FirstName + " " + c.Surname, c), g.IsMemberOfGroup(c));
            }
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            g.Name = frm.Fields[0].Text;
            for (int i = 0; i < frm.clbMembership.Items.Count; i++)
            {
                // Uses the same helper with the contact passed first, so the result is the same
                // from either dialog.
                SetMembership((Contact)((Entry)frm.clbMembership.Items[i]).Value, g, frm.clbMembership.GetItemChecked(i));
            }
            return true;
        }

        /// <summary>Makes the contact a member of the group, or takes it out on both sides.</summary>
        static void SetMembership(Contact c, ContactGroup g, bool member)
        {
            if (member)
            {
                c.AddGroupMembership(g);
            }
            else
            {
                c.RemoveGroupMembership(g);
                g.RemoveMember(c);
            }
        }

        /// <summary>
        /// A list entry showing a name and carrying the object it names.
        /// </summary>
        internal class Entry
        {
            /// <summary>
            /// Holds a Contact or ContactGroup in this dialog and a Guid in ContactSelectionForm;
            /// readers cast it back to the type they put in.
            /// </summary>
            public readonly string Name;
            public readonly object Value;
            public Entry(string name, object value) { Name = name; Value = value; }
            /// <summary>
            /// A CheckedListBox displays each item through ToString, so Name is the text the user
            /// sees.
            /// </summary>
            public override string ToString() { return Name; }
        }
    }
}
