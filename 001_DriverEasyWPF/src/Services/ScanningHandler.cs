/*
 * Animates scan progress on the MainWindowViewModel in two phases. First, a BackgroundWorker steps
 * through each device of every named category, pausing 80 ms per device and reporting up to 80
 * percent with the device's name. If the worker ends uncancelled, a DispatcherTimer fills the rest
 * over a period derived from the elapsed time. ShowProgressCompleted is raised once Stop() has
 * been called and the bar is at 100. StopScanning sets stopflag, which cancels the worker and
 * halts the timer at its next tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using DriverEasyWPF.ViewModels;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Scan;
using DriverEasyWPF.Utils;
using System.ComponentModel;
using System.Windows;
using Belrario.Driver.Core.Download;
using ProgressChangedEventArgs = System.ComponentModel.ProgressChangedEventArgs;


namespace DriverEasyWPF.Services
{

    public class ScanningHandler
    {
        MainWindowViewModel mainWindowViewModel;
        private int deviceCount;
        private IDictionary<string, Belrario.Driver.Core.Domain.Category> classList;
        bool progressCompleted;
        bool stopflag;
        const int MAXPERCENT = 100;
        /// <summary>
        /// The share of the bar given to the device walk; the timer phase covers the remaining 20
        /// points.
        /// </summary>
        const int scanPercent = 80;
        const int ScanningInterval = 80;
        const int SCAN_PROGRESSBAR_PERIOD = 80;
        const long SCAN_PROGRESSBAR_MIN = 3 * 1000;
        const long SCAN_PROGRESSBAR_MAX = 6 * 1000;
        const long SCAN_SERVICE_RUNTIME_MAX = 16 * 1000;
        /// <summary>
        /// Percent added per timer tick, set in bk_RunWorkerCompleted.
        /// </summary>
        private float progressStep;
        private int tickCount;
        Stopwatch sw ;

        public ScanningHandler(MainWindowViewModel mainVM, int deviceCount, IDictionary<string, Belrario.Driver.Core.Domain.Category> classList)
        {
            this.mainWindowViewModel = mainVM;
            this.deviceCount = deviceCount;
            this.classList = classList;
        }
        BackgroundWorker bk;
        public void Scanning()
        {
            bk = new BackgroundWorker();
            bk.WorkerReportsProgress = true;
            bk.WorkerSupportsCancellation = true;
            bk.DoWork += bk_DoWork;
            bk.ProgressChanged += bk_ProgressChanged;
            bk.RunWorkerCompleted += bk_RunWorkerCompleted;
            bk.RunWorkerAsync();
        }
        public void StopScanning()
        {
            this.stopflag = true;
            if (bk != null && bk.IsBusy)
            {

                bk.CancelAsync();
            }
        }
        void bk_DoWork(object sender, DoWorkEventArgs e)
        {
            // tickCount, the stopwatch and progressCompleted are reset at the start of each run,
            // but stopflag is not, so it stays set across runs on the same instance.
            tickCount = 0;
            sw = new Stopwatch();
            sw.Start();
            progressCompleted = false;

            BackgroundWorker bw = sender as BackgroundWorker;

            int progressDeviceCount = 1;
            foreach (Belrario.Driver.Core.Domain.Category category in classList.Values.ToList())
            {
                // Categories with a null Name are skipped, and their devices do not advance
                // progressDeviceCount.
                if (category.Name == null)
                {
                    continue;
                }
                // Sent as PreviousDevice, so it is null for the first device of each category.
                Device preDevice = null;
                foreach (Device device in category.Devices )
                {

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    Thread.Sleep(ScanningInterval);
                    ScanProgress scanProgress = new ScanProgress();
                    // Integer math with the multiplication first: the 10th of 40 devices gives 80
                    // * 10 / 40 = 20. Math.Min holds the value at 80 even when more devices are
                    // walked than deviceCount says.
                    scanProgress.Value = (int)Math.Min(scanPercent * progressDeviceCount / deviceCount, 80);
                    scanProgress.Device = device;
                    scanProgress.PreviousDevice = preDevice;
                    bw.ReportProgress(scanProgress.Value, scanProgress);
                    preDevice = device;
                    progressDeviceCount++;
                }
            }
        }

        void bk_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressChanged runs on the synchronization context captured when RunWorkerAsync was
            // called, and the view model is updated there.
            mainWindowViewModel.CurPersent = e.ProgressPercentage;
            mainWindowViewModel.CurDeviceName =" "+(e.UserState as ScanProgress).Device.GetReadableName();
         }

        void bk_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && !stopflag)
            {
                ShowDatabaseProgress();
                long servieRunTime = sw.ElapsedMilliseconds;
                sw.Stop();
                long totaltime = SCAN_PROGRESSBAR_MAX;
                // The remaining time is 6000 ms minus the elapsed time, or 3000 ms once the walk
                // took 6000 ms or more. For example, 2000 ms elapsed gives 4000 ms, so the step is
                // 20 * 80 / 4000 = 0.4 percent per tick and 100 is reached after 50 ticks.
                float progressTime = SCAN_PROGRESSBAR_MAX > servieRunTime ? totaltime - servieRunTime : SCAN_PROGRESSBAR_MIN;
                progressStep = (MAXPERCENT - scanPercent) * SCAN_PROGRESSBAR_PERIOD / progressTime;
                DispatcherTimer dt = new DispatcherTimer();
                dt.Tick += new EventHandler(TimerRun);
                dt.Interval = new TimeSpan(0, 0, 0, 0, SCAN_PROGRESSBAR_PERIOD);
                dt.Start();
            }
        }
        void TimerRun(object sender, EventArgs e)
        {
            if (stopflag)
            {
                (sender as DispatcherTimer).Stop();
                return;
            }
            double value=mainWindowViewModel.CurPersent;
            // Completion needs both Stop() and a bar at 100; until Stop() is called, the timer
            // keeps ticking with the value held at 100.
            if(progressCompleted)
            {
                if (progressCompleted && value >= MAXPERCENT)
                {                   
                    (sender as DispatcherTimer).Stop();
                    ShowProgressCompleted(this,new EventArgs());
                    return;
                }
            }
            tickCount++;
            // Recomputed from tickCount instead of added to the current value, so rounding does
            // not build up; step 0.4 at tick 3 gives 80 + 1 = 81.
            value = scanPercent + Convert.ToInt32(tickCount * progressStep);
            if (value > MAXPERCENT)
                {
                    value = MAXPERCENT;
                }

            mainWindowViewModel.CurPersent = value;
        }

        public event EventHandler ShowProgressCompleted;

        public void Stop()
        {
            progressCompleted = true;
        }

        void ShowDatabaseProgress()
        {
            mainWindowViewModel.CurDeviceName = mainWindowViewModel.Language.GetInfoByKey("AccessingDataBase");
        }
    }
}
