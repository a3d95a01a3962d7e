/*
 * Forwards each camera plate query from a site to the configured service and collects the replies.
 * Start builds the base address and launches the housekeeping thread. QueryVOI may run on many
 * threads at once, so it changes the counters through Interlocked and guards the reply list with a
 * lock. Housekeeping drains that list until Shutdown sets EndThread, and GetStats reports the
 * counters. QueryVOI always returns null, so callers never get VOI matches from here.
 */
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.DataServer.UploadDataSync;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LPRCommon.CentralDatabase.VOIManagement.ITS
{
    public partial class VOIListITSServerClass : VOIDatabaseClass
    {
        protected DataSyncUpload_ITSClass ITSClientClass = null;
        protected string BaseAddress = "https://its-gateway.example/";
        /// <summary>
        /// Start sets this to DateTime.MinValue, which makes the first housekeeping pass take the
        /// heartbeat branch at once.
        /// </summary>
        protected DateTime LastHeartBeatTime;
        protected bool EndThread = false;
        protected TrackedThread HousekeepingThread;
        /// <summary>
        /// QueryVOI threads add to this list and Housekeeping removes from it; both take a lock on
        /// the list itself.
        /// </summary>
        protected List<JSON_ITSResponse> ITSResponseQueue = null;
        /// <summary>
        /// Pending rises when a read is sent and falls when it finishes. Discarded counts reads
        /// refused by the limit, Total counts reads that passed the location check, and Error
        /// counts bad replies.
        /// </summary>
        protected long PendingQueries = 0;
        protected long DiscardedQueries = 0;
        protected long TotalQueries = 0;
        protected long ErrorQueries = 0;

        public VOIListITSServerClass(CentralDatabaseServerClass server, VOIDatabase voi_db) : base(server, voi_db)
        {
            ITSResponseQueue = new List<JSON_ITSResponse>();
            PendingQueries = DiscardedQueries = TotalQueries = ErrorQueries = 0;
        }

        /// <summary>
        /// Posts one read as a JSON body to the configured path and returns the raw response for
        /// QueryVOI to inspect.
        /// </summary>
        protected IRestResponse SendPlateRead(JSONPlateRead plateread)
        {
            RestRequest request = new RestRequest();
            request.Resource = ActiveVOIDatabase.ITSSettings.Path;
            request.Method = Method.POST;
            request.AddJsonBody(plateread);
            request.RequestFormat = DataFormat.Json;
            return Execute(request);
        }


        public override List<VOI> QueryVOI(PlateQuery query, ActiveSiteClass site)
        {
            // A disabled database sends nothing and leaves every counter untouched.
            if (ActiveVOIDatabase.Enabled == false)
                return null;

            string cam_name = site.SiteDetails.Cameras.Find(c=>c.ID == query.CameraID).Name;
            
            // A coordinate of exactly 0 on either axis counts as unset, so the read is only logged
            // and is not counted in TotalQueries.
            if (query.Latitude == 0 || query.Longitude == 0)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.VerboseDebug, ActiveVOIDatabase.Name + ":Invalid latitude/longitude for cameras '" + cam_name + "' on site '" + site.SiteDetails.Name + "', plate read not sent to ITS: " + query.NumberPlate);
                return null;
            }

            Interlocked.Increment(ref TotalQueries);
            // With 50 reads pending, a read is still sent and Pending becomes 51; with 51 pending,
            // it is discarded. TotalQueries is already incremented, so discarded reads are
            // included in it.
            if (Interlocked.Read(ref PendingQueries) > 50)
            {
                Interlocked.Increment(ref DiscardedQueries);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too many pending queries, query from '"+site.SiteDetails.Name+"' has been discarded.");
                return null;
            }
            Interlocked.Increment(ref PendingQueries);

            try
            {
                JSONPlateRead pr = new JSONPlateRead();
                pr.LocationID = site.SiteDetails.GUID;
                pr.DeviceID = query.CameraID.ToString();
                pr.DeviceName = cam_name;
                pr.Latitude = query.Latitude;
                pr.Longitude = query.Longitude;
                // The plate is upper-cased before sending, e.g. "ab12cde" goes out as "AB12CDE".
                pr.RegistrationNumber = query.NumberPlate.ToUpper();
                pr.DetectionTime = query.DetectionTime;
                pr.DetectionID = query.DetectionID;
                pr.DeviceType = "lpr";
                var response = SendPlateRead(pr);
                GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, ActiveVOIDatabase.Name + ":Sending plate to ITS:" + pr.RegistrationNumber);
                // Any status other than Completed is counted as an error and logged with the
                // response body.
                if (response.ResponseStatus == ResponseStatus.Completed)
                {
                    // Only a body beginning with '{' is parsed, so an empty body or a JSON array
                    // counts as malformed.
                    if (response.ContentLength > 0 && response.Content[0] == '{')
                    {
                        try
                        {
                            // A parsed reply is queued for Housekeeping. A parse exception,
                            // including a missing required image field, counts as an error.
                            var result = JsonConvert.DeserializeObject<JSON_ITSResponse>(response.Content);
                            if (result != null)
                            {
                                lock (ITSResponseQueue)
                                {
                                    ITSResponseQueue.Add(result);
                                }
                            }
                            else
                            {
                                Interlocked.Increment(ref ErrorQueries);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Error in ITS response, json response of the wrong form.", null, response.Content);
                            }
                        }
                        catch (Exception ex)
                        {
                            Interlocked.Increment(ref ErrorQueries);
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Error in Rest Response:" + ex.Message, ex);
                        }
                    }
                    else
                    {
                        Interlocked.Increment(ref ErrorQueries);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Error in ITS response, json response of the wrong form.", null, response.Content);
                    }
                        
                }
                else
                {
                    Interlocked.Increment(ref ErrorQueries);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Error in ITS response: " + response.ResponseStatus.ToString(), null, response.Content);
                }

            }
            catch (Exception ex)
            {
                // These exceptions are logged but not added to ErrorQueries. Because the catch
                // swallows them, the decrement below always runs.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "VOIListVaultDatabase Error:" + ex.Message, ex);
            }
            Interlocked.Decrement(ref PendingQueries);
            return null;
        }

        /// <summary>
        /// User-driven queries are not served by this database.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, User user)
        {
            return null;
        }

        public override void Shutdown()
        {
            // Sets the flag the loop checks on each pass, then waits up to three seconds before
            // aborting the thread.
            EndThread = true;
            if (HousekeepingThread.Join(3000) == false)
                HousekeepingThread.Abort();
        }

        public override void Start(VOIDatabase voi_db=null)
        {
            if(voi_db!=null)
                ActiveVOIDatabase = voi_db;

            BaseAddress = "";
            if (ActiveVOIDatabase.ITSSettings.ServerAddress.ToLower().StartsWith("http")==false)
            {
                if (ActiveVOIDatabase.ITSSettings.Port == 443)
                    BaseAddress = "https://";
                else
                    BaseAddress = "http://";
            }

            BaseAddress = BaseAddress + ActiveVOIDatabase.ITSSettings.ServerAddress+":"+ ActiveVOIDatabase.ITSSettings.Port.ToString()+"/";

            LastHeartBeatTime = DateTime.MinValue;

            HousekeepingThread = new TrackedThread(()=>Housekeeping());
            HousekeepingThread.Name = ActiveVOIDatabase.Name + " Housekeeping Thread";
            HousekeepingThread.Start();
        }

        protected void Housekeeping()
        {
            // Each pass does one thing: it refreshes the heartbeat time after five seconds, else
            // removes the oldest queued reply, else sleeps 250 ms. So a backlog drains one item
            // per pass with no sleep.
            while (EndThread==false)
            {
                if (LastHeartBeatTime.AddSeconds(5) < DateTime.Now)
                {
                    LastHeartBeatTime = DateTime.Now;
                }
                else if(ITSResponseQueue.Count > 0)
                {
                    lock (ITSResponseQueue)
                    {
                        var queue_item = ITSResponseQueue[0];
                        ITSResponseQueue.RemoveAt(0);
                    }
                }
                else
                {
                    Thread.Sleep(250);
                }
            }
        }

        public override WSVOISearchResultList FindVOI(WSVOISearch query, User user)
        {
            return null;
        }

        /// <summary>
        /// Status is always "OK" whatever the counters show; GUID and Name come from the active
        /// settings.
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
                GUID = this.ActiveVOIDatabase.GUID,
                Name = this.ActiveVOIDatabase.Name
            };
        }

    }
}
