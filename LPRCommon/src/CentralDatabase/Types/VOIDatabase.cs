/*
 * Describes one vehicle-of-interest list as a JSON record, along with a filter request and a
 * wrapper for sending many lists at once. VOIDatabase carries identity, contact details, site
 * access lists, one settings object per kind of external server, and a list type that decides
 * whether entries may be modified. Its permission methods hand the nested PermissionsEnum to the
 * generic helpers of PermissionsObject, so permission text is built from that enum's members. Only
 * members marked JsonProperty travel over the wire, because each class opts in to serialization.
 */
using LPRCommon.CentralDatabase.Database;

using ObvoBex.WebClient.Types;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.ComponentModel;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// A filter request: a command string plus the site GUIDs that the request applies to.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VOIDatabaseFilter
    {
        [JsonProperty(PropertyName = "FilterCommand", Required = Required.Default)]
        public string FilterCommand { get; set; }

        [JsonProperty(PropertyName = "ValidSiteGUIDs", Required = Required.Default)]
        public List<string> ValidSiteGUIDs { get; set; }

        public VOIDatabaseFilter()
        {
            // Starts empty rather than null, so callers can add to it at once; JSON input that
            // sends an explicit null can still replace it with null.
            ValidSiteGUIDs = new List<string>();
        }
    }

    /// <summary>
    /// One list's stored settings and permissions; the base class PermissionsObject supplies the
    /// generic permission helpers that the overrides below call.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VOIDatabase : PermissionsObject
    {
        /// <summary>
        /// Required.Always: JSON without a GUID fails to deserialize, and the constructor gives
        /// each new object a fresh one.
        /// </summary>
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public string GUID { get; set; }

        [JsonProperty(PropertyName = "Enabled", Required = Required.Default)]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Description", Required = Required.Default)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "UserEncrypted", Required = Required.Default)]
        public bool UserEncrypted { get; set; }
        /// <summary>
        /// Static and without JsonProperty, so under opt-in serialization it is never written to or
        /// read from JSON and is shared by every instance.
        /// </summary>
        public static string EncryptionCheckString = "TO BE OR NOT TO BE, THAT IS THE QUESTION";

        [JsonProperty(PropertyName = "EncryptedCheckField", Required = Required.Default)]
        public string EncryptedCheckField { get; set; }

        [JsonProperty(PropertyName = "SiteGUIDsForHits", Required = Required.Default)]
        public List<string> SiteGUIDsForHits { get; set; }

        [JsonProperty(PropertyName = "ConfidentialLevels", Required = Required.Default)]
        public List<int> ConfidentialLevels { get; set; }

        [JsonProperty(PropertyName = "OwnerName", Required = Required.Default)]
        public string OwnerName { get; set; }

        [JsonProperty(PropertyName = "OwnerAddress", Required = Required.Default)]
        public string OwnerAddress { get; set; }

        [JsonProperty(PropertyName = "ContactPerson", Required = Required.Default)]
        public string ContactPerson { get; set; }

        [JsonProperty(PropertyName = "ContactPersonEmail", Required = Required.Default)]
        public string ContactPersonEmail { get; set; }

        [JsonProperty(PropertyName = "ContactPersonTelephone", Required = Required.Default)]
        public string ContactPersonTelephone { get; set; }

        [JsonProperty(PropertyName = "ContactPersonCellphone", Required = Required.Default)]
        public string ContactPersonCellphone { get; set; }

        [JsonProperty(PropertyName = "Notes", Required = Required.Default)]
        public string Notes { get; set; }

        /// <summary>
        /// This key and the next four are lowercase while the rest are mixed case; the serialized
        /// output uses each key exactly as written, so renaming one alters the wire format.
        /// </summary>
        [JsonProperty(PropertyName = "validsiteguids", Required = Required.Default)]
        public List<string> ValidSiteGUIDs { get; set; }

        [JsonProperty(PropertyName = "seldelorsettings", Required = Required.Default)]
        public SeldelorServerSettings SeldelorSettings { get; set; }

        [JsonProperty(PropertyName = "itssettings", Required = Required.Default)]
        public TransportHubITSServerSettings ITSSettings { get; set; }

        [JsonProperty(PropertyName = "clesettings", Required = Required.Default)]
        public TransportHubCLEServerSettings CLESettings { get; set; }

        [JsonProperty(PropertyName = "gtapsettings", Required = Required.Default)]
        public GTAPServerSettings GTAPSettings { get; set; }

        /// <summary>
        /// The constructor never assigns this, so it stays null until set by a caller or by JSON.
        /// </summary>
        [JsonProperty(PropertyName = "COVID19Settings", Required = Required.Default)]
        public COVID19ServerSettings COVID19Settings { get; set; }

        /// <summary>
        /// Without a string converter shown, the enum goes to JSON as its integer value, so the
        /// numbers 0 to 6 in VOIListType are what is stored.
        /// </summary>
        [JsonProperty(PropertyName = "listtype", Required = Required.Default)]
        public VOIListType ListType { get; set; }

        [JsonProperty(PropertyName = "CustodianEmailAddresses", Required = Required.Default)]
        public string CustodianEmailAddresses { get; set; }

        [JsonProperty(PropertyName = "VerifyVOIs", Required = Required.Default)]
        public bool VerifyVOIs { get; set; }

        [JsonProperty(PropertyName = "NotifyCreatorOfChanges", Required = Required.Default)]
        public bool NotifyCreatorOfChanges { get; set; }

        [JsonProperty(PropertyName = "NotifyCustodiansOfChanges", Required = Required.Default)]
        public bool NotifyCustodiansOfChanges { get; set; }

        /// <summary>
        /// Derived from ListType: true only for Internal. The setter is empty, so a value read from
        /// JSON is discarded and the property is recomputed whenever it is read.
        /// </summary>
        [JsonProperty(PropertyName = "CanModifyVOIs", Required = Required.Default)]
        public bool CanModifyVOIs { get { return ListType == VOIListType.Internal; } set { } }

        /// <summary>
        /// Sets defaults so a new list is enabled, internal and unencrypted, with empty site lists
        /// and no notifications or verification.
        /// </summary>
        public VOIDatabase()
        {
            Name = "";
            Enabled = true;
            SiteGUIDsForHits = new List<string>();
            ConfidentialLevels = new List<int>();
            SiteGUIDsForHits = new List<string>();
            // Each construction makes a new GUID; during deserialization the value from JSON then
            // overwrites it, because GUID is required there.
            GUID = System.Guid.NewGuid().ToString();
            UserEncrypted = false;
            EncryptedCheckField = null;
            ValidSiteGUIDs = new List<string>();
            SeldelorSettings = null;
            // Internal is the one type for which CanModifyVOIs returns true, so new lists start
            // out modifiable.
            ListType = VOIListType.Internal;
            NotifyCreatorOfChanges = false;
            NotifyCustodiansOfChanges = false;
            CustodianEmailAddresses = null;
            VerifyVOIs = false;
        }

        /// <summary>
        /// These four overrides each pass PermissionsEnum as the type argument to the matching
        /// generic helper of the base class; the group number and the group list are passed through
        /// unchanged.
        /// </summary>
        public override string GetGroupPermissionsAsHumanString(long group)
        {
            return this.GetGroupPermissionsAsHumanString<PermissionsEnum>(group);
        }

        public override string GetGroupPermissionsAsString(long group)
        {
            return this.GetGroupPermissionsAsString<PermissionsEnum>(group);
        }

        public override List<string> GetGroupsPermissionsAsString(List<long> groups)
        {
            return this.GetGroupsPermissionsAsString<PermissionsEnum>(groups);
        }

        public override List<string> GetAllPermissionsAsString()
        {
            return this.GetAllPermissionsAsString<PermissionsEnum>();
        }

        /// <summary>
        /// Walks ValidSiteGUIDs and returns true on the first exact match. The parameter GUID hides
        /// the property of the same name, so the site GUID given is compared, not this list's own
        /// GUID. The string comparison is ordinal and case-sensitive: with ["abc", "def"], "def"
        /// gives true and "DEF" gives false. An empty list always gives false, and a null list
        /// throws NullReferenceException.
        /// </summary>
        public bool CanSiteQueryDatabase(string GUID)
        {
            foreach (string siteGUID in ValidSiteGUIDs)
            {
                if (siteGUID == GUID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The permissions that can be granted on a list, numbered from 0 to 12; each member
        /// carries an abbreviation, a short name and a description, given as attributes.
        /// </summary>
        public enum PermissionsEnum
        {
            [Abbreviation("VOIDatabase.EditListDetails")]
            [ShortName("Edit")]
            [Description("Edit VOI List details")]
            EditListDetails = 0,
            [Abbreviation("VOIDatabase.EditPermissions")]
            [ShortName("Edit Permissions")]
            [Description("Edit permissions of VOI List")]
            EditPermissions = 1,
            [Abbreviation("VOIDatabase.EditVOI")]
            [ShortName("Edit VOI")]
            [Description("Add/Edit/Delete vehicles of interest")]
            EditVOI = 2,
            [Abbreviation("VOIDatabase.ViewList")]
            [ShortName("View all VOI")]
            [Description("View vehicles of interest")]
            ViewList = 3,
            [Abbreviation("VOIDatabase.ImportExport")]
            [ShortName("Import/Export VOI")]
            [Description("Import/Export vehicles of interest")]
            ImportExport = 4,
            [Abbreviation("VOIDatabase.AssignSites")]
            [ShortName("Grant Sites Access")]
            [Description("Assign sites that can use the VOI List")]
            AssigneSites = 5,
            [Abbreviation("VOIDatabase.AddAttachmentsToVOI")]
            [ShortName("Add attachments to VOI")]
            [Description("Add attachments to VOI in the database.")]
            AddAttachments = 6,
            [Abbreviation("VOIDatabase.EditAttachmentsOfVOI")]
            [ShortName("Edit VOI attachments")]
            [Description("Make changes to the attachments added to VOI.")]
            EditAttachments = 7,
            [Abbreviation("VOIDatabase.QueryNumberPlate")]
            [ShortName("Query VOI")]
            [Description("Allow a user to query for a number plate.")]
            QueryPlate = 8,
            [Abbreviation("VOIDatabase.VerifyVOI")]
            [ShortName("Verify VOI")]
            [Description("Verify that the details of the VOI are correct.")]
            VerifyVOI = 9,
            [Abbreviation("VOIDatabase.ViewVOI")]
            [ShortName("View VOI")]
            [Description("View a vehicle of interest")]
            ViewVOI = 10,
            [Abbreviation("VOIDatabase.ViewAttachmentsOfVOI")]
            [ShortName("View VOI attachments")]
            [Description("View attachments added to VOI.")]
            ViewAttachments = 11,
            [Abbreviation("VOIDatabase.ViewStatistics")]
            [ShortName("ViewStatistics")]
            [Description("View the statistics for the database.")]
            ViewStatistics = 12,
        }

        /// <summary>
        /// Where a list's entries come from; only Internal permits modification through
        /// CanModifyVOIs, and each member carries an abbreviation and a description.
        /// </summary>
        public enum VOIListType
        {
            [Abbreviation("Internal")]
            [Description("Internal database list")]
            Internal = 0,

            [Abbreviation("Seldelor")]
            [Description("Seldelor VOI Server")]
            Seldelor = 1,

            [Abbreviation("LPR Vault")]
            [Description("LPR Vault on another server")]
            ObvoBex = 2,

            [Abbreviation("ITS Integration")]
            [Description("Transport Hub ITS Server")]
            ITS = 3,

            [Abbreviation("CLE Integration")]
            [Description("Transport Hub CLE Server")]
            CLE = 4,

            [Abbreviation("GTAP Integration")]
            [Description("GTAP Server")]
            GTAP = 5,

            [Abbreviation("COVID19 Monitoring Integration")]
            [Description("COVID19 Monitoring Server")]
            COVID19 = 6,
        }
    }

    /// <summary>
    /// Sends several lists together; WSDBObject is its base class.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class VOIDatabaseList : WSDBObject
    {
        [JsonProperty(PropertyName = "DatabaseList", Required = Required.Always)]
        public List<VOIDatabase> DatabaseList { get; set; }

        public VOIDatabaseList()
        {
            // Starts with an empty list, so the required DatabaseList key is present even when
            // there are no lists to send.
            DatabaseList = new List<VOIDatabase>();
        }
    }
}
