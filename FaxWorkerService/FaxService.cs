/*
 * Runs a fax job pipeline that links a set of watched folders, a local SQLite database and a
 * remote fax service, keeping all shared state in static fields: device user, quota, price data
 * and parser, and the folder map. processingFaxFile finds new files, saveNewRecord or
 * saveNewRecordEx stores them as jobs, and each stored file is renamed to the PROCESSING
 * extension. processingUnSubmitFaxRecord passes pending rows to SubmitJob within load thresholds,
 * and processingSubmitedFaxRecord polls in-flight jobs so UpdateOneJob can finish them, write a
 * RESULT file and remove attachments. processingCleanUpFaxRecord purges old rows, and init loads
 * the folder map and stored versions that these methods read. Most server-facing methods first
 * call getUserInfo when no device user is loaded, and the remaining methods read or update user
 * settings, cover pages and stored records for callers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FaxWorkerService.Source;
using log4net;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using SQLite;

namespace FaxWorkerService
{
    /// <summary>
    /// Every member except the empty instance constructor is static, so all callers read and write
    /// one shared set of user, quota, price and folder state. Only workingDirList is a concurrent
    /// collection; the other fields are plain static fields.
    /// </summary>
    public class FaxService
    {
        /// <summary>
        /// As a static field initializer this runs before the static constructor body below, so the
        /// logger is obtained before log4net.config has been applied to the repository.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static FaxService me = new FaxService();
        /// <summary>
        /// Filled by getUserInfo, either from the local User row or from a newly created remote
        /// user. Most server-facing methods here check UserUID.Length &lt;= 0 first and call
        /// getUserInfo to fill it.
        /// </summary>
        public static User deviceUser = new User();
        /// <summary>
        /// A single shared instance that updateQuota overwrites field by field rather than
        /// replacing, so any code holding this reference sees the new values. generateProfileFile
        /// reads its credit fields.
        /// </summary>
        public static Quota userQuota = new Quota();
        /// <summary>
        /// Null until getPrice receives a changed price table, then rebuilt as a sorted copy of the
        /// server rules. getMatchRule reads it directly, so a successful getPrice with new data
        /// must come first.
        /// </summary>
        public static SortedDictionary<string, RuleRecord> DialingRules = null;
        /// <summary>
        /// PriceCodes, Products and Countries are taken as-is from the same changed price response
        /// as DialingRules, and they stay null until then.
        /// </summary>
        public static Dictionary<string, PriceRecord> PriceCodes = null;
        public static List<QueryPriceDataProduct> Products = null;
        public static List<CountryCodeData> Countries = null;
        /// <summary>
        /// JSON copy of the last changed price response. getPrice treats null or empty here as
        /// holding no price data and clears priceVersion before querying. So after startup the
        /// first getPrice sends an empty version even when settings held one.
        /// </summary>
        public static string priceDataString = "";
        /// <summary>
        /// Built from the first changed price response and updated in place by later ones.
        /// saveNewRecord and saveNewRecordEx read it for per-number rates. SubmitJob uses it to
        /// validate and rewrite numbers and skips that check while it is null.
        /// </summary>
        public static FaxNumberParser faxNumberParser = null;
        /// <summary>
        /// Server-side user record stored by getUserInfo. While it is null, the threshold methods
        /// below fall back to 10 and the feature flags read false.
        /// </summary>
        public static GetUserResult userResult = null;
        /// <summary>
        /// Loaded from settings in init and sent with each price query and each job submission.
        /// getPrice replaces it when new price data arrives.
        /// </summary>
        public static string priceVersion = "";
        /// <summary>
        /// Loaded from settings in init. getCoverPage resets it to "0" when no stored cover page
        /// row carries this version, and stores the server's version after a change.
        /// </summary>
        public static string coverPageVersion = "";
        /// <summary>
        /// Age in days after which processingCleanUpFaxRecord purges jobs; init replaces a stored 0
        /// with 90.
        /// </summary>
        public static long PurgeDataPeriod = 0L;
        /// <summary>
        /// Maps a display key to a full directory path. LoadWatchedFolder and AddWatchedFolder both
        /// skip a path already present, and the Desktop key is re-added on every load.
        /// </summary>
        public static ConcurrentDictionary<string, string> workingDirList = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// These extensions drive a file lifecycle: a job file NAME.EFJ is renamed to
        /// NAME.PROCESSING once stored, and its outcome is written to NAME.RESULT beside it.
        /// Path.ChangeExtension swaps only the last extension, so "a.b.EFJ" becomes
        /// "a.b.PROCESSING".
        /// </summary>
        public const string jobExtension = "EFJ";
        public const string jobAttachmentExtension = "pdf";
        public const string processExtension = "PROCESSING";
        public const string resultExtension = "RESULT";
        /// <summary>
        /// Platform code passed to the update-user and submit-job calls.
        /// </summary>
        public const string platfromType = "F";
        /// <summary>
        /// Key of the built-in folder and also the name of its directory under the application base
        /// directory. That folder is scanned only for job files, cannot be removed by
        /// RemoveWatchedFolder, and its jobs are excluded from purging.
        /// </summary>
        public const string Desktop = "Quick Fax";
        /// <summary>
        /// Prepended to any recipient number that does not start with '+', before the rate lookup
        /// and before the number is stored.
        /// </summary>
        public static string FaxCountryEntry = "+852";
        /// <summary>
        /// File name that generateProfileFile writes to the application base directory, replacing
        /// any earlier copy.
        /// </summary>
        public const string profileFileName = "FAX852.profile";
        /// <summary>
        /// Setting key under which the folder map is stored as a JSON object of key to path.
        /// </summary>
        public static string FaxDirectory = "FaxDirectory";
        /// <summary>
        /// getUserQuota skips the server call when the previous request started less than this long
        /// ago.
        /// </summary>
        public static TimeSpan MIN_LAST_USERQUOTE_INTERVAL = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Start time of the most recent quota request. It is set before the call, so overlapping
        /// calls within the interval are skipped, and cleared after a failed or null response so
        /// the next call is not held back.
        /// </summary>
        private static DateTime? lastestUserQuota;
        /// <summary>
        /// Set on each successful price response, including ones that report no change.
        /// </summary>
        public static DateTime? latestPriceDataCheckTime = null;
        public static TimeSpan VALID_DURATION_OF_PRICE_DATA = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Sets LogFileName in the global context to the executable's directory before calling
        /// Configure, so the property already exists when log4net reads log4net.config from that
        /// same directory.
        /// </summary>
        static FaxService()
        {
            // The repository is the one for this assembly, which is also the assembly the Log
            // field's logger was requested for.
            log4net.Repository.ILoggerRepository logRepository = LogManager.GetRepository(Assembly.GetExecutingAssembly());
            GlobalContext.Properties["LogFileName"] = Path.GetDirectoryName(getExePath());
            log4net.Config.XmlConfigurator.Configure(logRepository, new FileInfo(Path.Combine(Path.GetDirectoryName(getExePath()), "log4net.config")));
        }

        public FaxService()
        {
        }

        /// <summary>
        /// Environment.ProcessPath gives the full path of the executable that started the process;
        /// callers here use only its directory.
        /// </summary>
        public static string getExePath()
        {
            return Environment.ProcessPath;
        }

        /// <summary>
        /// The three flag methods read false until getUserInfo has stored a server user record,
        /// then report the matching server setting.
        /// </summary>
        public static bool hasRedeem()
        {
            return userResult != null && userResult.EnableRedeemPromoCode;
        }

        public static bool hasInviteFriend()
        {
            return userResult != null && userResult.EnableSharePromoCode;
        }

        public static bool isfirstPurchaseBonusRedeemed()
        {
            return userResult != null && userResult.FirstPurchaseBonusRedeemed;
        }

        /// <summary>
        /// Limit on how many submitted, uncompleted jobs may be in flight.
        /// processingUnSubmitFaxRecord submits nothing while the count is above it and stops once a
        /// submission reaches it. Defaults to 10 without a user record.
        /// </summary>
        public static long SubmitJobsThreshold()
        {
            if (userResult != null)
            {
                return userResult.SubmitJobsThreshold;
            }
            return 10L;
        }

        /// <summary>
        /// Same role as SubmitJobsThreshold, but counted in recipients across the in-flight jobs;
        /// defaults to 10.
        /// </summary>
        public static long SubmitRecipientsThreshold()
        {
            if (userResult != null)
            {
                return userResult.SubmitRecipientsThreshold;
            }
            return 10L;
        }

        /// <summary>
        /// In-flight job count at which processingUnSubmitFaxRecord starts marking new jobs as
        /// bulk. With the default 10, a job submitted while 9 are in flight gets marked, because 9
        /// + 1 &gt;= 10.
        /// </summary>
        public static long PendingJobsBulk()
        {
            if (userResult != null)
            {
                return userResult.PendingJobsBulk;
            }
            return 10L;
        }

        /// <summary>
        /// Recipient count at which new jobs are marked bulk. In-flight recipients plus the job's
        /// own recipients are compared against it, so 7 in flight plus 3 reaches the default 10.
        /// </summary>
        public static long PendingRecipientsBulk()
        {
            if (userResult != null)
            {
                return userResult.PendingRecipientsBulk;
            }
            return 10L;
        }

        /// <summary>
        /// Fills workingDirList, priceVersion, coverPageVersion and PurgeDataPeriod, which the
        /// scanning, submission and purge methods read. Any exception skips the remaining steps and
        /// is logged, not rethrown.
        /// </summary>
        public static void init()
        {
            try
            {
                // Folders are loaded first. If this throws, the version and purge settings below
                // are not read and keep their initial values.
                LoadWatchedFolder();
                priceVersion = FaxWorkerServiceDatabase.FaxSetting.getSettingString(FaxWorkerServiceDatabase.FaxSetting.L_PRICE_TABLE);
                coverPageVersion = FaxWorkerServiceDatabase.FaxSetting.getSettingString(FaxWorkerServiceDatabase.FaxSetting.L_COVERPAGE_VERSION);
                PurgeDataPeriod = FaxWorkerServiceDatabase.FaxSetting.getSettingLong(FaxWorkerServiceDatabase.FaxSetting.L_PURGEDATA_PERIOD);
                // A stored value of 0 becomes the 90-day default used by the purge query.
                if (PurgeDataPeriod == 0L)
                {
                    PurgeDataPeriod = 90L;
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("Working Directory Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Merges the stored folder map into workingDirList and creates any missing directory. It
        /// then adds the built-in Desktop folder and writes the merged map back to settings.
        /// Entries are added only when both the key and the normalized path are new, so repeated
        /// calls leave existing entries untouched.
        /// </summary>
        public static void LoadWatchedFolder()
        {
            // A setting that deserializes to null skips the loop and goes straight to the Desktop
            // folder.
            Dictionary<string, string> folders = JsonConvert.DeserializeObject<Dictionary<string, string>>(FaxWorkerServiceDatabase.FaxSetting.getSettingString(FaxDirectory));
            if (folders != null)
            {
                foreach (KeyValuePair<string, string> folder in folders)
                {
                    // Paths are made absolute and lose a trailing separator, so C:\Fax\ and C:\Fax
                    // count as the same folder in the duplicate check. That check compares strings
                    // exactly and is case-sensitive.
                    string fullPath = Path.GetFullPath(folder.Value).TrimEnd(Path.DirectorySeparatorChar);
                    if (!workingDirList.ContainsKey(folder.Key) && !workingDirList.Values.Contains(fullPath))
                    {
                        try
                        {
                            if (!Directory.Exists(fullPath))
                            {
                                Directory.CreateDirectory(fullPath);
                                Log.Info("Create Desktopdir:" + fullPath);
                            }
                            workingDirList.TryAdd(folder.Key, fullPath);
                        }
                        catch (Exception ex)
                        {
                            // A folder whose directory cannot be created is logged and kept out of
                            // the map. It is also dropped from the stored setting when the map is
                            // saved below.
                            Log.Error("Create Desktopdir: " + fullPath + "  Failed! " + ex.Message);
                            workingDirList.TryRemove(folder.Key, out _);
                        }
                    }
                }
            }
            // Built by concatenation, so this path keeps a trailing separator, unlike the trimmed
            // paths stored for other folders. RemoveWatchedFolder compares exact strings against
            // these stored forms.
            string desktopDir = AppDomain.CurrentDomain.BaseDirectory + Desktop + Path.DirectorySeparatorChar;
            Log.Info("Current DesktopDir:" + desktopDir);
            if (!Directory.Exists(desktopDir))
            {
                Directory.CreateDirectory(desktopDir);
            }
            // The indexer overwrites any Desktop entry that came from the stored setting, so the
            // key points at the directory under the base directory.
            workingDirList[Desktop] = desktopDir;
            // Saving here stores the Desktop entry. It also drops any stored folder that could not
            // be created or whose path duplicated another entry.
            saveWorkingDir(workingDirList);
        }

        /// <summary>
        /// The ConcurrentDictionary is copied into a plain Dictionary so it serializes as a simple
        /// JSON object of key to path, the same shape LoadWatchedFolder reads back.
        /// </summary>
        private static void saveWorkingDir(ConcurrentDictionary<string, string> workingDirList)
        {
            string json = JsonConvert.SerializeObject(workingDirList.ToDictionary(entry => entry.Key, entry => entry.Value));
            FaxWorkerServiceDatabase.FaxSetting.updateSettingString(FaxDirectory, json, true);
        }

        /// <summary>
        /// Adds a folder under a key taken from its last path segment, creating the directory if
        /// needed. A clash with an existing key adds a numeric suffix, so a second "Invoices"
        /// becomes "Invoices 2" and a third "Invoices 3". Returns false if the normalized path is
        /// already watched, if TryAdd fails, or if creating the directory throws. The map is saved
        /// only after a successful add.
        /// </summary>
        public static async Task<bool> AddWatchedFolder(string folder)
        {
            string fullPath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            string folderName = new DirectoryInfo(fullPath).Name;
            string key = folderName;
            try
            {
                // An already watched path returns false without touching the map or the settings.
                if (!workingDirList.Values.Contains(fullPath))
                {
                    if (!Directory.Exists(fullPath))
                    {
                        Directory.CreateDirectory(fullPath);
                        Log.Info("Create dir:" + fullPath);
                    }
                    // Suffixes start at 2 and increase until the key is free; the first copy keeps
                    // the bare folder name.
                    int index = 2;
                    while (workingDirList.ContainsKey(key))
                    {
                        key = $"{folderName} {index++}";
                    }
                    bool added = workingDirList.TryAdd(key, fullPath);
                    if (added)
                    {
                        saveWorkingDir(workingDirList);
                    }
                    return added;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Create Desktopdir: " + fullPath + "  Failed! " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Removes the entry whose stored path equals the argument exactly, with no normalization,
        /// so callers must pass the path in the form stored in workingDirList. Returns false when
        /// nothing was removed.
        /// </summary>
        public static async Task<bool> RemoveWatchedFolder(string folder)
        {
            if (workingDirList.Values.Contains(folder))
            {
                string key = null;
                foreach (KeyValuePair<string, string> entry in workingDirList)
                {
                    if (entry.Value == folder)
                    {
                        key = entry.Key;
                        break;
                    }
                }
                // A path stored under the Desktop key is refused even though it is present in the
                // map.
                if (key != null && key != Desktop)
                {
                    bool removed = workingDirList.TryRemove(key, out _);
                    if (removed)
                    {
                        saveWorkingDir(workingDirList);
                    }
                    return removed;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the service call returns a non-null response with Success set. Exceptions
        /// from the call are not caught here.
        /// </summary>
        public static async Task<bool> serverIsReady()
        {
            bool rc = false;
            ZenbeRexWebResponseGetService response = await ZenbeRexWeb.getService();
            if (response != null && response.Success)
            {
                rc = response.Success;
            }
            return rc;
        }

        /// <summary>
        /// Establishes the device identity and then loads the server user record into userResult.
        /// With no local User row it creates a user on the server, stores the row, copies it to
        /// deviceUser and saves the username setting; otherwise it copies the existing row. Either
        /// way the server record is fetched next. Returns false when creation or the fetch fails or
        /// returns no data, or when anything throws; failures are logged, not rethrown.
        /// </summary>
        public static async Task<bool> getUserInfo()
        {
            bool rc = true;
            try
            {
                Log.Info("Start GetUserResult");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    // Only the first row is read; the table is treated as holding a single device
                    // user.
                    User dbUser = db.Table<User>().Select(p => p).FirstOrDefault();
                    if (dbUser == null)
                    {
                        Log.Info("user id not found");
                        // A remote user is created only when the local table has no row. Once it
                        // is created, the row is saved, so later calls take the load branch below.
                        ZenbeRexWebResponseCreateUser createResult = await ZenbeRexWeb.createUser();
                        if (createResult != null)
                        {
                            if (createResult.Success)
                            {
                                dbUser = new User();
                                dbUser.UserUID = createResult.Data.UserUID;
                                dbUser.Username = createResult.Data.Username;
                                db.InsertOrReplace(dbUser);
                                deviceUser.UserUID = dbUser.UserUID;
                                deviceUser.Username = dbUser.Username;
                                FaxWorkerServiceDatabase.FaxSetting.updateSettingString(FaxWorkerServiceDatabase.FaxSetting.L_USER_ID, dbUser.Username, true);
                                Log.Info("Create new user:" + dbUser.UserUID + ", " + dbUser.Username);
                            }
                            else
                            {
                                // A failed creation leaves deviceUser empty, so the next caller
                                // that checks UserUID tries again.
                                rc = false;
                                foreach (ErrorInfo error in createResult.Errors)
                                {
                                    Log.Info("Create new user failure:" + error.Code + ", " + error.Message);
                                }
                            }
                        }
                        else
                        {
                            rc = false;
                            Log.Info("Create new user return null");
                        }
                    }
                    else
                    {
                        deviceUser.UserUID = dbUser.UserUID;
                        deviceUser.Username = dbUser.Username;
                        Log.Info("load user id:" + dbUser.UserUID + ", " + dbUser.Username);
                    }
                    // Reached for both a newly created and an existing user, so the fetch below
                    // follows any successful identity step.
                    if (rc)
                    {
                        // The fetch uses deviceUser.UserUID, which both branches above have set.
                        ZenbeRexWebResponseGetUser getResult = await ZenbeRexWeb.getUser(deviceUser.UserUID);
                        if (getResult != null)
                        {
                            if (getResult.Success)
                            {
                                if (getResult.Data != null)
                                {
                                    Log.Info("Process GetUserResult");
                                    userResult = getResult.Data;
                                    // A local row saved with an empty username is filled in from
                                    // the server record and written back.
                                    if (dbUser.Username.Length == 0)
                                    {
                                        dbUser.Username = userResult.Username;
                                        db.InsertOrReplace(dbUser);
                                    }
                                    Log.Info("Finish GetUserResult:" + dbUser.Username + ", " + userResult.UserSettings.FullName + ", " + userResult.UserSettings.Email + ", " + userResult.UserSettings.PageSize);
                                }
                                else
                                {
                                    rc = false;
                                    Log.Info("get user data is null");
                                }
                            }
                            else
                            {
                                // An unsuccessful fetch leaves userResult holding its previous
                                // value, which may still be null.
                                rc = false;
                                if (getResult.Errors != null)
                                {
                                    foreach (ErrorInfo error in getResult.Errors)
                                    {
                                        Log.Info("get user failure:" + error.Code + ", " + error.Message);
                                    }
                                }
                                else
                                {
                                    Log.Info("get user failure: unknow error");
                                }
                            }
                        }
                        else
                        {
                            rc = false;
                            Log.Info("get user return null");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("getUserInfo Error:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Sends the name, email and page size to the server for deviceUser and, on success,
        /// mirrors them into the cached userResult.UserSettings. The web call's response is
        /// returned as-is, so it may be null. An exception instead returns the preallocated
        /// response with Success false and an error coded "999".
        /// </summary>
        public static async Task<ZenbeRexWebResponseUpdateUser> updateUserInfo(string username, string email, string pagesSize)
        {
            ZenbeRexWebResponseUpdateUser result = new ZenbeRexWebResponseUpdateUser();
            try
            {
                Log.Info("start updateUserInfo:" + username + ", " + email + ", " + pagesSize);
                result = await ZenbeRexWeb.updateUser(deviceUser.UserUID, platfromType, username, "", email, pagesSize);
                if (result != null)
                {
                    if (result.Success)
                    {
                        // The cache is updated only if a server user record was already loaded;
                        // otherwise the success is only logged.
                        if (userResult != null)
                        {
                            userResult.UserSettings.Email = email;
                            userResult.UserSettings.PageSize = pagesSize;
                            userResult.UserSettings.FullName = username;
                            Log.Info("updateUserInfo Success");
                        }
                        else
                        {
                            Log.Info("updateUserInfo Success but not updated userResult!!");
                        }
                    }
                    else if (result.Errors != null)
                    {
                        foreach (ErrorInfo error in result.Errors)
                        {
                            Log.Info("updateUserInfo failure:" + error.Code + ", " + error.Message);
                        }
                    }
                }
                else
                {
                    Log.Info("updateUserInfo is null");
                }
            }
            catch (Exception ex)
            {
                ErrorInfo error = new ErrorInfo();
                result.Success = false;
                error.Code = "999";
                error.Message = ex.Message;
                result.Errors.Add(error);
                Log.Fatal("updateUserInfo Error(2):" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Copies each quota field into the shared userQuota rather than replacing the object. The
        /// subscription is copied into the existing object, or into a new one when none exists. An
        /// incoming null subscription clears the stored one, and the early return keeps that
        /// clearing step from running after a copy.
        /// </summary>
        private static void updateQuota(Quota quota)
        {
            userQuota.RenewPlanUrl = quota.RenewPlanUrl;
            userQuota.FreePagesAvailable = quota.FreePagesAvailable;
            userQuota.FreePagesAvailableValidUntil = quota.FreePagesAvailableValidUntil;
            userQuota.FreeCreditsAvailable = quota.FreeCreditsAvailable;
            userQuota.FreeCreditsAvailableValidUntil = quota.FreeCreditsAvailableValidUntil;
            userQuota.FreeCreditsPeriod = quota.FreeCreditsPeriod;
            userQuota.NonExpiredCredits = quota.NonExpiredCredits;
            userQuota.PaidCredits = quota.PaidCredits;
            userQuota.GiftCredits = quota.GiftCredits;
            userQuota.ShowPortalLink = quota.ShowPortalLink;
            Log.Info("Quota:" + userQuota.FreePagesAvailable.ToString() + ", " + userQuota.FreeCreditsAvailable.ToString());
            if (quota.Subscription != null)
            {
                if (userQuota.Subscription == null)
                {
                    userQuota.Subscription = new SubscriptionData();
                }
                userQuota.Subscription.AccountNo = quota.Subscription.AccountNo;
                userQuota.Subscription.CurrentCutOffDate = quota.Subscription.CurrentCutOffDate;
                userQuota.Subscription.ServiceEndDate = quota.Subscription.ServiceEndDate;
                return;
            }
            userQuota.Subscription = null;
        }

        /// <summary>
        /// Refreshes userQuota from the server, loading the user first if needed. If the previous
        /// request started less than MIN_LAST_USERQUOTE_INTERVAL ago, it returns true without
        /// calling the server. It also returns true when the quota response fails; only a user-load
        /// failure or an exception gives false.
        /// </summary>
        public static async Task<bool> getUserQuota()
        {
            bool rc = true;
            try
            {
                Log.Info("Start GetUserQuota");
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    // An empty UserUID means no user has been loaded in this process yet.
                    // getUserInfo fills it or reports failure, and on failure nothing further
                    // happens in this method.
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getUserQuota getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        // Example: a request started at t and another call arrives at t+3s, so 3
                        // seconds have elapsed. That is below the 5-second interval, so the cached
                        // quota is kept and true is returned.
                        if (userQuota != null && lastestUserQuota.HasValue)
                        {
                            TimeSpan elapsed = DateTime.Now.Subtract(lastestUserQuota.Value);
                            if (elapsed < MIN_LAST_USERQUOTE_INTERVAL)
                            {
                                Log.Info($"getUserQuota is new enoght for only {elapsed.TotalSeconds / 1d} secs");
                                return true;
                            }
                        }
                        // Stamped before the call, so a second call arriving while this one is
                        // still running is also throttled.
                        lastestUserQuota = DateTime.Now;
                        EFWebResponseQueryQuota result = null;
                        // Wait blocks the calling thread until the quota request finishes. result
                        // is assigned inside the lambda and read only after the wait.
                        Task.Run(async () =>
                        {
                            result = await ZenbeRexWeb.getUserQuota(deviceUser.UserUID);
                        }).Wait();
                        // Clearing the stamp after a failed or null response lets the next call
                        // reach the server at once.
                        if (result == null || !result.Success)
                        {
                            lastestUserQuota = null;
                        }
                        if (result != null && result.Success && result.Data != null)
                        {
                            Log.Info("Process GetUserQuota");
                            updateQuota(result.Data);
                            Log.Info("Finish GetUserQuotaResult");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("GetUserQuotaResult Error:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Fetches messages newer than the last stored message ID and upserts each as a FaxMessage
        /// row. It then stores the server's LastID as the next starting point. Returns false only
        /// on user-load failure or an exception.
        /// </summary>
        public static async Task<bool> getMessage()
        {
            bool rc = true;
            try
            {
                Log.Info("Start GetMessage");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getMessage getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        // The stored ID is the LastID saved after the previous batch; it is sent
                        // as the starting point of this query.
                        long lastMessageID = FaxWorkerServiceDatabase.FaxSetting.getSettingLong(FaxWorkerServiceDatabase.FaxSetting.L_LAST_MESSAGE_ID);
                        EFWebResponseQueryMessage result = null;
                        Task.Run(async () =>
                        {
                            result = await ZenbeRexWeb.queryMessage(deviceUser.UserUID, lastMessageID);
                        }).Wait();
                        if (result != null && result.Success && result.Data != null)
                        {
                            Log.Info("Process GetMessage");
                            QueryMessageResult messageResult = result.Data;
                            if (messageResult.Messages.Count > 0)
                            {
                                foreach (MessageRecord record in messageResult.Messages)
                                {
                                    FaxMessage message = new FaxMessage();
                                    Log.Info("Message Title:" + record.Title);
                                    message.ID = record.ID;
                                    message.Title = record.Title;
                                    message.Msg = record.Message;
                                    message.CreatedOn = record.CreatedOn;
                                    db.InsertOrReplace(message);
                                }
                                // The server's LastID, not an ID taken from the batch, becomes the
                                // next starting point. It is saved only when at least one message
                                // arrived, so an empty response leaves it unchanged.
                                FaxWorkerServiceDatabase.FaxSetting.updateSettingLong(FaxWorkerServiceDatabase.FaxSetting.L_LAST_MESSAGE_ID, messageResult.LastID, true);
                            }
                            Log.Info("Finish GetMessage");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("GetUserQuotaResult Error:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Queries the server price table by version. When the response reports a change, it
        /// replaces the parser data, the JSON copy, the version and the rule, price, product and
        /// country tables. Returns true even when the response is null or unsuccessful; only a
        /// user-load failure or an exception gives false.
        /// </summary>
        public static async Task<bool> getPrice()
        {
            bool rc = true;
            try
            {
                Log.Info("Start getPrice");
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getPrice getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        EFWebResponseQueryPrice response = null;
                        // priceDataString starts empty while priceVersion comes from settings in
                        // init. So the first call after startup sends an empty version rather than
                        // a version whose data this process does not hold.
                        if (priceDataString == null || priceDataString == "")
                        {
                            Log.Info("GetPriceData is null or empty");
                            if (priceVersion != "")
                            {
                                Log.Info("GetPriceData is null or empty and price version is not empty set it to empty!");
                                priceVersion = "";
                            }
                        }
                        // The query runs with the current priceVersion, which may have just been
                        // cleared above.
                        response = await ZenbeRexWeb.queryPrice(deviceUser.UserUID, priceVersion);
                        if (response != null && response.Success && response.Data != null)
                        {
                            Log.Info("Process getPrice:");
                            latestPriceDataCheckTime = DateTime.Now;
                            PriceQueryResult priceResult = response.Data;
                            // A NoChange response leaves the parser and every table as they were;
                            // only the check time above moves.
                            if (!priceResult.NoChange)
                            {
                                // The parser is created once and then handed each later changed
                                // result, so references to it held elsewhere stay valid.
                                if (faxNumberParser == null)
                                {
                                    faxNumberParser = new FaxNumberParser(priceResult);
                                }
                                else
                                {
                                    faxNumberParser.PriceQueryResult = priceResult;
                                }
                                priceDataString = JsonConvert.SerializeObject(response.Data);
                                priceVersion = priceResult.Version;
                                // The rules are copied into a SortedDictionary, from which
                                // getMatchRule later picks the longest matching key.
                                DialingRules = new SortedDictionary<string, RuleRecord>(priceResult.Rules);
                                PriceCodes = priceResult.Prices;
                                Products = priceResult.Products;
                                Countries = priceResult.Countries;
                                Log.Info("change getPrice");
                                Log.Info("DialingRules getPrice:" + DialingRules.Count.ToString());
                                Log.Info("PriceCodes getPrice" + PriceCodes.Count.ToString());
                                Log.Info("Products getPrice" + Products.Count.ToString());
                                Log.Info("Countries getPrice" + Countries.Count.ToString());
                            }
                            Log.Info("Finish getPrice");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("getPrice Error:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Syncs the local CoverPage table with the server. On a changed response every stored row
        /// is deleted, each preview image is downloaded synchronously, and the new rows are
        /// inserted. The new version is then saved to settings and to memory. Returns false only on
        /// user-load failure or an exception.
        /// </summary>
        public static async Task<bool> getCoverPage()
        {
            bool rc = true;
            try
            {
                Log.Info("Start getCoverPage");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getCoverPage getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        // Counts stored rows whose Version equals the remembered version, compared
                        // as exact strings.
                        List<CoverPage> coverPages = db.Table<CoverPage>().Select(p => p).Where(x => x.Version == coverPageVersion).ToList();
                        Log.Info("Start getCoverPage:" + coverPageVersion + "," + coverPages.Count.ToString());
                        // If no row has the remembered version, for example because the table is
                        // empty, the query uses "0" instead of the stored version.
                        if (coverPages.Count == 0)
                        {
                            coverPageVersion = "0";
                        }
                        EFWebResponseQueryCoverPage result = null;
                        Task.Run(async () =>
                        {
                            result = await ZenbeRexWeb.queryCoverPage(deviceUser.UserUID, coverPageVersion);
                        }).Wait();
                        if (result != null && result.Success && result.Data != null)
                        {
                            Log.Info("Process getCoverPage");
                            CoverPageQueryResult queryResult = result.Data;
                            if (queryResult.NoChange)
                            {
                                Log.Info("Same CoverPage Version:" + coverPageVersion);
                            }
                            else
                            {
                                Log.Info("New CoverPage Version:" + queryResult.Version);
                                // Rows are deleted before the new ones are inserted, outside any
                                // transaction. An exception partway leaves only the rows inserted
                                // so far and does not save the new version. The next call then
                                // finds no row with the old version and queries with "0".
                                db.DeleteAll<CoverPage>();
                                foreach (CoverPageQueryResult.CoverPageRecord record in queryResult.CoverPages)
                                {
                                    // Stays empty when the record has no preview URL or the
                                    // download returns an empty string; the row is stored either
                                    // way.
                                    string imageResult = "";
                                    if (record.PreviewUrl != null && record.PreviewUrl.Length > 0)
                                    {
                                        Task.Run(async () =>
                                        {
                                            // Each preview download blocks the loop until it
                                            // finishes, so records are stored one at a time in the
                                            // order the server listed them.
                                            string image = await ZenbeRexWeb.getCoverPageImage(record.PreviewUrl);
                                            if (image.Length > 0)
                                            {
                                                imageResult = image;
                                            }
                                        }).Wait();
                                    }
                                    // The row's Path is set to the cover page ID. PreviewURLData
                                    // holds the downloaded image text that getCoverPageImage later
                                    // returns.
                                    CoverPage coverPage = new CoverPage()
                                    {
                                        CoverPageID = record.CoverPageID,
                                        Locale = record.Locale,
                                        Path = record.CoverPageID,
                                        Version = record.Version,
                                        PreviewURL = record.PreviewUrl,
                                        HtmlURL = record.HtmlUrl,
                                        PreviewURLData = imageResult
                                    };
                                    db.InsertOrReplace(coverPage);
                                }
                                // The version is saved only after all rows have been stored.
                                FaxWorkerServiceDatabase.FaxSetting.updateSettingString(FaxWorkerServiceDatabase.FaxSetting.L_COVERPAGE_VERSION, queryResult.Version, true);
                                coverPageVersion = queryResult.Version;
                            }
                            Log.Info("Finish getCoverPage");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("getCoverPage Error:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Requests promo code data for the device user. The response is only checked and logged;
        /// nothing from it is stored here. Returns false only on user-load failure or an exception.
        /// </summary>
        public static async Task<bool> getPromoCode()
        {
            bool rc = true;
            try
            {
                Log.Info("Start getPromoCode");
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getPromoCode getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        EFWebResponseGetPromoCode result = null;
                        Task.Run(async () =>
                        {
                            result = await ZenbeRexWeb.getPromoCode(deviceUser.UserUID);
                        }).Wait();
                        if (result != null && result.Success && result.Data != null)
                        {
                            Log.Info("Process getPromoCode");
                            Log.Info("Finish getPromoCode");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("getPromoCode Error:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Same pattern as getPromoCode, for announcements: the response is checked and logged
        /// without being stored.
        /// </summary>
        public static async Task<bool> getAnnouncement()
        {
            bool rc = true;
            try
            {
                Log.Info("Start getAnnouncement");
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getAnnouncement getUserInfo  failure");
                        }
                    }
                    if (rc)
                    {
                        EFWebResponseGetAnnouncement result = null;
                        Task.Run(async () =>
                        {
                            result = await ZenbeRexWeb.getAnnouncement(deviceUser.UserUID);
                        }).Wait();
                        if (result != null && result.Success && result.Data != null)
                        {
                            Log.Info("Process getAnnouncement");
                            Log.Info("Finish getAnnouncement");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("getAnnouncement Error:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Asks the client utilities for price data only while no parser exists, then returns
        /// whether faxNumberParser is non-null. Callers in this class ignore the result and use the
        /// parser directly.
        /// </summary>
        public static bool loadPriceDataFromClient()
        {
            if (faxNumberParser == null)
            {
                FaxWorkerServiceClientUtils.getPriceData();
            }
            return faxNumberParser != null;
        }

        /// <summary>
        /// Turns the JSON content of a job file into one FaxJob row plus its FaxDocument and
        /// FaxRecipients rows, inside a transaction. Attachments must resolve inside the watched
        /// folder; each PDF's pages add to the job total, and a cover sheet adds one page. Each
        /// recipient's rate comes from the price parser and is charged per page. On failure the job
        /// file is deleted, a RESULT file may be written, and attachments flagged Delete are
        /// removed. If the user cannot be loaded, it returns false and touches nothing, so the file
        /// is retried.
        /// </summary>
        public static async Task<bool> saveNewRecord(string watchedFolderName, string watchedFolderPath, string fileName, string content)
        {
            bool rc = true;
            FaxJob job = new FaxJob();
            FileFaxJob fileJob = null;
            // Set just before deserializing. The catch block uses it to tell a failure during or
            // after parsing from one before it; with fileJob still null, that case records
            // "Invalid Syntax" as the error.
            bool isProcessingJson = false;
            try
            {
                Log.Info("Start saveNewRecord");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("saveNewRecord getUserInfo failure");
                        }
                    }
                    Log.Info("Start saveNewRecord1:" + watchedFolderPath + ", filename:" + fileName);
                    if (rc)
                    {
                        Log.Info("content:" + content);
                        isProcessingJson = true;
                        // Content that is the JSON literal null deserializes to null, and the next
                        // use of fileJob throws. The catch then sees fileJob null with
                        // isProcessingJson set and reports "Invalid Syntax".
                        fileJob = JsonConvert.DeserializeObject<FileFaxJob>(content);
                        int totalPages = 0;
                        job.ID = 0;
                        job.credits = decimal.Zero;
                        job.AllFaxFile = "";
                        job.AllFaxName = "";
                        job.AllFaxNo = "";
                        job.AllDisplayFaxNo = "";
                        job.WatchedFolderName = watchedFolderName;
                        job.WatchedFolderPath = watchedFolderPath;
                        Log.Info("Start saveNewRecord2");
                        // The job row is inserted first, inside the transaction, so job.ID holds
                        // its row id for the document and recipient rows that reference it. The
                        // aggregated fields are written later by Update.
                        db.BeginTransaction();
                        db.Insert(job);
                        ICollection<FaxDocument> faxDocList = new Collection<FaxDocument>();
                        Log.Info("Start saveNewRecord3");
                        // A job file without an Attachment array produces a job with no documents;
                        // only a cover sheet, if present, then counts toward pages.
                        if (fileJob.Attachment != null)
                        {
                            foreach (FileFaxDocument attachment in fileJob.Attachment)
                            {
                                FaxDocument faxDocument = new FaxDocument();
                                faxDocument.generateUID();
                                faxDocument.JobID = job.ID;
                                Log.Info("Start saveNewRecord3a");
                                // Attachment paths are resolved against the watched folder. One
                                // that resolves outside it throws, which fails the whole job
                                // through the catch block.
                                faxDocument.Path = getPathInFolder(watchedFolderPath, attachment.Path);
                                if (faxDocument.Path == null)
                                {
                                    throw new IOException("Attachment is outside the watched folder: " + attachment.Path);
                                }
                                Log.Info("Start saveNewRecord3b:" + faxDocument.Path);
                                // An empty display name falls back to the attachment's relative
                                // path as written in the job file.
                                if (attachment.Name.Length > 0)
                                {
                                    Log.Info("Start saveNewRecord3c1");
                                    faxDocument.Name = attachment.Name;
                                }
                                else
                                {
                                    Log.Info("Start saveNewRecord3c2");
                                    faxDocument.Name = attachment.Path;
                                }
                                Log.Info("Start saveNewRecord3c3");
                                // AllFaxFile becomes a comma-separated list of display names, for
                                // example "a.pdf,b.pdf".
                                if (job.AllFaxFile.Length > 0)
                                {
                                    job.AllFaxFile += ",";
                                }
                                Log.Info("Start saveNewRecord3c4");
                                job.AllFaxFile += faxDocument.Name;
                                Log.Info("Start saveNewRecord3c");
                                // An unreadable or missing PDF counts as 0 pages here. The row is
                                // still stored, and SubmitJob later checks that the file exists.
                                faxDocument.Page = getNumberOfPdfPages(faxDocument.Path);
                                Log.Info("Start saveNewRecord3d");
                                // The Delete flag is copied from the job file and later decides
                                // whether cleanupAttachmentFile removes the PDF when the job ends.
                                faxDocument.Delete = attachment.Delete;
                                Log.Info("FaxFile:" + attachment.Path + ", Pages:" + faxDocument.Page.ToString());
                                if (faxDocument.Page > 0)
                                {
                                    totalPages += faxDocument.Page;
                                }
                                db.Insert(faxDocument);
                                faxDocList.Add(faxDocument);
                            }
                        }
                        // A non-empty Coversheet sets the cover page ID and adds one page to the
                        // total charged per recipient. The sender falls back to the server user's
                        // full name when the file gives none.
                        if (fileJob.Coversheet.Length > 0)
                        {
                            job.CoverPageId = fileJob.Coversheet;
                            if (fileJob.From.Length > 0)
                            {
                                job.CoverPageFrom = fileJob.From;
                            }
                            else if (userResult != null && userResult.UserSettings.FullName != null)
                            {
                                job.CoverPageFrom = userResult.UserSettings.FullName;
                            }
                            totalPages++;
                            job.CoverPageSubject = fileJob.Subject;
                            job.CoverPageBody = fileJob.Body;
                        }
                        Log.Info("Start saveNewRecord4");
                        ICollection<FaxRecipients> faxRecipientList = new Collection<FaxRecipients>();
                        // If the parser is still null after this, the rate lookup below throws and
                        // the job goes through the catch path as a failed submission.
                        loadPriceDataFromClient();
                        decimal totalCredits = default(decimal);
                        foreach (FileFaxRecipients recipient in fileJob.To)
                        {
                            FaxRecipients faxRecipient = new FaxRecipients();
                            faxRecipient.generateUID();
                            faxRecipient.Name = "";
                            // Numbers without '+' get the FaxCountryEntry prefix, so the lookup
                            // and the stored number both use the prefixed form.
                            if (recipient.FaxNumber.StartsWith("+"))
                            {
                                faxRecipient.FaxNumber = recipient.FaxNumber;
                            }
                            else
                            {
                                faxRecipient.FaxNumber = FaxCountryEntry + recipient.FaxNumber;
                            }
                            faxRecipient.Name = recipient.Name;
                            faxRecipient.JobID = job.ID;
                            // Takes the first entry, in that list's order, whose prefix begins the
                            // number. A number with no matching prefix keeps the default Rate.
                            PrefixCreditEntry creditEntry = faxNumberParser.PrefixCreditEntryListOrderByPrefixDescending.FirstOrDefault(v => faxRecipient.FaxNumber.StartsWith(v.prefix));
                            if (creditEntry != null)
                            {
                                // The matched entry's getCredits result becomes the rate that is
                                // multiplied by the page total below.
                                faxRecipient.Rate = creditEntry.creditEntry.getCredits();
                            }
                            Log.Info("FaxNumber:" + faxRecipient.FaxNumber + ", Name:" + faxRecipient.Name);
                            db.Insert(faxRecipient);
                            // AllDisplayFaxNo joins names, or raw numbers where no name is given,
                            // with ", ". AllFaxName joins only non-empty names with ",". AllFaxNo
                            // joins the numbers as written in the job file, without the added
                            // prefix.
                            if (job.AllDisplayFaxNo.Length > 0)
                            {
                                job.AllDisplayFaxNo += ", ";
                            }
                            if (recipient.Name.Length > 0)
                            {
                                job.AllDisplayFaxNo += recipient.Name;
                                if (job.AllFaxName.Length > 0)
                                {
                                    job.AllFaxName += ",";
                                }
                                job.AllFaxName += recipient.Name;
                            }
                            else
                            {
                                job.AllDisplayFaxNo += recipient.FaxNumber;
                            }
                            if (job.AllFaxNo.Length > 0)
                            {
                                job.AllFaxNo += ",";
                            }
                            job.AllFaxNo += recipient.FaxNumber;
                            faxRecipientList.Add(faxRecipient);
                            // Credits are rate times total pages, summed over recipients. Example:
                            // a 3-page PDF plus a cover sheet makes 4 pages, and two recipients at
                            // rate 1.5 give 4 × 1.5 + 4 × 1.5 = 12.
                            totalCredits += faxRecipient.Rate * totalPages;
                        }
                        Log.Info("Start saveNewRecord5");
                        job.RecipientCount = faxRecipientList.Count;
                        job.credits = totalCredits;
                        Log.Info("Start saveNewRecord6");
                        job.FileName = fileName;
                        // Result records whether the job file asked for a RESULT file; SubmitJob
                        // and UpdateOneJob read it before writing one.
                        job.Result = fileJob.Result;
                        job.TotalPages = totalPages;
                        // isAttachFile false marks a job built from a job file. Cleanup, purge and
                        // delete code treat its documents as separate files.
                        job.isAttachFile = false;
                        job.CreationTime = (long)FaxServiceConversion.ConvertToUnixTimestamp(DateTime.Now);
                        job.Completed = false;
                        job.NotExist = false;
                        Log.Info("saveNewRecord job id:" + job.ID.ToString() + ", Directory:" + watchedFolderPath + ", Path:" + fileName + ", Pages:" + job.TotalPages.ToString() + ", Result:" + fileJob.Result.ToString());
                        // Update writes the totals and joined strings onto the row inserted
                        // earlier. Commit then makes the job, documents and recipients visible
                        // together.
                        db.Update(job);
                        db.Commit();
                        rc = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the in-memory job is marked completed, with the exception message
                // as its error, for the RESULT file written below.
                rc = false;
                Log.Fatal("saveNewRecord Error:" + ex.Message);
                job.JobSubmissionError = ex.Message;
                job.Completed = true;
                job.CreationTime = (long)FaxServiceConversion.ConvertToUnixTimestamp(DateTime.Now);
                job.CompletionTime = (long)FaxServiceConversion.ConvertToUnixTimestamp(DateTime.Now);
                if (fileJob != null)
                {
                    if (fileJob.Result)
                    {
                        Log.Fatal("generate saveNewRecord Error(fileJob):" + ex.Message);
                        // generateSentLogFile reads the database only when JobSubmissionError is
                        // empty. It has just been set to the exception message, so no connection
                        // is passed.
                        generateSentLogFile(null, Path.Combine(watchedFolderPath, fileName), job);
                    }
                    // Attachments flagged Delete are removed even though the job failed, but only
                    // those that still resolve inside the watched folder.
                    if (fileJob.Attachment != null)
                    {
                        foreach (FileFaxDocument attachment in fileJob.Attachment)
                        {
                            if (attachment.Delete)
                            {
                                string attachmentPath = getPathInFolder(watchedFolderPath, attachment.Path);
                                if (attachmentPath != null && File.Exists(attachmentPath))
                                {
                                    File.Delete(attachmentPath);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no parsed job there is no Result flag to consult, so this branch always
                    // writes a RESULT file.
                    if (isProcessingJson)
                    {
                        job.JobSubmissionError = "Invalid Syntax";
                    }
                    Log.Fatal("generate saveNewRecord Error:" + ex.Message);
                    generateSentLogFile(null, Path.Combine(watchedFolderPath, fileName), job);
                }
                // The job file is deleted on every failure path, so processingFaxFile does not
                // pick it up again.
                File.Delete(Path.Combine(watchedFolderPath, fileName));
            }
            return rc;
        }

        /// <summary>
        /// Resolves relativePath against folder and returns the full path only if it stays inside
        /// that folder; otherwise it returns null. The folder gets a trailing separator first, so
        /// C:\Fax2\a.pdf does not pass as inside C:\Fax. With folder C:\Fax, "sub\a.pdf" gives
        /// C:\Fax\sub\a.pdf, while "..\a.pdf" gives C:\a.pdf and so null. A rooted relativePath
        /// replaces the folder in Path.Combine and is checked the same way. The prefix test ignores
        /// case, and an empty folder means the current directory.
        /// </summary>
        private static string getPathInFolder(string folder, string relativePath)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        /// <summary>
        /// Creates a job for a PDF named like FAX={number}.pdf dropped in a non-Desktop folder. The
        /// job has one document and one recipient taken from the file name. Result is set, so a
        /// RESULT file is written later, and isAttachFile is set, so later cleanup treats the PDF
        /// itself as the job file. On failure a RESULT file is written with the error and the PDF
        /// is deleted.
        /// </summary>
        public static async Task<bool> saveNewRecordEx(string watchedFolderName, string watchedFolderPath, string fileName, string faxNo)
        {
            bool rc = true;
            FaxJob job = new FaxJob();
            try
            {
                Log.Info("Start saveNewRecordEx");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("saveNewRecordEx getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        int totalPages = 0;
                        job.ID = 0;
                        job.credits = decimal.Zero;
                        job.WatchedFolderName = watchedFolderName;
                        job.WatchedFolderPath = watchedFolderPath;
                        db.BeginTransaction();
                        db.Insert(job);
                        Collection<FaxDocument> faxDocList = new Collection<FaxDocument>();
                        FaxDocument faxDocument = new FaxDocument();
                        faxDocument.generateUID();
                        faxDocument.JobID = job.ID;
                        // The stored document path is the PROCESSING name that the caller renames
                        // the PDF to after this method succeeds. The page count below reads the
                        // PDF under its current name, and SubmitJob's existence check depends on
                        // that rename.
                        faxDocument.Path = Path.Combine(watchedFolderPath, Path.GetFileNameWithoutExtension(fileName) + "." + processExtension);
                        faxDocument.Name = fileName;
                        faxDocument.Page = getNumberOfPdfPages(Path.Combine(watchedFolderPath, fileName));
                        // Delete is set so cleanupAttachmentFile removes the renamed PDF if the
                        // submission fails.
                        faxDocument.Delete = true;
                        Log.Info("FaxFile:" + fileName + ", Pages:" + faxDocument.Page.ToString());
                        Log.Info("faxDocument Name:" + fileName + ", Path:" + faxDocument.Path);
                        if (faxDocument.Page > 0)
                        {
                            totalPages += faxDocument.Page;
                        }
                        db.Insert(faxDocument);
                        job.AllFaxFile += fileName;
                        faxDocList.Add(faxDocument);
                        ICollection<FaxRecipients> faxRecipientList = new Collection<FaxRecipients>();
                        FaxRecipients faxRecipient = new FaxRecipients();
                        faxRecipient.generateUID();
                        faxRecipient.Name = "";
                        if (faxNo.StartsWith("+"))
                        {
                            faxRecipient.FaxNumber = faxNo;
                        }
                        else
                        {
                            faxRecipient.FaxNumber = FaxCountryEntry + faxNo;
                        }
                        faxRecipient.JobID = job.ID;
                        // As in saveNewRecord, the parser is loaded before the rate lookup.
                        loadPriceDataFromClient();
                        // Same lookup as in saveNewRecord: the first entry whose prefix begins the
                        // prefixed number wins, and a number with no match keeps the default Rate.
                        PrefixCreditEntry creditEntry = faxNumberParser.PrefixCreditEntryListOrderByPrefixDescending.FirstOrDefault(v => faxRecipient.FaxNumber.StartsWith(v.prefix));
                        if (creditEntry != null)
                        {
                            faxRecipient.Rate = creditEntry.creditEntry.getCredits();
                        }
                        Log.Info("FaxNumber:" + faxRecipient.FaxNumber + ", Name:" + faxRecipient.Name);
                        db.Insert(faxRecipient);
                        faxRecipientList.Add(faxRecipient);
                        // AllFaxNo keeps the number as taken from the file name, without the
                        // FaxCountryEntry prefix added to the recipient row.
                        job.AllFaxNo = faxNo;
                        job.AllFaxName = "";
                        job.RecipientCount = faxRecipientList.Count;
                        decimal totalCredits = default(decimal);
                        // There is only one recipient, so this is rate × pages; for example, a
                        // 5-page PDF at rate 2 gives 10 credits.
                        foreach (FaxRecipients recipient in faxRecipientList)
                        {
                            totalCredits += recipient.Rate * totalPages;
                        }
                        job.credits = totalCredits;
                        job.FileName = fileName;
                        job.Result = true;
                        job.TotalPages = totalPages;
                        job.isAttachFile = true;
                        job.CreationTime = (long)FaxServiceConversion.ConvertToUnixTimestamp(DateTime.Now);
                        job.Completed = false;
                        job.NotExist = false;
                        Log.Info("saveNewRecordEx job id:" + job.ID.ToString() + ", Directory:" + watchedFolderPath + ", Path:" + fileName + ", Pages:" + job.TotalPages.ToString());
                        db.Update(job);
                        db.Commit();
                        rc = true;
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("saveNewRecordEx Error:" + ex.Message);
                job.JobSubmissionError = ex.Message;
                job.Completed = true;
                job.CreationTime = (long)FaxServiceConversion.ConvertToUnixTimestamp(DateTime.Now);
                job.CompletionTime = (long)FaxServiceConversion.ConvertToUnixTimestamp(DateTime.Now);
                Log.Fatal("generate saveNewRecordEx Error:" + ex.Message);
                generateSentLogFile(null, Path.Combine(watchedFolderPath, fileName), job);
                File.Delete(Path.Combine(watchedFolderPath, fileName));
            }
            return rc;
        }

        /// <summary>
        /// Validates a stored job, sends it to the server and records the outcome. Checks run in
        /// order: recipient numbers (when a parser exists), cover page, then attachment files. If
        /// all pass, the job is submitted, and a success stores the job UID, reference and
        /// estimated completion time. Any failure marks the job and its recipients finished with
        /// status ERROR, writes a RESULT file when requested, removes flagged attachments and
        /// deletes the PROCESSING file. A user-load failure or a job ID of 0 leaves everything
        /// untouched.
        /// </summary>
        public static async Task<bool> SubmitJob(FaxJob job, ICollection<FaxDocument> faxDocList, ICollection<FaxRecipients> faxRecipientList)
        {
            bool rc = true;
            try
            {
                Log.Info("Start submitJob");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("submitJob getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        if (job.ID > 0)
                        {
                            // A job with no recipients skips number validation and goes straight
                            // on to the cover page and file checks.
                            if (faxRecipientList.Count > 0)
                            {
                                string invalidNumbers = "";
                                foreach (FaxRecipients recipient in faxRecipientList)
                                {
                                    Log.Fatal("Check faxno: " + recipient.FaxNumber);
                                    if (faxNumberParser != null)
                                    {
                                        // Each number is split into country and local parts.
                                        // Invalid ones are collected; valid ones are rewritten in
                                        // memory to the parser's international form, which is what
                                        // gets submitted.
                                        ParseCountryAndFaxNumberResult parseResult = faxNumberParser.SeparateFullFaxNumberCountryAndFaxNumber(recipient.FaxNumber);
                                        if (!parseResult.isFaxNumberValid())
                                        {
                                            // Invalid numbers are quoted back to back with no
                                            // separator, for example '123''456'.
                                            invalidNumbers = invalidNumbers + "'" + recipient.FaxNumber + "'";
                                        }
                                        else
                                        {
                                            string internationalNumber = parseResult.getInternationalFaxNumber();
                                            if (recipient.FaxNumber != internationalNumber)
                                            {
                                                // The rewritten number is sent with the submission.
                                                // Recipient rows are written back to the database
                                                // only on the failure path further down.
                                                recipient.FaxNumber = internationalNumber;
                                            }
                                        }
                                    }
                                }
                                if (invalidNumbers.Length > 0)
                                {
                                    rc = false;
                                    job.JobSubmissionError = "Invalid recipient fax number: " + invalidNumbers;
                                    Log.Fatal("Invalid recipient fax number: " + invalidNumbers);
                                }
                            }
                            // Checked only when the number check found no error. Every CoverPage
                            // row is loaded and matched by exact, case-sensitive ID.
                            if (job.JobSubmissionError.Length == 0 && job.CoverPageId.Length > 0)
                            {
                                if (db.Table<CoverPage>().Select(p => p).ToList().FirstOrDefault(p => p.CoverPageID.Equals(job.CoverPageId)) == null)
                                {
                                    rc = false;
                                    job.JobSubmissionError = "Invalid Cover Page: " + job.CoverPageId;
                                    Log.Fatal("Invalid Cover Page: " + job.CoverPageId);
                                }
                            }
                            // This check runs even after an earlier error, and a missing file
                            // replaces that earlier error text. The loop stops at the first
                            // missing file.
                            if (faxDocList.Count > 0)
                            {
                                foreach (FaxDocument faxDocument in faxDocList)
                                {
                                    // Paths were stored as full paths when the job was created, so
                                    // this check does not depend on the current directory.
                                    if (!File.Exists(faxDocument.Path))
                                    {
                                        rc = false;
                                        job.JobSubmissionError = "Cannot locate pdf file: " + faxDocument.Path;
                                        Log.Fatal("Cannot locate pdf file: " + faxDocument.Path);
                                        break;
                                    }
                                }
                            }
                            // Submission happens only when every check has left JobSubmissionError
                            // empty.
                            if (job.JobSubmissionError.Length == 0)
                            {
                                // The final argument is 1 when the job has a cover page and 0
                                // otherwise.
                                ZenbeRexWebResponseSubmitJob response = await ZenbeRexWeb.submitJob(job.WatchedFolderPath, deviceUser.UserUID, platfromType, "", job, faxDocList, faxRecipientList, priceVersion, job.CoverPageFrom, job.CoverPageSubject, job.CoverPageBody, job.CoverPageId, job.CoverPageId.Length > 0 ? 1 : 0);
                                // The transport-level error on ZenbeRexWeb is checked before the
                                // response. In that case rc is false but JobSubmissionError stays
                                // empty.
                                if (ZenbeRexWeb.Error.Length > 0)
                                {
                                    rc = false;
                                    Log.Info("submit job error:" + ZenbeRexWeb.Error);
                                }
                                else if (response != null)
                                {
                                    // Any non-null response marks the job as uploaded. Together
                                    // with Completed, this flag decides whether
                                    // processingSubmitedFaxRecord polls the job.
                                    job.UploadtoServer = true;
                                    if (response.Success)
                                    {
                                        Log.Info("SubmitJob Success:" + response.Data.JobUID + "," + response.Data.JobRefNo);
                                        job.JobUID = response.Data.JobUID;
                                        job.JobRefNo = response.Data.JobRefNo;
                                        // The server's estimate is provisional; UpdateOneJob later
                                        // raises CompletionTime to the latest recipient end time.
                                        job.CompletionTime = response.Data.EstimatedCompletionTime;
                                        rc = true;
                                        if (response.Data.Quota != null)
                                        {
                                            // A quota included in the submit response replaces the
                                            // cached quota at once.
                                            updateQuota(response.Data.Quota);
                                        }
                                    }
                                    else if (response.Errors != null && response.Errors.Count > 0)
                                    {
                                        rc = false;
                                        job.JobSubmissionError = response.Errors[0].Message;
                                        Log.Fatal("submit job Error(1):" + response.Errors[0].Message);
                                    }
                                    else
                                    {
                                        rc = false;
                                        job.JobSubmissionError = "Unknown Error (Server)";
                                        Log.Fatal("submit job Error(2):" + job.JobSubmissionError);
                                    }
                                }
                                else
                                {
                                    rc = false;
                                    job.JobSubmissionError = "Unknown Error";
                                    Log.Fatal("submit job Error(0): Unknown error");
                                }
                            }
                            // Job and recipient updates go into one transaction. On failure the
                            // job is completed with CompletionTime equal to CreationTime, and each
                            // recipient is set to ERROR with that same time as EndOn.
                            db.BeginTransaction();
                            if (!rc)
                            {
                                job.Completed = true;
                                job.CompletionTime = job.CreationTime;
                                Log.Info("Handle Submit job Error");
                                foreach (FaxRecipients recipient in faxRecipientList)
                                {
                                    recipient.Status = "ERROR";
                                    recipient.EndOn = job.CreationTime;
                                    db.Update(recipient);
                                }
                            }
                            db.Update(job);
                            db.Commit();
                            // With the PROCESSING file deleted and the job marked completed, a
                            // failed job is neither rescanned nor polled again.
                            if (!rc)
                            {
                                if (job.Result)
                                {
                                    // The RESULT file sits beside the original job file name. db
                                    // is passed so the recipients' ERROR rows are listed when no
                                    // error text was set, as happens after a transport error.
                                    generateSentLogFile(db, Path.Combine(job.WatchedFolderPath, job.FileName), job);
                                }
                                // cleanupAttachmentFile removes documents flagged Delete; for a
                                // FAX={...} job, that is the renamed PDF itself.
                                cleanupAttachmentFile(db, Path.Combine(job.WatchedFolderPath, job.FileName), job, false);
                                File.Delete(Path.ChangeExtension(Path.Combine(job.WatchedFolderPath, job.FileName), processExtension));
                            }
                        }
                        else
                        {
                            Log.Fatal("submitJob JOBID is 0");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rc = false;
                Log.Fatal("submitJob Error:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Opens the PDF read-only with PdfSharp and returns its page count. It returns 0 when the
        /// file is missing, unreadable or not a PDF; the error is logged, not thrown.
        /// </summary>
        public static int getNumberOfPdfPages(string pathDocument)
        {
            int pageCount = 0;
            try
            {
                PdfDocument document = PdfReader.Open(pathDocument, PdfDocumentOpenMode.ReadOnly);
                pageCount = document.PageCount;
                document.Close();
            }
            catch (Exception ex)
            {
                Log.Fatal("getNumberOfPdfPages Error:" + ex.Message);
            }
            return pageCount;
        }

        /// <summary>
        /// Counts the jobs in flight: those that have a server job UID, are uploaded and are not
        /// completed. hasBulk is set if any of them is marked bulk. recipients counts all recipient
        /// rows of those jobs, using the same job filter in a subquery.
        /// </summary>
        public static ProcessingFax getProcessingFaxCount()
        {
            ProcessingFax processingFax = new ProcessingFax();
            using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
            {
                // Same filter as processingSubmitedFaxRecord's job query, so these counts cover
                // exactly the jobs that get polled.
                List<FaxJob> jobList = db.Query<FaxJob>("SELECT * FROM FaxJob where not(jobuid ISNULL) and completed=0 and uploadtoserver=1").ToList();
                processingFax.jobs = jobList.Count;
                foreach (FaxJob job in jobList)
                {
                    if (job.isBulk)
                    {
                        processingFax.hasBulk = true;
                        break;
                    }
                }
                List<FaxRecipients> recipientList = db.Query<FaxRecipients>("SELECT * FROM FaxRecipients WHERE jobid in (SELECT id FROM FaxJob where not(jobuid ISNULL) and completed=0 and uploadtoserver=1)").ToList();
                processingFax.recipients = recipientList.Count;
            }
            return processingFax;
        }

        public static ConcurrentDictionary<string, string> getWorkDirectoryList()
        {
            return workingDirList;
        }

        /// <summary>
        /// Scans every watched folder for new work: job files (*.EFJ) first, then FAX={...}.pdf
        /// files in non-Desktop folders, oldest-created first within each group. A file is skipped
        /// if its PROCESSING sibling exists, or if it was created or last written within the past 5
        /// seconds; that leaves files still being written for a later pass. A file that the save
        /// method leaves in place, for example when the user cannot be loaded, is tried again next
        /// pass. Any exception ends the whole pass, including folders not yet scanned.
        /// </summary>
        public static async Task processingFaxFile()
        {
            try
            {
                foreach (KeyValuePair<string, string> workingDir in workingDirList)
                {
                    string workingDirName = workingDir.Key;
                    string workingDirPath = workingDir.Value;
                    DirectoryInfo info = new DirectoryInfo(workingDirPath);
                    // Cut-off five seconds before now; both LastWriteTime and CreationTime must be
                    // older than this.
                    DateTime currentTime = DateTime.Now.AddSeconds(-5);
                    // Sorting by CreationTime stores jobs in the order their files appeared.
                    FileInfo[] jobFiles = info.GetFiles("*." + jobExtension).OrderBy(p => p.CreationTime).ToArray();
                    foreach (FileInfo file in jobFiles)
                    {
                        if (File.Exists(Path.ChangeExtension(file.FullName, processExtension)))
                        {
                            Log.Info("FaxFile Exist:" + file.FullName);
                        }
                        else if (file.LastWriteTime.CompareTo(currentTime) < 0)
                        {
                            if (file.CreationTime.CompareTo(currentTime) < 0)
                            {
                                Log.Info("FaxFile:" + file.FullName);
                                StreamReader reader = file.OpenText();
                                string content = reader.ReadToEnd();
                                reader.Close();
                                if (await saveNewRecord(workingDirName, workingDirPath, file.Name, content))
                                {
                                    // Renaming after the commit keeps the job file from being
                                    // stored twice. For an EFJ file, the PROCESSING file is the
                                    // job file itself and is deleted when the job ends.
                                    file.MoveTo(Path.ChangeExtension(file.FullName, processExtension));
                                }
                            }
                        }
                    }
                    if (workingDirName.CompareTo(Desktop) != 0)
                    {
                        // The pattern matches names starting with "FAX={" and ending in .pdf; the
                        // Desktop folder is excluded from this scan.
                        FileInfo[] attachFiles = info.GetFiles("FAX={*.pdf").OrderBy(p => p.CreationTime).ToArray();
                        foreach (FileInfo file in attachFiles)
                        {
                            if (File.Exists(Path.ChangeExtension(file.FullName, processExtension)))
                            {
                                Log.Info("FaxFile Attach Exist:" + file.FullName);
                            }
                            else if (file.LastWriteTime.CompareTo(currentTime) < 0)
                            {
                                if (file.CreationTime.CompareTo(currentTime) < 0)
                                {
                                    Log.Info("Attach FaxFile:" + file.FullName);
                                    // Takes the text between '{' and the next '}', so
                                    // "FAX={12345678}.pdf" gives "12345678". If no '}' follows, or
                                    // it comes right after '{' (endIndex 0), the rest of the name
                                    // is kept, so "FAX={}.pdf" gives "}.pdf".
                                    string faxNo = file.Name.Substring(file.Name.IndexOf('{') + 1);
                                    int endIndex = faxNo.IndexOf('}');
                                    if (endIndex > 0)
                                    {
                                        faxNo = faxNo.Substring(0, endIndex);
                                    }
                                    Log.Info("Attach FaxNo:" + faxNo);
                                    if (await saveNewRecordEx(workingDirName, workingDirPath, file.Name, faxNo))
                                    {
                                        // After the rename, the stored document path, which
                                        // already names the PROCESSING file, points at the PDF.
                                        file.MoveTo(Path.ChangeExtension(file.FullName, processExtension));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("processingFaxFile Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Submits pending jobs (no job UID, not completed, not uploaded) in ID order while server
        /// load stays within limits. Nothing is submitted when in-flight jobs or recipients already
        /// exceed the thresholds. Each candidate may be marked bulk, price data is refreshed, and
        /// SubmitJob is called. Successful submissions add to the running counts, and the loop
        /// stops once either threshold is reached; failed submissions do not count.
        /// </summary>
        public static async Task processingUnSubmitFaxRecord()
        {
            try
            {
                bool updatePrice = false;
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    ProcessingFax processingFax = getProcessingFaxCount();
                    // Uses <=, so with default thresholds of 10 a pass still runs at exactly 10
                    // jobs in flight and stops after its first successful submission.
                    if (processingFax.jobs <= SubmitJobsThreshold() && processingFax.recipients <= SubmitRecipientsThreshold())
                    {
                        // At most SubmitJobsThreshold candidates are read, oldest ID first.
                        List<FaxJob> jobList = db.Query<FaxJob>("SELECT * FROM FaxJob where jobuid ISNULL and completed=0 and uploadtoserver=0 Order By ID limit " + SubmitJobsThreshold().ToString()).ToList();
                        foreach (FaxJob job in jobList)
                        {
                            // Recounted for each candidate, so jobs submitted or completed
                            // meanwhile are reflected before the bulk checks.
                            processingFax = getProcessingFaxCount();
                            Log.Info("processingUnSubmitFaxRecord:" + job.ID.ToString() + "," + job.CreationTime.ToString());
                            List<FaxDocument> docList = db.Query<FaxDocument>(string.Format("SELECT * FROM FaxDocument where jobid={0}", job.ID)).ToList();
                            List<FaxRecipients> recipientList = db.Query<FaxRecipients>(string.Format("SELECT * FROM FaxRecipients where jobid={0}", job.ID)).ToList();
                            // A job is marked bulk, and saved at once, in three cases: any
                            // in-flight job is already bulk; in-flight jobs plus this one reach
                            // PendingJobsBulk; or in-flight recipients plus this job's reach
                            // PendingRecipientsBulk. Once a job is marked, the later checks are
                            // skipped.
                            if (processingFax.hasBulk)
                            {
                                job.isBulk = true;
                                db.InsertOrReplace(job);
                                Log.Info("Mark Job to Bulk(Previous Record)");
                            }
                            if (!job.isBulk && processingFax.jobs + 1 >= PendingJobsBulk())
                            {
                                job.isBulk = true;
                                db.InsertOrReplace(job);
                                Log.Info("Mark Job to Bulk(Job):" + processingFax.jobs.ToString() + "(" + PendingJobsBulk().ToString() + ")");
                            }
                            if (!job.isBulk && processingFax.recipients + recipientList.Count >= PendingRecipientsBulk())
                            {
                                job.isBulk = true;
                                db.InsertOrReplace(job);
                                Log.Info("Mark Job to Bulk(recipients):" + processingFax.recipients.ToString() + ", " + recipientList.Count.ToString() + "(" + PendingRecipientsBulk().ToString() + ")");
                            }
                            // Price data is refreshed before submitting. A failure is only logged,
                            // and the job is still submitted with whatever price version is held.
                            if (!updatePrice)
                            {
                                if (!await getPrice())
                                {
                                    Log.Info("submit job get price error!");
                                }
                            }
                            // A failed SubmitJob has already marked the job completed, unless the
                            // user could not be loaded; in that case the job stays pending for the
                            // next pass.
                            if (await SubmitJob(job, docList, recipientList))
                            {
                                processingFax.jobs++;
                                processingFax.recipients += recipientList.Count;
                                Log.Info("processingUnSubmitFaxRecord current:" + processingFax.jobs.ToString() + "," + processingFax.recipients.ToString());
                                // Example with both thresholds at 10: 8 jobs and 6 recipients are
                                // in flight, and this job succeeds with 3 recipients, giving 9 and
                                // 9, so the loop continues. The next success brings jobs to 10 and
                                // ends the pass.
                                if (processingFax.jobs >= SubmitJobsThreshold() || processingFax.recipients >= SubmitRecipientsThreshold())
                                {
                                    break;
                                }
                            }
                            Log.Info("processingUnSubmitFaxRecord next");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("processingUnSubmitFaxRecord Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Polls the server for every in-flight job and applies the results through UpdateOneJob.
        /// Jobs are added to a batch until the running recipient total exceeds 100, and then the
        /// batch is sent. Example: jobs with 60, 50 and 20 recipients send the first two (110)
        /// together and the last (20) alone after the loop. The quota is refreshed once per batch
        /// when any job in it finished with failed recipients.
        /// </summary>
        public static async Task processingSubmitedFaxRecord()
        {
            try
            {
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    List<FaxJob> jobList = db.Query<FaxJob>("SELECT * FROM FaxJob where not(jobuid ISNULL) and completed=0 and uploadtoserver=1").ToList();
                    if (jobList.Count > 0)
                    {
                        Log.Info("Total Query Jobs Count:" + jobList.Count.ToString());
                        int recipientCount = 0;
                        List<FaxJob> queryJobs = new List<FaxJob>();
                        foreach (FaxJob job in jobList)
                        {
                            recipientCount += job.RecipientCount;
                            queryJobs.Add(job);
                            if (recipientCount > 100)
                            {
                                Log.Info("Query Jobs Count:" + queryJobs.Count.ToString() + "," + recipientCount.ToString());
                                EFWebResponseQueryJob response = await ZenbeRexWeb.queryJobs(deviceUser.UserUID, queryJobs);
                                // A null response throws here, and the outer catch ends the pass,
                                // leaving later batches for the next run.
                                if (response.Success)
                                {
                                    bool refreshQuota = false;
                                    // Only jobs the server returns are updated; jobs missing from
                                    // the response stay in flight and are queried again later.
                                    foreach (KeyValuePair<string, QueryJobDataJob> qjob in response.Data.Jobs)
                                    {
                                        try
                                        {
                                            // First throws when the server returns a UID not in
                                            // this batch; the per-job catch logs it and moves on
                                            // to the next entry.
                                            FaxJob faxJob = queryJobs.First(x => x.JobUID == qjob.Key);
                                            if (UpdateOneJob(db, faxJob, qjob.Value))
                                            {
                                                refreshQuota = true;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Fatal("processingSubmitedFaxRecord Error:" + ex.Message);
                                        }
                                    }
                                    if (refreshQuota)
                                    {
                                        await getUserQuota();
                                    }
                                }
                                // The counters reset after each query whether or not it succeeded.
                                // Jobs in an unsuccessful batch stay in flight and are queried on
                                // a later pass.
                                recipientCount = 0;
                                queryJobs.Clear();
                            }
                        }
                        // Sends the remaining jobs, whose recipients did not exceed 100 in total.
                        if (queryJobs.Count > 0)
                        {
                            Log.Info("Last Query Jobs Count:" + queryJobs.Count.ToString() + "," + recipientCount.ToString());
                            EFWebResponseQueryJob response = await ZenbeRexWeb.queryJobs(deviceUser.UserUID, queryJobs);
                            if (response.Success)
                            {
                                bool refreshQuota = false;
                                foreach (KeyValuePair<string, QueryJobDataJob> qjob in response.Data.Jobs)
                                {
                                    try
                                    {
                                        FaxJob faxJob = queryJobs.First(x => x.JobUID == qjob.Key);
                                        if (UpdateOneJob(db, faxJob, qjob.Value))
                                        {
                                            refreshQuota = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Fatal("processingSubmitedFaxRecord Error:" + ex.Message);
                                    }
                                }
                                if (refreshQuota)
                                {
                                    await getUserQuota();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("processingSubmitedFaxRecord Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Purges jobs whose CreationTime, read as Unix seconds, is at least PurgeDataPeriod days
        /// old, skipping the Desktop folder. Each purged job loses its recipient rows and then its
        /// job row. Jobs built from job files rather than FAX={...} PDFs also lose their document
        /// rows and files. Example: with PurgeDataPeriod 90 the cut-off is DATETIME('now', '-90
        /// days'), and SQLite's 'now' is UTC.
        /// </summary>
        public static async Task processingCleanUpFaxRecord()
        {
            try
            {
                using (SQLite.SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    List<FaxJob> purgeJobList = db.Query<FaxJob>("SELECT * FROM FaxJob Where datetime(creationtime, 'unixepoch') <= DATETIME('now', '-" + PurgeDataPeriod.ToString() + " days') AND watchedfoldername != '" + Desktop + "'").ToList();
                    if (purgeJobList.Count > 0)
                    {
                        Log.Info($"processingCleanUpFaxRecord Delete FaxJob count: {purgeJobList.Count} PurgeDataPeriod: {PurgeDataPeriod}");
                    }
                    // Row deletions for all purged jobs share one transaction committed after the
                    // loop. File deletions inside cleanupAttachmentFile take effect immediately.
                    db.BeginTransaction();

                    foreach (FaxJob rec in purgeJobList)
                    {
                        Log.Info($"Delete FaxJob Id: {rec.ID}");
                        foreach (FaxRecipients recipient in db.Table<FaxRecipients>().Select(p => p).Where(x => x.JobID == rec.ID).ToList())
                        {
                            db.Delete<FaxRecipients>(recipient.UID);
                        }
                        // isDelete true makes cleanupAttachmentFile delete every document file and
                        // row of the job, not only those flagged Delete.
                        if (!rec.isAttachFile)
                        {
                            cleanupAttachmentFile(db, Path.Combine(rec.WatchedFolderPath, rec.FileName), rec, true);
                        }

                        db.Delete<FaxJob>(rec.ID);
                        Log.Info($"processingCleanUpFaxRecord Delete FaxJob Id: {rec.ID}");
                    }
                    db.Commit();
                }
            }
            catch (Exception ex)
            {
                Log.Fatal($"processingSubmitedFaxRecord Error:{ex.Message}");
            }
        }

        /// <summary>
        /// Applies one server job record to the local job and returns true when the caller should
        /// refresh the quota. A job the server does not know is marked NotExist and takes the
        /// server's Completed flag. A running job only has newer recipient data copied. A completed
        /// job is also counted, finalized, reported and cleaned up. Recipient data is copied only
        /// when the server's Version is greater than the stored one, so an older snapshot never
        /// overwrites a newer one.
        /// </summary>
        private static bool UpdateOneJob(SQLiteConnection db, FaxJob faxJob, QueryJobDataJob job)
        {
            bool refreshQuota = false;
            if (!job.NotExist)
            {
                if (job.Completed)
                {
                    Log.Info("updateonejob job key " + faxJob.ID.ToString());
                    List<FaxRecipients> recipientList = db.Table<FaxRecipients>().Select(p => p).Where(x => x.JobID == faxJob.ID).ToList();
                    Log.Info("updateonejob recipient count = " + recipientList.Count.ToString());
                    long lastEndOn = 0L;
                    int sentCount = 0;
                    // sentCount counts each returned recipient found locally with status SENT,
                    // whether or not its version is newer.
                    foreach (KeyValuePair<string, QueryJobDataJobRecipient> recipient in job.Recipients)
                    {
                        Log.Info("updateonejob recipient " + recipient.Key);
                        // Server recipients are matched to local rows by UID; those with no local
                        // row are ignored and not counted.
                        FaxRecipients faxRecipient = recipientList.Where(r => r.UID == recipient.Key).FirstOrDefault();
                        if (faxRecipient != null)
                        {
                            Log.Info("updateonejob recipient found");
                            Log.Info("updateonejob recipient version " + recipient.Value.Version.ToString());
                            Log.Info("updateonejob recipient db version " + faxRecipient.Version.ToString());
                            Log.Info("updateonejob recipient status " + recipient.Value.Status);
                            if (recipient.Value.Status.Equals("SENT"))
                            {
                                sentCount++;
                            }
                            if (faxRecipient.Version < recipient.Value.Version)
                            {
                                faxRecipient.Version = recipient.Value.Version;
                                faxRecipient.Status = recipient.Value.Status;
                                faxRecipient.Error = recipient.Value.Error;
                                faxRecipient.Completed = recipient.Value.Completed;
                                if (recipient.Value.SentLog != null)
                                {
                                    faxRecipient.DevicePort = recipient.Value.SentLog.DevicePort;
                                    faxRecipient.PagesSent = recipient.Value.SentLog.PagesSent;
                                    faxRecipient.StartOn = recipient.Value.SentLog.StartOn;
                                    faxRecipient.EndOn = recipient.Value.SentLog.EndOn;
                                    faxRecipient.TransTime = recipient.Value.SentLog.TransTime;
                                    faxRecipient.RetryCount = recipient.Value.SentLog.RetryCount;
                                    faxRecipient.RetryDetails = recipient.Value.SentLog.RetryDetails;
                                    faxRecipient.CSID = recipient.Value.SentLog.CSID;
                                    // lastEndOn tracks the latest EndOn among the recipients
                                    // updated in this call.
                                    if (lastEndOn < recipient.Value.SentLog.EndOn)
                                    {
                                        lastEndOn = recipient.Value.SentLog.EndOn;
                                    }
                                }
                                db.Update(faxRecipient);
                                Log.Info("updateonejob recipient updated");
                            }
                        }
                    }
                    // Example: three local recipients with two reported SENT gives
                    // FailedRecipients 1, leaves Success unset and returns true to refresh the
                    // quota. All three SENT sets Success and returns false.
                    if (sentCount == recipientList.Count)
                    {
                        faxJob.Success = true;
                        Log.Info("updateonejob recipient mark job as success");
                    }
                    else
                    {
                        refreshQuota = true;
                        Log.Info("updateonejob recipient mark some job fail and refresh quota");
                    }
                    faxJob.FailedRecipients = recipientList.Count - sentCount;
                    // CompletionTime only moves later: from the server estimate stored at
                    // submission to the latest recipient end time.
                    if (faxJob.CompletionTime < lastEndOn)
                    {
                        faxJob.CompletionTime = lastEndOn;
                    }
                    // The row is updated before the RESULT file is written, and the file uses the
                    // final CompletionTime set just above.
                    faxJob.Completed = true;
                    db.Update(faxJob);
                    // generateSentLogFile reads the recipient rows just updated above through the
                    // same connection.
                    if (faxJob.Result)
                    {
                        generateSentLogFile(db, Path.Combine(faxJob.WatchedFolderPath, faxJob.FileName), faxJob);
                    }
                    // Documents of job-file jobs are cleaned up here. For a FAX={...} job, the PDF
                    // is the PROCESSING file and is removed by the delete below.
                    if (!faxJob.isAttachFile)
                    {
                        cleanupAttachmentFile(db, Path.Combine(faxJob.WatchedFolderPath, faxJob.FileName), faxJob, false);
                    }
                    File.Delete(Path.ChangeExtension(Path.Combine(faxJob.WatchedFolderPath, faxJob.FileName), processExtension));
                }
                else
                {
                    Log.Info("updateonejob1 job key " + faxJob.ID.ToString());
                    List<FaxRecipients> recipientList = db.Table<FaxRecipients>().Select(p => p).Where(x => x.JobID == faxJob.ID).ToList();
                    foreach (KeyValuePair<string, QueryJobDataJobRecipient> recipient in job.Recipients)
                    {
                        Log.Info("updateonejob1 recipient " + recipient.Key);
                        FaxRecipients faxRecipient = recipientList.Where(r => r.UID == recipient.Key).FirstOrDefault();
                        if (faxRecipient != null)
                        {
                            Log.Info("updateonejob1 recipient found ");
                            Log.Info("updateonejob1 recipient version " + recipient.Value.Version.ToString());
                            Log.Info("updateonejob1 recipient db version " + faxRecipient.Version.ToString());
                            if (faxRecipient.Version < recipient.Value.Version)
                            {
                                faxRecipient.Version = recipient.Value.Version;
                                faxRecipient.Status = recipient.Value.Status;
                                faxRecipient.Error = recipient.Value.Error;
                                faxRecipient.Completed = recipient.Value.Completed;
                                if (recipient.Value.SentLog != null)
                                {
                                    faxRecipient.DevicePort = recipient.Value.SentLog.DevicePort;
                                    faxRecipient.PagesSent = recipient.Value.SentLog.PagesSent;
                                    faxRecipient.StartOn = recipient.Value.SentLog.StartOn;
                                    faxRecipient.EndOn = recipient.Value.SentLog.EndOn;
                                    faxRecipient.TransTime = recipient.Value.SentLog.TransTime;
                                    faxRecipient.RetryCount = recipient.Value.SentLog.RetryCount;
                                    faxRecipient.RetryDetails = recipient.Value.SentLog.RetryDetails;
                                    faxRecipient.CSID = recipient.Value.SentLog.CSID;
                                }
                                db.Update(faxRecipient);
                                Log.Info("updateonejob1 recipient updated ");
                            }
                        }
                    }
                }
            }
            else
            {
                // If the server reports the unknown job as not completed, it stays in the
                // in-flight query (completed=0) and is polled again on later passes.
                faxJob.Completed = job.Completed;
                faxJob.NotExist = true;
                db.Update(faxJob);
            }
            return refreshQuota;
        }

        /// <summary>
        /// Writes the job's outcome as JSON to the job file's path with the RESULT extension. Start
        /// and end come from the job's Unix timestamps. Recipients are listed from the database
        /// only when the job has no submission error, so db may be null whenever an error is set.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        public static void generateSentLogFile(SQLiteConnection db, string path, FaxJob job)
        {
            try
            {
                FileFaxResult faxResult = new FileFaxResult();
                faxResult.Start = FaxServiceConversion.ConvertFromUnixTimestamp(job.CreationTime);
                faxResult.End = FaxServiceConversion.ConvertFromUnixTimestamp(job.CompletionTime);
                faxResult.RefNo = job.JobRefNo;
                faxResult.JobSubmissionError = job.JobSubmissionError;
                Log.Info("generateSentLogFile :" + faxResult.JobSubmissionError);
                if (job.JobSubmissionError.Length <= 0)
                {
                    List<FaxRecipients> recipientList = db.Table<FaxRecipients>().Select(p => p).Where(x => x.JobID == job.ID).ToList();
                    if (recipientList.Count > 0)
                    {
                        faxResult.Recipients = new List<FileFaxRecipientsSentLog>();
                        foreach (FaxRecipients recipient in recipientList)
                        {
                            FileFaxRecipientsSentLog sentLog = new FileFaxRecipientsSentLog();
                            sentLog.FaxNumber = recipient.FaxNumber;
                            sentLog.To = recipient.Name;
                            sentLog.Status = recipient.Status;
                            sentLog.CompletedTime = FaxServiceConversion.ConvertFromUnixTimestamp(recipient.EndOn);
                            sentLog.Error = recipient.Error;
                            sentLog.CSID = recipient.CSID;
                            sentLog.Duration = recipient.TransTime;
                            sentLog.PagesSent = recipient.PagesSent;
                            faxResult.Recipients.Add(sentLog);
                        }
                    }
                }
                // Dates are converted to UTC and written with millisecond precision, a literal T
                // and a trailing Z.
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ",
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc
                };
                string json = JsonConvert.SerializeObject(faxResult, settings);
                // append false truncates any earlier RESULT file for this job.
                using (StreamWriter writer = new StreamWriter(Path.ChangeExtension(path, resultExtension), false))
                {
                    // JSON escapes each backslash as two; this replace turns each pair back into
                    // one, so Windows paths appear as C:\Fax rather than C:\\Fax in the file.
                    writer.WriteLine(json.Replace("\\\\", "\\"));
                    Log.Info("generateSentLogFile outputFile:" + json);
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("generateSentLogFile Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Writes a plain-text profile with the app version, device details, user identity and two
        /// credit figures to the base directory, replacing any earlier file. The name and email
        /// lines appear only once userResult is loaded. Writing a string of two newlines with
        /// WriteLine leaves blank lines between sections.
        /// </summary>
        public static void generateProfileFile()
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, profileFileName), false))
                {
                    writer.WriteLine("Version: " + ZenbeRexWeb.AppVersion);
                    writer.WriteLine("Device: " + DeviceInfo.DeviceModel);
                    writer.WriteLine("OS Version: " + DeviceInfo.DeviceFamily + " " + DeviceInfo.OSVer);
                    writer.WriteLine("Unit: " + DeviceInfo.Id);
                    writer.WriteLine("\n\n");
                    writer.WriteLine("User ID: " + deviceUser.Username);
                    if (userResult != null)
                    {
                        writer.WriteLine("Username: " + userResult.UserSettings.FullName);
                        writer.WriteLine("Email: " + userResult.UserSettings.Email);
                    }
                    writer.WriteLine("\n\n");
                    writer.WriteLine("This Month Balance: " + userQuota.GiftCredits.ToString());
                    writer.WriteLine("Paid Pages: " + userQuota.PaidCredits.ToString());
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("generateSentLogFile Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Deletes the files of a job's documents: those flagged Delete always, and with isDelete
        /// true every document file plus its database row. Nothing happens when db is null.
        /// File.Delete raises no error for a file that is already gone, so a document that is both
        /// flagged and covered by isDelete passes through both calls. Any other error stops the
        /// loop and is logged.
        /// </summary>
        public static void cleanupAttachmentFile(SQLiteConnection db, string path, FaxJob job, bool isDelete = false)
        {
            try
            {
                if (db != null)
                {
                    // All document rows of the job are read, whatever their Delete flag.
                    List<FaxDocument> docList = db.Table<FaxDocument>().Select(p => p).Where(x => x.JobID == job.ID).ToList();
                    if (docList.Count > 0)
                    {
                        foreach (FaxDocument faxDocument in docList)
                        {
                            if (faxDocument.Delete)
                            {
                                File.Delete(faxDocument.Path);
                            }
                            if (isDelete)
                            {
                                File.Delete(faxDocument.Path);
                                db.Delete<FaxDocument>(faxDocument.UID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("cleanupAttachmentFile Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Compares the "User" setting with the cached full name. When they differ, it stores the
        /// new name in the cache and sends it to the server with the cached email and page size,
        /// blocking until that finishes. Nothing happens when the setting is empty or no user
        /// record is loaded.
        /// </summary>
        public static async Task checkUserInfo()
        {
            try
            {
                string user = FaxWorkerServiceDatabase.FaxSetting.getSettingString("User");
                if (user.Length > 0 && userResult != null)
                {
                    if (user.CompareTo(userResult.UserSettings.FullName) == 0)
                    {
                        Log.Info("Check User Info:" + user);
                    }
                    else
                    {
                        Log.Info("Update User Info:" + user);
                        // The cache takes the new name before the server call, and updateUserInfo
                        // sets it again on success.
                        userResult.UserSettings.FullName = user;
                        ZenbeRexWebResponseUpdateUser updateResult = new ZenbeRexWebResponseUpdateUser();
                        Task.Run(async () =>
                        {
                            updateResult = await updateUserInfo(user, userResult.UserSettings.Email, userResult.UserSettings.PageSize);
                            if (updateResult.Success)
                            {
                                Log.Info("Update User Info success:" + user);
                            }
                            else
                            {
                                Log.Info("Update User Info error:" + updateResult.Errors);
                            }
                        }).Wait();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("checkUserInfo Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Sends new user settings through updateUserInfo and, on success, writes them into the
        /// cached user record as well.
        /// </summary>
        public static async Task<ZenbeRexWebResponseUpdateUser> setUserInfo(string name, string email, string pages)
        {
            ZenbeRexWebResponseUpdateUser result = new ZenbeRexWebResponseUpdateUser();
            try
            {
                Log.Info("Set User Info:" + name + ", " + email + ", " + pages);
                result = await updateUserInfo(name, email, pages);
                if (result.Success && userResult != null)
                {
                    userResult.UserSettings.FullName = name;
                    userResult.UserSettings.Email = email;
                    userResult.UserSettings.PageSize = pages;
                }
            }
            catch (Exception ex)
            {
                ErrorInfo error = new ErrorInfo();
                result.Success = false;
                error.Code = "999";
                error.Message = ex.Message;
                Log.Fatal("setUserInfo Error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// The public wrappers below run their private query on the thread pool and await it. Their
        /// private methods return null, or an empty list for the cover page lookups, when the query
        /// throws.
        /// </summary>
        public static async Task<List<FaxJob>> getAllFaxRecords(string watchedFolderName)
        {
            return await Task.Run(() => getAllRecords(watchedFolderName));
        }

        /// <summary>
        /// An empty name returns every job, newest ID first; otherwise only the jobs of that folder
        /// are returned, with the name bound as a query parameter.
        /// </summary>
        private static List<FaxJob> getAllRecords(string watchedFolderName)
        {
            List<FaxJob> records = null;
            try
            {
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (watchedFolderName.Length > 0)
                    {
                        Log.Info("SELECT * FROM FaxJob WHERE watchedfoldername='" + watchedFolderName + "' ORDER BY ID DESC ");
                        records = db.Query<FaxJob>("SELECT * FROM FaxJob WHERE watchedfoldername=? ORDER BY ID DESC", watchedFolderName).ToList();
                    }
                    else
                    {
                        records = db.Query<FaxJob>("SELECT * FROM FaxJob ORDER BY ID DESC").ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("getAllRecords Error:" + ex.Message);
            }
            return records;
        }

        public static async Task<FaxJob> getFaxRecord(string id)
        {
            return await Task.Run(() => getRecord(id));
        }

        /// <summary>
        /// Returns the first job whose id matches the bound parameter; returns null if none matches
        /// or the query throws.
        /// </summary>
        private static FaxJob getRecord(string id)
        {
            FaxJob record = null;
            try
            {
                Log.Info("Get Fax Record start");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    Log.Info(string.Format("SELECT * FROM FaxJob where id={0}", id));
                    List<FaxJob> records = db.Query<FaxJob>("SELECT * FROM FaxJob where id=?", id);
                    if (records.Count > 0)
                    {
                        Log.Info("Get Fax Record:" + id);
                        record = records[0];
                    }
                    else
                    {
                        Log.Fatal("Cannot Get Fax Record:" + id);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("getRecord Error:" + ex.Message);
            }
            return record;
        }

        public static async Task<bool> deleteFaxRecord(string id)
        {
            return await Task.Run(() => deleteRecord(id));
        }

        /// <summary>
        /// Deletes a job by id: first its recipient rows, then, for job-file jobs, every document
        /// file and row, then the job row. rc becomes true after the deletions, so an exception
        /// before that point returns false.
        /// </summary>
        private static bool deleteRecord(string id)
        {
            bool rc = false;
            try
            {
                Log.Info("deleteRecord start");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    // The transaction starts before the lookup, so the read and the deletions
                    // commit together.
                    db.BeginTransaction();
                    List<FaxJob> records = db.Query<FaxJob>("SELECT * FROM FaxJob where id=?", id);
                    if (records != null)
                    {
                        foreach (FaxJob rec in records)
                        {
                            foreach (FaxRecipients recipient in db.Table<FaxRecipients>().Select(p => p).Where(x => x.JobID == rec.ID).ToList())
                            {
                                db.Delete<FaxRecipients>(recipient.UID);
                            }
                            if (!rec.isAttachFile)
                            {
                                cleanupAttachmentFile(db, Path.Combine(rec.WatchedFolderPath, rec.FileName), rec, true);
                            }
                            db.Delete<FaxJob>(rec.ID);
                            Log.Info($"processingCleanUpFaxRecord Delete FaxJob Id: {rec.ID}");
                        }
                        rc = true;
                    }
                    db.Commit();
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("getRecord Error:" + ex.Message);
            }
            return rc;
        }

        public static async Task<List<FaxRecipients>> getAllFaxRecipients(string id, int count = 0)
        {
            return await Task.Run(() => getAllRecipients(id, count));
        }

        /// <summary>
        /// count 0 returns every recipient of the job. Any other value is bound to LIMIT, and
        /// SQLite treats a negative LIMIT as no limit.
        /// </summary>
        private static List<FaxRecipients> getAllRecipients(string id, int count = 0)
        {
            List<FaxRecipients> recipients = null;
            try
            {
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (count == 0)
                    {
                        recipients = db.Query<FaxRecipients>("SELECT * FROM FaxRecipients where jobid=?", id).ToList();
                    }
                    else
                    {
                        recipients = db.Query<FaxRecipients>("SELECT * FROM FaxRecipients where jobid=? Limit ?", id, count).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("getAllRecipients Error:" + ex.Message);
            }
            return recipients;
        }

        public static async Task<List<FaxDocument>> getAllFaxDocuments(string id, int count = 0)
        {
            return await Task.Run(() => getAllDocuments(id, count));
        }

        /// <summary>
        /// Same as getAllRecipients, but for document rows.
        /// </summary>
        private static List<FaxDocument> getAllDocuments(string id, int count = 0)
        {
            List<FaxDocument> documents = null;
            try
            {
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (count == 0)
                    {
                        documents = db.Query<FaxDocument>("SELECT * FROM FaxDocument where jobid=?", id).ToList();
                    }
                    else
                    {
                        documents = db.Query<FaxDocument>("SELECT * FROM FaxDocument where jobid=? Limit ?", id, count).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("getAllDocuments Error:" + ex.Message);
            }
            return documents;
        }

        public static async Task<Dictionary<string, string>> getAllFaxWatchedFolders()
        {
            return await Task.Run(() => getAllWatchedFolders());
        }

        /// <summary>
        /// Builds a map from folder name to path from the distinct pairs recorded on jobs. If one
        /// name occurs with two different paths, ToDictionary throws and the method returns null.
        /// </summary>
        private static Dictionary<string, string> getAllWatchedFolders()
        {
            Dictionary<string, string> folders = null;
            try
            {
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    folders = db.Query<FaxJob>("SELECT DISTINCT WatchedFolderName, WatchedFolderPath FROM FaxJob WHERE WatchedFolderName IS NOT NULL").ToDictionary(job => job.WatchedFolderName, job => job.WatchedFolderPath);
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("getAllWatchedFolders Error:" + ex.Message);
            }
            return folders;
        }

        /// <summary>
        /// Returns the preview data stored for the first CoverPage row with that ID, or an empty
        /// string when none matches or the query fails.
        /// </summary>
        public static string getCoverPageImage(string coverPageId)
        {
            string image = "";
            try
            {
                Log.Info("getCoverPageImage Start:" + coverPageId);
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    Log.Info(string.Format("SELECT * FROM CoverPage WHERE Coverpageid='{0}'", coverPageId));
                    List<CoverPage> coverPages = db.Query<CoverPage>("SELECT * FROM CoverPage WHERE Coverpageid=?", coverPageId).ToList();
                    if (coverPages.Count() > 0)
                    {
                        image = coverPages[0].PreviewURLData;
                    }
                }
                Log.Info("getCoverPageImage End");
            }
            catch (Exception ex)
            {
                Log.Fatal("getCoverPageImage Error:" + ex.Message);
            }
            return image;
        }

        /// <summary>
        /// Each DISTINCT Locale value comes back as a CoverPage object with only Locale filled. The
        /// list is empty when there are no rows or the query fails.
        /// </summary>
        public static List<string> getCoverPageLocale()
        {
            List<string> locales = new List<string>();
            try
            {
                Log.Info("getCoverPageLocale Start:");
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    Log.Info("SELECT DISTINCT Locale FROM CoverPage");
                    List<CoverPage> coverPages = db.Query<CoverPage>("SELECT DISTINCT Locale FROM CoverPage").ToList();
                    if (coverPages.Count() > 0)
                    {
                        foreach (CoverPage coverPage in coverPages)
                        {
                            locales.Add(coverPage.Locale);
                        }
                    }
                }
                Log.Info("getCoverPageImage End");
            }
            catch (Exception ex)
            {
                Log.Fatal("getCoverPageImage Error:" + ex.Message);
            }
            return locales;
        }

        /// <summary>
        /// Same approach for the cover page IDs of one locale.
        /// </summary>
        public static List<string> getAllCoverPageFromLocale(string locale)
        {
            List<string> coverPageIds = new List<string>();
            try
            {
                Log.Info("getAllCoverPageFromLocale Start:" + locale);
                using (SQLiteConnection db = FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    Log.Info(string.Format("SELECT DISTINCT Coverpageid FROM CoverPage WHERE Locale='{0}'", locale));
                    List<CoverPage> coverPages = db.Query<CoverPage>("SELECT DISTINCT CoverPageID FROM CoverPage WHERE Locale=?", locale).ToList();
                    if (coverPages.Count() > 0)
                    {
                        foreach (CoverPage coverPage in coverPages)
                        {
                            coverPageIds.Add(coverPage.CoverPageID);
                        }
                    }
                }
                Log.Info("getAllCoverPageFromLocale End");
            }
            catch (Exception ex)
            {
                Log.Fatal("getAllCoverPageFromLocale Error:" + ex.Message);
            }
            return coverPageIds;
        }

        /// <summary>
        /// Returns the dialing rule whose key is the longest prefix of number. Example: with keys
        /// "+4" and "+44", a number starting "+44" matches both, and "+44" wins. First throws when
        /// no key matches, and DialingRules must be loaded by getPrice before this is called.
        /// </summary>
        public static KeyValuePair<string, RuleRecord> getMatchRule(string number)
        {
            // Filtering by prefix and then ordering by key length, longest first, picks the
            // longest match. The log lines below run only after the selection has succeeded.
            KeyValuePair<string, RuleRecord> rule = DialingRules.Where(x => number.StartsWith(x.Key)).ToDictionary(x => x.Key, x => x.Value).OrderByDescending(x => x.Key.Length).First();
            Log.Info("start getMatchRule:" + DialingRules.Count.ToString() + "," + number);
            Log.Info("end getMatchRule");
            return rule;
        }

        /// <summary>
        /// Sends content to the server for a transmission report and returns the response, which
        /// may be null. An exception yields a response with Success false and error code "999".
        /// </summary>
        public static async Task<EFWebResponseBase> GetTransmissionReport(string content)
        {
            EFWebResponseBase result = new EFWebResponseBase();
            try
            {
                Log.Info("start generateTransmissionReport:" + content);
                result = await ZenbeRexWeb.getTransmissionReport(deviceUser.UserUID, content);
                if (result != null)
                {
                    if (result.Success)
                    {
                        Log.Info("generateTransmissionReport ok");
                    }
                    else
                    {
                        foreach (ErrorInfo error in result.Errors)
                        {
                            Log.Info("generateTransmissionReport failure:" + error.Code + ", " + error.Message);
                        }
                    }
                }
                else
                {
                    Log.Info("generateTransmissionReport is null");
                }
            }
            catch (Exception ex)
            {
                ErrorInfo error = new ErrorInfo();
                result.Success = false;
                error.Code = "999";
                error.Message = ex.Message;
                result.Errors.Add(error);
                Log.Fatal("generateTransmissionReport Error(2):" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Strips as many characters as the rule key has from the front of faxNo and tests the
        /// rest. It matches only if the rule's Regex is non-empty and matches somewhere in that
        /// rest; a non-empty ExcludeRegex that also matches vetoes it. Example: rule key "+44" and
        /// number "+44123" test "123". An empty Regex gives false. Errors are logged and rethrown.
        /// </summary>
        public static bool checkFaxNumber(string faxNo, KeyValuePair<string, RuleRecord> rule)
        {
            bool matched = false;
            try
            {
                Log.Info("checkFaxNumber:" + faxNo);
                // A faxNo shorter than the rule key makes Substring throw
                // ArgumentOutOfRangeException, which the catch below logs and rethrows.
                string localNumber = faxNo.Substring(rule.Key.Length, faxNo.Length - rule.Key.Length);
                Log.Info("FilterTextChangedMethod try to match:" + localNumber);
                Log.Info("Rule Regex:" + rule.Value.Regex);
                Log.Info("Rule ExcludeRegex:" + rule.Value.ExcludeRegex);
                Log.Info("Rule:" + rule.Value.PriceCode);
                if (rule.Value.Regex.Length > 0)
                {
                    Regex regex = new Regex(rule.Value.Regex);
                    Match match = regex.Match(localNumber);
                    if (match.Success)
                    {
                        Log.Info("MATCH VALUE: " + match.Value);
                        matched = true;
                    }
                }
                if (matched & rule.Value.ExcludeRegex.Length > 0)
                {
                    Log.Info("Try Exclude: " + localNumber);
                    Regex excludeRegex = new Regex(rule.Value.ExcludeRegex);
                    Match excludeMatch = excludeRegex.Match(localNumber);
                    if (excludeMatch.Success)
                    {
                        matched = false;
                        Log.Info("MATCH Exclude VALUE: " + excludeMatch.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("checkFaxNumber Error:" + ex.Message);
                throw;
            }
            return matched;
        }

        /// <summary>
        /// Transfers credits to another user and, on success, applies the quota from the response
        /// to the cached quota. The response is returned as-is and may be null. An exception yields
        /// Success false with error "999". If the user cannot be loaded, a fresh response object is
        /// returned without calling the server.
        /// </summary>
        public static async Task<EFWebResponseTransferCredit> TransferCredit(string toUser, double credits)
        {
            EFWebResponseTransferCredit result = new EFWebResponseTransferCredit();
            bool rc = true;
            try
            {
                Log.Info("start TransferCredit to :" + toUser + " credits: " + credits.ToString());
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getUserQuota getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        result = await ZenbeRexWeb.transferCreditAsync(deviceUser.UserUID, toUser, credits);
                        if (result != null)
                        {
                            if (result.Success)
                            {
                                Log.Info("TransferCredit ok");
                                Log.Info("Process TransferCredit");
                                updateQuota(result.Data.Quota);
                                Log.Info("Finish TransferCredit");
                            }
                            else
                            {
                                foreach (ErrorInfo error in result.Errors)
                                {
                                    Log.Info("TransferCredit failure:" + error.Code + ", " + error.Message);
                                }
                            }
                        }
                        else
                        {
                            Log.Info("TransferCredit is null");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorInfo error = new ErrorInfo();
                result.Success = false;
                error.Code = "999";
                error.Message = ex.Message;
                result.Errors.Add(error);
                Log.Fatal("TransferCredit Error(2):" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends sign-in details for the device user and applies the returned quota on success.
        /// Return values and errors follow the same rules as TransferCredit.
        /// </summary>
        public static async Task<EFWebResponseSignin> Sigin(string id_token, string email, string login_id, string display_name, string account_type)
        {
            EFWebResponseSignin result = new EFWebResponseSignin();
            bool rc = true;
            try
            {
                Log.Info("start Sigin to : " + login_id + "  Account Type: " + account_type);
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getUserQuota getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        result = await ZenbeRexWeb.signinAsync(deviceUser.UserUID, id_token, email, login_id, display_name, account_type);
                        if (result != null)
                        {
                            if (result.Success)
                            {
                                Log.Info("Signin ok");
                                Log.Info("Process Signin");
                                updateQuota(result.Data.Quota);
                                Log.Info("Finish signin");
                            }
                            else
                            {
                                foreach (ErrorInfo error in result.Errors)
                                {
                                    Log.Info("signin failure:" + error.Code + ", " + error.Message);
                                }
                            }
                        }
                        else
                        {
                            Log.Info("signin is null");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorInfo error = new ErrorInfo();
                result.Success = false;
                error.Code = "999";
                error.Message = ex.Message;
                result.Errors.Add(error);
                Log.Fatal("TransferCredit Error(2):" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Signs the login out for the device user and applies the returned quota on success.
        /// Return values and errors follow the same rules as TransferCredit.
        /// </summary>
        public static async Task<EFWebResponseSignout> Signout(string login_id, string account_type)
        {
            EFWebResponseSignout result = new EFWebResponseSignout();
            bool rc = true;
            try
            {
                Log.Info("start Signout to : " + login_id + "  Account Type: " + account_type);
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getUserQuota getUserInfo failure");
                        }
                    }
                    if (rc)
                    {
                        result = await ZenbeRexWeb.signoutAsync(deviceUser.UserUID, login_id, account_type);
                        if (result != null)
                        {
                            if (result.Success)
                            {
                                Log.Info("Signin ok");
                                Log.Info("Process Signin");
                                updateQuota(result.Data.Quota);
                                Log.Info("Finish signin");
                            }
                            else
                            {
                                foreach (ErrorInfo error in result.Errors)
                                {
                                    Log.Info("signin failure:" + error.Code + ", " + error.Message);
                                }
                            }
                        }
                        else
                        {
                            Log.Info("signin is null");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorInfo error = new ErrorInfo();
                result.Success = false;
                error.Code = "999";
                error.Message = ex.Message;
                result.Errors.Add(error);
                Log.Fatal("TransferCredit Error(2):" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the server's login URL response for the given view unchanged. If the user cannot
        /// be loaded, a fresh response object comes back without a server call.
        /// </summary>
        public static async Task<EFWebResponseWebPortalLoginUrlResult> getWebProtalLoginUrl(string view)
        {
            EFWebResponseWebPortalLoginUrlResult result = new EFWebResponseWebPortalLoginUrlResult();
            bool rc = true;
            try
            {
                Log.Info("start getWebProtalLoginUrl to : " + view);
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("getWebProtalLoginUrl failure");
                        }
                    }
                    if (rc)
                    {
                        // Returns from inside the using block; the return after the catch is
                        // reached only when the user load fails or an exception was caught.
                        result = await ZenbeRexWeb.getWebProtalLoginUrl(deviceUser.UserUID, view);
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorInfo error = new ErrorInfo();
                result.Success = false;
                error.Code = "999";
                error.Message = ex.Message;
                result.Errors.Add(error);
                Log.Fatal("getWebProtalLoginUrl Error(2):" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Asks the server to delete the device user's account and returns its response unchanged;
        /// no local data is cleared here.
        /// </summary>
        public static async Task<EFWebResponseGeneric<DeleteAccountResult>> DeleteAccount()
        {
            EFWebResponseGeneric<DeleteAccountResult> result = new EFWebResponseGeneric<DeleteAccountResult>();
            bool rc = true;
            try
            {
                Log.Info("start DeleteAccount");
                using (FaxWorkerServiceDatabase.Database.DbConnection)
                {
                    if (deviceUser.UserUID.Length <= 0)
                    {
                        rc = await getUserInfo();
                        if (!rc)
                        {
                            Log.Info("DeleteAccount failure");
                        }
                    }
                    if (rc)
                    {
                        result = await ZenbeRexWeb.DeleteAccount(deviceUser.UserUID);
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorInfo error = new ErrorInfo();
                result.Success = false;
                error.Code = "999";
                error.Message = ex.Message;
                result.Errors.Add(error);
                Log.Fatal("getWebProtalLoginUrl Error(2):" + ex.Message);
            }
            return result;
        }
    }
}
