/*
 * Checks one detection's plate against a remote lookup service on a background thread, and on a
 * hit records a vehicle of interest and fires follow-up notifications. Start launches a tracked
 * thread that caps concurrent checks, then runs WorkerProcessAlerts. That method calls CheckPlate,
 * which POSTs the upper-cased plate and camera ID as JSON to the "lookup" resource and returns the
 * server uuid only when the status is "y". SendImage then PUTs a JPEG of the vehicle to
 * "lookup/{uuid}" and builds a VehicleOfInterest from the reply, which is stored in the database
 * and passed to each secondary notification ID in the config. ActiveServerConnections is static,
 * so the cap counts checks from every instance.
 */
using System;
using System.Net.Http;

namespace LPRCommon.Alerts.Unicode
{
    /// <summary>
    /// One instance handles one detection. Result and VOI are not declared here, so they come from
    /// BaseNotificationClass.
    /// </summary>
    public class UnicodeHttpPlateCheckerAlertClass : BaseNotificationClass
    {

        /// <summary>
        /// Static, so it counts running checks across all instances; Start compares it with 30
        /// before doing any network work.
        /// </summary>
        protected static volatile int ActiveServerConnections = 0;
        /// <summary>
        /// Supplies Server, Port, APIKey, Path and NotificationsIfPositive to the request builders
        /// and the notification loop.
        /// </summary>
        protected Config.SeldelorHttpNotificationConfig Config;

        protected VehicleAlertChecker AlertChecker;
        protected Database.DetectionDatabase Database;
        protected PopupNotificationProcessor PopupProcessor;
        /// <summary>
        /// Base address for every RestSharp call. The port is always written, and the trailing
        /// slash lets resource names such as "lookup" resolve to ".../api/v2/lookup".
        /// </summary>
        protected string SeldelorURL;
        /// <summary>
        /// Per-instance count of failed verification uploads, raised with Interlocked in SendImage
        /// when the server returns status "e" or an exception is caught.
        /// </summary>
        protected long ErrorQueries;

        /// <summary>
        /// The detection, vehicle and config pass through ObjectCopier.Clone. The alert checker,
        /// database and popup processor are kept as given and shared with the caller.
        /// </summary>
        public UnicodeHttpPlateCheckerAlertClass(DetectionResult dr,
            VehicleOfInterest vi,
            Config.SeldelorHttpNotificationConfig conf, //http POST checker specific
            VehicleAlertChecker alertchecker,
            Database.DetectionDatabase database,
            PopupNotificationProcessor popupprocessor)
            : base()
        {
            this.Result = ObjectCopier.Clone(dr);
            this.VOI = ObjectCopier.Clone(vi);
            this.Config = ObjectCopier.Clone(conf);
            this.AlertChecker = alertchecker;
            this.Database = database;
            this.PopupProcessor = popupprocessor;

            //generate url from config
            SeldelorURL = "https://" + Config.Server + ":" + Config.Port.ToString() + "/api/v2/";
            ErrorQueries = 0;
        }

        /// <summary>
        /// Returns at once; all network and database work runs on the tracked thread, so the caller
        /// never waits on the lookup server.
        /// </summary>
        public void Start()
        {
            Utility.SystemTools.TrackedThread t = new Utility.SystemTools.TrackedThread(() =>
                {
                    // With 30 checks running, the test is false and the check proceeds, making 31.
                    // At 31 the plate is logged and dropped, not queued for later.
                    if (System.Threading.Interlocked.Increment(ref ActiveServerConnections) > 31)
                    {
                        System.Threading.Interlocked.Decrement(ref ActiveServerConnections);
                        Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                            Utility.ErrorHandler.LogLevelEnum.Error,
                            "Too many pending connections to Seldelor server, discarding check of plate " + this.Result.NumberPlate + ".");
                        return;
                    }

                    // Catching here keeps an exception from skipping the decrement below. Without
                    // it, the count would drift upward until every later check was discarded.
                    try
                    {
                        WorkerProcessAlerts(null);
                    }
                    catch (Exception ex)
                    {
                        Utility.ErrorHandler.GlobalErrorHandler.LogMessage(
                            Utility.ErrorHandler.LogLevelEnum.Error,
                            "Exception in UnicodeHttpPlateChecker.", ex);
                    }

                    System.Threading.Interlocked.Decrement(ref ActiveServerConnections);
                }
                );
            // Naming the thread after the plate makes each check identifiable among the tracked
            // threads.
            t.Name = "Unicode Http Alert: " + this.Result.NumberPlate;
            t.Start();

        }

