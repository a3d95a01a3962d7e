/*
 * Declares the JSON messages used to check detections of vehicles of interest. VOIAutoComplete
 * collects the suggestion values for one list, keyed by its numeric ID.
 * VOIDetectionVerificationClass is the main record: it links a VOI to a detection and holds a
 * status, the detection's details, the verifying user, alert timing and any further VOI entries
 * matched. VOIVerificationResponseClass carries a command back to the requester, together with an
 * optional delay. Fields and properties are serialized alike, since each one is marked with
 * JsonProperty.
 */
using ObvoBex.WebClient.Types;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;

using static ObvoBex.WebClient.Types.WSDefaults;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// Every key is Required.Always, so JSON missing any of the seven keys fails to deserialize.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VOIAutoComplete
    {
        [JsonProperty(PropertyName = "VOIDatabaseID", Required = Required.Always)]
        public long VOIDatabaseID { get; set; }

        [JsonProperty(PropertyName = "VehicleMake", Required = Required.Always)]
        public List<string> VehicleMake { get; set; }

        [JsonProperty(PropertyName = "VehicleModel", Required = Required.Always)]
        public List<string> VehicleModel { get; set; }

        [JsonProperty(PropertyName = "VehicleColour", Required = Required.Always)]
        public List<string> VehicleColour { get; set; }

        [JsonProperty(PropertyName = "VehicleType", Required = Required.Always)]
        public List<string> VehicleType { get; set; }

        [JsonProperty(PropertyName = "CrimeType", Required = Required.Always)]
        public List<string> CrimeType { get; set; }

        [JsonProperty(PropertyName = "VOIVerificationStates", Required = Required.Always)]
        public List<string> VOIVerificationStates { get; set; }

        /// <summary>
        /// VOIVerificationStates is left null here and must be assigned before serializing, since
        /// Required.Always rejects a null value.
        /// </summary>
        public VOIAutoComplete()
        {
            VOIDatabaseID = 0;
            VehicleMake = new List<string>();
            VehicleModel = new List<string>();
            VehicleColour = new List<string>();
            VehicleType = new List<string>();
            CrimeType = new List<string>();
        }
    }

    /// <summary>
    /// A detection snapshot with no required keys: missing values keep their defaults, null for the
    /// strings and arrays, 0 for the coordinates and DateTime.MinValue for the times. Newtonsoft
    /// writes the byte arrays as base64 strings.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VOIDetectionVerificationDetailsClass
    {
        [JsonProperty(PropertyName = "NumberPlate")]
        public string NumberPlate;
        [JsonProperty(PropertyName = "Latitude")]
        public float Latitude;
        [JsonProperty(PropertyName = "Longitude")]
        public float Longitude;
        [JsonProperty(PropertyName = "DetectionTime")]
        public DateTime DetectionTime;
        [JsonProperty(PropertyName = "CameraID")]
        public string CameraID;
        [JsonProperty(PropertyName = "CameraName")]
        public string CameraName;
        [JsonProperty(PropertyName = "PlateImageJPG")]
        public byte[] PlateImageJPG;
        [JsonProperty(PropertyName = "NumberPlateRect")]
        public string NumberPlateRect;
        [JsonProperty(PropertyName = "VehicleRect")]
        public string VehicleRect;
        [JsonProperty(PropertyName = "FrameJPG")]
        public byte[] FrameJPG;
        [JsonProperty(PropertyName = "VerificationTime")]
        public DateTime VerificationTime;
    }

    /// <summary>
    /// Who verified a detection. The field Username goes to JSON under the key "UserName".
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VerifidByDetailsClass
    {
        [JsonProperty(PropertyName = "UserID")]
        public long UserID;
        [JsonProperty(PropertyName = "UserName")]
        public string Username;
        [JsonProperty(PropertyName = "FullName")]
        public string FullName;
        [JsonProperty(PropertyName = "Email")]
        public string Email;
        [JsonProperty(PropertyName = "Telephone")]
        public string Telephone;
        [JsonProperty(PropertyName = "Organisation")]
        public string Organisation;
    }

    /// <summary>
    /// One further matched VOI, identified by its ID together with the GUID of the list it belongs
    /// to.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VOIDetectionVerificationAddtionalVOIEntry
    {
        [JsonProperty(PropertyName = "VOI_ID")]
        public long VOI_ID;
        [JsonProperty(PropertyName = "DatabaseGUID")]
        public string DatabaseGUID;
    }

    /// <summary>
    /// Connects a VOI to one detection and to the state of its verification; nested objects stay
    /// null until set, while the list, time and status receive defaults in the constructor.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VOIDetectionVerificationClass
    {
        [JsonProperty(PropertyName = "VOI", Required = Required.Default)]
        public VOI VOI;

        [JsonProperty(PropertyName = "VerificationStatus", Required = Required.Default)]
        public VerificationStatusEnum VerificationStatus { get; set; }

        [JsonProperty(PropertyName = "VOIDetectionGUID", Required = Required.Default)]
        public string VOIDetectionGUID { get; set; }

        [JsonProperty(PropertyName = "VOIDetectionDatabaseID", Required = Required.Default)]
        public long VOIDetectionDatabaseID { get; set; }

        [JsonProperty(PropertyName = "VerifiedBy", Required = Required.Default)]
        public VerifidByDetailsClass VerifiedByDetails;

        [JsonProperty(PropertyName = "VOIDetectionVerificationDetails", Required = Required.Default)]
        public VOIDetectionVerificationDetailsClass VOIDetectionVerificationDetails;

        [JsonProperty(PropertyName = "NotificationAlertGUID", Required = Required.Default)]
        public string NotificationAlertGUID { get; set; }

        [JsonProperty(PropertyName = "AutomaticNotificationTime", Required = Required.Default)]
        public DateTime AutomaticNotificationTime;

        [JsonProperty(PropertyName = "VOIDatabaseGUID", Required = Required.Default)]
        public string VOIDatabaseGUID { get; set; }

        [JsonProperty(PropertyName = "AdditionalVOIList", Required = Required.Default)]
        public List<VOIDetectionVerificationAddtionalVOIEntry> AdditionalVOIList;

        public VOIDetectionVerificationClass()
        {
            // Uses UNSET_DATETIME, imported statically from WSDefaults, rather than DateTime's
            // default, to mark that no automatic notification time has been set.
            AutomaticNotificationTime = UNSET_DATETIME;
            // A new record starts as Pending until a verification result is set.
            VerificationStatus = VerificationStatusEnum.Pending;
            // Starts empty so matched entries can be added without a null check.
            AdditionalVOIList = new List<VOIDetectionVerificationAddtionalVOIEntry>();
        }
    }

    /// <summary>
    /// The reply to a verification request; Command must be present.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VOIVerificationResponseClass
    {
        [JsonProperty(PropertyName = "Command", Required = Required.Always)]
        public string Command { get; set; }

        /// <summary>
        /// The property's name differs from its JSON key, and only the key "DelayRequestInSeconds"
        /// counts on the wire; when it is absent the value is 0.
        /// </summary>
        [JsonProperty(PropertyName = "DelayRequestInSeconds", Required = Required.Default)]
        public int DeleayRequestInSeconds { get; set; }
    }
}
