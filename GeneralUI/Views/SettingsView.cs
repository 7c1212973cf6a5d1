/*
 * Code-behind for the settings control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GeneralUI.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
