/*
 * A message template: a name, a subject and a body holding {FIELD} placeholders (EmailTemplate: HTML mail,
 * PhpBBTemplateClass: BBCode forum posts). It is XML-serialised in DataServerConfig and sent to and from the
 * client, so only its public fields travel. The substitution table inherited from SubstituteTemplateBaseClass
 * is filled per detection and applied by GetProcessedSubject and GetProcessedBody.
 */
using System;

namespace LPRCommon.Alerts
{
    [Serializable]
    public class MessageTemplateClass : SubstituteTemplateBaseClass
    {
        public Guid GUID;
        public string Name;
        public string Subject;
        public string Body;

        public MessageTemplateClass()
        {
            GUID = Guid.NewGuid();
            Name = "";
            Subject = "";
            Body = "";
        }

        /// <summary>
        /// Copies the stored values, keeping this object so references already handed out see the change.
        /// </summary>
        public void CopyFrom(MessageTemplateClass template)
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
