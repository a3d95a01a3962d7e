/*
 * Builds a table of brace-wrapped placeholder keys and their values for one detection, then
 * rewrites a template body by replacing every placeholder it holds. PopulateSubstituteFields
 * clears the table and fills it from the detection and the optional vehicle record, with every key
 * going through AddSubstitute. ReplaceFields then walks the table over the body and afterwards
 * runs one regex pass with caller-supplied text. The table lives on the instance, so the values
 * from the last population stay until they are cleared or replaced.
 */
using System;
using System.Collections.Generic;

namespace LPRCommon.Alerts
{
	[Serializable]
	public class SubstituteTemplateBaseClass
	{
		/// <summary>
		/// When true, AddSubstitute escapes &amp;, &lt;, &gt; and " as HTML entities before it
		/// stores a value. Set it before populating, because values that are already stored are not
		/// re-escaped.
		/// </summary>
		public bool UseURLEncoding { get; set; }

		public SubstituteTemplateBaseClass()
		{
			Substitutes = new SortedList<string, string>();
			UseURLEncoding = false;
		}

		/// <summary>
		/// Each row pairs a placeholder key, written without braces, with a display label. This
		/// class's PopulateSubstituteFields never sets NUMBERPLATEIMAGE or the FRAME keys.
		/// </summary>
		public static string[,] TemplateFields =
		{
			{"DETECTIONDATE", "Detection Date"},
			{"NUMBERPLATE", "Number Plate"},
			{"NUMBERPLATEIMAGE", "Number Plate Image"},
			{"CAMERANAME", "Camera Name"},
			{"CAMERA_ID", "Camera ID"},
			{"CAMERA_P1", "Camera Param 1"},
			{"CAMERA_P2", "Camera Param 2"},
			{"CAMERA_LAT", "Camera Latitude"},
			{"CAMERA_LONG", "Camera Longitude"},
			{"LPRSERVER", "LPR Server"},
			{"DATASERVERNAME", "Data Server Name"},

			{"FRAME", "Full Frame Image"},
			{"FRAME_HALF", "Half Frame Image"},
			{"FRAME_QUARTER", "Quarter Frame Image"},
			{"FRAMENEXT", "Full Next Frame Image"},
			{"FRAMENEXT_HALF", "Half size Next Frame Image"},
			{"FRAMENEXT_QUARTER", "Quarter size Next Frame Image"},
			{"FRAMEPREVIOUS", "Full size Previous Frame Image"},
			{"FRAMEPREVIOUS_HALF", "Half size Previous Frame Image"},
			{"FRAMEPREVIOUS_QUARTER", "Quarter size Previous Frame Image"},

			{"VOI_LEVEL", "VOI Level"},
			{"VOI_MAKE", "VOI Make"},
			{"VOI_MODEL", "VOI Model"},
			{"VOI_REPORTEDBY", "VOI Reported By"},
			{"VOI_SITENAME", "VOI Site name"},
			{"VOI_STATUSCODE", "VOI Status Code"},
			{"VOI_FEATURES", "VOI Vehicle Features"},
			{"VOI_NOTES", "VOI Notes"},
			{"VOI_CAPTUREDBY", "VOI Captured By"},
			{"VOI_CASENUMBER", "VOI Case Number"},
			{"VOI_SMSALERT", "VOI SMS Alert"},
			{"VOI_PLATESTATUS", "VOI Plate status"},
			{"VOI_COLOUR", "VOI Color"},
			{"VOI_OFFENSEDATE", "VOI Offense Date"},
			{"VOI_IOCONTACT", "VOI IO & Contact"},
			{"VOI_CRIMETYPE", "VOI Crime Type"},
			{"VOI_PRIMARYCONTACT", "VOI Primary Contact"},
			{"VOI_SECONDARYCONTACT", "VOI Secondary Contact"},

			{"RES_FIRSTNAME", "Resident First Name"},
			{"RES_SURNAME", "Resident Surname"},
			{"RES_ADDRESS", "Resident Address"},
			{"RES_TELEPHONE", "Resident Telephone"},
			{"RES_CELLPHONE", "Resident Cellphone"}
		};

