using System;
using System.ComponentModel;
using System.Diagnostics;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Scan
{
    public delegate void DetectDeviceFinishEventHandler(object sender, DetectDeviceFinishEventArgs e);

    public delegate void ScanCompeletedEventHandler(object sender, ScanCompeletedEventArgs e);

    /// <summary>
    /// A scan in the background: reads this machine's devices, then asks the driver server at the url for
    /// newer drivers. Both events are raised on the thread that started the scan, when it has a
    /// synchronization context (the UI thread).
    /// </summary>
    public class ScanManager
    {
        private readonly string _serverUrl;
        private readonly QueryNtordeVikBuilder _queryBuilder;
        private BackgroundWorker _worker;

        /// <summary>
        /// Raised when the devices are read, before the server is asked.
        /// </summary>
        public event DetectDeviceFinishEventHandler DetectDeviceFinished;

        /// <summary>
        /// Raised with the scan's result, unless StopScanning came first. A failed scan's result carries the
        /// exception.
        /// </summary>
        public event ScanCompeletedEventHandler ScanCompeleted;

        public ScanManager(string serverUrl, QueryNtordeVikBuilder queryBuilder)
        {
            _serverUrl = serverUrl;
            _queryBuilder = queryBuilder;
        }

        public void StartScan()
        {
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += DoWork;
            _worker.ProgressChanged += delegate (object sender, ProgressChangedEventArgs e)
            {
                if (DetectDeviceFinished != null && !((BackgroundWorker)sender).CancellationPending)
                    DetectDeviceFinished(this, (DetectDeviceFinishEventArgs)e.UserState);
            };
            _worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Cancelled || ScanCompeleted == null)
                    return;
                ScanResult result = e.Error == null ? (ScanResult)e.Result : new ScanResult { Exception = e.Error };
                ScanCompeleted(this, new ScanCompeletedEventArgs(result));
            };
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Stops the scan: no request is sent if the devices are still being read, and no event is raised after.
        /// </summary>
        public void StopScanning()
        {
            if (_worker != null)
                _worker.CancelAsync();
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            Stopwatch watch = Stopwatch.StartNew();
            DetectDeviceFinishEventArgs devices = new DeviceManager().Scan();
            worker.ReportProgress(0, devices);
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            DriverManager.SearchResult found = new DriverManager(_serverUrl, _queryBuilder).Search(devices.ClassList);
            ScanResult result = new ScanResult();
            result.NtordeVikList = found.NtordeVikList;
            result.UserSelfDriverList = found.UserSelfDriverList;
            result.Exception = found.Exception;
            result.ExceptionRequestXml = found.ExceptionRequestXml;
            result.ExceptionResponseXml = found.ExceptionResponseXml;
            result.ExceptionTime = found.ExceptionTime;
            result.ExceptionCode = found.ExceptionCode;
            result.Report = new ScanReport();
            result.Report.DeviceTotal = devices.DeviceCount;
            if (found.NtordeVikList != null)
            {
                result.Report.NtordeVikNum = found.NtordeVikList.Count;
                // What is neither an update nor a missing driver counts as unplugged (ScanReport.GetUnplugedDriverNum).
                foreach (NtordeVik driver in found.NtordeVikList)
                {
                    if (driver.MatchedDevice.IsUnpluged)
                        continue;
                    if (driver.MatchedDevice.Driver == null)
                        result.Report.NoneDriverNum++;
                    else
                        result.Report.UpdateDriverNum++;
                }
            }
            result.Report.ScanTime = watch.ElapsedMilliseconds;
            e.Cancel = worker.CancellationPending;
            e.Result = result;
        }
    }
}
