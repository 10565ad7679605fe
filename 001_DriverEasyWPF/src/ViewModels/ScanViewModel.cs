/*
 * Loads the summary of the last scan through ScanHandler when constructed and exposes it as a
 * bindable ScanInfoDetail. It also builds a command whose action is ScanNow.
 */
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models;
using DriverEasyWPF.Services;
using System;
using System.Windows;

namespace DriverEasyWPF.ViewModels
{
    public class ScanViewModel : NotificationObject
    {
        private ScanInfoDetail _scanInfoDetail;

        public ScanInfoDetail ScanInfoDetail
        {
            get { return _scanInfoDetail; }
            set { _scanInfoDetail = value; RaisePropertyChanged("ScanInfoDetail"); }
        }

        public DelegateCommand ClickScanNowCommand { get; set; }

        public ScanViewModel()
        {
            // The scan summary is read before the command exists, so the view sees data as soon as
            // it binds.
            GetScanInfo();
            ClickScanNowCommand = new DelegateCommand();
            ClickScanNowCommand.ExecuteAction = new Action<object>(ScanNow);
        }

        public void GetScanInfo()
        {
            // Each call creates a new ScanHandler and replaces ScanInfoDetail, which notifies
            // bound views.
            ScanInfoDetail = (new ScanHandler()).ShowLastScanInfo();
        }

        public void ScanNow(object parameter)
        {
        }

    }
}
