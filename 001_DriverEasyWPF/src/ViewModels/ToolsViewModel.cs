using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Belrario.Driver.Backup.Encryption;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Tools.Common;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Views;
using Microsoft.Win32;

namespace DriverEasyWPF.ViewModels
{
    /// <summary>
    /// The Tools tabs: the tree of installed drivers on the backup, restore and uninstall pages, the
    /// backup of the checked drivers, their restore from a backup, the uninstall of the selected one,
    /// and the download of a driver for an unplugged device. Backup, restore and uninstall are for a
    /// valid licence only; restore and uninstall run in the install helper beside the program.
    /// </summary>
    public class ToolsViewModel : NotificationObject
    {
        /// <summary>
        /// The tree node last selected; its driver is the one the uninstall removes.
        /// </summary>
        public static DriversViewModel currentlySelectedItem = new DriversViewModel();

        private string currentPage;
        private RestorePageType currentRestorePage;
        private bool isDriverBackup;
        private List<DriversViewModel> deviceTree = new List<DriversViewModel>();
        private string restoreFile;
        /// <summary>
        /// The driver nodes whose INF the chosen backup holds, with that INF's path in the extracted backup.
        /// </summary>
        private Dictionary<DriversViewModel, string> restoreInfs = new Dictionary<DriversViewModel, string>();

        public MainWindowViewModel MainVM { get; set; }

        public MainWindow mainWindow { get; set; }

