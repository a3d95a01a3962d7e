/*
 * Small layout helpers for the dialogs that are built in code (they have no designer files): each
 * control sits on a numbered row of a parent control, with its caption label on the left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.UI
{
    public static class SimpleFormLayout
    {
        public const int RowHeight = 27;
        public const int LabelX = 10;
        public const int ControlX = 170;

        public static int RowY(int row)
        {
            return 12 + row * RowHeight;
        }

        public static Label AddLabel(Control parent, int row, string text, int x = LabelX, int width = 155)
        {
            Label l = new Label() { Text = text, Location = new Point(x, RowY(row) + 3), Size = new Size(width, 18) };
            parent.Controls.Add(l);
            return l;
        }

        public static T AddControl<T>(Control parent, T c, int row, int x = ControlX, int width = 220) where T : Control
        {
            c.Location = new Point(x, RowY(row));
            c.Width = width;
            parent.Controls.Add(c);
            return c;
        }

        /// <summary>Puts each control on its own row, from row 0, with its caption beside it ("" for none).</summary>
        public static void AddRows(Control parent, Control[] controls, string[] captions)
        {
            for (int row = 0; row < controls.Length; row++)
            {
                AddLabel(parent, row, captions[row]);
                AddControl(parent, controls[row], row);
            }
        }

        public static TextBox AddTextRow(Control parent, int row, string caption, string value, bool password = false, int width = 220)
        {
            AddLabel(parent, row, caption);
            TextBox tb = AddControl(parent, new TextBox() { Text = value ?? "" }, row, ControlX, width);
            if (password)
            {
                tb.UseSystemPasswordChar = true;
            }
            return tb;
        }

        public static Button AddButton(Control parent, string text, int x, int y, int width, EventHandler click)
        {
            Button b = new Button() { Text = text, Location = new Point(x, y), Size = new Size(width, 24) };
            if (click != null)
            {
                b.Click += click;
            }
            parent.Controls.Add(b);
            return b;
        }

        /// <summary>
        /// OK and Cancel at the bottom right of a dialog; OK runs okClick (which sets DialogResult when the
        /// input is accepted), Cancel closes with DialogResult.Cancel.
        /// </summary>
        public static void AddOkCancel(Form form, EventHandler okClick)
        {
            Button ok = AddButton(form, "OK", form.ClientSize.Width - 170, form.ClientSize.Height - 34, 75, okClick);
            Button cancel = AddButton(form, "Cancel", form.ClientSize.Width - 88, form.ClientSize.Height - 34, 75, null);
            ok.Anchor = cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancel.DialogResult = DialogResult.Cancel;
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }

        public static void SetupDialog(Form form, string title, int width, int height)
        {
            form.Text = title;
            form.ClientSize = new Size(width, height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
