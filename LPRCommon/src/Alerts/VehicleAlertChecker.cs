/*
 * Decides which configured notifications fire for each licence-plate detection, and dispatches
 * them. CheckNumberPlate matches a detection against the cached vehicles-of-interest list by
 * exact, encoded or wildcard plate, records each match in the database, and then runs
 * ProcessAlerts on a background thread. The verification entry points run ProcessAlerts again for
 * a stored detection, optionally limited to named notifications. ProcessAlerts copies the
 * notification list under the configuration lock, filters each entry, and hands it to a
 * type-specific Process method that first applies CheckNotificationConditions. The popup
 * processor, Bosch bridge manager, SMS engines and per-port Nuuo servers live for the whole object
 * and are shared across detections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Drawing;
using LPRCommon.VideoSource.Nuuo;
using LPRCommon.Alerts.Email;
using LPRCommon.Alerts.PhpBB;
using LPRCommon.Alerts.JustPark;
using LPRCommon.Alerts.IndigoVision;
using LPRCommon.Alerts.Camera;
using LPRCommon.Alerts.Bosch;
using LPRCommon.Alerts.TelegramNotification;

using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Alerts.SMS;
using LPRCommon.Alerts.Milestone;
using LPRCommon.Alerts.Unicode;
using LPRCommon.Alerts.GateKeeper;
using LPRCommon.DataServer;
using LPRCommon.DataServer.RemoteCommunication;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Alerts
{
    /// <summary>
    /// Holds the shared state that every detection is checked against and owns the long-lived
    /// notification workers. The constructor must run before any other member, and Shutdown asks
    /// those workers to stop.
    /// </summary>
    public class VehicleAlertChecker
    {
        /// <summary>
        /// Configuration taken from the data server; its Notifications list is read under the
        /// object returned by GetSynchronisationObject.
        /// </summary>
        protected DataServerConfig Configuration;

        protected EmailTemplateManagerClass EmailTemplateManager;
        protected PhpBBTemplateManagerClass ForumTemplateManager;
        protected SMSEngineBulkSMS BulkSMSEngine;
        protected SMSEngineClickatell ClickatellSMSEngine;

        protected BRDBridgeClientManagementClass BVMSConnectionManager;
        public DataServerRemoteControlClass DataServerRemoteConnection;
        /// <summary>
        /// One metadata server per TCP port, created on first use by GetNuuoTCPServer and stopped
        /// in Shutdown.
        /// </summary>
        protected SortedList<int, NuuoTCPMetaDataServer> NuuoTcpServers;
        /// <summary>
        /// Replaced as a whole list by UpdateVehiclesOfInterest, and used as the lock object by
        /// CheckNumberPlate and VerificationVehicleAlert while they walk it.
        /// </summary>
        protected List<VehicleOfInterest> VehiclesOfInterestList;
        protected DetectionDatabase Database;
        /// <summary>
        /// Long-lived popup worker, started in the constructor; popup, Unicode and Seldelor rules
        /// and the verification calls all route through it.
        /// </summary>
        protected PopupNotificationProcessor PopupProcessor;
        /// <summary>
        /// Contacts and contact groups used to resolve the recipient GUIDs of SMS rules; it is
        /// loaded by RefreshFromDatabase.
        /// </summary>
        protected AllContactInformation AllContacts;
        /// <summary>
        /// Plates for which ProcessAlerts sends nothing at all; it is loaded by
        /// RefreshFromDatabase.
        /// </summary>
        protected List<IgnoreVehicle> IgnoreVehicleList;

        protected bool _bUpdateVehicleOfInterest = true;
        public DataServerClass DataServer;

        /// <summary>
        /// Copied onto each Unicode plate checker when it is created, so a change affects only
        /// detections dispatched after it.
        /// </summary>
        public bool SeldelorAutoConfirmation { get; set; }

        /// <summary>
        /// The order here matters. Configuration and Database come from the data server first
        /// because the loaders below use them. The popup processor exists before any alert can
        /// reach it. RefreshFromDatabase runs synchronously, so the contacts and ignore list are
        /// set before the constructor returns.
        /// </summary>
        public VehicleAlertChecker(DataServerClass dataserver)
        {
            DataServer = dataserver;
            EmailTemplateManager = DataServer.EmailTemplateManager;
            ForumTemplateManager = DataServer.PhpBBTemplateManager;
            Configuration = DataServer.Configuration;
            DataServerRemoteConnection = DataServer.RemoteMonitorManager;
            Database = DataServer.Database;

            // An empty list is in place right away. UpdateVehiclesOfInterest fills it on a
            // background thread, so detections checked before that thread finishes match no
            // vehicle.
            VehiclesOfInterestList = new List<VehicleOfInterest>();
            NuuoTcpServers = new SortedList<int, NuuoTCPMetaDataServer>();

            PopupProcessor = new PopupNotificationProcessor(this);
            PopupProcessor.Start();

            UpdateVehiclesOfInterest();

            // Creates and starts a Nuuo metadata server on port 4000 ahead of time; rules with
            // other ports get their servers on first use.
            GetNuuoTCPServer(4000);

            RefreshFromDatabase();

            // Both SMS engines are built on first use inside their Process methods, with the
            // credentials configuration holds at that moment.
            BulkSMSEngine = null;
            ClickatellSMSEngine = null;

            BVMSConnectionManager = new BRDBridgeClientManagementClass(Configuration.BoschPOSBridges);
            BVMSConnectionManager.Start();

            SeldelorAutoConfirmation = false;
        }

        /// <summary>
        /// Asks the bridge manager, the popup processor and every Nuuo server to stop. Processor
        /// objects already started for individual alerts are not tracked here.
        /// </summary>
        public void Shutdown()
        {
            BVMSConnectionManager.RequestStop();

            PopupProcessor.RequestStop();

            foreach (var tcpServer in NuuoTcpServers)
            {
                tcpServer.Value.RequestStop();
            }
        }

        /// <summary>
        /// Reloads all vehicles of interest on a named background thread and returns at once. If
        /// the database call throws, the error is logged and the previous list stays in place.
        /// </summary>
        public void UpdateVehiclesOfInterest()
        {
            var readVOIListThread = new TrackedThread(new ThreadStart(() =>
            {
                lock (VehiclesOfInterestList)
                {
                    try
                    {
                        // The fetched list replaces the field rather than being merged into it, so
                        // vehicles removed from the database disappear here too.
                        VehiclesOfInterestList = Database.GetVehiclesOfInterest(null, null, false);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error loading vehicles of interest: ", ex);
                    }
                }
            })) { Name = "Update vehicle of interest" };
            readVOIListThread.Start();
        }

        /// <summary>
        /// Builds a built-in template for the names "short" and "long", matched without regard to
        /// case. The "long" body also carries a {FRAME} placeholder. Any other name gives an
        /// EmailTemplate with no subject or body set.
        /// </summary>
        protected EmailTemplate GetEmailTemplate(string templatename)
        {
            EmailTemplate et = new EmailTemplate();
            switch (templatename.ToLower())
            {
                case "short":
                    et.Subject = "LPR: {LEVEL} {NUMBERPLATE} {CAMERANAME}";
                    et.Body = "<html><body>Licence plate detected: <br>Level:{LEVEL} <br>Date:{DETECTIONDATE}<br>Plate:{NUMBERPLATE}<br>Camera:{CAMERANAME}<br>Notes:{NOTES}";
                    break;
                case "long":
                    et.Subject = "LPR: {LEVEL} {NUMBERPLATE} {CAMERANAME}";
                    et.Body = "<html><body>Licence plate detected: <br>Level:{LEVEL} <br>Date:{DETECTIONDATE}<br>{FRAME}<br>Plate:{NUMBERPLATE}<br>Camera:{CAMERANAME}<br>Notes:{NOTES}";
                    break;
            }
            return et;
        }

        /// <summary>
        /// Loads the contacts and ignore list again from the database. It runs synchronously,
        /// unlike UpdateVehiclesOfInterest.
        /// </summary>
        public void RefreshFromDatabase()
        {
            AllContacts = Database.GetAllContactInformation();
            IgnoreVehicleList = Database.GetIgnoreVehicles();
        }


        /// <summary>
        /// Posts the detection as a multipart form to another data server. It returns false when
        /// the rule's conditions fail, and otherwise returns the rule's stop flag whether or not
        /// the post succeeded.
        /// </summary>
        protected bool ProcessDataServerNotification(DetectionResult dr, VehicleOfInterest vi, DataServerNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            string destURL = "http://" + conf.ServerName;
            if ((conf.Port != 80) && (conf.Port != 0))
                destURL = destURL + ":" + conf.Port.ToString();

            destURL = destURL + "/lpr/rentetra";

            // Points are joined as "x,y" pairs separated by "|". For example, (10,20) and (30,40)
            // give "10,20|30,40". Invariant culture keeps "." as the decimal separator on any
            // system locale.
            string NumberPlatePolygonString = "";
            for (int i = 0; i < dr.NumberPlatePolygon.Count; i++)
            {
                if (i > 0)
                    NumberPlatePolygonString = NumberPlatePolygonString + "|";
                NumberPlatePolygonString = NumberPlatePolygonString + dr.NumberPlatePolygon[i].X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + dr.NumberPlatePolygon[i].Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // The bounding box is sent as four space-separated values in the order left, top,
            // right, bottom.
            string NumberPlateBoundingBoxString = dr.NumberPlateBoundingBox.Left.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + dr.NumberPlateBoundingBox.Top.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + dr.NumberPlateBoundingBox.Right.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + dr.NumberPlateBoundingBox.Bottom.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Each detection field becomes a named text part. These lines sit outside the try
            // block below, so an exception while building a part goes up to ProcessAlerts, which
            // logs it and moves on to the next rule.
            MultipartFormDataContent form = new MultipartFormDataContent();

            form.Add(new StringContent(conf.Username), "Username");
            form.Add(new StringContent(conf.Password), "Password");

            form.Add(new StringContent(dr.NumberPlate), "NumberPlate");
            form.Add(new StringContent(dr.CountryCode), "CountryCode");

            form.Add(new StringContent(dr.TrendX.ToString()), "TrendX");
            form.Add(new StringContent(dr.TrendY.ToString()), "TrendY");

            form.Add(new StringContent(dr.LPRServerName), "LPRServerName");
            form.Add(new StringContent(dr.CameraName), "CameraName");
            form.Add(new StringContent(dr.CameraID), "CameraID");
            form.Add(new StringContent(dr.CameraP1), "CameraP1");
            form.Add(new StringContent(dr.CameraP2), "CameraP2");

            form.Add(new StringContent(dr.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)), "Latitude");
            form.Add(new StringContent(dr.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)), "Longitude");
            form.Add(new StringContent(dr.ConfidenceLevel.ToString()), "ConfidenceLevel");
            // The time is sent in the fixed pattern "yyyy.MM.dd HH.mm.ss", so the receiver can
            // parse it whatever the local culture is.
            form.Add(new StringContent(dr.DetectionTime.ToString("yyyy.MM.dd HH.mm.ss", System.Globalization.CultureInfo.InvariantCulture)), "DetectionTime");

            form.Add(new StringContent(NumberPlatePolygonString), "NumberPlatePolygon");
            form.Add(new StringContent(NumberPlateBoundingBoxString), "NumberPlateBoundingBox");

            form.Add(new StringContent(dr.XMLExtra), "XMLExtra");


            // Up to three JPEG frames are attached as file parts named FRAME, PREVIOUSFRAME and
            // NEXTFRAME. A frame that is null is simply left out of the form.
            byte[] content = dr.DetectionFrameJPG;
            if (content != null)
            {

                ByteArrayContent FileContent = new ByteArrayContent(content);
                FileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                FileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
                FileContent.Headers.ContentDisposition.Name = "FRAME";
                FileContent.Headers.ContentDisposition.FileName = "frame.jpg";

                form.Add(FileContent);
            }

            content = null;
            content = dr.PreviousFrameJPG;
            if (content != null)
            {

                ByteArrayContent FileContent = new ByteArrayContent(content);
                FileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                FileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
                FileContent.Headers.ContentDisposition.Name = "PREVIOUSFRAME";
                FileContent.Headers.ContentDisposition.FileName = "previous_frame.jpg";

                form.Add(FileContent);
            }

            content = null;
            content = dr.NextFrameJPG;
            if (content != null)
            {

                ByteArrayContent FileContent = new ByteArrayContent(content);
                FileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                FileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
                FileContent.Headers.ContentDisposition.Name = "NEXTFRAME";
                FileContent.Headers.ContentDisposition.FileName = "next_frame.jpg";

                form.Add(FileContent);
            }

            content = null;


            HttpClient httpClient = new HttpClient();

            try
            {
              
                // Reading Result blocks the calling alert thread until the post completes or
                // fails. Any status other than 200 is logged, but the rule still counts as
                // handled.
                HttpResponseMessage message = httpClient.PostAsync(destURL, form).Result;
                if (message.StatusCode != HttpStatusCode.OK)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to post to the dataserver.");
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send data to Data Server: " + conf.ServerName);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
            }

            // Disposed after the try block, so the form and client are released on both the
            // success and the failure path.
            form.Dispose();
            httpClient.Dispose();

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Queues the detection with the popup processor, together with the verification details
        /// from CheckNumberPlate. The verification paths pass null for those details.
        /// </summary>
        protected bool ProcessPopupNotification(DetectionResult dr, VehicleOfInterest vi, PopupNotificationConfig conf, VehicleVerificationDetails vvd)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            PopupProcessor.AddNewNotification(vi, dr, conf, vvd, false);

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Turns null into an empty string and returns any other input unchanged.
        /// </summary>
        protected string ValidPostString(string input)
        {
            if (input == null)
                return "";
            return input;
        }

        /// <summary>
        /// Hands the detection to an HTTP POST processor and calls Start on it. When conditions
        /// fail it returns false, so ProcessAlerts goes on to the next rule.
        /// </summary>
        protected bool ProcessHttpPostNotification(DetectionResult dr, VehicleOfInterest vi, HttpPostNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            bool bContinue = false;
            if (conf != null)
                bContinue = true;
            if (conf.Server != null)
                bContinue = true;
            if (conf.Server.Length > 0)
                bContinue = true;

            if (bContinue)
            {
                HTTPPostProcessorClass HTTPPostProcessor = new HTTPPostProcessorClass(dr, vi, conf);
                HTTPPostProcessor.Start();
            }

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Hands the detection to an HTTP GET processor and calls Start on it. The returned value
        /// follows the same stop-flag rule as the other Process methods.
        /// </summary>
        protected bool ProcessHttpGetNotification(DetectionResult dr, VehicleOfInterest vi, HttpGetNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            HTTPGetProcessorClass HTTPGetProcessor = new HTTPGetProcessorClass(dr, vi, conf);
            HTTPGetProcessor.Start();

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Sends the detection to the Nuuo metadata server for the rule's port. The server is
        /// created and started if none is listening on that port yet.
        /// </summary>
        protected bool ProcessNuuoNotification(DetectionResult dr, VehicleOfInterest vi, NuuoNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            NuuoTCPMetaDataServer tcpServer = GetNuuoTCPServer(conf.Port);
            tcpServer.AddNewNotification(vi, dr, conf);

            return conf.StopProcessingAfterThisRule;
        }


        /// <summary>
        /// Only checks the conditions. When they pass it returns the stop flag without sending
        /// anything, so a matching rule of this type can still end rule processing.
        /// </summary>
        protected bool ProcessXMPPNotification(DetectionResult dr, VehicleOfInterest vi, XMPPNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Returns the codec whose FormatID equals the requested format's GUID, or null if no
        /// installed codec matches.
        /// </summary>
        private System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {


            System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();


            foreach (System.Drawing.Imaging.ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new bitmap with each dimension multiplied by scale and truncated. For example,
        /// 640x480 at 0.5 gives 320x240. The background is cleared to black before drawing and
        /// high-quality interpolation is used; the original image is left untouched.
        /// </summary>
        private Image ScaleImage(Image orig, double scale)
        {

            int width = (int)(orig.Width * scale);
            int height = (int)(orig.Height * scale);

            Bitmap scaledBitmap = new Bitmap(width, height);
            Graphics scaledGraphics = Graphics.FromImage(scaledBitmap);

            scaledGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            scaledGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            scaledGraphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            scaledGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            scaledGraphics.Clear(Color.Black);
            scaledGraphics.DrawImage(orig, 0, 0, width, height);

            return scaledBitmap;

        }

        /// <summary>
        /// Embeds an image in an HTML email as an inline resource. Nothing is done when the body
        /// has no "{field}" placeholder, which avoids encoding images nobody will see.
        /// </summary>
        private void InsertImageIntoEmail(Image img, string field, EmailTemplate template, List<System.Net.Mail.LinkedResource> emailResources, double scale = 1)
        {

            if (!template.Body.Contains("{" + field + "}"))
            {
                return;
            }

            // JPEG quality 75 on the encoder's 0–100 scale.
            long quality = 75;

            System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo;
            System.Drawing.Imaging.Encoder myEncoder;
            System.Drawing.Imaging.EncoderParameter myEncoderParameter;
            System.Drawing.Imaging.EncoderParameters myEncoderParameters;

            myImageCodecInfo = GetEncoder(System.Drawing.Imaging.ImageFormat.Jpeg);
            myEncoder = System.Drawing.Imaging.Encoder.Quality;

            myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);

            myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(myEncoder, quality);
            myEncoderParameters.Param[0] = myEncoderParameter;

            // A missing image is replaced by the built-in NoImage resource, so the placeholder is
            // still filled.
            if (img == null)
            {
                img = LPRCommon.Properties.Resources.NoImage;
            }

            if (scale != 1.0)
            {
                img = ScaleImage(img, scale);
            }

            MemoryStream ms = new MemoryStream();
            img.Save(ms, myImageCodecInfo, myEncoderParameters);

            // Rewound so the linked resource reads the JPEG from its first byte rather than from
            // the end of the stream.
            ms.Position = 0;
            System.Net.Mail.LinkedResource resource = new System.Net.Mail.LinkedResource(ms);
            // A fresh GUID gives each embedded image a unique content ID. The img tag below refers
            // to it through "cid:", and the caller must attach emailResources for the reference to
            // resolve.
            resource.ContentId = Guid.NewGuid().ToString();
            resource.ContentType = new System.Net.Mime.ContentType("image/jpeg");

            template.AddSubstitute(field, "<img src=\"cid:" + resource.ContentId + "\" />");
            emailResources.Add(resource);

        }

        /// <summary>
        /// Passes the detection, contacts and configuration to an email processor and calls Start
        /// on it.
        /// </summary>
        protected bool ProcessEmailNotification(DetectionResult dr, VehicleOfInterest vi, EmailNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            EmailNotificationProcessor EmailProcessor = new EmailNotificationProcessor(dr, vi, conf, EmailTemplateManager, AllContacts, Configuration);
            EmailProcessor.Start();

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Builds a recipient list from one of four sources, fills in the message template, and
        /// sends the result through the shared BulkSMS engine. Empty recipients or an empty message
        /// only log a warning, and the rule's stop flag is returned either way.
        /// </summary>
        protected bool ProcessBulkSMSNotification(DetectionResult dr, VehicleOfInterest vi, BulkSMSNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            string destinationCellList = "";
            switch (conf.AddressListSource)
            {
                case BulkSMSNotificationConfig.BulkSMSListSource.LocalCellAddressList:
                    destinationCellList = conf.DestinationCellNumbers;
                    break;
                // The vehicle's primary and secondary email fields serve directly as the
                // destination string for these two sources. When there is no vehicle, the list is
                // empty.
                case BulkSMSNotificationConfig.BulkSMSListSource.VOIPrimaryEmailAddressList:
                    destinationCellList = (vi != null) ? vi.PrimaryEmail : "";
                    break;
                case BulkSMSNotificationConfig.BulkSMSListSource.VOISecondaryEmailAddressList:
                    destinationCellList = (vi != null) ? vi.SecondaryEmail : "";
                    break;
                // Cell numbers of the listed contacts, then of every member of each listed group,
                // joined with "; ". Contact IDs that do not resolve add no number.
                case BulkSMSNotificationConfig.BulkSMSListSource.ContactList:
                    destinationCellList = "";
                    foreach (Guid contact in conf.ContactList)
                    {
                        if (destinationCellList.Length > 0)
                            destinationCellList += "; ";

                        Contact thisContact = AllContacts.GetContact(contact);
                        if (thisContact != null)
                            destinationCellList += thisContact.CellPhone;
                    }

                    foreach (Guid grp in conf.ContactGroupList)
                    {
                        foreach (Guid contact in AllContacts.GetContactGroup(grp).Members)
                        {
                            if (destinationCellList.Length > 0)
                                destinationCellList += "; ";

                            Contact thisContact = AllContacts.GetContact(contact);
                            if (thisContact != null)
                                destinationCellList += thisContact.CellPhone;
                        }
                    }
                    break;
            }


            if (destinationCellList.Length > 0)
            {
                if (conf.Message.Length > 0)
                {
                    // Replaces the detection and vehicle fields in the configured message before
                    // sending.
                    SubstituteTemplateBaseClass SubstituteTemplate = new SubstituteTemplateBaseClass();
                    string messageString = SubstituteTemplate.ReplaceFields(conf.Message, dr, vi);
                    // Created once and then reused, so credential changes in configuration reach
                    // it only after this object is recreated.
                    if (BulkSMSEngine == null)
                    {
                        BulkSMSEngine = new SMSEngineBulkSMS();
                        BulkSMSEngine.Username = Configuration.BulkSMS_Username;
                        BulkSMSEngine.URL = Configuration.BulkSMS_URL;
                        BulkSMSEngine.Password = Configuration.BulkSMS_Password;
                        BulkSMSEngine.SMSSendComplete += new SMSEngineClass.SMSSendCompleteHandler(BulkSMSEngine_SMSSendComplete);
                    }

                    if (BulkSMSEngine != null)
                    {
                        // The send is asynchronous. Its outcome arrives later through
                        // BulkSMSEngine_SMSSendComplete, so the debug line below records only that
                        // the send was started.
                        BulkSMSEngine.SendMessageAsync(messageString, destinationCellList);

                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Sent SMS to: " + destinationCellList);
                    }
                    else
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "BulkSMSEngine not initialised.");
                }
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "SMS not sent as there was no message specified.");
            }
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "SMS not sent as there were no cell phone numbers.");

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Completion callback for BulkSMS sends: it logs failure as an error and success at debug
        /// level, each with the engine's message.
        /// </summary>
        void BulkSMSEngine_SMSSendComplete(bool success, string Message)
        {
            if (!success)
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending SMS.", null, Message);
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Sending SMS succeeded.", null, Message);

        }

        /// <summary>
        /// Works like the BulkSMS rule but through the Clickatell engine, which also needs an API
        /// ID. For contact sources, only contacts whose cell number is not blank after trimming are
        /// added.
        /// </summary>
        protected bool ProcessClickatellSMSNotification(DetectionResult dr, VehicleOfInterest vi, ClickatellSMSNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            string destinationCellList = "";
            switch (conf.AddressListSource)
            {
                case ClickatellSMSNotificationConfig.ClickatellListSource.LocalCellAddressList:
                    destinationCellList = conf.DestinationCellNumbers;
                    break;
                case ClickatellSMSNotificationConfig.ClickatellListSource.VOIPrimaryEmailAddressList:
                    destinationCellList = (vi != null) ? vi.PrimaryEmail : "";
                    break;
                case ClickatellSMSNotificationConfig.ClickatellListSource.VOISecondaryEmailAddressList:
                    destinationCellList = (vi != null) ? vi.SecondaryEmail : "";
                    break;
                case ClickatellSMSNotificationConfig.ClickatellListSource.ContactList:
                    destinationCellList = "";
                    foreach (Guid contact in conf.ContactList)
                    {
                        Contact thisContact = AllContacts.GetContact(contact);
                        if (thisContact != null)
                            if (thisContact.CellPhone.Trim().Length > 0)
                            {
                                if (destinationCellList.Length > 0)
                                    destinationCellList += "; ";
                                destinationCellList += thisContact.CellPhone;
                            }
                    }
                    foreach (Guid grp in conf.ContactGroupList)
                    {
                        foreach (Guid contact in AllContacts.GetContactGroup(grp).Members)
                        {
                            Contact thisContact = AllContacts.GetContact(contact);
                            if (thisContact != null)
                                if (thisContact.CellPhone.Trim().Length > 0)
                                {
                                    if (destinationCellList.Length > 0)
                                        destinationCellList += "; ";
                                    destinationCellList += thisContact.CellPhone;
                                }
                        }
                    }
                    break;
            }


            if (destinationCellList.Length > 0)
            {
                if (conf.Message.Length > 0)
                {
                    SubstituteTemplateBaseClass SubstituteTemplate = new SubstituteTemplateBaseClass();
                    string messageString = SubstituteTemplate.ReplaceFields(conf.Message, dr, vi);
                    if (ClickatellSMSEngine == null)
                    {
                        ClickatellSMSEngine = new SMSEngineClickatell();
                        ClickatellSMSEngine.Username = Configuration.Clickatell_Username;
                        ClickatellSMSEngine.ApiID = Configuration.Clickatell_API_ID;
                        ClickatellSMSEngine.URL = Configuration.Clickatell_URL;
                        ClickatellSMSEngine.Password = Configuration.Clickatell_Password;
                        ClickatellSMSEngine.SMSSendComplete += new SMSEngineClass.SMSSendCompleteHandler(ClickatellSMSEngine_SMSSendComplete);
                    }
                    if (ClickatellSMSEngine != null)
                    {
                        ClickatellSMSEngine.SendMessageAsync(messageString, destinationCellList);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Sent SMS to: " + destinationCellList);
                    }
                    else
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ClickatellSMSEngine not initialised.");
                }
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "SMS not sent as there was no message specified.");
            }
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "SMS not sent as there were no cell phone numbers.");

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Completion callback for Clickatell sends, with the same logging as the BulkSMS callback.
        /// </summary>
        void ClickatellSMSEngine_SMSSendComplete(bool success, string Message)
        {
            if (!success)
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending SMS.", null, Message);
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Sending SMS succeeded.", null, Message);

        }

        /// <summary>
        /// Hands the detection to a JustPark processor and calls Start on it.
        /// </summary>
        protected bool ProcessJustParkNotification(DetectionResult dr, VehicleOfInterest vi, JustParkNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            JustParkNotificationProcessor JustParkProcessor = new JustParkNotificationProcessor(dr, vi, conf);
            JustParkProcessor.Start();

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Hands the detection to a camera processor and calls Start on it.
        /// </summary>
        protected bool ProcessCameraNotification(DetectionResult dr, VehicleOfInterest vi, CameraNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            CameraNotificationProcessor CameraProcessor = new CameraNotificationProcessor(dr, vi, conf);
            CameraProcessor.Start();

            return conf.StopProcessingAfterThisRule;
        }


        /// <summary>
        /// Hands the detection, together with the shared Bosch bridge connections, to a BVMS
        /// notification object and calls Start on it.
        /// </summary>
        protected bool ProcessBVMSNotification(DetectionResult dr, VehicleOfInterest vi, BVMSNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            BVMSNotificationClass BVMSProcessor = new BVMSNotificationClass(BVMSConnectionManager, dr, vi, conf);
            BVMSProcessor.Start();

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Only plate results are considered; any other result type makes this rule return false
        /// before its conditions are even checked.
        /// </summary>
        protected bool ProcessUnicodeNotification(DetectionResult dr, VehicleOfInterest vi, ZonkeUnicodeNotificationConfig conf)
        {
            if (dr.DetectionResultType != DetectionResult.DetectionResultTypeEnum.LPRPlateResult)
            {
                return false;
            }
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            var Processor = new ZonkeUnicodePlateCheckerAlertClass(dr, vi, conf, this, Database, PopupProcessor);
            // Takes the current auto-confirmation setting at dispatch time.
            Processor.SeldelorAutoConfirmation = SeldelorAutoConfirmation;
            Processor.Start();

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Like the Unicode rule, this one is limited to plate results and shares the database and
        /// popup processor with its checker.
        /// </summary>
        protected bool ProcessSeldelorHttpNotification(DetectionResult dr, VehicleOfInterest vi, SeldelorHttpNotificationConfig conf)
        {
            if (dr.DetectionResultType != DetectionResult.DetectionResultTypeEnum.LPRPlateResult)
            {
                return false;
            }
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            var Processor = new UnicodeHttpPlateCheckerAlertClass(dr, vi, conf, this, Database, PopupProcessor);
            Processor.Start();

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Hands the detection to a Telegram processor that runs on the data server's task
        /// scheduler.
        /// </summary>
        protected bool ProcessTelegramNotification(DetectionResult dr, VehicleOfInterest vi, TelegramNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            TelegramNotificationProcessorClass TelegramProcessor = new TelegramNotificationProcessorClass(dr, vi, conf, DataServer.TaskScheduler);
            TelegramProcessor.Start();

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Looks up the forum configuration whose GUID matches the rule. If none matches, the error
        /// is logged and the stop flag is still returned.
        /// </summary>
        protected bool ProcessPhpBBNotification(DetectionResult dr, VehicleOfInterest vi, PhpBBNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            int ForumIndex = Configuration.PhpBBForums.FindIndex(f => f.GUID == conf.ForumGUID);
            if (ForumIndex != -1)
            {
                PhpBBNotificationProcessor PhpBBProcessor = new PhpBBNotificationProcessor(dr, vi, conf, ForumTemplateManager, Configuration.PhpBBForums[ForumIndex]);
                PhpBBProcessor.Start();
            }
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to find the forum configuration to post message.");

            return conf.StopProcessingAfterThisRule;
        }

        /// <summary>
        /// Hands the detection to a Milestone event processor and calls Start on it.
        /// </summary>
        protected bool ProcessMilestoneEventNotification(DetectionResult dr, VehicleOfInterest vi, MilestoneEventNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            MilestoneEventNotificationProcessorClass MilestoneEventNotificationProcessor = new MilestoneEventNotificationProcessorClass(dr, vi, conf);
            MilestoneEventNotificationProcessor.Start();

            return conf.StopProcessingAfterThisRule;
        }

	/// <summary>
	/// Hands the detection to a GateKeeper processor and calls Start on it.
	/// </summary>
	protected bool ProcessGateKeepertNotification(DetectionResult dr, VehicleOfInterest vi, GateKeeperNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            GateKeeperNotificationProcessorClass GateKeeperNotificationProcessor = new GateKeeperNotificationProcessorClass(dr,vi,conf);
            GateKeeperNotificationProcessor.Start();
            return conf.StopProcessingAfterThisRule;

        }	
        
        
        /// <summary>
        /// Hands the detection to an IndigoVision processor and calls Start on it.
        /// </summary>
        protected bool ProcessIndigoVisionNotification(DetectionResult dr, VehicleOfInterest vi, IndigoVisionNotificationConfig conf)
        {
            if (CheckNotificationConditions(dr, vi, conf) == false)
            {
                return false;
            }

            IndigoVisionNotificationProcessor IndigoVisionNotificationProcessor = new IndigoVisionNotificationProcessor(dr, vi, conf);
            IndigoVisionNotificationProcessor.Start();
            return conf.StopProcessingAfterThisRule;

        }


        /// <summary>
        /// Applies a rule's filters in order, and the first one that fails returns false. The
        /// filters are the vehicle's exclusion flag, detection age, vehicle-of-interest presence,
        /// level and field tests, the hour window, and a test on a detection field. If both
        /// presence flags are set, no detection passes.
        /// </summary>
        protected bool CheckNotificationConditions(DetectionResult dr, VehicleOfInterest vi, NotificationConfig conf)
        {
            if (vi != null)
            {
                if (vi.Annotation != null)
                {
                    if (vi.Annotation.ExcludeFromNotification)
                        return false;
                }
            }

            
            // Rejects stale detections. For example, with an age limit of 60 s, a detection at
            // 10:00:00 checked at 10:01:01 is dropped, because 10:01:00 is earlier than the
            // current time.
            if (dr.DetectionTime.AddSeconds(conf.AgeInSecondsAfterWhichDetectionsWillNotTriggerNotification) < DateTime.Now)
            {
                return false;
            }

            if (conf.ConditionNotVehicleOfInterest && (vi != null))
            {
                return false;
            }

            if (conf.ConditionVehicleOfInterest)
            {
                if (vi == null)
                {
                    return false;
                }

                // An empty level list accepts a vehicle of any level.
                if (conf.VOIConditionLevelList.Count > 0)
                {
                    if (!vi.IsLevel(conf.VOIConditionLevelList))
                        return false;
                }

                if (conf.VOIConditionField.Length > 0)
                {
                    string valueToCompare = "";
                    string VOIConditionField = conf.VOIConditionFieldValue.ToLower();

                    // For the "database name" field, a remote site's name in the rule is swapped
                    // for that site's GUID text before comparing. The values "locallist" and
                    // "centraldatabase" are kept as they are, and names matching no site are
                    // compared literally.
                    if (conf.VOIConditionField.ToLower() == "database name" && VOIConditionField != "locallist" && VOIConditionField != "centraldatabase")
                    {
                        foreach(var site in DataServer.Configuration.RemoteSites)
                        {
                            if (site.Name.ToLower() == VOIConditionField)
                            {
                                VOIConditionField = site.GuidID.ToString();
                            }
                        }
                    }

                    // Every comparison is made in lower case. A field name not listed here leaves
                    // valueToCompare empty, so only "is empty" and "does not contain" style
                    // operators can pass.
                    switch (conf.VOIConditionField.ToLower())
                    {
                        case "make":
                            valueToCompare = vi.Make.ToLower();
                            break;
                        case "model":
                            valueToCompare = vi.Model.ToLower();
                            break;
                        case "colour":
                            valueToCompare = vi.Colour.ToLower();
                            break;
                        case "vehicle features":
                            valueToCompare = vi.VehicleFeatures.ToLower();
                            break;
                        case "notes":
                            valueToCompare = vi.Notes.ToLower();
                            break;
                        case "database name":
                            valueToCompare = vi.ListName.ToLower();
                            break;
                    }

                    bool bAllowed = false;
                    // An unknown operator leaves bAllowed false and the rule is rejected. For
                    // example, field "colour", operator "contains" and value "Red" accepts a
                    // vehicle whose colour is "Dark Red".
                    switch (conf.VOIConditionFieldOperator.ToLower())
                    {
                        case "contains":
                            bAllowed = valueToCompare.Contains(VOIConditionField);
                            break;
                        case "does not contain":
                            bAllowed = !valueToCompare.Contains(VOIConditionField);
                            break;
                        case "equals":
                            bAllowed = (valueToCompare == VOIConditionField);
                            break;
                        case "does not equal":
                            bAllowed = (valueToCompare != VOIConditionField);
                            break;
                        case "is empty":
                            bAllowed = valueToCompare.Trim().Length == 0;
                            break;
                        case "is not empty":
                            bAllowed = valueToCompare.Trim().Length != 0;
                            break;
                    }

                    if (!bAllowed)
                    {
                        return false;
                    }
                }
            }

            // A value of -1 turns off that end of the window. With only a start, hours before it
            // are rejected. With only an end, that hour and later are rejected.
            if ((conf.DetectionConditionEndHour != -1) || (conf.DetectionConditionStartHour != -1))
            {
                if ((conf.DetectionConditionEndHour == -1) && (conf.DetectionConditionStartHour != -1))
                {
                    if (dr.DetectionTime.Hour < conf.DetectionConditionStartHour)
                    {
                        return false;
                    }
                }
                else if ((conf.DetectionConditionEndHour != -1) && (conf.DetectionConditionStartHour == -1))
                {
                    if (dr.DetectionTime.Hour >= conf.DetectionConditionEndHour)
                    {
                        return false;
                    }
                }
                else if (conf.DetectionConditionEndHour < conf.DetectionConditionStartHour)
                {
                    if ((dr.DetectionTime.Hour >= conf.DetectionConditionEndHour) && (dr.DetectionTime.Hour < conf.DetectionConditionStartHour))
                    {
                        return false;
                    }
                }
                else
                {
                    // A same-day window. For example, start 8 and end 17 allow hours 8 to 16. If
                    // start equals end, every hour is rejected.
                    if ((dr.DetectionTime.Hour >= conf.DetectionConditionEndHour) || (dr.DetectionTime.Hour < conf.DetectionConditionStartHour))
                    {
                        return false;
                    }
                }
            }

            // Same operators as the vehicle field test, applied to a field of the detection. For
            // example, "number plate" "equals" "ab123" accepts the plate "AB123".
            if (conf.DetectionConditionField.Length > 0)
            {
                string valueToCompare = "";
                switch (conf.DetectionConditionField.ToLower())
                {
                    case "lpr server name":
                        valueToCompare =dr.LPRServerName.ToLower();
                        break;
                    case "camera name":
                        valueToCompare = dr.CameraName.ToLower();
                        break;
                    case "number plate":
                        valueToCompare = dr.NumberPlate.ToLower();
                        break;
                    case "camera id":
                        valueToCompare = dr.CameraID.ToLower();
                        break;
                    case "camera p1":
                        valueToCompare = dr.CameraP1.ToLower();
                        break;
                    case "camera p2":
                        valueToCompare = dr.CameraP2.ToLower();
                        break;
                }

                bool bAllowed = false;
                switch (conf.DetectionConditionFieldOperator.ToLower())
                {
                    case "contains":
                        bAllowed = valueToCompare.Contains(conf.DetectionConditionFieldValue.ToLower());
                        break;
                    case "does not contain":
                        bAllowed = !valueToCompare.Contains(conf.DetectionConditionFieldValue.ToLower());
                        break;
                    case "equals":
                        bAllowed = (valueToCompare == conf.DetectionConditionFieldValue.ToLower());
                        break;
                    case "does not equal":
                        bAllowed = (valueToCompare != conf.DetectionConditionFieldValue.ToLower());
                        break;
                    case "is empty":
                        bAllowed = valueToCompare.Trim().Length == 0;
                        break;
                    case "is not empty":
                        bAllowed = valueToCompare.Trim().Length != 0;
                        break;
                }

                if (!bAllowed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the verification follow-up on a named background thread so the caller does not wait
        /// for database reads.
        /// </summary>
        public void VerificationVehicleAlert(long verificationid,string NotificationGuid, VehicleVerificationDetails vvd)
        {
            var readVOIListThread = new TrackedThread(new ThreadStart(() =>
            {
                AlertNotificationThreadProc(verificationid, NotificationGuid,vvd);
            })) { Name = "Verification Vehicle Alert" };
            readVOIListThread.Start();
        }

        /// <summary>
        /// Client notification always happens. Alerts are fired again for every status except
        /// "negative", compared without regard to case.
        /// </summary>
        private void AlertNotificationThreadProc(long verificationid, string NotificationGuid, VehicleVerificationDetails vvd)
        {
            NotifyClientsOfVehicleVerification(vvd);
            if (vvd.VerificationStatus.ToLower() != "negative")
            {
                VerificationVehicleAlert(verificationid, NotificationGuid);
            }
        }

        /// <summary>
        /// Rebuilds a verified detection from the database and runs the named notifications for it.
        /// Whether or not the detection could be found, the matching automatic popup is removed at
        /// the end.
        /// </summary>
        public void VerificationVehicleAlert(long verificationid, string NotificationGuid)
        {
            VehicleOfInterestDetectionDetails voiDetection = null;
            VehicleVerificationDetails vvd = Database.GetVehicleVerification(verificationid, out voiDetection);
            if (vvd != null)
            {
                DetectionResult dr = Database.GetDetectionResult(vvd.DetectionID, vvd.VerificationTime, true, true);
                if (dr != null)
                    dr.DataServerName = DataServer.Configuration.DataServerName;
                if ((dr != null) && (voiDetection != null))
                {

                    // Camera fields stored with the vehicle-of-interest detection overwrite those
                    // read back with the detection.
                    dr.ObvoBexID = voiDetection.ObvoBexID;
                    dr.CameraID = voiDetection.CameraID;
                    dr.CameraP1 = voiDetection.Parameter1;
                    dr.CameraP2 = voiDetection.Parameter2;
                }
                VehicleOfInterest vi = null;
                lock (VehiclesOfInterestList)
                {
                    try
                    {
                        foreach (VehicleOfInterest v in VehiclesOfInterestList)
                        {
                            if (v.DatabaseID == vvd.VehicleOfInterestID)
                            {
                                vi = v;
                                break;
                            }
                        }
                        // The vehicle is looked up in the database when it is not in the cached
                        // list, for example when it was removed or the list has not loaded yet.
                        if (vi == null)
                        {
                            vi = Database.GetVehicleOfInterest(vvd.VehicleOfInterestID);
                        }


                        if (dr != null)
                        {
                            // Marking the detection as not automatic lets rules with Automatic set
                            // to false pass the filter in ProcessAlerts.
                            dr.Automatic = false;

                            // The identifier string may hold several comma-separated GUIDs or rule
                            // names. Each entry gets its own thread, and each entry is copied into
                            // its own local first so each closure sees its own value.
                            string[] Guids = NotificationGuid.Split(',');

                            for (int i = 0; i < Guids.Length; i++)
                            {
                                string nguid = Guids[i];

                                var thread = new TrackedThread(new ThreadStart(() =>
                                {
                                    ProcessAlerts(dr, vi, null, nguid);
                                })) { Name = "Verification Vehicle Alert" };
                                thread.Start();
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error vehicle verification alert: " + ex.Message, ex);
                    }
                }

                PopupProcessor.RemoveAutoNotification(vvd.ID);

            }
        }

        /// <summary>
        /// Runs ProcessAlerts on a background thread for one named notification, with no
        /// verification details.
        /// </summary>
        public void FireSecondaryNotifications(DetectionResult dr, VehicleOfInterest voi, string NotificationGUID)
        {
            var readVOIListThread = new TrackedThread(new ThreadStart(() =>
            {
                ProcessAlerts(dr, voi, null,NotificationGUID);
            })) { Name = "Fire sceondary notificaiton" };
            readVOIListThread.Start();
        }

        /// <summary>
        /// Matches the detection against every cached vehicle of interest and records each match in
        /// the database. It then fires notifications off the caller's thread. When several vehicles
        /// match, the last match and its verification details are the ones passed on.
        /// </summary>
        public void CheckNumberPlate(DetectionResult dr)
        {
            VehicleOfInterest vi = null;
            VehicleVerificationDetails vvd = null;
            lock (VehiclesOfInterestList)
            {
                string encodedPlate = VehicleOfInterest.EncryptePlate(dr.NumberPlate);

                foreach (VehicleOfInterest v in VehiclesOfInterestList)
                {
                    bool bMatch = false;
                    // A match is either an exact plate, or a stored value equal, ignoring case, to
                    // the plate encoded by VehicleOfInterest.EncryptePlate.
                    if ((v.NumberPlate == dr.NumberPlate) || string.Equals(v.NumberPlate, encodedPlate, StringComparison.OrdinalIgnoreCase))
                    {
                        bMatch = true;
                    }
                    else if (v.NumberPlate.Contains('*') || v.NumberPlate.Contains('?'))
                    {
                        string regExString = "^" + v.NumberPlate + "$";
                        regExString = regExString.Replace("*", ".*");

                        regExString = regExString.Replace('?', '.');

                        if (Regex.IsMatch(dr.NumberPlate, regExString, RegexOptions.IgnoreCase))
                        {
                            bMatch = true;
                        }
                    }

                    if (bMatch == true)
                    {
                        vi = v;
                        if (!Database.RecordVehicleOfInterestDetection(vi, dr, out vvd))
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to record vehicle alert to database.");
                        }
                    }
                }
            }

            // ProcessAlerts is given the clone from Clone rather than dr itself, since it runs
            // after this method has returned.
            DetectionResult tmpDR = dr.Clone<DetectionResult>();
            var readVOIListThread = new TrackedThread(new ThreadStart(() =>
            {
                ProcessAlerts(tmpDR, vi, vvd);
            })) { Name = "Check Number Plate" };
            readVOIListThread.Start();
        }

        /// <summary>
        /// Records the operator's image check with the popup processor. Only "correct", in any
        /// case, counts as verified. The method always returns "success".
        /// </summary>
        public string VerifyVehicleNumberPlate(int verificationid, string imageverificationstatus, int userid)
        {
            PopupProcessor.NumberPlateImageVerified(verificationid, (imageverificationstatus.ToLower() == "correct"), userid);

            return "success";
        }

        /// <summary>
        /// Runs all active notification rules, in configured order, for one detection. A non-null
        /// notificationguid limits the run to the rule whose braced GUID or name matches it. A
        /// handler returning true stops the remaining rules.
        /// </summary>
        public void ProcessAlerts(DetectionResult dr, VehicleOfInterest vi, VehicleVerificationDetails vvd, string notificationguid = null)
        {
            // Any exact, case-sensitive match with an ignored plate suppresses every notification
            // for this detection.
            foreach (IgnoreVehicle iv in IgnoreVehicleList)
            {
                if (dr.NumberPlate == iv.NumberPlate)
                    return;
            }

            if (vi != null)
            {
                if (vi.Annotation != null)
                {
                    if (vi.Annotation.ExcludeFromNotification)
                        return;
                }
            }

            List<NotificationConfig> notifications = null;
            object syncObject = Configuration.GetSynchronisationObject();

            // The rules are copied under the configuration lock so that editing them cannot
            // disturb this loop. If the lock is not taken within 500 ms, notifications stays null
            // and this detection fires nothing.
            if (System.Threading.Monitor.TryEnter(syncObject, 500))
            {
                try
                {
                    notifications = Configuration.Notifications.Clone<List<NotificationConfig>>();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                }
                System.Threading.Monitor.Exit(syncObject);
            }

            if (notifications != null)
            {
                foreach (NotificationConfig conf in notifications)
                {
                    try
                    {
                        if (conf.Active == false)
                            continue;
                        // Rules not marked automatic run only for detections whose Automatic flag
                        // is false, such as those re-fired by VerificationVehicleAlert.
                        if ((conf.Automatic == false) && (dr.Automatic == true))
                            continue;
                        // The GUID is compared in braced form, for example "{0f8fa…}".
                        // Guid.ToString gives lower case, so the lowercased argument matches
                        // however it was written; names are also compared ignoring case.
                        if ((notificationguid != null)
                            && ("{" + conf.GuidID.ToString() + "}" != notificationguid.ToLower())
                            && (conf.NotificationName.ToLower() != notificationguid.ToLower())
                            )
                            continue;

                        // The exact runtime type picks the handler, so a subclass of one of these
                        // config types matches none of them. Each handler's true result breaks out
                        // of the loop.
                        if (conf.GetType() == typeof(EmailNotificationConfig))
                        {
                            if (ProcessEmailNotification(dr, vi, (EmailNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(HttpPostNotificationConfig))
                        {
                            if (ProcessHttpPostNotification(dr, vi, (HttpPostNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(HttpGetNotificationConfig))
                        {
                            if (ProcessHttpGetNotification(dr, vi, (HttpGetNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(DataServerNotificationConfig))
                        {
                            if (ProcessDataServerNotification(dr, vi, (DataServerNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(PopupNotificationConfig))
                        {
                            if (ProcessPopupNotification(dr, vi, (PopupNotificationConfig)conf, vvd))
                                break;
                        }

                        if (conf.GetType() == typeof(NuuoNotificationConfig))
                        {
                            if (ProcessNuuoNotification(dr, vi, (NuuoNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(XMPPNotificationConfig))
                        {
                            if (ProcessXMPPNotification(dr, vi, (XMPPNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(BulkSMSNotificationConfig))
                        {
                            if (ProcessBulkSMSNotification(dr, vi, (BulkSMSNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(ClickatellSMSNotificationConfig))
                        {
                            if (ProcessClickatellSMSNotification(dr, vi, (ClickatellSMSNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(JustParkNotificationConfig))
                        {
                            if (ProcessJustParkNotification(dr, vi, (JustParkNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(CameraNotificationConfig))
                        {
                            if (ProcessCameraNotification(dr, vi, (CameraNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(BVMSNotificationConfig))
                        {
                            if (ProcessBVMSNotification(dr, vi, (BVMSNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(ZonkeUnicodeNotificationConfig))
                        {
                            if (ProcessUnicodeNotification(dr, vi, (ZonkeUnicodeNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(SeldelorHttpNotificationConfig))
                        {
                            if (ProcessSeldelorHttpNotification(dr, vi, (SeldelorHttpNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(TelegramNotificationConfig))
                        {
                            if (ProcessTelegramNotification(dr, vi, (TelegramNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(PhpBBNotificationConfig))
                        {
                            if (ProcessPhpBBNotification(dr, vi, (PhpBBNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(MilestoneEventNotificationConfig))
                        {
                            if (ProcessMilestoneEventNotification(dr, vi, (MilestoneEventNotificationConfig)conf))
                                break;
                        }

                        if (conf.GetType() == typeof(GateKeeperNotificationConfig))
                        {
                            if (ProcessGateKeepertNotification(dr, vi, (GateKeeperNotificationConfig)conf))
                                break;
                        }
                        
                        
                        if (conf.GetType() == typeof(IndigoVisionNotificationConfig))
                        {
                            if (ProcessIndigoVisionNotification(dr, vi, (IndigoVisionNotificationConfig)conf))
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the server for a port, creating and starting it on first request. The sorted
        /// list holds at most one server per port.
        /// </summary>
        protected NuuoTCPMetaDataServer GetNuuoTCPServer(int port)
        {
            if (NuuoTcpServers.IndexOfKey(port) == -1)
            {
                NuuoTCPMetaDataServer Server = new NuuoTCPMetaDataServer(port);
                Server.Start();
                NuuoTcpServers.Add(port, Server);

                return Server;
            }

            return NuuoTcpServers[port];
        }

        /// <summary>
        /// Forwards the verification result to the popup processor's connected clients.
        /// </summary>
        public void NotifyClientsOfVehicleVerification(VehicleVerificationDetails vvd)
        {
            PopupProcessor.NotifyClientsOfVehicleVerification(vvd);
        }

        /// <summary>
        /// Passes a detection's updated verification status to the popup processor.
        /// </summary>
        public void UpdateNotificationVerificationStatus(CentralDatabase.Types.VOIDetectionVerificationClass voidetection)
        {
            PopupProcessor.UpdateNotificationVerificationStatus(voidetection);
        }

        /// <summary>
        /// Returns the client list as the popup processor reports it.
        /// </summary>
        public List<string> GetNotificationClients()
        {
            return PopupProcessor.GetClients();
        }
    }
}
