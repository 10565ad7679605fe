/*
 * Holds one device row and the commands that open its detail window. The constructor wraps the
 * Device in DeviceForDriverInfo and binds two commands. Both commands expect a List<object> from
 * the view, with the MainWindow at index 0 and a row InsideDeviceViewModel at index 1.
 * ClickDeviceDesc also reads a flag at index 2 and optional items at 3 and 4. It builds a
 * DriverInfo window and configures its DriverInfoViewModel before showing it through
 * OpenWindowsByDecorator. ClickCompletedDeviceDesc opens the completed-download form of the same
 * window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.Models;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Views;

namespace DriverEasyWPF.ViewModels
{
    public class InsideDeviceViewModel:NotificationObject
    {
        /// <summary>
        /// Nothing in this class assigns Desc; it is filled from outside for the view to bind.
        /// </summary>
        private string desc;
        /// <summary>
        /// 设备的描述
        /// </summary>
        public string Desc
        {
            get { return desc; }
            set
            {
                desc = value;
                RaisePropertyChanged("Desc");
            }
        }

        private DeviceForDriverInfo deviceForDriverInfo;

        public DeviceForDriverInfo Device
        {
            get { return deviceForDriverInfo; }
            set { 
                deviceForDriverInfo = value;
                RaisePropertyChanged("Device");
            }
        }


        #region commands

        private DelegateCommand clickDeviceDescCommand;

        /// <summary>
        /// 点击设备描述触发的事件
        /// </summary>
        public DelegateCommand ClickDeviceDescCommand
        {
            get { return clickDeviceDescCommand; }
            set { clickDeviceDescCommand = value; }
        }

        private DelegateCommand clickCompletedDeviceDescCommand;

        /// <summary>
        /// 点击完成驱动下载后的设备描述
        /// </summary>
        public DelegateCommand ClickCompletedDeviceDescCommand
        {
            get { return clickCompletedDeviceDescCommand; }
            set { clickCompletedDeviceDescCommand = value; }
        }

        #endregion

        #region constructors

        public InsideDeviceViewModel(Device device)
        {
            this.Device = new DeviceForDriverInfo(device);
            ClickDeviceDescCommand = new DelegateCommand();
            ClickDeviceDescCommand.ExecuteAction = ClickDeviceDesc;

            ClickCompletedDeviceDescCommand = new DelegateCommand();
            ClickCompletedDeviceDescCommand.ExecuteAction = ClickCompletedDeviceDesc;
        }

        #endregion

        #region methods

        /// <summary>
        /// 单击设备描述事件
        /// </summary>
        /// <param name="parameter"></param>
        public void ClickDeviceDesc(object parameter)
        {
            
            // The device comes from the view model at index 1, not from this instance, so the row
            // that raised the command decides what is shown. Index 2 is read, so the list needs at
            // least three items. Convert.ToBoolean treats null as false and accepts "True"/"False"
            // strings.
            List<object> parms = parameter as List<object>;
            MainWindow mainWin = parms[0] as MainWindow;
            InsideDeviceViewModel insidedevice = parms[1] as InsideDeviceViewModel;
            bool is_updown = Convert.ToBoolean(parms[2]);
            // The DriverInfo window is expected to carry a DriverInfoViewModel as its DataContext;
            // the cast below relies on that.
            DriverInfo di = new DriverInfo(insidedevice.Device.Device);
            bool is_support_update = false;
            // Optional trailing items: index 3 is the support-update flag, which defaults to
            // false. Index 4 is the DriverViewModel. For example, a four-item list sets
            // Is_Support_Update but leaves Cur_Driver_VM null.
            if(parms.Count > 3)
            {
                is_support_update = Convert.ToBoolean(parms[3]);
            }
            DriverInfoViewModel diViewModel = di.DataContext as DriverInfoViewModel;
            // Assigned after the DriverInfoViewModel constructor has run, so it replaces whatever
            // value InitDeviceInfo left.
            diViewModel.DeviceInfo.Is_Support_Update = is_support_update;

            diViewModel.Main_Window = mainWin;

            if (parms.Count > 4)
            {
                DriverViewModel cur_driver_vm = parms[4] as DriverViewModel;
                diViewModel.Cur_Driver_VM = cur_driver_vm;
            }
            

            // The main window is passed both as the caller and as the decorator target, so the
            // detail window opens over it.
            mainWin.OpenWindowsByDecorator(di, mainWin);
           
        }

        /// <summary>
        /// 单击完成驱动下载后的设备描述
        /// </summary>
        /// <param name="parameter"></param>
        public void ClickCompletedDeviceDesc(object parameter)
        {
            // Only indexes 0 and 1 are read. Passing true selects DriverInfo's two-argument
            // constructor, the form used after a download has completed.
            List<object> parms = parameter as List<object>;
            MainWindow mainWin = parms[0] as MainWindow;
            InsideDeviceViewModel insidedevice = parms[1] as InsideDeviceViewModel;
            DriverInfo di = new DriverInfo(insidedevice.Device.Device, true);
            mainWin.OpenWindowsByDecorator(di, mainWin);
        }

        #endregion
    }
}
