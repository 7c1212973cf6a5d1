using FaxWorkerService;
using FaxWorkerServiceDatabase;
using Xunit;

namespace FaxTests
{
    /// <summary>
    /// ZenbeRexWeb with no fax web service at the address in FAX852.ini; the address is put back
    /// afterwards.
    /// </summary>
    public class ZenbeRexWebTests : IDisposable
    {
        private readonly string savedUrl = FaxSetting.getSettingString(FaxSetting.L_WEB_SERVICE_URL);

        public void Dispose()
        {
            FaxSetting.updateSettingString(FaxSetting.L_WEB_SERVICE_URL, savedUrl);
        }

        [Fact]
        public async Task ServerNotRunning_SubmitSetsErrorAndQueryFails()
        {
            FaxSetting.updateSettingString(FaxSetting.L_WEB_SERVICE_URL, "http://127.0.0.1:" + ServiceFixture.FreePort());

            ZenbeRexWebResponseSubmitJob submitted = await ZenbeRexWeb.submitJob("", "user", "F", "", new FaxJob(), new List<FaxDocument>(), new List<FaxRecipients>(), "1", "", "", "", "", 0);
            string submitError = ZenbeRexWeb.Error;
            EFWebResponseQueryJob queried = await ZenbeRexWeb.queryJobs("user", new List<FaxJob>() { new FaxJob() { JobUID = "job" } });

            // FaxService checks Error right after submitJob, and reads queryJobs' Success with no
            // null check.
            Assert.NotEqual("", submitError);
            Assert.False(submitted.Success);
            Assert.NotNull(queried);
            Assert.False(queried.Success);
            Assert.NotEmpty(queried.Errors);
        }
    }
}
