/*
 * Checks licence-plate detections against an ordered set of plate-format rules and publishes each
 * accepted one as a VehicleSightingRequest to a Service Bus topic. It also keeps in-flight,
 * discarded and total query counters, which GetStats reports. The constructor wraps each
 * FilterRules entry in a RuleProcessorClass, and QueryVOI tries them in order, stopping at the
 * first match. The TopicClient is static, so Start, Shutdown and every QueryVOI call on any
 * instance share one sender, and QueryVOI calls Start itself when that sender is missing. QueryVOI
 * never fills its result list, so callers always get an empty list back.
 */
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.Utility.ErrorHandler;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using CLE.External.Api.Contracts.VehicleSightingRequests;
using CLE.External.Api.Contracts;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization;
using Emgu.CV;
using Emgu.CV.Structure;
using ObvoBex.WebClient.Types;
using LPRCommon.Config;

namespace LPRCommon.CentralDatabase.VOIManagement.CLEInterface
{
	public class VOIListCLEServerClass : VOIDatabaseClass
	{
		/// <summary>
		/// Built once in the constructor, in FilterRules array order, which is the order QueryVOI
		/// tries the rules; the first rule that matches decides the plate's status.
		/// </summary>
		protected List<RuleProcessorClass> RuleList;

        /// <summary>
        /// Static, so one sender is shared by all instances. Shutdown on any instance closes it for
        /// all of them, and the next QueryVOI on any instance recreates it through its own Start.
        /// </summary>
        static TopicClient _queueClient;

