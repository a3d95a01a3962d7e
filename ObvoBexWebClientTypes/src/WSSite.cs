/*
 * Describes a monitored site as JSON, with its cameras, storage settings, owner and contact
 * details and a status-alert setup, plus a wrapper for several sites and a filter object holding
 * group, VOI database and permission lists. A site owns its cameras in a list and finds, numbers
 * and soft-deletes them by integer ID, so camera records are flagged rather than removed.
 * Constructors fill in a fresh GUID and empty lists, and Newtonsoft.Json calls these parameterless
 * constructors before copying JSON values over the defaults.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace ObvoBex.WebClient.Types
{
  [JsonObject(MemberSerialization.OptIn)]
  public class WSCamera : WSBaseType
  {
    /// <summary>
    /// WSSite looks cameras up by this ID, and nothing here stops two cameras in one site from
    /// sharing it.
    /// </summary>
    [JsonProperty(PropertyName = "ID", Required = Required.Always)]
    public int ID { get; set; }

    [JsonProperty(PropertyName = "Name", Required = Required.Always)]
    public string Name { get; set; }

    [JsonProperty(PropertyName = "Description", Required = Required.Default)]
    public string Description { get; set; }

    [JsonProperty(PropertyName = "Address", Required = Required.Default)]
    public string Address { get; set; }

    [JsonProperty(PropertyName = "Latitude", Required = Required.Default)]
    public float Latitude { get; set; }

    [JsonProperty(PropertyName = "Longitude", Required = Required.Default)]
    public float Longitude { get; set; }

    [JsonProperty(PropertyName = "SiteDatabaseID", Required = Required.Default)]
    public long SiteDatabaseID { get; set; }

    /// <summary>
    /// Deleted is a soft-delete flag: deleted cameras stay in the site's list, GetCamera hides them
    /// by default, and GetNextCameraID still counts them when it picks a new ID.
    /// </summary>
    [JsonProperty(PropertyName = "Deleted", Required = Required.Default)]
    public bool Deleted { get; set; }

    [JsonProperty(PropertyName = "LockedToLocation", Required = Required.Default)]
    public bool LockedToLocation { get; set; }

    [JsonProperty(PropertyName = "SeldelorID", Required = Required.Default)]
    public string SeldelorID { get; set; }

    public WSCamera()
    {
      Deleted = false;
      LockedToLocation = false;
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSSiteFilter
  {
    [JsonProperty(PropertyName = "GroupDBID", Required = Required.Default)]
    public long GroupDBID { get; set; }

    [JsonProperty(PropertyName = "FilterCommand", Required = Required.Default)]
    public string FilterCommand { get; set; }

    [JsonProperty(PropertyName = "VOIDatabaseGuids", Required = Required.Default)]
    public List<string> VOIDatabaseGuids { get; set; }

    [JsonProperty(PropertyName = "UserPermissionsStr", Required = Required.Default)]
    public List<KeyValuePair<long, string>> UserPermissionsStr { get; set; }

    /// <summary>
    /// This property and the next use lowercase JSON names, while UserPermissionsStr keeps its own
    /// casing.
    /// </summary>
    [JsonProperty(PropertyName = "userpermissions", Required = Required.Default)]
    public List<KeyValuePair<long, string>> UserPermissions { get; set; }

    [JsonProperty(PropertyName = "usergrouppermissions", Required = Required.Default)]
    public List<KeyValuePair<long, string>> UserGroupPermissions { get; set; }

    public WSSiteFilter()
    {
      // A new filter starts with the command "include" and an empty GUID list, while the three
      // permission lists stay null until assigned or read from JSON.
      FilterCommand = "include";
      VOIDatabaseGuids = new List<string>();
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSSiteStatusMonitoring
  {
    [JsonProperty(PropertyName = "TelegramChatID", Required = Required.Default)]
    public string TelegramChatID { get; set; }

    [JsonProperty(PropertyName = "TelegramChatName", Required = Required.Default)]
    public string TelegramChatName { get; set; }

    [JsonProperty(PropertyName = "TelegramBotKey", Required = Required.Default)]
    public string TelegramBotKey { get; set; }

    [JsonProperty(PropertyName = "EmailAddress", Required = Required.Default)]
    public string EmailAddress { get; set; }

    [JsonProperty(PropertyName = "NotifyOnConnect", Required = Required.Default)]
    public bool NotifyOnConnect { get; set; }

    [JsonProperty(PropertyName = "NotifyOnDisconnect", Required = Required.Default)]
    public bool NotifyOnDisconnect { get; set; }

    [JsonProperty(PropertyName = "NotificationDelayInSeconds", Required = Required.Default)]
    public int NotificationDelayInSeconds { get; set; }

    public WSSiteStatusMonitoring()
    {
      NotifyOnConnect = false;
      NotifyOnDisconnect = false;
      // NotificationDelayInSeconds defaults to 60 and both notify flags start false.
      NotificationDelayInSeconds = 60;
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSSite : WSPermissionsObject
  {
    [JsonProperty(PropertyName = "GUID", Required = Required.Default)]
    public string GUID { get; set; }

    [JsonProperty(PropertyName = "StorageDatabaseServerType", Required = Required.Default)]
    public string StorageDatabaseServerType { get; set; }

    [JsonProperty(PropertyName = "StorageDatabaseServerConnection", Required = Required.Default)]
    public string StorageDatabaseServerConnection { get; set; }

    [JsonProperty(PropertyName = "DataStoreGUID", Required = Required.Default)]
    public string DataStoreGUID { get; set; }

    [JsonProperty(PropertyName = "Name", Required = Required.Default)]
    public string Name { get; set; }

    [JsonProperty(PropertyName = "Description", Required = Required.Default)]
    public string Description { get; set; }

    /// <summary>
    /// Cameras is Required.Always, so site JSON must carry a Cameras array, even an empty one, and
    /// serializing a site whose list was set to null throws.
    /// </summary>
    [JsonProperty(PropertyName = "Cameras", Required = Required.Always)]
    public List<WSCamera> Cameras { get; set; }

    [JsonProperty(PropertyName = "Token", Required = Required.Default)]
    public string Token { get; set; }

    [JsonProperty(PropertyName = "VOIDatabaseGuids", Required = Required.Default)]
    public List<string> VOIDatabaseGuids { get; set; }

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

    [JsonProperty(PropertyName = "SeldelorAPI", Required = Required.Default)]
    public string SeldelorAPI { get; set; }

    [JsonProperty(PropertyName = "CLESiteID", Required = Required.Default)]
    public string CLESiteID { get; set; }

    [JsonProperty(PropertyName = "MonitoringSetup", Required = Required.Default)]
    public WSSiteStatusMonitoring MonitoringSetup { get; set; }

    // Functions

    public WSSite()
    {
      // Every new site gets a fresh GUID. When deserializing, a GUID in the JSON replaces it, but
      // JSON without one leaves the random value in place.
      GUID = System.Guid.NewGuid().ToString();
      Cameras = new List<WSCamera>();
      VOIDatabaseGuids = new List<string>();
      StorageDatabaseServerType = "DataStore";
      // DataStoreGUID starts as the text of Guid.Empty, so it is never null on a new site, while
      // MonitoringSetup is left null.
      System.Guid tempguid = System.Guid.Empty;
      DataStoreGUID = tempguid.ToString();
    }

    /// <summary>
    /// Returns the first camera whose ID matches. If that camera is deleted and returndeleted is
    /// false, the search stops and returns null even if a later camera shares the ID. An empty list
    /// or an unknown ID also gives null.
    /// </summary>
    public WSCamera GetCamera(int id, bool returndeleted = false)
    {
      foreach (WSCamera cam in Cameras)
      {
        if (cam.ID == id)
        {
          if (cam.Deleted == true)
          {
            if (returndeleted == false) return null;
          }
          return cam;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns one more than the highest camera ID, counting deleted cameras so their IDs are not
    /// reused. For IDs 3, 7 and 5 the loop ends with newmax 7 and returns 8. An empty list returns
    /// 1, and negative IDs never raise newmax above its starting value of 0.
    /// </summary>
    public int GetNextCameraID()
    {
      int newmax = 0;
      foreach (WSCamera cam in Cameras)
      {
        if (cam.ID >= newmax)
        {
          newmax = cam.ID;
        }
      }
      return newmax + 1;
    }

    /// <summary>
    /// Looks the camera up with returndeleted true so the flag can be cleared as well as set.
    /// Passing deleted false restores a camera, and an unknown ID does nothing.
    /// </summary>
    public void SetCameraDeleted(int id, bool deleted = true)
    {
      WSCamera cam = GetCamera(id, true);
      if (cam != null) cam.Deleted = deleted;
    }

    /// <summary>
    /// Shows the site's Name, falling back to the base ToString when Name is null.
    /// </summary>
    public override string ToString()
    {
      if (Name != null) return Name;
      return base.ToString();
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSSiteListResult : WSBaseType
  {

    [JsonProperty(PropertyName = "Status", Required = Required.Default)]
    public string Status { get; set; }

    /// <summary>
    /// Sites is Required.Always, so a result without a Sites array fails to deserialize.
    /// </summary>
    [JsonProperty(PropertyName = "Sites", Required = Required.Always)]
    public List<WSSite> Sites { get; set; }

    public WSSiteListResult()
    {
      Sites = new List<WSSite>();
    }
  }
}
