using System.ServiceProcess;
using System.Diagnostics;
using System.Threading.Tasks;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GeneralUI.ViewModels;
using System.Windows;
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using FaxWorkerService;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using Trace = System.Diagnostics.Trace;

namespace GeneralUI {
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Name of the Windows service that checkService probes; it must match the installed
        /// service name exactly or the status query throws.
        /// </summary>
        private const string SERVICENAME = "ValviVikJobService";
        private const string APP_TITLE = "Torvito Plus";
        /// <summary>
        /// Holds the view model name of the screen last shown; switchPanel reads it to decide
        /// whether to keep the watched folder and whether a refresh applies.
        /// </summary>
        public string currentPanel = "";
        public string FaxWatchedFolderName = "";
        /// <summary>
        /// Sets up the dispatcher helper and registers the view models before InitializeComponent,
        /// so that anything the XAML resolves at load time already finds them in the container.
        /// </summary>
        public MainWindow()
        {
            DispatcherHelper.Initialize();
            initPanel();
            InitializeComponent();

            // Screens other than this window can change the panel by sending a NotificationMessage
            // with the "SWITCHPANEL" token; the notification text picks the screen.
            Messenger.Default.Register<NotificationMessage<string>>(this, "SWITCHPANEL", switchPanel);

            this.Title = MainWindow.APP_TITLE;
            // The service status query runs on a worker thread so the window is not held up; the
            // error box is marshalled back to the UI thread because WPF windows may only be
            // touched there.
            Task.Run(() =>
            {
                string result;
                try
                {
                    result = checkService();
                }
                catch (InvalidOperationException)
                {
                    // Reading the status throws when the service is not installed.
                    result = "Not installed";
                }
                // checkService returns null only when the service is Running; any other state,
                // or a service that is not installed, counts as not started.
                if (result != null)
                {
                    DispatcherHelper.UIDispatcher.BeginInvoke(() =>
                    {
                        System.Windows.MessageBox.Show("Error: Cannot start ValviVikJobService!\r\nRun service.msc in the command line to open the service panel and manually start the ValviVikJobService service.", "ValviVikJobService Not started");
                    });
                }
            });
            this.Closed += MainWindow_Closed;
        }

