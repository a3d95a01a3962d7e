/*
 * Notifications > Forum Templates: the data server's forum (phpBB) post templates with Add, Edit and Delete.
 * The list is edited in place and each change is raised as an event; the owner sends the template
 * to the data server (updateforumtemplate).
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Alerts.PhpBB;

namespace LPRCommon.UI.ClientForms
{
    public class PhpBBTemplateListForm : ItemListForm
    {
        public delegate void ForumTemplateChangedEventHandler(PhpBBTemplateClass template);
        public delegate void ForumTemplateDeleteEventHandler(PhpBBTemplateClass template);

        public event ForumTemplateChangedEventHandler ForumTemplateChanged;
        public event ForumTemplateDeleteEventHandler ForumTemplateDeleted;

        protected List<PhpBBTemplateClass> Templates;

        public PhpBBTemplateListForm(List<PhpBBTemplateClass> templates)
        {
            Templates = templates;
            Text = "Forum Templates";
            SetColumns("Name", "Subject");
            lvItems.Columns[1].Width = 400;
            FillList();
        }

        private void FillList()
        {
            lvItems.Items.Clear();
            foreach (PhpBBTemplateClass t in Templates)
            {
                AddRow(t, t.Name, t.Subject);
            }
            UpdateButtons();
        }

        private bool EditTemplate(PhpBBTemplateClass t)
        {
            TemplateEditForm frm = new TemplateEditForm("Forum Template", t.Name, t.Subject, t.Body);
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
            PhpBBTemplateClass t = new PhpBBTemplateClass();
            if (EditTemplate(t))
            {
                Templates.Add(t);
                ForumTemplateChanged?.Invoke(t);
                FillList();
            }
        }

        protected override void EditItem()
        {
            PhpBBTemplateClass t = SelectedTag as PhpBBTemplateClass;
            if (t != null && EditTemplate(t))
            {
                ForumTemplateChanged?.Invoke(t);
                FillList();
            }
        }

        protected override void DeleteItem()
        {
            PhpBBTemplateClass t = SelectedTag as PhpBBTemplateClass;
            if (t != null && MessageBox.Show("Delete the template '" + t.Name + "'?", "Delete Template", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Templates.Remove(t);
                ForumTemplateDeleted?.Invoke(t);
                FillList();
            }
        }
    }
}
