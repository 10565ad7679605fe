/*
 * Downloads the setup file for a newer version of the program and reports progress to the update
 * window. The constructor fills in the version, release notes and file name to display.
 * StartDownload prepares a per-version folder under the product path and starts a DownloadHelper
 * whose events update SystemProgress and DownloadSpeed. On completion it sets downloadCompleted on
 * success and shows an error box on failure. It then raises DownloadCompletedHandler in every
 * outcome, so subscribers must check downloadCompleted. systemUpdateWindow must be assigned before
 * a failure arrives, because the error box uses it and its busyDecorator.
 */
using System;
using Belrario.Driver.Core.Service;
using System.IO;
using Belrario.Driver.Core.Util;
using Belrario.Driver.Core.Download;
using DriverEasyWPF.ViewModels;
using DriverEasyWPF.Commands;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Models;
using DriverEasyWPF.Views;

namespace DriverEasyWPF.ViewModels
{
    public class SystemUpdateWindowViewModel : NotificationObject
    {
        public string localFilePath;
        private DownloadHelper downloadHelper;

        private Language _Language;
        public Language Language
        {
            get { return _Language; }
            set
            {
                _Language = value;
                this.RaisePropertyChanged("Language");
            }
        }

        public event EventHandler DownloadCompletedHandler;

        private SystemUpdateWindow _systemUpdateWindow;
        public SystemUpdateWindow systemUpdateWindow
        {
            get { return this._systemUpdateWindow; }
            set
            {
                this._systemUpdateWindow = value;
            }
        }




        private string _NewVersion;
        public string NewVersion
        {
            get { return this._NewVersion; }
            set
            {
                this._NewVersion = value;
                this.RaisePropertyChanged("NewVersion");
            }
        }


        private string _DownloadSpeed;
        public string DownloadSpeed
        {
            get { return _DownloadSpeed; }
            set
            {
                _DownloadSpeed = value;
                this.RaisePropertyChanged("DownloadSpeed");
            }
        }


        private int _SystemProgress;
        /// <summary>
        /// 系统升级进度条
        /// </summary>
        public int SystemProgress
        {
            get { return this._SystemProgress; }
            set
            {
                this._SystemProgress = value;
                this.RaisePropertyChanged("SystemProgress");
            }
        }

        private String _WhatsNewBody;
        /// <summary>
        /// 新版本信息体
        /// </summary>
        public String WhatsNewBody
        {
            get { return this._WhatsNewBody; }
            set
            {
                this._WhatsNewBody = value;
                this.RaisePropertyChanged("WhatsNewBody");
            }
        }

        /// <summary>
        /// The download is fetched from _setupUrl, while the local and displayed file name comes
        /// from the last path segment of _setupUrlFile.
        /// </summary>
        private string _setupUrl = DeUrlManager.DRIVER_EASY_SETUP_URL;
        private string _setupUrlFile = DeUrlManager.DRIVER_EASY_SETUP_FILE_URL;

        private string _SystemUpdateName;
        public string SystemUpdateName
        {
            get { return _SystemUpdateName; }
            set
            {
                _SystemUpdateName = value;
                this.RaisePropertyChanged("SystemUpdateName");
            }
        }



        public bool downloadCompleted = false;

        public SystemUpdateWindowViewModel(String newVersion, String whatsNew)
        {

            this.Language = Language.GetInstance();

            this.SystemProgress = 0;
            this.NewVersion = newVersion;
            this.WhatsNewBody = whatsNew;

            this.SystemUpdateName = Path.GetFileName(_setupUrlFile);
        }




        public void StartDownload()
        {
            //尝试创建basedir文件夹

            string basedir = Path.Combine(Path.Combine(About.GetProductPath(), "updates"), NewVersion);

            // The target folder is the product path, then "updates", then NewVersion. An existing
            // folder is deleted recursively first, so each call starts from an empty directory and
            // discards any earlier partial download for that version.
            if (Directory.Exists(basedir))
            {
                Directory.Delete(basedir, true);
            }

            Directory.CreateDirectory(basedir);

            // The local file keeps the name of _setupUrlFile, not of the URL actually downloaded.
            localFilePath = Path.Combine(basedir, Path.GetFileName(_setupUrlFile));

            //存在同名文件的话先将它删除。
            //删除就的文件
            if (File.Exists(localFilePath))
            {
                File.Delete(localFilePath);
            }

            // The speed limit is read from the server configuration on each call.
            downloadHelper = new DownloadHelper(_setupUrl, localFilePath, Models.ServerConfig.ServerConfig.GetInstance().VariantSpeedLimit, null, null);
            downloadHelper.ProgressChanged += new ProgressChangedEventHandler(downloadHelper_ProgressChanged);
            downloadHelper.Completed += new CompletedEventHandler(downloadHelper_Completed);
            //开始下载
            downloadHelper.StartDownload();
        }


        void downloadHelper_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Negative progress values are skipped, so the bar keeps its last value, and a
            // negative speed is shown as 0. The suffix is "/Sek" only when the language name is
            // "de", otherwise "/Sec".
            if (e.Progress >= 0)
            {
                SystemProgress = e.Progress;
            }
            string Annotation = "/Sec";
            if (Language.CurLangName.Equals("de")) {
                Annotation = "/Sek";
            }
            DownloadSpeed = Utility.FileSizeUnit(e.Speed < 0 ? 0 : e.Speed) + Annotation;
        }

        void downloadHelper_Completed(object sender, CompletedEventArgs e)
        {
            // The message combines the localized UpdateError text, a blank line, the ErrorDetail
            // label and the exception message from the event args.
            if (e.State == CompletedState.FAILED)
            {
                //提示显示框
                CMessageBox.ShowDecorator(this.Language.GetInfoByKey("UpdateError") + "\n\n" + string.Format("{0} ",
                    this.Language.GetInfoByKey("ErrorDetail")) + e.Error.Message, "DownloadProblem",
                    CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, systemUpdateWindow, systemUpdateWindow.busyDecorator);
            }

            if (e.State == CompletedState.SUCCEEDED)
            {
                downloadCompleted = true;
            }

            // Raised after both the success and failure branches, and also for any other
            // completion state.
            if (DownloadCompletedHandler != null)
            {
                this.DownloadCompletedHandler(this, new EventArgs());
            }
        }

    }
}
