/*
 * Runs a driver backup dialog: StartBackup copies each driver, grouped by category, into numbered
 * folders under a working zip folder on a BackgroundWorker, then compresses that folder into one
 * dated archive in the original root. Progress and status text reach the bound properties through
 * ProgressChanged, which runs on the thread that started the worker. RunWorkerCompleted removes
 * the working folders and sets the final success or failure state. BackupWindow must be assigned
 * before the worker runs or OverrideCloseCommand is called, because the handlers use it directly.
 * ClickOKCommand can open the folder in Explorer and then raises BackupCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Views;

namespace DriverEasyWPF.ViewModels
{
    public class BackupProgressViewModel : NotificationObject
    {
        /// <summary>
        /// Evaluated once when the type is initialized, so every backup in the same process uses
        /// the date of that moment, even if the run crosses midnight.
        /// </summary>
        public static readonly string ZipFileName = string.Concat("mydrivers-", DateTime.Now.ToString("yyyy-MM-dd"), ".zip");
        /// <summary>
        /// Set on the worker thread when the source root already holds a backup folder;
        /// RunWorkerCompleted then keeps that folder and removes only its zip subfolder.
        /// </summary>
        private bool ifPartitionBackup;

        public Language Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
                base.RaisePropertyChanged("Language");
            }
        }

        public string Description 
        {
            get 
            {
                return _description; 
            } 

            set 
            { 
                _description = value; 
                base.RaisePropertyChanged("Description"); 
            } 
        }
       
        public int BackupProgress 
        { 
            get 
            { 
                return _backupProgress; 
            } 

            set 
            { 
                _backupProgress = value; 
                base.RaisePropertyChanged("BackupProgress"); 
            } 
        }

        public string Prompt 
        { 
            get 
            { 
                return _prompt; 
            } 

            set 
            {
                _prompt = value;
                base.RaisePropertyChanged("Prompt"); 
            } 
        }

        public string ErrMsg 
        { 
            get 
            { 
                return _errMsg; 
            } 

            set 
            { 
                _errMsg = value; 
                base.RaisePropertyChanged("ErrMsg"); 
            } 
        }
        
        /// <summary>
        /// Null until the run finishes, then true on success or false on error; it stays null on
        /// cancellation, because the window is just closed.
        /// </summary>
        public bool? IsBackupState 
        { 
            get 
            { 
                return _isBackupState; 
            } 

            set 
            {
                _isBackupState = value;
                base.RaisePropertyChanged("IsBackupState");  
            } 
        }

        /// <summary>
        /// Defaults to true through its field, so Explorer opens on OK after a successful backup
        /// unless the user clears this.
        /// </summary>
        public bool IsOpenFolder 
        { 
            get 
            { 
                return _isOpenFolder; 
            } 

            set 
            { 
                _isOpenFolder = value; 
                base.RaisePropertyChanged("IsOpenFolder"); 
            } 
        } 

        /// <summary>
        /// Set to Collapsed only on failure; otherwise the field keeps the enum's default, Visible.
        /// </summary>
        public Visibility OpenFolderVisibility 
        { 
            get 
            { 
                return _visibility; 
            } 

            set 
            { 
                _visibility = value;
                base.RaisePropertyChanged("OpenFolderVisibility"); 
            } 
        }
        
        /// <summary>
        /// Raised by the OK command whenever the stored state is not Backuping, so a failed backup
        /// raises it too; listeners decide what happens to the window.
        /// </summary>
        public event EventHandler BackupCompleted;

        public BackupProgressWindow BackupWindow
        {
            get
            {
                return this.backupProgressWindow;
            }
            set
            {
                this.backupProgressWindow = value;
            }
        }

        public DelegateCommand ClickOKCommand
        {
            get
            {
                return this.clickOKCommand;
            }
            set
            {
                this.clickOKCommand = value;
            }
        }

        /// <summary>
        /// backupDrivers maps a category key to its drivers. totalBackupNum is the divisor for the
        /// progress percentage, so it must be above zero once any driver finishes. The zip path is
        /// fixed here from the original root, before Backup redirects backupRootDir into the
        /// working folder.
        /// </summary>
        public BackupProgressViewModel(Dictionary<string, List<Belrario.Driver.Core.Tools.Common.ToolsDriver>> backupDrivers, string backupRootDir, int totalBackupNum)
        {
            this.backupDrivers = backupDrivers;
            this.backupRootDir = backupRootDir;
            this.totalBackupNum = totalBackupNum;
            this.backupPath = Path.Combine(backupRootDir, ZipFileName);

            this.Language = Language.GetInstance();

            this.ClickOKCommand = new DelegateCommand();
            this.ClickOKCommand.ExecuteAction = new Action<object>(this.ClickOK);
            
        }

        /// <summary>
        /// Replaces the window's close command so that closing goes through Close below;
        /// BackupWindow must already be set.
        /// </summary>
        public void OverrideCloseCommand()
        {
            BackupWindow.CloseCommand = new DelegateCommand();
            this.BackupWindow.CloseCommand.ExecuteAction = new Action<object>(this.Close);
        }

        /// <summary>
        /// Before StartBackup there is no worker, and the close request is ignored. While the
        /// worker runs, closing only requests cancellation; Backup notices it before the next
        /// category or driver, and RunWorkerCompleted then closes the window. Once the worker is
        /// idle, the window closes directly.
        /// </summary>
        private void Close(object obj)
        {
            if (backgroundWorker == null)
            {
                return;
            }
            if (backgroundWorker.IsBusy)
            {
                backgroundWorker.CancelAsync();
            }
            else
            {
                this.BackupWindow.Close();
            }
        }

        private void ClickOK(object obj)
        {
            this.OnClickOK();
        }

        private void OnClickOK()
        {
            // GetDirectoryName of the zip path is the original backup root passed to the
            // constructor.
            if (this.backupState == BackupStatus.Succeed && this.IsOpenFolder) Process.Start("explorer.exe", Path.GetDirectoryName(this.backupPath));
            if (this.backupState != BackupStatus.Backuping && this.BackupCompleted != null)
            {
                this.BackupCompleted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Each call replaces backgroundWorker, so Close sees only the latest worker.
        /// </summary>
        public void StartBackup()
        {
            this.Prompt = Language.GetInfoByKey("Backuping");
            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.RunWorkerAsync();
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, so Backup sends all status changes through ReportProgress
            // instead of setting bound properties.
            this.Backup(sender as BackgroundWorker, e);
        }

        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A null user state is the tick sent after each driver is copied, and a BackupState
            // carries new prompt and description text. Example: with totalBackupNum 8, the third
            // tick gives 3*100/8 = 37 by integer division. Math.Min caps the value at 100 if more
            // ticks arrive than the total.
            if (e.UserState == null)
            {
                this.BackupedNum++;
                this.BackupProgress = Math.Min(this.BackupedNum * 100 / totalBackupNum, 100);
                if (this.BackupProgress == 100)
                {
                    // At 100% every counted driver is copied and only compression follows, which
                    // Backup does not check for cancellation; the close button stays hidden until
                    // RunWorkerCompleted.
                    this.BackupWindow.HideCloseButton = true;
                }
            }
            else
            {
                BackupState backupState = (BackupState)e.UserState;
                this.Prompt = backupState.BackupPrompt;
                this.Description = backupState.BackupDescription;
            }
        }

        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The close button is shown again whatever the outcome.
            this.BackupWindow.HideCloseButton = false;

            // By now Backup has pointed backupRootDir at the working backup\zip folder, so parent
            // is the backup folder under the original root.
            DirectoryInfo parent = Directory.GetParent(backupRootDir);
            if (parent.Exists)
            {
                DirectoryInfo dicZip = new DirectoryInfo(Path.Combine(parent.ToString(), "zip"));
                if (dicZip.Exists)
                {
                    dicZip.Delete(true);
                }
                // A backup folder that existed before this run is kept, and one created by this
                // run is removed entirely; the archive itself lies in the original root and is
                // untouched.
                if (!this.ifPartitionBackup)
                {
                    parent.Delete(true);
                }
            }

            // Cancellation closes the window without setting any result state.
            if (e.Cancelled)
            {
                this.BackupWindow.Close();
            }
            else if (e.Error != null)
            {
                this.backupState = BackupStatus.Failed;
                this.IsBackupState = new bool?(false);
                this.Prompt = Language.GetInfoByKey("BackupError");
                this.ErrMsg = this.Language.GetInfoByKey("ErrorDetail") + "\r\n" + e.Error.Message;
                // OnClickOK opens Explorer only when the state is Succeed, so the open-folder
                // option is hidden here.
                this.OpenFolderVisibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.backupState = BackupStatus.Succeed;
                this.IsBackupState = new bool?(true);
                this.Prompt = Language.GetInfoByKey("BackupComplete");
            }
        }

        /// <summary>
        /// Copies every driver into workdir\categoryIndex\driverIndex, with categoryIndex following
        /// the dictionary's key order, and reports a status message before each driver and a tick
        /// after it. Cancellation is checked before each category and each driver; it sets Cancel
        /// and returns without compressing. An exception propagates to RunWorkerCompleted as
        /// e.Error.
        /// </summary>
        private void Backup(BackgroundWorker backgroundWorker, DoWorkEventArgs doWorkEventArgs)
        {
            if (Directory.Exists(Path.Combine(backupRootDir, "backup")))//源目录里是否有"backup"文件夹的存在
            {
                this.ifPartitionBackup = true;
            }
            // CompressedFileFolder is derived from backupRootDir, so it must be read before
            // backupRootDir is reassigned below; the reassignment comes before the folder is
            // emptied, so that completion cleans the working folder even when emptying it fails.
            DirectoryInfo emptyFolderInfo = new DirectoryInfo(CompressedFileFolder);
            backupRootDir = emptyFolderInfo.FullName;//压缩文件放到备份目录下的Zip里，backupRootDir变成backup/zip文件夹路径
            Belrario.Driver.Core.Tools.Common.Util.EmptyFolder(emptyFolderInfo);//打包之前清空压缩文件夹
            int categoryIndex = 0;
            foreach (string key in this.backupDrivers.Keys)
            {
                if (backgroundWorker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    return;
                }
                int driverIndex = 0;
                string categoryDir = Path.Combine(backupRootDir, categoryIndex.ToString());
                if (!Directory.Exists(categoryDir))
                {
                    Directory.CreateDirectory(categoryDir);
                }
                // Keys are lower-cased descriptions that occur more than once in this category,
                // each with a counter starting at 0.
                Dictionary<string, int> dictionary = this.CheckDuplicateFileName(key);
                foreach (Belrario.Driver.Core.Tools.Common.ToolsDriver current in this.backupDrivers[key])
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        doWorkEventArgs.Cancel = true;
                        return;
                    }
                    backgroundWorker.ReportProgress(0, new BackupState(this.Language.GetInfoByKey("Backuping"), current.Description));
                    string text = Path.Combine(categoryDir, driverIndex.ToString());
                    if (dictionary.ContainsKey(current.Description.ToLower()))//如果有相同名字的文件夹，给文件夹名字加上'#'和序数
                    {
                        // Example: descriptions Audio, audio and Net give folders "0 # 1", "1 # 2"
                        // and "2". The driver index alone already keeps the names distinct; the
                        // suffix numbers the repeats.
                        Dictionary<string, int> dic = dictionary;
                        string description = current.Description.ToLower();
                        dic[description]++;
                        text = text + " # " + dictionary[current.Description.ToLower()].ToString();
                    }
                    Directory.CreateDirectory(text);
                    // The driver receives the worker and its event args, so it can report progress
                    // or react to cancellation itself.
                    current.Backup(text, backgroundWorker, doWorkEventArgs);
                    // This tick, with no user state, advances the progress bar by one driver.
                    backgroundWorker.ReportProgress(0);
                    driverIndex++;
                }
                categoryIndex++;
            }
            // Only the English text includes a description line for the compression step.
            if (this.Language.CurLangName == "en")
                backgroundWorker.ReportProgress(0, new BackupState(Language.GetInfoByKey("CompressIn") + " " + BackupProgressViewModel.ZipFileName + " ...", Language.GetInfoByKey("CompressInDescribe")));
            else
                backgroundWorker.ReportProgress(0, new BackupState(Language.GetInfoByKey("CompressIn") + " " + BackupProgressViewModel.ZipFileName + " ...", ""));
            this.Compress();//压缩目录  
        }


        /// <summary>
        /// Counts each lower-cased description in the category, so Audio and audio count as the
        /// same name. It then keeps only those seen more than once, reset to 0, so Backup can
        /// number them as it goes.
        /// </summary>
        private Dictionary<string, int> CheckDuplicateFileName(string categoryName)//检查路径下的重复文件，判断是否给备份文件加#数字
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            Dictionary<string, int> dictionary2 = new Dictionary<string, int>();

            foreach (Belrario.Driver.Core.Tools.Common.ToolsDriver current in this.backupDrivers[categoryName])
            {
                if (dictionary.ContainsKey(current.Description.ToLower()))//根据文件描述判断是否有重复
                {
                    dictionary[current.Description.ToLower()]++;
                }
                else
                {
                    dictionary.Add(current.Description.ToLower(), 1);
                }
            }
            foreach (string current2 in dictionary.Keys)
            {
                if (dictionary[current2] > 1)
                {
                    dictionary2.Add(current2, 0);
                }
            }
            return dictionary2;
        }

        /// <summary>
        /// Depends on backupRootDir, so it yields root\backup\zip only until Backup reassigns that
        /// field; read afterwards, it would add another backup\zip level.
        /// </summary>
        private string CompressedFileFolder
        {
            get
            {
                return Path.Combine(this.backupRootDir, Path.Combine("backup", "zip"));
            }
        }

        /// <summary>
        /// Deletes a previous archive of the same name, or otherwise makes sure the target
        /// directory exists. It then zips the working folder (backupRootDir, already redirected)
        /// into backupPath. The directory is cut at the last backslash, so backupPath must contain
        /// one.
        /// </summary>
        private void Compress()
        {
            if (File.Exists(this.backupPath))
            {
                File.Delete(this.backupPath);
            }
            else
            {
                int num = this.backupPath.LastIndexOf("\\");
                DirectoryInfo directoryInfo = new DirectoryInfo(this.backupPath.Substring(0, num));
                if (!directoryInfo.Exists)
                {
                    directoryInfo.Create();
                }
            }
            new Belrario.Driver.Core.Domain.ZipTool().CompressDirectory(this.backupRootDir, this.backupPath);
        }

        /// <summary>
        /// True when the name ends in .cab or .zip, ignoring case.
        /// </summary>
        private static bool IsCompressedFile(string fileName)
        {
            if (!fileName.EndsWith(".cab", StringComparison.OrdinalIgnoreCase) && !fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }

        private Language _language;

        private string _description;

        private int _backupProgress;

        private string _prompt;

        private string _errMsg;

        private bool? _isBackupState;

        private bool _isOpenFolder = true;

        private Visibility _visibility;

        private int totalBackupNum;

        /// <summary>
        /// Counts per-driver ticks and is changed only in ProgressChanged.
        /// </summary>
        private int BackupedNum;

        private Dictionary<string, List<Belrario.Driver.Core.Tools.Common.ToolsDriver>> backupDrivers;

        /// <summary>
        /// Starts as the root given to the constructor and is replaced by the working zip folder in
        /// Backup; Compress and RunWorkerCompleted rely on the replaced value.
        /// </summary>
        private string backupRootDir;

        private string backupPath;

        /// <summary>
        /// Null until StartBackup; Close uses null to tell that no backup has started.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Assigned only in RunWorkerCompleted, to Failed or Succeed, and read by OnClickOK.
        /// </summary>
        private BackupStatus backupState;

        private BackupProgressWindow backupProgressWindow;

        private DelegateCommand clickOKCommand;
    }
}
