/*
 * Checks one plate detection against a remote stolen-vehicle lookup service and acts on the
 * verdict. Start runs the work on a tracked background thread, capped by a static count of running
 * checks. WorkerProcessAlerts first POSTs the plate to get a case uuid. On a hit, VerifyPlateImage
 * either auto-confirms or asks connected operators through the popup processor and blocks until
 * CompleteCallback signals or the timeout ends. SendImage then PUTs an image and the verdict to
 * that case and copies the returned case details onto VOI. On a confirmed hit, VOI is stored, the
 * detection is recorded and secondary notifications fire for each configured level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;
using System.Threading;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using Newtonsoft.Json;
using RestSharp;
using static LPRCommon.Alerts.PopupNotificationProcessor;


namespace LPRCommon.Alerts.Unicode
{
    /// <summary>
    /// Each instance handles a single detection, and oSignalEvent is never reset, so Start should
    /// be called only once per instance.
    /// </summary>
    public partial class ZonkeUnicodePlateCheckerAlertClass : BaseNotificationClass
    {
        /// <summary>
        /// Written by CompleteCallback on the popup processor's thread and read by the worker only
        /// after VerifyPlateImage returns.
        /// </summary>
        protected PlateImageVerificationState CurrentPlateVerification;
        protected ZonkeUnicodeNotificationConfig Config;
        protected VehicleAlertChecker AlertChecker;

        protected DetectionDatabase Database;
        protected PopupNotificationProcessor PopupProcessor;
        /// <summary>
        /// Id of the operator who answered, set by CompleteCallback; it is looked up in the
        /// database only when the verdict is Correct and auto confirmation is off.
        /// </summary>
        protected int UserID;

        /// <summary>
        /// The constructor sets this to false, so callers that want auto confirmation must set it
        /// after construction and before Start.
        /// </summary>
        public bool SeldelorAutoConfirmation { get; set; }

        protected static int PlateNum = 0;
        /// <summary>
        /// Shared by all instances and post-decremented for each popup request, so the first
        /// request gets -1, the next -2, and so on.
        /// </summary>
        protected static int VerificationID = -1;
        /// <summary>
        /// Number of worker threads now inside the lookup; volatile so each thread reads the latest
        /// value when checking the cap.
        /// </summary>
        protected static volatile int ActiveServerConnections = 0;

        /// <summary>
        /// Signalled by CompleteCallback and waited on in VerifyPlateImage, linking the operator's
        /// answer to the blocked worker.
        /// </summary>
        protected ManualResetEvent oSignalEvent;

        /// <summary>
        /// Both constructor branches overwrite this address and the key below, so these initial
        /// values never reach a request.
        /// </summary>
        private string BaseAddress = "http://lookup-engine.qa.example/";
        private string APIKey = "YOUR_API_KEY";


        /// <summary>
        /// Result, VOI and Config go through ObjectCopier.Clone, while the alert checker, database
        /// and popup processor are kept as given and shared with the caller.
        /// </summary>
        public ZonkeUnicodePlateCheckerAlertClass(DetectionResult dr,
                                                  VehicleOfInterest vi,
                                                  ZonkeUnicodeNotificationConfig conf,
                                                  VehicleAlertChecker alertchecker,
                                                  DetectionDatabase database,
                                                  PopupNotificationProcessor popupprocessor)
        {
            Result = ObjectCopier.Clone(dr);
            VOI = ObjectCopier.Clone(vi);
            Config = ObjectCopier.Clone(conf);
            AlertChecker = alertchecker;
            Database = database;
            PopupProcessor = popupprocessor;

            oSignalEvent = new ManualResetEvent(false);

            if (conf.UseSSL)
            {
                BaseAddress = "https://";
                BaseAddress += conf.ServerName;
                //if the port is 0 or 443, use default, otherwise append port
                if (conf.Port != 0 && conf.Port != 443)
                {
                    BaseAddress += ":" + conf.Port;
                }
                BaseAddress += "/";
            }
            else
            {
                BaseAddress = "http://";
                BaseAddress += conf.ServerName;
                //if the port is 0 or 443, use default, otherwise append port
                if (conf.Port != 0 && conf.Port != 443)
                {
                    BaseAddress += ":" + conf.Port;
                }
                BaseAddress += "/";
            }


            APIKey = conf.APIKey;

            SeldelorAutoConfirmation = false;
        }

        public void Start()
        {
            TrackedThread t = new TrackedThread(() =>
            {
                // A check that arrives while more than 30 are running is logged and dropped, not
                // queued, so that plate is never looked up.
                if (Interlocked.Increment(ref ActiveServerConnections) > 31)
                {
                    Interlocked.Decrement(ref ActiveServerConnections);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Too many pending connections to Seldelor server, discarding check of plate " + Result.NumberPlate + ".");
                    return;
                }

                // The catch keeps an exception from skipping the decrement below, so a failing
                // check still releases its place under the cap.
                try
                {
                    WorkerProcessAlerts(null);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception in ZonkeUnicodePlateChecker.", ex);
                }
                Interlocked.Decrement(ref ActiveServerConnections);
            });
            // The plate in the thread name ties each tracked thread to its detection.
            t.Name = "Unicode Alert: " + Result.NumberPlate;
            t.Start();
        }

        protected void WorkerProcessAlerts(object obj)
        {
            MicroStopwatch msw = new MicroStopwatch();
            msw.Start();

            string cameraid = ReplaceFields(Config.CameraID, false);

            //Get the Seldelor UID so that we can send an object verification, and notify the station/police
            string caseuid = CheckPlate(Result.DatabaseID, cameraid, Result.NumberPlate);
            // Null covers a "not found" answer, any error status and any exception inside
            // CheckPlate; in all of these nothing is sent or stored.
            if (caseuid == null)
            {
                //No confirmation from Seldelor, just exit
                return;
            }

            //At this point, we found the plate number in the Seldelor system and we need to see if we need to report it to the
            //police stations

            VerifyPlateImage();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Verify plate: " + msw.ElapsedMilliseconds + "ms");

            // The VOI passed to the constructor is replaced by an empty one, which SendImage then
            // fills from the server's case details.
            VOI = new VehicleOfInterest();
            switch (CurrentPlateVerification)
            {
                // Reached when no client was available, nobody answered before the timeout, or the
                // callback reported Unknown; SendImage then sends the plate image marked "N".
                case PlateImageVerificationState.Unknown:
                    //In this case, we do not know if the image sent to us verifies the number plate, so only the
                    //number plate image is sent to Seldelor, marked as not verified
                    SendImage(caseuid, null, null, false);
                    break;

                case PlateImageVerificationState.Correct:
                    //This is the important answer where we need to push the alert down
                    if (SeldelorAutoConfirmation)
                    {
                        // With auto confirmation no operator answered and UserID was never set, so
                        // a fixed verifier name and contact string are sent instead.
                        SendImage(caseuid, "Auto Verifier (unverified)", "0000000000", true);
                    }
                    else
                    {
                        // UserID here is the one CompleteCallback stored with the Correct verdict.
                        UserDetails User = Database.GetUser(UserID);
                        SendImage(caseuid, User.Fullname, User.TelephoneNumber, true);
                    }
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Image sent: " + msw.ElapsedMilliseconds + "ms");

                    //Create local VOI that matches the one on the seldelor server
                    VOI.NumberPlate = Result.NumberPlate;
                    VOI.DataSource = "Unicode";
                    VOI.VehicleGUID = Guid.NewGuid().ToString();
                    VOI.Levels.Add(48);
                    VOI.ListName = "UnicodeVOI";

                    // The VOI is added before the detection is recorded, because the record call
                    // takes this VOI.
                    Database.AddVehicleOfInterest(VOI);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Added vehicle to database: " + msw.ElapsedMilliseconds + "ms");

                    //Record detection for it
                    Database.RecordVehicleOfInterestDetection(VOI, Result, out VehicleVerificationDetails Verification);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Recorded VOI in database: " + msw.ElapsedMilliseconds + "ms");

                    //Push the alert if the confirmation was positive (after all this waiting...)
                    foreach (string level in Config.NotificationsIfPositive.Split(','))
                    {
                        Result.Automatic = false;
                        AlertChecker.FireSecondaryNotifications(Result, VOI, level);
                    }

                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Handled alerts: " + msw.ElapsedMilliseconds + "ms");
                    break;

                // Incorrect, and any other state, ends the check with nothing sent to the server
                // and nothing stored.
                case PlateImageVerificationState.Incorrect:
                default:
                    //Not our VOI, so we dont care about it.
                    break;
            }

            msw.Stop();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Seldelor query completed in: " + msw.ElapsedMilliseconds + "ms");
        }

        /// <summary>
        /// The verificationid argument is not used; status and user are assigned before Set so the
        /// worker reads them once WaitOne returns.
        /// </summary>
        public void CompleteCallback(PlateImageVerificationState status, long verificationid, int userid)
        {
            CurrentPlateVerification = status;
            UserID = userid;

            oSignalEvent.Set();
        }

        /// <summary>
        /// Leaves CurrentPlateVerification as Correct, as Unknown, or as whatever the operator's
        /// callback supplied.
        /// </summary>
        protected void VerifyPlateImage()
        {
            if (SeldelorAutoConfirmation)
            {
                CurrentPlateVerification = PlateImageVerificationState.Correct;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Zonke/Unicode auto verification for number plate: " + Result.NumberPlate);
            }
            else
            {
                // Starting at Unknown means a missing client or a timeout falls through to the
                // Unknown case in the worker.
                CurrentPlateVerification = PlateImageVerificationState.Unknown;

                // A return above zero means the request reached at least one client; the
                // post-decrement gives this request the current shared id.
                if (PopupProcessor.RequestNumberPlateImageVerification(Result,
                                                                       VerificationID--,
                                                                       CompleteCallback,
                                                                       true) > 0)
                {
                    // VerificationTimeOut is in seconds, so 30 waits 30000 ms; on timeout the
                    // state stays Unknown.
                    if (oSignalEvent.WaitOne(Config.VerificationTimeOut * 1000) == false)
                    {
                        //We didn't get a response from the client
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Zonke/Unicode nobody verified plate image: " + Result.NumberPlate);
                    }
                }
                else
                {
                    //No clients to send to so we just ignore
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Zonke/Unicode no clients availabe to verify plate image: " + Result.NumberPlate);
                }

                // Runs on every non-auto path, whether answered, timed out or sent to no clients.
                PopupProcessor.RemoveNumberPlateImageVerificationRequest(Result.VerificationID);
            }
        }

        // Sends the plate or vehicle image, with the verification details if any, to the Seldelor case
        // and copies the case details from the response onto the local VOI
        protected bool SendImage(string UID, string verifier_name, string verifier_contact_details, bool SendOverviewImage)
        {
            // Picks the image to send: for a verified send, a crop of the vehicle rectangle from
            // the detection frame at half size; otherwise the plate image.
            Image<Emgu.CV.Structure.Bgr, byte> detectionimage = null;

            string imageinfo = "";

            try
            {
                if (SendOverviewImage)
                {
                    Image<Emgu.CV.Structure.Bgr, byte> overviewimage = Result.DetectionFrame;

                    if (overviewimage != null)
                    {
                        Rectangle initroi = Result.VehicleRectangle;

                        detectionimage = new Image<Emgu.CV.Structure.Bgr, byte>(initroi.Width, initroi.Height);
                        // The ROI is set on the detection frame only for the copy and cleared
                        // straight after, so later users of the frame see the whole image.
                        overviewimage.ROI = initroi;
                        overviewimage.CopyTo(detectionimage);
                        overviewimage.ROI = Rectangle.Empty;

                        if (detectionimage == null)
                        {
                            imageinfo += "Whole frame being sent" + Environment.NewLine;
                            detectionimage = overviewimage;
                        }

                        //resize for speed
                        if (detectionimage != null)
                        {
                            // Halving both sides quarters the pixel count, for example an 800x600
                            // crop becomes 400x300.
                            detectionimage = detectionimage.Resize(0.5, INTER.CV_INTER_LINEAR);
                        }
                    }
                }
                else
                {
                    detectionimage = Result.NumberPlateImage;
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error resize image to send to Seldelor: " + e.Message, e);
                detectionimage = null;
            }

            try
            {


                // A 200x200 blank image keeps the request well formed when there is no image data.
                if (detectionimage == null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending plate image, no image data in detection result");
                    detectionimage = new Image<Bgr, byte>(200, 200);
                    imageinfo += "Blank image being generated." + Environment.NewLine;
                }

                // Encoded as JPEG at quality 75, then base64; the length goes into imageinfo,
                // which is attached to the warning and error logs below.
                string image_base64 = Convert.ToBase64String(new JpgConversion().ConvertImageToJpg(detectionimage, 75));
                imageinfo += "Image data size:" + image_base64.Length + Environment.NewLine;

                PlateVerificationObject pv = new PlateVerificationObject();
                pv.image_base64 = image_base64;

                //Only post if there is a valid verification from the computer operator.
                if (verifier_name != null)
                {
                    pv.verified = "Y";
                    // Names of 30 characters or more are cut to the first 30, so a 45-character
                    // name sends only its first 30.
                    if (verifier_name.Length >= 30)
                    {
                        pv.verifier_name = verifier_name.Substring(0, 30);
                    }
                    else
                    {
                        pv.verifier_name = verifier_name;
                    }
                    pv.verifier_contact_details = verifier_contact_details;

                    // PutPlateVerification throws on a status above 400; that lands in the outer
                    // catch and leaves VOI without case details.
                    IRestResponse response = PutPlateVerification(pv, UID);

                    var item = JsonConvert.DeserializeObject<PlateVerificationResponse>(response.Content);
                    // Example: caseStation "X" and caseNumber "12" give CaseNo "X:12", and a null
                    // station gives ":12"; statuses other than "y" and "e" leave VOI unchanged.
                    switch (item.status.ToLower())
                    {
                        case "y":
                            VOI.CaseNo = item.caseStation != null ? item.caseStation : "";
                            VOI.CaseNo += item.caseNumber != null ? ":" + item.caseNumber : "";
                            VOI.DateOfOffence = item.dateStolen != null ? item.dateStolen : "";
                            VOI.Notes = item.message1 != null ? item.message1 + Environment.NewLine : "";
                            VOI.Notes += item.message2 != null ? item.message2 : "";
                            VOI.Make = item.makeDescription != null ? item.makeDescription : "";
                            VOI.StatusCode = item.reason != null ? item.reason : "";
                            VOI.CrimeType = item.reason != null ? item.reason : "";
                            VOI.VehicleFeatures = item.vin != null ? "VIN:" + item.vin : "";
                            VOI.ReportedBy = "Unicode";
                            VOI.ShortDescription = "Positive result from Unicode";

                            break;
                        case "e":
                            VOI.Notes = "Error from Seldelor server:" + Environment.NewLine;
                            VOI.Notes += item.errorCode + " - " + item.message + Environment.NewLine;
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Error from Seldelor Server : " + Result.CameraName + " : " + item.errorCode + " - " + item.message, null, imageinfo);
                            break;
                    }
                }
                else
                {
                    // Verifier name and contact stay null, so only the image and the "N" flag are
                    // sent.
                    pv.verified = "N";
                    // This note stays only if the response status is neither "y" nor "e", since
                    // both of those overwrite Notes.
                    VOI.Notes = "Plate image not verified, no data received from Seldelor." + Environment.NewLine;

                    IRestResponse response = PutPlateVerification(pv, UID);

                    var item = JsonConvert.DeserializeObject<PlateVerificationResponse>(response.Content);
                    switch (item.status.ToLower())
                    {
                        case "y":
                            VOI.CaseNo = item.caseStation != null ? item.caseStation : "";
                            VOI.CaseNo += item.caseNumber != null ? ":" + item.caseNumber : "";
                            VOI.DateOfOffence = item.dateStolen != null ? item.dateStolen : "";
                            VOI.Notes = item.message1 != null ? item.message1 + Environment.NewLine : "";
                            VOI.Notes += item.message2 != null ? item.message2 : "";
                            VOI.Make = item.makeDescription != null ? item.makeDescription : "";
                            VOI.StatusCode = item.reason != null ? item.reason : "";
                            VOI.CrimeType = item.reason != null ? item.reason : "";
                            VOI.VehicleFeatures = item.vin != null ? "VIN:" + item.vin : "";
                            VOI.ReportedBy = "Unicode";
                            VOI.ShortDescription = "Positive result from Unicode";
                            break;
                        case "e":
                            VOI.Notes = "Error from Seldelor server:" + Environment.NewLine;
                            VOI.Notes += item.errorCode + " - " + item.message + Environment.NewLine;
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Error from Seldelor Server : " + Result.CameraName + " : " + item.errorCode + " - " + item.message, null, imageinfo);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending plate image for plate" + Result.NumberPlate + " on camera '" + Result.CameraName + "' : " + e.Message, e, imageinfo);
            }


            // Returns true on every path, and the worker ignores the result.
            return true;
        }

        /// <summary>
        /// Returns the case uuid only for status "y"; "n", error statuses, unknown statuses and
        /// exceptions all give null.
        /// </summary>
        protected string CheckPlate(long detectionid, string cameraid, string numberplate)
        {
            LookupObject lookupobj = new LookupObject();
            try
            {
                lookupobj.camera_id = cameraid;
                lookupobj.number_plate = numberplate;

                IRestResponse response = PostLookup(lookupobj);

                var item = JsonConvert.DeserializeObject<LookupResponse>(response.Content);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Unicode response:" + item.message);
                // Status is lowercased, so "Y" and "y" match; a missing status or body throws and
                // is caught below as an error.
                switch (item.status.ToLower())
                {
                    case "y"://number plate found
                        return item.uuid;
                    case "n"://no number plate found mathcing
                        break;
                    // "e", "u" and unrecognised statuses are all logged as warnings and treated
                    // like no match.
                    case "e"://error
                    case "u"://an error occured with the number plate
                    default:
                        string NameAndNumber = "Error from camera '" + "" + "' when checking plate '" + numberplate + "'";
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Error from Seldelor Server :" + item.errorCode + " - " + item.message, null, NameAndNumber);
                        break;
                }
                return null;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error checking plate - " + numberplate + ":" + ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// The resource "lookup" is a relative path sent through Execute; unlike
        /// PutPlateVerification the status code is not checked here, so failures surface when
        /// CheckPlate parses the body.
        /// </summary>
        protected IRestResponse PostLookup(LookupObject lookupObject)
        {
            RestRequest restRequest = new RestRequest();
            restRequest.AddHeader("x-api-key", APIKey);
            restRequest.Resource = "lookup";
            restRequest.Method = Method.POST;
            restRequest.AddJsonBody(lookupObject);
            restRequest.RequestFormat = DataFormat.Json;

            return Execute(restRequest);
        }

        protected IRestResponse PutPlateVerification(PlateVerificationObject plateverification, String uuid)
        {
            RestRequest restRequest = new RestRequest();
            restRequest.AddHeader("x-api-key", APIKey);
            restRequest.Resource = "lookup/" + uuid;
            restRequest.Method = Method.PUT;
            restRequest.AddJsonBody(plateverification);
            restRequest.RequestFormat = DataFormat.Json;

            IRestResponse restResponse = Execute(restRequest);


            // Only codes above 400 throw: a 404 throws, while exactly 400 is returned and parsed
            // by the caller.
            if ((int)restResponse.StatusCode > 400)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error from Seldelor Server:" + restResponse.StatusDescription, null, restResponse.Content);

                // The exception carries the response body when there is one, otherwise the status
                // description.
                throw new Exception(!string.IsNullOrEmpty(restResponse.Content) ?
                                                           restResponse.Content :
                                                           restResponse.StatusDescription);
            }


            return restResponse;
        }

        /// <summary>
        /// Property names match the JSON field names the service expects, since Newtonsoft.Json
        /// serialises them as written.
        /// </summary>
        protected class LookupObject
        {
            public string camera_id { get; set; }
            public string number_plate { get; set; }

            public LookupObject()
            {
                camera_id = "";
                number_plate = "";
            }
        }

        protected class PlateVerificationObject
        {
            public string verified { get; set; }
            public string verifier_name { get; set; }
            public string verifier_contact_details { get; set; }
            public string image_base64 { get; set; }
        }

        protected class LookupResponse
        {
            public string status { get; set; }
            public string errorCode { get; set; }
            public string message { get; set; }
            public string uuid { get; set; }
        }

        /// <summary>
        /// Only status, the error fields and the case fields are read by SendImage; success,
        /// details and engine are parsed but unused.
        /// </summary>
        protected class PlateVerificationResponse
        {
            public bool success { get; set; }
            public string status { get; set; }
            public string message { get; set; }
            public string details { get; set; }
            public string caseNumber { get; set; }
            public string caseStation { get; set; }
            public string dateStolen { get; set; }
            public string errorCode { get; set; }
            public string engine { get; set; }
            public string vin { get; set; }
            public string makeDescription { get; set; }
            public string reason { get; set; }
            public string message1 { get; set; }
            public string message2 { get; set; }
        }
    }
}
