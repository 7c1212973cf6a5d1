/*
 * Starts the process: logs the version and log path, initialises the server utilities, then builds
 * a Windows-service host that runs Worker until shutdown; startup or run failures are logged, not
 * rethrown.
 */
using FaxWorkerService;

namespace FAX852WorkerService
{
    public static class Program
    {
        public static string BUILD_VERSION = "202205031739";
        public static void Main(string[] args)
        {
            try
            {
                FaxService.Log.Info("Starting up the service (Version:" + BUILD_VERSION + ")");
                FaxService.Log.Info(Path.Combine(Path.GetDirectoryName(FaxService.getExePath()), "FAXService.Log"));

                // Runs before the host is built, so initialisation finishes before Worker begins
                // calling the same utilities.
                FaxWorkerServiceServerUtils.init();

                // Start the service server 
                CreateHostBuilder(args).Build().Run();

            }
            catch (Exception e)
            {
                FaxService.Log.Error("There was a problem starting the service", e);
            }
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseWindowsService()
                .ConfigureServices((hostContext, services) =>
                {
                    services.AddHostedService<Worker>();
                });
    }
}
