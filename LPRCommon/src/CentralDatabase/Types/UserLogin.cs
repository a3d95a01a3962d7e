/*
 * Defines the login exchange. LoginDetails carries a client's credentials, token, client GUID and
 * requested action. LoginStatus carries the server's reply: a success flag, message, permission
 * names, user details, and a client version string with a download address.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class LoginDetails
    {
        /// <summary>
        /// Json.NET writes this enum as its number by default, so reordering the members changes
        /// what each action means on the wire.
        /// </summary>
        public enum LoginAction
        {
            Login,
            IsUserNameAvailable,
            ResetPassword
        };
        [JsonProperty("username", Required = Required.Default)]
        public string Username { get; set; }
        [JsonProperty("password", Required = Required.Default)]
        public string Password { get; set; }

        [JsonProperty("token", Required = Required.Default)]
        public string Token { get; set; }
        [JsonProperty("action", Required = Required.Default)]
        public LoginAction Action { get; set; }
        [JsonProperty("clientguid", Required = Required.Default)]
        public string ClientGUID { get; set; }

        #region Construction
        public LoginDetails()
        {
            // An omitted action deserializes as Login.
            Action = LoginAction.Login;
        }
        #endregion

    }
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class LoginStatus
    {
        /// <summary>
        /// Only success is mandatory; a reply missing it fails deserialization.
        /// </summary>
        [JsonProperty("success", Required = Required.Always)]
        public bool Success { get; set; }
        [JsonProperty("message", Required = Required.Default)]
        public string Message { get; set; }
        [JsonProperty("permissions", Required = Required.Default)]
        public List<string> Permissions { get; set; }
        [JsonProperty("user", Required = Required.Default)]
        public User UserDetails { get; set; }
        [JsonProperty("issuperadmin", Required = Required.Default)]
        public bool IsSuperAdmin { get; set; }
        [JsonProperty("obvobexversion", Required = Required.Default)]
        public string ObvoBexVersion { get; set; }
        [JsonProperty("obvobexdownloadurl", Required = Required.Default)]
        public string ObvoBexDownloadURL { get; set; }

        #region Construction
        public LoginStatus()
        {
            IsSuperAdmin = false;
            // Empty rather than null, so callers get text even when the reply omits the version.
            ObvoBexVersion = "";
        }
        #endregion

    }
}
