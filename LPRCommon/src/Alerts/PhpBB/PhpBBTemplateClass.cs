/*
 * A forum message template: a BBCode body holding {FIELD} placeholders (MessageTemplateClass), kept in
 * DataServerConfig.PhpBBTemplates.
 */
using System;

namespace LPRCommon.Alerts.PhpBB
{
    [Serializable]
    public class PhpBBTemplateClass : MessageTemplateClass
    {
    }
}
