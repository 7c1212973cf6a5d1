using System.Windows.Controls;

namespace GeneralUI.Views
{
    /// <summary>
    /// Interaction logic for FaxStatusView.xaml
    /// </summary>
    public partial class FaxStatusView : UserControl
    {
        /// <summary>
        /// Code-behind only; the screen is driven by the bound FaxStatusViewModel.
        /// </summary>
        public FaxStatusView()
        {
            InitializeComponent();
        }
    }
}
