/*
 * Holds the description of the device being scanned and an integer progress value. Both raise
 * change notifications so a bound scanning view updates as they are set.
 */
using DriverEasyWPF.Commands;
using DriverEasyWPF.Services;

namespace DriverEasyWPF.ViewModels
{
    public class ScanningViewModel : NotificationObject
    {
        private string _deviceDesc;
        public string DeviceDesc
        {
            get { return _deviceDesc; }
            set { _deviceDesc = value; RaisePropertyChanged("DeviceDesc"); }
        }

        private int _progressValue;
        public int ProgressValue
        {
            get { return _progressValue; }
            set { _progressValue = value; RaisePropertyChanged("ProgressValue"); }
        }

        /// <summary>
        /// The setter raises no change notification. A command assigned after the view has bound
        /// will not be picked up by the binding.
        /// </summary>
        private DelegateCommand _scanningCommand;
        public DelegateCommand ScanningCommand
        {
            get { return _scanningCommand; }
            set { _scanningCommand = value; }
        }

        public ScanningViewModel()
        {
        }

        public void Scanning(object parameter)
        {
            
        }
    }
}
