/*
 * Drives the worker's stages one call at a time against the shared in-process service. Each test
 * writes uniquely named PDFs and .EFJ job files into the Quick Fax folder or a temporary watched
 * folder, and ages them past the intake delay. It then calls the FaxService stage methods in loop
 * order (file intake, submission, status, clean-up) and checks the FaxJob rows and .RESULT files.
 * The private helpers build those inputs and find a job's row by file name and folder. A second
 * collection runs the built executable as a child process and stops it with SIGTERM.
 */
using FaxGrpc;
using FaxWebService;
using FaxWorkerService;
using FaxWorkerServiceDatabase;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using SQLite;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace FaxTests
{
    /// <summary>
    /// The stages of the service's loop (Worker → FaxWorkerServiceServerUtils.processingFax), each
    /// run through FaxService as processingFax joins them, against the web service stand-in; the
    /// results are read back from the database and the .RESULT files.
    /// </summary>
    [Collection("Service")]
    public class WorkerServiceTests
    {
        private readonly ServiceFixture fixture;

        public WorkerServiceTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StartUpCreatesTablesIniQuickFaxFolderAndListens()
        {
            // Each using block opens its own connection and disposes it at the end.
            using (SQLiteConnection db = Database.DbConnection)
            {
                List<string> tables = db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type='table'");
                // Subset passes when all six listed tables are among those in sqlite_master, even
                // if there are extra tables.
                Assert.Subset(tables.ToHashSet(), new HashSet<string>() { "User", "FaxMessage", "FaxJob", "FaxDocument", "FaxRecipients", "CoverPage" });
                // Single fails on zero or on more than one User row, so start-up must store
                // exactly the device user.
                Assert.Equal(FaxService.deviceUser.UserUID, db.Table<User>().Single().UserUID);
                Assert.NotEmpty(db.Table<CoverPage>().ToList());
            }
            Assert.Equal(FaxSetting.getSettingString(FaxSetting.L_COVERPAGE_VERSION), FaxService.coverPageVersion);
            string ini = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FaxSetting.iniFileName));
            Assert.Contains("webServiceUrl = " + fixture.WebServiceUrl, ini);
            // The stored folder path ends with a directory separator.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Quick Fax") + Path.DirectorySeparatorChar, fixture.QuickFaxDir);
            Assert.True(Directory.Exists(fixture.QuickFaxDir));
            Assert.Contains("User ID: " + FaxService.deviceUser.Username, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FaxService.profileFileName)));
            using (TcpClient client = new TcpClient())
            {
                // Connect throws when nothing listens on the port, which fails the test.
                client.Connect(IPAddress.Loopback, 50052);
            }
        }

        [Fact]
        public async Task IntakeStoresJobFilesAndPdfDropsAndAnswersBadSyntax()
        {
            // Eight hex characters keep this test's files and rows apart from other tests sharing
            // the folder and database.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string quick = fixture.QuickFaxDir;
            MakePdf(Path.Combine(quick, "doc-" + id + ".pdf"), 2);
            string job = WriteJob(quick, "job-" + id, new[] { "21234567", "+447911123456" }, "doc-" + id + ".pdf");
            string bad = Path.Combine(quick, "bad-" + id + ".EFJ");
            // Truncated JSON, so this job cannot be parsed.
            File.WriteAllText(bad, "{ \"To\": [ ");
            string watched = AddWatchedFolder();
            // The fax number goes inside FAX={...} in the file name, because a dropped PDF has no
            // job file.
            string drop = Path.Combine(watched, "FAX={21234567}-" + id + ".pdf");
            MakePdf(drop, 1);
            await AgeAsync(job, bad, drop);
            // The first intake fetches the price data through the service's own gRPC port.
            FaxService.faxNumberParser = null;

            // Intake must rebuild the parser cleared above before it can price numbers.
            await FaxService.processingFaxFile();

            Assert.NotNull(FaxService.faxNumberParser);
            FaxJob stored = FindJob(job);
            Assert.Equal(2, stored.TotalPages);
            Assert.Equal(2, stored.RecipientCount);
            // The test expects per-recipient amounts of 1.0 and 3.0 summed, then multiplied by the
            // 2 pages: (1.0 + 3.0) × 2 = 8.0.
            Assert.Equal((1.0m + 3.0m) * 2, stored.credits);
            // AllFaxNo keeps the numbers as written. The recipient rows hold the normalized form,
            // where 21234567 becomes +85221234567.
            Assert.Equal("21234567,+447911123456", stored.AllFaxNo);
            // Intake renames an accepted job's .EFJ to .PROCESSING.
            Assert.True(File.Exists(Path.ChangeExtension(job, "PROCESSING")));
            Assert.False(File.Exists(job));
            using (SQLiteConnection db = Database.DbConnection)
            {
                // Rows are loaded, then projected and sorted in memory, so the check does not
                // depend on insert order.
                Assert.Equal(new[] { "+447911123456", "+85221234567" }, db.Table<FaxRecipients>().Where(r => r.JobID == stored.ID).ToList().Select(r => r.FaxNumber).OrderBy(n => n));
                // Page holds the PDF's page count, here 2.
                Assert.Equal(2, db.Table<FaxDocument>().Where(d => d.JobID == stored.ID).First().Page);
            }

            FaxJob dropped = FindJob(drop);
            Assert.True(dropped.isAttachFile);
            // One page to the local number costs 1.0, matching the 1.0 part of the sum above.
            Assert.Equal(1.0m, dropped.credits);
            Assert.True(File.Exists(Path.ChangeExtension(drop, "PROCESSING")));

            // A job that cannot be parsed is removed and answered only through its .RESULT file.
            Assert.False(File.Exists(bad));
            Assert.Equal("Invalid Syntax", ReadResult(bad).JobSubmissionError);
            // Unregistering keeps later intakes in other tests from scanning this folder.
            await FaxService.RemoveWatchedFolder(watched);
        }

        [Fact]
        public async Task SubmitRefusalAndBadJobsEndWithTheirErrorInResultFile()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string quick = fixture.QuickFaxDir;
            EFWebResponseQueryQuota quota = await ZenbeRexWeb.getUserQuota(FaxService.deviceUser.UserUID);
            // One page more than the paid credits, so at 1.0 per page to the local number the cost
            // is over the quota. For example, 5 credits gives 6 pages costing 6.0.
            int pages = (int)quota.Data.PaidCredits + 1;
            MakePdf(Path.Combine(quick, "big-" + id + ".pdf"), pages);
            MakePdf(Path.Combine(quick, "one-" + id + ".pdf"), 1);
            string refused = WriteJob(quick, "refused-" + id, new[] { "21234567" }, "big-" + id + ".pdf");
            string badNumber = WriteJob(quick, "badnumber-" + id, new[] { "+81312345678" }, "one-" + id + ".pdf");
            // This attachment is never created.
            string noPdf = WriteJob(quick, "nopdf-" + id, new[] { "21234567" }, "missing-" + id + ".pdf");
            await AgeAsync(refused, badNumber, noPdf);

            await FaxService.processingFaxFile();
            await FaxService.processingUnSubmitFaxRecord();

            FaxJob job = FindJob(refused);
            Assert.True(job.Completed);
            Assert.Null(job.JobUID);
            Assert.StartsWith("Not enough credits", job.JobSubmissionError);
            Assert.Equal(job.JobSubmissionError, ReadResult(refused).JobSubmissionError);
            // A completed job's .PROCESSING file is removed.
            Assert.False(File.Exists(Path.ChangeExtension(refused, "PROCESSING")));
            using (SQLiteConnection db = Database.DbConnection)
            {
                Assert.Equal("ERROR", db.Table<FaxRecipients>().Where(r => r.JobID == job.ID).First().Status);
            }
            // Only the .RESULT files are checked for these two jobs.
            Assert.Equal("Invalid recipient fax number: '+81312345678'", ReadResult(badNumber).JobSubmissionError);
            Assert.StartsWith("Cannot locate pdf file: ", ReadResult(noPdf).JobSubmissionError);
        }

        [Fact]
        public async Task SubmitStoresJobUidAndRefNo()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Fresh credits keep this submission from being refused after other tests have spent
            // credits.
            await fixture.GrantCreditsAsync(100m);
            MakePdf(Path.Combine(fixture.QuickFaxDir, "doc-" + id + ".pdf"), 1);
            string path = WriteJob(fixture.QuickFaxDir, "submit-" + id, new[] { "21234567" }, "doc-" + id + ".pdf");
            await AgeAsync(path);

            await FaxService.processingFaxFile();
            await FaxService.processingUnSubmitFaxRecord();

            FaxJob job = FindJob(path);
            // A successful submission stores an empty string, not null.
            Assert.Equal("", job.JobSubmissionError);
            Assert.True(job.UploadtoServer);
            // The job stays incomplete until the status stage reports on it.
            Assert.False(job.Completed);
            Assert.False(string.IsNullOrEmpty(job.JobUID));
            Assert.StartsWith("FX", job.JobRefNo);
            // Submitted, and the server gave no completion estimate.
            using (SQLiteConnection db = Database.DbConnection)
            {
                // Zeroing CompletionTime models a server that gave no estimate. The gRPC listing
                // must still report the job as processing.
                db.Execute("UPDATE FaxJob SET CompletionTime=0 WHERE ID=?", job.ID);
            }
            // The list comes back through the service's own gRPC port, and FaxPos carries the
            // FaxJob row ID.
            GrpcFaxRecord listed = (await FaxWorkerServiceClientUtils.GetAllFaxRecords(FaxService.Desktop)).Single(r => r.FaxPos == job.ID);
            Assert.Equal(FaxWorkerServiceServerUtils.STATUS_PROCESSING, listed.Status);
        }

        [Fact]
        public async Task StatusCompletesJobWithSentLogsResultFileAndCleanUp()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            await fixture.GrantCreditsAsync(100m);
            string pdf = Path.Combine(fixture.QuickFaxDir, "doc-" + id + ".pdf");
            MakePdf(pdf, 1);
            string path = WriteJob(fixture.QuickFaxDir, "status-" + id, new[] { "21234567" }, "doc-" + id + ".pdf");
            await AgeAsync(path);
            await FaxService.processingFaxFile();
            await FaxService.processingUnSubmitFaxRecord();

            await FaxService.processingSubmitedFaxRecord();

            FaxJob job = FindJob(path);
            Assert.True(job.Completed);
            Assert.True(job.Success);
            Assert.Equal(0, job.FailedRecipients);
            using (SQLiteConnection db = Database.DbConnection)
            {
                FaxRecipients recipient = db.Table<FaxRecipients>().Where(r => r.JobID == job.ID).Single();
                Assert.Equal("SENT", recipient.Status);
                Assert.Equal(1, recipient.PagesSent);
                Assert.Equal("STANDIN", recipient.CSID);
            }
            FileFaxResult result = ReadResult(path);
            Assert.Equal(job.JobRefNo, result.RefNo);
            Assert.Equal("SENT", result.Recipients.Single().Status);
            Assert.Equal("+85221234567", result.Recipients.Single().FaxNumber);
            // WriteJob marks attachments for deletion by default, so completing the job removes
            // the PDF.
            Assert.False(File.Exists(pdf));
            Assert.False(File.Exists(Path.ChangeExtension(path, "PROCESSING")));
        }

        [Fact]
        public async Task CleanUpRemovesJobsOlderThanPurgePeriodWithTheirFiles()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            // A watched folder lets both jobs keep their PDFs (delete false) until clean-up
            // decides.
            string watched = AddWatchedFolder();
            string oldPdf = Path.Combine(watched, "old-" + id + ".pdf");
            MakePdf(oldPdf, 1);
            MakePdf(Path.Combine(watched, "new-" + id + ".pdf"), 1);
            string old = WriteJob(watched, "old-" + id, new[] { "21234567" }, "old-" + id + ".pdf", false);
            string recent = WriteJob(watched, "new-" + id, new[] { "21234567" }, "new-" + id + ".pdf", false);
            await AgeAsync(old, recent);
            await FaxService.processingFaxFile();
            // The folder is unregistered right after intake, so no later scan picks up its files.
            await FaxService.RemoveWatchedFolder(watched);
            FaxJob oldJob = FindJob(old);
            using (SQLiteConnection db = Database.DbConnection)
            {
                // CreationTime is stored as Unix seconds. Backdating it by PurgeDataPeriod + 1
                // days (31 days ago when the period is 30) puts only this job past the purge
                // limit.
                db.Execute("UPDATE FaxJob SET CreationTime = ? WHERE ID = ?", (long)FaxServiceConversion.ConvertToUnixTimestamp(DateTime.UtcNow.AddDays(-(FaxService.PurgeDataPeriod + 1))), oldJob.ID);
            }

            // Clean-up drops the old job's row, recipients and documents, plus its PDF. The PDF is
            // deleted even though the job was written with delete false.
            await FaxService.processingCleanUpFaxRecord();

            using (SQLiteConnection db = Database.DbConnection)
            {
                Assert.Empty(db.Table<FaxJob>().Where(j => j.ID == oldJob.ID).ToList());
                Assert.Empty(db.Table<FaxRecipients>().Where(r => r.JobID == oldJob.ID).ToList());
                Assert.Empty(db.Table<FaxDocument>().Where(d => d.JobID == oldJob.ID).ToList());
            }
            Assert.False(File.Exists(oldPdf));
            Assert.NotNull(FindJob(recent));
            // The newer job and its PDF must survive the same clean-up pass.
            Assert.True(File.Exists(Path.Combine(watched, "new-" + id + ".pdf")));
        }

        /// <summary>
        /// Blank pages are enough, because intake only counts pages.
        /// </summary>
        internal static void MakePdf(string path, int pages)
        {
            using (PdfDocument document = new PdfDocument())
            {
                for (int i = 0; i < pages; i++)
                {
                    document.AddPage();
                }
                document.Save(path);
            }
        }

        /// <summary>
        /// Writes name.EFJ (a FileFaxJob) into folder and returns its path.
        /// </summary>
        internal static string WriteJob(string folder, string name, string[] numbers, string attachment, bool delete = true)
        {
            // The attachment is a bare file name, so the PDF is expected beside the job file. The
            // tests read .RESULT files back for jobs written here.
            FileFaxJob job = new FileFaxJob()
            {
                To = numbers.Select(n => new FileFaxRecipients() { FaxNumber = n }).ToList(),
                Attachment = new List<FileFaxDocument>() { new FileFaxDocument() { Name = attachment, Path = attachment, Delete = delete } },
                Result = true
            };
            string path = Path.Combine(folder, name + ".EFJ");
            File.WriteAllText(path, JsonConvert.SerializeObject(job));
            return path;
        }

        /// <summary>
        /// Intake skips files written or created in the last 5 seconds: set the times back, and
        /// wait where the file system keeps its own creation time.
        /// </summary>
        internal static async Task AgeAsync(params string[] paths)
        {
            // Ten seconds back clears the 5-second intake window with room to spare.
            DateTime past = DateTime.Now.AddSeconds(-10);
            foreach (string path in paths)
            {
                File.SetCreationTime(path, past);
                File.SetLastWriteTime(path, past);
            }
            // Where setting the creation time has no effect, GetCreationTime still returns the
            // real time. The helper then waits until 5.5 s after the newest file. A file just
            // created waits about 5.5 s, and a file whose time was set back 10 s gives a negative
            // span and no wait.
            DateTime newest = paths.Max(p => File.GetCreationTime(p));
            TimeSpan wait = newest.AddSeconds(5.5) - DateTime.Now;
            if (wait > TimeSpan.Zero)
            {
                await Task.Delay(wait);
            }
        }

        private static string AddWatchedFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "faxtests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // Result blocks on the async call; the assert fails if the folder is not accepted.
            Assert.True(FaxService.AddWatchedFolder(folder).Result);
            return folder;
        }

        private static FaxJob FindJob(string path)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileName(path);
            using (SQLiteConnection db = Database.DbConnection)
            {
                // All rows are loaded and filtered in memory, because GetFullPath and TrimEnd
                // cannot run in SQL. Trimming the trailing separator makes the stored folder
                // compare equal to GetDirectoryName's form. The result is null when no job
                // matches.
                return db.Table<FaxJob>().ToList().SingleOrDefault(j => j.FileName == name && Path.GetFullPath(j.WatchedFolderPath).TrimEnd(Path.DirectorySeparatorChar) == folder);
            }
        }

        private static FileFaxResult ReadResult(string path)
        {
            // ChangeExtension swaps .EFJ or .pdf for .RESULT next to the original file.
            return JsonConvert.DeserializeObject<FileFaxResult>(File.ReadAllText(Path.ChangeExtension(path, "RESULT")));
        }
    }

    /// <summary>
    /// No fixture, so the in-process service is not started for this collection.
    /// </summary>
    [CollectionDefinition("ServiceProcess")]
    public class ServiceProcessCollection { }

    /// <summary>
    /// The built service run as the README runs it, in its own process. Port 50052 is fixed, so
    /// this runs in its own collection, after or before the in-process service has its port.
    /// </summary>
    [Collection("ServiceProcess")]
    public class SubprocessWorkerServiceTests
    {
        [Fact]
        public async Task BuiltServiceListensAndStopsOnSigterm()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            // The test output sits in bin/<configuration>/<framework>, so the parent folder's name
            // gives the configuration and the base folder's own name gives the framework folder.
            string configuration = Path.GetFileName(Path.GetDirectoryName(baseDir));
            DirectoryInfo root = new DirectoryInfo(baseDir);
            // Walks up until a folder containing the worker project is found.
            while (!Directory.Exists(Path.Combine(root.FullName, "FAX852WorkerService")))
            {
                root = root.Parent;
            }
            string build = Path.Combine(root.FullName, "FAX852WorkerService", "bin", configuration, Path.GetFileName(baseDir));
            string dir = Path.Combine(Path.GetTempPath(), "faxservice-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // Copying the build into a fresh temp folder keeps the database, ini and log the
            // service writes out of the build output.
            foreach (string file in Directory.GetFiles(build, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(dir, Path.GetRelativePath(build, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Removes state files the build may contain, so the service starts clean.
            foreach (string stale in new[] { "FAX852.ini", "faxservice.sqlite", "FAXService.Log" })
            {
                File.Delete(Path.Combine(dir, stale));
            }
            string url = "http://127.0.0.1:" + ServiceFixture.FreePort();
            File.WriteAllLines(Path.Combine(dir, "FAX852.ini"), new[] { "[Config]", "webServiceUrl = " + url });
            // The port must be free before the child starts, or its listen would fail.
            await WaitAsync(() => !Listening(), "port 50052 to be free");

            WebApplication web = await FaxWebServiceApp.Start(url);
            StringBuilder stderr = new StringBuilder();
            Process service = new Process() { StartInfo = new ProcessStartInfo(Path.Combine(dir, "FAX852WorkerService")) { WorkingDirectory = dir, RedirectStandardError = true, RedirectStandardOutput = true } };
            service.ErrorDataReceived += (s, e) => { lock (stderr) { stderr.AppendLine(e.Data); } };
            // Standard output is read and discarded so its pipe never fills and blocks the child.
            service.OutputDataReceived += (s, e) => { };
            try
            {
                service.Start();
                service.BeginErrorReadLine();
                service.BeginOutputReadLine();
                await WaitAsync(Listening, "the service to listen on 50052");
                // The profile file is waited on too, not just the open port, before the test
                // signals the service.
                await WaitAsync(() => File.Exists(Path.Combine(dir, FaxService.profileFileName)), "FAX852.profile");

                // Sends SIGTERM through the kill command, so this step needs a Unix-like host.
                Process.Start("kill", "-TERM " + service.Id).WaitForExit();
                // The untimed WaitForExit that follows also waits for the redirected streams to
                // drain, so stderr holds every line before it is checked.
                Assert.True(service.WaitForExit(40000), "the service did not exit after SIGTERM");
                service.WaitForExit();
            }
            finally
            {
                if (!service.HasExited)
                {
                    service.Kill();
                }
                await web.StopAsync();
                ((IDisposable)web).Dispose();
            }
            // Both log lines must be present, showing the shutdown path ran rather than a hard
            // kill.
            string log = File.ReadAllText(Path.Combine(dir, "FAXService.Log"));
            Assert.Contains("finish Stop listen service", log);
            Assert.Contains("Finish Progessing", log);
            // The stderr handler runs on another thread, so reads take the same lock.
            lock (stderr)
            {
                Assert.Contains("FaxWorkerLibrary stand-in: stop", stderr.ToString());
            }
            Assert.True(File.Exists(Path.Combine(dir, "faxservice.sqlite")));
            Directory.Delete(dir, true);
        }

        private static bool Listening()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // A refused connection throws SocketException, which means no listener.
                    client.Connect(IPAddress.Loopback, 50052);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static async Task WaitAsync(Func<bool> condition, string what)
        {
            // Polls at most 300 times at 200 ms, about 60 seconds, then checks once more so the
            // assert reports the final state.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                await Task.Delay(200);
            }
            Assert.True(condition(), "timed out waiting for " + what);
        }
    }
}
