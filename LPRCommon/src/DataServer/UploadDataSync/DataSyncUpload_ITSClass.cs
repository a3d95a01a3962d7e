/*
 * Sends each plate detection that has a position to an ITS REST endpoint as a JSON plate read, and
 * keeps any JSON object the endpoint returns in a shared response queue. Start must run first: it
 * builds the base address, creates the queue and launches the housekeeping thread, and both
 * NewDetectionResult and Housekeeping depend on that queue. NewDetectionResult adds parsed
 * responses under a lock on the queue, while the housekeeping loop removes them from the front and
 * keeps a heartbeat timestamp current. Shutdown ends that loop through the EndThread flag.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Threading;
using System.Web;
using LPRCommon.Alerts;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.VOIManagement;
using LPRCommon.CentralDatabase.VOIManagement.ITS;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;



namespace LPRCommon.DataServer.UploadDataSync
{
	public class DataSyncUpload_ITSClass : DataSyncUploadServerBase
	{
		private static string[] TaxiPlates = { "CA280612", "CA330792", "DL77TYZGP", "CY344232", "CA738756", "CA958894", "CA762061", "CA991100", "CA653302", "CF52570", "CA444494", "FOX35WP", "CCC12003", "CA472761", "CF152755", "CCC10387", "CA688509", "CG27582", "CCD3657", "CW58473", "CA964233", "CW50117", "CY298729", "CA505941", "CK31681", "CA631171", "CA14610", "CY151727", "CA588414", "CA723704", "CA854418", "CBS5029", "ICG067GP", "CX31246", "CX44675", "CY106541", "CA577080", "CA963848", "CBR8054", "CY163945", "CFM44440", "CF160117", "CA310975", "CFA1134", "CBS23602", "CY76487", "CA692984", "CA700518", "CT16225", "ICG214GP", "CA362067", "CBS54523", "CA759731", "CA346774", "CA858590", "CF236962", "CA981151", "CA928560", "CX51166", "CA567450", "CA832755", "CY82012", "ICG212GP", "CEO12390", "CY40780", "CA162577", "CJ89485", "CF204137", "CA592917", "CY152664", "CY117090", "ICG217GP", "CA499201", "CV2391", "CA818240", "CFA4554", "CCK9939", "FOX21WP", "CA722954", "CF233838", "CF85146", "CA488749", "CA767316", "CA731762", "CA839258", "CAM33817", "CF175193", "CA454787", "CA649953", "CA355512", "CA718034", "CY156670", "CA982284", "CEX2496", "CA97791", "CN6639", "CA783524", "CF63658", "CF210900", "CY167446"};

		protected Config.DataSync_UploadITS Config = null;

		protected string BaseAddress = @"https://itsgateway.example/";
		protected override string RestBaseAddress { get { return BaseAddress; } }
		/// <summary>
		/// Location identifier supplied at construction and sent as LocationID with every plate
		/// read.
		/// </summary>
		protected string GUID;

		private DateTime LastPlateSent;
		private int PlateSentCount;

		protected DateTime LastHeartBeatTime = DateTime.MinValue;
		/// <summary>
		/// Shutdown sets this to end the Housekeeping loop.
		/// </summary>
		protected bool EndThread = false;
		protected TrackedThread HousekeepingThread = null;
		/// <summary>
		/// Stays null until Start runs; it also serves as the lock object for every add and remove.
		/// </summary>
		protected List<JSON_ITSResponse> ITSResponseQueue = null;
		

		public DataSyncUpload_ITSClass(DataSync_UploadITS cnf, string guid)
			:
			base(cnf)
		{
			this.Config = cnf;
			GUID = guid;
			LastPlateSent = DateTime.MinValue;
			PlateSentCount = 0;
		}
        /// <summary>
        /// Returns true only when the endpoint gives a completed response whose body starts with
        /// '{' and deserializes to a non-null JSON_ITSResponse, which is then queued. Every other
        /// outcome, including thrown exceptions, is logged and yields false.
        /// </summary>
        public override bool NewDetectionResult(DetectionResult dr, List<VehicleOfInterest> vois, bool historical)
        {
            // Detections without a known position report 0 for latitude and longitude; these are not sent.
            if (dr.Latitude == 0 || dr.Longitude == 0)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Invalid latitude/longitude, plate read not sent to ITS: " + dr.NumberPlate);
                return false;
            }

            GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "New detection result sent to ITS data sync: " + Config.Name + " -- " + dr.NumberPlate);

            try
            {
                JSONPlateRead read = new JSONPlateRead();

                read.LocationID = GUID;
                read.DeviceID = dr.CameraID;
                read.DeviceName = dr.CameraName;
                read.Latitude = dr.Latitude;
                read.Longitude = dr.Longitude;
                read.RegistrationNumber = dr.NumberPlate;
                read.DetectionTime = dr.DetectionTime;
                read.DetectionID = dr.DatabaseID;
                read.DeviceType = "anpr";

                IRestResponse result = SendPlateRead(read);
                if (result.ResponseStatus == ResponseStatus.Completed)
                {
                    // Checking ContentLength first keeps Content[0] from being read on an empty
                    // body, and only a body that opens as a JSON object is parsed.
                    if (result.ContentLength > 0 && result.Content[0] == '{')
                    {
                        try
                        {
                            JSON_ITSResponse itsResponse = JsonConvert.DeserializeObject<JSON_ITSResponse>(result.Content);
                            if (itsResponse != null)
                            {
                                // This lock pairs with the one in Housekeeping, because adds run
                                // on the detection caller's thread while removals run on the
                                // housekeeping thread.
                                lock (ITSResponseQueue)
                                {
                                    ITSResponseQueue.Add(itsResponse);
                                }
                                return true;
                            }
                            else
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ITS response, json response of the wrong form.", null, result.Content);
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in Rest Response:" + ex.Message, ex, result.Content);
                        }
                    }
                    else
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ITS response, json response of the wrong form.", null, result.Content);
                    }
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ITS response: " + result.ResponseStatus.ToString(), null, result.Content);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in sending plate read to ITS: " + ex.Message, ex);
            }

            return false;
        }
        



        override public bool Start()
		{
			BaseAddress = "";
			if (!Config.ServerAddress.ToLower().StartsWith("http"))
			{
				if (Config.Port == 443)
				{
					BaseAddress = "https://";
				}
				else
				{
					BaseAddress = "http://";
				}
			}
			BaseAddress += Config.ServerAddress + ":" + Config.Port.ToString() + "/";

			LastHeartBeatTime = DateTime.MinValue;

            // The queue is created before the thread starts, so Housekeeping never sees it as
            // null.
            ITSResponseQueue = new List<JSON_ITSResponse>();

            HousekeepingThread = new TrackedThread(() => Housekeeping());
			HousekeepingThread.Name = Config.Name + " Housekeeping Thread";
			HousekeepingThread.Start();

			return true;
		}


		/// <summary>
		/// Waits up to 3000 ms for the loop to stop before aborting the thread. Start must have run
		/// first, because HousekeepingThread is null until then.
		/// </summary>
		override public bool Shutdown()
		{
			EndThread = true;

			if (!HousekeepingThread.Join(3000))
			{
				HousekeepingThread.Abort();
			}
			

			return true;
		}


		/// <summary>
		/// Posts the plate read as a JSON body to ServerAddress/Path with the configured key in the
		/// x-api-key header. It returns the result of the inherited Execute, and NewDetectionResult
		/// then checks that result's status and content.
		/// </summary>
		protected IRestResponse SendPlateRead(JSONPlateRead plateread)
		{
			RestRequest request = new RestRequest();

			request.Method = Method.POST;
			request.Resource = Config.ServerAddress + "/" + Config.Path;
			request.AddHeader("x-api-key", Config.ApiKey);
			request.AddJsonBody(plateread);
			request.RequestFormat = DataFormat.Json;

			
			return Execute(request);
		}



		/// <summary>
		/// Basic housekeeping - updates the heartbeat time on regular intervals and drains the response queue
		/// </summary>
		public void Housekeeping()
		{
            // Each pass does one thing. It refreshes the heartbeat if it is more than 5 seconds
            // old; otherwise it removes the oldest queued response; otherwise it sleeps 250 ms. An
            // idle loop therefore wakes about four times a second.
            while (!EndThread)
            {
                if (LastHeartBeatTime.AddSeconds(5) < DateTime.Now)
                {
                    LastHeartBeatTime = DateTime.Now;
                }
                else
                {
                    // Count is read without the lock. Within this class only this loop removes
                    // entries, so a non-zero count can only grow before the locked removal.
                    if (ITSResponseQueue.Count > 0)
                    {
                        lock (ITSResponseQueue)
                        {
                            JSON_ITSResponse itsResponse = ITSResponseQueue[0];
                            ITSResponseQueue.RemoveAt(0);
                        }
                    }
                    else
                    {
                        Thread.Sleep(250);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true unconditionally, since the class keeps no connection state to report.
        /// </summary>
        public override bool IsConnected()
		{
			return true;
		}
    }
}
