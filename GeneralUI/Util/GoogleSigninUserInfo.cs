using Newtonsoft.Json;

namespace GeneralUI.Util
{
    /// <summary>
    /// The user-info endpoint's reply (OpenID Connect standard claims).
    /// </summary>
    public class GoogleSigninUserInfo
    {
        [JsonProperty("sub")]
        public string Sub { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("picture")]
        public string Picture { get; set; }
    }
}
