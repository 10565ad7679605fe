/*
 * Hosts the main window: it loads saved download data, runs the device scan and routes its result
 * to the download tab, restores an interrupted task after an elevated restart, checks for a newer
 * release in the background, and drives the sliding Tools and Hardware panels. A scan starts from
 * the scan button, which ChangeToScanning also triggers. ScanManager reports the detected devices
 * to a ScanningHandler that animates progress, then stores its result, and the handler's
 * completion event hands that result to ScanResultHandler. After a restart, two delayed background
 * threads marshal back to the UI thread: the first picks a tab, and the second replays the action
 * recorded in RestartHelper. Most state lives in the shared MainWindowViewModel and the
 * DownloadList singleton, so InitData must create the view model before any handler touches it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DriverEasyWPF.Models.ServerConfig;
using DriverEasyWPF.Utils;
using DriverEasyWPF.ViewModels;
using DriverEasyWPF.Views;
using Belrario.Driver.Core.Download;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Scan;
using Belrario.Driver.Core.Tools.Common;
using Microsoft.Win32;
using DriverEasyWPF.Services;
using License = Belrario.Driver.Core.Register.License;

namespace DriverEasyWPF
{
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : Window
	{
        /// <summary>
        /// Static count of scan-button clicks, bumped in btn_scan_Click; zero means no scan has run
        /// in this process, which tabMain_SelectionChanged uses to decide whether opening the
        /// download tab starts a scan.
        /// </summary>
        private static int triggerTabClickCount = 0;
        /// <summary>
        /// Public and static, so it can be changed before a scan starts; StartScan passes the
        /// current value to each new ScanManager.
        /// </summary>
        public static string ScanServerUrl = DeUrlManager.SCAN_SERVER_URL;

        /// <summary>
        /// Filled by scanManager_ScanCompeleted and read by ScanResultHandler; StartScan resets it
        /// to null so a stale result from an earlier scan can't be handled twice.
        /// </summary>
        private ScanResult scanResult = null;
        private Storyboard sb;
        /// <summary>
        /// Only the failure branch of ScanResultHandler sets this; tabMain_SelectionChanged reads
        /// it to choose between the congratulation view and a fresh scan.
        /// </summary>
        private bool isScaningFinished = false;//用于判断scaning页面是否已经生成过扫描信息

        private MainWindowViewModel mainWindowViewModel = null;
        private ScanManager scanManager = null;
        private ScanningHandler scanningHandler = null;

        /// <summary>
        /// Exposes the busy overlay named in XAML so other code can dim the window while a child
        /// dialog is open.
        /// </summary>
        public BusyDecorator busyDecorator_0 { get { return busyDecorator; } }

        /// <summary>
        /// 用于判断硬件信息按钮是否点击过
        /// </summary>
        private static int triggerHardwareInfoClickCount = 0;
        
		/// <summary>
		/// The order matters: InitData creates the view model that the session handler and the
		/// registration dialog both read, so it must run first.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
            InitData();
            GoogleAnalytics.ScreenAnalytics(
                UIUtil.GetFormatVersionForStartup(),
                "main_page");
            //当前云袄已经退出的时候就执行一次。退出的时候需要刷新本地文件，不能使用带网络功能的下载列表
            Application.Current.SessionEnding += Current_SessionEnding;

            // After an elevated restart the window is pinned on top; SetFrameTopMost releases it
            // 500 ms after loading. A normal start shows the modal start-up dialog instead, and it
            // blocks here until closed.
            if (RestartHelper.IsRestart)
			{
                this.Topmost = true;
			}
			else
			{
                OpenRegistrationWindow();
			}
		}

        /// <summary>
        /// Fires when Windows logs off or shuts down, so the driver counts and the download list
        /// are written to disk even though the window never closes normally.
        /// </summary>
        void Current_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            mainWindowViewModel.RefreshDriverCountAndSaveFile();
        }
        /// <summary>
        /// 刷新下载的driver数量，并且保存下载的列表文件
        /// </summary>
        public void RefreshDriverCountAndSaveFile()
        {
            // The three counts come from the missing, new and unplugged lists of the download view
            // model; SummaryDriverCount stores them before SaveFile writes the list, so the saved
            // file carries current totals.
            int missDriverCount = mainWindowViewModel.DownloadViewModel.MissDeviceListViewModel.DeviceCount;
            int ntordeVikCount = mainWindowViewModel.DownloadViewModel.NewDeviceListViewModel.DeviceCount;
            int unpluggedDriverCount = mainWindowViewModel.DownloadViewModel.UnplugedDeviceListViewModel.DeviceCount;
            DownloadList.GetInstance().SummaryDriverCount(missDriverCount, ntordeVikCount, unpluggedDriverCount);

            DownloadList.GetInstance().SaveFile();
        }

        private void OpenRegistrationWindow()
        {
            // The dialog's DataContext is only the licence validity flag, a bool, not the whole
            // view model.
            StartUpWindow window = new StartUpWindow()
            {
                DataContext = mainWindowViewModel.License.Valid,
                ShowInTaskbar = false
            };
            window.ShowDialog();
        }

        //窗体加载
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            // ConstructTabClick must run after InitializeComponent and once the named scroll areas
            // exist, which Loaded guarantees; setting isWindowLoadedExcute afterwards unlocks the
            // tab handlers that read the view model.
            mainWindowViewModel.CheckLicense();
            ConstructTabClick();
            isWindowLoadedExcute = true;
            // On a restart, restoring state takes priority over auto-scan, feedback and the
            // version check; none of those run on that path.
            if (RestartHelper.IsRestart)
            {
                //我这里再处理一次抖振的问题
                Thread thread = new Thread(new ThreadStart(SetFrameTopMost));
                // The delay runs on a worker thread so the UI thread can finish loading and render
                // before the restored tab is selected.
                thread.Start();
            }
            else
            {
                //如果是warranty过来的，就不执行任何初始化。否则会触发scanviewmodel.getscaninfo.当前没有scaninfodetail
                //但是这里warranteview有用到
                if (RestartHelper.IsScheduleAutoScan || Settings.GetInstance().IsAutoScanWhenLaunched)
                {
                    ChangeToScanning();
                }
                else
                {
                    if (RestartHelper.Is_Open_Feedback)
                    {
                        mainWindowViewModel.ClickFeedBackCommand.Execute(this);
                        return;
                    }

                    if (!UIUtil.is_ignore_update_version())
                    {
                        CheckForVersion();
                    }
                }
            }
		}

        /// <summary>
        /// 重启后延时处理界面状态，并取消窗体置顶
        /// </summary>
        private void SetFrameTopMost()
        {
            // Waits 500 ms, then uses Dispatcher.Invoke because WPF controls may only be touched
            // on the UI thread; the tab choice and the Topmost reset both run there.
            Thread.Sleep(500);
            this.Dispatcher.Invoke(new Action(() =>
            {
                RestartByState();
                this.Topmost = false;
            }), new object[0]);
        }

        private void RestartByState()
        {
            // Uninstall, restore and backup restarts land on the Tools tab. A hardware-info
            // restart changes no tab here, and every other restart lands on the download tab.
            if (RestartHelper.IsDriverUninstall || RestartHelper.IsDriverRestore || RestartHelper.IsDriverBackup)
            {
                this.tabItemTools.IsSelected = true;
            }
            else if (RestartHelper.IsHardwareInfo)
            {

            }
            else
            {
                this.tabItemDownload.IsSelected = true;//不能用ischangeto
            }
            // A second worker waits a further second before replaying the saved action, so the tab
            // picked above has time to load its content first.
            Thread thread = new Thread(new ThreadStart(SelecteToolsTabItem));
            thread.Start();
        }

        /// <summary>
        /// 延时执行重启前未完成的操作
        /// </summary>
        private void SelecteToolsTabItem()
        {
            Thread.Sleep(1000);
            this.Dispatcher.Invoke(new Action(() =>
            {
                ToolsTabClickByState();
            }), new object[0]);
        }

        /// <summary>
        /// The conditions are tested in order and only the first true one acts, so
        /// RestartHelper.Item == 0 is checked before any uninstall, backup or restore flag. Most
        /// branches clear IsRestart so the replay doesn't repeat, but the download-all, install and
        /// rollback branches leave that to the commands they call.
        /// </summary>
        private void ToolsTabClickByState()
        {
            if (RestartHelper.IsHardwareInfo)
            {
                RestartHelper.IsRestart = false;

                UIUtil.RasieTabItemSelectedEvent(this.tabItemDriver, this);
            }
            else if (RestartHelper.Item == 0)
            {
                // DownloadAllCommand takes a list of the window, the download view model and the
                // string "false", in that order.
                List<object> columnList = new List<object>();
                columnList.Add(mainWindow);
                columnList.Add(mainWindowViewModel.DownloadViewModel);
                columnList.Add("false");
                mainWindowViewModel.DownloadViewModel.DownloadAllCommand.ExecuteAction(columnList);
            }
            else if (RestartHelper.IsDriverUninstall)
            {
                RestartHelper.IsRestart = false;
                // Tools sub-tab 4 is selected before uninstall resumes, so the command runs with
                // its page already visible.
                tabTools.SelectedIndex = 4;
                mainWindowViewModel.ToolsView.RestartUninstall();

                mainWindowViewModel.ToolsView.ClickUninstallCommand.ExecuteAction(mainWindow);
            }
            else if (RestartHelper.IsDriverBackup)
            {
                RestartHelper.IsRestart = false;
                tabTools.SelectedIndex = 2;

                mainWindowViewModel.ToolsView.ClickBackupCommand.ExecuteAction(mainWindow);
            }
            else if (RestartHelper.IsDriverRestore)
            {
                RestartHelper.IsRestart = false;
                RestartHelper.IsDriverRestore = false;
                UIUtil.RasieTabItemSelectedEvent(this.tabItemRestore, this);
            }
            else if (RestartHelper.IsDriverInstall)
            {
                // ClickInstallCommand receives the window and one DriverViewModel, found by the
                // saved item numbers.
                List<object> columnList = new List<object>();
                columnList.Add(mainWindow);
                columnList.Add(GetDriverViewModelFromGolbal(mainWindowViewModel.DownloadViewModel,RestartHelper.ItemArray));

                mainWindowViewModel.DownloadViewModel.ClickInstallCommand.ExecuteAction(columnList);
            }
            else if (RestartHelper.IsRollback)
            {
                mainWindowViewModel.DownloadViewModel.RollbackDriverCommand.ExecuteAction(RestartHelper.Device_Instance_Path);
            }
            else if (RestartHelper.IsRollbackInHistory)
            {
                // The first slot is left null; the command reads the device instance path and the
                // update date recorded before the restart.
                List<object> columnList = new List<object>();
                columnList.Add(null);
                columnList.Add(RestartHelper.Device_Instance_Path);
                columnList.Add(RestartHelper.Updated_Date);

                mainWindowViewModel.DownloadViewModel.ClickRollbackDriverInHistoryCommand.ExecuteAction(columnList);
            }
            else if (RestartHelper.Is_Uninstall_Background)
            {
                List<object> columnList = new List<object>();
                columnList.Add(mainWindow);
                columnList.Add(RestartHelper.Uninstall_Device_Path);
                columnList.Add(RestartHelper.Uninstall_Device_Desc);
                mainWindowViewModel.ToolsView.ClickUninstallBackgroundCommand.ExecuteAction(columnList);
            }
            else if(RestartHelper.IsScheduleAction)
            {
                RestartHelper.IsRestart = false;
                mainWindowViewModel.ChangeToSettingsScheduleCommand.ExecuteAction(this);
            }
        }

        /// <summary>
        /// Collects the rows whose Number is in RestartHelper.ItemArray from the missing, new and
        /// unplugged lists, each sorted by Number, and returns the first. With ItemArray {7, 3},
        /// where 3 is in the new list and 7 in the missing list, it returns 7, because the missing
        /// list is added first. At least one row must match, or indexing [0] throws.
        /// </summary>
        private DriverViewModel GetDriverViewModelFromGolbal(DownloadViewModel downloadViewModel, int[] itemList)
        {
            RestartHelper.IsRestart = false;
            //见scanviewmodel
            downloadViewModel.MissDeviceListViewModel.IsSelected = false;
            downloadViewModel.NewDeviceListViewModel.IsSelected = false;

            List<DriverViewModel> driverList = new List<DriverViewModel>();

            driverList.AddRange(downloadViewModel.MissDeviceListViewModel.DriverViewModelList.Where(d => RestartHelper.ItemArray.Contains(d.Number)).OrderBy(d => d.Number));
            driverList.AddRange(downloadViewModel.NewDeviceListViewModel.DriverViewModelList.Where(d => RestartHelper.ItemArray.Contains(d.Number)).OrderBy(d => d.Number));
            driverList.AddRange(downloadViewModel.UnplugedDeviceListViewModel.DriverViewModelList.Where(d => RestartHelper.ItemArray.Contains(d.Number)).OrderBy(d => d.Number));

            return driverList[0];
        }


        #region 初始化数据
        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            try
            {
                // A failure to create the drivers folder is shown in a message box, but start-up
                // goes on with the rest of InitData.
                CreateDriversFolder();
            }
            catch (Exception ex)
            {
                CMessageBox.ShowDecorator(ex.Message, "InitError", CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, this, busyDecorator);
            }

            //获取包含“.”符号的版本 卡需求5.1测试版本不是数字，会变为0，所以要加上备注
            Settings.GetInstance().Driver_Easy_Version = UIUtil.GetFormatVersionForStartup();
            UIUtil.SetAlignment();
            // The download list is loaded from disk before the view model is built, and its
            // IgnoreListCleared event reloads the scan and download views whenever the ignore list
            // is emptied.
            DownloadList downloadList = DownloadList.GetInstance();
            downloadList.Init();
            downloadList.IgnoreListCleared += new EventHandler(downloadList_IgnoreListCleared);

            //第一个页面是Scanning
            tabMain.SelectedIndex = 0;
            //创建主页view model
            mainWindowViewModel = new MainWindowViewModel();
            //窗体参数赋值
            mainWindowViewModel.windowOwner = this;
            // The back-references are set before DataContext is assigned, so bindings that fire on
            // assignment see a fully wired view model.
            mainWindowViewModel.ToolsView.mainWindow = this;
            mainWindowViewModel.ToolsView.MainVM = mainWindowViewModel;
            DataContext = mainWindowViewModel;
        }
        #endregion

        private void ConstructTabClick()
        {
            // Attaches the shared scroll behaviour from CommonHelper to every named grid, tree and
            // expander that holds scrollable content.
            CommonHelper.UseTheScrollViewerScrolling(grid_Hardware);
            CommonHelper.UseTheScrollViewerScrolling(gridCategory);
            CommonHelper.UseTheScrollViewerScrolling(gridAction);
            CommonHelper.UseTheScrollViewerScrolling(gridFix);
            CommonHelper.UseTheScrollViewerScrolling(grid_RestoreSimple);
            CommonHelper.UseTheScrollViewerScrolling(tvSimpleDriver);
            CommonHelper.UseTheScrollViewerScrolling(tvSimpleHardWare);
            CommonHelper.UseTheScrollViewerScrolling(tvSimpleLast);
            CommonHelper.UseTheScrollViewerScrolling(expanderSettingsSchedule);
        }

		#region 启动时检查是否有新版本

		/// <summary>
		/// 检查更新
		/// </summary>
		private void CheckForVersion()
		{
            // A BackgroundWorker keeps the network request, which can take up to the 3-second
            // timeout, off the UI thread; RunWorkerCompleted comes back on the thread that started
            // it.
            BackgroundWorker versionWorker = new BackgroundWorker();
            versionWorker.WorkerReportsProgress = true;
            versionWorker.DoWork += new DoWorkEventHandler(versionWorker_DoWork);
            versionWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(versionWorker_RunWorkerCompleted);
            versionWorker.RunWorkerAsync();
		}

		private void versionWorker_DoWork(object sender, DoWorkEventArgs e)
		{

            // The server is expected to answer with the newest version on the first line and free
            // hint text on the rest.
            string versionUrl = DeUrlManager.VERSION_SERVER_URL;
            
			HttpWebRequest webRequest;
			try
			{
				webRequest = (HttpWebRequest)WebRequest.Create(versionUrl);
				webRequest.KeepAlive = false;
				webRequest.UserAgent = About.GetAgentString();
				webRequest.Timeout = 3000;
				webRequest.Method = "GET";
			}
			catch (Exception)
			{
				// If the request can't be built, the result stays null and the completed handler
				// does nothing.
				e.Result = null;
				return;
			}

			//如果是手动的代理设置
			if (!Settings.GetInstance().UseDefaultProxy)
			{
				try
				{
                    webRequest.Proxy = Settings.GetInstance().GetProxy();
				}
				catch (Exception)
				{
				}
			}

			string newestVersion = string.Empty;
			string hint = string.Empty;

			try
			{
				// Any network or read failure is swallowed and leaves newestVersion empty, which
				// both this method and the completed handler treat as "no update".
				StreamReader reader = new StreamReader(webRequest.GetResponse().GetResponseStream(), Encoding.UTF8);
				newestVersion = reader.ReadLine();
				hint = reader.ReadToEnd();
			}
			catch
			{

			}

            List<string> results =new List<string>();
            results.Add(newestVersion);
            results.Add(hint);

			// Results are a two-item list of version and hint. If the version is empty, the list
			// is returned as is, and the completed handler stops on the empty string.
			if (string.IsNullOrEmpty(newestVersion))
			{
				e.Result = results;
				return;
			}
			try
			{
				// The result is set only when the server version is strictly greater. Server
				// "5.6.0" against an assembly at "5.5.0" yields the list; an equal or lower
				// version leaves e.Result null. A malformed version string throws inside Version
				// and also gives null.
				Version newVersion = new Version(newestVersion);
                if (new Version(About.AssemblyVersion) < newVersion)
				{
					e.Result = results;
				}
			}
			catch (Exception)
			{
				e.Result = null;
			}
		}

		private void versionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Null covers every "no update" case from DoWork: a request that couldn't be built, a
			// version that isn't newer, or one that can't be parsed.
			if (e.Result == null)
			{
				return;
			}
            List<string> results = e.Result as List<string>;
			string newestVersion = results[0];
			string hint = results[1];

			if (string.IsNullOrEmpty(newestVersion))
			{
				return;
			}

			StringBuilder message = new StringBuilder();
			// The localized "ConfirmUpdate" text is a format string; slot 0 takes the product name
			// and slot 1 the new version.
			message.AppendFormat(DriverEasyWPF.Language.GetInstance().GetInfoByKey("ConfirmUpdate"), UIUtil.GetProductName(), newestVersion);
            CMessageBoxResult result =CMessageBox.ShowDecorator(message.ToString(), "Upgrade", CMessageBoxButton.YesNo,
                CMessageBoxImage.Information, CMessageBoxDefaultButton.Yes, this, busyDecorator);
            if (result.Equals(CMessageBoxResult.Yes))
            {
                // A licensed copy downloads and installs in place; an unlicensed one is sent to a
                // web page whose URL ends with the current assembly version.
                if (mainWindowViewModel.License.Valid)
                {
                    SystemUpdateWindow window = new SystemUpdateWindow(newestVersion, hint);
                    mainWindowViewModel.OpenWindowsByDecorator(window,this);
                    if (window.downloadCompleted)
                    {
                        string path = null;
                        RegistryKey root = Registry.LocalMachine;
                        // The install folder is read from the product's uninstall entry under
                        // HKLM; without that entry, the installer runs with no target folder.
                        root = root.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\DriverEasy_is1\\");
                        if (root != null)
                        {
                            // Quotes are stripped because the path is wrapped in quotes again
                            // inside the /dir argument, and doubled quotes would break the command
                            // line.
                            path = root.GetValue("InstallLocation").ToString().Replace("\"", string.Empty);
                        }
                        Process process = new Process();
                        process.StartInfo.FileName = window.systemWindowViewModel.localFilePath;
                        if (!string.IsNullOrEmpty(path))
                        {
                            // These switches run the downloaded installer silently with no message
                            // boxes, into the existing install folder.
                            process.StartInfo.Arguments = "/verysilent /suppressmsgboxes /dir=\"" + path + "\"";
                        }
                        else
                        {
                            process.StartInfo.Arguments = "/verysilent /suppressmsgboxes";
                        }
                        process.Start();
                    }
                }
                else
                {
                    Version v = new Version(About.AssemblyVersion);
                    UIUtil.open_web_page_with_language(DeUrlManager.POST_UPDATE_URL + v.ToString());
                }
                // The window closes after any Yes answer, even when the download didn't finish.
                Close();
            }
		}
		#endregion

        /// <summary>
        /// 忽略掉列表中的驱动发生变化
        /// </summary>
        void downloadList_IgnoreListCleared(object sender, EventArgs e)
        {
            // Clearing the ignore list can make drivers reappear, so the scan summary, the
            // download lists and the up-to-date list are all reloaded from the saved data.
            mainWindowViewModel.ScanViewModel.GetScanInfo();
            mainWindowViewModel.DownloadViewModel.LoadDataFromDriversFile();
            //企业版使用到这个方法，那么主页重新扫描之后UpToDate当前tab就会被刷新。
            mainWindowViewModel.DownloadViewModel.LoadUptoDateDevcies();
        }
        #region 相关按钮方法

        /// <summary>
        /// 创建drivers文件夹
        /// </summary>
        private void CreateDriversFolder()
        {
            // The folder sits beside the product under About.GetProductPath(); an existing folder
            // is left alone.
            string driversPath = Path.Combine(About.GetProductPath(), "drivers");
            if (!Directory.Exists(driversPath))
            {
                Directory.CreateDirectory(driversPath);
            }
        }

        /// <summary>
        /// 窗体边界点击拖动效果
        /// </summary>
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove moves the window while the left button stays down; it is called only from
			// this left-button handler, where that holds.
			base.OnMouseLeftButtonDown(e);
			this.DragMove();
		}

		/// <summary>
		/// 主界面tab 切换
		/// </summary>
		private void tabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged is a routed event that also bubbles up from list and combo
			// selectors inside the tabs; events whose original source isn't a TabControl are
			// ignored so they don't look like tab switches.
			if (!(e.OriginalSource is TabControl))
			{
				return;
			}
			int index = (sender as TabControl).SelectedIndex;
			//downloading
			if (index.Equals(1))
			{
                DownloadList downloadList = DownloadList.GetInstance();
                //刷新上次Auto Scan的数据
                if (downloadList.IsEmpty() && mainWindowViewModel.ScanViewModel.ScanInfoDetail.HasNtordeVik == null)
                {
                    //上次驱动全部更新完之后，就会跳转到download界面。但是如果type 1 download里面无任何数据的情况下
                    //不能调用loaddatafromdriver。否则会导致download界面里面显示一个按钮，然后download自动跳到当前页面
                    if (triggerTabClickCount != 0 && !isScaningFinished)
                    {
                        //downloading页面没有任何数据，这种情况不可能存在。scanresult只有false和null两种情况。如果是false，就会自动跳转到downloading
                        //如果是null，就不会进入到这个if中来了。因为scanviewmodel.scaninfodetail.hasntordevik其实就是scanresult.NtordeVikList!=null;
                        mainWindowViewModel.DownloadViewModel.IsScanCongratulation = true;
                    }
                    else
                    {
                        ChangeToScanning();
                    }

                }
                else
                {
                    //刷新UI上面的数量
                    mainWindowViewModel.ScanViewModel.GetScanInfo();
                    mainWindowViewModel.DownloadViewModel.LoadDataFromDriversFile();
                    mainWindowViewModel.DownloadViewModel.LoadUptoDateDevcies();
                }

                // Counts and the list file are saved on every visit to this tab.
                SaveScanResult();
                //编辑了ignore。或者忽略某个Driver，需要从__completed中删除
                if (downloadList.IsSaveAfterScan)
                {
                    ResetCompletedDriverList();
                }
                downloadList.IsSaveAfterScan = false;

                
			}
            //更新界面的UI上面的数量
            if (index.Equals(0) && isWindowLoadedExcute)
            {
                mainWindowViewModel.ScanViewModel.GetScanInfo();
            }
			//当前打开是Tools界面。需要定位到Backup主页面
			if (index.Equals(3))
			{
                //菜单Grid可见
                this.tabTools.Visibility = Visibility.Visible;
                // ApplyTemplate forces the template to build, so FindName can return its "tt"
                // transform before the first layout pass. The panel then slides in from X = 170 to
                // 0 over 500 ms, and Tools sub-tab 2 is selected, which tabTools_SelectionChanged
                // treats as the backup page.
                this.tabTools.ApplyTemplate();
                TranslateTransform tt = this.tabTools.Template.FindName("tt", this.tabTools) as TranslateTransform;
                DoubleAnimation animation = new DoubleAnimation();
                animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
                animation.From = 170;
                animation.To = 0;
                tt.BeginAnimation(TranslateTransform.XProperty, animation);
				this.tabTools.SelectedIndex = 2;
			}
		}

        #region Hardware
        private void tabItemHaredware_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on child elements of a tab item are ignored, and clicking the tab that is
            // already selected does nothing.
            if (!(e.Source is TabItem))
            {
                return;
            }
            TabItem ti = e.Source as TabItem;
            if (ti.IsSelected)
            {
                return;
            }
            // Before Loaded has run, the click is swallowed without counting, because e.Handled is
            // set below either way.
            if (isWindowLoadedExcute)
            {
                // The counter is static and only ever grows, so GetHardwareInfo loads data on the
                // first counted click only; later clicks just reopen the panel.
                triggerHardwareInfoClickCount++;
                if (this.GetHardwareInfo())
                {
                    // Because e.Handled stops the default selection, the tab is selected by hand,
                    // and only when GetHardwareInfo returns true, meaning the process already runs
                    // as administrator.
                    ti.IsSelected = true;//手动设定选中项。如果不设定，ti的内容不会显示；由于禁用了触发器...需要手动查找子控件tabHardwareInfo。
                    this.tabHardwareInfo.Visibility = Visibility.Visible;
                    this.tabHardwareInfo.ApplyTemplate();
                    // The same slide-in as the Tools panel: X goes from 170 to 0 in 500 ms, then
                    // sub-tab 2 is selected.
                    TranslateTransform tt = this.tabHardwareInfo.Template.FindName("tt", this.tabHardwareInfo) as TranslateTransform;
                    DoubleAnimation animation = new DoubleAnimation();
                    animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
                    animation.From = 170;
                    animation.To = 0;
                    tt.BeginAnimation(TranslateTransform.XProperty, animation);
                    this.tabHardwareInfo.SelectedIndex = 2;

                }
            }
            e.Handled = true;
        }
        #endregion

		#region Backup Restore
		/// <summary>
		/// Tools界面切换
		/// </summary>
		private void tabTools_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Bubbled events from inner selectors are marked handled here so they don't also reach
			// tabMain_SelectionChanged as if the main tabs had changed.
			if (!(e.OriginalSource is TabControl))
			{
                e.Handled = true;
				return;
			}
			int index = (sender as TabControl).SelectedIndex;

			//当前打开是Tools界面
			if (index.Equals(1))
			{
                Grid grid = this.tabTools.Template.FindName("menuGrid", this.tabTools) as Grid;
                TranslateTransform tt = this.tabTools.Template.FindName("tt", this.tabTools) as TranslateTransform;
                DoubleAnimation animation = new DoubleAnimation();
                animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
                animation.From = 0;
                animation.To = 170;
                animation.Completed += (object senderAnimation, EventArgs eArgs) =>
                {
                    this.tabTools.Visibility = Visibility.Collapsed;
                };
                tt.BeginAnimation(TranslateTransform.XProperty, animation);

                tabMain.SelectedIndex = 0;
			}
			//当前打开是Backup界面
			if (index.Equals(2))
			{
                // Backup and restore share one device tree; IsDriverBackup tells the Tools view
                // model which mode it shows. The tree is rebuilt from ToolsDeviceManager on every
                // switch.
                ToolsViewModel.currentlySelectedItem = new DriversViewModel();
                mainWindowViewModel.ToolsView.IsDriverBackup = true;
				mainWindowViewModel.ToolsView.UpdateDevice(ToolsDeviceManager.GetDeviceTree());
			}
			//当前打开是Restore界面
			if (index.Equals(4))
			{
                ToolsViewModel.currentlySelectedItem = new DriversViewModel();
                mainWindowViewModel.ToolsView.IsDriverBackup = false;
				mainWindowViewModel.ToolsView.UpdateDevice(ToolsDeviceManager.GetDeviceTree());
			}
            //当前打开是warranty界面
			if (index.Equals(5))
			{
                // Here the selected item is reset and the page goes back to "FirstPage", but the
                // device tree isn't reloaded.
                ToolsViewModel.currentlySelectedItem = new DriversViewModel();
                mainWindowViewModel.ToolsView.CurrentPage = "FirstPage";
			}
		}


        /// <summary>
        /// 恢复按钮点击时触发，判断是否具有管理员权限
        /// </summary>
		private void tabItemRestore_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!(e.Source is TabItem))
			{
				return;
			}
			TabItem ti = e.Source as TabItem;
			if (ti.IsSelected)
			{
				return;
			}
			// Restore needs administrator rights. With them, the restore page is reset to its
			// first step and the tab is selected by hand. Without them, the app restarts elevated
			// with the argument "true Restore", and the tab stays unselected.
			if (CommonHelper.IsAdministrator())
			{
				ToolsViewModel.currentlySelectedItem = new DriversViewModel();
                mainWindowViewModel.ToolsView.IsDriverBackup = false;
				mainWindowViewModel.ToolsView.CurrentRestorePage = Models.RestorePageType.FirstPage;
                ti.IsSelected = true;
			}
			else
			{
                string obj = "true Restore";
                UIUtil.AdministratorRestart(this.mainWindow, this.mainWindow.busyDecorator, obj, this.mainWindow.DataContext as MainWindowViewModel);
			}
			// The click is always marked handled, so the tab never changes through default
			// handling, only through the branch above.
			e.Handled = true;
		}
		#endregion
        #region 硬件点击

        /// <summary>
        /// 主界面tab 切换
        /// </summary>
        private void tabHardwareInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(e.OriginalSource is TabControl))
            {
                e.Handled = true;
                return;
            }
            int index = (sender as TabControl).SelectedIndex;   
            // Sub-tab 1 of the hardware panel works as the way back: it mirrors the Tools
            // slide-out, collapses the panel when the animation ends, and returns to the scan
            // page.
            if (index.Equals(1))
            {
                Grid grid = this.tabHardwareInfo.Template.FindName("menuGrid", this.tabHardwareInfo) as Grid;
                TranslateTransform tt = this.tabHardwareInfo.Template.FindName("tt", this.tabHardwareInfo) as TranslateTransform;
                DoubleAnimation animation = new DoubleAnimation();
                animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
                animation.From = 0;
                animation.To = 170;
                animation.Completed += (object senderAnimation, EventArgs eArgs) =>
                {
                    this.tabHardwareInfo.Visibility = Visibility.Collapsed;
                };
                tt.BeginAnimation(TranslateTransform.XProperty, animation);
                tabMain.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 第一次软件重启，以管理员权限重启时，获取硬件信息
        /// </summary>
        private bool GetHardwareInfo()
        {
            // Returns false only when an elevated restart was requested, with the argument "true
            // true"; the caller then leaves the tab unselected.
            bool isProcessed = true;
            if (!CommonHelper.IsAdministrator())
            {
                string obj = "true true";
                UIUtil.AdministratorRestart(this, busyDecorator, obj, mainWindowViewModel);
                isProcessed = false;
                return isProcessed;
            }
            else
            {
                // Data is loaded only on the first counted click. The work runs behind a waiting
                // window, and the completion handler closes it and clears the busy overlay.
                if (triggerHardwareInfoClickCount == 1)
                {
                    mainWindowViewModel.WaitingWindow = new WaitingWindow();
                    WaitingWindowHelper waitHepler = new WaitingWindowHelper();
                    waitHepler.DoWorkWhenWaiting += hardwareInfoWorker_DoWork;
                    waitHepler.RunWorkCompleted += hardwareInfoWorker_RunWorkComplete;
                    waitHepler.OpenWaitingWindows(mainWindowViewModel.WaitingWindow, this, busyDecorator);
                }
            }
            return isProcessed;
        }

        /// <summary>
        /// 第一次软件重启，以管理员权限重启时，获取硬件信息
        /// </summary>
        private void hardwareInfoWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs as the waiting helper's work step; the command is executed with a null
            // parameter.
            mainWindowViewModel.ClickHardwareInfoCommand.ExecuteAction(null);
        }

        /// <summary>
        /// 第一次软件重启，以管理员权限重启时，获取硬件信息
        /// </summary>
        private void hardwareInfoWorker_RunWorkComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both the waiting window and the busy overlay must be reset here, or the main window
            // stays dimmed.
            mainWindowViewModel.WaitingWindow.Close();
            busyDecorator.IsBusy = false;
        }
        #endregion
        /// <summary>
        /// 设置界面进入到Scanning界面
        /// </summary>
        public void ChangeToScanning()
        {
            // The scan tab is selected first, then a Click is raised on the scan button, so a
            // programmatic scan takes the same path as a user click, including the click counter
            // and the analytics event.
            tabMain.SelectedIndex = 0;
            btn_scan.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }


        /// <summary>
        /// 隐藏Scanning 界面
        /// </summary>
        public void HideScanningPage()
        {
            // Hides the scanning page and shows both the home grid and the start-up dialog grid,
            // the reverse of what btn_scan_Click does.
            grid_scanning.Visibility = Visibility.Hidden;
            grid_home.Visibility = Visibility.Visible;
            grid_ManualDialogWhenStartUp.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 使用苹果风格显示子界面
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        public bool? OpenWindowsByDecorator(Window window, Window owner)
        {
            // The overlay stays busy for as long as the modal dialog is open. A null owner falls
            // back to this window, and the result is the dialog's own return value.
            busyDecorator.IsBusy = true;
            window.Owner = owner == null ? this : owner;
            window.ShowInTaskbar = false;
            bool? a = null;
            // WindowGA windows are shown through show_dialog_with_ga, the method their class
            // provides; every other window uses ShowDialog.
            if (window is Utils.Controllers.GoogleAnalytics.WindowGA)
            {
                //WindowGA需要通过自身的方法显示对话框
                a = (window as Utils.Controllers.GoogleAnalytics.WindowGA).show_dialog_with_ga();
            }
            else
            {
                a = window.ShowDialog();
            }
            busyDecorator.IsBusy = false;
            return a;
        }

        
        /// <summary>
        /// 重置进度条
        /// </summary>
        public void ResetProgressBar()
        {
            // Called before each scan so the bar starts from 0.
            mainWindowViewModel.CurPersent = 0;
        }
        #endregion

        #region clickbutton

        private void btn_more_main_page_Click(object sender, RoutedEventArgs e)
        {
            Popup_main.IsOpen = true;
        }

        /// <summary>
        /// The "More" button of a download row (DriverTemplate: a DriverViewModel, UptoDateTemplate: a Device), run before
        /// its Command, ClickDetailCommand, opens the button's menu, so that "Roll back" reads a fresh Can_Rollback:
        /// Click_More_Command takes [LocationOfReg, the row, "Missing" for a row of the missing list]. LocationOfReg is a
        /// field, which a binding can't read, so the menu gets it as its Tag for RollbackDriverCommand; a menu opened
        /// from code has no PlacementTarget, so it gets the button, through which its items read the row.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            DownloadViewModel downloadViewModel = mainWindowViewModel.DownloadViewModel;
            DriverViewModel driverVM = button.DataContext as DriverViewModel;
            // For a driver row, the registry location comes from the first driver's matched
            // device; any other row is cast to Device, so a row of another type would throw here.
            string locationOfReg = driverVM != null ? driverVM.DriverFile.Drivers[0].MatchedDevice.LocationOfReg : ((Device)button.DataContext).LocationOfReg;
            // Contains is false for a Device row, where driverVM is null, so only missing-list
            // driver rows send "Missing".
            string missing = downloadViewModel.MissDeviceListViewModel.DriverViewModelList.Contains(driverVM) ? "Missing" : null;
            downloadViewModel.Click_More_Command.ExecuteAction(new List<object> { locationOfReg, button.DataContext, missing });
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Tag = locationOfReg;
        }

        // 关闭窗口
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Counts and the download list are saved before closing, the same work done on session
            // end and on each visit to the download tab.
            SaveScanResult();
            this.Close();
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {        
            WindowState = WindowState.Minimized;           
        }

        /// <summary>
        /// 重置completed的list
        /// </summary>
        public void ResetCompletedDriverList()
        {
            //出现需求：在completed页面上面uninstall一个driver之后。再次返回到main主页面如果执行重新扫描的话。
            //会出现在completed页面无法出现之前的数据，需求如下。
            this.mainWindowViewModel.DownloadViewModel.CompletedDriverViewModel.DriverViewModelList.Clear();
            // Besides emptying the completed list, this hides the completed section and calls
            // ChangeShowInCompleted on the download list, so the saved data matches what is shown.
            mainWindowViewModel.DownloadViewModel.CompletedDriverViewModel.NeedShow = false;
            DownloadList.GetInstance().ChangeShowInCompleted();
        }

        /// <summary>
        /// 点击“开始扫描”
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_scan_Click(object sender, RoutedEventArgs e)
        {
            //该功能用来判断是不是第一次点击“开始扫描”对应的按钮
            triggerTabClickCount++;
            //准备进入性扫描的界面，清空进度条数量
            ResetProgressBar();
            //显示扫描的界面
            grid_scanning.Visibility = Visibility.Visible;
            //停掉客户端其他层面上的显示
            grid_ManualDialogWhenStartUp.Visibility = Visibility.Hidden;
            // The start-up dialog and home grids are hidden while scanning; HideScanningPage shows
            // them again when the scan finishes or stops.
            grid_home.Visibility = Visibility.Hidden;

            GoogleAnalytics.ScreenAnalytics(
                UIUtil.GetFormatVersionForStartup(),
                "scanning_page");

            StartScan();
        }

        /// <summary>
        /// 开始扫描
        /// </summary>
        private void StartScan()
        {
            // The result is cleared before a new scan, so ScanResultHandler can only read the
            // result this scan produces.
            scanResult = null;
            //检查更新Query
            QueryNtordeVikBuilder builder = new QueryNtordeVikBuilder();
            builder.SetUploadHardwareInfo(Settings.GetInstance().UploadHardwareInfo);
            // The scan query carries the app version, product type, licence key, machine id,
            // serial number and upload settings, along with the hardware-info upload choice.
            builder.SetClientVersion(About.AssemblyVersion, About.AssemblyProduct, About.GetProductType(), License.GetInstance().MCKey, RegisterManager.GetMachineId(),RegisterManager.serial_number, ServerConfig.GetInstance().UploadUserDriver);

            // A new ScanManager is built for every scan and subscribed to before StartScan is
            // called, so neither event can fire before a handler is attached.
            scanManager = new ScanManager(ScanServerUrl, builder);
            scanManager.DetectDeviceFinished += new DetectDeviceFinishEventHandler(scanManager_DetectDeviceFinished);
            scanManager.ScanCompeleted += new ScanCompeletedEventHandler(scanManager_ScanCompeleted);
            scanManager.StartScan();
        }

        private void scanManager_DetectDeviceFinished(object sender, DetectDeviceFinishEventArgs e)
        {
            // Fires once the local device count and device classes are known. The handler animates
            // progress over them, the view scrolls to the top, and the stop button is shown.
            scanningHandler = new ScanningHandler(mainWindowViewModel,e.DeviceCount, e.ClassList);
            scanningHandler.ShowProgressCompleted += new EventHandler(scanningHandler_ShowProgressCompleted);
            scanningHandler.Scanning();
            this.scrollViewerScanning.ScrollToTop();
            mainWindowViewModel.CanShowStopButton = true;
        }

        private void scanManager_ScanCompeleted(object sender, ScanCompeletedEventArgs e)
        {
            // The result is stored before the progress animation is stopped, because stopping
            // leads to ShowProgressCompleted, which reads scanResult at once.
            scanResult = e.Result;
            scanningHandler.Stop();
        }

        private void scanningHandler_ShowProgressCompleted(object sender, EventArgs e)
        {
            // Runs when the progress animation ends. The result is handled first, which may switch
            // to the download tab, and then the scanning page is hidden.
            ScanResultHandler();
            HideScanningPage();
        }

        /// <summary>
        /// 处理扫描结果
        /// </summary>
        private void ScanResultHandler()
        {
            // A result without an exception is merged into the download list. Ignored entries are
            // removed first, so Update never re-adds a driver the user chose to ignore.
            if (scanResult.Exception == null)
            {
                DownloadList list = DownloadList.GetInstance();

                list.RemoveIgnoredNtordeVik(scanResult.NtordeVikList);

                list.Update(scanResult);
                // IsSaveAfterScan tells the next visit to the download tab to clear the completed
                // list once.
                list.IsSaveAfterScan = true;

                //要求获得到下载列表后立刻调用
                if (!File.Exists(list.GetDownloadListFile()))
                {
                    GoogleAnalytics.EventAnalytics(
                        UIUtil.GetFormatVersionForStartup(),
                        "update_page",
                        "result",
                        "scan_result",
                        scanResult.Report.UpdateDriverNum, 
                        true);
                    GoogleAnalytics.EventAnalytics(     
                        UIUtil.GetFormatVersionForStartup(),
                        "update_page",
                        "device_count",
                        "scan_device_count",
                        scanResult.Report.DeviceTotal, 
                        false);
                    GoogleAnalytics.EventAnalytics(
                        UIUtil.GetFormatVersionForStartup(),
                        "update_page",
                        "scan_result",
                        "missing_count",
                        this.mainWindowViewModel.DownloadViewModel.MissDeviceListViewModel.DeviceCount, 
                        false);
                    GoogleAnalytics.EventAnalytics(     
                        UIUtil.GetFormatVersionForStartup(),
                        "update_page",
                        "scan_result",
                        "outdated_count",
                        this.mainWindowViewModel.DownloadViewModel.NewDeviceListViewModel.DeviceCount, 
                        false);
                    GoogleAnalytics.EventAnalytics(     
                        UIUtil.GetFormatVersionForStartup(),
                        "update_page",
                        "scan_result",
                        "unplugged_count",
                        this.mainWindowViewModel.DownloadViewModel.UnplugedDeviceListViewModel.DeviceCount, 
                        false);
                }
                else
                {
                    GoogleAnalytics.EventAnalytics(
                        UIUtil.GetFormatVersionForStartup(),
                        "update_page",
                        "result",
                        "scan_result",
                        scanResult.Report.UpdateDriverNum, 
                        false);
                    GoogleAnalytics.EventAnalytics(
                        UIUtil.GetFormatVersionForStartup(),
                        "update_page",
                        "device_count",
                        "scan_device_count",
                        scanResult.Report.DeviceTotal, 
                        false);
                }
                // Switching to tab 1 runs tabMain_SelectionChanged, which reloads the lists, saves
                // the counts and clears the completed list again, since IsSaveAfterScan was just
                // set.
                ResetCompletedDriverList();
                //进入到扫描完成界面
                tabMain.SelectedIndex = 1;
            }
            else
            {
                // On failure the flag is set, so a later visit to an empty download tab starts a
                // new scan instead of showing the congratulation view.
                isScaningFinished = true;
                HideScanningPage();
                //显示扫描异常时的原因
                string excep = scanResult.Exception.Message;
                GoogleAnalytics.ExceptionActiontAnalytics(
                    UIUtil.GetFormatVersionForStartup(),
                    "exception_scan",
                    excep, 
                    "scan_exception",
                    "exception_scan_page");
                int iEx = Marshal.GetExceptionCode();
                string eType = scanResult.Exception.GetType().ToString();

                // The failed result is stored on the view model before the message box opens; the
                // box offers Help and OK, with Help as the default.
                mainWindowViewModel.ScanResult = scanResult;
                CMessageBox.ShowDecorator(mainWindowViewModel.Language.GetInfoByKey("ErrorDuringScanning") + "\n\n" + mainWindowViewModel.Language.GetInfoByKey("ExceptionDetail") + excep, "ScanProblem", CMessageBoxButton.HelpOK, CMessageBoxImage.Error, CMessageBoxDefaultButton.Help, this, busyDecorator);
            }
        }

        /// <summary>
        /// 保存scanning的数据到scanResult
        /// </summary>
        public void SaveScanResult()
        {
            // Despite its name, this saves the counts and the download-list file through the view
            // model, then reloads the up-to-date list.
            mainWindowViewModel.RefreshDriverCountAndSaveFile();
            //企业版使用到这个方法，那么主页重新扫描之后UpToDate当前tab就会被刷新。
            mainWindowViewModel.DownloadViewModel.LoadUptoDateDevcies();
        }

        private void FileShowTextBox_PreviewDragEnter(object sender, DragEventArgs e)
        {
            bool isvalidate = true;
            // Each dropped path must be a folder or an existing file with the extension ".zip".
            // The check is case-sensitive, so "backup.ZIP" is refused, and one bad path rejects
            // the whole drop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                string[] DropFileName = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                foreach (string path in DropFileName)
                {
                    if (Directory.Exists(path))
                    {
                        continue;
                    }
                    else
                    {
                        if (File.Exists(path))
                        {
                            FileInfo fi = new FileInfo(path);
                            if (fi.Extension == ".zip")
                            {
                                continue;
                            }
                            else
                            {
                                isvalidate = false;
                                break;
                            }
                        }
                        else
                        {
                            isvalidate = false;
                            break;
                        }
                    }
                }
            }

            if (isvalidate)
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            // The drag is marked handled so the text box's own drag handling doesn't override the
            // effect chosen here.
            e.Handled = true;

        }

        /// <summary>
        /// A backup dropped on the restore page is loaded as if it had been browsed to.
        /// </summary>
        private void FileShowTextBox_Drop(object sender, DragEventArgs e)
        {
            string[] paths = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            // Only the first dropped path is passed to LoadRestoreFile; any others are ignored.
            if (paths != null && paths.Length > 0)
            {
                mainWindowViewModel.ToolsView.LoadRestoreFile(paths[0]);
            }
        }

        /// <summary>
        /// 窗体激活时刷新扫描信息
        /// </summary>
        private void mainWindow_Activated(object sender, EventArgs e)
        {
            //当前选中的是首页scaning的tab页面的时候，窗体触发激活。那么调加scaninfodetail。
            //没有再调用刷新download和uptodate按钮，因为该激活事件只是窗体触发的渠道，真实数据的改变触发是因为scanviewmodel.getscaninfo
            //导致的
            if (tabMain.SelectedIndex == 0)
            {
                mainWindowViewModel.ScanViewModel.GetScanInfo();
            }
        }

        /// <summary>
        /// 停止Scanning
        /// </summary>
        private void btn_stop_scanning_Click(object sender, RoutedEventArgs e)
        {
            //所有的停止function执行要在进入到首页之前，触发scanning调用getscaninfo之前。
            //停止正在运行的driver的获取
            this.scanningHandler.StopScanning();
            //终止scanmanager发送请求
            this.scanManager.StopScanning();
            // Both stop calls run before the scanning page is hidden: the handler first, then the
            // manager. That way no further progress or result updates land after the home page is
            // back, and the stop button is hidden again.
            HideScanningPage();
            mainWindowViewModel.CanShowStopButton = false;
        }

        /// <summary>
        /// 非文本框中的按键不做处理
        /// </summary>
        private void mainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //模拟toombox里面的事件触发，当点击Escape。并且当前获取不能从textbox上面获取输入。不能有输入焦点。因为tb有wm输入提示字段
            if (!(e.OriginalSource is TextBox))
            {
                // PreviewKeyDown tunnels from the window down to the focused element. Marking it
                // handled for any source except a TextBox keeps keys such as Escape from reaching
                // other controls, while text boxes still get their input.
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Set to true at the end of Window_Loaded's set-up and never reset. Until then, the
        /// main-tab refresh and hardware-tab clicks are skipped because the view model may not be
        /// ready.
        /// </summary>
        private bool isWindowLoadedExcute = false;
    }
}
