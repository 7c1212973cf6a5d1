/*
 * Defines the shape of one CSV recipient row and a CsvHelper class map that binds it to columns by
 * header name.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using FaxWorkerService;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GeneralUI.Properties.strings;
using GeneralUI.Views;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace GeneralUI.ViewModels
{
    public class CSVRecipients
    {
        public string FaxNo { get; set; }
        public string Name { get; set; }
    }
    public sealed class CSVRecipientsMap: ClassMap<CSVRecipients>
    {
        public CSVRecipientsMap()
        {
            Map(m => m.FaxNo);
            // Optional lets files without a name column still be read, leaving Name unset.
            Map(m => m.Name).Optional();
        }
    }
}
