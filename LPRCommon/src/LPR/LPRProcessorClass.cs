/*
 * Builds and wires the plate-reading pipeline for one camera. Frames given to AddFrame go to the
 * motion detector, whose NewFrame output feeds the video detector. Video results with no plate go
 * to the static image detector, other video results go straight to the duplicate detector, and
 * every static result goes there too. Results released by the duplicate detector are queued to the
 * data server worker and announced through NewNumberPlateDetected. When UseGPS is set, results are
 * stamped with the latest position from a GeoCoordinateWatcher.
 */
using System;
using System.Threading;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;
using System.Collections.Concurrent;
using System.Device.Location;
using LPRCommon.LPR.VALMENOEngine;
using LPRCommon.Config;

namespace LPRCommon.LPR
{
	public class LPRProcessorClass
	{
		#region Threads
		protected Thread InternalThread;
		protected DataServerWorkerThread DSWorkerThread;

		#endregion

		#region Configurations
		protected LPRCommon.Config.CameraConfig _Config;
		public LPRCommon.Config.CameraConfig Config
		{
			get
			{
				return _Config;
			}
			set
			{
				UpdateConfig(value);
			}
		}
		#endregion

		/// <summary>
		/// Reports only the video detector's queue: 0 before Start, and -1 when that detector's
		/// queue lock is busy.
		/// </summary>
		public int FrameQueueSize
		{
			get
			{
				if (this.VideoDetector != null)
				{
					return this.VideoDetector.GetFrameQueueSize();
				}
				else
				{
					return 0;
				}
			}
		}
		public int LostFrames
		{
			get
			{
				if (VideoDetector != null)
				{
					return VideoDetector.LostFrames;
				}
				return 0;
			}
		}
		public int MaxFrameBufferSize
		{
			get
			{
				if (VideoDetector != null)
				{
					return this.VideoDetector.MaxFrameBufferSize;
				}
				else
				{
					return 0;
				}
			}
		}

		// Motion detection
		protected MotionDetectionProcessorClass MotionDetector;

		protected LPRDTKStaticImageDetector StaticImageDetector;
		protected LPRDTKVideoDetector VideoDetector;

		protected LPRDuplicateDetectorClass DuplicateDetector;
		/// <summary>
		/// The detectors are created in Start, so AddFrame and ClearFrames dereference objects that
		/// exist only after Start has run.
		/// </summary>
		public LPRProcessorClass(DataServerWorkerThread ds)
		{
			this.DSWorkerThread = ds;

			this.VideoDetector = null;
			this.StaticImageDetector = null;
			this.LocationWatcher = null;
		}

		/// <summary>
		/// Each detector is created only when it is null, so calling Start again adds no second
		/// set. The worker threads start before Config is assigned, so their names lack the camera
		/// name. The configuration reaches them through UpdateConfig and is applied on each
		/// thread's next loop.
		/// </summary>
		public void Start()
		{
			if (this.VideoDetector == null)
			{
				this.VideoDetector = new LPRDTKVideoDetector(40);
				this.VideoDetector.NewDetectionResult += new LPRDetectorClass.NewDetectionResultHandler(VideoDetector_NewDetectionResult);
				this.VideoDetector.RestartVideoFeed += new LPRDetectorClass.RestartVideoFeedEventHandler(VideoDetector_RestartVideoFeed);
				this.VideoDetector.MotionDetectionLevel += new LPRDetectorClass.MotionDetectionLevelHandler(VideoDetector_MotionDetectionLevel);
				this.VideoDetector.NewRawDetectionResult += new LPRDetectorClass.NewRawDetectionResultHandler(this.VideoDetector_NewRawDetectionResult);
				this.VideoDetector.Start();
				this.VideoDetector.Config = this.Config;
			}

			if (this.StaticImageDetector == null)
			{
				this.StaticImageDetector = new LPRDTKStaticImageDetector(40);
				this.StaticImageDetector.NewDetectionResult += new LPRDetectorClass.NewDetectionResultHandler(this.StaticImageDetector_NewDetectionResult);
				this.StaticImageDetector.Start();
				this.StaticImageDetector.Config = this.Config;
			}

			if (this.DuplicateDetector == null)
			{
				this.DuplicateDetector = new LPRDuplicateDetectorClass();
				this.DuplicateDetector.NewDetectionResult += new LPRDetectorClass.NewDetectionResultHandler(this.DuplicateDetector_NewDetectionResult);
				this.DuplicateDetector.Start();
				this.DuplicateDetector.Config = this.Config;
			}

			if (this.MotionDetector == null)
			{
				this.MotionDetector = new MotionDetectionProcessorClass();
				this.MotionDetector.NewFrame += new ImageProcessorClass.NewVideoFrameHandler(this.MotionDetector_NewFrame);
				this.MotionDetector.MotionDetectionLevel += new MotionDetectionProcessorClass.MotionDetectionLevelHandler(this.MotionDetector_MotionDetectionLevel);
				this.MotionDetector.Config = this.Config;
			}
		}

