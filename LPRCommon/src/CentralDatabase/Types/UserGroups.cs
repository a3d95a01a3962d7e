/*
 * Models a user group for JSON exchange, with its members, group type and per-group permissions,
 * on top of PermissionsObject. The permission overrides hand PermissionsEnum to the base type's
 * generic helpers, so permission numbers are read against this group's enum. UserGroupList wraps a
 * collection of groups for transfer.
 */
using LPRCommon.CentralDatabase.Database;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class UserGroup : PermissionsObject
    {
        /// <summary>
        /// Values are stored as longs in the Permissions list, so their numbers must stay fixed;
        /// renumbering would reassign existing grants.
        /// </summary>
        public enum PermissionsEnum
        {
            [Abbreviation("UserGroup.Edit")]
            [ShortName("Edit")]
            [Description("Edit Group Details")]
            Edit = 0,
            [Abbreviation("UserGroup.EditPermissions")]
            [ShortName("Edit Permisions")]
            [Description("Edit permissions of the group")]
            EditPermissions = 1,
            [Abbreviation("UserGroup.EditMembers")]
            [ShortName("Edit membership")]
            [Description("Add/Edit/Delete members for the group")]
            EditMembers = 2,
            [Abbreviation("UserGroup.ViewDetails")]
            [ShortName("View details")]
            [Description("View the details of the group.")]
            ViewDetails = 3
        };
        /// <summary>
        /// Sent as a number in JSON by default, so these values must also stay fixed.
        /// </summary>
        public enum TypeOfGroupEnum
        {
            [Abbreviation("UserGroup.MultiUserGroup")]
            [Description("A normal group consisting of multiple users.")]
            MultiUserGroup = 0,
            [Abbreviation("UserGroup.SingleUserGroup")]
            [Description("A group of one user, automatically created for each user.")]
            SingleUserGroup = 1,
            [Abbreviation("UserGroup.AllUserGroup")]
            [Description("Both single and multi user groups, used when the UserGroup object is used as a filter.")]
            AllUserGroup = 2
        };
        [JsonProperty("guid", Required = Required.Default)]
        public string GUID { get; set; }
        [JsonProperty("groupname", Required = Required.Default)]
        public string GroupName { get; set; }
        [JsonProperty("description", Required = Required.Default)]
        public string Description { get; set; }
        /// <summary>
        /// Member IDs are plain longs; nothing here checks for duplicates.
        /// </summary>
        [JsonProperty("memberids", Required = Required.Default)]
        public List<long> MemberIDs { get; set; }
        [JsonProperty("grouptype", Required = Required.Default)]
        public TypeOfGroupEnum GroupType { get; set; }

        #region Construction

        public UserGroup() // default constructor override
        {
            // Each new group gets a fresh GUID and empty text rather than null; no owner or
            // permissions are set here.
            GUID = Guid.NewGuid().ToString();
            MemberIDs = new List<long>();
            GroupName = "";
            Description = "";
            GroupType = TypeOfGroupEnum.MultiUserGroup;
        }
        /// <summary>
        /// Builds a group owned by UserID and grants that same ID all four permissions as one
        /// entry, the pair (UserID, [0, 2, 1, 3]). Permissions must already exist when this runs.
        /// </summary>
        public UserGroup(long UserID)
        {
            GUID = Guid.NewGuid().ToString();
            MemberIDs = new List<long>();
            GroupName = "";
            Description = "";
            GroupType = TypeOfGroupEnum.MultiUserGroup;
            OwnerID = UserID;
            List<long> permissions = new List<long>();
            permissions.Add((long)UserGroup.PermissionsEnum.Edit);
            permissions.Add((long)UserGroup.PermissionsEnum.EditMembers);
            permissions.Add((long)UserGroup.PermissionsEnum.EditPermissions);
            permissions.Add((long)UserGroup.PermissionsEnum.ViewDetails);
            this.Permissions.Add(new KeyValuePair<long, List<long>>(UserID, permissions));
        }
        #endregion

        #region Methods
        public override string ToString()
        {
            // Falls back to the base text only when GroupName is null; the constructors set it to
            // empty, so it normally returns the name even if blank.
            if (GroupName != null)
                return GroupName;
            return base.ToString();
        }
        public override string GetGroupPermissionsAsHumanString(long group)
        {
            // Each override passes PermissionsEnum to the matching generic base method.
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
            return this.GetAllPermissionsAsString<PermissionsEnum>();
        }
        #endregion
    }

    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class UserGroupList
    {
        /// <summary>
        /// UserGroups must be present in JSON, and the constructor's empty list keeps a new
        /// instance serializable.
        /// </summary>
        [JsonProperty("usergroups", Required = Required.Always)]
        public List<UserGroup> UserGroups { get; set; }

        #region Construction
        public UserGroupList()
        {
            UserGroups = new List<UserGroup>();
        }

        #endregion

    }
}
