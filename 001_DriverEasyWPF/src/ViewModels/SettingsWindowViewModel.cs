/*
 * Backs the settings window by copying the shared Settings singleton into bindable properties,
 * letting the window edit them, and writing them back through SaveSettings. The constructor wires
 * each command to a handler that receives the SettingsWindow as its parameter and shows messages
 * over that window's busyDecorator_0. When a proxy is in use, it is checked by work run behind a
 * waiting window, and the completion handler saves only on an OK result. Scheduled scans are
 * created, edited or removed by running a helper executable and waiting for it to exit, and the
 * task's trigger text is then read back for the label.
 */
#region

#region Tools

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;

#endregion

#region Third Part

using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Timers;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Download;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Register.GlobalDefinition;
using Belrario.Driver.Core.Util;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Views;
using System.Net;
#endregion

#endregion

namespace DriverEasyWPF.ViewModels
{
    public class SettingsWindowViewModel : NotificationObject
    {
        #region Static Variables
        /// <summary>
        /// The task name is built once from the product name. Create, edit, delete and lookup all
        /// use this same name, so they all address one task.
        /// </summary>
        private static readonly string Schedule_Task_Name = String.Format("{0} Scheduled Scan", UIUtil.GetProductName());
        /// <summary>
        /// The helper executable is given by file name only. Each launch sets
        /// About.WorkingDirectory as the process working directory.
        /// </summary>
        private static readonly string StrCheckScheduledScanEXEPath = "Belrario.CheckScheduledScan.exe";
        /// <summary>
        /// Holds the same -create argument text that CreateScheduledScan formats inline: the quoted
        /// task name followed by the quoted application path.
        /// </summary>
        private static readonly string Schedule_Task_Create_Cmd = string.Format("-create \"{0}\" \"{1}\"", Schedule_Task_Name, About.AppFullPath);
        /// <summary>
        /// The change callback copies each new License value into SettingsLicense, whose setter
        /// raises PropertyChanged. Bindings on SettingsLicense therefore follow this dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty LicenseProperty = DependencyProperty.Register("License", typeof(License), typeof(SettingsWindowViewModel),
                   new PropertyMetadata(delegate(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
                   {
                       (dependencyObject as SettingsWindowViewModel).SettingsLicense = (License)e.NewValue;
                   }));

        private static readonly string Schedule_Task_Info_Save = "";
        #endregion

        #region Private Fields

        /// <summary>
        /// The pro-features, hidden-device and reset handlers dereference this reference. They
        /// reach DialogViewModel, DownloadViewModel and windowOwner through it, so it must be set
        /// before those commands run.
        /// </summary>
        MainWindowViewModel mainWindowViewModel;

        private ObservableCollection<Device> _ignoreDeviceList;

        private int _currentLanguageNo;

        private Language _language;

        private License _license;

        private Settings _settings;

        private bool _isAutoCreateRestorePoint;
        private bool _isPlaySound;
        private bool _isAutoScanWhenLaunched;
        private bool _isAutoRunWhenStart;
        /// <summary>
        /// Starts as true, but RefreshSettings overwrites it from Settings.UploadHardwareInfo
        /// during construction.
        /// </summary>
        private bool _isHelpDebug = true;
        private bool _enableScheduleScan;
        private bool _enableShowHiddenDevice;
        private bool _isUsingProxy;
        private string _proxyAddress;
        /// <summary>
        /// The port is kept as text and converted with Convert.ToInt32 only when testing or saving.
        /// For example, "8080" becomes 8080, while "0" becomes 80 in both TestProxyServer and
        /// SaveSettings.
        /// </summary>
        private string _proxyPort;
        private string _proxyUserName;
        private string _proxyPassword;
        private bool _getDriverFromWindowsUpdate;

        private List<CultureInfo> _langList;

        /// <summary>
        /// Holds the trigger text returned by the schedule lookup for display. ScheduleTask clears
        /// it to an empty string when the schedule is removed.
        /// </summary>
        private string _schedule_task_trigger_name;

        private bool _isBackupAutoSelectAll;
        private string _backupToPath;
        /// <summary>
        /// Browse creates a new dialog on every call, so no state carries over between browses.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog _folderBrowserDialog;

        #endregion

        #region Commands

        #region Public Commands

        public MainWindowViewModel MainViewModel
        {
            get
            {
                return mainWindowViewModel;
            }
            set
            {
                mainWindowViewModel = value;
                RaisePropertyChanged("MainViewModel");
            }
        }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand ChangeLanguageCommand { get; set; }
        public DelegateCommand ResetSettingsCommand { get; set; }
        public DelegateCommand ResetSettingsConnectionCommand { get; set; }
        public DelegateCommand ShowHiddenDeviceCommand { get; set; }
        public DelegateCommand ClickScheduleCommand { get; set; }
        public DelegateCommand EditScheduleCommand { get; set; }
        public DelegateCommand OpenSystemRestoreCommand { get; set; }
        public DelegateCommand ClicksAutoCreateRestorePointCommand { get; set; }
        public DelegateCommand ClickTestProxyCommand { get; set; }
        public DelegateCommand ClickSpeedLimitedCommand { get; set; }



        #endregion

        #endregion

        #region Public Properties
        public ObservableCollection<Device> IgnoreDeviceList
        {
            get
            {
                return _ignoreDeviceList;
            }
            set
            {
                _ignoreDeviceList = value;
                RaisePropertyChanged("IgnoreDeviceList");
            }
        }

