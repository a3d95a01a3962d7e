/*
 * Defines the single message type sent in both directions over the client connection, with Command
 * deciding which of the other fields carry meaning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using LPRCommon.Config;

namespace LPRCommon.Networking {
	[Serializable]
	public class LPRNetworkPacket {
		public enum CommandEnum:int {Unknown=0,Connect=1,Shutdown=2,UpdateStatus=3,RequestConfig=4,UpdateConfig=5,NewFrame=6,NewNumberPlate=7,ErrorMessage=8};

		public LPRNetworkPacket.CommandEnum Command;
		public int ID;
		public CameraConfig Config;
		public ClientStatusUpdate StatusUpdate;
		public DataServerConnectionConfig DataServerConnection;
		public string NumberPlate;
		public string ErrorMessage;
		public Bitmap Frame;
		public int MaxLPRFrameQueueSize;
		public int LPRFrameQueueSize;
		public int DroppedFrames;
		public List<float> MotionDetectionLevels;
		public bool MotionDetected;
		/// <summary>
		/// Deserialization accepts incoming data that lacks this field and leaves it at 0, because
		/// the constructor is not run during deserialization.
		/// </summary>
		[OptionalField]
		public float MotionTriggerLevel;

		public LPRNetworkPacket() {
			this.Command=LPRNetworkPacket.CommandEnum.Unknown;
			this.ID=0;
			this.Config=null;
			this.StatusUpdate=null;
			this.MaxLPRFrameQueueSize=0;
			this.LPRFrameQueueSize=0;
			this.DroppedFrames=0;
			// Starts as an empty list rather than null.
			this.MotionDetectionLevels=new List<float>();
			this.MotionDetected=false;
			this.MotionTriggerLevel=-1.0f;
		}
	}
}
