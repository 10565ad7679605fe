using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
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
    /// The Tools tabs: the tree of installed drivers on the backup and uninstall pages, the backup of
    /// the checked drivers, the uninstall of the selected one, and the download of a driver for an
    /// unplugged device. Backup and uninstall are for a valid licence only.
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
        /// The parameter is the MainWindow.
        /// </summary>
        public DelegateCommand ClickBackupCommand { get; set; }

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
            int item = 0;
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
                    backupDrivers[categoryNode.Name] = drivers;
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
                driver.DeviceHardwareId = deviceKey.GetValue("HardwareID") as string[];
                Uninstall(window, driver, deviceDesc);
            }
        }

        /// <summary>
        /// Removes the driver's devices, then its package from the driver store, as the driver
        /// uninstall of the install helper does.
        /// </summary>
        private void Uninstall(MainWindow window, ToolsDriver driver, string description)
        {
            // A device is found by its first, most specific hardware id, as Remove compares it.
            bool removed = driver.DeviceHardwareId != null && driver.DeviceHardwareId.Length > 0 && ToolsDeviceManager.Remove(driver.DeviceHardwareId[0]);
            if (removed)
            {
                removed = WinDDK.SetupUninstallOEMInf(driver.InfFileObj.Name, UninstallOEMInf.SUOI_FORCEDELETE, IntPtr.Zero);
            }
            if (!removed)
            {
                CMessageBox.ShowDecorator(string.Format(MainVM.Language.GetInfoByKey("UninstallFailed"), description), "Uninstall", CMessageBoxButton.OK,
                    CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, window, window.busyDecorator);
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
