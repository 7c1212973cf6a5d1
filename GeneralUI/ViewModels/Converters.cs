/*
 * Provides the data objects and one converter that the WPF views bind to for fax lists: an
 * inverting boolean converter, an icon descriptor, and a fax record type with two subclasses.
 * baseFaxRecord carries one row's fields, and its copy constructor lets the same field set be
 * rewrapped as a desktopFaxRecord or channelFaxRecord. setStatus turns a server status code into
 * localized display text and switches on the estimate label or delete button. FaxChannel only
 * pairs a name with a path.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using FaxGrpc;
using FaxWorkerService;
using GeneralUI.Properties.strings;

namespace GeneralUI.ViewModels
{
public class InverseBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            // A null or non-bool value makes the unboxing cast throw, and the catch then returns
            // true.
            return !((bool)value);
        }
        catch
        {
            return true;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Negation is its own inverse, so converting back reuses Convert: true becomes false on
        // the way out and true again on the way back.
        return Convert(value, targetType, parameter, culture);
    }
}

public class desktopFaxRecordIcon
{
    public enum iconType { Normal, Error, Cancel, Processing };
    public string color { get; set; }
    public string name { get; set; }
    public string status { get; set; }

    public desktopFaxRecordIcon()
    {
        color = "";
        name = "";
        status = "";
    }

    /// <summary>
    /// Normal gives a blue TickCircle and Error a goldenrod Alert, both with status "Visible".
    /// Cancel, Processing and any other value give a blue Loading with status "Hidden", which are
    /// spelled like WPF Visibility names.
    /// </summary>
    public void setIcon(iconType type)
    {
        switch (type)
        {
            case iconType.Normal:
                name = "TickCircle";
                color = "Blue";
                status = "Visible";
                break;
            case iconType.Error:
                name = "Alert";
                color = "Goldenrod";
                status = "Visible";
                break;
            case iconType.Cancel:
                name = "Loading";
                color = "Blue";
                status = "Hidden";
                break;
            case iconType.Processing:
                name = "Loading";
                color = "Blue";
                status = "Hidden";
                break;
            default:
                name = "Loading";
                color = "Blue";
                status = "Hidden";
                break;
        }
    }
}


public class baseFaxRecord : INotifyPropertyChanged
{
    /// <summary>
    /// faxNo is marked as the SQLite primary key, so it identifies the stored row for this record.
    /// </summary>
    [SQLite.PrimaryKey] public string faxNo { get; set; }
    public int pages { get; set; }
    public string jobFile { get; set; }
    public string status { get; set; }
    public string finishTime { get; set; }
    public int faxPos { get; set; }
    public desktopFaxRecordIcon icon { get; set; }
    public string allFaxNo { get; set; }
    public string allFaxName { get; set; }
    public string allFaxFile { get; set; }
    public bool showEstimateLable { get; set; }
    public bool showDeleteBtn { get; set; }

    public baseFaxRecord()
    {
        faxNo = "";
        pages = 0;
        jobFile = "";
        status = "";
        finishTime = "";
        faxPos = 0;
        icon = new desktopFaxRecordIcon();
        allFaxNo = "";
        allFaxName = "";
        allFaxFile = "";
        showEstimateLable = false;
        showDeleteBtn = false;
    }

    public baseFaxRecord(baseFaxRecord pSource)
    {
        faxNo = pSource.faxNo;
        pages = pSource.pages;
        jobFile = pSource.jobFile;
        status = pSource.status;
        finishTime = pSource.finishTime;
        faxPos = pSource.faxPos;
        // Only the reference is copied, so the copy and its source share one icon object, and a
        // setIcon call on either changes both.
        icon = pSource.icon;
        allFaxNo = pSource.allFaxNo;
        allFaxName = pSource.allFaxName;
        allFaxFile = pSource.allFaxFile;
        showEstimateLable = pSource.showEstimateLable;
        showDeleteBtn = pSource.showDeleteBtn;
}

    /// <summary>
    /// The result is always a baseFaxRecord. The subclasses shown do not override this, so cloning
    /// a desktopFaxRecord does not give back a desktopFaxRecord.
    /// </summary>
    public virtual baseFaxRecord Clone() { return new baseFaxRecord(this); }

    /// <summary>
    /// The input is compared by exact CompareTo, and a null s throws. The two flags are only ever
    /// set to true here, never cleared, so a record that once reached Processing keeps
    /// showEstimateLable.
    /// </summary>
    public void setStatus(string s)
    {
        if (s.CompareTo(FaxWorkerServiceServerUtils.STATUS_SCHEDULED) == 0)
        {
            status = GlobalStrings.L_FAX_DETAILS_STATUS_SCHEDULED;
        }
        else if (s.CompareTo(FaxWorkerServiceServerUtils.STATUS_PENDING) == 0)
        {
            status = GlobalStrings.L_FAX_DETAILS_STATUS_PENDING;
        }
        else if (s.CompareTo(FaxWorkerServiceServerUtils.STATUS_PROCESSING) == 0)
        {
            status = GlobalStrings.L_FAX_DETAILS_STATUS_PROCESSING;
            showEstimateLable = true;
        }
        else if (s.CompareTo(FaxWorkerServiceServerUtils.STATUS_COMPLETED) == 0)
        {
            status = GlobalStrings.L_FAX_DETAILS_STATUS_COMPLETED;
            showDeleteBtn = true;
        }
        else if (s.CompareTo(FaxWorkerServiceServerUtils.STATUS_ERROR) == 0)
        {
            status = GlobalStrings.L_FAX_DETAILS_STATUS_ERROR;
            showDeleteBtn = true;
        }
        else
        {
            // An unrecognized code is shown as it is, without localization.
            status = s;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}

public class desktopFaxRecord : baseFaxRecord
{
    public desktopFaxRecord() { }
    public desktopFaxRecord(desktopFaxRecord x) : base(x) { }

    /// <summary>
    /// Lets any baseFaxRecord, including a channelFaxRecord, be copied into a desktopFaxRecord,
    /// field by field.
    /// </summary>
    public desktopFaxRecord(baseFaxRecord x) : base(x) { } //key point

}

public class channelFaxRecord : baseFaxRecord
{
    public channelFaxRecord() { }
    public channelFaxRecord(channelFaxRecord x) : base(x) { }

    public channelFaxRecord(baseFaxRecord x) : base(x) { } //key point
}

public class FaxChannel
{
    public string Name { get; set; }
    public string Path { get; set; }

    public FaxChannel()
    { }
}
}
