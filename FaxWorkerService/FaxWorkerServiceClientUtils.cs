/*
 * Wraps one gRPC client for a fax server on the local machine and exposes static methods for fax
 * records, file and job uploads, watched folders, purge settings, the user account, cover pages,
 * stored settings, price rules and reports. The static constructor creates the channel and client
 * once, before any member is used, and every method sends its requests through that shared client.
 * Server-streaming calls are read to the end into a list, dictionary or string before the method
 * returns, while unary calls use either the async or the blocking stub form. Most methods log an
 * RpcException and rethrow it. SetUserInfo, GetUserBalance and the setting getters and setters
 * instead log it and return an empty, false or error-marked value. getPriceData and getMatchRule
 * also read and write price and dialing-rule state kept in FaxService statics.
 */
using FaxGrpc;
using Grpc.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FaxWorkerServiceDatabase;

namespace FaxWorkerService
{
    public partial class FaxWorkerServiceClientUtils : FaxGrpc.FaxGrpcService.FaxGrpcServiceClient
    {
        /// <summary>
        /// A static instance of this client subclass, created when the type initializes; the
        /// methods below are static and reach the server through client instead.
        /// </summary>
        public static FaxWorkerServiceClientUtils me = new FaxWorkerServiceClientUtils();
        /// <summary>
        /// Holds the moment the type was initialized until something assigns it.
        /// </summary>
        public static DateTime nextConnectServerTime = DateTime.Now;
        /// <summary>
        /// Read once during type initialization, so a later reassignment of FaxService.Desktop is
        /// not reflected in this field.
        /// </summary>
        public static string Desktop = FaxService.Desktop;
        /// <summary>
        /// Port of the local fax server that the channel below connects to.
        /// </summary>
        const int Port = 50052;

        /// <summary>
        /// Channel and stub are shared by every method in the class and are assigned only by the
        /// static constructor.
        /// </summary>
        public static Channel channel;
        public static FaxGrpc.FaxGrpcService.FaxGrpcServiceClient client;

        /// <summary>
        /// Runs once before first use of the type; the address is the loopback interface, so only a
        /// server on the same machine is reached.
        /// </summary>
        static FaxWorkerServiceClientUtils()
        {
            try
            {
                // Insecure credentials mean the connection is plain-text with no TLS.
                channel = new Channel($"127.0.0.1:{Port}", ChannelCredentials.Insecure);
                client = new FaxGrpcService.FaxGrpcServiceClient(channel);
            }
            catch (RpcException ex)
            {
                // Only RpcException is caught, and when it is, client is never assigned and stays
                // null for every later call.
                FaxService.Log.Error($"FaxWorkerServiceClinetUtils init error:{ex.Message}");
            }
        }

        #region Fax Request Job

        /// <summary>
        /// Sends the watched-folder name as the filter and buffers every streamed record before
        /// returning. If the stream fails partway, the records read so far are discarded and the
        /// exception is rethrown.
        /// </summary>
        public static async Task<List<GrpcFaxRecord>> GetAllFaxRecords(string filterName)
        {
            List<GrpcFaxRecord> records = new List<GrpcFaxRecord>();
            try
            {
 
                GrpcFaxWatchedFolder filter = new GrpcFaxWatchedFolder();
                filter.Name = filterName;
                using var call = client.GetAllFaxRecords(filter);

                var faxRecords = call.ResponseStream;

                // MoveNext yields false once the server completes the stream, which ends the loop.
                while (await faxRecords.MoveNext())
                {
                    records.Add(faxRecords.Current);
                }
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetAllFaxRecords error:{ex.Message}");
                throw;
            }

            return records;
        }

