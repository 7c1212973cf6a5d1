/*
 * Backs the settings screen. The constructor starts a load that fetches quota, user details,
 * watched folders and the purge period through FaxWorkerServiceClientUtils. RefreshData then turns
 * that state into a flat list of header and content records, which the view binds through
 * FaxSettingList. Row clicks arrive through ClickRecordCommand, which dispatches first on the
 * row's Tag and then on its localized Title, either raising a dialog flag, launching a URL or
 * showing the login window. Dialog OK commands read back SettingValue or OptionValue, which the
 * click handler seeded, send the change to the service and rebuild the list from the reply.
 * Service failures are caught and shown through ErrorMessageBoxVisibilty and DisplayErrorMessage,
 * while MessageBoxVisibilty covers busy periods.
 */
using CsvHelper;
using FaxGrpc;
using FaxWorkerService;
using Google.Protobuf;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GeneralUI.Util;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Web;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Windows.Input;
using Newtonsoft.Json;
using Ude;
using GeneralUI.Utils;

namespace GeneralUI.ViewModels
{
    public  class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Public backing field for FaxSettingList; assigning it directly, as the constructor does,
        /// raises no change notification, so the view only sees lists assigned through the
        /// property.
        /// </summary>
        public ObservableCollection<Object> faxSettingList { get; set; } = new();
        public string userID;
        public string userName;
        public string userEmail;
        public string userPageSize;
        /// <summary>
        /// Written only through the UserResult setter, so userID, userName, userEmail and
        /// userPageSize are refreshed from it each time it changes.
        /// </summary>
        private FaxWorkerService.GetUserResult _UserResult;
        /// <summary>
        /// Watched folders as last returned by the service; its Values are folder paths, which the
        /// add handler checks for duplicates and for success.
        /// </summary>
        public Dictionary<string, string> channels;
        /// <summary>
        /// Purge period text exactly as the service returned it; replaced by setPurgeDataPeriod
        /// only after the service accepts a new value.
        /// </summary>
        public string purgeData;

        private bool _ListBoxVisibilty = true;
        private bool _MessageBoxVisibilty = false;
        private bool _IsUserIDDialogOpen = false;
        private bool _IsDeleteAccountDialgOpen = false;
        private bool _IsDeleteAccountDialogSuccessful = false;
        private bool _IsUsernameDialogOpen = false;
        private bool _IsEmailDialogOpen = false;
        private bool _IsPageSizeDialogOpen = false;
        private bool _IsConfirmDialogOpen = false;
        private bool _IsAddWatchedFolderDialogOpen = false;
        private bool _IsPurgeDataDialogOpen = false;
        private bool _ErrorMessageBoxVisibilty = false;
        private string _DisplayErrorMessage = "";
        /// <summary>
        /// Shared editing buffer for the user ID, name, email and purge dialogs: ClickRecordMethod
        /// copies the clicked row's content in before opening a dialog, and the matching OK handler
        /// reads the edited text back.
        /// </summary>
        private string _SettingValue = "";
        private string _MessageValue = "";
        /// <summary>
        /// Page size chosen in the page-size dialog; LoadData seeds it with the current size so the
        /// dialog starts on that value.
        /// </summary>
        private string _OptionValue = "";
        private string _IsConfirmDialogTitle = "";
        private string _IsConfirmDialogMessage = "";
        private Properties.strings.GlobalStrings _strings = new Properties.strings.GlobalStrings();

        #region Text Const
        /// <summary>
        /// Tag values that RefreshData attaches to specific rows; ClickRecordMethod matches these
        /// rows by tag, and every other row by title.
        /// </summary>
        const string tag_view_my_monthly_paln = "tag_view_my_monthly_paln";
        const string tag_renew_plan = "tag_renew_plan";
        const string tag_show_login = "tag_show_login";
        #endregion Text Const

        /// <summary>
        /// Replaced as a whole by LoadData and deleteAccount; RefreshData and the renew and portal
        /// clicks read it.
        /// </summary>
        public Quota Quota { get; set; } = new Quota();

        public ObservableCollection<Object> FaxSettingList
        {
            get => faxSettingList;
            set
            {
                faxSettingList = value;
                RaisePropertyChanged("FaxSettingList");
            }
        }

        public ICommand ClickRecordCommand { get; private set; }
        public ICommand ClickUserIDDailLogCopyCommand { get; private set; }
        public ICommand ClickUsernameDailLogOKCommand { get; private set; }
        public ICommand ClickEmailDailLogOKCommand { get; private set; }
        public ICommand ClickPageSizeDailLogOKCommand { get; private set; }
        public ICommand ClickAddWatchedFolderCommand { get; private set; }
        public ICommand ClickRemoveWatchedFolderCommand { get; private set; }
        public ICommand ClickChannelDescriptionLinkCommand { get; private set; }
        public ICommand ClickPurgeDataCommand { get; private set; }
        public ICommand ClickDeleteAccountCommand { get; private set; }



        public bool ListBoxVisibilty
        {
            get { return _ListBoxVisibilty; }
            set
            {
                _ListBoxVisibilty = value;
                RaisePropertyChanged("ListBoxVisibilty");
            }
        }