		/// <summary>
		/// Stops the three worker detectors with the given wait; MotionDetector and LocationWatcher
		/// are left running.
		/// </summary>
		public void Stop(int milliseconds)
		{
			if (this.VideoDetector != null)
			{
				this.VideoDetector.NewDetectionResult -= new LPRDetectorClass.NewDetectionResultHandler(VideoDetector_NewDetectionResult);
				this.VideoDetector.RestartVideoFeed -= new LPRDetectorClass.RestartVideoFeedEventHandler(VideoDetector_RestartVideoFeed);
				this.VideoDetector.RequestStop(milliseconds);
				this.VideoDetector = null;
			}

			if (this.StaticImageDetector != null)
			{
				this.StaticImageDetector.NewDetectionResult -= new LPRDetectorClass.NewDetectionResultHandler(this.StaticImageDetector_NewDetectionResult);
				this.StaticImageDetector.RequestStop(milliseconds);
				this.StaticImageDetector = null;
			}

			if (this.DuplicateDetector != null)
			{
				this.DuplicateDetector.NewDetectionResult -= new LPRDetectorClass.NewDetectionResultHandler(this.StaticImageDetector_NewDetectionResult);
				this.DuplicateDetector.RequestStop(milliseconds);
				this.DuplicateDetector = null;
			}
		}

		void StaticImageDetector_NewDetectionResult(DetectionResult dr)
		{
			if (this.Config.UseGPS)
			{
				// Casting to float keeps about seven significant digits, so a longitude such as
				// -123.456789 keeps only four or five decimals. Both values are 0 until the first
				// position arrives and after any status change.
				dr.Latitude = (float)this.GPSLatitude;
				dr.Longitude = (float)this.GPSLongitude;
			}
			// Every static-reader result enters the duplicate stage, whether or not a plate was
			// found.
			DuplicateDetector.AddFrame(dr);
		}

		void VideoDetector_RestartVideoFeed()
		{
			if (this.RestartVideoFeed != null)
			{
				this.RestartVideoFeed();
				return;
			}
		}

		void VideoDetector_NewDetectionResult(DetectionResult dr)
		{
			if (this.Config.UseGPS)
			{
				dr.Latitude = (float)this.GPSLatitude;
				dr.Longitude = (float)this.GPSLongitude;
			}

			// Routes each frame with no plate to a second reading by the static image detector;
			// found plates skip that step.
			if (dr.NoNumberPlateFound)
			{
				this.StaticImageDetector.AddFrame(dr);
			}
			else
			{
				this.DuplicateDetector.AddFrame(dr);
			}
		}

		void VideoDetector_NewRawDetectionResult(RawDetectionResult result)
		{
		}

		void VideoDetector_MotionDetectionLevel(float level, bool MotionDetected, float MotionTriggerLevel)
		{
			if (this.MotionDetectionLevel != null)
			{
				this.MotionDetectionLevel(level, MotionDetected, MotionTriggerLevel);
				return;
			}
		}

		/// <summary>
		/// Runs on the duplicate detector's worker thread: the result is queued to the data server
		/// before the plate text is announced.
		/// </summary>
		void DuplicateDetector_NewDetectionResult(DetectionResult dr)
		{
			this.DSWorkerThread.AddResult(dr);
			Fire_NewNumberPlateDetected(dr.NumberPlate);
		}

