/*
 * Builds the download page's driver lists from the locally stored download lists and a local
 * device scan, and keeps their counts, visibility flags and selection totals in step as items are
 * hidden, removed or restored. The constructor runs LoadDataFromDriversFile, which turns each
 * DriverFile into a DriverViewModel through InitDeviceList and spreads them over the miss, new,
 * unpluged, completed and ignore lists. It then runs LoadUptoDateDevcies, which fills the
 * up-to-date section from GetUptodateDeviceList. Command handlers take a List<object> whose
 * element positions are fixed by the views, and items are matched across lists by their Number,
 * which comes from one shared counter. Hiding an update first slides its row away, and a
 * DispatcherTimer then moves the item into the ignore list once the slide's duration has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Controls;
using Belrario.Driver.Core.Download;  
using DriverEasyWPF.Utils;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Media;
using DriverEasyWPF.Models;      
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.Commands;
using System.Windows.Threading;
using DriverEasyWPF.Services;
using DriverEasyWPF.Views;
using System.Windows.Interop;
using System.Reflection;
using Belrario.Driver.Core.Util;

namespace DriverEasyWPF.ViewModels
{
    public class DownloadViewModel : NotificationObject
    {
        /// <summary>
        /// remove_printer_drivers drops unpluged items whose first driver's MatchedDevice.DriverKey
        /// starts with this GUID or with PNPPRINTER_CLASS_GUID, compared without regard to case.
        /// </summary>
        public static readonly string PRINTER_CLASS_GUID = "{4d36e979-e325-11ce-bfc1-08002be10318}";
        public static readonly string PNPPRINTER_CLASS_GUID = "{4658ee7e-f050-11d1-b6bd-00c04fa372a7}";
        /// <summary>
        /// Each list except the completed one sorts items whose first driver's ClassGuid equals
        /// this value ahead of the rest. The ClassGuid is lowercased before the compare and this
        /// literal is already lowercase, so a case difference alone does not stop a match.
        /// </summary>
        public static readonly string NETWORK_CLASS_GUID = "{4d36e972-e325-11ce-bfc1-08002be10318}";

        #region Fields
        /// <summary>
        /// Holds the timer most recently created by ModifyGridAfterDone. Each hide makes a new
        /// timer, and the item that timer handles travels in its Tag, not in this field, so
        /// overlapping hides do not mix up their items.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer hideTimer;
        private MainWindowViewModel mainVM;
        private Language language;
        private DeviceListViewModel missDeviceListViewModel;
        private DeviceListViewModel newDeviceListViewModel;
        private DeviceListViewModel unplugedDeviceListViewModel;
        private UptoDateDeviceListViewModel uptoDateViewModel;
        private DeviceListViewModel completedDriverViewModel;
        private DeviceListViewModel ignoreDriverViewModel;
        /// <summary>
        /// Counts matched devices, not driver items, summed over the miss, new and unpluged lists
        /// only. Completed and ignored entries never add to it.
        /// </summary>
        private int totalDeviceCount;
        /// <summary>
        /// Set to true by RefreshTotalDeviceCount when the total drops to zero. Nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool isZeroDevice = false;
        /// <summary>
        /// Becomes true only through ChangeToCongratulation, and only once IsZeroDevice is already
        /// true.
        /// </summary>
        private bool isScanCongratulation = false;
        private bool isShowCompletedList = true;
        private List<Device> uptoDateDeviceList;
        /// <summary>
        /// Number of selected items in the miss, new and unpluged lists. Selections in the ignore
        /// list are not counted here.
        /// </summary>
        private int selectedDriverNum;
        private DelegateCommand clickDriverNameCommand;
        private DelegateCommand mouseEnterStatusImgCommand;
        private DelegateCommand clickUpdateCommand;
        private DelegateCommand clickDetailCommand;
        private DelegateCommand selectDriverCommand;
        private DelegateCommand selectDeviceCommand;
        private DelegateCommand downloadAllCommand;
        private DelegateCommand clickInstallCommand;
        private DelegateCommand viewDetailCommand;
        private DelegateCommand deleteDriverFileCommand;
        private DelegateCommand openFileLocationCommand;
        private DelegateCommand skipUpdateCommand;
        private DelegateCommand showSelectedHiddenDeviceCommand;
        private DelegateCommand rollbackDriverCommand;
        private DelegateCommand clickRollbackDriverInHistoryCommand;
        private DelegateCommand clickMoreCommand;
        #endregion

        #region Properties
        /// <summary>
        /// 用户语言选择服务
        /// </summary>
        public Language Language
        {
            get
            {
                return language;
            }
            set
            {
                this.language = value;
                this.RaisePropertyChanged("Language");
            }
        }
        public DeviceListViewModel MissDeviceListViewModel
        {
            get
            {
                return this.missDeviceListViewModel;
            }
            set
            {
                this.missDeviceListViewModel = value;
                this.RaisePropertyChanged("MissDeviceListViewModel");
            }
        }
        public DeviceListViewModel NewDeviceListViewModel
        {
            get
            {
                return this.newDeviceListViewModel;
            }
            set
            {
                this.newDeviceListViewModel = value;
                this.RaisePropertyChanged("NewDeviceListViewModel");
            }
        }
        public DeviceListViewModel UnplugedDeviceListViewModel
        {
            get
            {
                return this.unplugedDeviceListViewModel;
            }
            set
            {
                this.unplugedDeviceListViewModel = value;
                this.RaisePropertyChanged("UnplugedDeviceListViewModel");
            }
        }
        public UptoDateDeviceListViewModel UptoDateViewModel
        {
            get
            {
                return uptoDateViewModel;
            }
            set
            {
                uptoDateViewModel = value;
                RaisePropertyChanged("UptoDateViewModel");
            }
        }
        public DeviceListViewModel CompletedDriverViewModel
        {
            get
            {
                return this.completedDriverViewModel;
            }
            set
            {
                this.completedDriverViewModel = value;
                this.RaisePropertyChanged("CompletedDriverViewModel");
            }
        }
        public DeviceListViewModel IgnoreDriverViewModel
        {
            get
            {
                return this.ignoreDriverViewModel;
            }
            set
            {
                this.ignoreDriverViewModel = value;
                this.RaisePropertyChanged("IgnoreDriverViewModel");
            }
        }
        public int TotalDeviceCount
        {
            get
            {
                return this.totalDeviceCount;
            }
            set
            {
                this.totalDeviceCount = value;
                this.RaisePropertyChanged("TotalDeviceCount");
            }
        }
        /// <summary>
        /// Unlike the other properties, the setter raises no change notification, so a binding made
        /// before a new value is assigned keeps showing the old one.
        /// </summary>
        public MainWindowViewModel MainVM
        {
            get
            {
                return this.mainVM;
            }
            set
            {
                this.mainVM = value;
            }
        }
        /// <summary>
        /// Reads each list's DeviceCount as it stands, so callers update those counts first with
        /// RefreshDeviceCount or SummaryDeviceCount. For example, miss 3 + new 0 + unpluged 2 gives
        /// 5. It also needs all three list view models to exist, which holds only after
        /// LoadDataFromDriversFile has run. The selection totals are refreshed here too, because a
        /// removal that changes the count may also have removed selected items.
        /// </summary>
        public void RefreshTotalDeviceCount()
        {
            TotalDeviceCount = MissDeviceListViewModel.DeviceCount + NewDeviceListViewModel.DeviceCount + UnplugedDeviceListViewModel.DeviceCount;
            if (TotalDeviceCount == 0)
                IsZeroDevice = true;
            refresh_selected_driver_num();
            refresh_single_selected_driver_num();
        }
        /// <summary>
        /// Called after each removal in HiddenItem and DeletePluggedItem. It switches on the
        /// congratulation state only when the preceding RefreshTotalDeviceCount found no devices
        /// left.
        /// </summary>
        public void ChangeToCongratulation()
        {
            if (IsZeroDevice)
                IsScanCongratulation = true;
        }
        /// <summary>
        /// 获取or设置 是否显示“扫描完毕，您的设备没有丢失驱动程序”
        /// </summary>
        public bool IsZeroDevice
        {
            get
            {
                return this.isZeroDevice;
            }
            set
            {
                isZeroDevice = value;
                RaisePropertyChanged("IsZeroDevice");
            }
        }
        public bool IsScanCongratulation
        {
            get
            {
                return this.isScanCongratulation;
            }
            set
            {
                this.isScanCongratulation = value;
                this.RaisePropertyChanged("IsScanCongratulation");
            }
        }
        public List<Device> UptoDateDeviceList { get => uptoDateDeviceList; set { uptoDateDeviceList = value; RaisePropertyChanged("UptoDateDeviceList"); } }
        //
        // 摘要:
        //     获取或设置表示CompletedDriver是否处于打开下拉状态(默认true)。
        public bool IsShowCompletedList { get => isShowCompletedList; set { isShowCompletedList = value; RaisePropertyChanged("IsShowCompletedList"); } }

        //
        // 摘要:
        //     获取或设置选中的驱动数目。
        public int Selected_Driver_Num { get => selectedDriverNum; set { selectedDriverNum = value; RaisePropertyChanged("Selected_Driver_Num"); } }

        #region mvvm
        /// <summary>
        /// The command properties have plain setters with no change notification. The constructor
        /// assigns every instance it creates before the object can be bound, so views read those
        /// instances.
        /// </summary>
        public DelegateCommand ClickDriverNameCommand
        {
            get
            {
                return clickDriverNameCommand;
            }
            set
            {
                clickDriverNameCommand = value;
            }
        }
        public DelegateCommand MouseEnterStatusImgCommand
        {
            get
            {
                return mouseEnterStatusImgCommand;
            }
            set
            {
                mouseEnterStatusImgCommand = value;
            }
        }
        public DelegateCommand ClickUpdateCommand
        {
            get
            {
                return clickUpdateCommand;
            }
            set
            {
                clickUpdateCommand = value;
            }
        }
        public DelegateCommand ClickDetailCommand
        {
            get
            {
                return clickDetailCommand;
            }
            set
            {
                clickDetailCommand = value;
            }
        }
        /// <summary>
        /// 选择驱动例项命令
        /// </summary>
        public DelegateCommand SelectDriverCommand
        {
            get
            {
                return selectDriverCommand;
            }
            set
            {
                selectDriverCommand = value;
            }
        }
        /// <summary>
        /// 选择设备实例命令
        /// </summary>
        public DelegateCommand SelectDeviceCommand
        {
            get
            {
                return selectDeviceCommand;
            }
            set
            {
                selectDeviceCommand = value;
            }
        }
        /// <summary>
        /// 更新全部设备
        /// </summary>
        public DelegateCommand DownloadAllCommand
        {
            get
            {
                return downloadAllCommand;
            }
            set
            {
                downloadAllCommand = value;
            }
        }
        public DelegateCommand ClickInstallCommand
        {
            get
            {
                return clickInstallCommand;
            }
            set
            {
                clickInstallCommand = value;
            }
        }
        public DelegateCommand ViewDetailCommand
        {
            get
            {
                return viewDetailCommand;
            }
            set
            {
                viewDetailCommand = value;
            }
        }
        public DelegateCommand DeleteDriverFileCommand
        {
            get
            {
                return deleteDriverFileCommand;
            }
            set
            {
                deleteDriverFileCommand = value;
            }
        }
        public DelegateCommand OpenFileLocationCommand
        {
            get
            {
                return openFileLocationCommand;
            }
            set
            {
                openFileLocationCommand = value;
            }
        }
        public DelegateCommand SkipUpdateCommand
        {
            get
            {
                return skipUpdateCommand;
            }
            set
            {
                skipUpdateCommand = value;
            }
        }
        public DelegateCommand ShowSelectedHiddenDeviceCommand
        {
            get
            {
                return showSelectedHiddenDeviceCommand;
            }
            set
            {
                showSelectedHiddenDeviceCommand = value;
            }
        }
        public DelegateCommand RollbackDriverCommand
        {
            get
            {
                return rollbackDriverCommand;
            }
            set
            {
                rollbackDriverCommand = value;
            }
        }
        public DelegateCommand ClickRollbackDriverInHistoryCommand
        {
            get
            {
                return clickRollbackDriverInHistoryCommand;
            }
            set
            {
                clickRollbackDriverInHistoryCommand = value;
            }
        }
        public DelegateCommand Click_More_Command
        {
            get
            {
                return clickMoreCommand;
            }
            set
            {
                clickMoreCommand = value;
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// LoadDataFromDriversFile creates the list view models that every later call reads, so it
        /// runs before LoadUptoDateDevcies and before any command can fire.
        /// CompletedDriverViewModel gets an empty list first and is then replaced inside
        /// LoadDataFromDriversFile.
        /// </summary>
        public DownloadViewModel()
        {
            this.Language = DriverEasyWPF.Language.GetInstance();
            this.CompletedDriverViewModel = new DeviceListViewModel(false);
            this.CompletedDriverViewModel.DriverViewModelList = new ObservableCollection<DriverViewModel>();
           
            this.LoadDataFromDriversFile();
            this.LoadUptoDateDevcies();

            this.DownloadAllCommand = new DelegateCommand();
            this.ClickInstallCommand = new DelegateCommand();
            this.ClickInstallCommand.ExecuteAction = new Action<object>(this.Install);
            this.ClickUpdateCommand = new DelegateCommand();

            this.ViewDetailCommand = new DelegateCommand();
            // ViewDetail, DeleteDriverFile and SkipUpdate unpack their parameter as a List<object>
            // in a fixed order, so the XAML that builds the command parameter must keep that
            // order.
            this.ViewDetailCommand.ExecuteAction = new Action<object>(this.ViewDetail);
            this.ClickDetailCommand = new DelegateCommand();
            this.ClickDetailCommand.ExecuteAction = new Action<object>(this.DriverDetail);
            this.DeleteDriverFileCommand = new DelegateCommand();
            this.DeleteDriverFileCommand.ExecuteAction = new Action<object>(this.DeleteDriverFile);
            this.OpenFileLocationCommand = new DelegateCommand();
            this.OpenFileLocationCommand.ExecuteAction = new Action<object>(this.OpenFileLocation);
            this.RollbackDriverCommand = new DelegateCommand();
            ClickRollbackDriverInHistoryCommand = new DelegateCommand();
            this.SkipUpdateCommand = new DelegateCommand();
            SkipUpdateCommand.ExecuteAction = new Action<object>(this.SkipUpdate);

            ShowSelectedHiddenDeviceCommand = new DelegateCommand();
            ShowSelectedHiddenDeviceCommand.ExecuteAction = new Action<object>(ShowSelectedHiddenDevice);


            Click_More_Command = new DelegateCommand();
            Click_More_Command.ExecuteAction = new Action<object>(Click_More_Handler);
        }
        /// <summary>
        /// Each call replaces UptoDateViewModel with a new instance, so bindings to the old
        /// instance are refreshed through the property change. With 4 devices the title reads like
        /// "text (4)", and an empty list sets NeedShow to false and hides the section.
        /// </summary>
        public void LoadUptoDateDevcies()
        {

            this.UptoDateViewModel = new UptoDateDeviceListViewModel();
            this.UptoDateViewModel.UptoDateDeviceList = new ObservableCollection<Device>(GetUptodateDeviceList());
            this.UptoDateViewModel.DeviceTitle = FormatTheDeviceTitle(Language.GetInfoByKey("UpToDateDriver"), this.UptoDateViewModel.UptoDateDeviceList.Count);
            this.UptoDateViewModel.NeedShow = this.UptoDateViewModel.UptoDateDeviceList.Count > 0;
        }
        /// <summary>
        /// Reads the stored DownloadLists once and builds the five list view models from it, each
        /// in the same order: convert, sort, mark the last item, attach collection and selection
        /// handlers, then count devices and set visibility. Every list view model is assigned to
        /// its property only after its items exist, and RefreshTotalDeviceCount runs last because
        /// it reads all three counted lists.
        /// </summary>
        public void LoadDataFromDriversFile()
        {
            BuildDownloadListHandler buildDownloadListHandler = new BuildDownloadListHandler();
            DownloadLists downloadLists = buildDownloadListHandler.GetDownloadListFromLocal();
            ObservableCollection<DriverFile> observableCollection = new ObservableCollection<DriverFile>(downloadLists.MissDriverList);
            ObservableCollection<DriverFile> observableCollection2 = new ObservableCollection<DriverFile>(downloadLists.NtordeVikList);
            ObservableCollection<DriverFile> observableCollection3 = new ObservableCollection<DriverFile>(downloadLists.UnplugedDriverList);
            ObservableCollection<DriverFile> observableCollection4 = new ObservableCollection<DriverFile>(downloadLists.CompletedDriverList);
            ObservableCollection<DriverFile> driverFiles_Ignore = new ObservableCollection<DriverFile>(downloadLists.IgnoreDriverlist);

            // The miss, new, unpluged and ignore lists receive this instance as DownloadViewModel.
            // The miss, new and unpluged lists are built with true and the completed and ignore
            // lists with false.
            DeviceListViewModel deviceList_miss = new DeviceListViewModel(true);
            deviceList_miss.DownloadViewModel = this;
            ObservableCollection<DriverViewModel> driverViewModelList_Miss = new ObservableCollection<DriverViewModel>();
            DeviceListViewModel deviceList_New = new DeviceListViewModel(true);
            deviceList_New.DownloadViewModel = this;
            ObservableCollection<DriverViewModel> driverViewModelList_new = new ObservableCollection<DriverViewModel>();

            DeviceListViewModel deviceList_Unpluged = new DeviceListViewModel(true);
            deviceList_Unpluged.DownloadViewModel = this;
            ObservableCollection<DriverViewModel> driverViewModelList_UnPluged = new ObservableCollection<DriverViewModel>();

            DeviceListViewModel dlvm_Unhide = new DeviceListViewModel(false);
            ObservableCollection<DriverViewModel> driverViewModelList_Completed = new ObservableCollection<DriverViewModel>();

            DeviceListViewModel deviceList_Ig = new DeviceListViewModel(false);
            deviceList_Ig.DownloadViewModel = this;
            ObservableCollection<DriverViewModel> driverViewModelList_Ignore = new ObservableCollection<DriverViewModel>();


            // A single running counter is passed by ref through every InitDeviceList call, so
            // Numbers stay distinct across the lists. For example, with 2 miss items and 1 new
            // item, the miss items get 1 and 2 and the new item gets 3. HiddenItem,
            // DeletePluggedItem and isExist rely on this when they match by Number.
            int itemIndex = 1;

            //missing driver
            InitDeviceList(observableCollection, driverViewModelList_Miss, driverViewModelList_Completed,
            true, ref itemIndex, true, false);
            // New and unpluged items also start selected, but they pass false for isHideButton, so
            // their uninstall ability is checked. The ignore call passes isIgnoreList and starts
            // its items unselected. All four calls share the completed list, and its duplicate
            // check keeps the first driver seen for a unique key, so the call order decides which
            // list's copy appears there.
            InitDeviceList(observableCollection2, driverViewModelList_new, driverViewModelList_Completed,
             true, ref itemIndex, false, false);
            InitDeviceList(observableCollection3, driverViewModelList_UnPluged, driverViewModelList_Completed,
             true, ref itemIndex, false, false);

            InitDeviceList(driverFiles_Ignore, driverViewModelList_Ignore, driverViewModelList_Completed,
           false, ref itemIndex, false, true);

            MissDeviceListViewModel = deviceList_miss;
            // OrderByDescending on a bool puts network-class items (true) first, then orders by
            // the first inside device's Desc, descending. Every item therefore needs at least one
            // driver and one inside device, and the order that InitDeviceList gave by inserting at
            // index 0 is discarded.
            MissDeviceListViewModel.DriverViewModelList = new ObservableCollection<DriverViewModel>(driverViewModelList_Miss.OrderByDescending(c => c.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenByDescending(c => c.InsideDeviceViewModelList[0].Desc));

            // The flag goes on the last element of the sorted list. ItemPosition.Last, passed to
            // the shared collection handler just below, names the same end for later changes.
            if (MissDeviceListViewModel.DriverViewModelList.Count > 0)
                MissDeviceListViewModel.DriverViewModelList.Last().IsFirstItem = true;

            // The handler is attached after the sorted collection has been built, so the initial
            // fill raises no events and only later adds and removes reach it.
            MissDeviceListViewModel.DriverViewModelList.CollectionChanged += (sender, e) => { DriverEasyWPF.Utils.Functions.DriverViewModelList_CollectionChanged(sender, e, ItemPosition.Last); };
            // Runs after DriverViewModelList is assigned so that it covers the final, sorted
            // items.
            MissDeviceListViewModel.BindingDriverSelectedEvent();
            // SummaryNeedShow reads DeviceCount, so the count must be computed first.
            SummaryDeviceCount(MissDeviceListViewModel);

            SummaryNeedShow(MissDeviceListViewModel);

            NewDeviceListViewModel = deviceList_New;
            NewDeviceListViewModel.DriverViewModelList = new ObservableCollection<DriverViewModel>(driverViewModelList_new.OrderByDescending(c => c.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenByDescending(c => c.InsideDeviceViewModelList[0].Desc));
            if (NewDeviceListViewModel.DriverViewModelList.Count > 0)
                NewDeviceListViewModel.DriverViewModelList.Last().IsFirstItem = true;
            NewDeviceListViewModel.DriverViewModelList.CollectionChanged += (sender, e) => { DriverEasyWPF.Utils.Functions.DriverViewModelList_CollectionChanged(sender, e, ItemPosition.Last); };
            NewDeviceListViewModel.BindingDriverSelectedEvent();
            SummaryDeviceCount(NewDeviceListViewModel);

            SummaryNeedShow(NewDeviceListViewModel);

            UnplugedDeviceListViewModel = deviceList_Unpluged;
            //过滤打印机驱动
            driverViewModelList_UnPluged = remove_printer_drivers(driverViewModelList_UnPluged);
            UnplugedDeviceListViewModel.DriverViewModelList = new ObservableCollection<DriverViewModel>(driverViewModelList_UnPluged.OrderByDescending(c => c.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenByDescending(c => c.InsideDeviceViewModelList[0].Desc));
            if (UnplugedDeviceListViewModel.DriverViewModelList.Count > 0)
                UnplugedDeviceListViewModel.DriverViewModelList.Last().IsFirstItem = true;
            UnplugedDeviceListViewModel.DriverViewModelList.CollectionChanged += (sender, e) => { DriverEasyWPF.Utils.Functions.DriverViewModelList_CollectionChanged(sender, e, ItemPosition.Last); };
            UnplugedDeviceListViewModel.BindingDriverSelectedEvent();
            SummaryDeviceCount(UnplugedDeviceListViewModel);

            SummaryNeedShow(UnplugedDeviceListViewModel);

            //已完成
            CompletedDriverViewModel = dlvm_Unhide;
            // Completed items are sorted by Desc alone, with no network-first ordering.
            CompletedDriverViewModel.DriverViewModelList = new ObservableCollection<DriverViewModel>(driverViewModelList_Completed.OrderByDescending(c => c.InsideDeviceViewModelList[0].Desc));
            if (CompletedDriverViewModel.DriverViewModelList.Count > 0)
                CompletedDriverViewModel.DriverViewModelList.Last().IsFirstItem = true;
            CompletedDriverViewModel.DriverViewModelList.CollectionChanged += (sender, e) => { DriverEasyWPF.Utils.Functions.DriverViewModelList_CollectionChanged(sender, e, ItemPosition.Last); };
            // The count is computed inline, and this list gets no selection event binding and no
            // NeedShow update here, so its visibility depends on its own default and on
            // IsShowCompletedList.
            CompletedDriverViewModel.DeviceCount = CompletedDriverViewModel.DriverViewModelList.Sum(c => c.DriverFile.MathcedDevices.Count);

            IgnoreDriverViewModel = deviceList_Ig;
            IgnoreDriverViewModel.DriverViewModelList = new ObservableCollection<DriverViewModel>(driverViewModelList_Ignore.OrderByDescending(c => c.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenByDescending(c => c.InsideDeviceViewModelList[0].Desc));
            if (IgnoreDriverViewModel.DriverViewModelList.Count > 0)
                IgnoreDriverViewModel.DriverViewModelList.Last().IsFirstItem = true;
            IgnoreDriverViewModel.DriverViewModelList.CollectionChanged += (sender, e) => { DriverEasyWPF.Utils.Functions.DriverViewModelList_CollectionChanged(sender, e, ItemPosition.Last); };
            IgnoreDriverViewModel.BindingDriverSelectedEvent();
            SummaryDeviceCount(IgnoreDriverViewModel);

            SummaryNeedShow(IgnoreDriverViewModel);

            RefreshTotalDeviceCount();

            refresh_selected_driver_num();
            refresh_single_selected_driver_num();

        }

        /// <summary>
        /// Where is lazy, so the key checks actually run while the new collection is being filled
        /// inside the try. If evaluating any item throws, the whole input list is returned
        /// unfiltered, not a partly filtered one.
        /// </summary>
        public ObservableCollection<DriverViewModel> remove_printer_drivers(ObservableCollection<DriverViewModel> unplugedDriverViewModelList)
        {
            try
            {
                var t = unplugedDriverViewModelList.Where(o => !o.DriverFile.Drivers[0].MatchedDevice.DriverKey.StartsWith(PRINTER_CLASS_GUID, StringComparison.OrdinalIgnoreCase) &&
                                                            !o.DriverFile.Drivers[0].MatchedDevice.DriverKey.StartsWith(PNPPRINTER_CLASS_GUID, StringComparison.OrdinalIgnoreCase));
                return new ObservableCollection<DriverViewModel>(t);
            }
            catch (Exception)
            {
                return unplugedDriverViewModelList;
            }
        }
        /// <summary>
        /// Sums matched devices per driver file, not list items. For example, two files matching 3
        /// and 1 devices give a DeviceCount of 4.
        /// </summary>
        public void SummaryDeviceCount(DeviceListViewModel listViewModel)
        {
            listViewModel.DeviceCount = listViewModel.DriverViewModelList.Sum(c => c.DriverFile.MathcedDevices.Count);
        }
        /// <summary>
        /// Visibility follows the device count here, whereas RefreshNeedToShow, used after
        /// removals, follows the item count.
        /// </summary>
        public void SummaryNeedShow(DeviceListViewModel listViewModel)
        {
            listViewModel.NeedShow = listViewModel.DeviceCount > 0;
        }
        /// <summary>
        /// 驱动本地Insatance转换为ViewModel
        /// </summary>
        /// <param name="driverFiles"></param>
        /// <param name="driverViewModelList"></param>
        /// <param name="driverViewModelList_Hidden"></param>
        /// <param name="isSelected"></param>
        /// <param name="itemIndex"></param>
        /// <param name="isHideButton"></param>
        /// <param name="isIgnoreList"></param>
        private void InitDeviceList(ObservableCollection<DriverFile> driverFiles, ObservableCollection<DriverViewModel> driverViewModelList,
          ObservableCollection<DriverViewModel> driverViewModelList_Hidden, bool isSelected, ref int itemIndex, bool isHideButton, bool isIgnoreList)
        {

            // Each file becomes a DriverViewModel numbered from the shared counter. Finished files
            // marked ShowInCompleted go to the completed list, and every other file goes to the
            // front of the target list; in the ignore list that happens only when ShowInHidden is
            // true. The counter advances only when an item enters the target list, so a completed
            // item shares its Number with the next item added. For example, with itemIndex 3, a
            // completed file gets 3 and the following new file also gets 3.
            foreach (DriverFile driverFile in driverFiles)
            {
                DriverViewModel driverViewModel = new DriverViewModel();
                driverViewModel.DriverFile = driverFile;
                driverViewModel.IconUrl = "";
                driverViewModel.Number = itemIndex;
                // Every item starts with the non-hover status icon.
                driverViewModel.StatusUrl = GetImageUrl(false);

                driverViewModel.IsSelected = isSelected;
                

               
                // Builds InsideDeviceViewModelList, which the sorts and ViewDetail index at [0],
                // so it runs before the item is placed in any list.
                driverViewModel.InitInsideDeviceViewModel();

                driverViewModel.DownloadSizeView = GetDownloadProgressView(driverFile);
                // Only Downloading and Finished are carried over to the button state, and any
                // other stored state shows as 0. A Finished file is also marked as successfully
                // updated on its DriverFile when it loads.
                switch (driverFile.UpdateState)
                {
                    case (int)DriverState.Downloading:
                    case (int)DriverState.Finished:
                        driverViewModel.UpdateSatebtn = driverFile.UpdateState;
                        if (driverFile.UpdateState == (int)DriverState.Finished)
                            driverViewModel.DriverFile.UpdateSuccess();
                        break;
                    default:
                        driverViewModel.UpdateSatebtn = 0;
                        break;
                }
               
                //已下载
                if (driverFile.UpdateState == (int)DriverState.Finished && driverFile.ShowInCompleted)
                {
                    // Duplicates are detected by the first driver's make_unique_key. A later file
                    // with the same key is skipped entirely and appears in no list, so the counter
                    // is not advanced for it either.
                    if (driverViewModelList_Hidden.Any(x => x.DriverFile.Drivers[0].make_unique_key().Equals(driverViewModel.DriverFile.Drivers[0].make_unique_key())))
                    {
                        continue;
                    }
                    driverViewModelList_Hidden.Add(driverViewModel);
                }
                else
                {
                    // Items whose list hides the buttons cannot be uninstalled or rolled back. For
                    // the other lists, uninstall ability is checked against the matched device's
                    // registry location, while Can_Rollback keeps its default until
                    // Click_More_Handler sets it.
                    if (isHideButton == true)
                    {
                        driverViewModel.Can_Uninstall = false;
                        driverViewModel.Can_Rollback = false;
                    }
                    else
                    {
                        driverViewModel.Can_Uninstall = Belrario.Driver.Core.Tools.Common.ToolsDriver.can_uninstall(driverViewModel.DriverFile.Drivers[0].MatchedDevice.LocationOfReg);
                    }

                    if (isIgnoreList)
                    {
                        if (driverFile.ShowInHidden)
                        {
                            // A file in the ignore set whose ShowInHidden is false is dropped
                            // without taking a Number.
                            driverViewModelList.Insert(0, driverViewModel);
                            itemIndex++;
                        }
                    }
                    else
                    {
                        driverViewModelList.Insert(0, driverViewModel);
                        itemIndex++;
                    }
                }

            }

        }
        /// <summary>
        /// 获取用于显示的按钮状态图标路径
        /// </summary>
        /// <param name="isHover"></param>
        /// <returns></returns>                                
        public string GetImageUrl(bool isHover)
        {
            string btnState = string.Empty;
            if (isHover)
            {
                btnState = "icon-info-h.png";
            }
            else
            {
                btnState = "icon-info-n.png";
            }

            return string.Format("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Interface/scan/{0}.png", btnState);
        }
        /// <summary>
        /// 格式化标题
        /// </summary>
        /// <param name="content"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public string FormatTheDeviceTitle(string content, int number)
        {
            // For example, ("Drivers", 3) gives "Drivers (3)".
            return string.Format("{0} ({1})", content, number);
        }
        /// <summary>
        /// 更新全部
        /// </summary>
        /// <param name="parameter"></param>
        public void DownloadAll(object parameter)
        {

        }
        public void Install(object parameter)
        {
        }

        public void Update(object parameter)
        {

        }

        /// <summary>
        /// Finds the item whose Number equals RestartHelper.Item and opens an UpdateOne dialog for
        /// it, owned by the given window. When no list holds that number, isExist returns group 0
        /// and index 0, and the switch acts on that pair only if 0 is one of the positions it
        /// handles. Any exception is reported through GoogleAnalytics.ExceptionAnalytics with the
        /// startup version and the inner exception message, and is not rethrown.
        /// </summary>
        public void restartUpdate(MainWindow windowOwner, MainWindowViewModel mainViewModel)
        {
            int[] outputArray = isExist();
            int existIndex = outputArray[0];//属于哪一个分组
            int itemIndex = outputArray[1];//哪一个Item
            try
            {
                switch (existIndex)
                {
                    case (int)DriverViewModelPosition.MissList:
                        UpdateOne update1 = new UpdateOne(this.MissDeviceListViewModel.DriverViewModelList[itemIndex], windowOwner, mainViewModel);
                        update1.show_dialog_with_ga();
                        break;
                    case (int)DriverViewModelPosition.NewDeviceList:
                        UpdateOne update2 = new UpdateOne(this.NewDeviceListViewModel.DriverViewModelList[itemIndex], windowOwner, mainViewModel);
                        update2.show_dialog_with_ga();
                        break;
                    case (int)DriverViewModelPosition.UnplugeList:
                        UpdateOne update3 = new UpdateOne(this.UnplugedDeviceListViewModel.DriverViewModelList[itemIndex], windowOwner, mainViewModel);
                        update3.show_dialog_with_ga();
                        break;
                }

            }
            catch (Exception ex)
            {
                Belrario.Driver.Core.Domain.GoogleAnalytics.ExceptionAnalytics(DriverEasyWPF.Utils.UIUtil.GetFormatVersionForStartup(), Belrario.Driver.Core.Util.Utility.get_inner_excetion_message(ex), 0);
            }


        }

        /// <summary>
        /// 获取正在下载的Item
        /// </summary>
        /// <returns></returns>
        public DriverViewModel GetDriverItem()
        {
            int[] outputArray = isExist();
            int existIndex = outputArray[0];//属于哪一个分组
            int itemIndex = outputArray[1];//哪一个Item

            DriverViewModel driverViewModel = new DriverViewModel();
            switch (existIndex)
            {
                case (int)DriverViewModelPosition.MissList:
                    return this.MissDeviceListViewModel.DriverViewModelList[itemIndex];

                case (int)DriverViewModelPosition.NewDeviceList:
                    return this.NewDeviceListViewModel.DriverViewModelList[itemIndex];

                case (int)DriverViewModelPosition.UnplugeList:
                    return this.UnplugedDeviceListViewModel.DriverViewModelList[itemIndex];

                default:
                    return null;
            }
        }


        /// <summary>
        /// 是否是正在下载的Item
        /// </summary>
        /// <returns></returns>
        private int[] isExist()
        {
            bool isHave = false;

            int existIndex = 0;//属于哪一个分组
            int itemIndex = 0;//哪一个Item

            #region 查找Miss列表
            for (int i = 0; i < this.MissDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.MissDeviceListViewModel.DriverViewModelList[i];
                if (driverVM.Number == RestartHelper.Item)
                {
                    isHave = true;
                    existIndex = (int)DriverViewModelPosition.MissList;
                    itemIndex = i;

                    break;
                }
            }
            #endregion
            #region 查找New Device列表
            if (!isHave)
            {
                for (int i = 0; i < this.NewDeviceListViewModel.DriverViewModelList.Count; i++)
                {
                    DriverViewModel driverVM = this.NewDeviceListViewModel.DriverViewModelList[i];
                    if (driverVM.Number == RestartHelper.Item)
                    {
                        isHave = true;
                        existIndex = (int)DriverViewModelPosition.NewDeviceList;
                        itemIndex = i;
                        break;
                    }

                }
            }
            #endregion
            #region 查找UnPluge列表
            if (!isHave)
            {
                for (int i = 0; i < this.UnplugedDeviceListViewModel.DriverViewModelList.Count; i++)
                {
                    DriverViewModel driverVM = this.UnplugedDeviceListViewModel.DriverViewModelList[i];
                    if (driverVM.Number == RestartHelper.Item)
                    {
                        isHave = true;
                        existIndex = (int)DriverViewModelPosition.UnplugeList;
                        itemIndex = i;
                        break;
                    }

                }
            }
            #endregion
            return new int[] { existIndex, itemIndex };
        }
        /// <summary>
        /// The parameter must be the Button itself. Its context menu is opened programmatically and
        /// made its own DataContext, so bindings inside the menu resolve against the menu, not the
        /// row.
        /// </summary>
        public void DriverDetail(object parameter)
        {
            ContextMenu menu = ((System.Windows.Controls.Button)parameter).ContextMenu;
            menu.DataContext = menu;
            menu.IsOpen = true;

        }
        // 是否是在更新前查看更新
        public void ViewDetail(object parameter)
        {
            List<object> parameterList = (List<object>)parameter;
            MainWindow windowOwner = parameterList[0] as MainWindow;
            DriverViewModel driverViewModel = (DriverViewModel)parameterList[1];

            bool isSupportUpdate = false;//是否需要更新按钮
            if (parameterList.Count > 2)
            {
                isSupportUpdate = Convert.ToBoolean(parameterList[2]);
            }
            DriverInfo driverInfo = new DriverInfo(driverViewModel.InsideDeviceViewModelList[0].Device.Device);
            DriverInfoViewModel driverInfoViewModel = (DriverInfoViewModel)driverInfo.DataContext;
            driverInfoViewModel.DeviceInfo.Is_Support_Update = isSupportUpdate;
            driverInfoViewModel.Main_Window = windowOwner;
            driverInfoViewModel.Cur_Driver_VM = driverViewModel;
            windowOwner.OpenWindowsByDecorator(driverInfo, windowOwner);
        }
        /// <summary>
        /// 删除驱动下载后的文件
        /// </summary>
        /// <param name="parameter"></param>
        public void DeleteDriverFile(object parameter)
        {
            List<object> parameterList = (List<object>)parameter;
            MainWindow windowOwner = parameterList[0] as MainWindow;
            DriverViewModel driverViewModel = (DriverViewModel)parameterList[1];
            try
            {
                driverViewModel.DriverFile.DeleteLocalFile();
                driverViewModel.DownloadSizeView = string.Empty;
                if (!driverViewModel.DriverFile.IsUpdateSucceed)
                {
                    driverViewModel.UpdateSatebtn = 0;
                    driverViewModel.DriverFile.UpdateState = 0;
                }
            }
            catch (Exception e)
            {
                CMessageBox.ShowDecorator(string.Format("{0} ", Language.GetInfoByKey("ErrorDetail")) + e.Message, "DeleteErrorTitle", CMessageBoxButton.OK
                            , CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, windowOwner, windowOwner.busyDecorator_0);

            }

        }
        /// <summary>
        /// The parameter must be a DriverViewModel, because the cast yields null for anything else.
        /// </summary>
        public void OpenFileLocation(object parameter)
        {
            (parameter as DriverViewModel).DriverFile.OpenFolder();
        }

        /// <summary>
        /// 显示隐藏的设备
        /// </summary>
        /// <param name="parameter"></param>
        public void ShowSelectedHiddenDevice(object parameter)
        {
            SettingsWindow settingWindow = parameter as SettingsWindow;
            if (CMessageBox.ShowDecorator(Language.GetInfoByKey("SureWantShow"), "ShowHiddenDevices", CMessageBoxButton.YesNo
           , CMessageBoxImage.Information, CMessageBoxDefaultButton.Yes, settingWindow, settingWindow.busyDecorator_0).Equals(CMessageBoxResult.No))
            {
                return;
            }
            if (IgnoreDriverViewModel.DriverViewModelList.Count(c => c.IsSelected) == 0)
            {
                CMessageBox.ShowDecorator("no select items!", "info", CMessageBoxButton.YesNo
               , CMessageBoxImage.Information, CMessageBoxDefaultButton.Yes, settingWindow, settingWindow.busyDecorator_0);

                return;
            }
            List<string> lct = new List<string>();

            for (int i = IgnoreDriverViewModel.DriverViewModelList.Count - 1; i >= 0; i--)
            {
                DriverViewModel driverViewModel = IgnoreDriverViewModel.DriverViewModelList[i];
                if (driverViewModel.IsSelected)
                {
                    string url_path_sha256 = string.Empty;
                    if (driverViewModel.DriverFile.IsInfstru)
                    {
                        url_path_sha256 = DownloadList.get_url_path_sha256(driverViewModel.DriverFile.Drivers[0].make_unique_key());
                    }
                    else
                    {
                        url_path_sha256 = DownloadList.get_url_path_sha256(driverViewModel.DriverFile.DownloadPath);
                    }
                    lct.Add(url_path_sha256);
                    IgnoreDriverViewModel.DriverViewModelList.RemoveAt(i);

                }

            }

            DownloadList.GetInstance().restore_selected_ignore_devices(lct);
            IgnoreDriverViewModel.RefreshDeviceCount();

            refresh_selected_driver_num();
            refresh_single_selected_driver_num();

            CMessageBox.ShowDecorator(Language.GetInfoByKey("HiddenShowAgain"), "ShowHiddenDevices", CMessageBoxButton.OK
            , CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, settingWindow, settingWindow.busyDecorator_0);



        }
        /// <summary>
        /// Expects [MainWindow, ItemsControl, Grid, DriverViewModel]. The row is hidden only when
        /// the user answers Yes; the animation and the later move to the ignore list both start
        /// from here.
        /// </summary>
        public void SkipUpdate(object parameter)
        {
            List<object> objectList = (List<object>)parameter;
            MainWindow windowOwner = (MainWindow)objectList[0];
            ItemsControl itemsControl = objectList[1] as ItemsControl;
            Grid grid = objectList[2] as Grid;
            DriverViewModel driverViewModel = objectList[3] as DriverViewModel;

            if (CMessageBox.ShowDecorator(Language.GetInfoByKey("SureWantHide"), this.Language.GetInfoByKey("NewUpdateWillShow"), "HideUpdate", CMessageBoxButton.YesNo
                , CMessageBoxImage.Information, CMessageBoxDefaultButton.Yes, windowOwner, windowOwner.busyDecorator_0)
                .Equals(CMessageBoxResult.Yes))
            {
                DoDropdownAnimation(itemsControl, driverViewModel, grid);
            }
        }
        /// <summary>
        /// 实现跳过此更新下拉动画
        /// </summary>
        /// <param name="itemsControl"></param>
        /// <param name="driverVM"></param>
        /// <param name="driverGrid"></param>
        public void DoDropdownAnimation(ItemsControl itemsControl, DriverViewModel driverVM, Grid driverGrid)
        {
            #region 屏蔽按钮或更新操作
            driverGrid.Background = new SolidColorBrush(Colors.PapayaWhip);
            driverGrid.IsEnabled = false;
            #endregion
            #region 计算动画时间
            double fixedSpeed = 400.0;
            double itemsControlHeight = itemsControl.ActualHeight;
            double totalHeight = itemsControlHeight - driverGrid.TranslatePoint(new Point(), itemsControl).Y;
            double second = totalHeight / fixedSpeed;
            #endregion
            #region 初始化位移动画的参数
            TranslateTransform tt = new TranslateTransform(0, 0);//初始化
            FrameworkElement frameworkElement = itemsControl.ItemContainerGenerator.ContainerFromItem(driverVM) as FrameworkElement;//初始化子控件
            frameworkElement.RenderTransform = tt;//初始化位移动画属性

            DoubleAnimation da = new DoubleAnimation();
            da.Duration = new Duration(TimeSpan.FromSeconds(second));
            da.From = 0;
            da.To = -totalHeight;
            #endregion
            tt.BeginAnimation(TranslateTransform.YProperty, da);
            // The timer is given the same duration as the animation, so the item leaves its list
            // only after the slide finishes.
            ModifyGridAfterDone(driverVM, driverGrid, second);
        }


        private void ModifyGridAfterDone(DriverViewModel driverViewModel, Grid grid, double seconds)
        {
            // A new timer is created per call. Its Tag carries the item and the lambda captures
            // the grid, so each pending hide keeps its own data even when another hide starts
            // before it fires.
            hideTimer = new System.Windows.Threading.DispatcherTimer();
            hideTimer.Tag = driverViewModel;
            hideTimer.Tick += (sender, e) => this.timer_Tick(sender, e, grid);
            hideTimer.Interval = TimeSpan.FromSeconds(seconds);
            hideTimer.Start();

        }
        /// <summary>
        /// Stopping the timer first makes each timer fire only once, and the item is then hidden
        /// and recorded as shown in the hidden list.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e, Grid grid)
        {
            System.Windows.Threading.DispatcherTimer timer = (System.Windows.Threading.DispatcherTimer)sender;
            timer.Stop();
            DriverViewModel driverViewModel = timer.Tag as DriverViewModel;
            HiddenItem(driverViewModel, true);
        }
        /// <summary>
        /// 跳过此更新 （改source的文件显示）
        /// </summary>
        /// <param name="driverViewModel"></param>
        /// <param name="showInHidden"></param>
        public void HiddenItem(DriverViewModel driverViewModel, bool showInHidden)
        {
            DownloadList downloadList = DownloadList.GetInstance();
            driverViewModel.DriverFile.ShowInHidden = showInHidden;
            downloadList.AddIgnoreList(driverViewModel.DriverFile);
            driverViewModel.IsSelected = false;


            if (showInHidden)
            {
                IgnoreDriverViewModel.DriverViewModelList.Add(driverViewModel);
                IgnoreDriverViewModel.BindingDriverSelectedEvent(driverViewModel);

                RefreshNeedToShow(IgnoreDriverViewModel);
                IgnoreDriverViewModel.RefreshDeviceCount();
            }
            //直接修改原先列表的
            for (int i = 0; i < this.MissDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.MissDeviceListViewModel.DriverViewModelList[i];
                if (driverVM.Number == driverViewModel.Number)
                {
                    MissDeviceListViewModel.remove_driver_selected_event(driverViewModel);
                    MissDeviceListViewModel.DriverViewModelList.RemoveAt(i);
                    RefreshNeedToShow(MissDeviceListViewModel);
                    MissDeviceListViewModel.RefreshDeviceCount();
                    RefreshTotalDeviceCount();
                    ChangeToCongratulation();
                    return;
                }
            }
            for (int i = 0; i < this.NewDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.NewDeviceListViewModel.DriverViewModelList[i];
                if (driverVM.Number == driverViewModel.Number)
                {
                    NewDeviceListViewModel.remove_driver_selected_event(driverViewModel);
                    NewDeviceListViewModel.DriverViewModelList.RemoveAt(i);
                    RefreshNeedToShow(NewDeviceListViewModel);
                    NewDeviceListViewModel.RefreshDeviceCount();
                    RefreshTotalDeviceCount();
                    ChangeToCongratulation();
                    return;
                }
            }

            for (int i = 0; i < this.UnplugedDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.UnplugedDeviceListViewModel.DriverViewModelList[i];
                if (driverVM.Number == driverViewModel.Number)
                {
                    UnplugedDeviceListViewModel.remove_driver_selected_event(driverViewModel);
                    UnplugedDeviceListViewModel.DriverViewModelList.RemoveAt(i);
                    RefreshNeedToShow(UnplugedDeviceListViewModel);
                    UnplugedDeviceListViewModel.RefreshDeviceCount();
                    RefreshTotalDeviceCount();
                    ChangeToCongratulation();
                    return;
                }
            }
        }
        /// <summary>
        /// Removes the item with the same Number from the first list that holds it and refreshes
        /// counts, visibility and the congratulation state. Only an unpluged item is also written
        /// to the ignore list, with ShowInHidden false, so it stays out of the active lists on the
        /// next load and is also skipped by the ignore list's ShowInHidden check.
        /// </summary>
        public void DeletePluggedItem(DriverViewModel driverViewModel)
        {
            DownloadList downloadList = DownloadList.GetInstance();
            for (int i = 0; i < this.MissDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.MissDeviceListViewModel.DriverViewModelList[i];
                if (driverVM.Number == driverViewModel.Number)
                {
                    MissDeviceListViewModel.DriverViewModelList.RemoveAt(i);
                    RefreshNeedToShow(MissDeviceListViewModel);
                    MissDeviceListViewModel.RefreshDeviceCount();
                    RefreshTotalDeviceCount();
                    ChangeToCongratulation();
                    return;
                }
            }
            for (int i = 0; i < this.NewDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.NewDeviceListViewModel.DriverViewModelList[i];
                if (driverVM.Number == driverViewModel.Number)
                {
                    NewDeviceListViewModel.DriverViewModelList.RemoveAt(i);
                    RefreshNeedToShow(NewDeviceListViewModel);
                    NewDeviceListViewModel.RefreshDeviceCount();
                    RefreshTotalDeviceCount();
                    ChangeToCongratulation();
                    return;
                }
            }

            for (int i = 0; i < this.UnplugedDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.UnplugedDeviceListViewModel.DriverViewModelList[i];

                if (driverVM.Number == driverViewModel.Number)
                {
                    driverViewModel.DriverFile.ShowInHidden = false;
                    downloadList.AddIgnoreList(driverViewModel.DriverFile);


                    UnplugedDeviceListViewModel.DriverViewModelList.RemoveAt(i);
                    RefreshNeedToShow(UnplugedDeviceListViewModel);
                    UnplugedDeviceListViewModel.RefreshDeviceCount();
                    RefreshTotalDeviceCount();
                    ChangeToCongratulation();
                    return;
                }
            }
        }
        /// <summary>
        /// Visibility here follows the number of items, not matched devices, so a list with items
        /// stays visible whatever their device counts.
        /// </summary>
        public void RefreshNeedToShow(DeviceListViewModel deviceVM)
        {
            if (deviceVM.DriverViewModelList.Count == 0)
            {
                deviceVM.NeedShow = false;
                return;
            }
            deviceVM.NeedShow = true;
        }

        /// <summary>
        /// Stops at the first item, across miss, new and unpluged, whose first driver's device has
        /// this registry location, and marks it as not uninstallable. Only when none matches is an
        /// up-to-date device with the same location removed, with that section hidden once it is
        /// empty. At most one entry changes per call.
        /// </summary>
        public void refresh_can_uninstall(string device_id)
        {
            for (int i = 0; i < this.MissDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.MissDeviceListViewModel.DriverViewModelList[i];

                if (driverVM.DriverFile.Drivers[0].MatchedDevice.LocationOfReg == device_id)
                {
                    driverVM.Can_Uninstall = false;
                    return;
                }
            }
            for (int i = 0; i < this.NewDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.NewDeviceListViewModel.DriverViewModelList[i];

                if (driverVM.DriverFile.Drivers[0].MatchedDevice.LocationOfReg == device_id)
                {
                    driverVM.Can_Uninstall = false;
                    return;
                }
            }

            for (int i = 0; i < this.UnplugedDeviceListViewModel.DriverViewModelList.Count; i++)
            {
                DriverViewModel driverVM = this.UnplugedDeviceListViewModel.DriverViewModelList[i];

                if (driverVM.DriverFile.Drivers[0].MatchedDevice.LocationOfReg == device_id)
                {
                    driverVM.Can_Uninstall = false;
                    return;
                }
            }
            for (int i = 0; i < UptoDateViewModel.UptoDateDeviceList.Count; i++)
            {
                if (UptoDateViewModel.UptoDateDeviceList[i].LocationOfReg == device_id)
                {
                    UptoDateViewModel.UptoDateDeviceList.RemoveAt(i);
                    if (UptoDateViewModel.UptoDateDeviceList.Count == 0)
                        UptoDateViewModel.NeedShow = false;
                    return;
                }
            }

        }
        /// <summary>
        /// Expects [registry location string, DriverViewModel or Device, optional status]. A null
        /// or DependencyProperty.UnsetValue status, which is what an unresolved binding yields,
        /// counts as no status. A status equal to "Missing" skips the rollback check and leaves
        /// Can_Rollback unchanged. Otherwise the result of Device.can_rollback is written to
        /// whichever of the two types the second element is, and any other type is ignored.
        /// </summary>
        private void Click_More_Handler(object parameter)
        {
            bool isSupportRollback = false;
            List<object> objList = parameter as List<object>;
            //LocationOfReg
            string locationOfReg = (string)objList[0];
            object masterViewModel = objList[1];
            bool can_rollback = true;
            if (objList.Count > 2)
            {
                if (objList[2] != null && !objList[2].Equals(System.Windows.DependencyProperty.UnsetValue))
                {
                    if ((objList[2] as string).Equals("Missing"))
                        can_rollback = false;
                }
            }
            if (can_rollback)
            {
                isSupportRollback = Device.can_rollback(locationOfReg);

                if (masterViewModel is DriverViewModel)
                    (masterViewModel as DriverViewModel).Can_Rollback = isSupportRollback;
                else if (masterViewModel is Device)
                    (masterViewModel as Device).Can_Rollback = isSupportRollback;
            }
        }
        /// <summary>
        /// 获取手动安装后的设备列表
        /// </summary>
        /// <returns></returns>
        public List<Device> GetUptodateDeviceList()
        {
            ScanHandler scanHandler = new ScanHandler();

            List<Device> deviceList_Old = scanHandler.GetAllLocalDeviceList();

            List<Device> deviceList_HasNtordeVik = scanHandler.GetTheDeviceWithNtordeVik();

            if (deviceList_HasNtordeVik != null && deviceList_HasNtordeVik.Count > 0)
            {
                List<string> hardwareIdList_HasDriverDetect = (from m in deviceList_HasNtordeVik select m.HardwareIdArray[0]).ToList();
                deviceList_Old.RemoveAll(m => hardwareIdList_HasDriverDetect.Contains(m.HardwareIdArray[0]));
            }
            // The sort copies into a new list, so the list returned by GetAllLocalDeviceList is
            // not reordered.
            deviceList_Old = new List<Device>(deviceList_Old.OrderBy(c => c.Desc));  //放别的容器里维持旧列表的存储
            if (deviceList_Old.Count > 0)
            {
                string str_gui_cd_display = "{4D36E97E-E325-11CE-BFC1-08002BE10318}";
                deviceList_Old = deviceList_Old.Where(c => c.Category != null && (!c.Category.Guid.Equals(str_gui_cd_display, StringComparison.InvariantCultureIgnoreCase) || (c.Category.Guid.Equals(str_gui_cd_display, StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(c.HardwareId)))).ToList();
                // IsFirstItem is cleared on every device and then set on the first one, because
                // the filter may have removed the device that was first before.
                deviceList_Old.ForEach(device => device.IsFirstItem = false);
                if (deviceList_Old.Count > 0)
                    deviceList_Old[0].IsFirstItem = true;
            }

            return deviceList_Old;
        }

        private string GetDownloadProgressView(DriverFile driverFile)
        {
            // The downloaded size is FileSize times progress over 100, multiplied before dividing.
            // For example, 2,000,000 bytes at 45 gives 900,000, which FileSizeUnit then formats
            // for display.
            return Utility.FileSizeUnit(driverFile.FileSize * driverFile.DownloadProgress / 100);
        }

        /// <summary>
        /// Counts selected items in the three active lists and publishes the sum through
        /// Selected_Driver_Num. Ignored items are left out even when selected in the settings view.
        /// </summary>
        public void refresh_selected_driver_num()
        {
            #region 驱动程序

            int driverNum = 0;
            driverNum += MissDeviceListViewModel.DriverViewModelList.Count(c => c.IsSelected);
            driverNum += NewDeviceListViewModel.DriverViewModelList.Count(c => c.IsSelected);
            driverNum += UnplugedDeviceListViewModel.DriverViewModelList.Count(c => c.IsSelected);

            this.Selected_Driver_Num = driverNum;

            #endregion
        }



        /// <summary>
        /// Each list recomputes its own selected count, and the ignore list is included here,
        /// unlike in refresh_selected_driver_num.
        /// </summary>
        public void refresh_single_selected_driver_num()
        {
            MissDeviceListViewModel.refresh_single_selected_num();
            NewDeviceListViewModel.refresh_single_selected_num();
            UnplugedDeviceListViewModel.refresh_single_selected_num();
            IgnoreDriverViewModel.refresh_single_selected_num();
        }
    }
}
