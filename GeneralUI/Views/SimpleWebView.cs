/*
 * A dialog window that shows either a web address or an HTML string in its browser control, with
 * an optional title. Link, Html and HtmlTitle are read when the window loads, so they must be set
 * before it is shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace GeneralUI.Views
{
    public partial class SimpleWebView : Window
    {
        public string Link { get; set; }
        public string HtmlTitle { get; set; }
        public string Html { get; set; }
        public SimpleWebView()
        {
            InitializeComponent();
            this.Loaded += SimpleWebView_Loaded;

        }
        private void SimpleWebView_Loaded(object sender, RoutedEventArgs e)
        {
            // Link takes precedence when both it and Html are set.
            if (Link != null)
            {
                webview.Navigate(Link);
            } else if (Html != null)
            {
                webview.NavigateToString(Html);
            }
            
            if (HtmlTitle != null)
            {
                Title = HtmlTitle;
            }
        }

        private void Button_Click_ok(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

    }
}