        /// <summary>
        /// Sends the user name and amount in one async unary call and returns the server's quota
        /// reply unchanged; an RpcException is logged and rethrown.
        /// </summary>
        public static async Task<GrpcQuotaR> TransferCredit(string userName, double credit)
        {
            FaxService.Log.Info($"TransferCredit run 0:{userName}credit :{credit}");
            try
            {
                FaxService.Log.Info($"TransferCredit run1");
                GrpcTransferCreditRequst grpcTransferCreditRequst = new GrpcTransferCreditRequst()  
                {  
                    UserName = userName,
                    Credit = credit
            };

                return await client.TransferCreditAsync(grpcTransferCreditRequst);
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"TransferCredit error:{ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Uses the blocking stub form, so the method finishes synchronously once the reply
        /// arrives. The reply is copied field by field into a fresh record.
        /// </summary>
        public static async Task<GrpcFaxFullRecord> GetFaxRecord(string id)
        {
            GrpcFaxFullRecord record = new GrpcFaxFullRecord();

            FaxService.Log.Info($"GetFaxRecord:{id}");
            try
            {
                FaxService.Log.Info($"GetFaxRecord run1");
                GrpcFaxJob filter = new GrpcFaxJob();
                // The record id travels in the Job field of GrpcFaxJob, the same way
                // DeleteFaxRecord sends it.
                filter.Job = id;
                FaxService.Log.Info($"GetFaxRecord run2");
                var response = client.GetFaxFullRecord(filter);

                FaxService.Log.Info($"GetFaxRecord run3");

                // Scalar fields are copied one at a time, so a field added to the message later is
                // not carried into record unless it is also copied here.
                record.Status = response.Status;
                record.Creationtime = response.Creationtime;
                record.Processtime = response.Processtime;
                record.Refno = response.Refno;
                record.Pages = response.Pages;
                record.SubmissionError = response.SubmissionError;
                record.Coverpageid = response.Coverpageid;
                record.Coverpagefrom = response.Coverpagefrom;
                record.Coverpagesubject = response.Coverpagesubject;
                record.Coverpagemessage = response.Coverpagemessage;
                record.Watchedfolder = response.Watchedfolder;

                // The count check only guards the log lines; an empty repeated field would add
                // nothing either way.
                if (response.Recipients.Count > 0)
                {
                    FaxService.Log.Info($"GetFaxRecord run3a");
                    foreach (var r in response.Recipients)
                    {
                        FaxService.Log.Info($"GetFaxRecord run3b");
                        record.Recipients.Add(r);
                    }
                }

                if (response.Documents.Count > 0)
                {
                    FaxService.Log.Info($"GetFaxRecord run4a");
                    foreach (var r in response.Documents)
                    {
                        FaxService.Log.Info($"GetFaxRecord run4b");
                        record.Documents.Add(r);
                    }
                }

                FaxService.Log.Info($"GetFaxRecord run4:{record.Status}");
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetFaxRecord error:{ex.Message}");
                throw;
            }

            FaxService.Log.Info($"GetFaxRecord run5");
            return record;
        }

        /// <summary>
        /// Reads the whole file, Base64-encodes it and client-streams the text in chunks, then
        /// returns the server's single acknowledgement. An empty file sends no chunks and returns a
        /// default ack.
        /// </summary>
        public static async Task<GrpcFileChunkAck> uploadFileToServer(string name, string path)
        {
            FaxService.Log.Info($"uploadFileToServer file............{path}");

            GrpcFileChunkAck grpcFileChunkAck = new GrpcFileChunkAck();

            // A new Random is created on each call and only supplies the two numbers used to vary
            // the uploaded file name.
            Random random = new Random();
                        
            try
            {
                using (var call = client.uploadFile())
                {
                    string newFileName = Path.GetFileNameWithoutExtension(name);
                    string fileExtension = Path.GetExtension(name);

                    int randomNumber1 = random.Next(10000);

                    int randomNumber2 = random.Next(10000);

                    // Example: name "report.pdf" with draws 42 and 1234 gives
                    // "report_00042_01234.pdf"; Next(10000) returns 0 to 9999, and D5 pads each
                    // number to five digits.
                    newFileName = $"{newFileName}_{randomNumber1:D5}_{randomNumber2:D5}{fileExtension}";

                    FaxService.Log.Info($"uploadFileToServer file1:{path},{newFileName}");

                    // The file is read fully into memory. A missing or locked file throws an IO
                    // exception that the RpcException handler does not catch.
                    byte[] AsBytes = File.ReadAllBytes(path);
                    FaxService.Log.Info($"base length:{AsBytes.Length}");
                    String AsBase64String = Convert.ToBase64String(AsBytes);

                    FaxService.Log.Info($"AsBase64String length:{AsBase64String.Length}");
                    // With a zero-length encoding, the stream is disposed without writing or
                    // completing it, and the default ack built above is returned.
                    if (AsBase64String.Length > 0)
                    {
                        FaxService.Log.Info($"uploadFileToServer file2");
                        int chunkSize = 65536; // each chunk holds at most 64 kb of the encoded file
                        int stringLength = AsBase64String.Length;
                        // Example: 150000 encoded characters are sent as chunks of 65536, 65536
                        // and 18928 characters.
                        for (int i = 0; i < stringLength; i += chunkSize)
                        {
                            GrpcFileChunk file = new GrpcFileChunk();
                            // Shrinks only the final chunk so that Substring stays within the
                            // string.
                            if (i + chunkSize > stringLength)
                            {
                                chunkSize = stringLength - i;

                            }
                            Console.WriteLine(AsBase64String.Substring(i, chunkSize));
                            // Every chunk repeats the original file name in Name and the
                            // randomized name in Path.
                            file.Name = Path.GetFileName(name);
                            file.Path = Path.GetFileName(newFileName);
                            file.Data = AsBase64String.Substring(i, chunkSize);

                            // Each write is awaited before the next chunk is built, so chunks
                            // reach the stream in file order.
                            await call.RequestStream.WriteAsync(file);
                            FaxService.Log.Info($"FileStream3");
                        }
                        FaxService.Log.Info($"RequestStream.CompleteAsync");
                        // Completing the request stream tells the server no more chunks follow;
                        // ResponseAsync is awaited only after that.
                        await call.RequestStream.CompleteAsync();
                        FaxService.Log.Info($"call.ResponseAsync");
                        grpcFileChunkAck = await call.ResponseAsync;

                        FaxService.Log.Info($"return.ResponseAsync");
                    }
                }
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"uploadFileToServer error:{ex.Message}");
                throw;
            }

            return grpcFileChunkAck;
        }

        /// <summary>
        /// Builds a FileFaxJob from recipients, documents and cover-sheet text, serializes it to
        /// JSON and submits it with a blocking unary call, returning the server's job ack.
        /// </summary>
        public static async Task<GrpcFaxJobAck> uploadJobToServer(List<Tuple<string, string>> recipientList, Dictionary<string, string> documentList, string coversheet, string from, string subject, string body)
        {
            FileFaxJob job = new FileFaxJob();

            try
            {
                job.To = new List<FileFaxRecipients>();
                job.Attachment = new List<FileFaxDocument>();
                // The job always starts with Result set to false.
                job.Result = false;
                job.Coversheet = coversheet;
                job.From = from;
                job.Subject = subject;
                job.Body = body;

                foreach (var r in recipientList)
                {
                    // In each tuple, Item1 is the fax number and Item2 is the recipient name.
                    job.To.Add(new FileFaxRecipients() { FaxNumber = r.Item1, Name = r.Item2 });
                }

                foreach (var d in documentList)
                {
                    // Dictionary key becomes the document name and value its path; Delete is set
                    // to false for every attachment.
                    job.Attachment.Add(new FileFaxDocument() { Name = d.Key, Path = d.Value, Delete = false });

                }

                string JsonString = JsonConvert.SerializeObject(job);

                // The whole job travels as a JSON string in the Job field.
                return client.SubmitJob(new GrpcFaxJob { Job = JsonString });
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"uploadJobToServer error:{ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Streams every watched folder and keys the result by folder name. A repeated name in the
        /// stream makes Dictionary.Add throw ArgumentException, which the RpcException handler does
        /// not catch.
        /// </summary>
        public static async Task<Dictionary<string, string>> GetAllFaxWatchedFolders()
        {
            Dictionary<string, string> watchedfolders = new Dictionary<string, string>() { };
            try
            {
                using var call = client.GetAllFaxWatchedFolders(new GrpcEmpty());

                var folders = call.ResponseStream;

                while (await folders.MoveNext())
                {
                    var r = folders.Current;

                    watchedfolders.Add(r.Name, r.Path);

                    FaxService.Log.Info($"Get Watched Folder Name:{r.Name},{r.Path}");

                }
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetAllFaxWatchedFolders error:{ex.Message}");
                throw;
            }

            return watchedfolders;
        }

        #endregion

        #region File Fax Request Job

        /// <summary>
        /// Same stream-to-dictionary pattern as GetAllFaxWatchedFolders, but over the file-fax
        /// folder RPC. A repeated name throws ArgumentException in the same way.
        /// </summary>
        public static async Task<Dictionary<string, string>> GetFileFaxWatchedFolders()
        {
            Dictionary<string, string> watchedfolders = new Dictionary<string, string>() { };
            try
            {
                using var call = client.GetFileFaxWatchedFolders(new GrpcEmpty());

                var folders = call.ResponseStream;

                while (await folders.MoveNext())
                {
                    var r = folders.Current;

                    watchedfolders.Add(r.Name, r.Path);

                    FaxService.Log.Info($"Get File Channel Name:{r.Name},{r.Path}");

                }
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"Get GetFileFaxWatchedFolder error:{ex.Message}");
                throw;
            }

            return watchedfolders;
        }

        /// <summary>
        /// Sends one folder to be added and returns the folder list the server streams back in
        /// reply.
        /// </summary>
        public static async Task<Dictionary<string, string>> AddFileFaxWatchedFolder(string folder)
        {
            Dictionary<string, string> watchedfolders = new Dictionary<string, string>() { };
            try
            {
                // The trailing separator is trimmed so DirectoryInfo.Name gives the last folder.
                // For example, "C:\Faxes\Out\" gives fullPath "C:\Faxes\Out" and folderName "Out".
                // The leaf goes into the Name field and the full path into the Path field.
                string fullPath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
                string folderName = new DirectoryInfo(fullPath).Name;

                FaxService.Log.Info($"Add File Channel Name:{fullPath},{folderName}");

                using var call = client.AddFileFaxWatchedFolder(new FaxGrpc.GrpcFaxWatchedFolder()
                {
                    Name = $"{folderName}",
                    Path = $"{fullPath}",
                });

                // The reply stream is read into a fresh dictionary, so the result holds only what
                // the server sends back.
                var folders = call.ResponseStream;

                while (await folders.MoveNext())
                {
                    var r = folders.Current;

                    watchedfolders.Add(r.Name, r.Path);

                    FaxService.Log.Info($"Add File Channel Name(Update):{r.Name},{r.Path}");

                }
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"Get AddFileFaxWatchedFolder error:{ex.Message}");
                throw;
            }

            return watchedfolders;
        }

        /// <summary>
        /// Sends one folder to be removed and returns the folder list the server streams back.
        /// </summary>
        public static async Task<Dictionary<string, string>> RemoveFileFaxWatchedFolder(string folder)
        {
            Dictionary<string, string> watchedfolders = new Dictionary<string, string>() { };
            try
            {
                // Normalized exactly as in AddFileFaxWatchedFolder, so both methods send the same
                // Name and Path for the same folder.
                string fullPath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
                string folderName = new DirectoryInfo(fullPath).Name;

                using var call = client.RemoveFileFaxWatchedFolder(new FaxGrpc.GrpcFaxWatchedFolder()
                {
                    Name = $"{folderName}",
                    Path = $"{fullPath}",
                });

                var folders = call.ResponseStream;

                while (await folders.MoveNext())
                {
                    var r = folders.Current;

                    watchedfolders.Add(r.Name, r.Path);

                    FaxService.Log.Info($"Add File Channel Name:{r.Name},{r.Path}");

                }
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"Get AddFileFaxWatchedFolder error:{ex.Message}");
                throw;
            }

            return watchedfolders;
        }

