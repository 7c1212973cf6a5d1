/*
 * Backs a WPF fax status page. It loads the watched fax folders (channels), the fax job records
 * for the selected folder and the user's page balance from a worker service, and exposes them as
 * bindable properties and commands. At construction, init chains folder, record and balance
 * loading, and each step runs only if the previous one returned true. While the page is loaded, a
 * one-minute timer reloads balance and records off the UI thread and hands the built list to
 * updateUI, which replaces the collection contents on the UI thread. A CollectionViewSource over
 * FaxRecordList applies the text filter, and navigation requests go out as messenger notifications
 * on the SWITCHPANEL token.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GeneralUI.Models;
using GeneralUI.Util;
using GeneralUI.Views;
using GeneralUI.Properties.strings;
using FaxGrpc;
using FaxWorkerService;
using GalaSoft.MvvmLight.Threading;

namespace GeneralUI.ViewModels {
    public class FaxStatusViewModel : ViewModelBase
    {
        /// <summary>
        /// Loads fill and clear this collection in place. faxCollection, whose Source is set once
        /// to this instance in the constructor, therefore sees every reload.
        /// </summary>
        private ObservableCollection<baseFaxRecord> faxRecordList;
        public ObservableCollection<baseFaxRecord> FaxRecordList {
            get { return faxRecordList; }
            set {
                faxRecordList = value;
                RaisePropertyChanged("FaxRecordList");
            }
        }

        /// <summary>
        /// Each command is created in the constructor as a RelayCommand over a private method of
        /// this class.
        /// </summary>
        public ICommand RefreshCommand { get; private set; }
        public ICommand LoginCommand { get; private set; }
        public ICommand NewFaxCommand { get; private set; }
        public ICommand PurchaseCommand { get; private set; }
        public ICommand ViewRecordCommand { get; private set; }
        public ICommand ChannelFilterCommand { get; private set; }
        public ICommand ClearSearchCommand { get; private set; }
        public ICommand ClickRemoveJobCommand { get; private set; }
        public ICommand ConfirmToDeleteCommand { get; private set; }
        public ICommand ClickSigninCommand { get; private set; }
        public ICommand ClickSkipSigninCommand { get; private set; }

        /// <summary>
        /// These start and dispose the periodic refresh timer through OnPageLoadedCommand and
        /// OnPageUnLoadedCommand.
        /// </summary>
        public RelayCommand PageLoadedCommand { get; private set; }
        public RelayCommand PageUnLoadedCommand { get; private set; }

        /// <summary>
        /// A new timer is created on each page load and disposed on unload. Its Elapsed handler
        /// runs on a thread-pool thread, so timer_Elapsed posts its UI property changes through
        /// DispatcherHelper.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// stopBG sets this flag and initBG clears it. The timer keeps ticking while the flag is
        /// true: each tick returns early and the finally block restarts the timer, so loading
        /// resumes at the first tick after initBG.
        /// </summary>
        private bool pauseTimer;
        /// <summary>
        /// 86400 seconds is 24 × 60 × 60, one day. loadData keeps at least this gap between two
        /// sign-in prompts, measured against the saved LastAskSigninTime.
        /// </summary>
        private const long ask_sign_in_seconds = 86400L;
        /// <summary>
        /// The field is static, so every instance shares it for the life of the process. loadData
        /// sets it the first time it considers prompting, which limits the prompt check to once per
        /// run.
        /// </summary>
        public static bool asked_sign_in;

        /// <summary>
        /// The filtered view over FaxRecordList is built in the constructor. The FilterText setter
        /// and updateUI call View.Refresh on it, so they need it to exist.
        /// </summary>
        private CollectionViewSource faxCollection;
        private void OnPageLoadedCommand()
        {
            Trace.WriteLine($"OnPageLoadedCommand in FaxStatusViewModel: {DateTime.Now}");
            // 60 * 1000 milliseconds gives a tick every 60 seconds, and the first tick comes one
            // full interval after the page loads.
            timer = new System.Timers.Timer(60 * 1000);
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        private void OnPageUnLoadedCommand()
        {
            Trace.WriteLine($"OnPageUnLoadedCommand in FaxStatusViewModel: {DateTime.Now}");
            // The next load creates a fresh timer, so each load and unload pair owns one timer.
            timer.Dispose();
        }

        /// <summary>
        /// ListBoxVisibilty and MessageBoxVisibilty are toggled as a pair. Every load hides the
        /// list and shows the message before fetching, then restores the opposite afterwards,
        /// whether or not the load failed.
        /// </summary>
        private bool _ListBoxVisibilty = true;
        public bool ListBoxVisibilty
        {
            get { return _ListBoxVisibilty; }
            set
            {
                _ListBoxVisibilty = value;
                RaisePropertyChanged("ListBoxVisibilty");
            }
        }
        private bool _MessageBoxVisibilty = false;
        public bool MessageBoxVisibilty
        {
            get { return _MessageBoxVisibilty; }
            set
            {
                _MessageBoxVisibilty = value;
                RaisePropertyChanged("MessageBoxVisibilty");
            }
        }
        /// <summary>
        /// Each load starts by setting this to false. It is set back to true only when the watched
        /// folder is the Desktop folder, so after a load it is true only for that folder.
        /// </summary>
        private bool _NewFaxVisibilty = true;
        public bool NewFaxVisibilty
        {
            get { return _NewFaxVisibilty; }
            set
            {
                _NewFaxVisibilty = value;
                RaisePropertyChanged("NewFaxVisibilty");
            }
        }
        /// <summary>
        /// LoadWatchedFolder sets this, and it is true only when the service reports more than one
        /// watched folder.
        /// </summary>
        private bool _FaxChannelBtnVisibilty = false;
        public bool FaxChannelBtnVisibilty
        {
            get { return _FaxChannelBtnVisibilty; }
            set
            {
                _FaxChannelBtnVisibilty = value;
                RaisePropertyChanged("FaxChannelBtnVisibilty");
            }
        }
        /// <summary>
        /// The FilterText setter drives this flag: it is true whenever the filter text is
        /// non-empty.
        /// </summary>
        private bool _ClearSearchVisibilty = false;
        public bool ClearSearchVisibilty
        {
            get { return _ClearSearchVisibilty; }
            set
            {
                _ClearSearchVisibilty = value;
                RaisePropertyChanged("ClearSearchVisibilty");
            }
        }
        /// <summary>
        /// Each record load clears this first, and any failure path sets it together with
        /// DisplayErrorMessage. The timer path sets both on the UI thread.
        /// </summary>
        private bool _ErrorMessageBoxVisibilty = false;
        public bool ErrorMessageBoxVisibilty
        {
            get { return _ErrorMessageBoxVisibilty; }
            set
            {
                _ErrorMessageBoxVisibilty = value;
                RaisePropertyChanged("ErrorMessageBoxVisibilty");
            }
        }

        /// <summary>
        /// The backing field is static, so all instances share one selected folder name, but a set
        /// raises PropertyChanged only on the instance whose setter ran. The name is compared
        /// against FaxWorkerServiceClientUtils.Desktop to choose desktop or channel record types,
        /// and it is part of the record cache key.
        /// </summary>
        private static string _FaxWatchedFolderName;
        public string FaxWatchedFolderName
        {
            get { return _FaxWatchedFolderName; }
            set
            {
                _FaxWatchedFolderName = value;
                RaisePropertyChanged("FaxWatchedFolderName");
            }
        }

        /// <summary>
        /// LoadBalance, the timer and LoginMethod fill ThisMonthBalance and PaidPages from the
        /// quota's FreePagesAvailable and NonExpiredCredits.
        /// </summary>
        private decimal _ThisMonthBalance = 0;
        public decimal ThisMonthBalance
        {
            get { return _ThisMonthBalance; }
            set
            {
                _ThisMonthBalance = value;
                RaisePropertyChanged("ThisMonthBalance");
            }
        }

        private decimal _PaidPages = 0;
        public decimal PaidPages
        {
            get { return _PaidPages; }
            set
            {
                _PaidPages = value;
                RaisePropertyChanged("PaidPages");
            }
        }

        private string _DisplayErrorMessage = "";
        public string DisplayErrorMessage {
            get { return _DisplayErrorMessage; }
            set {
                _DisplayErrorMessage = value;
                RaisePropertyChanged("DisplayErrorMessage");
            }
        }

        /// <summary>
        /// IsMsgConfirmOpen and DialogMsgContent drive the delete confirmation.
        /// ClickRemoveJobMethod opens it with the localized confirm text, and ConfirmToDeleteMethod
        /// closes it and starts the deletion.
        /// </summary>
        private bool _IsMsgConfirmOpen = false;
        public bool IsMsgConfirmOpen
        {
            get { return _IsMsgConfirmOpen; }
            set
            {
                _IsMsgConfirmOpen = value;
                RaisePropertyChanged("IsMsgConfirmOpen");
            }
        }

        private string _DialogMsgContent = "";
        public string DialogMsgContent
        {
            get { return _DialogMsgContent; }
            set
            {
                _DialogMsgContent = value;
                RaisePropertyChanged("DialogMsgContent");
            }
        }

        /// <summary>
        /// This is reset at the start of each load and set when a load reaches the 10000-record
        /// cap, signalling that the list was cut at that count.
        /// </summary>
        private bool _ShowMaxRecordsMessageVisibilty = false;
        public bool ShowMaxRecordsMessageVisibilty
        {
            get { return _ShowMaxRecordsMessageVisibilty; }
            set
            {
                _ShowMaxRecordsMessageVisibilty = value;
                RaisePropertyChanged("ShowMaxRecordsMessageVisibilty");
            }
        }

        /// <summary>
        /// loadData shows the prompt when no saved sign-in exists and the prompt rules allow it.
        /// Either answer to the prompt closes it, as does a later load that finds saved sign-in
        /// data.
        /// </summary>
        private bool _IsShowingAskLoginDialog = false;
        public bool IsShowingAskLoginDialog
        {
            get { return _IsShowingAskLoginDialog; }
            set
            {
                _IsShowingAskLoginDialog = value;
                RaisePropertyChanged("IsShowingAskLoginDialog");
            }
        }

        /// <summary>
        /// This is read only when the prompt is skipped. If true, ClickSkipSigninMethod saves
        /// NeverAskSigninAgain, so later runs never prompt.
        /// </summary>
        private bool _NeverAskAgainChecked = false;
        public bool NeverAskAgainChecked
        {
            get { return _NeverAskAgainChecked; }
            set
            {
                _NeverAskAgainChecked = value;
                RaisePropertyChanged("NeverAskAgainChecked");
            }
        }

        /// <summary>
        /// Holds the job ID chosen for deletion. ClickRemoveJobMethod stores it while the
        /// confirmation is open, and ClickRemoveJobMethodAsync reads it; it is 0 until a remove is
        /// clicked.
        /// </summary>
        private int deleteID = 0;
        private string _FilterText;
        public string FilterText
        {
            get { return _FilterText; }
            set
            {
                _FilterText = value;
                // For example, "" hides the clear-search button and "ab" shows it. The refresh
                // below then reruns faxCollection_Filter on every record with the new text.
                if(value.Length==0)
                {
                    ClearSearchVisibilty = false;
                }
                else
                {
                    ClearSearchVisibilty = true;
                }
                faxCollection.View.Refresh();
                RaisePropertyChanged("FilterText");
            }
        }

        /// <summary>
        /// Set once from the app config name: the balance is hidden for one specific configuration
        /// name and visible otherwise. Hidden keeps the element's layout space, unlike Collapsed.
        /// </summary>
        private Visibility _HideThisMonthBalance
            = GeneralUIConfig.Instance.AppConfigName=="TORVITO" ? Visibility.Hidden : Visibility.Visible;
        public Visibility HideThisMonthBalance
        {
            get { return _HideThisMonthBalance; }
            set
            {
                _HideThisMonthBalance = value;
                RaisePropertyChanged("HideThisMonthBalance");
            }
        }

        /// <summary>
        /// LoadWatchedFolder fills this with one entry per watched folder, Desktop first. This
        /// class only ever adds items and never removes them.
        /// </summary>
        public ObservableCollection<FaxChannel> Channels { get; set; }

        public FaxStatusViewModel()
        {
            this.faxRecordList = new ObservableCollection<baseFaxRecord>();
            this.Channels = new ObservableCollection<FaxChannel>();
            RefreshCommand = new RelayCommand(RefreshMethod);
            LoginCommand = new RelayCommand(LoginMethod);
            NewFaxCommand = new RelayCommand(NewFaxMethod);
            PurchaseCommand = new RelayCommand(PurchaseMethod);
            ViewRecordCommand = new RelayCommand<Object>(ViewRecordMethod);
            ChannelFilterCommand = new RelayCommand<Object>(ChannelFilterMethod);
            ClearSearchCommand = new RelayCommand(ClearSearchMethod);
            ClickRemoveJobCommand = new RelayCommand<Object>(ClickRemoveJobMethod);
            ConfirmToDeleteCommand = new RelayCommand(ConfirmToDeleteMethod);
            ClickSigninCommand = new RelayCommand(ClickSigninMethod);
            ClickSkipSigninCommand = new RelayCommand(ClickSkipSigninMethod);
            // Restores the last folder saved in settings, falling back to the Desktop folder when
            // the value is unset or empty. LoadWatchedFolder later also resets it to Desktop if
            // the saved name is no longer a watched folder.
            FaxWatchedFolderName =
                Properties.Settings.Default.LastFolder;
            if (FaxWatchedFolderName==null || FaxWatchedFolderName.Length==0) {
                FaxWatchedFolderName = FaxWorkerServiceClientUtils.Desktop;
            }
            // init is async void and is not awaited. It runs until its first incomplete await and
            // then returns here, so the setup below may finish before any data arrives.
            init();
            // Source is the same collection instance that loads fill, and the Filter handler runs
            // for each item whenever the view refreshes.
            this.faxCollection = new CollectionViewSource();
            faxCollection.Source = FaxRecordList;
            faxCollection.Filter += faxCollection_Filter;
            FaxService.Log.Info("start status view model:" + FaxWatchedFolderName);
            this.PageLoadedCommand = new RelayCommand(() =>
            {
                this.OnPageLoadedCommand();
                return;
            });
            this.PageUnLoadedCommand = new RelayCommand(() =>
            {
                this.OnPageUnLoadedCommand();
                return;
            });
        }

        /// <summary>
        /// Each tick reloads the balance and then the current folder's records. The timer is
        /// stopped first so a slow tick cannot overlap the next one, and it is restarted in
        /// finally. A failed balance status throws MessageException, so that tick shows the service
        /// message and skips the record reload; other exceptions are shown with a "loadData() : "
        /// prefix.
        /// </summary>
        private async void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                Trace.WriteLine($"timer_Elapsed in FaxStatusViewModel: {DateTime.Now}");
                timer.Stop();
                if (pauseTimer)
                {
                    return;
                }

                // This shares the "GetUserBalance" cache key with LoadBalance, so both read and
                // store the same cached quota, with a one-minute TimeSpan.
                GrpcQuotaR balance = await CacheUtils.getInstance().loadCache<GrpcQuotaR>(
                    () => FaxWorkerServiceClientUtils.GetUserBalance(), "GetUserBalance", TimeSpan.FromMinutes(1), false);
                if (balance.Status.Success)
                {
                    FaxService.Log.Info("balance: "
                                             + balance.Quota.NonExpiredCredits + ", "
                                             + balance.Quota.PaidCredits);
                        // Property changes are posted to the UI thread because this handler runs
                        // on a timer thread.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            PaidPages = Convert.ToDecimal(balance.Quota.NonExpiredCredits / 100);
                            ThisMonthBalance = Convert.ToDecimal(balance.Quota.FreePagesAvailable / 100);
                        });
                }
                else
                {
                    throw new MessageException("LoadBalance() : " + balance.Status.Message);
                }
                // Records are built in a local list off the UI thread. FaxRecordList itself is
                // touched only inside updateUI, on the dispatcher.
                int total = 0;
                List<baseFaxRecord> records = new List<baseFaxRecord>();
                // The flag is cleared before the fetch; updateUI sets it again if the rebuilt list
                // reaches the cap.
                ShowMaxRecordsMessageVisibilty = false;
                // The cache key includes the folder name, so each folder has its own cached record
                // list and switching folders never reuses another folder's entry.
                List<GrpcFaxRecord> grpcFaxRecordList = await CacheUtils.getInstance().loadCache<List<GrpcFaxRecord>>(
                    () => FaxWorkerServiceClientUtils.GetAllFaxRecords(FaxWatchedFolderName),
                    "GetAllFaxRecords_" + FaxWatchedFolderName, TimeSpan.FromMinutes(1));
                FaxService.Log.Info("loadData folder:" + FaxWatchedFolderName + "," + FaxWorkerServiceClientUtils.Desktop);
                foreach (GrpcFaxRecord grpcFax in grpcFaxRecordList)
                {
                    string faxNo = grpcFax.AllDisplayFaxNo;
                    // When the service gives no display string, the recipients are joined with
                    // commas, using the name when non-empty and the fax number otherwise. The cap
                    // check runs after the append, so at most 17 recipients are joined: iterations
                    // with number 0 to 15 continue, and the 17th appends and then breaks at number
                    // 16. Example: A (named), B (no name, fax 555), C gives "A,555,C".
                    if (grpcFax.AllDisplayFaxNo.Length == 0)
                    {
                        int number = 0;
                        foreach (GrpcFaxRecipient gfr in grpcFax.Recipients)
                        {
                            if (faxNo.Length > 0)
                                faxNo += ",";
                            if (gfr.Name.Length > 0)
                                faxNo += gfr.Name;
                            else
                                faxNo += gfr.Faxno;
                            if (number > 15) break;
                            number++;
                        }
                    }
                    baseFaxRecord fax = new baseFaxRecord();
                    fax.faxNo = faxNo;
                    fax.jobFile = grpcFax.Jobfile;
                    fax.pages = grpcFax.Pages;
                    fax.setStatus(grpcFax.Status);
                    // The processing timestamp is converted to local time, and "g" formats it with
                    // the current culture's short date and short time pattern.
                    fax.finishTime = String.Format("{0:g}", grpcFax.Processtime.ToDateTime().ToLocalTime());
                    fax.faxPos = grpcFax.FaxPos;
                    fax.allFaxNo = grpcFax.AllFaxNo;
                    fax.allFaxName = grpcFax.AllFaxName;
                    fax.allFaxFile = grpcFax.AllFaxFile;
                    FaxService.Log.Info("fax record:" + fax.jobFile + ", " + fax.status + ","
                                             + grpcFax.IsRecipientsError);
                    // Chooses the icon: a completed job with any recipient error shows Error,
                    // other completed jobs show Normal, error status shows Error, and any other
                    // status shows Processing.
                    if (grpcFax.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_COMPLETED) == 0)
                    {
                        if (grpcFax.IsRecipientsError > 0)
                        {
                            fax.icon.setIcon(desktopFaxRecordIcon.iconType.Error);
                        }
                        else
                        {
                            fax.icon.setIcon(desktopFaxRecordIcon.iconType.Normal);
                        }
                    }
                    else if (grpcFax.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_ERROR) == 0)
                    {
                        fax.icon.setIcon(desktopFaxRecordIcon.iconType.Error);
                    }
                    else
                    {
                        fax.icon.setIcon(desktopFaxRecordIcon.iconType.Processing);
                    }
                    // Records from the Desktop folder become desktopFaxRecord and records from any
                    // other folder become channelFaxRecord; both wrap the same built record.
                    if (FaxWatchedFolderName.CompareTo(
                            FaxWorkerServiceClientUtils.Desktop) == 0)
                    {
                        total++;
                        records.Add(new desktopFaxRecord(fax));
                    }
                    else
                    {
                        total++;
                        records.Add(new channelFaxRecord(fax));
                    }
                    // The loop stops after the 10000th record, and updateUI detects the cap by the
                    // list count reaching 10000.
                    if (total >= 10000)
                    {
                        break;
                    }
                }
                updateUI(records);
            }
            catch (MessageException ex)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ErrorMessageBoxVisibilty = true;
                    DisplayErrorMessage = ex.Message;
                });
            }
            catch (Exception ex)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ErrorMessageBoxVisibilty = true;
                    DisplayErrorMessage = "loadData() : " + ex.Message;
                });
            }
            finally
            {
                // The unload may dispose the timer while this tick awaits. A disposed timer stays
                // stopped; the next load creates a new one.
                try
                {
                    timer.Start();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// Runs the whole update on the UI thread. It clears and refills FaxRecordList from the
        /// given list, shows the cap message when the list holds 10000 or more records, and
        /// re-enables NewFaxVisibilty for the Desktop folder. In finally it restores the list view
        /// and refreshes the filtered view, so the current filter text applies to the new items.
        /// </summary>
        private void updateUI(List<baseFaxRecord> baseFaxRecords)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                ListBoxVisibilty = false;
                MessageBoxVisibilty = true;
                NewFaxVisibilty = false;
                ErrorMessageBoxVisibilty = false;
                try
                {
                    int maxRecords = 10000;
                    if (baseFaxRecords.Count>=maxRecords)
                    {
                        ShowMaxRecordsMessageVisibilty = true;
                    }
                    FaxRecordList.Clear();
                    foreach (baseFaxRecord fax in baseFaxRecords)
                    {
                        FaxRecordList.Add(fax);
                    }
                    if (FaxWatchedFolderName.CompareTo(
                            FaxWorkerServiceClientUtils.Desktop) == 0)
                    {
                        NewFaxVisibilty = true;
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessageBoxVisibilty = true;
                    DisplayErrorMessage = "loadData() : " + ex.Message;
                }
                finally
                {
                    ListBoxVisibilty = true;
                    MessageBoxVisibilty = false;
                    this.faxCollection.View.Refresh();
                    RaisePropertyChanged("FaxRecordList");
                }
            });
        }

        /// <summary>
        /// Returns the instance registered with the service locator, which need not be this object.
        /// </summary>
        public FaxStatusViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<FaxStatusViewModel>();
            }
        }

        /// <summary>
        /// Exposes the filtered view over FaxRecordList.
        /// </summary>
        public ICollectionView faxSourceCollection { get { return faxCollection.View; } }

        /// <summary>
        /// Empty or null filter text accepts every item. Otherwise the test is a case-insensitive
        /// substring match on the combined file, name and number fields. Example: filter "Inv"
        /// accepts an item whose allFaxFile is "invoice.pdf", because both become lowercase before
        /// "inv" is searched for.
        /// </summary>
        private void faxCollection_Filter(object sender, FilterEventArgs e)
        {
            if (string.IsNullOrEmpty(FilterText))
            {
                e.Accepted = true;
                return;
            }
            baseFaxRecord item = e.Item as baseFaxRecord;
            string filter = FilterText.ToLower();
            if (item.allFaxFile.ToLower().Contains(filter) ||
                item.allFaxName.ToLower().Contains(filter) ||
                item.allFaxNo.ToLower().Contains(filter))
            {
                e.Accepted = true;
                return;
            }
            e.Accepted = false;
        }

        /// <summary>
        /// Loads the watched folders, then the records, then the balance, stopping at the first
        /// step that returns false. Because it is async void, callers cannot await it or observe
        /// when it completes.
        /// </summary>
        public async void init()
        {
            bool rc = await LoadWatchedFolder();
            if (rc)
            {
                rc = await loadData();
            }
            if (rc)
            {
                rc = await LoadBalance();
            }
        }

        /// <summary>
        /// Only clears the pause flag. The timer is left running, and the next tick does the
        /// reload.
        /// </summary>
        public void initBG()
        {
            pauseTimer = false;
        }

        public void stopBG()
        {
            pauseTimer = true;
        }

        /// <summary>
        /// Fetches the folder name to path map, shows the channel button only for two or more
        /// folders, and appends the folders to Channels sorted with Desktop first. If any step
        /// throws, it shows the error and returns false.
        /// </summary>
        public async Task<bool> LoadWatchedFolder()
        {
            bool rc = true;
            bool matchCurrentWatchFolder = false;
            try
            {
                Dictionary<string, string> folders = await FaxWorkerServiceClientUtils.GetAllFaxWatchedFolders();
                if (folders.Count <= 1)
                {
                    FaxChannelBtnVisibilty = false;
                }
                else
                {
                    FaxChannelBtnVisibilty = true;
                }
                List<KeyValuePair<string, string>> sortedFolders = folders.ToList();
                // Desktop sorts before every other key, and the remaining keys keep ordinary
                // culture-aware string order. Two equal keys compare as 0 through sort. Example:
                // "Fax2", Desktop, "Fax1" sort to Desktop, "Fax1", "Fax2".
                sortedFolders.Sort((pair1, pair2) => {
                var sort = pair1.Key.CompareTo(pair2.Key);
                if (pair1.Key == FaxWorkerServiceClientUtils.Desktop)
                {
                    if (sort != 0)
                        return -1;
                }
                else if(pair2.Key == FaxWorkerServiceClientUtils.Desktop)
                {
                    return 1;
                }
                return sort;
                });
                foreach (var folder in sortedFolders)
                {
                    FaxService.Log.Info("LoadWatchedFolder Add:"+folder.Key+", "+folder.Value);
                    Channels.Add(new FaxChannel { Name = folder.Key, Path = folder.Value });
                    // Records that the saved folder is still watched. Without a match, the
                    // selection falls back to Desktop below.
                    if (folder.Key.CompareTo(FaxWatchedFolderName)==0)
                    {
                        FaxService.Log.Info("LoadWatchedFolder Match:" + folder.Key);
                        matchCurrentWatchFolder = true;
                    }
                }
                if (!matchCurrentWatchFolder)
                {
                    FaxWatchedFolderName = FaxWorkerServiceClientUtils.Desktop;
                    FaxService.Log.Info("LoadWatchedFolder Reset:" + FaxWatchedFolderName);
                }
            }
            catch (Exception ex)
            {
                rc = false;
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "LoadWatchedFolder() : " + ex.Message;
            }
            return rc;
        }

        /// <summary>
        /// Reads the quota through the shared cache and, on success, sets both balance properties
        /// from the quota values divided by 100 and then converted to decimal. On a failed status
        /// it shows the service message instead. Either way it returns the status flag.
        /// </summary>
        public async Task<bool> LoadBalance()
        {
            GrpcQuotaR balance = await CacheUtils.getInstance().loadCache<GrpcQuotaR>(
                () => FaxWorkerServiceClientUtils.GetUserBalance(), "GetUserBalance", TimeSpan.FromMinutes(1), true);
            if (balance.Status.Success)
            {
                FaxService.Log.Info("balance: "
                                         + balance.Quota.NonExpiredCredits + ", "
                                         + balance.Quota.PaidCredits);
                PaidPages = Convert.ToDecimal(balance.Quota.NonExpiredCredits / 100);
                ThisMonthBalance = Convert.ToDecimal(balance.Quota.FreePagesAvailable / 100);
            }
            else
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "LoadBalance() : " + balance.Status.Message;
            }
            return balance.Status.Success;
        }

        /// <summary>
        /// Performs the same record load as loadData, adding records straight into FaxRecordList,
        /// but without the sign-in check that loadData runs afterwards.
        /// </summary>
        public async Task<bool> loadData2()
        {
            bool rc = true;
            int total = 0;
            ListBoxVisibilty = false;
            MessageBoxVisibilty = true;
            NewFaxVisibilty = false;
            ErrorMessageBoxVisibilty = false;
            // The list is emptied before the fetch. While the fetch awaits, the view shows no
            // records, and on failure the list keeps only what was added before the error.
            faxRecordList.Clear();
            try
            {
                ShowMaxRecordsMessageVisibilty = false;
                List<GrpcFaxRecord> grpcFaxRecordList = await CacheUtils.getInstance().loadCache<List<GrpcFaxRecord>>(
                    () => FaxWorkerServiceClientUtils.GetAllFaxRecords(FaxWatchedFolderName),
                    "GetAllFaxRecords_" + FaxWatchedFolderName, TimeSpan.FromMinutes(1), true);
                FaxService.Log.Info("loadData folder:" + FaxWatchedFolderName + "," + FaxWorkerServiceClientUtils.Desktop);
                if (FaxWatchedFolderName.CompareTo(
                        FaxWorkerServiceClientUtils.Desktop) == 0)
                {
                    NewFaxVisibilty = true;
                }
                foreach (GrpcFaxRecord grpcFax in grpcFaxRecordList)
                {
                    string faxNo = grpcFax.AllDisplayFaxNo;
                    if (grpcFax.AllDisplayFaxNo.Length == 0)
                    {
                        int number = 0;
                        foreach (GrpcFaxRecipient gfr in grpcFax.Recipients)
                        {
                            if (faxNo.Length > 0)
                                faxNo += ",";
                            if (gfr.Name.Length > 0)
                                faxNo += gfr.Name;
                            else
                                faxNo += gfr.Faxno;
                            if (number > 15) break;
                            number++;
                        }
                    }
                    baseFaxRecord fax = new baseFaxRecord();
                    fax.faxNo = faxNo;
                    fax.jobFile = grpcFax.Jobfile;
                    fax.pages = grpcFax.Pages;
                    fax.setStatus(grpcFax.Status);
                    fax.finishTime = String.Format("{0:g}", grpcFax.Processtime.ToDateTime().ToLocalTime()); ;
                    fax.faxPos = grpcFax.FaxPos;
                    fax.allFaxNo = grpcFax.AllFaxNo;
                    fax.allFaxName = grpcFax.AllFaxName;
                    fax.allFaxFile = grpcFax.AllFaxFile;
                    FaxService.Log.Info("fax record:" + fax.jobFile
                                             + ", " + fax.status
                                             + ","
                                             + grpcFax.IsRecipientsError);
                    if (grpcFax.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_COMPLETED) == 0)
                    {
                        if (grpcFax.IsRecipientsError > 0)
                        {
                            fax.icon.setIcon(desktopFaxRecordIcon.iconType.Error);
                        }
                        else
                        {
                            fax.icon.setIcon(desktopFaxRecordIcon.iconType.Normal);
                        }
                    }
                    else if (grpcFax.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_ERROR) == 0)
                    {
                        fax.icon.setIcon(desktopFaxRecordIcon.iconType.Error);
                    }
                    else
                    {
                        fax.icon.setIcon(desktopFaxRecordIcon.iconType.Processing);
                    }
                    if (FaxWatchedFolderName.CompareTo(
                            FaxWorkerServiceClientUtils.Desktop) == 0)
                    {
                        total++;
                        faxRecordList.Add(new desktopFaxRecord(fax));
                    }
                    else
                    {
                        total++;
                        faxRecordList.Add(new channelFaxRecord(fax));
                    }
                    if (total >= 10000)
                    {
                        ShowMaxRecordsMessageVisibilty = true;
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                rc = false;
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "loadData() : " + ex.Message;
            }
            ListBoxVisibilty = true;
            MessageBoxVisibilty = false;
            return rc;
        }

        /// <summary>
        /// Reloads the current folder's records straight into FaxRecordList and then decides the
        /// sign-in state. It returns false when anything throws, with the message shown, and
        /// restores the visibility flags in both cases.
        /// </summary>
        public async Task<bool> loadData()
        {
            bool rc = true;
            int total = 0;
            ListBoxVisibilty = false;
            MessageBoxVisibilty = true;
            NewFaxVisibilty = false;
            ErrorMessageBoxVisibilty = false;
            faxRecordList.Clear();
            try
            {
                ShowMaxRecordsMessageVisibilty = false;
                // The fetch and conversion below match the timer path step for step. The
                // difference is that records go into FaxRecordList as they are built, and the cap
                // message is set at the break.
                List<GrpcFaxRecord> grpcFaxRecordList = await CacheUtils.getInstance().loadCache<List<GrpcFaxRecord>>(
                    () => FaxWorkerServiceClientUtils.GetAllFaxRecords(FaxWatchedFolderName),
                    "GetAllFaxRecords_" + FaxWatchedFolderName, TimeSpan.FromMinutes(1), true);
                FaxService.Log.Info("loadData folder:" + FaxWatchedFolderName + "," + FaxWorkerServiceClientUtils.Desktop);
                if (FaxWatchedFolderName.CompareTo(
                        FaxWorkerServiceClientUtils.Desktop) == 0)
                {
                    NewFaxVisibilty = true;
                }
                foreach (GrpcFaxRecord grpcFax in grpcFaxRecordList)
                {
                    string faxNo = grpcFax.AllDisplayFaxNo;
                    if (grpcFax.AllDisplayFaxNo.Length == 0)
                    {
                        int number = 0;
                        foreach (GrpcFaxRecipient gfr in grpcFax.Recipients)
                        {
                            if (faxNo.Length > 0)
                                faxNo += ",";
                            if (gfr.Name.Length > 0)
                                faxNo += gfr.Name;
                            else
                                faxNo += gfr.Faxno;
                            if (number > 15) break;
                            number++;
                        }
                    }
                    baseFaxRecord fax = new baseFaxRecord();
                    fax.faxNo = faxNo;
                    fax.jobFile = grpcFax.Jobfile;
                    fax.pages = grpcFax.Pages;
                    fax.setStatus(grpcFax.Status);
                    fax.finishTime = String.Format("{0:g}", grpcFax.Processtime.ToDateTime().ToLocalTime());
                    fax.faxPos = grpcFax.FaxPos;
                    fax.allFaxNo = grpcFax.AllFaxNo;
                    fax.allFaxName = grpcFax.AllFaxName;
                    fax.allFaxFile = grpcFax.AllFaxFile;
                    FaxService.Log.Info("fax record:" + fax.jobFile
                                             + ", " + fax.status
                                             + ","
                                             + grpcFax.IsRecipientsError);
                    if (grpcFax.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_COMPLETED) == 0)
                    {
                        if (grpcFax.IsRecipientsError > 0)
                        {
                            fax.icon.setIcon(desktopFaxRecordIcon.iconType.Error);
                        }
                        else
                        {
                            fax.icon.setIcon(desktopFaxRecordIcon.iconType.Normal);
                        }
                    }
                    else if (grpcFax.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_ERROR) == 0)
                    {
                        fax.icon.setIcon(desktopFaxRecordIcon.iconType.Error);
                    }
                    else
                    {
                        fax.icon.setIcon(desktopFaxRecordIcon.iconType.Processing);
                    }
                    if (FaxWatchedFolderName.CompareTo(
                            FaxWorkerServiceClientUtils.Desktop) == 0)
                    {
                        total++;
                        faxRecordList.Add(new desktopFaxRecord(fax));
                    }
                    else
                    {
                        total++;
                        faxRecordList.Add(new channelFaxRecord(fax));
                    }
                    if (total >= 10000)
                    {
                        ShowMaxRecordsMessageVisibilty = true; 
                        break;
                    }
                }
                // Loads saved sign-in data. A non-null result means a stored sign-in exists, and
                // its photo URL becomes the login button icon.
                UserLoginReqData userLoginReqData = await SigninFileUtils.loadAysnc();

                if (userLoginReqData != null)
                {
                    LoginButtonIconPath = userLoginReqData.PhotoUrl;

                    IsShowingAskLoginDialog = false;
                }
                else
                {
                    // Without a stored sign-in, the button falls back to the default single-user
                    // image. The prompt is considered only if the user has not opted out and this
                    // process has not considered it yet.
                    LoginButtonIconPath = "pack://application:,,,/Images/ic_group_single.png";

                    if (!Properties.Settings.Default.NeverAskSigninAgain && !asked_sign_in)
                    {


                        // The flag is set before the time check, so within one run the check
                        // happens at most once, even when the one-day gap has not passed yet.
                        asked_sign_in = true;

                        // The saved Unix seconds become a DateTimeOffset with zero offset, so its
                        // DateTime holds UTC wall time and can be subtracted from DateTime.UtcNow.
                        // Example: saved 1000 and now 90000 seconds since the epoch gives 89000
                        // seconds, which exceeds 86400, so the prompt shows.
                        DateTimeOffset LastDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(Properties.Settings.Default.LastAskSigninTime);
                        var LastDateTime = LastDateTimeOffset.DateTime;

                        Console.WriteLine("LastAskSigninTime");
                        Console.WriteLine(LastDateTime);

                        var duration = DateTime.UtcNow.Subtract(LastDateTime);

                        var totalSeconds = duration.TotalSeconds;
                        Console.WriteLine($"totalSeconds: {totalSeconds}");

                        if (totalSeconds > ask_sign_in_seconds)
                        {
                            Console.WriteLine($"totalSeconds: {totalSeconds} > {ask_sign_in_seconds}");


                            // The current time is stored and saved before the prompt shows, so the
                            // next run waits another full day whether the user signs in or skips.
                            Properties.Settings.Default.LastAskSigninTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                            Properties.Settings.Default.Save();

                            IsShowingAskLoginDialog = true;
                        }

                    }                
                }
            }
            catch (Exception ex)
            {
                rc = false;
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "loadData() : " + ex.Message;
            }
            ListBoxVisibilty = true;
            MessageBoxVisibilty = false;
            return rc;
        }

        private delegate void
        Update_ui_background_callback(int state);

        /// <summary>
        /// The state argument is not used; the call does the same as the Refresh command.
        /// </summary>
        public async void RefreshScreen(int state) {
            RefreshMethod();
        }

        /// <summary>
        /// Reloads the records and then, if that succeeded, the balance. The folder list and
        /// Channels are not reloaded here.
        /// </summary>
        private async void RefreshMethod()
        {
            FaxService.Log.Info("Refresh Status View");
            bool rc = await loadData();
            if (rc)
            {
                rc = await LoadBalance();
            }
        }

        /// <summary>
        /// Shows the login dialog modally and acts only when it returns true; a false or null
        /// result changes nothing. The icon follows the dialog's stored sign-in data. The balance
        /// is updated from the login result when present, then from the logout result when it has a
        /// quota, so when both exist the logout values are set last.
        /// </summary>
        private void LoginMethod()
        {
            FaxService.Log.Info("Click LoginMethod");

            LoginDialog dialog = new LoginDialog();

            bool? dialogResult = dialog.ShowDialog();

            if (dialogResult == true)
            {
                if (dialog.UserLoginReqData == null)
                {
                    LoginButtonIconPath = "pack://application:,,,/Images/ic_group_single.png";
                }
                else
                {
                    LoginButtonIconPath = dialog.UserLoginReqData.PhotoUrl;
                }

                if(dialog.UserLoginResult != null)
                {
                    var balance = dialog.UserLoginResult.Quota;

                    FaxService.Log.Info("balance: "
                                             + balance.NonExpiredCredits + ", "
                                             + balance.PaidCredits);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        PaidPages = Convert.ToDecimal(balance.NonExpiredCredits);
                        ThisMonthBalance = Convert.ToDecimal(balance.FreePagesAvailable);
                    });
                }

                if (dialog.UserLogoutResult != null && dialog.UserLogoutResult.Quota != null)
                {
                    var balance = dialog.UserLogoutResult.Quota;

                    FaxService.Log.Info("balance: "
                                             + balance.NonExpiredCredits + ", "
                                             + balance.PaidCredits);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        PaidPages = Convert.ToDecimal(balance.NonExpiredCredits);
                        ThisMonthBalance = Convert.ToDecimal(balance.FreePagesAvailable);
                    });
                }
            }
        }

        private string _LoginButtonIconPath { get; set; } = "pack://application:,,,/Images/ic_group_single.png";
        public string LoginButtonIconPath
        {
            get { return _LoginButtonIconPath; }
            set
            {
                _LoginButtonIconPath = value;
                RaisePropertyChanged("LoginButtonIconPath");
            }
        }

        /// <summary>
        /// Sends a notification with empty content and "NewFaxBtn" as its text on the SWITCHPANEL
        /// token. Only Messenger recipients registered for that token receive it.
        /// </summary>
        private void NewFaxMethod()
        {
            Messenger.Default.Send(
                new NotificationMessage<string>(
                    "", "NewFaxBtn"),
                    "SWITCHPANEL");
        }

        /// <summary>
        /// Follows the same pattern as NewFaxMethod, with "PurchaseBtn" as the notification text.
        /// </summary>
        private void PurchaseMethod()
        {
            Messenger.Default.Send(
                new NotificationMessage<string>(
                    "", "PurchaseBtn"),
                    "SWITCHPANEL");
        }

        /// <summary>
        /// A null parameter is ignored. Otherwise the record's faxPos is sent as the message
        /// content, with "DetailFaxBtn" as the notification text.
        /// </summary>
        private void ViewRecordMethod(Object obj)
        {
            if (obj == null)
                return;
            baseFaxRecord item = obj as baseFaxRecord;
            Messenger.Default.Send(
                new NotificationMessage<string>(
                    item.faxPos.ToString(), "DetailFaxBtn"),
                    "SWITCHPANEL");
        }

        /// <summary>
        /// Takes the parameter as the folder name and saves it as LastFolder, so the constructor
        /// restores it on the next start. It then reloads the records for that folder; the balance
        /// is not reloaded here.
        /// </summary>
        private async void ChannelFilterMethod(Object obj)
        {
            FaxWatchedFolderName = obj as string;
            GeneralUI.Properties.Settings.Default.LastFolder
                = FaxWatchedFolderName;
            GeneralUI.Properties.Settings.Default.Save();
            await loadData();
            FaxService.Log.Info("Click ChannelFilterMethod");
        }

        /// <summary>
        /// Setting an empty string goes through the FilterText setter, which hides the clear button
        /// and refreshes the view to show all records.
        /// </summary>
        private void ClearSearchMethod()
        {
            FilterText = "";
        }

        /// <summary>
        /// The parameter must be a boxed int job ID, because the cast unboxes it. The ID is held in
        /// deleteID until the user confirms, and a second click before confirming replaces it.
        /// </summary>
        private void ClickRemoveJobMethod(Object obj)
        {
            DialogMsgContent
                = GlobalStrings.L_DIALOGUE_CONFIRM_TO_DELETE;
            IsMsgConfirmOpen = true;
            deleteID = (int)obj;
        }

        /// <summary>
        /// Closes the confirmation and starts the async delete without awaiting it; the delete
        /// reports its own result.
        /// </summary>
        private void ConfirmToDeleteMethod()
        {
            IsMsgConfirmOpen = false;
            ClickRemoveJobMethodAsync();
        }

        /// <summary>
        /// Closes the sign-in prompt before opening the modal login dialog, so the two are never
        /// shown together.
        /// </summary>
        private void ClickSigninMethod()
        {
            IsShowingAskLoginDialog = false;

            LoginMethod();
            
        }

        /// <summary>
        /// Skipping without the box checked only closes the prompt: asked_sign_in already stops it
        /// for this run, and the saved time delays it a day. Checking the box saves
        /// NeverAskSigninAgain, after which loadData no longer considers the prompt.
        /// </summary>
        private void ClickSkipSigninMethod()
        {
            IsShowingAskLoginDialog = false;
            if(NeverAskAgainChecked)
            {
                Properties.Settings.Default.NeverAskSigninAgain = true;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// The job ID is sent as its decimal string, so 42 becomes "42". On success, RefreshMethod
        /// reloads the records and balance. On failure, the service message is shown and the list
        /// is left as it was.
        /// </summary>
        private async void ClickRemoveJobMethodAsync()
        {
            FaxService.Log.Info("Click ClickRemoveJobMethodAsync");
            int JobID = deleteID;
            GrpcStatus rc
                = await FaxWorkerServiceClientUtils.DeleteFaxRecord(
                    "" + JobID);
            if (rc.Success)
            {
                FaxService.Log.Info("Click ClickRemoveJobMethodAsync Success");
                RefreshMethod();
            }
            else
            {
                FaxService.Log.Info("Click ClickRemoveJobMethodAsync Failure:" + rc.Message);
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "ClickRemoveJobMethodAsync : " + rc.Message;
            }
        }
    }
}
