/*
 * Holds one web session's state: a new GUID, start and last-activity times, and a status that
 * starts as Active. Shutdown records why the session ended and then raises SessionEnding.
 */
using System;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
	public class WebSessionConnection
	{
		public enum SessionStatusEnum
		{
			Unknown,
			Active,
			TimedOut,
			Replaced,
			LoggedOut
		}

		public SessionStatusEnum Status { get; protected set; }
		public DateTime ConnectionStartTime { get; protected set; }
		public DateTime LastActivity { get; protected set; }
		public string SessionGUID { get; protected set; }
		public Database.SessionDetails CurrentSession = null;

		public WebSessionConnection()
		{
			ConnectionStartTime = DateTime.Now;
			LastActivity = DateTime.Now;
			Status = SessionStatusEnum.Active;
			SessionGUID = Guid.NewGuid().ToString();
		}

		public void UpdateActivityTime()
		{
			LastActivity = DateTime.Now;
			// Any recorded end status such as TimedOut is overwritten here, so a touched session
			// becomes Active again.
			Status = SessionStatusEnum.Active;
		}

		public delegate void SessionEndingHandler();
		public event SessionEndingHandler SessionEnding;

		public void Shutdown(SessionStatusEnum status)
		{
			Status = status;
			SessionEnding?.Invoke();
		}
	}
}
