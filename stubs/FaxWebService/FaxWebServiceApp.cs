// Stand-in for the fax web service, which sends faxes over phone lines and cannot be had here.
// It answers every route that ZenbeRexWeb (FaxWorkerService) calls, with state kept in memory
// and derived from the requests, plus the three external sign-in endpoints that LoginDialog
// (GeneralUI) calls (authorize, token, user info). Nothing is faxed: a job is accepted and
// later reported as completed, every recipient SENT.
//
// Start:  dotnet run --project stubs/FaxWebService -- --urls http://127.0.0.1:5080
// Point the service at it: FAX852.ini, section [Config], webServiceUrl=http://127.0.0.1:5080
// Option: --CompleteAfterSeconds N (default 0) delays the completed report of each job.
// Tests start it in-process with FaxWebServiceApp.Start(url), which alone maps the test route.
//
// Credits are billing: a new user has 0 credits, and a job or transfer needing more credits than
// the user has is refused. Only POST /test/grant-credits adds credits; it exists only
// when a test starts the stand-in through Start(url), never from the command line.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace FaxWebService
{
    public static class FaxWebServiceApp
    {
        /// <summary>
        /// Builds and starts the stand-in on url (e.g. http://127.0.0.1:5080); dispose or StopAsync
        /// the returned app to stop it.
        /// </summary>
        public static async Task<WebApplication> Start(string url)
        {
            WebApplication app = Build(new string[] { "--urls", url }, true);
            await app.StartAsync();
            return app;
        }

        public static WebApplication Build(string[] args, bool testRoutes = false)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions() { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            WebApplication app = builder.Build();
            FaxWebServiceStore store = new FaxWebServiceStore() { CompleteAfterSeconds = app.Configuration.GetValue<int>("CompleteAfterSeconds") };
            Map(app, store, testRoutes);
            return app;
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static string Self(HttpRequest request)
        {
            return request.Scheme + "://" + request.Host.Value;
        }

        static IResult Ok(object data)
        {
            return Results.Json(new { Success = true, Errors = new object[0], Data = data });
        }

        static IResult Fail(string code, string message)
        {
            return Results.Json(new { Success = false, Errors = new[] { new { Code = code, Message = message } }, Data = (object)null });
        }

        static IResult NoUser()
        {
            return Fail("USER_NOT_FOUND", "User not found");
        }

        static object Quota(StandInUser user)
        {
            return new
            {
                RenewPlanUrl = "",
                FreePagesAvailable = 0m,
                FreePagesAvailableValidUntil = 0L,
                FreeCreditsAvailable = 0m,
                FreeCreditsAvailableValidUntil = 0L,
                FreeCreditsPeriod = "",
                NonExpiredCredits = user.Credits,
                PaidCredits = user.Credits,
                GiftCredits = 0m,
                ShowPortalLink = true,
                Subscription = (object)null
            };
        }

        static object UserDetails(StandInUser user)
        {
            return new
            {
                FirstPurchaseBonusRedeemed = false,
                EnableSharePromoCode = false,
                EnableRedeemPromoCode = false,
                user.Username,
                UserSettings = new { user.FullName, user.Email, user.PageSize },
                SubmitJobsThreshold = 10L,
                SubmitRecipientsThreshold = 10L,
                PendingJobsBulk = 10L,
                PendingRecipientsBulk = 10L,
                Login = user.Login == null ? null : new { user.Login.AccountType, user.Login.DisplayName, user.Login.Email, user.Login.LoginID, LoginName = user.Login.Email },
                ShowDeleteAccount = true,
                EFToken = ""
            };
        }

        static void Map(WebApplication app, FaxWebServiceStore store, bool testRoutes)
        {
            app.MapGet("/api/service", () => Ok("fax web service stand-in"));

            app.MapPost("/api/user/create", () =>
            {
                StandInUser user = store.CreateUser();
                return Ok(new { user.UserUID, user.Username });
            });

            app.MapPost("/api/user/get", (UserRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                return user == null ? NoUser() : Ok(UserDetails(user));
            });

            app.MapPost("/api/user/update", (UpdateUserRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                if (user == null)
                {
                    return NoUser();
                }
                lock (store.Lock)
                {
                    user.FullName = r.FullName ?? "";
                    user.Email = r.Email ?? "";
                    user.Phone = r.Phone ?? "";
                    user.PageSize = r.PageSize ?? "";
                }
                return Ok(null);
            });

            app.MapPost("/api/user/quota", (UserRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                return user == null ? NoUser() : Ok(Quota(user));
            });

            app.MapPost("/api/user/delete", (UserRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                if (user == null)
                {
                    return NoUser();
                }
                lock (store.Lock)
                {
                    store.Users.Remove(user.UserUID);
                }
                return Ok(new { Quota = Quota(user), UserDetails = UserDetails(user) });
            });

            app.MapPost("/api/message/query", (MessageRequest r) =>
            {
                if (store.FindUser(r.UserUID) == null)
                {
                    return NoUser();
                }
                var messages = new[] { new { ID = 1L, Title = "Welcome", Message = "Welcome to the fax web service stand-in.", CreatedOn = 1700000000L } }
                    .Where(m => m.ID > r.LastID).ToList();
                return Ok(new { LastID = messages.Count > 0 ? messages.Max(m => m.ID) : r.LastID, PreviousID = r.LastID, Messages = messages });
            });

            app.MapPost("/api/price/query", (VersionRequest r) =>
            {
                if (store.FindUser(r.UserUID) == null)
                {
                    return NoUser();
                }
                if (r.Version == FaxWebServiceStore.PriceVersion)
                {
                    return Ok(new { NoChange = true, Version = FaxWebServiceStore.PriceVersion });
                }
                return Ok(new
                {
                    NoChange = false,
                    Version = FaxWebServiceStore.PriceVersion,
                    Rules = FaxWebServiceStore.Prices.ToDictionary(p => p.Prefix, p => new { p.Regex, p.ExcludeRegex, PriceCode = p.Code }),
                    Prices = FaxWebServiceStore.Prices.ToDictionary(p => p.Code, p => new { p.CountryCode, p.Name, p.TName, p.Prefix, p.Credits }),
                    Products = new object[0],
                    Countries = FaxWebServiceStore.Countries
                });
            });

            app.MapPost("/api/coverpage/query", (VersionRequest r, HttpRequest request) =>
            {
                if (store.FindUser(r.UserUID) == null)
                {
                    return NoUser();
                }
                if (r.Version == FaxWebServiceStore.CoverPageVersion)
                {
                    return Ok(new { NoChange = true, Version = FaxWebServiceStore.CoverPageVersion });
                }
                string self = Self(request);
                return Ok(new
                {
                    NoChange = false,
                    Version = FaxWebServiceStore.CoverPageVersion,
                    CoverPages = FaxWebServiceStore.CoverPages.Select(c => new { CoverPageID = c[0], Locale = c[1], PreviewUrl = self + "/coverpage/" + c[0] + "/preview.png", HtmlUrl = self + "/coverpage/" + c[0] + "/page.html", Version = FaxWebServiceStore.CoverPageVersion }).ToList()
                });
            });

            app.MapGet("/coverpage/{id}/preview.png", (string id) =>
                FaxWebServiceStore.CoverPages.Any(c => c[0] == id) ? Results.Bytes(StandInFiles.BlankPng(85, 110), "image/png") : Results.NotFound());

            app.MapGet("/coverpage/{id}/page.html", (string id) =>
                FaxWebServiceStore.CoverPages.Any(c => c[0] == id) ? Results.Content("<html><body><h1>FAX</h1><p>From: {from}</p><p>Subject: {subject}</p><p>{body}</p></body></html>", "text/html") : Results.NotFound());

            app.MapPost("/api/promocode/get", (UserRequest r) =>
                store.FindUser(r.UserUID) == null ? NoUser() : Ok(new { PromoCode = "", Url = "", Title = "", Content = "", PromoUI = new { Share = new { Message = "", Link = "" }, Redeem = new { EnableInput = false, Message = "" } } }));

            app.MapPost("/api/announcement/get", (UserRequest r) =>
                store.FindUser(r.UserUID) == null ? NoUser() : Ok(new { Version = "0", Url = "", Exist = false }));

            app.MapPost("/api/job/submit", (SubmitJobRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                if (user == null)
                {
                    return NoUser();
                }
                if (r.Recipients == null || r.Recipients.Count == 0)
                {
                    return Fail("NO_RECIPIENT", "The job has no recipient");
                }
                if (r.Documents == null || r.Documents.Count == 0)
                {
                    if (r.CoverPage == null || r.CoverPage.Enabled == 0)
                    {
                        return Fail("NO_DOCUMENT", "The job has no document");
                    }
                }
                int pages = r.Job != null && r.Job.TotalPages > 0 ? r.Job.TotalPages : (r.Documents ?? new List<DocumentRequest>()).Sum(d => Math.Max(d.Pages, 1)) + (r.CoverPage != null && r.CoverPage.Enabled != 0 ? 1 : 0);
                decimal credits = 0m;
                foreach (RecipientRequest recipient in r.Recipients)
                {
                    StandInPrice price = FaxWebServiceStore.PriceFor(recipient.FaxNumber);
                    string local = price == null ? "" : recipient.FaxNumber.Substring(price.Prefix.Length);
                    if (price == null || !Regex.IsMatch(local, price.Regex) || (price.ExcludeRegex.Length > 0 && Regex.IsMatch(local, price.ExcludeRegex)))
                    {
                        return Fail("INVALID_FAX_NUMBER", "Invalid recipient fax number: " + recipient.FaxNumber);
                    }
                    credits += price.Credits * pages;
                }
                StandInJob job;
                lock (store.Lock)
                {
                    if (credits > user.Credits)
                    {
                        return Fail("INSUFFICIENT_CREDITS", "Not enough credits: the job needs " + credits + ", the balance is " + user.Credits);
                    }
                    user.Credits -= credits;
                    job = new StandInJob() { JobUID = Guid.NewGuid().ToString(), JobRefNo = store.NextJobRefNo(), UserUID = user.UserUID, Pages = pages, SubmittedOn = Now(), Recipients = r.Recipients };
                    store.Jobs[job.JobUID] = job;
                }
                return Ok(new { job.JobUID, job.JobRefNo, EstimatedCompletionTime = job.SubmittedOn + store.CompleteAfterSeconds, Quota = Quota(user) });
            });

            app.MapPost("/api/job/query", (QueryJobRequest r) =>
            {
                if (store.FindUser(r.UserUID) == null)
                {
                    return NoUser();
                }
                Dictionary<string, object> jobs = new Dictionary<string, object>();
                foreach (string jobUID in r.Jobs ?? new List<string>())
                {
                    if (jobUID == null || jobs.ContainsKey(jobUID))
                    {
                        continue;
                    }
                    StandInJob job;
                    lock (store.Lock)
                    {
                        store.Jobs.TryGetValue(jobUID, out job);
                    }
                    if (job == null || job.UserUID != r.UserUID)
                    {
                        jobs[jobUID] = new { NotExist = true, Completed = true, Recipients = new Dictionary<string, object>() };
                        continue;
                    }
                    // Sent from submission until the completion time; reported once that is past.
                    long endOn = job.SubmittedOn + store.CompleteAfterSeconds;
                    bool completed = Now() >= endOn;
                    jobs[jobUID] = new
                    {
                        NotExist = false,
                        Completed = completed,
                        Recipients = job.Recipients.Where(x => x.UID != null).ToDictionary(x => x.UID, x => completed
                            ? (object)new { Version = 1, Status = "SENT", Error = "", Completed = true, SentLog = new { DevicePort = "STANDIN-1", PagesSent = job.Pages, StartOn = job.SubmittedOn, EndOn = endOn, TransTime = (double)(endOn - job.SubmittedOn), RetryCount = 0, RetryDetails = "", CSID = "STANDIN" } }
                            : new { Version = 0, Status = "QUEUED", Error = "", Completed = false, SentLog = (object)null })
                    };
                }
                return Ok(new { Jobs = jobs });
            });

            app.MapPost("/api/report/transmission", (ReportRequest r) =>
            {
                if (store.FindUser(r.UserUID) == null)
                {
                    return NoUser();
                }
                return Ok(new { OutputContent = Convert.ToBase64String(StandInFiles.PdfFromHtml(r.Content ?? "")) });
            });

            app.MapPost("/api/credit/transfer", (TransferRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                if (user == null)
                {
                    return NoUser();
                }
                StandInUser to = store.FindUser(r.ToUser);
                if (to == null || to == user)
                {
                    return Fail("INVALID_RECEIVER", "Unknown receiver: " + r.ToUser);
                }
                decimal credits = (decimal)r.Credits;
                if (credits <= 0m)
                {
                    return Fail("INVALID_AMOUNT", "Credits to transfer must be more than 0");
                }
                lock (store.Lock)
                {
                    if (credits > user.Credits)
                    {
                        return Fail("INSUFFICIENT_CREDITS", "Not enough credits: the transfer needs " + credits + ", the balance is " + user.Credits);
                    }
                    user.Credits -= credits;
                    to.Credits += credits;
                }
                return Ok(new { Quota = Quota(user) });
            });

            app.MapPost("/api/signin", (SigninRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                if (user == null)
                {
                    return NoUser();
                }
                if (string.IsNullOrEmpty(r.LoginID) || string.IsNullOrEmpty(r.IDToken))
                {
                    return Fail("INVALID_LOGIN", "Login ID and ID token are required");
                }
                lock (store.Lock)
                {
                    user.Login = new StandInLogin() { AccountType = r.AccountType, DisplayName = r.DisplayName, Email = r.Email, LoginID = r.LoginID };
                    user.SignInOn = Now();
                }
                return Ok(new { user.SignInOn, Quota = Quota(user), UserDetails = UserDetails(user) });
            });

            app.MapPost("/api/signout", (SigninRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                if (user == null)
                {
                    return NoUser();
                }
                if (user.Login == null || user.Login.LoginID != r.LoginID)
                {
                    return Fail("NOT_SIGNED_IN", "This login is not signed in");
                }
                lock (store.Lock)
                {
                    user.Login = null;
                }
                return Ok(new { LogoutDate = Now(), Quota = Quota(user), UserDetails = UserDetails(user) });
            });

            app.MapPost("/api/portal/loginurl", (PortalRequest r, HttpRequest request) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                return user == null ? NoUser() : Ok(new { LoginUrl = Self(request) + "/portal?user=" + Uri.EscapeDataString(user.Username) + "&view=" + Uri.EscapeDataString(r.View ?? "") });
            });

            app.MapGet("/portal", (string user, string view) =>
                Results.Content("<html><body><h1>Fax web portal stand-in</h1><p>User: " + WebUtility.HtmlEncode(user) + "</p><p>View: " + WebUtility.HtmlEncode(view) + "</p></body></html>", "text/html"));

            // Test-only, mapped only when a test starts the stand-in: the one way to add credits
            // (billing stays unpaid otherwise).
            if (testRoutes) app.MapPost("/test/grant-credits", (GrantRequest r) =>
            {
                StandInUser user = store.FindUser(r.UserUID);
                if (user == null)
                {
                    return NoUser();
                }
                lock (store.Lock)
                {
                    user.Credits += r.Credits;
                }
                return Ok(Quota(user));
            });

            // External sign-in stand-in (OAuth 2.0 code flow with PKCE, as LoginDialog runs it).
            app.MapGet("/oauth/authorize", (HttpRequest request) =>
            {
                string redirectUri = request.Query["redirect_uri"];
                string state = request.Query["state"];
                string challenge = request.Query["code_challenge"];
                // Only the redirect URI is checked here. response_type, client_id and scope are
                // not read, and no sign-in page is shown: the browser is sent straight back with a
                // code. An OAuth 2.0 authorization server checks those parameters and has the user
                // sign in first.
                if (string.IsNullOrEmpty(redirectUri) || !Uri.TryCreate(redirectUri, UriKind.Absolute, out Uri target) || !target.IsLoopback)
                {
                    return Results.BadRequest("redirect_uri must be a loopback address");
                }
                string code = Guid.NewGuid().ToString("N");
                lock (store.Lock)
                {
                    // The code stays here until it is exchanged, with no expiry, whereas OAuth 2.0
                    // authorization codes are short-lived. The code_challenge_method parameter is
                    // not stored.
                    store.Codes[code] = (challenge ?? "", redirectUri);
                }
                return Results.Redirect(redirectUri + (redirectUri.Contains('?') ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(state ?? ""));
            });

            app.MapPost("/oauth/token", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string code = form["code"];
                string verifier = form["code_verifier"];
                (string Challenge, string RedirectUri) issued;
                lock (store.Lock)
                {
                    // The stored redirect URI and any client_id in the form are never compared
                    // with this request, whereas an OAuth 2.0 token endpoint checks both before it
                    // issues tokens.
                    if (code == null || !store.Codes.Remove(code, out issued))
                    {
                        return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                    }
                }
                // The verifier is always hashed as S256 (SHA-256, base64url without padding),
                // whatever method the client sent. A client using a plain challenge therefore
                // fails here, whereas a PKCE server compares the verifier directly when the method
                // is plain or absent.
                string expected = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(verifier ?? ""))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                if (issued.Challenge.Length > 0 && issued.Challenge != expected)
                {
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                }
                string accessToken = Guid.NewGuid().ToString("N");
                lock (store.Lock)
                {
                    store.AccessTokens.Add(accessToken);
                }
                // id_token is a random string, not a signed JWT as OpenID Connect returns, so a
                // client that decodes or verifies it would fail.
                return Results.Json(new { access_token = accessToken, id_token = "standin." + Guid.NewGuid().ToString("N"), token_type = "Bearer", expires_in = 3600, scope = "openid profile email" });
            });

            app.MapGet("/oauth/userinfo", (HttpRequest request) =>
            {
                string authorization = request.Headers.Authorization;
                string token = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7) : "";
                lock (store.Lock)
                {
                    if (!store.AccessTokens.Contains(token))
                    {
                        return Results.Json(new { error = "invalid_token" }, statusCode: 401);
                    }
                }
                // Every valid token gets the same fixed user, whereas a real userinfo endpoint
                // returns the claims of the account the token was issued to.
                return Results.Json(new { sub = "standin-user-1", name = "Stand-in User", email = "standin.user@example.com", email_verified = true, picture = Self(request) + "/oauth/picture.png" });
            });

            app.MapGet("/oauth/picture.png", () => Results.Bytes(StandInFiles.BlankPng(48, 48), "image/png"));
        }
    }

    internal static class Program
    {
        public static void Main(string[] args)
        {
            FaxWebServiceApp.Build(args).Run();
        }
    }

    internal class UserRequest
    {
        public string UserUID { get; set; }
    }

    internal class UpdateUserRequest : UserRequest
    {
        public string PlatformType { get; set; }
        public string FullName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string PageSize { get; set; }
    }

    internal class MessageRequest : UserRequest
    {
        public long LastID { get; set; }
    }

    internal class VersionRequest : UserRequest
    {
        public string Version { get; set; }
    }

    internal class DocumentRequest
    {
        public string UID { get; set; }
        public string Name { get; set; }
        public int Pages { get; set; }
        public string Content { get; set; }
    }

    internal class JobFieldsRequest
    {
        public int ID { get; set; }
        public int TotalPages { get; set; }
        public decimal Credits { get; set; }
        public long ScheduleOn { get; set; }
        public string FileName { get; set; }
    }

    internal class CoverPageRequest
    {
        public int Enabled { get; set; }
        public string ID { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    internal class SubmitJobRequest : UserRequest
    {
        public string PlatformType { get; set; }
        public string Reference { get; set; }
        public string PriceVersion { get; set; }
        public JobFieldsRequest Job { get; set; }
        public List<DocumentRequest> Documents { get; set; }
        public List<RecipientRequest> Recipients { get; set; }
        public CoverPageRequest CoverPage { get; set; }
    }

    internal class RecipientRequest
    {
        public string UID { get; set; }
        public string Name { get; set; }
        public string FaxNumber { get; set; }
    }

    internal class QueryJobRequest : UserRequest
    {
        public List<string> Jobs { get; set; }
    }

    internal class ReportRequest : UserRequest
    {
        public string Content { get; set; }
    }

    internal class TransferRequest : UserRequest
    {
        public string ToUser { get; set; }
        public double Credits { get; set; }
    }

    internal class SigninRequest : UserRequest
    {
        public string IDToken { get; set; }
        public string Email { get; set; }
        public string LoginID { get; set; }
        public string DisplayName { get; set; }
        public string AccountType { get; set; }
    }

    internal class PortalRequest : UserRequest
    {
        public string View { get; set; }
    }

    internal class GrantRequest : UserRequest
    {
        public decimal Credits { get; set; }
    }
}