		/// <summary>
		/// PendingQueries is the number of sends currently in flight and is changed only through
		/// Interlocked in QueryVOI; new queries are refused once it exceeds 50.
		/// </summary>
		protected long PendingQueries;
		protected long DiscardedQueries;
		/// <summary>
		/// Counts every query that passes the sender check, including those later discarded by the
		/// pending cap or by the plate rules.
		/// </summary>
		protected long TotalQueries;
		protected long ErrorQueries;
        /// <summary>
        /// Patterns are matched case-insensitively, and \D matches any non-digit, spaces and
        /// symbols included. Example: 'ABC123GP' fails rule 0, whose digits must end the string,
        /// and then matches rule 1. Every rule is enabled and marks a match as valid, so a plate is
        /// forwarded when any pattern matches and discarded when none does.
        /// </summary>
        private PlateFilteringRule[] FilterRules = new PlateFilteringRule[]
        {
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "Standard 2/3 letter plates",RegularExpression = @"^\D{2,3}\d{1,6}$",Ordinal = 0},
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "XXXNNN format plates for all provinces",RegularExpression = @"^\D{3}\d{3}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",Ordinal = 1},
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "XXNNXX format plates for all provinces",RegularExpression = @"^\D{2}\d{2}\D{2}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",Ordinal = 2},
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "Government",RegularExpression = @"^(G)\D{2}\d{3}G$",Ordinal = 3},
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "Police",RegularExpression = @"^(B)\D{2}\d{3}B$",Ordinal = 4},
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "Personalised Plates",RegularExpression = @"^.{1,10}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",Ordinal = 5},
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "Mlitary",RegularExpression = @"^\D{3}\d{3}M$",Ordinal = 6},
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "Diplomatic New",RegularExpression = @"^\d{3}(D|S)\d{3}D$",Ordinal = 7},
            new PlateFilteringRule() {PlateStatus = PlateFilteringRule.PlateStatusEnum.valid,Enabled = true,Description = "Diplomatic Old",RegularExpression = @"^(D|S)BBB\d{3}D$",Ordinal = 8}
        };


        /// <summary>
        /// Start replaces QueueName and ServiceBusConnectionString before it creates the
        /// TopicClient, so these initial values are not the ones the client connects with.
        /// </summary>
        string QueueName = "pp.vehicle-sighting-request";
        string SharedAccessKeyName = "provider-vsr";
        string ServiceBusConnectionString = "Endpoint=sb://servicebus.example/;SharedAccessKeyName=example;SharedAccessKey=<shared-access-key>";

        /// <summary>
        /// The wrappers are collected in a local list and assigned to RuleList only when complete,
        /// so RuleList never holds a partial set.
        /// </summary>
        public VOIListCLEServerClass(CentralDatabaseServerClass server, VOIDatabase voi_db) : base(server, voi_db) 
        {
            List<RuleProcessorClass> temp_list = new List<RuleProcessorClass>();
            foreach(PlateFilteringRule rule in FilterRules)
            {
                RuleProcessorClass row = new RuleProcessorClass(rule);
                temp_list.Add(row);
            }
            RuleList = temp_list;
		}


        /// <summary>
        /// Applies one PlateFilteringRule and holds no state besides that rule.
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
            /// Returns true with the rule's own status on a match. A disabled rule, a non-match or
            /// a regex exception (which is logged) all return false with status error, so callers
            /// must test the return value and not the status.
            /// </summary>
            public bool CheckPlate(string plate,out PlateFilteringRule.PlateStatusEnum status)
            {
                if (FilterRule.Enabled == true)
                {
                    try
                    {
                        if (Regex.IsMatch(plate, FilterRule.RegularExpression, RegexOptions.IgnoreCase))
                        {
                            status = FilterRule.PlateStatus;
                            return true;
                        }
                    }
                    catch (Exception Ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "PlateFilteringProcessor Error: " + Ex.Message, Ex);
                    }
                }
                status = PlateFilteringRule.PlateStatusEnum.error;
                return false;
            }
        }

        /// <summary>
        /// Steps run in order: make sure the sender exists, count the query, apply the pending cap,
        /// match the rules, build the request and send it. Every path returns the same empty list,
        /// failures included.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, ActiveSiteClass site)
		{
			List<VOI> voilist = new List<VOI>();

            // If Start fails it only logs and leaves the client null, so this query is dropped
            // before any counter moves.
            if (_queueClient == null)
            {
                Start();
                if (_queueClient == null)
                {
                    return voilist;
                }
            }

			PlateFilteringRule.PlateStatusEnum plate_status;

            System.Threading.Interlocked.Increment(ref TotalQueries);

            // Over the cap, the query is counted as discarded but never enters PendingQueries.
            if (System.Threading.Interlocked.Read(ref PendingQueries) > 50)
            {
                System.Threading.Interlocked.Increment(ref DiscardedQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too many pending queries, query from '" + site.SiteDetails.Name + "' has been discarded.");
                return voilist;
            }
            // From here every path reaches the decrement before the return, because the try below
            // catches all exceptions.
            System.Threading.Interlocked.Increment(ref PendingQueries);
			try
			{

				// Starts as invalid_discard, and only a matching rule changes it.
				plate_status = PlateFilteringRule.PlateStatusEnum.invalid_discard;
				foreach(RuleProcessorClass rule in RuleList)
				{
                    PlateFilteringRule.PlateStatusEnum rule_status;
                    if (rule.CheckPlate(query.NumberPlate, out rule_status))
                    {
                        plate_status = rule_status;
                        break;
                    }
				}

				if (plate_status != PlateFilteringRule.PlateStatusEnum.invalid_discard)
				{

					// The time is converted to UTC (an Unspecified kind is treated as local),
					// marked Utc explicitly and then turned back into local time. Only the image
					// timestamps use this local value; the request and the plate read carry
					// query.DetectionTime unchanged.
					DateTime detection_time = query.DetectionTime;
					detection_time = detection_time.ToUniversalTime();
					detection_time = new DateTime(detection_time.Ticks, DateTimeKind.Utc);

					DateTime detection_time_local = detection_time.ToLocalTime();

					GlobalErrorHandler.LogMessage(LogLevelEnum.VerboseDebug,"New detection result in CLE Class: " + ActiveVOIDatabase.Name + " -- " + query.NumberPlate);

					VehicleSightingRequest CleQuery = new VehicleSightingRequest();

					// Joins the site GUID and the camera number with a single space.
					CleQuery.CameraID = site.SiteDetails.GUID.ToString() + " " + query.CameraID.ToString();
					CleQuery.TimeStamp = query.DetectionTime;
					CleQuery.PlateReadArray = new System.Collections.Generic.List<CLE.External.Api.Contracts.VehicleSightingRequests.PlateRead>();
					CleQuery.ImageArray = new System.Collections.Generic.List<CLE.External.Api.Contracts.VehicleSightingRequests.Image>();

					CLE.External.Api.Contracts.VehicleSightingRequests.PlateRead PlateReadRow = new CLE.External.Api.Contracts.VehicleSightingRequests.PlateRead();

					PlateReadRow.TimeStamp = query.DetectionTime;
					PlateReadRow.Country = "ZA";
					PlateReadRow.InstanceID = Convert.ToUInt64(0);
					PlateReadRow.LaneID = Convert.ToUInt32(0);
					PlateReadRow.PlateNotRead = false;
					PlateReadRow.TimeStampError = Convert.ToInt32(0);
					PlateReadRow.VRN = query.NumberPlate;
					// ToString uses the current culture, which may write a comma as the decimal
					// separator; the Replace makes '-33,9' into '-33.9'.
					PlateReadRow.YCoord = query.Latitude.ToString().Replace(",", ".");
					PlateReadRow.XCoord = query.Longitude.ToString().Replace(",", ".");
					PlateReadRow.PlateNotRead = false;
					PlateReadRow.VehicleDirection = CLE.External.Api.Contracts.CommonTypes.VehicleDirection.unknown;

					CleQuery.PlateReadArray.Add(PlateReadRow);

					CLE.External.Api.Contracts.VehicleSightingRequests.Image ImageRow = new CLE.External.Api.Contracts.VehicleSightingRequests.Image();
					// The same 1x1 bitmap is encoded to JPEG for both the plate image and the
					// overview image, so each request carries two one-pixel images.
					Image<Bgr, byte> img = new Image<Bgr, byte>(new System.Drawing.Bitmap(1, 1));

					if (img != null)
					{
						ImageRow.ImageType = CLE.External.Api.Contracts.CommonTypes.ImageType.platePatch;
						ImageRow.InstanceID = Convert.ToUInt64(0);
						ImageRow.LaneID = Convert.ToUInt32(0);
						ImageRow.TimeStamp = detection_time_local;
						ImageRow.VRN = query.NumberPlate;
						ImageRow.BinaryImage = img.ToJpegData();

						CleQuery.ImageArray.Add(ImageRow);
					}

					if (img != null)
					{
						ImageRow = new CLE.External.Api.Contracts.VehicleSightingRequests.Image();
						ImageRow.ImageType = CLE.External.Api.Contracts.CommonTypes.ImageType.overviewImage;
						ImageRow.InstanceID = Convert.ToUInt64(0);
						ImageRow.LaneID = Convert.ToUInt32(0);
						ImageRow.TimeStamp = detection_time_local;
						ImageRow.VRN = query.NumberPlate;
						ImageRow.BinaryImage = img.ToJpegData();

						CleQuery.ImageArray.Add(ImageRow);
					}

                    DataContractSerializer xmlSerializer = new DataContractSerializer(typeof(VehicleSightingRequest));

                    // The request becomes the message body through DataContractSerializer, and the
                    // properties travel as headers beside it.
                    BrokeredMessage message = new BrokeredMessage(CleQuery, new DataContractSerializer(typeof(VehicleSightingRequest)));
                    message.Properties["Provider-ID"] = "PROVIDER";
                    message.Properties["SightingSource"] = "renteTra_NHW";
                    message.Properties.Add("NServiceBus.Transport.Encoding", "application/octect-stream");

                    // A failed send throws into the catch below, which logs it; the query is still
                    // removed from the pending count afterwards.
                    _queueClient.Send(message);
					
				}
                else
                {
                    // A plate that matches no rule is only logged at VerboseDebug, with site and
                    // camera, and nothing is sent.
                    string cam_string = "Site/CameraID:" + site.SiteDetails.Name + "/" + query.CameraID.ToString();
                    GlobalErrorHandler.LogMessage(LogLevelEnum.VerboseDebug,ActiveVOIDatabase.Name + ":Invalid plate '" + query.NumberPlate + "' has been discarded.",null,cam_string);
                }
			}
			catch (Exception Ex)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending data to CLE: " + Ex.Message, Ex);
			}

			System.Threading.Interlocked.Decrement(ref PendingQueries);
			return voilist;
		}


        /// <summary>
        /// User-based lookups are not handled here and return null, whereas the site overload
        /// returns an empty list.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, User user)
        {
			return null;
        }

        /// <summary>
        /// Closing and nulling the shared client lets the next QueryVOI start a fresh one. If Close
        /// throws, the error is logged and the field keeps the old client.
        /// </summary>
        public override void Shutdown()
        {
            try
            {
                if (_queueClient != null)
                {
                    _queueClient.Close();
                    _queueClient = null;
                }
            }
            catch (Exception Ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error shutting down CLE: " + Ex.Message, Ex);
            }

        }

        /// <summary>
        /// Builds the connection string from ActiveVOIDatabase.CLESettings, using
        /// ServiceBusEndPoint as the host, SharedAccessKey as the key name and APIKey1 as the key;
        /// the voi_db argument is not read. Any failure is logged and leaves the previous client in
        /// place.
        /// </summary>
        public override void Start(VOIDatabase voi_db = null)
        {
            try
            {

                ServiceBusConnectionString =
                    "Endpoint=sb://"
                    + ActiveVOIDatabase.CLESettings.ServiceBusEndPoint
                    + "/;SharedAccessKeyName=" + ActiveVOIDatabase.CLESettings.SharedAccessKey
                    + ";SharedAccessKey=" + ActiveVOIDatabase.CLESettings.APIKey1;
                QueueName = "sbt-sightings-legacy-invehicle-cameras";

          		_queueClient = TopicClient.CreateFromConnectionString(ServiceBusConnectionString, QueueName);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Create QueueClient: " + ActiveVOIDatabase.CLESettings.ServiceBusEndPoint + " QueueName: " + QueueName);

            }
            catch (Exception Ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error starting CLE: " + Ex.Message, Ex);
            }
		}


        public override WSVOISearchResultList FindVOI(WSVOISearch query, User user)
        {
            return null;
        }


        /// <summary>
        /// The counters are read without Interlocked, so the result is a snapshot that may be taken
        /// mid-update; Status is always 'OK'.
        /// </summary>
        public override WSDashboardVOIDatabaseStatus GetStats()
        {
            WSDashboardVOIDatabaseStatus status = new WSDashboardVOIDatabaseStatus();

            status.PendingQueries = PendingQueries;
            status.DiscardedQueries = DiscardedQueries;
            status.TotalQueries = TotalQueries;
            status.Errors = ErrorQueries;
            status.Status = "OK";
            status.GUID = ActiveVOIDatabase.GUID;
            status.Name = ActiveVOIDatabase.Name;
            return status;

        }

        }

}
