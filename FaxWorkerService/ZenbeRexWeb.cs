/*
 * Calls the fax web service over HTTP and returns each reply as a typed envelope. Each public call
 * hands a route and a request body to post or send. send builds the URL from the configured base
 * address, sends the body as JSON through the one shared HttpClient, and parses the reply into the
 * envelope type. It returns null on any failure after storing the reason in the static Error. Each
 * caller then substitutes a failed envelope from errors(), which copies that Error. Because Error
 * is a single static value, it must be read right after the call that set it, before another call
 * begins.
 */
using FaxWorkerService;
using FaxWorkerServiceDatabase;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Client of the fax web service. Every call sends JSON to the base address kept under
/// webServiceUrl in the [Config] section of FAX852.ini and returns the parsed reply envelope.
/// A call that fails (no address, no server, non-success status, bad JSON) never throws: it
/// returns an envelope with Success false and one error, and Error holds the transport error of
/// the last call ("" after a call that reached the service).
/// </summary>
internal static class ZenbeRexWeb
{
    /// <summary>
    /// The executing assembly's version, which createUser sends and DeviceInfo.AppVer returns.
    /// </summary>
    public static readonly string AppVersion = typeof(ZenbeRexWeb).Assembly.GetName().Version.ToString();

    /// <summary>
    /// Set by send, getCoverPageImage and submitJob: "" on success, otherwise the reason for the
    /// last failure.
    /// </summary>
    public static string Error { get; private set; } = "";

    /// <summary>
    /// One client is shared by every call and has no BaseAddress, so each request carries a full
    /// URL and HttpClient's default timeout applies.
    /// </summary>
    private static readonly HttpClient client = new HttpClient();

    private static string baseAddress()
    {
        return FaxSetting.getSettingString(FaxSetting.L_WEB_SERVICE_URL).Trim().TrimEnd('/');
    }

