/*
 * The layout the client's list windows share: a details list on the left, Add, Edit and Delete
 * buttons with any further buttons on the right, and Close at the bottom right. Double-clicking a
 * row edits it. Each list window fills the rows and handles the three actions; each row's Tag
 * holds the object it shows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.UI.ClientForms
{
    /// <summary>
    /// The base class adds no rows and its three actions do nothing. Subclasses set the columns
    /// with SetColumns, add rows with AddRow and override AddItem, EditItem and DeleteItem.
    /// </summary>
    public class ItemListForm : Form
    {
        protected ListView lvItems;
        protected Button btnAdd;
        protected Button btnEdit;
        protected Button btnDelete;
        protected Button btnClose;
        /// <summary>
        /// The y position where the next AddButton call places its button. It starts at 12 and
        /// grows by 29 (a 23-pixel button plus a 6-pixel gap), so Add, Edit and Delete sit at 12,
        /// 41 and 70, and a subclass's first extra button sits at 99.
        /// </summary>
        private int NextButtonTop;

        public ItemListForm()
        {
            ClientSize = new Size(681, 404);
            lvItems = new ListView();
            lvItems.View = View.Details;
            lvItems.FullRowSelect = true;
            lvItems.HideSelection = false;
            lvItems.MultiSelect = false;
            lvItems.Location = new Point(12, 12);
            lvItems.Size = new Size(560, 380);
            lvItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // A double-click runs EditItem, as the Edit button does, so the override must cope
            // with a null SelectedTag when no row is selected.
            lvItems.DoubleClick += (s, e) => EditItem();
            // Edit and Delete follow the selection.
            lvItems.SelectedIndexChanged += (s, e) => UpdateButtons();
            Controls.Add(lvItems);

            NextButtonTop = 12;
            btnAdd = AddButton("Add", (s, e) => AddItem());
            btnEdit = AddButton("Edit", (s, e) => EditItem());
            btnDelete = AddButton("Delete", (s, e) => DeleteItem());

            btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.Size = new Size(85, 23);
            btnClose.Location = new Point(584, 369);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Click += (s, e) => Close();
            Controls.Add(btnClose);
            // This lets Escape close the window as well.
            CancelButton = btnClose;

            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Called here so that Edit and Delete start disabled on the empty list.
            UpdateButtons();
        }

        /// <summary>
        /// Buttons stack downwards in the order they are added. The constructor adds Add, Edit and
        /// Delete first, so buttons a subclass adds in its constructor come below Delete. The
        /// top-right anchor keeps them on the right edge when the window is resized.
        /// </summary>
        protected Button AddButton(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.Size = new Size(85, 23);
            b.Location = new Point(584, NextButtonTop);
            b.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b.Click += click;
            Controls.Add(b);
            NextButtonTop += 29;
            return b;
        }

        protected void SetColumns(params string[] columns)
        {
            lvItems.Columns.Clear();
            foreach (string c in columns)
            {
                // Every column starts 130 pixels wide, and callers widen columns afterwards.
                lvItems.Columns.Add(c, 130);
            }
        }

        /// <summary>
        /// The first cell becomes the row text and the rest become subitems in order. A null cell
        /// shows as empty. At least one cell is needed because cells[0] is always read. The tag is
        /// what SelectedTag later returns.
        /// </summary>
        protected ListViewItem AddRow(object tag, params string[] cells)
        {
            ListViewItem item = new ListViewItem(cells[0] ?? "");
            for (int i = 1; i < cells.Length; i++)
            {
                item.SubItems.Add(cells[i] ?? "");
            }
            item.Tag = tag;
            lvItems.Items.Add(item);
            return item;
        }

        /// <summary>
        /// The object behind the selected row, or null.
        /// </summary>
        protected object SelectedTag
        {
            // The result is also null when more than one row is selected.
            get { return lvItems.SelectedItems.Count == 1 ? lvItems.SelectedItems[0].Tag : null; }
        }

        /// <summary>
        /// This is virtual so that subclasses can add their own enabling rules on top.
        /// </summary>
        protected virtual void UpdateButtons()
        {
            btnEdit.Enabled = SelectedTag != null;
            btnDelete.Enabled = SelectedTag != null;
        }

        protected virtual void AddItem() { }
        protected virtual void EditItem() { }
        protected virtual void DeleteItem() { }
    }
}
