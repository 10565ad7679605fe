/*
 * Models one device group as a tri-state "select all" checkbox over a list of DriverViewModel
 * children. When IsSelected is set to true or false, the value is pushed down to the children.
 * Each child's DriverSelected event runs handle_driver_select_event, which works out the group
 * state again (true, false or null for mixed) and asks DownloadViewModel to refresh its selected
 * counts. DriverViewModelList and DownloadViewModel must be assigned before the setter, the
 * handler or the command runs. The handler must also be attached through
 * BindingDriverSelectedEvent.
 */
using DriverEasyWPF.Commands;
using Belrario.Driver;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace DriverEasyWPF.ViewModels
{
    public class DeviceListViewModel : NotificationObject
    {
        private DownloadViewModel _downloadViewModel;

        public DownloadViewModel DownloadViewModel
        {
            get { return _downloadViewModel; }
            set { _downloadViewModel = value; RaisePropertyChanged("DownloadViewModel"); }
        }

        private string _deviceTitle;

        public string DeviceTitle
        {
            get { return _deviceTitle; }
            set { _deviceTitle = value; RaisePropertyChanged("DeviceTitle"); }
        }

        private bool _needShow;

        public bool NeedShow
        {
            get { return _needShow; }
            set { _needShow = value; RaisePropertyChanged("NeedShow"); }
        }

        private int _deviceCount;

        public int DeviceCount
        {
            get { return _deviceCount; }
            set
            {
                _deviceCount = value;
                RaisePropertyChanged("DeviceCount");
            }
        }

        private int _single_selected_num;
        public int Single_Selected_Num
        {
            get { return _single_selected_num; }
            set
            {
                _single_selected_num = value;
                RaisePropertyChanged("Single_Selected_Num");
            }
        }

        /// <summary>
        /// Null is the mixed state, meaning some children are selected and some are not.
        /// </summary>
        private bool? _isSelected;

        public bool? IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // Only a definite true or false is pushed down. Children whose update already
                // succeeded keep their current selection.
                if (value != null)
                    foreach (var driverViewModel in DriverViewModelList)
                    {
                        if (!driverViewModel.DriverFile.IsUpdateSucceed)
                            driverViewModel.IsSelected = Convert.ToBoolean(value);
                    }
                RaisePropertyChanged("IsSelected");
            }
        }

        private ObservableCollection<DriverViewModel> _driverViewModelList;

        public ObservableCollection<DriverViewModel> DriverViewModelList
        {
            get { return _driverViewModelList; }
            set { _driverViewModelList = value; RaisePropertyChanged("DriverViewModelList"); }
        }

        private bool _hasChildSelected;


        public bool HasChildSelected
        {
            get { return _hasChildSelected; }
            set { _hasChildSelected = value; RaisePropertyChanged("HasChildSelected"); }
        }

        /// <summary>
        /// Counterpart of BindingDriverSelectedEvent. It detaches a child so that it no longer
        /// drives the group state.
        /// </summary>
        public void remove_driver_selected_event(DriverViewModel value)
        {
            value.DriverSelected -= new DriverViewModel.DriverEventHandler(handle_driver_select_event);
        }

        public void BindingDriverSelectedEvent(DriverViewModel driverVM)
        {
            driverVM.DriverSelected += new DriverViewModel.DriverEventHandler(handle_driver_select_event);
        }

        /// <summary>
        /// Each call adds one more subscription per current item. Calling it twice would run the
        /// handler twice for every change.
        /// </summary>
        public void BindingDriverSelectedEvent()
        {
            foreach (var driverVM in this.DriverViewModelList)
            {
                driverVM.DriverSelected += new DriverViewModel.DriverEventHandler(handle_driver_select_event);
            }
        }

        /// <summary>
        /// Example with three children: if one is cleared while two stay selected, the third branch
        /// sets the group to null. Clearing the last selected one hits the fourth branch and sets
        /// it to false. If no branch matches, IsSelected is left as it was.
        /// </summary>
        public void handle_driver_select_event(object sender, DriverViewModel.DriverEventArgs e)
        {
            if (e.IsSelected && this.DriverViewModelList.All(driverViewModel => driverViewModel.IsSelected))
            {
                // This guard skips the setter when the group is already true, so true is not
                // pushed to every child again.
                if (!Convert.ToBoolean(this.IsSelected))
                {
                    this.IsSelected = true;
                }
            }
            else if (e.IsSelected && this.DriverViewModelList.Any(driverViewModel => driverViewModel.IsSelected))
            {
                this.IsSelected = null;
            }
            else if (!e.IsSelected && this.DriverViewModelList.Any(driverViewModel => driverViewModel.IsSelected))
            {
                this.IsSelected = null;
            }
            else if (!e.IsSelected && this.DriverViewModelList.All(driverViewModel => !driverViewModel.IsSelected))
            {
                this.IsSelected = false;
            }

            // DownloadViewModel must be non-null here, because both refreshes run after every
            // child change.
            this.DownloadViewModel.refresh_selected_driver_num();
            this.DownloadViewModel.refresh_single_selected_driver_num();
        }


        private DelegateCommand _selectedCheckBoxCommand;

        public DelegateCommand SelectedCheckBoxCommand
        {
            get { return _selectedCheckBoxCommand; }
            set { _selectedCheckBoxCommand = value; }
        }

        /// <summary>
        /// Writing the field directly skips the setter's push-down, which is needed because
        /// DriverViewModelList is still null at this point. It also sends no change notification.
        /// </summary>
        public DeviceListViewModel(bool isSelected)
        {
            _isSelected = isSelected;

            SelectedCheckBoxCommand = new DelegateCommand();
            SelectedCheckBoxCommand.ExecuteAction = new Action<object>(parameter =>
            {
                // Convert.ToBoolean turns a null parameter into false. HasChildSelected then
                // copies the resulting group state.
                IsSelected = Convert.ToBoolean(parameter);
                HasChildSelected = Convert.ToBoolean(IsSelected);
                this.DownloadViewModel.refresh_selected_driver_num();
                this.DownloadViewModel.refresh_single_selected_driver_num();
            });
        }

        public void RefreshDeviceCount()
        {
            // Adds up the matched devices of every driver. For example, drivers with 3 and 1
            // matched devices give DeviceCount 4.
            DeviceCount = DriverViewModelList.Sum(driverViewModel => driverViewModel.DriverFile.MathcedDevices.Count);
        }

        public void refresh_single_selected_num()
        {
            // Counts the children currently selected. For example, 2 of 5 checked gives 2.
            this.Single_Selected_Num = this.DriverViewModelList.Count(driverViewModel => driverViewModel.IsSelected);
        }
    }
}
