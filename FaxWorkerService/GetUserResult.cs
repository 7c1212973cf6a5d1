/*
 * Models the user profile that the service gets back as JSON, read with Json.NET under the exact
 * member names in each JsonProperty attribute. GetUserResult holds flags, thresholds, a credit
 * balance, a token and nested objects, one of which is UserDetails with the user's contact and
 * password fields. Clone gives a shallow copy of the whole profile.
 */
using Newtonsoft.Json;

namespace FaxWorkerService
{
    public class GetUserResult
    {
        [JsonProperty("FirstPurchaseBonusRedeemed")]
        public bool FirstPurchaseBonusRedeemed { get; set; }
        [JsonProperty("EnableSharePromoCode")]
        public bool EnableSharePromoCode { get; set; }
        [JsonProperty("EnableRedeemPromoCode")]
        public bool EnableRedeemPromoCode { get; set; }
        [JsonProperty("Username")]
        public string Username { get; set; }
        [JsonProperty("UserSettings")]
        public UserSetting UserSettings { get; set; }
        [JsonProperty("SubmitJobsThreshold")]
        public long SubmitJobsThreshold { get; set; }
        [JsonProperty("SubmitRecipientsThreshold")]
        public long SubmitRecipientsThreshold { get; set; }
        [JsonProperty("PendingJobsBulk")]
        public long PendingJobsBulk { get; set; }
        [JsonProperty("PendingRecipientsBulk")]
        public long PendingRecipientsBulk { get; set; }
        [JsonProperty("Login")]
        public UserLoginData Login { get; set; }
        [JsonProperty("ShowDeleteAccount")]
        public bool ShowDeleteAccount { get; set; }
        /// <summary>
        /// Defaults to an empty string, so a response without an EFToken member leaves it empty
        /// rather than null.
        /// </summary>
        [JsonProperty("EFToken")]
        public string EFToken { get; set; } = "";
        [JsonProperty("UserDetails")]
        public UserDetails UserDetails { get; set; }
        [JsonProperty("FaxCreditBalance")]
        public int FaxCreditBalance { get; set; }
        [JsonProperty("AllowUserAccessAgent")]
        public bool AllowUserAccessAgent { get; set; }
        [JsonProperty("IsAdmin")]
        public bool IsAdmin { get; set; }
        [JsonProperty("IsVipAccount")]
        public bool IsVipAccount { get; set; }
        /// <summary>
        /// The user's custom settings as JSON text; the UI reads it into its own settings type.
        /// </summary>
        [JsonProperty("CustomSetting")]
        public string CustomSetting { get; set; }

        /// <summary>
        /// MemberwiseClone copies fields one level deep: UserSettings, Login and UserDetails stay
        /// shared with the original, so changing them through the copy changes the original too;
        /// callers must cast the returned object back to GetUserResult.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Account holder's contact data; every field is a plain string and none is checked here.
    /// </summary>
    public class UserDetails
    {
        [JsonProperty("Name")]
        public string Name { get; set; }
        [JsonProperty("Password")]
        public string Password { get; set; }
        [JsonProperty("Confirmation")]
        public string Confirmation { get; set; }
        [JsonProperty("PhoneNumber")]
        public string PhoneNumber { get; set; }
        [JsonProperty("Company")]
        public string Company { get; set; }
        [JsonProperty("Email")]
        public string Email { get; set; }
        [JsonProperty("Country")]
        public string Country { get; set; }
    }
}
