/*
 * Backs the transfer panel: the view binds TransferTo and TransferCredits, and TransferCommand
 * runs TransferMethod. TransferMethod parses the amount and awaits
 * FaxWorkerServiceClientUtils.TransferCredit. It then either shows the returned balance with a
 * success text, or fills DisplayErrorMessage and sets ErrorMessageBoxVisibilty. Each setter raises
 * PropertyChanged under its own property name, so the bindings follow every step of the method.
 * UpdateQuota is public, so other code can set the balance shown as well.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FaxWorkerService;
using FaxGrpc;
using System;
using System.Windows.Input;
using GeneralUI.Properties.strings;

namespace GeneralUI.ViewModels
{
    /// <summary>
    /// Transfer Credit Panel: sends credits from this account to another user and shows the
    /// result and the paid credit balance left afterwards.
    /// </summary>
    public class TransferCreditViewModel : ViewModelBase
    {
        private string _TransferTo = "";
        public string TransferTo
        {
            get { return _TransferTo; }
            set
            {
                _TransferTo = value;
                RaisePropertyChanged("TransferTo");
            }
        }

        private string _TransferCredits = "";
        public string TransferCredits
        {
            get { return _TransferCredits; }
            set
            {
                _TransferCredits = value;
                RaisePropertyChanged("TransferCredits");
            }
        }

        /// <summary>
        /// Empty until the first transfer returns a balance.
        /// </summary>
        private string _PaidCredits = "";
        public string PaidCredits
        {
            get { return _PaidCredits; }
            set
            {
                _PaidCredits = value;
                RaisePropertyChanged("PaidCredits");
            }
        }

        private string _ResultMessage = "";
        public string ResultMessage
        {
            get { return _ResultMessage; }
            set
            {
                _ResultMessage = value;
                RaisePropertyChanged("ResultMessage");
            }
        }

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

        private string _DisplayErrorMessage = "";
        public string DisplayErrorMessage
        {
            get { return _DisplayErrorMessage; }
            set
            {
                _DisplayErrorMessage = value;
                RaisePropertyChanged("DisplayErrorMessage");
            }
        }

        public ICommand TransferCommand { get; private set; }

        public TransferCreditViewModel()
        {
            // A RelayCommand built with only an action is always executable, so a second click
            // while a transfer is awaited starts another transfer.
            TransferCommand = new RelayCommand(TransferMethod);
        }

        public void UpdateQuota(decimal paidCredits)
        {
            // G29 gives the shortest form with no trailing zeros, in the current culture. For
            // example, a service value of 1250 becomes 12.5 after the division in TransferMethod
            // and is shown as "12.5".
            PaidCredits = paidCredits.ToString("G29");
        }

        /// <summary>
        /// The credits are read in the current culture; text that is not a number is shown as an
        /// error and nothing is sent.
        /// </summary>
        private async void TransferMethod()
        {
            // The previous outcome is cleared first, so an old error box or success text does not
            // stay up beside the new result.
            ErrorMessageBoxVisibilty = false;
            ResultMessage = "";
            try
            {
                // An empty field throws here too, so nothing is sent. Zero or a negative amount
                // parses and goes to the service unchecked.
                double credit = double.Parse(TransferCredits);
                GrpcQuotaR result = await FaxWorkerServiceClientUtils.TransferCredit(TransferTo, credit);
                if (result.Status.Success)
                {
                    // The service sends credit amounts scaled by 100.
                    UpdateQuota(Convert.ToDecimal(result.Quota.PaidCredits) / 100);
                    ResultMessage = GlobalStrings.transfer_successful;
                }
                else
                {
                    ErrorMessageBoxVisibilty = true;
                    DisplayErrorMessage = "TransferCredit() : " + result.Status.Message;
                }
            }
            catch (Exception e)
            {
                // Reached for a parse error, a failed call, or a result whose Status or Quota is
                // null, since the property reads above would then throw.
                ErrorMessageBoxVisibilty = true;
                DisplayErrorMessage = "TransferCredit() : " + e.Message;
            }
        }
    }
}
