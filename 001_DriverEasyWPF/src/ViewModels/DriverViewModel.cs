/*
 * Holds the bindable state for one driver entry: display text, icon and status URLs, uninstall and
 * rollback flags, and the DriverFile the entry stands for. Each setter stores its field and then
 * raises property-changed with the property's own name. The constructor wires
 * DriverSelectedCommand to OnSelector, which turns the command parameter into a bool and passes it
 * to DriverSelected listeners. InitInsideDeviceViewModel reads DriverFile, so DriverFile must be
 * set first. It rebuilds InsideDeviceViewModelList from the file's drivers, with plugged-in
 * devices first and unplugged ones after.
 */
using DriverEasyWPF.Commands;
using Belrario.Driver.Core.Domain;
using System;
using System.Collections.ObjectModel;

namespace DriverEasyWPF.ViewModels
{
    public class DriverViewModel : NotificationObject
    {
        public bool IsFirstItem
        {
            get
            {
                return this.isFirstItem;
            }
            set
            {
                this.isFirstItem = value;
                // No setter compares the old and new value, so a notification fires even when the
                // same value is assigned again.
                base.RaisePropertyChanged("IsFirstItem");
            }
        }

        /// <summary>
        /// Only OnSelector raises this event, and only when at least one handler is attached.
        /// </summary>
        public event DriverViewModel.DriverEventHandler DriverSelected;

        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
                base.RaisePropertyChanged("Number");
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                base.RaisePropertyChanged("IsSelected");
            }
        }

        public string IconUrl
        {
            get
            {
                return this.iconUrl;
            }
            set
            {
                this.iconUrl = value;
                base.RaisePropertyChanged("IconUrl");
            }
        }

        public string StatusUrl
        {
            get
            {
                return this.statusUrl;
            }
            set
            {
                this.statusUrl = value;
                base.RaisePropertyChanged("StatusUrl");
            }
        }

        public int UpdateSatebtn
        {
            get
            {
                return this.updateSateBtn;
            }
            set
            {
                this.updateSateBtn = value;
                base.RaisePropertyChanged("UpdateSatebtn");
            }
        }

        public string UpdateSate
        {
            get
            {
                return this.updateSate;
            }
            set
            {
                this.updateSate = value;
                base.RaisePropertyChanged("UpdateSate");
            }
        }

        /// <summary>
        /// The constructor fills this, and the setter notifies, so a command swapped in later
        /// reaches bound controls.
        /// </summary>
        public DelegateCommand DriverSelectedCommand
        {
            get
            {
                return this.driverSelectedCommand;
            }
            set
            {
                this.driverSelectedCommand = value;
                base.RaisePropertyChanged("DriverSelectedCommand");
            }
        }

        public string DownloadSizeView
        {
            get
            {
                return this.downloadSizeView;
            }
            set
            {
                this.downloadSizeView = value;
                base.RaisePropertyChanged("DownloadSizeView");
            }
        }

        public Belrario.Driver.Core.Domain.DriverFile DriverFile
        {
            get
            {
                return this.driverFile;
            }
            set
            {
                this.driverFile = value;
                base.RaisePropertyChanged("DriverFile");
            }
        }

        public bool Can_Uninstall
        {
            get
            {
                return this.canUninstall;
            }
            set
            {
                this.canUninstall = value;
                base.RaisePropertyChanged("Can_Uninstall");
            }
        }

        public bool Can_Rollback
        {
            get
            {
                return this.canRollback;
            }
            set
            {
                this.canRollback = value;
                base.RaisePropertyChanged("Can_Rollback");
            }
        }

        public ObservableCollection<InsideDeviceViewModel> InsideDeviceViewModelList
        {
            get
            {
                return this.insideDeviceViewModelList;
            }
            set
            {
                this.insideDeviceViewModelList = value;
                base.RaisePropertyChanged("InsideDeviceViewModelList");
            }
        }

        public DriverViewModel()
        {
            this.DriverSelectedCommand = new DelegateCommand();
            // After construction the command is non-null and runs OnSelector, unless other code
            // replaces it.
            this.DriverSelectedCommand.ExecuteAction = new Action<object>(this.OnSelector);
        }

        /// <summary>
        /// Convert.ToBoolean(null) gives false, so running the command with no parameter reports
        /// false. A parameter of true or "True" reports true.
        /// </summary>
        private void OnSelector(object parameter = null)
        {
            if (this.DriverSelected != null)
            {
                // Sender is this entry, so one handler can serve many DriverViewModels and still
                // tell which one was clicked.
                this.DriverSelected(this, new DriverViewModel.DriverEventArgs(Convert.ToBoolean(parameter)));
            }
        }

        /// <summary>
        /// Each call replaces the list with a new collection, so entries from an earlier call are
        /// dropped, not merged. A null Drivers gives an empty list.
        /// </summary>
        public void InitInsideDeviceViewModel()
        {
            this.InsideDeviceViewModelList = new ObservableCollection<InsideDeviceViewModel>();
            // The two collections are temporary buckets: the first holds plugged-in devices and
            // the second holds unplugged ones. They exist only to fix the output order.
            ObservableCollection<Device> observableCollection = new ObservableCollection<Device>();
            ObservableCollection<Device> observableCollection2 = new ObservableCollection<Device>();
            if (this.DriverFile.Drivers != null)
            {
                foreach (NtordeVik current in this.DriverFile.Drivers)
                {
                    // Each driver contributes its MatchedDevice. Nothing checks for repeats, so a
                    // device matched by two drivers gets two entries.
                    if (current.MatchedDevice.IsUnpluged)
                    {
                        observableCollection2.Add(current.MatchedDevice);
                    }
                    else
                    {
                        observableCollection.Add(current.MatchedDevice);
                    }
                }
            }
            // Plugged-in devices are added before unplugged ones, which puts unplugged entries at
            // the end of the list.
            foreach (Device current2 in observableCollection)
            {
                InsideDeviceViewModel insideDeviceViewModel = new InsideDeviceViewModel(current2);
                insideDeviceViewModel.Device.Device = current2;
                // InitDeviceInfo runs after Device.Device is assigned, so it works on the device
                // from this driver.
                insideDeviceViewModel.Device.InitDeviceInfo();
                // Example: a driver named "Audio" with FromWindowUpdate true gives "Audio."; with
                // it false the text is "Audio".
                insideDeviceViewModel.Desc = string.Format("{0}{1}", current2.NtordeVik.Name, current2.NtordeVik.FromWindowUpdate ? "." : string.Empty);
                this.InsideDeviceViewModelList.Add(insideDeviceViewModel);
            }
            foreach (Device current3 in observableCollection2)
            {
                InsideDeviceViewModel insideDeviceViewModel2 = new InsideDeviceViewModel(current3);
                insideDeviceViewModel2.Device.Device = current3;
                insideDeviceViewModel2.Device.InitDeviceInfo();
                // Example: a driver named "Audio" gives "(Unplugged) Audio". The FromWindowUpdate
                // period is not added on this path.
                insideDeviceViewModel2.Desc = string.Format("({0}) {1}", "Unplugged", current3.NtordeVik.Name);
                this.InsideDeviceViewModelList.Add(insideDeviceViewModel2);
            }
        }

        private bool isFirstItem;
        /// <summary>
        /// New entries start selected, while the other flags start false.
        /// </summary>
        private bool isSelected = true;
        private int number;
        private string iconUrl;
        private string statusUrl;
        private int updateSateBtn;
        private string updateSate;
        private DelegateCommand driverSelectedCommand;
        private string downloadSizeView;
        private DriverFile driverFile;
        private bool canUninstall;
        private bool canRollback;
        private ObservableCollection<InsideDeviceViewModel> insideDeviceViewModelList;
        /// <summary>
        /// Carries the bool that OnSelector derived from the command parameter.
        /// </summary>
        public class DriverEventArgs : EventArgs
        {
            public bool IsSelected
            {
                get
                {
                    return this.isSelected;
                }
                set
                {
                    this.isSelected = value;
                }
            }

            public DriverEventArgs(bool value)
            {
                this.IsSelected = value;
            }

            private bool isSelected;
        }

        /// <summary>
        /// The handler signature for DriverSelected.
        /// </summary>
        public delegate void DriverEventHandler(object sender, DriverViewModel.DriverEventArgs e);
    }
}
