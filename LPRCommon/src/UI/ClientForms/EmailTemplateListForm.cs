/*
 * Notifications > Mail Templates: the data server's email templates with Add, Edit and Delete; each change is
 * raised as an event and the owner sends the template to the data server (updateemailtemplate).
 */
using System.Collections.Generic;
using LPRCommon.Alerts.Email;

namespace LPRCommon.UI.ClientForms
{
    public class EmailTemplateListForm : TemplateListForm<EmailTemplate>
    {
        public delegate void EmailTemplateChangedEventHandler(EmailTemplate template);
        public delegate void EmailTemplateDeleteEventHandler(EmailTemplate template);

        public event EmailTemplateChangedEventHandler EmailTemplateChanged;
        public event EmailTemplateDeleteEventHandler EmailTemplateDeleted;

        public EmailTemplateListForm(List<EmailTemplate> templates) : base(templates, "Mail Templates", "Mail Template")
        {
        }

        protected override void OnTemplateChanged(EmailTemplate template)
        {
            EmailTemplateChanged?.Invoke(template);
        }

        protected override void OnTemplateDeleted(EmailTemplate template)
        {
            EmailTemplateDeleted?.Invoke(template);
        }
    }
}
