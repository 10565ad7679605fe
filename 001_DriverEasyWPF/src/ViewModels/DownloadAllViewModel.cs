using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Belrario.Driver.Core.Install;
using DriverEasyWPF.Utils;
using CompletedEventArgs = DriverEasyWPF.Services.Runner.Restart.CompletedEventArgs;
using CompletedState = DriverEasyWPF.Services.Runner.Restart.CompletedState;

namespace DriverEasyWPF.ViewModels
{
    /// <summary>
    /// Updates a list of drivers one after the other: downloads each, installs it, and moves it to
    /// the completed list of the owner's view model. What went wrong and what needs a restart is
    /// kept for the summary that follows DownloadAllCompleted.
    /// </summary>
    public class DownloadAllViewModel : NotificationObject
    {
        private List<DriverViewModel> driverList;
        private int current;

        /// <summary>
        /// Raised when the list is done, or stopped because a download was stopped.
        /// </summary>
        public event EventHandler DownloadAllCompleted;

        public MainWindow WindowOwner { get; set; }

        /// <summary>
        /// True when the run stopped before the end of the list because a download was stopped.
        /// </summary>
        public bool IsPause { get; set; }

        /// <summary>
        /// True when the list held one driver and its package is an installer to run by hand;
        /// OneManualinstallDriver is that driver.
        /// </summary>
        public bool isOneManualinstall;

        public DriverViewModel OneManualinstallDriver;

        /// <summary>
        /// The descriptions of the drivers that failed to install, or that need to be installed by
        /// hand in a run of several drivers.
        /// </summary>
        public ObservableCollection<string> errorInstallData = new ObservableCollection<string>();

        /// <summary>
        /// The descriptions of the drivers that failed to download.
        /// </summary>
        public ObservableCollection<string> errorDownloadData = new ObservableCollection<string>();

        /// <summary>
        /// The descriptions of the installed drivers that need a restart, IsNeedRestartCount of them.
        /// </summary>
        public ObservableCollection<string> need_restart_list = new ObservableCollection<string>();

        public int IsNeedRestartCount;

        public DownloadAllViewModel(List<DriverViewModel> driverList)
        {
            this.driverList = driverList;
        }

        /// <summary>
        /// Updates the one driver of the list over the main window, after an elevated restart when
        /// the program lacks administrator rights (the restart's arguments name the driver again).
        /// </summary>
        public void UpdateOne(MainWindow window)
        {
            WindowOwner = window;
            if (!CommonHelper.IsAdministrator())
            {
                UIUtil.AdministratorRestart(window, window.busyDecorator, "true 0 " + driverList[0].Number, window.DataContext as MainWindowViewModel);
                OnDownloadAllCompleted();
                return;
            }
            StartDownloadAll();
        }

        public void StartDownloadAll()
        {
            current = 0;
            UpdateNext();
        }

        private void UpdateNext()
        {
            if (current >= driverList.Count)
            {
                OnDownloadAllCompleted();
                return;
            }
            DriverViewModel driverViewModel = driverList[current];
            driverViewModel.UpdateSatebtn = (int)UpdateSate.Download;
            DriverDownloader downloader = new DriverDownloader(driverViewModel.DriverFile);
            downloader.AddProgressChangedHandler(delegate (object sender, Belrario.Driver.Core.Download.ProgressChangedEventArgs e)
            {
                if (e.Progress > -1)
                {
                    driverViewModel.DriverFile.DownloadProgress = e.Progress;
                    driverViewModel.DriverFile.DoubleDownloadProgress = e.DoubleProgress;
                }
            });
            downloader.AddCompletedHandler(delegate (object sender, CompletedEventArgs e)
            {
                if (e.State == CompletedState.Cancel)
                {
                    IsPause = true;
                    OnDownloadAllCompleted();
                }
                else if (e.State == CompletedState.Failed)
                {
                    driverViewModel.UpdateSatebtn = (int)UpdateSate.ErrorDownload;
                    errorDownloadData.Add(driverViewModel.DriverFile.Description);
                    current++;
                    UpdateNext();
                }
                else
                {
                    driverViewModel.DriverFile.RenameLocalFile();
                    Install(driverViewModel);
                }
            });
            downloader.Start();
        }

        private void Install(DriverViewModel driverViewModel)
        {
            driverViewModel.UpdateSatebtn = (int)UpdateSate.Installing;
            StartInstallDriver installer = new StartInstallDriver(driverViewModel.DriverFile.IsInfstru, driverViewModel.DriverFile);
            if (installer.isExecutableFileInstaller)
            {
                driverViewModel.UpdateSatebtn = (int)UpdateSate.installpackage;
                if (driverList.Count == 1)
                {
                    isOneManualinstall = true;
                    OneManualinstallDriver = driverViewModel;
                }
                else
                {
                    errorInstallData.Add(driverViewModel.DriverFile.Description);
                }
                current++;
                UpdateNext();
                return;
            }
            installer.ProgressChanged += delegate { };
            installer.Completed += delegate (object sender, CompletedEventArgsI e)
            {
                // InstallSuccessful is the failure state; with no INF to install nothing was installed either.
                if (e.State == CompletedStateI.InstallSuccessful || e.State == CompletedStateI.InstallSucceedNotInf)
                {
                    driverViewModel.UpdateSatebtn = (int)UpdateSate.ErrorInstall;
                    errorInstallData.Add(driverViewModel.DriverFile.Description);
                }
                else
                {
                    if (e.State == CompletedStateI.InstallSucceedOrRestart)
                    {
                        IsNeedRestartCount++;
                        need_restart_list.Add(driverViewModel.DriverFile.Description);
                    }
                    driverViewModel.UpdateSatebtn = (int)UpdateSate.UpdateSueecss;
                    driverViewModel.DriverFile.UpdateSuccess();
                    (WindowOwner.DataContext as MainWindowViewModel).UpdateToCompleted(driverViewModel);
                }
                current++;
                UpdateNext();
            };
            installer.Start();
        }

        private void OnDownloadAllCompleted()
        {
            if (DownloadAllCompleted != null)
            {
                DownloadAllCompleted(this, EventArgs.Empty);
            }
        }
    }
}
