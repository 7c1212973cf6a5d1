using FaxWebService;
using FaxWorkerService;
using FaxWorkerServiceDatabase;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FaxTests
{
    /// <summary>
    /// xUnit builds one ServiceFixture for every class marked [Collection("Service")] and disposes
    /// it after the last of them, and with parallelization off those tests touch the shared static
    /// service state one at a time.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }

    /// <summary>
    /// The service as Worker starts it, in this process, against the fax web service stand-in:
    /// a clean database, FAX852.ini and Quick Fax folder, the stand-in's address in the ini, then
    /// init, the gRPC port (50052), the ready check and serverInfoInit.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly WebApplication webService;

        public string WebServiceUrl { get; }

        /// <summary>
        /// Reads FaxService's live directory list on each call instead of keeping a copy.
        /// </summary>
        public string QuickFaxDir { get { return FaxService.workingDirList[FaxService.Desktop]; } }

        public ServiceFixture()
        {
            // File.Delete does nothing when the file is absent, so a first run and a rerun both
            // start from an empty database.
            File.Delete(Path.Combine(Path.GetDirectoryName(FaxService.getExePath()), "faxservice.sqlite"));
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FaxSetting.iniFileName));
            string quickFax = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FaxService.Desktop);
            if (Directory.Exists(quickFax))
            {
                Directory.Delete(quickFax, true);
            }

            WebServiceUrl = "http://127.0.0.1:" + FreePort();
            // Constructors cannot await, so each async start-up step is blocked on in turn.
            webService = FaxWebServiceApp.Start(WebServiceUrl).GetAwaiter().GetResult();

            FaxSetting.init();
            FaxSetting.updateSettingString(FaxSetting.L_WEB_SERVICE_URL, WebServiceUrl);

            FaxWorkerServiceServerUtils.init();
            FaxWorkerServiceServerUtils.startListenPort().GetAwaiter().GetResult();
            if (!FaxWorkerServiceServerUtils.serverIsReady().GetAwaiter().GetResult())
            {
                throw new InvalidOperationException("the web service stand-in is not ready at " + WebServiceUrl);
            }
            FaxWorkerServiceServerUtils.serverInfoInit().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Adds credits to the service's user through the stand-in's test-only route.
        /// </summary>
        public async Task GrantCreditsAsync(decimal credits)
        {
            // Serializes to {"UserUID":...,"Credits":...}.
            string body = JsonConvert.SerializeObject(new { UserUID = FaxService.deviceUser.UserUID, Credits = credits });
            using HttpResponseMessage response = await http.PostAsync(WebServiceUrl + "/test/grant-credits", new StringContent(body, Encoding.UTF8, "application/json"));
            string text = await response.Content.ReadAsStringAsync();
            // Newtonsoft writes compact JSON with no spaces, so the plain substring check finds
            // the flag. A 2xx reply whose body lacks it still throws.
            if (!response.IsSuccessStatusCode || !text.Contains("\"Success\":true"))
            {
                throw new InvalidOperationException("grant-credits failed: " + text);
            }
        }

        internal static int FreePort()
        {
            // Port 0 lets the OS pick a free loopback port. It is read back and released, so the
            // caller can bind it next.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            FaxWorkerServiceServerUtils.stopListenPort().GetAwaiter().GetResult();
            webService.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)webService).Dispose();
        }
    }
}
