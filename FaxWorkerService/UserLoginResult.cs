/*
 * Request and result data for signing in, with member names fixed for both Json.NET and
 * data-contract serialization.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;


namespace FaxWorkerService
{
    /// <summary>
    /// Each property carries the same name in JsonProperty and DataMember, so either serializer
    /// writes identical keys.
    /// </summary>
    [DataContract]
    public class UserLoginReqData
    {
        [JsonProperty("AccountType")]
        [DataMember(Name = "AccountType")]
        public string AccountType { get; set; }

        [JsonProperty("LoginID")]
        [DataMember(Name = "LoginID")]
        public string LoginID { get; set; }

        [JsonProperty("Email")]
        [DataMember(Name = "Email")]
        public string Email { get; set; }

        [JsonProperty("IDToken")]
        [DataMember(Name = "IDToken")]
        public string IDToken { get; set; }

        [JsonProperty("DisplayName")]
        [DataMember(Name = "DisplayName")]
        public string DisplayName { get; set; }

        [JsonProperty("UserUID")]
        [DataMember(Name = "UserUID")]
        public string UserUID { get; set; }

        [JsonProperty("PhotoUrl")]
        [DataMember(Name = "PhotoUrl")]
        public string PhotoUrl { get; set; }
    }

    /// <summary>
    /// Because the class is a DataContract, only DataMember fields are serialized, and Json.NET
    /// also takes its key names from those attributes; SignInOn starts at 0 and UserDetails at null
    /// when the data omits them.
    /// </summary>
    [DataContract]
    public class UserLoginResult
    {
        [DataMember(Name = "SignInOn")]
        public long SignInOn = 0;

        [DataMember(Name = "Quota")]
        public Quota Quota;

        [DataMember(Name = "UserDetails")]
        public GetUserResult UserDetails = null;
    }
}
