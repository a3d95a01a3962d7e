/*
 * Forwards each plate detection to an external HTTP service instead of matching it against a
 * vehicle list. Start must run first: it posts the configured credentials to the token endpoint
 * and keeps the returned bearer token. Each QueryVOI call then builds a PlateReadObject from the
 * query and the site, sends it as JSON with that token, and returns no VOI matches. Interlocked
 * counters track pending, discarded, total and failed sends, and GetStats reports them. Shutdown
 * clears the token. The constructor also wraps a fixed table of plate-format rules in
 * RuleProcessorClass objects held in RuleList.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.UserManagement;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using ObvoBex.WebClient.Types;
using RestSharp;
using System.Net;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.VOIManagement.COVID19
{
    /// <summary>
    /// The query counters are only changed through Interlocked, so one instance can serve
    /// concurrent QueryVOI calls from several sites.
    /// </summary>
    public class VOIListCovid19ServerClass : VOIDatabaseClass
    {
        protected List<RuleProcessorClass> RuleList;
        /// <summary>
        /// Number of sends in flight; QueryVOI reads it to decide whether to discard a new query.
        /// </summary>
        protected long PendingQueries;
        protected long DiscardedQueries;
        protected long TotalQueries;
        protected long ErrorQueries;
        /// <summary>
        /// Bearer token set by Start and cleared by Shutdown; QueryVOI sends whatever value it
        /// holds at the time.
        /// </summary>
        protected string Token;
        /// <summary>
        /// Plate formats with Ordinal 0 to 8 in array order. Matching ignores case, so "abc123gp"
        /// matches the same pattern as "ABC123GP" (the Ordinal 1 format: three non-digits, three
        /// digits, then a listed suffix).
        /// </summary>
        PlateFilteringRule[] FilterRules = new PlateFilteringRule[]
        {
            new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "Standard 2/3 letter plates",
                    RegularExpression = @"^\D{2,3}\d{1,6}$",
                    Ordinal = 0
                },
            new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "XXXNNN format plates for all provinces",
                    RegularExpression = @"^\D{3}\d{3}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",
                    Ordinal = 1
                },
            new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "XXNNXX format plates for all provinces",
                    RegularExpression = @"^\D{2}\d{2}\D{2}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",
                    Ordinal = 2
                },
            
            new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "Government",
                    RegularExpression = @"^(G)\D{2}\d{3}G$",
                    Ordinal = 3
                },
            new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "Police",
                    RegularExpression = @"^(B)\D{2}\d{3}B$",
                    Ordinal = 4
                },
            new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "Personalised Plates",
                    RegularExpression = @"^.{1,10}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",
                    Ordinal = 5
                },
            new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "Mlitary",
                    RegularExpression = @"^\D{3}\d{3}M$",
                    Ordinal = 6
                },
            new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "Diplomatic New",
                    RegularExpression = @"^\d{3}(D|S)\d{3}D$",
                    Ordinal = 7
                },
                new PlateFilteringRule()
                {
                    PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,
                    Enabled = true,
                    Description = "Diplomatic Old",
                    RegularExpression = @"^(D|S)BBB\d{3}D$",
                    Ordinal = 8
                },
        };

        #region private classes
        /// <summary>
        /// Wraps one PlateFilteringRule and tests plates against its regular expression.
        /// </summary>
        protected class RuleProcessorClass
        {
            PlateFilteringRule FilterRule;
    
            public int Ordinal
            {
                get { return FilterRule.Ordinal; }
            }
    
            public RuleProcessorClass(
                PlateFilteringRule rule)
            {
                FilterRule = rule;
            }
    
            /// <summary>
            /// Returns true with the rule's PlateStatus only when the rule is enabled and the plate
            /// matches. A disabled rule, a non-match and a regex exception (logged) all return
            /// false with status error, so callers must check the return value rather than the
            /// status.
            /// </summary>
            public bool CheckPlate(string plate, out PlateFilteringRule.PlateStatusEnum status)
            {
                if (FilterRule.Enabled)
                {
                    try
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(plate, FilterRule.RegularExpression,
                                                                         System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            status = FilterRule.PlateStatus;
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "PlateFilteringProcessor Error: " + ex.Message, ex);
                    }
                }
    
                status = PlateFilteringRule.PlateStatusEnum.error;
                return false;
            }
        }

        /// <summary>
        /// OptIn means only members marked with JsonProperty are serialised; the property names
        /// become the JSON field names the service receives.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        protected class PlateReadObject
        {
            [JsonProperty(PropertyName = "SiteGUID", Required = Required.Default)]
            public string SiteGUID { get; set; }
            [JsonProperty(PropertyName = "CameraID", Required = Required.Default)]
            public string CameraID { get; set; }
            [JsonProperty(PropertyName = "NumberPlate", Required = Required.Default)]
            public string NumberPlate { get; set; }
            [JsonProperty(PropertyName = "Lat", Required = Required.Default)]
            public float Lat { get; set; }
            [JsonProperty(PropertyName = "Lon", Required = Required.Default)]
            public float Lon { get; set; }
            [JsonProperty(PropertyName = "DetectionTime", Required = Required.Default)]
            public DateTime DetectionTime { get; set; }
            [JsonProperty(PropertyName = "SourceID", Required = Required.Default)]
            public string SourceID { get; set; }

            /// <summary>
            /// Every payload carries the same SourceID, because no code here changes it after
            /// construction.
            /// </summary>
            public PlateReadObject()
            {
                SourceID = "rentetra";
            }
        }

        #endregion


        public VOIListCovid19ServerClass(
            CentralDatabaseServerClass server,
            VOIDatabase voi_db)
            : base(server, voi_db)
        {
            PendingQueries = 0;
            DiscardedQueries = 0;
            TotalQueries = 0;
            ErrorQueries = 0;

            // One processor per rule, in array order, so RuleList keeps ascending Ordinal order.
            List<RuleProcessorClass> rules = new List<RuleProcessorClass>();
            foreach (PlateFilteringRule filter_rule in FilterRules)
            {
                RuleProcessorClass rule_processor = new RuleProcessorClass(filter_rule);
                rules.Add(rule_processor);
            }

            RuleList = rules;
            Token = "";
        }

        /// <summary>
        /// Logs in to the service and stores the token, which later sends depend on. A non-null
        /// voi_db replaces the active settings before the login; passing null reuses the current
        /// ActiveVOIDatabase.
        /// </summary>
        public override void Start(VOIDatabase voi_db = null)
        {
            if(voi_db != null)
            {
                ActiveVOIDatabase = voi_db;
            }

            RestRequest request = new RestRequest();
            // The credentials travel as query parameters on a POST, not in a body.
            request.AddQueryParameter("username", ActiveVOIDatabase.COVID19Settings.Username);
            request.AddQueryParameter("password", ActiveVOIDatabase.COVID19Settings.Password); 
            
            request.Resource = "/api/Token?";
            request.Method = Method.POST;

            RestClient client = new RestClient();
            client.BaseUrl = new Uri(ActiveVOIDatabase.COVID19Settings.URL);

            IRestResponse response = client.Execute(request);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                Token = response.Content;
                // Strips the enclosing quotes when the body is a JSON string: a body of "abc123"
                // (seven characters including quotes) becomes abc123.
                if (Token.Substring(0, 1) == "\"")
                {
                    Token = Token.Substring(1, Token.Length - 2);
                }
            }
            else
            {
                // On any non-200 status Token keeps its previous value and only the status and
                // body are logged.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListCovid19ServerClass: Error response from server: " + response.StatusCode.ToString(), null, response.Content);
            }
        }

        /// <summary>
        /// Clears the token so later sends carry no valid credential until Start is called again.
        /// </summary>
        public override void Shutdown()
        {
            Token = "";
        }

        /// <summary>
        /// Sends one detection to the service. It returns null when the database is disabled, when
        /// the service settings are missing, or when the plate length falls outside 4 to 30.
        /// Otherwise it sends the plate unless too many sends are pending. The return value is null
        /// on every path; the effect of the call is the HTTP post and the counter updates.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, ActiveSiteClass site)
        {
            if (!ActiveVOIDatabase.Enabled)
                return null;

            if (ActiveVOIDatabase.COVID19Settings == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":COVID19 setting not set on database '" + ActiveVOIDatabase.Name + "'", null);
                return null;
            }

            // A three-character plate such as "AB1" is dropped here without being counted in
            // TotalQueries.
            if (query.NumberPlate.Length < 4 || query.NumberPlate.Length > 30)
            {
                return null;
            }

            List<VOI> results = null;

            // Counts every query that passed the checks above, including those discarded below.
            Interlocked.Increment(ref TotalQueries);

            //Too many pending requests so discard this query.
            if (Interlocked.Read(ref PendingQueries) > 50)
            {
                // With more than 50 sends pending, for example 51, this query is logged and
                // dropped without contacting the service.
                Interlocked.Increment(ref DiscardedQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too many pending queries, query from '" + site.SiteDetails.Name + "' has been discarded.", null);
                return results;
            }

            // Paired with the decrement after the try/catch. Because the catch handles every
            // exception, the decrement always runs and the pending count stays balanced.
            Interlocked.Increment(ref PendingQueries);
            try
            {
                // The service receives the site GUID, camera, plate, position and detection time
                // taken from the query and site.
                PlateReadObject plate_to_send = new PlateReadObject();
                plate_to_send.CameraID = query.CameraID.ToString();
                plate_to_send.SiteGUID = site.SiteDetails.GUID;
                plate_to_send.DetectionTime = query.DetectionTime;
                plate_to_send.Lat = query.Latitude;
                plate_to_send.Lon = query.Longitude;

                plate_to_send.NumberPlate = query.NumberPlate;

                GlobalErrorHandler.LogMessage(LogLevelEnum.VerboseDebug, "New detection result in COVID19 Class: " + ActiveVOIDatabase.Name + " -- " + query.NumberPlate);
                RestRequest request = new RestRequest();
                // Uses the token stored by Start; no new login is attempted here even when the
                // service rejects the token.
                request.AddHeader("Authorization", "Bearer " + Token);
                request.Resource = "api/RegData/Save";
                request.Method = Method.POST;
                request.AddJsonBody(plate_to_send);
                request.RequestFormat = DataFormat.Json;

                RestClient client = new RestClient();
                client.BaseUrl = new Uri(ActiveVOIDatabase.COVID19Settings.URL);
                IRestResponse response = client.Execute(request);
                // Any status other than 200 counts as an error and is logged with the response
                // body; the read is not retried.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Interlocked.Increment(ref ErrorQueries);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListCovid19ServerClass: Error response from server: " + response.StatusCode.ToString(), null, response.Content);
                }
            }
            catch (Exception exception)
            {
                Interlocked.Increment(ref ErrorQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListCovid19ServerClass Exception:" + exception.Message, exception);
            }
            Interlocked.Decrement(ref PendingQueries);

            return results;
        }

        /// <summary>
        /// User-initiated queries are not supported by this database type and always return null.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, User user)
        {
            return null;
        }

        /// <summary>
        /// Searching is not supported either; the result is always null.
        /// </summary>
        public override WSVOISearchResultList FindVOI(WSVOISearch query, User user)
        {
            return null;
        }

        /// <summary>
        /// Reads the counters as they stand at the moment of the call. Status is always reported as
        /// "OK", whatever the error count.
        /// </summary>
        public override WSDashboardVOIDatabaseStatus GetStats()
        {
            return new WSDashboardVOIDatabaseStatus()
            {
                PendingQueries = PendingQueries,
                DiscardedQueries = DiscardedQueries,
                TotalQueries = TotalQueries,
                Errors = ErrorQueries,
                Status = "OK",
                GUID = ActiveVOIDatabase.GUID,
                Name = ActiveVOIDatabase.Name
            };
        }
    }
}
