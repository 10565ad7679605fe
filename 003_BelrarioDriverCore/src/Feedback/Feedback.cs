/*
 * Collects what a user feedback submission needs: the form fields, a generated signature line and
 * the attachments. The attachment helpers (system info, user info, setup API log, registry info)
 * are created on first access and reused, and they share the static WorkingPath, a feedback folder
 * under the temp directory. A user-chosen file of up to 300 KB is sent as is. Larger files are
 * zipped into WorkingPath by GetUserFileForSubmit, and CleanUserFileForSubmit removes only the zip
 * recorded by the same instance.
 */
using System;
using System.IO;
using System.Net.Mail;
using Belrario.Driver.Core.Download;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Domain;

using Microsoft.Win32;
using System.Management;
using Belrario.Driver.Core.Util;

namespace Belrario.Driver.Core.Feedback
{
    /// <summary>
    /// 用户反馈
    /// </summary>
    public class Feedback
    {
        #region 属性

        public string Email { get; set; }

        public string Subject { get; set; }

        public string Language { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Rebuilt on every read from the current license state. Without a valid license it reads
        /// like 'Feedback sent from &lt;product&gt;/Free V&lt;version&gt;. &lt;OS&gt; (64-bit),
        /// Client Id: &lt;id&gt;'. With a valid license the edition becomes Pro and the license key
        /// is inserted before the OS text.
        /// </summary>
        public string Signature
        {
            get
            {
                var version = License.GetInstance().Valid ? "Pro" : "Free";
                var product = string.Format("{0}/{1} V{2}", About.AssemblyProduct, version, About.AssemblyVersion);
                var osInfo = string.Format("{0} ({1})", OsVersion.GetOsName(), OsVersion.Is64Bit() ? "64-bit" : "32-bit");
                var ga = GoogleAnalytics.GetMachineGuid();
                var result = string.Format("Feedback sent from {0}. {1}, Client Id: {2}", product, osInfo, ga);
                if (License.GetInstance().Valid)
                {
                    result = string.Format("Feedback sent from {0}. License Key: {1}, {2}, Client Id: {3}",product, License.GetInstance().MCKey, osInfo, ga);   
                }
                return result;
            }
        }

        public string ScanFile
        {
            get
            {
                return DownloadList.GetInstance().GetDownloadListFile();

            }
        }

        public string UserFile { get; set; }

        public bool AllowAttachSysInfo { get; set; }

        public bool IsFromSendInfo
        {
            get;
            set;
        }

        public string SysInfoFile { get; set; }

        public SysInfoFile SystemInfoFile
        {
            get
            {
                if (this.sysInfoFile != null)
                {
                    return this.sysInfoFile;
                }
                this.sysInfoFile = new SysInfoFile();
                this.sysInfoFile.WorkingPath = WorkingPath;
                return this.sysInfoFile;
            }
        }
        private SysInfoFile sysInfoFile;
        private UserInfoFile userInfoFile;

        public UserInfoFile UserInfoFile
        {
            get
            {
                if (this.userInfoFile != null)
                {
                    return this.userInfoFile;
                }
                this.userInfoFile = new UserInfoFile();
                this.userInfoFile.WorkingPath = WorkingPath;
                return this.userInfoFile;
            }
        }

        /// <summary>
        /// Threshold in bytes: 300 * 1024 = 307200.
        /// </summary>
        const long MAX_SEND_INFO_FILE_SIZE = 307200L; //300KB
        string zipFilePath;

        /// <summary>
        /// Reading Length throws if UserFile does not exist. A 409600-byte (400 KB) file exceeds
        /// the limit, so it is compressed and the zip path is returned; a file of exactly 307200
        /// bytes is returned unchanged.
        /// </summary>
        public string GetUserFileForSubmit()
        {
            FileInfo fi = new FileInfo(this.UserFile);
            if (fi.Length > MAX_SEND_INFO_FILE_SIZE)
            {
                CompressUserFile();
                return zipFilePath;
            }
            else { return UserFile; }
        }

        private void CompressUserFile()
        {
            if (!File.Exists(UserFile))
            {
                throw new ArgumentException("user file does not exists");
            }
            string fName = new FileInfo(UserFile).Name;
            // The zip is named after the user file plus '.zip', so log.txt becomes log.txt.zip in
            // the feedback folder. The path is kept in zipFilePath so that CleanUserFileForSubmit
            // can delete it.
            zipFilePath = Path.Combine(WorkingPath, fName + ".zip");
            ZipTool zipTool = new ZipTool();
            zipTool.CompressFile(UserFile, zipFilePath);
        }

        public static string WorkingPath
        {
            get
            {
                // Evaluated on every access: it expands %tmp%, appends the product name and
                // 'feedback', and creates the folder when it is missing, so callers can write into
                // the returned path at once.
                string path = System.Environment.ExpandEnvironmentVariables("%tmp%");
                var fbPath = Path.Combine(Path.Combine(path, About.AssemblyProduct), "feedback");
                if (!Directory.Exists(fbPath))
                {
                    Directory.CreateDirectory(fbPath);
                }
                return fbPath;
            }
        }

        public void CleanUserFileForSubmit()
        {
            // zipFilePath is null until a compression has happened. File.Exists returns false for
            // null, so calling this without a prior compression does nothing.
            if (File.Exists(zipFilePath))
            {
                File.Delete(zipFilePath);
            }
        }

        public SetupApiLog SetupApiLog
        {
            get
            {
                if (this.setupApiLog == null)
                {
                    this.setupApiLog = new SetupApiLog();
                    this.setupApiLog.WorkingPath = WorkingPath;
                }
                return this.setupApiLog;
            }
        }

        private SetupApiLog setupApiLog;

        public RegistryInfoFile RegistryInfoFile
        {
            get
            {
                if (this.registryInfoFile == null)
                {
                    this.registryInfoFile = new RegistryInfoFile();
                    this.registryInfoFile.WorkingPath = WorkingPath;
                }
                return this.registryInfoFile;
            }
        }

        private RegistryInfoFile registryInfoFile;

        #endregion

    }
}
