/*
 * Represents one LPR client at the far end of a TCP connection. It pushes configuration and
 * shutdown commands to the client and polls for the packets the client sends back. Packets in both
 * directions are LPRNetworkPacket objects serialized with BinaryFormatter, and every access to the
 * shared TcpClient happens under one lock object. Each incoming packet is dispatched to one of
 * four events, and the status and frame timestamps it refreshes drive the dead-connection flag.
 * Sends succeed only after SetNetworkConnection has supplied a connected TcpClient, and
 * ProcessIncomingPackets must be called repeatedly because each call reads at most one packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Networking {
	public class LPRNetworkClientConnection {
		public delegate void NewNumberPlateEventHandler(string numberplate);
		public delegate void NewLPRStatusUpdateEventHandler(int LPRQueueSize,int LPRMaxQueueSize,int DroppedFrames, List<float> DetectionLevels,bool MotionDetected);
		public delegate void NewFrameEventHandler(Bitmap bmp,List<float> DetectionLevels,bool MotionDetected,float MotionTriggerLevel);
		public delegate void ErrorMessageEventHandler(string msg);

		protected int ClientID;
		protected Process ClientProcess;
		protected TcpClient NetworkConnection;
		/// <summary>
		/// Guards NetworkConnection so that sending, receiving and swapping the connection do not
		/// interleave across threads.
		/// </summary>
		protected System.Object NetworkConnectionLockObject;

		protected CameraConfig CameraSettings;
		protected DataServerConnectionConfig DataserverSettings;
		/// <summary>
		/// Hold the time of the last packet of any kind and the time of the last frame packet.
		/// ProcessIncomingPackets compares them with the clock to decide whether the client is
		/// dead.
		/// </summary>
		protected DateTime LastStatusUpdate;
		protected DateTime LastFrameUpdate;
		protected bool DeadConnection;

		public event NewFrameEventHandler NewFrameEvent;
		public event NewNumberPlateEventHandler NewNumberPlateEvent;
		public event NewLPRStatusUpdateEventHandler NewLPRStatusEvent;
		public event ErrorMessageEventHandler ErrorMessageEvent;

		public bool IsConnectionDead {
			get { return DeadConnection; }
		}

		public int ID {
			get { return ClientID; }
		}

		System.Diagnostics.Process _ProcessInfo;
		public System.Diagnostics.Process ProcessInfo {
			get { return _ProcessInfo; }
			// Pushing both timestamps 60 seconds into the future gives a newly assigned process a
			// grace period. The elapsed seconds stay negative, so the five-second check cannot
			// fire for about 65 seconds.
			set { _ProcessInfo=value; LastStatusUpdate=DateTime.Now.AddSeconds(60); LastFrameUpdate=DateTime.Now.AddSeconds(60); }
		}

		public LPRNetworkClientConnection(int id,CameraConfig conf,DataServerConnectionConfig dsconf) {
			this.ClientID=id;
			this.CameraSettings=conf;
			this.DataserverSettings=dsconf;
			this.LastStatusUpdate=DateTime.Now;
			this.LastFrameUpdate = DateTime.Now;
			this.DeadConnection=false;
			this.NetworkConnectionLockObject=new object();
		}

		public bool StartClientProcess() {
			return true;
		}

		/// <summary>
		/// Stores the new settings and sends them to the client as an UpdateConfig packet. When no
		/// connection is attached, SendPacket returns false, that result is ignored, and the
		/// settings are only kept locally.
		/// </summary>
		public void UpdateSettings(CameraConfig conf,DataServerConnectionConfig dsconf) {
			this.CameraSettings=conf;
			this.DataserverSettings=dsconf;

			LPRNetworkPacket packet=new LPRNetworkPacket();
			packet.ID=ClientID;
			packet.Command=LPRNetworkPacket.CommandEnum.UpdateConfig;
			packet.Config=this.CameraSettings;
			packet.DataServerConnection=this.DataserverSettings;

			SendPacket(packet);
		}

		public void SetNetworkConnection(TcpClient networkconnection) {
			// Sets the same 60-second grace period as ProcessInfo, before the connection is
			// attached, so the client has time to start reporting.
			this.LastStatusUpdate=DateTime.Now.AddSeconds(60);
			this.LastFrameUpdate=DateTime.Now.AddSeconds(60);
			lock(this.NetworkConnectionLockObject) {
				this.NetworkConnection=networkconnection;
			}
			// Sends the current settings straight away, so a newly connected client gets its
			// configuration without waiting for a separate UpdateSettings call.
			this.UpdateSettings(this.CameraSettings,this.DataserverSettings);
	    }

	    public void Shutdown() {
			LPRNetworkPacket packet=new LPRNetworkPacket();
			packet.ID=ClientID;
			packet.Command=LPRNetworkPacket.CommandEnum.Shutdown;

			SendPacket(packet);
		}

		/// <summary>
		/// Returns true only when the whole packet is written within five seconds. A missing or
		/// disconnected connection, an unwritable stream or an exception all give false.
		/// </summary>
		protected bool SendPacket(LPRNetworkPacket packet) {
			lock(NetworkConnectionLockObject) {
				try {
					if(NetworkConnection!=null && NetworkConnection.Connected) {
						NetworkStream stream=NetworkConnection.GetStream();
						// Serializing into memory first gives the exact byte count, so the packet
						// goes out in a single write of mstrm.Length bytes.
						MemoryStream mstrm=new MemoryStream();
						BinaryFormatter bf=new BinaryFormatter();
						bf.Serialize(mstrm,packet);

						if(mstrm.Length>0) {
							if(stream.CanWrite) {
								IAsyncResult res=stream.BeginWrite(mstrm.GetBuffer(),0,(int)mstrm.Length,null,null);
								// The lock stays held during this wait, so a GetPacket call on
								// another thread can also wait up to 5000 ms. On timeout the
								// connection is closed, so later sends find Connected false.
								if(res.AsyncWaitHandle.WaitOne(5000)) {
									return true;
								} else {
									NetworkConnection.Close();
								}
							}
						}
					}
				} catch(Exception ex) {
					LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Unable to send network packet: "+ex.Message,ex);
				}
			}
			return false;
		}

		protected LPRNetworkPacket GetPacket() {
			LPRNetworkPacket packet=null;

			lock(NetworkConnectionLockObject) {
				try {
					// Checking Available first means the call returns null at once when nothing
					// has arrived, instead of blocking in Deserialize. Once data is present,
					// Deserialize keeps reading until a whole packet has been consumed.
					if(NetworkConnection!=null && NetworkConnection.Available>0) {
						BinaryFormatter bf=new BinaryFormatter(){Binder=new NetworkTypeBinder()};
						NetworkStream stream=NetworkConnection.GetStream();
						packet=(LPRNetworkPacket)(bf.Deserialize(stream));
					}
				} catch(Exception ex) {
					// Errors are logged and null is returned, which ProcessIncomingPackets treats
					// the same as no packet.
					LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Error receiving packet: "+ex.Message,ex);
				}
			}

			return packet;
		}

		/// <summary>
		/// This function processes packets that are received through the network connection.
		/// </summary>
		public void ProcessIncomingPackets() {
			try {
				LPRNetworkPacket packet=this.GetPacket();
				if(packet!=null) {
					this.LastStatusUpdate=DateTime.Now;
					switch(packet.Command) {
						case LPRNetworkPacket.CommandEnum.UpdateStatus:
							if(NewLPRStatusEvent!=null) {
								NewLPRStatusEvent(packet.LPRFrameQueueSize,packet.MaxLPRFrameQueueSize,packet.DroppedFrames,packet.MotionDetectionLevels,packet.MotionDetected);
							}
							break;
						case LPRNetworkPacket.CommandEnum.ErrorMessage:
							if(ErrorMessageEvent!=null) {
								ErrorMessageEvent(packet.ErrorMessage);
							}
							break;
						case LPRNetworkPacket.CommandEnum.NewNumberPlate:
							if(NewNumberPlateEvent!=null) {
								NewNumberPlateEvent(packet.NumberPlate);
							}
							break;
						case LPRNetworkPacket.CommandEnum.NewFrame:
							this.LastFrameUpdate=DateTime.Now;
							// A NewFrame packet without a bitmap still refreshes LastFrameUpdate,
							// but it raises no event.
							if(NewFrameEvent!=null&&packet.Frame!=null) {
								NewFrameEvent(packet.Frame,packet.MotionDetectionLevels,packet.MotionDetected,packet.MotionTriggerLevel);
							}
							break;
					}
					// The bitmap is disposed as soon as the handlers return, so a handler that
					// wants to keep the frame must copy it first.
					if(packet.Frame!=null) {
						packet.Frame.Dispose();
					}
					this.LastStatusUpdate=DateTime.Now;
				}
				// Truncating to int counts 5.9 seconds as 5, so the status check trips only after
				// six full seconds of silence.
				int secondsSinceStatus=(int)DateTime.Now.Subtract(this.LastStatusUpdate).TotalSeconds;
				int secondsSinceFrame=(int)DateTime.Now.Subtract(this.LastFrameUpdate).TotalSeconds;
				if(secondsSinceStatus>5) {
					// Anticipate the connection died.
					this.DeadConnection=true;
					// Both timestamps are reset after the flag is set. The next call a moment
					// later therefore finds less than five seconds elapsed and sets DeadConnection
					// back to false, so the flag is visible only until that call.
					this.LastStatusUpdate=DateTime.Now;
					this.LastFrameUpdate=DateTime.Now;
					LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"No update from client received for 5 seconds, assuming connection is dead.");
				} else {
					this.DeadConnection=false;
				}

				// The 30-second frame check applies only while video capture is on. Otherwise
				// LastFrameUpdate is kept current, so idle time is not counted if capture is
				// turned on later.
				if(CameraSettings.CaptureVideo) {
					if(secondsSinceFrame>30) {
						// Anticipate the connection died.
						this.DeadConnection=true;
						this.LastFrameUpdate=DateTime.Now;
						LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"No frames received for 30 seconds, assuming connection is dead.");
					}
				} else {
					this.LastFrameUpdate=DateTime.Now;
				}

			} catch(Exception ex) {
				LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Error in Processing incoming packets",ex);
				// Any exception in this block marks the connection dead, including one thrown by
				// an event handler.
				this.DeadConnection=true;
			}
		}
	}
}
