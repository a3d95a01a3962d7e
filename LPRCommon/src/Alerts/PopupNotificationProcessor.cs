/*
 * Holds the server-side types for popup clients. NetworkClientConfiguration is the first object a
 * client serializes after connecting. ServerClientInformation holds one client's socket and sends
 * each notification on its own thread, and a per-client lock keeps two serialized objects from
 * interleaving on the socket. A send that throws, or that cannot get the lock within 60 seconds,
 * closes the socket.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Database;

using System.Net.Http;

namespace LPRCommon.Alerts
{
    [Serializable]
	public class NetworkClientConfiguration
	{
		public string ClientName;
		public string SoftwareVersion;
		/// <summary>
		/// OptionalField lets a stream written without the credential fields still deserialize,
		/// leaving them at the empty-string defaults.
		/// </summary>
		[OptionalField]
		public string Username = "";
		[OptionalField]
		public string Password = "";
	}

	public class ServerClientInformation
	{
		public string ClientName;
		public Socket ClientSocket;
		public List<NetworkClientNotification> Notifications;

		protected object NetworkSendLock;

		public LPRCommon.Database.UserDetails User;

		public ServerClientInformation()
		{
			ClientName = "<unknown client>";
			Notifications = new List<NetworkClientNotification>();
			NetworkSendLock = new object();
			User = null;
		}

		public void AddNewNotifications(NetworkClientNotification notification)
		{
			// Fire and forget. Threads compete for the send lock, so notifications queued close
			// together may go out in any order.
			TrackedThread thread = new TrackedThread(() => {
				SendNotification(notification);
				}
			);
			thread.Name = "PopupNotification::New notificaiton thread";
			thread.Start();
		}

		// obj should be a new NetworkClientNotification
		private void SendNotification(object obj)
		{
			// Waits up to 60 seconds for an earlier send to this client to finish.
			if (Monitor.TryEnter(this.NetworkSendLock, 60000))
			{
				try
				{
					// On a disconnected socket nothing is sent and nothing is logged.
					if (this.ClientSocket.Connected)
					{
						NetworkClientNotification notification = (NetworkClientNotification)obj;
						if (notification.NotificationStatus != NetworkClientNotification.PING)
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Started sending notification to " + ClientName + ": Status - " + notification.NotificationStatus);
						}

						if (notification.Detection != null)
						{
							notification.Detection.SetJPGQuality(75, 50);
						}

						NetworkStream networkStream = new NetworkStream(ClientSocket);

						BinaryFormatter formatter = new BinaryFormatter();
						formatter.Serialize(networkStream, notification);
						networkStream.Flush();
						// Closing this stream does not close the socket, because the stream was
						// created without taking ownership of it.
						networkStream.Close();

						if (notification.NotificationStatus != NetworkClientNotification.PING)
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Completed sending notification to " + ClientName + ": Status - " + notification.NotificationStatus);
						}

					}
				}
				catch (Exception ex)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send notification to " + ClientName, ex);
					// Closing the socket makes the client detect the loss and reconnect.
					this.ClientSocket.Close();
				}

				Monitor.Exit(this.NetworkSendLock);
				return;
			}

			// Reached only when the lock wait timed out; the socket is closed so the client
			// reconnects rather than waiting on a stalled send.
			GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Failed Mutex lock, unable to send notification to " + ClientName);
			this.ClientSocket.Close();
		}
	}
}
