/*
 * Registers this application's shared UI settings once at startup, before the standard WPF startup
 * runs.
 */
using System.Windows;
using GeneralUI;
using GeneralUI.Properties.strings;

namespace ValviVik;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        GeneralUIConfig.InitGeneralUIConfig(new GeneralUIConfig
        {
            AppConfigName = "TORVITO",
            AppName = GlobalStrings.L_MAIN_MENU_HOME_WELTERA,
            SupportEmail = "support@helpdesk.example"
        });
        // Runs after the settings are registered, so any Startup event handlers raised here can
        // already read them.
        base.OnStartup(e);
    }
}