		void MotionDetector_NewFrame(VideoFrameClass frame)
		{
			LPRDTKVideoDetector detector = this.VideoDetector;
			if (detector != null)
			{
				detector.AddFrame(frame);
			}
		}

		/// <summary>
		/// Motion levels from the motion detector and from the video detector are both raised
		/// through the same MotionDetectionLevel event.
		/// </summary>
		void MotionDetector_MotionDetectionLevel(float level, bool MotionDetected, float MotionTriggerLevel)
		{
			if (this.MotionDetectionLevel != null)
			{
				this.MotionDetectionLevel(level, MotionDetected, MotionTriggerLevel);
				return;
			}
		}

		#region Events

		public delegate void NewNumberPlateEventHandler(string status);
		public event NewNumberPlateEventHandler NewNumberPlateDetected;
		private void Fire_NewNumberPlateDetected(string numberplate)
		{
			if (NewNumberPlateDetected != null)
			{
				NewNumberPlateDetected(numberplate);
			}
		}

		public delegate void RestartVideoFeedEventHandler();
		public event RestartVideoFeedEventHandler RestartVideoFeed;
		public delegate void MotionDetectionLevelHandler(float level, bool MotionDetected, float MotionTriggerLevel);
		public event MotionDetectionLevelHandler MotionDetectionLevel;
		#endregion

		public void AddFrame(VideoFrameClass frame)
		{
			MotionDetector.AddFrame(frame);
		}

		/// <summary>
		/// Each detector only raises its clear flag here, so frames are actually dropped later on
		/// each detector's own thread.
		/// </summary>
		public void ClearFrames()
		{
			MotionDetector.ClearFrames();
			this.VideoDetector.ClearFrames();
			this.StaticImageDetector.ClearFrames();
			this.DuplicateDetector.ClearFrames();
		}

		#region Configurations

		/// <summary>
		/// Stores the reference itself, while each detector stores its own clone. A null config
		/// returns before the watcher or detectors are touched. With UseGPS a new watcher is
		/// started that reports a position change once the device moves 10 metres. Without UseGPS
		/// any existing watcher is stopped and dropped.
		/// </summary>
		protected void UpdateConfig(LPRCommon.Config.CameraConfig config)
		{
			_Config = config;
			if (_Config == null)
			{
				return;
			}

			if (_Config.UseGPS)
			{
				this.LocationWatcher = new GeoCoordinateWatcher();
				this.LocationWatcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(LocationWatcher_PositionChanged);
				this.LocationWatcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(LocationWatcher_StatusChanged);
				this.LocationWatcher.MovementThreshold = 10;
				this.LocationWatcher.Start();
			}
			else if (this.LocationWatcher != null)
			{
				this.LocationWatcher.Stop();
				this.LocationWatcher = null;
			}

			if (this.VideoDetector != null)
			{
				this.VideoDetector.UpdateConfig(config);
			}

			if (this.StaticImageDetector != null)
			{
				this.StaticImageDetector.UpdateConfig(config);
			}

			if (this.DuplicateDetector != null)
			{
				this.DuplicateDetector.UpdateConfig(config);
			}

			if (MotionDetector != null)
			{
				MotionDetector.Config = config;
			}
		}
		#endregion

		#region GPS
		protected GeoCoordinateWatcher LocationWatcher;
		protected double GPSLatitude;
		protected double GPSLongitude;
		/// <summary>
		/// Any status change resets the position to 0,0, so results carry zeros until the next
		/// PositionChanged.
		/// </summary>
		void LocationWatcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
		{
			GPSLatitude = 0;
			GPSLongitude = 0;
		}

		/// <summary>
		/// Overwrites the stored position that the detector result handlers read when they stamp
		/// results.
		/// </summary>
		void LocationWatcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
		{
			GPSLatitude = e.Position.Location.Latitude;
			GPSLongitude = e.Position.Location.Longitude;
		}
		#endregion
	}
}
