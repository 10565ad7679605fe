/*
 * Drives the prompt shown while one driver is installed manually, and its steps run in a fixed
 * order. The constructor clears all status flags, Prepare sets the driver name and decides whether
 * a restore point is needed, and Execute starts the install. When a restore point is wanted,
 * Execute runs only after creating it completes, so the restore point always comes before the
 * install. During the install a one-second DispatcherTimer polls the installer and swaps IsInstall
 * for IsInstallComplete, but not before five seconds have passed.
 */
using System;
using DriverEasyWPF.Commands;
using Belrario.Driver.Core;
using Belrario.Driver.Core.Util;
using Belrario.Driver.Core.Install;
using Belrario.Driver.Core.Restore;
using System.Windows;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Services;
using System.Diagnostics;
using System.Windows.Threading;
using DriverEasyWPF.Services.RestorePoint;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.Views;

namespace DriverEasyWPF.ViewModels
{
    public class InstallPromptViewModel : NotificationObject
    {
        #region propertys
        private bool _IsCreateRestorePoint;
        public bool IsCreateRestorePoint
        {
            get { return this._IsCreateRestorePoint; }
            set
            {
                this._IsCreateRestorePoint = value;
                this.RaisePropertyChanged("IsCreateRestorePoint");
            }
        }


        private bool _IsInstallComplete;
        public bool IsInstallComplete
        {
            get { return this._IsInstallComplete; }
            set
            {
                this._IsInstallComplete = value;
                this.RaisePropertyChanged("IsInstallComplete");
            }
        }

        private bool _IsInstall;
        public bool IsInstall
        {
            get { return this._IsInstall; }
            set
            {
                this._IsInstall = value;
                this.RaisePropertyChanged("IsInstall");
            }
        }

        private string _DriverName;
        public string DriverName
        {
            get { return this._DriverName; }
            set
            {
                _DriverName = value;
                this.RaisePropertyChanged("DriverName");
            }
        }
        #endregion

        private DriverViewModel driverViewModel;
        private Stopwatch stopwatch = new Stopwatch();
        private DispatcherTimer dispatcherTimer;
        private ManualInstaller manualInstaller;
        private bool isFree;


        /// <summary>
        /// Milliseconds the install progress stays on screen before completion is reported, even
        /// when the installer finishes sooner.
        /// </summary>
        private const int SHOW_MIN_PROGRESS_TIME = 5000;

        public InstallPromptViewModel(DriverViewModel driver, bool isFree)
        {
            //准备设置界面状态的初始化
            IsCreateRestorePoint = false;
            IsInstallComplete = false;
            IsInstall = false;
            this.driverViewModel = driver;
            this.isFree = isFree;
        }

        public void Prepare()
        {
            DriverName = driverViewModel.DriverFile.DeviceDriversDesc;
            AutoRestorePoint();
        }

        private RestorePointHandler restorePointHandler;
        private void AutoRestorePoint()
        {
            // A restore point is attempted only when isFree is false, the auto-create setting is
            // on, and none exists yet for this driver file under this product name. Every other
            // case goes straight to Execute.
            if (!isFree && Settings.GetInstance().AutoCreateStorePoint && !RestorePointer.Exists(driverViewModel.DriverFile.FileName, UIUtil.GetProductName()))
            {
                if (RestorePointer.IsSysRestoreEnable())
                {
                    IsCreateRestorePoint = true;
                    restorePointHandler = new RestorePointHandler();
                    restorePointHandler.CreateRestorePointCompleted += new EventHandler(restorePointHandler_CreateRestorePointCompleted);
                    restorePointHandler.Execute(driverViewModel.DriverFile.FileName);
                }
                else {
                    // With system restore disabled, the completion handler is called directly, so
                    // the install still proceeds without a restore point.
                    restorePointHandler_CreateRestorePointCompleted(this,new EventArgs());
                }
                
            }
            else {
                Execute();
            }
            
        }

        /// <summary>
        /// Reached both from the handler's completion event and from the direct call above. It
        /// clears the restore-point flag before Execute sets IsInstall.
        /// </summary>
        void restorePointHandler_CreateRestorePointCompleted(object sender, EventArgs e)
        {
            IsCreateRestorePoint = false;
            Execute();
        }

        public void Execute()
        {
            IsInstall = true;

            // A fresh stopwatch on each run restarts the minimum-display clock.
            stopwatch = new Stopwatch();
            stopwatch.Reset();
            stopwatch.Start();

            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start(); 

            manualInstaller = new ManualInstaller(driverViewModel.DriverFile);
            manualInstaller.startInstall();
        }

        /// <summary>
        /// Example: an install that finishes after 2 s is reported at the first tick once 5000 ms
        /// have elapsed, about 5 s after Execute. One taking 8 s is reported at the first tick
        /// after it completes. Until completion is seen, the timer keeps ticking.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            //最小的显示时间

            if (stopwatch.ElapsedMilliseconds < SHOW_MIN_PROGRESS_TIME)
            {
                return;
            }

            if (manualInstaller.isInstallComplete == true)
            {
                dispatcherTimer.Stop();
                stopwatch.Stop();
                IsInstall = false;
                IsInstallComplete = true;
            }
        }
    }
}
