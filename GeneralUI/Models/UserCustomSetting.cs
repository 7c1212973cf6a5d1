/*
 * Holds the per-user preferences kept in the account's CustomSetting JSON. No attribute maps the
 * names, so with Json.NET defaults each property name is its JSON key, and renaming a property
 * stops its stored value from loading.
 */
namespace GeneralUI.Models
{
    /// <summary>
    /// The user's custom settings, stored on the account as JSON (GetUserResult.CustomSetting).
    /// </summary>
    public class UserCustomSetting
    {
        /// <summary>
        /// Only meaningful together with SS_AutoDeleteUnit, which holds the unit as text.
        /// </summary>
        public int SS_AutoDeleteValue { get; set; }
        public string SS_AutoDeleteUnit { get; set; }
        public bool SS_EnableAutoDial { get; set; }
        public bool SS_EnableAutoDeleteFwd { get; set; }
        public bool SS_EnableAutoDeleteOutbox { get; set; }
        public string SS_FaxLicenceKey { get; set; }
        public string SS_Theme { get; set; }
        public string SS_AppLanguage { get; set; }
        public bool SS_EnableAutoDialHome { get; set; }
        public bool SS_EnableAutoDialOffice { get; set; }
        public string SS_HomeAreaCode { get; set; }
        public string SS_OfficeAreaCode { get; set; }
        public string SS_Country { get; set; }
        public string PrintAdvancedSetting { get; set; }
        /// <summary>
        /// Width and height are in inches, as their names state, and are kept as doubles.
        /// </summary>
        public double NaturalResolutionJobWidthInInch { get; set; }
        public double NaturalResolutionJobHeightInInch { get; set; }
        public string SS_Tel { get; set; }
        public string SS_Fax { get; set; }
        public string SS_CompanyName { get; set; }
        public string SS_ContactNumber { get; set; }
    }
}
