/*
 * Shows the splash window for three seconds, then opens MainWindow and closes itself; a
 * DispatcherTimer started in the constructor drives this on the UI thread.
 */
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Threading;
using FaxWorkerService;

namespace GeneralUI
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        DispatcherTimer dT = new DispatcherTimer();

        public SplashScreen()
        {
            InitializeComponent();
            this.Title = GeneralUI.Properties.strings.GlobalStrings.app_name;
            Uri iconUri = new Uri("pack://application:,,,/icon/Logo.ico", UriKind.RelativeOrAbsolute);

            FaxService.Log.Info("\n\n\nSplashScreen Start");
            dT.Tick += new EventHandler(dt_Tick);
            dT.Interval = new TimeSpan(0, 0, 3);
            dT.Start();
        }

        void dt_Tick(object sender, EventArgs e)
        {
            new MainWindow().Show();
            // Stopped in the first tick, so only one MainWindow is ever created.
            dT.Stop();
            this.Close();  // 关闭当前窗口
        }
    }
}
