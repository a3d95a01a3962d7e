/*
 * Describes one monitored site as it is sent to and from the server: its GUID, storage settings,
 * owner and contact details, VOI database GUIDs, monitoring setup and the list of its cameras.
 * Cameras are never removed from the list; they carry a Deleted flag that GetCamera and
 * SetCameraDeleted respect, and GetNextCameraID hands out ids above every existing one, deleted or
 * not. Permission queries inherited from PermissionsObject are answered by passing PermissionsEnum
 * to the base class's generic helpers.
 */
using LPRCommon.CentralDatabase.Database;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LPRCommon.CentralDatabase.Types
{
    /// <summary>
    /// The Site object holds the meta information about a site. This is here to receive
    /// JSON objects.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Site : PermissionsObject
    {
        /// <summary>
        /// This is the scope of the API
        /// </summary>
        public enum PermissionsEnum
        {
            /// <summary>
            /// Each value carries a description, a short name and a dotted abbreviation through
            /// attributes, and the overrides below pass this enum type to the base class's generic
            /// helpers.
            /// </summary>
            [Description("Edit site details")]
            [ShortName("Edit Details")]
            [Abbreviation("Site.Edit")]
            Edit,
            [Description("Edit permissions of site")]
            [ShortName("Edit Permissions")]
            [Abbreviation("Site.EditPermissions")]
            EditPermissions,
            [Description("Add/Edit/Delete camera for a site")]
            [ShortName("Edit Cameras")]
            [Abbreviation("Site.EditCameras")]
            EditCameras,
            [Description("Change voi databases for a site")]
            [ShortName("Edit VOI Database")]
            [Abbreviation("Site.EditVOIDatabase")]
            EditVOIDatabase,
            [Description("Search the vehicle detections in the site")]
            [ShortName("Search Site")]
            [Abbreviation("Site.Search")]
            Search,
            [Description("View the statistics for the camera reads.")]
            [ShortName("View Camera Stats")]
            [Abbreviation("Site.ViewCameraStats")]
            CameraStats,
            [Description("Verify alerts from this site.")]
            [ShortName("Verify Alerts")]
            [Abbreviation("Site.VerifyAlerts")]
            VerifyAlerts,
            [Description("View the details of the site.")]
            [ShortName("View site details")]
            [Abbreviation("Site.ViewDetails")]
            ViewDetails,
            [Description("View detailed reports on the site.")]
            [ShortName("Run reports")]
            [Abbreviation("Site.RunReports")]
            RunReports,
            [Description("Edit the configuration of the data server.")]
            [ShortName("Edit Data Server Configuration")]
            [Abbreviation("Site.EditDataServerConfig")]
            EditDataServerConfig
        }

        /// <summary>
        /// The constructor fills this with a new random GUID, and a GUID in the JSON replaces it,
        /// since Newtonsoft.Json calls the default constructor before assigning properties.
        /// </summary>
        [JsonProperty(PropertyName = "guid", Required = Required.Default)]
        public String GUID { get; set; }

        [JsonProperty(PropertyName = "storagedatabaseservertype", Required = Required.Default)]
        public string StorageDatabaseServerType { get; set; }

        [JsonProperty(PropertyName = "storagedatabaseserverconnection", Required = Required.Default)]
        public string StorageDatabaseServerConnection { get; set; }

        /// <summary>
        /// This is the GUID of the datastore
        /// </summary>
        [JsonProperty(PropertyName = "DataStoreGUID", Required = Required.Default)]
        public string DataStoreGUID { get; set; }

        [JsonProperty(PropertyName = "name", Required = Required.Default)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description", Required = Required.Default)]
        public string Description { get; set; }

        /// <summary>
        /// Required.Always makes deserialization throw if the cameras key is missing; the
        /// constructor's empty list means a new site still serializes with the key present.
        /// </summary>
        [JsonProperty(PropertyName = "cameras", Required = Required.Always)]
        public List<Camera> Cameras { get; set; }

        [JsonProperty(PropertyName = "token", Required = Required.Default)]
        public String Token { get; set; }

        [JsonProperty(PropertyName = "voidatabaseguids", Required = Required.Default)]
        public List<string> VOIDatabaseGuids { get; set; }

        [JsonProperty(PropertyName = "ownername", Required = Required.Default)]
        public string OwnerName { get; set; }

        [JsonProperty(PropertyName = "owneraddress", Required = Required.Default)]
        public string OwnerAddress { get; set; }

        [JsonProperty(PropertyName = "contactperson", Required = Required.Default)]
        public string ContactPerson { get; set; }

        [JsonProperty(PropertyName = "contactpersonemail", Required = Required.Default)]
        public string ContactPersonEmail { get; set; }

        [JsonProperty(PropertyName = "contactpersontelephone", Required = Required.Default)]
        public string ContactPersonTelephone { get; set; }

        [JsonProperty(PropertyName = "contactpersoncellphone", Required = Required.Default)]
        public string ContactPersonCellphone { get; set; }
        [JsonProperty(PropertyName = "Notes", Required = Required.Default)]
        public String Notes { get; set; }
        [JsonProperty(PropertyName = "seldelorapi", Required = Required.Default)]
        public string SeldelorAPI { get; set; }

        [JsonProperty(PropertyName = "cle_siteid", Required = Required.Default)]
        public string CLESiteID { get; set; }

        /// <summary>
        /// If available, this contains the setup for the monitoring. If not set, this is assumed to be
        /// default values.
        /// </summary>
        [JsonProperty(PropertyName = "MonitoringSetup", Required = Required.Default)]
        public ObvoBex.WebClient.Types.WSSiteStatusMonitoring MonitoringSetup { get; set; }

        /// <summary>
        /// Gives a new site a fresh GUID, empty camera and VOI database lists, a DataStore storage
        /// type, the Guid.Empty string as datastore GUID and a default monitoring setup, so none of
        /// these is null on a new instance.
        /// </summary>
        public Site() : base()
        {
            GUID = System.Guid.NewGuid().ToString();
            Cameras = new List<Camera>();
            VOIDatabaseGuids = new List<string>();
            StorageDatabaseServerType = "DataStore";
            DataStoreGUID = System.Guid.Empty.ToString();
            MonitoringSetup = new ObvoBex.WebClient.Types.WSSiteStatusMonitoring();
        }

        /// <summary>
        /// Scans the cameras in order and stops at the first one whose ID matches; if that camera
        /// is deleted and returndeleted is false the result is null, even if a later camera has the
        /// same ID. No match also gives null.
        /// </summary>
        public Camera GetCamera(int id, bool returndeleted = false)
        {
            foreach (Camera c in Cameras) if (c.ID == id)
                {
                    if (c.Deleted && !returndeleted)
                    {
                        return null;
                    }
                    else
                    {
                        return c;
                    }
                }
            return null;
        }

        /// <summary>
        /// Returns one more than the largest camera ID, counting deleted cameras too, so an ID is
        /// not handed out again after its camera is marked deleted. With IDs 1, 4 and 2 the result
        /// is 5; with no cameras, or only IDs below 1, it is 1 because maxid starts at 0.
        /// </summary>
        public int GetNextCameraID()
        {
            int maxid = 0;
            foreach (Camera c in Cameras) if (c.ID >= maxid) maxid = c.ID;
            return maxid + 1;
        }

        /// <summary>
        /// Marks a camera as deleted, or restores it when deleted is false, by setting its flag
        /// instead of removing it; asking GetCamera with returndeleted true lets it find cameras
        /// that are already deleted. An unknown ID changes nothing.
        /// </summary>
        public void SetCameraDeleted(int id, bool deleted = true)
        {
            Camera c = GetCamera(id, true);
            if(c != null)
            {
                c.Deleted = deleted;
            }
        }

        /// <summary>
        /// This and the three overrides below bind the base class's generic permission helpers to
        /// this class's PermissionsEnum.
        /// </summary>
        public override string GetGroupPermissionsAsHumanString(long group)
        {
            return GetGroupPermissionsAsHumanString<PermissionsEnum>(group);
        }

        public override string GetGroupPermissionsAsString(long group)
        {
            return GetGroupPermissionsAsString<PermissionsEnum>(group);
        }

        public override List<string> GetGroupsPermissionsAsString(List<long> groups)
        {
            return GetGroupsPermissionsAsString<PermissionsEnum>(groups);
        }

        public override List<string> GetAllPermissionsAsString()
        {
            return GetAllPermissionsAsString<PermissionsEnum>();
        }

        /// <summary>
        /// Shows the site name when one is set, and otherwise falls back to the base class's
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            if (Name == null) return base.ToString();
            else return Name;
        }
    }

}