        // Event handler for when the MainWindow is closed
        private void MainWindow_Closed(object? sender, EventArgs e)
        {
            Trace.WriteLine($"MainWindow_Closed : {DateTime.Now.ToString()}");
            try
            {
                CacheUtils.getInstance().Dispose();

                if (this.DataContext != null)
                {
                    Trace.WriteLine($"MainWindow_Closed DataContext != null:  {DateTime.Now.ToString()}");
                    if (this.DataContext is FaxStatusViewModel model)
                    {
                        Trace.WriteLine($"MainWindow_Closed call model.Dispose: {DateTime.Now.ToString()}");
                    }
                    else
                    {
                        Trace.WriteLine($"MainWindow_Closed model == null:  {DateTime.Now.ToString()}");
                        Trace.WriteLine($"MainWindow_Closed type = {this.DataContext.GetType().ToString()}:  {DateTime.Now.ToString()}");
                        this.DataContext = null;
                    }
                }
                // Any exception thrown from here up is caught and ignored, so closing still
                // completes.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Polls the service about once a second, starting it when Stopped and continuing it when
        /// Paused. It gives up after 30 failed or pending rounds; a round that starts or continues
        /// the service may also wait up to timeoutMilliseconds. Returns true only once the status
        /// reads Running.
        /// </summary>
        public static bool StartService(string serviceName, int timeoutMilliseconds)
        {
            using ServiceController service = new ServiceController(serviceName);
            bool serviceRunning = false;
            int delayCounter = 0;
            do
            {
                try
                {
                    // Status is cached by the controller, so it is re-read on each round.
                    service.Refresh();
                    switch (service.Status)
                    {
                        case ServiceControllerStatus.Paused:
                            service.Continue();
                            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(timeoutMilliseconds));
                            break;
                        case ServiceControllerStatus.Stopped:
                            service.Start();
                            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(timeoutMilliseconds));
                            break;
                        case ServiceControllerStatus.ContinuePending:
                            delayCounter += 1;
                            System.Threading.Thread.Sleep(1000);
                            break;
                        case ServiceControllerStatus.PausePending:
                            delayCounter += 1;
                            System.Threading.Thread.Sleep(1000);
                            break;
                        case ServiceControllerStatus.Running:
                            serviceRunning = true;
                            break;
                        default:
                            delayCounter += 1;
                            System.Threading.Thread.Sleep(1000);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    delayCounter += 1;
                    System.Threading.Thread.Sleep(1000);
                }
            } while (!serviceRunning && delayCounter < 30);
            return serviceRunning;
        }

        /// <summary>
        /// Returns null when the service is running, otherwise a short status word. If the service
        /// is not installed, reading Status throws; the caller counts that as not started.
        /// </summary>
        private static string? checkService()
        {
            using ServiceController service = new ServiceController(MainWindow.SERVICENAME);
            switch (service.Status)
            {
                case ServiceControllerStatus.Running:
                    return null;
                case ServiceControllerStatus.Stopped:
                    return "Stopped";
                case ServiceControllerStatus.Paused:
                    return "Paused";
                case ServiceControllerStatus.StopPending:
                    return "Stopping";
                case ServiceControllerStatus.StartPending:
                    return "Starting";
                default:
                    return "Status Changing";
            }
        }

        /// <summary>
        /// Makes SimpleIoc the service locator and registers each view model once; registering
        /// builds none. Resolving a type with GetInstance afterwards always returns the same
        /// instance, so the state of each screen survives switching away and back. The new fax and
        /// detail screens are never resolved with GetInstance: switchPanel resolves them with
        /// GetInstanceWithoutCaching, which then builds a new one for each record the user opens.
        /// </summary>
        public void initPanel()
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<FaxStatusViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
            SimpleIoc.Default.Register<NewFaxViewModel>();
            SimpleIoc.Default.Register<DetailFaxViewModel>();
            SimpleIoc.Default.Register<TransferCreditViewModel>();
        }

