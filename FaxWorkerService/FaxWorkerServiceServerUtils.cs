/*
 * Runs a local gRPC server for the fax worker and holds the static entry points that prepare,
 * drive and stop it. init sets up logging and the database tables, serverInfoInit pulls account
 * data through FaxService, startListenPort hands device details to the native library and starts
 * the server, processingFax does periodic work, and stopListenPort shuts both down again. Each
 * gRPC override converts between protobuf messages and FaxService state, database records or local
 * files. The static deadline fields decide how often processingFax syncs with the server and
 * cleans up records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using FaxGrpc;
using Google.Protobuf.WellKnownTypes;
using Google.Protobuf;
using FaxWorkerService;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using FaxWorkerServiceDatabase;
using Newtonsoft.Json;
using static FaxWorkerServiceDatabase.FaxSetting;

/// <summary>
/// Server Util
///     define static member
///     define static method
/// </summary>
namespace FaxWorkerService
{ 
    /// <summary>
    /// Derives from the generated FaxGrpcService base, so each override below answers one RPC; an
    /// RPC not overridden falls back to the base implementation, which reports Unimplemented.
    /// </summary>
    public class FaxWorkerServiceServerUtils: FaxGrpcService.FaxGrpcServiceBase
    {
        /// <summary>
        /// A static instance separate from the one the server binds; the class declares no instance
        /// fields, so both behave the same.
        /// </summary>
        public static FaxWorkerServiceServerUtils me = new FaxWorkerServiceServerUtils();
        //
        // process connect server
        public static DateTime nextConnectServerTime = DateTime.Now;
        /// <summary>
        /// Seconds between server-sync passes in processingFax. nextConnectServerTime starts at
        /// type initialization, so the first processingFax call already runs a sync.
        /// </summary>
        public static int nextConnectServerInterval = 60;  // 60 second
        private static readonly object faxLock = new object();
        //
        //
        // process cleanup Server record
        public static DateTime nextCleanUpServerTime = DateTime.Now;
        /// <summary>
        /// Seconds between cleanup passes, one hour. nextCleanUpServerTime also starts at type
        /// load, so the first processingFax call runs a cleanup at once.
        /// </summary>
        public static int nextCleanUpServerInterval = 3600;  // 3600 second

        //
        // for Grpc
        public const string STATUS_COMPLETED = "Completed";
        /// <summary>
        /// Status strings sent to clients in GrpcFaxRecord and GrpcFaxFullRecord. Each handler
        /// picks one per job from its submission error, completion time, recipient completion and
        /// JobUID.
        /// </summary>
        public const string STATUS_ERROR = "Error";
        public const string STATUS_PENDING = "Pending";
        public const string STATUS_PROCESSING = "Processing";
        public const string STATUS_SCHEDULED = "Scheduled";
        /// <summary>
        /// Fixed TCP port the server listens on.
        /// </summary>
        private const int Port = 50052;
        /// <summary>
        /// Built during type initialization but only accepts calls after startListenPort calls
        /// Start. It listens on localhost with insecure credentials, meaning plain HTTP/2 without
        /// TLS, and serves a fresh instance of this class.
        /// </summary>
        public static Grpc.Core.Server server = new Grpc.Core.Server
        {
            Services = { FaxGrpcService.BindService(new FaxWorkerServiceServerUtils())},
            Ports = { new ServerPort("localhost", Port, ServerCredentials.Insecure) }
        };


        [DllImport("FaxWorkerLibrary.dll")]
        public static extern int test(int n);

        /// <summary>
        /// Takes the app version and device details, close to what initLog writes, before the
        /// server starts; FaxWorkerLibraryStop undoes it in stopListenPort.
        /// </summary>
        [DllImport("FaxWorkerLibrary.dll")]
        public static extern void FaxWorkerLibraryStart(string appVersion, string deviceManufacturer, string deviceModel, string osVersion, string deviceID);

        [DllImport("FaxWorkerLibrary.dll")]
        public static extern void FaxWorkerLibraryStop();

        [DllImport("FaxWorkerLibrary.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr getbagstr();

        /// <summary>
        /// common init
        /// </summary>
        public static void init()
        {
            //
            // common resource init
            FaxService.init();
            //
            // logging init
            initLog();
            //
            // database
            initDatabase();
            //
        }
        /// <summary>
        /// Creates one table per record type through initTabe, then disposes the database object.
        /// It runs after initLog, so the startup header comes before these messages in the log.
        /// </summary>
        private static void initDatabase()
        {
            FaxService.Log.Info("Init Sqlite database");
            FaxWorkerServiceDatabase.Database db = new FaxWorkerServiceDatabase.Database();
            // table User
            db.initTabe<User>();
            // table FaxMessage
            db.initTabe<FaxMessage>();
            // table FaxJob
            db.initTabe<FaxJob>();
            // table FaxDoc
            db.initTabe<FaxDocument>();
            // table FaxRecipients
            db.initTabe<FaxRecipients>();
            // table CoverPage
            db.initTabe<CoverPage>();
            //
            db.Dispose();
            FaxService.Log.Info("Init Sqlite database Finished");
            //
        }
        /// <summary>
        /// common logging init
        /// </summary>
        private static void initLog()
        {
            // Blank lines separate this run's header from earlier output; the version and device
            // identity follow, written once at startup.
            FaxService.Log.Info("\n\n");
            FaxService.Log.Info("Version: " + ZenbeRexWeb.AppVersion);
            FaxService.Log.Info("Manufacture: " + DeviceInfo.DeviceManufacturer);
            FaxService.Log.Info("Device: " + DeviceInfo.DeviceModel);
            FaxService.Log.Info("OS Version: " + $"{DeviceInfo.DeviceFamily} {DeviceInfo.OSVer}");
            FaxService.Log.Info("Unit: " + DeviceInfo.Id);
        }
        /// <summary>
        /// check  service is ready....
        /// </summary>
        public async static Task<Boolean> serverIsReady()
        {
            // Passes FaxService's readiness check straight through.
            return await FaxService.serverIsReady();
        }
        /// <summary>
        /// server Info init(call on every day once or init)
        /// </summary>
        public async static Task serverInfoInit()
        {
            // Each remote step runs only when the one before returned true: user info, then quota,
            // message, price and cover pages. checkUserInfo is awaited but gates nothing, and a
            // cover-page failure is only logged. For example, if getMessage fails, getPrice and
            // getCoverPage are skipped and only that failure is logged.
            FaxService.Log.Info("Start server Info init");
            //
            // get user Info
            if (await FaxService.getUserInfo())
            {
                //
                // check User Info
                await FaxService.checkUserInfo();
                //
                // get quota
                if (await FaxService.getUserQuota())
                {
                    //
                    // get message
                    if (await FaxService.getMessage())
                    {
                        //
                        // get price
                        if (await FaxService.getPrice())
                        {
                            //
                            // get cover page(can continue if failure)
                            if (! await FaxService.getCoverPage())
                            {
                                FaxService.Log.Info("FaxService.getCoverPage failure");
                                // can continue if failure
                            }
                        }
                        else
                        {
                            FaxService.Log.Info("FaxService.getPrice failure");
                        }
                    }
                    else
                    {
                        FaxService.Log.Info("FaxService.getMessage failure");
                    }
                }
                else
                {
                    FaxService.Log.Info("FaxService.getUserQuota failure");
                }
            }
            else
            {
                FaxService.Log.Info("FaxService.getUserInfo failure");
            }
            // Reached on every path, successful or not, so the profile file is generated even
            // after an early failure, from whatever state FaxService holds at that point.
            FaxService.Log.Info("Finish server Info init");
            //
            // generate app setting file
            FaxService.generateProfileFile();
        }
        /// <summary>
        /// Contains no await, so it runs synchronously. The native library gets its device details
        /// before server.Start, and its OS string adds SystemVersion to the family and version that
        /// initLog writes.
        /// </summary>
        public async static Task startListenPort()
        {
            FaxService.Log.Info("Start listen service");
            //
            // set info to WorkerLibrary
            //
            FaxWorkerLibraryStart(ZenbeRexWeb.AppVersion, DeviceInfo.DeviceManufacturer, DeviceInfo.DeviceModel, $"{DeviceInfo.DeviceFamily} {DeviceInfo.OSVer} {DeviceInfo.SystemVersion}", DeviceInfo.Id);
            //
            server.Start();
        }
        /// <summary>
        /// Reverses startListenPort: the gRPC server shuts down first, then the native library
        /// stops. An exception from either step is logged as fatal and not rethrown, and if
        /// ShutdownAsync throws, FaxWorkerLibraryStop is skipped.
        /// </summary>
        public async static Task stopListenPort()
        {
            try
            {
                FaxService.Log.Info("Stop listen service");
                //
                //
                // stop server
                await server.ShutdownAsync();
                //
                // stop WorkerLibary
                //
                FaxWorkerLibraryStop();
                FaxService.Log.Info("finish Stop listen service");
            }
            catch( Exception e )
            {
                FaxService.Log.Fatal("Stop listen service Error:" + e.Message);
            }
        }
        /// <summary>
        /// processing fax file
        /// </summary>
        public async static Task processingFax()
        {
            //
            // get file from WatchedFolder
            await FaxService.processingFaxFile();
            //
            // get server record
            //
            if (nextConnectServerTime.CompareTo(DateTime.Now) < 0)
            {
                //
                FaxService.Log.Info("Test Fax Record");
                //
                // connect to server and update local record exist on server
                await FaxService.processingSubmitedFaxRecord();
                // upload local record not exist on server
                await FaxService.processingUnSubmitFaxRecord();
                //
                // set next process time
                //
                nextConnectServerTime = DateTime.Now.AddSeconds(nextConnectServerInterval);
            }
            //
            if (nextCleanUpServerTime.CompareTo(DateTime.Now) < 0)
            {
                // The watched-folder scan above runs on every call, while the server sync and this
                // cleanup each run only when their deadline has passed.
                FaxService.Log.Info("Delete Fax Record");
                //
                // remove old record
                //
                await FaxService.processingCleanUpFaxRecord();
                // The next deadline counts from when this cleanup finished, so a slow pass pushes
                // the following one later. The sync deadline works the same way with its 60
                // seconds.
                nextCleanUpServerTime = DateTime.Now.AddSeconds(nextCleanUpServerInterval);
            }
            //
        }
        //
        //
        // GRPC Method
        //
        public override async Task GetAllFaxRecords(GrpcFaxWatchedFolder request, IServerStreamWriter<GrpcFaxRecord> responseStream, ServerCallContext context)
        {
            //
            // query from SqliteDB
            List<FaxJob> faxes = await FaxService.getAllFaxRecords(request.Name);
            // check associated with fax file in dir
            foreach (var fax in faxes)
            {
                // Starts true, so a job with no recipients counts as completed; any recipient
                // whose Completed flag is false clears it in the loop below.
                Boolean isCompleted = true;
                int processCount = 0;
                // One record is streamed per job, in the order getAllFaxRecords returns them, and
                // each write is awaited before the next job is built.
                GrpcFaxRecord gfax = new()
                {
                    Jobfile = fax.FileName,
                    FaxPos = fax.ID,
                };
                List<FaxRecipients> recipients = await FaxService.getAllFaxRecipients(fax.ID.ToString(), 0);
                if (fax.CoverPageId.Length > 0)
                {
                    gfax.Pages = fax.TotalPages;
                }
                else
                {
                    gfax.Pages = fax.TotalPages;
                }
                // Protobuf string setters reject null, so each nullable job string is replaced
                // with an empty string before it is assigned.
                if( fax.AllFaxNo != null)
                {
                    gfax.AllFaxNo = fax.AllFaxNo;
                }
                else
                {
                    gfax.AllFaxNo = "";
                }
                if (fax.AllFaxName != null)
                {
                    gfax.AllFaxName = fax.AllFaxName;
                }
                else
                { 
                    gfax.AllFaxName = ""; 
                }
                if (fax.AllFaxFile != null)
                {
                    gfax.AllFaxFile = fax.AllFaxFile;
                }
                else
                {
                    gfax.AllFaxFile = "";
                }
                if (fax.AllDisplayFaxNo != null)
                {
                    gfax.AllDisplayFaxNo = fax.AllDisplayFaxNo;
                }
                else
                {
                    gfax.AllDisplayFaxNo = "";
                }
                // recipients association
                foreach (var recipient in recipients)
                {
                    processCount++;
                    if (!recipient.Completed)
                    {
                        isCompleted = false;
                    }
                    // Only name and number go out here; per-recipient status, errors and times are
                    // sent by GetFaxFullRecord.
                    gfax.Recipients.Add(new GrpcFaxRecipient
                    {
                        Name = recipient.Name,
                        Faxno = recipient.FaxNumber
                    });
                }
                //
                System.DateTime processime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // A non-empty JobSubmissionError gives Error with the completion time. Otherwise a
                // positive CompletionTime gives Completed when every recipient is complete and
                // Processing when not, and with no completion time the creation time is shown.
                // Times are Unix seconds added to the epoch, so a value of 3600 means one hour
                // after the epoch.
                if (fax.JobSubmissionError.Length > 0)
                {
                    processime = processime.AddSeconds(fax.CompletionTime);
                    // The epoch value already has Kind Utc, so ToUniversalTime leaves it
                    // unchanged; Timestamp.FromDateTime accepts only UTC DateTimes.
                    gfax.Processtime = Timestamp.FromDateTime(processime.ToUniversalTime());
                    gfax.Status = STATUS_ERROR;
                }
                else
                {
                    // A positive completion time with any recipient still open reports Processing,
                    // and the completion time is still shown.
                    if (fax.CompletionTime > 0)
                    {
                        processime = processime.AddSeconds(fax.CompletionTime);
                        gfax.Processtime = Timestamp.FromDateTime(processime.ToUniversalTime());
                        if (isCompleted)
                        {
                            gfax.Status = STATUS_COMPLETED;
                        }
                        else
                        {
                            gfax.Status = STATUS_PROCESSING;
                        }
                    }
                    else
                    {
                        // Without a completion time, the creation time is shown. A job not yet
                        // submitted (JobUID null) is Pending, a submitted one Processing.
                        processime = processime.AddSeconds(fax.CreationTime);
                        gfax.Processtime = Timestamp.FromDateTime(processime.ToUniversalTime());
                        if (fax.JobUID == null)
                        {
                            gfax.Status = STATUS_PENDING;
                        }
                        else
                        {
                            gfax.Status = STATUS_PROCESSING;
                        }
                    }
                    // Set only when there is no submission error, so an Error record keeps the
                    // default for IsRecipientsError.
                    gfax.IsRecipientsError = fax.FailedRecipients;
                }
                await responseStream.WriteAsync(gfax);
            }
        }

        public override async Task<GrpcQuotaR> TransferCredit(GrpcTransferCreditRequst request, Grpc.Core.ServerCallContext context)
        {
            // Status and Quota are created up front so both branches can set fields on them
            // directly; on failure Quota stays an empty message.
            GrpcQuotaR result = new();
            result.Status = new();
            result.Quota = new();
            //
            FaxService.Log.Info("ServiceServer TransferCredit");
            //
            EFWebResponseTransferCredit resultobj = await FaxService.TransferCredit(request.UserName, request.Credit);
            //
            if (resultobj.Success)
            {
                result.Status.Success = true;
                FaxService.Log.Info("ServiceServer TransferCredit ok");
                // Credit and page amounts are multiplied by 100 into integers. Convert.ToInt32
                // rounds to the nearest integer with ties to even, so 3.75 becomes 375. The
                // ValidUntil values and subscription dates are converted without scaling.
                result.Quota.FreeCreditsAvailable = Convert.ToInt32(resultobj.Data.Quota.FreeCreditsAvailable * 100);
                result.Quota.FreeCreditsAvailableValidUntil = Convert.ToInt32(resultobj.Data.Quota.FreeCreditsAvailableValidUntil);
                result.Quota.FreeCreditsPeriod = resultobj.Data.Quota.FreeCreditsPeriod;
                result.Quota.FreePagesAvailable = Convert.ToInt32(resultobj.Data.Quota.FreePagesAvailable * 100);
                result.Quota.FreePagesAvailableValidUntil = Convert.ToInt32(resultobj.Data.Quota.FreePagesAvailableValidUntil);
                result.Quota.GiftCredits = Convert.ToInt32(resultobj.Data.Quota.GiftCredits * 100);
                result.Quota.NonExpiredCredits = Convert.ToInt32(resultobj.Data.Quota.NonExpiredCredits * 100);
                result.Quota.PaidCredits = Convert.ToInt32(resultobj.Data.Quota.PaidCredits * 100);
                result.Quota.ShowPortalLink = resultobj.Data.Quota.ShowPortalLink;
                //
                // check subscription data is null or not
                //
                if (resultobj.Data.Quota.Subscription != null)
                {
                    FaxService.Log.Info("ServiceServer TransferCredit subscription");
                    // Subscription is built only when the response has one; otherwise the message
                    // field stays unset, so clients can tell the two cases apart.
                    result.Quota.Subscription = new();
                    result.Quota.Subscription.AccountNo = resultobj.Data.Quota.Subscription.AccountNo;
                    result.Quota.Subscription.CurrentCutOffDate = Convert.ToInt32(resultobj.Data.Quota.Subscription.CurrentCutOffDate);
                    result.Quota.Subscription.ServiceEndDate = Convert.ToInt32(resultobj.Data.Quota.Subscription.ServiceEndDate);
                }
                FaxService.Log.Info("ServiceServer TransferCredit end");
                return await Task.FromResult(result);
            }
            //
            result.Status.Success = false;
            // The failure reply names the call and a fixed message; no detail from resultobj is
            // passed on.
            result.Status.Call = "TransferCredit";
            result.Status.Message = "TransferCredit failure";
            //
            return await Task.FromResult(result);
        }
        public override async Task<GrpcFaxFullRecord> GetFaxFullRecord(GrpcFaxJob request, Grpc.Core.ServerCallContext context)
        {
            // Starts true and is cleared by any incomplete recipient. Unlike in GetAllFaxRecords,
            // it also decides here whether the completion time is shown at all.
            Boolean isCompleted = true;
            //
            FaxService.Log.Info("start GetFaxFullRecord");
            //
            GrpcFaxFullRecord gfax = new();
            //
            FaxService.Log.Info("start GetFaxFullRecord 1");
            //
            // get Job record
            FaxJob faxjob = await FaxService.getFaxRecord(request.Job);
            //
            FaxService.Log.Info("start GetFaxFullRecord 2");
            //
            if (faxjob.JobRefNo != null)
            {
                gfax.Refno = faxjob.JobRefNo;
            }
            else
            {
                gfax.Refno = "";
            }
            gfax.Pages = faxjob.TotalPages;
            //
            FaxService.Log.Info("start GetFaxFullRecord 3");
            //
            // process createtime
            System.DateTime creationtime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // A CreationTime of zero or below leaves the creation timestamp at the epoch itself.
            if (faxjob.CreationTime > 0)
            {
                creationtime = creationtime.AddSeconds(faxjob.CreationTime);
            }
            //
            // process recipients
            List<FaxRecipients> recipients = await FaxService.getAllFaxRecipients(faxjob.ID.ToString(), 0);
            FaxService.Log.Info("getAllFaxRecipients");
            foreach (var recipient in recipients)
            {
                // One detail entry per recipient, with its status, error text, CSID, pages sent
                // and end time.
                GrpcFaxRecipientDetail gmi = new();
                //
                FaxService.Log.Info("getAllFaxRecipients 1:" + recipient.FaxNumber);
                //
                if (!recipient.Completed)
                {
                    isCompleted = false;
                }
                gmi.Name = recipient.Name;
                gmi.Faxno = recipient.FaxNumber;
                gmi.Status = recipient.Status;
                gmi.Error = recipient.Error;
                gmi.Csid = recipient.CSID;
                //
                // process complate time
                System.DateTime complatedtime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // EndOn is Unix seconds. Zero or below means no end time, and the field is cleared
                // with null instead of being set to the epoch.
                if (recipient.EndOn > 0)
                {
                    complatedtime = complatedtime.AddSeconds(recipient.EndOn);
                    gmi.Complatedtime = Timestamp.FromDateTime(complatedtime.ToUniversalTime());
                }
                else
                {
                    gmi.Complatedtime = null;
                }
                gmi.Pages = recipient.PagesSent;
                //
                gfax.Recipients.Add(gmi);
            }
            //
            //
            gfax.Creationtime = Timestamp.FromDateTime(creationtime.ToUniversalTime());
            //
            // process process time
            System.DateTime processime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            //
            if (faxjob.JobSubmissionError.Length > 0)
            {
                // This branch uses CompletionTime even when it is zero, which gives the epoch. The
                // submission error text is passed on only here.
                processime = processime.AddSeconds(faxjob.CompletionTime);
                gfax.Processtime = Timestamp.FromDateTime(processime.ToUniversalTime());
                gfax.Status = STATUS_ERROR;
                gfax.SubmissionError = faxjob.JobSubmissionError;
            }
            else
            {
                //
                FaxService.Log.Info("start GetFaxFullRecord 4");
                //
                if (faxjob.CompletionTime > 0 & isCompleted)
                {
                    // Reached only when CompletionTime is positive and every recipient is
                    // complete; & on two bools evaluates both sides and gives the same result as
                    // &&. Otherwise the creation time is shown and JobUID picks Pending or
                    // Processing, so a job with a completion time but one open recipient reports
                    // its creation time.
                    processime = processime.AddSeconds(faxjob.CompletionTime);
                    gfax.Processtime = Timestamp.FromDateTime(processime.ToUniversalTime());
                    gfax.Status = STATUS_COMPLETED;
                }
                else
                {
                    processime = processime.AddSeconds(faxjob.CreationTime);
                    gfax.Processtime = Timestamp.FromDateTime(processime.ToUniversalTime());
                    if( faxjob.JobUID == null)
                    {
                        gfax.Status = STATUS_PENDING;
                    }
                    else
                    {
                        gfax.Status = STATUS_PROCESSING;
                    }
                }
            }
            //
            //
            FaxService.Log.Info("start GetFaxFullRecord 5");
            //
            // process file document
            List<FaxDocument> documents = await FaxService.getAllFaxDocuments(faxjob.ID.ToString(), 0);
            FaxService.Log.Info("getAllFaxDocuments");
            //
            foreach( var document in documents)
            {
                // Page is sent as its string form.
                GrpcFaxFileDetail gfile = new();
                gfile.Name = document.Name;
                gfile.Page = document.Page.ToString();
                gfile.Path = document.Path;
                gfax.Documents.Add(gfile);
            }
            gfax.Coverpageid = faxjob.CoverPageId;
            gfax.Coverpagefrom = faxjob.CoverPageFrom;
            gfax.Coverpagesubject = faxjob.CoverPageSubject;
            gfax.Coverpagemessage = faxjob.CoverPageBody;
            gfax.Watchedfolder = faxjob.WatchedFolderName;
            FaxService.Log.Info("exit getAllFaxDocuments:" + gfax.Documents.Count.ToString());
            return await Task.FromResult(gfax);
        }
        public override async Task<GrpcStatus> DeleteFaxRecord(GrpcFaxJob request, Grpc.Core.ServerCallContext context)
        {
            GrpcStatus status = new GrpcStatus();
            //
            FaxService.Log.Info("start DeleteFaxRecord");
            //
            try
            {
                // deleteFaxRecord's boolean becomes Success. An exception also gives false, with
                // the inner exception's message used when there is one.
                Boolean result = await FaxService.deleteFaxRecord(request.Job);
                //
                if (result)
                {
                    status.Success = true;
                }
                else
                {
                    status.Success = false;
                }
                FaxService.Log.Info("DeleteFaxRecord:" + request.Job + ", " + status.Success.ToString());
            }
            catch (Exception ex)
            {
                status.Success = false;
                status.Message = ex.InnerException?.Message ?? ex.Message;
                FaxService.Log.Info("DeleteFaxRecord Error:"+ request.Job + ", " + status.Message);
            }
            return await Task.FromResult(status);
        }
        public override async Task<GrpcFileChunkAck> uploadFile(IAsyncStreamReader<GrpcFileChunk> requestStream, ServerCallContext context)
        {
            // These defaults describe a failed upload; a stream with no chunks at all gets Status
            // false and empty name, path and error.
            Boolean status = false;
            string name = "";
            string path = "";
            string filepath = "";
            string error = "";
            //
            if (await requestStream.MoveNext())
            {
                // first chunk
                //
                //
                FaxService.Log.Info("uploadFile1" );
                //
                // check upload job information first
                //
                FaxGrpc.GrpcFileChunk filechunk = requestStream.Current;
                //
                FaxService.Log.Info("Desktop path:" + FaxService.getWorkDirectoryList()[FaxService.Desktop]);
                //
                name = filechunk.Name;
                // Name and path come from the first chunk only. The path is relative to the
                // Desktop working directory, and the name is echoed back but not used to build the
                // file path.
                path = filechunk.Path;
                filepath = Path.Combine(FaxService.getWorkDirectoryList()[FaxService.Desktop], path);
                //
                FaxService.Log.Info("upload file:" + FaxService.getWorkDirectoryList()[FaxService.Desktop] + ", " + path + ", " + name);
                //
                try
                {
                    // match file upload job information
                    //  receive fax job content
                    // Create the file with the contents of the upload
                    if (!isInsideFolder(FaxService.getWorkDirectoryList()[FaxService.Desktop], filepath))
                    {
                        //
                        error = "Invalid file path";
                        //
                    }
                    else if (File.Exists(filepath))
                    {
                        //
                        error = "File already Exist";
                        //
                    }
                    else
                    {
                        // Reading starts with the chunk already fetched, so the first chunk's data
                        // is part of the file; the loop then drains the stream. If validation
                        // fails above, the remaining chunks are never read.
                        FaxService.Log.Info("upload file.....:" + filepath );
                        //
                        string content = "";
                        do
                        {
                            filechunk = requestStream.Current;
                            FaxService.Log.Info("add content.....:" + filechunk.Data.Length);
                            // Chunks are joined as text and decoded once at the end, so they must
                            // be consecutive slices of one Base64 string. Padding inside the
                            // joined text makes FromBase64String throw, and the catch turns that
                            // into the error message.
                            content += filechunk.Data;
                        } while ( await requestStream.MoveNext());
                        FaxService.Log.Info("total content.....:" + content.Length);
                        //
                        byte[] bytes = Convert.FromBase64String(content);
                        FaxService.Log.Info("result content.....:" + bytes.Length);
                        //
                        using FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.Write);
                        //
                        fs.Write(bytes, 0, bytes.Length);
                        // FileMode.Create would overwrite, but the File.Exists check above has
                        // already turned away existing names.
                        fs.Close();
                        //
                        status = true;
                        FaxService.Log.Info("upload finish");
                    }
                }
                catch (Exception ex)
                {
                    error = ex.InnerException?.Message ?? ex.Message;
                }
            }
            //
            FaxService.Log.Info("uploadFile2");
            //
            // Send back response
            var uploadStatusInfo = new GrpcFileChunkAck
            {
                Status = status,
                Name = name,
                Path = path,
                Error = error
            };

            return uploadStatusInfo;
        }
        /// <summary>
        /// Resolves both paths to absolute form and requires the file to lie under the base. A
        /// trailing separator is added so a base of Desktop does not also accept DesktopOld. For
        /// example, base C:\Docs with path ..\x.pdf resolves to C:\x.pdf, which does not start with
        /// C:\Docs\ and is refused. An empty base falls back to the current directory, and case is
        /// ignored.
        /// </summary>
        private static bool isInsideFolder(string baseDir, string filepath)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(filepath);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Writes the job text to a .PROCESSING file under the Desktop directory and records it in
        /// the database. The reply names the matching .EFJ file, which this method only checks for
        /// and never creates.
        /// </summary>
        public override Task<GrpcFaxJobAck> SubmitJob(GrpcFaxJob request, ServerCallContext context)
        {
            string path;
            //
            FaxGrpc.GrpcFaxJobAck faxack = new FaxGrpc.GrpcFaxJobAck()
            {
                Status = false,
            };
            //
            Boolean rc = false;
            //
            // Create file name
            //
            try
            {
                string processfile;
                //
                // Create file name
                //
                do
                {
                    // Names carry a timestamp with one-second resolution. While either name is
                    // taken, the loop recomputes, which in effect waits for the clock to reach the
                    // next second.
                    string systemtime = DateTime.Now.ToString("yyyyMMddTHHmmss");
                    path = Path.Combine(FaxService.getWorkDirectoryList()[FaxService.Desktop], "FAXJOB_" + systemtime + ".EFJ");
                    processfile = Path.Combine(FaxService.getWorkDirectoryList()[FaxService.Desktop], "FAXJOB_" + systemtime + ".PROCESSING");
                } while (File.Exists(path) || File.Exists(processfile));
                // 
                // write to temp.processing file
                File.WriteAllText(processfile, request.Job);
                //
                // insert Database record
                //
                Task.Run(async () =>
                {
                    // Task.Run with Wait blocks this handler's thread until the insert finishes,
                    // because the method is not async, and rc is read only after Wait returns. An
                    // exception inside surfaces as an AggregateException, and the catch reports
                    // its inner message.
                    rc = await FaxService.saveNewRecord(FaxService.Desktop, FaxService.getWorkDirectoryList()[FaxService.Desktop], Path.GetFileName(path), request.Job);
                }).Wait();
                //
                faxack.Name = Path.GetFileName(path);
                if (! rc)
                {
                    // A failed insert deletes the .PROCESSING file written above, yet Name still
                    // reports the .EFJ name.
                    File.Delete(processfile);
                    //
                    faxack.Error = "Insert record error!";
                }
                faxack.Status = rc;
                return Task.FromResult(faxack);
            }
            catch( Exception ex )
            {
                faxack.Status = false;
                faxack.Error = ex.InnerException?.Message ?? ex.Message;
            }
            // Reached only after a caught exception; the success and insert-failure paths return
            // above.
            return Task.FromResult(faxack);
        }
        //
        // service method
        //
        public override async Task GetAllFaxWatchedFolders(GrpcEmpty request, IServerStreamWriter<GrpcFaxWatchedFolder> responseStream, ServerCallContext context)
        {
            //
            foreach (KeyValuePair<string, string> wd in FaxService.workingDirList)
            {
                // Streams every workingDirList entry, a folder name keyed to its directory,
                // including the Desktop entry.
                GrpcFaxWatchedFolder gwd = new();
                gwd.Name = wd.Key;
                gwd.Path = wd.Value;
                FaxService.Log.Info("Get Fax Watched Folder:" + wd.Key + "," + wd.Value);
                await responseStream.WriteAsync(gwd);
            }
        }
        public override async Task GetFileFaxWatchedFolders(GrpcEmpty request, IServerStreamWriter<GrpcFaxWatchedFolder> responseStream, ServerCallContext context)
        {
            //
            foreach (KeyValuePair<string, string> wd in FaxService.workingDirList)
            {
                // Leaves out the Desktop entry so only file-fax folders are listed;
                // string.CompareTo compares using the current culture.
                if(wd.Key.CompareTo(FaxService.Desktop) != 0)
                {
                    GrpcFaxWatchedFolder gwd = new();
                    gwd.Name = wd.Key;
                    gwd.Path = wd.Value;
                    FaxService.Log.Info("Get File Fax Channel:" + wd.Key + "," + wd.Value );
                    await responseStream.WriteAsync(gwd);
                }
            }
        }
        //
        public override async Task AddFileFaxWatchedFolder(GrpcFaxWatchedFolder request, IServerStreamWriter<GrpcFaxWatchedFolder> responseStream, ServerCallContext context)
        {
            //
            if (Directory.Exists(request.Path))
            {
                //
                await FaxService.AddWatchedFolder(request.Path);
                //
            }
            //
            //
            foreach (KeyValuePair<string, string> wd in FaxService.workingDirList)
            {
                // Whether or not the path was added above, the caller gets back the current list
                // without the Desktop entry. Since no status is returned, that list is the only
                // sign of the outcome.
                if (wd.Key.CompareTo(FaxService.Desktop) != 0)
                {
                    GrpcFaxWatchedFolder gwd = new();
                    gwd.Name = wd.Key;
                    gwd.Path = wd.Value;
                    FaxService.Log.Info("Get File Fax Channel(AddFileFaxWatchedFolder):" + wd.Key + "," + wd.Value);
                    await responseStream.WriteAsync(gwd);
                }
            }

        }
        /// <summary>
        /// Removes by path without checking that the directory exists, then streams the list
        /// without the Desktop entry, like AddFileFaxWatchedFolder.
        /// </summary>
        public override async Task RemoveFileFaxWatchedFolder(GrpcFaxWatchedFolder request, IServerStreamWriter<GrpcFaxWatchedFolder> responseStream, ServerCallContext context)
        {
            //
            await FaxService.RemoveWatchedFolder(request.Path);
            //
            //
            foreach (KeyValuePair<string, string> wd in FaxService.workingDirList)
            {
                if (wd.Key.CompareTo(FaxService.Desktop) != 0)
                {
                    GrpcFaxWatchedFolder gwd = new();
                    gwd.Name = wd.Key;
                    gwd.Path = wd.Value;
                    FaxService.Log.Info("Get File Fax Channel(RemoveFileFaxWatchedFolder):" + wd.Key + "," + wd.Value );
                    await responseStream.WriteAsync(gwd);
                }
            }
        }

        /// <summary>
        /// On success returns the shared FaxService.userResult as JSON text; on failure returns one
        /// fixed error entry and no data.
        /// </summary>
        public override async Task<GrpcEFaxWebResponse> GetUserInfo(GrpcEmpty request, ServerCallContext context)
        {
            GrpcEFaxWebResponse result = new();
            //
            if (await FaxService.getUserInfo())
            {
                result.Success = true;
                result.Data = JsonConvert.SerializeObject(FaxService.userResult);
            }
            else
            {
                //
                GrpcErrorInfo error = new GrpcErrorInfo()
                {
                    Code = "GetUserInfo",
                    Message = "getUserInfo failure"
                };
                result.Errors.Add(error);
                result.Success = false;
            }
            return await Task.FromResult(result);
        }
        //
        public override async Task<GrpcEFaxWebResponse> SetUserInfo(GrpcUserInfo request, ServerCallContext context)
        {
            GrpcEFaxWebResponse result = new();
            //
            FaxService.Log.Info("ServiceServer SetUserInfo:" + request.Fullname + ", " + request.Email + ", " + request.Pagesize);
            //
            ZenbeRexWebResponseUpdateUser resultobj = await FaxService.setUserInfo( request.Fullname, request.Email, request.Pagesize);
            //
            if (resultobj.Success)
            {
                // Data is built from FaxService.userResult, not from resultobj, so it shows
                // whatever that shared record holds after setUserInfo.
                result.Success = resultobj.Success;
                //
                // return latest information
                //
                result.Data = JsonConvert.SerializeObject(FaxService.userResult);
            }
            else
            {
                result.Success = false;
                if (resultobj.Errors != null)
                {
                    foreach (var error in resultobj.Errors)
                    {
                        GrpcErrorInfo errorinfo = new GrpcErrorInfo()
                        {
                            Code = error.Code,
                            Message = error.Message,
                        };
                        result.Errors.Add(errorinfo);
                        // break keeps only the first error from the response.
                        break;
                    }
                }
            }
            return await Task.FromResult(result);
        }
        public override async Task<GrpcQuotaR> GetBalance(GrpcEmpty request, ServerCallContext context)
        {
            GrpcQuotaR result = new();
            result.Status = new();
            result.Quota = new();
            //
            FaxService.Log.Info("ServiceServer GetBalance");
            //
            Boolean rc = await FaxService.getUserQuota();
            //
            if (rc)
            {
                // Amounts come from the shared FaxService.userQuota after getUserQuota returns
                // true, scaled by 100 as in TransferCredit.
                result.Status.Success = true;
                FaxService.Log.Info("ServiceServer GetBalance ok");
                result.Quota.FreeCreditsAvailable = Convert.ToInt32(FaxService.userQuota.FreeCreditsAvailable * 100);
                result.Quota.FreeCreditsAvailableValidUntil = Convert.ToInt32(FaxService.userQuota.FreeCreditsAvailableValidUntil);
                result.Quota.FreeCreditsPeriod = FaxService.userQuota.FreeCreditsPeriod;
                result.Quota.FreePagesAvailable = Convert.ToInt32(FaxService.userQuota.FreePagesAvailable * 100);
                result.Quota.FreePagesAvailableValidUntil = Convert.ToInt32(FaxService.userQuota.FreePagesAvailableValidUntil);
                result.Quota.GiftCredits = Convert.ToInt32(FaxService.userQuota.GiftCredits * 100);
                result.Quota.NonExpiredCredits = Convert.ToInt32(FaxService.userQuota.NonExpiredCredits * 100);
                result.Quota.PaidCredits = Convert.ToInt32(FaxService.userQuota.PaidCredits * 100);
                result.Quota.ShowPortalLink = FaxService.userQuota.ShowPortalLink;
                //
                // check subscription data is null or not
                if (FaxService.userQuota.Subscription != null)
                {
                    FaxService.Log.Info("ServiceServer GetBalance subscription");
                    result.Quota.Subscription = new();
                    result.Quota.Subscription.AccountNo = FaxService.userQuota.Subscription.AccountNo;
                    result.Quota.Subscription.CurrentCutOffDate = Convert.ToInt32(FaxService.userQuota.Subscription.CurrentCutOffDate);
                    result.Quota.Subscription.ServiceEndDate = Convert.ToInt32(FaxService.userQuota.Subscription.ServiceEndDate);
                }
                FaxService.Log.Info("ServiceServer GetBalance end");
                return await Task.FromResult(result);
            }         
            //
            result.Status.Success = false;
            result.Status.Call = "GetBalance";
            result.Status.Message = "getUserQuota failure";
            //
            return await Task.FromResult(result);
        }
        //
        public override async Task<GrpcCoverPageImage> GetCoverPageImage(GrpcCoverPageRecord request, ServerCallContext context)
        {
            // An empty image string is sent as an empty Body, not as an error status.
            GrpcCoverPageImage result = new();
            //
            FaxService.Log.Info("ServiceServer GetCoverPageImage");
            //
            // get image
            string image = FaxService.getCoverPageImage(request.Name);
            //
            if( image.Length > 0 )
            {
                FaxService.Log.Info("ServiceServer GetBalance name:" + request.Name + ", " + image.Length);
                result.Body = image;
            }
            else
            {
                FaxService.Log.Info("ServiceServer GetCoverPageImage is empty:" + request.Name);
                result.Body = "";
            }
            return await Task.FromResult(result);
        }
        //
        public override async Task GetCoverPageLocaleList(GrpcEmpty request, IServerStreamWriter<GrpcCoverPageRecord> responseStream, ServerCallContext context)
        {
            // Each locale name becomes one streamed record with only Name set.
            List<string> names = FaxService.getCoverPageLocale();
            //
            foreach (string name in names)
            {
                GrpcCoverPageRecord gcpr = new();
                gcpr.Name = name;
                FaxService.Log.Info("Get Cover Page Locale:" + name );
                await responseStream.WriteAsync(gcpr);
            }
        }
        //
        public override async Task GetAllCoverPageListFromLocale(GrpcCoverPageRecord request, IServerStreamWriter<GrpcCoverPageRecord> responseStream, ServerCallContext context)
        {
            // The request's Name carries a locale, and each reply record carries one cover page
            // name found under it.
            List<string> names = FaxService.getAllCoverPageFromLocale(request.Name);
            //
            foreach( string name in names)
            {
                GrpcCoverPageRecord gcpr = new();
                gcpr.Name = name;
                FaxService.Log.Info("Get Cover Page From Locale:" + name);
                await responseStream.WriteAsync(gcpr);
            }
        }
        public override Task<GrpcSetting> GetCurrentSetting(GrpcSetting request, ServerCallContext context)
        {
            // Echoes the requested name back with its stored string value.
            return Task.FromResult(new GrpcSetting
            {
                Name = request.Name,
                Value = FaxWorkerServiceDatabase.FaxSetting.getSettingString(request.Name)
            });
        }
        public override Task<GrpcStatus> SetCurrentSetting(GrpcSetting request, ServerCallContext context)
        {
            GrpcStatus status = new GrpcStatus();
            //
            try
            {
                // Any exception from the update becomes Success false with the exception's message
                // in the status.
                FaxWorkerServiceDatabase.FaxSetting.updateSettingString(request.Name, request.Value, true);
                status.Success = true;
            }
            catch( Exception e )
            {
                status.Success = false;
                status.Call = "SetCurrCoverPageLocale";
                status.Message = e.Message;
            }
            return Task.FromResult(status);
        }
        public override Task<GrpcPriceData> GetPriceData(GrpcEmpty request, ServerCallContext context)
        {
            GrpcPriceData priceData = new();
            //
            Boolean rc = FaxService.getPrice().Result;
            //
            FaxService.Log.Info("GetPriceData no change use old:");
            // getPrice is waited on through Result, which blocks the handler thread and wraps any
            // exception in an AggregateException. Afterwards the cached priceDataString is sent
            // when it is non-empty; otherwise Content stays empty.
            if (FaxService.priceDataString != "")
            {
                priceData.Content = FaxService.priceDataString;
            }
            return Task.FromResult(priceData);
        }
        public override async Task GetTransmissionReport(GrpcReportData request, IServerStreamWriter<GrpcReportData> responseStream, ServerCallContext context )
        {
            try
            {
                // When Success is false or Data is empty, nothing is written and the stream ends
                // with zero messages. Only an RpcException is logged before being rethrown.
                EFWebResponseBase result = await FaxService.GetTransmissionReport(request.Content);
                //
                if (result.Success)
                {
                    // Data holds the report as Base64 text. It is streamed in slices so that no
                    // single message nears gRPC's default 4 MB message limit.
                    string AsBase64String = result.Data;
                    //
                    FaxService.Log.Info("AsBase64String length:" + AsBase64String.Length);
                    //
                    // default size message is 4m in server, client 4MB
                    // send base64string in many chunk(json can return large Base64 string)
                    if (AsBase64String.Length > 0)
                    {
                        FaxService.Log.Info("return transmission report");
                        //
                        // devided by chunkSize
                        int chunkSize = 64* 1024, stringLength = AsBase64String.Length;
                        // Slices are 65536 characters. For a 150000-character string the starts
                        // are 0, 65536 and 131072, and the last slice shrinks to 18928. Changing
                        // chunkSize there does no harm because the loop ends after that slice.
                        for (int i = 0; i < stringLength; i += chunkSize)
                        {
                            GrpcReportData rsult = new();
                            //
                            // check last chunk
                            if (i + chunkSize > stringLength)
                            {
                                chunkSize = stringLength - i;
                            }
                            rsult.Content = AsBase64String.Substring(i, chunkSize);
                            //
                            FaxService.Log.Info("transmission data:" + rsult.Content );
                            //
                            await responseStream.WriteAsync(rsult);
                            //
                            FaxService.Log.Info("transmission data " );
                            //
                        }
                        FaxService.Log.Info("transmission finish");
                    }
                }
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error("uploadFileToServer error:" + ex.Message);
                throw;
            }
        }
        public override Task<GrpcPurgeDataPeriod> GetPurgeDataPeriod(GrpcEmpty request, ServerCallContext context)
        {
            GrpcPurgeDataPeriod priodData = new();
            // The stored period is narrowed to int for the message.
            priodData.Content = Convert.ToInt32( FaxService.PurgeDataPeriod);
            return Task.FromResult(priodData);
        }
        public override Task<GrpcStatus> SetPurgeDataPeriod(GrpcPurgeDataPeriod request, ServerCallContext context)
        {
            // Stores the period, then reads it back into FaxService.PurgeDataPeriod so the
            // in-memory value matches what the settings store returns. Success is set true
            // unconditionally; an exception from the settings calls reaches gRPC instead of the
            // status.
            GrpcStatus status = new GrpcStatus();
            //
            FaxService.Log.Error("SetPurgeDataPeriod(request):" + request.Content.ToString() );
            //
            long periodvalue = Convert.ToInt64(request.Content);
            //
            FaxService.Log.Error("SetPurgeDataPeriod(long):" + periodvalue.ToString());
            //
            FaxSetting.updateSettingLong(L_PURGEDATA_PERIOD, periodvalue, true);
            //
            FaxService.PurgeDataPeriod = FaxSetting.getSettingLong(L_PURGEDATA_PERIOD);
            //
            status.Success = true;
            status.Call = "SetPurgeDataPeriod";
            status.Message = "";
            return Task.FromResult(status);
        }
        public override async Task<GrpcEFaxWebResponse> Signin(GrpcUserLoginReqData request, ServerCallContext context )
        {
            // Data is serialized whatever Success is, and Newtonsoft writes a null Data as the
            // text null. Every error entry is copied, whereas SetUserInfo keeps only one.
            EFWebResponseSignin result = await FaxService.Sigin(request.IDToken, request.Email, request.LoginID, request.DisplayName, request.AccountType);
            //
            string jsondata = JsonConvert.SerializeObject(result.Data);
            //
            GrpcEFaxWebResponse returnResult = new();
            returnResult.Success = result.Success;
            if( result.Errors != null )
            {
                foreach (ErrorInfo te in result.Errors)
                {
                    returnResult.Errors.Add(new GrpcErrorInfo() { Code = te.Code, Message = te.Message });
                }
            }
            returnResult.Data = jsondata;
            return returnResult;
        }
        public override async Task<GrpcEFaxWebResponse> Signout(GrpcUserLogoutData request, ServerCallContext context)
        {
            // Mirrors Signin: all errors are copied and Data is serialized even on failure.
            EFWebResponseSignout result = await FaxService.Signout(request.LoginID, request.AccountType);
            //
            string jsondata = JsonConvert.SerializeObject(result.Data);
            //
            GrpcEFaxWebResponse returnResult = new();
            returnResult.Success = result.Success;
            if (result.Errors != null)
            {
                foreach (ErrorInfo te in result.Errors)
                {
                    returnResult.Errors.Add(new GrpcErrorInfo() { Code = te.Code, Message = te.Message });
                }
            }
            returnResult.Data = jsondata;
            return returnResult;
        }
        public override async Task<GrpcEFaxWebResponse> GetUserQuota(GrpcEmpty request, ServerCallContext context)
        {
            // On success returns the shared userQuota as JSON with its raw amounts; GetBalance
            // instead multiplies them by 100 into integers.
            GrpcEFaxWebResponse result = new();
            //
            if (await FaxService.getUserQuota())
            {
                result.Success = true;
                result.Data = JsonConvert.SerializeObject(FaxService.userQuota);
            }
            else
            {
                //
                GrpcErrorInfo error = new GrpcErrorInfo()
                {
                    Code = "GetUserQuota",
                    Message = "GetUserQuota failure"
                };
                result.Errors.Add(error);
                result.Success = false;
            }
            return await Task.FromResult(result);
        }
        public override async Task<GrpcEFaxWebResponse> DeleteAccount(GrpcEmpty request, ServerCallContext context)
        {
            // Data stays the protobuf default empty string when the response has none, rather than
            // the text null that Signin produces.
            GrpcEFaxWebResponse result = new();
            //
            var resultobj = await FaxService.DeleteAccount();
            //
            result.Success = resultobj.Success;
            //
            if ( resultobj.Errors != null )
            {
                foreach (var te in resultobj.Errors)
                {
                    result.Errors.Add(new GrpcErrorInfo() { Code = te.Code, Message = te.Message });
                }
            }
            //
            if (resultobj.Data != null)
            {
                result.Data = JsonConvert.SerializeObject(resultobj.Data);
            }
            return await Task.FromResult(result);
        }
        public override async Task<GrpcEFaxWebResponse> GetWebPortalLoginUrl(GrpcWebPortalLoginUrlParameter request, ServerCallContext context)
        {
            // Copies success, each error and the serialized Data from getWebProtalLoginUrl for the
            // requested view.
            GrpcEFaxWebResponse result = new();
            //
            var resultobj = await FaxService.getWebProtalLoginUrl(request.View);
            //
            result.Success = resultobj.Success;
            //
            foreach (var te in resultobj.Errors)
            {
                result.Errors.Add(new GrpcErrorInfo() { Code = te.Code, Message = te.Message });
            }
            //
            if (resultobj.Data != null)
            {
                result.Data = JsonConvert.SerializeObject(resultobj.Data);
            }
            return await Task.FromResult(result);
        }
    }

}
