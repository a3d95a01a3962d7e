/*
 * Carries a user ID and a filter command string for selecting user groups over JSON. Both are
 * optional, leaving UserID at 0 and FilterCommand null when absent.
 */
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class UserGroupFilter
    {
        [JsonProperty("userid", Required = Required.Default)]
        public long UserID { get; set; }
        [JsonProperty("filtercommand", Required = Required.Default)]
        public string FilterCommand { get; set; }

        #region Construction
        public UserGroupFilter()
        {
        }
        #endregion
    }
}
