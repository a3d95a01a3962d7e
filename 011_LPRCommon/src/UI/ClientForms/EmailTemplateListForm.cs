/*
 * Notifications > Mail Templates: the data server's email templates with Add, Edit and Delete.
 * The list is edited in place and each change is raised as an event; the owner sends the template
 * to the data server (updateemailtemplate).
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Alerts.Email;

namespace LPRCommon.UI.ClientForms
{
    public class EmailTemplateListForm : ItemListForm
    {
        public delegate void EmailTemplateChangedEventHandler(EmailTemplate template);
        public delegate void EmailTemplateDeleteEventHandler(EmailTemplate template);

        public event EmailTemplateChangedEventHandler EmailTemplateChanged;
        public event EmailTemplateDeleteEventHandler EmailTemplateDeleted;

        protected List<EmailTemplate> Templates;

        public EmailTemplateListForm(List<EmailTemplate> templates)
        {
            Templates = templates;
            Text = "Mail Templates";
            SetColumns("Name", "Subject");
            lvItems.Columns[1].Width = 400;
            FillList();
        }

        private void FillList()
        {
            lvItems.Items.Clear();
            foreach (EmailTemplate t in Templates)
            {
                AddRow(t, t.Name, t.Subject);
            }
            UpdateButtons();
        }

        private bool EditTemplate(EmailTemplate t)
        {
            TemplateEditForm frm = new TemplateEditForm("Mail Template", t.Name, t.Subject, t.Body);
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            t.Name = frm.TemplateName;
            t.Subject = frm.Subject;
            t.Body = frm.Body;
            return true;
        }

        protected override void AddItem()
        {
            EmailTemplate t = new EmailTemplate();
            if (EditTemplate(t))
            {
                Templates.Add(t);
                EmailTemplateChanged?.Invoke(t);
                FillList();
            }
        }

        protected override void EditItem()
        {
            EmailTemplate t = SelectedTag as EmailTemplate;
            if (t != null && EditTemplate(t))
            {
                EmailTemplateChanged?.Invoke(t);
                FillList();
            }
        }

        protected override void DeleteItem()
        {
            EmailTemplate t = SelectedTag as EmailTemplate;
            if (t != null && MessageBox.Show("Delete the template '" + t.Name + "'?", "Delete Template", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Templates.Remove(t);
                EmailTemplateDeleted?.Invoke(t);
                FillList();
            }
        }
    }
}
