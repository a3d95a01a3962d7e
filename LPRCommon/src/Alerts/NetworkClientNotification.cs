/*
 * A serializable message that a data server sends to popup clients. NotificationStatus holds one
 * of the static status strings, and the other fields carry the vehicle, detection, display hints
 * and verification details for that status. CreationDateTime, AutomaticNotificationTime and
 * NotificationTimeOut track a deadline that the set and reset methods move. Callback is excluded
 * from serialization, so a received copy never carries one.
 */
using System;
using System.Runtime.Serialization;

using LPRCommon.Database;
using ObvoBex.WebClient.Types;

namespace LPRCommon.Alerts
{
    [Serializable]
    public class NetworkClientNotification
	{
		/// <summary>
		/// Receivers compare these strings with NotificationStatus. The client lower-cases the
		/// status only for the PING test and matches the others exactly.
		/// </summary>
		public static string NEW = "new";
		public static string VERIFYUPDATE = "verifyupdate";
		public static string PING = "ping";
		public static string CHECKPLATE = "checkplate";
		public static string CHECKPLATE_REMOVE = "checkplate_remove";
		public static string CONNECTION_INIT = "connection_init";
		public static string EXTEND_VERIFICATION_TIME = "extend_verification_time";
        public static string VERIFICATION_TIME_CHANGED = "verification_time_changed";

        public enum ImageVerification { Unknown, Correct, Incorrect };

		/// <summary>
		/// Set once, in the constructor, and used as the base for SetAutomaticNotificationDelay.
		/// </summary>
		protected DateTime CreationDateTime;
		protected DateTime AutomaticNotificationTime;

		public string NotificationStatus;
		public VehicleOfInterest VOI;
		public DetectionResult Detection;
		public bool PlaySound;

		public bool BringWindowToFront;
		public bool FlashBackground;

		public bool VerificationRequired;
		public string VerificationNotification;

		public int AudioVisualTimeout;

		public VehicleVerificationDetails VVD;
		public string VerificationStatus;

		/// <summary>
		/// OptionalField lets BinaryFormatter read a stream that lacks this field, which then keeps
		/// its default value.
		/// </summary>
		[OptionalField]
		public string NumberPlate;

		[OptionalField]
		public ImageVerification IsImageVerified;

		[OptionalField]
		public int NotificationTimeOut; // Time in seconds that the notificaiton is allowed to be open.

		/// <summary>
		/// Not serialized, so it is null on every deserialized notification until the receiver
		/// assigns one.
		/// </summary>
		[NonSerialized]
		public Action<PopupNotificationProcessor.PlateImageVerificationState, long, int> Callback;

		public NetworkClientNotification()
		{
			NotificationStatus = "";
			VOI = null;
			Detection = null;

			VerificationRequired = false;
			VerificationNotification = "";
			VerificationStatus = "na";
			CreationDateTime = DateTime.Now;
			AutomaticNotificationTime = WSDefaults.UNSET_DATETIME;
			NumberPlate = null;
			IsImageVerified = ImageVerification.Unknown;
			// -1 marks that no timeout has been set.
			NotificationTimeOut = -1;
			Callback = null;
		}

		/// <summary>
		/// Counts from creation, not from now. Created at 10:00:00 with seconds 30, the time is
		/// 10:00:30 and the timeout is 30.
		/// </summary>
		public void SetAutomaticNotificationDelay(int seconds)
		{
			AutomaticNotificationTime = CreationDateTime.AddSeconds(seconds);
			NotificationTimeOut = seconds;
		}

		/// <summary>
		/// Leaves NotificationTimeOut unchanged, so a later ResetAutomaticNotification uses the
		/// earlier timeout.
		/// </summary>
		public void SetAutomaticNotificationTime(DateTime time)
		{
			AutomaticNotificationTime = time;
		}

		public void ResetAutomaticNotification()
		{
			// Restarts the stored timeout from the current time. With the default -1 this lands
			// one second in the past.
			AutomaticNotificationTime = DateTime.Now.AddSeconds(NotificationTimeOut);
		}

		public DateTime GetAutomaticNotificationTime()
		{
			return AutomaticNotificationTime;
		}
	}
}
