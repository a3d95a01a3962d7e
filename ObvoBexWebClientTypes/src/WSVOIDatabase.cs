/*
 * Describes one vehicle-of-interest list: its identity, enabled flag, encryption check data, site
 * lists, owner and contact details, notification choices and custodian addresses. ListType holds
 * one of seven list kinds, and four nullable properties hold connection settings for the outside
 * link types. The constructor gives each new object a fresh GUID and empty site and level lists,
 * and leaves every link settings object null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    public class WSVOIDatabase : WSPermissionsObject
    {
        /// <summary>
        /// The explicit numbers fix each kind's integer value, so a new kind should take a new
        /// number rather than renumber the existing ones.
        /// </summary>
        public enum VOIListType
        {
            Internal = 0,
            Seldelor = 1,
            ObvoBex = 2,
            ITS = 3,
            CLE = 4,
            GTAP = 5,
            COVID19 = 6

        }
        /// <summary>
        /// Each permission has a fixed number from 0 to 8, and changing a number changes the
        /// meaning of any stored or sent value that uses it.
        /// </summary>
        public enum PermissionsEnum
        {
            EditListDetails = 0,
            EditPermissions = 1,
            EditVOI = 2,
            ViewList = 3,
            ImportExport = 4,
            AssigneSites = 5,
            AddNotes = 6,
            AddImages = 7,
            QueryPlate = 8
        }

        /// <summary>
        /// This property is Required.Always. The constructor's fresh GUID lets a new object
        /// serialize, while JSON being read must supply its own GUID, which replaces the generated
        /// one.
        /// </summary>
        [JsonProperty(PropertyName = "GUID", Required = Required.Always)]
        public string GUID { get; set; }

        [JsonProperty(PropertyName = "Enabled", Required = Required.Default)]
        public bool Enabled { get; set; }

        /// <summary>
        /// Name is also Required.Always, so it starts as an empty string, because a null Name would
        /// make serialization throw.
        /// </summary>
        [JsonProperty(PropertyName = "Name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Description", Required = Required.Default)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "UserEncrypted", Required = Required.Default)]
        public bool UserEncrypted { get; set; }

        [JsonProperty(PropertyName = "EncryptedCheckField", Required = Required.Default)]
        public string EncryptedCheckField { get; set; }

        /// <summary>
        /// When JSON carries these lists, Newtonsoft's default handling adds the items to the empty
        /// lists made by the constructor.
        /// </summary>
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

        [JsonProperty(PropertyName = "ValidSiteGUIDs", Required = Required.Default)]
        public List<string> ValidSiteGUIDs { get; set; }

        /// <summary>
        /// Only SeldelorSettings is nulled explicitly, and ITSSettings, CLESettings and
        /// COVID19Settings are null by type default. A non-null settings object in JSON must still
        /// include its own required field, ServerAddress or URL.
        /// </summary>
        [JsonProperty(PropertyName = "SeldelorSettings", Required = Required.Default)]
        public WSSeldelorServerSettings SeldelorSettings { get; set; }

        [JsonProperty(PropertyName = "ITSSettings", Required = Required.Default)]
        public WSTransportHubITSServerSettings ITSSettings{ get; set; }

        [JsonProperty(PropertyName = "CLESettings", Required = Required.Default)]
        public WSTransportHubCLEServerSettings CLESettings { get; set; }

        [JsonProperty(PropertyName = "COVID19Settings", Required = Required.Default)]
        public WSCOVID19ServerSettings COVID19Settings { get; set; }



        /// <summary>
        /// ListType defaults to Internal (0), so JSON without ListType yields an Internal list.
        /// </summary>
        [JsonProperty(PropertyName = "ListType", Required = Required.Default)]
        public VOIListType ListType {get;set;}

        /// <summary>
        /// Custodian addresses are held as a single string, not a list, and are null by default.
        /// </summary>
        [JsonProperty(PropertyName = "CustodianEmailAddresses", Required = Required.Default)]

        public string CustodianEmailAddresses { get; set; }

        [JsonProperty(PropertyName = "VerifyVOIs", Required = Required.Default)]
        public bool VerifyVOIs { get; set; }


        [JsonProperty(PropertyName = "NotifyCreatorOfChanges", Required = Required.Default)]
        public bool NotifyCreatorOfChanges { get; set; }

        [JsonProperty(PropertyName = "NotifyCustodiansOfChanges", Required = Required.Default)]
        public bool NotifyCustodiansOfChanges { get; set; }

        [JsonProperty(PropertyName = "CanModifyVOIs", Required = Required.Default)]
        public bool CanModifyVOIs { get; set; }





        /// <summary>
        /// The explicit false and null assignments match the type defaults, and the GUID is the
        /// only value that differs per instance.
        /// </summary>
        public WSVOIDatabase()
        {
            Name = "";
            Enabled = true;
            SiteGUIDsForHits = new List<string>();
            ConfidentialLevels = new List<int>();
            GUID = Guid.NewGuid().ToString();
            UserEncrypted = false;
            EncryptedCheckField = null;
            ValidSiteGUIDs = new List<string>();
            SeldelorSettings = null;
            ListType = VOIListType.Internal;
            NotifyCreatorOfChanges = false;
            NotifyCustodiansOfChanges = false;
            CustodianEmailAddresses = null;
            VerifyVOIs = false;
            CanModifyVOIs = false;
        }


    }
}
