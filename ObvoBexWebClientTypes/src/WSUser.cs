/*
 * Defines users, user groups, and the lists, filters and membership records the service exchanges
 * about them as JSON. A user is a database object with contact and organisation details. A group
 * is a permissions object holding member IDs and a group type, and its owner-based constructor
 * grants the owner every group permission. Only members marked JsonProperty are serialized, so a
 * user's group IDs and super-administrator flag never appear in the JSON.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace ObvoBex.WebClient.Types
{
  [JsonObject(MemberSerialization.OptIn)]
  public class WSUser : WSDBObject
  {
    [JsonProperty(PropertyName = "GUID", Required = Required.Default)]
    public string GUID { get; set; }

    [JsonProperty(PropertyName = "UserName", Required = Required.Default)]
    public string UserName { get; set; }

    [JsonProperty(PropertyName = "Password", Required = Required.Default)]
    public string Password { get; set; }

    [JsonProperty(PropertyName = "FirstName", Required = Required.Default)]
    public string FirstName { get; set; }

    [JsonProperty(PropertyName = "Surname", Required = Required.Default)]
    public string Surname { get; set; }

    [JsonProperty(PropertyName = "IDNumber", Required = Required.Default)]
    public string IDNumber { get; set; }

    [JsonProperty(PropertyName = "Email", Required = Required.Default)]
    public string Email { get; set; }

    [JsonProperty(PropertyName = "TelephoneNumber", Required = Required.Default)]
    public string TelephoneNumber { get; set; }

    [JsonProperty(PropertyName = "CellNumber", Required = Required.Default)]
    public string CellNumber { get; set; }

    [JsonProperty(PropertyName = "Address", Required = Required.Default)]
    public string Address { get; set; }

    // Police Values

    [JsonProperty(PropertyName = "Organisation", Required = Required.Default)]
    public string Organisation { get; set; }

    [JsonProperty(PropertyName = "PoliceClearanceNumber", Required = Required.Default)]
    public string PoliceClearanceNumber { get; set; }

    [JsonProperty(PropertyName = "Active", Required = Required.Default)]
    public bool Active { get; set; }

    [JsonProperty(PropertyName = "Covert", Required = Required.Default)]
    public bool Covert { get; set; }

    /// <summary>
    /// GroupIDs has no JsonProperty, so opt-in serialization neither writes nor reads it, and a
    /// deserialized user always has an empty list.
    /// </summary>
    public List<long> GroupIDs { get; set; }

    /// <summary>
    /// IsSuperAdministrator is also not serialized, so it is false on every deserialized user.
    /// </summary>
    public bool IsSuperAdministrator;
    public WSUser()
    {
      // A new user gets a fresh GUID and starts active and not covert. JSON that lacks these keys
      // leaves these values in place.
      GUID = System.Guid.NewGuid().ToString();
      Active = true;
      GroupIDs = new List<long>();
      Covert = false;
      IsSuperAdministrator = false;
    }

    /// <summary>
    /// Uses the full name only when both parts are set. FirstName "First" with a null Surname and
    /// UserName "user1" gives "user1". With none of the three set, the base ToString is used.
    /// </summary>
    public override string ToString()
    {
      if (FirstName != null && Surname != null)
      {
        return FirstName + " " + Surname;
      }
      else if (UserName != null)
      {
        return UserName;
      }
      return base.ToString();
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSUserFilter : WSBaseType
  {
    [JsonProperty(PropertyName = "GroupIDs", Required = Required.Default)]
    public List<long> GroupIDs { get; set; }

    [JsonProperty(PropertyName = "UserName", Required = Required.Default)]
    public string UserName { get; set; }

    [JsonProperty(PropertyName = "FirstName", Required = Required.Default)]
    public string FirstName { get; set; }

    [JsonProperty(PropertyName = "Surname", Required = Required.Default)]
    public string Surname { get; set; }

    [JsonProperty(PropertyName = "Email", Required = Required.Default)]
    public string Email { get; set; }

    [JsonProperty(PropertyName = "Organisation", Required = Required.Default)]
    public string Organisation { get; set; }

    public WSUserFilter()
    {
      // Only GroupIDs is created here, and the text criteria stay null until set.
      GroupIDs = new List<long>();
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSUserList : WSBaseType
  {
    [JsonProperty(PropertyName = "Users", Required = Required.Always)]
    public List<WSUser> Users { get; set; }

    public WSUserList()
    {
      Users = new List<WSUser>();
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSUserGroupMembershipForUser : WSBaseType
  {
    /// <summary>
    /// Both members are Required.Always, so the JSON must give the user and a group ID array, which
    /// may be empty.
    /// </summary>
    [JsonProperty(PropertyName = "UserID", Required = Required.Always)]
    public long UserID { get; set; }

    [JsonProperty(PropertyName = "GroupIDs", Required = Required.Always)]
    public List<long> GroupIDs { get; set; }

    public WSUserGroupMembershipForUser()
    {
      GroupIDs = new List<long>();
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSUserGroupFilter
  {
    [JsonProperty(PropertyName = "UserID", Required = Required.Default)]
    public long UserID { get; set; }

    /// <summary>
    /// Unlike WSSiteFilter, FilterCommand has no default here and stays null.
    /// </summary>
    [JsonProperty(PropertyName = "FilterCommand", Required = Required.Default)]
    public string FilterCommand { get; set; }

    public WSUserGroupFilter()
    {
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSUserGroup : WSPermissionsObject
  {
    /// <summary>
    /// Enums serialize as integers by default, so reordering these members changes the values
    /// written. MultiUserGroup is 0.
    /// </summary>
    public enum TypeOfGroupEnum
    {
      MultiUserGroup,
      SingleUserGroup,
      AllUserGroup
    } 
    /// <summary>
    /// These values are cast to long and stored in permission lists: Edit is 0, EditPermissions 1,
    /// EditMembers 2 and ViewDetails 3.
    /// </summary>
    public enum PermissionsEnum
    {
      Edit,
      EditPermissions,
      EditMembers,
      ViewDetails,
    }
    [JsonProperty(PropertyName = "GUID", Required = Required.Default)]
    public string GUID { get; set; }

    [JsonProperty(PropertyName = "GroupName", Required = Required.Default)]
    public string GroupName { get; set; }

    [JsonProperty(PropertyName = "Description", Required = Required.Default)]
    public string Description { get; set; }

    [JsonProperty(PropertyName = "MemberIDs", Required = Required.Default)]
    public List<long> MemberIDs { get; set; }

    [JsonProperty(PropertyName = "GroupType", Required = Required.Default)]
    public TypeOfGroupEnum GroupType { get; set; }

    public WSUserGroup()
    {
      GUID = System.Guid.NewGuid().ToString();
      MemberIDs = new List<long>();
      GroupName = "";
      Description = "";
      GroupType = TypeOfGroupEnum.MultiUserGroup;
    }

    /// <summary>
    /// Builds a multi-user group owned by the given user and grants that user all four permissions
    /// as one entry keyed by the user ID. For example, user 42 gets the pair (42, [0, 2, 1, 3]).
    /// </summary>
    public WSUserGroup(long UserID)
    {
      GUID = System.Guid.NewGuid().ToString();
      MemberIDs = new List<long>();
      GroupName = "";
      Description = "";
      GroupType = TypeOfGroupEnum.MultiUserGroup;

      OwnerID = UserID;
      List<long> permissions = new List<long>();
      permissions.Add((long)WSUserGroup.PermissionsEnum.Edit);
      permissions.Add((long)WSUserGroup.PermissionsEnum.EditMembers);
      permissions.Add((long)WSUserGroup.PermissionsEnum.EditPermissions);
      permissions.Add((long)WSUserGroup.PermissionsEnum.ViewDetails);
      // Permissions is inherited and is not created here, so this line depends on the base class
      // having created it already.
      Permissions.Add(new KeyValuePair<long, List<long>>(UserID, permissions));
    }
  }
}
