/*
 * Keeps a TCP connection to a data server on a background thread and reads binary-serialized
 * NetworkClientNotification objects from it. Every received object counts as a keep-alive, and
 * every non-ping one is logged and passed to NewNotification. A silent link is reported as Unknown
 * after 15 seconds and rebuilt after 25. Reconnects are throttled to one every 10 seconds, and
 * each new socket first sends a NetworkClientConfiguration with the configured credentials.
 * Connect must run first because it sets Config, which both the socket loop and the HTTP
 * verification path in VerifyVehicle read. Both callbacks run on the background threads, not on
 * the caller's thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Alerts
{
	public class PopupNotificationClient
	{
		public enum ConnectionStatusEnum { Unknown, Connected, Disconnected, Connecting };
		public delegate void ConnectionStatusCallback(PopupNotificationClient client, ConnectionStatusEnum status);
		public delegate void NewNotificationCallback(PopupNotificationClient client, NetworkClientNotification notification);

		/// <summary>
		/// Invoked on every ConnectionStatusUpdate call, including repeats of the same status, from
		/// the data thread.
		/// </summary>
		public PopupNotificationClient.ConnectionStatusCallback ConnectionStatusChange;
		public PopupNotificationClient.NewNotificationCallback NewNotification;

		private Config.DataServerConnectionConfig Config;
		protected TrackedThread DataThread;

		protected Socket ClientConnection;

		protected DateTime LastPingTime;
		protected ConnectionStatusEnum CurrentConnectionStatus;
		private DateTime LastReconnectAttemptTime;

		/// <summary>
		/// Volatile because RequestStop and Disconnect can set it from other threads while
		/// ProcessData polls it.
		/// </summary>
		volatile bool _shouldStop;

		public ConnectionStatusEnum ConnectionStatus { get { return CurrentConnectionStatus;} }
        public string Name { get { return this.Config.ProfileName; } }

        public PopupNotificationClient()
		{
			CurrentConnectionStatus = ConnectionStatusEnum.Unknown;
			// Backdated by five minutes so the 10-second reconnect throttle lets the first attempt
			// through at once.
			LastReconnectAttemptTime = DateTime.Now.AddMinutes(-5);
		}

		public void RequestStop()
		{
			// Closing the socket ends a pending read or connect on the data thread with an
			// exception, which the loop catches before it checks the stop flag.
			if (ClientConnection != null)
			{
				ClientConnection.Close();
			}
			_shouldStop = true;
		}

		/// <summary>
		/// Returns true as soon as the thread starts; the real connection is made later by
		/// ProcessData. A null ClientConnection sends the loop's first pass straight into a connect
		/// attempt.
		/// </summary>
		public bool Connect(Config.DataServerConnectionConfig config)
		{
			Config = config;
			ClientConnection = null;
			DataThread = new TrackedThread(new ThreadStart(ProcessData));
			DataThread.Name = "PopupNotification Data thread";
			DataThread.Start();
			return true;
		}

		public void ProcessData()
		{
			
				// One-byte buffer used only to peek and tell whether the peer has closed.
				byte[] checkByteArray = new byte[1];
				// Once true, each pass skips reading and goes to the throttled reconnect block
				// until a handshake succeeds.
				bool failedConnection = false;
				while (_shouldStop == false)
				{
					try
					{
						if (ClientConnection != null && failedConnection == false)
						{
							if (ClientConnection.Connected == true)
							{
								// Bytes are waiting, so one whole notification is deserialized
								// from the stream. The binder decides which types the formatter
								// resolves.
								if (ClientConnection.Available > 0)
								{
									BinaryFormatter formatter = new BinaryFormatter();
									formatter.Binder = new LPRCommon.Networking.NetworkTypeBinder();

									NetworkStream networkStream = new NetworkStream(ClientConnection);
									// A partially sent object times out after 15 seconds instead
									// of blocking the loop. The resulting exception is caught
									// below and leads to a reconnect.
									networkStream.ReadTimeout = 15000;

									NetworkClientNotification notification = (NetworkClientNotification)formatter.Deserialize(networkStream);

                                    // Pings also refresh the keep-alive timer, even though they
                                    // are not forwarded.
                                    this.LastPingTime = DateTime.Now;
									if (notification.NotificationStatus.ToLower() != NetworkClientNotification.PING)
									{
										ProcessNewNotification(notification);
									}
									ConnectionStatusUpdate(ConnectionStatusEnum.Connected);
								}
								else
								{
									// With nothing available, a readable poll means the peer
									// closed or reset. A zero-byte peek confirms the close, and a
									// peek that throws is also treated as a dead link.
									if (ClientConnection.Poll(0, SelectMode.SelectRead))
									{
                                        if (this.ClientConnection.Connected == false)
                                        {
                                            failedConnection = true;
                                        }
                                        else
                                        {
                                            try
                                            {
                                                if (this.ClientConnection.Receive(checkByteArray, SocketFlags.Peek) == 0)
                                                {
                                                    failedConnection = true;
                                                }
                                            }
                                            catch
                                            {
                                                failedConnection = true;
                                            }
                                        }
                                    }

									// Example: last message at 10:00:00 and now 10:00:20 gives 20,
									// which reports Unknown. At 10:00:26 the value is 26, which
									// forces a reconnect.
									int timeSincePing = (int)DateTime.Now.Subtract(LastPingTime).TotalSeconds;
									
									if (failedConnection == false)
									{
										if (timeSincePing > 25)
										{
											failedConnection = true;
											GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Have not receive keep alive message from the server for more than s5 seconds, reconnecting.");
										}
										else if (timeSincePing > 15)
										{
											ConnectionStatusUpdate(ConnectionStatusEnum.Unknown);
											GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Have not receive keep alive message from the server for more than 15 seconds.");
										}
									}
									// Short sleep so an idle connection does not spin the CPU.
									Thread.Sleep(10);
								}
							}
							else
							{
								failedConnection = true;
							}
						}
						else
						{
							failedConnection = true;
						}

						if (failedConnection == true)
						{
							// At most one attempt per 10 seconds. Between attempts the loop sleeps
							// 100 ms and reports Disconnected on each pass.
							if ((int)DateTime.Now.Subtract(LastReconnectAttemptTime).TotalSeconds > 10)
							{
								ConnectionStatusUpdate(ConnectionStatusEnum.Connecting);
								
								ClientConnection = null;
								// Each attempt uses a fresh socket, because the previous one may
								// be closed or half-open.
								ClientConnection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
								LastReconnectAttemptTime = DateTime.Now;
								
								try
								{
									// This blocks until the connection succeeds or fails. A
									// SocketException is only logged, and the Connected check
									// below decides the outcome.
									ClientConnection.Connect(Config.Server, Config.NotificationPort);
								}
								catch (System.Net.Sockets.SocketException ex)
								{
									GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to '" + Config.ProfileName + "' Data Server:" + ex.Message);
								}

								// The server expects the credentials object first; ClientName is
								// filled with the username.
								if (ClientConnection.Connected == true)
								{
									
									NetworkStream networkStream = new NetworkStream(ClientConnection);

									NetworkClientConfiguration config = new NetworkClientConfiguration();
									config.ClientName = Config.Username;
									config.Username = Config.Username;
									config.Password = Config.Password;

									MemoryStream ms = new MemoryStream();
									BinaryFormatter formatter = new BinaryFormatter();
									formatter.Serialize(ms, config);

									// If nothing was serialized or the stream cannot be written,
									// failedConnection stays true and the next attempt waits for
									// the throttle.
									if (ms.Length > 0 && networkStream.CanWrite)
									{
										// GetBuffer can be longer than the data, so only ms.Length
										// bytes are sent. The write is abandoned if it does not
										// finish within 5 seconds.
										if (networkStream.BeginWrite(ms.GetBuffer(), 0, (int)ms.Length, null, null).AsyncWaitHandle.WaitOne(5000))
										{
											networkStream.Flush();
											failedConnection = false;

											ConnectionStatusUpdate(ConnectionStatusEnum.Connected);
                                            // Restarting the timer gives the new link a full 25
                                            // seconds before the keep-alive check can drop it.
                                            this.LastPingTime = DateTime.Now;
                                        }
										else
										{
											networkStream.Close();
											GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Time out writing data to socket.");
											failedConnection = true;
											ConnectionStatusUpdate(ConnectionStatusEnum.Disconnected);
										}
									}
								}
								else
								{
									LastReconnectAttemptTime = DateTime.Now;
									ConnectionStatusUpdate(ConnectionStatusEnum.Disconnected);
								}
							}
							else
							{
								Thread.Sleep(100);
							}
						}
					}
					catch (Exception ex)
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
						failedConnection = true;
					}

					if (failedConnection == true)
					{
						// This runs on each failing pass, so subscribers can receive Disconnected
						// many times in a row.
						ConnectionStatusUpdate(ConnectionStatusEnum.Disconnected);
						
					}
				}
				// Reached only after the stop flag is set; it reports Disconnected and closes the
				// current socket.
				Disconnect();
		}

		public void Disconnect()
		{
			ConnectionStatusUpdate(ConnectionStatusEnum.Disconnected);
			_shouldStop = true;

			if (ClientConnection != null)
			{
				ClientConnection.Close();
			}
		}

		/// <summary>
		/// Logs by status and then forwards every notification passed in. A NEW status with a null
		/// Detection, or a VERIFYUPDATE with a null VVD, throws here, and ProcessData treats that
		/// as a failed connection.
		/// </summary>
		protected void ProcessNewNotification(NetworkClientNotification notification)
		{
			if (notification.NotificationStatus == NetworkClientNotification.NEW)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "New notification received: " + notification.Detection.NumberPlate);
			}
			else if (notification.NotificationStatus == NetworkClientNotification.VERIFYUPDATE)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "New vehicle verification notification received: " + notification.VVD.VerificationStatus.ToString() + " - Detection ID: " + notification.VVD.DetectionID.ToString());
			}
			else if (notification.NotificationStatus == NetworkClientNotification.CHECKPLATE)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Check Plate Read: " + notification.NumberPlate + ".");
			}
			else if (notification.NotificationStatus == NetworkClientNotification.CHECKPLATE_REMOVE)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Plate read has been checked and needs to be removed.");
			}
			else if (notification.NotificationStatus == NetworkClientNotification.CONNECTION_INIT)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Connection initialisation information received.");
			}
			else if (notification.NotificationStatus == NetworkClientNotification.EXTEND_VERIFICATION_TIME)
			{
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Request that the verifcation time be extended");
            }
            else if (notification.NotificationStatus == NetworkClientNotification.VERIFICATION_TIME_CHANGED)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Time for verify plate has been extended.");
            }
            else
            {
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Other notification received: " + notification.NotificationStatus.ToString());
			}

			if (NewNotification != null)
			{
				NewNotification(this, notification);
			}
		}

		protected void ConnectionStatusUpdate(ConnectionStatusEnum status)
		{
			// Only a real change is logged, but the callback fires on every call.
			if (CurrentConnectionStatus != status)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Connection status change:" + status.ToString());
			}
			CurrentConnectionStatus = status;
			if (ConnectionStatusChange != null)
			{
				ConnectionStatusChange(this, status);
			}
		}

		public void VerifyVehicle(NetworkClientNotification notification, bool accept)
		{
            // Returns at once; the HTTP post runs on its own thread, so the caller is never
            // blocked by the server.
            TrackedThread thread = new TrackedThread(() => {
                ThreadedVerifyVehicle(notification, accept);
                }
            );
            thread.Name = "Verify vehicle";
            thread.Start();
		}

		protected void ThreadedVerifyVehicle(NetworkClientNotification notification, bool accept)
		{
			MultipartFormDataContent content = new MultipartFormDataContent();
			content.Add(new StringContent(Config.Username), "Username");
			content.Add(new StringContent(Config.Password), "Password");
			// The ID comes from Detection.VerificationID, so Detection must be set on the
			// notification.
			content.Add(new StringContent(notification.Detection.VerificationID.ToString()), "VerificationID");
			content.Add(new StringContent(notification.VerificationNotification), "VerificationNotification");
			if (accept == true)
			{
				content.Add(new StringContent("accept"), "VerificationStatus");
			}
			else
			{
				content.Add(new StringContent("reject"), "VerificationStatus");
			}
			
			string address = "http://" + Config.Server;
			if (Config.Port != 80 && Config.Port != 0)
			{
				address = address + ":" + Config.Port.ToString();
			}
			address = address + "/client/verifyvehicle";

			HttpClientHandler handler = new HttpClientHandler();
			HttpClient httpClient = new HttpClient(handler);
			try
			{
				HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, address);
				message.Headers.ExpectContinue = false;
				message.Content = content;

				var task = httpClient.SendAsync(message);

				// Blocks only this worker thread. Failures are logged and the post is not retried.
				task.Wait();
				HttpResponseMessage response = task.Result;
				if (response.StatusCode != HttpStatusCode.OK)
				{
					// NotModified is logged as an already-verified vehicle; any other non-OK code
					// gets a generic error.
					if (response.StatusCode == HttpStatusCode.NotModified)
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The vehicle has already been verified.");
					}
					else
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error recording the verification.");
					}
				}
			}
			catch (Exception ex)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to verify vehicle: " + ex.Message, ex);
			}
		}


        public void RequestVerificationTimeToBeExtended(long seconds)
        { 

        }
	}
}
