/*
 * Code-behind for the credit transfer control; ProcessMessageQuota passes a quota's paid credits
 * to the TransferCreditViewModel held in DataContext.
 */
using GeneralUI.Properties.strings;
using GeneralUI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace GeneralUI.Views
{
    public partial class TransferCreditView : UserControl
    {
        public TransferCreditView()
        {
            InitializeComponent();
        }

        void ProcessMessageQuota(FaxWorkerService.Quota quota)
        {
            ((TransferCreditViewModel)this.DataContext).UpdateQuota(quota.PaidCredits);
        }

    }
}
