/*
 * Runs a modal dialog that imports fax recipients from a CSV file. The path comes from the view
 * model, either set there or by dropping one .csv file on the window, and the default fax prefix
 * comes from FaxCountryEntry. The OK command and the OK button run the same checks and call
 * getRecordFromCSVFile. If at least one recipient results, they keep the list in Records and close
 * with DialogResult true. The wrapper properties forward to the ImportCSVViewModel in DataContext,
 * which must be set before they are used, and a list click can instead close the dialog with a
 * chosen CountryCode.
 */
using FaxGrpc;
using FaxWorkerService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GeneralUI.ViewModels;
using CsvHelper.TypeConversion;
using CsvHelper.Configuration;
using System.Globalization;
using CsvHelper;
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;
using GeneralUI.Util;

namespace GeneralUI.Views
{
  /// <summary>
  /// Interaction logic for ImportCSVWindow.xaml
  /// </summary>
  public partial class ImportCSVWindow : Window
  {
    /// <summary>
    /// Uses an as cast, so a DataContext of another type surfaces as a NullReferenceException.
    /// FaxCountryIcon and FaxCountryEntry use a direct cast and throw InvalidCastException instead.
    /// </summary>
    public List<CountryCodeData> allCountryCodes
    {
      get { return (this.DataContext as ImportCSVViewModel).allCountryCodes; }
      set { (this.DataContext as ImportCSVViewModel).allCountryCodes = value; }
    }
    public ICommand ClickDailLogOKCommand
    {
      get; private set;
    }

    public ICommand ClickDailLogCancelCommand
    {
      get; private set;
    }
    public CountryCodeData CountryCode { get; set; }
    public List<KeyValuePair<string, string>> Records { get; set; }
    /// <summary>
    /// Reads the file twice: once to detect its character set, then again to parse it with that
    /// encoding. Each fax number loses spaces and tabs, and gets defaultPrefix unless it already
    /// begins with '+'; a null name becomes empty. Example: prefix "+1" and fax "555 01 00" give
    /// "+15550100". Recipients keep the order in which they are first seen.
    /// </summary>
    static public List<KeyValuePair<string, string>> getRecordFromCSVFile(string filename, string defaultPrefix)
    {
      List<KeyValuePair<string, string>> records = new List<KeyValuePair<string, string>>();
      string encodingName = "";
      // The detector is fed the whole stream. When it reports no charset, UTF-8 is assumed for the
      // parse.
      using (var fs = File.OpenRead(filename))
      {
        var ude = new Ude.CharsetDetector();
        ude.Feed(fs);
        ude.DataEnd();
        if (ude.Charset != null)
        {
          FaxService.Log.Info($"Charset: {ude.Charset}, confidence: {ude.Confidence}");
          encodingName = ude.Charset;
          // Legacy code pages such as Big5, Shift-JIS or windows-1252 need the code-pages
          // provider registered, or GetEncoding throws.
          Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
          // Big5 also needs the name given without its hyphen.
          if (encodingName.ToLower() == "big-5")
          {
            encodingName = encodingName.Replace("-", "");
          }
        }
        else
        {
          encodingName = "UTF-8";
          FaxService.Log.Info("Detection failed.");
        };
      }

      // With no header row, the first line is treated as data. MissingFieldFound set to null stops
      // CsvHelper from throwing on rows with fewer fields than the map asks for.
      CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture)
      {
        HasHeaderRecord = false,
        MissingFieldFound = null
      };
      using (StreamReader reader = new StreamReader(filename, Encoding.GetEncoding(encodingName)))
      using (CsvReader csv = new CsvReader(reader, config))
      {
        csv.Context.RegisterClassMap<CSVRecipientsMap>();
        foreach (var item in csv.GetRecords<CSVRecipients>())
        {
          string fax = item.FaxNo;
          string name = item.Name;
          fax = fax.Replace(" ", string.Empty).Replace("\t", string.Empty);
          if (fax.StartsWith("+") == false)
          {
            fax = defaultPrefix + fax;
          }
          if (name == null)
            name = "";
          var kv = new KeyValuePair<string, string>(fax, name);
          // KeyValuePair equality compares key and value, so a row is skipped only when number and
          // name both match an earlier one. The same number under two names is kept twice.
          if (records.Contains(kv) == false)
          {
            records.Add(kv);
          }
        }
      }

