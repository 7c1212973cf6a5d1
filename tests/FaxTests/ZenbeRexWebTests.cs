using FaxWebService;
using FaxWorkerService;
using FaxWorkerService.Source;
using FaxWorkerServiceDatabase;
using Microsoft.AspNetCore.Builder;
using System.Net;
using Xunit;

namespace FaxTests
{
    /// <summary>
    /// ZenbeRexWeb against the fax web service stand-in, started here on a free loopback port
    /// and reached through the address in FAX852.ini.
    /// </summary>
    public class ZenbeRexWebTests : IAsyncLifetime
    {
        private WebApplication webService;
        private string savedUrl;

        public async Task InitializeAsync()
        {
            string url = "http://127.0.0.1:" + ServiceFixture.FreePort();
            webService = await FaxWebServiceApp.Start(url);
            savedUrl = FaxSetting.getSettingString(FaxSetting.L_WEB_SERVICE_URL);
            FaxSetting.updateSettingString(FaxSetting.L_WEB_SERVICE_URL, url);
        }

        public async Task DisposeAsync()
        {
            FaxSetting.updateSettingString(FaxSetting.L_WEB_SERVICE_URL, savedUrl);
            await webService.StopAsync();
            await webService.DisposeAsync();
        }

        [Fact]
        public async Task CreateUser_ThenGetUser_ReadsTheUserBack()
        {
            ZenbeRexWebResponseCreateUser created = await ZenbeRexWeb.createUser();
            Assert.True(created.Success);

            ZenbeRexWebResponseGetUser read = await ZenbeRexWeb.getUser(created.Data.UserUID);

            Assert.True(read.Success);
            Assert.Equal(created.Data.Username, read.Data.Username);
            Assert.NotNull(read.Data.UserSettings);
        }

        [Fact]
        public async Task QueryPrice_FeedsTheFaxNumberParser()
        {
            ZenbeRexWebResponseCreateUser created = await ZenbeRexWeb.createUser();

            EFWebResponseQueryPrice price = await ZenbeRexWeb.queryPrice(created.Data.UserUID, "");

            Assert.True(price.Success);
            Assert.False(price.Data.NoChange);
            FaxNumberParser parser = new FaxNumberParser(price.Data);
            ParseCountryAndFaxNumberResult hongKong = parser.SeparateFullFaxNumberCountryAndFaxNumber("+85221234567");
            Assert.True(hongKong.isFaxNumberValid());
            Assert.Equal("+85221234567", hongKong.getInternationalFaxNumber());
            // The longest priced prefix wins: a UK mobile number takes the +447 rate.
            Assert.Equal(3.0m, parser.PrefixCreditEntryListOrderByPrefixDescending.First(v => "+447912345678".StartsWith(v.prefix)).creditEntry.getCredits());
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
