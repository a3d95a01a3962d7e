/*
 * Sends one email for a detection on a background thread. The constructor clones the detection,
 * vehicle and rule. Start launches the worker, which gathers the destination addresses named by
 * the rule's AddressListSource, fills a copy of the rule's template (or the criminal detail default)
 * with the detection and vehicle fields, embeds the images the body asks for as inline
 * attachments, and sends the message over SMTP with the data server's mail settings. Failures
 * are logged, never thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.Alerts.Email
{
    public class EmailNotificationProcessor : BaseNotificationClass
    {
        protected EmailNotificationConfig Config;
        protected EmailTemplateManagerClass TemplateManager;
        protected AllContactInformation AllContacts;
        protected DataServerConfig ServerConfig;

        public EmailNotificationProcessor(DetectionResult dr, VehicleOfInterest vi, EmailNotificationConfig conf, EmailTemplateManagerClass templatemanager, AllContactInformation allcontacts, DataServerConfig serverconfig)
        {
            Result = ObjectCopier.Clone<DetectionResult>(dr);
            VOI = ObjectCopier.Clone<VehicleOfInterest>(vi);
            Config = ObjectCopier.Clone<EmailNotificationConfig>(conf);
            TemplateManager = templatemanager;
            AllContacts = allcontacts;
            ServerConfig = serverconfig;
        }

        public void Start()
        {
            new TrackedThread(new ThreadStart(() => WorkerProcessAlerts())) { Name = "Email Notification Processor" }.Start();
        }

        /// <summary>
        /// Destination addresses separated by "; ", from the source the rule names.
        /// </summary>
        protected string GetDestinationAddresses()
        {
            List<string> addresses = new List<string>();
            switch (Config.AddressListSource)
            {
                case EmailNotificationConfig.EmailAddressListSource.LocalEmailAddressList:
                    addresses.Add(Config.DestinationEmailAddresses);
                    break;
                case EmailNotificationConfig.EmailAddressListSource.VOIShortEmailAddressList:
                    if (VOI != null)
                        addresses.Add(VOI.PrimaryEmail);
                    break;
                case EmailNotificationConfig.EmailAddressListSource.VOIFullEmailAddressList:
                    if (VOI != null)
                    {
                        addresses.Add(VOI.PrimaryEmail);
                        addresses.Add(VOI.SecondaryEmail);
                    }
                    break;
                case EmailNotificationConfig.EmailAddressListSource.ContactList:
                    if (AllContacts != null)
                    {
                        foreach (Guid contact in Config.ContactList)
                        {
                            Contact c = AllContacts.GetContact(contact);
                            if (c != null)
                                addresses.Add(c.Email);
                        }
                        foreach (Guid grp in Config.ContactGroupList)
                        {
                            ContactGroup g = AllContacts.GetContactGroup(grp);
                            if (g == null)
                                continue;
                            foreach (Guid contact in g.Members)
                            {
                                Contact c = AllContacts.GetContact(contact);
                                if (c != null)
                                    addresses.Add(c.Email);
                            }
                        }
                    }
                    break;
            }
            addresses.RemoveAll(a => a == null || a.Trim().Length == 0);
            return string.Join("; ", addresses);
        }

        protected void WorkerProcessAlerts()
        {
            try
            {
                string destination = GetDestinationAddresses();
                if (destination.Length == 0)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Email not sent as there were no email addresses.");
                    return;
                }

                EmailTemplate template = null;
                if (TemplateManager != null)
                {
                    template = TemplateManager.GetTemplate(Config.EmailTemplateGuid);
                    if (template == null)
                        template = TemplateManager.GetTemplate(EmailTemplateManagerClass.DetailTemplateCriminalGuid);
                }
                if (template == null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Email not sent as the email template could not be found.");
                    return;
                }
                // Substitutes go into a copy, not into the manager's shared instance.
                template = ObjectCopier.Clone<EmailTemplate>(template);
                template.ClearSubstitutes();
                template.PopulateSubstituteFields(Result, VOI);

                List<LinkedResource> images = new List<LinkedResource>();
                InsertImage(Result.NumberPlateImage == null ? null : Result.NumberPlateImage.Bitmap, "NUMBERPLATEIMAGE", template, images);
                InsertFrame(Result.DetectionFrame, "FRAME", template, images);
                InsertFrame(Result.PreviousFrame, "FRAMEPREVIOUS", template, images);
                InsertFrame(Result.NextFrame, "FRAMENEXT", template, images);

                if (SendMail(destination, template.GetProcessedSubject(), template.GetProcessedBody(), images, ServerConfig))
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Sent email to: " + destination);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending email notification: " + ex.Message, ex);
            }
        }

        private void InsertFrame(Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> frame, string field, EmailTemplate template, List<LinkedResource> images)
        {
            Image img = frame == null ? null : frame.Bitmap;
            InsertImage(img, field, template, images);
            InsertImage(img, field + "_HALF", template, images, 0.5);
            InsertImage(img, field + "_QUARTER", template, images, 0.25);
        }

        /// <summary>
        /// Only fields used in the body are encoded. A missing image is replaced by the NoImage
        /// resource when it ships, otherwise the field is emptied.
        /// </summary>
        private void InsertImage(Image img, string field, EmailTemplate template, List<LinkedResource> images, double scale = 1.0)
        {
            if (!template.Body.Contains("{" + field + "}"))
                return;

            if (img == null)
            {
                try { img = (Image)LPRCommon.Properties.Resources.ResourceManager.GetObject("NoImage"); }
                catch (Exception) { img = null; }
            }
            if (img == null)
            {
                template.AddSubstitute(field, "");
                return;
            }
            if (scale != 1.0)
                img = ScaleImage(img, scale);

            MemoryStream ms = new MemoryStream(new JpgConversion().ConvertImageToJpg(img, 75));
            LinkedResource resource = new LinkedResource(ms, "image/jpeg");
            resource.ContentId = Guid.NewGuid().ToString();
            images.Add(resource);
            template.AddSubstitute(field, "<img src=\"cid:" + resource.ContentId + "\" />");
        }

        private Image ScaleImage(Image orig, double scale)
        {
            int width = Math.Max(1, (int)(orig.Width * scale));
            int height = Math.Max(1, (int)(orig.Height * scale));
            Bitmap scaled = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(scaled))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.Clear(Color.Black);
                g.DrawImage(orig, 0, 0, width, height);
            }
            return scaled;
        }

        /// <summary>
        /// Sends an HTML message over SMTP with the mail settings of the given configuration
        /// (server, port, login, from address). Addresses may be separated by ';' or ','. Images are
        /// embedded as linked resources referenced by "cid:" in the body. Returns false, after
        /// logging, when sending fails.
        /// </summary>
        public static bool SendMail(string to, string subject, string body, List<LinkedResource> images, DataServerConfig config)
        {
            try
            {
                using (MailMessage msg = new MailMessage())
                using (SmtpClient smtpClient = new SmtpClient(config.Mail_SMTPServerName, config.Mail_SMTPServerPort))
                {
                    if (!string.IsNullOrEmpty(config.Mail_SMTPLoginUser))
                    {
                        smtpClient.UseDefaultCredentials = false;
                        smtpClient.Credentials = new NetworkCredential(config.Mail_SMTPLoginUser, config.Mail_SMTPPassword);
                    }
                    smtpClient.Timeout = 100000;

                    msg.From = new MailAddress(config.Mail_EmailFrom);
                    foreach (string address in to.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (address.Trim().Length > 0)
                            msg.To.Add(address.Trim());
                    }
                    msg.Subject = subject;
                    // A plain-text body first and the HTML view (with its inline images) as the
                    // alternative: mail readers show the HTML, and Mono only sends linked resources
                    // this way.
                    msg.Body = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(body ?? "", "<br\\s*/?>", Environment.NewLine, RegexOptions.IgnoreCase), "<[^>]+>", ""));
                    msg.IsBodyHtml = false;

                    AlternateView htmlView = AlternateView.CreateAlternateViewFromString(body, null, "text/html");
                    if (images != null)
                    {
                        foreach (LinkedResource resource in images)
                            htmlView.LinkedResources.Add(resource);
                    }
                    msg.AlternateViews.Add(htmlView);

                    smtpClient.Send(msg);
                }
                return true;
            }
            catch (Exception ex)
            {
                string details = "To:" + to + Environment.NewLine + "Subject:" + subject + Environment.NewLine + "Server:" + config.Mail_SMTPServerName + ":" + config.Mail_SMTPServerPort;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending email: " + ex.Message, ex, details);
                return false;
            }
        }
    }
}