		/// <summary>
		/// Holds keys that already include their braces, such as "{NUMBERPLATE}". Each key may
		/// appear only once.
		/// </summary>
		protected SortedList<string, string> Substitutes;

		public void AddSubstitute(string key, string replacement)
		{
			// A null value becomes an empty string, so a placeholder with missing data is still
			// replaced and not left in the text.
			if (replacement == null)
			{
				replacement = "";
			}
			if (UseURLEncoding)
			{
				// The & is replaced first so that the entities added next are not escaped again.
				// For example, "a<b" becomes "a&lt;b", but if & were replaced last it would become
				// "a&amp;lt;b".
				replacement = replacement.Replace("&", "&amp;");
				replacement = replacement.Replace("<", "&lt;");
				replacement = replacement.Replace(">", "&gt;");
				replacement = replacement.Replace("\"", "&quot;");
			}
			// SortedList.Add throws ArgumentException when the key is already present, so each key
			// can be added only once until the table is cleared.
			Substitutes.Add("{" + key + "}", replacement);
		}

		public void ClearSubstitutes()
		{
			Substitutes.Clear();
		}

		public void PopulateSubstituteFields(DetectionResult Result, VehicleOfInterest VOI)
		{
			// Clearing first lets the same instance be populated again without the duplicate-key
			// exception from Add.
			ClearSubstitutes();
			// Uses a 24-hour clock with zero-padded fields.
			AddSubstitute("DETECTIONDATE", Result.DetectionTime.ToString("yyyy-MM-dd HH:mm:ss"));
			AddSubstitute("NUMBERPLATE", Result.NumberPlate);
			AddSubstitute("CAMERANAME", Result.CameraName);
			AddSubstitute("CAMERA_ID", Result.CameraID);
			AddSubstitute("CAMERA_P1", Result.CameraP1);
			AddSubstitute("CAMERA_P2", Result.CameraP2);
			AddSubstitute("CAMERA_LAT", Result.Latitude.ToString());
			AddSubstitute("CAMERA_LONG", Result.Longitude.ToString());
			AddSubstitute("LPRSERVER", Result.LPRServerName);
			AddSubstitute("DATASERVERNAME", Result.DataServerName);

			if (VOI != null)
			{
				AddSubstitute("VOI_LEVEL", VOI.LevelString());
				AddSubstitute("VOI_MAKE", VOI.Make);
				AddSubstitute("VOI_MODEL", VOI.Model);
				AddSubstitute("VOI_REPORTEDBY", VOI.ReportedBy);
				AddSubstitute("VOI_SITENAME", VOI.SiteName);
				AddSubstitute("VOI_STATUSCODE", VOI.StatusCode);
				AddSubstitute("VOI_FEATURES", VOI.VehicleFeatures);
				AddSubstitute("VOI_NOTES", VOI.Notes);
				AddSubstitute("VOI_CAPTUREDBY", VOI.CapturedBy);
				AddSubstitute("VOI_CASENUMBER", VOI.CaseNo);
				AddSubstitute("VOI_PLATESTATUS", VOI.PlateStatus);
				AddSubstitute("VOI_COLOUR", VOI.Colour);
				AddSubstitute("VOI_OFFENSEDATE", VOI.DateOfOffence);
				AddSubstitute("VOI_SMSALERT", VOI.SMSAlert);
				AddSubstitute("VOI_CRIMETYPE", VOI.CrimeType);
				AddSubstitute("VOI_IOCONTACT", VOI.IOContact);
				AddSubstitute("VOI_PRIMARYCONTACT", VOI.PrimaryEmail);
				AddSubstitute("VOI_SECONDARYCONTACT", VOI.SecondaryEmail);

				AddSubstitute("RES_FIRSTNAME", VOI.ResidentFirstName);
				AddSubstitute("RES_SURNAME", VOI.ResidentSurname);
				AddSubstitute("RES_ADDRESS", VOI.ResidentAddress);
				AddSubstitute("RES_TELEPHONE", VOI.ResidentTelephone);
				AddSubstitute("RES_CELLPHONE", VOI.ResidentCellphone);
			}
			else
			{
				// Every vehicle and resident key still gets a value, so a template written for
				// matched vehicles shows this text and not a raw placeholder.
				const string UNKNOWN_VALUE = "[no vehicle information]";
				AddSubstitute("VOI_LEVEL", UNKNOWN_VALUE);
				AddSubstitute("VOI_MAKE", UNKNOWN_VALUE);
				AddSubstitute("VOI_MODEL", UNKNOWN_VALUE);
				AddSubstitute("VOI_REPORTEDBY", UNKNOWN_VALUE);
				AddSubstitute("VOI_SITENAME", UNKNOWN_VALUE);
				AddSubstitute("VOI_STATUSCODE", UNKNOWN_VALUE);
				AddSubstitute("VOI_FEATURES", UNKNOWN_VALUE);
				AddSubstitute("VOI_NOTES", UNKNOWN_VALUE);
				AddSubstitute("VOI_CAPTUREDBY", UNKNOWN_VALUE);
				AddSubstitute("VOI_CASENUMBER", UNKNOWN_VALUE);
				AddSubstitute("VOI_PLATESTATUS", UNKNOWN_VALUE);
				AddSubstitute("VOI_COLOUR", UNKNOWN_VALUE);
				AddSubstitute("VOI_OFFENSEDATE", UNKNOWN_VALUE);
				AddSubstitute("VOI_SMSALERT", UNKNOWN_VALUE);
				AddSubstitute("VOI_CRIMETYPE", UNKNOWN_VALUE);
				AddSubstitute("VOI_IOCONTACT", UNKNOWN_VALUE);
				AddSubstitute("VOI_PRIMARYCONTACT", UNKNOWN_VALUE);
				AddSubstitute("VOI_SECONDARYCONTACT", UNKNOWN_VALUE);

				AddSubstitute("RES_FIRSTNAME", UNKNOWN_VALUE);
				AddSubstitute("RES_SURNAME", UNKNOWN_VALUE);
				AddSubstitute("RES_ADDRESS", UNKNOWN_VALUE);
				AddSubstitute("RES_TELEPHONE", UNKNOWN_VALUE);
				AddSubstitute("RES_CELLPHONE", UNKNOWN_VALUE);
			}
		}

