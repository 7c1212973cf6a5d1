/*
 * Backs the fax detail panel: it shows one fax job, found by the position string in RecPos, as a
 * list of heterogeneous row objects bound through faxDetailList. loadData calls loadRecord, which
 * asks FaxWorkerServiceClientUtils.GetFaxRecord for the job and copies it into the shared record
 * field. loadData then picks the status text, sets the New Copy, Resend and Reload button flags,
 * and builds the header, status, recipient, document and cover page rows. The commands either send
 * a SWITCHPANEL message through the MVVM Light Messenger to change panels, save a document copy,
 * or build an HTML transmission report that the service turns into a PDF. Failures in loading or
 * reporting are shown through ErrorMessageBoxVisibilty and DisplayErrorMessage.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using FaxWorkerService;
using System.Windows.Input;
using FaxGrpc;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using GeneralUI.Properties.strings;
using Newtonsoft.Json;
namespace GeneralUI.ViewModels
{
    /// <summary>
    /// Detail Fax Panel Viewer
    /// </summary>
    public class DetailFaxViewModel : ViewModelBase
    {
        private bool _ErrorMessageBoxVisibilty;
        private bool _ShowNewCopyBtnVisibilty;
        private bool _ShowResendBtnVisibilty;
        

        /// <summary>
        /// Assigning this public backing property directly raises no change notification, so the
        /// view only sees a new list through faxDetailList.
        /// </summary>
        public ObservableCollection<object> _faxDetailList { get; set; }

        public ObservableCollection<object> faxDetailList
        {
            get { return _faxDetailList; }
            set
            {
                _faxDetailList = value;
                RaisePropertyChanged("faxDetailList");
            }
        }

        //For consturction of fax
        GrpcFaxFullRecord record = new GrpcFaxFullRecord();

        //fax session data
        private static string _recPos = "";
        /// <summary>
        /// The backing field is static, so every instance of this view model shares one position,
        /// and a value stored by setPos is seen by the next instance that is built.
        /// </summary>
        public string RecPos
        {
            get { return _recPos; }
            set
            {
                _recPos = value;
                RaisePropertyChanged("RecPos");
            }
        }


        //--------------------------------------------------button event
        //Close button
        #region CloseCommand

        public ICommand CloseCommand { get; private set; }

        #endregion

        //New Copy Btn
        #region NewCopyCommand

        public ICommand NewCopyCommand { get; private set; }

        #endregion

        //ReSend Btn
        #region ResendCommand

        public ICommand ResendCommand { get; private set; }

        #endregion

        //Refresh Btn
        #region RefreshCommand

        public ICommand RefreshCommand { get; private set; }

        #endregion

        #region ClickRecordCommand
        /// <summary>
        /// Takes the command parameter as object. ClickRecordMethod unboxes it as the int index of
        /// a document.
        /// </summary>
        public ICommand ClickRecordCommand { get; private set; }
        #endregion

        #region ClickTransmissionReportCommand
        public ICommand ClickTransmissionReportCommand { get; private set; }
        #endregion

        #region ErrorMessageBoxVisibilty

        /// <summary>
        /// This flag and DisplayErrorMessage are set together by the catch blocks in loadRecord and
        /// ClickTransmissionReportMethod. Nothing here sets the flag back to false.
        /// </summary>
        public bool ErrorMessageBoxVisibilty
        {
            get
            {
                return _ErrorMessageBoxVisibilty;
            }
            set
            {
                _ErrorMessageBoxVisibilty = value;
                RaisePropertyChanged("ErrorMessageBoxVisibilty");
            }
        }
        #endregion

        #region ShowNewCopyBtnVisibilty

        public bool ShowNewCopyBtnVisibilty
        {
            get
            {
                return _ShowNewCopyBtnVisibilty;
            }
            set
            {
                _ShowNewCopyBtnVisibilty = value;
                RaisePropertyChanged("ShowNewCopyBtnVisibilty");
            }
        }
        #endregion

        #region ShowResendBtnVisibilty

        public bool ShowResendBtnVisibilty
        {
            get
            {
                return _ShowResendBtnVisibilty;
            }
            set
            {
                _ShowResendBtnVisibilty = value;
                RaisePropertyChanged("ShowResendBtnVisibilty");
            }
        }
        #endregion

        /// <summary>
        /// Reload starts visible, and loadData hides it once the job reaches Completed or Error.
        /// </summary>
        private bool _ShowReloadBtnVisibilty = true;

        #region ShowReloadBtnVisibilty

        public bool ShowReloadBtnVisibilty
        {   
            get
            {
                return _ShowReloadBtnVisibilty;
            }
            set
            {
                _ShowReloadBtnVisibilty = value;
                RaisePropertyChanged("ShowReloadBtnVisibilty");
            }
        }
        #endregion

        private string _DisplayErrorMessage = "";

        #region DisplayErrorMessage

        public string DisplayErrorMessage
        {
            get
            {
                return _DisplayErrorMessage;
            }
            set
            {
                _DisplayErrorMessage = value;
                RaisePropertyChanged("DisplayErrorMessage");
            }
        }
        #endregion


        /// <summary>
        /// Initialize detail panel
        /// </summary>
        public DetailFaxViewModel()
        {
            // Starts with an empty list, so the binding has a collection even when loadData builds
            // nothing because RecPos is empty.
            faxDetailList = new ObservableCollection<object>();
            
            //close btn
            CloseCommand = new RelayCommand(
                CloseMethod);

            //resend btn
            ResendCommand = new RelayCommand(
                ResendMethod);

            //refresh btn
            RefreshCommand = new RelayCommand(
                RefreshMethod);

            //new copy btn
            NewCopyCommand = new RelayCommand(
                NewCopyMethod);

            // The generic RelayCommand passes the view's command parameter on to
            // ClickRecordMethod.
            ClickRecordCommand = new RelayCommand<object>(
                   ClickRecordMethod);

            ClickTransmissionReportCommand = new RelayCommand(
                                ClickTransmissionReportMethod);

            FaxWorkerService.FaxService.Log.Info("start detail view model");
            // Sets only the formatting culture of the thread running the constructor, which
            // decides how the "{0:g}" dates below are written. The UI culture is left as it is and
            // only logged.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("zh-Hant");
            FaxWorkerService.FaxService.Log.Info(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);

            //init data
            loadData();
        }

        private void loadData()
        {
            // With an empty position nothing is loaded, and faxDetailList keeps its previous rows.
            if (RecPos.Length>0)
            {
                string status="";
                loadRecord(RecPos);
                //setup fax status
                if (record.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_SCHEDULED)==0)
                {
                    status = GlobalStrings.L_FAX_DETAILS_STATUS_SCHEDULED;
                }
                else if (record.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_PENDING) == 0)
                {
                    status = GlobalStrings.L_FAX_DETAILS_STATUS_PENDING;
                }else if (record.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_PROCESSING) == 0)
                {
                    status = GlobalStrings.L_FAX_DETAILS_STATUS_PROCESSING;
                }else if (record.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_COMPLETED) == 0)
                {
                    // New Copy is offered only for jobs from the desktop folder, and only once
                    // they have finished with Completed or Error. Resend, for the same jobs, for
                    // Error and for Completed with any recipient not "SENT": it sends again to
                    // those recipients only. Reload is hidden for both final states.
                    if (record.Watchedfolder.CompareTo(FaxWorkerServiceClientUtils.Desktop)==0)
                    {
                        ShowNewCopyBtnVisibilty = true;
                        // For example, recipients with statuses SENT and ERROR give true, while
                        // two SENT recipients give false.
                        ShowResendBtnVisibilty = record.Recipients.Any(r => r.Status.CompareTo("SENT") != 0);
                    }
                    ShowReloadBtnVisibilty = false;
                    status = GlobalStrings.L_FAX_DETAILS_STATUS_COMPLETED;
                }
                else if (record.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_ERROR) == 0)
                {
                    status = GlobalStrings.L_FAX_DETAILS_STATUS_ERROR;
                    if (record.Watchedfolder.CompareTo(FaxWorkerServiceClientUtils.Desktop) == 0)
                    {
                        ShowNewCopyBtnVisibilty = true;
                        ShowResendBtnVisibilty = true;
                    }
                    ShowReloadBtnVisibilty = false;
                }
                else
                {
                    // Any other status code is shown raw, without a localized label.
                    status = record.Status;
                }

                //init panel content
                ObservableCollection<object> rows = new ObservableCollection<object>();

                //detail header
                rows.Add(new detailFaxGroupItemHeaderRecord(GlobalStrings.L_FAX_DETAILS));

                //job status
                rows.Add(new detailFaxGroupItemStatusRecord(GlobalStrings.L_FAX_DETAILS_JOB_STATUS,status,record.SubmissionError,record));

                //Created On
                if (record.Creationtime!=null)
                {

                    // The "g" format is the current culture's short date plus short time. The
                    // timestamp is converted to local time first.
                    rows.Add(new detailFaxGroupItemContentRecord(GlobalStrings.L_FAX_DETAILS_CREATED_ON, String.Format("{0:g}", record.Creationtime.ToDateTime().ToLocalTime())));
                }
                
                //Ref No
                rows.Add(new detailFaxGroupItemContentRecord(GlobalStrings.L_FAX_DETAILS_REF_NO, record.Refno));

                //Complete On
                if (record.Processtime != null)
                {
                    rows.Add(new detailFaxGroupItemContentRecord(GlobalStrings.L_FAX_DETAILS_COMPLETED_ON, string.Format("{0:g}", record.Processtime.ToDateTime().ToLocalTime())));
                }
                

                //recipient
                if (record.Recipients.Count>0)
                {
                    // Recipient rows are numbered from 1 for display.
                    int i = 1;
                    rows.Add(new detailFaxGroupItemHeaderRecord(GlobalStrings.L_NEWFAX_RECIPIENTS));

                    foreach (GrpcFaxRecipientDetail item in record.Recipients)
                    {
                        //init
                        string completetime = "";

                        if (item.Complatedtime!=null)
                        {
                            // A recipient without a completion time gets an empty string rather
                            // than a formatted date.
                            completetime = String.Format("{0:g}", item.Complatedtime.ToDateTime().ToLocalTime());
                        }
                        
                        //content
                        rows.Add(new detailFaxGroupItemRecipientRecord(i++,item.Faxno,item.Name,item.Status,completetime,item.Pages,item.Error,item.Csid));
                    }
                }

                //documents
                if (record.Documents.Count>0)
                {
                    // Document rows are numbered from 0, which matches positions in
                    // record.Documents. ClickRecordMethod indexes that list with its int
                    // parameter.
                    int i = 0;
                    rows.Add(new detailFaxGroupItemHeaderRecord(GlobalStrings.L_NEWFAX_DOCUMENTS));

                    foreach (GrpcFaxFileDetail item in record.Documents)
                    {
                        //content
                        rows.Add(new detailFaxGroupItemDocumentRecord(i++,item.Name,item.Page,item.Path));
                    }
                }

                //cover page
                if (record.Coverpageid.Length>0)
                {
                    // The cover page section is added only when a cover page id is present. The
                    // from, subject and message rows follow in that order.
                    rows.Add(new detailFaxGroupItemHeaderRecord(GlobalStrings.L_NEWFAX_COVER_PAGE));
                    rows.Add(new detailFaxGroupItemCoverPageStyleRecord(record.Coverpageid));
                    rows.Add(new detailFaxGroupItemCoverPageFromRecord(record.Coverpagefrom));
                    rows.Add(new detailFaxGroupItemCoverPageSubjectRecord(record.Coverpagesubject));
                    rows.Add(new detailFaxGroupItemCoverPageMessageRecord(record.Coverpagemessage));
                }

                //FaxTransmission Report 
                if (record.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_COMPLETED)==0 || record.Status.CompareTo(FaxWorkerServiceServerUtils.STATUS_ERROR)==0)
                    rows.Add(new detailFaxGroupItemControlRecord(GlobalStrings.L_FAX_DETAILS_FAX_TRANSMISSION_REPORT,"FileDocumentOutline"));

                //Get Data
                faxDetailList = rows;
            }
        }

        /// <summary>
        /// get fax record
        /// </summary>
        /// <param name="id"></param>
        private async void loadRecord(string id)
        {
            // The fetched values are copied into the existing record object rather than replacing
            // it, so the commands that read record later see the same instance.
            try
            {
                if (id.Length > 0)
                {
                    GrpcFaxFullRecord rec = await FaxWorkerServiceClientUtils.GetFaxRecord(id);
                    // A null reply is only logged, and record keeps whatever values it already
                    // held.
                    if (rec != null)
                    {
                        record.Status = rec.Status;
                        record.Processtime = rec.Processtime;
                        record.Creationtime = rec.Creationtime;
                        record.Pages = rec.Pages;
                        record.Refno = rec.Refno;
                        record.SubmissionError = rec.SubmissionError;
                        record.Coverpageid = rec.Coverpageid;
                        record.Coverpagefrom = rec.Coverpagefrom;
                        record.Coverpagesubject = rec.Coverpagesubject;
                        record.Coverpagemessage = rec.Coverpagemessage;
                        record.Watchedfolder = rec.Watchedfolder;

                        //Remove all recipient first
                        record.Recipients.Clear();
                        
                        FaxWorkerService.FaxService.Log.Info("get SubmissionError:"+record.SubmissionError);
                        // Recipients were cleared just above, so a repeated load replaces the list
                        // instead of appending to it. The documents list below follows the same
                        // rule.
                        foreach (GrpcFaxRecipientDetail item in rec.Recipients)
                        {
                            FaxWorkerService.FaxService.Log.Info("get recipient record la");
                            record.Recipients.Add(item);  
                        }

                        //Remove all documents first
                        record.Documents.Clear();
                        foreach (GrpcFaxFileDetail item in rec.Documents)
                        {
                            FaxWorkerService.FaxService.Log.Info("get document record la");
                            record.Documents.Add(item);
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
                // Any exception from the fetch or the copy is caught here and shown in the panel's
                // error box, prefixed with the method name.
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "loadRecord() : " + e.Message;
            }
        }

        /// <summary>
        /// Writes the static field directly and raises no property change. The value takes effect
        /// when loadData next reads RecPos, for example in a new instance or on Refresh.
        /// </summary>
        public static void setPos(string value)
        {
            _recPos = value;
            FaxWorkerService.FaxService.Log.Info(_recPos);
        }

        //get fax record position
        private void detailPanel(string message)
        {
            // Unlike setPos, going through the RecPos setter also raises the change notification.
            RecPos = message;
        }

        /// <summary>
        /// Jump to NewFaxView
        /// </summary>
        public void ResendMethod()
        {
            //jump to newfax
            Messenger.Default.Send(new NotificationMessage<string>(RecPos, "NewFaxBtn_Failure"), "SWITCHPANEL");
        }

        /// <summary>
        /// New Copy
        /// </summary>
        public void NewCopyMethod()
        {
            // Resend and New Copy both pass RecPos as the message content under the "SWITCHPANEL"
            // token. They differ only in the notification string, "NewFaxBtn_Failure" versus
            // "NewFaxBtn", so the receiver can tell them apart.
            Messenger.Default.Send(new NotificationMessage<string>(RecPos, "NewFaxBtn"), "SWITCHPANEL");
        }

        /// <summary>
        /// refresh detail fax view
        /// </summary>
        private async void RefreshMethod()
        {
            FaxWorkerService.FaxService.Log.Info("Refresh Detail View");
            // A refresh rebuilds the whole row list by running loadData again with the current
            // RecPos.
            loadData();
        }

        private async void ClickTransmissionReportMethod()
        {
            FaxWorkerService.FaxService.Log.Info("Click Transmission Report");
            // Builds the report as three HTML fragments that are spliced into one page below: the
            // status row, the cover page rows and one row per recipient.
            string status_failure = "";
            string recipient_coverpage = "";
            string recipient_content = "";
            int failcount = 0;
            // Only ERROR and CANCELLED count as failures. For statuses SENT, ERROR, CANCELLED and
            // PENDING the count is 2, and PENDING is not counted even though it is not SENT.
            foreach (GrpcFaxRecipientDetail item in record.Recipients)
            {
                if (item.Status.CompareTo("SENT")!=0)
                {
                    if (item.Status.CompareTo("ERROR") == 0 || item.Status.CompareTo("CANCELLED") == 0)
                    {
                        failcount ++;
                    }
                }
            }

            if (failcount>0)
            {
                // With failures, the status cell holds the raw record.Status followed by a red
                // line that formats the failure count into the localized "failed recipients" text.
                status_failure = "<tr><td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_STATUS + "</td><td>"+record.Status ;
                status_failure += "<br><span class=\"markred\">" + string.Format(GlobalStrings.L_TRANSMISSION_REPORT_FAILED_RECIPITENTS, failcount.ToString()) + " </span></td></tr>";
            }
            else
            {
                status_failure = "<tr><td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_STATUS + "</td><td>" + record.Status + "</td></tr>";
            }

            // The cover page subject and message go through encodeBody, so markup characters and
            // line breaks in user text render as text.
            if (record.Coverpageid.Length > 0)
            {
                recipient_coverpage = "<tr><td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_COVER_PAGE_FROM + "</td><td>" + record.Coverpagefrom + "</td></tr>" +
                                      "<tr><td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_COVER_PAGE_SUBJECT + "</td><td>" + encodeBody(record.Coverpagesubject) + "</td></tr>" +
                                      "<tr><td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_COVER_PAGE_MESSAGE + "</td><td>" + encodeBody(record.Coverpagemessage) + "</td></tr>";
            }

            foreach (GrpcFaxRecipientDetail item in record.Recipients)
            {
                string Reason = "";
                // The name is added below the fax number only when it is non-empty.
                if (item.Name.Length>0)
                {
                    recipient_content = recipient_content + "<tr><td class=\"recipient\" >" + item.Faxno + "<br>" + item.Name + "</td>";
                }
                else
                {
                    recipient_content = recipient_content + "<tr><td class=\"recipient\" >" + item.Faxno + "</td>";
                }
                recipient_content = recipient_content + "<td class=\"status\">";
                if (item.Status.CompareTo("SENT") == 0)
                {
                    recipient_content = recipient_content + GlobalStrings.L_TRANSMISSION_REPORT_SUCCESS;

                }
                else
                {
                    recipient_content = recipient_content + "<span class=\"markred\">" + GlobalStrings.L_TRANSMISSION_REPORT_ERROR + "</span>";
                    // For ERROR or CANCELLED, "Busy" and "LineBusy" map to the localized busy text
                    // and any other error is shown as given. Any other non-SENT status becomes the
                    // reason itself, for example PENDING. A SENT recipient leaves the reason
                    // empty.
                    if (item.Status.CompareTo("ERROR") == 0 || item.Status.CompareTo("CANCELLED") == 0)
                    {
                        if (item.Error.CompareTo("Busy") == 0 || item.Error.CompareTo("LineBusy") == 0)
                        {
                            Reason = GlobalStrings.L_TRANSMISSION_BUSY;
                        }
                        else
                        {
                            Reason = item.Error;
                        }

                    }
                    else
                    {
                        Reason = item.Status;
                    }
                }
                // Each recipient row ends with its completion time (blank if unset), its page
                // count and the reason cell.
                recipient_content = recipient_content + "</td><td class=\"completed_on\">" + (item.Complatedtime != null ? string.Format("{0:g}", item.Complatedtime.ToDateTime().ToLocalTime()) : "") + "</td>" +
                                      "<td class=\"sent_pages\">" + item.Pages.ToString() + "</td>" +
                                      "<td>" + Reason + "</td></tr>";
            }
            
            try
            {
                // The service is expected to return a base64 string. An empty result skips the
                // save dialog entirely.
                String base64String = await FaxWorkerServiceClientUtils.GenerateTransmissionReport("<!DOCTYPE html>" +
                    "<html><head><meta charset=\"utf-8\" />" +
                    "<style type=\"text/css\">" +
                    " body { width: 680px }" +
                    " table { page-break-inside:auto }" +
                    " div   { page-break-inside:avoid; }" +
                    " thead { display:table-header-group }" +
                    " tfoot { display:table-footer-group }" +
                    " td.min {width: 1%;white-space: nowrap;}" +
                    " th.min {width: 1%;white-space: nowrap;}" +
                    " td.min_center {width: 1%;white-space: nowrap;text-align: center;}" +
                    " th.th_recipient {width: 200px;}" +
                    " th.th_status {width: 80px; max-width: 80px;}" +
                    " th.th_completed_on {width: 150px;max-width: 150px;}" +
                    " th.th_sent_pages {width: 80px;}" +
                    " th.th_reason {width: 100px;max-width: 100px;}" +
                    " td.recipient {width: 200px;word-wrap: break-word;}" +
                    " td.status {text-align: center;}" +
                    " td.completed_on {width: 150px;max-width: 150px;}" +
                    " td.sent_pages {width: 80px;text-align: center;}" +
                    " td.reason {width: 100px;max-width: 100px;}" +
                    "table.recipients {table-layout: fixed; margin: 0px auto;border:3px #000000 solid;padding:5px; width: 95%; align-content: center;}" +
                    " span.markred { color: red }" +
                    " </style>" +
                    "<h1 align=\"center\" >" + GlobalStrings.L_TRANSMISSION_REPORT_LABEL + "</h1>" +
                    "</br>" +
                    "</br>" +
                    "</br>" +
                    "<h2 align=\"center\" >" + GlobalStrings.L_TRANSMISSION_REPORT_FAX_DETAIL + "</h2>" +
                    "<table align=\"center\" style=\"margin: 0px auto;border:3px #000000 solid;padding:5px;\" rules=\"all\" cellpadding='5' width='95%'>" +
                        status_failure +
                        "<tr>" +
                            "<td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_CREATED_ON + "</td><td>" + (record.Creationtime != null ? String.Format("{0:g}", record.Creationtime.ToDateTime().ToLocalTime()) : "") + "</td>" +
                        "</tr>" +
                        "<tr>" +
                            "<td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_REF_NO + "</td><td>" + record.Refno + "</td>" +
                        "</tr>" +
                        "<tr>" +
                            "<td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_COMPLETED_ON + "</td><td>" + (record.Processtime != null ? String.Format("{0:g}", record.Processtime.ToDateTime().ToLocalTime()) : "") + "</td>" +
                        "</tr>" +
                        "<tr>" +
                            "<td class='min'>" + GlobalStrings.L_TRANSMISSION_REPORT_COVER_SHEET +"</td><td>" + (record.Coverpageid.Length > 0 ? GlobalStrings.L_TRANSMISSION_REPORT_HAS_COVER_PAGE : GlobalStrings.L_TRANSMISSION_REPORT_NO_COVER_PAGE) + "</td>" +
                        "</tr>" +
                      recipient_coverpage +
                    "</table>" +
                     "<h2 align=\"center\" >" + GlobalStrings.L_TRANSMISSION_REPORT_RECIPIENTS + "</h2>" +
                    "<table class=\"recipients\" rules=\"all\" cellpadding='5'>" +
                      "<thead>" +
                        "<tr>" +
                            "<th class=\"th_recipient\">" + GlobalStrings.L_TRANSMISSION_REPORT_RECIPIENT + "</th><th class=\"th_status\">" + GlobalStrings.L_TRANSMISSION_REPORT_STATUS + "</th><th class=\"th_completed_on\">" + GlobalStrings.L_TRANSMISSION_REPORT_COMPLETED_ON +
                            "</th><th class=\"th_sent_pages\">" + GlobalStrings.L_TRANSMISSION_REPORT_SENT_PAGES + "</th><th class=\"th_reason\">" + GlobalStrings.L_TRANSMISSION_REPORT_REASON + "</th>" +
                        "</tr>" +
                        "</thead>" +
                    recipient_content +
                    "</table>" +
                    "</body></html>");
            
                // Nothing is saved or opened if the user cancels the dialog.
                if (base64String.Length > 0)
                {
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog { FileName = "TransmissionReport.pdf", Filter = "PDF files (*.pdf)|*.pdf" };
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // There are two base64 layers: the outer string decodes to UTF-8 JSON, and
                        // that JSON's Data.OutputContent is decoded again to get the PDF bytes
                        // that are written.
                        byte[] bytes = Convert.FromBase64String(base64String);
                        string json = Encoding.UTF8.GetString(bytes);
                        // The saved PDF is then opened with the shell's default program for the
                        // file.
                        EFWebResponseConvertHTMLToPDF ef_web = Newtonsoft.Json.JsonConvert.DeserializeObject<EFWebResponseConvertHTMLToPDF>(json);
                        //Convert and Save PDF to file
                        File.WriteAllBytes(saveFileDialog.FileName, Convert.FromBase64String(ef_web.Data.OutputContent));
                        //Open File
                        Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });

                    }

                }
            }
            catch (Exception e)
            {
                ErrorMessageBoxVisibilty = true;
                // Failures in the service call, the decoding, the JSON parsing or the file write
                // all end here with the method name prefixed.
                DisplayErrorMessage = "ClickTransmissionReportMethod() : " + e.Message;
            }
        }

        /// <summary>
        /// HTML-escapes user text for the report. For example, "a&lt;b" becomes "a&amp;lt;b", and
        /// "é" (code 233) becomes "&amp;#233;" because every char above 127 is written as its
        /// decimal UTF-16 code unit. A null s throws on s.Length.
        /// </summary>
        private string encodeBody(string s)
        {
            StringBuilder textBuilder = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                // Ampersands are escaped here, before the replacements below insert "&nbsp;", so
                // those new entities are not escaped a second time.
                if (ch == '<')
                    textBuilder.Append("&lt;");
                else if (ch == '>')
                    textBuilder.Append("&gt;");
                else if (ch == '&')
                    textBuilder.Append("&amp;");
                else if (ch == '\"')
                    textBuilder.Append("&quot;");
                else if (ch > 127)
                    textBuilder.Append("&#" + (int)ch + ";");
                else
                    textBuilder.Append(ch);
            }
            // "\r\n" is replaced before "\r" and "\n" so a Windows line end gives one break, not
            // two. A double space becomes "&nbsp; " so the spacing is not collapsed. A tab becomes
            // four spaces wide.
            return textBuilder.ToString().Replace("\r\n", "<br/>").Replace("\n", "<br/>").Replace("\r", "<br/>").Replace("  ", "&nbsp; ").Replace("\t", "&nbsp; &nbsp; ");
        }

        /// <summary>
        /// Saving a document copy is allowed only for jobs from the desktop folder. A null
        /// parameter is ignored, and any other parameter must be a boxed int, or the cast throws.
        /// </summary>
        private void ClickRecordMethod(Object obj)
        {
            if (record.Watchedfolder.CompareTo(FaxWorkerServiceClientUtils.Desktop) == 0)
            {
                FaxWorkerService.FaxService.Log.Info("Click Record Method");
                if (obj != null)
                {
                    // The index must fall inside record.Documents, or the lookup below throws.
                    int i = (int)obj;
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog { FileName = record.Documents[i].Name, Filter = "PDF files (*.pdf)|*.pdf" };
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        FaxWorkerService.FaxService.Log.Info("Save Record Path:"+saveFileDialog.FileName);
                        // Copies from the document's stored path to the chosen file. Overwrite is
                        // allowed because the save dialog already asks before replacing an
                        // existing file by default.
                        File.Copy(record.Documents[i].Path, saveFileDialog.FileName, true);
                    }

                }
            }
        }
        /// <summary>
        /// redirector to Home view
        /// </summary>
        public void CloseMethod()
        {
            // Sends an empty content with the "HomeBtn" notification so the panel switcher returns
            // to the home view.
            Messenger.Default.Send(new NotificationMessage<string>("", "HomeBtn"), "SWITCHPANEL");
        }
    }
}
