/*
 * Turns JSON plate reports from an Axis camera into DetectionResult objects and hands them to
 * NewResult in the base class. AxisResponse and AxisLocation are the deserialization targets.
 * Their helpers turn the coordinate list into a rectangle and the time string into a DateTime. The
 * lifecycle overrides do no camera work and return fixed values. The optional GPS device is looked
 * up once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV;
using Emgu.CV.Structure;
using Newtonsoft.Json;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPR.CameraLPR.Axis
{
	public class AxisLPRCameraClass : LPRCameraClass
	{
		protected Config.AxisLPRCameraConfig Config;
		protected GPS.GPSDeviceManagerClass GPSDeviceManager;
		/// <summary>
		/// Null when the config names no GPS device. It is fixed at construction, so a later change
		/// of GPSDeviceGuid needs a new instance.
		/// </summary>
		protected GPS.GPSDeviceClass GPSDevice;

		public AxisLPRCameraClass(Config.AxisLPRCameraConfig conf, GPS.GPSDeviceManagerClass gpsdm) : base(conf)
		{
			this.Config = conf;
			LastPlateDetectTime = DateTime.Now;
			this.GPSDeviceManager = gpsdm;
			this.GPSDevice = null;
			if (conf.GPSDeviceGuid != Guid.Empty)
			{
				this.GPSDevice = this.GPSDeviceManager.GetDevice(conf.GPSDeviceGuid);
			}
		}

		/// <summary>
		/// These overrides return fixed results without contacting the camera: Autofocus and Reboot
		/// report false, and the rest report true.
		/// </summary>
		public override bool Autofocus()
		{
			return false;
		}

		public override bool IsCameraConnected()
		{
			return true;
		}

		public override void PerformHealthCheck()
		{
			base.PerformHealthCheck();
		}

		public override bool Reboot()
		{
			return false;
		}

		public override bool Shutdown()
		{
			return true;
		}

		public override bool Start()
		{
			return true;
		}

		public string GetSensorID()
		{
			return Config.SensorID;
		}

		/// <summary>
		/// Builds one result from a parsed report and the frame it belongs to, then publishes it
		/// through NewResult. frame may be null, in which case no frame size or plate box is set.
		/// </summary>
		public void NewDetectionResult(AxisResponse resp, Image<Bgr, byte> frame)
		{
			Rectangle pos = resp.GetPlateRect();
			DetectionResult newres = new DetectionResult();
			newres.DetectionFrame = frame;
			if (frame != null)
			{
				newres.FrameHeight = frame.Height;
				newres.FrameWidth = frame.Width;
				// The box is stored as fractions of the frame size. Example: a plate at 320,240
				// sized 160x40 in a 1280x720 frame gives 0.25, 0.333, 0.125, 0.056. A zero frame
				// size is skipped to avoid dividing by zero, and a missing box leaves
				// NumberPlateBoundingBox unset.
				if(pos != Rectangle.Empty && newres.FrameHeight > 0 && newres.FrameWidth > 0)
				{
					float posX = (float)pos.Left / (float)newres.FrameWidth;
					float posY = (float)pos.Top / (float)newres.FrameHeight;
					float posW = (float)pos.Width / (float)newres.FrameWidth;
					float posH = (float)pos.Height / (float)newres.FrameHeight;
					newres.NumberPlateBoundingBox = new RectangleF(posX, posY, posW, posH);
				}
			}

			newres.NumberPlate = resp.plateASCII;
			newres.DetectionTime = resp.GetDetectionTime();

			newres.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult;

			// Location source order matches the configuration dialog. Only the GPS device path
			// fills Height, Speed and Heading; the other two paths set only latitude and
			// longitude.
			if (Config.UseCameraGPS && resp.geotag != null)
			{
				newres.Longitude = (float)resp.geotag.lon;
				newres.Latitude = (float)resp.geotag.lat;
			}
			else if (this.GPSDevice != null)
			{
				newres.Longitude = this.GPSDevice.Longitude;
				newres.Latitude = this.GPSDevice.Latitude;
				newres.Height = this.GPSDevice.Height;
				newres.Speed = this.GPSDevice.Speed;
				newres.Heading = this.GPSDevice.Heading;
			}
			else
			{
				newres.Longitude = Config.Longitude;
				newres.Latitude = Config.Latitude;
			}

			newres.CameraID = Config.CameraID;
			newres.ObvoBexID = Config.CentralDBID;
			newres.CameraName = Config.CameraName;
			newres.CameraP1 = Config.Param1;
			newres.CameraP2 = Config.Param2;
			newres.LPRServerName = Config.CameraName;
			newres.LPRServerType = Config.CameraType;
			if (newres.DetectionFrameJPG == null)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "No frame received for detection result '" + newres.NumberPlate + "' on camera '" + Config.CameraName + "'");
			}
			// Only the exact lowercase strings "up" and "down" set a direction. Any other value,
			// including null, leaves VehicleTravelDirection at its default.
			if (resp.carVerticalDirection == "up")
			{
				newres.VehicleTravelDirection = DetectionResult.VehicleTravelDirectionEnum.Away;
			}
			else if (resp.carVerticalDirection == "down")
			{
				newres.VehicleTravelDirection = DetectionResult.VehicleTravelDirectionEnum.Towards;
			}
			NewResult(newres);
		}

		#region JsonObjects

		/// <summary>
		/// OptIn means only members marked with JsonProperty are read. With Required.Default, a
		/// missing lat or lon stays 0.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		public class AxisLocation
		{
			[JsonProperty(PropertyName = "lat", Required = Required.Default)]
			public double lat { get; set; }

			[JsonProperty(PropertyName = "lon", Required = Required.Default)]
			public double lon { get; set; }
		}

		/// <summary>
		/// Missing properties stay null. plateConfidence is kept as text and plateCoordinates as a
		/// list of integers.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		public class AxisResponse
		{
			[JsonProperty(PropertyName = "sensorProviderID", Required = Required.Default)]
			public string sensorProviderID { get; set; }
			[JsonProperty(PropertyName = "geotag", Required = Required.Default)]
			public AxisLocation geotag { get; set; }
			[JsonProperty(PropertyName = "plateASCII", Required = Required.Default)]
			public string plateASCII { get; set; }
			[JsonProperty(PropertyName = "plateConfidence", Required = Required.Default)]
			public string plateConfidence { get; set; }
			[JsonProperty(PropertyName = "plateCoordinates", Required = Required.Default)]
			public List<int> plateCoordinates { get; set; }
			[JsonProperty(PropertyName = "carVerticalDirection", Required = Required.Default)]
			public string carVerticalDirection { get; set; }
			[JsonProperty(PropertyName = "timeDetection", Required = Required.Default)]
			public string timeDetection { get; set; }

			/// <summary>
			/// Expects exactly four integers, read as x, y, width and height. A null list or any
			/// other count gives Rectangle.Empty, which NewDetectionResult treats as no box. A real
			/// box of all zeros cannot be told apart from it.
			/// </summary>
			public Rectangle GetPlateRect()
			{
				Rectangle pos = Rectangle.Empty;
				if (this.plateCoordinates != null && this.plateCoordinates.Count == 4)
				{
					pos = new Rectangle(this.plateCoordinates[0], this.plateCoordinates[1], this.plateCoordinates[2], this.plateCoordinates[3]);
				}
				return pos;
			}
			/// <summary>
			/// The three trailing zeros in the format are matched as literal characters, so the
			/// time string must end in 000. The parsed value gets no time zone conversion. A null
			/// or non-matching string falls back to the local time at which the report is
			/// processed.
			/// </summary>
			public System.DateTime GetDetectionTime()
			{
				System.DateTime timeAxis;

				if (this.timeDetection != null && System.DateTime.TryParseExact(this.timeDetection, "yyyyMMdd HHmmss000", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out timeAxis))
				{
					return timeAxis;
				}
				return System.DateTime.Now;
			}
		}

		#endregion
	}
}