        public string CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; RaisePropertyChanged("CurrentPage"); }
        }

        public RestorePageType CurrentRestorePage
        {
            get { return currentRestorePage; }
            set { currentRestorePage = value; RaisePropertyChanged("CurrentRestorePage"); }
        }

        /// <summary>
        /// True on the backup page, false on the uninstall page.
        /// </summary>
        public bool IsDriverBackup
        {
            get { return isDriverBackup; }
            set { isDriverBackup = value; RaisePropertyChanged("IsDriverBackup"); }
        }

        /// <summary>
        /// One node per device class, with a child per installed driver.
        /// </summary>
        public List<DriversViewModel> DeviceTree
        {
            get { return deviceTree; }
            set { deviceTree = value; RaisePropertyChanged("DeviceTree"); }
        }

        /// <summary>
        /// The backup archive (or folder) chosen on the restore page.
        /// </summary>
        public string RestoreFile
        {
            get { return restoreFile; }
            set { restoreFile = value; RaisePropertyChanged("RestoreFile"); }
        }

        /// <summary>
        /// The parameter is the MainWindow.
        /// </summary>
        public DelegateCommand ClickBackupCommand { get; set; }

        /// <summary>
        /// No parameter: asks for a backup archive and loads it.
        /// </summary>
        public DelegateCommand ClickBrowseRestoreCommand { get; set; }

        /// <summary>
        /// No parameter: restores the checked drivers from the loaded backup.
        /// </summary>
        public DelegateCommand ClickRestoreCommand { get; set; }

        /// <summary>
        /// The parameter is the MainWindow.
        /// </summary>
        public DelegateCommand ClickUninstallCommand { get; set; }

        /// <summary>
        /// The parameter is a list of [MainWindow, device instance path, device description].
        /// </summary>
        public DelegateCommand ClickUninstallBackgroundCommand { get; set; }

        /// <summary>
        /// The parameter is a list of [MainWindow, DriverViewModel].
        /// </summary>
        public DelegateCommand ClickDownloadCommand { get; set; }

        public ToolsViewModel()
        {
            ClickBackupCommand = new DelegateCommand();
            ClickBackupCommand.ExecuteAction = ClickBackup;
            ClickBrowseRestoreCommand = new DelegateCommand();
            ClickBrowseRestoreCommand.ExecuteAction = ClickBrowseRestore;
            ClickRestoreCommand = new DelegateCommand();
            ClickRestoreCommand.ExecuteAction = ClickRestore;
            ClickUninstallCommand = new DelegateCommand();
            ClickUninstallCommand.ExecuteAction = ClickUninstall;
            ClickUninstallBackgroundCommand = new DelegateCommand();
            ClickUninstallBackgroundCommand.ExecuteAction = ClickUninstallBackground;
            ClickDownloadCommand = new DelegateCommand();
            ClickDownloadCommand.ExecuteAction = ClickDownload;
        }

        /// <summary>
        /// Rebuilds the tree from the device classes. Drivers are numbered in order, so that an
        /// elevated restart can find the selected one again; on the backup page they start checked
        /// when the settings say so.
        /// </summary>
        public void UpdateDevice(IList<ToolsCategory> categories)
        {
            List<DriversViewModel> tree = new List<DriversViewModel>();
            bool isChecked = IsDriverBackup && Settings.GetInstance().IsBackupAutoSelectAll;
            int item = 1;
            foreach (ToolsCategory category in categories)
            {
                DriversViewModel categoryNode = new DriversViewModel(category.ClassFullName, null, category);
                foreach (ToolsDriver driver in category.DriverList)
                {
                    DriversViewModel driverNode = new DriversViewModel(driver.Description, null, driver);
                    driverNode.IsDriver = true;
                    driverNode.Item = item++;
                    categoryNode.CreateTreeWithChildre(driverNode, isChecked);
                }
                tree.Add(categoryNode);
            }
            DeviceTree = tree;
        }

        /// <summary>
        /// After an elevated restart for an uninstall, selects the driver numbered in the arguments.
        /// </summary>
        public void RestartUninstall()
        {
            DriversViewModel driverNode = DeviceTree.SelectMany(c => c.Children).FirstOrDefault(d => d.Item == RestartHelper.Item);
            if (driverNode != null)
            {
                driverNode.IsSelected = true;
            }
        }

        /// <summary>
        /// Backs up the checked drivers into the backup folder of the settings, in a
        /// BackupProgressWindow.
        /// </summary>
        private void ClickBackup(object parameter)
        {
            MainWindow window = parameter as MainWindow;
            if (!MainVM.is_pro_or_open_dialog(MainVM.License, MainVM.DialogViewModel, window, EntrancePageType.DriverBackup))
            {
                return;
            }
            Dictionary<string, List<ToolsDriver>> backupDrivers = new Dictionary<string, List<ToolsDriver>>();
            foreach (DriversViewModel categoryNode in DeviceTree)
            {
                List<ToolsDriver> drivers = categoryNode.Children.Where(d => d.IsChecked == true).Select(d => d.Data as ToolsDriver).ToList();
                if (drivers.Count > 0)
                {
                    backupDrivers[(categoryNode.Data as ToolsCategory).ClassGuid] = drivers;
                }
            }
            int total = backupDrivers.Values.Sum(d => d.Count);
            if (total == 0)
            {
                return;
            }
            BackupProgressWindow backupWindow = new BackupProgressWindow();
            BackupProgressViewModel backupViewModel = new BackupProgressViewModel(backupDrivers, Settings.GetInstance().BackupToPath, total);
            backupViewModel.BackupWindow = backupWindow;
            backupViewModel.OverrideCloseCommand();
            backupViewModel.BackupCompleted += delegate { backupWindow.Close(); };
            backupWindow.DataContext = backupViewModel;
            backupWindow.Loaded += delegate { backupViewModel.StartBackup(); };
            MainVM.OpenWindowsByDecorator(backupWindow, window);
        }

        /// <summary>
        /// Uninstalls the driver of the selected node, after an elevated restart when the program
        /// lacks administrator rights.
        /// </summary>
        private void ClickUninstall(object parameter)
        {
            MainWindow window = parameter as MainWindow;
            ToolsDriver driver = currentlySelectedItem.Data as ToolsDriver;
            if (driver == null || !MainVM.is_pro_or_open_dialog(MainVM.License, MainVM.DialogViewModel, window, EntrancePageType.DriverUninstall))
            {
                return;
            }
            if (!CommonHelper.IsAdministrator())
            {
                UIUtil.AdministratorRestart(window, window.busyDecorator, "true Uninstall " + currentlySelectedItem.Item, MainVM);
                return;
            }
            Uninstall(window, driver, currentlySelectedItem.Name);
            UpdateDevice(ToolsDeviceManager.GetDeviceTree());
        }

        /// <summary>
        /// Uninstalls the driver of the device at an instance path under Enum, after an elevated
        /// restart when the program lacks administrator rights.
        /// </summary>
        private void ClickUninstallBackground(object parameter)
        {
            List<object> parameters = parameter as List<object>;
            MainWindow window = parameters[0] as MainWindow;
            string devicePath = parameters[1] as string;
            string deviceDesc = parameters[2] as string;
            if (!MainVM.is_pro_or_open_dialog(MainVM.License, MainVM.DialogViewModel, window, EntrancePageType.DriverUninstall))
            {
                return;
            }
            if (!CommonHelper.IsAdministrator())
            {
                UIUtil.AdministratorRestart(window, window.busyDecorator, "true UninstallBackground " + devicePath + " \"" + deviceDesc + "\"", MainVM);
                return;
            }
            using (RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Enum\\" + devicePath))
            using (RegistryKey driverKey = deviceKey == null || deviceKey.GetValue("Driver") == null ? null : Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Control\\Class\\" + deviceKey.GetValue("Driver")))
            {
                if (driverKey == null)
                {
                    return;
                }
                ToolsDriver driver = new ToolsDriver(driverKey);
                driver.DeviceHardwareId = RegistryKeyHelper.GetMultiString(deviceKey, "HardwareID");
                driver.Category = ToolsCategory.Create(RegistryKeyHelper.GetString(deviceKey, "ClassGUID"));
                Uninstall(window, driver, deviceDesc);
            }
        }

        /// <summary>
        /// Uninstalls the driver from the device of its first hardware id in the install helper (action 3),
        /// then offers a restart when the helper asks for one.
        /// </summary>
        private void Uninstall(MainWindow window, ToolsDriver driver, string description)
        {
            RestoreUninstallResult result = RunDriverInstall("Uninstall", new XElement("Driver",
                new XElement("InfFileName", driver.InfFileObj.Name),
                new XElement("IsDisplay", IsDisplay(driver))), "3 \"" + driver.DeviceHardwareId[0] + "\"");
            if (Succeeded(window, result, "UninstallFailed", description) && result.NeedRestart)
            {
                OfferRestart(window, "MustRestartForUninstall");
            }
        }

        private void ClickBrowseRestore(object parameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "*.zip|*.zip";
            openFileDialog.InitialDirectory = Settings.GetInstance().BackupToPath;
            if (openFileDialog.ShowDialog() == true)
            {
                LoadRestoreFile(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Opens a backup that BackupProgressViewModel made, an archive (extracted into the temp folder)
        /// or its extracted folder, and checks each device of the tree whose driver's INF it holds.
        /// </summary>
        public void LoadRestoreFile(string path)
        {
            string root = path;
            if (File.Exists(path))
            {
                root = Path.Combine(Path.GetTempPath(), "DriverRestore");
                Util.EmptyFolder(new DirectoryInfo(root));
                new ZipTool().Extract(path, root);
            }
            Dictionary<string, string> infs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string inf in Directory.GetFiles(root, "*.inf", SearchOption.AllDirectories))
            {
                infs[Path.GetFileName(inf)] = inf;
            }
            restoreInfs.Clear();
            foreach (DriversViewModel driverNode in DeviceTree.SelectMany(c => c.Children))
            {
                ToolsDriver driver = driverNode.Data as ToolsDriver;
                driver.InfFileObj.SetSourceName();
                string inf;
                driverNode.IsChecked = infs.TryGetValue(driver.InfFileObj.SourceName, out inf);
                if (inf != null)
                {
                    restoreInfs[driverNode] = inf;
                }
            }
            RestoreFile = path;
            CurrentRestorePage = RestorePageType.TreeViewPage;
        }

        /// <summary>
        /// Restores each checked driver that the loaded backup holds in the install helper (action 2),
        /// then offers a restart when one of them needs it.
        /// </summary>
        private void ClickRestore(object parameter)
        {
            if (CurrentRestorePage != RestorePageType.TreeViewPage || !MainVM.is_pro_or_open_dialog(MainVM.License, MainVM.DialogViewModel, mainWindow, EntrancePageType.DriverRestore))
            {
                return;
            }
            IList<string> presentDeviceIds = ToolsDeviceManager.PresentDeviceId;
            bool needRestart = false;
            foreach (DriversViewModel driverNode in DeviceTree.SelectMany(c => c.Children).Where(d => d.IsChecked == true && restoreInfs.ContainsKey(d)))
            {
                ToolsDriver driver = driverNode.Data as ToolsDriver;
                string inf = restoreInfs[driverNode];
                RestoreUninstallResult result = RunDriverInstall("Restore", new XElement("Driver",
                    new XElement("BackPath", Path.GetDirectoryName(Path.GetDirectoryName(inf))),
                    new XElement("BackFileName", Path.GetFileName(Path.GetDirectoryName(inf))),
                    new XElement("InfFileName", Path.GetFileName(inf)),
                    new XElement("MatchingDeviceId", driver.DeviceHardwareId[0]),
                    new XElement("Description", driver.Description),
                    new XElement("IsUnplug", !presentDeviceIds.Contains(driver.DeviceHardwareId[0].ToUpper())),
                    new XElement("IsDisplay", IsDisplay(driver))), "2");
                needRestart |= Succeeded(mainWindow, result, "RestoreFailed", driver.Description) && result.NeedRestart;
            }
            if (needRestart)
            {
                OfferRestart(mainWindow, "MustRestartForRestore");
            }
        }

        private static bool IsDisplay(ToolsDriver driver)
        {
            return string.Equals(driver.Category.ClassGuid, Category.DisplayGuid, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs one job of the install helper beside the program, job "Restore" (action 2) or "Uninstall"
        /// (action 3): writes the driver, encrypted, to Driver{job}.xml in the temp folder, starts the helper
        /// with the arguments, the product name and the language, waits for it, and reads the result that it
        /// wrote to driver{job}result.xml; null when it wrote none.
        /// </summary>
        private RestoreUninstallResult RunDriverInstall(string job, XElement driver, string arguments)
        {
            string resultFile = Path.Combine(Path.GetTempPath(), "driver" + job + "result.xml");
            File.Delete(resultFile);
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "Driver" + job + ".xml"), Encryption.Encrypt(driver.ToString()));
            using (Process process = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Belrario.DriverInstall.exe"),
                arguments + " \"" + UIUtil.GetProductName() + "\" " + MainVM.Language.CurLangName))
            {
                process.WaitForExit();
            }
            if (!File.Exists(resultFile))
            {
                return null;
            }
            XElement resultNode = XElement.Load(resultFile).Element("Driver" + job + "Result");
            RestoreUninstallResult result = new RestoreUninstallResult();
            result.IsSucceed = (string)resultNode.Element(job + "Succeed") == "true";
            result.NeedRestart = (string)resultNode.Element("NeedRestart") == "true";
            return result;
        }

        /// <summary>
        /// True when the job succeeded; else tells the user that it failed.
        /// </summary>
        private bool Succeeded(MainWindow window, RestoreUninstallResult result, string key, string description)
        {
            if (result != null && result.IsSucceed)
            {
                return true;
            }
            CMessageBox.ShowDecorator(string.Format(MainVM.Language.GetInfoByKey(key), description), "Message", CMessageBoxButton.OK,
                CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, window, window.busyDecorator);
            return false;
        }

        private void OfferRestart(MainWindow window, string key)
        {
            if (CMessageBox.RestartShowDecorator(MainVM.Language.GetInfoByKey(key), MainVM.Language.GetInfoByKey("RestartNowInfo"), "Message",
                CMessageBoxDefaultButton.RestartNow, window, window.busyDecorator) == CMessageBoxResult.RestartNow)
            {
                Process.Start("shutdown.exe", "-r -t 00");
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Downloads the driver of an unplugged device and opens its folder, so that it can be
        /// installed when the device is attached.
        /// </summary>
        private void ClickDownload(object parameter)
        {
            List<object> parameters = parameter as List<object>;
            DriverViewModel driverViewModel = parameters[1] as DriverViewModel;
            DriverDownloader downloader = new DriverDownloader(driverViewModel.DriverFile);
            downloader.AddCompletedHandler(delegate (object sender, Services.Runner.Restart.CompletedEventArgs e)
            {
                if (e.State == Services.Runner.Restart.CompletedState.Success)
                {
                    driverViewModel.DriverFile.RenameLocalFile();
                    driverViewModel.DriverFile.OpenFolder();
                }
            });
            downloader.Start();
        }
    }
}
