/*
 * Declares the typed reply envelopes that ZenbeRexWeb deserializes each route's JSON into, and the
 * data classes those envelopes carry in Data. Each envelope class only fixes the generic Data
 * type, or uses the bare base envelope when a route returns no typed data. The classes hold no
 * logic, so a reply's JSON keys must match these property names to be filled in.
 */
using System.Collections.Generic;

namespace FaxWorkerService
{
    /// <summary>
    /// Replies of the web service that build on the EFWebResponseGeneric envelope in JsonResult.cs,
    /// and the data they carry. Field names follow the gRPC twins (GrpcErrorInfo, GrpcQuota,
    /// GrpcSubscriptionData, GrpcUserLoginData); amounts are decimals and times Unix seconds.
    /// </summary>
    public class EFWebResponseQueryQuota : EFWebResponseGeneric<Quota>
    {
    }

    /// <summary>
    /// Data is the PriceQueryResult that queryPrice receives for the price version it sent.
    /// </summary>
    public class EFWebResponseQueryPrice : EFWebResponseGeneric<PriceQueryResult>
    {
    }

    public class EFWebResponseQueryJob : EFWebResponseGeneric<QueryJobData>
    {
    }

    /// <summary>
    /// Carries no typed Data, so callers of getService read only Success and Errors.
    /// </summary>
    public class ZenbeRexWebResponseGetService : EFWebResponseBase
    {
    }

    public class ZenbeRexWebResponseCreateUser : EFWebResponseGeneric<User>
    {
    }

    public class ZenbeRexWebResponseGetUser : EFWebResponseGeneric<GetUserResult>
    {
    }

    /// <summary>
    /// Like GetService, updateUser gets only the base envelope, with success and errors and no
    /// typed payload.
    /// </summary>
    public class ZenbeRexWebResponseUpdateUser : EFWebResponseBase
    {
    }

    public class ZenbeRexWebResponseSubmitJob : EFWebResponseGeneric<SubmitJobResult>
    {
    }

    /// <summary>
    /// ZenbeRexWeb also builds one itself, with Code "TRANSPORT" and the transport Error as
    /// Message, when a call fails before a reply can be parsed.
    /// </summary>
    public class ErrorInfo
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    public class Quota
    {
        public string RenewPlanUrl { get; set; }
        public decimal FreePagesAvailable { get; set; }
        /// <summary>
        /// Unix seconds; FaxServiceConversion.ConvertFromUnixTimestamp turns a value such as 86400
        /// into 1970-01-02 00:00 UTC.
        /// </summary>
        public long FreePagesAvailableValidUntil { get; set; }
        public decimal FreeCreditsAvailable { get; set; }
        public long FreeCreditsAvailableValidUntil { get; set; }
        public string FreeCreditsPeriod { get; set; }
        public decimal NonExpiredCredits { get; set; }
        public decimal PaidCredits { get; set; }
        public decimal GiftCredits { get; set; }
        public bool ShowPortalLink { get; set; }
        /// <summary>
        /// Holds the same fields as the Subscription in each Quota, whether from getUserQuota or a
        /// submitted job.
        /// </summary>
        public SubscriptionData Subscription { get; set; }
    }

    public class SubscriptionData
    {
        public string AccountNo { get; set; }
        public long CurrentCutOffDate { get; set; }
        public long ServiceEndDate { get; set; }
    }

    public class UserLoginData
    {
        public string AccountType { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string LoginID { get; set; }
        public string LoginName { get; set; }
    }

    /// <summary>
    /// Jobs are keyed by JobUID.
    /// </summary>
    public class QueryJobData
    {
        public Dictionary<string, QueryJobDataJob> Jobs { get; set; }
    }

    /// <summary>
    /// Recipients are keyed by the recipient UID the job was submitted with.
    /// </summary>
    public class QueryJobDataJob
    {
        /// <summary>
        /// The job-level Completed is separate from each recipient's own Completed.
        /// </summary>
        public bool NotExist { get; set; }
        public bool Completed { get; set; }
        public Dictionary<string, QueryJobDataJobRecipient> Recipients { get; set; }
    }

    public class QueryJobDataJobRecipient
    {
        /// <summary>
        /// An integer the service sends with each recipient's state.
        /// </summary>
        public int Version { get; set; }
        public string Status { get; set; }
        public string Error { get; set; }
        public bool Completed { get; set; }
        public QueryJobDataJobRecipientSentLog SentLog { get; set; }
    }

    public class QueryJobDataJobRecipientSentLog
    {
        public string DevicePort { get; set; }
        public int PagesSent { get; set; }
        /// <summary>
        /// StartOn and EndOn are Unix seconds, while TransTime is a double and may hold fractions.
        /// </summary>
        public long StartOn { get; set; }
        public long EndOn { get; set; }
        public double TransTime { get; set; }
        public int RetryCount { get; set; }
        public string RetryDetails { get; set; }
        public string CSID { get; set; }
    }

    public class SubmitJobResult
    {
        /// <summary>
        /// queryJobs sends the JobUID of each FaxJob, and QueryJobData.Jobs is keyed by that same
        /// value.
        /// </summary>
        public string JobUID { get; set; }
        public string JobRefNo { get; set; }
        public long EstimatedCompletionTime { get; set; }
        /// <summary>
        /// Has the same shape as the Data of getUserQuota, so the balance after submitting can be
        /// read from the submit reply itself.
        /// </summary>
        public Quota Quota { get; set; }
    }
}