        #endregion

        #region Purge


        /// <summary>
        /// Blocking call whose numeric Content is returned as text. The initial "0" is replaced on
        /// success, and an RpcException is rethrown rather than returned.
        /// </summary>
        public static async Task<string> GetPurgeDataPeriod()
        {
            string period = "0";

            try
            {
                period = client.GetPurgeDataPeriod(new GrpcEmpty()).Content.ToString();
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"Get GetPurgeDataPeriod error:{ex.Message}");
                throw;
            }

            return period;
        }


        /// <summary>
        /// Parses the text to an int and sends it, copying the server's Success and Message into a
        /// status that is tagged with this call's name.
        /// </summary>
        public static async Task<GrpcStatus> SetPurgeDataPeriod(string value)
        {
            GrpcStatus status = new GrpcStatus() { Call = "SetPurgeDataPeriod" };
            try
            {
                FaxService.Log.Info($"SetPurgeDataPeriod");
                // Convert.ToInt32 returns 0 for null, and throws FormatException or
                // OverflowException for non-numeric or out-of-range text before any request is
                // sent.
                var response = client.SetPurgeDataPeriod(new FaxGrpc.GrpcPurgeDataPeriod() {Content = Convert.ToInt32(value) });

                status.Success = response.Success;
                status.Message = response.Message;

                FaxService.Log.Info($"SetPurgeDataPeriod Result:{response.Success.ToString()}, {response.Call.ToString()}, {response.Message.ToString()}");
            }
            catch (RpcException ex)
            {
                // The status is marked failed before the exception is rethrown to the caller.
                status.Success = false;
                status.Message = ex.Message;
                FaxService.Log.Error($"Get SetPurgeDataPeriod error:{ex.Message}");
                throw;
            }
            return status;
        }

