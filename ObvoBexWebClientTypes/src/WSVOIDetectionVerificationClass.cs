/*
 * Models one detection of a vehicle of interest (VOI) and its verification: plate, position, UTC
 * times, camera and JPEG images of the sighting, the verifying user, other VOI entries that also
 * matched, and GUIDs and database IDs tying it to server records. WSVOIDetectionVerificationClass
 * is the top-level object and nests one instance of each other class here, plus a WSVOI and a
 * WSSite. Every member is optional, and public fields serialize like properties because each
 * carries JsonProperty under OptIn. Wire names come from the attributes, so VerifiedByDetails
 * travels as VerifiedBy and Username as UserName. Byte arrays travel as base64, so a 30,000-byte
 * FrameJPG becomes 40,000 characters.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    /// <summary>
    /// Defines the specifics of the VOI that was detected.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVOIDetectionVerificationDetailsClass
    {
        /// <summary>
        /// Defines the numberplate that was detected.
        /// </summary>
        [JsonProperty(PropertyName = "NumberPlate", Required = Required.Default)]
        public String NumberPlate;

        /// <summary>
        /// Defines the latitude of where the detection was made.
        /// </summary>
        [JsonProperty(PropertyName = "Latitude", Required = Required.Default)]
        public Single Latitude;

        /// <summary>
        /// Defines the longitude of where the detection was made.
        /// </summary>
        [JsonProperty(PropertyName = "Longitude", Required = Required.Default)]
        public Single Longitude;

        /// <summary>
        /// Defines the time that the detection was made, the time is in terms of UTC.
        /// </summary>
        [JsonProperty(PropertyName = "DetectionTime", Required = Required.Default)]
        public DateTime DetectionTime;

        /// <summary>
        /// Defines the ID of the camera that detected the number plate.
        /// </summary>
        [JsonProperty(PropertyName = "CameraID", Required = Required.Default)]
        public String CameraID;

        /// <summary>
        /// Defines the name of the camera that detected the numberplate.
        /// </summary>
        [JsonProperty(PropertyName = "CameraName", Required = Required.Default)]
        public String CameraName;

        /// <summary>
        /// Defines the JPG of the plate image.
        /// </summary>
        [JsonProperty(PropertyName = "PlateImageJPG", Required = Required.Default)]
        public byte[] PlateImageJPG;

        /// <summary>
        /// Defines the location coordinates of the number plate within the image.
        /// </summary>
        [JsonProperty(PropertyName = "NumberPlateRect", Required = Required.Default)]
        public String NumberPlateRect;

        /// <summary>
        /// Defines the location coordinates of the vehicle within the image.
        /// </summary>
        [JsonProperty(PropertyName = "VehicleRect", Required = Required.Default)]
        public String VehicleRect;

        /// <summary>
        /// Defines the JPG of the full frame that the detection was made on.
        /// </summary>
        [JsonProperty(PropertyName = "FrameJPG", Required = Required.Default)]
        public byte[] FrameJPG;

        /// <summary>
        /// Defines the time in UTC that the verification was received.
        /// </summary>
        [JsonProperty(PropertyName = "VerificationTime", Required = Required.Default)]
        public DateTime VerificationTime;
    }

    /// <summary>
    /// Defines the details about the user that verified a VOIDetection.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVerifidByDetailsClass
    {
        /// <summary>
        /// Defines the database id of the user that verified.
        /// </summary>
        [JsonProperty(PropertyName = "UserID", Required = Required.Default)]
        public Int64 UserID;

        /// <summary>
        /// Defines the username of the user that verified.
        /// </summary>
        [JsonProperty(PropertyName = "UserName", Required = Required.Default)]
        public String Username;

        /// <summary>
        /// Defines the full name of the user that has verified.
        /// </summary>
        [JsonProperty(PropertyName = "FullName", Required = Required.Default)]
        public String FullName;

        /// <summary>
        /// Defines the email of the user that verified.
        /// </summary>
        [JsonProperty(PropertyName = "Email", Required = Required.Default)]
        public String Email;

        /// <summary>
        /// Defines the telephone number of the user that has verified.
        /// </summary>
        [JsonProperty(PropertyName = "Telephone", Required = Required.Default)]
        public String Telephone;

        /// <summary>
        /// Defines the organisation of the user that veriifed.
        /// </summary>
        [JsonProperty(PropertyName = "Organisation", Required = Required.Default)]
        public String Organisation;
    }

    /// <summary>
    /// Defines an entry containing an array of VOI entries that also matched.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVOIDetectionVerificationAddtionalVOIEntry
    {
        /// <summary>
        /// Defines the ID of the VOI on the local database.
        /// </summary>
        [JsonProperty(PropertyName = "VOI_ID", Required = Required.Default)]
        public Int64 VOI_ID;

        /// <summary>
        /// Defines the database GUID that was associated with the VOI.
        /// </summary>
        [JsonProperty(PropertyName = "DatabaseGUID", Required = Required.Default)]
        public String DatabaseGUID;
    }

    /// <summary>
    /// Defines details about a VOI that was detected.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVOIDetectionVerificationClass
    {
        /// <summary>
        /// Defines the details about the VOI that was detected.
        /// </summary>
        [JsonProperty(PropertyName = "VOI", Required = Required.Default)]
        public WSVOI VOI;

        /// <summary>
        /// Defines the details of the user that verified the VOI.
        /// </summary>
        [JsonProperty(PropertyName = "VerifiedBy", Required = Required.Default)]
        public WSVerifidByDetailsClass VerifiedByDetails;

        /// <summary>
        /// Defines details about the specific detection.
        /// </summary>
        [JsonProperty(PropertyName = "VOIDetectionVerificationDetails", Required = Required.Default)]
        public WSVOIDetectionVerificationDetailsClass VOIDetectionVerificationDetails;

        /// <summary>
        /// Defines the time automatic notification was sent in terms of UTC.
        /// </summary>
        [JsonProperty(PropertyName = "AutomaticNotificationTime", Required = Required.Default)]
        public DateTime AutomaticNotificationTime;

        /// <summary>
        /// Defines the status of the verification.
        /// </summary>
        [JsonProperty(PropertyName = "VerificationStatus", Required = Required.Default)]
        public WSDefaults.VerificationStatusEnum VerificationStatus { get; set; }

        /// <summary>
        /// Defines the site that detected the VOI.
        /// </summary>
        [JsonProperty(PropertyName = "Site", Required = Required.Default)]
        public WSSite Site;

        /// <summary>
        /// Defines the GUID that is associated with the VOI detection.
        /// </summary>
        [JsonProperty(PropertyName = "VOIDetectionGUID", Required = Required.Default)]
        public String VOIDetectionGUID { get; set; }

        /// <summary>
        /// Defines the database ID for the VOI detection.
        /// </summary>
        [JsonProperty(PropertyName = "VOIDetectionDatabaseID", Required = Required.Default)]
        public Int64 VOIDetectionDatabaseID { get; set; }

        /// <summary>
        /// Defines the GUID that is associated with the notitifcation alert that was sent.
        /// </summary>
        [JsonProperty(PropertyName = "NotificationAlertGUID", Required = Required.Default)]
        public String NotificationAlertGUID { get; set; }

        /// <summary>
        /// Defines the GUID that is associated with the master database for the VOI detection.
        /// </summary>
        [JsonProperty(PropertyName = "VOIDatabaseGUID", Required = Required.Default)]
        public String VOIDatabaseGUID { get; set; }

        /// <summary>
        /// Defines VOI entries that matched and that the user needs to verify.
        /// </summary>
        [JsonProperty(PropertyName = "AdditionalVOIList", Required = Required.Default)]
        public List<WSVOIDetectionVerificationAddtionalVOIEntry> AdditionalVOIList;

        /// <summary>
        /// Default constructor that creates the default objects for the VOIDetectionVerification.
        /// </summary>
        public WSVOIDetectionVerificationClass()
        {
            // Only this time starts at the WSDefaults unset marker and keeps it when the member is
            // omitted, while DetectionTime and VerificationTime in the details object fall back to
            // DateTime.MinValue, so a check for a missing time must compare against the right
            // value for each field.
            AutomaticNotificationTime = WSDefaults.UNSET_DATETIME;
            // Unknown is set explicitly so a record whose status member is missing reads as
            // Unknown. AdditionalVOIList, the nested detail and user objects, VOI and Site are not
            // created here, so each stays null unless it is sent, and callers must check before
            // use.
            VerificationStatus = WSDefaults.VerificationStatusEnum.Unknown;
        }
    }
}