        /// <summary>
        /// Steps run in a fixed order: lookup, image upload, vehicle insert, detection record,
        /// notifications. The stopwatch measures the whole sequence.
        /// </summary>
        protected void WorkerProcessAlerts(Object obj)
        {
            Utility.MicroStopwatch MainSW = new Utility.MicroStopwatch();
            MainSW.Start();

            // Null means no hit, a rejected plate length, a transport or parse failure, or an
            // error status. In every one of these cases nothing further happens.
            string uid = CheckPlate();

            if (uid == null)
            {
                return; //no result (or error)
            }

            //is positive, send an image.
            VOI = new VehicleOfInterest();
            // Passing "None" as the verifier name makes SendImage take its verified "Y" branch,
            // the only branch that builds a VehicleOfInterest.
            VOI = SendImage(uid, "None", "No contact", false);
            if (VOI == null)
            {
                return;
            }

            // The vehicle is inserted before the detection is recorded against it.
            Database.AddVehicleOfInterest(VOI);
            Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.VeryVerboseDebug, "Added vehicle to database: " + MainSW.ElapsedMilliseconds + "ms");
            Database.VehicleVerificationDetails u;
            Database.RecordVehicleOfInterestDetection(VOI, this.Result,out u);
            Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.VeryVerboseDebug, "Recorded VOI in database: " + MainSW.ElapsedMilliseconds + "ms");

            // Each comma-separated ID fires once, in order; "3,7" fires 3 then 7. Entries are not
            // trimmed, so "3, 7" passes " 7", and an empty setting passes a single empty ID.
            foreach (string strAlertID in Config.NotificationsIfPositive.Split(new char[] { ',' }))
            {
                // Automatic is cleared on the shared Result before every notification call.
                Result.Automatic = false;
                AlertChecker.FireSecondaryNotifications(Result, VOI, strAlertID);
            }

            // The elapsed values are cumulative from MainSW.Start, so each logged time is the
            // total since the check began, not the time of that step.
            Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.VeryVerboseDebug, "Handled alerts: " + MainSW.ElapsedMilliseconds + "ms");
            MainSW.Stop();
            Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.VeryVerboseDebug, "Seldelor query completed in: " + MainSW.ElapsedMilliseconds + "ms");
        }

        /// <summary>
        /// Turns null into an empty string, because StringContent rejects a null string.
        /// </summary>
        protected string ValidPostString(string input)
        {
            if (input == null)
                return "";
            else
                return input;
        }

        /// <summary>
        /// Multipart form variant of the lookup. It posts every detection field to Config.Path and
        /// returns the raw response body on HTTP 200, otherwise null.
        /// </summary>
        protected string CheckPlateOld()
        {
            string responseString = null;
            try
            {
                
                //build up URL string from config
                string URL = "https://" + Config.Server;
                if (Config.Port != 80 && Config.Port != 0)
                    URL += ":" + Config.Port.ToString();
                // Adds the separator only when Path lacks one: Path "check" becomes "/check", and
                // "/check" is left unchanged.
                if (!Config.Path.StartsWith("/"))
                    URL += "/";
                URL += Config.Path;

                //extract the points to a string
                string polyString = "";
                // Points are written as "x,y" and joined with "|". The points (1,2) and (3,4) give
                // "1,2|3,4", and an empty polygon gives "".
                for (int i = 0; i < Result.NumberPlatePolygon.Count; i++)
                {
                    if (i > 0) polyString += "|";
                    float x = Result.NumberPlatePolygon[i].X;
                    float y = Result.NumberPlatePolygon[i].Y;
                    polyString += x.ToString() + "," + y.ToString();
                }
                //extact the bouning box string
                float numberPlateBoundingBoxL = Result.NumberPlateBoundingBox.Left;
                float numberPlateBoundingBoxR = Result.NumberPlateBoundingBox.Right;
                float numberPlateBoundingBoxT = Result.NumberPlateBoundingBox.Top;
                float numberPlateBoundingBoxB = Result.NumberPlateBoundingBox.Bottom;
                // The box is sent as "left top right bottom" separated by spaces. Left 10, Top 20,
                // Right 110, Bottom 60 gives "10 20 110 60".
                string numberPlateBoundingBoxString = numberPlateBoundingBoxL.ToString() + " " + numberPlateBoundingBoxT.ToString() + " " + numberPlateBoundingBoxR.ToString() + " " + numberPlateBoundingBoxB.ToString();

                //build up POST data string
                MultipartFormDataContent form = new MultipartFormDataContent();

                //write values into multipart form data as separate streams.
                form.Add(new StringContent(ValidPostString(Config.APIKey)), "APIKey");

                //write values into multipart form data as separate streams.
                form.Add(new StringContent(ValidPostString(Result.NumberPlate)), "Detection_NumberPlate");
                form.Add(new StringContent(ValidPostString(Result.CountryCode)), "Detection_CountryCode");
                form.Add(new StringContent(ValidPostString(Result.TrendX.ToString())), "Detection_TrendX");
                form.Add(new StringContent(ValidPostString(Result.TrendY.ToString())), "Detection_TrendY");
                form.Add(new StringContent(ValidPostString(Result.LPRServerName)), "Detection_LPRServerName");
                form.Add(new StringContent(ValidPostString(Result.CameraName)), "Detection_CameraName");
                form.Add(new StringContent(ValidPostString(Result.CameraID)), "Detection_CameraID");
                form.Add(new StringContent(ValidPostString(Result.ObvoBexID)), "Detection_CentralDBID");
                form.Add(new StringContent(ValidPostString(Result.CameraP1)), "Detection_CameraP1");
                form.Add(new StringContent(ValidPostString(Result.CameraP2)), "Detection_CameraP2");
                form.Add(new StringContent(ValidPostString(Result.Latitude.ToString())), "Detection_Latitude");
                form.Add(new StringContent(ValidPostString(Result.Longitude.ToString())), "Detection_Longitude");
                form.Add(new StringContent(ValidPostString(Result.ConfidenceLevel.ToString())), "Detection_ConfidenceLevel");
                // The time uses dots in both date and time parts, for example "2020.01.31
                // 14.05.09".
                form.Add(new StringContent(ValidPostString(Result.DetectionTime.ToString("yyyy.MM.dd HH.mm.ss"))), "Detection_Time");
                form.Add(new StringContent(ValidPostString(polyString)), "Detection_NumberPlatePolygon");
                form.Add(new StringContent(ValidPostString(numberPlateBoundingBoxString)), "Detection_NumberPlateBoundingBox");
                form.Add(new StringContent(ValidPostString(Result.XMLExtra)), "Detection_XMLExtra");

                HttpClient client = new HttpClient();
                // Blocking on .Result is acceptable here because this runs on the dedicated worker
                // thread, not a UI or request thread.
                HttpResponseMessage postresult = client.PostAsync(URL, form).Result;
                // Only 200 counts as success. Any other status is logged with its name and leaves
                // responseString null.
                if (postresult.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    string extraDetailsStatusCode = postresult.StatusCode.ToString();
                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Unable to post to the http notification.",null, extraDetailsStatusCode);
                }
                else
                    responseString = postresult.Content.ReadAsStringAsync().Result;

                //clear up the POST invocations
                client.Dispose();
                form.Dispose();
            }
            catch (Exception ex)
            {

                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, ex.ToString(),ex);
            }
            return responseString;
        }


        /// <summary>
        /// Validates the plate, POSTs the lookup, parses the JSON reply and maps its status to a
        /// uuid or null. Every exception is caught and logged, so the caller only ever sees a uuid
        /// or null.
        /// </summary>
        protected string CheckPlate()
        {
            try
            {
                string cameraName = "<unknown>";
                string logger = null;
                cameraName = this.Result.CameraName;
                string extraLogDetails = "Camera: " + cameraName + Environment.NewLine;
                extraLogDetails += "NumberPlate: " + Result.NumberPlate + Environment.NewLine;
                extraLogDetails += "DetectionTime: " + Result.DetectionTime.ToLongDateString() + Environment.NewLine;

                // Plates of 4 to 30 characters inclusive are checked: "AB12" passes, while "AB1"
                // and a 31-character plate are rejected. A null plate throws here and ends in the
                // outer catch.
                if (Result.NumberPlate.Length<4 || Result.NumberPlate.Length > 30)
                {
                    //Results validation rule - reject results which are too short or too long
                    return null;
                }
                LookupObject seldelorLookupRequestObject = new LookupObject();
                seldelorLookupRequestObject.camera_id = Result.CameraID;
                seldelorLookupRequestObject.number_plate = Result.NumberPlate.ToUpper();
                // The camera ID finally sent is the one returned by ReplaceFields.
                seldelorLookupRequestObject.camera_id = ReplaceFields(Result.CameraID);

                Utility.MicroStopwatch RestSW = new Utility.MicroStopwatch();
                RestSW.Start();
                // RestSW times only the HTTP round trip, and that figure is added to the log
                // details on failure.
                var restResponse = PostLookup(seldelorLookupRequestObject);
                RestSW.Stop();

                // ErrorException marks a transport-level failure. Timeouts are logged at
                // VeryVerboseDebug and other failures at Debug, and both end the check.
                if (restResponse.ErrorException != null)
                {
                    if (restResponse.ResponseStatus == RestSharp.ResponseStatus.TimedOut)
                    {
                        string extraDetailsTimeout = extraLogDetails + "Time taken to execute: " + RestSW.ElapsedMilliseconds.ToString() + "ms";
                        Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.VeryVerboseDebug, "Error in Rest Execute:" + restResponse.ErrorException.Message, null, extraDetailsTimeout);
                    }
                    else
                    {
                        string extraDetailsError = extraLogDetails + "Time taken to execute: " + RestSW.ElapsedMilliseconds.ToString() + "ms" + Environment.NewLine;
                        extraDetailsError += "Repsonse Status: " + restResponse.ResponseStatus.ToString();
                        Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Debug, "Error in Rest Execute:" + restResponse.ErrorException.Message, null, extraDetailsError);
                    }
                    return null; //we can't continue, so abort.
                }

                LookupResponse restResponseObject = null;
                try
                {
                    // A JSON syntax or mapping failure is caught and logged. It leaves
                    // restResponseObject null, and that is handled by the null test below.
                    restResponseObject =
                        Newtonsoft.Json.JsonConvert.DeserializeObject<LookupResponse>(restResponse.Content);
                }
                catch (Newtonsoft.Json.JsonException jsonParseException)
                {
                    //we couldn't parse the JSON string into the object... error!
                    string responseError = "<No Error Message From Server>";
                    if (restResponseObject != null)
                        responseError = restResponseObject.message;

                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error,
                        "JSON Parse Error: Seldelor response for " + Result.NumberPlate + ":" + responseError, jsonParseException,
                        extraLogDetails);

                }

                // Covers both a failed parse and a body that deserialised to null.
                if (restResponseObject == null)
                {
                    //if the result is null, there was a problem reading the response - return null;
                    return null;
                }
                
                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.VeryVerboseDebug, "Unicode response for "+Result.NumberPlate+":" + restResponseObject.message, null, extraLogDetails);
                // Status is compared in lower case, so "Y" and "y" both count as a hit. A missing
                // status throws here and ends in the outer catch with null.
                switch (restResponseObject.status.ToLower())
                {
                    case "y":
                        logger = extraLogDetails + "Positive hit from '" + cameraName + "' when checking plate '" + Result.NumberPlate + "'";
                        Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Info, "Postiive hit from Seldelor Server.",null,logger);
                        return restResponseObject.uuid;
                    // A negative answer is not logged and falls through to the final null return.
                    case "n":
                        break;
                    // "e", "u" and any unknown status are logged as warnings with the error code,
                    // message and uuid, and no uuid is returned.
                    case "e":
                    case "u":
                    default:
                        //this was an error, so won't get a uuid to return
                        logger = extraLogDetails + "Error from camera '" + cameraName + "' when checking plate '" + Result.NumberPlate + "'" + Environment.NewLine;
                        logger += "Status: " + restResponseObject.status + Environment.NewLine;
                        logger += "Error Code: " + restResponseObject.errorCode + Environment.NewLine;
                        logger += "Message: " + restResponseObject.message +Environment.NewLine;
                        logger += "UUID: " + restResponseObject.uuid + Environment.NewLine;
                        Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Warning, "Error from Seldelor Server :" + restResponseObject.errorCode + " - " + restResponseObject.message, null, logger);

                        break;
                }
            }
            catch (Exception ex)
            {
                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Error checking plate - " + Result.NumberPlate + ":" + ex.Message, ex);
            }
            return null;
        }

        /// <summary>
        /// Property names match the JSON keys the lookup endpoint receives, for example
        /// {"camera_id":"...","number_plate":"AB12CD"}. Both start as empty strings rather than
        /// null.
        /// </summary>
        protected class LookupObject
        {
            public string camera_id { get; set;}
            public string number_plate { get; set; }

            public LookupObject()
            {
                camera_id = "";
                number_plate = "";
            }
        }


        /// <summary>
        /// PUT body for "lookup/{uuid}". SendImage sets verified to "Y" or "N" and fills
        /// image_base64 with the JPEG; decision starts as "match".
        /// </summary>
        protected class PlateVerificationObject
        {
            public string verified { get; set; }
            public string verifier_name { get; set; }
            public string verifier_contact_details { get; set; }
            public string image_base64 { get; set; }
            public string decision { get; set; }

            public PlateVerificationObject()
            {
                this.decision = "match";
            }
        }
        /// <summary>
        /// Reply to the lookup POST. status drives the switch in CheckPlate, and uuid becomes the
        /// key for the later verification PUT.
        /// </summary>
        protected class LookupResponse
        {
            public string status { get; set; }
            public string errorCode { get; set; }
            public string message { get; set; }
            public string uuid { get; set;}
        }

        /// <summary>
        /// Reply to the verification PUT. SendImage reads status and, on "y", copies the case,
        /// theft, vehicle and message fields into a new VehicleOfInterest.
        /// </summary>
        protected class PlateVerificationResponse
        {
            public bool success { get; set; }
            public string status { get; set; }
            public string message { get; set; }
            public string details { get; set;}
            public string case_number { get; set; }
            public string case_station { get; set; }
            public string date_stolen { get; set; }
            public string error_code { get; set; }
            public string engine { get; set; }
            public string vin { get; set; }
            public string make_description { get; set; }
            public string reason { get; set; }
            public string message1 { get; set; }
            public string message2 { get; set; }
        }

        /// <summary>
        /// A new RestClient is built for each request against SeldelorURL with a 3500 ms
        /// read/write timeout. RestSharp's Execute reports transport failures in the response
        /// instead of throwing.
        /// </summary>
        protected RestSharp.IRestResponse Execute(RestSharp.RestRequest request)
        {
            var client = new RestSharp.RestClient();
            client.BaseUrl = new Uri(SeldelorURL);
            client.ReadWriteTimeout = 3500;
            return client.Execute(request);
        }

        /// <summary>
        /// The API key travels in the x-api-key header, and the lookup object is sent as a JSON
        /// body to "lookup". The request timeout is 3500 ms, matching the client's read/write
        /// timeout.
        /// </summary>
        protected RestSharp.IRestResponse PostLookup(LookupObject lookupObject)
        {
            var request = new RestSharp.RestRequest();
            request.AddHeader("x-api-key", Config.APIKey);
            request.Resource = "lookup";
            request.Method = RestSharp.Method.POST;
            request.AddJsonBody(lookupObject);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.Timeout = 3500;
            return Execute(request);
        }
        /// <summary>
        /// Status codes of 401 and above throw, carrying the response body or else the status
        /// description. That exception reaches the catch in SendImage, which counts it as an error
        /// query.
        /// </summary>
        protected RestSharp.IRestResponse PutPlateVerification(PlateVerificationObject plateverification, string uuid)
        {
            var request = new RestSharp.RestRequest();
            request.AddHeader("x-api-key", Config.APIKey);
            request.Resource = "lookup/" + uuid;
            request.Method = RestSharp.Method.PUT;
            request.AddJsonBody(plateverification);
            request.RequestFormat = RestSharp.DataFormat.Json;
            var response = Execute(request);
            if ((int)response.StatusCode > 400)
                throw  new Exception(!String.IsNullOrEmpty(response.Content) ? response.Content : response.StatusDescription);
            Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.VeryVerboseDebug, "Seldelor Response:" + uuid + ":" + response.Content);
            return response;
        }

        /// <summary>
        /// Sends the detection's vehicle image as base64 JPEG for the given lookup uuid. It returns
        /// a populated VehicleOfInterest only when the verified "Y" upload gets status "y";
        /// otherwise it returns null. Failures are counted in ErrorQueries and logged.
        /// </summary>
        protected VehicleOfInterest SendImage(string UID, string verifier_name, string verifier_contact_details, bool SendOverviewImage)
        {
            VehicleOfInterest v = null;
            Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> IMG = null;
            string extraLoggingDetails = "";
            try
            {
                // Reading the image has its own try, so a failure there leads to the no-image path
                // below instead of aborting the method.
                IMG = this.Result.VehicleInFrame;
            }
            catch (Exception ex)
            {
                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Error resize image to send to Seldelor: " + ex.Message, ex);
                IMG = null;
            }
            try
            {
                if (IMG == null)
                {
                    //no image! So send nothing, and add a placeholder image
                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Error sending plate image, no image data in detection result");

                    // On this path nothing is uploaded and v stays null, so the method returns
                    // null. Only the log details record the blank image.
                    IMG = new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(50, 50);
                    extraLoggingDetails += "Blank image being generated." + Environment.NewLine;
                }
                else
                {
                    Utility.JpgConversion jpgc = new Utility.JpgConversion();
                    // The JPEG bytes are base64 encoded. The log notes the encoded length: 30000
                    // bytes become 40000 characters, four for every three bytes.
                    string base64 = Convert.ToBase64String(jpgc.ConvertImageToJpg(IMG,50));
                    extraLoggingDetails += "Image data size:"+base64.Length + Environment.NewLine;

                    PlateVerificationObject v3vo = new PlateVerificationObject();
                    v3vo.image_base64 = base64;

                    //Intepret the response from the verification now
                    if (verifier_name != null)
                    {
                        v3vo.verified = "Y";
                        v3vo.verifier_name = verifier_name;
                        v3vo.verifier_contact_details = verifier_contact_details;
                        v3vo.decision = "match";
                        RestSharp.IRestResponse resp = this.PutPlateVerification(v3vo,UID);

                        PlateVerificationResponse v2v3resp = Newtonsoft.Json.JsonConvert.DeserializeObject<PlateVerificationResponse>(resp.Content);


                        // A null status throws and is handled by the outer catch, which counts an
                        // error query and returns null.
                        switch (v2v3resp.status.ToLower())
                        {
                            case "y":
                                v = new VehicleOfInterest();
                                v.NumberPlate = this.Result.NumberPlate.ToUpper();
                                v.DataSource = "Unicode";
                                v.VehicleGUID = Guid.NewGuid().ToString();
                                // Adds the fixed level value 48 to every vehicle created from a
                                // positive verification.
                                v.Levels.Add(48);
                                v.ListName = "UnicodeVOI";
                                // Station and number are joined with a colon: "X" and "123" give
                                // "X:123", a number alone gives ":123", and neither gives "".
                                v.CaseNo = v2v3resp.case_station != null ? v2v3resp.case_station : "";
                                v.CaseNo += v2v3resp.case_number != null ? ":" + v2v3resp.case_number : "";
                                v.DateOfOffence = v2v3resp.date_stolen;
                                // message1 and message2 are joined by a newline; a missing
                                // message1 leaves only message2.
                                v.Notes = v2v3resp.message1 != null ? v2v3resp.message1 + Environment.NewLine : "";
                                v.Notes += v2v3resp.message2 != null ? v2v3resp.message2 : "";
                                v.Make = v2v3resp.make_description != null ? v2v3resp.make_description : "";
                                v.CrimeType = v2v3resp.reason != null ? v2v3resp.reason : "";
                                // The VIN is stored with a "VIN:" prefix, or left empty when the
                                // reply has none.
                                v.VehicleFeatures = v2v3resp.vin != null ? "VIN:" + v2v3resp.vin : "";
                                v.ReportedBy = "Seldelor";
                                v.ShortDescription = "Positive result from Seldelor";
                                break;
                            // Counts the failure and logs the server's error code. v stays null,
                            // so no vehicle is returned.
                            case "e":
                                //Cannot obtain information for this query - likely a network error.
                                System.Threading.Interlocked.Increment(ref this.ErrorQueries);
                                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Warning, "Error from Seldelor Server : " + this.Result.CameraName + " : " + v2v3resp.error_code + " - " + v2v3resp.message, null, extraLoggingDetails);
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        // An unverified upload never builds a VehicleOfInterest. It only reports
                        // "e" replies, so this path always returns null.
                        v3vo.verified = "N";
                        RestSharp.IRestResponse resp = this.PutPlateVerification(v3vo, UID);
                        PlateVerificationResponse v2v3resp = Newtonsoft.Json.JsonConvert.DeserializeObject<PlateVerificationResponse>(resp.Content);


                        switch (v2v3resp.status.ToLower())
                        {
                            
                            case "e":
                                //Cannot obtain information for this query - likely a network error.
                                System.Threading.Interlocked.Increment(ref this.ErrorQueries);
                                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Warning, "Error from Seldelor Server : " + this.Result.CameraName + " : " + v2v3resp.error_code + " - " + v2v3resp.message, null, extraLoggingDetails);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached by HTTP failures thrown from PutPlateVerification, JSON errors and
                // missing status fields. The image size details gathered so far are included in
                // the log.
                System.Threading.Interlocked.Increment(ref this.ErrorQueries);
                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Error sending plate image for plate " + this.Result.NumberPlate + " on camera '" + this.Result.CameraName + "' : " + ex.Message, ex, extraLoggingDetails);
                return null;
            }
            return v;
        }

    }
}
