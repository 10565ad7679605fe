using Belrario.Driver.Core.Register;
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// Process-wide settings held in one lazily created instance. Values are read from a line-based
    /// file where each setting sits on its own line as &lt;Name&gt;value&lt;/Name&gt;.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Set by GetInstance or Reset. Save always writes this instance, not the object it is
        /// called on.
        /// </summary>
        static Settings _instance;
        bool useDefaultProxy = true;
        string proxyServer = "";
        int proxyPort = 80;
        string proxyUser = "";
        string proxyPassword = "";
        bool uploadHardwareInfo = true;
        bool closeConfirm = true;
        bool closeToTray = true;
        bool scheduleScan = true;
        string driver_Easy_Version = "";
        bool isFirstClickGift = true;
        bool showRestoreNextTime = true;
        bool showShareNextTime = true;
        bool autoCreateStorePoint;
        bool getDriverFromWindowsUpdate;
        string language;
        string originalLanguage;
        static readonly string FILE_NAME = "settings.dat";
        static readonly string DEFAULT_INSTALL_NAME = "MyDrivers";
        bool isAutoScanWhenLaunched = true;
        bool isAutoRunWhenStart;
        bool isBackupAutoSelectAll = true;
        /// <summary>
        /// Defaults to the product name and DEFAULT_INSTALL_NAME under the user's Documents folder.
        /// The second GetInstance overload recomputes it from its productName argument.
        /// </summary>
        string backupToPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.Combine(About.AssemblyProduct, DEFAULT_INSTALL_NAME));
        public string Driver_Easy_Version
        {
            get { return driver_Easy_Version; }
            set { driver_Easy_Version = value; }
        }

        public bool IsFirstClickGift
        {
            get { return isFirstClickGift; }
            set { isFirstClickGift = value; }
        }
        public bool ShowRestoreNextTime
        {
            get { return showRestoreNextTime; }
            set { showRestoreNextTime = value; }
        }
        public bool ShowShareNextTime
        {
            get { return showShareNextTime; }
            set { showShareNextTime = value; }
        }
        public bool IsAutoScanWhenLaunched
        {
            get { return isAutoScanWhenLaunched; }
            set { isAutoScanWhenLaunched = value; }
        }
        public bool IsAutoRunWhenStart
        {
            get { return isAutoRunWhenStart; }
            set { isAutoRunWhenStart = value; }
        }
        public bool IsBackupAutoSelectAll
        {
            get { return isBackupAutoSelectAll; }
            set { isBackupAutoSelectAll = value; }
        }
        public string BackupToPath
        {
            get { return backupToPath; }
            set { backupToPath = value; }
        }

        #region 属性设置

        public bool UseDefaultProxy
        {
            get { return useDefaultProxy; }
            set { useDefaultProxy = value; }
        }

        public bool AutoCreateStorePoint
        {
            get { return autoCreateStorePoint; }
            set { autoCreateStorePoint = value; }
        }


        public string ProxyServer
        {
            get { return proxyServer; }
            set { proxyServer = value; }
        }

        /// <summary>
        /// A stored port of 0 is read back as 80, and 80 is kept in the field. A missing or zero
        /// ProxyPort line therefore still gives a usable port.
        /// </summary>
        public int ProxyPort
        {
            get
            {
                if (proxyPort == 0)
                {
                    proxyPort = 80;
                }
                return proxyPort;
            }
            set { proxyPort = value; }
        }

        public string ProxyUser
        {
            get { return proxyUser; }
            set { proxyUser = value; }
        }

        public string ProxyPassword
        {
            get { return proxyPassword; }
            set { proxyPassword = value; }
        }

        public bool CloseConfirm
        {
            get { return closeConfirm; }
            set { closeConfirm = value; }
        }

        public bool CloseToTray
        {
            get { return closeToTray; }
            set { closeToTray = value; }
        }

        public bool ScheduleScan
        {
            get { return scheduleScan; }
            set { scheduleScan = value; }
        }

        public bool UploadHardwareInfo
        {
            get { return uploadHardwareInfo; }
            set { uploadHardwareInfo = value; }
        }

        public bool GetDriverFromWindowsUpdate
        {
            get { return getDriverFromWindowsUpdate; }
            set { getDriverFromWindowsUpdate = value; }
        }

        /// <summary>
        /// 语言
        /// </summary>
        public string Language
        {
            get { return language; }
            set { language = value; }
        }
        /// <summary>
        /// 原始语言
        /// </summary>
        public string OriginalLanguage
        {
            get
            {
                return originalLanguage;
            }
            set
            {
                originalLanguage = value;
            }
        }

        #endregion

        /// <summary>
        /// Private so that instances come only from GetInstance or Reset.
        /// </summary>
        private Settings() { }
        /// <summary>
        /// 取子串
        /// </summary>
        /// <param name="strs">从字符串组中出中要取的子串</param>
        /// <param name="strName">子串的名称</param>
        /// <returns>子串的值</returns>
        static string getSubStr(string[] strs, string strName)
        {
            string strValue = "";
            strName = strName.ToUpper();
            foreach (var item in strs)
            {
                if (item.ToUpper().Contains(strName))
                {
                    int first = item.IndexOf(">");//start of string to add
                    int last = item.IndexOf("<", first);
                    // A self-closing tag such as "<ProxyServer />" has no '<' after its '>'. It
                    // yields "", which callers treat as absent, so the default stays.
                    if (last > -1)
                    {
                        strValue = item.Substring(first + 1, (last - first - 1));
                    }
                    // Stops at the first line containing the name even when no value was
                    // extracted. Later lines are never checked.
                    return strValue;

                }
            }
            return strValue;
        }
        /// <summary>
        /// 加载settings.数据
        /// </summary>
        /// <returns></returns>
        public static Settings GetInstance()
        {
            if (_instance != null)
            {
                return _instance;
            }
            // Assigned before the file is read, so a failed read still leaves a cached instance
            // holding defaults.
            _instance = new Settings();
            string file = Path.Combine(About.GetProductPath(), FILE_NAME);
            if (File.Exists(file))
            {
                try
                {
                    // A key with an empty value is skipped, so the field keeps its initializer
                    // default. Convert.ToBoolean accepts only "True" or "False", in any case, with
                    // surrounding whitespace allowed. Convert.ToInt32 throws on non-numeric text.
                    string[] contents = File.ReadAllLines(file);
                    if (!getSubStr(contents, "UseDefaultProxy").Equals(""))
                        _instance.UseDefaultProxy = Convert.ToBoolean(getSubStr(contents, "UseDefaultProxy"));
                    if (!getSubStr(contents, "ProxyServer").Equals(""))
                        _instance.ProxyServer = getSubStr(contents, "ProxyServer");
                    if (!getSubStr(contents, "ProxyPort").Equals(""))
                        _instance.ProxyPort = Convert.ToInt32(getSubStr(contents, "ProxyPort"));
                    if (!getSubStr(contents, "ProxyUser").Equals(""))
                        _instance.ProxyUser = getSubStr(contents, "ProxyUser");
                    if (!getSubStr(contents, "ProxyPassword").Equals(""))
                        _instance.ProxyPassword = getSubStr(contents, "ProxyPassword");
                    if (!getSubStr(contents, "AutoCreateStorePoint").Equals(""))
                        _instance.AutoCreateStorePoint = Convert.ToBoolean(getSubStr(contents, "AutoCreateStorePoint"));
                    if (!getSubStr(contents, "CloseConfirm").Equals(""))
                        _instance.CloseConfirm = Convert.ToBoolean(getSubStr(contents, "CloseConfirm"));
                    if (!getSubStr(contents, "CloseToTray").Equals(""))
                        _instance.CloseToTray = Convert.ToBoolean(getSubStr(contents, "CloseToTray"));
                    if (!getSubStr(contents, "ScheduleScan").Equals(""))
                        _instance.ScheduleScan = Convert.ToBoolean(getSubStr(contents, "ScheduleScan"));
                    if (!getSubStr(contents, "UploadHardwareInfo").Equals(""))
                        _instance.UploadHardwareInfo = Convert.ToBoolean(getSubStr(contents, "UploadHardwareInfo"));
                    if (!getSubStr(contents, "Language").Equals(""))
                        _instance.Language = getSubStr(contents, "Language");
                    if (!getSubStr(contents, "OriginalLanguage").Equals(""))
                        _instance.OriginalLanguage = getSubStr(contents, "OriginalLanguage");
                    if (!getSubStr(contents, "ShowRestoreNextTime").Equals(""))
                        _instance.ShowRestoreNextTime = Convert.ToBoolean(getSubStr(contents, "ShowRestoreNextTime"));
                    if (!getSubStr(contents, "AutoScanWhenLaunched").Equals(""))
                        _instance.IsAutoScanWhenLaunched = Convert.ToBoolean(getSubStr(contents, "AutoScanWhenLaunched"));
                    if (!getSubStr(contents, "AutoRunWhenStart").Equals(""))
                        _instance.IsAutoRunWhenStart = Convert.ToBoolean(getSubStr(contents, "AutoRunWhenStart"));
                    if (!getSubStr(contents, "BackupAutoSelectAll").Equals(""))
                        _instance.IsBackupAutoSelectAll = Convert.ToBoolean(getSubStr(contents, "BackupAutoSelectAll"));
                    if (!getSubStr(contents, "BackupToPath").Equals(""))
                        _instance.BackupToPath = getSubStr(contents, "BackupToPath");
                    if (!getSubStr(contents, "ShowShareNextTime").Equals(""))
                        _instance.ShowShareNextTime = Convert.ToBoolean(getSubStr(contents, "ShowShareNextTime"));
                    if (!getSubStr(contents, "IsFirstClickGift").Equals(""))
                        _instance.IsFirstClickGift = Convert.ToBoolean(getSubStr(contents, "IsFirstClickGift"));
                }
                catch (Exception)
                {
                }
            }
            return _instance;
        }


        /// <summary>
        /// 加载settings.数据
        /// </summary>
        /// <returns></returns>
        public static Settings GetInstance(string filePath, string productName)
        {
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new Settings();
            _instance.BackupToPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.Combine(productName, DEFAULT_INSTALL_NAME));
            // Folder under the roaming application data path, named by company and product, that
            // is passed to License.GetInstance for the store-point check below.
            string autoCreateStorePointFileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine(About.AssemblyCompany, productName));
            string file = filePath;
            if (File.Exists(file))
            {
                try
                {
                    string[] contents = File.ReadAllLines(file);
                    if (!getSubStr(contents, "UseDefaultProxy").Equals(""))
                        _instance.UseDefaultProxy = Convert.ToBoolean(getSubStr(contents, "UseDefaultProxy"));
                    if (!getSubStr(contents, "ProxyServer").Equals(""))
                        _instance.ProxyServer = getSubStr(contents, "ProxyServer");
                    if (!getSubStr(contents, "ProxyPort").Equals(""))
                        _instance.ProxyPort = Convert.ToInt32(getSubStr(contents, "ProxyPort"));
                    if (!getSubStr(contents, "ProxyUser").Equals(""))
                        _instance.ProxyUser = getSubStr(contents, "ProxyUser");
                    if (!getSubStr(contents, "ProxyPassword").Equals(""))
                        _instance.ProxyPassword = getSubStr(contents, "ProxyPassword");
                    if (!getSubStr(contents, "AutoCreateStorePoint").Equals(""))
                        _instance.AutoCreateStorePoint = Convert.ToBoolean(getSubStr(contents, "AutoCreateStorePoint"));
                    // AutoCreateStorePoint stays true only when the license in that folder reports
                    // Valid. This runs right after the flag is read, so a later exception cannot
                    // undo the reset.
                    if (_instance.AutoCreateStorePoint)
                    {
                        if (!License.GetInstance(autoCreateStorePointFileDir).Valid)
                        {
                            _instance.AutoCreateStorePoint = false;
                        }
                    }
                    if (!getSubStr(contents, "CloseConfirm").Equals(""))
                        _instance.CloseConfirm = Convert.ToBoolean(getSubStr(contents, "CloseConfirm"));
                    if (!getSubStr(contents, "CloseToTray").Equals(""))
                        _instance.CloseToTray = Convert.ToBoolean(getSubStr(contents, "CloseToTray"));
                    if (!getSubStr(contents, "ScheduleScan").Equals(""))
                        _instance.ScheduleScan = Convert.ToBoolean(getSubStr(contents, "ScheduleScan"));
                    if (!getSubStr(contents, "UploadHardwareInfo").Equals(""))
                        _instance.UploadHardwareInfo = Convert.ToBoolean(getSubStr(contents, "UploadHardwareInfo"));
                    if (!getSubStr(contents, "Language").Equals(""))
                        _instance.Language = getSubStr(contents, "Language");
                    if (!getSubStr(contents, "OriginalLanguage").Equals(""))
                        _instance.OriginalLanguage = getSubStr(contents, "OriginalLanguage");
                    if (!getSubStr(contents, "ShowRestoreNextTime").Equals(""))
                        _instance.ShowRestoreNextTime = Convert.ToBoolean(getSubStr(contents, "ShowRestoreNextTime"));
                    if (!getSubStr(contents, "AutoScanWhenLaunched").Equals(""))
                        _instance.IsAutoScanWhenLaunched = Convert.ToBoolean(getSubStr(contents, "AutoScanWhenLaunched"));
                    if (!getSubStr(contents, "AutoRunWhenStart").Equals(""))
                        _instance.IsAutoRunWhenStart = Convert.ToBoolean(getSubStr(contents, "AutoRunWhenStart"));
                    if (!getSubStr(contents, "BackupAutoSelectAll").Equals(""))
                        _instance.IsBackupAutoSelectAll = Convert.ToBoolean(getSubStr(contents, "BackupAutoSelectAll"));
                    if (!getSubStr(contents, "BackupToPath").Equals(""))
                        _instance.BackupToPath = getSubStr(contents, "BackupToPath");
                    if (!getSubStr(contents, "ShowShareNextTime").Equals(""))
                        _instance.ShowShareNextTime = Convert.ToBoolean(getSubStr(contents, "ShowShareNextTime"));
                    if (!getSubStr(contents, "IsFirstClickGift").Equals(""))
                        _instance.IsFirstClickGift = Convert.ToBoolean(getSubStr(contents, "IsFirstClickGift"));
                }
                catch (Exception)
                {
                }
            }
            return _instance;
        }


        /// <summary>
        /// 保存到settings.数据文件中
        /// </summary>
        public void Save()
        {
            string file = Path.Combine(About.GetProductPath(), FILE_NAME);
            // 22 slots: the declaration, the opening tag, 19 settings and the closing tag.
            string[] contents = new string[22];
            contents[0] = "<?xml version=\"1.0\"?>";
            contents[1] = "<Settings xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
            if (_instance.UseDefaultProxy)
            {
                contents[2] = "<UseDefaultProxy>true</UseDefaultProxy>";
            }
            else
            {
                contents[2] = "<UseDefaultProxy>false</UseDefaultProxy>";
            }
            if (string.IsNullOrEmpty(_instance.ProxyServer))
            {
                // Empty strings are written as self-closing tags. getSubStr reads those back as
                // "", so the default is kept on the next load.
                contents[3] = "<ProxyServer />";
            }
            else
            {
                contents[3] = "<ProxyServer>" + _instance.ProxyServer + "</ProxyServer>";
            }
            contents[4] = "<ProxyPort>" + _instance.ProxyPort.ToString() + "</ProxyPort>";
            if (string.IsNullOrEmpty(_instance.ProxyUser))
            {
                contents[5] = "<ProxyUser />";
            }
            else
            {
                contents[5] = "<ProxyUser>" + _instance.ProxyUser + "</ProxyUser>";
            }
            if (string.IsNullOrEmpty(_instance.ProxyPassword))
            {
                contents[6] = "<ProxyPassword />";
            }
            else
            {
                contents[6] = "<ProxyPassword>" + _instance.ProxyPassword + "</ProxyPassword>";
            }
            // Written as true only when the default License instance is also valid. Otherwise
            // false is saved even if the in-memory flag is true.
            if (_instance.AutoCreateStorePoint && License.GetInstance().Valid)
            {
                contents[7] = "<AutoCreateStorePoint>true</AutoCreateStorePoint>";
            }
            else
            {
                contents[7] = "<AutoCreateStorePoint>false</AutoCreateStorePoint>";
            }
            if (_instance.CloseConfirm)
            {
                contents[8] = "<CloseConfirm>true</CloseConfirm>";
            }
            else
            {
                contents[8] = "<CloseConfirm>false</CloseConfirm>";
            }
            if (_instance.CloseToTray)
            {
                contents[9] = "<CloseToTray>true</CloseToTray>";
            }
            else
            {
                contents[9] = "<CloseToTray>false</CloseToTray>";
            }
            if (_instance.ScheduleScan)
            {
                contents[10] = "<ScheduleScan>true</ScheduleScan>";
            }
            else
            {
                contents[10] = "<ScheduleScan>false</ScheduleScan>";
            }
            if (_instance.UploadHardwareInfo)
            {
                contents[11] = "<UploadHardwareInfo>true</UploadHardwareInfo>";
            }
            else
            {
                contents[11] = "<UploadHardwareInfo>false</UploadHardwareInfo>";
            }
            if (string.IsNullOrEmpty(_instance.Language))
            {
                contents[12] = "<Language />";
            }
            else
            {
                contents[12] = "<Language>" + _instance.Language + "</Language>";
            }
            // The first save with a Language but no OriginalLanguage copies Language into
            // OriginalLanguage. This changes the in-memory instance as well as the file.
            if (!string.IsNullOrEmpty(_instance.OriginalLanguage))
            {
                contents[13] = "<OriginalLanguage>" + _instance.OriginalLanguage + "</OriginalLanguage>";
            }
            else if (string.IsNullOrEmpty(_instance.OriginalLanguage) && !string.IsNullOrEmpty(_instance.Language))
            {
                _instance.OriginalLanguage = _instance.Language;
                contents[13] = "<OriginalLanguage>" + _instance.OriginalLanguage + "</OriginalLanguage>";
            }
            else
            {
                contents[13] = "<OriginalLanguage />";
            }
            if (_instance.ShowRestoreNextTime)
            {
                contents[14] = "<ShowRestoreNextTime>true</ShowRestoreNextTime>";
            }
            else
            {
                contents[14] = "<ShowRestoreNextTime>false</ShowRestoreNextTime>";
            }
            if (_instance.IsAutoScanWhenLaunched)
            {
                contents[15] = "<AutoScanWhenLaunched>true</AutoScanWhenLaunched>";
            }
            else
            {
                contents[15] = "<AutoScanWhenLaunched>false</AutoScanWhenLaunched>";
            }
            if (_instance.IsAutoRunWhenStart)
            {
                contents[16] = "<AutoRunWhenStart>true</AutoRunWhenStart>";
            }
            else
            {
                contents[16] = "<AutoRunWhenStart>false</AutoRunWhenStart>";
            }
            if (_instance.IsBackupAutoSelectAll)
            {
                contents[17] = "<BackupAutoSelectAll>true</BackupAutoSelectAll>";
            }
            else
            {
                contents[17] = "<BackupAutoSelectAll>false</BackupAutoSelectAll>";
            }
            if (string.IsNullOrEmpty(_instance.BackupToPath))
            {
                contents[18] = "<BackupToPath />";
            }
            else
            {
                contents[18] = "<BackupToPath>" + _instance.BackupToPath + "</BackupToPath>";
            }
            if (_instance.ShowShareNextTime)
            {
                contents[19] = "<ShowShareNextTime>true</ShowShareNextTime>";
            }
            else
            {
                contents[19] = "<ShowShareNextTime>false</ShowShareNextTime>";
            }
            if (_instance.IsFirstClickGift)
            {
                contents[20] = "<IsFirstClickGift>true</IsFirstClickGift>";
            }
            else
            {
                contents[20] = "<IsFirstClickGift>false</IsFirstClickGift>";
            }
            contents[21] = "</Settings>";
            // Creates the product folder if needed, so File.WriteAllLines does not fail on a
            // missing directory.
            DirectoryInfo dir = new DirectoryInfo(About.GetProductPath());
            if (!dir.Exists)
                dir.Create();
            File.WriteAllLines(file, contents);

            if (SettingFileChanged != null)
            {
                SettingFileChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Builds a proxy from the stored server and port. Throws InvalidOperationException when
        /// ProxyServer is null or empty. Credentials are attached only when ProxyUser is non-empty;
        /// the password may be empty.
        /// </summary>
        public WebProxy GetProxy()
        {
            if (string.IsNullOrEmpty(ProxyServer))
                throw new InvalidOperationException("Proxy server cannot be empty.");
            WebProxy proxy = new WebProxy(ProxyServer, ProxyPort);
            if (!string.IsNullOrEmpty(ProxyUser))
            {
                proxy.Credentials = new NetworkCredential(ProxyUser, ProxyPassword);
            }
            return proxy;
        }

        /// <summary>
        /// 恢复默认设置
        /// </summary>
        public static void Reset()
        {
            // Read before _instance is replaced, because the new instance has no OriginalLanguage.
            string language = GetOriginalLanguage();
            _instance = new Settings();
            _instance.OriginalLanguage = language;
            _instance.Language = language;
            _instance.Save();
        }
        /// <summary>
        /// 获取本机的原始语言
        /// </summary>
        /// <returns></returns>
        static string GetOriginalLanguage()
        {
            // Returns "" when there is no instance or OriginalLanguage is unset.
            string language = string.Empty;
            if (_instance != null && !string.IsNullOrEmpty(_instance.OriginalLanguage))
            {
                language = _instance.OriginalLanguage;
            }
            return language;
        }


        /// <summary>
        /// 获取测试用的服务器IP
        /// </summary>
        /// <returns></returns>
        public static string GetTestServer()
        {
            try
            {
                return File.ReadAllText("debug_server_ip.txt");
            }
            catch
            {
                MessageBox.Show("取不到debug_server_ip.txt配置的IP，用默认的108ip");
                return "10.10.0.108";
            }
        }


        /// <summary>
        /// 配置文件修改事件
        /// </summary>
        public event EventHandler SettingFileChanged;
    }
}
