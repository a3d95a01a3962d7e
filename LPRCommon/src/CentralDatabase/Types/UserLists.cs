/*
 * Wraps user lists for JSON: a plain list of users, and one user's ID paired with the IDs of the
 * groups it belongs to.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class UserList
    {
        /// <summary>
        /// Required.Always means JSON must include this list and it must not be null; the
        /// constructors supply empty lists so new objects serialize.
        /// </summary>
        [JsonProperty("users", Required = Required.Always)]
        public List<User> Users { get; set; }

        #region Construction
        public UserList()
        {
            Users = new List<User>();
        }

        #endregion

    }

    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class UserGroupMembershipForUser
    {
        [JsonProperty("userid", Required = Required.Always)]
        public long UserID { get; set; }
        /// <summary>
        /// The user ID is required too; a missing value fails deserialization.
        /// </summary>
        [JsonProperty("groupids", Required = Required.Always)]
        public List<long> GroupIDs { get; set; }

        #region Construction
        public UserGroupMembershipForUser()
        {
            GroupIDs = new List<long>();
        }

        #endregion

    }
}
