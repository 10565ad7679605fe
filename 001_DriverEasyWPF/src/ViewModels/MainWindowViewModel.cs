/*
 * Acts as the main window's view-model: it creates the child view-models, points their commands at
 * its own handlers, and runs the single and bulk driver update, manual install, rollback and
 * hardware-report export flows. Gated actions first call is_pro_or_open_dialog, which shows the
 * pro-features dialog while the licence is invalid. Actions that need administrator rights but
 * lack them call UIUtil.AdministratorRestart with space-separated argument strings, and
 * RestartHelper holds those values when the flows run again. Child windows open modally through
 * OpenWindowsByDecorator, which sets the owner's busy decorator; for the known owner types, a
 * dialog result of true reloads the licence and the drivers file. Bulk runs end in
 * DownloadAllView_Complete, and finished drivers reach the Completed list through
 * UpdateToCompleted's three-second timer. The constructor loads the licence and language before
 * InitView and InitCommand build the views and commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models;
using DriverEasyWPF.Services;
using DriverEasyWPF.Services.Register;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Views;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Download;
using Belrario.Driver.Core.Install;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Restore;
using Belrario.Driver.Core.Scan;
using Belrario.Driver.Core.Tools.Common;
using Belrario.Driver.Core.Util;
using DriverEasyWPF.Utils.Controllers.GoogleAnalytics;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using Belrario.Driver.Core;
using DriverEasyWPF.ViewModels.HardwareInfo;
using System.Linq.Expressions;
using License = Belrario.Driver.Core.Register.License;
using Device = Belrario.Driver.Core.Domain.Device;


namespace DriverEasyWPF.ViewModels
{
    public partial class MainWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Compared, lower-cased, with each item's first driver ClassGuid in Get_unplugged_item.
        /// OrderBy on a bool key sorts false before true, so within each device list, drivers of
        /// this class are queued after all other drivers. For example, a list with one driver of
        /// another class and one of this class updates the other one first.
        /// </summary>
        public static readonly string NETWORK_CLASS_GUID = "{4d36e972-e325-11ce-bfc1-08002be10318}";

        private bool _isDownload;
        private Double _curPersent;
        private string _curDeviceName;
        /// <summary>
        /// Drivers queued for the current update run. Update replaces it with a one-item list and
        /// DownloadAll fills it through Get_unplugged_item. resume_update reads its count after an
        /// elevated relaunch to choose the single or bulk path; a null list there throws, and the
        /// exception is only reported to analytics.
        /// </summary>
        private List<DriverViewModel> _downloadAllList;
        private License _License;
        private DownloadAllViewModel _DownloadAllView;
        private ToolsViewModel _ToolsView;
        /// <summary>
        /// Set to true by CheckLicense when the certification message contains one of the listed
        /// invalid-key phrases; nothing in this class sets it back to false.
        /// </summary>
        private bool isSpeedLimited;
        /// <summary>
        /// Reset to false at the start of each rollback and set to true only when the rollback call
        /// returns 0.
        /// </summary>
        private bool _Is_Rollback_Successful;
        private Language _language;
        private string _version;
        private string _simple_version;
        private string _Version;
        private bool _IsPro;
        private ScanViewModel _ScanViewModel;
        private ScanningViewModel _ScanningViewModel;
        private DownloadViewModel _DownloadViewModel;
        private DialogWindowViewModel _DialogViewModel;
        private SettingsWindowViewModel _SettingsViewModel;
        private HardwareInfoViewModel _HardwareInfoViewModel;
        private update_driver_history_view_model _history_view_model;
        private bool _canShowStopButton;
        private CertifiedType _CertType;
        private ScanResult _ScanResult;
        private ObservableCollection<string> _Rollback_List;
        private bool _needCreateRestorePoint;
        /// <summary>
        /// Holds the window used for a single update without a valid licence; Update reads its
        /// installSucceed flag after the window closes.
        /// </summary>
        private UpdateOne updateOne;

        /// <summary>
        /// A new instance is created for each confirmed rollback and closed in that rollback's
        /// completion handler.
        /// </summary>
        public WaitingWindow WaitingWindow { get; set; }

        /// <summary>
        /// Owner for dialogs opened from completion handlers, which receive no window parameter.
        /// The rollback and bulk-update handlers use its busyDecorator_0, so it must be assigned
        /// before they run. CheckLicense skips its prompt while this is null.
        /// </summary>
        public MainWindow windowOwner { get; set; }

        /// <summary>
        /// Set to true when a licensed update run starts and back to false in
        /// DownloadAllView_Complete; the unlicensed single-item path in Update leaves it unchanged.
        /// </summary>
        public bool IsDownload
        {
            get { return _isDownload; }
            set { _isDownload = value; RaisePropertyChanged("IsDownload"); }
        }

        public Double CurPersent
        {
            get { return _curPersent; }
            set { _curPersent = value; RaisePropertyChanged("CurPersent"); }
        }

        public string CurDeviceName
        {
            get { return _curDeviceName; }
            set { _curDeviceName = value; RaisePropertyChanged("CurDeviceName"); }
        }


        public List<DriverViewModel> DownloadAllList
        {
            get { return _downloadAllList; }
            set { _downloadAllList = value; RaisePropertyChanged("DownloadAllList"); }
        }

        /// <summary>
        /// This class assigns it only in RefreshLicense. Each assignment raises a change, which
        /// also reaches SettingsViewModel, because InitView binds its LicenseProperty to this path.
        /// </summary>
        public License License { get { return _License; } set { _License = value; RaisePropertyChanged("License"); } }

        public DownloadAllViewModel DownloadAllView { get { return _DownloadAllView; } set { _DownloadAllView = value; RaisePropertyChanged("DownloadAllView"); } }

        public ToolsViewModel ToolsView { get { return _ToolsView; } set { _ToolsView = value; RaisePropertyChanged("ToolsView"); } }

        public bool IsSpeedLimited
        {
            get { return isSpeedLimited; }
            set { isSpeedLimited = value; RaisePropertyChanged("IsSpeedLimited"); }
        }

        /// <summary>
        /// The setter raises no property change, so bindings do not refresh when a rollback
        /// succeeds; code reads it directly instead.
        /// </summary>
        public bool Is_Rollback_Successful
        {
            get { return _Is_Rollback_Successful; }
            set { _Is_Rollback_Successful = value; }
        }

        /// <summary>
        /// Writing this public field skips the change notification; only the Totalstate setter
        /// notifies bindings. This class writes "Updating" or "Creating Restore Point" through the
        /// property.
        /// </summary>
        public string totalstate;
        public string Totalstate
        {
            get { return totalstate; }
            set { totalstate = value; RaisePropertyChanged("Totalstate"); }
        }

        public Language Language { get { return _language; } set { _language = value; RaisePropertyChanged("Language"); } }
        public string Version { get { return _version; } set { _version = value; RaisePropertyChanged("Version"); } }
        public string Simple_Version { get { return _simple_version; } set { _simple_version = value; RaisePropertyChanged("Simple_Version"); } }
        public string FullVersion { get { return _Version; } set { _Version = value; RaisePropertyChanged("FullVersion"); } }
        public bool IsPro
        {
            get { return _IsPro; } 
            set
                      { _IsPro = value; RaisePropertyChanged("IsPro"); }
        }
        public ScanViewModel ScanViewModel { get { return _ScanViewModel; } set { _ScanViewModel = value; RaisePropertyChanged("ScanViewModel"); } }
        public ScanningViewModel ScanningViewModel { get { return _ScanningViewModel; } set { _ScanningViewModel = value; RaisePropertyChanged("ScanningViewModel"); } }
        public DownloadViewModel DownloadViewModel { get { return _DownloadViewModel; } set { _DownloadViewModel = value; RaisePropertyChanged("DownloadViewModel"); } }
        public DialogWindowViewModel DialogViewModel { get { return _DialogViewModel; } set { _DialogViewModel = value; RaisePropertyChanged("DialogViewModel"); } }
        public SettingsWindowViewModel SettingsViewModel { get { return _SettingsViewModel; } set { _SettingsViewModel = value; RaisePropertyChanged("SettingsViewModel"); } }
        public HardwareInfoViewModel HardwareInfoViewModel { get { return _HardwareInfoViewModel; } set { _HardwareInfoViewModel = value; RaisePropertyChanged("HardwareInfoViewModel"); } }
        public update_driver_history_view_model Update_History_View_Model { get { return _history_view_model; } set { _history_view_model = value; RaisePropertyChanged("Update_History_View_Model"); } }

        public bool CanShowStopButton
        {
            get { return _canShowStopButton; }
            set { _canShowStopButton = value; RaisePropertyChanged("CanShowStopButton"); }
        }

        public CertifiedType CertType { get { return _CertType; } set { _CertType = value; RaisePropertyChanged("CertType"); } }

        public ScanResult ScanResult { get { return _ScanResult; } set { _ScanResult = value; RaisePropertyChanged("ScanResult"); } }

        /// <summary>
        /// Created on first read, so the rollback flows can Clear and Add without a null check.
        /// Each of those flows leaves exactly one description in it. Assigning a new collection
        /// raises a change; adding and clearing are reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<string> Rollback_List
        {
            get
            {
                if (_Rollback_List == null)
                {
                    _Rollback_List = new ObservableCollection<string>();
                }
                return _Rollback_List;
            }
            set
            {
                _Rollback_List = value;
                RaisePropertyChanged("Rollback_List");
            }
        }

        private bool NeedCreateRestorePoint
        {
            get { return _needCreateRestorePoint; }
            set { _needCreateRestorePoint = value; }
        }
        public DelegateCommand ClickRegisterCommand { get; set; }
        public DelegateCommand ClickFaceBookCommand { get; set; }
        public DelegateCommand ClickFeedBackCommand { get; set; }
        public DelegateCommand ClickMoreCommand { get; set; }
        public DelegateCommand GoRegisterCommand { get; set; }
        public DelegateCommand ClickSettingsCommand { get; set; }
        public DelegateCommand ChangeBackupSettingsCommand { get; set; }
        public DelegateCommand ClickUpgradeNowCommand { get; set; }
        public DelegateCommand ScanAgainCommand { get; set; }
        public DelegateCommand ClickHelpCommand { get; set; }
        public DelegateCommand ClickHelpUsImproveCommand { get; set; }
        public DelegateCommand ClickAboutCommand { get; set; }
        public DelegateCommand ClickHomeCommand { get; set; }
        public DelegateCommand Click7zPageCommand { get; set; }
        public DelegateCommand ClickHardwareInfoCommand { get; set; }
        public DelegateCommand ClickSpeedLimitedCommand { get; set; }
        public DelegateCommand ClickReportMissDetectedDriversCommand { get; set; }
        public DelegateCommand ClickImproveTranslationCommand { get; set; }
        public DelegateCommand ClickReportBugCommand { get; set; }
        public DelegateCommand ClickStopScanningCommand { get; set; }
        public DelegateCommand ClickSendInfoCommand { get; set; }
        public DelegateCommand ClickCertifiedDescCommand { get; set; }
        public DelegateCommand ClickCertifiedLinkCommand { get; set; }
        public DelegateCommand ClickExportHardwareInfoCommand { get; set; }
        public DelegateCommand ChangeToSettingsScheduleCommand { get; set; }

        public DelegateCommand ClickDriverUpdateHistoryCommand { get; set; }
        public DelegateCommand ClickVersionHistoryCommand { get; set; }
        public DelegateCommand ClickPrivacyPolicyCommand { get; set; }
        public DelegateCommand ClickUpdateInDriverInfoCommand { get; set; }

        /// <summary>
        /// The order matters: the licence and language singletons are loaded first, then the
        /// version and install timing are written to the registry. InitView then creates the child
        /// view-models, and InitCommand wires this window's own commands.
        /// </summary>
        public MainWindowViewModel()
        {
            RefreshLicense();
            InitLanguage();
            UIUtil.save_version_in_registry();
            UIUtil.save_install_timing_in_registry();
            InitView();
            InitCommand();
        }

        /// <summary>
        /// Creates the child view-models and routes their buttons to handlers here.
        /// DownloadViewModel's update, update-all, install and both rollback commands end up in
        /// Update, DownloadAll, Install, RollbackDriver and RollbackInHistory.
        /// HardwareInfoViewModel is not created here; this class creates it only in
        /// ClickHardwareInfo.
        /// </summary>
        private void InitView()
        {
            Version = UIUtil.GetFormatVersion();
            Simple_Version = UIUtil.GetSimpleFormatVersion();
            FullVersion = UIUtil.GetFormatVersionForStartup();
            ToolsView = new ToolsViewModel();
            ScanViewModel = new ScanViewModel();
            ScanningViewModel = new ScanningViewModel();
            DownloadViewModel = new DownloadViewModel();
            // Back reference so DownloadViewModel can reach this view-model.
            DownloadViewModel.MainVM = this;
            DownloadViewModel.ClickUpdateCommand.ExecuteAction = Update;
            DownloadViewModel.DownloadAllCommand.ExecuteAction = DownloadAll;
            DownloadViewModel.ClickInstallCommand.ExecuteAction = Install;
            DownloadViewModel.RollbackDriverCommand.ExecuteAction = RollbackDriver;
            DownloadViewModel.ClickRollbackDriverInHistoryCommand.ExecuteAction = RollbackInHistory;
            ClickUpdateInDriverInfoCommand = new DelegateCommand();
            ClickUpdateInDriverInfoCommand.ExecuteAction = ClickUpdateInDriverInfo;

            // A single DialogWindowViewModel is shared by the restore-point, smart-install,
            // register, renew and pro-features dialogs. Each opener overwrites DialogType,
            // EntrancePageType and License before showing it.
            DialogViewModel = new DialogWindowViewModel();
            DialogViewModel.MainViewModel = this;
            DialogViewModel.ClickCreateRestorePointCommand.ExecuteAction = ClickCreateRestorePoint;
            DialogViewModel.ClickSureUseSmartInstallCommand.ExecuteAction = ClickSureUseSmartInstall;
            DialogViewModel.ClickGetYourLicenseCommand.ExecuteAction = ClickGetYourLicense;
            SettingsViewModel = new SettingsWindowViewModel();
            // The binding's source is this instance and its path is "License", so each
            // RefreshLicense flows into the settings view-model through change notification,
            // without copying the value by hand.
            SettingsViewModel.SetBinding(SettingsWindowViewModel.LicenseProperty, new Binding("License") { Source = this });
            Update_History_View_Model = new update_driver_history_view_model();
        }

        /// <summary>
        /// The parameter is a List&lt;object&gt; whose first item is the MainWindow. Without a
        /// valid licence, the pro-features dialog opens and nothing is exported. Otherwise the
        /// report is built in memory as one string per output line and written once the user picks
        /// a file.
        /// </summary>
        public void ExportHardwareInfo(object parameter)
        {
            MainWindow owner = (parameter as List<object>)[0] as MainWindow;
            if (!is_pro_or_open_dialog(License, DialogViewModel, owner, EntrancePageType.SaveHardwareInfo))
            {
                return;
            }
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            dlg.FileName = "DriverEasy-PCInfo.txt";
            // ShowDialog returns a nullable bool that is false on cancel, so nothing is written
            // unless the user confirms a file name.
            if (dlg.ShowDialog().Value)
            {
                // Each n item writes a bare newline, followed by WriteLine's own line ending, to
                // space out the sections; t pads label columns with tabs.
                String line = "-------------------------------------------------------------------------";
                String n = "\n";
                String t = "\t";
                List<string> info = new List<string>()
                {
                    "Driver Easy TXT Report",
                    line,
                    n,
                    "Binaries",
                    line,
                    n,
                    "Driver Easy version" + t + t + t + UIUtil.GetFormatVersion()  ,
                    n,
                    "Overview",
                    line,
                    n
                };
                // Each section is wrapped in its own try/catch. A failure such as a null
                // HardwareInfoViewModel, which stays null until ClickHardwareInfo has run, writes
                // "--" values for that section's labels instead of aborting the export.
                try
                {
                    info.Add(t + "Machine" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.Machine)           );
                    info.Add(t + "Operating System" + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.OperationSystem)  );
                    info.Add(t + "Memory" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.Memory)             );
                    info.Add(t + "Processor" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.Processor)          );
                    info.Add(t + "Motherboard" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.Motherboard)       );
                    info.Add(t + "Video Cards" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.VideoCard)         );
                    info.Add(t + "Monitors" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.Monitors)             );
                    info.Add(t + "Hard Disk" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.HardDisks)           );
                    info.Add(t + "Network Card" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.OverView.NetworkCards)     );
                }
                catch (Exception e) {
                    info.Add(t + "Machine" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Operating System" + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Memory" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Processor" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Motherboard" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Video Cards" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Monitors" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Hard Disk" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Network Card" + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add(n);
                info.Add("CPU");
                info.Add(line);
                info.Add(n);
                info.Add("Processor");
                try
                {
                    // CpuViewModel and Cpu are read on every line, so if either is null, the first
                    // line throws and the CPU block falls back to placeholders.
                    info.Add(t + "Name" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Name));
                    info.Add(t + "Code Name" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.CodeName));
                    info.Add(t + "TDP" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.MaxTDP));
                    info.Add(t + "Package" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Package));
                    info.Add(t + "Technology" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Technology));
                    info.Add(t + "Core Voltage" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.CoreVoltage));
                    info.Add(t + "Specification" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Specification));
                    info.Add(t + "Family" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Family));
                    info.Add(t + "Model" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Model));
                    info.Add(t + "Stepping" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Stepping));
                    info.Add(t + "Ext. Family" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.ExtFamily));
                    info.Add(t + "Ext. Model" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.ExtModel));
                    info.Add(t + "Revision" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Revision));
                    info.Add(t + "Instructions" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Instructions));
                }
                catch(Exception e)
                {
                    info.Add(t + "Name" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Code Name" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "TDP" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Package" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Technology" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Core Voltage" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Specification" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Family" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Model" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Stepping" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Ext. Family" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Ext. Model" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Revision" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Instructions" + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add("Clocks");
                try
                {
                    info.Add(t + "Core Speed" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.CoreSpeed));
                    info.Add(t + "Multiplier" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Multiplier));
                    info.Add(t + "Bus Speed" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.BusSpeed));
                    info.Add(t + "QPILink" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.QPILink));
                }
                catch(Exception e)
                {
                    info.Add(t + "Core Speed" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Multiplier" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Bus Speed" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "QPILink" + t + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add("Cache");
                try
                {
                    // Size is read from each cache object, so a null cache level throws here and
                    // the cache block gets "--" values.
                    info.Add(t + "L1 Data" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.L1Data.Size));
                    info.Add(t + "L1 Inst" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.L1Inst.Size));
                    info.Add(t + "Level 2" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Level2.Size));
                    info.Add(t + "Level3" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.CpuViewModel.Cpu.Level3.Size));
                }catch(Exception e)
                {
                    info.Add(t + "L1 Data" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "L1 Inst" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Level 2" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Level3" + t + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add(n);
                info.Add("Motherboard");
                info.Add(line);
                info.Add(n);
                info.Add("Motherboard");
                // The motherboard fields use separate try blocks, so a missing Chipset or
                // Southbridge object blanks only its own lines and keeps the manufacturer and
                // model that did resolve.
                try
                {
                    info.Add(t + "Manufacturer" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Manufacturer));
                }
                catch
                {
                    info.Add(t + "Manufacturer" + t + t + t + exportPCInfoFormat("--"));
                }
                try
                {
                    // Name and revision are written on one line, separated by two tabs; each value
                    // passes through exportPCInfoFormat on its own.
                    info.Add(t + "Model" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Model.Name) + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Model.Revision));
                }
                catch
                {
                    info.Add(t + "Model" + t + t + t + t + exportPCInfoFormat("--") + t + t + exportPCInfoFormat("--"));
                }
                try
                {
                    info.Add(t + "Chipset" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Chipset.Name) + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Chipset.Description));
                    info.Add(t + "Revision" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Chipset.Revision));
                }
                catch
                {
                    info.Add(t + "Chipset" + t + t + t + t + exportPCInfoFormat("--") + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Revision" + t + t + t + exportPCInfoFormat("--"));
                }
                try
                {
                    info.Add(t + "Southbrige" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Southbridge.Name) + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Southbridge.Description));
                    info.Add(t + "Revision" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.Southbridge.Revision));
                }
                catch 
                {
                    info.Add(t + "Southbrige" + t + t + t + exportPCInfoFormat("--") + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Revision" + t + t + t + exportPCInfoFormat("--"));
                }
                try
                {
                    info.Add(t + "LPCIO" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.LPCIO.Name));
                }
                catch
                {
                    info.Add(t + "LPCIO" + t + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add("BIOS");
                try
                {
                    info.Add(t + "Core Speed" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.BiosBrand));
                    info.Add(t + "Version" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.BiosVersion));
                    info.Add(t + "Date" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.BiosDate));
                }
                catch
                {
                    info.Add(t + "Core Speed" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Version" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Date" + t + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add("Graphic Interface");
                try
                {
                    info.Add(t + "Version" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.GraphicVersion));
                    info.Add(t + "Transfer Rate" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.TransferRate));
                    info.Add(t + "Max. Supported" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Mainboard.MaxSupported));
                }
                catch
                {
                    info.Add(t + "Version" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Transfer Rate" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Max. Supported" + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add(n);
                info.Add("Memory");
                info.Add(line);
                info.Add(n);
                info.Add("General");
                try
                {
                    // Memory values come from HardwareInfoViewModel.Memory; a null Memory object
                    // sends the whole General block to placeholders.
                    info.Add(t + "Type" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.Type));
                    info.Add(t + "Size" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.Size));
                    info.Add(t + "Channel#" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.Channel));
                    info.Add(t + "DC Model" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.DcMode));
                    info.Add(t + "NB Frequency" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.NbFrequency));
                }
                catch
                {
                    info.Add(t + "Type" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Size" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Channel#" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "DC Model" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "NB Frequency" + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add("Timings");
                try
                {
                    info.Add(t + "DRAM Frequency" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.DramFrequency));
                    info.Add(t + "FSB:DRAM" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.FsbDram));
                    info.Add(t + "CAS# Latency(CL)" + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.CasLatency));
                    info.Add(t + "RAS# to CAS# Delay(tRCD)" + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.RasToCasDelay));
                    info.Add(t + "RAS# Precharge(tRP)" + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.RasPrecharge));
                    info.Add(t + "Cycle Time(rRAS)" + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.CycleTime));
                    // This row is written as "--" in both branches; it never reads a hardware
                    // value.
                    info.Add(t + "Bank Cycle Time(tRC)" + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Command Rate(CR)" + t + t + exportPCInfoFormat(HardwareInfoViewModel.Memory.CommandRate));
                }catch
                {
                    info.Add(t + "DRAM Frequency" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "FSB:DRAM" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "CAS# Latency(CL)" + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "RAS# to CAS# Delay(tRCD)" + t + exportPCInfoFormat("--"));
                    info.Add(t + "RAS# Precharge(tRP)" + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Cycle Time(rRAS)" + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Bank Cycle Time(tRC)" + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Command Rate(CR)" + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add(n);
                info.Add("Graphics");
                info.Add(line);
                info.Add(n);
                info.Add("GPU");
                try
                {
                    // GraphicViewModel.Graphic supplies the GPU, clock and memory blocks, each
                    // guarded separately.
                    info.Add(t + "Name" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.Name));
                    info.Add(t + "Code Name" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.CodeName));
                    info.Add(t + "Technology" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.Technology));
                    info.Add(t + "Revision" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.Revision));
                }catch
                {
                    info.Add(t + "Name" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Code Name" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Technology" + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Revision" + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add("Clocks");
                try
                {
                    info.Add(t + "Core" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.ClockCore));
                    info.Add(t + "Shader" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.ClockShader));
                    info.Add(t + "Memory" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.ClockMemory));
                }catch
                {
                    info.Add(t + "Core" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Shader" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Memory" + t + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add("Memory");
                try
                {
                    info.Add(t + "Size" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.MemorySize));
                    info.Add(t + "Type" + t + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.MemoryType));
                    info.Add(t + "Bus Width" + t + t + t + exportPCInfoFormat(HardwareInfoViewModel.GraphicViewModel.Graphic.MemoryBusWidth));
                }catch
                {
                    info.Add(t + "Size" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Type" + t + t + t + t + exportPCInfoFormat("--"));
                    info.Add(t + "Bus Width" + t + t + t + exportPCInfoFormat("--"));
                }
                info.Add(n);
                info.Add(n);
                // The chosen path goes through Utility.get_unc_path before StreamWriter opens it,
                // and the file is overwritten if it exists. Each collected string becomes one
                // line, and the using block disposes the writer after the explicit flush and
                // close.
                using (TextWriter sw = new StreamWriter(Utility.get_unc_path(dlg.FileName)))
                {
                    foreach (string s in info)
                        sw.WriteLine(s);
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Replaces a null or empty value with "--" and returns anything else unchanged. For
        /// example, "" becomes "--", while a single space stays a space.
        /// </summary>
        public String exportPCInfoFormat(String info)
        {
            if (String.IsNullOrEmpty(info))
            {
                return "--";
            }
            else
            {
                return info;
            }
        }

        /// <summary>
        /// The parameter window is closed before the feedback content is built, so that window is
        /// gone before the feedback content is submitted with windowOwner as owner. ScanResult must
        /// be set, because its exception XML is read without a null check.
        /// </summary>
        public void SendInfo(object parameter)
        {
            (parameter as Window).Close();
            FeedbackWindowViewModel feedbackWindowViewModel = new FeedbackWindowViewModel();
            feedbackWindowViewModel.ValidMailAddress = "noreply@vendor.example";
            feedbackWindowViewModel.ValidSubject = "User Info for Scanning or ScanResult";
            // The content depends on which XML exists: both request and response are joined around
            // a separator line, a request alone is used as is, and anything else, including a
            // response without a request, falls back to the fixed text.
            if (!string.IsNullOrEmpty(ScanResult.ExceptionResponseXml) && !string.IsNullOrEmpty(ScanResult.ExceptionRequestXml))
            {
                feedbackWindowViewModel.ValidContent = String.Join("\r\n\r\n" + "==============================================" + "\r\n\r\n", ScanResult.ExceptionRequestXml, ScanResult.ExceptionResponseXml);
            }
            else if (!string.IsNullOrEmpty(ScanResult.ExceptionRequestXml))
            {
                feedbackWindowViewModel.ValidContent = ScanResult.ExceptionRequestXml;
            }
            else
            {
                feedbackWindowViewModel.ValidContent = "There is nothing from scan request or scan response!!!";
            }
            feedbackWindowViewModel.SubmitContent(windowOwner);
        }

        private void ClickStopScanning(object parameter)
        {
        }

        private void InitLanguage()
        {
            Language = Language.GetInstance();
        }

        /// <summary>
        /// Re-reads the licence singleton and assigns it through the property, so bindings and the
        /// bound settings view-model update. It runs at construction, after ShowFrontOwner's dialog
        /// returns true, and after each CheckLicense.
        /// </summary>
        public void RefreshLicense()
        {
            License = Belrario.Driver.Core.Register.License.GetInstance();
        }

        /// <summary>
        /// Each command gets a new DelegateCommand whose ExecuteAction receives the XAML command
        /// parameter, typically the owning window or a List&lt;object&gt; that the handler unpacks
        /// by position.
        /// </summary>
        private void InitCommand()
        {
            ClickSpeedLimitedCommand = new DelegateCommand();
            ClickSpeedLimitedCommand.ExecuteAction = OpenSpeedLimitedPage;

            ClickStopScanningCommand = new DelegateCommand();
            ClickStopScanningCommand.ExecuteAction = ClickStopScanning;

            ClickSendInfoCommand = new DelegateCommand();
            ClickSendInfoCommand.ExecuteAction = SendInfo;

            ClickExportHardwareInfoCommand = new DelegateCommand();
            ClickExportHardwareInfoCommand.ExecuteAction = ExportHardwareInfo;

            ClickRegisterCommand = new DelegateCommand();
            ClickRegisterCommand.ExecuteAction = ClickRegister;

            ClickFaceBookCommand = new DelegateCommand();
            ClickFaceBookCommand.ExecuteAction = ClickFaceBook;

            ClickFeedBackCommand = new DelegateCommand();
            ClickFeedBackCommand.ExecuteAction = ClickFeedBack;

            ClickMoreCommand = new DelegateCommand();
            ClickMoreCommand.ExecuteAction = ClickMore;

            // Shares ClickRegister with ClickRegisterCommand, so both buttons open the same
            // register dialog.
            GoRegisterCommand = new DelegateCommand();
            GoRegisterCommand.ExecuteAction = ClickRegister;

            ClickSettingsCommand = new DelegateCommand();
            ClickSettingsCommand.ExecuteAction = ClickSettings;

            ChangeBackupSettingsCommand = new DelegateCommand();
            ChangeBackupSettingsCommand.ExecuteAction = ChangeBackupSetting;

            ChangeToSettingsScheduleCommand = new DelegateCommand();
            ChangeToSettingsScheduleCommand.ExecuteAction = ChangeToSettingsSchedule;

            ClickUpgradeNowCommand = new DelegateCommand();
            ClickUpgradeNowCommand.ExecuteAction = ClickUpgradeNow;

            ScanAgainCommand = new DelegateCommand();
            ScanAgainCommand.ExecuteAction = ScanAgain;

            ClickHelpCommand = new DelegateCommand();
            ClickHelpCommand.ExecuteAction = ClickHelp;

            ClickHelpUsImproveCommand = new DelegateCommand();
            ClickHelpUsImproveCommand.ExecuteAction = ClickHelpUsImprove;

            ClickAboutCommand = new DelegateCommand();
            ClickAboutCommand.ExecuteAction = ClickAbout;

            ClickHomeCommand = new DelegateCommand();
            ClickHomeCommand.ExecuteAction = OpenHomePage;

            Click7zPageCommand = new DelegateCommand();
            Click7zPageCommand.ExecuteAction = Click7zPage;

            ClickHardwareInfoCommand = new DelegateCommand();
            ClickHardwareInfoCommand.ExecuteAction = ClickHardwareInfo;

            ClickReportMissDetectedDriversCommand = new DelegateCommand();
            ClickReportMissDetectedDriversCommand.ExecuteAction = ClickReportMissDetectedDrivers;
            // Its handler opens the same HELP_IMPROVE_URL page as ClickHelpUsImproveCommand.
            ClickImproveTranslationCommand = new DelegateCommand();
            ClickImproveTranslationCommand.ExecuteAction = ClickImportTranslation;
            ClickReportBugCommand = new DelegateCommand();
            ClickReportBugCommand.ExecuteAction = ClickReportBug;

            ClickCertifiedDescCommand = new DelegateCommand();
            ClickCertifiedDescCommand.ExecuteAction = ClickCertifiedDesc;
            ClickCertifiedLinkCommand = new DelegateCommand();
            ClickCertifiedLinkCommand.ExecuteAction = ClickCertifiedLink;
            ClickDriverUpdateHistoryCommand = new DelegateCommand();
            ClickDriverUpdateHistoryCommand.ExecuteAction = ClickDriverUpdateHistory;

            ClickVersionHistoryCommand = new DelegateCommand();
            ClickVersionHistoryCommand.ExecuteAction = ClickVersionHistory;

            ClickPrivacyPolicyCommand = new DelegateCommand();
            ClickPrivacyPolicyCommand.ExecuteAction = OpenPrivacyPolicyPage;
        }

        /// <summary>
        /// The parameter here is the MainWindow itself, not a list. After the licence gate passes,
        /// the history view-model gets the owner and recomputes which entries can be rolled back
        /// before the window is shown modally.
        /// </summary>
        private void ClickDriverUpdateHistory(object parameter)
        {
            MainWindow owner = parameter as MainWindow;
            if (!is_pro_or_open_dialog(License, DialogViewModel, owner, EntrancePageType.UpdateDriverHistory))
            {
                return;
            }
            var window = new update_driver_history_window();
            Update_History_View_Model.Main_Window = owner;
            _history_view_model.set_can_rollback();
            window.DataContext = Update_History_View_Model;
            window.Owner = owner;
            window.show_dialog_with_ga();
        }

        /// <summary>
        /// This and the handlers below that take a URL constant all pass it to
        /// UIUtil.open_web_page_with_language; the parameter is ignored.
        /// </summary>
        private void ClickVersionHistory(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.VERSION_HISTORY_URL);
        }

        private void ClickCertifiedLink(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.DRIVER_EASY_CERTIFIED_URL);
        }

        /// <summary>
        /// Each click builds a new HardwareInfoViewModel and raises a change, replacing the
        /// previous data. ExportHardwareInfo reads whichever instance is current.
        /// </summary>
        private void ClickHardwareInfo(object parameter)
        {
            HardwareInfoViewModel = new HardwareInfoViewModel();
        }

        /// <summary>
        /// The about window's link commands are pointed at this class's handlers, and its privacy
        /// command is the same instance as ClickPrivacyPolicyCommand. The window opens with the
        /// main window as owner.
        /// </summary>
        private void ClickAbout(object parameter)
        {
            var window = parameter as MainWindow;
            var aboutWindow = new AboutWindow();
            var viewModel = new AboutWindowViewModel();
            viewModel.ClickHomePageCommand.ExecuteAction = OpenHomePage;
            viewModel.ClickUninstallPageCommand.ExecuteAction = OpenUninstallPage;
            viewModel.ClickSpeedLimitedCommand.ExecuteAction = OpenSpeedLimitedPage;
            viewModel.Click7zPageCommand.ExecuteAction = Click7zPage;
            viewModel.ClickEulaPageCommand.ExecuteAction = OpenEulaPage;
            viewModel.ClickPrivacyPolicyPageCommand = ClickPrivacyPolicyCommand;
            viewModel.Version = Version;
            viewModel.FullVersion = FullVersion;
            aboutWindow.DataContext = viewModel;
            OpenWindowsByDecorator(aboutWindow, window);
        }

        private void OpenSpeedLimitedPage(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.SPEED_LIMIT_URL);
        }

        public void OpenHomePage(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.DRIVER_EASY_URL);
        }

        public void OpenUninstallPage(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.DRIVER_EASY_UNINSTALL_URL);
        }

        public void Click7zPage(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.SEVEN_ZIP_URL);
        }

        public void OpenEulaPage(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.EULA_URL);
        }

        public void OpenPrivacyPolicyPage(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.PRIVACY_POLICY_URL);
        }

        private void ClickHelp(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.HELP_URL);
        }

        private void ClickHelpUsImprove(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.HELP_IMPROVE_URL);
        }

        private void ClickReportMissDetectedDrivers(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.REPORT_MISS_DETECTED_DRIVERS_URL);
        }

        private void ClickImportTranslation(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.HELP_IMPROVE_URL);
        }

        private void ClickReportBug(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.REPORT_BUG_URL);
        }

        /// <summary>
        /// The parameter must be the MainWindow; its ChangeToScanning switches the view back to
        /// scanning.
        /// </summary>
        private void ScanAgain(object parameter)
        {
            (parameter as MainWindow).ChangeToScanning();
        }

        /// <summary>
        /// The parameter is the settings combo box, and its SelectedValue string is the culture
        /// name. The UI is refreshed first, then the choice is saved in Settings so it persists.
        /// </summary>
        private void OnLanguageChanged(object parameter)
        {
            var cultureInfo = (parameter as ComboBoxWithCommand).SelectedValue.ToString();
            RefreshLanguage(cultureInfo);

            var setting = Settings.GetInstance();
            setting.Language = cultureInfo;
            setting.Save();
        }

        /// <summary>
        /// Language is a singleton, so SetLanguage changes the shared instance. The property setter
        /// raises a change even though the reference is the same, which makes bindings re-read
        /// every translated string. DownloadViewModel gets the same instance.
        /// </summary>
        public void RefreshLanguage(string cultureInfo)
        {
            var language = Language.GetInstance();
            language.SetLanguage(cultureInfo);
            Language = language;
            this.DownloadViewModel.Language = language;
        }

        /// <summary>
        /// The parameter is the dialog window. Without a valid licence, choosing to create a
        /// restore point clears the "show next time" tick, so the dialog will show again. The
        /// resulting choice is saved.
        /// </summary>
        private void ClickCreateRestorePoint(object parameter)
        {
            DialogWindow dialogWindow = parameter as DialogWindow;
            var settings = Settings.GetInstance();
            if (!License.GetInstance().Valid)
            {
                if (DialogViewModel.IsCreateRestorePoint && DialogViewModel.IsShowNextTime)
                {
                    DialogViewModel.IsShowNextTime = false;
                }
            }
            // The setting stores the inverse of the tick. For example, unlicensed with both ticks
            // set: IsShowNextTime is cleared to false, so ShowRestoreNextTime is saved as true.
            settings.ShowRestoreNextTime = !DialogViewModel.IsShowNextTime;
            settings.Save();
            // The same window switches to the pro-features view and is refitted rather than
            // closed; with neither option chosen, the dialog simply stays open.
            if (DialogViewModel.IsCreateRestorePoint)
            {
                _DialogViewModel.DialogType = DialogWindowType.ProFeatures;

                dialogWindow.FitDialogWindowLeft();
            }
            else
                if (DialogViewModel.IsNoCreateRestorePoint)
                {
                    dialogWindow.Close();
                }
        }
        /// <summary>
        /// Mirrors ClickCreateRestorePoint for smart install, but saves no setting: yes switches
        /// the window to pro-features, and no closes it.
        /// </summary>
        private void ClickSureUseSmartInstall(object parameter)
        {
            DialogWindow dialogWindow = parameter as DialogWindow;
            if (DialogViewModel.IsUseSmartInstall)
            {
                _DialogViewModel.DialogType = DialogWindowType.ProFeatures;
                dialogWindow.FitDialogWindowLeft();
            }
            else
                if (DialogViewModel.IsNoUseSmartInstall)
                {
                    dialogWindow.Close();
                }
        }
        /// <summary>
        /// The parameter list holds the dialog first and a renew flag second. The register site
        /// opens with the current entrance page's name, then the same dialog switches to the
        /// register view and refits its position and height.
        /// </summary>
        private void ClickGetYourLicense(object parameter)
        {
            var paraList = parameter as List<object>;
            DialogWindow dialog = paraList[0] as DialogWindow;
            bool IsRenew = Convert.ToBoolean(paraList[1]);
            var WinDDKHandler = new GetYourLicenseHandler();
            // EntrancePageType is converted to its enum name, so the site receives the name of the
            // page the dialog was opened from.
            WinDDKHandler.OpenRegisterSite2(Convert.ToString(_DialogViewModel.EntrancePageType));
            _DialogViewModel.DialogType = DialogWindowType.RegisterNow;
            dialog.FitDialogWindowLeft();
            dialog.FitDialogWindowHeight();
        }
        /// <summary>
        /// Opens the register site tagged LeftProfessionPage, then shows the shared dialog in
        /// register mode with that entrance type and the current licence.
        /// </summary>
        private void ClickUpgradeNow(object parameter)
        {
            var WinDDKHandler = new GetYourLicenseHandler();
            WinDDKHandler.OpenRegisterSite2(Convert.ToString(EntrancePageType.LeftProfessionPage));
            var window = parameter as Window;
            DialogWindow dialog = new DialogWindow();
            _DialogViewModel.DialogType = DialogWindowType.RegisterNow;
            _DialogViewModel.EntrancePageType = EntrancePageType.LeftProfessionPage;
            _DialogViewModel.License = License;
            dialog.data_context = DialogViewModel;
            OpenWindowsByDecorator(dialog, window);
        }

        /// <summary>
        /// Shows the register dialog with entrance type RegisterNowBtn; unlike ClickUpgradeNow, it
        /// opens no web page first.
        /// </summary>
        private void ClickRegister(object parameter)
        {
            var window = parameter as Window;
            DialogWindow dialog = new DialogWindow();
            _DialogViewModel.DialogType = DialogWindowType.RegisterNow;
            _DialogViewModel.EntrancePageType = EntrancePageType.RegisterNowBtn;
            _DialogViewModel.License = License;
            dialog.data_context = DialogViewModel;
            OpenWindowsByDecorator(dialog, window);
        }

        /// <summary>
        /// Passes false, so ClickShareOnFaceBook shows the share window without checking the "show
        /// next time" setting.
        /// </summary>
        private void ClickFaceBook(object parameter)
        {
            ClickShareOnFaceBook(false);
        }

        /// <summary>
        /// The parameter list holds the MainWindow and a CertifiedType. CertType is stored on this
        /// instance because the certification window's DataContext is this view-model. A second
        /// item that is not a CertifiedType makes the cast throw.
        /// </summary>
        public void ClickCertifiedDesc(object parameter)
        {
            List<Object> parameters = parameter as List<Object>;
            MainWindow mainWindow = parameters[0] as MainWindow;
            CertType = (CertifiedType)parameters[1];
            CertificationWindow certifyWindow = new CertificationWindow(CertType);
            certifyWindow.DataContext = this;
            OpenWindowsByDecorator(certifyWindow, mainWindow);
        }

        /// <summary>
        /// The feedback view-model gets a reference to its window and this class's home and
        /// speed-limit handlers, and opens over the main window.
        /// </summary>
        private void ClickFeedBack(object parameter)
        {
            var window = parameter as MainWindow;
            var feedbackWindow = new FeedbackWindow();
            var modeView = new FeedbackWindowViewModel();
            modeView.feedbackWindow = feedbackWindow;
            modeView.ClickHomePageCommand.ExecuteAction = OpenHomePage;
            modeView.ClickSpeedLimitedCommand.ExecuteAction = OpenSpeedLimitedPage;
            modeView.Version = Version;
            feedbackWindow.DataContext = modeView;
            OpenWindowsByDecorator(feedbackWindow, window);
        }

        /// <summary>
        /// Prepares the shared SettingsViewModel for a new settings window. The hidden-device
        /// option is enabled only while the ignore list has entries. Settings and the ignore list
        /// are reloaded, and language changes are routed to OnLanguageChanged before the window
        /// gets its DataContext.
        /// </summary>
        private void SetBinding(SettingsWindow settingsWindow)
        {
            if (Belrario.Driver.Core.Download.DownloadList.GetInstance().IsEmptyIgnoreList())
            {
                SettingsViewModel.EnableShowHiddenDevice = false;
            }
            else
            {
                SettingsViewModel.EnableShowHiddenDevice = true;
            }
            SettingsViewModel.RefreshSettings();
            SettingsViewModel.RefreshIgnoreDeviceList();
            SettingsViewModel.Language = Language;
            SettingsViewModel.ChangeLanguageCommand.ExecuteAction += OnLanguageChanged;
            SettingsViewModel.ClickSpeedLimitedCommand = ClickSpeedLimitedCommand;
            SettingsViewModel.get_scheduled_name( );
            SettingsViewModel.MainViewModel = this;
            settingsWindow.DataContext = SettingsViewModel;
            // The Tools tab's backup radios bind Settings, whose fields raise no change: raising Settings
            // again once the window closes makes them show what it saved.
            settingsWindow.Closed += delegate { SettingsViewModel.RefreshSettings(); };
        }

        /// <summary>
        /// Opens settings on its default tab, with the parameter window as owner.
        /// </summary>
        private void ClickSettings(object parameter)
        {
            var window = parameter as Window;
            var settingsWindow = new SettingsWindow();
            SetBinding(settingsWindow);
            OpenWindowsByDecorator(settingsWindow, window);
        }

        /// <summary>
        /// OpenWindowsByDecorator blocks until the settings window closes. The tools view's
        /// selection is then reset and its device tree reloaded, so changes to the backup settings
        /// show up in the tools view.
        /// </summary>
        private void ChangeBackupSetting(object parameter)
        {
            var window = parameter as Window;
            var settingsWindow = new SettingsWindow();
            SetBinding(settingsWindow);

            OpenWindowsByDecorator(settingsWindow, window); 

            ToolsViewModel.currentlySelectedItem = new DriversViewModel();

            ToolsView.UpdateDevice(ToolsDeviceManager.GetDeviceTree());
        }

        /// <summary>
        /// Tab 4 is selected and the schedule command is run before the window is shown, so the
        /// window opens already on the schedule page.
        /// </summary>
        private void ChangeToSettingsSchedule(object parameter)
        {
            var window = parameter as Window;
            var settingsWindow = new SettingsWindow();
            SetBinding(settingsWindow);
            UIUtil.RasieTabItemSelectedEvent(settingsWindow.tabItemGA_4, settingsWindow);
            SettingsViewModel.ClickScheduleCommand.ExecuteAction.Invoke(settingsWindow);
            OpenWindowsByDecorator(settingsWindow, window);
        }
        
        /// <summary>
        /// The parameter list holds the MainWindow and the DriverViewModel. With a valid licence,
        /// the update runs as a one-item DownloadAllViewModel whose completion goes to
        /// DownloadAllView_Complete. Without one, the UpdateOne window handles the driver, and a
        /// reported success marks it finished here.
        /// </summary>
        public void Update(object parameter)
        {
            var List = parameter as List<Object>;
            var window = List[0] as MainWindow;
            var item = List[1] as DriverViewModel;
            if (License.GetInstance().Valid)
            {
                DownloadAllList = new List<DriverViewModel>();
                DownloadAllList.Add(item);
                DownloadAllView = new DownloadAllViewModel(DownloadAllList);
                IsDownload = true;
                Totalstate = "Updating";
                // The completion handler is attached before UpdateOne starts, so the end of the
                // run reaches DownloadAllView_Complete.
                DownloadAllView.DownloadAllCompleted += this.DownloadAllView_Complete;
                DownloadAllView.UpdateOne(window);
            }
            else
            {
                // UpdateOne gets this view-model, and the window opens only when DoNotShowWindow
                // is false; otherwise it is closed at once.
                updateOne = new UpdateOne(item, window, this);
                if (!updateOne.DoNotShowWindow)
                {
                    window.OpenWindowsByDecorator(updateOne, window);
                }
                else
                {
                    updateOne.Close();
                }
                // installSucceed is read after the modal window has closed. Success sets the
                // button state, records the update, schedules the move to Completed and hides the
                // item from its current list.
                if (updateOne.installSucceed)
                {
                    item.UpdateSatebtn = 1;
                    item.DriverFile.UpdateSuccess();
                    UpdateToCompleted(item);
                    _DownloadViewModel.HiddenItem(item, false);
                }
            }
        }

        /// <summary>
        /// The parameter list holds the window, the DriverViewModel and the DriverInfo window. The
        /// offline flag is read from the DriverInfo view-model before that window closes, and the
        /// first two items are passed on in the shape Update expects.
        /// </summary>
        private void ClickUpdateInDriverInfo(object parameter)
        {
            bool IsUnpluggedDevice = false;
            List<Object> window_drivervm_driverinfo = parameter as List<object>;
            DriverInfo driverInfo = window_drivervm_driverinfo[2] as DriverInfo;
            IsUnpluggedDevice = (driverInfo.DataContext as DriverInfoViewModel).DeviceInfo.Is_Offline;
            driverInfo.Close();
            List<Object> window_drivervm = new List<Object> { window_drivervm_driverinfo[0], window_drivervm_driverinfo[1] };
            // Offline devices are handled by the tools view's download command; present devices go
            // through Update.
            if (IsUnpluggedDevice)
            {
                ToolsView.ClickDownloadCommand.Execute(window_drivervm);
            }
            else
            {
                Update(window_drivervm);
            }
        }

        public void RestartUpdate()
        {
        }

        /// <summary>
        /// The parameter list holds the MainWindow, the DownloadViewModel and a restart flag. After
        /// the gate, the selected drivers are collected. No drivers shows a hint; one goes to
        /// Update; two or more run as a bulk update when the process is elevated, or relaunch
        /// elevated otherwise.
        /// </summary>
        private void DownloadAll(object parameter)
        {
            var list = parameter as List<Object>;
            var window = list[0] as MainWindow;
            var viewModel = list[1] as DownloadViewModel;
            bool isRestart = Convert.ToBoolean(list[2]);

            // A resume after an elevated restart carries its items on the command line, which passes no licence
            // check: a resume of more than one item, or a restart that carries no items, meets the gate like any bulk
            // update. One item (UpdateOne's "true 0 <number>") goes on to Update, which applies the licence itself.
            if (!RestartHelper.IsRestart || RestartHelper.ItemArray == null || RestartHelper.ItemArray.Length > 1)
            {
                if (!is_pro_or_open_dialog(License, DialogViewModel, window, EntrancePageType.UpdateAll)) return;
            }

            DownloadAllList = new List<DriverViewModel>();
            string selectedNumbers = string.Empty;
            // selectedNumbers gets the comma-joined item numbers only on a normal run; on the
            // restart path it stays empty because those items came from the command line.
            Get_unplugged_item(viewModel, DownloadAllList, ref selectedNumbers);

            if (DownloadAllList.Count == 0)
            {
                CMessageBox.ShowDecorator(Language.GetInfoByKey("SpecifyDriverUpdate"), "Information",
                    CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, window, window.busyDecorator_0);

            }
            else
            {
                if (DownloadAllList.Count == 1)
                {
                    List<Object> list1 = new List<Object>();
                    list1.Add(window);
                    list1.Add(DownloadAllList[0]);
                    // A single selected driver takes Update's path, so its own licence handling
                    // applies and no restore point is offered here.
                    Update(list1);
                }
                else
                {
                    // WindowOwner is set before the run so the bulk view-model can parent its
                    // dialogs to the main window.
                    DownloadAllView = new DownloadAllViewModel(DownloadAllList);
                    DownloadAllView.WindowOwner = window;
                    if (CommonHelper.IsAdministrator())
                    {
                        if (DownloadAllList == null)
                        {
                            IsDownload = false;
                            return;
                        }
                        IsDownload = true;

                        var settings = Settings.GetInstance();
                        // A restore point is created only when the setting is on, System Restore
                        // is enabled and no point with the product name exists for today. The
                        // creating window's callback, CreateRestorePoint_Complete, then starts the
                        // downloads; otherwise they start at once.
                        if (settings.AutoCreateStorePoint && RestorePointer.IsSysRestoreEnable()
                            && (!RestorePointer.TodayHasExists(UIUtil.GetProductName())))
                        {
                            var description = "UpdateAutomatically";
                            Totalstate = "Creating Restore Point";
                            CreatingRestorePointWindow createRestorePointWindow = new CreatingRestorePointWindow(CreateRestorePoint_Complete, description);
                            createRestorePointWindow.Owner = windowOwner;
                            createRestorePointWindow.ShowDialog();
                        }
                        else
                        {
                            StartDownloadAll();
                        }
                    }
                    else
                    {
                        // For example, selected items 3 and 7 give "true 0 3,7" for the elevated
                        // relaunch.
                        string arguments = "true" + " " + 0 + " " + selectedNumbers;
                        UIUtil.AdministratorRestart(window, window.busyDecorator_0, arguments, this);
                    }
                }
            }
        }


        private void Uninstall(object parameter)
        {
        }

        private void update_driver_restore_point(object parameter)
        {
            List<Object> list_paramete = parameter as List<object>;
            update_driver_history_window window = list_paramete[0] as update_driver_history_window;
            window.Close();
            RollbackDriver(list_paramete[1]);
        }
        /// <summary>
        /// The parameter list holds the history window (or null), the restore-point key, which is
        /// compared with device LocationOfReg values, and the driver id recorded in the history
        /// view-model. The rollback itself runs on a worker while a waiting window is shown.
        /// </summary>
        private void RollbackInHistory(object parameter)
        {
            List<Object> par_time = parameter as List<object>;

            // The first item may be null, for callers that have no history window open; otherwise
            // that window is closed before any prompt.
            if (par_time[0] != null)
                (par_time[0] as update_driver_history_window).Close();
            Is_Rollback_Successful = false;
            string SystemRestorePointTime = par_time[1] as string;
            string Rollback_Driver_id = par_time[2] as string;
            MainWindow window = windowOwner;
            DownloadViewModel viewModel = this.DownloadViewModel;

            // With a valid licence the gate passes either way, so the restart flag only decides
            // whether the check is made; an invalid licence always meets the dialog.
            if (!RestartHelper.IsRestart || !License.Valid)
            {
                if (!is_pro_or_open_dialog(License, DialogViewModel, window, EntrancePageType.RollbackDriver)) return;
            }
            // Looks up the device description shown in the confirmation and result messages.
            string rollback_driver_desc = Rollback_Driver_Get_Desc(viewModel, SystemRestorePointTime);
            Rollback_List.Clear();
            Rollback_List.Add(rollback_driver_desc);
            if (CommonHelper.IsAdministrator())
            {
                // The confirmation is shown only when the process is elevated; declining does
                // nothing further.
                var result = CMessageBox.Show(Language.GetInfoByKey("SureRollback"), Language.GetInfoByKey("RollbackWarning"), Language.GetInfoByKey("Rollback"),
                                    CMessageBoxButton.YesNo, CMessageBoxImage.Information, CMessageBoxDefaultButton.Yes, this.windowOwner);
                if (result == CMessageBoxResult.Yes)
                {
                    WaitingWindow = new WaitingWindow();
                    WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
                    // Runs off the UI thread and packs the result as [return code, needRestart]
                    // for the completion handler.
                    waitingWindowHelper.DoWorkWhenWaiting += delegate (object sender, DoWorkEventArgs e)
                    {
                        int result2 = 0;
                        bool needRestart = false;
                        result2 = WinDDK.RollBackDriver(SystemRestorePointTime, out needRestart);
                        e.Result = new List<Object> { result2, needRestart };
                    };
                    // Runs after the work finishes: it picks the message from the return code,
                    // then closes the waiting window and clears the main window's busy state.
                    waitingWindowHelper.RunWorkCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                    {
                        List<Object> res = null;
                        if (e.Result != null)
                        {
                            res = e.Result as List<Object>;
                        }

                        // Code 0 means success and is the only case recorded in the update
                        // history; whether a restart is needed decides between a plain message and
                        // a restart prompt.
                        if (Convert.ToInt32(res[0]) == 0)
                        {
                            Is_Rollback_Successful = true;
                            Update_History_View_Model.set_rolled_back(Rollback_Driver_id, SystemRestorePointTime);
                            if (!Convert.ToBoolean(res[1]))
                            {
                                CMessageBox.ShowDecorator(String.Format(Language.GetInfoByKey("RollbackSuccessfully"), rollback_driver_desc), Language.GetInfoByKey("Rollback"),
                                        CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.windowOwner, this.windowOwner.busyDecorator_0);
                            }
                            else
                            {
                                if (CMessageBox.RestartShowDecoratorWithDesc(Language.GetInfoByKey("MustRestartForRollback"), "", Language.GetInfoByKey("RestartNowInfo"), "Message", CMessageBoxDefaultButton.RestartNow,
                                this.windowOwner, this.windowOwner.busyDecorator_0, new int[0], new bool[0], RestartType.Rollback).Equals(CMessageBoxResult.RestartNow))
                                {
                                    try
                                    {
                                        // shutdown.exe with "-r -t 00" restarts the machine
                                        // immediately, and this process is killed right after. A
                                        // Win32Exception from starting shutdown is sent to
                                        // analytics, and the app keeps running.
                                        Process restartSystem = new Process();
                                        restartSystem.StartInfo = new ProcessStartInfo("shutdown.exe", "-r -t 00");
                                        restartSystem.Start();
                                        Process.GetCurrentProcess().Kill();
                                    }
                                    catch (Win32Exception exception)
                                    {
                                        GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), exception.get_inner_excetion_message(), 0);

                                    }
                                }
                            }
                        }
                        else if (Convert.ToInt32(res[0]) == 259)
                        {
                            // Return code 259 gets its own message; any other non-zero code is
                            // formatted into the failure text.
                            CMessageBox.ShowDecorator(Language.GetInfoByKey("NoItemsToRollback"), Language.GetInfoByKey("Rollback"),
                                    CMessageBoxButton.OK, CMessageBoxImage.Question, CMessageBoxDefaultButton.OK, this.windowOwner, this.windowOwner.busyDecorator_0);
                        }
                        else
                        {
                            CMessageBox.ShowDecorator(String.Format(Language.GetInfoByKey("RollbackFaild"), res[0]), Language.GetInfoByKey("Rollback"),
                                    CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, this.windowOwner, this.windowOwner.busyDecorator_0);
                        }
                        WaitingWindow.Close();
                        this.windowOwner.busyDecorator_0.IsBusy = false;
                    };
                    // Opens the waiting window over the main window and starts the work.
                    waitingWindowHelper.OpenWaitingWindows(WaitingWindow, window, window.busyDecorator_0);
                }
            }
            else
            {
                // Without elevation, the app relaunches with "true RollbackInHistory <key> <id>",
                // so both values must survive as single space-separated tokens.
                string arguments = "true" + " " + "RollbackInHistory" + " " + SystemRestorePointTime + " " + Rollback_Driver_id;
                UIUtil.AdministratorRestart(window, window.busyDecorator_0, arguments, this);
            }
        }



        /// <summary>
        /// Same flow as RollbackInHistory, but the parameter is the restore-point key string
        /// itself; no history window is closed, nothing is recorded in the update history, and the
        /// relaunch tag is "Rollback".
        /// </summary>
        private void RollbackDriver(object parameter)
        {
            string SystemRestorePointTime = parameter as string;
            Is_Rollback_Successful = false;
            MainWindow window = windowOwner;
            DownloadViewModel viewModel = this.DownloadViewModel;

            if (!RestartHelper.IsRestart || !License.Valid)
            {
                if (!is_pro_or_open_dialog(License, DialogViewModel, window, EntrancePageType.RollbackDriver)) return;
            }
            string rollback_driver_desc = Rollback_Driver_Get_Desc(viewModel, SystemRestorePointTime);
            Rollback_List.Clear();
            Rollback_List.Add(rollback_driver_desc);
            if (CommonHelper.IsAdministrator())
            {
                var result = CMessageBox.Show(Language.GetInfoByKey("SureRollback"), Language.GetInfoByKey("RollbackWarning"), Language.GetInfoByKey("Rollback"),
                                    CMessageBoxButton.YesNo, CMessageBoxImage.Information, CMessageBoxDefaultButton.Yes, this.windowOwner);
                if (result == CMessageBoxResult.Yes)
                {
                    WaitingWindow = new WaitingWindow();
                    WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
                    waitingWindowHelper.DoWorkWhenWaiting += delegate (object sender, DoWorkEventArgs e)
                    {
                        int result2 = 0;
                        bool needRestart = false;
                        result2 = WinDDK.RollBackDriver(SystemRestorePointTime, out needRestart);
                        e.Result = new List<Object> { result2, needRestart };
                    };
                    waitingWindowHelper.RunWorkCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                    {
                        List<Object> res = null;
                        if (e.Result != null)
                        {
                            res = e.Result as List<Object>;
                        }

                        if (Convert.ToInt32(res[0]) == 0)
                        {
                            Is_Rollback_Successful = true;
                            if (!Convert.ToBoolean(res[1]))
                            {
                                CMessageBox.ShowDecorator(String.Format(Language.GetInfoByKey("RollbackSuccessfully"), rollback_driver_desc), Language.GetInfoByKey("Rollback"),
                                        CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.windowOwner, this.windowOwner.busyDecorator_0);
                            }
                            else
                            {
                                if (CMessageBox.RestartShowDecoratorWithDesc(Language.GetInfoByKey("MustRestartForRollback"), "", Language.GetInfoByKey("RestartNowInfo"), "Message", CMessageBoxDefaultButton.RestartNow,
                                this.windowOwner, this.windowOwner.busyDecorator_0, new int[0], new bool[0], RestartType.Rollback).Equals(CMessageBoxResult.RestartNow))
                                {
                                    try
                                    {
                                        Process restartSystem = new Process();
                                        restartSystem.StartInfo = new ProcessStartInfo("shutdown.exe", "-r -t 00");
                                        restartSystem.Start();
                                        Process.GetCurrentProcess().Kill();
                                    }
                                    catch (Win32Exception exception)
                                    {
                                        GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), exception.get_inner_excetion_message(), 0);

                                    }
                                }
                            }
                        }
                        else if (Convert.ToInt32(res[0]) == 259)
                        {
                            CMessageBox.ShowDecorator(Language.GetInfoByKey("NoItemsToRollback"), Language.GetInfoByKey("Rollback"),
                                    CMessageBoxButton.OK, CMessageBoxImage.Question, CMessageBoxDefaultButton.OK, this.windowOwner, this.windowOwner.busyDecorator_0);
                        }
                        else
                        {
                            CMessageBox.ShowDecorator(String.Format(Language.GetInfoByKey("RollbackFaild"), res[0]), Language.GetInfoByKey("Rollback"),
                                    CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, this.windowOwner, this.windowOwner.busyDecorator_0);
                        }
                        WaitingWindow.Close();
                        this.windowOwner.busyDecorator_0.IsBusy = false;
                    };
                    waitingWindowHelper.OpenWaitingWindows(WaitingWindow, window, window.busyDecorator_0);
                }
            }
            else
            {
                // For example, key K relaunches as "true Rollback K".
                string arguments = "true" + " " + "Rollback" + " " + SystemRestorePointTime;
                UIUtil.AdministratorRestart(window, window.busyDecorator_0, arguments, this);
            }
        }

        /// <summary>
        /// Resumes an update after an elevated relaunch, using the DownloadAllList the caller has
        /// already prepared. One item goes to Update; more start a bulk run directly, with no
        /// licence gate and no restore-point prompt here. Any exception is only reported.
        /// </summary>
        public void resume_update()
        {
            try
            {
                if (DownloadAllList.Count == 1)
                {
                    List<Object> list = new List<Object>();
                    list.Add(windowOwner);
                    list.Add(DownloadAllList[0]);
                    Update(list);
                }
                else
                {
                    DownloadAllView = new DownloadAllViewModel(DownloadAllList);
                    DownloadAllView.WindowOwner = windowOwner;
                    IsDownload = true;
                    StartDownloadAll();
                }
            }
            catch (Exception ex)
            {
                GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), ex.get_inner_excetion_message(), 0);
            }
        }

        /// <summary>
        /// DownloadAllView must already be built. The completion handler is attached before the run
        /// starts.
        /// </summary>
        public void StartDownloadAll()
        {
            Totalstate = "Updating";
            DownloadAllView.DownloadAllCompleted += DownloadAllView_Complete;
            DownloadAllView.StartDownloadAll();
        }

        /// <summary>
        /// Returns whether the action may go on. The check reads this class's License property; the
        /// license argument is only handed to the dialog. While the licence is invalid, the shared
        /// dialog opens in pro-features mode and is tagged with page_type.
        /// </summary>
        public bool is_pro_or_open_dialog(License license, DialogWindowViewModel dialogVM, MainWindow owner,
            EntrancePageType page_type)
        {
            if (!License.Valid)
            {
                var window = new DialogWindow();
                _DialogViewModel.DialogType = DialogWindowType.ProFeatures;
                _DialogViewModel.EntrancePageType = page_type;
                _DialogViewModel.License = license;
                _DialogViewModel.IsShowRegisterButton = true;
                window.data_context = dialogVM;
                OpenWindowsByDecorator(window, owner);
            }
            // Validity is read again after the modal dialog closes. For a MainWindow owner, a
            // dialog result of true has already refreshed the licence through ShowFrontOwner, so
            // registering in the dialog lets the action proceed.
            return License.Valid ? true : false;
        }

        /// <summary>
        /// Fills downloadAllList in a fixed order: missing drivers, then new ones, then unplugged
        /// ones, each ordered non-network first and then by the first device's description. The ref
        /// string receives the comma-joined item numbers only on a normal run.
        /// </summary>
        private void Get_unplugged_item(DownloadViewModel viewModel, List<DriverViewModel> downloadAllList, ref string rollback_driver_desc)
        {
            if (!RestartHelper.IsRestart || RestartHelper.ItemArray == null)
            {
                // Only selected items not yet updated are taken. The sort keys index Drivers[0]
                // and InsideDeviceViewModelList[0], so each item needs at least one of each.
                downloadAllList.AddRange(viewModel.MissDeviceListViewModel.DriverViewModelList.Where(k => k.IsSelected && (!k.DriverFile.IsUpdateSucceed)).OrderBy(k => k.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenBy(k => k.InsideDeviceViewModelList[0].Desc));
                downloadAllList.AddRange(viewModel.NewDeviceListViewModel.DriverViewModelList.Where(k => k.IsSelected && (!k.DriverFile.IsUpdateSucceed)).OrderBy(k => k.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenBy(k => k.InsideDeviceViewModelList[0].Desc));
                downloadAllList.AddRange(viewModel.UnplugedDeviceListViewModel.DriverViewModelList.Where(k => k.IsSelected && (!k.DriverFile.IsUpdateSucceed)).OrderBy(k => k.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenBy(k => k.InsideDeviceViewModelList[0].Desc));
                rollback_driver_desc = DownloadAllList_Get_Desc(downloadAllList);
            }
            else
            {
                // On the restart path, the flag is cleared so later runs use the normal selection,
                // and the group selections are cleared before exactly the relaunched items are
                // taken.
                RestartHelper.IsRestart = false;

                viewModel.MissDeviceListViewModel.IsSelected = false;
                viewModel.NewDeviceListViewModel.IsSelected = false;
                // Items are matched by Number against the relaunch arguments. For example,
                // ItemArray {4, 9} takes items 4 and 9 from whichever list holds them, and the
                // loop below marks them selected.
                downloadAllList.AddRange(viewModel.MissDeviceListViewModel.DriverViewModelList.Where(k => RestartHelper.ItemArray.Contains(k.Number)).OrderBy(k => k.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenBy(k => k.InsideDeviceViewModelList[0].Desc));
                downloadAllList.AddRange(viewModel.NewDeviceListViewModel.DriverViewModelList.Where(k => RestartHelper.ItemArray.Contains(k.Number)).OrderBy(k => k.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenBy(k => k.InsideDeviceViewModelList[0].Desc));
                downloadAllList.AddRange(viewModel.UnplugedDeviceListViewModel.DriverViewModelList.Where(k => RestartHelper.ItemArray.Contains(k.Number)).OrderBy(k => k.DriverFile.Drivers[0].ClassGuid.ToLower().Equals(NETWORK_CLASS_GUID)).ThenBy(k => k.InsideDeviceViewModelList[0].Desc));
                foreach (var item in downloadAllList)
                {
                    item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Returns the description of the device whose registry location equals the given key,
        /// ignoring case, or an empty string when none matches.
        /// </summary>
        private string Rollback_Driver_Get_Desc(DownloadViewModel viewModel, string SystemRestorePointTime)
        {
            string rollback_driver_desc = string.Empty;
            // This clears the restart flag for every rollback caller, after their licence gate: the
            // gate passes a valid licence with or without the flag, and an elevated relaunch without
            // one meets the licence dialog like any rollback.
            RestartHelper.IsRestart = false;
            Device list = null;

            // Searches missing, new, unplugged and completed drivers in that order and stops at
            // the first hit; only after all four fail does it search the up-to-date devices, whose
            // Desc is used directly.
            DriverViewModel driverVM = viewModel.MissDeviceListViewModel.DriverViewModelList.FirstOrDefault(k => k.DriverFile.Drivers[0].MatchedDevice.LocationOfReg.Equals(SystemRestorePointTime, StringComparison.OrdinalIgnoreCase));
            if (driverVM == null)
                driverVM = viewModel.NewDeviceListViewModel.DriverViewModelList.FirstOrDefault(k => k.DriverFile.Drivers[0].MatchedDevice.LocationOfReg.Equals(SystemRestorePointTime, StringComparison.OrdinalIgnoreCase));
            if (driverVM == null)
                driverVM = viewModel.UnplugedDeviceListViewModel.DriverViewModelList.FirstOrDefault(k => k.DriverFile.Drivers[0].MatchedDevice.LocationOfReg.Equals(SystemRestorePointTime, StringComparison.OrdinalIgnoreCase));
            if (driverVM == null)
                driverVM = viewModel.CompletedDriverViewModel.DriverViewModelList.FirstOrDefault(k => k.DriverFile.Drivers[0].MatchedDevice.LocationOfReg.Equals(SystemRestorePointTime, StringComparison.OrdinalIgnoreCase));
            if (driverVM == null)
            {
                list = viewModel.UptoDateViewModel.UptoDateDeviceList.FirstOrDefault(k => k.LocationOfReg.Equals(SystemRestorePointTime, StringComparison.OrdinalIgnoreCase));
                if (list != null)
                {
                    rollback_driver_desc = list.Desc;
                }
            }
            else
            {
                rollback_driver_desc = driverVM.InsideDeviceViewModelList[0].Desc;
            }
            return rollback_driver_desc;
        }

        /// <summary>
        /// For example, items numbered 3, 7 and 12 give "3,7,12".
        /// </summary>
        private string DownloadAllList_Get_Desc(List<DriverViewModel> downloadAllList)
        {
            var allList = downloadAllList.Select(item => item.Number.ToString()).ToArray();
            return String.Join(",", allList);
        }

        /// <summary>
        /// The parameter list holds the window, the DriverViewModel and an optional auto-start
        /// flag. A null item returns at once. The flag is true only when DownloadAllView_Complete
        /// calls this, and it skips the restore-point step. Exceptions are reported to analytics
        /// instead of thrown.
        /// </summary>
        private void Install(object parameter)
        {
            var List = parameter as List<Object>;
            var window = List[0] as MainWindow;
            var item = List[1] as DriverViewModel;
            if (item == null) return;
            bool isAutoStart = false;
            // A missing or null third item keeps isAutoStart false.
            if (List.Count > 2 && List[2] != null)
            {
                isAutoStart = Convert.ToBoolean(List[2]);
            }
            try
            {
                if (CommonHelper.IsAdministrator())
                {
                    var settings = Settings.GetInstance();
                    // The same restore-point conditions as the bulk path, plus not being an
                    // automatic start.
                    if (settings.AutoCreateStorePoint && RestorePointer.IsSysRestoreEnable()
                        && (!RestorePointer.TodayHasExists(UIUtil.GetProductName())) && (!isAutoStart))
                    {
                        // The completion delegate does nothing; ShowDialog blocks until the
                        // restore point is done, and the install follows.
                        CreatingRestorePointWindow createRestorePointWindow = new CreatingRestorePointWindow(delegate { }, item.DriverFile.FileName);
                        createRestorePointWindow.Owner = windowOwner;
                        createRestorePointWindow.ShowDialog();
                    }
                    Install(item);
                }
                else
                {
                    // Without elevation, the app relaunches with "true Install <number>" so the
                    // same item can be installed again.
                    string arguments = "true" + " " + "Install" + " " + item.Number;
                    UIUtil.AdministratorRestart(window, window.busyDecorator_0, arguments, this);
                }
            }
            catch (Exception ex)
            {
                GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), ex.get_inner_excetion_message(), 0);
            }
        }

        /// <summary>
        /// Starts the installer in the background, waits three seconds on the calling thread, then
        /// asks the user whether the install succeeded. Only a Yes marks the driver finished and
        /// moves it towards Completed.
        /// </summary>
        private void Install(DriverViewModel driverViewModel)
        {
            ManualInstallAndWaitSecond(driverViewModel, 3 * 1000);
            if (CMessageBox.Show(Language.GetInfoByKey("DriverInstallSuccessfully"), driverViewModel.DriverFile.Description + "\r\n" + Language.GetInfoByKey("DriverInstallSuccessfullyDesc"), "Install Driver",
                   CMessageBoxButton.YesNo, CMessageBoxImage.Information, CMessageBoxDefaultButton.Yes, this.windowOwner) == CMessageBoxResult.Yes)
            {
                driverViewModel.UpdateSatebtn = 1;
                driverViewModel.DriverFile.UpdateSuccess();
                UpdateToCompleted(driverViewModel);
                _DownloadViewModel.HiddenItem(driverViewModel, false);
            }
        }

        /// <summary>
        /// times is in milliseconds. Thread.Sleep blocks the calling thread, so when this runs on
        /// the UI thread the window does not respond for that time.
        /// </summary>
        public void ManualInstallAndWaitSecond(DriverViewModel driverViewModel, int times)
        {
            var manualInstall = new ManualInstaller(driverViewModel.DriverFile);
            manualInstall.InstallInBackground();
            Thread.Sleep(times);
        }

        /// <summary>
        /// Callback from the creating-restore-point window; starts the bulk run once the restore
        /// point has been handled.
        /// </summary>
        private void CreateRestorePoint_Complete(object sender, EventArgs e)
        {
            StartDownloadAll();
        }

        /// <summary>
        /// Handles the end of a licensed run. A single driver that needs manual install goes to
        /// Install with auto-start true and returns. Otherwise: no errors and no restart does
        /// nothing; no errors with restarts offers a restart; any error shows the summary, then
        /// offers a restart if needed.
        /// </summary>
        void DownloadAllView_Complete(object sender, EventArgs e)
        {
            Boolean IsPause = DownloadAllView.IsPause;

            IsDownload = false;
            if (DownloadAllView.isOneManualinstall)
            {
                try
                {
                    List<Object> list = new List<Object>();
                    list.Add(windowOwner);
                    list.Add(DownloadAllView.OneManualinstallDriver);
                    // true marks an automatic start, so Install skips the restore-point window.
                    list.Add(true);
                    Install(list);
                    return;
                }
                catch (Exception ex)
                {
                    GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), ex.get_inner_excetion_message(), 0);
                }
            }
            // Success with nothing to restart ends silently; the item views show the results
            // themselves.
            if (DownloadAllView.errorInstallData.Count == 0 && DownloadAllView.errorDownloadData.Count == 0 && DownloadAllView.IsNeedRestartCount == 0)
            {
                return;
            }
            else if (DownloadAllView.errorInstallData.Count == 0 && DownloadAllView.errorDownloadData.Count == 0 && DownloadAllView.IsNeedRestartCount > 0)
            {
                var result = CMessageBox.RestartShowDecoratorWithDesc(Language.GetInfoByKey("MustRestart"), "", Language.GetInfoByKey("RestartNowInfo"), "Message", CMessageBoxDefaultButton.RestartNow,
                    this.windowOwner, this.windowOwner.busyDecorator_0, new int[0], new bool[0], RestartType.Update);

                if (result.Equals(CMessageBoxResult.RestartNow))
                {
                    try
                    {
                        // Counts and the download list are saved before the restart so that state
                        // survives the reboot.
                        RefreshDriverCountAndSaveFile();
                        Process restartSystem = new Process();
                        restartSystem.StartInfo = new ProcessStartInfo("shutdown.exe", "-r -t 00");
                        restartSystem.Start();
                        Process.GetCurrentProcess().Kill();
                    }
                    catch (Win32Exception exception)
                    {
                        GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), exception.get_inner_excetion_message(), 0);

                    }
                }
            }
            else
            {
                // The summary window is modal over the main window; the restart prompt below
                // appears only after it closes.
                var summaryUpdateResultWindow = new SummaryUpdateResultWindow(DownloadAllView);
                summaryUpdateResultWindow.DataContext = this;
                windowOwner.OpenWindowsByDecorator(summaryUpdateResultWindow, windowOwner);

                if (DownloadAllView.IsNeedRestartCount > 0)
                {
                    var result = CMessageBox.RestartShowDecoratorWithDesc(Language.GetInfoByKey("MustRestart"), "", Language.GetInfoByKey("RestartNowInfo"), "Message", CMessageBoxDefaultButton.RestartNow,
                    this.windowOwner, this.windowOwner.busyDecorator_0, new int[0], new bool[0], RestartType.Update);
                    if (result.Equals(CMessageBoxResult.RestartNow))
                    {
                        try
                        {
                            RefreshDriverCountAndSaveFile();
                            Process restartSystem = new Process();
                            restartSystem.StartInfo = new ProcessStartInfo("shutdown.exe", "-r -t 00");
                            restartSystem.Start();
                            Process.GetCurrentProcess().Kill();
                        }
                        catch (Win32Exception exception)
                        {
                            GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), exception.get_inner_excetion_message(), 0);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the missing, new and unplugged device counts to the DownloadList singleton and
        /// saves its file.
        /// </summary>
        public void RefreshDriverCountAndSaveFile()
        {
            var missDeviceListSize = this.DownloadViewModel.MissDeviceListViewModel.DeviceCount;
            var newDeviceListListSize = this.DownloadViewModel.NewDeviceListViewModel.DeviceCount;
            var unpluggedDeviceListSize = this.DownloadViewModel.UnplugedDeviceListViewModel.DeviceCount;
            Belrario.Driver.Core.Download.DownloadList.GetInstance().SummaryDriverCount(missDeviceListSize, newDeviceListListSize,
                unpluggedDeviceListSize);
            Belrario.Driver.Core.Download.DownloadList.GetInstance().SaveFile();
        }

        /// <summary>
        /// With false, the share window opens unconditionally. With true, it opens only while
        /// ShowShareNextTime is set; if the user ticks "show next time", the setting is saved as
        /// false.
        /// </summary>
        private void ClickShareOnFaceBook(bool IsInstallSucceed)
        {
            if (IsInstallSucceed)
            {
                var settings = Settings.GetInstance();
                if (settings.ShowShareNextTime)
                {
                    ShareWindow window = new ShareWindow(IsInstallSucceed, this);
                    OpenWindowsByDecorator(window, windowOwner);
                    if (window.shareWindowViewModel.IsShowNextTime)
                    {
                        settings.ShowShareNextTime = !window.shareWindowViewModel.IsShowNextTime;
                        settings.Save();
                    }
                }
            }
            else
            {
                ShareWindow window = new ShareWindow(IsInstallSucceed, this);
                OpenWindowsByDecorator(window, windowOwner);
            }
        }

        /// <summary>
        /// Marks the driver as finished and shown in Completed (DownloadList saves both, so the lists
        /// restore it as updated), then moves it after a delay of 3 seconds. The
        /// timer is stopped inside its first tick, so the body runs only once per call.
        /// </summary>
        public void UpdateToCompleted(DriverViewModel driverVM)
        {
            // These two flags are set immediately; only the list changes below are delayed.
            driverVM.DriverFile.UpdateState = (int)DriverState.Finished;
            driverVM.DriverFile.ShowInCompleted = true;
            // The timer is created on the calling thread's dispatcher, so its tick runs on the UI
            // thread and can modify the bound lists.
            DispatcherTimer delayTimer = new DispatcherTimer();
            delayTimer.Tick += delegate (object sender, EventArgs eventArgs)
            {
                // Drivers are compared by the first driver's make_unique_key, so one already in
                // Completed is not added twice. The history entry is added on every call.
                if (!DownloadViewModel.CompletedDriverViewModel.DriverViewModelList.Any(k => k.DriverFile.Drivers[0].make_unique_key().Equals(driverVM.DriverFile.Drivers[0].make_unique_key())))
                {
                    this.DownloadViewModel.CompletedDriverViewModel.DriverViewModelList.Add(driverVM);
                }
                _history_view_model.add_driver(driverVM);
                // The Completed count sums matched devices, not drivers. For example, two drivers
                // matching 1 and 3 devices give 4.
                this.DownloadViewModel.CompletedDriverViewModel.DeviceCount = this.DownloadViewModel.CompletedDriverViewModel.DriverViewModelList.Sum(k => k.DriverFile.MathcedDevices.Count);
                this.DownloadViewModel.DeletePluggedItem(driverVM);
                (sender as DispatcherTimer).Stop();
                this.DownloadViewModel.refresh_selected_driver_num();
                this.DownloadViewModel.refresh_single_selected_driver_num();
            };
            // Three seconds, so the item stays visible in its current list briefly before it
            // moves.
            delayTimer.Interval = new TimeSpan(0, 0, 3);
            delayTimer.Start();
        }

        private void ClickMore(object parameter)
        {
        }

        /// <summary>
        /// Like the gate dialog, but EntrancePageType is not touched and keeps whatever the
        /// previous opener set.
        /// </summary>
        public void OpenProFeaturesWindow(MainWindow owner)
        {
            var window = new DialogWindow();
            _DialogViewModel.DialogType = DialogWindowType.ProFeatures;
            _DialogViewModel.License = License;
            _DialogViewModel.IsShowRegisterButton = true;
            window.data_context = DialogViewModel;
            OpenWindowsByDecorator(window, owner);
        }

        /// <summary>
        /// Fills the shared dialog from the certification result (renew URL, price and renew price)
        /// and marks it as shown at launch.
        /// </summary>
        public void OpenRenewWindow(MainWindow owner, CertifyResult result)
        {

            var window = new DialogWindow();
            DialogViewModel.DialogType = DialogWindowType.Renew;
            DialogViewModel.EntrancePageType = EntrancePageType.SoftwareRenew;
            DialogViewModel.License = License;
            DialogViewModel.IsShowRegisterButton = true;
            DialogViewModel.IsRenewAtLanuch = true;
            DialogViewModel.RenewUrl = result.RenewURL;
            DialogViewModel.Price = result.Price;
            DialogViewModel.RenewPrice = result.RenewPrice;
            window.DataContext = DialogViewModel;
            OpenWindowsByDecorator(window, owner);

        }

        /// <summary>
        /// Shows child modally and hides it from the taskbar. For the owner types listed below, the
        /// owner's busy decorator is on while the child is open, and ShowFrontOwner refreshes the
        /// licence and driver data on a true result. Any other owner gets a plain modal with no
        /// refresh.
        /// </summary>
        public void OpenWindowsByDecorator(Window child, Window owner)
        {
            child.ShowInTaskbar = false;

            // Without an owner, the child is shown modally on its own, and no refresh follows.
            if (owner == null)
            {
                if (child is WindowGA)
                {
                    (child as WindowGA).show_dialog_with_ga();
                }
                else
                {
                    child.ShowDialog();
                }
                return;
            }
            if (owner is MainWindow)
            {
                var mainWindow = owner as MainWindow;
                mainWindow.busyDecorator_0.IsBusy = true;
                ShowFrontOwner(child, mainWindow);
                mainWindow.busyDecorator_0.IsBusy = false;
            }
            else if (owner is AboutWindow)
            {
                var aboutWindow = owner as AboutWindow;
                aboutWindow.busyDecorator_0.IsBusy = true;
                ShowFrontOwner(child, aboutWindow);
                aboutWindow.busyDecorator_0.IsBusy = false;
                // An about-window owner is closed once its child closes.
                aboutWindow.Close();
            }
            else if (owner is ShareWindow)
            {
                var windowShare = owner as ShareWindow;
                windowShare.busyDecorator_0.IsBusy = true;
                ShowFrontOwner(child, windowShare);
                windowShare.busyDecorator_0.IsBusy = false;
            }
            else if (owner is SettingsWindow)
            {
                var settingsWindow = owner as SettingsWindow;
                settingsWindow.busyDecorator_0.IsBusy = true;
                ShowFrontOwner(child, settingsWindow);
                settingsWindow.busyDecorator_0.IsBusy = false;
            }
            else if (owner is DialogWindow && child is activate_window)
            {
                // A dialog owner uses its second busy decorator, and only when the child is an
                // activate_window; other children of a dialog take the plain branch.
                var dialogWindow = owner as DialogWindow;
                dialogWindow.busyDecorator_1.IsBusy = true;
                ShowFrontOwner(child, dialogWindow);
                dialogWindow.busyDecorator_1.IsBusy = false;
            }
            else
            {
                child.Owner = owner;
                if (child is WindowGA)
                {
                    (child as WindowGA).show_dialog_with_ga();
                }
                else
                {
                    child.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Sets the owner and shows child modally, through the analytics wrapper for WindowGA
        /// windows. Convert.ToBoolean turns a null result into false, so only a result of true
        /// reloads the licence and the drivers file.
        /// </summary>
        public void ShowFrontOwner(Window child, Window owner)
        {
            child.Owner = owner;
            bool? result = null;
            if (child is WindowGA)
                result = (child as WindowGA).show_dialog_with_ga();
            else
                result = child.ShowDialog();
            if (Convert.ToBoolean(result))
            {
                RefreshLicense();
                this.DownloadViewModel.LoadDataFromDriversFile();
            }
        }

        /// <summary>
        /// Same as ShowFrontOwner but without the refresh; the raw nullable result goes back to the
        /// caller.
        /// </summary>
        public bool? show_with_result(Window child, Window owner)
        {
            child.Owner = owner;
            bool? result = null;
            if (child is WindowGA)
                result = (child as WindowGA).show_dialog_with_ga();
            else
                result = child.ShowDialog();
            return result;
        }

        /// <summary>
        /// Always uses plain ShowDialog, even for WindowGA windows, and returns its result.
        /// </summary>
        public bool? ShowWindow(Window child, Window owner)
        {
            child.Owner = owner;
            bool? result = false;
            result = child.ShowDialog();
            return result;
        }

        /// <summary>
        /// Checks the licence with the register server on a background thread. The completion runs
        /// back on the creating thread: it may set the speed limit, then show a renew window or the
        /// server message, and it always reloads the licence and the drivers file.
        /// </summary>
        public void CheckLicense()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.DoWork += new DoWorkEventHandler(
            delegate(object sender, DoWorkEventArgs e){
                    CertifyResult certResult = RegisterManager.Check(RegisterHandler.RegisterServerUrl);
                    e.Result = certResult;
                }
            );

            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
            delegate(object sender,RunWorkerCompletedEventArgs e){
                    var certResult = e.Result as CertifyResult;
                    if (certResult != null)
                    {
                        // The phrases are the server's invalid-key message in several languages;
                        // any of them turns the speed limit on.
                        if (certResult.CertMessage.IndexOf("Invalid license key") >= 0
                            || certResult.CertMessage.IndexOf("Ungültiger Lizenzschlüssel") >= 0
                            || certResult.CertMessage.IndexOf("Clave de licencia Inválida") >= 0
                            || certResult.CertMessage.IndexOf("Clé de licence non valide") >= 0
                            || certResult.CertMessage.IndexOf("Érvénytelen licenckulcs") >= 0
                            || certResult.CertMessage.IndexOf("Ongeldige licentiesleutel") >= 0
                            || certResult.CertMessage.IndexOf("Nieprawidłowy klucz licencyjny") >= 0
                            || certResult.CertMessage.IndexOf("Inválido chave de licença") >= 0)
                        {
                            IsSpeedLimited = true;
                        }
                    }
                    // A prompt appears only for a non-volume licence that is invalid, has
                    // RemainingDay equal to -1, and has a window to attach to; IsRenew chooses the
                    // renew dialog over a plain message.
                    if ((certResult != null) && (!certResult.IsVolumeLicense()) && (!certResult.Valid)
                        && (certResult.RemainingDay == -1)&&(this.windowOwner!=null))
                    {
                        if (certResult.IsRenew)
                        {
                            OpenRenewWindow(windowOwner, certResult);
                        }
                        else
                        {
                            CMessageBox.ShowDecorator(certResult.CertMessage, "Activate", CMessageBoxButton.OK,
                        CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, windowOwner, this.windowOwner.busyDecorator_0);
                        }
                    }
                    // Runs even when certResult is null, so the UI picks up the stored licence
                    // state either way.
                    RefreshLicense();
                    this.DownloadViewModel.LoadDataFromDriversFile();
                }
            );
            bw.RunWorkerAsync();
        }
    }
}
