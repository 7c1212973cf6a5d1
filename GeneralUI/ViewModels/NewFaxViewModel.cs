/*
 * Backs the screen for composing and sending a fax: it keeps a list of PDF attachments and a list
 * of recipients, lets the user pick a cover page by locale, works out the credits the job needs,
 * and submits the job through the fax worker client. The constructor builds the commands, starts
 * the async loaders for balance, locale, cover page and last country code, and fills the row list
 * that the view binds to. When the static record position has been set beforehand, that stored
 * fax's documents, recipients and cover page text are loaded into the form. When the static
 * failure flag is also set, only recipients not yet marked "SENT" are loaded. Each change to
 * documents, recipients or the cover page switch goes through recalcPages, which refreshes the
 * header counts and the required credit total that submission checks against the balance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GeneralUI.Properties.strings;
using GeneralUI.Views;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;
using SQLite;
using System;
using FaxGrpc;
using GalaSoft.MvvmLight.Messaging;
using BitmapSource = System.Windows.Media.Imaging.BitmapSource;

namespace GeneralUI.ViewModels
{
    /// <summary>
    /// View model for the new-fax panel; as a drop target it accepts PDF files dragged onto the
    /// view.
    /// </summary>
    internal class NewFaxViewModel : ViewModelBase, IDropTarget
    {
        /// <summary>
        /// Static, so a value set through setPos before construction is what the next instance's
        /// init reads; an empty string means a new fax.
        /// </summary>
        private static string _recPos = "";

        /// <summary>
        /// Static companion to _recPos, set through setFailure; when true, init keeps only
        /// recipients whose status is not "SENT".
        /// </summary>
        private static bool _recFailure = false;

        /// <summary>
        /// Holds the stored fax copied in by loadRecord; for a new fax it stays empty, so its
        /// document and recipient lists have no entries.
        /// </summary>
        private FaxGrpc.GrpcFaxFullRecord record = new FaxGrpc.GrpcFaxFullRecord();

        /// <summary>
        /// Mixed rows for the view, in this order: documents header, one row per document,
        /// add-document control, recipients header, one row per recipient, recipient controls, then
        /// the options header and the cover page rows. addDocument and addRecipient insert and
        /// replace rows by index arithmetic that depends on this order.
        /// </summary>
        public ObservableCollection<object> newFaxDetailList { get; set; }

        /// <summary>
        /// Shows the busy box while ClickSubmitFaxMethod runs; every exit path of that method sets
        /// it back to false.
        /// </summary>
        private bool _MessageBoxVisibilty = false;

        public bool MessageBoxVisibilty
        {
            get {  return _MessageBoxVisibilty; }
            set { _MessageBoxVisibilty = value; RaisePropertyChanged(nameof(MessageBoxVisibilty)); }
        }


        public ICommand ClickControlCommand { get; private set; }

        public ICommand ClickDailLogOKCommand { get; private set; }

        public ICommand ClickSelectCountryCommand { get; private set; }

        public ICommand ClickCloseDialogCommand { get; private set; }

        public ICommand ConfirmToCloseCommand { get; private set; }

        public ICommand ClickSubmitFaxCommand { get; private set; }

        public ICommand ClickDeleteDocCommand { get; private set; }

        public ICommand ClickViewDocCommand { get; private set; }

        public ICommand ClickEditRecipientCommand { get; private set; }

        public ICommand ClickDeleteRecipientCommand { get; private set; }

        public ICommand PurchaseCommand { get; private set; }

        public ICommand ClickCoverPageControlCommand { get; private set; }

        public ICommand ClickSelectCoverPageCommand { get; private set; }

        public ICommand ConfirmSelectCoverPageCommand { get; private set; }

        public ICommand ClickSelectLeftCoverPageCommand { get; private set; }

        public ICommand ClickSelectRightCoverPageCommand { get; private set; }

        public ICommand CoverPageLocaleFilterCommand { get; private set; }
        public ICommand ClickDeleteAllCommand { get; private set; }

        public ICommand FilterTextChangedCommand { get; private set; }

        /// <summary>
        /// Chosen once when the instance is created: the balance is hidden only when the app
        /// configuration name equals that one literal.
        /// </summary>
        private System.Windows.Visibility _HideThisMonthBalance = GeneralUIConfig.Instance.AppConfigName == "TORVITO" ? Visibility.Hidden : Visibility.Visible;

        public Visibility HideThisMonthBalance
        {
            get { return _HideThisMonthBalance; }
            set { _HideThisMonthBalance = value; RaisePropertyChanged(nameof(HideThisMonthBalance)); }
        }

        private string _FaxNumberEntry = "";

        public string FaxNumberEntry
        {
            get { return _FaxNumberEntry; }
            set { _FaxNumberEntry = value; RaisePropertyChanged(nameof(FaxNumberEntry)); }
        }

        private string _FaxNameEntry = "";

        public string FaxNameEntry
        {
            get { return _FaxNameEntry; }
            set { _FaxNameEntry = value; RaisePropertyChanged(nameof(FaxNameEntry)); }
        }

        /// <summary>
        /// Country prefix that addRecipient places in front of any number not starting with "+"; it
        /// defaults to "+1" until loadLastCountryCode or a country choice changes it.
        /// </summary>
        private string _FaxCountryEntry = "+1";

        public string FaxCountryEntry
        {
            get { return _FaxCountryEntry; }
            set { _FaxCountryEntry = value; RaisePropertyChanged(nameof(FaxCountryEntry)); }
        }

        private string _FaxCountryIcon = "pack://application:,,,/Images/Flags/country_code_icon_us.png";

        public string FaxCountryIcon
        {
            get { return _FaxCountryIcon; }
            set { _FaxCountryIcon = value; RaisePropertyChanged(nameof(FaxCountryIcon)); }
        }

        private bool _IsDialogOpen = false;

        public bool IsDialogOpen
        {
            get { return _IsDialogOpen; }
            set { _IsDialogOpen = value; RaisePropertyChanged(nameof(IsDialogOpen)); }
        }

        private bool _IsMsgDialogOpen = false;

        public bool IsMsgDialogOpen
        {
            get { return _IsMsgDialogOpen; }
            set { _IsMsgDialogOpen = value; RaisePropertyChanged(nameof(IsMsgDialogOpen)); }
        }

        private bool _IsMsgOKDialogOpen = false;

        public bool IsMsgOKDialogOpen
        {
            get { return _IsMsgOKDialogOpen; }
            set { _IsMsgOKDialogOpen = value; RaisePropertyChanged(nameof(IsMsgOKDialogOpen)); }
        }

        private bool _IsCoverPageDialogOpen = false;

        public bool IsCoverPageDialogOpen
        {
            get { return _IsCoverPageDialogOpen; }
            set { _IsCoverPageDialogOpen = value; RaisePropertyChanged(nameof(IsCoverPageDialogOpen)); }
        }

        private bool _IsCSVSampleDialogOpen = false;

        public bool IsCSVSampleDialogOpen
        {
            get { return _IsCSVSampleDialogOpen; }
            set { _IsCSVSampleDialogOpen = value; RaisePropertyChanged(nameof(IsCSVSampleDialogOpen)); }
        }

        private string _DialogMsgContent = "";

        public string DialogMsgContent
        {
            get { return _DialogMsgContent; }
            set { _DialogMsgContent = value; RaisePropertyChanged(nameof(DialogMsgContent)); }
        }

        private string _OKDialogMsgContent = "";

        public string OKDialogMsgContent
        {
            get { return _OKDialogMsgContent; }
            set { _OKDialogMsgContent = value; RaisePropertyChanged(nameof(OKDialogMsgContent)); }
        }

        private decimal _ThisMonthBalance = 0;

        public decimal ThisMonthBalance
        {
            get { return _ThisMonthBalance; }
            set { _ThisMonthBalance = value; RaisePropertyChanged(nameof(ThisMonthBalance)); }
        }

        private decimal _PaidPages = 0;

        public decimal PaidPages
        {
            get { return _PaidPages; }
            set { _PaidPages = value; RaisePropertyChanged(nameof(PaidPages)); }
        }

        private decimal _TotalRequiredPages = 0;

        public decimal TotalRequiredPages
        {
            get { return _TotalRequiredPages; }
            set { _TotalRequiredPages = value; RaisePropertyChanged(nameof(TotalRequiredPages)); }
        }

        private bool _HasCoverPage = false;

        public bool HasCoverPage
        {
            get { return _HasCoverPage; }
            set { _HasCoverPage = value; RaisePropertyChanged(nameof(HasCoverPage)); }
        }

        private string _CoverPageSheet = "";

        public string CoverPageSheet
        {
            get { return _CoverPageSheet; }
            set { _CoverPageSheet = value; RaisePropertyChanged(nameof(CoverPageSheet)); }
        }

        private string _CoverPageFrom = "";

        public string CoverPageFrom
        {
            get { return _CoverPageFrom; }
            set { _CoverPageFrom = value; RaisePropertyChanged(nameof(CoverPageFrom)); }
        }

        private string _CoverPageSubject = "";

        public string CoverPageSubject
        {
            get { return _CoverPageSubject; }
            set { _CoverPageSubject = value; RaisePropertyChanged(nameof(CoverPageSubject)); }
        }

        private string _CoverPageMessage = "";

        public string CoverPageMessage
        {
            get { return _CoverPageMessage; }
            set { _CoverPageMessage = value; RaisePropertyChanged(nameof(CoverPageMessage)); }
        }

        private string _CoverPageLocale = "";

        public string CoverPageLocale
        {
            get { return _CoverPageLocale; }
            set { _CoverPageLocale = value; RaisePropertyChanged(nameof(CoverPageLocale)); }
        }

        private string _CoverPageLocaleName = "";

        public string CoverPageLocaleName
        {
            get { return _CoverPageLocaleName; }
            set { _CoverPageLocaleName = value; RaisePropertyChanged(nameof(CoverPageLocaleName)); }
        }

        /// <summary>
        /// Sheet being previewed in the cover page dialog; CoverPageSheet only takes it over in
        /// ConfirmSelectCoverPageMethod, so browsing does not change the chosen sheet.
        /// </summary>
        private string tmpCoverPageSheet = "";

        private BitmapSource _CoverPageImageSoruce = null;

        public BitmapSource CoverPageImageSoruce
        {
            get { return _CoverPageImageSoruce; }
            set { _CoverPageImageSoruce = value; RaisePropertyChanged(nameof(CoverPageImageSoruce)); }
        }

        private bool _SelectLeftCoverPage = false;

        public bool SelectLeftCoverPage
        {
            get { return _SelectLeftCoverPage; }
            set { _SelectLeftCoverPage = value; RaisePropertyChanged(nameof(SelectLeftCoverPage)); }
        }

        private bool _SelectRightCoverPage = false;

        public bool SelectRightCoverPage
        {
            get { return _SelectRightCoverPage; }
            set { _SelectRightCoverPage = value; RaisePropertyChanged(nameof(SelectRightCoverPage)); }
        }

        private bool _ErrorMessageBoxVisibilty = false;

        public bool ErrorMessageBoxVisibilty
        {
            get { return _ErrorMessageBoxVisibilty; }
            set { _ErrorMessageBoxVisibilty = value; RaisePropertyChanged(nameof(ErrorMessageBoxVisibilty)); }
        }

        private string _DisplayErrorMessage = "";

        public string DisplayErrorMessage
        {
            get { return _DisplayErrorMessage; }
            set { _DisplayErrorMessage = value; RaisePropertyChanged(nameof(DisplayErrorMessage)); }
        }

        /// <summary>
        /// Attachments as (name, full path); the path is the key that addDocument and
        /// ClickDeleteDocMethod match on, and Item1 is the name passed to the upload.
        /// </summary>
        public List<Tuple<string, string>> attlist;

        /// <summary>
        /// Kept in the same order as the recipient rows in newFaxDetailList, so index k here
        /// matches one fixed row offset from the attachment count.
        /// </summary>
        public List<newFaxGroupItemRecipientRecord> recipientlist;

        public string RecPos
        {
            get { return _recPos; }
            set { _recPos = value; RaisePropertyChanged(nameof(RecPos)); }
        }

        public bool RecFailure
        {
            get { return _recFailure; }
            set { _recFailure = value; RaisePropertyChanged(nameof(RecFailure)); }
        }

        private bool _ShowDialogueOK = false;

        public bool ShowDialogueOK
        {
            get { return _ShowDialogueOK; }
            set { _ShowDialogueOK = value; RaisePropertyChanged(nameof(ShowDialogueOK)); }
        }

        private string _DisplayCSVContentMessage = "";

        public string DisplayCSVContentMessage
        {
            get { return _DisplayCSVContentMessage; }
            set { _DisplayCSVContentMessage = value; RaisePropertyChanged(nameof(DisplayCSVContentMessage)); }
        }

        public ObservableCollection<CoverPageLocaleRecord> CoverPageLocaleList { get; set; }

        public List<string> CoverPageList { get; set; }

        /// <summary>
        /// Locale that was active when the cover page dialog last opened without a confirm; empty
        /// after a confirm.
        /// </summary>
        private string previousCoverPageLocale = "";

        /// <summary>
        /// Key (faxCombinName) of the recipient being edited; empty means the recipient dialog adds
        /// a new entry instead of replacing one.
        /// </summary>
        private string EditRecipientContent = "";

        public NewFaxViewModel()
        {
            // The collections must exist before init and the loaders run, since they add to them.
            newFaxDetailList = new ObservableCollection<object>();
            CoverPageLocaleList = new ObservableCollection<CoverPageLocaleRecord>();
            CoverPageList = new List<string>();
            ClickControlCommand = new RelayCommand<string>((s) => { ClickControlMethod(s); });
            ClickDailLogOKCommand = new RelayCommand(ClickDailLogOKMethod);
            ClickSelectCountryCommand = new RelayCommand<string>((s) => {
                ClickSelectCountryMethod(s);
            });
            ConfirmToCloseCommand = new RelayCommand(ConfirmToCloseMethod);
            ClickCloseDialogCommand = new RelayCommand(ClickCloseDialogMethod);
            ClickSubmitFaxCommand = new RelayCommand(ClickSubmitFaxMethod);
            ClickDeleteDocCommand = new RelayCommand<string>((s) => { ClickDeleteDocMethod(s); }); ;
            ClickViewDocCommand = new RelayCommand<string>((s) => { ClickViewDocMethod(s); }); ;
            ClickEditRecipientCommand = new RelayCommand<string>((s) => { ClickEditRecipientMethod(s); }); ;
            ClickDeleteRecipientCommand = new RelayCommand<string>((s) => { ClickDeleteRecipientMethod(s); });
            ClickCoverPageControlCommand = new RelayCommand<bool>((s) => {
                ClickCoverPageControlMethod(s);
            });
            ClickSelectCoverPageCommand = new RelayCommand(ClickSelectCoverPageMethod);
            ConfirmSelectCoverPageCommand = new RelayCommand(ConfirmSelectCoverPageMethod);
            ClickSelectLeftCoverPageCommand = new RelayCommand(ClickSelectLeftCoverPageMethod);
            ClickSelectRightCoverPageCommand = new RelayCommand(ClickSelectRightCoverPageMethod);
            CoverPageLocaleFilterCommand = new RelayCommand<string>((s) => {
                CoverPageLocaleFilterMethod(s);
            });
            ClickDeleteAllCommand = new RelayCommand<string>((s) => { ClickDeleteAllMethod(s); }); ;

            FilterTextChangedCommand = new RelayCommand(FilterTextChangedMethod);
            PurchaseCommand = new RelayCommand(PurchaseMethod);
            attlist = new List<Tuple<string, string>>();
            recipientlist = new List<newFaxGroupItemRecipientRecord>();
            // Builds the CSV help text by putting the two sample numbers into the format string.
            DisplayCSVContentMessage = String.Format(GeneralUI.Properties.strings.GlobalStrings.L_CSV_FILE_FORMAT_CONTENT_MESSAGE1_FORMAT,
                GeneralUI.Properties.strings.GlobalStrings.L_CSV_FILE_SAMPLE_INTERNATIONAL_NUMBER_WELTERA,
                GeneralUI.Properties.strings.GlobalStrings.L_CSV_FILE_SAMPLE_LOCAL_NUMBER_WELTERA);
            // Each loader is async void, so it runs up to its first await and returns; the rest of
            // it finishes later on the UI context, after init has built the rows.
            loadBalance();
            loadLocale();
            loadLastCountryCode();
            init();
            // Runs once with the rows from init in place, so the header counts and the credit
            // total match the loaded record.
            recalcPages();
        }

        public void ConfirmToCloseMethod()
        {
            // Asks the listener on the "SWITCHPANEL" channel to show the home panel; also used to
            // leave after a successful submit.
            Messenger.Default.Send(new NotificationMessage<string>("", "HomeBtn"), "SWITCHPANEL");
        }

        public void ClickCloseDialogMethod()
        {
            // Only opens the discard confirmation; the panel closes only when that confirmation
            // calls ConfirmToCloseMethod.
            DialogMsgContent = GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_DISCARD_CHANGES;
            IsMsgDialogOpen = true;
        }

        /// <summary>
        /// Fills newFaxDetailList in the fixed row order that the index arithmetic elsewhere relies
        /// on; documents and recipients are added with flag false so that the constructor's single
        /// recalcPages covers them all.
        /// </summary>
        public async void init()
        {
            // A non-empty position means a stored fax is being reopened, so its cover page text
            // replaces the blank defaults.
            if (RecPos.Length > 0)
            {
                loadRecord(RecPos);
                CoverPageFrom = record.Coverpagefrom;
                CoverPageSubject = record.Coverpagesubject;
                CoverPageMessage = record.Coverpagemessage;
                // Any stored cover page id turns the cover page switch on; the text fields above
                // are copied whatever the id holds.
                if (record.Coverpageid.Length > 0)
                {
                    HasCoverPage = true;
                }
            }

            // Header count is the stored document count; recalcPages later swaps in the attlist
            // count.
            newFaxDetailList.Add(new newFaxGroupItemHeaderRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_DOCUMENTS, "" + record.Documents.Count, true));
            if (record.Documents.Count > 0)
            {
                foreach (FaxGrpc.GrpcFaxFileDetail v in record.Documents)
                {
                    addDocument(v.Name, v.Path, false);
                }
            }
            newFaxDetailList.Add(new newFaxGroupItemControlRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_ADD_DOCUMENT));

            // Without the failure flag every stored recipient counts; with it, for example 5
            // recipients of which 3 are "SENT" gives a count of 2.
            int rcount = record.Recipients.Count;
            if (RecFailure == true)
            {
                rcount = 0;
                foreach (FaxGrpc.GrpcFaxRecipientDetail v in record.Recipients)
                {
                    if(v.Status.CompareTo("SENT") != 0)
                    {
                        rcount++;
                    }
                }
            }

            newFaxDetailList.Add(new newFaxGroupItemHeaderRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_RECIPIENTS, "" + rcount, true));
            if (record.Recipients.Count > 0)
            {
                foreach (FaxGrpc.GrpcFaxRecipientDetail v in record.Recipients)
                {
                    // The same "SENT" filter as the count above, so the header and the rows agree.
                    if (RecFailure == true)
                    {
                        if (v.Status.CompareTo("SENT") != 0)
                        {
                            addRecipient(v.Faxno, v.Name, false);
                        }
                    }else
                    {
                        addRecipient(v.Faxno, v.Name, false);
                    }
                    
                }
            }
            // One control row carries three labels; ClickControlMethod tells them apart by
            // comparing the clicked label string.
            newFaxDetailList.Add(new newFaxGroupItemControlRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_ADD_RECIPIENT, GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_IMPORT_CSV_FILE, GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_IMPORT_CSV_SAMPLE));

            newFaxDetailList.Add(new newFaxGroupItemHeaderRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_FAX_OPTIONS, "", false));
            // The switch row is created off; the HasCoverPage property is what the logic reads.
            newFaxDetailList.Add(new newFaxGroupItemSwitchControlRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_COVER_PAGE, false));
            newFaxDetailList.Add(new newFaxGroupItemCoverPageStyleRecord(CoverPageSheet));
            newFaxDetailList.Add(new newFaxGroupItemCoverPageFromRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_FAX_OPTIONS));
            newFaxDetailList.Add(new newFaxGroupItemCoverPageSubjectRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_FAX_OPTIONS));
            newFaxDetailList.Add(new newFaxGroupItemCoverPageMessageRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_FAX_OPTIONS));
        }

        /// <summary>
        /// Copies the server record into the existing record object field by field rather than
        /// replacing it, then appends the server's recipients and documents; the recipient list is
        /// cleared first, the document list is not.
        /// </summary>
        private async void loadRecord(string id)
        {
            try
            {
                // An empty id skips the server call and leaves record unchanged.
                if (id.Length > 0)
                {
                    FaxGrpc.GrpcFaxFullRecord result = await FaxWorkerService.FaxWorkerServiceClientUtils.GetFaxRecord(id);
                    if (result != null)
                    {
                        record.Status = result.Status;
                        record.Processtime = result.Processtime;
                        record.Creationtime = result.Creationtime;
                        record.Pages = result.Pages;
                        record.Refno = result.Refno;
                        record.SubmissionError = result.SubmissionError;

                        record.Coverpageid = result.Coverpageid;
                        record.Coverpagefrom = result.Coverpagefrom;
                        record.Coverpagesubject = result.Coverpagesubject;
                        record.Coverpagemessage = result.Coverpagemessage;

                        record.Recipients.Clear();
                        FaxWorkerService.FaxService.Log.Info("get SubmissionError:" + record.SubmissionError);
                        foreach (FaxGrpc.GrpcFaxRecipientDetail v in result.Recipients)
                        {
                            FaxWorkerService.FaxService.Log.Info("get recipient record la");
                            record.Recipients.Add(v);
                        }

                        foreach (FaxGrpc.GrpcFaxFileDetail v in result.Documents)
                        {
                            FaxWorkerService.FaxService.Log.Info("get document record la");
                            record.Documents.Add(v);
                        }

                        FaxWorkerService.FaxService.Log.Info("get record la");
                    }
                    else
                    {
                        FaxWorkerService.FaxService.Log.Info("get record failure");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including the server call throwing, is shown in the error box with
                // the method name as a prefix.
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "loadRecord() : " + e.Message;
            }
        }

        /// <summary>
        /// Reads the quota and fills PaidPages and ThisMonthBalance, which ClickSubmitFaxMethod
        /// adds together to check whether the job's credits fit.
        /// </summary>
        public async void loadBalance()
        {
            FaxGrpc.GrpcQuotaR result = await FaxWorkerService.FaxWorkerServiceClientUtils.GetUserBalance();
            if (result.Status.Success)
            {
                FaxWorkerService.FaxService.Log.Info("balance: " + result.Quota.NonExpiredCredits + ", " + result.Quota.PaidCredits);
                // The non-expired credits and free pages are each divided by 100 before being
                // shown and compared with the job total.
                PaidPages = Convert.ToDecimal(result.Quota.NonExpiredCredits / 100);
                ThisMonthBalance = Convert.ToDecimal(result.Quota.FreePagesAvailable / 100);
            }
            else
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "loadBalance() : " + result.Status.Message;
            }
        }

        /// <summary>
        /// Restores the country last used: the saved code is looked up in the price data's country
        /// list and, when found, its prefix and flag icon become the defaults for new recipients.
        /// </summary>
        public async void loadLastCountryCode()
        {
            try
            {
                string lastCountryCode = await FaxWorkerService.FaxWorkerServiceClientUtils.GetLastCountryCode();
                // An empty saved code, missing price data or a code not in the list all leave the
                // "+1" default.
                if (lastCountryCode != "")
                {
                    if (FaxWorkerService.FaxService.loadPriceDataFromClient())
                    {

                        FaxWorkerService.CountryCodeData countryCode = FaxWorkerService.FaxService.faxNumberParser.PriceQueryResult.Countries.Where(v => v.CountryCode == lastCountryCode).FirstOrDefault();
                        if (countryCode != null)
                        {
                            FaxCountryEntry = countryCode.Prefix;
                            // The flag path is built from the lower-cased country code, the same
                            // pattern used in checkFaxNumber and ClickEditRecipientMethod.
                            FaxCountryIcon = "pack://application:,,,/Images/Flags/country_code_icon_" + countryCode.CountryCode.ToLower() + ".png";
                        }
                    }
                }

                // From here on the steps match loadLocale: pick the cover page locale, load its
                // sheets, and for a new fax restore the saved cover page switch and sender.
                string currLocale = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCurrLocale();
                FaxWorkerService.FaxService.Log.Info("loadLocate start: " + currLocale);
                List<string> coverPageLocaleList = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCoverPageLocaleList();

                bool found = false;
                CoverPageLocaleList.Clear();
                foreach (string s in coverPageLocaleList)
                {
                    if (currLocale.CompareTo(s) == 0)
                    {
                        found = true;
                    }
                    CoverPageLocaleList.Add(new CoverPageLocaleRecord { Name = System.Globalization.CultureInfo.GetCultureInfo(s).DisplayName, Locale = s });
                }

                if (found)
                {
                    CoverPageLocale = currLocale;
                    CoverPageLocaleName = System.Globalization.CultureInfo.GetCultureInfo(currLocale).DisplayName;
                }
                else if (CoverPageLocaleList.Count > 0)
                {
                    CoverPageLocale = CoverPageLocaleList[0].Locale;
                    CoverPageLocaleName = CoverPageLocaleList[0].Name;
                }

                loadLocaleCoverPage();

                if (RecPos.Length == 0)
                {
                    HasCoverPage = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCurrCoverPageEnabled();
                    CoverPageFrom = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCurrCoverPageFrom();
                }
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "loadLocale() : " + e.Message;
            }
        }

        /// <summary>
        /// Loads the saved cover page sheet and locale; CoverPageSheet falls back to "0001.en" when
        /// nothing is saved, while tmpCoverPageSheet keeps the saved value, which may be empty.
        /// </summary>
        public async void loadLocale()
        {
            try
            {
                // Both fields get the saved sheet; only CoverPageSheet receives the fallback
                // below.
                CoverPageSheet = tmpCoverPageSheet = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCurrCoverPage();
                if (CoverPageSheet.Length == 0)
                {
                    CoverPageSheet = "0001.en";
                }

                string currLocale = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCurrLocale();
                FaxWorkerService.FaxService.Log.Info("loadLocate start: " + currLocale);
                List<string> coverPageLocaleList = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCoverPageLocaleList();

                bool found = false;
                CoverPageLocaleList.Clear();
                // Builds the locale picker with each locale's display name from CultureInfo,
                // noting whether the current locale is among them.
                foreach (string s in coverPageLocaleList)
                {
                    if (currLocale.CompareTo(s) == 0)
                    {
                        found = true;
                    }
                    CoverPageLocaleList.Add(new CoverPageLocaleRecord { Name = System.Globalization.CultureInfo.GetCultureInfo(s).DisplayName, Locale = s });
                }

                // The current locale wins when the server lists it; otherwise the first listed
                // locale is used. For example a current "fr-FR" with only "en-US" and "de-DE"
                // listed selects "en-US". With an empty list the locale stays as it was.
                if (found)
                {
                    CoverPageLocale = currLocale;
                    CoverPageLocaleName = System.Globalization.CultureInfo.GetCultureInfo(currLocale).DisplayName;
                }
                else if(CoverPageLocaleList.Count > 0)
                {
                    CoverPageLocale = CoverPageLocaleList[0].Locale;
                    CoverPageLocaleName = CoverPageLocaleList[0].Name;
                }

                // Not awaited, so the sheet list and preview fill in after this method moves on.
                loadLocaleCoverPage();

                // Only a new fax takes the saved switch and sender; a reopened fax keeps what init
                // copied from its record.
                if (RecPos.Length == 0)
                {
                    HasCoverPage = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCurrCoverPageEnabled();
                    CoverPageFrom = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCurrCoverPageFrom();
                }
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "loadLocale() : " + e.Message;
            }
        }

        /// <summary>
        /// Loads the sheets for CoverPageLocale into CoverPageList and previews tmpCoverPageSheet,
        /// or the locale's first sheet when tmpCoverPageSheet is not among them.
        /// </summary>
        public async void loadLocaleCoverPage()
        {
            try
            {
                FaxWorkerService.FaxService.Log.Info("loadLocaleCoverPage start: " + tmpCoverPageSheet);
                List<string> coverPageList = await FaxWorkerService.FaxWorkerServiceClientUtils.GetAllCoverPageListFromLocale(CoverPageLocale);
                bool found = false;
                CoverPageList.Clear();
                foreach (string s in coverPageList)
                {
                    // Ordinal-style equality check; a sheet from another locale never matches,
                    // which moves the preview to the new locale's first sheet.
                    if (tmpCoverPageSheet.CompareTo(s) == 0)
                    {
                        found = true;
                    }
                    CoverPageList.Add(s);
                }

                if (found)
                {
                    FaxWorkerService.FaxService.Log.Info("loadLocaleCoverPage find: " + tmpCoverPageSheet);
                }
                else
                {
                    FaxWorkerService.FaxService.Log.Info("loadLocaleCoverPage not find: " + tmpCoverPageSheet);
                    if (CoverPageList.Count > 0)
                    {
                        tmpCoverPageSheet = CoverPageList[0];
                        // The confirmed sheet is only filled when it is still empty; browsing
                        // another locale never overrides a sheet already chosen.
                        if(CoverPageSheet.Length == 0)
                        {
                            CoverPageSheet = tmpCoverPageSheet;
                        }

                        FaxWorkerService.FaxService.Log.Info("loadLocaleCoverPage reset: " + tmpCoverPageSheet);
                    }

                }

                // With an empty tmpCoverPageSheet and an empty list no image is requested, so the
                // previous preview stays.
                if (tmpCoverPageSheet.Length > 0)
                {
                    FaxWorkerService.FaxService.Log.Info("loadLocaleCoverPage load: " + tmpCoverPageSheet);
                    if (CoverPageSheet.Length == 0)
                    {
                        CoverPageSheet = tmpCoverPageSheet;
                    }
                    getCoverPageImage(tmpCoverPageSheet);
                }
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "loadLocaleCoverPage() : " + e.Message;
            }
        }

        /// <summary>
        /// Turns off the left arrow on the first sheet and the right arrow on the last. For example
        /// with sheets [a, b, c], previewing a gives left off and right on, b gives both on, and a
        /// one-sheet list gives both off.
        /// </summary>
        private void recalcSelectCoverPageBtn()
        {
            if (CoverPageList.Count > 0)
            {
                if (CoverPageList[0].CompareTo(tmpCoverPageSheet) == 0)
                {
                    SelectLeftCoverPage = false;
                }
                else
                {
                    SelectLeftCoverPage = true;
                }

                if (CoverPageList[CoverPageList.Count - 1].CompareTo(tmpCoverPageSheet) == 0)
                {
                    SelectRightCoverPage = false;
                }
                else
                {
                    SelectRightCoverPage = true;
                }
            }
            else
            {
                SelectLeftCoverPage = false;
                SelectRightCoverPage = false;
            }
        }

        /// <summary>
        /// Computes the job's credit cost: the page count (one cover page if enabled plus each
        /// attachment's PDF page count) times each recipient's per-page credit rate, summed over
        /// recipients.
        /// </summary>
        private void recalcPages()
        {
            int pages = 0;
            if (HasCoverPage)
            {
                pages++;
            }
            foreach (Tuple<string, string> t in attlist)
            {
                pages += FaxWorkerService.FaxWorkerServiceClientUtils.GetNumberOfPdfPages(t.Item2);
            }
            FaxWorkerService.FaxService.Log.Info("recalcPages: " + pages + ", " + recipientlist.Count);

            // Without price data no rate can be found, so the error box replaces the busy box and
            // the headers and total are left unchanged.
            if (FaxWorkerService.FaxService.loadPriceDataFromClient() == false)
            {
                ErrorMessageBoxVisibilty = true;
                MessageBoxVisibilty = false;
                DisplayErrorMessage = "Cannot load price data!";
                FaxWorkerService.FaxService.Log.Info("Cannot load price data!");
            }
            else
            {
                decimal totalCredits = new decimal();
                foreach (newFaxGroupItemRecipientRecord recipient in recipientlist)
                {
                    // In descending order a longer prefix sorts before any shorter prefix it
                    // begins with, so the first StartsWith match is the most specific rate. A
                    // number that matches no prefix adds nothing.
                    FaxWorkerService.PrefixCreditEntry entry = FaxWorkerService.FaxService.faxNumberParser.PrefixCreditEntryListOrderByPrefixDescending.FirstOrDefault(v => recipient.faxNo.StartsWith(v.prefix));
                    if (entry != null)
                    {
                        // For example 3 pages sent to two numbers whose rates give 2 and 5 credits
                        // per page gives 3*2 + 3*5 = 21.
                        totalCredits += pages * entry.creditEntry.getCredits();
                    }
                }

                // The header is replaced by a new object rather than edited so that the collection
                // raises a change and the view redraws the count.
                for (int loop = 0; loop < newFaxDetailList.Count; loop++)
                {
                    if (newFaxDetailList[loop].GetType().Name.CompareTo("newFaxGroupItemHeaderRecord") == 0)
                    {
                        if ((newFaxDetailList[loop] as newFaxGroupItemHeaderRecord).Title.CompareTo(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_DOCUMENTS) == 0)
                        {
                            newFaxDetailList[loop] = new newFaxGroupItemHeaderRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_DOCUMENTS, attlist.Count.ToString(), true);
                            break;
                        }
                    }
                }

                for (int loop = 0; loop < newFaxDetailList.Count; loop++)
                {
                    if (newFaxDetailList[loop].GetType().Name.CompareTo("newFaxGroupItemHeaderRecord") == 0)
                    {
                        if ((newFaxDetailList[loop] as newFaxGroupItemHeaderRecord).Title.CompareTo(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_RECIPIENTS) == 0)
                        {
                            newFaxDetailList[loop] = new newFaxGroupItemHeaderRecord(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_RECIPIENTS, recipientlist.Count.ToString(), true);
                            break;
                        }
                    }
                }

                // Holds credits, not pages, despite the property name; the submit check compares
                // it with the credit balances.
                TotalRequiredPages = totalCredits;
            }
        }

        /// <summary>
        /// Fetches the sheet's image bytes and turns them into the preview bitmap, then refreshes
        /// the arrow buttons for the previewed sheet.
        /// </summary>
        private async void getCoverPageImage(string s)
        {
            try
            {
                byte[] byteArray = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCoverPageImage(s);
                FaxWorkerService.FaxService.Log.Info("imageSource: " + byteArray.Length);
                System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage();
                imageSource.BeginInit();
                imageSource.StreamSource = new MemoryStream(byteArray);
                // OnLoad decodes the whole image during EndInit, so the bitmap does not need the
                // memory stream after this.
                imageSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                imageSource.EndInit();
                CoverPageImageSoruce = imageSource;
                recalcSelectCoverPageBtn();
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "getCoverPageImage() : " + e.Message;
            }
        }

        /// <summary>
        /// Handles the control rows; s is the label of the clicked button and is matched against
        /// the same localized strings that init placed on the rows.
        /// </summary>
        private void ClickControlMethod(string s)
        {
            if (s.CompareTo(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_ADD_DOCUMENT) == 0)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "*PDF files (*.pdf)|*.pdf";

                if (openFileDialog.ShowDialog() == true)
                {
                    try
                    {
                        // The stream only shows that the file opens; it is closed when this block
                        // ends.
                        using Stream stream = openFileDialog.OpenFile();
                        if (stream != null)
                        {
                            // An empty name makes addDocument use the full path as the name; flag
                            // true recalculates the cost at once.
                            addDocument("", openFileDialog.FileName, true);
                        }
                    }
                    catch (Exception e)
                    {
                        FaxWorkerService.FaxService.Log.Error("Add document error:" + e.Message);
                        ErrorMessageBoxVisibilty = true;
                        DisplayErrorMessage = "AddDocument() : " + e.Message;
                    }
                }
            }
            else if (s.CompareTo(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_ADD_RECIPIENT) == 0)
            {
                // Clears the entry fields and the edit key so the recipient dialog opens in add
                // mode.
                FaxNumberEntry = "";
                FaxNameEntry = "";
                EditRecipientContent = "";
                IsDialogOpen = true;
            }
            else if (s.CompareTo(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_IMPORT_CSV_FILE) == 0)
            {

                // Without price data the CSV import does nothing.
                if(FaxWorkerService.FaxService.loadPriceDataFromClient())
                {
                    List<FaxWorkerService.CountryCodeData> allCountryCodes = CountryCodeUtils.myloadCountryCode(FaxWorkerService.FaxService.faxNumberParser.PriceQueryResult);
                    foreach (FaxWorkerService.CountryCodeData v in allCountryCodes)
                    {
                        if (FaxCountryIcon == v.Icon)
                        {
                            v.Selected = true;
                        }
                        else
                        {
                            v.Selected = false;
                        }
                    }
                    // The current country is moved to the top of the list so the dialog shows it
                    // first; index 0 needs no swap and -1 (not found) is skipped.
                    int selectedIndex = allCountryCodes.FindIndex(v => v.Selected == true);
                    if (selectedIndex > 0)
                    {
                        allCountryCodes.Swap(selectedIndex, 0);
                    }
                    GeneralUI.Views.CountryCodeListWindows dialog = new GeneralUI.Views.CountryCodeListWindows();
                    dialog.allCountryCodes = allCountryCodes;

                    GeneralUI.Views.ImportCSVWindow importDialog = new GeneralUI.Views.ImportCSVWindow();
                    importDialog.allCountryCodes = allCountryCodes;
                    importDialog.FaxCountryIcon = FaxCountryIcon;
                    importDialog.FaxCountryEntry = FaxCountryEntry;

                    // Records pairs each fax number (key) with its name (value).
                    bool? result = importDialog.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        int successCount = 0;
                        int failedCount = 0;
                        foreach (KeyValuePair<string, string> k in importDialog.Records)
                        {
                            string numberP = k.Key;
                            string faxNameP = k.Value;
                            // checkFaxNumber has no await, so Result is already complete here. A
                            // number whose country it recognises also resets FaxCountryEntry,
                            // which addRecipient then places before later numbers that lack "+".
                            if (checkFaxNumber(numberP).Result)
                            {
                                // false from addRecipient means the number and name were already
                                // in the list; invalid numbers are only logged and are in neither
                                // count.
                                if (addRecipient(numberP, faxNameP, false))
                                {
                                    successCount++;
                                }
                                else
                                {
                                    failedCount++;
                                }
                            }
                            else
                            {
                                FaxWorkerService.FaxService.Log.Info("ignore pattern:" + numberP + ", " + faxNameP);
                            }
                        }
                        // Rows are added with flag false, so the cost is worked out once after the
                        // whole import.
                        recalcPages();
                        String DisplayPatternMessage = String.Format(GeneralUI.Properties.strings.GlobalStrings.successfully_added_recipients_format, successCount);
                        StringBuilder DisplayTotalMessage = new StringBuilder();
                        DisplayTotalMessage.Append(DisplayPatternMessage);
                        if(failedCount > 0)
                        {
                            String DisplayFailedMessage = String.Format(GeneralUI.Properties.strings.GlobalStrings.ignore_existing_recipients_format, failedCount);
                            DisplayTotalMessage.Append("\n");
                            DisplayTotalMessage.Append(DisplayFailedMessage);
                        }
                        // For example 8 new and 2 existing entries give the success line followed
                        // by a second line for the 2 ignored duplicates; with no duplicates only
                        // the first line is shown.
                        OKDialogMsgContent = DisplayTotalMessage.ToString();
                        IsMsgOKDialogOpen= true;
                    }
                }
            }
            else if (s.CompareTo(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_IMPORT_CSV_SAMPLE) == 0)
            {
                IsCSVSampleDialogOpen = true;
            }
        }


        /// <summary>
        /// Returns true when the bytes survive a decode and re-encode through code page 950 with
        /// the same byte count; bytes the code page cannot map usually come back with a different
        /// count.
        /// </summary>
        public static bool IsBig5Encoding(byte[] bytes)
        {
            var encoding = Encoding.GetEncoding(950);   // 950 codepage
            return bytes.Length == encoding.GetByteCount(encoding.GetString(bytes));
        }

        public static bool IsBig5Encoding(string file)
        {
            // A missing file returns false rather than throwing.
            if (!File.Exists(file)) return false;
            return IsBig5Encoding(File.ReadAllBytes(file));
        }

        /// <summary>
        /// OK in the recipient dialog: a non-empty number is added, or replaces the edited entry
        /// when EditRecipientContent is set; an empty number just closes the dialog.
        /// </summary>
        private void ClickDailLogOKMethod()
        {
            if (FaxNumberEntry.Length > 0)
            {
                addRecipient(FaxNumberEntry, FaxNameEntry, true);
            }
            IsDialogOpen = false;
        }

        /// <summary>
        /// Lets the user choose a country prefix from the price data's countries; the choice
        /// becomes the prefix for the number being entered and is saved as the last used code.
        /// </summary>
        private async void ClickSelectCountryMethod(string old)
        {
            if (FaxWorkerService.FaxService.loadPriceDataFromClient())
            {
                List<FaxWorkerService.CountryCodeData> allCountryCodes = CountryCodeUtils.myloadCountryCode(FaxWorkerService.FaxService.faxNumberParser.PriceQueryResult);
                foreach (FaxWorkerService.CountryCodeData v in allCountryCodes)
                {
                    if (FaxCountryIcon == v.Icon)
                    {
                        v.Selected = true;
                    }
                    else
                    {
                        v.Selected = false;
                    }
                }
                // Puts the current country first, as in the CSV import branch.
                int selectedIndex = allCountryCodes.FindIndex(v => v.Selected == true);
                if (selectedIndex > 0)
                {
                    allCountryCodes.Swap(selectedIndex, 0);
                }
                GeneralUI.Views.CountryCodeListWindows dialog = new GeneralUI.Views.CountryCodeListWindows();
                dialog.allCountryCodes = allCountryCodes;

                bool? result = dialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    FaxCountryEntry = dialog.CountryCode.Prefix;
                    FaxCountryIcon = dialog.CountryCode.Icon;
                    // Re-runs the validation so the OK button reflects the number under the new
                    // prefix.
                    FilterTextChangedMethod();
                    await FaxWorkerService.FaxWorkerServiceClientUtils.SetLastCountryCode(dialog.CountryCode.CountryCode);
                }
            }
        }

        /// <summary>
        /// Adds one attachment unless its full path is already listed; flag false skips the cost
        /// update so callers adding many can recalculate once.
        /// </summary>
        private void addDocument(string name, string filename,bool flag = true)
        {
            // Despite the name, this stays true only when no existing attachment has the same
            // path, and that is the case in which the file is added.
            bool alreadyExisted = true;
            foreach (Tuple<string, string> t in attlist)
            {
                if (t.Item2.CompareTo(filename) == 0)
                {
                    alreadyExisted = false;
                    break;
                }
            }

            if (alreadyExisted)
            {
                if (name.Length > 0)
                {
                    attlist.Add(new Tuple<string, string>(name, filename));
                }
                else
                {
                    attlist.Add(new Tuple<string, string>(filename, filename));
                }

                // After the add, attlist.Count is n, and index n is just below the n-1 earlier
                // document rows, which sit at 1..n-1 under the header at 0.
                newFaxDetailList.Insert(attlist.Count, new newFaxGroupItemDocumentRecord(name, filename));

                if (flag)
                {
                    recalcPages();
                }
            }
        }

        /// <summary>
        /// Adds a recipient, or replaces the one named by EditRecipientContent, and returns false
        /// only when an add is refused because the same number and name already exist.
        /// </summary>
        private bool addRecipient(string faxno, string faxname, bool flag)
        {
            bool allowToAdd = true;

            string faxNoP = faxno;
            // Numbers without "+" are treated as local and get the current prefix, so "5551234"
            // under "+1" becomes "+15551234".
            if (!faxno.StartsWith("+"))
            {
                faxNoP = FaxCountryEntry + faxno;
            }

            newFaxGroupItemRecipientRecord addRec = new newFaxGroupItemRecipientRecord(faxNoP, faxname);
            FaxWorkerService.FaxService.Log.Info("addRecipient:" + faxNoP + ", " + faxname);
            // Add mode: duplicates are checked on faxCombinName, so the same number under another
            // name is still added.
            if (EditRecipientContent.Length == 0)
            {
                foreach (newFaxGroupItemRecipientRecord rec in recipientlist)
                {
                    if (rec.faxCombinName.CompareTo(addRec.faxCombinName) == 0)
                    {
                        allowToAdd = false;
                        break;
                    }
                }

                if (allowToAdd)
                {
                    recipientlist.Add(addRec);
                    // With a attachments and r recipients after the add, the row lands at a+r+2,
                    // just after the earlier recipients. For example a=1, r=1 gives index 3:
                    // header 0, document 1, add control 2, recipients header... which places it
                    // after the recipients header at a+2=3 shifted down.
                    newFaxDetailList.Insert(recipientlist.Count + attlist.Count + 2, addRec);
                    if (flag)
                    {
                        recalcPages();
                    }
                }
            }
            else
            {
                // Edit mode: the matching entry and its row at a+3+k are replaced in place, and
                // the edit key is cleared so the next OK adds again.
                for (int k = 0; k < recipientlist.Count; k++)
                {
                    if (recipientlist[k].faxCombinName.CompareTo(EditRecipientContent) == 0)
                    {
                        recipientlist[k] = addRec;
                        newFaxDetailList[attlist.Count + 2 + k + 1] = addRec;
                        EditRecipientContent = "";
                        allowToAdd = true;
                        if (flag)
                        {
                            recalcPages();
                        }
                        break;
                    }
                }
            }

            // In edit mode this is true even when no entry matched the key.
            return allowToAdd;
        }

        /// <summary>
        /// Submits the fax: checks the inputs, uploads each attachment, checks the credit balance,
        /// sends the job, saves the cover page settings on success and returns to home. Input
        /// problems and failures are raised as MessageException and shown as their plain text;
        /// other errors get the method name as a prefix.
        /// </summary>
        private async void ClickSubmitFaxMethod()
        {
            try
            {
                bool ready = true;
                Dictionary<string, string> newAtt = new Dictionary<string, string>();
                FaxWorkerService.FaxService.Log.Info("ClickSubmitFaxMethod");
                MessageBoxVisibilty = true;
                // The checks run in this order, and each throw skips everything after it,
                // including the uploads.
                if (recipientlist.Count == 0)
                {
                    throw new Models.MessageException(GeneralUI.Properties.strings.GlobalStrings.please_add_recipient);
                }

                if (HasCoverPage)
                {
                    if (CoverPageSheet == "" || CoverPageFrom.Trim() == "")
                    {
                        throw new Models.MessageException(GeneralUI.Properties.strings.GlobalStrings.please_specify_from);
                    }
                }

                // A cover page on its own is a valid fax; without one at least one attachment is
                // needed.
                if (!HasCoverPage && attlist.Count == 0)
                {
                    throw new Models.MessageException(GeneralUI.Properties.strings.GlobalStrings.please_add_some_attachments);
                }

                // Uploads stop at the first failure and mark the job not ready. Two uploads
                // returning the same name make Dictionary.Add throw, which ends in the general
                // catch.
                foreach (Tuple<string, string> t in attlist)
                {
                    FaxGrpc.GrpcFileChunkAck replyResult = await FaxWorkerService.FaxWorkerServiceClientUtils.uploadFileToServer(t.Item1, t.Item2);
                    if (!replyResult.Status)
                    {
                        ready = false;
                        break;
                    }
                    else
                    {
                        newAtt.Add(replyResult.Name, replyResult.Path);
                    }
                }

                // Runs after the uploads. For example 12 required against 5 paid plus 5 free is
                // refused; "G29" prints the decimals without trailing zeros.
                if (TotalRequiredPages > (PaidPages + ThisMonthBalance))
                {
                    throw new Models.MessageException(
                        string.Format(GeneralUI.Properties.strings.GlobalStrings.not_enough_message_format, TotalRequiredPages.ToString("G29"), PaidPages.ToString("G29")));
                }

                FaxWorkerService.FaxService.Log.Info("ClickSubmitFaxMethod1:" + ready);
                if (ready)
                {
                    List<Tuple<string, string>> newRecipientList = new List<Tuple<string, string>>();


                    foreach (newFaxGroupItemRecipientRecord addRec in recipientlist)
                    {
                        newRecipientList.Add(new Tuple<string, string>(addRec.faxNo, addRec.faxName));
                    }

                    FaxWorkerService.FaxService.Log.Info("Cover Page Info" + (HasCoverPage ? CoverPageSheet : "") + ", " + CoverPageFrom + ", " + CoverPageSubject + ", " + CoverPageMessage + ", " + CoverPageMessage.Length);
                    // An empty sheet id tells the server there is no cover page, while the sender,
                    // subject and message are passed either way.
                    FaxGrpc.GrpcFaxJobAck replyResult = await FaxWorkerService.FaxWorkerServiceClientUtils.uploadJobToServer(newRecipientList, newAtt, (HasCoverPage ? CoverPageSheet : ""), CoverPageFrom, CoverPageSubject, CoverPageMessage);

                    if (replyResult.Status)
                    {
                        FaxWorkerService.FaxService.Log.Info("Sent Fax File:" + replyResult.Name);
                        // Settings are stored only after the server accepts the job, so the next
                        // new fax starts with this switch, locale, sheet and sender.
                        await FaxWorkerService.FaxWorkerServiceClientUtils.SetSetCurrentSetting("coverPageEnabled", HasCoverPage ? "1" : "0");
                        if (HasCoverPage)
                        {
                            await FaxWorkerService.FaxWorkerServiceClientUtils.SetCurrCoverPageLocale(CoverPageLocale, CoverPageSheet);
                            await FaxWorkerService.FaxWorkerServiceClientUtils.SetSetCurrentSetting("coverPageFrom", CoverPageFrom);
                        }
                    }
                    else
                    {
                        FaxWorkerService.FaxService.Log.Info("Sent Fax File Error:" + replyResult.Status);
                        ready = false;
                    }
                }

                MessageBoxVisibilty = false;
                if (ready)
                {
                    ConfirmToCloseMethod();
                }
                else
                {
                    // A failed upload or a refused job reaches here and is shown through the
                    // MessageException catch below.
                    throw new Models.MessageException(GeneralUI.Properties.strings.GlobalStrings.failed_to_submit_fax);
                }
            }
            catch (Models.MessageException e)
            {
                ErrorMessageBoxVisibilty = true;
                MessageBoxVisibilty = false;
                DisplayErrorMessage = e.Message;
                FaxWorkerService.FaxService.Log.Info("Sent Fax File Error:" + e.Message);
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                MessageBoxVisibilty = false;
                DisplayErrorMessage = "ClickSubmitFaxMethod() : " + e.Message;
                FaxWorkerService.FaxService.Log.Info("Sent Fax File Error:" + e.Message);
            }
        }

        /// <summary>
        /// Removes the first attachment with the path s and its document row, then recalculates the
        /// cost.
        /// </summary>
        private void ClickDeleteDocMethod(string s)
        {
            FaxWorkerService.FaxService.Log.Info("Delete Doc:" + s);
            foreach (Tuple<string, string> t in attlist)
            {
                if (t.Item2.CompareTo(s) == 0)
                {
                    // Breaking right after Remove is needed; continuing a foreach over a list it
                    // has changed throws.
                    attlist.Remove(t);
                    break;
                }
            }

            // Rows are matched on the exact type and full path; other row types are skipped.
            foreach (object o in newFaxDetailList)
            {
                if (o.GetType() == typeof(newFaxGroupItemDocumentRecord) && ((newFaxGroupItemDocumentRecord)o).fullPath.CompareTo(s) == 0)
                {
                    newFaxDetailList.Remove(o);
                    break;
                }
            }
            recalcPages();
        }

        /// <summary>
        /// Passes the quoted path to explorer, which opens the file with the program registered for
        /// it; quoting keeps paths with spaces whole. Disposing the Process object does not close
        /// the program.
        /// </summary>
        public static void OpenWithDefaultProgram(string path)
        {
            using Process fileopener = new Process();

            fileopener.StartInfo.FileName = "explorer";
            fileopener.StartInfo.Arguments = "\"" + path + "\"";
            fileopener.Start();
        }

        private void ClickViewDocMethod(string s)
        {
            FaxWorkerService.FaxService.Log.Info("View Doc:" + s);
            OpenWithDefaultProgram(s);
        }

        /// <summary>
        /// Opens the recipient dialog for an existing entry: remembers its key so the next OK
        /// replaces it, and splits its stored number into prefix and local part for the fields.
        /// </summary>
        private void ClickEditRecipientMethod(string s)
        {
            FaxWorkerService.FaxService.Log.Info("Edit Recipient:" + s);
            foreach (newFaxGroupItemRecipientRecord rec in recipientlist)
            {
                if (rec.faxCombinName.CompareTo(s) == 0)
                {
                    EditRecipientContent = s;
                    string editFaxNo = rec.faxNo;
                    FaxNameEntry = rec.faxName;

                    if (FaxWorkerService.FaxService.loadPriceDataFromClient())
                    {
                        // When the parser finds a country code the flag and prefix change to it;
                        // otherwise the current prefix stays and only the number field is set.
                        FaxWorkerService.ParseCountryAndFaxNumberResult parseResult = FaxWorkerService.FaxService.faxNumberParser.SeparateFullFaxNumberCountryAndFaxNumber(editFaxNo);
                        if (parseResult.isContainsCountryCode())
                        {
                            FaxCountryIcon = "pack://application:,,,/Images/Flags/country_code_icon_" + parseResult.getCountryCode().CountryCode.ToLower() + ".png";
                            FaxCountryEntry = parseResult.getCountryCode().Prefix;
                        }
                        FaxNumberEntry = parseResult.getFaxNumber();
                    }
                    // If no entry matches s the dialog still opens, in add mode, with the previous
                    // field values.
                    break;
                }
            }
            IsDialogOpen = true;
        }

        /// <summary>
        /// Removes the entry with key s and its row, both by first match, then recalculates the
        /// cost.
        /// </summary>
        private void ClickDeleteRecipientMethod(string s)
        {
            FaxWorkerService.FaxService.Log.Info("Delete Recipient:" + s);
            foreach (newFaxGroupItemRecipientRecord rec in recipientlist)
            {
                if (rec.faxCombinName.CompareTo(s) == 0)
                {
                    recipientlist.Remove(rec);
                    break;
                }
            }

            foreach (object o in newFaxDetailList)
            {
                if (o.GetType() == typeof(newFaxGroupItemRecipientRecord) && ((newFaxGroupItemRecipientRecord)o).faxCombinName.CompareTo(s) == 0)
                {
                    newFaxDetailList.Remove(o);
                    break;
                }
            }
            recalcPages();
        }

        private void PurchaseMethod()
        {
            Messenger.Default.Send(new NotificationMessage<string>("", "PurchaseBtn"), "SWITCHPANEL");
        }

        /// <summary>
        /// The bound switch has already set HasCoverPage, so only the cost needs to change (one
        /// page more or less per recipient).
        /// </summary>
        private void ClickCoverPageControlMethod(bool n)
        {
            FaxWorkerService.FaxService.Log.Info("ClickCoverPageControlMethod:" + n + ", " + HasCoverPage);
            recalcPages();
        }

        /// <summary>
        /// Opens the cover page dialog. If it was left earlier without confirming, the locale from
        /// that time and the confirmed sheet are restored and the list reloaded; otherwise the
        /// current locale is remembered for that purpose.
        /// </summary>
        private void ClickSelectCoverPageMethod()
        {
            FaxWorkerService.FaxService.Log.Info("ClickSelectCoverPageMethod: " + previousCoverPageLocale);
            IsCoverPageDialogOpen = true;
            if(previousCoverPageLocale.Length > 0)
            {
                CoverPageLocale = previousCoverPageLocale;
                CoverPageLocaleName = System.Globalization.CultureInfo.GetCultureInfo(CoverPageLocale).DisplayName;
                tmpCoverPageSheet = CoverPageSheet;
                loadLocaleCoverPage();
            }
            else
            {
                previousCoverPageLocale = CoverPageLocale;
            }
        }

        /// <summary>
        /// Takes the previewed sheet as the chosen one and swaps the style row for a new one
        /// showing it; clearing previousCoverPageLocale means the next opening keeps whatever
        /// locale is current.
        /// </summary>
        private void ConfirmSelectCoverPageMethod()
        {
            FaxWorkerService.FaxService.Log.Info("ConfirmSelectCoverPageMethod: " + tmpCoverPageSheet + ", " + CoverPageLocale);
            CoverPageSheet = tmpCoverPageSheet;
            previousCoverPageLocale = "";
            int index = 0;
            foreach (object o in newFaxDetailList)
            {
                if (o.GetType().Name == "newFaxGroupItemCoverPageStyleRecord")
                {
                    // Remove and insert at the same index keep the row's position while giving the
                    // view a new object; the break is needed since the collection changed inside
                    // the foreach.
                    newFaxDetailList.RemoveAt(index);
                    newFaxDetailList.Insert(index, new newFaxGroupItemCoverPageStyleRecord(CoverPageSheet));
                    break;
                }
                index++;
            }
            IsCoverPageDialogOpen = false;
        }

        /// <summary>
        /// Moves the preview one sheet back, staying on the first. For example in [a, b, c] b goes
        /// to a and a stays a. If the previewed sheet is not in the list, pos ends at Count and
        /// steps back to the last sheet.
        /// </summary>
        private void ClickSelectLeftCoverPageMethod()
        {
            FaxWorkerService.FaxService.Log.Info("ClickSelectLeftCoverPageMethod");
            int pos = 0;
            foreach (string s in CoverPageList)
            {
                if (s.CompareTo(tmpCoverPageSheet) == 0)
                {
                    break;
                }
                pos++;
            }

            if (pos > 0)
            {
                pos--;
            }

            tmpCoverPageSheet = CoverPageList[pos];

            getCoverPageImage(tmpCoverPageSheet);
        }

        /// <summary>
        /// Moves the preview one sheet forward, staying on the last. For example in [a, b, c] b
        /// goes to c and c stays c.
        /// </summary>
        private void ClickSelectRightCoverPageMethod()
        {
            FaxWorkerService.FaxService.Log.Info("ClickSelectRightCoverPageMethod");
            int pos = 0;
            foreach (string s in CoverPageList)
            {
                if (s.CompareTo(tmpCoverPageSheet) == 0)
                {
                    break;
                }
                pos++;
            }

            if (pos < (CoverPageList.Count - 1))
            {
                pos++;
            }

            tmpCoverPageSheet = CoverPageList[pos];

            getCoverPageImage(tmpCoverPageSheet);
        }

        /// <summary>
        /// Changing the locale reloads its sheet list; the preview moves to that locale's first
        /// sheet unless the previewed one is in the list.
        /// </summary>
        private void CoverPageLocaleFilterMethod(string locale)
        {
            FaxWorkerService.FaxService.Log.Info("Change Locale Filter:" + locale);
            CoverPageLocale = locale;
            CoverPageLocaleName = System.Globalization.CultureInfo.GetCultureInfo(locale).DisplayName;
            loadLocaleCoverPage();
        }

        /// <summary>
        /// Clears every document or every recipient, chosen by the header title passed in, then
        /// recalculates; any other title does nothing.
        /// </summary>
        private void ClickDeleteAllMethod(string name)
        {
            FaxWorkerService.FaxService.Log.Info("ClickDeleteAllMethod:" + name);
            if (name.CompareTo(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_DOCUMENTS) == 0)
            {
                attlist.Clear();
                // Walking backward keeps the remaining indexes valid as rows are removed.
                for(int loop = newFaxDetailList.Count - 1;loop >= 0;loop--)
                {
                    if(newFaxDetailList[loop].GetType().Name.CompareTo("newFaxGroupItemDocumentRecord") == 0)
                    {
                        newFaxDetailList.Remove(newFaxDetailList[loop]);
                    }
                }
                recalcPages();
            }else if(name.CompareTo(GeneralUI.Properties.strings.GlobalStrings.L_NEWFAX_RECIPIENTS) == 0)
            {
                recipientlist.Clear();
                for (int loop = newFaxDetailList.Count - 1; loop >= 0; loop--)
                {
                    if (newFaxDetailList[loop].GetType().Name.CompareTo("newFaxGroupItemRecipientRecord") == 0)
                    {
                        newFaxDetailList.Remove(newFaxDetailList[loop]);
                    }
                }
                recalcPages();
            }
        }

        /// <summary>
        /// Checks the full number (prefix plus entry) and enables the dialog's OK only when it is
        /// valid. checkFaxNumber may rewrite the prefix and number fields when the typed text holds
        /// a country code.
        /// </summary>
        private async void FilterTextChangedMethod()
        {
            try
            {
                FaxWorkerService.FaxService.Log.Info("FilterTextChangedMethod:" + FaxNumberEntry);
                string content = FaxCountryEntry + FaxNumberEntry;
                FaxWorkerService.FaxService.Log.Info("FilterTextChangedMethod content:" + content);
                ShowDialogueOK = await checkFaxNumber(content);
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                MessageBoxVisibilty = false;
                DisplayErrorMessage = "FilterTextChangedMethod() : " + e.Message;
                FaxWorkerService.FaxService.Log.Info("Check Fax Number Error:" + e.Message);
            }
        }

        /// <summary>
        /// Parses faxNo against the price data and returns whether it is a valid fax number; false
        /// when the price data cannot be loaded. It has no await, so it completes before returning.
        /// </summary>
        private async Task<bool> checkFaxNumber(string faxNo)
        {
            bool result = false;
            if (FaxWorkerService.FaxService.loadPriceDataFromClient())
            {
                FaxWorkerService.ParseCountryAndFaxNumberResult parseResult = FaxWorkerService.FaxService.faxNumberParser.SeparateFullFaxNumberCountryAndFaxNumber(faxNo);
                result = parseResult.isFaxNumberValid();
                // A recognised country code moves the flag, the prefix and the local number into
                // the entry fields, so a pasted "+44..." switches the country as well.
                if (parseResult.isContainsCountryCode())
                {
                    FaxCountryIcon = "pack://application:,,,/Images/Flags/country_code_icon_" + parseResult.getCountryCode().CountryCode.ToLower() + ".png";
                    FaxNumberEntry = parseResult.getFaxNumber();
                    FaxCountryEntry = parseResult.getCountryCode().Prefix;
                }
            }

            return result;
        }

        public string DisplayedImage
        {
            get
            {
                return "pack://application:,,,/Images/phonelist_WELTERA.png";
            }
        }

        /// <summary>
        /// Offers a copy effect when at least one dragged file ends in .csv or .pdf, in any letter
        /// case; anything else is refused.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            var dataObject = dropInfo.Data as DataObject;
            if (dataObject == null) return;

            IEnumerable<string> fileNames = dataObject.GetFileDropList().Cast<string>();
            bool allowDrop = fileNames.Any(item =>
            {
                string extension = Path.GetExtension(item).ToLower();
                return extension != null
                       && (extension.Equals(".csv") || extension.Equals(".pdf"));
            });

            dropInfo.Effects = allowDrop ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Only .pdf files are added, each with cost recalculation; .csv files are accepted by
        /// DragOver but ignored here.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            var dataObject = dropInfo.Data as DataObject;
            if (dataObject == null) return;
            foreach (string file in dataObject.GetFileDropList().Cast<string>())
            {
                string extension = Path.GetExtension(file).ToLower();

                if (extension.Equals(".pdf"))  // Handle pdf
                {
                    addDocument("", file);
                }
            }
        }

        /// <summary>
        /// Sets the record position for the next instance; it must be called before the view model
        /// is created, because init reads it in the constructor.
        /// </summary>
        public static void setPos(string value)
        {
            _recPos = value;
            FaxWorkerService.FaxService.Log.Info(_recPos);
        }

        /// <summary>
        /// Sets the failure filter shared by all instances; like setPos it only affects an instance
        /// created afterwards.
        /// </summary>
        public static void setFailure(bool value)
        {
            _recFailure = value;
            FaxWorkerService.FaxService.Log.Info("setFailure:"+_recPos);
        }
    }
}
