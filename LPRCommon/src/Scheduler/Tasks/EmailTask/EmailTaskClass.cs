/*
 * Sends one HTML email over SMTP when the scheduler runs it. The SMTP settings are set on the task
 * by whoever queues it. A failure is logged and reported by Execute's result.
 */
using System;
using System.Net;
using System.Net.Mail;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Scheduler.Tasks.EmailTask
{
    public class EmailTaskClass : ScheduledTaskClass
    {
        public string SMTPEmailFrom { get; set; }
        public string SMTPLoginUser { get; set; }
        public string SMTPPassword { get; set; }
        public string SMTPServerName { get; set; }
        public int SMTPServerPort { get; set; }

        public EmailTaskConfigClass EmailConfig { get { return (EmailTaskConfigClass)Config; } }

        public EmailTaskClass(EmailTaskConfigClass config) : base(config)
        {
            // Port 25 is used unless whoever queues the task sets another.
            SMTPServerPort = 25;
        }

        public override bool Execute()
        {
            try
            {
                using (MailMessage msg = new MailMessage())
                using (SmtpClient smtpClient = new SmtpClient(SMTPServerName, SMTPServerPort))
                {
                    // Explicit credentials are set only when a login user is given, and the
                    // password may then be empty.
                    if (!string.IsNullOrEmpty(SMTPLoginUser))
                    {
                        smtpClient.UseDefaultCredentials = false;
                        smtpClient.Credentials = new NetworkCredential(SMTPLoginUser, SMTPPassword);
                    }
                    msg.From = new MailAddress(SMTPEmailFrom);
                    foreach (string address in EmailConfig.ToAddress.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (address.Trim().Length > 0)
                            msg.To.Add(address.Trim());
                    }
                    msg.Subject = EmailConfig.Subject;
                    msg.IsBodyHtml = true;
                    // The body is sent as an HTML alternate view rather than through msg.Body.
                    msg.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(EmailConfig.Body, null, "text/html"));
                    // Send blocks until the server accepts or refuses the message. The using
                    // blocks then dispose both the message and the client.
                    smtpClient.Send(msg);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure lands here, including a missing or malformed sender or recipient
                // address. The log records the recipients and subject as well.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending email: " + ex.Message, ex, "To:" + EmailConfig.ToAddress + Environment.NewLine + "Subject:" + EmailConfig.Subject);
                return false;
            }
        }
    }
}
