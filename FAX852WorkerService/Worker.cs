/*
 * Runs the fax polling loop as a hosted background task: opens the listening port, waits for the
 * server to report ready, loads server info, then processes faxes every five seconds until
 * cancellation is requested. If the server is not ready, the loop is skipped and the method ends
 * after logging.
 */
using FaxWorkerService;

namespace FAX852WorkerService
{
    public class Worker : BackgroundService
    {
        private readonly ILogger<Worker> _logger;

        public Worker(ILogger<Worker> logger)
        {
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {

            FaxService.Log.Info("Fax Win Get Service");

            FaxWorkerServiceServerUtils.startListenPort();

            // Prepare server info for serviceServer
            bool ready = await FaxWorkerServiceServerUtils.serverIsReady();
            if (ready)
            {
                await FaxWorkerServiceServerUtils.serverInfoInit();

                string dateFormat = "yyyy-MM-ddTHH:mm:ss:ffzzz";

                FaxService.Log.Info("Start Progessing");

                while (true)
                {
                    FaxService.Log.Info("Worker running at: " + DateTimeOffset.Now.ToString(dateFormat));

                    await FaxWorkerServiceServerUtils.processingFax();

                    // Cancellation is checked only after a processing pass, and the five-second
                    // delay ignores the token, so a stop request can wait for the current pass
                    // plus one delay.
                    if (stoppingToken.IsCancellationRequested)
                    {
                        FaxService.Log.Info("stop Progessing");
                        await FaxWorkerServiceServerUtils.stopListenPort();
                        FaxService.Log.Info("stop Progessing la");
                        await Task.Delay(1000);
                        break;
                    }
                    await Task.Delay(5000);
                }
            }

            FaxService.Log.Info("Finish Progessing");

        }
    }
}