        public bool MessageBoxVisibilty
        {
            get { return _MessageBoxVisibilty; }
            set
            {
                _MessageBoxVisibilty = value;
                RaisePropertyChanged("MessageBoxVisibilty");
            }
        }

        public bool IsUserIDDialogOpen
        {
            get => _IsUserIDDialogOpen;
            set
            {
                _IsUserIDDialogOpen = value;
                RaisePropertyChanged("IsUserIDDialogOpen");
            }
        }

        public bool IsDeleteAccountDialgOpen
        {
            get => _IsDeleteAccountDialgOpen;
            set
            {
                _IsDeleteAccountDialgOpen = value;
                RaisePropertyChanged("IsDeleteAccountDialgOpen");
            }
        }

        public bool IsDeleteAccountDialogSuccessful
        {
            get => _IsDeleteAccountDialogSuccessful;
            set
            {
                _IsDeleteAccountDialogSuccessful = value;
                RaisePropertyChanged("IsDeleteAccountDialogSuccessful");
            }
        }

        public bool IsUsernameDialogOpen
        {
            get => _IsUsernameDialogOpen;
            set
            {
                _IsUsernameDialogOpen = value;
                RaisePropertyChanged("IsUsernameDialogOpen");
            }
        }

        public bool IsEmailDialogOpen
        {
            get => _IsEmailDialogOpen;
            set
            {
                _IsEmailDialogOpen = value;
                RaisePropertyChanged("IsEmailDialogOpen");
            }
        }

        public bool IsPageSizeDialogOpen
        {
            get => _IsPageSizeDialogOpen;
            set
            {
                _IsPageSizeDialogOpen = value;
                RaisePropertyChanged("IsPageSizeDialogOpen");
            }
        }

        public bool IsConfirmDialogOpen
        {
            get => _IsConfirmDialogOpen;
            set
            {
                _IsConfirmDialogOpen = value;
                RaisePropertyChanged("IsConfirmDialogOpen");
            }
        }

        public bool IsAddWatchedFolderDialogOpen
        {
            get => _IsAddWatchedFolderDialogOpen;
            set
            {
                _IsAddWatchedFolderDialogOpen = value;
                RaisePropertyChanged("IsAddWatchedFolderDialogOpen");
            }
        }

        public bool IsPurgeDataDialogOpen
        {
            get => _IsPurgeDataDialogOpen;
            set
            {
                _IsPurgeDataDialogOpen = value;
                RaisePropertyChanged("IsPurgeDataDialogOpen");
            }
        }

        public bool ErrorMessageBoxVisibilty
        {
            get { return _ErrorMessageBoxVisibilty; }
            set
            {
                _ErrorMessageBoxVisibilty = value;
                RaisePropertyChanged("ErrorMessageBoxVisibilty");
            }
        }


        public string DisplayErrorMessage
        {
            get => _DisplayErrorMessage;
            set
            {
                _DisplayErrorMessage = value;
                RaisePropertyChanged("DisplayErrorMessage");
            }
        }

        public string SettingValue
        {
            get => _SettingValue;
            set
            {
                _SettingValue = value;
                RaisePropertyChanged("SettingValue");
            }
        }

        public string MessageValue
        {
            get => _MessageValue;
            set
            {
                _MessageValue = value;
                RaisePropertyChanged("MessageValue");
            }
        }

        public string OptionValue
        {
            get => _OptionValue;
            set
            {
                _OptionValue = value;
                RaisePropertyChanged("OptionValue");
            }
        }

        public string IsConfirmDialogTitle
        {
            get => _IsConfirmDialogTitle;
            set
            {
                _IsConfirmDialogTitle = value;
                RaisePropertyChanged("IsConfirmDialogTitle");
            }
        }

        public string IsConfirmDialogMessage
        {
            get => _IsConfirmDialogMessage;
            set
            {
                _IsConfirmDialogMessage = value;
                RaisePropertyChanged("IsConfirmDialogMessage");
            }
        }




        public Properties.strings.GlobalStrings Strings => _strings;


        /// <summary>
        /// The setter derives the display fields from the new value and reads UserSettings without
        /// a null check, so the value and its UserSettings must be non-null. The page size is
        /// normalized: a null or empty size becomes "A4", and "letter" becomes "LETTER".
        /// </summary>
        public FaxWorkerService.GetUserResult UserResult
        {
            get => _UserResult;
            set
            {
                _UserResult = value;
                userID = _UserResult.Username;
                userName = _UserResult.UserSettings.FullName;
                userEmail = _UserResult.UserSettings.Email;
                userPageSize = _UserResult.UserSettings.PageSize;
                if (userPageSize == null || userPageSize == "")
                {
                    userPageSize = "A4";
                }
                userPageSize = userPageSize.ToUpper();
            }
        }







