/*
 * Code-behind for the fax detail view: it only builds the XAML content and logs each construction.
 */
using System.Windows.Controls;
using FaxWorkerService;

namespace GeneralUI.Views
{
    /// <summary>
    /// Interaction logic for DetailFaxView.xaml
    /// </summary>
    public partial class DetailFaxView : UserControl
    {
        public DetailFaxView()
        {
            InitializeComponent();
            FaxService.Log.Info("init DetailFaxView");
        }
    }
}