        /// <summary>
        /// This is an index into LangList, which is the order the language combo box uses.
        /// initializeCurrentLanguage sets it by matching the saved culture name.
        /// </summary>
        public int CurrentLanguageNo
        {
            get
            {
                return _currentLanguageNo;
            }
            set
            {
                _currentLanguageNo = value;
                RaisePropertyChanged("CurrentLanguageNo");
            }
        }

        public Language Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
                RaisePropertyChanged("Language");
            }
        }

        /// <summary>
        /// Mirrors the License dependency property through its change callback, so code can bind to
        /// a plain notifying property.
        /// </summary>
        public License SettingsLicense
        {
            get
            {
                return _license;
            }

            set
            {
                _license = value;
                RaisePropertyChanged("SettingsLicense");
            }
        }
        /// <summary>
        /// CLR wrapper over LicenseProperty. Setting it runs the callback that updates
        /// SettingsLicense.
        /// </summary>
        public License License
        {
            get { return (License)GetValue(LicenseProperty); }
            set { SetValue(LicenseProperty, value); }
        }

        public Settings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                RaisePropertyChanged("Settings");
            }
        }
        public bool IsAutoCreateRestorePoint
        {
            get
            {
                return _isAutoCreateRestorePoint;
            }
            set
            {
                _isAutoCreateRestorePoint = value;
                RaisePropertyChanged("IsAutoCreateRestorePoint");
            }
        }

        public bool IsPlaySound
        {
            get
            {
                return _isPlaySound;
            }
            set
            {
                _isPlaySound = value;
                RaisePropertyChanged("IsPlaySound");
            }
        }

        public bool IsAutoScanWhenLaunched
        {
            get
            {
                return _isAutoScanWhenLaunched;
            }

            set
            {
                _isAutoScanWhenLaunched = value;
                RaisePropertyChanged("IsAutoScanWhenLaunched");
            }
        }
        public bool IsAutoRunWhenStart
        {
            get
            {
                return _isAutoRunWhenStart;
            }
            set
            {
                _isAutoRunWhenStart = value;
                RaisePropertyChanged("IsAutoRunWhenStart");
            }
        }
        public bool IsHelpDebug
        {
            get
            {
                return _isHelpDebug;
            }
            set
            {
                _isHelpDebug = value;
                RaisePropertyChanged("IsHelpDebug");
            }
        }

        public bool EnableScheduleScan
        {
            get
            {
                return _enableScheduleScan;
            }
            set
            {
                _enableScheduleScan = value;
                RaisePropertyChanged("EnableScheduleScan");
            }
        }

        public bool EnableShowHiddenDevice
        {
            get
            {
                return _enableShowHiddenDevice;
            }
            set
            {
                _enableShowHiddenDevice = value;
                RaisePropertyChanged("EnableShowHiddenDevice");
            }
        }

        /// <summary>
        /// Stored inverted, as Settings.UseDefaultProxy, in both RefreshSettings and SaveSettings.
        /// </summary>
        public bool IsUsingProxy
        {
            get
            {
                return _isUsingProxy;
            }
            set
            {
                _isUsingProxy = value;
                RaisePropertyChanged("IsUsingProxy");
            }
        }

        public string ProxyAddress
        {
            get
            {
                return _proxyAddress;
            }
            set
            {
                _proxyAddress = value;
                RaisePropertyChanged("ProxyAddress");
            }
        }

        public string ProxyPort
        {
            get
            {
                return _proxyPort;
            }
            set
            {
                _proxyPort = value;
                RaisePropertyChanged("ProxyPort");
            }
        }

        public string ProxyUserName
        {
            get
            {
                return _proxyUserName;
            }
            set
            {
                _proxyUserName = value;
                RaisePropertyChanged("ProxyUserName");
            }
        }

        public string ProxyPassword
        {
            get
            {
                return _proxyPassword;
            }
            set
            {
                _proxyPassword = value;
                RaisePropertyChanged("ProxyPassword");
            }
        }


        public bool GetDriverFromWindowsUpdate
        {
            get
            {
                return _getDriverFromWindowsUpdate;
            }
            set
            {
                _getDriverFromWindowsUpdate = value;
                RaisePropertyChanged("GetDriverFromWindowsUpdate");
            }
        }

        public List<CultureInfo> LangList
        {
            get
            {
                return _langList;
            }
            set
            {
                _langList = value;
                RaisePropertyChanged("LangList");
            }

        }

        public string Schedule_Task_Trigger_Name
        {
            get
            {
                return _schedule_task_trigger_name;
            }
            set
            {
                _schedule_task_trigger_name = value;
                RaisePropertyChanged("Schedule_Task_Trigger_Name");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters. RefreshSettings must assign the Settings property before
        /// initializeCurrentLanguage reads Settings.Language, and initializeAvailableLanguages must
        /// fill LangList before that index search runs.
        /// </summary>
        public SettingsWindowViewModel()
        {
            get_scheduled_name();
            RefreshIgnoreDeviceList();
            initializeAvailableLanguages();

            RefreshSettings();
            initializeCurrentLanguage();


            ChangeLanguageCommand = new DelegateCommand();
            ChangeLanguageCommand.ExecuteAction = RefreshLanguage;

            SaveCommand = new DelegateCommand();
            SaveCommand.ExecuteAction = Save;

            ResetSettingsCommand = new DelegateCommand();
            ResetSettingsCommand.ExecuteAction = ResetSettings;

            ResetSettingsConnectionCommand = new DelegateCommand();
            ResetSettingsConnectionCommand.ExecuteAction = ResetSettingsConnection;

            ShowHiddenDeviceCommand = new DelegateCommand();
            ShowHiddenDeviceCommand.ExecuteAction = ShowHiddenDevice;

            ClickScheduleCommand = new DelegateCommand();
            ClickScheduleCommand.ExecuteAction = ScheduleCheck;

            EditScheduleCommand = new DelegateCommand();
            EditScheduleCommand.ExecuteAction = EditSchedule;

            BackupBrowseCommand = new DelegateCommand();
            BackupBrowseCommand.ExecuteAction = Browse;

            OpenSystemRestoreCommand = new DelegateCommand();
            OpenSystemRestoreCommand.ExecuteAction = OpenSystemRestore;

            ClicksAutoCreateRestorePointCommand = new DelegateCommand();
            ClicksAutoCreateRestorePointCommand.ExecuteAction = ClicksAutoCreateRestorePoint;

            ClickTestProxyCommand = new DelegateCommand();
            ClickTestProxyCommand.ExecuteAction = ClickTestProxy;

            ClickSpeedLimitedCommand = new DelegateCommand();
        }

        /// <summary>
        /// when click 【test】 button,test proxy and return value
        /// </summary>
        /// <param name="parameter"></param>
        private void ClickTestProxy(object parameter)
        {

            // The command parameter is expected to be the SettingsWindow. Its busyDecorator_0 dims
            // the window while the waiting window is shown.
            SettingsWindow mainWindow = parameter as SettingsWindow;

            WaitingWindow waitingWindow = new WaitingWindow();
            WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
            // The work handler stores a ProxyResultType in e.Result, and the completion handler
            // below reads it.
            waitingWindowHelper.DoWorkWhenWaiting += delegate(object sender, System.ComponentModel.DoWorkEventArgs e)
            {
                DoWorkWhenClickTestProxy(sender, e, mainWindow);
            };

            waitingWindowHelper.RunWorkCompleted += delegate(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                RunWorkCompletedWhenClickTestProxy(sender, e, waitingWindow, mainWindow);
            };

            // Nothing runs until the helper is opened, and both event handlers are attached before
            // this call.
            waitingWindowHelper.OpenWaitingWindows(waitingWindow, mainWindow, mainWindow.busyDecorator_0);
        }

        /// <summary>
        /// Maps the test outcome to a message. The test path produces InvalidAddress, InvalidPort,
        /// TestSuccess or TestFailure, so the OK and ProxyInvalid values have no case here.
        /// </summary>
        private void RunWorkCompletedWhenClickTestProxy(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e, WaitingWindow waitingWindow, SettingsWindow win)
        {
            if (e.Result != null)
            {
                switch ((ProxyResultType)e.Result)
                {
                    case ProxyResultType.TestSuccess:
                        CMessageBox.ShowDecorator(Language.GetInfoByKey("TestSuccess"), "InternetConnection", CMessageBoxButton.OK,
                      CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
                        break;
                    case ProxyResultType.TestFailure:
                        CMessageBox.ShowDecorator(Language.GetInfoByKey("TestFailure"), "InternetConnection", CMessageBoxButton.OK,
                       CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
                        break;
                    case ProxyResultType.InvalidPort:
                        CMessageBox.ShowDecorator(Language.GetInfoByKey("InpurtPort"), "InternetConnection", CMessageBoxButton.OK,
                    CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
                        break;
                    case ProxyResultType.InvalidAddress:
                        // The address message is followed by two example address lines that show
                        // the accepted forms.
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(Language.GetInfoByKey("InputAddress"));
                        sb.AppendLine("www.proxyserver.com");
                        sb.AppendLine("192.168.0.1");
                        CMessageBox.ShowDecorator(sb.ToString(), "InternetConnection", CMessageBoxButton.OK,
                       CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
                        break;
                }
            }
            // The waiting window is closed and the busy flag cleared on every path, including a
            // null result, so the settings window is never left dimmed.
            waitingWindow.Close();
            win.busyDecorator_0.IsBusy = false;
        }

        /// <summary>
        /// Format checks run first, and the network is contacted only when both pass. For example,
        /// address "  " gives InvalidAddress, and port "abc" gives InvalidPort, without any request
        /// being sent.
        /// </summary>
        private void DoWorkWhenClickTestProxy(object sender, System.ComponentModel.DoWorkEventArgs e, SettingsWindow settingsWindow)
        {

            ProxyResultType result = TestProxySettingAddressAndPort();

            if (result.Equals(ProxyResultType.OK))
            {
                if (TestProxyServer())
                {
                    result = ProxyResultType.TestSuccess;
                }
                else
                {
                    result = ProxyResultType.TestFailure;
                }
            }

            e.Result = result;
        }
        /// <summary>
        /// Sends a request to DeUrlManager.DRIVER_EASY_URL through a WebProxy built from the
        /// current fields, with a 5000 ms timeout. It returns true only if at least one line of the
        /// response can be read. For example, address "proxy" with port "0" goes through proxy:80.
        /// </summary>
        private bool TestProxyServer()
        {

            HttpWebRequest testServer = WebRequest.Create(DeUrlManager.DRIVER_EASY_URL) as HttpWebRequest;
            testServer.Timeout = 5000;

            WebProxy testProxy = null;
            int port;
            try
            {
                port = Convert.ToInt32(ProxyPort);
                testProxy = new WebProxy(ProxyAddress.Trim(), port == 0 ? 80 : port);
            }
            catch (UriFormatException)
            {
                return false;
            }

            // Credentials are attached only when the user name is not the empty string.
            if (ProxyUserName != String.Empty)
                testProxy.Credentials = new NetworkCredential(ProxyUserName, ProxyPassword);

            testServer.Proxy = testProxy;
            StreamReader sr = null;
            try
            {
                // GetResponse throws WebException for timeouts, connection failures and error
                // status codes, and that returns false. A ReadLine result of null means the body
                // was empty, which also counts as failure.
                sr = new StreamReader(testServer.GetResponse().GetResponseStream(), System.Text.Encoding.UTF8);
                string ret = sr.ReadLine();
                if (ret == null)
                {
                    sr.Close();
                    return false;
                }
            }
            catch (WebException)
            {
                if (sr != null)
                    sr.Close();
                return false;
            }
            if (sr != null)
                sr.Close();
            return true;
        }
        /// <summary>
        /// Used by Save. It runs the same format checks as TestProxySettingAddressAndPort and then
        /// a live request, and reports a failed request as ProxyInvalid.
        /// </summary>
        private ProxyResultType TestProxySettingAddress(SettingsWindow settingsWindow)
        {
            if (!IsProxyAddressValid())
            {
                return ProxyResultType.InvalidAddress;
            }

            if (!IsProxyPortValid())
            {
                return ProxyResultType.InvalidPort;
            }

            if (!TestProxyServer())
            {
                return ProxyResultType.ProxyInvalid;
            }

            return ProxyResultType.OK;

        }

        private ProxyResultType TestProxySettingAddressAndPort()
        {
            if (!IsProxyAddressValid())
            {
                return ProxyResultType.InvalidAddress;
            }

            if (!IsProxyPortValid())
            {
                return ProxyResultType.InvalidPort;
            }

            return ProxyResultType.OK;
        }
        /// <summary>
        /// Trimming first means an address made only of spaces is rejected.
        /// </summary>
        private bool IsProxyAddressValid()
        {

            if (String.IsNullOrEmpty(ProxyAddress.Trim()))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Valid means Convert.ToInt32 does not throw. Convert.ToInt32 returns 0 for null, so null
        /// passes, and a 0 port is later treated as 80. "" and "abc" fail with FormatException, and
        /// "99999999999" fails with OverflowException.
        /// </summary>
        private bool IsProxyPortValid()
        {
            try
            {
                Convert.ToInt32(ProxyPort);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// get schedule value currently
        /// </summary>
        public void get_scheduled_name()
        {
            // Refreshes the label from the scheduler. The constructor calls it, and so do
            // ScheduleTask and EditSchedule after each change.
            Schedule_Task_Trigger_Name = get_task_info();
        }

        /// <summary>
        /// get the schedule task info
        /// </summary>
        /// <returns></returns>
        private string get_task_info()
        {
            // The application path is wrapped in double quotes so it matches the command
            // registered with the task.
            string cmd = String.Format(@"""{0}""",
                Belrario.Driver.Core.Domain.About.AppFullPath);
            // The lookup calls a method of the helper program's type directly in this process,
            // whereas create, edit and delete launch its executable.
            string info_get = Belrario.CheckScheduledScan.Program.get_task_info(
           Schedule_Task_Name, cmd);
            return info_get;
        }

        /// <summary>
        /// Runs only when the option has just been turned on without a valid license. It opens the
        /// pro-features dialog with the settings window dimmed, then checks License.Valid again. If
        /// the license is still invalid, the checkbox is reverted; if it is now valid, the settings
        /// window is closed.
        /// </summary>
        private void ClicksAutoCreateRestorePoint(object parameter)
        {

            SettingsWindow win = parameter as SettingsWindow;
            if (IsAutoCreateRestorePoint && !License.Valid)
            {
                DialogWindow newWin = new DialogWindow();
                MainViewModel.DialogViewModel.DialogType = DialogWindowType.ProFeatures;
                MainViewModel.DialogViewModel.EntrancePageType = EntrancePageType.AutoCreateRestorePoint;
                newWin.data_context = MainViewModel.DialogViewModel;
                win.busyDecorator_0.IsBusy = true;
                MainViewModel.OpenWindowsByDecorator(newWin, MainViewModel.windowOwner);
                win.busyDecorator_0.IsBusy = false;
                if (!License.Valid)
                {
                    IsAutoCreateRestorePoint = false;
                }
                else
                    win.Close();//close settingwindow
            }
        }

        /// <summary>
        /// Starts the Windows System Restore program. Any exception from Process.Start is
        /// swallowed, so a failure shows nothing.
        /// </summary>
        private void OpenSystemRestore(object parameter)
        {
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo("Rstrui.exe");
                Process.Start(processStartInfo);
            }
            catch (Exception) { }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The devices of the hidden drivers, from the download list's ignore list.
        /// </summary>
        public void RefreshIgnoreDeviceList()
        {
            // Flattens every ignored file's drivers and keeps only those with a MatchedDevice. The
            // list then holds the devices of those drivers, in the order the ignore list yields
            // them.
            IgnoreDeviceList = new ObservableCollection<Device>(DownloadList.GetInstance().GetIgnoreList().Values
                .SelectMany(file => file.Drivers).Where(driver => driver.MatchedDevice != null).Select(driver => driver.MatchedDevice));
        }

        /// <summary>
        /// Asks for confirmation first, and a No answer changes nothing.
        /// </summary>
        private void ShowHiddenDevice(object parameter)
        {
            SettingsWindow win = parameter as SettingsWindow;
            CMessageBoxResult result = CMessageBox.ShowDecorator(Language.GetInfoByKey("SureWantShow"), "ShowHiddenDevices",
                CMessageBoxButton.YesNo, CMessageBoxImage.Information, CMessageBoxDefaultButton.Yes, win, win.busyDecorator_0);
            if (result.Equals(CMessageBoxResult.No))
            {
                return;
            }
            else
            {
                // After the ignored drivers are restored, the device list is rebuilt and the
                // button is disabled. The download view's selected counts are recomputed so they
                // include the restored drivers.
                DownloadList.GetInstance().RestoreIgnored();
                RefreshIgnoreDeviceList();

                EnableShowHiddenDevice = false;

                MainViewModel.DownloadViewModel.refresh_selected_driver_num();
                MainViewModel.DownloadViewModel.refresh_single_selected_driver_num();

                CMessageBox.ShowDecorator(Language.GetInfoByKey("HiddenShowAgain"), "ShowHiddenDevices",
                    CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
            }
        }

        /// <summary>
        /// EnableScheduleScan already holds the new checkbox state when this runs. Without
        /// administrator rights, the app asks to restart elevated, passing a trigger string to
        /// AdministratorRestart. If that fails, the checkbox is flipped back to match the unchanged
        /// schedule. Any exception is shown as an error message.
        /// </summary>
        private void ScheduleCheck(object parameter)
        {
            SettingsWindow win = parameter as SettingsWindow;
            try
            {
                if (CommonHelper.IsAdministrator())
                {
                    ScheduleTask();
                }
                else
                {
                    string triggerMananger = "true" + " " + "Schedule";
                    bool _bl_success = UIUtil.AdministratorRestart(win, win.busyDecorator_0, triggerMananger);
                    if (!_bl_success)
                    {
                        //change the state  of  EnableScheduleScan  to the origination state if restartAsAdmin if false 
                        EnableScheduleScan = !EnableScheduleScan;
                    }
                }
            }
            catch (Exception schedule_logger)
            {
                CMessageBox.ShowDecorator(String.Format("{0} {1}", _language.GetInfoByKey("ErrorDetail"), schedule_logger.Message),
                                "ScheduledTask", CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
            }
        }

        #region EditSchedule
        /// <summary>
        /// Enabled state creates the task and rereads its trigger text; disabled state deletes it.
        /// SaveSettings then persists ScheduleScan, together with every other field currently in
        /// the window.
        /// </summary>
        private void ScheduleTask()
        {
            if (EnableScheduleScan)
            {
                CreateScheduledScan();
                get_scheduled_name();
            }
            else
            {
                RemoveScheduledScan();
                // delete the scheduled name in the label edit
                Schedule_Task_Trigger_Name = String.Empty;
            }
            SaveSettings();
        }

        /// <summary>
        /// Runs the helper with -create, the quoted task name and the quoted application path.
        /// WaitForExit ensures a following get_scheduled_name sees the created task. The exit code
        /// is not read.
        /// </summary>
        public void CreateScheduledScan()
        {
            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = StrCheckScheduledScanEXEPath;
                proc.StartInfo.Arguments = String.Format("-create \"{0}\" \"{1}\"", Schedule_Task_Name, About.AppFullPath);

                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WorkingDirectory = About.WorkingDirectory;
                proc.Start();
                proc.WaitForExit();
            }
        }

        /// <summary>
        /// Runs the helper with -delete and the quoted task name, then waits for it to exit.
        /// </summary>
        private void RemoveScheduledScan()
        {
            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = StrCheckScheduledScanEXEPath;
                proc.StartInfo.Arguments = String.Format("-delete \"{0}\"", Schedule_Task_Name);

                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WorkingDirectory = About.WorkingDirectory;
                proc.Start();
                proc.WaitForExit();
            }
        }

        /// <summary>
        /// Runs the helper with -edit and waits for it, then rereads the trigger text so the label
        /// shows any change. A Win32Exception from starting the process is reported through
        /// GoogleAnalytics.ExceptionAnalytics and swallowed, and the label is still refreshed.
        /// </summary>
        private void EditSchedule(object parameter)
        {
            using (Process proc = new Process())
            {
                try
                {
                    proc.StartInfo.FileName = StrCheckScheduledScanEXEPath;

                    proc.StartInfo.Arguments = String.Format("-edit \"{0}\" \"{1}\"", Schedule_Task_Name, About.AppFullPath);

                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.WorkingDirectory = About.WorkingDirectory;
                    proc.Start();
                    proc.WaitForExit();

                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), Utility.get_inner_excetion_message(ex), 0);
                }
            }
            get_scheduled_name();
        }
        #endregion

        /// <summary>
        /// With a proxy in use, saving waits for the proxy test, and RunWorkCompletedWhenSave saves
        /// only on OK. Without a proxy, the autorun entry and settings are written at once and a
        /// confirmation is shown.
        /// </summary>
        private void Save(object parameter)
        {
            SettingsWindow win = parameter as SettingsWindow;

            if (IsUsingProxy)
            {
                WaitingWindow waitingWindow = new WaitingWindow();
                WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
                waitingWindowHelper.DoWorkWhenWaiting += delegate(object sender, System.ComponentModel.DoWorkEventArgs e)
                {
                    DoWorkWhenSave(sender, e, win);
                };

                waitingWindowHelper.RunWorkCompleted += delegate(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
                {
                    RunWorkCompletedWhenSave(sender, e, waitingWindow, win);
                };

                waitingWindowHelper.OpenWaitingWindows(waitingWindow, win, win.busyDecorator_0);
            }
            else
            {
                SetAutoRun(IsAutoRunWhenStart);
                SaveSettings();

                CMessageBox.ShowDecorator(_language.GetInfoByKey("SettingSaved"), "Settings",
                                 CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
            }
        }

        private void DoWorkWhenSave(object sender, System.ComponentModel.DoWorkEventArgs e, SettingsWindow settingsWindow)
        {
            // The branch without a proxy saves and reports OK, which makes the completion
            // handler's OK case save once more.
            if (IsUsingProxy)
            {
                ProxyResultType result = TestProxySettingAddress(settingsWindow);
                e.Result = result;
            }
            else
            {
                SetAutoRun(IsAutoRunWhenStart);
                SaveSettings();
                e.Result = ProxyResultType.OK;

            }
        }

        /// <summary>
        /// Only an OK result saves settings and the autorun entry. InvalidPort, InvalidAddress and
        /// ProxyInvalid show a message and leave the stored settings unchanged.
        /// </summary>
        private void RunWorkCompletedWhenSave(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e, WaitingWindow waitingWindow, SettingsWindow settingsWindow)
        {
            if (e.Result != null)
            {
                switch ((ProxyResultType)e.Result)
                {
                    case ProxyResultType.InvalidPort:
                        CMessageBox.ShowDecorator(Language.GetInfoByKey("InpurtPort"), "InternetConnection", CMessageBoxButton.OK,
                        CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, settingsWindow, settingsWindow.busyDecorator_0);
                        break;
                    case ProxyResultType.InvalidAddress:
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(Language.GetInfoByKey("InputAddress"));
                        sb.AppendLine("www.proxyserver.com");
                        sb.AppendLine("192.168.0.1");
                        CMessageBox.ShowDecorator(sb.ToString(), "InternetConnection", CMessageBoxButton.OK,
                        CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, settingsWindow, settingsWindow.busyDecorator_0);
                        break;
                    case ProxyResultType.OK:
                        SetAutoRun(IsAutoRunWhenStart);
                        SaveSettings();

                        CMessageBox.ShowDecorator(_language.GetInfoByKey("SettingSaved"), "Settings",
                                         CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, settingsWindow, settingsWindow.busyDecorator_0);
                        break;
                    case ProxyResultType.ProxyInvalid:
                        CMessageBox.ShowDecorator(Language.GetInfoByKey("InvalidProxy"), "InternetConnection", CMessageBoxButton.OK,
                            CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, settingsWindow, settingsWindow.busyDecorator_0);
                        break;
                }
            }
            waitingWindow.Close();
            settingsWindow.busyDecorator_0.IsBusy = false;
        }

        /// <summary>
        /// Copies every window field into the shared singleton and persists it with Save. Port text
        /// is converted with a fallback: "8080" gives 8080, "0" or null gives 80, and "abc" throws,
        /// which is caught and gives 80.
        /// </summary>
        public void SaveSettings()
        {
            Settings settings = Settings.GetInstance();

            settings.Language = Language.CurLangName;
            settings.AutoCreateStorePoint = IsAutoCreateRestorePoint;
            settings.IsAutoRunWhenStart = IsAutoRunWhenStart;
            settings.IsAutoScanWhenLaunched = IsAutoScanWhenLaunched;
            settings.ScheduleScan = EnableScheduleScan;
            settings.UploadHardwareInfo = IsHelpDebug;
            settings.IsBackupAutoSelectAll = IsBackupAutoSelectAll;
            settings.BackupToPath = BackupToPath;

            // The singleton stores the opposite flag, so using a proxy means not using the default
            // one.
            settings.UseDefaultProxy = !IsUsingProxy;

            settings.ProxyServer = ProxyAddress;
            try
            {
                int port = Convert.ToInt32(ProxyPort);
                settings.ProxyPort = port == 0 ? 80 : port;
            }
            catch
            {
                settings.ProxyPort = 80;
            }

            settings.ProxyUser = ProxyUserName;
            settings.ProxyPassword = ProxyPassword;

            settings.Save();
        }

        /// <summary>
        /// Persists only the backup folder. Browse calls it so a folder choice takes effect without
        /// pressing Save.
        /// </summary>
        public void save_settings_for_backup()
        {
            Settings settings = Settings.GetInstance();
            settings.BackupToPath = BackupToPath;
            settings.Save();
        }

        /// <summary>
        /// Keeps a value named after the executing assembly under the current user's Run key. When
        /// enabling, it writes the assembly location only if no value exists, so an existing value
        /// is kept as it is. When disabling, it deletes the value only if present.
        /// </summary>
        private void SetAutoRun(bool isAutoRun)
        {
            string productName = Assembly.GetExecutingAssembly().GetName().Name;
            // The key is opened writable, which SetValue and DeleteValue require.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            object value = rk.GetValue(productName);
            if (isAutoRun)
            {
                if (value == null)
                {
                    rk.SetValue(productName, Assembly.GetExecutingAssembly().Location);
                }
            }
            else
            {
                if (value != null)
                {
                    rk.DeleteValue(productName);
                }
            }
        }

        /// <summary>
        /// The parameter is the language ComboBoxWithCommand, and its SelectedValue's string form
        /// is the culture name passed on.
        /// </summary>
        private void RefreshLanguage(object parameter)
        {
            string cultureInfo = (parameter as ComboBoxWithCommand).SelectedValue.ToString();
            RefreshLanguage(cultureInfo);
        }

        /// <summary>
        /// Only languages for which Language.HasTexts is true are listed, so the combo box offers
        /// only languages whose texts are present.
        /// </summary>
        private void initializeAvailableLanguages()
        {
            LangList = new List<CultureInfo>();
            // One CultureInfo is built for each supported language name whose texts ship, in list
            // order. The combo box index maps to this order.
            LangList = SupportLanguage.Items.Where(Language.HasTexts).Select(v => new CultureInfo(v)).ToList();
        }

        /// <summary>
        /// Finds the index whose CultureInfo.Name equals the saved language name. For example, with
        /// LangList [en-US, de-DE] and a saved "de-DE", the index is 1. A null language gives 0,
        /// and a name with no match leaves CurrentLanguageNo unchanged.
        /// </summary>
        private void initializeCurrentLanguage()
        {
            if (Settings.Language == null)
            {
                CurrentLanguageNo = 0;
                return;
            }
            for (int i = 0; i < LangList.Count; i++)
            {
                if (Settings.Language.Equals(LangList[i].Name))
                {
                    CurrentLanguageNo = i;
                    break;
                }
            }
        }

        #region PublicMethod

        /// <summary>
        /// Switches the shared Language instance, then assigns it to the property so
        /// PropertyChanged prompts bindings to reread texts.
        /// </summary>
        public void RefreshLanguage(string cultureInfo)
        {
            Language language = Language.GetInstance();
            language.SetLanguage(cultureInfo);

            Language = language;
        }

        /// <summary>
        /// Reloads every window field from the singleton, discarding unsaved edits. When no backup
        /// folder is stored, it defaults to a MyDrivers folder under the product folder in the
        /// user's Documents.
        /// </summary>
        public void RefreshSettings()
        {
            Settings = Settings.GetInstance();

            IsAutoCreateRestorePoint = Settings.AutoCreateStorePoint;
            IsAutoScanWhenLaunched = Settings.IsAutoScanWhenLaunched;
            IsAutoRunWhenStart = Settings.IsAutoRunWhenStart;
            EnableScheduleScan = Settings.ScheduleScan;
            IsHelpDebug = Settings.UploadHardwareInfo;

            IsUsingProxy = !Settings.UseDefaultProxy;

            ProxyAddress = Settings.ProxyServer;
            ProxyPort = Settings.ProxyPort.ToString();
            ProxyUserName = Settings.ProxyUser;
            ProxyPassword = Settings.ProxyPassword;

            if (String.IsNullOrEmpty(Settings.BackupToPath))
            {
                BackupToPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.Combine(About.AssemblyProduct, "MyDrivers"));
            }
            else
            {
                BackupToPath = Settings.BackupToPath;
            }

            IsBackupAutoSelectAll = Settings.IsBackupAutoSelectAll;
        }

        /// <summary>
        /// Reloads fields after Settings.Reset. The restore-point option follows license validity
        /// rather than the stored value, and the backup folder is always the Documents default. It
        /// also clears the dialog view model's IsShowNextTime flag.
        /// </summary>
        private void ResetAllSettings()
        {
            Settings = Settings.GetInstance();

            IsAutoCreateRestorePoint = License.GetInstance().Valid ? true : false;
            IsAutoScanWhenLaunched = Settings.IsAutoScanWhenLaunched;
            IsAutoRunWhenStart = Settings.IsAutoRunWhenStart;
            EnableScheduleScan = Settings.ScheduleScan;
            IsHelpDebug = Settings.UploadHardwareInfo;
            BackupToPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.Combine(About.AssemblyProduct, "MyDrivers"));
            IsBackupAutoSelectAll = Settings.IsBackupAutoSelectAll;

            IsUsingProxy = !Settings.UseDefaultProxy;

            ProxyAddress = Settings.ProxyServer;
            ProxyPort = Settings.ProxyPort.ToString();
            ProxyUserName = Settings.ProxyUser;
            ProxyPassword = Settings.ProxyPassword;

            MainViewModel.DialogViewModel.IsShowNextTime = false;
        }

        /// <summary>
        /// Settings.Reset must run before ResetAllSettings so the reload reads the reset values.
        /// The language index is then recomputed from the reset language name.
        /// </summary>
        public void ResetSettings(object parameter)
        {
            SettingsWindow win = parameter as SettingsWindow;
            var chacked = CMessageBox.ShowDecorator(Language.GetInfoByKey("ResetAllSettingsDesc"), "ResetSettings",
                CMessageBoxButton.YesNo, CMessageBoxImage.Question, CMessageBoxDefaultButton.Yes, win, win.busyDecorator_0);
            if (chacked == CMessageBoxResult.No)
                return;

            Settings.Reset();
            ResetAllSettings();
            initializeCurrentLanguage();
        }

        /// <summary>
        /// Writes the window's current values for all non-connection options, so unsaved edits to
        /// them are stored too. The proxy part is set to defaults: default proxy, empty server and
        /// credentials, and port 80. The fields are then reloaded through getButtonSate.
        /// </summary>
        public void ResetSettingsConnection(object parameter)
        {
            SettingsWindow win = parameter as SettingsWindow;
            var chacked = CMessageBox.ShowDecorator(Language.GetInfoByKey("ResetSettingsConnection"), "ResetSettings",
                CMessageBoxButton.YesNo, CMessageBoxImage.Question, CMessageBoxDefaultButton.Yes, win, win.busyDecorator_0);
            if (chacked == CMessageBoxResult.No)
                return;

            Settings settings = Settings.GetInstance();


            settings.Language = Language.CurLangName;
            settings.AutoCreateStorePoint = IsAutoCreateRestorePoint;
            settings.IsAutoRunWhenStart = IsAutoRunWhenStart;
            settings.IsAutoScanWhenLaunched = IsAutoScanWhenLaunched;
            settings.ScheduleScan = EnableScheduleScan;
            settings.UploadHardwareInfo = IsHelpDebug;
            settings.IsBackupAutoSelectAll = IsBackupAutoSelectAll;

            settings.BackupToPath = BackupToPath;

            settings.UseDefaultProxy = true;

            settings.ProxyServer = "";

            settings.ProxyPort = 80;

            settings.ProxyUser = "";
            settings.ProxyPassword = "";

            settings.Save();

            getButtonSate();
        }

        /// <summary>
        /// Reloads the window fields from the singleton. The restore-point option is taken from
        /// license validity and the backup folder is set to the Documents default, rather than
        /// being read from the stored settings.
        /// </summary>
        private void getButtonSate()
        {
            Settings = Settings.GetInstance();
            IsAutoCreateRestorePoint = License.GetInstance().Valid ? true : false;
            IsAutoScanWhenLaunched = Settings.IsAutoScanWhenLaunched;
            IsAutoRunWhenStart = Settings.IsAutoRunWhenStart;
            EnableScheduleScan = Settings.ScheduleScan;
            IsHelpDebug = Settings.UploadHardwareInfo;
            BackupToPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.Combine(About.AssemblyProduct, "MyDrivers"));
            IsBackupAutoSelectAll = Settings.IsBackupAutoSelectAll;

            IsUsingProxy = !Settings.UseDefaultProxy;

            ProxyAddress = Settings.ProxyServer;
            ProxyPort = Settings.ProxyPort.ToString();
            ProxyUserName = Settings.ProxyUser;
            ProxyPassword = Settings.ProxyPassword;

        }

        /// <summary>
        /// when reset settings , set the computer to default language.
        /// </summary>
        private void setComputerToDefaultLanguage()
        {
            // Index 0 is the first entry of LangList.
            CurrentLanguageNo = 0;
        }

        #endregion
        #endregion

        #region BackupTab

        /// <summary>
        /// Persisted as Settings.IsBackupAutoSelectAll by SaveSettings and restored by
        /// RefreshSettings.
        /// </summary>
        public bool IsBackupAutoSelectAll
        {
            get
            {
                return _isBackupAutoSelectAll;
            }
            set
            {
                _isBackupAutoSelectAll = value;
                RaisePropertyChanged("IsBackupAutoSelectAll");
            }
        }

        /// <summary>
        /// Bound to the backup path box, and validated by check_backup_to_path_valid when changed
        /// through Browse.
        /// </summary>
        public string BackupToPath
        {
            get
            {
                return _backupToPath;
            }
            set
            {
                _backupToPath = value;
                RaisePropertyChanged("BackupToPath");
            }
        }

        public DelegateCommand BackupBrowseCommand { get; set; }

        /// <summary>
        /// The previous path is kept so a rejected choice can be restored. On OK, the selection is
        /// adopted and validated; if valid it is saved at once, and otherwise the old path is put
        /// back. Cancel leaves the path unchanged.
        /// </summary>
        private void Browse(object parameter)
        {
            _folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            string path = BackupToPath;
            _folderBrowserDialog.SelectedPath = path;

            if (DialogResultIsCorrect())
            {
                BackupToPath = _folderBrowserDialog.SelectedPath;
                if (check_backup_to_path_valid(parameter))
                    save_settings_for_backup();
                else
                    BackupToPath = path;
            }
        }

        /// <summary>
        /// Returns true only for DialogResult.OK, so closing or cancelling the dialog counts as no
        /// choice.
        /// </summary>
        private bool DialogResultIsCorrect()
        {
            if (_folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The parameter must be a List&lt;object&gt; holding the MainWindow at index 0 and a
        /// Language at index 1. The path is rejected if combining it with the dated zip file name
        /// throws, or if its byte count in the system default encoding exceeds 200. For example,
        /// 150 ASCII characters give 150 bytes and pass, while 120 characters of two bytes each
        /// give 240 and fail.
        /// </summary>
        public bool check_backup_to_path_valid(object parameter)
        {
            List<Object> parameters = parameter as List<Object>;
            MainWindow win = parameters[0] as MainWindow;
            Language language = parameters[1] as Language;
            bool flag = true;
            // The length is measured in bytes, not characters, so on a double-byte code page
            // non-ASCII characters count twice.
            int i_length = System.Text.Encoding.Default.GetBytes(BackupToPath.ToCharArray()).Length;
            try
            {
                // Builds a file name such as mydrivers-yyyy-MM-dd.zip from today's date, so
                // combining it tests the folder with a realistic backup file name.
                string as_filename = "mydrivers-" + DateTime.Now.ToString("yyyy-MM-dd") + ".zip";
                string path = Path.Combine(BackupToPath, as_filename);
            }
            catch (Exception)
            {
                CMessageBox.ShowDecorator(language.GetInfoByKey("CheckBackupLength"), "Settings",
                CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
                flag = false;
            }
            // Runs even after the combine check failed, so both messages can appear for one path.
            if (i_length > 200)
            {
                CMessageBox.ShowDecorator(language.GetInfoByKey("CheckBackupLength"), "Settings",
              CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, win, win.busyDecorator_0);
                flag = false;
            }
            return flag;
        }
        #endregion


    }
}