        /// <summary>
        /// Resolves whichever SettingsViewModel instance the ServiceLocator is configured to
        /// return, which need not be this object.
        /// </summary>
        public SettingsViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SettingsViewModel>();
            }
        }


        public SettingsViewModel()
        {
            FaxWorkerService.FaxService.Log.Info("start setting view model");

            faxSettingList = new ObservableCollection<object>();
            ClickRecordCommand = new RelayCommand<object>(ClickRecordMethod);
            ClickUserIDDailLogCopyCommand = new RelayCommand(ClickUserIDDailLogCopyMethod);
            ClickUsernameDailLogOKCommand = new RelayCommand(ClickUsernameDailLogOKMethod);
            ClickEmailDailLogOKCommand = new RelayCommand(ClickEmailDailLogOKMethod);
            ClickPageSizeDailLogOKCommand = new RelayCommand(ClickPageSizeDailLogOKMethod);
            ClickAddWatchedFolderCommand = new RelayCommand(ClickAddWatchedFolderMethod);
            // The command's string parameter is passed on as object; the async handler rejects
            // anything that is not a string, including null.
            ClickRemoveWatchedFolderCommand = new RelayCommand<string>((s) => ClickRemoveWatchedFolderMethod(s));
            ClickChannelDescriptionLinkCommand = new RelayCommand(ClickChannelDescriptionLinkMethod);
            ClickPurgeDataCommand = new RelayCommand(ClickPurgeDataMethod);
            ClickDeleteAccountCommand = new RelayCommand(ClickDeleteAccountMethod);

            FaxWorkerService.FaxService.Log.Info(Thread.CurrentThread.CurrentUICulture.Name);
            // Shown in the busy box while LoadData runs, and set again by deleteAccount, since
            // setUserInfo and setPurgeDataPeriod overwrite it with a saving message.
            MessageValue = Properties.strings.GlobalStrings.L_DIALOGUE_LOADING_DATA;

            IsUserIDDialogOpen = false;
            IsUsernameDialogOpen = false;
            IsEmailDialogOpen = false;
            IsPageSizeDialogOpen = false;
            IsConfirmDialogOpen = false;
            IsPurgeDataDialogOpen = false;

            // Not awaited: the constructor returns before any service data arrives, and the list
            // is filled later when RefreshData assigns FaxSettingList.
            initData();
        }

        /// <summary>
        /// Hides the list and clears any earlier error, runs LoadData on a thread-pool thread so
        /// the service calls start off the UI thread, then shows the list again.
        /// </summary>
        private async void initData()
        {
            FaxWorkerService.FaxService.Log.Info("call initData");
            ListBoxVisibilty = false;
            ErrorMessageBoxVisibilty = false;
            await Task.Run(() =>
            {
                LoadData();
            });
            ListBoxVisibilty = true;
        }

        /// <summary>
        /// Asks the service for a portal login URL and opens it in the default browser. A failed
        /// response shows the first error message, or a generic text when no errors are listed. A
        /// successful reply with an empty URL does nothing.
        /// </summary>
        private async Task GetWebPortalLoginUrl()
        {
            FaxWorkerService.FaxService.Log.Info("call GetWebPortalLoginUrl");
            try
            {
                GrpcEFaxWebResponse info = await FaxWorkerServiceClientUtils.GetWebPortalLoginUrl("");
                if (!info.Success)
                {
                    string error = "Cannot load WebPortalLoginUrl";
                    if (info.Errors.Count > 0)
                    {
                        error = info.Errors[0].Message;
                    }
                    ErrorMessageBoxVisibilty = true;
                    DisplayErrorMessage = "GetWebPortalLoginUrl() : " + error;
                    return;
                }
                // The response's Data is JSON text; only its LoginUrl is used here.
                WebPortalLoginUrlResult webPortalLoginUrlResult = JsonConvert.DeserializeObject<WebPortalLoginUrlResult>(info.Data);

                if (webPortalLoginUrlResult.LoginUrl != null && webPortalLoginUrlResult.LoginUrl != "")
                {
                    runProcess(webPortalLoginUrlResult.LoginUrl);
                }
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "GetWebPortalLoginUrl() : " + e.Message;
            }
        }

        /// <summary>
        /// Loads in a fixed order: quota, then user info, then watched folders, then purge period,
        /// then RefreshData. A failed or empty reply for quota or user info throws. The catch shows
        /// the message, skips the remaining steps and leaves the list as it was. The busy box is
        /// hidden on both paths.
        /// </summary>
        private async void LoadData()
        {
            FaxWorkerService.FaxService.Log.Info("call LoadData");
            MessageBoxVisibilty = true;
            try
            {

                GrpcEFaxWebResponse info = await FaxWorkerServiceClientUtils.GetUserQuota();
                if (!info.Success || info.Data == null || info.Data == "")
                {
                    throw new Exception("Cannot load user info!");
                }
                // Quota must be set before RefreshData, which builds the plan section from it.
                Quota = JsonConvert.DeserializeObject<Quota>(info.Data);
                

                GrpcEFaxWebResponse result = await FaxWorkerServiceClientUtils.GetUserInfo();
                if (!result.Success || result.Data == null || result.Data == "")
                {
                    throw new Exception("Cannot load user info!");
                }
                // Goes through the UserResult setter, so the name, email and normalized page size
                // are ready when RefreshData reads them.
                UserResult = JsonConvert.DeserializeObject<GetUserResult>(result.Data);

                channels = await FaxWorkerServiceClientUtils.GetFileFaxWatchedFolders();
                purgeData = await FaxWorkerServiceClientUtils.GetPurgeDataPeriod();
                // Seeds the page-size dialog with the normalized value, for example "A4".
                OptionValue = userPageSize;

                RefreshData();
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "LoadData() : " + e.Message;
            }
            MessageBoxVisibilty = false;
        }


        /// <summary>
        /// Converts seconds since the Unix epoch to local time; for example, 86400 gives one day
        /// after the epoch, shifted to the machine's time zone.
        /// </summary>
        public static DateTime UnixTimestampToDateTime(long unixTimeSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTimeSeconds).LocalDateTime;
        }

        /// <summary>
        /// Builds a complete new collection and assigns it once at the end, so the view gets one
        /// replacement instead of many item events. Sections follow this order: monthly plan, user
        /// info and sign-in row, fax options, watched folders with purge period, about, and an
        /// optional delete-account row.
        /// </summary>
        private async void RefreshData()
        {
            FaxWorkerService.FaxService.Log.Info("call RefreshData");
            ObservableCollection<Object> tFaxSettingList = new ObservableCollection<object>();
            tFaxSettingList.Clear();

            tFaxSettingList.Add(new settingFaxGroupItemHeaderRecord(Properties.strings.GlobalStrings.L_SETTING_MONTHLY_PLAN));
            // With no Quota, the plan section shows only its header.
            if (Quota != null)
            {
                if (Quota.Subscription != null)
                {
                    // Subscription dates arrive as Unix timestamps and are shown without the
                    // weekday.
                    DateTime cut_off_date = DatetimeUtils.ConvertFromUnixTimestamp(Quota.Subscription.CurrentCutOffDate);
                    DateTime service_end_date = DatetimeUtils.ConvertFromUnixTimestamp(Quota.Subscription.ServiceEndDate);

                    tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.account_no, Quota.Subscription.AccountNo));
                    tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.cut_off_date, MyResourceLoader.GetDateTimeStringNoWeekOfDay(cut_off_date)));
                    tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.service_end_date, MyResourceLoader.GetDateTimeStringNoWeekOfDay(service_end_date)));
                }

                // Rows built with an empty content and a tag are actions; ClickRecordMethod
                // handles them through its tag switch.
                if (Quota.ShowPortalLink)
                {
                    tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.view_my_monthly_paln, "", tag_view_my_monthly_paln));
                }

                if (Quota.RenewPlanUrl != null && Quota.RenewPlanUrl != "")
                {
                    tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.renew_paln, "" , tag_renew_plan));
                }

                // Without a subscription, an apply row is added instead; ClickRecordMethod
                // recognizes it by its title and opens the plans page.
                if (Quota.Subscription == null)
                {
                    tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.L_SETTING_MONTHLY_PLAN_APPLY, ""));
                }

            }

            tFaxSettingList.Add(new settingFaxGroupItemHeaderRecord(Properties.strings.GlobalStrings.L_SETTING_USER_INFO));
            tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.L_SETTING_USER_ID, userID));
            tFaxSettingList.Add(new settingFaxGroupItemInputContentRecord(Properties.strings.GlobalStrings.L_SETTING_USER_NAME, Properties.strings.GlobalStrings.L_SETTING_USER_NAME_DESC, userName, ""));
            tFaxSettingList.Add(new settingFaxGroupItemInputContentRecord(Properties.strings.GlobalStrings.L_SETTING_EMAIL, Properties.strings.GlobalStrings.L_SETTING_EMAIL_DESC, userEmail, ""));


            // The sign-in row is the default; it is swapped for the signed-in user's card only
            // when the saved sign-in data matches both the login ID and the account type of
            // UserResult.Login.
            bool showLogin = true;
            if (UserResult != null && UserResult.Login != null)
            {
                FaxWorkerService.UserLoginReqData userLoginReqData = await SigninFileUtils.loadAysnc();
                // When no saved sign-in file is found, the sign-in row is shown.
                if (userLoginReqData != null && userLoginReqData.LoginID == UserResult.Login.LoginID && userLoginReqData.AccountType == UserResult.Login.AccountType)
                {
                    showLogin = false;
                    // Built-in icon used when the saved sign-in has no photo URL.
                    string PhotoUrl = "pack://application:,,,/Images/ic_group_single.png";
                    if (userLoginReqData.PhotoUrl != null && userLoginReqData.PhotoUrl != "")
                    {
                        PhotoUrl = userLoginReqData.PhotoUrl;
                    }
                    // Carries the same tag as the sign-in row, so clicking the user card also
                    // opens the login dialog.
                    tFaxSettingList.Add(new settingFaxGroupItemInputContentRecordWithIcon(userLoginReqData.DisplayName, userLoginReqData.Email, PhotoUrl, tag_show_login));
                }
            }

            if (showLogin)
            {
                tFaxSettingList.Add(new settingFaxGroupItemInputContentRecordWithIcon(Properties.strings.GlobalStrings.sign_in, Properties.strings.GlobalStrings.sign_in_to_get_one_credit, "pack://application:,,,/Images/ic_group_single.png", tag_show_login));
            }



            tFaxSettingList.Add(new settingFaxGroupItemHeaderRecord(Properties.strings.GlobalStrings.L_SETTING_FAX_OPTIONS));
            // The display text joins the size and a label, for example "A4 " plus L_SETTING_SIZES;
            // the bare size is passed as a separate argument.
            tFaxSettingList.Add(new settingFaxGroupItemInputSelectContentRecord(Properties.strings.GlobalStrings.L_SETTING_PAGE_SIZE, "", userPageSize + " " + Properties.strings.GlobalStrings.L_SETTING_SIZES, userPageSize));



            tFaxSettingList.Add(new settingFaxGroupItemHeaderRecord(Properties.strings.GlobalStrings.L_SETTING_WATCHED_FOLDER_FAXING));
            tFaxSettingList.Add(new settingFaxGroupItemChannelDescriptionRecord(Properties.strings.GlobalStrings.L_SETTING_WATCHED_FOLDER_DESCRIPTION_START, Properties.strings.GlobalStrings.L_SETTING_WATCHED_FOLDER_DESCRIPTION_HYPERTEXT, Properties.strings.GlobalStrings.L_SETTING_WATCHED_FOLDER_DESCRIPTION_END));
            // The add and remove handlers replace this single row in place with one built from the
            // updated channels.
            tFaxSettingList.Add(new settingFaxGroupItemWatchedFolderRecord(Properties.strings.GlobalStrings.L_SETTING_WATCHED_FOLDERS, channels));
            // ClickRecordMethod finds this row by title and opens the purge dialog, seeding it
            // with the row's content.
            tFaxSettingList.Add(new settingFaxGroupItemInputContentRecord(Properties.strings.GlobalStrings.L_SETTING_PURGE_DATA_PERIOD, Properties.strings.GlobalStrings.L_SETTING_PURGE_DATA_PERIOD_DESC, purgeData.ToString(), Properties.strings.GlobalStrings.L_SETTING_PURGE_DATA_PERIOD_DAY));

            tFaxSettingList.Add(new settingFaxGroupItemHeaderRecord(Properties.strings.GlobalStrings.L_SETTING_ABOUT));
            tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.L_SETTING_APP_VERSION, DeviceInfo.AppVer));
            tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.L_SETTING_FAQ, ""));
            tFaxSettingList.Add(new settingFaxGroupItemContentRecord(Properties.strings.GlobalStrings.L_SETTING_CONTACT_US, ""));




            // The delete-account row appears only when the service sets ShowDeleteAccount; its tag
            // opens the confirmation dialog.
            if (UserResult.ShowDeleteAccount)
            {
                tFaxSettingList.Add(new settingFaxGroupItemDeleteAccount(Properties.strings.GlobalStrings.L_SETTING_DELETE_ACCOUNT, Properties.strings.GlobalStrings.delete_account_hints, tag_delete_account));
            }

            // Assigning through the property raises FaxSettingList, so the view rebinds to the new
            // list.
            FaxSettingList = tFaxSettingList;
        }

        const string tag_delete_account = "tag_delete_account";
        /// <summary>
        /// Handles a click on any row. Null is ignored. Tagged rows are dispatched by the switch
        /// and return. Other rows are matched by comparing Title with the current localized
        /// strings, so a title only matches when it equals the resource text that RefreshData used.
        /// Each title branch casts to the record type RefreshData created for that title.
        /// </summary>
        private void ClickRecordMethod(object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Rows are expected to derive from settingFaxGroupItemBaseRecord, which supplies Title
            // and Tag.
            settingFaxGroupItemBaseRecord fgroup = obj as settingFaxGroupItemBaseRecord;
            FaxWorkerService.FaxService.Log.Info("Click ClickRecordMethod:" + fgroup.Title);

            switch (fgroup.Tag)
            {
                case tag_delete_account:
                    {
                        IsDeleteAccountDialgOpen = true;
                        return;
                    }
                case tag_renew_plan:
                    {
                        if (Quota.RenewPlanUrl != null && Quota.RenewPlanUrl != "")
                        {
                            runProcess(Quota.RenewPlanUrl);
                        }
                        return;
                    }
                case tag_view_my_monthly_paln:
                    {
                        if (Quota.ShowPortalLink)
                        {
                            // Not awaited; GetWebPortalLoginUrl reports its own errors through the
                            // error box.
                            GetWebPortalLoginUrl();
                        }
                        return;
                    }
                case tag_show_login:
                    {
                        Views.LoginDialog loginDialog = new Views.LoginDialog();
                        // ShowDialog is modal and returns a nullable bool; only an explicit true
                        // counts as a successful login.
                        var result = loginDialog.ShowDialog();
                        if (result != null && result == true)
                        {
                            // The login dialog's user result replaces the current one, and the
                            // list is rebuilt so the sign-in row shows the new account.
                            UserResult = loginDialog.UserResult;
                            RefreshData();
                        }
                        return;
                    }
                default:
                    break;
            }





            if (fgroup.Title.CompareTo(Properties.strings.GlobalStrings.L_SETTING_USER_ID) == 0)
            {
                // The user ID row is a plain content record, while the name and email rows are
                // input records, matching the types RefreshData used.
                SettingValue = (fgroup as settingFaxGroupItemContentRecord).Content;
                IsUserIDDialogOpen = true;
            }
            else if (fgroup.Title.CompareTo(Properties.strings.GlobalStrings.L_SETTING_USER_NAME) == 0)
            {
                SettingValue = (fgroup as settingFaxGroupItemInputContentRecord).Content;
                IsUsernameDialogOpen = true;
            }
            else if (fgroup.Title.CompareTo(Properties.strings.GlobalStrings.L_SETTING_EMAIL) == 0)
            {
                SettingValue = (fgroup as settingFaxGroupItemInputContentRecord).Content;
                IsEmailDialogOpen = true;
            }

            // A separate if rather than part of the else-if chain; the return stops the later
            // title checks from running.
            if (fgroup.Title.CompareTo(Properties.strings.GlobalStrings.L_SETTING_PURGE_DATA_PERIOD) == 0)
            {
                SettingValue = (fgroup as settingFaxGroupItemInputContentRecord).Content;
                IsPurgeDataDialogOpen = true;
                return;
            }

            if (fgroup.Title.CompareTo(Properties.strings.GlobalStrings.L_SETTING_FAQ) == 0)
            {
                string url = "https://fax-portal.example/";
                // The FAQ page language comes from the app's resources rather than from the
                // current culture.
                url += "faq.html?lang=" + Properties.strings.GlobalStrings.L_APP_LANGUAGE;
                runProcess(url);
                return;
            }

            if (fgroup.Title.CompareTo(Properties.strings.GlobalStrings.L_SETTING_CONTACT_US) == 0)
            {
                string subject = Properties.strings.GlobalStrings.L_MAIL_SUBJECT_WELTERA;
                // The body template receives user ID, app version, device model with device ID, OS
                // version and culture name, in that order, as its format arguments.
                string msg = string.Format(Properties.strings.GlobalStrings.L_MAIL_BODY_WELTERA,
                    userID,
                    DeviceInfo.AppVer,
                    DeviceInfo.DeviceModel + ", " + DeviceInfo.Id,
                    DeviceInfo.OSVer,
                    CultureInfo.CurrentCulture.Name
                    );
                // Only the body is escaped with EscapeDataString; the subject is inserted as-is
                // from resources.
                string url = $"mailto:{GeneralUIConfig.Instance.SupportEmail}?subject={subject}&body=" + (Uri.EscapeDataString(msg));
                runProcess(url);
                return;
            }

            if (fgroup.Title.CompareTo(Properties.strings.GlobalStrings.L_SETTING_MONTHLY_PLAN_APPLY) == 0)
            {
                string url = "https://fax-portal.example/monthly-plans.html";
                if (CultureInfo.CurrentCulture.Name.StartsWith("zh"))
                {
                    url += "?lang=en";
                }
                else
                {
                    url += "?lang=en";
                }
                // Name, email and user ID are URL-encoded so that spaces, ampersands and similar
                // characters don't break the query; HttpUtility.UrlEncode writes a space as "+".
                url += ("&name=" + HttpUtility.UrlEncode(userName));
                url += ("&email=" + HttpUtility.UrlEncode(userEmail));
                url += ("&user_name=" + HttpUtility.UrlEncode(userID));

                runProcess(url);
                return;
            }

            if (fgroup.Title.CompareTo(Properties.strings.GlobalStrings.L_SETTING_PAGE_SIZE) == 0)
            {
                // Seeds the dialog from the row's second content value rather than from its
                // display text.
                OptionValue = (fgroup as settingFaxGroupItemInputSelectContentRecord).Content2;
                IsPageSizeDialogOpen = true;
            }
        }


        /// <summary>
        /// UseShellExecute lets the shell open http and mailto URLs with the default handler; on
        /// .NET Core its default is false, so without it the URL would be treated as an executable
        /// path.
        /// </summary>
        private void runProcess(string url)
        {
            var processInfo = new ProcessStartInfo(url)
            {
                UseShellExecute = true
            };
            Process.Start(processInfo);
        }

        private void ClickUserIDDailLogCopyMethod()
        {
            FaxWorkerService.FaxService.Log.Info("Click ClickUserIDDailLogCopyMethod:");
            // Copies the stored userID rather than the dialog buffer, then closes the dialog.
            System.Windows.Forms.Clipboard.SetText(userID);
            IsUserIDDialogOpen = false;
        }

        /// <summary>
        /// SetUserInfo takes name, email and page size together, so the edited name is sent along
        /// with the current email and page size.
        /// </summary>
        private void ClickUsernameDailLogOKMethod()
        {
            FaxWorkerService.FaxService.Log.Info("Click ClickUsernameDailLogOKMethod:");
            IsUsernameDialogOpen = false;
            FaxWorkerService.FaxService.Log.Info("Click ClickUsernameDailLogOKMethod:" + SettingValue);
            // Not awaited; setUserInfo manages its own busy and error state.
            setUserInfo(SettingValue, userEmail, userPageSize);
        }

        private void ClickEmailDailLogOKMethod()
        {
            FaxWorkerService.FaxService.Log.Info("Click ClickEmailDailLogOKMethod:");
            IsEmailDialogOpen = false;
            FaxWorkerService.FaxService.Log.Info("Click ClickEmailDailLogOKMethod:" + SettingValue);
            // Same pattern as the name dialog, with the edited email replacing only the email.
            setUserInfo(userName, SettingValue, userPageSize);
        }


        private void ClickPageSizeDailLogOKMethod()
        {
            FaxWorkerService.FaxService.Log.Info("Click ClickEmailDailLogOKMethod:");
            IsPageSizeDialogOpen = false;
            // An empty selection closes the dialog without sending anything.
            if (OptionValue.Length > 0)
            {
                FaxWorkerService.FaxService.Log.Info("Click ClickPageSizeDailLogOKMethod:" + OptionValue);
                setUserInfo(userName, userEmail, OptionValue);
            }
        }

        private void ClickPurgeDataMethod()
        {
            FaxWorkerService.FaxService.Log.Info("Click ClickPurgeDataMethod:");
            IsPurgeDataDialogOpen = false;
            // An empty entry closes the dialog without saving.
            if (SettingValue.Length > 0)
            {
                FaxWorkerService.FaxService.Log.Info("Click ClickPurgeDataMethod:" + SettingValue);
                setPurgeDataPeriod(SettingValue);
            }
        }


        private void ClickDeleteAccountMethod()
        {
            FaxWorkerService.FaxService.Log.Info("Click ClickDeleteAccountMethod:");
            IsDeleteAccountDialgOpen = false;
            FaxWorkerService.FaxService.Log.Info("Click ClickDeleteAccountMethod:" + SettingValue);
            // Not awaited; deleteAccount shows progress, errors and the success dialog on its own.
            deleteAccount();
        }

        /// <summary>
        /// Calls the service to delete the account. On success, the reply holds a replacement quota
        /// and user details, so the list is rebuilt for the resulting account before the success
        /// dialog opens. On failure, the first error message, or "unknown error!", is shown. The
        /// busy box is hidden in every case.
        /// </summary>
        private async Task deleteAccount()
        {
            MessageValue = Properties.strings.GlobalStrings.L_DIALOGUE_LOADING_DATA;
            MessageBoxVisibilty = true;
            try
            {
                GrpcEFaxWebResponse result = await FaxWorkerServiceClientUtils.DeleteAccount();

                if (result.Success)
                {
                    DeleteAccountResult deleteAccountResult = JsonConvert.DeserializeObject<DeleteAccountResult>(result.Data);
                    // UserDetails goes through the UserResult setter, so it must be non-null with
                    // UserSettings set.
                    Quota = deleteAccountResult.Quota;
                    UserResult = deleteAccountResult.UserDetails;
                    RefreshData();
                    IsDeleteAccountDialogSuccessful = true;

                }
                else
                {
                    ErrorMessageBoxVisibilty = true;
                    string error = "deleteAccount() : ";
                    if (result.Errors.Count > 0)
                    {
                        error += result.Errors.First().Message;
                    }
                    else
                    {
                        error += "unknown error!";
                    }
                    DisplayErrorMessage = error;
                }
            }
            catch (Exception ex)
            {
                MessageBoxVisibilty = false;
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "deleteAccount() : " + ex.Message;
            }
            MessageBoxVisibilty = false;
        }

        private void ClickAddWatchedFolderMethod()
        {
            // Discards the task; ClickAddWatchedFolderMethodAsync catches its own exceptions and
            // reports them through the error box.
            _ = ClickAddWatchedFolderMethodAsync();

        }

        /// <summary>
        /// Lets the user pick a folder and registers it with the service. A selection with no
        /// backslash gets one appended, so "C:" becomes "C:\". A path equal to its own root, such
        /// as "C:\", is never sent to the service. A path such as "D:\Scans" has root "D:\", so it
        /// is checked for duplicates and then sent. Success is judged by whether the returned
        /// channels contain the path.
        /// </summary>
        private async Task ClickAddWatchedFolderMethodAsync()
        {
            System.Windows.Forms.FolderBrowserDialog fbDlg = new System.Windows.Forms.FolderBrowserDialog();

            if (fbDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    string filename = fbDlg.SelectedPath;
                    if (!filename.Contains("\\"))
                    {
                        filename = filename + "\\";
                    }
                    if (Path.GetPathRoot(filename).CompareTo(filename) != 0)
                    {
                        //Not a drive, then have to set path
                        if (channels != null && channels.Values.Contains(filename))
                        {
                            ErrorMessageBoxVisibilty = true;
                            DisplayErrorMessage = "Folder " + filename + " already exists!";
                            return;
                        }
                        // The service returns the full updated folder map, which replaces
                        // channels.
                        channels = await FaxWorkerServiceClientUtils.AddFileFaxWatchedFolder(filename);
                    }

                    // Confirms success by membership in the map; a drive root that was never added
                    // ends up here and shows the failure message.
                    if (channels != null && channels.Values.Contains(filename))
                    {
                        var index = 0;
                        // Replaces the watched-folder row at the same position. The break matters:
                        // the collection changes inside the foreach, and continuing the loop would
                        // throw on the next step.
                        foreach (var item in FaxSettingList)
                        {
                            if (item.GetType().Name == "settingFaxGroupItemWatchedFolderRecord")
                            {
                                FaxSettingList.RemoveAt(index);
                                FaxSettingList.Insert(index, new settingFaxGroupItemWatchedFolderRecord(Properties.strings.GlobalStrings.L_SETTING_WATCHED_FOLDERS, channels));
                                break;
                            }
                            index++;
                        }
                    }
                    else
                    {
                        ErrorMessageBoxVisibilty = true;
                        DisplayErrorMessage = Properties.strings.GlobalStrings.L_SETTING_ADD_WATCHED_FOLDER_FAILURE;
                    }

                }
                catch (Exception ex)
                {
                    ErrorMessageBoxVisibilty = true;
                    DisplayErrorMessage = "ClickAddWatchedFolderMethodAsync() : " + ex.Message;
                }

            }
        }

        private void ClickRemoveWatchedFolderMethod(object obj)
        {
            _ = ClickRemoveWatchedFolderMethodAsync(obj);
        }

        private async Task ClickRemoveWatchedFolderMethodAsync(object obj)
        {
            try
            {
                // Also rejects null, which reaches here when the command has no parameter.
                if (obj is not string folderPath)
                {
                    ErrorMessageBoxVisibilty = true;
                    DisplayErrorMessage = "No items selected to delete!";
                    return;
                }

                FaxWorkerService.FaxService.Log.Info("Click ClickRemoveWatchedFolderMethod:" + folderPath);
                // The service returns the updated map, which is used to rebuild the folder row in
                // place, as in the add handler.
                channels = await FaxWorkerServiceClientUtils.RemoveFileFaxWatchedFolder(folderPath);

                var index = 0;
                foreach (var item in FaxSettingList)
                {
                    if (item.GetType().Name == "settingFaxGroupItemWatchedFolderRecord")
                    {
                        FaxSettingList.RemoveAt(index);
                        FaxSettingList.Insert(index, new settingFaxGroupItemWatchedFolderRecord(Properties.strings.GlobalStrings.L_SETTING_WATCHED_FOLDERS, channels));
                        break;
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "ClickRemoveWatchedFolderMethodAsync() : " + ex.Message;
            }
        }

        /// <summary>
        /// Saves name, email and page size together and rebuilds the list from the user record the
        /// service returns. The page size is sent in lower case, while the UserResult setter
        /// upper-cases it again for display, so "A4" goes out as "a4". Failure shows the first
        /// error message, or "unknown error!".
        /// </summary>
        private async Task setUserInfo(string name, string email, string pageSize)
        {
            MessageValue = Properties.strings.GlobalStrings.L_DIALOGUE_SAVING_DATA;
            MessageBoxVisibilty = true;
            try
            {
                GrpcEFaxWebResponse result = await FaxWorkerServiceClientUtils.SetUserInfo(name, email, pageSize.ToLower());
                if (result.Success)
                {
                    // Going through the UserResult setter refreshes userName, userEmail and
                    // userPageSize before RefreshData reads them.
                    UserResult = JsonConvert.DeserializeObject<GetUserResult>(result.Data);
                    RefreshData();
                }
                else
                {
                    ErrorMessageBoxVisibilty = true;
                    string error = "setUserInfo() : ";
                    if (result.Errors.Count > 0)
                    {
                        error += result.Errors.First().Message;
                    }
                    else
                    {
                        error += "unknown error!";
                    }
                    DisplayErrorMessage = error;
                }
            }
            catch (Exception ex)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "setUserInfo() : " + ex.Message;
            }
            MessageBoxVisibilty = false;
        }

        /// <summary>
        /// Sends the new purge period and, only when the service reports success, stores it and
        /// rebuilds the list; on failure the status message is shown and the old value stays.
        /// </summary>
        private async Task setPurgeDataPeriod(string value)
        {
            MessageValue = Properties.strings.GlobalStrings.L_DIALOGUE_SAVING_DATA;
            MessageBoxVisibilty = true;
            try
            {
                GrpcStatus result = await FaxWorkerServiceClientUtils.SetPurgeDataPeriod(value);
                if (result.Success)
                {
                    purgeData = value;
                    RefreshData();
                }
                else
                {
                    ErrorMessageBoxVisibilty = true;
                    DisplayErrorMessage = "setPurgeDataPeriod() : " + result.Message;
                }
            }
            catch (Exception ex)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "setPurgeDataPeriod() : " + ex.Message;
            }
            MessageBoxVisibilty = false;
        }

        /// <summary>
        /// Opens the folder-faxing help page in the app's resource language, for the hyperlink
        /// inside the watched-folder description row.
        /// </summary>
        private void ClickChannelDescriptionLinkMethod()
        {
            string url = "https://fax-portal.example/folder-faxing?";
            url += "lang=" + Properties.strings.GlobalStrings.L_APP_LANGUAGE;
            runProcess(url);
        }
    }
}
