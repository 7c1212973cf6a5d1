/*
 * Provides a pass-through multi-value converter and the row records that describe one fax job's
 * details: headers, content lines, status summary, recipients, documents and cover-page fields.
 * Most records carry a cType string set to their own class name to tag the record kind. The status
 * record tallies recipient outcomes into counts, messages and visibility flags. Each recipient
 * record maps its raw status and error text to localized display strings, an icon and row heights.
 * The cover-page style record loads its preview image asynchronously after construction.
 */
using System;
using System.Windows.Data;

namespace GeneralUI.ViewModels
{
    public class DocumentExportConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Returns a copy of the bound values array, so a multi-binding delivers all its sources as
        /// one object[] rather than a single converted value.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values.Clone(); //Values are just objects that were passed from Xaml.
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back is refused.
            throw new NotSupportedException();
        }
    }

    public class detailFaxGroupItemHeaderRecord
    {
        public string Title { get; set; }
        public string cType { get; set; }
        public detailFaxGroupItemHeaderRecord(string title)
        {
            Title = title;
            cType = "detailFaxGroupItemHeaderRecord";
        }
    }

    public class detailFaxGroupItemContentRecord
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string cType { get; set; }
        public detailFaxGroupItemContentRecord(string title, string content)
        {
            Title = title;
            Content = content;
            cType = "detailFaxGroupItemContentRecord";
        }
    }

    public class detailFaxGroupItemControlRecord
    {
        public string Title { get; set; }
        public string IconName { get; set; }
        public string cType { get; set; }
        public detailFaxGroupItemControlRecord(string title, string iconname)
        {
            Title = title;
            IconName = iconname;

            cType = "detailFaxGroupItemControlRecord";
        }
    }

    public class detailFaxGroupItemStatusRecord
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string ErrorString { get; set; }
        public string cType { get; set; }
        public int successRecipient { get; set; }
        public int failureRecipient { get; set; }
        public int cancelRecipient { get; set; }

        public bool showSuccessRecipient { get; set; }
        public bool showFailureRecipient { get; set; }
        public bool showErrorRecipient { get; set; }
        public bool showErrorMessage { get; set; }
        public string sucessRecipientMessage { get; set; }
        public string failureRecipientMessage { get; set; }
        public string errorRecipientMessage { get; set; }
        public string cancelRecipientMessage { get; set; }

        /// <summary>
        /// Tallies each recipient by status: SENT counts as success, ERROR as failure and CANCELLED
        /// as cancel, while any other status is left uncounted. Example: with three recipients, two
        /// SENT and one ERROR, success is 2 of 3, so no success message is shown. Failure plus
        /// cancel is 1, so the failure message is shown with 1.
        /// </summary>
        public detailFaxGroupItemStatusRecord(string title, string content, string error, FaxGrpc.GrpcFaxFullRecord rec)
        {
            Title = title;
            Content = content;
            ErrorString = error;
            cType = "detailFaxGroupItemStatusRecord";
            successRecipient = failureRecipient = cancelRecipient = 0;
            errorRecipientMessage = cancelRecipientMessage = failureRecipientMessage = sucessRecipientMessage = string.Empty;
            showErrorMessage = false;
            showErrorRecipient = false;
            foreach (var recipient in rec.Recipients)
            {
                if (recipient.Status.CompareTo("SENT") == 0)
                {
                    successRecipient++;
                }
                else
                {
                    if ((recipient.Status.CompareTo("ERROR") == 0) || (recipient.Status.CompareTo("CANCELLED") == 0))
                    {
                        if (recipient.Status.CompareTo("ERROR") == 0)
                            failureRecipient++;
                        else
                            cancelRecipient++;
                    }
                }

            }

            // The success message appears only when every recipient was sent; an empty recipient
            // list shows nothing.
            if (rec.Recipients.Count == 0)
            {
                showSuccessRecipient = false;
            }
            else
            {
                if (successRecipient == rec.Recipients.Count)
                {

                    sucessRecipientMessage = String.Format(Properties.strings.GlobalStrings.L_FAX_DETAILS_STATUS_SUCCESSFUL_RECIPIENT, successRecipient);
                    showSuccessRecipient = true;
                }
                else
                {
                    showSuccessRecipient = false;
                }
            }

            // Failures and cancellations are reported together as one count. When there are none,
            // showFailureRecipient keeps the default false of a bool auto-property.
            if ((failureRecipient + cancelRecipient) > 0)
            {
                showFailureRecipient = true;
                failureRecipientMessage = String.Format(Properties.strings.GlobalStrings.L_FAX_DETAILS_STATUS_FAILURE_RECIPIENT, failureRecipient + cancelRecipient);
            }
            // Any non-empty error text turns on the error message; showErrorRecipient stays false
            // in every case.
            if (error.Length > 0)
            {
                showErrorMessage = true;
            }


        }
    }

    public class detailFaxGroupItemErrorRecord
    {
        public string Title { get; set; }
        public string cType { get; set; }
        public detailFaxGroupItemErrorRecord(string title)
        {
            Title = title;
            cType = "detailFaxGroupItemErrorRecord";
        }
    }

    /// <summary>
    /// One recipient row; it derives from ViewModelBase so its expand state can raise change
    /// notifications.
    /// </summary>
    public class detailFaxGroupItemRecipientRecord : GalaSoft.MvvmLight.ViewModelBase
    {
        public string FaxNo { get; set; }
        public string FaxDisplayName { get; set; }
        public string FaxDisplayName2 { get; set; }
        public string FaxStatus { get; set; }
        public string FaxDisplayStatus { get; set; }
        public string FaxError { get; set; }
        public string FaxDisplayError { get; set; }
        public string FaxCompletedTime { get; set; }
        public string cType { get; set; }
        public int FaxPages { get; set; }
        public string FaxCSID { get; set; }
        public int Pos { get; set; }
        public string FaxIcon { get; set; }
        public string FaxIconColor { get; set; }
        public string FaxIconStatus { get; set; }
        public string FaxRecipientRowHeight { get; set; }
        public string FaxRecipientErrorRowHeight { get; set; }
        /// <summary>
        /// Single backing field for both IsDetailExpand and IsDetailCollapse, which therefore
        /// always read as opposites.
        /// </summary>
        private bool _IsDetailExpand;
        public bool IsDetailExpand
        {
            get
            {
                return _IsDetailExpand;
            }
            set
            {
                {
                    _IsDetailExpand = value;
                    RaisePropertyChanged("IsDetailExpand");
                }
            }
        }
        /// <summary>
        /// Writing true here sets the shared field to false, which collapses the detail.
        /// </summary>
        public bool IsDetailCollapse
        {
            get
            {
                return !_IsDetailExpand;
            }
            set
            {
                {
                    _IsDetailExpand = !value;
                    RaisePropertyChanged("IsDetailCollapse");
                }
            }
        }


        /// <summary>
        /// Derives display values from the raw fields. Status SENT gets the normal icon. ERROR and
        /// CANCELLED both use the error icon, a row height of "230" instead of "200", and a display
        /// error text. Any other status gets the processing icon.
        /// </summary>
        public detailFaxGroupItemRecipientRecord(int pos, string faxno, string faxname, string faxstatus, string complatedtime, int faxpages, string faxerror, string faxcsid)
        {
            Pos = pos;
            FaxNo = faxno;
            // An empty name falls back to the number. For example, name "" with number "12345"
            // gives "12345" for both display names, while name "Office" gives "Office (12345)" and
            // "Office".
            if (faxname.Length == 0)
            {
                FaxDisplayName = faxno;
                FaxDisplayName2 = faxno;
            }
            else
            {
                FaxDisplayName = faxname + " (" + faxno + ")";
                FaxDisplayName2 = faxname;
            }

            FaxStatus = faxstatus;
            FaxError = faxerror;
            FaxPages = faxpages;
            FaxCSID = faxcsid;
            FaxCompletedTime = complatedtime;

            cType = "detailFaxGroupItemRecipientRecord";
            _IsDetailExpand = false;
            FaxRecipientRowHeight = "200";
            if (FaxStatus.CompareTo("SENT") == 0)
            {
                FaxDisplayStatus = Properties.strings.GlobalStrings.L_FAX_DETAILS_STATUS_SENT;
                setIcon(iconType.Normal);
            }
            else
            {
                if ((FaxStatus.CompareTo("ERROR") == 0) || (FaxStatus.CompareTo("CANCELLED") == 0))
                {
                    if (FaxStatus.CompareTo("ERROR") == 0)
                    {
                        FaxDisplayStatus = Properties.strings.GlobalStrings.L_FAX_DETAILS_STATUS_ERROR;
                    }
                    else
                    {
                        FaxDisplayStatus = Properties.strings.GlobalStrings.L_FAX_DETAILS_STATUS_CANCELLED;
                    }

                    setIcon(iconType.Error);
                    FaxRecipientRowHeight = "230";
                    // Busy and LineBusy both map to one localized busy text; other error codes are
                    // shown as received. FaxDisplayError stays unset for statuses other than ERROR
                    // and CANCELLED.
                    if ((FaxError.CompareTo("Busy") == 0) || (FaxError.CompareTo("LineBusy") == 0))
                    {
                        FaxDisplayError = Properties.strings.GlobalStrings.L_FAX_DETAILS_STATUS_ERROR_BUSY;
                    }
                    else
                    {
                        FaxDisplayError = FaxError;
                    }

                }
                else
                {
                    setIcon(iconType.Processing);
                }
            }

            ClickExpandCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ClickExpandMethod);
            ClickCollapseCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ClickCollapseMethod);
        }
        public System.Windows.Input.ICommand ClickExpandCommand { get; private set; }
        public System.Windows.Input.ICommand ClickCollapseCommand { get; private set; }
        /// <summary>
        /// Sets the shared field directly and raises both property names, so bindings for the
        /// expanded and collapsed parts refresh together.
        /// </summary>
        public void ClickExpandMethod()
        {
            _IsDetailExpand = true;
            RaisePropertyChanged("IsDetailExpand");
            RaisePropertyChanged("IsDetailCollapse");
        }
        public void ClickCollapseMethod()
        {
            _IsDetailExpand = false;
            RaisePropertyChanged("IsDetailExpand");
            RaisePropertyChanged("IsDetailCollapse");
        }

        public enum iconType
        {
            Normal = 0,
            Error,
            Cancel,
            Processing
        };
        /// <summary>
        /// Sets icon name, colour, visibility and error-row height as strings consumed by bindings.
        /// Cancel changes nothing, so the row keeps whatever values it had. Processing and any
        /// unlisted value hide the icon and the error row.
        /// </summary>
        public void setIcon(iconType type)
        {
            switch (type)
            {
                case iconType.Normal:
                    FaxIcon = "TickCircle";
                    FaxIconColor = "Blue";
                    FaxIconStatus = "Visible";
                    FaxRecipientErrorRowHeight = "0";
                    break;

                case iconType.Error:
                    FaxIcon = "Alert";
                    FaxIconColor = "Goldenrod";
                    FaxIconStatus = "Visible";
                    FaxRecipientErrorRowHeight = "30";
                    break;
                case iconType.Cancel:
                    break;
                case iconType.Processing:
                default:
                    FaxIconStatus = "Hidden";
                    FaxRecipientErrorRowHeight = "0";
                    break;
            }
        }

    }
    public class detailFaxGroupItemDocumentRecord
    {
        public string path { get; set; }
        public string fullPath { get; set; }
        public string cType { get; set; }
        public string pages { get; set; }
        /// <summary>
        /// Computed on each read from path; for example, a path of C:\docs\a.pdf yields a.pdf.
        /// </summary>
        public string fileName { get { return getFileName(); } }
        public int cpos { get; set; }

        /// <summary>
        /// The name argument is stored as path, from which fileName is taken; fullpath is kept
        /// separately in fullPath.
        /// </summary>
        public detailFaxGroupItemDocumentRecord(int pos, string name, string faxpages, string fullpath)
        {
            cpos = pos;
            path = name;
            fullPath = fullpath;
            cType = "detailFaxGroupItemDocumentRecord";
            pages = faxpages;
        }
        public string getFileName()
        {
            return System.IO.Path.GetFileName(path);
        }
    }
    public class detailFaxGroupItemCoverPageStyleRecord
    {
        public string coverPageStyle { get; set; }
        public System.Windows.Media.ImageSource coverPageStyleImageSource { get; set; }
        /// <summary>
        /// Starts the image load without waiting for it, so coverPageStyleImageSource is null right
        /// after construction and is filled in later. The property raises no change notification
        /// when that happens.
        /// </summary>
        public detailFaxGroupItemCoverPageStyleRecord(string style)
        {
            coverPageStyle = style;
            recalcCoverPage();
        }
        private async void recalcCoverPage()
        {
            byte[] imageSource = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCoverPageImage(coverPageStyle);
            // If the service returns no bytes, the image source stays null and only a log line is
            // written.
            if (imageSource != null)
            {
                FaxWorkerService.FaxService.Log.Info($"detailFaxGroupItemCoverPageStyleRecord imageSource: {imageSource.Length}");
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();

                // StreamSource and CacheOption must be set between BeginInit and EndInit. OnLoad
                // decodes the whole stream at EndInit, so the image no longer depends on the
                // memory stream afterwards.
                bitmap.BeginInit();
                bitmap.StreamSource = new System.IO.MemoryStream(imageSource);
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                coverPageStyleImageSource = bitmap;
            }
            else
            {
                FaxWorkerService.FaxService.Log.Info($"detailFaxGroupItemCoverPageStyleRecord imageSource is null");

            }
        }
    }
    public class detailFaxGroupItemCoverPageFromRecord
    {
        public string coverPageFrom { get; set; }
        public detailFaxGroupItemCoverPageFromRecord(string from)
        {
            coverPageFrom = from;
        }
    }
    public class detailFaxGroupItemCoverPageSubjectRecord
    {
        public string coverPageSubject { get; set; }
        public detailFaxGroupItemCoverPageSubjectRecord(string subject)
        {
            coverPageSubject = subject;
        }
    }
    public class detailFaxGroupItemCoverPageMessageRecord
    {
        public string coverPageMessage { get; set; }
        public detailFaxGroupItemCoverPageMessageRecord(string message)
        {
            coverPageMessage = message;
        }
    }
}
