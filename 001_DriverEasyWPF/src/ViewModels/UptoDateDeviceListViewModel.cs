/*
 * Holds the list of devices whose drivers are already current, with a title and a visibility flag
 * for its section. Its one command opens the detail window for a clicked device. It reads the
 * Device directly from index 1 of a List<object>, unlike the device row view model, which passes a
 * view model there. Optional items at indexes 3, 4 and 5 set the support-update flag, the
 * DriverViewModel and the offline flag on the new window's DriverInfoViewModel before it opens
 * over the MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.Views;
using DriverEasyWPF.Commands;

namespace DriverEasyWPF.ViewModels
{
    public class UptoDateDeviceListViewModel : NotificationObject
    {
        private string deviceTitle;

        /// <summary>
        /// 最新驱动设备列表的标题
        /// </summary>
        public string DeviceTitle
        {
            get { return deviceTitle; }
            set
            {
                deviceTitle = value;
                RaisePropertyChanged("DeviceTitle");
            }
        }


        private bool needShow;

        /// <summary>
        /// 是否要显示此设备
        /// </summary>
        public bool NeedShow
        {
            get { return needShow; }
            set
            {
                needShow = value;
                RaisePropertyChanged("NeedShow");
            }
        }


        /// <summary>
        /// Replacing the whole collection raises a change notification. Items added to or removed
        /// from it are reported by ObservableCollection itself.
        /// </summary>
        private ObservableCollection<Device> uptoDateDeviceList;

        public ObservableCollection<Device> UptoDateDeviceList
        {
            get { return uptoDateDeviceList; }
            set { 
                uptoDateDeviceList = value;
                RaisePropertyChanged("UptoDateDeviceList");
            }
        }

        private DelegateCommand clickDeviceDescCommand;

        public DelegateCommand ClickDeviceDescCommand
        {
            get { return clickDeviceDescCommand; }
            set { clickDeviceDescCommand = value; }
        }


        public UptoDateDeviceListViewModel()
        {
            ClickDeviceDescCommand = new DelegateCommand();
            ClickDeviceDescCommand.ExecuteAction = ClickDeviceDesc;
        }

        /// <summary>
        /// Index 0 is the MainWindow and index 1 the Device itself. Index 2 is not read. For
        /// example, [win, device, x, true] sets Is_Support_Update to true and leaves Cur_Driver_VM
        /// null and Is_Offline untouched.
        /// </summary>
        public void ClickDeviceDesc(object parameter)
        {
            List<object> parms = parameter as List<object>;
            MainWindow main_win = parms[0] as MainWindow;
            Device deviecFillInDriverPage = parms[1] as Device;
            DriverInfo di = new DriverInfo(deviecFillInDriverPage);
            bool has_no_latest_driver = false;
            if (parms.Count > 3)
            {
                has_no_latest_driver = Convert.ToBoolean(parms[3]);
            }
            
            // The DriverInfo window's DataContext is expected to be a DriverInfoViewModel; the
            // flags below are written onto it after its constructor has run.
            DriverInfoViewModel diViewModel = di.DataContext as DriverInfoViewModel;
            diViewModel.DeviceInfo.Is_Support_Update = has_no_latest_driver;

            diViewModel.Main_Window = main_win;

            if (parms.Count > 4)
            {
                DriverViewModel cur_driver_vm = parms[4] as DriverViewModel;
                diViewModel.Cur_Driver_VM = cur_driver_vm;
            }

            bool is_offline = false;
            // Is_Offline is written only when a sixth item exists; otherwise it keeps whatever
            // DeviceForDriverInfo set.
            if (parms.Count > 5)
            {
                is_offline = Convert.ToBoolean(parms[5]);
                diViewModel.DeviceInfo.Is_Offline = is_offline;
            }


            main_win.OpenWindowsByDecorator(di, main_win);
        }
    }
}
