/*
 * Turns each detection result into one JSON sighting and posts it straight to the RedDot service,
 * with no batching or queue. NewDetectionResult drops reads that lack coordinates. It then builds
 * a JSONRedDotPlateRead that wraps a JSONRedDotSighting filled from the plate, camera, UTC time
 * and travel direction, and hands it to SendPlateRead. SendPlateRead adds the token header and
 * posts through Execute. The reply is only checked for being a JSON object that deserializes into
 * JSON_RedDotResponse, and its fields are never read back.
 */
using System;
using System.Collections.Generic;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Alerts;
using RestSharp;
using System.Net;
using Newtonsoft.Json;

namespace LPRCommon.DataServer.UploadDataSync
{
	/// <summary>
	/// Red dot has no permanent event counter. It's easier to send plate reads as they occur as we're
	/// recording each individually to detection database.
	/// </summary>
	public class DataSyncUpload_RedDotClass : DataSyncUploadServerBase
	{
		/// <summary>
		/// Holds the RedDot settings; Name, URL and AuthenticationToken are read from it.
		/// </summary>
		protected LPRCommon.Config.DataSync_UploadRedDot Config;
        /// <summary>
        /// Default address, replaced by Config.URL when Start runs.
        /// </summary>
        protected string BaseAddress = "https://reddot-api.example/";
        protected override string RestBaseAddress { get { return BaseAddress; } }

        DateTime LastPlateSent;
		
		public DataSyncUpload_RedDotClass(LPRCommon.Config.DataSync_UploadRedDot cnf) : base(cnf)
		{
			Config = cnf;
		    LastPlateSent = DateTime.MinValue;
		}

		#region DataSyncUploadServerBase Implementations
		public override bool IsConnected()
		{
			//We have nothing to connect to, according to RedDot support...
			return true;
		}

		public override bool NewDetectionResult(DetectionResult dr, List<VehicleOfInterest> vois, bool historical)
		{
	        // A zero in either coordinate counts as missing, so a read at latitude 0 and longitude
	        // 151 is also dropped; false tells the caller nothing was sent.
	        if (dr.Latitude == 0 || dr.Longitude == 0)
	        {
		        GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Debug, "Invalid latitude/longitude, plate read not sent to RedDot: "+dr.NumberPlate);
                return false;
            }

            GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.VeryVerboseDebug, "New detection result sent to RedDot data sync: " + Config.Name+ " -- "+dr.NumberPlate);

