using FaxGrpc;
using FaxWorkerService;
using FaxWorkerServiceDatabase;
using Grpc.Core;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace FaxTests
{
    /// <summary>
    /// Every job the screens reach through FaxWorkerServiceClientUtils, over gRPC port 50052, against
    /// the service and the web service stand-in started by ServiceFixture.
    /// </summary>
    [Collection("Service")]
    public class GrpcClientTests
    {
        private readonly ServiceFixture fixture;
        private static readonly HttpClient http = new HttpClient();

        public GrpcClientTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        private static string MakePdf(int pages)
        {
            // A Guid in "N" form keeps each test's PDF name distinct in the shared temp folder.
            string path = Path.Combine(Path.GetTempPath(), "grpc_" + Guid.NewGuid().ToString("N") + ".pdf");
            using (PdfDocument document = new PdfDocument())
            {
                for (int i = 0; i < pages; i++)
                {
                    document.AddPage();
                }
                document.Save(path);
            }
            return path;
        }

        // Sends a job as the screens do: upload the PDF, then submit the job naming the upload.
        private async Task<(GrpcFileChunkAck file, GrpcFaxJobAck job)> SendAsync(string faxNumber, string name, int pages, string coversheet = "")
        {
            // The upload's ack gives the Name and the Path relative to the QuickFax folder; the
            // job is then submitted with a document map of that Name to that Path, so the upload
            // must finish first.
            GrpcFileChunkAck file = await FaxWorkerServiceClientUtils.uploadFileToServer("report.pdf", MakePdf(pages));
            GrpcFaxJobAck job = await FaxWorkerServiceClientUtils.uploadJobToServer(new List<Tuple<string, string>>() { Tuple.Create(faxNumber, name) },
                new Dictionary<string, string>() { { file.Name, file.Path } }, coversheet, "Sender", "Subject", "Body");
            return (file, job);
        }

        private async Task<GrpcFaxRecord> RecordOfAsync(GrpcFaxJobAck job)
        {
            // Lists the Desktop folder's records and picks the one whose Jobfile is the job's
            // name; null when none matches, which the delete test uses to prove removal.
            return (await FaxWorkerServiceClientUtils.GetAllFaxRecords(FaxWorkerServiceClientUtils.Desktop)).FirstOrDefault(r => r.Jobfile == job.Name);
        }

        private async Task<Quota> StandInQuotaAsync(string userUID = null)
        {
            // Defaults to the device user's UID, so with no argument this is the same account the
            // service works for.
            HttpResponseMessage response = await http.PostAsJsonAsync(fixture.WebServiceUrl.TrimEnd('/') + "/api/user/quota", new { UserUID = userUID ?? FaxService.deviceUser.UserUID });
            return JsonConvert.DeserializeObject<EFWebResponseQueryQuota>(await response.Content.ReadAsStringAsync()).Data;
        }

        private async Task<User> NewStandInUserAsync()
        {
            HttpResponseMessage response = await http.PostAsJsonAsync(fixture.WebServiceUrl.TrimEnd('/') + "/api/user/create", new { });
            return JsonConvert.DeserializeObject<ZenbeRexWebResponseCreateUser>(await response.Content.ReadAsStringAsync()).Data;
        }

        [Fact]
        public async Task SendFromScreens_StoresTheJobLikeADroppedEfjFile()
        {
            (GrpcFileChunkAck file, GrpcFaxJobAck job) = await SendAsync("+85221234567", "Ann", 2);

            // The ack's Error text becomes the failure message when Status is false.
            Assert.True(file.Status, file.Error);
            Assert.True(File.Exists(Path.Combine(fixture.QuickFaxDir, file.Path)));
            Assert.True(job.Status, job.Error);
            // The submitted job is expected in the QuickFax folder under its name with
            // FaxService.processExtension.
            Assert.True(File.Exists(Path.Combine(fixture.QuickFaxDir, Path.ChangeExtension(job.Name, FaxService.processExtension))));
            FaxJob stored;
            // Reads the row straight from the service's database; the using block disposes the
            // connection before the asserts.
            using (SQLite.SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
            {
                stored = db.Query<FaxJob>("SELECT * FROM FaxJob WHERE FileName=?", job.Name).Single();
            }
            Assert.Equal(FaxService.Desktop, stored.WatchedFolderName);
            Assert.Equal(2, stored.TotalPages);
            Assert.Equal("+85221234567", stored.AllFaxNo);
            Assert.Equal(2m, stored.credits);
        }

        [Fact]
        public async Task GetAllFaxRecords_ListsTheFolderRecordsWithRecipients()
        {
            (_, GrpcFaxJobAck job) = await SendAsync("+85221234568", "Bob", 1);

            GrpcFaxRecord record = await RecordOfAsync(job);

            Assert.NotNull(record);
            // Checked right after submitting, so the record is expected still pending.
            Assert.Equal(FaxWorkerServiceServerUtils.STATUS_PENDING, record.Status);
            Assert.Equal(1, record.Pages);
            Assert.Equal("Bob", record.Recipients.Single().Name);
            Assert.Equal("+85221234568", record.Recipients.Single().Faxno);
        }

        [Fact]
        public async Task GetFaxRecord_ReturnsRecipientsDocumentsAndCoverPage()
        {
            (GrpcFileChunkAck file, GrpcFaxJobAck job) = await SendAsync("+85221234569", "Cat", 3, "standard");
            GrpcFaxRecord listed = await RecordOfAsync(job);

            // The record is fetched by its FaxPos turned into a string id.
            GrpcFaxFullRecord record = await FaxWorkerServiceClientUtils.GetFaxRecord(listed.FaxPos.ToString());

            // Trace: the 3-page document plus the "standard" cover page gives 4 pages, while the
            // document's own Page stays "3".
            Assert.Equal(4, record.Pages);
            Assert.Equal("+85221234569", record.Recipients.Single().Faxno);
            Assert.Equal(file.Name, record.Documents.Single().Name);
            Assert.Equal("3", record.Documents.Single().Page);
            Assert.Equal("standard", record.Coverpageid);
            Assert.Equal("Sender", record.Coverpagefrom);
            Assert.Equal("Subject", record.Coverpagesubject);
            Assert.Equal("Body", record.Coverpagemessage);
            Assert.Equal(FaxService.Desktop, record.Watchedfolder);
        }

        [Fact]
        public async Task GetFaxRecord_UnknownId_Throws()
        {
            // An id no record has is expected to surface on the client as an RpcException rather
            // than an empty record.
            await Assert.ThrowsAsync<RpcException>(() => FaxWorkerServiceClientUtils.GetFaxRecord("987654321"));
        }

        [Fact]
        public async Task DeleteFaxRecord_RemovesTheRecordAndItsFiles()
        {
            (GrpcFileChunkAck file, GrpcFaxJobAck job) = await SendAsync("+85221234570", "Dan", 1);
            GrpcFaxRecord listed = await RecordOfAsync(job);

            GrpcStatus status = await FaxWorkerServiceClientUtils.DeleteFaxRecord(listed.FaxPos.ToString());

            Assert.True(status.Success, status.Message);
            Assert.Null(await RecordOfAsync(job));
            // Deleting the record is also expected to remove the uploaded PDF from the QuickFax
            // folder.
            Assert.False(File.Exists(Path.Combine(fixture.QuickFaxDir, file.Path)));
        }

        [Fact]
        public async Task WatchedFolders_ListAddRemove()
        {
            // A new, uniquely named folder, so no earlier run has it watched already.
            string folder = Path.Combine(Path.GetTempPath(), "watched_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            Dictionary<string, string> added = await FaxWorkerServiceClientUtils.AddFileFaxWatchedFolder(folder);
            Dictionary<string, string> all = await FaxWorkerServiceClientUtils.GetAllFaxWatchedFolders();
            Dictionary<string, string> files = await FaxWorkerServiceClientUtils.GetFileFaxWatchedFolders();
            Dictionary<string, string> removed = await FaxWorkerServiceClientUtils.RemoveFileFaxWatchedFolder(folder);

            // Watched folders are keyed by the folder's last path segment. The full list also
            // holds the Desktop entry for the QuickFax folder, while the file-folder list leaves
            // it out.
            Assert.Equal(folder, added[Path.GetFileName(folder)]);
            Assert.Equal(fixture.QuickFaxDir, all[FaxService.Desktop]);
            Assert.Equal(folder, all[Path.GetFileName(folder)]);
            Assert.DoesNotContain(FaxService.Desktop, files.Keys);
            Assert.Equal(folder, files[Path.GetFileName(folder)]);
            // The remove call's reply is the remaining set, so the removed path must be absent
            // from it and from a fresh full list.
            Assert.DoesNotContain(folder, removed.Values);
            Assert.DoesNotContain(folder, (await FaxWorkerServiceClientUtils.GetAllFaxWatchedFolders()).Values);
        }

        [Fact]
        public async Task RemoveWatchedFolder_QuickFax_IsKept()
        {
            // Removing the QuickFax folder by path is expected to leave the Desktop entry in
            // place.
            await FaxWorkerServiceClientUtils.RemoveFileFaxWatchedFolder(fixture.QuickFaxDir);

            Assert.Equal(fixture.QuickFaxDir, (await FaxWorkerServiceClientUtils.GetAllFaxWatchedFolders())[FaxService.Desktop]);
        }

        [Fact]
        public async Task Settings_SetThenGet()
        {
            // The current period is kept so the finally block can restore it for later tests even
            // when an assert fails.
            string period = await FaxWorkerServiceClientUtils.GetPurgeDataPeriod();
            try
            {
                Assert.True((await FaxWorkerServiceClientUtils.SetPurgeDataPeriod("30")).Success);
                Assert.Equal("30", await FaxWorkerServiceClientUtils.GetPurgeDataPeriod());
            }
            finally
            {
                await FaxWorkerServiceClientUtils.SetPurgeDataPeriod(period);
            }

            // One call sets both the locale and its cover page.
            await FaxWorkerServiceClientUtils.SetCurrCoverPageLocale("zh-HK", "standard-zh");
            Assert.Equal("zh-HK", await FaxWorkerServiceClientUtils.GetCurrLocale());
            Assert.Equal("standard-zh", await FaxWorkerServiceClientUtils.GetCurrCoverPage());

            // The enabled flag is stored as the string "1" and read back as true.
            await FaxWorkerServiceClientUtils.SetSetCurrentSetting(FaxSetting.L_COVERPAGE_ENABLED, "1");
            await FaxWorkerServiceClientUtils.SetSetCurrentSetting(FaxSetting.L_COVERPAGE_FROM, "Front Desk");
            Assert.True(await FaxWorkerServiceClientUtils.GetCurrCoverPageEnabled());
            Assert.Equal("Front Desk", await FaxWorkerServiceClientUtils.GetCurrCoverPageFrom());

            await FaxWorkerServiceClientUtils.SetLastCountryCode("GB");
            Assert.Equal("GB", await FaxWorkerServiceClientUtils.GetLastCountryCode());

            await FaxWorkerServiceClientUtils.SetSetCurrentSetting("grpcTestKey", "grpcTestValue");
            // Read straight from FaxSetting in the test process, so this checks that an arbitrary
            // key sent over gRPC reaches the same settings store.
            Assert.Equal("grpcTestValue", FaxSetting.getSettingString("grpcTestKey"));
        }

        [Fact]
        public async Task UserInfo_SetThenGet()
        {
            // The username is not among the values set, so it is expected to stay the device
            // user's.
            GrpcEFaxWebResponse set = await FaxWorkerServiceClientUtils.SetUserInfo("Grace Tester", "grace@example.com", "letter");
            GrpcEFaxWebResponse get = await FaxWorkerServiceClientUtils.GetUserInfo();

            Assert.True(set.Success);
            Assert.True(get.Success);
            GetUserResult user = JsonConvert.DeserializeObject<GetUserResult>(get.Data);
            Assert.Equal(FaxService.deviceUser.Username, user.Username);
            Assert.Equal("Grace Tester", user.UserSettings.FullName);
            Assert.Equal("grace@example.com", user.UserSettings.Email);
            Assert.Equal("letter", user.UserSettings.PageSize);
        }

        [Fact]
        public async Task GetUserBalance_ReturnsTheQuotaInHundredths()
        {
            // Granting credits first makes sure the balance differs from the value the service may
            // have cached.
            await fixture.GrantCreditsAsync(3m);
            // The service refreshes the quota from the web service at most every 5 seconds.
            await Task.Delay(5100);

            GrpcQuotaR balance = await FaxWorkerServiceClientUtils.GetUserBalance();

            Assert.True(balance.Status.Success);
            Quota quota = await StandInQuotaAsync();
            // Balances travel as whole hundredths: 3.25 credits arrive as 325, and the (int) cast
            // cuts off anything finer.
            Assert.Equal((int)(quota.PaidCredits * 100), balance.Quota.PaidCredits);
            Assert.Equal((int)(quota.NonExpiredCredits * 100), balance.Quota.NonExpiredCredits);
        }

        [Fact]
        public async Task GetUserQuota_ReturnsTheQuotaJson()
        {
            GrpcEFaxWebResponse response = await FaxWorkerServiceClientUtils.GetUserQuota();

            Assert.True(response.Success);
            Quota quota = JsonConvert.DeserializeObject<Quota>(response.Data);
            Assert.Equal(FaxService.userQuota.PaidCredits, quota.PaidCredits);
            Assert.Equal((await StandInQuotaAsync()).ShowPortalLink, quota.ShowPortalLink);
        }

        [Fact]
        public async Task TransferCredit_MovesCreditsToTheOtherUser()
        {
            // Grants 5 credits so the 2.5 transfer is affordable whatever earlier tests spent.
            await fixture.GrantCreditsAsync(5m);
            User receiver = await NewStandInUserAsync();
            // The receiver is new, but its starting balance is read rather than assumed, so the
            // check is on the 2.5 gain alone.
            decimal receiverBefore = (await StandInQuotaAsync(receiver.UserUID)).PaidCredits;

            GrpcQuotaR result = await FaxWorkerServiceClientUtils.TransferCredit(receiver.Username, 2.5);

            Assert.True(result.Status.Success, result.Status.Message);
            // The reply carries the sender's balance after the transfer, in hundredths.
            Assert.Equal((int)((await StandInQuotaAsync()).PaidCredits * 100), result.Quota.PaidCredits);
            Assert.Equal(receiverBefore + 2.5m, (await StandInQuotaAsync(receiver.UserUID)).PaidCredits);
        }

        [Fact]
        public async Task TransferCredit_WithoutEnoughCredits_IsRefused()
        {
            User receiver = await NewStandInUserAsync();

            GrpcQuotaR result = await FaxWorkerServiceClientUtils.TransferCredit(receiver.Username, 1000000);

            Assert.False(result.Status.Success);
            Assert.Equal("TransferCredit", result.Status.Call);
        }

        [Fact]
        public async Task SigninThenSignout()
        {
            // Signs in with a login for the device user's UID; the reply's Data holds the login
            // that was created.
            GrpcEFaxWebResponse signin = await FaxWorkerServiceClientUtils.SigninAsync("google", "login-1", "ann@example.com", "id-token", "Ann", FaxService.deviceUser.UserUID, "");
            GrpcEFaxWebResponse signout = await FaxWorkerServiceClientUtils.SignoutAsync("google", "login-1");

            Assert.True(signin.Success);
            UserLoginResult login = JsonConvert.DeserializeObject<UserLoginResult>(signin.Data);
            Assert.Equal("login-1", login.UserDetails.Login.LoginID);
            Assert.Equal("Ann", login.UserDetails.Login.DisplayName);
            Assert.True(signout.Success);
            // After signout the user details come back with no login.
            Assert.Null(JsonConvert.DeserializeObject<UserLoginResult>(signout.Data).UserDetails.Login);
        }

        [Fact]
        public async Task DeleteAccount_DeletesTheDeviceUsersAccount()
        {
            // The account deleted is a second user of the stand-in, so the fixture's user lives on.
            string deviceUserUID = FaxService.deviceUser.UserUID;
            User doomed = await NewStandInUserAsync();
            // The device user's UID is switched only for this one call and restored in finally,
            // even if the call throws, so later tests keep the fixture's user.
            FaxService.deviceUser.UserUID = doomed.UserUID;
            GrpcEFaxWebResponse response;
            try
            {
                response = await FaxWorkerServiceClientUtils.DeleteAccount();
            }
            finally
            {
                FaxService.deviceUser.UserUID = deviceUserUID;
            }

            Assert.True(response.Success);
            // The reply names the account that was deleted, proving it was the new user and not
            // the fixture's.
            Assert.Equal(doomed.Username, JsonConvert.DeserializeObject<DeleteAccountResult>(response.Data).UserDetails.Username);
        }

        [Fact]
        public async Task GetWebPortalLoginUrl_ReturnsTheUrlForTheView()
        {
            GrpcEFaxWebResponse response = await FaxWorkerServiceClientUtils.GetWebPortalLoginUrl("billing");

            Assert.True(response.Success);
            string url = JsonConvert.DeserializeObject<WebPortalLoginUrlResult>(response.Data).LoginUrl;
            Assert.StartsWith(fixture.WebServiceUrl.TrimEnd('/'), url);
            Assert.Contains("user=" + FaxService.deviceUser.Username, url);
            Assert.Contains("view=billing", url);
        }

        [Fact]
        public async Task GetCoverPageLocaleList_ReturnsTheStoredLocales()
        {
            // Sorted before comparing, so the order the service lists them in doesn't matter.
            Assert.Equal(new[] { "en", "zh-HK" }, (await FaxWorkerServiceClientUtils.GetCoverPageLocaleList()).OrderBy(l => l));
        }

        [Fact]
        public async Task GetAllCoverPageListFromLocale_ReturnsTheLocalesCoverPages()
        {
            Assert.Equal(new[] { "standard-zh" }, await FaxWorkerServiceClientUtils.GetAllCoverPageListFromLocale("zh-HK"));
        }

        [Fact]
        public async Task GetCoverPageImage_ReturnsThePreviewPng()
        {
            byte[] image = await FaxWorkerServiceClientUtils.GetCoverPageImage("standard");

            // These are the first four bytes of the PNG signature.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, image.Take(4));
        }

        [Fact]
        public void PriceData_AndMatchRule()
        {
            // Loads the price table into FaxService's static fields; getMatchRule then picks
            // "+447" over the shorter "+44" for a number that fits both.
            FaxWorkerServiceClientUtils.getPriceData();
            KeyValuePair<string, RuleRecord> rule = FaxWorkerServiceClientUtils.getMatchRule("+447123456789");

            Assert.Equal("1", FaxService.priceVersion);
            // Country codes are expected in lower case here.
            Assert.Contains(FaxService.Countries, c => c.CountryCode == "gb" && c.Prefix == "+44");
            Assert.Equal("+447", rule.Key);
            Assert.Equal("GB-M", rule.Value.PriceCode);
        }

        [Fact]
        public async Task GenerateTransmissionReport_StreamsBackThePdf()
        {
            // Two layers of base64: the returned string decodes to the JSON reply, whose
            // OutputContent decodes to the PDF bytes, checked by their "%PDF" header.
            string report = await FaxWorkerServiceClientUtils.GenerateTransmissionReport("<html><body><p>Transmission report</p></body></html>");

            // Decoded as DetailFaxViewModel.ClickTransmissionReportMethod saves it.
            EFWebResponseConvertHTMLToPDF reply = JsonConvert.DeserializeObject<EFWebResponseConvertHTMLToPDF>(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(report)));
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(reply.Data.OutputContent), 0, 4));
        }

        [Fact]
        public void GetNumberOfPdfPages_CountsThePages()
        {
            // A synchronous helper that takes a local file path.
            Assert.Equal(3, FaxWorkerServiceClientUtils.GetNumberOfPdfPages(MakePdf(3)));
        }

        [Fact]
        public async Task WebServiceNotAnswering_GetUserInfoFails()
        {
            // A free port has nothing listening, so pointing the web service URL there makes every
            // call to it fail. The real URL is restored in finally.
            int closedPort = ServiceFixture.FreePort();
            string url = FaxSetting.getSettingString(FaxSetting.L_WEB_SERVICE_URL);
            FaxSetting.updateSettingString(FaxSetting.L_WEB_SERVICE_URL, "http://127.0.0.1:" + closedPort, true);
            GrpcEFaxWebResponse response;
            try
            {
                response = await FaxWorkerServiceClientUtils.GetUserInfo();
            }
            finally
            {
                FaxSetting.updateSettingString(FaxSetting.L_WEB_SERVICE_URL, url, true);
            }

            // The failure is expected as a reply with Success false and errors, not as an
            // exception.
            Assert.False(response.Success);
            Assert.NotEmpty(response.Errors);
        }
    }
}