      return records;
    }

    /// <summary>
    /// Each failed check throws and is caught below, so its message appears in a message box while
    /// the dialog stays open. Setting DialogResult to true closes the window only on success.
    /// </summary>
    void ClickDailLogOKMethod()
    {
      try
      {
        var vm = DataContext as ImportCSVViewModel;
        if (vm.CSVFilePath == null || File.Exists(vm.CSVFilePath) == false)
        {
          throw new Exception("CSV File no exists");
        }
        if (vm.FaxCountryEntry == null || vm.FaxCountryEntry == "")
        {
          throw new Exception("No default Fax prefix!");
        }
        Records = getRecordFromCSVFile(vm.CSVFilePath, vm.FaxCountryEntry);
        if (Records.Count == 0)
        {
          throw new Exception("Could not find any valid recipients!");
        }
        DialogResult = true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    void ClickDailLogCancelMethod()
    {
      DialogResult = false;
    }

    public ImportCSVWindow()
    {     
      InitializeComponent();
      ClickDailLogOKCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ClickDailLogOKMethod, false);
      ClickDailLogCancelCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ClickDailLogCancelMethod, false);
    }
    /// <summary>
    /// Builds the CSV format description as HTML and shows it in a modal SimpleWebView with the
    /// localized title.
    /// </summary>
    private void Button_Click_import_help(object sender, RoutedEventArgs e)
    {
      string html = HtmlUtils.createCSVFormatHtml();
      var view = new SimpleWebView() { Html = html, HtmlTitle = GeneralUI.Properties.strings.GlobalStrings.csv_file_format };
      view.ShowDialog();
    }

    /// <summary>
    /// Runs the same checks and parse as ClickDailLogOKMethod, reached from the button's click
    /// event rather than the command.
    /// </summary>
    private void Button_Click_ok(object sender, RoutedEventArgs e)
    {
      try
      {
        var vm = DataContext as ImportCSVViewModel;

        if (vm.CSVFilePath == null || File.Exists(vm.CSVFilePath) == false)
        {
          throw new Exception("CSV File no exists");
        }
        if (vm.FaxCountryEntry == null || vm.FaxCountryEntry == "")
        {
          throw new Exception("No default Fax prefix!");
        }
        Records = getRecordFromCSVFile(vm.CSVFilePath, vm.FaxCountryEntry);
        if (Records.Count == 0)
        {
          throw new Exception("Could not find any valid recipients!");
        }
        DialogResult = true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }
    /// <summary>
    /// Closes the dialog only when an item is selected. The item must be a CountryCodeData or the
    /// cast throws.
    /// </summary>
    private void MyListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      ListView listView = (ListView)sender;
      if (listView.SelectedItem != null)
      {
        CountryCode = (CountryCodeData)listView.SelectedItem;
        DialogResult = true;
      }
    }
    private void Button_Click_cancel(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }

    public string FaxCountryIcon
    {
      get
      {
        return ((ImportCSVViewModel)DataContext).FaxCountryIcon;
      }
      set
      {
        ((ImportCSVViewModel)DataContext).FaxCountryIcon
          = value;
      }
    }
    public string FaxCountryEntry
    {
      get
      {
        return ((ImportCSVViewModel)DataContext).FaxCountryEntry;
      }
      set
      {
        ((ImportCSVViewModel)DataContext).FaxCountryEntry
          = value;
      }
    }

    /// <summary>
    /// Accepts exactly one dropped path ending in .csv, compared without regard to case, and only
    /// stores it in the view model; parsing waits for OK. Drags without file data are ignored with
    /// no message.
    /// </summary>
    private void Window_Drop(object sender, DragEventArgs e)
    {
      //wait to release , send csv file path string to viewmodel
      if (e.Data.GetDataPresent(DataFormats.FileDrop))
      {
        string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);

        if (filePaths.Length>1)
        {
          MessageBox.Show("Only Support one CSV file!");
          return;
        }
        if (filePaths[0].EndsWith(".csv", StringComparison.OrdinalIgnoreCase) == false)
        {
          MessageBox.Show("Invalid CSV file!");
          return;
        }
        ((ImportCSVViewModel)DataContext).CSVFilePath = filePaths[0];
      }
    }
  }
}
