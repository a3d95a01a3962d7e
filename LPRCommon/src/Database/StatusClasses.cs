/*
 * JSON shapes built with Newtonsoft.Json in opt-in mode, one reporting a camera's status and one
 * describing a vehicle-of-interest detection. Only members tagged [JsonProperty] are written or
 * read, under the names given in those attributes. CameraStatusClass starts with no detection (ID
 * -1) and empty read history, and UpdateStatusFromDetection refreshes it from each DetectionResult
 * passed in.
 */
using LPRCommon.Database;
using LPRCommon.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LPRCommon.Database
{
	#region Capture Point Status class

	[JsonObject(MemberSerialization.OptIn)]
	public class CameraStatusClass
	{
		#region Common Camera Status Items
		/// <summary>
		/// A public field rather than a property, but still serialized because it carries
		/// [JsonProperty]. It is -1 until a detection with a frame image updates it.
		/// </summary>
		[JsonProperty(PropertyName = "detectionid", Required = Required.Default)]
		public long DetectionID;

		/// <summary>
		/// Required.Always makes deserialization fail when the JSON has no "cameraname" value.
		/// </summary>
		[JsonProperty(PropertyName = "cameraname", Required = Required.Always)]
		public String CameraName { get; set; }

		[JsonProperty(PropertyName = "lastplatetime", Required = Required.Default)]
		public DateTime LastPlateTime { get; set; }

		[JsonProperty(PropertyName = "latitude", Required = Required.Default)]
		public float Latitude { get; set; }

		[JsonProperty(PropertyName = "longitude", Required = Required.Default)]
		public float Longitude { get; set; }

		/// <summary>
		/// Newtonsoft.Json writes both byte arrays as base64 strings.
		/// </summary>
		[JsonProperty(PropertyName = "detectionjpg", Required = Required.Default)]
		public byte[] DetectionJpg { get; set; }

		[JsonProperty(PropertyName = "camerajpg", Required = Required.Default)]
		public byte[] CameraJpg { get; set; }

		/// <summary>
		/// CameraReads has no opt-in attribute, so each entry writes all of its public properties,
		/// including both Date and TimeSlot.
		/// </summary>
		[JsonProperty(PropertyName = "historicalreads", Required = Required.Default)]
		public List<CameraReads> HistoricalReads { get; set; }

		[JsonProperty(PropertyName = "latestpingtime", Required = Required.Default)]
		public int LatestPingTime { get; set; }

		[JsonProperty(PropertyName = "averagepingtime", Required = Required.Default)]
		public int AveragePingTime { get; set; }

		[JsonProperty(PropertyName = "healthstatus", Required = Required.Default)]
		public String HealthStatus { get; set; }

		[JsonProperty(PropertyName = "firmwareversion", Required = Required.Default)]
		public String FirmwareVersion { get; set; }
		#endregion

		public CameraStatusClass()
		{
			Latitude = 0;
			Longitude = 0;
			HistoricalReads = new List<CameraReads>();
			DetectionID = -1;
		}

		/// <summary>
		/// Only a detection that carries a frame image changes anything. LastPlateTime becomes the
		/// local time of this call, not a time taken from dr, and DetectionID takes dr.DatabaseID.
		/// </summary>
		public void UpdateStatusFromDetection(DetectionResult dr)
		{
			if (dr.DetectionFrameJPG != null)
			{
				LastPlateTime = System.DateTime.Now;
				Latitude = dr.Latitude;
				Longitude = dr.Longitude;
				DetectionID = dr.DatabaseID;
			}
		}
	}
	#endregion

	#region VOI Detection Details for VOI watcher alerts

	[JsonObject(MemberSerialization.OptIn)]
	public class VehicleOfInterestDetectionDetails
	{
		[JsonProperty(PropertyName = "obvobexid", Required = Required.Default)]
		public String ObvoBexID { get; set; }

		[JsonProperty(PropertyName = "cameraid", Required = Required.Default)]
		public String CameraID { get; set; }

		[JsonProperty(PropertyName = "parameter1", Required = Required.Default)]
		public String Parameter1 { get; set; }

		[JsonProperty(PropertyName = "parameter2", Required = Required.Default)]
		public String Parameter2 { get; set; }

		/// <summary>
		/// The JSON names from here on keep their mixed case as written, unlike the all-lower-case
		/// names above.
		/// </summary>
		[JsonProperty(PropertyName = "VOIDatabaseName", Required = Required.Default)]
		public String VOIDatabaseName { get; set; }

		[JsonProperty(PropertyName = "VerifierName", Required = Required.Default)]
		public String VerifierName { get; set; }

		[JsonProperty(PropertyName = "VerifierOrganisation", Required = Required.Default)]
		public String VerifierOrganisation { get; set; }

		[JsonProperty(PropertyName = "VerifierEmail", Required = Required.Default)]
		public String VerifierEmail { get; set; }
	}
	#endregion
}
