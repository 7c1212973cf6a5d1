/*
 * Sets up the shared UI library with this application's settings at startup, before the rest of
 * the normal WPF startup runs.
 */
using GeneralUI;
using System.Windows;

namespace BrileRo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            GeneralUIConfig.InitGeneralUIConfig(new GeneralUIConfig
            {
                AppConfigName = GeneralUIConfig.APP_CONFIG_NAME_SNAPFAX,
                AppName = GeneralUI.Properties.strings.GlobalStrings.L_MAIN_MENU_HOME_WELTERA,
                SupportEmail = "support@faxservice.example"
            });
            // Runs after the configuration call, so handlers of the Startup event already see the
            // settings.
            base.OnStartup(e);
        }
    }
}
