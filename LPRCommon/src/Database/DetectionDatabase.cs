/*
 * Plain data carriers passed between parts of the plate recognition system: a user record whose
 * permission flags live in one string of '0' and '1' characters, search query and result
 * containers, autocomplete lists, per-camera read counts and vehicle-of-interest detection rows.
 * UserDetails is the only type with real logic. GetPermissionIndex maps each permission enum value
 * to a fixed character position, and SetPermission, GetPermission and the Can... helpers all read
 * or write that string through it. Most classes are marked [Serializable], and their constructors
 * give list fields empty lists so callers can add items without null checks. Fields marked
 * [OptionalField] may be absent from a serialized stream without breaking deserialization.
 */
using LPRCommon.Database;
using LPRCommon.Types;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace LPRCommon.Database
{
	[Serializable]
	public class UserDetails
	{
		public int ID;
		public string Username;
		public string Password;
		public string Fullname;
		public string Email;
		public Boolean Deleted;
		public Boolean Active;
		/// <summary>
		/// One character per permission, at the position GetPermissionIndex gives. A '1' grants the
		/// permission; any other character, or a position past the end of the string, denies it.
		/// </summary>
		public string Permissions;
		public string TelephoneNumber;
		public Boolean IsSeldelorRegistered;
		public string Pin;

		public UserDetails()
		{
			this.ID = -1;
			this.Username = "";
			this.Password = "";
			this.Fullname = "";
			this.Email = "";
			this.Deleted = false;
			this.Active = true;
			// The default is 49 '0' characters, so every mapped position (0 to 45) already exists
			// and is denied until SetPermission turns it on.
			this.Permissions = "0000000000000000000000000000000000000000000000000";
			this.TelephoneNumber = "";
			this.IsSeldelorRegistered = false;
			this.Pin = "";
		}

		/// <summary>
		/// Fixed table from enum value to character position. The positions are baked into every
		/// Permissions string, so renumbering a case would reassign flags already held in existing
		/// strings. An enum value with no case returns -1, which SetPermission ignores and
		/// GetPermission reports as denied.
		/// </summary>
		protected int GetPermissionIndex(DetectionDatabase.PermissionEnum permission)
		{
			int index = -1;
			switch (permission)
			{
				case DetectionDatabase.PermissionEnum.GetSearchResults:
					index = 0;
					break;
				case DetectionDatabase.PermissionEnum.GetFrameImage:
					index = 1;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList:
					index = 2;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L1:
					index = 3;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L2:
					index = 4;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L3:
					index = 5;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L4:
					index = 6;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_Resident:
					index = 7;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList:
					index = 8;
					break;
				case DetectionDatabase.PermissionEnum.GetNotificationList:
					index = 9;
					break;
				case DetectionDatabase.PermissionEnum.UpdateNotification:
					index = 10;
					break;
				case DetectionDatabase.PermissionEnum.VerifyDetection:
					index = 11;
					break;
				case DetectionDatabase.PermissionEnum.UpdateExternalVOIListEntries:
					index = 12;
					break;
				case DetectionDatabase.PermissionEnum.GetUserList:
					index = 13;
					break;
				case DetectionDatabase.PermissionEnum.UpdateUser:
					index = 14;
					break;
				case DetectionDatabase.PermissionEnum.RecordDetections:
					index = 15;
					break;
				case DetectionDatabase.PermissionEnum.ReceiveAlerts:
					index = 16;
					break;
				case DetectionDatabase.PermissionEnum.GetExternalVOIListEntries:
					index = 17;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L1:
					index = 18;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L2:
					index = 19;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L3:
					index = 20;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L4:
					index = 21;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_Resident:
					index = 22;
					break;
				case DetectionDatabase.PermissionEnum.UpdateMailTemplates:
					index = 23;
					break;
				case DetectionDatabase.PermissionEnum.UpdateContacts:
					index = 24;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L5:
					index = 25;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L6:
					index = 26;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L7:
					index = 27;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L8:
					index = 28;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L9:
					index = 29;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L10:
					index = 30;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L5:
					index = 31;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L6:
					index = 32;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L7:
					index = 33;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L8:
					index = 34;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L9:
					index = 35;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L10:
					index = 36;
					break;
				case DetectionDatabase.PermissionEnum.GetVOIList_L0:
					index = 37;
					break;
				case DetectionDatabase.PermissionEnum.UpdateVOIList_L0:
					index = 38;
					break;
				case DetectionDatabase.PermissionEnum.ViewResidentsInSearch:
					index = 39;
					break;
				case DetectionDatabase.PermissionEnum.ExportVehiclesOfInterest:
					index = 40;
					break;
				case DetectionDatabase.PermissionEnum.EncryptVehiclesOfInterest:
					index = 41;
					break;
				case DetectionDatabase.PermissionEnum.DataServerMonitor:
					index = 42;
					break;
				case DetectionDatabase.PermissionEnum.ReportRequest:
					index = 43;
					break;
				case DetectionDatabase.PermissionEnum.DataServerConfigure:
					index = 44;
					break;
				case DetectionDatabase.PermissionEnum.UpdateIgnoreList:
					index = 45;
					break;
			}

			return index;
		}

		/// <summary>
		/// Copies the string, pads it with '0' up to the target position, then overwrites that one
		/// character. Example: a 10-character string with ReportRequest (index 43) enabled is
		/// padded to 43 characters and then gets '1' appended at index 43, giving length 44.
		/// </summary>
		public void SetPermission(DetectionDatabase.PermissionEnum permission, Boolean enabled)
		{
			int perm_index = GetPermissionIndex(permission);

			if (perm_index == -1) { return; }

			StringBuilder newPerms = new StringBuilder(this.Permissions);

			while (newPerms.Length <= perm_index)
			{
				newPerms.Append('0');
			}

			newPerms[perm_index] = (enabled ? '1' : '0');

			this.Permissions = newPerms.ToString();
		}

		/// <summary>
		/// Reads a single character. A string too short to reach the index reads as denied rather
		/// than throwing.
		/// </summary>
		public Boolean GetPermission(DetectionDatabase.PermissionEnum permission)
		{
			int perm_index = GetPermissionIndex(permission);

			if (perm_index == -1) { return false; }

			if (this.Permissions.Length <= perm_index) { return false; }

			return (this.Permissions[perm_index] == '1') ? true : false;
		}

		/// <summary>
		/// True if any view flag is set: the general GetVOIList, any level from L0 to L10, or
		/// Resident. Unlike CanUpdateVOI, it takes no level.
		/// </summary>
		public Boolean CanViewVOIList()
		{
			return	GetPermission(DetectionDatabase.PermissionEnum.GetVOIList) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L0) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L1) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L2) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L3) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L4) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L5) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L6) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L7) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L8) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L9) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L10) ||
					GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_Resident);
		}

		/// <summary>
		/// The general UpdateVOIList flag grants every level, even one with no case below, such as
		/// 11. Otherwise levels 0 to 10 each check their own flag, level 49 checks the Resident
		/// update flag, and any other level is denied.
		/// </summary>
		public Boolean CanUpdateVOI(int level)
		{
			if(GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList))
			{
				return true;
			}

			switch(level)
			{
				case 0:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L0);
				case 1:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L1);
				case 2:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L2);
				case 3:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L3);
				case 4:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L4);
				case 5:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L5);
				case 6:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L6);
				case 7:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L7);
				case 8:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L8);
				case 9:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L9);
				case 10:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L10);
				case 49:
					return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_Resident);
			}

			return false;
		}

		public Boolean CanUpdateIgnoreList()
		{
			return GetPermission(DetectionDatabase.PermissionEnum.UpdateIgnoreList);
		}

		/// <summary>
		/// True for any update flag at all, general or per level; CanUpdateVOI is the check for one
		/// specific level.
		/// </summary>
		public Boolean CanUpdateVOIList()
		{
			return GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L0) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L1) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L2) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L3) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L4) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L5) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L6) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L7) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L8) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L9) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L10) ||
				   GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_Resident);
		}
	}

	#region For passing back, sorting and serialising the results

	[Serializable]
	public class VehicleVerificationDetails
	{
		public long ID;
		public long DetectionID;
		public long VehicleOfInterestID;
		public long VerifiedByID;
		public DateTime VerificationTime;
		public String VerificationStatus;
		public String VOIDetectionGUID;

		/// <summary>
		/// A serialized stream without this field still deserializes, and the field then keeps
		/// default(DateTime), which is DateTime.MinValue.
		/// </summary>
		[OptionalField]
		public System.DateTime AutomaticNotificationTime;
	}
	#endregion


	#region For serializing the search parameters

	[Serializable]
	public class DBSearchParameters
	{
		public List<string> Cameras;
		public List<string> Servers;
		public DBSearchParameters()
		{
			// For serializing the search parameters
			this.Cameras = new List<string>();
			this.Servers = new List<string>();
		}
	}

	[Serializable]
	public class DBSearchQueryParameters
	{
		public DateTime Start;
		public DateTime End;
		public String NumberPlate;
		public String Color;
		public String Make;
		public Boolean UseRegularExpressions;
		public List<string> Cameras;
		public List<string> Servers;
		public int MaximumResults;
		public long DetectionDatabaseID;
		public Boolean IncludeFrame;
		public Boolean IncludeExtraFrames;
		/// <summary>
		/// Not set by the constructor, so it is null until assigned.
		/// </summary>
		public DBSearchResults SearchResults;
		/// <summary>
		/// When these two fields are absent from a serialized stream, they keep false and 0. Those
		/// match the constructor's values, which matters because formatter deserialization does not
		/// run the constructor.
		/// </summary>
		[OptionalField]
		public Boolean ExcludeResidents;
		[OptionalField]
		public int ResultsToSkip;
		public DBSearchQueryParameters()
		{
			// For serializing the search parameters
			this.Cameras = new List<string>();
			this.Servers = new List<string>();
			this.MaximumResults = 1000;
			this.DetectionDatabaseID = -1;
			this.IncludeFrame = false;
			this.IncludeExtraFrames = false;
			this.NumberPlate = "";
			this.Start = DateTime.MinValue;
			this.End = DateTime.MinValue;
			this.ExcludeResidents = false;
			this.ResultsToSkip = 0;
			this.Color = "";
			this.Make = "";
		}
	}
	#endregion


	#region For serializing the search results

	[Serializable]
	public class DBSearchResults
	{
		public List<DetectionResult> Results;
		public DBSearchResults()
		{
			this.Results = new List<DetectionResult>();
		}
	}

	#endregion

	#region For serializing the autocomplete suggestions

	[Serializable]
	public class DBAutocompleteSuggestions
	{
		public List<string> VehicleMake;
		public List<string> VehicleModel;
		public List<string> VehicleColour;
		public List<string> VehicleType;
		public List<string> CrimeType;
		public List<string> StatusType;
		/// <summary>
		/// Each category list starts empty, never null, so a caller can fill only the categories it
		/// has.
		/// </summary>
		public DBAutocompleteSuggestions()
		{
			this.VehicleMake = new List<string>();
			this.VehicleModel = new List<string>();
			this.VehicleColour = new List<string>();
			this.VehicleType = new List<string>();
			this.CrimeType = new List<string>();
			this.StatusType = new List<string>();
		}
	}

	#endregion
		
	#region Camera Statistics
	[Serializable]
	public class CameraSummaryStatistics
	{
		public string CameraName;
		public int DetectionsForLastHour;
		public int DetectionsForLast24Hours;
		public int DetectionsForLast7Days;
		public int DetectionsForLastMonth;
		public int DetectionsInDatabase;
	}

	[Serializable]
	public class CameraDetailStatistics
	{
		/// <summary>
		/// There is no constructor, so both lists are null until assigned. Each pair holds a string
		/// key and an integer read count.
		/// </summary>
		public List<KeyValuePair<string, int>> HourlyReads;
		public List<KeyValuePair<string, int>> DailyReads;
	}
	#endregion

	#region Data Server Statistics
	/// <summary>
	/// Each status is held as a preformatted string, not a number.
	/// </summary>
	public class DataServerSystemStatus
	{
		public string DatabaseStatus { get; set; }
		public string DiskUsage { get; set; }
		public string CPUUsage { get; set; }
	}
	#endregion

	#region Daily stats report classes
	public class DailyReadStats
	{
		public DateTime Date;
		public int TotalReads;
		public int AverageReads;
	}

	public class CameraReads
	{
		public string CameraName { get; set; }
		public int TotalReads { get; set; }
		/// <summary>
		/// Date is not stored. The getter builds it from the TimeSlot integer through the TimeSlot
		/// type, and the setter converts the value and overwrites TimeSlot, so Date keeps only what
		/// that integer keeps.
		/// </summary>
		public DateTime Date
		{
			get
			{
				TimeSlot t = new TimeSlot(TimeSlot);
				return t.ToDateTime();
			}
			set
			{
				TimeSlot t = new TimeSlot(value);
				TimeSlot = t.ToInt();
			}
		}
		public int AverageReads { get; set; }
		/// <summary>
		/// Backing value for Date; assigning TimeSlot directly also changes what Date returns.
		/// </summary>
		public int TimeSlot { get; set; }

		public CameraReads() { }

		/// <summary>
		/// Date is assigned through its property, so d ends up stored as a TimeSlot integer. avg
		/// defaults to 0 when omitted.
		/// </summary>
		public CameraReads(string name, DateTime d, int total, int avg = 0)
		{
			CameraName = name;
			Date = d;
			TotalReads = total;
			AverageReads = avg;
		}
	}

	public class VOIDetection
	{
		public DateTime DetectionTime { get; set; }
		public string NumberPlate { get; set; }
		public string Levels { get; set; }
		public string VerificationStatus { get; set; }
		public string VerifierName { get; set; }
		public string VerifierDetails { get; set; }
		public DateTime VerificationTime { get; set; }
		public string CameraName { get; set; }

		/// <summary>
		/// DateTime.MinValue, the value of an unset DateTime, means not verified and shows as
		/// "N/A". Any other value shows only the time of day, in the current culture's long time
		/// format.
		/// </summary>
		public string VerificationTimeStr
		{
			get
			{
				if (VerificationTime == DateTime.MinValue)
				{
					return "N/A";
				}
				return VerificationTime.ToLongTimeString();
			}
		}

		/// <summary>
		/// Turns the Levels string into a list and then into display text through two
		/// DetectionDatabase helpers, rebuilding the text on every read.
		/// </summary>
		public string LevelsStr
		{
			get
			{
				return DetectionDatabase.LevelString(DetectionDatabase.CreateLevelsList(Levels));
			}
		}
	}
	#endregion
}
