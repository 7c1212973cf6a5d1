/*
 * Defines the JSON envelopes the service receives from its web API and the payload types inside
 * them. Every EFWebResponse type has the same shape, a Success flag, an Errors list and a Data
 * member, and differs only in the type of Data; EFWebResponseGeneric<T> expresses that shape once
 * for any payload. Types declared without an access modifier are internal, so only this assembly
 * can deserialize into them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FaxWorkerService
{
    class EFWebResponseQueryMessage
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("Errors")]
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        [JsonProperty("Data")]
        public QueryMessageResult Data { get; set; }
    }

    /// <summary>
    /// Message query payload: two ID markers and the list of records; Messages stays null when the
    /// JSON omits it, since unlike Errors it has no initializer.
    /// </summary>
    class QueryMessageResult
    {
        [JsonProperty("LastID")]
        public long LastID { get; set; }
        [JsonProperty("PreviousID")]
        public long PreviousID { get; set; }
        [JsonProperty("Messages")]
        public List<MessageRecord> Messages { get; set; }
    }

    class MessageRecord
    {
        [JsonProperty("ID")]
        public long ID { get; set; }
        [JsonProperty("Title")]
        public string Title { get; set; }
        [JsonProperty("Message")]
        public string Message { get; set; }
        /// <summary>
        /// Kept as a raw long exactly as the JSON gives it; no conversion to a date happens here.
        /// </summary>
        [JsonProperty("CreatedOn")]
        public long CreatedOn { get; set; }
    }

    /// <summary>
    /// Nested under GetPromoCodeResult.PromoUI, splitting the promo screen data into a share part
    /// and a redeem part.
    /// </summary>
    public class PromoUIInfo
    {
        [JsonProperty("Share")]
        public PromoUIShare Share { get; set; }
        [JsonProperty("Redeem")]
        public PromoUIRedeem Redeem { get; set; }
    }

    public class PromoUIShare
    {
        [JsonProperty("Message")]
        public string Message { get; set; }
        [JsonProperty("Link")]
        public string Link { get; set; }
    }

    public class PromoUIRedeem
    {
        [JsonProperty("EnableInput")]
        public bool EnableInput { get; set; }
        [JsonProperty("Message")]
        public string Message { get; set; }
    }

    class EFWebResponseGetPromoCode
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("Errors")]
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        [JsonProperty("Data")]
        public GetPromoCodeResult Data { get; set; }
    }
    public class GetPromoCodeResult
    {
        [JsonProperty("PromoCode")]
        public string PromoCode { get; set; }
        [JsonProperty("Url")]
        public string Url { get; set; }
        [JsonProperty("Title")]
        public string Title { get; set; }
        [JsonProperty("Content")]
        public string Content { get; set; }
        [JsonProperty("PromoUI")]
        public PromoUIInfo PromoUI {get;set;}
    }

    class EFWebResponseGetAnnouncement
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("Errors")]
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        [JsonProperty("Data")]
        public GetAnnouncementResult Data { get; set; }
    }

    public class GetAnnouncementResult
    {
        [JsonProperty("Version")]
        public string Version { get; set; }
        [JsonProperty("Url")]
        public string Url { get; set; }
        [JsonProperty("Exist")]
        public bool Exist { get; set; }
    }

    /// <summary>
    /// Without JsonProperty attributes, Json.NET matches these properties by name, ignoring case
    /// when deserializing, so the JSON keys must still read Success, Errors and Data in some
    /// casing.
    /// </summary>
    public class EFWebResponseTransferCredit
    {
        public bool Success { get; set; }
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        public TransferCreditResult Data { get; set; }
    }

    public class EFWebResponseSignin
    {
        public bool Success { get; set; }
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        public UserLoginResult Data { get; set; }
    }

    /// <summary>
    /// Sign-out responses carry the same UserLoginResult payload as sign-in, so both deserialize
    /// into the same data-contract members.
    /// </summary>
    public class EFWebResponseSignout
    {
        public bool Success { get; set; }
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        public UserLoginResult Data { get; set; }
    }

    /// <summary>
    /// Any envelope can be read as EFWebResponseGeneric of its payload instead of adding another
    /// class; for example EFWebResponseGeneric&lt;TransferCreditResult&gt; has the same members as
    /// EFWebResponseTransferCredit.
    /// </summary>
    public class EFWebResponseGeneric<T>
    {
        public bool Success { get; set; }
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        public T Data { get; set; }
    }
    public class TransferCreditResult
    {
        public Quota Quota { get; set; }
    }
    /// <summary>
    /// Data is a string here, for responses whose payload is a plain JSON string value rather than
    /// an object.
    /// </summary>
    public class EFWebResponseBase
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("Errors")]
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        [JsonProperty("Data")]
        public string Data { get; set; }
    }

    public class EFWebResponseWebPortalLoginUrlResult
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("Errors")]
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        [JsonProperty("Data")]
        public WebPortalLoginUrlResult Data { get; set; }
    }

    class EFWebResponseQueryCoverPage
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("Errors")]
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        [JsonProperty("Data")]
        public CoverPageQueryResult Data { get; set; }
    }

    /// <summary>
    /// Cover page list with a Version string and a NoChange flag; CoverPages has no initializer, so
    /// it is null whenever the JSON omits it.
    /// </summary>
    public class CoverPageQueryResult
    {
        [JsonProperty("CoverPages")]
        public List<CoverPageRecord> CoverPages { get; set; }
        [JsonProperty("Version")]
        public string Version { get; set; }
        [JsonProperty("NoChange")]
        public bool NoChange { get; set; }

        /// <summary>
        /// Nested inside CoverPageQueryResult, so other code names it
        /// CoverPageQueryResult.CoverPageRecord; all its members, the ID included, are strings.
        /// </summary>
        public class CoverPageRecord
        {
            [JsonProperty("CoverPageID")]
            public string CoverPageID { get; set; }
            [JsonProperty("Locale")]
            public string Locale { get; set; }
            [JsonProperty("PreviewUrl")]
            public string PreviewUrl { get; set; }
            [JsonProperty("HtmlUrl")]
            public string HtmlUrl { get; set; }
            [JsonProperty("Version")]
            public string Version { get; set; }
        }
    }

    public class EFWebResponseConvertHTMLToPDF
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("Errors")]
        public List<ErrorInfo> Errors { get; set; } = new List<ErrorInfo>();
        [JsonProperty("Data")]
        public PDFContent Data { get; set; }
    }
    /// <summary>
    /// OutputContent holds the converted PDF as a string; how the document is encoded in it is not
    /// decided by this type.
    /// </summary>
    public class PDFContent
    {
        [JsonProperty("OutputContent")]
        public string OutputContent { get; set; }
    }
    public class WebPortalLoginUrlResult
    {
        [JsonProperty("LoginUrl")]
        public string LoginUrl { get; set; }
    }
}
