/*
 * The dialog the mail and forum template lists open to edit one template's name, subject and body.
 * The body is the template text with its {FIELD} placeholders; the field list inserts one at the
 * cursor. The values are read back only after OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.UI.ClientForms
{
    public class TemplateEditForm : Form
    {
        private TextBox tbName;
        private TextBox tbSubject;
        private TextBox tbBody;
        private ComboBox cbFields;

        /// <summary>
        /// These properties read the text boxes live, so the caller takes them after ShowDialog
        /// returns OK.
        /// </summary>
        public string TemplateName { get { return tbName.Text; } }
        public string Subject { get { return tbSubject.Text; } }
        public string Body { get { return tbBody.Text; } }

        public TemplateEditForm(string title, string name, string subject, string body)
        {
            InitializeComponent();
            Text = title;
            tbName.Text = name ?? "";
            tbSubject.Text = subject ?? "";
            tbBody.Text = body ?? "";
            // Only the first column of each TemplateFields row is used, wrapped in braces; a row
            // whose first entry is NAME is listed as "{NAME}".
            string[,] fields = LPRCommon.Alerts.SubstituteTemplateBaseClass.TemplateFields;
            for (int i = 0; i < fields.GetLength(0); i++)
            {
                cbFields.Items.Add("{" + fields[i, 0] + "}");
            }
        }

        private void cbFields_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cbFields.SelectedItem != null)
            {
                // Replaces any selected body text, or inserts at the caret when nothing is
                // selected.
                tbBody.SelectedText = cbFields.SelectedItem.ToString();
                tbBody.Focus();
            }
        }

        /// <summary>
        /// No AcceptButton is set, so Enter in the multi-line body adds a line rather than pressing
        /// OK.
        /// </summary>
        private void InitializeComponent()
        {
            ClientSize = new Size(572, 416);
            Controls.Add(new Label { Text = "Name", Location = new Point(12, 15), AutoSize = true });
            tbName = new TextBox { Location = new Point(80, 12), Size = new Size(480, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            Controls.Add(new Label { Text = "Subject", Location = new Point(12, 41), AutoSize = true });
            tbSubject = new TextBox { Location = new Point(80, 38), Size = new Size(480, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            Controls.Add(new Label { Text = "Insert field", Location = new Point(12, 67), AutoSize = true });
            cbFields = new ComboBox { Location = new Point(80, 64), Size = new Size(200, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            cbFields.SelectedIndexChanged += cbFields_SelectedIndexChanged;
            tbBody = new TextBox { Location = new Point(12, 92), Size = new Size(548, 280), Multiline = true, ScrollBars = ScrollBars.Both, AcceptsReturn = true, WordWrap = false };
            tbBody.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Button ok = new Button { Text = "OK", Location = new Point(404, 382), Size = new Size(75, 23), DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Button cancel = new Button { Text = "Cancel", Location = new Point(485, 382), Size = new Size(75, 23), DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.AddRange(new Control[] { tbName, tbSubject, cbFields, tbBody, ok, cancel });
            CancelButton = cancel;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
