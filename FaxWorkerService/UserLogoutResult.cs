/*
 * Request and result data for signing out, mirroring the sign-in types with fewer request fields
 * and a LogoutDate in place of SignInOn.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace FaxWorkerService
{
    [DataContract]
    public class UserLogoutReqData
    {
        [JsonProperty("AccountType")]
        [DataMember(Name = "AccountType")]
        public string AccountType { get; set; }

        [JsonProperty("LoginID")]
        [DataMember(Name = "LoginID")]
        public string LoginID { get; set; }

        [JsonProperty("UserUID")]
        [DataMember(Name = "UserUID")]
        public string UserUID { get; set; }
    }

    [DataContract]
    public class UserLogoutResult
    {
        [JsonProperty("LogoutDate")]
        [DataMember(Name = "LogoutDate")]
        public long LogoutDate = 0;

        [JsonProperty("Quota")]
        [DataMember(Name = "Quota")]
        public Quota Quota;

        /// <summary>
        /// Reuses GetUserResult, so a logout result carries the same profile model as sign-in; it
        /// stays null if absent.
        /// </summary>
        [JsonProperty("UserDetails")]
        [DataMember(Name = "UserDetails")]
        public GetUserResult UserDetails = null;
    }
}
