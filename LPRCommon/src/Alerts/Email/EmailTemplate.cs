/*
 * An email message template: an HTML body holding {FIELD} placeholders (MessageTemplateClass), kept in
 * DataServerConfig.EmailTemplates.
 */
using System;

namespace LPRCommon.Alerts.Email
{
    [Serializable]
    public class EmailTemplate : MessageTemplateClass
    {
    }
}