        #endregion


        #region Fax Record
        /// <summary>
        /// Sends the record id in the Job field and copies the server's Success and Message into a
        /// status tagged "DeleteFaxRecord"; an RpcException is logged and rethrown.
        /// </summary>
        public static async Task<GrpcStatus> DeleteFaxRecord(string id)
        {
            GrpcStatus status = new GrpcStatus() { Call = "DeleteFaxRecord" };
            try
            {
                FaxService.Log.Info($"DeleteFaxrecord");
                GrpcFaxJob filter = new GrpcFaxJob();
                filter.Job = id;
                var response = client.DeleteFaxRecord(filter);

                status.Success = response.Success;
                status.Message = response.Message;

                FaxService.Log.Info($"DeleteFaxrecord Result:{response.Success.ToString()}, {response.Call.ToString()}, {response.Message.ToString()}");
            }
            catch (RpcException ex)
            {
                status.Success = false;
                status.Message = ex.Message;
                FaxService.Log.Error($"Get DeleteFaxrecord error:{ex.Message}");
                throw;
            }
            return status;
        }

        #endregion


        #region User

        /// <summary>
        /// Blocking call that returns the server's response object directly.
        /// </summary>
        public static async Task<GrpcEFaxWebResponse> GetUserInfo()
        {
            GrpcEFaxWebResponse grpcZenbeRexWebResponse = new GrpcEFaxWebResponse();
            try
            {
                grpcZenbeRexWebResponse = client.GetUserInfo(new GrpcEmpty());
            }
            catch (RpcException ex)
            {
                // The error code is the name of the gRPC status code, such as "Unavailable". It is
                // added to the local response before the exception is rethrown.
                grpcZenbeRexWebResponse.Success = false;
                grpcZenbeRexWebResponse.Errors.Add(new GrpcErrorInfo() { Code = ex.StatusCode.ToString(), Message = ex.Message });
                FaxService.Log.Error($"GetUserInfo error:{ex.Message}");
                throw;
            }

            return grpcZenbeRexWebResponse;
        }

