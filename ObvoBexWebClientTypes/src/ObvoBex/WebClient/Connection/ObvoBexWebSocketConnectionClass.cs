/*
 * Wraps a ClientWebSocket that exchanges JSON-encoded WSPacket messages with the server; each
 * message names an action and carries string parameters and an optional JSON body. Connect starts
 * a receive thread, Mainloop, which joins frames into whole messages and hands each one to a new
 * thread running ProcessMessage. Replies that carry a SynchronisedQueryID are queued in
 * SynchronisedPackets, where blocking calls wait for them through
 * SendAndWaitForSynchronisedPacket. All other messages are routed by action name through the
 * CommandHandlers table to Process methods that decode the body and raise the matching event,
 * which is the path the fire-and-forget Request methods rely on. Connect must run before any send,
 * and the shared EndThread flag stops both the receive loop and any pending waits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net.WebSockets;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using ObvoBex.WebClient.Types;



namespace ObvoBex.WebClient.Connection
	{
	/// <summary>
	/// Manages client web socket connectivity with ObvoBex Server 
	/// </summary>
	public class ObvoBexWebSocketConnectionClass
		{
		/// <summary>
		/// ObvoBex Web Socket Connection
		/// </summary>
		protected ClientWebSocket VaultWS;

		/// <summary>
		/// Latest version of ObvoBex server
		/// </summary>
		public String ObvoBexVersion { get; set; }

		/// <summary>
		/// URL for latest ObvoBex server
		/// </summary>
		public String ObvoBexDownloadURL { get; set; }

		/// <summary>
		/// The details of the current session on this connection
		/// </summary>
		/// 
		public WSSessionDetails SessionDetails;

		/// <summary>
		/// Thread dedication to send / receive packets from server
		/// </summary>
		protected Thread MainThread;

		/// <summary>
		/// Flags whether to end the main thread
		/// </summary>
		protected bool EndThread;

		/// <summary>
		/// Cancellation token used to cancel 
		/// </summary>
		protected CancellationToken SocketCancellationToken;

		/// <summary>
		/// ObvoBex Server URL
		/// </summary>
		public String URL { get; set; }

		/// <summary>
		/// ObvoBex Username
		/// </summary>
		public String Username { get; set; }

		/// <summary>
		/// ObvoBex Password
		/// </summary>
		public String Password { get; set; }

		/// <summary>
		/// Indicates whether the current user is a super admin
		/// </summary>
		public Boolean IsSuperAdmin
			{
			// Reports false when no session exists, so callers need no null check before login or
			// after a logout message clears SessionDetails.
			get
				{
				if(SessionDetails != null)
					return SessionDetails.IsSuperAdmin;
				return false;
				}
			}

		/// <summary>
		/// List of packets that require to come in order
		/// </summary>
		protected List<KeyValuePair<String, WSPacket>> SynchronisedPackets = new List<KeyValuePair<String, WSPacket>>();

		/// <summary>
		/// Function handlers for commands
		/// </summary>
		protected delegate void CommandCallbackHandler(WSPacket packet);

		/// <summary>
		/// Mapping of action names to functions handlers
		/// </summary>
		protected List<KeyValuePair<String, CommandCallbackHandler>> CommandHandlers;

		/// <summary>
		/// Initializes the class instance
		/// </summary>
		public ObvoBexWebSocketConnectionClass()
			{
			// Create the list of commands
			URL = "wss://192.168.100.11:7200/";
			// No socket exists until Connect runs, and Send and Mainloop both assume it has.
			// Connect reads URL, so a caller can replace the default endpoint set above at any
			// time before connecting.
			VaultWS = null;
			// Each entry maps an action name to a handler. ProcessMessage compares names
			// case-insensitively and stops at the first match, so an earlier entry would shadow a
			// later one with the same name. Only packets without a SynchronisedQueryID are routed
			// through this table.
			CommandHandlers = new List<KeyValuePair<String, CommandCallbackHandler>>();
			// Login and logout messages share one handler, which branches on the action name.
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("login status", ProcessSessionEvent));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("logout status", ProcessSessionEvent));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("plate search results", ProcessPlateSearchResults));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("image result", ProcessImageResult));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("site list result", ProcessSiteListResult));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("clone list result", ProcessCloneListResult));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("voi database list", ProcessVOIDatabaseResult));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("user list result", ProcessUserListResult));
			// The plain and filtered user list replies are decoded the same way and raise the same
			// OnUserListReceived event.
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("filtered user list result", ProcessUserListResult));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("user group list result", ProcessUserGroupListResult));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("status message", ProcessStatusMessage));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("dashboard info", ProcessDashboardInfoResult));
			// Actions mapped to CommandNotImplemented are recognised but consumed with no event,
			// so their content reaches a caller only as the reply to a synchronised request.
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("get dataserver configuration response", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("update dataserver configuration response", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("server configuration", ProcessServerConfigurationReceived));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("heartbeat", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("camera list  result", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("searchable site details", ProcessSearchableSiteDetails));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("voi list result", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("voi autocomplete", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("voi database hit", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("camera statistics", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("audit objects", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("report response", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("voi verification request", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("voi verification response", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("vehicle image result", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("vehicle search list", CommandNotImplemented));
			CommandHandlers.Add(new KeyValuePair<String, CommandCallbackHandler>("vehicle search submitted", CommandNotImplemented));
			}

		/// <summary>
		/// Handle no implementation for command
		/// </summary>
		/// <param name="packet"></param>
		protected void CommandNotImplemented(WSPacket packet)
			{
			}

		/// <summary>
		/// Connects to ObvoBex server
		/// </summary>
		/// <returns></returns>
		public bool Connect()
			{
			try
				{
				SocketCancellationToken = new CancellationToken();
				// A fresh socket is created on every call and replaces any previous one held in
				// VaultWS.
				VaultWS = new ClientWebSocket();
				// ConnectAsync is not awaited; the loop below polls the state every 100 ms until
				// the handshake leaves Connecting, whether it ends Open, Closed or Aborted. A
				// failed handshake therefore shows up only as a non-Open state and returns false
				// without raising OnException, while errors thrown before the task starts, such as
				// a malformed URL in new Uri, land in the catch.
				VaultWS.ConnectAsync(new Uri(URL), CancellationToken.None);
				while(VaultWS.State == WebSocketState.Connecting)
					{
					Thread.Sleep(100);
					}

				if(VaultWS.State == System.Net.WebSockets.WebSocketState.Open)
					{
					// Receiving runs on a dedicated thread. Mainloop clears EndThread on entry, so
					// a Connect after Disconnect starts a working loop again.
					MainThread = new Thread(() => {
						Mainloop();
						});
					MainThread.Name = "Websocket thread";
					MainThread.Start();
					return true;
					}
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				return false;
				}

			// Reached when the handshake ended in any state other than Open.
			return false;
			}

		/// <summary>
		/// Disconnects client from server
		/// </summary>
		/// <returns></returns>
		public bool Disconnect()
			{
			// Setting the flag first lets Mainloop and any pending synchronous wait stop as soon
			// as they next check it.
			EndThread = true;

			if(VaultWS != null)
				if(VaultWS.State == System.Net.WebSockets.WebSocketState.Open)
					lock(VaultWS)
						{
						// Only the output side is closed here. Mainloop is blocked in ReceiveAsync
						// and returns when the server's close frame or any other message arrives;
						// the flag set above then ends the loop and OnConnectionClosed is raised.
						// The lock keeps this close from overlapping a send on another thread.
						VaultWS.CloseOutputAsync(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, "Disconnect", CancellationToken.None).Wait();
						}

			// Returns true in every case, including when there was no socket or it was not open.
			return true;
			}

		/// <summary>
		/// Sends a message the server
		/// </summary>
		/// <param name="message">The message to be sent</param>
		protected void Send(WSPacket packet, WebSocketMessageType type, Boolean endofmessage, CancellationToken cancelationtoken)
			{
			// State is read outside the try, so with no socket (before Connect, or after a close
			// frame nulled it) this throws to the caller, whose own catch raises OnException. When
			// the socket exists but is not open, the else branch sets EndThread, which stops
			// Mainloop and makes every pending synchronous wait return null.
			if(VaultWS.State == System.Net.WebSockets.WebSocketState.Open)
				try
					{
					// Prepare the string as a byte array
					String jsonpacket = JsonConvert.SerializeObject(packet);
					// Any exception from serialising or sending is caught by the empty catch below
					// without raising OnException, so a synchronous caller sees a failed send only
					// as a null reply once its wait ends.
					string p = jsonpacket.ToString();
					// Text is encoded as UTF-8, as WebSocket text frames require; Mainloop
					// decodes incoming text the same way.
					byte[] buffer = System.Text.Encoding.UTF8.GetBytes(p);

					// Send the packet
					lock(VaultWS)
						{
						// The lock serialises sends from caller threads, message threads and
						// Disconnect, because a ClientWebSocket allows only one send in progress
						// at a time. Wait makes Send block until the frame has been handed to the
						// socket.
						VaultWS.SendAsync(new ArraySegment<byte>(buffer), type, endofmessage, cancelationtoken).Wait();
						}

					// If the connection is not open then consider the client to be disconnected
					if(VaultWS.State != WebSocketState.Open)
						EndThread = true;
					}
				catch(Exception)
					{
					}
			else
				EndThread = true;
			}

		/// <summary>
		/// Login to ObvoBex Server
		/// </summary>
		/// <param name="username">ObvoBex username</param>
		/// <param name="password">ObvoBex password</param>
		/// <returns></returns>
		public WSSessionDetails Login(String username, String password)
			{
			// Cleared first so that every failure path returns null and IsSuperAdmin and
			// CheckUserPermission report no rights until a login succeeds.
			SessionDetails = null;

			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "login";
				// Credentials travel as packet parameters rather than in the JSON body.
				packet.Parameters.Add("username", username);
				packet.Parameters.Add("password", password);

				// The reply carries the synchronisation id, so ProcessMessage queues it for this
				// call instead of dispatching it; ProcessSessionEvent and OnLoginComplete
				// therefore do not run for it. A null reply after the timeout makes the next line
				// throw, which ends in the catch with SessionDetails still null.
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.Action == "login status")
					{
					String login_status = packetresult.GetParameter("Status", null);
					// Session details are kept only when the status is ok and a JSON body came
					// back; otherwise the result stays null.
					if(login_status == "ok")
						if(packetresult.JSONData != null)
							SessionDetails = JsonConvert.DeserializeObject<WSSessionDetails>(packetresult.JSONData);
					}
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return SessionDetails;
			}

		/// <summary>
		/// Logout of ObvoBex Server
		/// </summary>
		/// <returns></returns>
		public WSSessionDetails Logout()
			{
			// Returns what the server sends back, or null; SessionDetails is cleared once the
			// request has been sent.
			WSSessionDetails sd = null;

			if(VaultWS != null)
				{
				try
					{
					// Send the logout request
					WSPacket packet = new WSPacket(null);
					packet.Action = "logout";

					WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
					// The server ends the session and closes the connection right after its reply,
					// so the wait often ends on the close before the reply is filed.
					SessionDetails = null;
					// A timeout gives a null reply and the method returns null. Only a reply whose
					// action reads 'logout status' is decoded; any other action also leaves the
					// result null.
					if(packetresult != null)
						if(packetresult.Action == "logout status")
							{
							if(packetresult.JSONData != null)
								sd = JsonConvert.DeserializeObject<WSSessionDetails>(packetresult.JSONData);
							}
					}
				catch(Exception excp)
					{
					if(OnException != null)
						OnException(excp);
					}
				}

			return sd;
			}

		#region Process Messages From Server

		/// <summary>
		/// Process Status Message packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessStatusMessage(WSPacket packet)
			{
			// Packets without a JSON body are dropped without an event, so OnStatus never receives
			// a message decoded from nothing.
			if(packet.JSONData != null)
				{
				WSStatusMessage sm = JsonConvert.DeserializeObject<WSStatusMessage>(packet.JSONData);
				if(OnStatus != null)
					OnStatus(sm, packet.Parameters);
				}
			}

		/// <summary>
		/// Process the dashboard results packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessDashboardInfoResult(WSPacket packet)
			{
			// As with status messages, a dashboard packet with no JSON body raises no event.
			if(packet.JSONData != null)
				{
				WSDashboardResults dr = JsonConvert.DeserializeObject<WSDashboardResults>(packet.JSONData);
				if(OnDashboardInfo != null)
					OnDashboardInfo(dr, packet.Parameters);
				}
			}

		/// <summary>
		/// Process Server Configuration received packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessServerConfigurationReceived(WSPacket packet)
			{
			// The decoded configuration is handed to OnServerConfiguration together with the
			// reply's parameters; a packet without a body is ignored.
			if(packet.JSONData != null)
				{
				WSServerConfiguration cnf = JsonConvert.DeserializeObject<WSServerConfiguration>(packet.JSONData);
				if(OnServerConfiguration != null)
					OnServerConfiguration(cnf, packet.Parameters);
				}
			}

		/// <summary>
		/// Process searchable site details packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessSearchableSiteDetails(WSPacket packet)
			{
			// Reached for 'searchable site details' packets without a synchronisation id, such as
			// the reply to GetSearchableSites.
			if(packet.JSONData != null)
				{
				WSSearchableSites ss = JsonConvert.DeserializeObject<WSSearchableSites>(packet.JSONData);
				if(OnSearchableSitesReturned != null)
					OnSearchableSitesReturned(ss, packet.Parameters);
				}
			}

		/// <summary>
		/// Process login / logout status event
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessSessionEvent(WSPacket packet)
			{
			// Runs on a message-processing thread, so OnLoginComplete and OnLogoutComplete are
			// raised there and not on the thread that started the login or logout.
			if(packet.Action.ToLower() == "login status")
				{
				// Get login details
				String login_status = packet.GetParameter("status", null);
				String login_message = packet.GetParameter("message", null);
				// SessionDetails is set before the event fires so handlers can already call
				// CheckUserPermission or read IsSuperAdmin.
				SessionDetails = JsonConvert.DeserializeObject<WSSessionDetails>(packet.JSONData);

				if(OnLoginComplete != null)
					OnLoginComplete(login_status, login_message, SessionDetails);
				}
			else if(packet.Action.ToLower() == "logout status")
				{
				String login_status = packet.GetParameter("status", null);
				String login_message = packet.GetParameter("message", null);
				SessionDetails = JsonConvert.DeserializeObject<WSSessionDetails>(packet.JSONData);

				if(OnLogoutComplete != null)
					OnLogoutComplete(login_status, login_message, SessionDetails);
				// Cleared after the event so logout handlers still see the ending session;
				// afterwards IsSuperAdmin is false and CheckUserPermission denies everything.
				SessionDetails = null;
				}
			}

		/// <summary>
		/// Process Image Request response packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessImageResult(WSPacket packet)
			{
			// Only replies whose status parameter is ok raise an event; failed image replies are
			// dropped without notice.
			if(packet.GetParameter("status", null) == "ok")
				{
				WSVehicleDetectionImage image = JsonConvert.DeserializeObject<WSVehicleDetectionImage>(packet.JSONData);
				if(OnDetectionImageReceived != null)
					OnDetectionImageReceived(image, packet.Parameters);
				}
			}

		/// <summary>
		/// Process the Plate Results Packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessPlateSearchResults(WSPacket packet)
			{
			// Search results raise OnSearchResultReceived only when the status is ok; other
			// replies are dropped.
			if(packet.GetParameter("status", null) == "ok")
				{
				WSVehicleSearchResult results = JsonConvert.DeserializeObject<WSVehicleSearchResult>(packet.JSONData);
				if(OnSearchResultReceived != null)
					OnSearchResultReceived(results, packet.Parameters);
				}
			}

		/// <summary>
		/// Process Site List result packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessSiteListResult(WSPacket packet)
			{
			// Same ok-only rule for the site list, which reaches OnSiteListReceived with the
			// reply's parameters.
			if(packet.GetParameter("status", null) == "ok")
				{
				WSSiteListResult result = JsonConvert.DeserializeObject<WSSiteListResult>(packet.JSONData);
				if(OnSiteListReceived != null)
					OnSiteListReceived(result, packet.Parameters);
				}
			}

		/// <summary>
		/// Process Clone List result packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessCloneListResult(WSPacket packet)
			{
			// Same ok-only rule for the clone list that RequestCloneList asks for.
			if(packet.GetParameter("status", null) == "ok")
				{
				WSCloneListResult result = JsonConvert.DeserializeObject<WSCloneListResult>(packet.JSONData);
				if(OnCloneListReceived != null)
					OnCloneListReceived(result, packet.Parameters);
				}
			}

		/// <summary>
		/// Request user list from server
		/// </summary>
		/// <param name="echoparams">Parameters to be sent with response</param>
		public void RequestUserList(Dictionary<String, String> parameters = null)
			{
			try
				{
				// Fire-and-forget: no synchronisation id is added, so the reply is routed through
				// CommandHandlers to ProcessUserListResult and surfaces as OnUserListReceived.
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "get user list";
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}


		/// <summary>
		/// Process the User List Result packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessUserListResult(WSPacket packet)
			{
			// Serves both 'user list result' and 'filtered user list result'; non-ok replies raise
			// nothing.
			if(packet.GetParameter("status", null) == "ok")
				{
				WSUserList result = JsonConvert.DeserializeObject<WSUserList>(packet.JSONData);
				if(OnUserListReceived != null)
					OnUserListReceived(result, packet.Parameters);
				}
			}

		/// <summary>
		/// Get user list from server
		/// </summary>
		/// <param name="groupid"></param>
		/// <param name="echoparams">Parameters to be sent with response</param>
		public WSUserList GetUserList(Int64 groupid, Dictionary<String, String> parameters = null)
			{
			// Wraps one group id in a filter; for example groupid 7 adds 7 to the new filter's
			// GroupIDs before delegating to the filter overload.
			WSUserFilter filter = new WSUserFilter();
			filter.GroupIDs.Add(groupid);
			return GetUserList(filter, parameters);
			}

		/// <summary>
		/// Get user list from server
		/// </summary>
		/// <param name="groupid"></param>
		/// <param name="echoparams">Parameters to be sent with response</param>
		public WSUserList GetUserList(WSUserFilter filter = null, Dictionary<String, String> parameters = null)
			{
			// Starts as an empty list, so callers get an empty WSUserList rather than null on
			// timeout, error status or exception.
			WSUserList result = new WSUserList();
			try
				{
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "get user list";

				// With no filter the packet carries no JSON body.
				if(filter != null)
					{
					String jsonpacket = JsonConvert.SerializeObject(filter);
					packet.JSONData = jsonpacket.ToString();
					}

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				// A null reply (timeout or closed connection) or a non-ok status leaves the empty
				// default in place.
				if(packetresult != null)
					if(packetresult.GetParameter("status", null) == "ok")
						{
						result = JsonConvert.DeserializeObject<WSUserList>(packetresult.JSONData);
						}
					else
						{
						}
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return result;
			}


		/// <summary>
		/// Request the user group lists
		/// </summary>
		/// <param name="echoparams">Parameters to be sent with response</param>
		public WSUserGroupList GetUserGroupList(WSUserGroupFilter filter = null, Dictionary<String, String> parameters = null)
			{
			// Same pattern as GetUserList: an empty group list is returned whenever no ok reply is
			// decoded.
			WSUserGroupList result = new WSUserGroupList();
			try
				{
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "get user group list";

				if(filter != null)
					{
					String jsonpacket = JsonConvert.SerializeObject(filter);
					packet.JSONData = jsonpacket.ToString();
					}

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult != null)
					if(packetresult.GetParameter("status", null) == "ok")
						{
						result = JsonConvert.DeserializeObject<WSUserGroupList>(packetresult.JSONData);
						}
					else
						{
						}
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return result;
			}

		/// <summary>
		/// Request the user group list
		/// </summary>
		/// <param name="echoparams">Parameters to be sent with response</param>
		public void RequestUserGroupList(Dictionary<String, String> parameters = null)
			{
			try
				{
				// Fire-and-forget counterpart of GetUserGroupList; the reply arrives through
				// ProcessUserGroupListResult as OnUserGroupListReceived.
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "get user group list";
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Delete a user group
		/// </summary>
		/// <param name="ug"></param>
		/// <param name="parameters"></param>
		public WSStatusMessage DeleteUserGroup(WSUserGroup ug, Dictionary<String, String> parameters = null)
			{
			// The default error result, returned when the reply is missing, is not a status
			// message, or an exception is raised.
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{

				WSPacket packet = new WSPacket(parameters);

				// A DatabaseID of -1 marks a group that is not stored yet, so nothing is sent and
				// the error status is returned.
				if(ug.DatabaseID != -1)
					{
					packet.Action = "delete usergroup";
					String jsonpacket = JsonConvert.SerializeObject(ug);
					packet.JSONData = jsonpacket.ToString();
					String p = JsonConvert.SerializeObject(packet);
					string q = p.ToString();
					byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

					WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
					// When no reply arrives, reading Action on the null result throws; the catch
					// raises OnException and the default error is returned.
					if(packetresult.Action == "status message")
						{
						message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);
						}
					}
				else
					message.Status = WSStatusMessage.STATUS_ERROR;
				}

			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}




		/// <summary>
		/// Update or add new user
		/// </summary>
		/// <param name="user"></param>
		/// <param name="echoparams"></param>
		public WSStatusMessage UpdateAddUserGroup(WSUserGroup ug, Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{

				WSPacket packet = new WSPacket(parameters);

				// A DatabaseID of -1 chooses add and any other value chooses update; for example a
				// group with DatabaseID 12 is sent as 'update usergroup'.
				if(ug.DatabaseID == -1)
					packet.Action = "add usergroup";
				else
					packet.Action = "update usergroup";

				String jsonpacket = JsonConvert.SerializeObject(ug);
				packet.JSONData = jsonpacket.ToString();
				String p = JsonConvert.SerializeObject(packet);
				string q = p.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				// Only a reply whose action is 'status message' replaces the default, and the
				// server's status and text are then returned as sent.
				if(packetresult.Action == "status message")
					{
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}



		/// <summary>
		/// Process the User List Result packet
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessUserGroupListResult(WSPacket packet)
			{
			// Non-ok group list replies raise no event.
			if(packet.GetParameter("status", null) == "ok")
				{
				WSUserGroupList result = JsonConvert.DeserializeObject<WSUserGroupList>(packet.JSONData);
				if(OnUserGroupListReceived != null)
					OnUserGroupListReceived(result, packet.Parameters);
				}
			}

		/// <summary>
		/// Update or add new user
		/// </summary>
		/// <param name="user"></param>
		/// <param name="echoparams"></param>
		public void UpdateAddUser(WSUser user, Dictionary<String, String> parameters = null)
			{
			try
				{

				WSPacket packet = new WSPacket(parameters);

				// A DatabaseID of -1 sends 'add user', any other id 'update user'. No reply is
				// awaited; if the server answers with a 'status message' packet without a
				// synchronisation id, it reaches OnStatus.
				if(user.DatabaseID == -1)
					packet.Action = "add user";
				else
					packet.Action = "update user";
				String jsonpacket = JsonConvert.SerializeObject(user);
				packet.JSONData = jsonpacket.ToString();
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Update or add new user
		/// </summary>
		/// <param name="user"></param>
		/// <param name="echoparams"></param>
		public WSStatusMessage UpdateAddUserSync(WSUser user, Dictionary<String, String> parameters = null)
			{
			// Stays the result unless a status message reply replaces it or no reply comes, in
			// which case the timeout message below is used.
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{
				WSPacket packet = new WSPacket(parameters);

				if(user.DatabaseID == -1)
					packet.Action = "add user";
				else
					packet.Action = "update user";
				String jsonpacket = JsonConvert.SerializeObject(user);
				packet.JSONData = jsonpacket.ToString();

				// Send the packet and wait for response
				packet = this.SendAndWaitForSynchronisedPacket(packet);
				if(packet != null)
					{
					if(packet.Action == "status message")
						{
						message = JsonConvert.DeserializeObject<WSStatusMessage>(packet.JSONData);
						}
					}
				else
					message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Timeout waiting for response from server.");
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Delete user
		/// </summary>
		/// <param name="user"></param>
		/// <param name="echoparams"></param>
		public void DeleteUser(WSUser user, Dictionary<String, String> parameters = null)
			{
			try
				{

				// Fire-and-forget delete; the whole user object is sent as the JSON body.
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "delete user";
				String jsonpacket = JsonConvert.SerializeObject(user);
				packet.JSONData = jsonpacket.ToString();
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Delete user
		/// </summary>
		/// <param name="user"></param>
		/// <param name="echoparams"></param>
		public WSStatusMessage DeleteUserSync(WSUser user, Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "delete user";
				String jsonpacket = JsonConvert.SerializeObject(user);
				packet.JSONData = jsonpacket.ToString();

				// Send the packet and wait for response
				packet = this.SendAndWaitForSynchronisedPacket(packet);
				// On timeout packet is null, so this line throws and the catch turns it into
				// OnException plus the default error result.
				if(packet.Action == "status message")
					{
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packet.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Update usergroup membership for users
		/// </summary>
		/// <param name="ug"></param>
		/// <param name="parameters"></param>
		public void UpdateUserGroupMembershipForUser(WSUserGroupMembershipForUser ugmfu, Dictionary<String, String> parameters = null)
			{
			try
				{

				// Fire-and-forget; the membership object is sent as JSON and no reply is awaited
				// here.
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "update usergroup membership for user";
				String jsonpacket = JsonConvert.SerializeObject(ugmfu);
				packet.JSONData = jsonpacket.ToString();
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Sends a packet and waits for a response
		/// This function IS synchronous, it locks until a response is received or a timeout occurs
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		protected WSPacket SendAndWaitForSynchronisedPacket(WSPacket packet, int timeout = 30)
			{
			// Add synchronisation id
			String id = Guid.NewGuid().ToString();
			// The id is a new unique identifier as text. The server returns it in its reply, and
			// ProcessMessage files that reply in SynchronisedPackets under it. Parameters.Add
			// throws if the packet already carries an id, so the same packet can go through this
			// method only once.
			packet.Parameters.Add("SynchronisedQueryID", id);

			// Send the packet
			Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);

			// Wait for the response or timeout
			DateTime waitperiod = DateTime.Now.AddSeconds(timeout);
			Boolean foundit = false;
			// Stays null unless a reply with this id is found, which callers read as a timeout.
			WSPacket results = null;

			// While we haven't found the packet and it isn't timedout
			while(waitperiod > DateTime.Now && !foundit && !EndThread)
				{
				// The loop ends on a match, when the deadline passes, or when EndThread is set by
				// a disconnect, a close frame or a failed send. With the default of 30, a call
				// sent at time T gives up at T + 30 s, and a timeout of 0 returns null at once.
				// The 100 ms sleep happens only while the list is empty; replies meant for other
				// callers stay queued until their own caller removes them.
				if(this.SynchronisedPackets.Count > 0)
					{
					// The list is shared with message threads that add replies, so scanning and
					// removal happen under its lock.
					lock(this.SynchronisedPackets)
						{
						foreach(KeyValuePair<String, WSPacket> item in this.SynchronisedPackets)
							{
							if(item.Key == id)
								{
								results = item.Value;
								// Removing during the foreach is allowed only because break
								// follows at once; continuing the enumeration after Remove would
								// throw InvalidOperationException.
								this.SynchronisedPackets.Remove(item);
								foundit = true;
								break;
								}
							}
						}
					}
				else
					Thread.Sleep(100);
				}

			return results;
			}

		/// <summary>
		/// VOI Database list received
		/// </summary>
		/// <param name="packet"></param>
		protected void ProcessVOIDatabaseResult(WSPacket packet)
			{
			// VOI database lists raise OnVOIDatabaseListReceived only when the status is ok.
			if(packet.GetParameter("status", null) == "ok")
				{
				WSVOIDatabaseList list = JsonConvert.DeserializeObject<WSVOIDatabaseList>(packet.JSONData);
				if(OnVOIDatabaseListReceived != null)
					OnVOIDatabaseListReceived(list, packet.Parameters);
				}
			}

		/// <summary>
		/// Handles messages from the ObvoBex Server
		/// </summary>
		/// <param name="message"></param>
		protected void ProcessMessage(String message)
			{
			// Runs on a thread of its own for every complete message, so handlers for different
			// messages can run at the same time and finish in any order. Events raised from here
			// are therefore on worker threads.
			try
				{
				//	Convert it from a json string into to its class equivalent
				WSPacket packet = JsonConvert.DeserializeObject<WSPacket>(message);

				// Does the packet request synchronisation
				String SynchronisedQueryID = packet.GetParameter("SynchronisedQueryID", null);
				// A packet carrying a SynchronisedQueryID belongs to a waiting
				// SendAndWaitForSynchronisedPacket call and is never passed to the command
				// handlers. A ReceiveTime parameter is stamped on it before it is queued.
				if(SynchronisedQueryID != null)
					{
					// Add a receive time packege
					packet.Parameters.Add("ReceiveTime", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

					// Pop the packet to the list and let the main thread deal with it
					lock(SynchronisedPackets)
						{
						// Locked because several message threads and waiting callers touch this
						// list at once.
						SynchronisedPackets.Add(new KeyValuePair<String, WSPacket>(SynchronisedQueryID, packet));
						}
					}
				else
					{
					// Find a handler for the command
					foreach(KeyValuePair<String, CommandCallbackHandler> command in this.CommandHandlers)
						{
						// Matching ignores case on both sides, and an action with no entry is
						// dropped without any event. A packet with no Action makes ToLower throw,
						// which is reported through OnException.
						if(packet.Action.ToLower() == command.Key.ToLower())
							{
							command.Value(packet);
							break;
							}
						}
					}
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Thread Mainloop which handles packets from the ObvoBex Server
		/// </summary>
		public void Mainloop()
			{
			// Cleared on entry so a reconnect after Disconnect runs again; the loop reads the flag
			// on every pass together with the socket state.
			EndThread = false;
			WebSocketReceiveResult result;
			String stringresult = "";
			// Receive buffer of 65000 bytes; longer text messages arrive over several reads and
			// are joined in stringresult until EndOfMessage. For example, a 150000-byte message
			// could come as 65000 + 65000 + 20000 bytes and be dispatched once, after the third
			// read.
			Byte[] buf = new byte[65000];
			ArraySegment<Byte> b = new ArraySegment<Byte>(buf, 0, buf.Length);
			Decoder decoder = Encoding.UTF8.GetDecoder();
			while(EndThread == false && VaultWS.State == WebSocketState.Open)
				{
				try
					{
					// Read response from server
					Array.Clear(buf, 0, 65000);
					// Blocks this thread until a frame arrives. The segment always covers the
					// whole buffer, and result.Count says how many bytes are valid. Binary frames
					// match neither branch below and are ignored.
					result = VaultWS.ReceiveAsync(b, CancellationToken.None).Result;

					// Check if it is a closure packet
					if(result.MessageType == WebSocketMessageType.Close)
						{
						// Log Connection closed result
						VaultWS = null;
						// The socket field is nulled before EndThread is set. The loop condition
						// tests EndThread first, so the nulled socket is not read again, but later
						// sends throw until Connect runs again.
						EndThread = true;
						}
					else if(result.MessageType == WebSocketMessageType.Text)
						{
						// It is a packet stream so accumulate them
						try
							{
							// Only the first result.Count bytes belong to this read; they are
							// decoded as UTF-8 to match how Send encodes.
							char[] chars = new char[Encoding.UTF8.GetMaxCharCount(result.Count)];
							int charcount = decoder.GetChars(buf, 0, result.Count, chars, 0);
							String serverMessage = new String(chars, 0, charcount);
							if(serverMessage != null)
								{
								stringresult += serverMessage;
								}
							Array.Clear(buf, 0, 65000);

							// If it is the last part the pass the message onto the next thread
							if(result.EndOfMessage)
								{
								String localMessage = stringresult;
								// Every complete message is also written to the console.
								Console.WriteLine(localMessage);

								// Each message goes to a new thread so slow handlers do not hold
								// up receiving, and a waiting synchronous call can be served while
								// this loop keeps reading. localMessage captures the text before
								// stringresult is reset.
								Thread t = new Thread(() => { ProcessMessage(localMessage); });
								t.Name = "Websocket Client - Processing message";
								t.Start();

								// Reset the string to parse to zero
								stringresult = "";
								}
							}
						catch(Exception excp)
							{
							if(OnException != null)
								OnException(excp);
							}
						}
					}
				catch(Exception excp)
					{
					if(OnException != null)
						OnException(excp);
					}
				}

			// Raise connection closed event
			if(OnConnectionClosed != null)
				OnConnectionClosed(null);
			}

		#endregion

		#region Command Functions

		/// <summary>
		/// Request site list from server
		/// </summary>
		/// <param name="echoparams">Parameters to be sent with response</param>
		public void RequestSiteList(Dictionary<String, String> parameters = null)
			{
			try
				{
				// Fire-and-forget; the reply arrives as OnSiteListReceived through
				// ProcessSiteListResult.
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "get site list";
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Retrieves a site list which match the parameters of the site filter class.
		/// The function runs in synchronous mode so it will lock until a response is received.
		/// </summary>
		/// <param name="filter"></param>
		/// <returns></returns>
		public WSSiteListResult GetSiteList(WSSiteFilter filter = null)
			{
			// Null on timeout, a non-ok status or an exception; a null reply throws on the status
			// check and is reported through OnException.
			WSSiteListResult list = null;
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "get site list";

				// With no filter the packet carries no JSON body.
				if(filter != null)
					{
					String jsonpacket = JsonConvert.SerializeObject(filter);
					packet.JSONData = jsonpacket.ToString();
					}
				string p = JsonConvert.SerializeObject(packet);
				string q = p.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.GetParameter("status", null) == "ok")
					list = JsonConvert.DeserializeObject<WSSiteListResult>(packetresult.JSONData);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return list;
			}

		/// <summary>
		/// Tells the ObvoBex server to insert a new site or update an existing site
		/// </summary>
		/// <param name="site"></param>
		/// <returns></returns>
		public WSStatusMessage UpdateAddSite(WSSite site, Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{

				WSPacket packet = new WSPacket(null);


				// Both inserting and updating use the single 'update site' action; unlike users
				// and groups, no -1 check chooses between them here.
				packet.Action = "update site";
				String jsonpacket = JsonConvert.SerializeObject(site);
				packet.JSONData = jsonpacket.ToString();
				string p = JsonConvert.SerializeObject(packet);
				string q = p.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);
				
				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				// The reply is decoded as a status message only when its status parameter is ok;
				// any other reply keeps the default error.
				if(packetresult.GetParameter("status", null) == "ok")
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Send request to server to delete supplied site
		/// </summary>
		/// <param name="site"></param>
		/// <returns></returns>
		public WSStatusMessage DeleteSite(WSSite site, Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{

				WSPacket packet = new WSPacket(null);
				packet.Action = "delete site";
				// The whole site object is sent as the JSON body of the delete request.
				packet.JSONData = JsonConvert.SerializeObject(site);
				String jsonpacket = JsonConvert.SerializeObject(packet);
				string q = jsonpacket.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.GetParameter("status", null) == "ok")
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}


		/// <summary>
		/// Get list of the datastores supported by the ObvoBex server
		/// </summary>
		/// <returns></returns>
		public WSDataStoreList GetDataStoreList()
			{
			// Null unless an ok reply is decoded into a datastore list.
			WSDataStoreList list = null;
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "get datastore list";

				String jsonpacket = JsonConvert.SerializeObject(packet);
				string q = jsonpacket.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.GetParameter("status", null) == "ok")
					list = JsonConvert.DeserializeObject<WSDataStoreList>(packetresult.JSONData);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return list;
			}

		/// <summary>
		/// Gets the configuration of the alpr dataserver for the specified site
		/// </summary>
		/// <param name="SiteGUID"></param>
		/// <returns></returns>
		public WSDataServerConfiguration GetDataServerConfiguration(String SiteGUID)
			{
			WSDataServerConfiguration config = null;
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "get dataserver configuration";
				// The site is chosen by a SiteGUID parameter, not by a JSON body.
				packet.SetParameter("SiteGUID", SiteGUID);

				String jsonpacket = JsonConvert.SerializeObject(packet);
				string q = jsonpacket.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				// Returns null unless the reply status is ok.
				if(packetresult.GetParameter("status", null) == "ok")
					config = JsonConvert.DeserializeObject<WSDataServerConfiguration>(packetresult.JSONData);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return config;
			}

		/// <summary>
		/// Updates the alpr dataserver configuration for a site
		/// </summary>
		/// <param name="cnf"></param>
		/// <returns></returns>
		public WSStatusMessage UpdateDataServerConfiguration(WSDataServerConfiguration cnf)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{

				WSPacket packet = new WSPacket(null);
				packet.Action = "update dataserver configuration";
				// The configuration object becomes the JSON body; an ok reply is decoded as a
				// status message.
				String jsonpacket = JsonConvert.SerializeObject(cnf);
				packet.JSONData = jsonpacket.ToString();
				jsonpacket = JsonConvert.SerializeObject(packet);
				String q = jsonpacket.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.GetParameter("status", null) == "ok")
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Request server configuration from server
		/// </summary>
		/// <param name="echoparams">Parameters to be sent with response</param>
		public void RequestServerConfiguration(Dictionary<String, String> parameters = null)
			{
			try
				{
				// Fire-and-forget; a 'server configuration' reply is decoded by
				// ProcessServerConfigurationReceived and raised as OnServerConfiguration.
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "get server configuration";
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Request server configuration from server
		/// </summary>
		/// <param name="echoparams">Parameters to be sent with response</param>
		public void RequestServerConfigurationUpdate(WSServerConfiguration config, Dictionary<String, String> parameters = null)
			{
			try
				{
				WSPacket packet = new WSPacket(parameters);
				// Builds the same 'update server configuration' packet as
				// UpdateServerConfiguration; any reply is handled by whichever handler its action
				// names.
				packet.Action = "update server configuration";
				String jsonpacket = JsonConvert.SerializeObject(config);
				packet.JSONData = jsonpacket.ToString();
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Submits a vehicle search to the ObvoBex server
		/// </summary>
		/// <param name="vsp"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public WSVehicleSearchSubmitted VehicleSearch(WSVehicleSearchParameters vsp, Dictionary<String, String> parameters = null)
			{
			// Null unless the server acknowledges the submission.
			WSVehicleSearchSubmitted search = null;
			try
				{

				// Create a new packet
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "vehicle search";

				String jsonpacket = JsonConvert.SerializeObject(vsp);
				packet.JSONData = jsonpacket.ToString();

				// Wait for the response on the thread
				WSPacket p = this.SendAndWaitForSynchronisedPacket(packet);
				// Only the submission acknowledgement is awaited here; a reply with any other
				// action, such as a status message, leaves the result null.
				if(p.Action == "vehicle search submitted")
					search = JsonConvert.DeserializeObject<WSVehicleSearchSubmitted>(p.JSONData);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return search;
			}

		/// <summary>
		/// Submits a vehicle search to the ObvoBex server
		/// </summary>
		/// <param name="numberplate"></param>
		/// <param name="reason"></param>
		/// <param name="starttime"></param>
		/// <param name="endtime"></param>
		/// <param name="cameras"></param>
		/// <param name="exact"></param>
		/// <param name="echoparams"></param>
		public void VehicleSearch1(String numberplate, String reason, DateTime starttime, DateTime endtime, bool exact, List<String> cameras, String searchid, Dictionary<String, String> parameters = null)
			{
			try
				{
				// Copies plate, reason, time range and exact flag into search parameters and
				// submits them through VehicleSearch, discarding its result.
				WSVehicleSearchParameters vsp = new WSVehicleSearchParameters();
				vsp.EndTime = endtime;
				vsp.NumberPlate = numberplate;
				vsp.Reason = reason;
				vsp.StartTime = starttime;
				vsp.ExactSearch = exact;
				VehicleSearch(vsp, parameters);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}


		/// <summary>
		/// Requests vehicle detection image from server
		/// </summary>
		/// <param name="vdi"></param>
		/// <param name="echoparams"></param>
		public void ImageRequest(WSVehicleDetectionImage vdi, Dictionary<String, String> parameters = null)
			{
			try
				{

				WSPacket packet = new WSPacket(parameters);
				// Fire-and-forget; an 'image result' reply with status ok is raised as
				// OnDetectionImageReceived.
				packet.Action = "vehicle image request";
				String jsonpacket = JsonConvert.SerializeObject(vdi);
				packet.JSONData = jsonpacket.ToString();
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Request a list of vehicles that are potentially cloned
		/// </summary>
		/// <param name="date">The date to fetch clones for</param>
		/// <param name="minplatelength">The minimum acceptable length for a number plate</param>
		/// <param name="mindistance">The minimum distance in prooximity to calculate a clone</param>
		/// <param name="minspeed">Minimum speed a vehicle must achieve to be considered a clone</param>
		/// <param name="ignoreplates">List of acceptable plate formats to ignore</param>
		/// <param name="echoparams">Parameters to be echoed in results</param>
		public void RequestCloneList(DateTime date, int minplatelength = 5, int mindistance = 10, int minspeed = 150, List<String> ignoreplates = null, String DB_GUID = null, Dictionary<String, String> echoparams = null)
			{
			try
				{
				WSPacket packet = new WSPacket(echoparams);
				packet.Action = "get clone list";
				// Defaults apply when the caller omits them; for example RequestCloneList(day)
				// sends MinPlateLength 5, MinDistance 10 and MinSpeed 150.
				WSCloneListRequest cleq = new WSCloneListRequest();
				cleq.Date = date;
				cleq.MinPlateLength = minplatelength;
				cleq.MinDistance = mindistance;
				cleq.MinSpeed = minspeed;
				cleq.DatabaseGUID = DB_GUID;
				// The pattern list is assigned only when given, so a null argument leaves whatever
				// a new WSCloneListRequest starts with.
				if(ignoreplates != null)
					{
					cleq.IgnorePlateRegExp = ignoreplates;
					}

				String jsonpacket = JsonConvert.SerializeObject(cleq);
				packet.JSONData = jsonpacket.ToString();
				// No reply is awaited; a 'clone list result' with status ok is raised as
				// OnCloneListReceived.
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Get the list of databases on the server
		/// </summary>
		/// <param name="parameters"></param>
		public void RequestVOIDatabaseList(Dictionary<String, String> parameters = null)
			{
			try
				{
				// Fire-and-forget; a 'voi database list' reply is raised as
				// OnVOIDatabaseListReceived when its status is ok.
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "get voi database list";
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Get the list of vehicles of interest
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="echoparams"></param>
		public WSVOIDatabaseList GetVOIDatabaseList(WSVOIDatabaseFilter filter, Dictionary<String, String> parameters = null)
			{
			WSVOIDatabaseList dblist = null;
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "get voi database list";

				// The filter is serialised even when null, in which case the body is the JSON text
				// null.
				String jsonpacket = JsonConvert.SerializeObject(filter);
				packet.JSONData = jsonpacket.ToString();

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				// Null unless the reply status is ok.
				if(packetresult.GetParameter("status", null) == "ok")
					dblist = JsonConvert.DeserializeObject<WSVOIDatabaseList>(packetresult.JSONData);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return dblist;
			}

		/// <summary>
		/// Add or update a database
		/// </summary>
		/// <param name="db"></param>
		/// <param name="echoparams"></param>
		public WSStatusMessage UpdateAddVOIDatabase(WSVOIDatabase db, Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{

				WSPacket packet = new WSPacket(parameters);

				// A DatabaseID of -1 chooses add and any other value chooses update.
				if(db.DatabaseID == -1)
					packet.Action = "add voi database";
				else
					packet.Action = "update voi database";

				String jsonpacket = JsonConvert.SerializeObject(db);
				packet.JSONData = jsonpacket.ToString();
				String p = JsonConvert.SerializeObject(packet);
				string q = p.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.Action == "status message")
					{
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Delete specified vden database
		/// </summary>
		/// <param name="db"></param>
		/// <param name="echoparams"></param>
		public WSStatusMessage DeleteVOIDatabase(WSVOIDatabase db, Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{

				WSPacket packet = new WSPacket(parameters);
				// The whole database object is sent; only a 'status message' reply replaces the
				// default error.
				packet.Action = "delete voi database";
				String jsonpacket = JsonConvert.SerializeObject(db);
				packet.JSONData = jsonpacket.ToString();
				String p = JsonConvert.SerializeObject(packet);
				string q = p.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.Action == "status message")
					{
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Gets the list of Vehicles of Interes
		/// </summary>
		/// <param name="filter">Filter for the vois</param>
		/// <param name="echoparams"></param>
		public WSVOIList GetVOIList(WSVOIFilter filter, String databaseguid, Dictionary<String, String> parameters = null)
			{
			WSVOIList voilist = null;
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "get voi list";
				// The target database is named by a parameter, while the optional filter goes in
				// the JSON body.
				packet.SetParameter("DatabaseGUID", databaseguid);

				if(filter != null)
					{
					String jsonpacket = JsonConvert.SerializeObject(filter);
					packet.JSONData = jsonpacket.ToString();
					}

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.GetParameter("status", null) == "ok")
					voilist = JsonConvert.DeserializeObject<WSVOIList>(packetresult.JSONData);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return voilist;
			}

		/// <summary>
		/// Add or Update VOI Vehicle
		/// </summary>
		/// <param name="voi"></param>
		/// <param name="DBGUID"></param>
		/// <param name="echoparams"></param>
		public WSStatusMessage UpdateAddVOI(WSVOI voi, String DBGUID, Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknown error occurred.");
			try
				{
				// Create the packet
				WSPacket packet = new WSPacket(parameters);
				// A DatabaseID of -1 chooses 'add voi' and any other value 'update voi'.
				if(voi.DatabaseID == -1)
					packet.Action = "add voi";
				else
					packet.Action = "update voi";

				// Even a single vehicle is wrapped in an update request carrying the target
				// database GUID, the same shape AddUpdateVOI sends for lists.
				WSVOIUpdateRequest request = new WSVOIUpdateRequest();
				request.DatabaseGUID = DBGUID;
				request.VOIList.Add(voi);
				String jsonpacket = JsonConvert.SerializeObject(request);
				packet.JSONData = jsonpacket.ToString();
				String p = JsonConvert.SerializeObject(packet);
				string q = p.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.Action == "status message")
					{
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Delete a Vehicle of Interest
		/// </summary>
		/// <param name="voi"></param>
		/// <param name="echoparams"></param>
		public WSStatusMessage DeleteVOI(WSVOI voi, String DBGUID, Dictionary<String, String> parameters = null)
			{
			// Delegates to the list overload with a one-element list.
			List<WSVOI> l = new List<WSVOI>();
			l.Add(voi);
			return DeleteVOI(l, DBGUID, parameters);
			}

		/// <summary>
		/// Delete a Vehicle of Interest
		/// </summary>
		/// <param name="voi"></param>
		/// <param name="echoparams"></param>
		public WSStatusMessage DeleteVOI(List<WSVOI> voi, String DBGUID, Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknonw error occurred.");
			try
				{
				// Create the packet
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "delete voi";


				// Create the subject list
				WSVOIUpdateRequest request = new WSVOIUpdateRequest();
				request.DatabaseGUID = DBGUID;
				// Only ids are sent; for example vehicles with DatabaseID 12 and 40 add 12 and 40
				// to VOIDeleteDatabaseIDs. An empty list sends a request with no ids.
				foreach(WSVOI v in voi)
					{
					request.VOIDeleteDatabaseIDs.Add(v.DatabaseID);
					}
				String jsonpacket = JsonConvert.SerializeObject(request);
				packet.JSONData = jsonpacket.ToString();
				String p = JsonConvert.SerializeObject(packet);
				string q = p.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.Action == "status message")
					{
					message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Runs VOI autocomplete
		/// </summary>
		/// <param name="vehicleid"></param>
		/// <param name="echoparams"></param>
		public WSVOIAutoComplete GetVOIAutoComplete(String databaseguid, Dictionary<String, String> parameters = null)
			{
			WSVOIAutoComplete ac = null;
			try
				{
				WSPacket packet = new WSPacket(parameters);
				// The database is named by a parameter; the request has no JSON body.
				packet.SetParameter("DatabaseGUID", databaseguid);
				packet.Action = "get voi autocomplete";

				String jsonpacket = JsonConvert.SerializeObject(packet);
				string q = jsonpacket.ToString();
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(q);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				// Null unless the reply's action is 'voi autocomplete'.
				if(packetresult.Action == "voi autocomplete")
					ac = JsonConvert.DeserializeObject<WSVOIAutoComplete>(packetresult.JSONData);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return ac;
			}

		/// <summary>
		/// Requests Dashboard info
		/// </summary>
		/// <param name="echoparams"></param>
		public void RequestDashboardInfo(Dictionary<String, String> parameters = null)
			{
			try
				{
				// Fire-and-forget; a 'dashboard info' reply with a body is raised as
				// OnDashboardInfo.
				WSPacket packet = new WSPacket(parameters);
				packet.Action = "get dashboard info";
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Add the vub to the voi database
		/// </summary>
		/// <param name="vehicle"></param>
		/// <param name="echoparams"></param>
		public void AddVOI(String DatabaseGUID, WSVOI vehicle, Dictionary<String, String> echoparams = null)
			{
			// Wraps one vehicle in a list and sends it as an add request without waiting for a
			// reply.
			String action = "add voi";
			List<WSVOI> l = new List<WSVOI>();
			l.Add(vehicle);
			AddUpdateVOI(action, DatabaseGUID, l, echoparams);
			}

		/// <summary>
		/// Add list of vois to voi database
		/// </summary>
		/// <param name="vehicles"></param>
		/// <param name="echoparams"></param>
		public void AddVOI(String DatabaseGUID, List<WSVOI> vehicles, Dictionary<String, String> echoparams = null)
			{
			String action = "add voi";
			AddUpdateVOI(action, DatabaseGUID, vehicles, echoparams);
			}

		/// <summary>
		/// Update a voi in the voi database
		/// </summary>
		/// <param name="vehicle"></param>
		/// <param name="echoparams"></param>
		public void UpdateVOI(String DatabaseGUID, WSVOI vehicle, Dictionary<String, String> echoparams = null)
			{
			// Wraps one vehicle in a list and sends it as an update request without waiting for a
			// reply.
			String action = "update voi";
			List<WSVOI> l = new List<WSVOI>();
			l.Add(vehicle);
			AddUpdateVOI(action, DatabaseGUID, l, echoparams);
			}

		/// <summary>
		/// Update list of vois to voi database
		/// </summary>
		/// <param name="vehicles"></param>
		/// <param name="echoparams"></param>
		public void UpdateVOI(String DatabaseGUID, List<WSVOI> vehicles, Dictionary<String, String> echoparams = null)
			{
			String action = "update voi";
			AddUpdateVOI(action, DatabaseGUID, vehicles, echoparams);
			}

		/// <summary>
		/// Internal function to add an update the voi database
		/// </summary>
		/// <param name="action"></param>
		/// <param name="vehicles"></param>
		/// <param name="echoparams"></param>
		protected void AddUpdateVOI(String action, String DatabaseGUID, List<WSVOI> vehicles, Dictionary<String, String> echoparams = null)
			{
			try
				{
				WSVOIUpdateRequest vuprs = new WSVOIUpdateRequest();
				vuprs.DatabaseGUID = DatabaseGUID;
				// The caller's list is assigned, not copied, but it is serialised before this
				// method returns, so later changes do not affect what was sent.
				vuprs.VOIList = vehicles;

				WSPacket packet = new WSPacket(echoparams);
				packet.Action = action;
				String jsonpacket = JsonConvert.SerializeObject(vuprs);
				packet.JSONData = jsonpacket.ToString();
				// No reply is awaited; a reply without a synchronisation id is handled through the
				// handler table if its action has an entry.
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		/// <summary>
		/// Delete the vehicle with the specified vely in the voi database
		/// </summary>
		/// <param name="vehicleid"></param>
		/// <param name="echoparams"></param>
		protected void DeleteVOI(String DatabaseGUID, Int64 vehicleid, Dictionary<String, String> echoparams = null)
			{
			// The argument order here (GUID first, then ids) differs from the public DeleteVOI
			// overloads that take WSVOI objects.
			List<Int64> l = new List<Int64>();
			l.Add(vehicleid);
			DeleteVOI(DatabaseGUID, l, echoparams);
			}

		/// <summary>
		/// Delete the vehicles with the specified ids in the voi database
		/// </summary>
		/// <param name="vehicleids"></param>
		/// <param name="echoparams"></param>
		protected void DeleteVOI(String DatabaseGUID, List<Int64> vehicleids, Dictionary<String, String> echoparams = null)
			{
			try
				{
				WSVOIUpdateRequest vuprs = new WSVOIUpdateRequest();
				vuprs.DatabaseGUID = DatabaseGUID;
				// Only the ids go to the server, under the 'delete voi' action also used by the
				// synchronous DeleteVOI.
				vuprs.VOIDeleteDatabaseIDs = vehicleids;

				WSPacket packet = new WSPacket(echoparams);
				packet.Action = "delete voi";
				String jsonpacket = JsonConvert.SerializeObject(vuprs);
				packet.JSONData = jsonpacket.ToString();
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}


		#endregion

		#region Permission Functions

		/// <summary>
		/// Returns true if the current user has access to the specified function
		/// </summary>
		public Boolean CheckUserPermission(String permission)
			{
			// With no session every check fails.
			if(SessionDetails == null)
				return false;
			// A super admin passes every check without the permission list being read.
			if(SessionDetails.IsSuperAdmin == true)
				return true;

			// Exact match first. Permissions must be non-null once a session exists, because
			// Exists on a null list throws out of this method.
			Boolean ok = SessionDetails.Permissions.Exists(delegate (String p)
			{
				return p == permission;
			});

			if(!ok)
				{
				// Falls back to a prefix match; for example if the list holds 'sites.edit', asking
				// for 'sites' succeeds, but asking for 'sites.edit.all' fails. An empty argument
				// matches any entry, so it succeeds whenever the list is not empty.
				ok = SessionDetails.Permissions.Exists(delegate (String p)
				{
					return p.StartsWith(permission);
				});
				}

			return ok;
			}

		#endregion

		#region Server Configuration Functions

		/// <summary>
		/// Sets the server configuration
		/// </summary>
		/// <param name="config"></param>
		/// <param name="echoparams"></param>
		public void UpdateServerConfiguration(WSServerConfiguration config, Dictionary<String, String> echoparams = null)
			{
			try
				{
				// Fire-and-forget; no reply is awaited here.
				WSPacket packet = new WSPacket(echoparams);
				packet.Action = "update server configuration";
				String jsonpacket = JsonConvert.SerializeObject(config);
				packet.JSONData = jsonpacket.ToString();
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}
			}

		#endregion

		#region Login / Password / Create Functions

		/// <summary>
		/// Checks whether the username is available
		/// </summary>
		/// <param name="username"></param>
		/// <returns>Returns true if the username is not in use</returns>
		public Boolean CheckUsernameAvailability(String username, String GUID)
			{
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "check username";
				// ClientGUID and Username both go as parameters; there is no JSON body.
				packet.Parameters.Add("ClientGUID", GUID);
				packet.Parameters.Add("Username", username);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				if(packetresult.GetParameter("status", null) == "ok")
					{
					// A value of true in any letter case means available. A missing NameAvailable
					// parameter makes ToLower throw, which the catch turns into false.
					if(packetresult.GetParameter("NameAvailable", null).ToLower() == "true")
						return true;
					else
						return false;
					}
				else
					return false;

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			// Reached only after an exception.
			return false;
			}

		/// <summary>
		/// Resets (through email) the users passwords
		/// </summary>
		/// <param name="username"></param>
		/// <returns></returns>
		public WSStatusMessage ResetPassword(String username)
			{
			WSStatusMessage status = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknown error occurred");
			try
				{
				// Create the reset packet
				WSPacket packet = new WSPacket(null);
				packet.Action = "reset password";
				packet.Parameters.Add("Username", username);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);

				// The server's message is copied before the status is judged, so it is returned in
				// both outcomes.
				status.Message = packetresult.GetParameter("Message", null);
				if(packetresult.GetParameter("status", null) == "ok")
					{
					// Success needs both an ok status and EmailSent equal to true in any letter
					// case; a missing EmailSent throws and ends in the catch.
					if(packetresult.GetParameter("EmailSent", null).ToLower() == "true")
						{
						status.Status = WSStatusMessage.STATUS_OK;
						}
					else
						{
						status.Status = WSStatusMessage.STATUS_ERROR;
						}
					}
				else
					{
					status.Status = WSStatusMessage.STATUS_ERROR;
					}
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				// On exception the status carries the exception text instead.
				status.Status = WSStatusMessage.STATUS_ERROR;
				status.Message = excp.Message;
				}

			return status;
			}


		/// <summary>
		/// Register a new user
		/// </summary>
		/// <param name="user"></param>
		/// <returns>Returns true if the username is not in use</returns>
		public WSPacket RegisterNewUser(WSUser user)
			{
			// Create a default error packet
			WSPacket packet = new WSPacket(null);
			// The fallback packet starts out marked error and is returned unless the server
			// answers with a register new user reply.
			packet.SetParameter("status", "error");
			try
				{
				String jsonpacket;

				WSPacket newregisterpacket = new WSPacket(null);
				newregisterpacket.Action = "register new user";
				jsonpacket = JsonConvert.SerializeObject(user);
				newregisterpacket.JSONData = jsonpacket.ToString();

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(newregisterpacket);
				if(packetresult != null)
					{
					// A reply with any other action is ignored, leaving the fallback packet, still
					// marked error, as the result.
					if(packetresult.Action == "register new user")
						{
						packet = packetresult;
						}
					}
				else
					{
					// A null reply means the wait ended without an answer, by timeout or a closed
					// connection.
					packet.SetParameter("status", "error");
					packet.SetParameter("Message", "Timeout waiting for response from server.");
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				packet.SetParameter("status", "error");
				packet.SetParameter("Message", "An error occured during registration: " + excp.Message);
				}

			return packet;
			}

		/// <summary>
		/// Updates the password of a user
		/// </summary>
		/// <param name="Username"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public WSStatusMessage UpdatePassword(String password)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknown error occurred");
			try
				{

				WSPacket packet = new WSPacket(null);
				packet.Action = "change password";
				// Only the new password is sent; no username is included.
				packet.Parameters.Add("Password", password);

				// Send the packet and wait for response
				WSPacket packetresult = this.SendAndWaitForSynchronisedPacket(packet);
				// The default is replaced only when the status is ok and the action is 'status
				// message'.
				if(packetresult.GetParameter("status", null) == "ok")
					{
					if(packetresult.Action == "status message")
						{
						message = JsonConvert.DeserializeObject<WSStatusMessage>(packetresult.JSONData);
						}
					}
				else
					message.Status = WSStatusMessage.STATUS_ERROR;
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Get list of sites which the user can run searches on
		/// </summary>
		/// <returns></returns>
		public WSStatusMessage GetSearchableSites(Dictionary<String, String> parameters = null)
			{
			WSStatusMessage message = new WSStatusMessage(WSStatusMessage.STATUS_ERROR, "Unknown error occurred");
			try
				{
				WSPacket packet = new WSPacket(null);
				// Fire-and-forget; the site details arrive later as OnSearchableSitesReturned
				// through ProcessSearchableSiteDetails.
				packet.Action = "get searchable site details";
				Send(packet, WebSocketMessageType.Text, true, CancellationToken.None);
				// OK here means only that Send returned. Because Send catches its own failures, a
				// failed send also reports OK.
				message.Status = WSStatusMessage.STATUS_OK;
				message.Message = "Success";
				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return message;
			}

		/// <summary>
		/// Get the audit objects from the server
		/// </summary>
		/// <param name="aor"></param>
		/// <returns></returns>
		public WSAuditObjectResults GetAuditObjects(WSAuditObjectRequest aor)
			{
			WSAuditObjectResults resutls = null;
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "get audit objects";
				string json = JsonConvert.SerializeObject(aor);
				packet.JSONData = json.ToString();

				WSPacket result = this.SendAndWaitForSynchronisedPacket(packet);
				// Both the ok status and the 'audit objects' action are required before decoding;
				// otherwise null is returned.
				if(result.GetParameter("status", null) == "ok")
					{
					if(result.Action == "audit objects")
						resutls = JsonConvert.DeserializeObject<WSAuditObjectResults>(result.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return resutls;
			}

		/// <summary>
		/// Get detection stats for cameras
		/// </summary>
		/// <param name="csr"></param>
		/// <returns></returns>
		public WSCameraStatisticsForSitesResult GetCameraStatistics(WSCameraStatisticsRequest csr)
			{
			WSCameraStatisticsForSitesResult results = null;
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "get camera statistics";
				string json = JsonConvert.SerializeObject(csr);
				packet.JSONData = json.ToString();

				WSPacket result = this.SendAndWaitForSynchronisedPacket(packet);
				// Both the ok status and the 'camera statistics' action are required before
				// decoding.
				if(result.GetParameter("status", null) == "ok")
					{
					if(result.Action == "camera statistics")
						results = JsonConvert.DeserializeObject<WSCameraStatisticsForSitesResult>(result.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return results;
			}

		/// <summary>
		/// Run a report and get the results
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
		public WSReportResponse RunReport(WSReportRequest req)
			{
			WSReportResponse results = null;
			try
				{
				WSPacket packet = new WSPacket(null);
				packet.Action = "report request";
				string json = JsonConvert.SerializeObject(req);
				packet.JSONData = json.ToString();

				WSPacket result = this.SendAndWaitForSynchronisedPacket(packet);
				// Decoded only when the status is ok and the reply action is 'report result'.
				if(result.GetParameter("status", null) == "ok")
					{
					if(result.Action == "report result")
						results = JsonConvert.DeserializeObject<WSReportResponse>(result.JSONData);
					}

				}
			catch(Exception excp)
				{
				if(OnException != null)
					OnException(excp);
				}

			return results;
			}


		#endregion

		#region EventHandlers

		/// <summary>
		/// Handles event generated when connection to server is lost
		/// </summary>
		/// <param name="packet"></param>
		public delegate void OnConnectionClosedHandler(WSPacket packet);
		/// <summary>
		/// Raised from Mainloop with a null packet once the receive loop stops, whether by
		/// Disconnect, a close frame or a send failure.
		/// </summary>
		public event OnConnectionClosedHandler OnConnectionClosed;

		/// <summary>
		/// Handles event generated the result of a login attempt is received
		/// </summary>
		/// <param name="status"></param>
		/// <param name="message"></param>
		/// <param name="priv"></param>
		/// <returns></returns>
		public delegate void OnLoginCompleteHandler(String status, String message, WSSessionDetails sessiondetails);
		/// <summary>
		/// Raised only for login status messages that arrive without a synchronisation id; the
		/// reply to Login is consumed by the waiting call instead.
		/// </summary>
		public event OnLoginCompleteHandler OnLoginComplete;

		/// <summary>
		/// Handles event generated the result of a logout attempt is received
		/// </summary>
		/// <param name="status"></param>
		/// <param name="message"></param>
		/// <param name="priv"></param>
		/// <returns></returns>
		public delegate void OnLogoutCompleteHandler(String status, String message, WSSessionDetails sessiondetails);
		/// <summary>
		/// Handlers see the ending session, which is cleared right after they return.
		/// </summary>
		public event OnLogoutCompleteHandler OnLogoutComplete;

		/// <summary>
		/// Handles event generated when search results arrive from the server
		/// </summary>
		/// <param name="results"></param>
		/// <param name="paramaters"></param>
		public delegate void OnSearchResultReceivedHandler(WSVehicleSearchResult results, Dictionary<String, String> paramaters);
		/// <summary>
		/// Raised on a message-processing thread for each search result packet whose status is ok.
		/// </summary>
		public event OnSearchResultReceivedHandler OnSearchResultReceived;

		/// <summary>
		/// Handles event generated when a detection image arrives from the server
		/// </summary>
		/// <param name="image"></param>
		/// <param name="paramaters"></param>
		public delegate void OnDetectionImageReceivedHandler(WSVehicleDetectionImage image, Dictionary<String, String> paramaters);
		public event OnDetectionImageReceivedHandler OnDetectionImageReceived;

		/// <summary>
		/// Handles event generated when a site list result arrive from the server
		/// </summary>
		/// <param name="sites"></param>
		/// <param name="paramaters"></param>
		public delegate void OnSiteListReceivedHandler(WSSiteListResult sites, Dictionary<String, String> paramaters);
		public event OnSiteListReceivedHandler OnSiteListReceived;

		/// <summary>
		/// Handles event generated when a clone list result arrive from the server
		/// </summary>
		/// <param name="clones"></param>
		/// <param name="paramaters"></param>
		public delegate void OnCloneListReceivedHandler(WSCloneListResult clones, Dictionary<String, String> paramaters);
		public event OnCloneListReceivedHandler OnCloneListReceived;

		/// <summary>
		/// Handles event generated when a user list result arrive from the server
		/// </summary>
		/// <param name="clones"></param>
		/// <param name="paramaters"></param>
		public delegate void OnUserListReceivedHandler(WSUserList users, Dictionary<String, String> paramaters);
		/// <summary>
		/// Serves both the plain and the filtered user list replies.
		/// </summary>
		public event OnUserListReceivedHandler OnUserListReceived;

		/// <summary>
		/// Handles event generated when a user group list result arrive from the server
		/// </summary>
		/// <param name="groups"></param>
		/// <param name="paramaters"></param>
		public delegate void OnUserGroupListReceivedHandler(WSUserGroupList groups, Dictionary<String, String> paramaters);
		public event OnUserGroupListReceivedHandler OnUserGroupListReceived;

		/// <summary>
		/// Handles event generated when a vehicle of intrerest database list result is received from the server
		/// </summary>
		/// <param name="databases"></param>
		/// <param name="paramaters"></param>
		public delegate void OnVOIDatabaseListReceivedHandler(WSVOIDatabaseList databases, Dictionary<String, String> paramaters);
		public event OnVOIDatabaseListReceivedHandler OnVOIDatabaseListReceived;

		/// <summary>
		/// Handles event generated when an exception is encountered in the vault connection class
		/// </summary>
		/// <param name="excp"></param>
		public delegate void OnExceptionHandler(Exception excp);
		/// <summary>
		/// Raised from caller threads, the receive thread and message threads alike, so handlers
		/// run on whichever thread caught the error.
		/// </summary>
		public event OnExceptionHandler OnException;

		/// <summary>
		/// Handles event generated when a status message packet has been received
		/// </summary>
		/// <param name="status"></param>
		/// <param name="paramaters"></param>
		public delegate void OnStatusHandler(WSStatusMessage status, Dictionary<String, String> paramaters);
		/// <summary>
		/// Raised for 'status message' packets without a synchronisation id, such as replies to
		/// fire-and-forget user updates.
		/// </summary>
		public event OnStatusHandler OnStatus;

		/// <summary>
		/// Handles the event geneated when vault is sending dashboard results
		/// </summary>
		/// <param name="dashboardinfo"></param>
		/// <param name="paramaters"></param>
		public delegate void OnDashboardInfoHandler(WSDashboardResults dashboardinfo, Dictionary<String, String> paramaters);
		public event OnDashboardInfoHandler OnDashboardInfo;

		/// <summary>
		/// Handles the event generated when vault is sending server configuration
		/// </summary>
		/// <param name="config"></param>
		/// <param name="paramaters"></param>
		public delegate void OnServerConfigurationHandler(WSServerConfiguration config, Dictionary<String, String> paramaters);
		public event OnServerConfigurationHandler OnServerConfiguration;

		/// <summary>
		/// Handler for 'searchable site details' replies, which GetSearchableSites triggers; it
		/// receives the decoded sites and the reply's parameters.
		/// </summary>
		public delegate void OnSearchableSitesReturnedHandler(WSSearchableSites sites, Dictionary<String, String> paramaters);
		public event OnSearchableSitesReturnedHandler OnSearchableSitesReturned;


		#endregion
		}
	}