        private void OpenMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenMenuBtn.Visibility = Visibility.Hidden;
            CloseMenuBtn.Visibility = Visibility.Visible;
        }

        private void CloseMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenMenuBtn.Visibility = Visibility.Visible;
            CloseMenuBtn.Visibility = Visibility.Hidden;
        }

        private void GridMenu_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listView = sender as ListView;
            ListViewItem selectedItem = listView.SelectedItem as ListViewItem;

            if (selectedItem != null)
            {
                // The purchase item only opens the browser. It returns before the menu highlight
                // is reset, so the highlighted item stays the screen actually on view. Its
                // selection is cleared so that a second click selects it again.
                if (selectedItem.Name.CompareTo("PurchaseBtn") == 0)
                {
                    switchPanel(new NotificationMessage<string>("", selectedItem.Name));
                    listView.SelectedItem = null;
                    return;
                }
                foreach (ListViewItem item in listView.Items)
                {
                    item.Foreground = new SolidColorBrush(Colors.White);
                }
                switchPanel(new NotificationMessage<string>("", selectedItem.Name));
                selectedItem.Foreground = new SolidColorBrush(Colors.LightSkyBlue);
            }
        }

        /// <summary>
        /// Picks the DataContext for the notification name. Names that do not match any case leave
        /// the current screen unchanged.
        /// </summary>
        private void switchPanel(NotificationMessage<string> message)
        {
            string recPos = "";
            switch (message.Notification)
            {

                // Home Button
                case "HomeBtn":
                    DataContext = CommonServiceLocator.ServiceLocator.Current.GetInstance<FaxStatusViewModel>();
                    ((FaxStatusViewModel)DataContext).initBG();

                    // The watched folder filter is kept only when coming back from the detail
                    // screen. Coming from any other screen clears it.
                    if (currentPanel.CompareTo("DetailFaxViewModel") != 0)
                    {
                        ((FaxStatusViewModel)DataContext).FaxWatchedFolderName = "";
                    }

                    currentPanel = "FaxStatusViewModel";
                    break;

                // TransferCredits Button
                case "TransferCreditsBtn":
                    currentPanel = "TransferCreditViewModel";

                    DataContext = SimpleIoc.Default.GetInstance<TransferCreditViewModel>();
                    break;

                // Settings Button
                case "SettingsBtn":
                    currentPanel = "SettingsViewModel";

                    DataContext = SimpleIoc.Default.GetInstance<SettingsViewModel>();
                    break;

                // New Fax Button
                case "NewFaxBtn":
                    currentPanel = "NewFaxViewModel";

                    // The record position and failure flag are static and the view model loads
                    // only in its constructor, so they are set first; GetInstanceWithoutCaching
                    // then builds a new view model for this record, since nothing caches one with
                    // GetInstance.
                    recPos = message.Content;

                    NewFaxViewModel.setPos(recPos);
                    NewFaxViewModel.setFailure(false);
                    DataContext = SimpleIoc.Default.GetInstanceWithoutCaching<NewFaxViewModel>();
                    break;

                case "NewFaxBtn_Failure":
                    currentPanel = "NewFaxViewModel";

                    recPos = message.Content;

                    NewFaxViewModel.setPos(recPos);
                    NewFaxViewModel.setFailure(true);
                    DataContext = SimpleIoc.Default.GetInstanceWithoutCaching<NewFaxViewModel>();
                    break;

                // Purchase Button
                case "PurchaseBtn":
                    LaunchPurchaseWebSiteAsync();
                    break;

                // Show Detail Fax  Button
                case "DetailFaxBtn":
                    currentPanel = "DetailFaxViewModel";
                    // This reads the folder from the current DataContext, so "DetailFaxBtn" is
                    // only valid while the fax status screen is showing.
                    FaxWatchedFolderName = ((FaxStatusViewModel)DataContext).FaxWatchedFolderName;

                    recPos = message.Content;

                    // As for the new fax screen: the static position first, then a new view model
                    // that loads that record.
                    DetailFaxViewModel.setPos(recPos);
                    DataContext = SimpleIoc.Default.GetInstanceWithoutCaching<DetailFaxViewModel>();
                    break;

                // Refersh Button
                case "RefreshPanel":
                    // A refresh is applied only while the status screen is showing; on any other
                    // screen it is ignored.
                    if (currentPanel.CompareTo("FaxStatusViewModel") == 0)
                    {
                        ((FaxStatusViewModel)DataContext).RefreshScreen(0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Asks the fax worker service for the user info and opens the credit purchase form in the
        /// default browser, with the email, id and locale in the query string. If the call fails or
        /// returns no data, nothing happens.
        /// </summary>
        private async Task LaunchPurchaseWebSiteAsync()
        {
            var result = await FaxWorkerServiceClientUtils.GetUserInfo();
            if (result.Success && result.Data != null)
            {
                var userResult = JsonConvert.DeserializeObject<GetUserResult>(result.Data);

                string url = "https://store.example/Torvito.nsf/fbuycreditsform?OpenForm";
                string torvitoIdField = "torvitoid";
                string cultureName = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                // Every culture ends up as "en": for example, "en-US" and "de-DE" both send
                // locale=en.
                if (cultureName.StartsWith("en-"))
                {
                    cultureName = "en";
                }
                if (cultureName != "en")
                {
                    cultureName = "en";
                }
                // Each value is URL-encoded, so characters such as '@' or '+' in the email do not
                // break the query string.
                url = $"{url}&email={System.Web.HttpUtility.UrlEncode(userResult.UserSettings.Email)}";
                url = $"{url}&{torvitoIdField}={System.Web.HttpUtility.UrlEncode(userResult.Username)}";
                url = $"{url}&locale={cultureName}";
                // UseShellExecute is needed on .NET 8 so that a URL is opened by the default
                // browser rather than started as an executable.
                Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
        }
    }
}
