/*
 * A modal dialog for picking a country code. The list and its selection live in a
 * CountryCodeViewModel, which must be the DataContext before any member here is used. On accept,
 * the chosen entry is copied into CountryCode and DialogResult becomes true, which closes a dialog
 * shown with ShowDialog. Accepting by command or OK button with nothing selected returns false
 * instead. Cancel always returns false.
 */
using FaxWorkerService;
using GalaSoft.MvvmLight.Command;
using GeneralUI.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GeneralUI.Views
{
    /// <summary>
    /// Interaction logic for CountryCodeListWindows.xaml
    /// </summary>
    public partial class CountryCodeListWindows : Window
    {
        public CountryCodeListWindows()
        {
            InitializeComponent();

            ClickDailLogOKCommand = new RelayCommand(ClickDailLogOKMethod);
            ClickDailLogCancelCommand = new RelayCommand(ClickDailLogCancelMethod);
        }

        public ICommand ClickDailLogOKCommand { get; private set; }
        public ICommand ClickDailLogCancelCommand { get; private set; }
        public CountryCodeData CountryCode { get; set; }
        /// <summary>
        /// Passes straight through to the view model. A DataContext of another type throws
        /// InvalidCastException, and a null one throws NullReferenceException.
        /// </summary>
        public List<CountryCodeData> allCountryCodes
        {
            get
            {
                return ((CountryCodeViewModel)DataContext).allCountryCodes;
            }
            set
            {
                ((CountryCodeViewModel)DataContext).allCountryCodes = value;
            }
        }


        private void ClickDailLogOKMethod()
        {
            var viewModel = (CountryCodeViewModel)DataContext;
            if (viewModel.SelectedItem != null)
            {
                CountryCode = viewModel.SelectedItem;
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }

        private void ClickDailLogCancelMethod()
        {
            this.DialogResult = false;
        }

        private void Button_Click_ok(object sender, RoutedEventArgs e)
        {
            var viewModel = (CountryCodeViewModel)DataContext;
            if (viewModel.SelectedItem != null)
            {
                CountryCode = viewModel.SelectedItem;
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// A left click on a row accepts it at once. With no selection, the dialog stays open
        /// rather than returning false.
        /// </summary>
        private void MyListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListView listView = (ListView)sender;
            if (null != listView.SelectedItem)
            {
                CountryCode = (CountryCodeData)listView.SelectedItem;
                this.DialogResult = true;
            }
        }

        private void Button_Click_cancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
