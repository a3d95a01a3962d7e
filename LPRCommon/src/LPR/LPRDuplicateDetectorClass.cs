/*
 * Worker that holds detection results queued by other stages and releases each one after it has
 * waited more than one second. InternalDoWork wraps each incoming result in its own collection
 * stamped with the current time. IdleProcessing runs only while the queue is empty; it raises
 * NewDetectionResult with the first result of every collection older than 1000 ms and then drops
 * that collection.
 */
using System;
using System.Collections.Generic;

using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;

using Emgu.CV;
using Emgu.CV.Structure;

namespace LPRCommon.LPR
{
	public class LPRDuplicateDetectorClass : LPRDetectorClass
	{
		public class DetectionResultCollectionClass
		{
			public DateTime LastEntryTime;
			public List<DetectionResult> Results;

			public DetectionResultCollectionClass()
			{
				this.Results = new List<DetectionResult>();
				this.LastEntryTime = DateTime.Now;
			}

			public void Add(DetectionResult result)
			{
				this.Results.Add(result);
			}
		}

		private List<DetectionResultCollectionClass> QueueResults;

		public LPRDuplicateDetectorClass()
			: base(40)
		{
			this.QueueResults = new List<DetectionResultCollectionClass>();
		}

		protected override void InternalDoWork(LPRFrame Frame)
		{
			if (Frame != null)
			{
				if (Frame.PreviousDetectionResult != null)
				{
					DetectionResultCollectionClass queue = new DetectionResultCollectionClass();
					queue.Add(Frame.PreviousDetectionResult);
					this.QueueResults.Add(queue);
				}

				Frame.Reset();
				ReleaseFrame(Frame);
			}
		}

		protected override void IdleProcessing()
		{
			for (int i = 0; i < this.QueueResults.Count; i++)
			{
				DetectionResultCollectionClass queue = this.QueueResults[i];
				int caldiff = (int)DateTime.Now.Subtract(queue.LastEntryTime).TotalMilliseconds;
				if (caldiff > 1000)
				{
					this.QueueResults.RemoveAt(i);
					// Decrementing keeps the index on the entry that moved into the removed slot,
					// so none is skipped.
					i--;

					DetectionResult result = queue.Results[0];
					this.Fire_NewDetectionResult(result);
				}
			}
		}
	}
}
