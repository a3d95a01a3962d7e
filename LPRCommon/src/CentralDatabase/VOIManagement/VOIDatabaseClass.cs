/*
 * Base class for a vehicle-of-interest database backend. Subclasses supply start-up, shutdown,
 * plate queries, search and statistics, while this class holds the server and the active database
 * record they share. The permission checks pass the active database to the server, and they answer
 * false or an empty list when no database is set. Change notifications build HTML messages and
 * send them on a background thread through SendEmail. SendEmail reads SMTP settings from the
 * server configuration on each call, logs any failure and then returns false.
 */
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Types;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Threading;

namespace LPRCommon.CentralDatabase.VOIManagement
{
    public abstract class VOIDatabaseClass
    {
        /// <summary>
        /// The server whose Database, Configuration and permission checks the methods below call.
        /// It is assigned in the constructor.
        /// </summary>
        protected internal CentralDatabaseServerClass CDBServer;
        /// <summary>
        /// The record of the database this instance serves. Name, GUID and DatabaseID read it
        /// without a null check, so they need it set. The permission methods instead treat null as
        /// no access.
        /// </summary>
        protected VOIDatabase ActiveVOIDatabase;


        public abstract void Start(VOIDatabase voi_db = null);
        public abstract void Shutdown();

        public abstract List<VOI> QueryVOI(PlateQuery query, ActiveSiteClass site);
        public abstract List<VOI> QueryVOI(PlateQuery query, User user);
        public abstract WSVOISearchResultList FindVOI(WSVOISearch query, User user);
        public abstract WSDashboardVOIDatabaseStatus GetStats();

        public String Name { get { return ActiveVOIDatabase.Name; } }
        public String GUID { get { return ActiveVOIDatabase.GUID; } }
        public Int64 DatabaseID { get { return ActiveVOIDatabase.DatabaseID; } }
        public VOIDatabaseClass(CentralDatabaseServerClass server, VOIDatabase voi_db)
        {
            CDBServer = server;
            ActiveVOIDatabase = voi_db;
        } 

