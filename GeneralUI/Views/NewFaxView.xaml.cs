using System.Windows;
using System.Windows.Controls;

namespace GeneralUI.Views
{
  /// <summary>
  /// Interaction logic for NewFaxView.xaml
  /// </summary>
  public partial class NewFaxView : UserControl
  {
    /// <summary>
    /// A view with no logic of its own.
    /// </summary>
    public NewFaxView()
    {
      InitializeComponent();
    }
  }
}
