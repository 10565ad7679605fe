/*
 * Acts as the view model for a window that fetches and installs a single driver. initialize copies
 * name, size and saved progress from a DriverViewModel. GetUpdateProgress then runs in order: the
 * restore-point offer, the on-disk completeness check, the license dialog, and InstallDriver only
 * when no dialog took over. StartDownload instead creates a DriverDownloader whose progress
 * handler feeds the bound string and number properties. Its completion handler runs the same
 * license-or-install step and raises UpdateOneCompleted. MainViewModel, WindowOwner and updateOne
 * are used without set-up here, so they must be assigned before these flows run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models;
using DriverEasyWPF.Services;
using DriverEasyWPF.Services.RestorePoint;
using DriverEasyWPF.Services.Runner.Restart;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Views;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Download;
using Belrario.Driver.Core.Install;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Util;

namespace DriverEasyWPF.ViewModels
{    
    public class UpdateOneModel : NotificationObject
    {
        /// <summary>
        /// Wires the restore-point completion event and the two commands. It binds the line
        /// manager's DownloadPercentProperty to this object's DownloadPercent, so the manager's
        /// value follows every percent string set during a download.
        /// </summary>
        public UpdateOneModel()
        {
            NeedCloseUpdateOne = false;
            restorePointHandler = new RestorePointHandler();
            restorePointHandler.CreateRestorePointCompleted += new EventHandler(RestorePointHandler_CreateRestorePointCompleted);
            Language = Language.GetInstance();
            OpenUpgradeCommand = new DelegateCommand();
            OpenUpgradeCommand.ExecuteAction = OpenUpgrade;
            CloseWindowCommand = new DelegateCommand();
            CloseWindowCommand.ExecuteAction = CloseWindow;
            UpdateLineManager = new UpdateLineManager();
            // The binding path is a string, so renaming DownloadPercent would stop the line
            // manager from updating without any compile error.
            UpdateLineManager.SetBinding(UpdateLineManager.DownloadPercentProperty, new System.Windows.Data.Binding(){Source=this, Path=new PropertyPath("DownloadPercent") });
        }

        private DriverEasyWPF.Models.DeviceForDriverInfo deviceInfo;
        public DriverEasyWPF.Models.DeviceForDriverInfo DeviceInfo
        {
            get { return deviceInfo; }
            set
            {
                deviceInfo = value;
                // Each setter raises PropertyChanged with a literal name that must match the
                // property name exactly, or bound views will not refresh.
                RaisePropertyChanged("DeviceInfo");
            }
        }

        private Language language;
        public Language Language
        {
            get { return language ; }
            set
            {
                language = value;
                RaisePropertyChanged("Language");
            }
        }

        /// <summary>
        /// Whole-number download percent, kept between 0 and 100 by IsFileComplete and taken as is
        /// from the downloader's events.
        /// </summary>
        int currentProgress;

        /// <summary>
        /// Fractional download percent. The getter of DoubleCurrentProgress exposes it rounded,
        /// while this field keeps full precision.
        /// </summary>
        double doubleCurrentProgress;

        private string driverName = " "; 
        public string DriverName
        {
            get { return driverName; }
            set
            {
                driverName = value;
                RaisePropertyChanged("DriverName");
            }
        }

        private string downloadSpeed;
        public string DownloadSpeed
        {
            get { return downloadSpeed; }
            set
            {
                downloadSpeed = value;
                RaisePropertyChanged("DownloadSpeed");
            }
        }

        /// <summary>
        /// CloseUpdateWindow invokes this in both of its branches, so it must be assigned before
        /// the close command can run.
        /// </summary>
        private System.Action closeAction;

        public System.Action CloseAction
        {
            get { return closeAction; }
            set { closeAction =value; }
        }

        public event System.EventHandler RegisterCompleted;

        public MainWindow WindowOwner { get; set; }

        public event System.EventHandler UpdateOneCompleted;
               
        /// <summary>
        /// Set by initialize. IsFileComplete, the install methods and the download handlers all
        /// read it, so initialize must be called first.
        /// </summary>
        DriverViewModel driverViewModel;
        private string currentState = "Downloading";
       
        private string downloadSize = "0";
       
        private string totalDownloadSize = "0";
        
        private string downloadPercent = "0%";

        long directorySize;

        /// <summary>
        /// Stays null until StartDownload runs. Whether it is null decides the branches taken in
        /// InstallAsAdministrator, OpenUpgrade and CloseUpdateWindow.
        /// </summary>
        DriverDownloader downloader;

        /// <summary>
        /// Holds the last state reported by the downloader. CloseUpdateWindow sets it to Cancel
        /// when the window closes before any download was started.
        /// </summary>
        CompletedState completedState;

        public string CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;
                RaisePropertyChanged("CurrentState");
            }
        }

        public string DownloadSize
        {
            get { return downloadSize; }
            set
            {
                downloadSize = value;
                RaisePropertyChanged("DownloadSize");
            }
        }

        public string TotalDownloadSize
        {
            get { return totalDownloadSize; }
            set
            {
                totalDownloadSize = value;
                RaisePropertyChanged("TotalDownloadSize");
            }
        }

        public string DownloadPercent
        {
            get { return downloadPercent; }
            set
            {
                downloadPercent = value;
                RaisePropertyChanged("DownloadPercent");
            }
        }

        public int Currentprogress
        {
            get { return currentProgress; }
            set
            {
                currentProgress = value;
                RaisePropertyChanged("Currentprogress");
            }
        }

        public double DoubleCurrentProgress
        {
            // Rounds to one decimal place, so a stored 42.37 is read as 42.4.
            get { return Math.Round(doubleCurrentProgress, 1); }
            set
            {
                doubleCurrentProgress = value;
                RaisePropertyChanged("DoubleCurrentProgress");
            }
        }

        public DriverEasyWPF.ViewModels.MainWindowViewModel MainViewModel { get; set; }

        public DriverEasyWPF.Views.UpdateOne updateOne { get; set; }

        public bool NeedCloseUpdateOne { get; set; }

        public bool NeedRestart { get; set; }

        public bool installSucceed = false;
               
        public bool freeNeedShowRestorePoint = true;


        private DriverEasyWPF.Views.CreatingRestorePointWindow creatingRestorePointWindow;

        private DriverEasyWPF.Services.RestorePoint.RestorePointHandler restorePointHandler;

        private void RestorePointHandler_CreateRestorePointCompleted(object sender, EventArgs e)
        {
            creatingRestorePointWindow.Close();
        }

        /// <summary>
        /// A restore-point dialog that returns true closes the window before any check is made.
        /// Otherwise installation is considered only when the file on disk is judged complete.
        /// </summary>
        public void GetUpdateProgress()
        {
            if (this.CreateRestorePoint())
            {
                this.NeedCloseUpdateOne = true;
                return;
            }
            if (this.IsFileComplete())
            {
                // True means the license dialog was shown and took over the next step, so the
                // window closes. False means no dialog was needed, so the driver is installed
                // here.
                bool flag2 = this.ShowInstallLicenseDialog();
                if (flag2)
                {
                    this.NeedCloseUpdateOne = true;
                }
                else
                {
                    if (!flag2)
                    {
                        this.InstallDriver();
                    }
                }
            }
        }

        /// <summary>
        /// 创建系统还原点
        /// </summary>
        public bool CreateRestorePoint()
        {
            // Used only as the value compared against the dialog's nullable result, so just an
            // explicit true counts as acceptance.
            bool autoCreateRestore = true;
            // The offer is skipped only when IsRestart and IsTheFreeFirst are both set. In every
            // other case it also depends on the ShowRestoreNextTime setting.
            if (!RestartHelper.IsRestart || !RestartHelper.IsTheFreeFirst)
            {
                if (Settings.GetInstance().ShowRestoreNextTime)
                {
                    DriverEasyWPF.Views.DialogWindow dialogWindow = new DriverEasyWPF.Views.DialogWindow();
                    this.MainViewModel.DialogViewModel.DialogType = DriverEasyWPF.Models.DialogWindowType.RestorePoint;
                    this.MainViewModel.DialogViewModel.EntrancePageType = DriverEasyWPF.Models.EntrancePageType.AutoCreateRestorePoint;
                    this.MainViewModel.DialogViewModel.IsShowRegisterButton = true;
                    this.MainViewModel.DialogViewModel.ResetOptions();
                    // Runs the Yes command's action before the window opens, so the dialog starts
                    // in the state that choice leaves behind.
                    this.MainViewModel.DialogViewModel.ClickYesPointCommand.ExecuteAction(null);
                    UpdateLineManager.CurrentState = UpdateLineState.CreateRestorePoint;
                    // Hands the shared UpdateLineManager to the dialog in the CreateRestorePoint
                    // state, so both views show the same progress line.
                    this.MainViewModel.DialogViewModel.UpdateLineManager = UpdateLineManager;
                    dialogWindow.data_context = this.MainViewModel.DialogViewModel;

                    WaitingWindowHelper waitingHelper = new WaitingWindowHelper();
                    bool? d = waitingHelper.OpenWindowsByDecorator(dialogWindow, this.WindowOwner, this.WindowOwner.busyDecorator);
                    // A result of false or null falls through and returns false, so the caller
                    // goes on to check the file.
                    if (d == autoCreateRestore)
                    {
                        // Refreshes the license and driver list, then returns true so
                        // GetUpdateProgress closes the window.
                        AfterRegisterSuccess();
                        return true;
                    }
                }
            }
            // Reached whenever the dialog was not shown or not accepted. Clearing the flag means a
            // later call after a restart passes the first check again.
            RestartHelper.IsTheFreeFirst = false;
            return false;
        }

        /// <summary>
        /// Does nothing when MainViewModel is null. Otherwise it reloads the license first, then
        /// the downloads list from the drivers file.
        /// </summary>
        public void AfterRegisterSuccess()
        {
            if (this.MainViewModel != null)
            {
                this.MainViewModel.RefreshLicense();
                this.MainViewModel.DownloadViewModel.LoadDataFromDriversFile();
            }
        }

        public void initialize(DriverViewModel drivermodel)
        {
            driverViewModel = drivermodel;
            // Seeds the line manager's percent from the progress already saved on the driver file,
            // for a download that is being resumed.
            SetCurrentDownloadPercent(drivermodel);
            // These two lines write backing fields directly, so no change notification is raised
            // for TotalDownloadSize or DriverName. Bindings read them only when first fetched.
            totalDownloadSize = Utility.FileSizeUnit((double)driverViewModel.DriverFile.FileSize); 
            driverName = driverViewModel.DriverFile.DeviceDriversDesc;
            SetDriverNameList(driverName);
            // Takes the first device of the list, so the list must hold at least one entry.
            DeviceInfo = drivermodel.InsideDeviceViewModelList[0].Device;
        }

        private List<string> driverNameList = null;
        public List<string> DriverNameList
        {
            get
			{ 
				return this.driverNameList; 
			}
            set
			{
                driverNameList = value;
				RaisePropertyChanged("DriverNameList");
			}
        }

        private void SetDriverNameList(string driversDesc)
        {
            int maxlength = 55;
            string[] separator = new string[] {"\r\n"};

            // Splitting on CRLF with StringSplitOptions.None keeps empty pieces, so "A\r\nB\r\n"
            // gives ["A", "B", ""].
            List<string> temp = driversDesc.Split(separator, StringSplitOptions.None).ToList();
            // When there is more than one piece, the last piece is removed. In the example above
            // that removes the empty entry a trailing CRLF leaves.
            if (temp.Count > 1)
            {
                temp.RemoveAt(temp.Count - 1);
            }

            // Passes each line with a maximum length of 55 and an empty flag to the StringUtil
            // helper, which builds the bound list.
            DriverNameList = DriverEasyWPF.Utils.StringUtil.AppendFlagToArrayItem(temp.ToArray(), maxlength, "");
        }

        public void SetCurrentDownloadPercent(DriverViewModel driverVM)
        {
            // Exactly 100.0 is shown as "100%" rather than "100.0%". Any other value uses one
            // decimal place, so 37.26 becomes "37.3%".
            if (driverVM.DriverFile.DoubleDownloadProgress == 100.0)
            {
                UpdateLineManager.CurrentDownloadPercent = "100%";

            }
            else
            {
                UpdateLineManager.CurrentDownloadPercent =
                string.Format("{0:N1}%",driverVM.DriverFile.DoubleDownloadProgress);
            }
        }

        public bool IsFileComplete()
		{
			// An IsInfstru driver is a folder of files measured against TotalFileSize. Any other
			// driver is one file at LocalFilePath, compared with FileSize.
			if (driverViewModel.DriverFile.IsInfstru)
			{
				long fileSizeOfDirectory = 0L;
				if (Directory.Exists(driverViewModel.DriverFile.InfFileLocalPath))
				{
					fileSizeOfDirectory = this.GetFileSizeOfDirectory(driverViewModel.DriverFile.InfFileLocalPath);
					this.downloadSize = Utility.FileSizeUnit((double)fileSizeOfDirectory);
					// Integer math on longs, capped at 100. For example, 750 bytes of 1000 gives
					// 75000 / 1000 = 75.
					this.Currentprogress = Math.Min((int)(fileSizeOfDirectory * 100L / driverViewModel.DriverFile.TotalFileSize), 100);
					this.DoubleCurrentProgress = Math.Min(fileSizeOfDirectory * 100.0 / Convert.ToDouble(driverViewModel.DriverFile.TotalFileSize), 100.0);
					this.DownloadPercent = string.Format("{0:N1}%", this.DoubleCurrentProgress.ToString());
					// Complete only when the folder's byte total equals TotalFileSize exactly.
					return fileSizeOfDirectory == driverViewModel.DriverFile.TotalFileSize;
				}
				// A missing folder counts as not downloaded.
				return false;
			}
			else
			{
                if (File.Exists(driverViewModel.DriverFile.LocalFilePath))
				{
					// A ".part" suffix marks an unfinished download. Progress is taken from the
					// partial file's current length, and the method always returns false on this
					// path.
					if (driverViewModel.DriverFile.LocalFilePath.EndsWith(".part"))
					{
						FileInfo fileInfo = new FileInfo(driverViewModel.DriverFile.LocalFilePath);
						long Length = fileInfo.Length;
						// FileSize is the divisor here, so it must be nonzero or the long division
						// throws. For example, a 2,500,000 byte part of a 10,000,000 byte file
						// gives 25.
						this.Currentprogress = Math.Min((int)(Length * 100L / driverViewModel.DriverFile.FileSize), 100);
						this.DoubleCurrentProgress = Math.Min(Length * 100.0 / Convert.ToDouble(driverViewModel.DriverFile.FileSize), 100.0);
						this.DownloadPercent = string.Format("{0:N1}%", this.DoubleCurrentProgress.ToString());
						this.DownloadSize = Utility.FileSizeUnit((double)Length);
						return false;
					}
					else
					{
						// Any existing file without the ".part" suffix is taken as finished. Its
						// size is reported from FileSize, not read from disk.
						this.Currentprogress = 100;
						this.DownloadPercent = this.Currentprogress.ToString() + "%";
                        this.DownloadSize = Utility.FileSizeUnit((double)driverViewModel.DriverFile.FileSize);
						return true;
					}
				}
				
				// No local file at all means not downloaded.
				return false;
			}
		}

        /// <summary>
        /// Recurses into each subdirectory, then adds each file's length to the directorySize
        /// field, and returns that field.
        /// </summary>
        private long GetFileSizeOfDirectory(string directoryPath)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);
            foreach(var v in directoryInfo.GetDirectories())
            {
                GetFileSizeOfDirectory(directoryInfo + "\\" + v);
            }
            foreach (var v in directoryInfo.GetFiles("*.*"))
			{
                directorySize += v.Length; 
			}
			return directorySize;
        }

        private bool ShowInstallLicenseDialog()
		{
            bool result = true;
            // StartInstallDriver is built only to ask whether the driver ships as an executable
            // installer.
            StartInstallDriver startInstallDriver = new StartInstallDriver(driverViewModel.DriverFile.IsInfstru, driverViewModel.DriverFile);

			// The dialog appears only for an invalid license combined with a driver that is not an
			// executable installer. In every other case the method returns false and the caller
			// installs the driver.
			if (!License.GetInstance().Valid && !startInstallDriver.isExecutableFileInstaller)
			{
				DriverEasyWPF.Views.DialogWindow dialogWindow = new DriverEasyWPF.Views.DialogWindow();
				this.MainViewModel.DialogViewModel.DialogType = DriverEasyWPF.Models.DialogWindowType.SmartInstall;
				this.MainViewModel.DialogViewModel.EntrancePageType = DriverEasyWPF.Models.EntrancePageType.AutomaticallyInstallDriver;
				this.MainViewModel.DialogViewModel.License = License.GetInstance();  
				this.MainViewModel.DialogViewModel.IsShowRegisterButton = true;
                this.MainViewModel.DialogViewModel.ResetOptions();
                this.MainViewModel.DialogViewModel.UpdateLineManager = UpdateLineManager;
                this.MainViewModel.DialogViewModel.UpdateLineManager.CurrentState = UpdateLineState.InstallDriver;
				dialogWindow.data_context = this.MainViewModel.DialogViewModel;

                // Marks the update window busy while the modal dialog is open, then clears the
                // mark once the dialog closes.
                updateOne.busyDecorator.IsBusy = true;
                bool? act = this.WindowOwner.OpenWindowsByDecorator(dialogWindow, this.WindowOwner);
                updateOne.busyDecorator.IsBusy = false;

                // An explicit false opens the driver's folder. True refreshes license data. A null
                // result, where the dialog closed without a choice, does neither.
                if (act.GetValueOrDefault() == false && act.HasValue)
                {
                    driverViewModel.DriverFile.OpenFolder();
                }
                else if (act == result)
                {
                    AfterRegisterSuccess();
                }
				// Returns true whatever the user chose, so the caller never installs on its own
				// once this dialog has been shown.
				result = true;
				return result;
			}
			
			result = false;
			return result;
		}

        public void InstallDriver()
        {
            // Updates the bound state text before installing, since installation may block or
            // restart the process.
            CurrentState = "Installing";
            InstallAsAdministrator();
        }

        private void InstallDownloadedDriver()
		{
            // Nothing is installed when there is no driver file or its local path is empty.
            if (driverViewModel.DriverFile == null)
			{
				return;
			}
            if (!string.IsNullOrEmpty(driverViewModel.DriverFile.LocalFilePath))
            {
                // Passes 3000 to the main view model's install call, then asks the user through a
                // Yes/No box.
                MainViewModel.ManualInstallAndWaitSecond(driverViewModel, 3000);
                DriverEasyWPF.Utils.CMessageBoxResult cmessageBoxResult_UpdateOne = DriverEasyWPF.Utils.CMessageBox.Show(this.Language.GetInfoByKey("DriverInstallSuccessfully"),
                   driverViewModel.DriverFile.Description + "\r\n" + this.Language.GetInfoByKey("DriverInstallSuccessfullyDesc"),
                   "Install Driver",
                    DriverEasyWPF.Utils.CMessageBoxButton.YesNo,
                   DriverEasyWPF.Utils.CMessageBoxImage.Information,
                    DriverEasyWPF.Utils.CMessageBoxDefaultButton.Yes,
                    this.WindowOwner);  
                // Stores the user's answer on the view: only Yes counts as success. The view is
                // also told not to show itself again.
                this.updateOne.installSucceed = cmessageBoxResult_UpdateOne == DriverEasyWPF.Utils.CMessageBoxResult.Yes;
                this.updateOne.DoNotShowWindow = true;
			}

		}

        private void InstallAsAdministrator()
        {
            // Running elevated installs in-process. Otherwise the app is asked to relaunch with
            // administrator rights.
            if (DriverEasyWPF.Utils.CommonHelper.IsAdministrator())
            {
                InstallDownloadedDriver();
            }
            else
            {
                this.updateOne.busyDecorator.IsBusy = true;
                // The relaunch argument carries "true", a 0 and the driver's Number. For example,
                // Number 5 gives "true 0 5".
                string Entrance = "true " + 0.ToString() + " " + driverViewModel.Number.ToString();

                this.updateOne.busyDecorator.IsBusy = false;
                // When the relaunch call returns false, a window that started a download raises
                // UpdateOneCompleted, and any other window only sets NeedCloseUpdateOne.
                if (!UIUtil.AdministratorRestart(this.WindowOwner, WindowOwner.busyDecorator, Entrance,
                    this.WindowOwner.DataContext as MainWindowViewModel))
                {
                    if (downloader != null)
                    {
                        if (UpdateOneCompleted != null)
                        {
                            UpdateOneCompleted(this, new System.EventArgs());
                        }
                    }
                    else
                    {
                        NeedCloseUpdateOne = true;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the register site, pauses any running download and shows the RegisterNow dialog.
        /// Afterwards it either finishes or continues, depending on whether a valid license now
        /// exists.
        /// </summary>
        public void OpenUpgrade(object parameter)
        {
            new GetYourLicenseHandler().OpenRegisterSite2(DriverEasyWPF.Models.EntrancePageType.DownloadSpeed.ToString());
            try
            {
                if (downloader != null)
                {
                    downloader.Stop();
                }
                DriverEasyWPF.Views.DialogWindow dialogWindow = new DriverEasyWPF.Views.DialogWindow();
                this.MainViewModel.DialogViewModel.DialogType = DriverEasyWPF.Models.DialogWindowType.RegisterNow;
                this.MainViewModel.DialogViewModel.EntrancePageType = DriverEasyWPF.Models.EntrancePageType.DownloadSpeed;
                dialogWindow.data_context = this.MainViewModel.DialogViewModel;
                this.updateOne.busyDecorator.IsBusy = true;
                this.MainViewModel.OpenWindowsByDecorator(dialogWindow, this.WindowOwner);
                this.updateOne.busyDecorator.IsBusy = false;
                // With a valid license the window finishes: the completion event fires when a
                // handler is attached, and otherwise the close flag is set.
                if (License.GetInstance().Valid)
                {
                    if (UpdateOneCompleted != null)
                    {
                        UpdateOneCompleted(this, new System.EventArgs());
                    }
                    else
                    {
                        NeedCloseUpdateOne = true;
                    }
                }
                else
                {
                    WindowOwner.busyDecorator.IsBusy = true;
                    // Without a license, a paused downloader is resumed, or a first download is
                    // started.
                    if (downloader != null)
                    {
                        downloader.Start();
                    }
                    else
                    {
                        StartDownload();
                    }
                }
            }
            catch (System.Exception ex)
            {
                try
                {
                    // Clears any busy overlay left on before the exception, so neither window
                    // stays dimmed.
                    if (this.WindowOwner.busyDecorator != null && this.WindowOwner.busyDecorator.IsBusy)
                    {
                        this.WindowOwner.busyDecorator.IsBusy = false;
                    }
                    if (this.updateOne != null && this.updateOne.busyDecorator != null && this.updateOne.busyDecorator.IsBusy)
                    {
                        this.updateOne.busyDecorator.IsBusy = false;
                    }
                    // Reports the exception to analytics. The empty catch below means a failure
                    // while reporting never escapes the command.
                    Belrario.Driver.Core.Domain.GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), Utility.get_inner_excetion_message(ex), 0);
                }
                catch
                {
                }
            }
        }

        public void CloseWindow(object parameter)
        {
            CloseUpdateWindow();
        }

        private UpdateLineManager updateLineManager;
        public UpdateLineManager UpdateLineManager
        {
            get { return updateLineManager; }
            set
            {
                updateLineManager = value;
                RaisePropertyChanged("UpdateLineManager");
            }
        }

        public void StartDownload()
        {
            // The line state is set before the null check, so it changes even when there is no
            // file to download.
            UpdateLineManager.CurrentState = UpdateLineState.DownloadDriver;
            if (driverViewModel.DriverFile == null)
            {
                return;
            }
            OsVersion.GetOSVersion();
            downloader = new DriverEasyWPF.DriverDownloader(driverViewModel.DriverFile);
            // Both handlers are attached before Start, so the first progress and completion events
            // are not missed.
            downloader.AddProgressChangedHandler(OnDownloadProgressChanged);
            downloader.AddCompletedHandler(OnDownloadCompleted);
            downloader.Start();
        }

        public DelegateCommand OpenUpgradeCommand { get; set; }

        public DelegateCommand CloseWindowCommand { get; set; }
       
        private void OnDownloadProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress values of -1 or below are ignored, so the display keeps its last real
            // values.
            if (e.Progress > -1)
            {
                this.CurrentState = "Downloading ...";
                this.Currentprogress = e.Progress;    
                this.DoubleCurrentProgress = e.DoubleProgress;
                this.DownloadSize = Utility.FileSizeUnit((double)e.TotalDownloadPos);
                this.DownloadSpeed = Utility.FileSizeUnit((double)e.Speed);
                // Uses the same rule as SetCurrentDownloadPercent: "100%" at exactly 100.0,
                // otherwise one decimal place.
                if (e.DoubleProgress == 100.0)
                {
                    DownloadPercent = "100%";
                }
                else
                {
                    DownloadPercent = string.Format("{0:N1}%", e.DoubleProgress);
                }
                // Copies progress back to the shared driver file, so a reopened window seeds its
                // percent from this value.
                driverViewModel.DriverFile.DoubleDownloadProgress = e.DoubleProgress;
            }
        }

        private void OnDownloadCompleted(object sender, CompletedEventArgs e)
        {
            // Saved before branching, so the last progress is kept for every completion state,
            // including failure.
            driverViewModel.DriverFile.DownloadProgress = Currentprogress;
            driverViewModel.DriverFile.DoubleDownloadProgress = DoubleCurrentProgress;
            this.CurrentState = "DownloadStop";
            completedState = e.State;
			if (e.State == CompletedState.Failed)
			{
                string arg = driverViewModel.DriverFile.Drivers[0].Name;
                string text = driverViewModel.DriverFile.DownloadPath;
                if (driverViewModel.DriverFile.IsInfstru)
                {
                    text = driverViewModel.DriverFile.InfStruLocation;
                }
                // Only the MD5 hash of the download or INF location is sent to analytics and shown
                // to the user, never the path itself.
                string pathHash = Utility.StringToMD5(text);
                GoogleAnalytics.DriversExceptionActiontAnalytics(UIUtil.GetFormatVersionForStartup(), "exception_download-_free", arg, pathHash, "exception_download_page", e.Error.Message);
                // Messages containing "503" get their own text. Both branches close the update
                // window on OK or when the box was dismissed with None.
                if (e.Error != null && e.Error.Message.IndexOf("503") >= 0)
				{
					CMessageBoxResult cmessageBoxResult = CMessageBox.ShowDecorator(Language.GetInfoByKey("503Error") + "\n\n" + string.Format("{0} ", Language.GetInfoByKey("ErrorDetail")) + pathHash + "  " + e.Error.Message, "DownloadProblem", CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, updateOne, updateOne.busyDecorator);
                    if (cmessageBoxResult.Equals(CMessageBoxResult.OK) || cmessageBoxResult.Equals(CMessageBoxResult.None))
					{
						if (this.updateOne != null)
							this.updateOne.Close();
					}
				}
				else
				{
                    CMessageBoxResult allOkResult = CMessageBox.ShowDecorator(Language.GetInfoByKey("DownloadError") + "\n\n" + string.Format("{0} ", Language.GetInfoByKey("ErrorDetail")) + pathHash + "  " + e.Error.Message, "DownloadProblem", CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, updateOne, updateOne.busyDecorator);

					if (allOkResult.Equals(CMessageBoxResult.OK) || allOkResult.Equals(CMessageBoxResult.None))
					{
						if (this.updateOne != null)
							this.updateOne.Close();
					}
				}
			}
			if (e.State == CompletedState.Success)
			{
				this.CurrentState = "DownloadComplete";
                // Renaming happens before any install attempt, because install uses the file's
                // local path.
                driverViewModel.DriverFile.RenameLocalFile();
                driverViewModel.DownloadSizeView = Utility.FileSizeUnit((double)driverViewModel.DriverFile.FileSize);

                // When the license dialog was shown and a handler is attached, only the event is
                // raised. Otherwise the driver is installed first and the event raised afterwards.
                if (ShowInstallLicenseDialog() && UpdateOneCompleted != null)
                {
                    UpdateOneCompleted(this, new System.EventArgs());
                }
                else
                {
                    InstallDriver();
                    if (UpdateOneCompleted != null)
                    {
                        UpdateOneCompleted(this, new System.EventArgs());
                    }
                }
			}
		}

        private void CloseUpdateWindow()
        {
            // While a download exists, its progress and size view are saved to the driver model
            // before closing and stopping, so a later window can resume from them.
            if (downloader != null)
            {
                driverViewModel.DriverFile.DownloadProgress = Currentprogress;
                driverViewModel.DriverFile.DoubleDownloadProgress = DoubleCurrentProgress;
                driverViewModel.DownloadSizeView = DownloadSize;
                CloseAction();
                downloader.Stop();
            }
            else
            {
                // With no download started, the close is recorded as a cancel.
                completedState = CompletedState.Cancel;
                CloseAction();
            }
        }
    }
}
