/*
 * A list of the data server's message templates with Add, Edit and Delete (Mail Templates, Forum Templates).
 * The list is edited in place and each change is handed to the subclass, which raises it as its event; the
 * owner sends the template to the data server.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LPRCommon.Alerts;

namespace LPRCommon.UI.ClientForms
{
    /// <summary>
    /// The new() constraint lets AddItem create a blank template, and MessageTemplateClass supplies
    /// Name, Subject and Body.
    /// </summary>
    public abstract class TemplateListForm<T> : ItemListForm where T : MessageTemplateClass, new()
    {
        /// <summary>
        /// This is the caller's list object itself, so additions and removals made here are visible
        /// to the owner.
        /// </summary>
        protected List<T> Templates;
        private readonly string TemplateTitle;

        protected TemplateListForm(List<T> templates, string listTitle, string templateTitle)
        {
            Templates = templates;
            TemplateTitle = templateTitle;
            Text = listTitle;
            SetColumns("Name", "Subject");
            // Widens Subject after SetColumns has made both columns 130 pixels wide.
            lvItems.Columns[1].Width = 400;
            FillList();
        }

        protected abstract void OnTemplateChanged(T template);
        protected abstract void OnTemplateDeleted(T template);

        private void FillList()
        {
            lvItems.Items.Clear();
            foreach (T t in Templates)
            {
                AddRow(t, t.Name, t.Subject);
            }
            UpdateButtons();
        }

        /// <summary>
        /// On OK, writes the three values into t and returns true. On cancel, t is left as it was.
        /// </summary>
        private bool EditTemplate(T t)
        {
            TemplateEditForm frm = new TemplateEditForm(TemplateTitle, t.Name, t.Subject, t.Body);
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
            T t = new T();
            if (EditTemplate(t))
            {
                // A new template joins the list only after OK. Then the event is raised and the
                // rows are rebuilt.
                Templates.Add(t);
                OnTemplateChanged(t);
                FillList();
            }
        }

        protected override void EditItem()
        {
            T t = SelectedTag as T;
            if (t != null && EditTemplate(t))
            {
                // The template is already in the list and was changed in place, so only the event
                // and the redraw are needed.
                OnTemplateChanged(t);
                FillList();
            }
        }

        protected override void DeleteItem()
        {
            T t = SelectedTag as T;
            if (t != null && MessageBox.Show("Delete the template '" + t.Name + "'?", "Delete Template", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The template is removed from the list before the event is raised, and then the
                // rows are rebuilt.
                Templates.Remove(t);
                OnTemplateDeleted(t);
                FillList();
            }
        }
    }
}
