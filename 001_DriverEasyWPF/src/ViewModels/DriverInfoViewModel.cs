/*
 * Backs the driver detail window. It wraps a Device in DeviceForDriverInfo, prepares the device
 * data through one of two routes, and sets a localized title by key. The one-argument constructor
 * runs InitDeviceInfo and chooses the title by device state. The two-argument form runs
 * DealDataForCompletedDevice and uses a fixed title. Callers fill in Main_Window and Cur_Driver_VM
 * after construction.
 */
using DriverEasyWPF.Models;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.ViewModels
{
    public class DriverInfoViewModel : NotificationObject
    {
        /// <summary>
        /// No constructor sets this; it stays null until the code that opens the window assigns it.
        /// </summary>
        private MainWindow mainWindow;

        public MainWindow Main_Window
        {
            get { return mainWindow; }
            set { 
                mainWindow = value;
                RaisePropertyChanged("Main_Window");
            }
        }

        /// <summary>
        /// Like Main_Window, this is left null unless the caller has a DriverViewModel to pass in.
        /// </summary>
        private DriverViewModel driverViewModel;

        public DriverViewModel Cur_Driver_VM
        {
            get { return driverViewModel; }
            set
            {
                driverViewModel = value;
                RaisePropertyChanged("Cur_Driver_VM");
            }
        }

        private Language language;

        /// <summary>
        /// 国际化语言类
        /// </summary>
        public Language Language
        {
            get { return language; }
            set { language = value; 
            RaisePropertyChanged("Language");
            }
        }

        private DeviceForDriverInfo deviceForDriverInfo;

        /// <summary>
        /// 设备的属性
        /// </summary>
        public DeviceForDriverInfo DeviceInfo
        {
            get { return deviceForDriverInfo; }
            set { 
                deviceForDriverInfo = value;
                RaisePropertyChanged("DeviceInfo");
            }
        }

        private string windowTitle;

        /// <summary>
        /// 驱动信息窗口标题
        /// </summary>
        public string WindowTitle
        {
            get { return windowTitle; }
            set 
            {
                windowTitle = value;
                RaisePropertyChanged("WindowTitle");
            }
        }

        public DriverInfoViewModel(Device device)
        {
            // Language must be set before the title lookups below, because they call GetInfoByKey
            // on it.
            this.Language = Language.GetInstance();
            DeviceInfo = new DeviceForDriverInfo(device);
            DeviceInfo.InitDeviceInfo();
            // A device with a NtordeVik gets the update-details title; otherwise it gets the plain
            // detail title.
            if (DeviceInfo.Device.NtordeVik != null)
            {
                WindowTitle = this.Language.GetInfoByKey("DriverUpdateDetails");
            }
            else
            {
                WindowTitle = this.Language.GetInfoByKey("DriverDetail");
            }
        }

        /// <summary>
        /// Used for devices after installation has completed. The data goes through
        /// DealDataForCompletedDevice instead of InitDeviceInfo, and the title always comes from
        /// the "DriverInfo" key.
        /// </summary>
        public DriverInfoViewModel(Device device, bool isForCompleted)
        {
            this.Language = Language.GetInstance();
            DeviceInfo = new DeviceForDriverInfo(device);
            DeviceInfo.DealDataForCompletedDevice();
            WindowTitle = this.Language.GetInfoByKey("DriverInfo");
        }

        /// <summary>
        /// 为设备信息界面标题设置不同语言的值，方便国际化
        /// </summary>
        public void SetWindowTitleWithKey(string key)
        {
            // Overwrites the title the constructor chose. The key is looked up through the same
            // Language instance, so it follows the current language.
            WindowTitle = this.Language.GetInfoByKey(key);
        }
        
    }
}
