/*
 * Enriches a stored detection with vehicle-recognition data from an external HTTP service, one
 * detection at a time on the caller's thread. NewDetectionResult first fetches a
 * client-credentials token through GetAuthToken and then posts the detection's JPEG frame. It
 * treats the raw reply body as an image id and passes that id to GetVehicleRecognitionResult,
 * which polls until the analysis finishes or gives up. A result with a Status is saved through the
 * shared DataServer database against the detection's DatabaseID. Start must run before Shutdown,
 * since HousekeepingThread is only created in Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Emgu.CV.Structure;
using LPRCommon.Alerts;
using DetectionFrameEnum = LPRCommon.Database.DetectionDatabase.DetectionFrameEnum;
using LPRCommon.VehicleRecognition;
using LPRCommon.Utility;
using SystemTools = LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;
using RestSharp;
using LPRCommon.Config;

namespace LPRCommon.DataServer.UploadDataSync
{
	public class DataSyncUpload_VehicleRecognitionClass : DataSyncUploadServerBase
	{
		/// <summary>
		/// Created in Start; Shutdown dereferences it, so it is null until Start runs.
		/// </summary>
		protected SystemTools.TrackedThread HousekeepingThread;

		/// <summary>
		/// Set by Shutdown to make the Housekeeping loop exit.
		/// </summary>
		protected bool EndThread;

		protected DateTime LastHeartBeatTime;

		/// <summary>
		/// Supplies the client id and secret used when requesting tokens.
		/// </summary>
		protected DataServerConfig DataServerConfiguration;

		protected DataServerClass DataServer;
		const int MAX_RETRIES = 10;
		protected LPRCommon.Config.DataSync_VehicleRecognition Config;

		protected string BaseAddress = "https://vehicle-auth.example/";
		protected override string RestBaseAddress { get { return BaseAddress; } }

		public DataSyncUpload_VehicleRecognitionClass(DataSync_VehicleRecognition cnf, DataServerClass ds, DataServerConfig dsconf) : base(cnf)
		{
			Config = cnf;
			DataServerConfiguration = dsconf;
			this.DataServer = ds;			
		}

		public override bool Start()
		{
			//Start a thread to do housekeeping.
			this.HousekeepingThread = new SystemTools.TrackedThread(() => Housekeeping());
			this.HousekeepingThread.Name = "Vehicle Recognition Housekeeping Thread";
			this.HousekeepingThread.Start();
			return true;
		}

		public override bool Shutdown()
		{
			this.EndThread = true;
			// Waits up to 3000 ms for Housekeeping to notice EndThread, which takes at most one
			// 250 ms sleep, before forcing it down with Abort.
			if (!this.HousekeepingThread.Join(3000))
			{
				this.HousekeepingThread.Abort();
			}
			return true;
		}

		public override bool IsConnected()
		{
			//We have nothing to connect to.
			return true;
		}

		public override bool NewDetectionResult(DetectionResult dr, List<VehicleOfInterest> vois, bool historical)
		{
			// A new token is requested for every detection, and a null AccessToken stops
			// processing before any upload.
			string bearerToken = GetAuthToken().AccessToken;
			if (bearerToken == null)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Bearer token is empty");
				return false;
			}

			//Create our object from the data result
			byte[] image = null;
			try
			{
				image = dr.DetectionFrameJPG;

			}
			catch (Exception fe)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error extracting image in new vehicle detection.", fe);

				return false;
			}

			// The upload reply body is used directly as the image id for the polling request.
			string imageId = UploadImageToVehicleRecognitionService(image, bearerToken);

			VehicleRecognitionResult result = GetVehicleRecognitionResult(imageId, bearerToken);

			// Only a result carrying a Status is stored; otherwise false is returned and the
			// detection keeps no recognition metadata.
			if (result.Status == null)
			{
				return false;
			}

			this.DataServer.Database.InsertLPREntryMetadata(result, dr.DatabaseID);

			GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Saved vehicle recognition: Status = "+result.Status);

			

			return true;
		}

		protected AWSCognitoResponse GetAuthToken()
		{
			RestRequest restRequest = new RestSharp.RestRequest();
			restRequest.Method = Method.POST;
			restRequest.Resource = "https://vehicle-auth.example/oauth2/token";
			restRequest.AddHeader("content-type", "application/x-www-form-urlencoded");
			restRequest.AddHeader("Cookie", "XSRF-TOKEN=XSRF_TOKEN_PLACEHOLDER");
			restRequest.AddParameter("grant_type", "client_credentials");
			
			// With either credential empty, no request is sent and an empty response object is
			// returned instead of calling the token endpoint.
			if (DataServerConfiguration.AWSIncognitoClientId == string.Empty ||
				DataServerConfiguration.AWSIncognitoClientSecret == string.Empty)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "AWS ClientId or ClientSecret has not been configured");
					return new AWSCognitoResponse();
				}
				restRequest.AddParameter("client_id", DataServerConfiguration.AWSIncognitoClientId);
				restRequest.AddParameter("client_secret", DataServerConfiguration.AWSIncognitoClientSecret);

			// The reply is parsed with snake_case naming, so a JSON field such as access_token
			// maps onto AccessToken.
			return Execute(restRequest).Content.FromJson<AWSCognitoResponse>(JSONNamingConvention.SnakeCase);
		}


		/// <summary>
		/// Uploads a frame JPG to the vehicle recognition service
		/// </summary>
		/// <param name="imageBytes">JPG image bytes</param>
		/// <param name="bearerToken">Auth token</param>
		/// <returns>The image ID</returns>
		private string UploadImageToVehicleRecognitionService(byte[] imageBytes, string bearerToken)
		{
			RestRequest restRequest = new RestSharp.RestRequest();
			restRequest.Method = Method.POST;
			restRequest.Resource = "https://vehicle-recognition.example/dev/image";
			restRequest.AddHeader("content-type", "image/jpeg");
			restRequest.AddHeader("Authorization", "Bearer " + bearerToken);
			// The frame bytes go as the raw request body, not as a form field or multipart part.
			restRequest.AddParameter("image/jpeg", imageBytes, ParameterType.RequestBody);

			return Execute(restRequest).Content;
		}

		/// <summary>
		/// Retrieves the VehicleRecognitionResult from the VRS 
		/// </summary>
		/// <param name="imageId">The image ID</param>
		/// <param name="bearerToken">Auth token</param>
		/// <returns>The first valid VehicleRecognitionResult object</returns>
		private VehicleRecognitionResult GetVehicleRecognitionResult(string imageId, string bearerToken)
		{
			RestRequest restRequest = new RestSharp.RestRequest();
			restRequest.Method = Method.GET;
			restRequest.Resource = "https://vehicle-recognition.example/dev/data";
			restRequest.AddHeader("Authorization", "Bearer " + bearerToken);
			restRequest.AddQueryParameter("id", imageId);

			// The service returns a list, and sorting by descending Confidence puts the strongest
			// candidate first, so confidences 0.4 and 0.9 yield the 0.9 entry.
			var l = Execute(restRequest).Content.FromJson< List<VehicleRecognitionResult>>(JSONNamingConvention.KebabCase).OrderByDescending(r => r.Confidence);
			// Get the result with the highest confidence			
			var res = l.FirstOrDefault();

			if(res == null)
            {
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "No vehicle recognition result was returned");
				return new VehicleRecognitionResult();
            }

			// Fast exit if the result is undetermined
			if (res.Status.EndsWith("/1"))
			{
				return(res);
			}

			// If the detection hasn't completed yet
			// Poll the service until a complete status is returned
			int retries = 0;
			// Each pass waits 2 seconds and fetches again, so with MAX_RETRIES at 10 a call can
			// block its thread for about 20 seconds. A status of 2/4 that becomes 4/4 on the third
			// poll returns after about 6 seconds.
			while (res.Status != "4/4" && retries < MAX_RETRIES)
			{
				Thread.Sleep(2000);
				var polled = Execute(restRequest).Content.FromJson<List<VehicleRecognitionResult>>(JSONNamingConvention.KebabCase).OrderByDescending(r => r.Confidence).FirstOrDefault();
				if (polled != null)
				{
					res = polled;
				}

				retries++;

				// Reaching the retry limit returns a fresh empty result rather than the last
				// incomplete one.
				if(retries == MAX_RETRIES)
                {
					return new VehicleRecognitionResult();
                }
			}

			return res;
		}

		/// <summary>
		/// Gets an image jpg from database
		/// </summary>
		/// <returns>byte array of image</returns>
		public byte[] GetImage()
		{
			byte[] arr;
			// Reads the DetectionFrame image for the fixed argument 3 and re-encodes it to JPEG
			// bytes in memory.
			var img = this.DataServer.Database.GetImage(3, DetectionFrameEnum.DetectionFrame);
			using (var mstream = new MemoryStream())
			{
				img.Save(mstream, System.Drawing.Imaging.ImageFormat.Jpeg);
				arr = mstream.ToArray();
			}
			return arr;
		}

		public void Housekeeping()
		{
			while (!EndThread)
			{
				// Refreshes LastHeartBeatTime once every five seconds and otherwise sleeps 250 ms,
				// so the loop checks EndThread several times a second.
				if (LastHeartBeatTime.AddSeconds(5) < DateTime.Now)
				{
					// No need to call anything, as the housekeeping takes care of it
					LastHeartBeatTime = DateTime.Now;
				}
				else
				{
					Thread.Sleep(250);
				}
			}
		}
	}
}
