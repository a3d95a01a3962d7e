/*
 * Serves one connected remote client of the data server over a TCP connection. A dedicated thread
 * empties an outgoing notification queue and reads control messages from the socket. Each incoming
 * command is sent by its Command value to a handler that checks the user's permissions, unpacks
 * the JSON payload after matching JsonType against the expected type name, and usually answers by
 * queuing a response through AddNewNotification. Other server code pushes live detections through
 * NewDetection and alerts through AddNewNotification, which filters them by flags the client
 * switches on and off. Report requests are built on their own thread, so the queue is shared
 * between threads and guarded by a Monitor lock on the list. The loop queues pings and closes the
 * connection when no ping reply has arrived for about a minute.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LPRCommon.Alerts;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.LPR.CameraLPR;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace LPRCommon.DataServer.RemoteCommunication
{
	/// <summary>
	/// Holds per-connection state: the user, the socket, the outgoing queue, ping timestamps and
	/// the client's realtime image settings. The constructor starts the processing thread at once,
	/// so an instance is live as soon as it is built, and Shutdown stops it.
	/// </summary>
	public class RemoteControlClientConnectionClass : DataServerCommunicationBaseClass
	{
		/// <summary>
		/// User whose permissions gate most commands. Its username and password are also copied
		/// onto detections this client submits.
		/// </summary>
		protected UserDetails User;

		/// <summary>
		/// Socket that ProcessData reads from and writes to. It is closed on timeout, on any send
		/// or receive error, and by Shutdown.
		/// </summary>
		protected TcpClient ClientTcpConnection;

		/// <summary>
		/// Used in the processing thread's name and in log messages.
		/// </summary>
		public string ClientName { get; protected set; }

		/// <summary>
		/// FIFO of messages waiting to go to the client. Writers append under a Monitor lock on the
		/// list itself. Only the processing thread reads index 0, and it removes that entry after
		/// the send returns.
		/// </summary>
		protected List<DataServerResponseMessage> Notifications;

		protected object NetworkSendLock;

		/// <summary>
		/// When a ping was last queued. It starts at DateTime.MinValue so the first loop pass
		/// queues one immediately.
		/// </summary>
		protected DateTime LastPingTime;

		/// <summary>
		/// When the client last sent a ping command. It starts at construction time, so the client
		/// gets the full timeout before its first reply.
		/// </summary>
		protected DateTime LastPingResponseTime;

		/// <summary>
		/// Runs ProcessData; IsActive and Shutdown both work through it.
		/// </summary>
		protected TrackedThread ProcessingThread;

		/// <summary>
		/// Stop flag polled at the top of each loop pass. Shutdown sets it, and so does the loop
		/// itself on errors or timeout.
		/// </summary>
		protected bool EndThread;

		/// <summary>
		/// Switched on by startrealtimemonitoring (with permission) and off by
		/// stoprealtimemonitoring. While it is off, NewDetection returns early and
		/// AddNewNotification drops ping and newdetection messages.
		/// </summary>
		protected bool SendRealtimeData;

		/// <summary>
		/// Set by startreceivingalerts and cleared by stopreceivingalerts. While it is off,
		/// vehiclealert and vehiclealertupdate messages are dropped instead of queued.
		/// </summary>
		protected bool SendAlerts;

		/// <summary>
		/// Owning server, used here for configuration, database, camera manager, alert processing,
		/// detection recording and shutdown.
		/// </summary>
		protected DataServerClass DataServer;

		protected byte[] NoImageJpg;

		/// <summary>
		/// JPEG value handed to ConvertImageToJpg for realtime frames. It defaults to 75 and is
		/// replaced by the client's ImageQualityPercentage.
		/// </summary>
		protected int NewDetectionJpegCompression;

		/// <summary>
		/// Target box for realtime frames. It is used only when both width and height are non-zero;
		/// otherwise the scaling percentage applies.
		/// </summary>
		protected int NewDetectionImageWidth;

		protected int NewDetectionImageHeight;

		/// <summary>
		/// Percentage used when no target box is set. Only values from 1 to 99 shrink the frame;
		/// any other value sends it at full size.
		/// </summary>
		protected int NewDetectionImageScalingPercentage;

		/// <summary>
		/// Stores the socket, user and server and sets the defaults: quality 75, no target box, 100
		/// percent, realtime and alerts off. The processing thread starts as the last step, so
		/// every field must be set before the Start call.
		/// </summary>
		public RemoteControlClientConnectionClass(TcpClient s, UserDetails user, DataServerClass ds, string name)
		{
			DataServer = ds;
			ClientName = name;
			Notifications = new List<DataServerResponseMessage>();
			NetworkSendLock = new object();
			LastPingTime = DateTime.MinValue;
			LastPingResponseTime = DateTime.Now;
			User = user;
			ClientTcpConnection = s;
			NewDetectionJpegCompression = 75;
			NewDetectionImageWidth = 0;
			NewDetectionImageHeight = 0;
			NewDetectionImageScalingPercentage = 100;
			SendRealtimeData = false;
			SendAlerts = false;
			// EndThread is reset inside the thread body, just before ProcessData starts its loop.
			ProcessingThread = new TrackedThread(delegate ()
			{
				EndThread = false;
				ProcessData();
			});
			ProcessingThread.Name = "Remote client: " + name;
			ProcessingThread.Start();
		}

		/// <summary>
		/// Asks the loop to stop and waits up to 5000 ms for the thread to finish its current pass.
		/// If it has not finished, it falls back to Abort, and then closes the socket.
		/// </summary>
		public void Shutdown()
		{
			EndThread = true;
			if (!ProcessingThread.Join(5000))
			{
				ProcessingThread.Abort();
			}
			ClientTcpConnection.Close();
		}

		/// <summary>
		/// Returns false once the processing loop has exited for any reason (timeout, socket error
		/// or Shutdown), so an owner can find connections that ended on their own.
		/// </summary>
		public bool IsActive()
		{
			return ProcessingThread.IsAlive;
		}

		/// <summary>
		/// Main loop of the connection thread. Each pass queues a ping if one is due and drops the
		/// connection if the client has been silent too long. It then sends at most one queued
		/// notification, reads and dispatches at most one control message, and sleeps 1 ms. An
		/// exception while sending, or one escaping a handler or the read, is logged, closes the
		/// socket and ends the loop.
		/// </summary>
		protected void ProcessData()
		{
			while (EndThread == false)
			{
				// The cast truncates the elapsed seconds, so a ping is due only once 6 whole
				// seconds have passed: after 5.9 s, (long)5.9 is 5, which is not greater than 5.
				// The ping goes through AddNewNotification and so is subject to its filters.
				if ((long)DateTime.Now.Subtract(LastPingTime).TotalSeconds > 5)
				{
					DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
					dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.ping;
					AddNewNotification(dataServerResponseMessage);
					LastPingTime = DateTime.Now;
					GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "RemoteControlClient: Ping Sent", null, null, "ProcessData", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 119);
				}
				// The same truncation applies here: with the last client ping at 0 s, the link is
				// dropped at 61 s. Only the ping command refreshes LastPingResponseTime.
				if ((long)DateTime.Now.Subtract(LastPingResponseTime).TotalSeconds > 60)
				{
					ClientTcpConnection.Close();
					EndThread = true;
					break;
				}
				// The count is read without the lock as a quick check. The head is then read under
				// the lock with a 250 ms wait; if the lock can't be had, this pass sends nothing.
				if (Notifications.Count() > 0)
				{
					DataServerResponseMessage drm = null;
					if (Monitor.TryEnter(Notifications, 250))
					{
						drm = Notifications[0];
						Monitor.Exit(Notifications);
					}
					if (drm != null)
					{
						try
						{
							// The head stays in the list until the send returns, so a message is
							// removed only after it has been written. If the second lock attempt
							// times out, the same message stays at the head and is sent again on
							// the next pass.
							SendNetworkPacket(drm, ClientTcpConnection);
							if (Monitor.TryEnter(Notifications, 250))
							{
								Notifications.RemoveAt(0);
								Monitor.Exit(Notifications);
							}
						}
						catch (Exception e)
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Failed in sending network notification to " + ClientName, e, null, "ProcessData", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 161);
							ClientTcpConnection.Close();
							EndThread = true;
							break;
						}
					}
				}
				try
				{
					// At most one control message is handled per pass, and a null result means
					// there is nothing to dispatch. Handlers run on this thread, so a slow handler
					// delays both sending and reading. ProcessReportRequest hands its database
					// work to another thread, which keeps this loop running while the report is
					// built.
					DataServerControlMessage dataServerControlMessage = GetNetworkPacket<DataServerControlMessage>(ClientTcpConnection);
					if (dataServerControlMessage != null && dataServerControlMessage != null)
					{
						// Commands with no case here are read and ignored.
						switch (dataServerControlMessage.Command)
						{
						// clientdetails is accepted and ignored.
						case DataServerControlMessage.CommandEnum.clientdetails:
							break;
						case DataServerControlMessage.CommandEnum.ping:
							// A ping from the client is the only thing that resets the 60-second
							// timeout.
							LastPingResponseTime = DateTime.Now;
							break;
						case DataServerControlMessage.CommandEnum.startrealtimemonitoring:
							ProcessStartRealtimeMonitoring(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.stoprealtimemonitoring:
							SendRealtimeData = false;
							break;
						case DataServerControlMessage.CommandEnum.getconfiguration:
							ProcessGetConfiguration(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.updateconfiguration:
							ProcessUpdateConfiguration(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.shutdown:
							ProcessShutdown(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.startreceivingalerts:
							SendAlerts = true;
							break;
						case DataServerControlMessage.CommandEnum.stopreceivingalerts:
							SendAlerts = false;
							break;
						case DataServerControlMessage.CommandEnum.vehiclealertverification:
							ProcessVehicleAlertVerification(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.reportrequest:
							ProcessReportRequest(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.getclientinformation:
							ProcessGetClientInformation(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.newdetection:
							ProcessNewDetectionReceived(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.cameraconfiguration:
							ProcessCameraConfiguration(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.cameralist:
							ProcessCameraList(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.ignorevehiclelistrequest:
							ProcessIgnoreVehicleList(dataServerControlMessage);
							break;
						case DataServerControlMessage.CommandEnum.updateignorevehicle:
							ProcessUpdateIgnoreVehicle(dataServerControlMessage);
							break;
						}
					}
				}
				catch (Exception e2)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Failed in get packet from client " + ClientName, e2, null, "ProcessData", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 235);
					ClientTcpConnection.Close();
					EndThread = true;
					break;
				}
				Thread.Sleep(1);
			}
		}

		/// <summary>
		/// Public entry point for queuing any outgoing message, called from this thread, from
		/// report threads and from other server code. ping and newdetection are dropped unless
		/// realtime monitoring is on, and vehiclealert and vehiclealertupdate are dropped unless
		/// alerts are on. Every other command, such as permissiondenied or reportdata, is queued
		/// regardless of either flag.
		/// </summary>
		public void AddNewNotification(DataServerResponseMessage notification)
		{
			if ((notification.Command == DataServerResponseMessage.CommandEnum.ping || notification.Command == DataServerResponseMessage.CommandEnum.newdetection) && !SendRealtimeData)
			{
				return;
			}
			if ((notification.Command == DataServerResponseMessage.CommandEnum.vehiclealert || notification.Command == DataServerResponseMessage.CommandEnum.vehiclealertupdate) && !SendAlerts)
			{
				return;
			}
			// Waits up to 250 ms for the list lock. If the lock isn't obtained, the notification
			// is discarded with no error or log.
			if (Monitor.TryEnter(Notifications, 250))
			{
				Notifications.Add(notification);
				Monitor.Exit(Notifications);
			}
		}

		/// <summary>
		/// Needs the DataServerConfigure permission; without it the request is ignored and the
		/// client gets no reply. With it, a shutdown of the whole data server is started, not just
		/// of this connection.
		/// </summary>
		protected void ProcessShutdown(DataServerControlMessage msg)
		{
			if (User.GetPermission(DetectionDatabase.PermissionEnum.DataServerConfigure))
			{
				DataServer.InitiateShutdown();
			}
		}

		/// <summary>
		/// Realtime is switched on before the parameters are read. A missing, mismatched or
		/// unparseable payload therefore still starts monitoring with the previous or default image
		/// settings, and parse errors are only logged.
		/// </summary>
		protected void ProcessStartRealtimeMonitoring(DataServerControlMessage msg)
		{
			if (User.GetPermission(DetectionDatabase.PermissionEnum.DataServerMonitor))
			{
				SendRealtimeData = true;
				if (msg.JsonType == typeof(RealtimeMonitoringParameters).ToString())
				{
					try
					{
						RealtimeMonitoringParameters realtimeMonitoringParameters = null;
						realtimeMonitoringParameters = JsonConvert.DeserializeObject<RealtimeMonitoringParameters>(msg.JsonData);
						if (realtimeMonitoringParameters != null)
						{
							// Example: ImageWidth 640, ImageHeight 480 and ImageQualityPercentage
							// 50 make NewDetection fit each frame inside 640x480 and encode it at
							// 50.
							NewDetectionImageScalingPercentage = realtimeMonitoringParameters.ImageScalingPercentage;
							NewDetectionImageHeight = realtimeMonitoringParameters.ImageHeight;
							NewDetectionImageWidth = realtimeMonitoringParameters.ImageWidth;
							NewDetectionJpegCompression = realtimeMonitoringParameters.ImageQualityPercentage;
						}
					}
					catch (Exception e)
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process new detection.", e, null, "ProcessStartRealtimeMonitoring", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 314);
					}
				}
				return;
			}
			// Without DataServerMonitor the client gets a permissiondenied message carrying the
			// refused Command. That command type passes AddNewNotification's filters.
			DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
			dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.permissiondenied;
			dataServerResponseMessage.JsonType = typeof(PermissionDeniedResponseClass).ToString();
			string text = JsonConvert.SerializeObject(new PermissionDeniedResponseClass
			{
				Message = "The user does not have permission to monitor the data server.",
				Command = msg.Command
			});
			dataServerResponseMessage.JsonData = text.ToString();
			AddNewNotification(dataServerResponseMessage);
		}

		/// <summary>
		/// Turns a server detection into a newdetection message sized and encoded for this client's
		/// settings. It returns at once unless realtime monitoring is on. A null frame still sends
		/// the plate, camera and position data, but with no image or bounding box.
		/// </summary>
		public void NewDetection(DetectionResult dr)
		{
			if (!SendRealtimeData)
			{
				return;
			}
			NewDetectionClass newDetectionClass = new NewDetectionClass();
			newDetectionClass.DetectionTime = dr.DetectionTime;
			newDetectionClass.NumberPlate = dr.NumberPlate;
			Image<Bgr, byte> detectionFrame = dr.DetectionFrame;
			Image<Bgr, byte> image = null;
			if (detectionFrame != null)
			{
				// A target box takes precedence over the percentage. The smaller of the two ratios
				// is used so the whole frame fits inside the box with its aspect ratio kept.
				// Example: a 1920x1080 frame and a 640x480 box give 480/1080 = 0.444 and 640/1920
				// = 0.333; 0.333 is chosen and the result is 640x360. A box larger than the frame
				// gives a scale above 1 and enlarges it.
				if (NewDetectionImageHeight != 0 && NewDetectionImageWidth != 0)
				{
					float num = (float)NewDetectionImageHeight / (float)dr.DetectionFrame.Height;
					float num2 = (float)NewDetectionImageWidth / (float)dr.DetectionFrame.Width;
					float scale = (num < num2) ? num : num2;
					image = detectionFrame.Resize(scale, INTER.CV_INTER_LINEAR);
				}
				else if (NewDetectionImageScalingPercentage < 100 && NewDetectionImageScalingPercentage > 0)
				{
					// Example: 50 percent gives a scale of 0.5, turning 1920x1080 into 960x540.
					float scale2 = (float)NewDetectionImageScalingPercentage / 100f;
					image = detectionFrame.Resize(scale2, INTER.CV_INTER_LINEAR);
				}
				else
				{
					image = detectionFrame;
				}
			}
			if (image != null)
			{
				newDetectionClass.JPGImageData = new JpgConversion().ConvertImageToJpg(image, NewDetectionJpegCompression);
				// The bounding box is sent only with an image. It is copied from the detection
				// unchanged, even when the image was rescaled.
				newDetectionClass.NumberPlateBoundingBox = dr.NumberPlateBoundingBox;
			}
			newDetectionClass.CameraName = dr.CameraName;
			newDetectionClass.LPRServerName = dr.LPRServerName;
			newDetectionClass.Latitude = dr.Latitude;
			newDetectionClass.Longitude = dr.Longitude;
			newDetectionClass.Speed = dr.Speed;
			newDetectionClass.Heading = dr.Heading;
			newDetectionClass.Height = dr.Height;
			// AddNewNotification checks the realtime flag again, so if the flag was turned off
			// while this frame was being encoded, the message is still dropped.
			DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
			dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.newdetection;
			dataServerResponseMessage.JsonType = typeof(NewDetectionClass).ToString();
			string text = JsonConvert.SerializeObject(newDetectionClass);
			dataServerResponseMessage.JsonData = text.ToString();
			AddNewNotification(dataServerResponseMessage);
		}

		public void SendDataServerClientSetupInformation()
		{
			DataServer.Database.GetAutoCompleteSuggestions();
		}

		/// <summary>
		/// Needs DataServerConfigure. Serialises the live configuration with XmlSerializer, using
		/// its runtime type, into indented XML. That string is wrapped in
		/// DataServerConfigurationClass.XMLData and sent as JSON in a dataserverconfiguration
		/// message. Errors are logged and nothing is sent.
		/// </summary>
		public void ProcessGetConfiguration(DataServerControlMessage msg)
		{
			if (User.GetPermission(DetectionDatabase.PermissionEnum.DataServerConfigure))
			{
				try
				{
					DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
					dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.dataserverconfiguration;
					dataServerResponseMessage.JsonType = typeof(DataServerConfigurationClass).ToString();
					DataServerConfigurationClass dataServerConfigurationClass = new DataServerConfigurationClass();
					using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
					{
						using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter))
						{
							xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
							new XmlSerializer(DataServer.Configuration.GetType()).Serialize(xmlTextWriter, DataServer.Configuration);
							xmlTextWriter.Close();
						}
						dataServerConfigurationClass.XMLData = stringWriter.ToString();
					}
					string text = JsonConvert.SerializeObject(dataServerConfigurationClass);
					dataServerResponseMessage.JsonData = text.ToString();
					AddNewNotification(dataServerResponseMessage);
				}
				catch (Exception e)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting data server configuration.", e, null, "ProcessGetConfiguration", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 452);
				}
				return;
			}
			DataServerResponseMessage dataServerResponseMessage2 = new DataServerResponseMessage();
			dataServerResponseMessage2.Command = DataServerResponseMessage.CommandEnum.permissiondenied;
			dataServerResponseMessage2.JsonType = typeof(PermissionDeniedResponseClass).ToString();
			string text2 = JsonConvert.SerializeObject(new PermissionDeniedResponseClass
			{
				Message = "The user does not have permission to update the configuration.",
				Command = msg.Command
			});
			dataServerResponseMessage2.JsonData = text2.ToString();
			AddNewNotification(dataServerResponseMessage2);
		}

		/// <summary>
		/// Needs DataServerConfigure and a DataServerConfigurationClass payload. The XML inside is
		/// read back as DataServerConfig and passed to DataServer.UpdateConfig. No reply is queued
		/// on success, on a type mismatch or on failure, and errors are only logged.
		/// </summary>
		public void ProcessUpdateConfiguration(DataServerControlMessage msg)
		{
			if (User.GetPermission(DetectionDatabase.PermissionEnum.DataServerConfigure))
			{
				if (msg.JsonType == typeof(DataServerConfigurationClass).ToString())
				{
					try
					{
						DataServerConfigurationClass dataServerConfigurationClass = null;
						dataServerConfigurationClass = JsonConvert.DeserializeObject<DataServerConfigurationClass>(msg.JsonData);
						if (dataServerConfigurationClass != null)
						{
							using (System.IO.StringReader input = new System.IO.StringReader(dataServerConfigurationClass.XMLData))
							{
								// DtdProcessing.Prohibit makes the reader throw on any DTD, and a
								// null XmlResolver stops it fetching external resources. Such a
								// throw lands in the catch below before UpdateConfig runs, so the
								// configuration is left as it was.
								using (XmlReader xmlReader = new XmlTextReader(input) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
								{
									XmlSerializer xmlSerializer = new XmlSerializer(typeof(DataServerConfig));
									DataServerConfig config = (DataServerConfig)xmlSerializer.Deserialize(xmlReader);
									DataServer.UpdateConfig(config);
								}
							}
						}
					}
					catch (Exception e)
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting data server configuration.", e, null, "ProcessUpdateConfiguration", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 498);
					}
				}
				return;
			}
			DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
			dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.permissiondenied;
			dataServerResponseMessage.JsonType = typeof(PermissionDeniedResponseClass).ToString();
			string text = JsonConvert.SerializeObject(new PermissionDeniedResponseClass
			{
				Message = "The user does not have permission to update the configuration.",
				Command = msg.Command
			});
			dataServerResponseMessage.JsonData = text.ToString();
			AddNewNotification(dataServerResponseMessage);
		}

		/// <summary>
		/// Records a client's confirmation or rejection of a vehicle-of-interest alert. It acts
		/// only when JsonType matches, the payload parses and the database grants VerifyDetection
		/// to this user ID. Otherwise nothing happens and no reply is sent.
		/// </summary>
		public void ProcessVehicleAlertVerification(DataServerControlMessage msg)
		{
			if (msg.JsonType != typeof(VehicleAlertVerificationClass).ToString())
			{
				return;
			}
			try
			{
				VehicleAlertVerificationClass vehicleAlertVerificationClass = null;
				vehicleAlertVerificationClass = JsonConvert.DeserializeObject<VehicleAlertVerificationClass>(msg.JsonData);
				if (vehicleAlertVerificationClass != null && DataServer.Database.CheckPermissions(User.ID, DetectionDatabase.PermissionEnum.VerifyDetection))
				{
					long vidRowID = vehicleAlertVerificationClass.VerificationID;
					string verificationNotification = vehicleAlertVerificationClass.VerificationNotification;
					// Confirmed maps to the status text "positive"; anything else maps to
					// "negative".
					string text = vehicleAlertVerificationClass.Confirmed ? "positive" : "negative";
					// Only a noerror result goes on to load the stored verification. That
					// verification and the client's note are then passed to
					// AlertProcessor.VerificationVehicleAlert.
					if (DataServer.Database.VerifyRecordVehicleOfInterestDetection(vidRowID, User.ID, text) == DetectionDatabase.VehicleVerificationUpdateStatus.noerror)
					{
						VehicleOfInterestDetectionDetails voiddMatch;
						VehicleVerificationDetails vehicleVerification = DataServer.Database.GetVehicleVerification(vidRowID, out voiddMatch);
						DataServer.AlertProcessor.VerificationVehicleAlert(vidRowID, verificationNotification, vehicleVerification);
					}
				}
			}
			catch (Exception e)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error record vehicle verification.", e, null, "ProcessVehicleAlertVerification", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 539);
			}
		}

		/// <summary>
		/// Needs ReportRequest; a wrong JsonType is ignored without a reply. The report is built on
		/// a new TrackedThread, and its reportdata reply is queued from that thread. The reply
		/// carries the request's GUID so the client can pair it with its request. The catch here
		/// covers only parsing and starting the thread.
		/// </summary>
		public void ProcessReportRequest(DataServerControlMessage msg)
		{
			if (User.GetPermission(DetectionDatabase.PermissionEnum.ReportRequest))
			{
				if (msg.JsonType != typeof(ReportDataRequestClass).ToString())
				{
					return;
				}
				try
				{
					ReportDataRequestClass param = null;
					param = JsonConvert.DeserializeObject<ReportDataRequestClass>(msg.JsonData);
					if (param != null)
					{
						new TrackedThread(delegate ()
						{
							DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
							dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.reportdata;
							dataServerResponseMessage.JsonType = typeof(ReportDataResponseClass).ToString();
							ReportDataResponseClass reportDataResponseClass = new ReportDataResponseClass();
							reportDataResponseClass.GUID = param.GUID;
							GenerateReportData(param, reportDataResponseClass);
							string text = JsonConvert.SerializeObject(reportDataResponseClass);
							dataServerResponseMessage.JsonData = text.ToString();
							AddNewNotification(dataServerResponseMessage);
						})
						{
							Name = "Generate report"
						}.Start();
					}
				}
				catch (Exception e)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error record vehicle verification.", e, null, "ProcessReportRequest", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 598);
				}
				return;
			}
			DataServerResponseMessage dataServerResponseMessage2 = new DataServerResponseMessage();
			dataServerResponseMessage2.Command = DataServerResponseMessage.CommandEnum.permissiondenied;
			dataServerResponseMessage2.JsonType = typeof(PermissionDeniedResponseClass).ToString();
			string text2 = JsonConvert.SerializeObject(new PermissionDeniedResponseClass
			{
				Message = "The user does not have permission to request reports.",
				Command = msg.Command
			});
			dataServerResponseMessage2.JsonData = text2.ToString();
			AddNewNotification(dataServerResponseMessage2);
		}

		/// <summary>
		/// Fills ReportTypeData with the data class's type name and ReportData with its JSON. A
		/// report type with no case leaves both unset, and the reply goes out with only the GUID.
		/// </summary>
		protected void GenerateReportData(ReportDataRequestClass report_req, ReportDataResponseClass report)
		{
			ReportDataRequestClass.ReportTypeEnum reportType = report_req.ReportType;
			switch (reportType)
			{
			case ReportDataRequestClass.ReportTypeEnum.VOIDetectionReport:
			{
				VOIDetectionReport_ReportDataClass vOIDetectionReport_ReportDataClass = new VOIDetectionReport_ReportDataClass();
				vOIDetectionReport_ReportDataClass.Records = DataServer.Database.GetVOIDetections(report_req.StartTime, report_req.EndTime, report_req.Levels);
				report.ReportTypeData = vOIDetectionReport_ReportDataClass.GetType().ToString();
				report.ReportData = JsonConvert.SerializeObject(vOIDetectionReport_ReportDataClass);
				break;
			}
			case ReportDataRequestClass.ReportTypeEnum.CameraReadsReport:
			{
				CameraReadsReport_ReportDataClass cameraReadsReport_ReportDataClass = new CameraReadsReport_ReportDataClass();
				List<CameraReads> cameraReads = DataServer.Database.GetCameraReads(report_req.StartTime, report_req.EndTime);
				// A null Cameras list means every camera. Otherwise a read is kept only when its
				// CameraName exactly equals a listed name, with case counting.
				if (report_req.Cameras == null)
				{
					cameraReadsReport_ReportDataClass.Records = cameraReads;
				}
				else
				{
					cameraReadsReport_ReportDataClass.Records = new List<CameraReads>();
					foreach (CameraReads camReads in cameraReads)
					{
						if (report_req.Cameras.FindIndex(delegate(string a)
						{
							CameraReads cameraReads2 = camReads;
							return a == cameraReads2.CameraName;
						}) >= 0)
						{
							cameraReadsReport_ReportDataClass.Records.Add(camReads);
						}
					}
				}
				report.ReportTypeData = cameraReadsReport_ReportDataClass.GetType().ToString();
				report.ReportData = JsonConvert.SerializeObject(cameraReadsReport_ReportDataClass);
				break;
			}
			case ReportDataRequestClass.ReportTypeEnum.CameraStatusReport:
			{
				// Status records come from GetCameraStatusReporData. Each is then topped up with
				// live ping times, firmware and health from the camera manager; cameras the
				// manager doesn't know keep the values they already had.
				CameraStatusReport_ReportDataClass cameraStatusReporData = GetCameraStatusReporData(report_req);
				{
					foreach (CameraStatusClass record in cameraStatusReporData.Records)
					{
						LPRCameraClass camera = DataServer.LPRCameraManager.GetCamera(record.CameraName);
						if (camera != null)
						{
							record.AveragePingTime = camera.AveragePingTime;
							record.LatestPingTime = camera.LatestPingTime;
							record.FirmwareVersion = camera.FirmwareVersion;
							record.HealthStatus = camera.HealthStatus.ToString();
						}
					}
					report.ReportTypeData = cameraStatusReporData.GetType().ToString();
					report.ReportData = JsonConvert.SerializeObject(cameraStatusReporData);
					break;
				}
			}
			case ReportDataRequestClass.ReportTypeEnum.CameraVOIDetectionReport:
			{
				CameraVOIDetections_ReportDataClass cameraVOIDetectionReporData = GetCameraVOIDetectionReporData(report_req);
				report.ReportTypeData = cameraVOIDetectionReporData.GetType().ToString();
				report.ReportData = JsonConvert.SerializeObject(cameraVOIDetectionReporData);
				break;
			}
			}
		}

		/// <summary>
		/// Collects records from DataServer.GetCameraStatuses(true). It keeps all of them when
		/// Cameras is null and otherwise only exact, case-sensitive name matches.
		/// </summary>
		protected CameraStatusReport_ReportDataClass GetCameraStatusReporData(ReportDataRequestClass report_req)
		{
			CameraStatusReport_ReportDataClass cameraStatusReport_ReportDataClass = new CameraStatusReport_ReportDataClass();
			foreach (CameraStatusClass cameraStatus in DataServer.GetCameraStatuses(true))
			{
				if (report_req.Cameras == null)
				{
					cameraStatusReport_ReportDataClass.Records.Add(cameraStatus);
				}
				else if (report_req.Cameras.FindIndex((string a) => a == cameraStatus.CameraName) >= 0)
				{
					cameraStatusReport_ReportDataClass.Records.Add(cameraStatus);
				}
			}
			return cameraStatusReport_ReportDataClass;
		}

		/// <summary>
		/// Builds per-camera, per-day totals in two passes. The first pass groups camera reads by
		/// camera name, ignoring case, and by calendar day, summing TotalReads. The second pass
		/// attaches each vehicle-of-interest detection to its camera's day. Example: reads of 10
		/// and 5 for "Cam1" and 7 for "cam1" on one day end as one record named "Cam1" (the first
		/// spelling seen) with 22 plate reads.
		/// </summary>
		protected CameraVOIDetections_ReportDataClass GetCameraVOIDetectionReporData(ReportDataRequestClass report_req)
		{
			CameraVOIDetections_ReportDataClass cameraVOIDetections_ReportDataClass = new CameraVOIDetections_ReportDataClass();
			foreach (CameraReads cameraRead in DataServer.Database.GetCameraReads(report_req.StartTime, report_req.EndTime))
			{
				CameraReads cam = cameraRead;
				// The time of day is dropped, so reads at different times on one day share a
				// record.
				DateTime DayDate = new DateTime(cam.Date.Year, cam.Date.Month, cam.Date.Day);
				// This camera filter ignores case, unlike the CameraReadsReport filter.
				if (report_req.Cameras != null)
				{
					if (report_req.Cameras.FindIndex((string a) => a.ToLower() == cam.CameraName.ToLower()) == -1)
					{
						continue;
					}
				}
				int num = cameraVOIDetections_ReportDataClass.Records.FindIndex((CameraVOIDetections_ReportDataClass.CameraRecord a) => a.CameraName.ToLower() == cam.CameraName.ToLower());
				CameraVOIDetections_ReportDataClass.CameraRecord cameraRecord;
				if (num == -1)
				{
					cameraRecord = new CameraVOIDetections_ReportDataClass.CameraRecord();
					cameraRecord.CameraName = cam.CameraName;
					CameraVOIDetections_ReportDataClass.DailyCameraRecord dailyCameraRecord = new CameraVOIDetections_ReportDataClass.DailyCameraRecord();
					dailyCameraRecord.Date = DayDate;
					dailyCameraRecord.PlateReads = cam.TotalReads;
					cameraRecord.DailyRecords.Add(dailyCameraRecord);
					cameraVOIDetections_ReportDataClass.Records.Add(cameraRecord);
					continue;
				}
				cameraRecord = cameraVOIDetections_ReportDataClass.Records[num];
				CameraVOIDetections_ReportDataClass.DailyCameraRecord item = new CameraVOIDetections_ReportDataClass.DailyCameraRecord();
				int num2 = cameraRecord.DailyRecords.FindIndex((CameraVOIDetections_ReportDataClass.DailyCameraRecord a) => a.Date == DayDate);
				if (num2 == -1)
				{
					item = new CameraVOIDetections_ReportDataClass.DailyCameraRecord();
					item.Date = DayDate;
					item.PlateReads = cam.TotalReads;
					cameraRecord.DailyRecords.Add(item);
				}
				else
				{
					item = cameraRecord.DailyRecords[num2];
					item.PlateReads += cam.TotalReads;
				}
			}
			// A detection whose camera has no reads in the range, or was filtered out above, finds
			// no record and is skipped. The camera filter therefore carries over to this pass.
			foreach (VOIDetection vOIDetection in DataServer.Database.GetVOIDetections(report_req.StartTime, report_req.EndTime, report_req.Levels))
			{
				VOIDetection det = vOIDetection;
				DateTime DayDate = new DateTime(det.DetectionTime.Year, det.DetectionTime.Month, det.DetectionTime.Day);
				int num3 = cameraVOIDetections_ReportDataClass.Records.FindIndex((CameraVOIDetections_ReportDataClass.CameraRecord a) => a.CameraName.ToLower() == det.CameraName.ToLower());
				if (num3 == -1)
				{
					continue;
				}
				CameraVOIDetections_ReportDataClass.CameraRecord cameraRecord2 = cameraVOIDetections_ReportDataClass.Records[num3];
				CameraVOIDetections_ReportDataClass.DailyCameraRecord dailyCameraRecord2 = null;
				int num4 = cameraRecord2.DailyRecords.FindIndex((CameraVOIDetections_ReportDataClass.DailyCameraRecord a) => a.Date == DayDate);
				if (num4 == -1)
				{
					// A day with detections but no reads gets a new day record whose PlateReads
					// keeps its default.
					dailyCameraRecord2 = new CameraVOIDetections_ReportDataClass.DailyCameraRecord();
					dailyCameraRecord2.Date = DayDate;
					cameraRecord2.DailyRecords.Add(dailyCameraRecord2);
				}
				else
				{
					dailyCameraRecord2 = cameraRecord2.DailyRecords[num4];
				}
				dailyCameraRecord2.Detections.Add(det);
			}
			return cameraVOIDetections_ReportDataClass;
		}

		protected void ProcessGetClientInformation(DataServerControlMessage msg)
		{
			// Only a ClientStartupRequestClass payload gets a reply; it holds the forums list from
			// the configuration. Other payload types are ignored.
			if (msg.JsonType == typeof(ClientStartupRequestClass).ToString())
			{
				DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
				dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.clientstartupinformation;
				dataServerResponseMessage.JsonType = typeof(ClientStartupInformationClass).ToString();
				string text = JsonConvert.SerializeObject(new ClientStartupInformationClass
				{
					Forums = DataServer.Configuration.PhpBBForums
				});
				dataServerResponseMessage.JsonData = text.ToString();
				AddNewNotification(dataServerResponseMessage);
			}
		}

		/// <summary>
		/// Records a detection sent by the client. It needs RecordDetections and a
		/// NewDetectionClass payload.
		/// </summary>
		protected void ProcessNewDetectionReceived(DataServerControlMessage msg)
		{
			if (User.GetPermission(DetectionDatabase.PermissionEnum.RecordDetections) && msg.JsonType == typeof(NewDetectionClass).ToString())
			{
				try
				{
					NewDetectionClass newDetectionClass = null;
					newDetectionClass = JsonConvert.DeserializeObject<NewDetectionClass>(msg.JsonData);
					if (newDetectionClass != null)
					{
						// A detection whose SyncDataServerGUIDs already holds this server's
						// DataServerGUID is dropped with an info log, which treats it as having
						// come from this server.
						if (newDetectionClass.SyncDataServerGUIDs.FindIndex((string a) => a == DataServer.Configuration.DataServerGUID) >= 0)
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Received a detection which originated from this server.", null, null, "ProcessNewDetectionReceived", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 866);
							return;
						}
						DetectionResult detectionResult = new DetectionResult();
						detectionResult.DetectionTime = newDetectionClass.DetectionTime;
						detectionResult.NumberPlate = newDetectionClass.NumberPlate;
						detectionResult.DataServerName = newDetectionClass.DataServerName;
						detectionResult.CameraID = newDetectionClass.CameraID;
						detectionResult.CameraName = newDetectionClass.CameraName;
						// The JPEG bytes are decoded through a Bitmap into an Emgu image. If
						// decoding fails, the error is logged and the detection is still recorded
						// without a frame or frame size.
						try
						{
							Image<Bgr, byte> image = new Image<Bgr, byte>(new Bitmap(new System.IO.MemoryStream(newDetectionClass.JPGImageData)));
							detectionResult.DetectionFrame = image;
							detectionResult.FrameHeight = image.Height;
							detectionResult.FrameWidth = image.Width;
						}
						catch (Exception e)
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error extracting image in new vehicle detection.", e, null, "ProcessNewDetectionReceived", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 887);
						}
						detectionResult.Latitude = newDetectionClass.Latitude;
						detectionResult.Longitude = newDetectionClass.Longitude;
						// The sender's DataServerName is also used as the LPR server name, and the
						// server type is fixed as "dataserver".
						detectionResult.LPRServerName = newDetectionClass.DataServerName;
						detectionResult.LPRServerType = "dataserver";
						detectionResult.NumberPlateBoundingBox = newDetectionClass.NumberPlateBoundingBox;
						// The connection user's username and password travel with the detection
						// into RecordDetection.
						detectionResult.Username = User.Username;
						detectionResult.Password = User.Password;
						DataServer.RecordDetection(detectionResult);
					}
				}
				catch (Exception e2)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error recording new vehicle detection.", e2, null, "ProcessNewDetectionReceived", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 902);
				}
			}
		}

		/// <summary>
		/// Reads a CameraUpdateRequestClass and acts only on AutofocusAllCameras, calling the
		/// camera manager's AutoFocus with null. Other update commands, wrong types and parse
		/// failures do nothing, apart from logging exceptions.
		/// </summary>
		protected void ProcessCameraConfiguration(DataServerControlMessage msg)
		{
			if (msg.JsonType != typeof(CameraUpdateRequestClass).ToString())
			{
				return;
			}
			try
			{
				CameraUpdateRequestClass cameraUpdateRequestClass = null;
				cameraUpdateRequestClass = JsonConvert.DeserializeObject<CameraUpdateRequestClass>(msg.JsonData);
				if (cameraUpdateRequestClass != null && cameraUpdateRequestClass.UpdateCommand == CameraUpdateRequestClass.CameraUpdateCommandEnum.AutofocusAllCameras)
				{
					DataServer.LPRCameraManager.AutoFocus(null);
				}
			}
			catch (Exception e)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error processing camera configuration change.", e, null, "ProcessCameraConfiguration", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 931);
			}
		}

		/// <summary>
		/// Replies with a cameralist message holding one entry per camera name from the database.
		/// Failures are logged and no reply is sent.
		/// </summary>
		protected void ProcessCameraList(DataServerControlMessage msg)
		{
			try
			{
				DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
				dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.cameralist;
				dataServerResponseMessage.JsonType = typeof(CameraListClass).ToString();
				CameraListClass cameraListClass = new CameraListClass();
				foreach (string cameraName in DataServer.Database.GetCameraNameList())
				{
					CameraListClass.Camera item = new CameraListClass.Camera
					{
						Name = cameraName
					};
					cameraListClass.Cameras.Add(item);
				}
				string text = JsonConvert.SerializeObject(cameraListClass);
				dataServerResponseMessage.JsonData = text.ToString();
				AddNewNotification(dataServerResponseMessage);
			}
			catch (Exception e)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error processing camera list request.", e, null, "ProcessCameraList", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 962);
			}
		}

		/// <summary>
		/// Replies with every ignore-list record from the database, copied field by field. There is
		/// no try block, so a database exception here reaches ProcessData's catch, which logs it
		/// and closes the connection.
		/// </summary>
		protected void ProcessIgnoreVehicleList(DataServerControlMessage msg)
		{
			DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
			dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.ignorevehiclelist;
			dataServerResponseMessage.JsonType = typeof(VehicleIgnoreListClass).ToString();
			VehicleIgnoreListClass vehicleIgnoreListClass = new VehicleIgnoreListClass();
			foreach (IgnoreVehicle ignoreVehicle in DataServer.Database.GetIgnoreVehicles())
			{
				VehicleIgnoreListClass.IgnoreVehicle item = new VehicleIgnoreListClass.IgnoreVehicle
				{
					DatabaseID = ignoreVehicle.DatabaseID,
					NumberPlate = ignoreVehicle.NumberPlate,
					OriginalSourceJSON = ignoreVehicle.OriginalSourceJSON,
					Reason = ignoreVehicle.Reason,
					UpdateTime = ignoreVehicle.UpdateTime,
					UserID = ignoreVehicle.UserID
				};
				vehicleIgnoreListClass.Vehicles.Add(item);
			}
			string text = JsonConvert.SerializeObject(vehicleIgnoreListClass);
			dataServerResponseMessage.JsonData = text.ToString();
			AddNewNotification(dataServerResponseMessage);
		}

		/// <summary>
		/// Queues exactly one updateignorevehiclestatus reply. Permission, type and parse failures
		/// carry a ReplyStatusMessageClass with Failure and a message. A successful update instead
		/// echoes the client's record, with JsonType switched to the IgnoreVehicle type.
		/// </summary>
		protected void ProcessUpdateIgnoreVehicle(DataServerControlMessage msg)
		{
			DataServerResponseMessage dataServerResponseMessage = new DataServerResponseMessage();
			dataServerResponseMessage.Command = DataServerResponseMessage.CommandEnum.updateignorevehiclestatus;
			dataServerResponseMessage.JsonType = typeof(ReplyStatusMessageClass).ToString();
			ReplyStatusMessageClass replyStatusMessageClass = new ReplyStatusMessageClass();
			if (User.GetPermission(DetectionDatabase.PermissionEnum.UpdateIgnoreList))
			{
				if (msg.JsonType == typeof(VehicleIgnoreListClass.IgnoreVehicle).ToString())
				{
					try
					{
						VehicleIgnoreListClass.IgnoreVehicle ignoreVehicle = null;
						ignoreVehicle = JsonConvert.DeserializeObject<VehicleIgnoreListClass.IgnoreVehicle>(msg.JsonData);
						if (ignoreVehicle != null)
						{
							// The client's Delete flag is passed on as DeleteRecord in the record
							// given to UpdateIgnoreVehicle.
							IgnoreVehicle iv = new IgnoreVehicle
							{
								DatabaseID = ignoreVehicle.DatabaseID,
								NumberPlate = ignoreVehicle.NumberPlate,
								OriginalSourceJSON = ignoreVehicle.OriginalSourceJSON,
								Reason = ignoreVehicle.Reason,
								UpdateTime = ignoreVehicle.UpdateTime,
								UserID = ignoreVehicle.UserID,
								DeleteRecord = ignoreVehicle.Delete
							};
							if (DataServer.UpdateIgnoreVehicle(iv))
							{
								dataServerResponseMessage.JsonType = typeof(VehicleIgnoreListClass.IgnoreVehicle).ToString();
								string text = JsonConvert.SerializeObject(ignoreVehicle);
								dataServerResponseMessage.JsonData = text.ToString();
							}
						}
						else
						{
							replyStatusMessageClass.Status = ReplyStatusMessageClass.StatusEnum.Failure;
							replyStatusMessageClass.Message = "Protocol error, unable to deserialize JSON object.";
							string text2 = JsonConvert.SerializeObject(replyStatusMessageClass);
							dataServerResponseMessage.JsonData = text2.ToString();
						}
					}
					catch (Exception e)
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error recording new vehicle detection.", e, null, "ProcessUpdateIgnoreVehicle", "D:\\Developer\\Projects\\SourceCode\\CodeCommit\\CYLAVAN\\cylavan-rentetra\\VTrackLPR\\VTrackLPRCommon\\DataServer\\RemoteCommunication\\RemoteControlClientConnectionClass.cs", 1038);
						replyStatusMessageClass.Status = ReplyStatusMessageClass.StatusEnum.Failure;
						// The exception's message text is sent back to the client inside the
						// failure reply.
						replyStatusMessageClass.Message = "Server error: " + e.Message;
						string text3 = JsonConvert.SerializeObject(replyStatusMessageClass);
						dataServerResponseMessage.JsonData = text3.ToString();
					}
				}
				else
				{
					replyStatusMessageClass.Status = ReplyStatusMessageClass.StatusEnum.Failure;
					replyStatusMessageClass.Message = "Protocol error, incorrect type received from client.";
					string text4 = JsonConvert.SerializeObject(replyStatusMessageClass);
					dataServerResponseMessage.JsonData = text4.ToString();
				}
			}
			else
			{
				replyStatusMessageClass.Status = ReplyStatusMessageClass.StatusEnum.Failure;
				replyStatusMessageClass.Message = "Permission denied";
				string text5 = JsonConvert.SerializeObject(replyStatusMessageClass);
				dataServerResponseMessage.JsonData = text5.ToString();
			}
			AddNewNotification(dataServerResponseMessage);
		}
	}
}
