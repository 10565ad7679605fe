/*
 * Installs the drivers of a DriverFile on a background thread and reports the outcome through
 * events. The constructor calls Installer.Install synchronously and keeps the INF list it exposes,
 * unless the installer reports an executable-style install. Start then runs BwDoWork on a
 * BackgroundWorker, which tries every INF against every driver entry. BwRunWorkerCompleted turns
 * the collected flags and error text into a single Completed event. ProgressChanged and Completed
 * need subscribers before Start is called, since both handlers are invoked directly.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Cryptography;
using Belrario.Driver.Core.Util;
using Belrario.Driver.Core.Domain;


namespace Belrario.Driver.Core.Install
{
    public class StartInstallDriver
    {
        #region 字段及属性

        private bool _bNeedRestart;
        public bool NeedRestart { get { return _bNeedRestart; } }
        private bool _bInstallSucceed;
        private bool _bInstallNotInf;
        private bool _bIsZip;
        private DriverFile _driverFile;
        private IDictionary<string, Inf> _newInfs;
        private IList<Inf> _newInfList;

        public bool isExecutableFileInstaller = false;  //是否是类似可执行文件的安装方式
        public bool isPackageMultiINF = false;  //是否是Zip包多inf的情况

        #endregion

        #region 构造函数

        public StartInstallDriver(bool isInfInstall, DriverFile driverfile)
        {
            _driverFile = driverfile;

            var installer = Installer.Create(_driverFile);
            installer.Install();
            // For an executable-style installer _newInfList stays null, which makes the background
            // work report InstallSucceedNotInf.
            if (installer.IsExecutableFileInstaller)
            {
                isExecutableFileInstaller = installer.IsExecutableFileInstaller;
            }
            else
            {
                isPackageMultiINF = installer.IsPackageMultiINF;
                _newInfList = installer.InfList;
            }
       }
        #endregion

        public event ProgressChangedEventHandler ProgressChanged;
        public event CompletedEventHandler Completed;
        #region 公共方法

        public void Start()
        {
            var bw = new BackgroundWorker { WorkerReportsProgress = true };
            bw.DoWork += BwDoWork;
            bw.ProgressChanged += BwProgressChanged;
            bw.RunWorkerCompleted += BwRunWorkerCompleted;
            bw.RunWorkerAsync();
        }

        #endregion

        #region 私有方法

        private void BwDoWork(object sender, DoWorkEventArgs e)
        {
            var errorMsgDetail = new StringBuilder();
            var message = string.Empty;
            bool ok;
            bool rebootRequired;
            var dwstatus = 0;
            // The increment is 0, so progressValue stays 0 and every report carries 0 percent. The
            // driver name passed as user state is not forwarded by BwProgressChanged.
            const int progressChangedPercentage = 0;

            var progressValue = 0;

            var bw = sender as BackgroundWorker;

            // With a null or empty INF list nothing is installed: _bInstallSucceed stays false and
            // _bInstallNotInf selects the not-INF completion state.
            if (_newInfList == null)
            {
                _bInstallNotInf = true;
                return;
            }
            if (_newInfList.Count == 0)
            {
                _bInstallNotInf = true;
                return;
            }

            // Every INF is tried against every driver entry, so 2 INFs and 3 drivers give 6
            // attempts. _bInstallSucceed ends up holding the result of the last attempt that
            // reaches one.
            foreach (var item in _newInfList)
            {
                foreach (var nd in _driverFile.Drivers)
                {
                    if (bw != null) bw.ReportProgress(progressValue, nd.Name);
                    rebootRequired = false;

                    // A printer INF is not installed for an unplugged device. The driver name and
                    // a message key are added to the error text, and the restart check is skipped.
                    if (item.IsPrinterDevice && nd.MatchedDevice.IsUnpluged)
                    {
                        errorMsgDetail.Append(nd.Name + " " + "ErrorDetailPrinterErr").AppendLine();
                        continue;
                    }

                    // A present device gets the driver through UpdateDriverForPlugAndPlayDevices
                    // with its matched device id. For an unplugged device the INF is only staged
                    // with SetupCopyOEMInf, using the SP_COPY_NEWER style and the INF's own folder
                    // as the source path.
                    if (!nd.MatchedDevice.IsUnpluged)
                    {
                        ok = WinDDK.UpdateDriverForPlugAndPlayDevices(IntPtr.Zero, nd.MatchedDeviceId, item.FileInfo.FullName, 0, out rebootRequired);
                    }
                    else
                    {
                        ok = WinDDK.SetupCopyOEMInf(item.FileInfo.FullName, item.FileInfo.DirectoryName, OemSourceMediaType.SPOST_PATH, OemCopyStyle.SP_COPY_NEWER, null, 0, IntPtr.Zero, null);
                    }

                    if (!ok)
                    {
                        // _bInstallSucceed holds the result of this attempt; a failure that goes
                        // into the error text fails the whole install after the loop.
                        _bInstallSucceed = false;

                        dwstatus = Marshal.GetLastWin32Error();

                        // For this code the update is repeated with INSTALLFLAG_FORCE, and the
                        // attempt counts as successful without checking the retry's result.
                        if (dwstatus == 259)
                        {
                            WinDDK.UpdateDriverForPlugAndPlayDevices(IntPtr.Zero, nd.MatchedDeviceId, item.FileInfo.FullName, UpdateDriverInstallFlag.INSTALLFLAG_FORCE, out rebootRequired);
                            _bInstallSucceed = true;
                        }
                        else if (dwstatus == -536870389)
                        {
                            // The message key is followed by two line breaks, and continue skips
                            // the restart check for this entry.
                            errorMsgDetail.AppendLine(nd.Name + " " + "ErrorDetailDeviceErr").AppendLine();
                            continue;
                        }
                        else if (dwstatus == 3010)
                        {

                            _bInstallSucceed = true;
                            // This code counts as success. A restart is requested when the call
                            // reported one or when the INF is a display driver.
                            if (!NeedRestart && (rebootRequired || item.IsDisplayDevice))
                            {
                                _bNeedRestart = true;
                            }
                        }
                        else
                        {

                            // Any other code records the INF's SHA-256 hash, the code and the
                            // system message text, formatted as '<hash>  [<code>-<text>]'. Because
                            // message is non-empty afterwards, only the first such failure in a
                            // run is recorded.
                            var hintWin32 = WinDDK.GetErrorMessage(dwstatus);
                            var fileSha256 = SHA256File(item.FileInfo.FullName);

                            if (string.IsNullOrEmpty(message))
                            {
                                message = fileSha256 + "  " + "[" + dwstatus + "-" + hintWin32 + "]";
                                errorMsgDetail.AppendLine(message).AppendLine();
                            }

                        }
                    }
                    else
                    {
                        _bInstallSucceed = true;
                    }

                    // Reached by every attempt that did not continue. A display-device INF
                    // requests a restart even when the call reported none.
                    if (!NeedRestart)
                    {
                        if (rebootRequired || item.IsDisplayDevice)
                        {
                            _bNeedRestart = true;
                        }
                    }

                    progressValue += progressChangedPercentage;
                }
            }
            // Every failed attempt added to the error text, so a later success hides none of them.
            if (errorMsgDetail.Length > 0)
            {
                _bInstallSucceed = false;
            }
            e.Result = errorMsgDetail.ToString();
        }

        /// <summary>
        /// Returns the lowercase hex digest with no separators (64 characters), or an empty string
        /// if the file cannot be opened or read.
        /// </summary>
        public static string SHA256File(string filePath)
        {
            string result = string.Empty;
            try
            {
                var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                var SHA256 = new SHA256Managed();
                result = BitConverter.ToString(SHA256.ComputeHash(fs)).Replace("-", "").ToLower();
            }
            catch (Exception)
            {
            }
            return result;
        }

        private void BwProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressChanged(this, new ProgressChangedEventArgsI(e.ProgressPercentage));
        }

        /// <summary>
        /// Success is reported as InstallSucceedOrRestart or InstallSucceed, depending on
        /// NeedRestart. Otherwise a run without INFs gives InstallSucceedNotInf, and any other
        /// failure passes the collected error text with the InstallSuccessful state.
        /// </summary>
        private void BwRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_bInstallSucceed)
            {
                if (NeedRestart)
                {
                    Completed(this, new CompletedEventArgsI(CompletedStateI.InstallSucceedOrRestart, null));
                }
                else
                {
                    Completed(this, new CompletedEventArgsI(CompletedStateI.InstallSucceed, null));
                }
            }
            else
            {
                if (_bInstallNotInf)
                {
                    Completed(this, new CompletedEventArgsI(CompletedStateI.InstallSucceedNotInf, null));
                }
                else
                {
                    var err = e.Result as string;
                    Completed(this, new CompletedEventArgsI(CompletedStateI.InstallSuccessful, err));
                }
            }
        }

        #endregion

        #region 委托

        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgsI e);
        public delegate void CompletedEventHandler(object sender, CompletedEventArgsI e);
        #endregion
    }
}
