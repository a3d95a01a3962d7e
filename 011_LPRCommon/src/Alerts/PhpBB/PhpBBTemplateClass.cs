/*
 * A forum message template: a name, a subject and a BBCode body holding {FIELD} placeholders. It
 * is XML-serialised in DataServerConfig.PhpBBTemplates and exchanged with the client. The inherited
 * substitution table is filled per detection and applied by GetProcessedSubject/GetProcessedBody.
 */
using System;

namespace LPRCommon.Alerts.PhpBB
{
    [Serializable]
    public class PhpBBTemplateClass : SubstituteTemplateBaseClass
    {
        public Guid GUID;
        public string Name;
        public string Subject;
        public string Body;

        public PhpBBTemplateClass()
        {
            GUID = Guid.NewGuid();
            Name = "";
            Subject = "";
            Body = "";
        }

        public void CopyFrom(PhpBBTemplateClass template)
        {
            GUID = template.GUID;
            Name = template.Name;
            Subject = template.Subject;
            Body = template.Body;
        }

        public string GetProcessedSubject()
        {
            return ReplaceFields(Subject);
        }

        public string GetProcessedBody()
        {
            return ReplaceFields(Body);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
