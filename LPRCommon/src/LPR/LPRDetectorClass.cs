/*
 * Base for plate-reading workers that each run one background thread. Producers on any thread call
 * AddFrame, which copies a frame's bitmap and detection data into a new LPRFrame and queues it
 * under a lock. On the worker thread, DoWork applies pending config changes and clear requests,
 * then takes one queued frame per loop and hands it to the subclass's InternalDoWork. When nothing
 * is queued it sleeps and calls IdleProcessing instead. Start must run before any frame is
 * processed, and RequestStop ends the loop and discards queued frames. IsValidPlate filters reads
 * by confidence, length, characters and a repeat timeout, keeping recent plates in PreviousPlates.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;
using System.Drawing;
using System.Device.Location;
using LPRCommon.Config;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Utility.Collection;

namespace LPRCommon.LPR
{
	public abstract class LPRDetectorClass
	{
		public static float MaxMotionDetectionLevel = 0.15f;

		/// <summary>
		/// Volatile so that the DoWork loop on the worker thread sees a RequestStop made on another
		/// thread.
		/// </summary>
		protected volatile bool _shouldStop;

		/// <summary>
		/// Set by UpdateConfig on the caller's thread and read by DoWork, which calls
		/// InternalUpdateConfig on every loop while this is true. Nothing in this class sets it
		/// back to false, so unless a subclass does, InternalUpdateConfig keeps running on every
		/// loop after the first update.
		/// </summary>
		protected volatile bool _updateConfig;
		protected bool bUpdateDetectionRegion;

		/// <summary>
		/// Counts frames lost to exceptions in AddFrame, and to pool or lock timeouts in AddFrame1;
		/// LostFrames exposes it. A frame that AddFrame skips because the queue lock was busy is
		/// not counted.
		/// </summary>
		protected int DroppedFrames;
		/// <summary>
		/// Set by ClearFrames on any thread and acted on by DoWork, which empties the queue and the
		/// pool and then resets the flag.
		/// </summary>
		protected bool ClearFramesOnNextLoop;

		public int LostFrames
		{
			get
			{
				return DroppedFrames;
			}
		}
		/// <summary>
		/// Starts at 0 and goes up by one for each frame built in AddFrame or AddFrame1.
		/// </summary>
		protected int NextFrameID;

		protected TrackedThread InternalThread;

		protected LPRCommon.Config.CameraConfig _Config;
		public LPRCommon.Config.CameraConfig Config
		{
			get
			{
				return _Config;
			}
			set
			{
				// The value is stored through UpdateConfig, so the getter returns the clone made
				// there, not the object that was assigned.
				UpdateConfig(value);
			}
		}

		/// <summary>
		/// Per-frame record handed to InternalDoWork: the image plus the motion and detection data
		/// copied from the incoming VideoFrameClass.
		/// </summary>
		protected class LPRFrame
		{
			protected object BmpLock;
			public Image<Bgr, byte> Bmp;
			public bool MotionDetected;
			public float MotionLevel;

			public int ID;
			public DateTime TimeStamp;
			public DetectionResult PreviousDetectionResult;
			public bool UpdateDetectionRegion;

			/// <summary>
			/// Encodes Bmp again on every read, so Bmp must be set first and repeated reads cost a
			/// full JPEG encode each time.
			/// </summary>
			public byte[] JPGData
			{
				get
				{
					return this.Bmp.ToJpegData();
				}
			}

			public LPRFrame()
			{
				BmpLock = new object();
				Bmp = null;
				ID = 0;
				PreviousDetectionResult = null;
				MotionDetected = false;
				MotionLevel = 0;
				UpdateDetectionRegion = false;
			}

			/// <summary>
			/// Clears the detection and motion fields but keeps Bmp and TimeStamp, so a reused
			/// frame still holds its old image until SetBitmap replaces it.
			/// </summary>
			public void Reset()
			{
				ID = 0;
				PreviousDetectionResult = null;
				MotionDetected = false;
				MotionLevel = 0;
				UpdateDetectionRegion = false;
			}

			/// <summary>
			/// Stores the reference it is given rather than a copy; a null argument clears Bmp.
			/// </summary>
			public void SetBitmap(Image<Bgr, byte> NewBMP)
			{
				if (NewBMP == null)
				{
					Bmp = null;
					return;
				}

				Bmp = NewBMP;
			}

			/// <summary>
			/// Wraps a System.Drawing bitmap in a new Emgu BGR image.
			/// </summary>
			public void SetBitmap(Bitmap NewBMP)
			{
				this.Bmp = new Image<Bgr, byte>(NewBMP);
			}
		}

		/// <summary>
		/// Guards FramePool; every use goes through Monitor.TryEnter with a timeout, so a busy lock
		/// makes the caller give up instead of blocking.
		/// </summary>
		private object FramePoolLock;
		private RestrictedPool<LPRFrame> FramePool;

		/// <summary>
		/// Guards PendingFrames, the queue from producer threads to the worker thread, using the
		/// same timed-lock pattern.
		/// </summary>
		private object PendingFramesLock;
		private Queue<LPRFrame> PendingFrames;

		/// <summary>
		/// Set from the constructor argument, which also caps FramePool.MaxItems.
		/// </summary>
		protected int _MaxFrameBufferSize = 40;
		public int MaxFrameBufferSize
		{
			get
			{
				return _MaxFrameBufferSize;
			}
		}

		protected int ConsecutiveFramesToProcess = 5;

		/// <summary>
		/// Maps plate text to the last time it was read; IsValidPlate reads and updates it, and
		/// RequestStop clears it.
		/// </summary>
		protected SortedList<string, DateTime> PreviousPlates;

		public int DebugID { get; set; }

		/// <summary>
		/// The worker thread is not created here, only in Start.
		/// </summary>
		public LPRDetectorClass(int framebuffersize = 40)
		{
			this.DebugID = 0;

			this.LocationWatcher = null;

			this._MaxFrameBufferSize = framebuffersize;

			this.PreviousPlates = new SortedList<string, DateTime>();

			this.FramePoolLock = new object();
			this.FramePool = new RestrictedPool<LPRFrame>();
			this.FramePool.MaxItems = (uint)framebuffersize;

			this.PendingFramesLock = new object();
			this.PendingFrames = new Queue<LPRFrame>();

			this.DroppedFrames = 0;
			this.bUpdateDetectionRegion = true;

			this.ClearFramesOnNextLoop = false;
			this._shouldStop = false;
		}

		/// <summary>
		/// Returns without doing anything while Config is null. Each call builds a new LPRFrame
		/// rather than taking one from FramePool. When LPR is disabled in the config, the queue is
		/// emptied instead, so frames queued before disabling are never processed.
		/// </summary>
		public void AddFrame(VideoFrameClass frame)
		{
			if (this.Config == null)
			{
				return;
			}

			try
			{
				if (this.Config.LPRConfig.enabled)
				{
					LPRFrame lprframe = new LPRFrame();
					if (lprframe != null)
					{
						lprframe.ID = this.NextFrameID++;
						lprframe.SetBitmap(frame.Bitmap);

						lprframe.TimeStamp = frame.TimeStamp;
						lprframe.PreviousDetectionResult = frame.PreviousDetectionResult;
						lprframe.MotionDetected = frame.MotionDetected;
						lprframe.MotionLevel = frame.MotionLevel;
						lprframe.UpdateDetectionRegion = frame.UpdateDetectionRegion;

						// Waits at most 10 ms for the queue lock; if the lock is still busy the
						// frame is discarded, so a producer never stalls behind the worker.
						if (Monitor.TryEnter(this.PendingFramesLock, 10))
						{
							this.PendingFrames.Enqueue(lprframe);
							Monitor.Exit(this.PendingFramesLock);
						}
					}
				}
				else
				{
					if (Monitor.TryEnter(this.PendingFramesLock, 10))
					{
						this.PendingFrames.Clear();
						Monitor.Exit(this.PendingFramesLock);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while copying or queuing the frame is logged and counted in
				// DroppedFrames rather than passed to the caller.
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in LPR Worker Thread.", ex);
				DroppedFrames++;
			}
		}

		/// <summary>
		/// Pooled form of AddFrame: it takes a reused LPRFrame from FramePool. If the pool is
		/// exhausted, it logs, asks for all frames to be cleared and counts a drop. If the queue
		/// lock is busy, it returns the frame to the pool.
		/// </summary>
		public void AddFrame1(VideoFrameClass frame)
		{
			if (this.Config == null)
			{
				return;
			}

			try
			{
				if (this.Config.LPRConfig.enabled)
				{
					LPRFrame lprframe = null;
					// A pool lock timeout drops the frame at once, before any frame fields are
					// touched.
					if (Monitor.TryEnter(FramePoolLock, 10))
					{
						try
						{
							lprframe = FramePool.Get();
						}
						catch (RestrictedPoolException ex)
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Frame lost as the frame pool is empty", ex);
							// ClearFrames only sets a flag; the queue and the pool are emptied
							// later, on the worker thread's next loop.
							this.ClearFrames();
							DroppedFrames++;
						}
						Monitor.Exit(FramePoolLock);
					}
					else
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Frame dropped because of time out");
						DroppedFrames++;
						return;
					}

					if (lprframe != null)
					{
						lprframe.ID = NextFrameID++;
						lprframe.SetBitmap(frame.Bitmap);
						lprframe.TimeStamp = frame.TimeStamp;
						lprframe.PreviousDetectionResult = frame.PreviousDetectionResult;
						lprframe.MotionDetected = frame.MotionDetected;
						lprframe.MotionLevel = frame.MotionLevel;
						lprframe.UpdateDetectionRegion = frame.UpdateDetectionRegion;

						if (Monitor.TryEnter(PendingFramesLock, 10))
						{
							PendingFrames.Enqueue(lprframe);
							Monitor.Exit(PendingFramesLock);
						}
						else
						{
							// Puts the unqueued frame back in the pool so that it is not lost from
							// the pool's count.
							if (Monitor.TryEnter(FramePoolLock, 10))
							{
								try
								{
									FramePool.Release(lprframe);
								}
								catch (RestrictedPoolException ex)
								{
									GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Frame lost as the frame pool is empty", ex);
								}
								Monitor.Exit(FramePoolLock);
							}
							else
							{
								GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Frame dropped because of time out");
								DroppedFrames++;
								return;
							}
						}
					}
				}
				else
				{
					if (Monitor.TryEnter(PendingFramesLock, 10))
					{
						PendingFrames.Clear();
						Monitor.Exit(PendingFramesLock);
					}

					FramePool.ReleaseAll();
				}
			}
			catch (Exception ex)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in LPR Worker Thread.", ex);
				DroppedFrames++;
			}
		}

		protected void ReleaseFrame(LPRFrame frame)
		{
		}

		/// <summary>
		/// Clearing is deferred to the worker thread, so it happens between frames and never while
		/// InternalDoWork is using one.
		/// </summary>
		public void ClearFrames()
		{
			ClearFramesOnNextLoop = true;
		}

		/// <summary>
		/// The thread name includes the camera name only if Config is already set when Start is
		/// called.
		/// </summary>
		public virtual void Start()
		{
			this.InternalThread = new TrackedThread(new ThreadStart(DoWork));
			if (this.Config == null)
			{
				this.InternalThread.Name = "LPR Dectector Class";
			}
			else
			{
				this.InternalThread.Name = "LPR Dectector Class (" + this.Config.CameraName + ")";
			}
			this.InternalThread.Start();
		}

		/// <summary>
		/// Sets the stop flag, waits up to WaitForMS for the loop to end, and aborts the thread if
		/// it is still alive, then pauses 2 s. With WaitForMS of 0 or less there is no wait at all.
		/// Afterwards PreviousPlates, PendingFrames, FramePool and FramePoolLock are all null.
		/// </summary>
		public virtual void RequestStop(int WaitForMS = 1000)
		{
			_shouldStop = true;
			if (WaitForMS > 0)
			{
				this.InternalThread.Join(WaitForMS);
				if (this.InternalThread.IsAlive)
				{
					this.InternalThread.Abort();
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPR Worker Thread aborted.");
					Thread.Sleep(2000);
				}
			}
			this.InternalThread = null;

			if (PreviousPlates != null)
			{
				PreviousPlates.Clear();
			}
			PreviousPlates = null;

			// If either lock stays busy for 200 ms, that collection is left as it is but still
			// loses its lock object or reference further down.
			if (Monitor.TryEnter(PendingFramesLock, 200))
			{
				if (PendingFrames != null)
				{
					PendingFrames.Clear();
				}
				PendingFrames = null;
				Monitor.Exit(PendingFramesLock);
			}

			if (Monitor.TryEnter(FramePoolLock, 200))
			{
				if (this.FramePool != null)
				{
					this.FramePool.ReleaseAll();
				}
				this.FramePool = null;
				Monitor.Exit(FramePoolLock);
			}
			this.FramePoolLock = null;
		}

		/// <summary>
		/// Returns -1 when the queue lock is busy for 50 ms or reading the count fails, so callers
		/// must treat -1 as unknown rather than empty.
		/// </summary>
		public int GetFrameQueueSize()
		{
			int count = -1;

			if (Monitor.TryEnter(this.PendingFramesLock, 50))
			{
				try
				{
					count = this.PendingFrames.Count;
				}
				catch (Exception ex)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in GetFrameQueueSize:" + ex.Message, ex);
				}
				Monitor.Exit(this.PendingFramesLock);
			}

			return count;
		}

		/// <summary>
		/// Stores the result of ObjectCopier.Clone, not conf itself, and only raises a flag.
		/// Subclass-specific changes are applied later on the worker thread through
		/// InternalUpdateConfig.
		/// </summary>
		public virtual void UpdateConfig(LPRCommon.Config.CameraConfig conf)
		{
			_Config = ObjectCopier.Clone<LPRCommon.Config.CameraConfig>(conf);
			_updateConfig = true;
		}

		/// <summary>
		/// Each loop runs in this order: config update, then clear request, then either one frame
		/// or an idle step. Config and clear requests are therefore picked up between frames.
		/// </summary>
		private void DoWork()
		{
			string LogIdentifier = this.GetType().ToString();
			this.ThreadStarting();

			while (!_shouldStop)
			{
				// Update Config
				if (_updateConfig)
				{
					try
					{
						InternalUpdateConfig();
					}
					catch (Exception ex)
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, LogIdentifier + ": " + ex.Message, ex);
					}
				}

				try
				{
					// Handled before dequeuing, so no frame queued before ClearFrames is processed
					// afterwards.
					if (ClearFramesOnNextLoop)
					{
						if (Monitor.TryEnter(PendingFramesLock, 100))
						{
							try
							{
								PendingFrames.Clear();
							}
							catch (Exception ex)
							{
								GlobalErrorHandler.LogMessage(LogLevelEnum.Error, LogIdentifier + ": " + ex.Message, ex);
							}
							Monitor.Exit(PendingFramesLock);
						}

						// Only a 10 ms wait for the pool lock; if that times out the pool is left
						// alone while the flag is still reset below.
						if (Monitor.TryEnter(FramePoolLock, 10))
						{
							try
							{
								FramePool.ReleaseAll();
							}
							catch (Exception ex)
							{
								GlobalErrorHandler.LogMessage(LogLevelEnum.Error, LogIdentifier + ": " + ex.Message, ex);
							}
							Monitor.Exit(FramePoolLock);
						}

						GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, LogIdentifier + ": Clear all frames.");
						ClearFramesOnNextLoop = false;
					}

					// Queued frames wait here while LPR is disabled in the config. If the dequeue
					// lock times out, frame stays null and InternalDoWork is still called with
					// null, so overrides must accept a null frame.
					if (this.PendingFrames.Count > 0 && this.Config.LPRConfig.enabled)
					{
						LPRFrame frame = null;
						if (Monitor.TryEnter(this.PendingFramesLock, 100))
						{
							try
							{
								frame = this.PendingFrames.Dequeue();
							}
							catch (Exception ex)
							{
								GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPR Processor: " + ex.Message, ex);
							}
							Monitor.Exit(PendingFramesLock);
						}

						this.InternalDoWork(frame);
					}
					else
					{
						// The 10 ms sleep keeps an empty queue from spinning the CPU, and
						// IdleProcessing runs about every 10 ms while nothing is queued.
						Thread.Sleep(10);
						this.IdleProcessing();
					}
				}
				catch (Exception ex)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPR Processor: " + ex.Message, ex);
				}
			} // while (!_shouldStop)

			// The ThreadFinished hook runs before the pool is released and the queue is cleared
			// and set to null.
			this.ThreadFinished();

			if (this.FramePool != null)
			{
				this.FramePool.ReleaseAll();
			}
			this.FramePool = null;
			if (this.PendingFrames != null)
			{
				this.PendingFrames.Clear();
			}
			this.PendingFrames = null;
		}

		protected abstract void InternalDoWork(LPRFrame Frame);

		protected virtual void InternalUpdateConfig()
		{
		}

		protected virtual void IdleProcessing()
		{
		}

		protected virtual void ThreadStarting()
		{
		}

		protected virtual void ThreadFinished()
		{
		}

		/// <summary>
		/// Accepts only ASCII 0-9 and returns true for an empty string.
		/// </summary>
		private bool IsDigitsOnly(string str)
		{
			foreach (char c in str)
			{
				if (c < '0' || c > '9')
					return false;
			}

			return true;
		}

		/// <summary>
		/// Poor reads are rejected outright; every other confidence goes on to the same checks. The
		/// length must lie within MinimumPlateLength and MaximumPlateLength inclusive, with no '?'
		/// and not all digits. A repeat read always refreshes the stored time, so a plate seen
		/// continuously stays rejected until it has been absent longer than PlateRepeatTimeOut. For
		/// example, with 30 s: a read at 0 s is accepted, at 20 s rejected, at 45 s rejected (25 s
		/// after 20 s) and at 80 s accepted. Entries are only removed by RequestStop.
		/// </summary>
		protected bool IsValidPlate(PlateResult plate)
		{
			Console.WriteLine("Plate Detected:" + plate.NumberPlate);
			// Filtering
			switch (plate.ConfidenceLevel)
			{
				case DetectionResult.ConfidenceLevelEnum.Poor:
					// Do not process poor confidence reads
					return false;

				case DetectionResult.ConfidenceLevelEnum.Unknown:
				case DetectionResult.ConfidenceLevelEnum.Fair:
				case DetectionResult.ConfidenceLevelEnum.Good:
				case DetectionResult.ConfidenceLevelEnum.Excellent:
				default:
					// Minimum and Maximum string length
					if (plate.NumberPlate.Length >= this.Config.LPRConfig.MinimumPlateLength
						&& plate.NumberPlate.Length <= this.Config.LPRConfig.MaximumPlateLength)
					{
						// Dont accept unknown character as per preference
						if (plate.NumberPlate.Contains("?"))
						{
							return false;
						}
						if (IsDigitsOnly(plate.NumberPlate))
						{
							return false;
						}

						// Check if a similar plate has been previously (recently) detected
						DateTime timeDetected;
						if (this.PreviousPlates.TryGetValue(plate.NumberPlate, out timeDetected))
						{
							this.PreviousPlates[plate.NumberPlate] = DateTime.Now;
							TimeSpan diffResult = DateTime.Now.Subtract(timeDetected);
							if (diffResult.TotalSeconds > this.Config.LPRConfig.PlateRepeatTimeOut)
							{
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							this.PreviousPlates.Add(plate.NumberPlate, DateTime.Now);
							return true;
						}
					}
					// Reached only when the length is out of range, which ends in a rejection
					// below.
					break;
			}

			return false;
		}
		/// <summary>
		/// Lets one stage push a finished DetectionResult into this worker's queue; it reaches
		/// InternalDoWork as the frame's PreviousDetectionResult, stamped with the detection time.
		/// </summary>
		public void AddFrame(DetectionResult dr)
		{
			VideoFrameClass frame = new VideoFrameClass();
			frame.PreviousDetectionResult = dr;
			frame.TimeStamp = dr.DetectionTime;
			AddFrame(frame);
		}

		/// <summary>
		/// Null after construction; nothing in this class starts it.
		/// </summary>
		protected GeoCoordinateWatcher LocationWatcher;		// GPS

		#region Events

		public delegate void RestartVideoFeedEventHandler();
		public event RestartVideoFeedEventHandler RestartVideoFeed;

		public delegate void MotionDetectionLevelHandler(float level, bool MotionDetected, float MotionTriggerLevel);
		public event MotionDetectionLevelHandler MotionDetectionLevel;

		public delegate void NewDetectionResultHandler(DetectionResult dr);
		public event NewDetectionResultHandler NewDetectionResult;

		public delegate void NewRawDetectionResultHandler(RawDetectionResult result);
		public event NewRawDetectionResultHandler NewRawDetectionResult;

		/// <summary>
		/// Events are raised synchronously on the calling thread, usually this worker's thread, so
		/// slow handlers delay the next frame.
		/// </summary>
		public void Fire_RestartVideoFeed()
		{
			if (RestartVideoFeed != null)
			{
				RestartVideoFeed();
			}
		}

		public void Fire_MotionDetectionLevel(float level, bool MotionDetected, float MotionTriggerLevel)
		{
			if (MotionDetectionLevel != null)
			{
				MotionDetectionLevel(level, MotionDetected, MotionTriggerLevel);
			}
		}

		public void Fire_NewDetectionResult(DetectionResult dr)
		{
			if (this.NewDetectionResult != null)
			{
				this.NewDetectionResult(dr);
			}
		}

		public void Fire_NewRawDetectionResult(RawDetectionResult dr)
		{
			if (this.NewRawDetectionResult != null)
			{
				this.NewRawDetectionResult(dr);
			}
		}
		#endregion
	}
}