        public void SendChangeNotificationEmails(VOI voi)
        {
            // This check runs before the thread is created, so no thread starts when neither
            // notification is enabled.
            if(ActiveVOIDatabase.NotifyCreatorOfChanges || ActiveVOIDatabase.NotifyCustodiansOfChanges)
            {

                // Sending runs on a TrackedThread so the caller returns at once. Each send can
                // block for up to the client timeout set in SendEmail, and failures are only
                // logged.
                new TrackedThread(() => 
                {
                    // A CreatorID of zero or below is never looked up, so only positive IDs reach
                    // GetObject.
                    if (ActiveVOIDatabase.NotifyCreatorOfChanges && voi.CreatorID>0)
                    {
                        //Email Creator:
                        var user = CDBServer.Database.GetObject<User>(null, voi.CreatorID);
                        // If the user is missing or has no contact address, the creator mail is
                        // skipped without logging.
                        if (user != null && user.ContactEmail != null)
                        {
                            string body = @"
<html>
<body>
Dear LPR Vault User<br/>
<br/>
The Vehicle of Interest '" + voi.NumberPlate + "' in database '" + ActiveVOIDatabase.Name + @"' has been updated.
<br/>
Regards<br/>
LPR Vault Team<br/>
</body>
</html>
";
                            if (!SendEmail(user.ContactEmail, "VOI Update", body))
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send email to VOI creator.");
                            }
                        }
                    }

                    // This runs whether or not the creator mail was sent. All custodians share one
                    // message.
                    if (ActiveVOIDatabase.NotifyCustodiansOfChanges)
                    {
                        string body = @"
<html>
<body>
Dear Custodian<br/>
<br/>
The Vehicle of Interest '" + voi.NumberPlate + "' in database '" + ActiveVOIDatabase.Name + @"' has been updated.
<br/>
Regards<br/>
LPR Vault Team<br/>
</body>
</html>
";
                        // The custodian addresses go in as one string. MailAddressCollection.Add
                        // in SendEmail accepts a comma-separated list, so several custodians can
                        // receive the same message.
                        if(!SendEmail(ActiveVOIDatabase.CustodianEmailAddresses, "VOI Update", body))
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send email to custodians for database '" + ActiveVOIDatabase.Name + "':" + ActiveVOIDatabase.CustodianEmailAddresses);
                        }
                        
                    }
                }) { Name = "Email Custodians/Creator of " + voi.NumberPlate + " in database " + ActiveVOIDatabase.Name }.Start();
            }            
        }

        public bool IsVOIVerificationRequired
        {
            get
            {
                return ActiveVOIDatabase.VerifyVOIs;
            }
        }

        /// <summary>
        /// The parameter is the site's GUID and hides the GUID property. The decision itself is
        /// made by the database record.
        /// </summary>
        public bool CanSiteQueryDatabase(String GUID)
        {
            if (ActiveVOIDatabase == null)
                return false;
            return ActiveVOIDatabase.CanSiteQueryDatabase(GUID);
        }

        /// <summary>
        /// Same result as HasPermission(user, QueryPlate).
        /// </summary>
        public bool CanUserQueryDatabase(User user)
        {
            if (ActiveVOIDatabase == null)
                return false;
            return CDBServer.HasPermission(user, ActiveVOIDatabase, VOIDatabase.PermissionsEnum.QueryPlate);
        }

        public bool HasPermission(User user,VOIDatabase.PermissionsEnum permission)
        {
            if (ActiveVOIDatabase == null)
                return false;
            return CDBServer.HasPermission(user, ActiveVOIDatabase, permission);
        }

        /// <summary>
        /// Overload for callers that hold only a user ID. It follows the same null rule as the User
        /// overload.
        /// </summary>
        public bool HasPermission(long UserID, VOIDatabase.PermissionsEnum permission)
        {
            if (ActiveVOIDatabase == null)
                return false;

            return CDBServer.HasPermission(UserID, ActiveVOIDatabase, permission);
        }

        /// <summary>
        /// Returns a new empty list rather than null when no database is active, so callers can
        /// enumerate the result directly.
        /// </summary>
        public List<string> GetPermissions(User user)
        {
            if (ActiveVOIDatabase == null)
                return new List<string>();

            return CDBServer.GetPermissions(user, ActiveVOIDatabase);
        }

        /// <summary>
        /// Returns true only when client.Send completes without throwing. Any exception, such as a
        /// malformed address or unset configuration, is logged and gives false.
        /// </summary>
        protected bool SendEmail(String address, String subject, String body)
        {
            try
            {
                // Set up a SMTP Server                
                System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
                // Credentials are read from the configuration on every call, so a changed login
                // applies to the next email.
                System.Net.NetworkCredential SMTPUserInfo = new System.Net.NetworkCredential(CDBServer.Configuration.SMTPLoginUser, CDBServer.Configuration.SMTPPassword);

                client.Host = CDBServer.Configuration.SMTPServerName;
                client.UseDefaultCredentials = false;
                client.Credentials = SMTPUserInfo;

                // 5 * 60 * 1000 = 300000 milliseconds, a five-minute limit on the send.
                client.Timeout = 5 * 60 * 1000;
                // The port is fixed at 587 regardless of configuration.
                client.Port = 587;

                MailMessage message = new MailMessage();

                // The configured reply-to address is used as the sender.
                MailAddress fromAddress = new MailAddress(CDBServer.Configuration.SMTPReplyToAddress);
                message.From = fromAddress;

                message.Subject = subject;
                message.IsBodyHtml = true;
                // Trim removes surrounding whitespace. The string is then parsed by
                // MailAddressCollection.Add, which also accepts comma-separated addresses.
                message.To.Add(address.Trim());

                // The body travels only as an HTML alternate view, because message.Body is never
                // assigned.
                AlternateView avHtml = AlternateView.CreateAlternateViewFromString(body, null, System.Net.Mime.MediaTypeNames.Text.Html);
                message.AlternateViews.Add(avHtml);


                client.Send(message);

                return true;
            }
            catch (Exception ex)
            {
                // Recipient, subject and body are joined into one text block that is logged with
                // the exception.
                String data = "To:" + address + Environment.NewLine;
                data += "Subject:" + subject;
                data += "Body:" + body;

                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending email: " + ex.Message, ex, data);
                // Walks the inner-exception chain so wrapped transport errors are logged too, each
                // on its own indented line.
                ex = ex.InnerException;
                while (ex != null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "  " + ex.Message);
                    ex = ex.InnerException;
                }
            }
            return false;
        }
    }
}