        /// <summary>
        /// Sends the three user fields in one blocking call and returns the server's response.
        /// </summary>
        public static async Task<GrpcEFaxWebResponse> SetUserInfo(string username, string email, string pageSize)
        {
            GrpcEFaxWebResponse grpcZenbeRexWebResponse = new GrpcEFaxWebResponse();
            try
            {
                FaxService.Log.Info($"ServiceClient SetUserInfo:{username}, {email}, {pageSize}");
                grpcZenbeRexWebResponse = client.SetUserInfo(new GrpcUserInfo() { Fullname = username, Email = email, Pagesize = pageSize });

            }
            catch (RpcException ex)
            {
                // Not rethrown here, unlike GetUserInfo: the caller receives the locally built
                // response with Success false and one error entry.
                grpcZenbeRexWebResponse.Success = false;
                grpcZenbeRexWebResponse.Errors.Add(new GrpcErrorInfo() { Code = ex.StatusCode.ToString(), Message = ex.Message });
                FaxService.Log.Error($"SetUserInfo error:{ex.Message}");
            }
            return grpcZenbeRexWebResponse;
        }

        /// <summary>
        /// Returns the server's quota reply. On RpcException it returns a local reply whose Status
        /// reports the failure instead of throwing.
        /// </summary>
        public static async Task<GrpcQuotaR> GetUserBalance()
        {
            GrpcQuotaR grpcStatusResponse = new GrpcQuotaR();

            try
            {
                FaxService.Log.Info($"ServiceClient GetBalance");
                grpcStatusResponse = client.GetBalance(new GrpcEmpty());
                FaxService.Log.Info($"ServiceClient GetBalance 1");

            }
            catch (RpcException ex)
            {
                // A new Status is assigned before its fields are set, with Call fixed to
                // "GetBalance" so callers can tell which request failed.
                grpcStatusResponse.Status = new GrpcStatus();
                grpcStatusResponse.Status.Success = false;
                grpcStatusResponse.Status.Call = "GetBalance";
                grpcStatusResponse.Status.Message = ex.Message;

                FaxService.Log.Error($"GetBalance error:{ex.Message}");
            }

            return grpcStatusResponse;
        }
        #endregion

