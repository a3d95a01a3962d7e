/*
 * Notifications > Forum Templates: the data server's forum (phpBB) post templates with Add, Edit and Delete;
 * each change is raised as an event and the owner sends the template to the data server (updateforumtemplate).
 */
using System.Collections.Generic;
using LPRCommon.Alerts.PhpBB;

namespace LPRCommon.UI.ClientForms
{
    public class PhpBBTemplateListForm : TemplateListForm<PhpBBTemplateClass>
    {
        public delegate void ForumTemplateChangedEventHandler(PhpBBTemplateClass template);
        public delegate void ForumTemplateDeleteEventHandler(PhpBBTemplateClass template);

        public event ForumTemplateChangedEventHandler ForumTemplateChanged;
        public event ForumTemplateDeleteEventHandler ForumTemplateDeleted;

        public PhpBBTemplateListForm(List<PhpBBTemplateClass> templates) : base(templates, "Forum Templates", "Forum Template")
        {
        }

        protected override void OnTemplateChanged(PhpBBTemplateClass template)
        {
            ForumTemplateChanged?.Invoke(template);
        }

        protected override void OnTemplateDeleted(PhpBBTemplateClass template)
        {
            ForumTemplateDeleted?.Invoke(template);
        }
    }
}
