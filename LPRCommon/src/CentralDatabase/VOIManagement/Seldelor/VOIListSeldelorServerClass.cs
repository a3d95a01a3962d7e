/*
 * Checks one camera plate read against a remote stolen-vehicle lookup service and turns a positive
 * hit into a single VOI record. QueryVOI screens the read (settings present, camera ID and API key
 * set, plate matching a local format rule, fewer than 51 calls in flight). It then POSTs the plate
 * through CheckPlate, which returns a lookup uuid only on a hit. SendImage then PUTs the vehicle
 * image and verification against that uuid and maps the reply into the VOI. Four Interlocked
 * counters shared across calls feed GetStats.
 */
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Config;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;


namespace LPRCommon.CentralDatabase.VOIManagement.Seldelor
{
    /// <summary>
    /// A plate-lookup source that only answers per-site camera queries; ActiveVOIDatabase must
    /// carry SeldelorSettings before QueryVOI can reach the server.
    /// </summary>
    public class VOIListSeldelorServerClass : VOIDatabaseClass
    {
        /// <summary>
        /// Wraps one PlateFilteringRule so QueryVOI can test plates against the rules in order and
        /// stop at the first match.
        /// </summary>
        protected class RuleProcessorClass
        {
            private PlateFilteringRule FilterRule;
            public int Ordinal
            {
                get { return FilterRule.Ordinal; }
            }

            public RuleProcessorClass(PlateFilteringRule rule)
            {
                FilterRule = rule;
            }

            /// <summary>
            /// Returns true only when the rule is enabled and its pattern matches the whole plate,
            /// ignoring case, and then reports the rule's own status. A disabled rule, no match, or
            /// a regex exception all give false with status error, so the caller moves on to the
            /// next rule.
            /// </summary>
            public bool CheckPlate(string plate, out PlateFilteringRule.PlateStatusEnum status)
            {
                if (FilterRule.Enabled)
                {
                    try
                    {
                        if (Regex.IsMatch(plate, FilterRule.RegularExpression, RegexOptions.IgnoreCase))
                        {
                            status = FilterRule.PlateStatus;
                            return true;
                        }
                    }
                    catch(Exception e)
                    {
                        // A bad pattern is logged rather than thrown so one broken rule cannot
                        // stop the remaining rules being tried.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "PlateFilteringProcessor Error: " + e.Message, e);
                    }
                }
                status = PlateFilteringRule.PlateStatusEnum.error;
                return false;
            }
        }

        //This is serialized
        protected class LookupObject
        {
            /// <summary>
            /// Property names are the JSON field names of the lookup POST body, so renaming them
            /// changes the request.
            /// </summary>
            public String camera_id { get; set; }
            public String number_plate { get; set; }

            public LookupObject()
            {
                camera_id = "";
                number_plate = "";
            }
        }

        /// <summary>
        /// Body of the verification PUT sent to lookup/{uuid}; property names are the JSON field
        /// names, and decision starts as "match" even before SendImage sets it.
        /// </summary>
        protected class PlateVerificationObject
        {
            public String verified { get; set; }
            public String verifier_name { get; set; }
            public String verifier_contact_details { get; set; }
            public String image_base64 { get; set; }
            public String decision { get; set; }

            public PlateVerificationObject()
            {
                decision = "match";
            }
        }

        /// <summary>
        /// Reply to the lookup POST; status drives CheckPlate's switch and uuid is the key that
        /// SendImage later PUTs against.
        /// </summary>
        protected class LookupResponse
        {
            public String status { get; set; }
            public String errorCode { get; set; }
            public String message { get; set; }
            public String uuid { get; set; }
        }

        /// <summary>
        /// Reply to the verification PUT; on status "y" SendImage copies the case, vehicle and
        /// message fields into the VOI.
        /// </summary>
        protected class PlateVerificationResponse
        {
            public bool success { get; set; }
            public String status { get; set; }
            public String message { get; set; }
            public String details { get; set; }
            public String case_number { get; set; }
            public String case_station { get; set; }
            public String date_stolen { get; set; }
            public String error_code { get; set; }
            public String engine { get; set; }
            public String vin { get; set; }
            public String make_description { get; set; }
            public String reason { get; set; }
            public String message1 { get; set; }
            public String message2 { get; set; }
        }