    /// <summary>
    /// Returns the parsed reply, or null after setting Error and logging it, so every caller treats
    /// null as failure.
    /// </summary>
    private static async Task<T> send<T>(HttpMethod method, string route, object body) where T : class
    {
        try
        {
            string address = baseAddress();
            // With no address configured, no request is sent at all.
            if (address.Length == 0)
            {
                Error = "web service address is not set (" + FaxSetting.L_WEB_SERVICE_URL + ")";
                return null;
            }
            using (HttpRequestMessage request = new HttpRequestMessage(method, address + route))
            {
                // A null body, used only by getService, sends a request with no content.
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    // The reply text is read before the status check but is used only on success,
                    // so a server's error body is not included in Error.
                    string text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        Error = "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase + " " + route;
                        return null;
                    }
                    // Json.NET returns null for empty text or a literal null, which the next check
                    // turns into a failure; malformed JSON throws and is handled by the catch
                    // below.
                    T result = JsonConvert.DeserializeObject<T>(text);
                    if (result == null)
                    {
                        Error = "empty reply " + route;
                        return null;
                    }
                    // Clears the error left by an earlier failed call.
                    Error = "";
                    return result;
                }
            }
        }
        catch (Exception ex)
        {
            // Catches network failures, timeouts, malformed URLs and JSON errors, and keeps only
            // the exception message.
            Error = ex.Message;
        }
        // Only failures reach this line, since the success path returns inside the using block.
        FaxService.Log.Info("ZenbeRexWeb " + route + " error:" + Error);
        return null;
    }

    private static Task<T> post<T>(string route, object body) where T : class
    {
        return send<T>(HttpMethod.Post, route, body);
    }

    private static List<ErrorInfo> errors()
    {
        // Wraps the current Error, so it must be called straight after the failed send; after an
        // HTTP 500 from /api/user/get, for example, the message is "HTTP 500" plus the reason
        // phrase and the route.
        return new List<ErrorInfo>() { new ErrorInfo() { Code = "TRANSPORT", Message = Error } };
    }

    public static async Task<ZenbeRexWebResponseGetService> getService()
    {
        // The only envelope call made with GET, so its request has no body.
        return await send<ZenbeRexWebResponseGetService>(HttpMethod.Get, "/api/service", null)
            ?? new ZenbeRexWebResponseGetService() { Success = false, Errors = errors() };
    }

    public static async Task<ZenbeRexWebResponseCreateUser> createUser()
    {
        // The anonymous object serializes as {"AppVersion":"…"} with the assembly version as the
        // value.
        return await post<ZenbeRexWebResponseCreateUser>("/api/user/create", new { AppVersion })
            ?? new ZenbeRexWebResponseCreateUser() { Success = false, Errors = errors() };
    }

    public static async Task<ZenbeRexWebResponseGetUser> getUser(string userUID)
    {
        return await post<ZenbeRexWebResponseGetUser>("/api/user/get", new { UserUID = userUID })
            ?? new ZenbeRexWebResponseGetUser() { Success = false, Errors = errors() };
    }

    public static async Task<ZenbeRexWebResponseUpdateUser> updateUser(string userUID, string platformType, string fullName, string phone, string email, string pageSize)
    {
        return await post<ZenbeRexWebResponseUpdateUser>("/api/user/update", new { UserUID = userUID, PlatformType = platformType, FullName = fullName, Phone = phone, Email = email, PageSize = pageSize })
            ?? new ZenbeRexWebResponseUpdateUser() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseQueryQuota> getUserQuota(string userUID)
    {
        return await post<EFWebResponseQueryQuota>("/api/user/quota", new { UserUID = userUID })
            ?? new EFWebResponseQueryQuota() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseQueryMessage> queryMessage(string userUID, long lastID)
    {
        return await post<EFWebResponseQueryMessage>("/api/message/query", new { UserUID = userUID, LastID = lastID })
            ?? new EFWebResponseQueryMessage() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseQueryPrice> queryPrice(string userUID, string version)
    {
        return await post<EFWebResponseQueryPrice>("/api/price/query", new { UserUID = userUID, Version = version })
            ?? new EFWebResponseQueryPrice() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseQueryCoverPage> queryCoverPage(string userUID, string version)
    {
        return await post<EFWebResponseQueryCoverPage>("/api/coverpage/query", new { UserUID = userUID, Version = version })
            ?? new EFWebResponseQueryCoverPage() { Success = false, Errors = errors() };
    }

    /// <summary>
    /// Fetches the preview image at url (absolute, or a route on the service) and returns it as
    /// base64 text; "" when it cannot be had.
    /// </summary>
    public static async Task<string> getCoverPageImage(string url)
    {
        try
        {
            // The scheme check is case-sensitive. With no base address set, a relative url stays
            // relative, and the shared client, which has no BaseAddress, throws into the catch
            // below.
            string address = url.StartsWith("http://") || url.StartsWith("https://") ? url : baseAddress() + url;
            using (HttpResponseMessage response = await client.GetAsync(address))
            {
                if (response.IsSuccessStatusCode)
                {
                    Error = "";
                    // The raw image bytes are base64 encoded and returned with no check on the
                    // content type.
                    return Convert.ToBase64String(await response.Content.ReadAsByteArrayAsync());
                }
                // A non-success status falls through to the log and return "" below.
                Error = "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase + " " + url;
            }
        }
        catch (Exception ex)
        {
            Error = ex.Message;
        }
        FaxService.Log.Info("ZenbeRexWeb getCoverPageImage error:" + Error);
        return "";
    }

    public static async Task<EFWebResponseGetPromoCode> getPromoCode(string userUID)
    {
        return await post<EFWebResponseGetPromoCode>("/api/promocode/get", new { UserUID = userUID })
            ?? new EFWebResponseGetPromoCode() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseGetAnnouncement> getAnnouncement(string userUID)
    {
        return await post<EFWebResponseGetAnnouncement>("/api/announcement/get", new { UserUID = userUID })
            ?? new EFWebResponseGetAnnouncement() { Success = false, Errors = errors() };
    }

    /// <summary>
    /// Sends a job with its PDF documents (base64, read from each document's Path, or its Image
    /// when no file is there), its recipients by UID, and the cover page fields. A document that
    /// cannot be read makes the call fail with Error set.
    /// </summary>
    public static async Task<ZenbeRexWebResponseSubmitJob> submitJob(string folderPath, string userUID, string platformType, string reference, FaxJob job, ICollection<FaxDocument> documents, ICollection<FaxRecipients> recipients, string priceVersion, string coverPageFrom, string coverPageSubject, string coverPageBody, string coverPageID, int coverPageEnabled)
    {
        // Stays null when building the body or posting fails, so the return line below supplies
        // the failed envelope.
        ZenbeRexWebResponseSubmitJob result = null;
        try
        {
            // The body is built inside the try, so a file that cannot be read ends in the catch
            // below and the request is never posted.
            var body = new
            {
                UserUID = userUID,
                PlatformType = platformType,
                Reference = reference,
                PriceVersion = priceVersion,
                Job = new { job.ID, job.TotalPages, Credits = job.credits, ScheduleOn = job.scheduleOn, job.FileName },
                Documents = documents.Select(d => new { d.UID, d.Name, Pages = d.Page, Content = Convert.ToBase64String(d.Path != null && File.Exists(d.Path) ? File.ReadAllBytes(d.Path) : d.Image ?? new byte[0]) }).ToList(),
                Recipients = recipients.Select(r => new { r.UID, r.Name, r.FaxNumber }).ToList(),
                CoverPage = new { Enabled = coverPageEnabled, ID = coverPageID, From = coverPageFrom, Subject = coverPageSubject, Body = coverPageBody }
            };
            // Logs the folder and file name before posting, whatever the outcome.
            FaxService.Log.Info("ZenbeRexWeb submitJob:" + folderPath + ", " + job.FileName);
            result = await post<ZenbeRexWebResponseSubmitJob>("/api/job/submit", body);
        }
        catch (Exception ex)
        {
            Error = ex.Message;
        }
        // If post failed, Error was already set by send; if building the body threw, Error holds
        // that exception's message.
        return result ?? new ZenbeRexWebResponseSubmitJob() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseQueryJob> queryJobs(string userUID, List<FaxJob> jobs)
    {
        // Only the JobUID of each FaxJob is sent, and the Jobs dictionary in the reply is keyed by
        // those UIDs.
        return await post<EFWebResponseQueryJob>("/api/job/query", new { UserUID = userUID, Jobs = jobs.Select(j => j.JobUID).ToList() })
            ?? new EFWebResponseQueryJob() { Success = false, Errors = errors() };
    }

    /// <summary>
    /// The service replies with an EFWebResponseConvertHTMLToPDF (Data.OutputContent is the report
    /// as base64 PDF). Success and Errors are that reply's; Data is the base64 of the reply as
    /// JSON, the form the detail screen decodes.
    /// </summary>
    public static async Task<EFWebResponseBase> getTransmissionReport(string userUID, string html)
    {
        // Sends the HTML to the report route and gets the PDF back as base64 inside the reply's
        // Data.
        EFWebResponseConvertHTMLToPDF reply = await post<EFWebResponseConvertHTMLToPDF>("/api/report/transmission", new { UserUID = userUID, Content = html });
        if (reply == null)
        {
            return new EFWebResponseBase() { Success = false, Errors = errors() };
        }
        // The whole reply is serialized again and base64 encoded, so the PDF ends up base64 inside
        // JSON inside base64, and readers must decode twice.
        return new EFWebResponseBase() { Success = reply.Success, Errors = reply.Errors, Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply))) };
    }

    public static async Task<EFWebResponseTransferCredit> transferCreditAsync(string userUID, string toUser, double credits)
    {
        // Credits are sent as a double, while amounts in the replies are decimals.
        return await post<EFWebResponseTransferCredit>("/api/credit/transfer", new { UserUID = userUID, ToUser = toUser, Credits = credits })
            ?? new EFWebResponseTransferCredit() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseSignin> signinAsync(string userUID, string idToken, string email, string loginID, string displayName, string accountType)
    {
        // Uses UserLoginReqData, the same type SigninFileUtils saves, instead of an anonymous
        // body.
        return await post<EFWebResponseSignin>("/api/signin", new UserLoginReqData() { UserUID = userUID, IDToken = idToken, Email = email, LoginID = loginID, DisplayName = displayName, AccountType = accountType })
            ?? new EFWebResponseSignin() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseSignout> signoutAsync(string userUID, string loginID, string accountType)
    {
        // The sign-out request takes the user UID, login ID and account type, but no token.
        return await post<EFWebResponseSignout>("/api/signout", new UserLogoutReqData() { UserUID = userUID, LoginID = loginID, AccountType = accountType })
            ?? new EFWebResponseSignout() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseWebPortalLoginUrlResult> getWebProtalLoginUrl(string userUID, string view)
    {
        // The view argument is passed through to the service unchanged.
        return await post<EFWebResponseWebPortalLoginUrlResult>("/api/portal/loginurl", new { UserUID = userUID, View = view })
            ?? new EFWebResponseWebPortalLoginUrlResult() { Success = false, Errors = errors() };
    }

    public static async Task<EFWebResponseGeneric<DeleteAccountResult>> DeleteAccount(string userUID)
    {
        // The delete reply uses the generic envelope directly; there is no named subclass for it.
        return await post<EFWebResponseGeneric<DeleteAccountResult>>("/api/user/delete", new { UserUID = userUID })
            ?? new EFWebResponseGeneric<DeleteAccountResult>() { Success = false, Errors = errors() };
    }
}