		/// <summary>
		/// Repopulates the shared table from these arguments, then applies it with the empty-string
		/// default for missingfieldcontent.
		/// </summary>
		public string ReplaceFields(string body, DetectionResult Result, VehicleOfInterest VOI)
		{
			PopulateSubstituteFields(Result, VOI);
			return ReplaceFields(body);
		}

		/// <summary>
		/// Replace the fields using the current substitute fields.  If content to insert into results
		/// is not null it replaces the bracket including content.
		/// </summary>
		/// <example>
		/// String Result = ReplaceFields(body, "[REMOVED]")
		/// </example>
		public string ReplaceFields(string body, string missingfieldcontent = "")
		{
			var Result = body;
			// Replacement follows the table's sorted key order and changes every occurrence. For
			// example, "Plate {NUMBERPLATE}" with NUMBERPLATE set to "AB12" becomes "Plate AB12".
			// A value that has already been inserted is scanned by the keys that come after it, so
			// placeholder-like text inside that value may be replaced too.
			foreach (var c in this.Substitutes)
			{
				var inj = c.Value;
				// Values added straight to the protected table can be null, and such a value is
				// inserted as an empty string.
				if (inj == null)
				{
					inj = "";
				}
				if (inj != null)
				{
					Result = Result.Replace(c.Key, inj);
				}
			}

			// Replace all remaining fields
			if (missingfieldcontent != null)
			{
				// This runs only when missingfieldcontent is not null. If the caller passes null,
				// the body is returned with only the known substitutes applied.
				Result = System.Text.RegularExpressions.Regex.Replace(Result, "\\{[^{}]*\\}", missingfieldcontent);
			}
			return Result;
		}

	}
}