			try
			{
				JSON_RedDotResponse res;
				JSONRedDotPlateRead plateRead = new JSONRedDotPlateRead();
				plateRead.sighting = new JSONRedDotSighting();
				plateRead.sighting.registration_number = dr.NumberPlate;

				plateRead.sighting.camera_id = dr.CameraName;
				// Local detection time is converted to UTC and written with a literal UTC suffix,
				// so 14:05:09 local in a zone ten hours ahead goes out as 04:05:09 UTC.
				plateRead.sighting.date_time = dr.DetectionTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss UTC");
                // Because default shares the Unknown branch, any direction value other than Away
                // or Towards is sent as unknown.
                switch (dr.VehicleTravelDirection)
				{
					case DetectionResult.VehicleTravelDirectionEnum.Away:
						plateRead.sighting.direction = "away";
						break;
					default:
					case DetectionResult.VehicleTravelDirectionEnum.Unknown:
						plateRead.sighting.direction = "unknown";
						break;
					case DetectionResult.VehicleTravelDirectionEnum.Towards:
						plateRead.sighting.direction = "towards";
						break;
				}

                IRestResponse ir;

                ir = this.SendPlateRead(plateRead);
				// Completed only means a reply arrived, so the body is still checked before it is
				// accepted.
				if (ir.ResponseStatus == ResponseStatus.Completed)
				{
					// Checking the first character keeps empty bodies, JSON arrays and non-JSON
					// error pages out of the deserializer and sends them to the log instead.
					if(!string.IsNullOrEmpty(ir.Content) && ir.Content[0] == '{')
					{
						try
						{
							res = JsonConvert.DeserializeObject<JSON_RedDotResponse>(ir.Content);
							if (res != null)
							{
								// A non-null response object is the only success test; its id and
								// other fields are discarded.
								return true;
							}
							else
								LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Error in RedDot response, json response of the wrong form.", null, ir.Content);
						}
						catch (Exception ex)
						{
							LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Error in Rest Response:"+ex.Message, ex, ir.Content);
						}
					}
					else
					{
						LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Error in RedDot response, json response of the wrong form.", null, ir.Content);
                    }
				}
				else
				{
					LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Error in RedDot response: "+ir.ResponseStatus.ToString(), null, ir.Content);
				}
			}
			catch (Exception ex)
			{
				// Failures while building or sending the read are logged here rather than thrown
				// to the caller.
				LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Error, "Error in sending plate read to RedDot: "+ex.Message, ex);
			}
			
			return false;
		}

		public override bool Shutdown()
		{
			return true;
		}

		public override bool Start()
		{
			BaseAddress = Config.URL;
			return true;
		}

		#region "Dataserver specific requests"
		
		/// <summary>
		/// Sends a single plateread
		/// </summary>
		/// <param name="plateread"></param>
		/// <returns></returns>
		protected IRestResponse SendPlateRead(JSONRedDotPlateRead plateread)
		{
			RestRequest request = new RestRequest();
			// The Token-scheme header is built from the configured token on every request, and
			// nothing is cached between calls.
			request.AddHeader("Authorization", "Token " + Config.AuthenticationToken);
			request.Resource = "/api/v4/APP_ID_PLACEHOLDER/objects/sighting.json";
			request.Method = Method.POST;
			request.RequestFormat = DataFormat.Json;
			// The wrapper serializes as an object with a single sighting property holding the
			// fields set in NewDetectionResult.
			request.AddJsonBody(plateread);
			return this.Execute(request);
		}
		#endregion



		#endregion

		/// <summary>
		/// Shape of the RedDot reply; every property uses Required.Default, so a JSON object
		/// missing any of them still deserializes.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		public class JSON_RedDotResponse
		{
			[JsonProperty(PropertyName = "id", Required = Required.Default)]
            public string id { get; set; }

			[JsonProperty(PropertyName = "type", Required = Required.Default)]
			public string type { get; set; }

			[JsonProperty(PropertyName = "updated_at", Required = Required.Default)]
			public string updated_at { get; set; }

			[JsonProperty(PropertyName = "display", Required = Required.Default)]
			public string display { get; set; }

			[JsonProperty(PropertyName = "date_time", Required = Required.Default)]
			public string date_time { get; set; }

			[JsonProperty(PropertyName = "camera_id", Required = Required.Default)]
			public string camera_id { get; set; }

			[JsonProperty(PropertyName = "registration_number", Required = Required.Default)]
			public string registration_number { get; set; }

			[JsonProperty(PropertyName = "direction", Required = Required.Default)]
			public string direction { get; set; }

			[JsonProperty(PropertyName = "public_transport_vehicle_id", Required = Required.Default)]
			public string public_transport_vehicle_id { get; set; }
		}

		/// <summary>
		/// Outer envelope posted to RedDot; with OptIn only the JsonProperty-marked sighting is
		/// serialized.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]

		public class JSONRedDotPlateRead
		{
			[JsonProperty(PropertyName = "sighting", Required = Required.Default)]
			public JSONRedDotSighting sighting { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class JSONRedDotSighting
		{
			[JsonProperty(PropertyName = "date_time", Required = Required.Default)]
			public string date_time { get; set; }

			[JsonProperty(PropertyName = "camera_id", Required = Required.Default)]
			public string camera_id { get; set; }

			[JsonProperty(PropertyName = "registration_number", Required = Required.Default)]
			public string registration_number { get; set; }

			[JsonProperty(PropertyName = "direction", Required = Required.Default)]
			public string direction { get; set; }

			[JsonProperty(PropertyName = "name", Required = Required.Default)]
			public string name { get; set; }

			/// <summary>
			/// Every sighting is sent with name set to the literal text name.
			/// </summary>
			public JSONRedDotSighting()
			{
				name = "name";
			}			
		}

	}
}
