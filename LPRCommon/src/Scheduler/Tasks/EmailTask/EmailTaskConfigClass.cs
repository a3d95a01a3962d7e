/*
 * What an email task sends: destination addresses (';' or ',' separated), subject and HTML body.
 */
using System;

namespace LPRCommon.Scheduler.Tasks.EmailTask
{
    [Serializable]
    public class EmailTaskConfigClass : TaskConfigClass
    {
        public string ToAddress;
        public string Subject;
        public string Body;

        public EmailTaskConfigClass() : base()
        {
            ToAddress = "";
            Subject = "";
            Body = "";
        }
    }
}
