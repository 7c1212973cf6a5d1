/*
 * View model for choosing a CSV file and a fax country prefix. It exposes the file path, the
 * prefix and the icon as properties, plus two commands that open modal dialogs. The file command
 * shows an open-file dialog filtered to .csv and stores the chosen path. The country command marks
 * the current country in _allCountryCodes and moves it to the front. It then shows the country
 * list window over that list. On confirmation it copies the chosen prefix and icon and reports the
 * country code through FaxWorkerServiceClientUtils. Property setters raise PropertyChanged so WPF
 * bindings refresh.
 */
using CsvHelper;
using CsvHelper.Configuration;
using FaxWorkerService;
using GalaSoft.MvvmLight.Command;
using GeneralUI.Properties.strings;
using GeneralUI.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using CsvHelper.TypeConversion;
using CsvHelper.Configuration.Attributes;

namespace GeneralUI.ViewModels
{
    public class ImportCSVViewModel : INotifyPropertyChanged
    {
        string _faxCountryIcon;
        string _faxCountryEntry;

        /// <summary>
        /// Built on each read from a resource format string and three sample resource strings;
        /// nothing raises a change notification for it.
        /// </summary>
        public string import_from_csv_default_prefix
        {
            get
            {
                return (string.Format(GlobalStrings.import_from_csv_default_prefix_format, GlobalStrings.sample_local_number, GlobalStrings.sample_country_code_prefix, GlobalStrings.sample_international_number));
            }
        }

        public string FaxCountryIcon
        {
            get => _faxCountryIcon;
            set
            {
                _faxCountryIcon = value;
                OnPropertyChanged("FaxCountryIcon");
            }
        }

        public string FaxCountryEntry
        {
            get => _faxCountryEntry;
            set
            {
                _faxCountryEntry = value;
                OnPropertyChanged("FaxCountryEntry");
            }
        }

        public ICommand ClickSelectCountryCommand { get; private set; }
        public ICommand ClickSelectFileCommand { get; private set; }

        string _csvFilePath;

        public string CSVFilePath
        {
            get => _csvFilePath;
            set
            {
                _csvFilePath = value;
                OnPropertyChanged("CSVFilePath");
            }
        }

        /// <summary>
        /// This is a public field that backs allCountryCodes, so writing it directly skips the
        /// notification the property raises.
        /// </summary>
        public List<CountryCodeData> _allCountryCodes = [];

        public ImportCSVViewModel()
        {
            ClickSelectCountryCommand = new RelayCommand<string>((s) =>
            {
                ClickSelectCountryMethod(s);
            });

            ClickSelectFileCommand = new RelayCommand(() =>
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Title = "Open CSV File",
                    Filter = "CSV Files (*.csv)|*.csv"
                };
                // ShowDialog returns bool?, so a null or false result leaves CSVFilePath
                // unchanged.
                if (openFileDialog.ShowDialog() == true)
                {
                    CSVFilePath = openFileDialog.FileName;
                }
            });
        }

        private async void ClickSelectCountryMethod(string old)
        {
            // Entries whose Icon equals the current FaxCountryIcon are flagged Selected and all
            // others are cleared, so the list window sees the current country marked.
            foreach (CountryCodeData item in _allCountryCodes)
            {
                if (FaxCountryIcon == item.Icon)
                {
                    item.Selected = true;
                }
                else
                {
                    item.Selected = false;
                }
            }

            // FindIndex gives -1 when nothing matched and 0 when the match is already first, and
            // both cases skip the Swap. For example, a match at index 2 is swapped with index 0.
            var selectedIndex = _allCountryCodes.FindIndex(v => v.Selected == true);
            if (selectedIndex > 0)
            {
                _allCountryCodes.Swap(selectedIndex, 0);
            }

            CountryCodeListWindows countryCodeListWindow = new CountryCodeListWindows();
            countryCodeListWindow.allCountryCodes = _allCountryCodes;
            var result = countryCodeListWindow.ShowDialog();

            // Only a true result applies the choice, and the country code is sent after
            // FaxCountryEntry and FaxCountryIcon are updated.
            if (result == true)
            {
                FaxCountryEntry = countryCodeListWindow.CountryCode.Prefix;
                FaxCountryIcon = countryCodeListWindow.CountryCode.Icon;
                await FaxWorkerServiceClientUtils.SetLastCountryCode(countryCodeListWindow.CountryCode.CountryCode);
            }
        }

        public List<CountryCodeData> allCountryCodes
        {
            get => _allCountryCodes;
            set
            {
                _allCountryCodes = value;
                OnPropertyChanged("allCountryCodes");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// CallerMemberName supplies the calling member's name when none is passed; the setters
        /// here pass their names explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public CountryCodeData SelectedItem { get; set; }

    }
}
