/*
 * Accepts HTTP requests on a background thread and turns WebSocket requests into tracked client
 * connections, each with a unique session number built from the local clock. Start creates the
 * listener and the loop thread. Each request then runs ProcessRequest on its own thread, and Stop
 * ends the loop. The client list and the last session number are changed only under
 * WebSocketClientsLock.
 */
using LPRCommon.Security;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
	public class WebSocketServerClass
	{

		protected HttpListener Listener;
		protected TrackedThread MainThread;
		protected string ListenAddress;
		protected int ListenPort;
		protected CentralDatabaseServerClass VaultServer;
		protected Database.ObjectDatabaseBaseClass Database;
		protected object PendingResultsLock;
		protected SortedList<string, WSVehicleSearchResult> PendingResults;
		protected  List<WebSocketClientClass> WebSocketClients;
		protected object WebSocketClientsLock;
		/// <summary>
		/// Last session number issued; each new one is larger, so numbers never repeat within this
		/// instance.
		/// </summary>
		protected long LastSessionID = 0;

		public WebSocketServerClass(CentralDatabaseServerClass vaultserver, string address = "*", int port = 7200)
		{
			VaultServer = vaultserver;
			ListenAddress = address;
			ListenPort = port;
			this.Database = VaultServer.Database;
			PendingResults = new SortedList<string, WSVehicleSearchResult>();
			PendingResultsLock = new object();
			WebSocketClients = new List<WebSocketClientClass>();
			WebSocketClientsLock = new object();
		}

		public void Start()
		{

			Listener = new HttpListener();
			try
			{
				Listener.Start();
				// The secure endpoint uses the given port and the plain one the next port, so the
				// default 7200 also takes 7201.
				Listener.Prefixes.Add("https://" + ListenAddress + ":" + ListenPort.ToString() + "/");
				Listener.Prefixes.Add("http://" + ListenAddress + ":" + (ListenPort + 1).ToString() + "/");
				
				MainThread = new TrackedThread(() =>
				{ ConnectionListener(); });
				MainThread.Name = "REST Server Thread";
				MainThread.Start();
				GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Wsocket Server Started listening on port " + ListenPort.ToString());
			}
			catch (Exception ex)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to start Wsocket Server for accepting connections.", ex);
			}

		}

		public void Stop()
		{
			// Stopping the listener makes the blocked GetContext throw and IsListening turn false,
			// which ends the loop; if the thread has not finished after three seconds it is
			// aborted.
			Listener.Stop();
			if (MainThread != null)
				if (!MainThread.Join(3000))
				{//there is soething wrong , kill thread
					MainThread.Abort();
				}
		}

		protected void ConnectionListener()
		{
			while (Listener.IsListening)
			{
				try
				{
					// Each request gets its own thread, so a slow WebSocket handshake does not
					// delay accepting the next one.
					HttpListenerContext context = Listener.GetContext();
					//start a new thread to process that call
					var thread = new TrackedThread(() =>
					{
						ProcessRequest(context)
						;
					});
					thread.Name = "Client listener: " + context.Request.LocalEndPoint.Address.ToString();
					thread.Start();
				}
				catch (HttpListenerException ex)
				{
					// Code 995 is not logged; other failures are, and the loop continues while the
					// listener is still listening.
					if (ex.ErrorCode != 995) GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ConnectionListener:" + ex.Message, ex);
				}
				catch (Exception ex)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ConnectionListener:" + ex.Message, ex);
				}
			}
		}

		protected void ProcessRequest(HttpListenerContext context)
		{
			try
			{
				if (context.Request.IsWebSocketRequest || MonoWebSocketAccept.IsUpgradeRequest(context))
				{
					// Waits on this request thread for the handshake; a failed handshake goes to
					// the catch below and no client is added.
					System.Net.WebSockets.WebSocketContext webSocketContext = MonoWebSocketAccept.IsNeeded ? MonoWebSocketAccept.Accept(context) : context.AcceptWebSocketAsync(subProtocol: null).Result;
					lock (WebSocketClientsLock)
					{
						// Local time formatted yyMMddHHmmss with two trailing zeros gives a
						// 14-digit number. If two clients arrive in the same second, the second
						// value, ending 00, is not above the last one, so it becomes that value
						// plus 1, ending 01.
						long createTime = Int64.Parse(DateTime.Now.ToString("yyMMddHHmmss00"));
						if (createTime <= LastSessionID) createTime = LastSessionID + 1;
						LastSessionID = createTime;
						var connection = new WebSocketClientClass(VaultServer, context);
						connection.Accept(webSocketContext, createTime);
						WebSocketClients.Add(connection);
					}
				}
				else
				{
					context.Response.StatusCode = 200;
					context.Response.SendChunked = true;
					using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
					{
						tw.WriteLine("<html><body><h1>The WebSocket server is running.</h1>");
						tw.WriteLine("</body></html>");
					}
					context.Response.Close();
					return;
				}
			}
			catch(Exception ex)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ProcessRequest:" + ex.Message, ex);
			}
		}

		protected void NotImplemented(HttpListenerContext context)
		{
			context.Response.StatusCode = 501; //not implemented
			context.Response.SendChunked = true;
			using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
			{
				tw.WriteLine("<html><body><h1>The REST server is running.</h1>");
				tw.WriteLine("Functionality not implemented yet.");
				tw.WriteLine("</body></html>");
			}
			context.Response.Close();
		}
		/// <summary>
		/// Looks up the session named by the SessionGUID header, and any lookup exception counts as
		/// no session. When none is found it writes a 400 reply and closes the response, so a
		/// caller getting null must not write to it again.
		/// </summary>
		protected WebSocketClientClass GetWebSessionConnection(HttpListenerContext context)
		{
			string SessionGUID = context.Request.Headers.Get("SessionGUID");
			WebSocketClientClass connection = null;
			try
			{
				connection = VaultServer.ActiveUsersManager.GetWebConnection(SessionGUID);
			}
			catch (Exception)
			{ }

			if (connection is null)
			{
				context.Response.StatusCode = 400; //session error, please authenticate
				context.Response.SendChunked = true;
				string errorMessage = "No session was found for the GUID provided.";
				using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
				{
					tw.Write(errorMessage);
				}
				context.Response.Close();
				return null;
			}

			return connection;
		}

		public bool IsOwner(LPRCommon.CentralDatabase.Database.PermissionsObject obj, WebSessionConnection conn)
		{

			// Only the record owner or the super administrator account counts as owner.
			if (conn.CurrentSession.UserID == obj.OwnerID) return true;
			if (conn.CurrentSession.UserID == VaultServer.SuperAdminID) return true;
			return false;
		}

	}
}