        #region Cover Page
        /// <summary>
        /// Requests a cover page by name and decodes the Base64 body to bytes. An empty body
        /// returns null.
        /// </summary>
        public static async Task<byte[]> GetCoverPageImage(string name)
        {
            GrpcCoverPageRecord r = new GrpcCoverPageRecord();
            r.Name = name;

            byte[] AsByteArray = null;
            try
            {
                FaxService.Log.Info($"ServiceClient GetCoverPageImage");
                var response = client.GetCoverPageImage(r);
                FaxService.Log.Info($"ServiceClient GetCoverPageImage length:{response.Body.Length}");
                if (response.Body.Length > 0)
                {
                    // Text that is not valid Base64 throws FormatException, which the RpcException
                    // handler does not catch.
                    AsByteArray = Convert.FromBase64String(response.Body);
                }
                FaxService.Log.Info($"ServiceClient GetCoverPageImage end");

            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetCoverPageImage error:{ex.Message}");
                throw;
            }
            return AsByteArray;
        }


        /// <summary>
        /// Collects the Name of each streamed locale in arrival order.
        /// </summary>
        public static async Task<List<string>> GetCoverPageLocaleList()
        {
            List<string> localeList = new List<string>();
            try
            {
                FaxService.Log.Info($"ServiceClient GetCoverPageLocale");
                using var call = client.GetCoverPageLocaleList(new GrpcEmpty());
                var locales = call.ResponseStream;

                while (await locales.MoveNext())
                {
                    var r = locales.Current;

                    localeList.Add(r.Name);
                    FaxService.Log.Info($"Get GetCoverPageLocale Name:{r.Name}");

                }
                FaxService.Log.Info($"ServiceClient GetCoverPageLocale end");

            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetCoverPageLocale error:{ex.Message}");
                throw;
            }
            return localeList;
        }

        /// <summary>
        /// The locale is sent in the Name field of a cover-page record, and the streamed cover-page
        /// names are returned in arrival order.
        /// </summary>
        public static async Task<List<string>> GetAllCoverPageListFromLocale(string locale)
        {
            List<string> coverPageList = new List<string>();
            GrpcCoverPageRecord p = new GrpcCoverPageRecord();
            p.Name = locale;
            try
            {
                FaxService.Log.Info($"ServiceClient GetAllCoverPageFromLocale");
                using var call = client.GetAllCoverPageListFromLocale(p);
                var coverPages = call.ResponseStream;

                while (await coverPages.MoveNext())
                {
                    var r = coverPages.Current;

                    coverPageList.Add(r.Name);
                    FaxService.Log.Info($"Get GetAllCoverPageFromLocale Name:{r.Name}");

                }
                FaxService.Log.Info($"ServiceClient GetAllCoverPageFromLocale end");

            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetAllCoverPageFromLocale error:{ex.Message}");
                throw;
            }
            return coverPageList;
        }

        /// <summary>
        /// Reads one stored setting by key. On RpcException it returns an empty string instead of
        /// throwing, as the other setting getters below do.
        /// </summary>
        public static async Task<string> GetCurrLocale()
        {
            string coverpageLocale = "";
            try
            {
                coverpageLocale = client.GetCurrentSetting(new GrpcSetting() { Name = FaxSetting.L_COVERPAGE_LOCALE }).Value;
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetCurrLocale error:{ex.Message}");
            }
            return coverpageLocale;
        }

