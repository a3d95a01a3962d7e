/*
 * Asks a remote HTTPS service whether a plate is wanted and turns a wanted answer into a one-entry
 * VOI list that carries the returned level. QueryVOI checks that the database is enabled and that
 * no more than 50 queries are in flight, writes the lookup URL and API key into the PlateQuery,
 * and passes it to CheckPlate. CheckPlate sends a GET and parses the JSON into LookupResponse.
 * Every outcome other than wanted comes back as null: a disabled database, a plate of bad length,
 * a failed request or a malformed body. Start only swaps in a new VOIDatabase when one is given.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Net;
using Newtonsoft.Json;

using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.CentralDatabase.Types;
using ObvoBex.WebClient.Types;


namespace LPRCommon.CentralDatabase.VOIManagement.GTAP
{
    public class GTAPVersionOneServerClass : VOIDatabaseClass
    {
        /// <summary>
        /// Counts lookups in flight; it is changed only under PendingQueryCountLockObject.
        /// </summary>
        protected int PendingQueryCount;
        protected Object PendingQueryCountLockObject;

        public GTAPVersionOneServerClass(CentralDatabaseServerClass server, VOIDatabase voi_db) :base(server,voi_db)
        {
            PendingQueryCount = 0;
            PendingQueryCountLockObject = new Object();
        }


        public override void Start(VOIDatabase voi_db = null)
        {
            if(voi_db != null)
            {
                ActiveVOIDatabase = voi_db;
            }
        }


        public override void Shutdown()
        {

        }


        /// <summary>
        /// Returns null when the database is disabled or more than 50 lookups are pending; a
        /// refused query is logged but not counted.
        /// </summary>
        public override List<VOI> QueryVOI(PlateQuery query, ActiveSiteClass site)
		{
            if(!ActiveVOIDatabase.Enabled)
            {
                return null;
            }
			if(PendingQueryCount > 50)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Too man pending queries for query from '" + site.SiteDetails.Name + "' has been discarded.");
				return null;
			}
			lock(PendingQueryCountLockObject)
			{
				PendingQueryCount++;
			}
            // The query object is changed in place, and CheckPlate reads these two values back.
            // With Port 443 the URL ends in ':443/platelevel/', and CheckPlate appends the
            // upper-cased plate to it.
            query.CDSIURL = "https://" + ActiveVOIDatabase.GTAPSettings.ServerAddress + ":" + ActiveVOIDatabase.GTAPSettings.Port.ToString() + "/platelevel/";
            query.CDSIAPIKey = ActiveVOIDatabase.GTAPSettings.APIKey;

			List<VOI> voi_list = null;
			voi_list = CheckPlate(query,site);
			// CheckPlate traps its own exceptions, so a failed lookup still releases its slot
			// here.
			lock (PendingQueryCountLockObject)
			{
				PendingQueryCount--;
			}
			return voi_list;
		}

        public override List<VOI> QueryVOI(PlateQuery query, User user)
        {
			return null;
        }


        /// <summary>
        /// With OptIn, only the attributed properties bind. success and wanted are Required.Always,
        /// so a body that lacks either makes DeserializeObject throw, and CheckPlate logs that and
        /// returns null. level and levelId default to null and 0.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        protected class LookupResponse
        {
            [JsonProperty(PropertyName = "level", Required = Required.Default)]
            public string Level
            {
                get; set;
            }
            [JsonProperty(PropertyName = "levelId", Required = Required.Default)]
            public int LevelID
            {
                get; set;
            }
            [JsonProperty(PropertyName = "success", Required = Required.Always)]
            public bool Success
            {
                get; set;
            }
            [JsonProperty(PropertyName = "wanted", Required = Required.Always)]
            public bool Wanted
            {
                get; set;
            }
        }

        /// <summary>
        /// Plates shorter than 4 or longer than 15 characters return null without any request, so
        /// 'AB1' is never looked up.
        /// </summary>
        protected List<VOI> CheckPlate(PlateQuery query,ActiveSiteClass site)
        {
        	try
        	{
                if(query.NumberPlate.Length < 4 || query.NumberPlate.Length > 15)
                {
                    return null;
                    
                }
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(query.CDSIURL + query.NumberPlate.ToUpper());
				// The API key goes into the Authorization header as it is, with no scheme prefix.
				request.Headers.Add("Authorization", query.CDSIAPIKey);
				request.Method = "GET";

                MicroStopwatch MS = new MicroStopwatch();
				MS.Start();
                // GetResponse throws a WebException for error statuses such as 404 or 500, so
                // those reach the catch; the else branch below sees only other non-200 codes.
                HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
                MS.Stop();
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, ActiveVOIDatabase.Name + ":Query time from CDSI Server :" + MS.ElapsedMilliseconds.ToString() + "ms");
                if(resp.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream respStream = resp.GetResponseStream())
                    {
							
                        string json = new StreamReader(respStream).ReadToEnd();
                        LookupResponse response = JsonConvert.DeserializeObject<LookupResponse>(json);
                        // A wanted plate gives one VOI with the upper-cased plate, levelId added
                        // to Levels and level as the short description. A successful reply with
                        // wanted false returns null without logging.
                        if(response != null)
                        {
                            if(response.Success)
                            {
                                if(response.Wanted)
                                {
                                    List<VOI> voilist = new List<VOI>();
                                    VOI voi = new VOI();
                                    voi.NumberPlate = query.NumberPlate.ToUpper();
                                    voi.CrimeDetails = new VOICrimeDetails();
                                    voi.Levels.Add(response.LevelID);
                                    voi.CrimeDetails.ShortDescription = response.Level;
                                    voilist.Add(voi);
                                    return voilist;
                                }
                                else
                                { 
                                    return null;
                                }
                            }
                            else
                            { 
                                // A reply with success false is logged with the HTTP status, which
                                // is 200 on this path. The body is then written to the console and
                                // null is returned.
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, ActiveVOIDatabase.Name + ":Internal error response from CDSI Server :" + resp.StatusCode.ToString() + " - " + resp.StatusDescription.ToString()); 
                            }
                        }
                        Console.WriteLine(json);
                    }
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, ActiveVOIDatabase.Name + ":Error from CDSI Server :" + resp.StatusCode.ToString() + " - " + resp.StatusDescription.ToString());
                }
        	}
        	catch (Exception Ex)
        	{
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ActiveVOIDatabase.Name + ":Error checking plate - " + query.NumberPlate + ":" + Ex.Message, Ex);
        	}

        	return null;
        }

        public override WSVOISearchResultList FindVOI(WSVOISearch query, User user)
        { 
            return null;
        }


        /// <summary>
        /// Reports pending and errors as 0 and Status as 'OK', whatever PendingQueryCount holds.
        /// </summary>
        public override WSDashboardVOIDatabaseStatus GetStats()
        {
            WSDashboardVOIDatabaseStatus status = new WSDashboardVOIDatabaseStatus();

            status.PendingQueries = 0;
            status.Name = ActiveVOIDatabase.Name;
            status.GUID = ActiveVOIDatabase.GUID;
            status.Status = "OK";
            status.Errors = 0;

            return status;
        }

    }
}