        /// <summary>
        /// Built once in the constructor from FilterRules in array order, which is the order plates
        /// are tested.
        /// </summary>
        protected List<RuleProcessorClass> RuleList;

        /// <summary>
        /// PendingQueries counts calls currently waiting on the server and is also the throttle
        /// QueryVOI checks; the other three only ever grow and are read by GetStats.
        /// </summary>
        protected Int64 PendingQueries;
        protected Int64 DiscardedQueries;
        protected Int64 TotalQueries;
        protected Int64 ErrorQueries;

        /// <summary>
        /// Every rule reports valid, so what matters is only whether any rule matches; a plate
        /// matching none stays invalid_discard and is dropped. For example "ABC123" matches the
        /// first rule, "ABC123GP" fails it because it ends in letters but matches the second, and
        /// "123" matches none. \D accepts any non-digit, not only letters.
        /// </summary>
        private PlateFilteringRule[] FilterRules = new PlateFilteringRule[]
        {
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "Standard 2/3 letter plates", RegularExpression = @"^\D{2,3}\d{1,6}$", Ordinal = 0 },
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "XXXNNN format plates for all provinces", RegularExpression = @"^\D{3}\d{3}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$", Ordinal = 1 },
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "XXNNXX format plates for all provinces", RegularExpression = @"^\D{2}\d{2}\D{2}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$", Ordinal = 2 },
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "Government", RegularExpression = @"^(G)\D{2}\d{3}G$", Ordinal = 3 },
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "Police", RegularExpression = @"^(B)\D{2}\d{3}B$", Ordinal = 4 },
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "Personalised Plates", RegularExpression = @"^.{1,10}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$", Ordinal = 5 },
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "Mlitary", RegularExpression = @"^\D{3}\d{3}M$", Ordinal = 6 },
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "Diplomatic New", RegularExpression = @"^\d{3}(D|S)\d{3}D$", Ordinal = 7 },
            new PlateFilteringRule() { PlateStatus = PlateFilteringRule.PlateStatusEnum.valid, Enabled = true, Description = "Diplomatic Old", RegularExpression = @"^(D|S)BBB\d{3}D$", Ordinal = 8 }
        };

        /// <summary>
        /// All counters start at zero and each filter rule is wrapped in a RuleProcessorClass in
        /// array order.
        /// </summary>
        public VOIListSeldelorServerClass(CentralDatabaseServerClass server, VOIDatabase voi_db) : base(server, voi_db)
        {
            TotalQueries = 0;
            PendingQueries = 0;
            DiscardedQueries = 0;
            ErrorQueries = 0;
            List<RuleProcessorClass> list = new List<RuleProcessorClass>();
            foreach (PlateFilteringRule rule in FilterRules)
            {
                RuleProcessorClass rp = new RuleProcessorClass(rule);
                list.Add(rp);
            }
            RuleList = list;
        }

        /// <summary>
        /// Swaps in a different database only when one is given; a null argument keeps the one from
        /// the constructor. Nothing is opened here, which is why Shutdown has nothing to release.
        /// </summary>
        public override void Start(VOIDatabase voi_db = null)
        {
            if (voi_db != null)
            {
                ActiveVOIDatabase = voi_db;
            }
        }

        public override void Shutdown()
        {
        }

        public override List<VOI> QueryVOI(PlateQuery query, ActiveSiteClass site)
        {
            // A disabled database answers every query with null before any checks or counting.
            if (!ActiveVOIDatabase.Enabled)
            {
                return null;
            }
            List<VOI> result = null;
            try
            {
                // Server address, port and timeout all come from these settings, so without them
                // no request can be built.
                if (ActiveVOIDatabase.SeldelorSettings == null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Seldelor setting not set on database '" + ActiveVOIDatabase.Name + "'");
                    return null;
                }
                //Check if we have values for the specific camera
                if (query.SeldelorCameraID == null || query.SeldelorCameraID.Length == 0)
                {
                    // The camera name is looked up only to make the log readable; it falls back to
                    // "<unknown>" when the camera ID is not in the site list.
                    String camname = "<unknown>";
                    Camera cam = site.SiteDetails.Cameras.Find(a => a.ID == query.CameraID);
                    if (cam != null)
                        camname = cam.Name;
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Seldelor camera ID not set on site '" + site.SiteDetails.Name + "', camera '" + camname + "'");
                    return null;
                }

                // The API key travels in the x-api-key header of both the lookup and the
                // verification requests.
                if (query.SeldelorAPIKey == null || query.SeldelorAPIKey.Length == 0)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Seldelor API Key not set on site '" + site.SiteDetails.Name + "'");
                    return null;
                }

                // Starts as invalid_discard so that a plate no rule accepts keeps that status; the
                // loop takes the status of the first enabled rule that matches and stops there.
                PlateFilteringRule.PlateStatusEnum status = PlateFilteringRule.PlateStatusEnum.invalid_discard;
                foreach (RuleProcessorClass rp in RuleList)
                {
                    PlateFilteringRule.PlateStatusEnum s;
                    if (rp.CheckPlate(query.NumberPlate, out s))
                    {
                        status = s;
                        int matchordinal = rp.Ordinal;
                        break;
                    }
                }

                // Discarded plates are logged only at verbose level and are not added to any
                // counter.
                if (status == PlateFilteringRule.PlateStatusEnum.invalid_discard)
                {
                    String ctxId = "Site/CameraID:" + site.SiteDetails.Name + "/" + query.CameraID;
                    GlobalErrorHandler.LogMessage(LogLevelEnum.VerboseDebug, ActiveVOIDatabase.Name + ":Invalid plate '" + query.NumberPlate + "' has been discarded.", null, ctxId);
                    return null;
                }

                // Throttle on in-flight calls: at 50 pending the next query is still sent and the
                // count becomes 51; at 51 or more, queries are discarded and counted in
                // DiscardedQueries.
                if (PendingQueries > 50)
                {
                    Interlocked.Increment(ref DiscardedQueries);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too many pending queries, query from '" + site.SiteDetails.Name + "' has been discarded.");
                    return null;
                }

                // TotalQueries counts only queries that passed every check above and are actually
                // sent.
                Interlocked.Increment(ref TotalQueries);
                Interlocked.Increment(ref PendingQueries);

                try
                {
                    query.SeldelorURL = "https://" + ActiveVOIDatabase.SeldelorSettings.ServerAddress + ":" + ActiveVOIDatabase.SeldelorSettings.Port + "/api/v2/";
                    // A non-null uuid means the server reported a positive hit; no hit, errors and
                    // timeouts all come back as null and end the query with no result.
                    String uidResponse = CheckPlate(query, site);
                    if (uidResponse != null)
                    {
                        // A non-null verifier name makes SendImage send a verified "Y" decision
                        // with these details and build the VOI from the reply.
                        VOI voi = SendImage(site, query, uidResponse, "LPR Vault Test - unverified", "0825550100", true);
                        if (voi != null)
                        {
                            result = new List<VOI>();
                            result.Add(voi);
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListSeldelorServerClass Exception:" + ex.Message, ex);
                    Interlocked.Increment(ref ErrorQueries);
                }
                // Runs after the inner catch as well, so the pending count falls back even when
                // the request throws.
                Interlocked.Decrement(ref PendingQueries);
            }
            catch (Exception ex)
            {
                // Reached by failures outside the request block, such as missing site details, and
                // returns whatever result holds, which is null at that point.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListSeldelorServerClass Exception:" + ex.Message, ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// POSTs the plate to the lookup resource and returns the server's uuid only when status is
        /// "y"; every other outcome, including transport failure, bad JSON or an exception, returns
        /// null after logging. Transport failures here are not added to ErrorQueries.
        /// </summary>
        protected String CheckPlate(PlateQuery query, ActiveSiteClass site)
        {
            try
            {
                String camname = "<unknown>";
                String errmess = null;
                Camera cam = site.SiteDetails.Cameras.Find(a => a.ID == query.CameraID);
                if (cam != null)
                    camname = cam.Name;

                // ctxId is a multi-line context block appended to every log entry from this
                // method.
                String ctxId = "Site: " + site.SiteDetails.Name + Environment.NewLine;
                ctxId += "Camera: " + camname + Environment.NewLine;
                ctxId += "NumberPlate: " + query.NumberPlate + Environment.NewLine;
                ctxId += "DetectionTime: " + query.DetectionTime.ToLongDateString() + Environment.NewLine;

                // Plates shorter than 4 or longer than 30 characters are never sent; a 3-character
                // read such as "AB1" can pass the format rules yet stop here.
                if (query.NumberPlate.Length < 4 || query.NumberPlate.Length > 30)
                {
                    return null;
                }

                // The plate is sent upper-cased so the server sees one form whatever case the
                // camera produced.
                LookupObject request = new LookupObject();
                request.camera_id = query.SeldelorCameraID;
                request.number_plate = query.NumberPlate.ToUpper();

                // The elapsed time is only used in the failure log to show how long the request
                // ran before failing.
                MicroStopwatch ms = new MicroStopwatch();
                ms.Start();
                IRestResponse response = PostLookup(query, request);
                ms.Stop();
                // A transport-level failure sets ErrorException; timeouts are logged at a quieter
                // level than other failures, and both return null.
                if (response.ErrorException != null)
                {
                    if (response.ResponseStatus == ResponseStatus.TimedOut)
                    {
                        ctxId += "Time taken to execute: " + ms.ElapsedMilliseconds.ToString() + "ms";
                        GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, ActiveVOIDatabase.Name + ":Error in Rest Execute:" + response.ErrorException.Message, null, ctxId);
                    }
                    else
                    {
                        ctxId += "Time taken to execute: " + ms.ElapsedMilliseconds.ToString() + "ms" + Environment.NewLine;
                        ctxId += "Repsonse Status: " + response.ResponseStatus.ToString();
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, ActiveVOIDatabase.Name + ":Error in Rest Execute:" + response.ErrorException.Message, null, ctxId);
                    }
                    return null;
                }
                LookupResponse lookup = null;
                try
                {
                    // A body that is not valid JSON lands in the catch below and leaves lookup
                    // null, which ends the method with null.
                    lookup = JsonConvert.DeserializeObject<LookupResponse>(response.Content);
                }
                catch (JsonException je)
                {
                    String errmsg = "<No Error Message From Server>";
                    if (lookup != null)
                        errmsg = lookup.message;
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "JSON Parse Error:" + ActiveVOIDatabase.Name + ":Seldelor response for " + query.NumberPlate + ":" + errmsg, je, ctxId);
                }
                if (lookup == null)
                    return null;

                GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, ActiveVOIDatabase.Name + ":Unicode response for " + query.NumberPlate + ":" + lookup.message, null, ctxId);

                // Status is compared in lower case. "n" returns null with no log, "y" returns the
                // uuid, and "e", "u" or any unrecognised status fall through to the warning below.
                switch (lookup.status.ToLower())
                {
                    case "y":
                        errmess = ctxId + "Positive hit from '" + camname + "' when checking plate '" + query.NumberPlate + "'";
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, ActiveVOIDatabase.Name + ":Postiive hit from Seldelor Server.", null, errmess);
                        return lookup.uuid;
                    case "e":
                        break;
                    case "u":
                        break;
                    case "n":
                        return null;
                }

                // Builds the warning context from everything the server sent back so the failing
                // reply can be read in full from the log.
                errmess = ctxId + "Error from camera '" + camname + "' when checking plate '" + query.NumberPlate + "'" + Environment.NewLine;
                errmess += "Status: " + lookup.status + Environment.NewLine;
                errmess += "Error Code: " + lookup.errorCode + Environment.NewLine;
                errmess += "Message: " + lookup.message + Environment.NewLine;
                errmess += "UUID: " + lookup.uuid + Environment.NewLine;

                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, ActiveVOIDatabase.Name + ":Error from Seldelor Server :" + lookup.errorCode + " - " + lookup.message, null, errmess);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Error checking plate - " + query.NumberPlate + ":" + e.Message, e);
            }
            return null;
        }

        /// <summary>
        /// Creates a new RestClient for every request, with its base URL taken from
        /// query.SeldelorURL, so QueryVOI must set that URL before either the lookup or the
        /// verification call.
        /// </summary>
        protected IRestResponse Execute(PlateQuery query, RestRequest request)
        {
            var client = new RestClient();
            // RestSharp timeouts are in milliseconds, so TimeOut is read as milliseconds.
            client.ReadWriteTimeout = ActiveVOIDatabase.SeldelorSettings.TimeOut;
            client.BaseUrl = new Uri(query.SeldelorURL);

            return client.Execute(request);
        }

        /// <summary>
        /// Sends the lookup object as a JSON POST to base URL plus "lookup", with the API key
        /// header and a request timeout taken from the settings.
        /// </summary>
        protected IRestResponse PostLookup(PlateQuery query, LookupObject lookupObject)
        {
            RestRequest request = new RestRequest();
            request.AddHeader("x-api-key", query.SeldelorAPIKey);
            request.Resource = "lookup";
            request.Method = Method.POST;
            request.AddJsonBody(lookupObject);
            request.RequestFormat = DataFormat.Json;
            request.Timeout = ActiveVOIDatabase.SeldelorSettings.TimeOut;
            return Execute(query, request);
        }


        /// <summary>
        /// PUTs the verification object to "lookup/{uuid}" with the same API key. Only status codes
        /// above 400 throw, carrying the response body or, if that is empty, the status
        /// description; 400 and lower codes are logged and returned for the caller to parse.
        /// </summary>
        protected IRestResponse PutPlateVerification(PlateQuery query, PlateVerificationObject plateverification, String uuid)
        {
            RestRequest request = new RestRequest();
            request.AddHeader("x-api-key", query.SeldelorAPIKey);
            request.Resource = "lookup/" + uuid;
            request.Method = Method.PUT;
            request.AddJsonBody(plateverification);
            request.RequestFormat = DataFormat.Json;
            IRestResponse ir = Execute(query, request);
            if (ir.StatusCode > HttpStatusCode.BadRequest)
            {
                throw new Exception(!String.IsNullOrEmpty(ir.Content) ? ir.Content : ir.StatusDescription);
            }
            GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "Seldelor Response:" + uuid + ":" + ir.Content);
            return ir;
        }

        /// <summary>
        /// Fetches the detection's vehicle image, sends it as base64 with the verification decision
        /// against the uuid from CheckPlate, and returns a VOI only when a verified decision gets
        /// status "y" back. Image, server and parse failures are caught here, counted in
        /// ErrorQueries and yield null.
        /// </summary>
        protected VOI SendImage(ActiveSiteClass site, PlateQuery query, String UID, String verifier_name, String verifier_contact_details, bool SendOverviewImage)
        {
            VOI result = null;
            Emgu.CV.Image<Emgu.CV.Structure.Bgr, Byte> img = null;
            String log = "";
            VehicleDetectionImage vdimg = null;
            try
            {
                // Asks the site for a car-only JPEG at 60 percent compression for this detection;
                // with a null site, vdimg stays null.
                if (site != null)
                {
                    VehicleDetectionImage req = new VehicleDetectionImage();
                    req.DetectionID = query.DetectionID;
                    req.JpegCompressionPercentage = 60;
                    req.RequestedImage = VehicleDetectionImage.RequestedImageEnum.CarOnly;
                    req.SiteGUID = site.SiteDetails.GUID;
                    vdimg = site.GetVehicleDetectionImage(req);
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Error resize image to send to Seldelor: " + e.Message, e);
                img = null;
            }
            try
            {
                // With no detection image nothing is sent to the server and the method returns
                // null.
                if (vdimg == null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Error sending plate image, no image data in detection result");
                    img = new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(50, 50);
                    log += "Blank image being generated." + Environment.NewLine;
                }
                else
                {
                    // A detection with no image bytes gets a blank 50 by 50 JPEG instead, so the
                    // verification still carries an image.
                    if (vdimg.ImageData == null)
                    {
                        img = new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(50, 50);
                        vdimg.ImageData = img.ToJpegData();
                    }
                    // The base64 length goes into the log context that is attached to server
                    // errors and exceptions.
                    String b64 = Convert.ToBase64String(vdimg.ImageData);

                    log += "Image data size:" + b64.Length + Environment.NewLine;

                    PlateVerificationObject po = new PlateVerificationObject();
                    po.image_base64 = b64;
                    // A non-null verifier name selects the verified path; the else path sends
                    // verified "N", only logs an error status, and never builds a VOI.
                    if (verifier_name != null)
                    {
                        po.verified = "Y";
                        po.verifier_name = verifier_name;
                        po.verifier_contact_details = verifier_contact_details;
                        po.decision = "match";
                        IRestResponse response = PutPlateVerification(query, po, UID);

                        PlateVerificationResponse vresp = JsonConvert.DeserializeObject<PlateVerificationResponse>(response.Content);
                        // Status is compared in lower case; only "y" produces a VOI, "e" is
                        // counted as an error, and "u", "n" or any other value return null.
                        switch (vresp.status.ToLower())
                        {
                            case "y":
                                result = new VOI();
                                result.NumberPlate = query.NumberPlate.ToUpper();
                                result.CrimeDetails = new VOICrimeDetails();
                                // Case number is station and number joined by a colon: station "X"
                                // with number "123" gives "X:123", a missing station gives ":123",
                                // and both missing give an empty string.
                                result.CrimeDetails.CaseNo = vresp.case_station != null ? vresp.case_station : "";
                                result.CrimeDetails.CaseNo += vresp.case_number != null ? ":" + vresp.case_number : "";
                                DateTime dateOfOffence = DateTime.MinValue;
                                String format;
                                //examples "07/10/2022"
                                format = "d/M/yyyy";
                                // The date is read day first, so "07/10/2022" becomes 7 October
                                // 2022; a missing or unparseable date is logged with the whole
                                // reply and left as DateTime.MinValue.
                                if (DateTime.TryParseExact(vresp.date_stolen, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateOfOffence))
                                {
                                    result.CrimeDetails.DateOfOffence = dateOfOffence;
                                }
                                else
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to parser date '" + vresp.date_stolen + "' for number plate '" + query.NumberPlate + "'", null, response.Content);
                                    result.CrimeDetails.DateOfOffence = DateTime.MinValue;
                                }
                                // message1 "A" and message2 "B" give "A", a line break, then "B";
                                // with only message2 set the notes are just "B".
                                result.Notes = vresp.message1 != null ? vresp.message1 + Environment.NewLine : "";
                                result.Notes += vresp.message2 != null ? vresp.message2 : "";
                                result.Make = vresp.make_description != null ? vresp.make_description : "";
                                result.CrimeDetails.Offence = vresp.reason != null ? vresp.reason : "";
                                // Absent text fields become empty strings so the VOI never holds
                                // nulls for these values.
                                result.VehicleFeatures = vresp.vin != null ? "VIN:" + vresp.vin : "";
                                result.CrimeDetails.ReportedBy = "Seldelor";
                                result.CrimeDetails.ShortDescription = "Positive result from Seldelor";
                                result.Levels.Add(1 + 32);
                                break;

                            // An error status from the verification call counts in ErrorQueries,
                            // as an exception does, and the query ends with no VOI.
                            case "e":
                                Interlocked.Increment(ref ErrorQueries);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, ActiveVOIDatabase.Name + ":Error from Seldelor Server : " + query.SeldelorCameraID + " : " + vresp.error_code + " - " + vresp.message, null, log);
                                break;

                            case "u":
                                break;

                            case "n":
                                break;
                        }
                    }
                    else
                    {
                        // Unverified decisions only report back to the server; whatever status
                        // returns, result stays null.
                        po.verified = "N";
                        IRestResponse response = PutPlateVerification(query, po, UID);
                        PlateVerificationResponse lookup = JsonConvert.DeserializeObject<PlateVerificationResponse>(response.Content);
                        switch (lookup.status.ToLower())
                        {
                            case "y":
                                break;

                            case "e":
                                Interlocked.Increment(ref ErrorQueries);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, ActiveVOIDatabase.Name + ":Error from Seldelor Server : " + query.SeldelorCameraID + " : " + lookup.error_code + " - " + lookup.message, null, log);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches the exception PutPlateVerification throws for codes above 400, as well
                // as JSON or status failures, and counts each in ErrorQueries.
                Interlocked.Increment(ref ErrorQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":" + site.SiteDetails.Name + ":Error sending plate image for plate " + query.NumberPlate + " on camera '" + query.SeldelorCameraID + "' : " + e.Message, e, log);
                return null;
            }
            return result;
        }

        /// <summary>
        /// This source answers no user searches; both user-facing queries return null.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, User user)
        {
            return null;
        }

        public override WSVOISearchResultList FindVOI(WSVOISearch query, User user)
        {
            return null;
        }

        #region Stats

        /// <summary>
        /// Builds a dashboard snapshot from the live counter values; Status is always "OK"
        /// regardless of how many errors have been counted.
        /// </summary>
        public override WSDashboardVOIDatabaseStatus GetStats()
        {
            return new WSDashboardVOIDatabaseStatus()
            {
                PendingQueries = this.PendingQueries,
                DiscardedQueries = this.DiscardedQueries,
                TotalQueries = this.TotalQueries,
                Errors = this.ErrorQueries,
                Status = "OK",
                GUID = ActiveVOIDatabase.GUID,
                Name = ActiveVOIDatabase.Name
            };
        }

        #endregion Stats
    }
}