        public static async Task<string> GetCurrCoverPage()
        {
            string lastCoverPage = "";
            try
            {
                lastCoverPage = client.GetCurrentSetting(new GrpcSetting() { Name = FaxSetting.L_COVERPAGE }).Value;
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetCurrCoverPage error:{ex.Message}");
            }
            return lastCoverPage;
        }

        public static async Task<bool> GetCurrCoverPageEnabled()
        {
            bool lastCoverPageEnabled = false;
            try
            {
                GrpcSetting setting = client.GetCurrentSetting(new GrpcSetting() { Name = FaxSetting.L_COVERPAGE_ENABLED });

                // Only the exact text "1" counts as enabled, so values such as "true" or "01" read
                // as false.
                lastCoverPageEnabled = ("1" == setting.Value) ? true : false;
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetCurrCoverPageEnabled error:{ex.Message}");
            }
            return lastCoverPageEnabled;
        }


        public static async Task<string> GetCurrCoverPageFrom()
        {
            string currCoverPageFrom = "";
            try
            {
                currCoverPageFrom = client.GetCurrentSetting(new GrpcSetting() { Name = FaxSetting.L_COVERPAGE_FROM }).Value;
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetCurrCoverPageFrom error:{ex.Message}");
            }
            return currCoverPageFrom;
        }
        /// <summary>
        /// Writes the locale first and then the cover page. A failed first write is only logged and
        /// does not stop the second write, and an RpcException is swallowed after logging.
        /// </summary>
        public static async Task SetCurrCoverPageLocale(string locale, string coverpage)
        {
            try
            {
                GrpcStatus response = client.SetCurrentSetting(new GrpcSetting() { Name = FaxSetting.L_COVERPAGE_LOCALE, Value = locale });

                if (response.Success == false)
                    FaxService.Log.Error($"SetCurrCoverPageLocale return error1:{response.Message}");

                response = client.SetCurrentSetting(new GrpcSetting() { Name = FaxSetting.L_COVERPAGE, Value = coverpage });

                if (response.Success == false)
                    FaxService.Log.Error($"SetCurrCoverPageLocale return error2:{response.Message}");

            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"SetCurrCoverPageLocale error:{ex.Message}");
            }
        }


        /// <summary>
        /// Returns an empty string when the call fails.
        /// </summary>
        public static async Task<string> GetLastCountryCode()
        {
            string lastCountryCode = "";
            try
            {
                lastCountryCode = client.GetCurrentSetting(new GrpcSetting() { Name = FaxSetting.L_LAST_COUNTRY_CODE }).Value;
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetLastCountryCode error:{ex.Message}");
            }
            return lastCountryCode;
        }


        /// <summary>
        /// A failed write or an RpcException is only logged, so the caller gets no signal of
        /// failure.
        /// </summary>
        public static async Task SetLastCountryCode(string lastCountryCode)
        {
            try
            {
                GrpcStatus response = client.SetCurrentSetting(new GrpcSetting() { Name = FaxSetting.L_LAST_COUNTRY_CODE, Value = lastCountryCode });

                if (response.Success == false)
                    FaxService.Log.Error($"SetLastCountryCode return error1:{response.Message}");
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"SetLastCountryCode error:{ex.Message}");
            }
        }

        #endregion   
        /// <summary>
        /// Generic form of the setters above: any setting key and value, with the same log-only
        /// error handling.
        /// </summary>
        public static async Task SetSetCurrentSetting(string name, string value)
        {
            try
            {
                GrpcStatus response = client.SetCurrentSetting(new GrpcSetting() { Name = name, Value = value });

                if (response.Success == false)
                    FaxService.Log.Error($"SetSetCurrentSetting return error1:{response.Message}");
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"SetSetCurrentSetting error:{ex.Message}");
            }
        }

        /// <summary>
        /// Delegates directly to FaxService.getNumberOfPdfPages without any server call.
        /// </summary>
        public static int GetNumberOfPdfPages(string path)
        {
            return FaxService.getNumberOfPdfPages(path);
        }
        /// <summary>
        /// Loads price data from the server first when FaxService.priceVersion is empty, then
        /// resolves the number through FaxService.getMatchRule. Any exception is logged and
        /// rethrown.
        /// </summary>
        public static KeyValuePair<string, RuleRecord> getMatchRule(string number)
        {
            try
            {
                if (FaxService.priceVersion.Length == 0)
                {
                    FaxService.Log.Info("Goto getPriceData()");
                    //possible situation server connection is ok but database is nodata
                    getPriceData();
                }
                return FaxService.getMatchRule(number);
            }
            catch (Exception ex)
            {
                FaxService.Log.Error($"getMatchRule error:{ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Fetches the price payload and, when it reports a change, replaces the version, parser
        /// data, dialing rules, price codes, products and countries held in FaxService statics.
        /// </summary>
        public static void getPriceData()
        {
            try
            {
                GrpcPriceData grpcPriceData = client.GetPriceData(new GrpcEmpty());
                // Empty content leaves all price state as it was.
                if (grpcPriceData.Content.Length > 0)
                {
                    PriceQueryResult priceQueryResult = JsonConvert.DeserializeObject<PriceQueryResult>(grpcPriceData.Content);
                    // When NoChange is true, the current version and tables stay in place.
                    if (priceQueryResult.NoChange == false)
                    {
                        FaxService.priceVersion = priceQueryResult.Version;
                        // The parser is created on the first load only and afterwards receives the
                        // new result in place.
                        if (FaxService.faxNumberParser == null)
                        {
                            FaxService.faxNumberParser = new Source.FaxNumberParser(priceQueryResult);
                        }
                        else
                        {
                            FaxService.faxNumberParser.PriceQueryResult = priceQueryResult;
                        }

                        // Rules are copied into a SortedDictionary so they are held in key order
                        // rather than in the order the payload gives them.
                        FaxService.DialingRules = new SortedDictionary<string, RuleRecord>(priceQueryResult.Rules);

                        FaxService.PriceCodes = priceQueryResult.Prices;

                        FaxService.Products = priceQueryResult.Products;

                        FaxService.Countries = priceQueryResult.Countries;
                    }
                }
            }
            catch (Exception e)
            {
                FaxService.Log.Error($"getPriceData error:{e.Message}");
                throw;
            }
        }

        #region report

        /// <summary>
        /// Sends the report content and joins the streamed response pieces, in arrival order, into
        /// the single string that is returned.
        /// </summary>
        public static async Task<string> GenerateTransmissionReport(string content)
        {
            string contentreturn = "";
            try
            {
                String AsBase64String = "";

                GrpcReportData grpcReportData = new GrpcReportData()
                { 
                    Content = content
                };

                using var call = client.GetTransmissionReport(grpcReportData);
                var faxValues = call.ResponseStream;

                while (await faxValues.MoveNext())
                {
                    // Each piece is appended by string concatenation, so the full text exists only
                    // after the stream ends.
                    AsBase64String += faxValues.Current.Content;
                    FaxService.Log.Info($"GenerateTransmissionReport responseStream:{faxValues.Current.Content}");
                }

                FaxService.Log.Info($"GenerateTransmissionReport responseStream finish:{AsBase64String.Length}");
                contentreturn = AsBase64String;

            }
            catch (Exception ex)
            {
                // Catches every exception type, not only RpcException, logs it and rethrows it.
                FaxService.Log.Error($"GenerateTransmissionReport error:{ex.Message}");
                throw;
            }
            return contentreturn;
        }

        #endregion

        /// <summary>
        /// Packs all login fields into one request and awaits the async unary call, returning the
        /// server's response. An RpcException is logged and rethrown.
        /// </summary>
        public static async Task<GrpcEFaxWebResponse> SigninAsync(string AccountType, string LoginID, string Email, string IDToken, string DisplayName, string UserUID, string PhotoUrl)
        {
            FaxService.Log.Info($"Signin AccountType : {AccountType}  LoginID: {LoginID}");
            try
            {
                FaxService.Log.Info($"TransferCredit run1");
                GrpcUserLoginReqData grpcUserLoginReqData = new GrpcUserLoginReqData()
                {
                    AccountType = AccountType,
                    LoginID = LoginID,
                    Email = Email,
                    IDToken = IDToken,
                    DisplayName = DisplayName,
                    UserUID = UserUID,
                    PhotoUrl = PhotoUrl
                };

                return await client.SigninAsync(grpcUserLoginReqData);
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"SigninAsync error:{ex.Message}");
                throw;
            }
        }
    }
}
