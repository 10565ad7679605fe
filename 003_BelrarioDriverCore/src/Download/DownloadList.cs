using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Scan;
using Belrario.Driver.Core.Util;
using InstalledDriver = Belrario.Driver.Core.Domain.Driver;

namespace Belrario.Driver.Core.Download
{
    /// <summary>
    /// The drivers that the last scan found and their download files, the files the user chose to ignore,
    /// and the last scan's time and counts, kept in a file in the product folder through the codec.
    /// Files are keyed by get_url_path_sha256 of their download path, or of the driver's unique key for an
    /// INF structure package (one such file per driver).
    /// </summary>
    public class DownloadList
    {
        public const string FILE_NAME = "DownloadList.dat";
        /// <summary>
        /// The UTC form of the scan time, which the program parses back.
        /// </summary>
        private const string TIME_FORMAT = "yyyy'-'MM'-'dd HH':'mm':'ss";
        private static DownloadList _instance;

        private static readonly string[] FileFields = { "DownloadPath", "MfgDownloadPath", "FileName", "FileSize", "LocalFilePath",
            "ForUnknownDevice", "InfFileLocalPath", "IsInfstru", "InfStruLocation", "TotalFileSize", "UpdateState", "ShowInCompleted", "ShowInHidden" };
        private static readonly string[] NtordeVikFields = { "Name", "FilePath", "FileSize", "Date", "Version", "MatchedDeviceId", "MatchedDeviceNo",
            "MfgFilePath", "FromWindowUpdate", "Provider", "TotalFileSize", "InfStruLocation", "ClassGuid", "SignerInformation", "IsInfStru" };
        private static readonly string[] DeviceFields = { "CompatibleIds", "HardwareIdArray", "Desc", "FriendlyName", "Mfg", "ParentIdPrefix",
            "Service", "DriverKey", "LocationOfReg", "LocationInfomation", "IsPlug", "IsIgnore" };
        private static readonly string[] InstalledDriverFields = { "DateString", "Date", "DateYMD", "Desc", "Version", "InfPath", "InfSection",
            "MatchingDeviceId", "ProviderName" };

        private IDictionary<string, DriverFile> driverFileList = new Dictionary<string, DriverFile>();
        private IDictionary<string, DriverFile> ignoreList = new Dictionary<string, DriverFile>();
        private string scanTime;
        private int[] counts;

        /// <summary>
        /// Set by the program once it has shown a new scan's result.
        /// </summary>
        public bool IsSaveAfterScan { get; set; }

        /// <summary>
        /// Raised when ignored files have been put back among the found ones (RestoreIgnored, restore_selected_ignore_devices).
        /// </summary>
        public event EventHandler IgnoreListCleared;

        /// <summary>
        /// The last scan as GetLastScanInfo found it: its UTC time and the counts of devices missing a driver,
        /// with outdated drivers, unplugged, and all of them; null before the first scan.
        /// </summary>
        public string LastScanTime { get; private set; }
        public string NoDriverCount { get; private set; }
        public string NtordeVikCount { get; private set; }
        public string UnplugedDriverCount { get; private set; }
        public string AllDriverCount { get; private set; }

        public static DownloadList GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DownloadList();
            }
            return _instance;
        }

        /// <summary>
        /// The path of the list's file.
        /// </summary>
        public string GetDownloadListFile()
        {
            return Path.Combine(About.GetProductPath(), FILE_NAME);
        }

        public static string get_url_path_sha256(string path)
        {
            return Utility.general_sha256_code(path, Utility.Sha26ParseType.long_parse_type);
        }

        /// <summary>
        /// The files found by the last scan, less the ignored ones.
        /// </summary>
        public IDictionary<string, DriverFile> DriverFileList
        {
            get { return driverFileList; }
        }

        public IDictionary<string, DriverFile> GetIgnoreList()
        {
            return ignoreList;
        }

        /// <summary>
        /// Loads the list's file, when there is one.
        /// </summary>
        public void Init()
        {
            string content = ReadLocalDownloadListFile();
            if (!string.IsNullOrEmpty(content))
                Load(content);
        }

        /// <summary>
        /// The decrypted text of the list's file, or an empty string without one.
        /// </summary>
        public string ReadLocalDownloadListFile()
        {
            string path = GetDownloadListFile();
            return File.Exists(path) ? Encryption.Decrypt(File.ReadAllText(path)) : string.Empty;
        }

        /// <summary>
        /// The devices that a new driver was found for, ignored ones too, in the list's text.
        /// </summary>
        public List<Device> GetDeviceWithNtordeVik(string content)
        {
            DownloadList list = new DownloadList();
            list.Load(content);
            List<Device> devices = new List<Device>();
            foreach (IDictionary<string, DriverFile> files in new[] { list.driverFileList, list.ignoreList })
            {
                foreach (DriverFile file in files.Values)
                {
                    foreach (NtordeVik driver in file.Drivers)
                    {
                        if (driver.MatchedDevice != null)
                            devices.Add(driver.MatchedDevice);
                    }
                }
            }
            return devices;
        }

        /// <summary>
        /// Replaces the found files with the drivers of a scan that succeeded, and takes the scan's time.
        /// </summary>
        public void Update(ScanResult result)
        {
            driverFileList = new Dictionary<string, DriverFile>();
            foreach (NtordeVik driver in result.NtordeVikList)
            {
                string key = KeyOf(driver);
                DriverFile file;
                if (!driverFileList.TryGetValue(key, out file))
                {
                    file = new DriverFile();
                    file.DownloadPath = driver.FilePath;
                    file.MfgDownloadPath = driver.MfgFilePath;
                    file.FileName = driver.FileName;
                    file.FileSize = driver.FileSize;
                    file.IsInfstru = driver.IsInfStru;
                    file.InfStruLocation = driver.InfStruLocation;
                    file.TotalFileSize = driver.TotalFileSize;
                    file.ForUnknownDevice = true;
                    file.Drivers = new List<NtordeVik>();
                    driverFileList.Add(key, file);
                }
                // A file is for unknown devices only while none of its devices has a driver installed.
                file.ForUnknownDevice &= driver.MatchedDevice.Driver == null;
                file.Drivers.Add(driver);
            }
            scanTime = DateTime.UtcNow.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes out of a scan's drivers those whose file the user ignores.
        /// </summary>
        public void RemoveIgnoredNtordeVik(IList<NtordeVik> drivers)
        {
            for (int i = drivers.Count - 1; i >= 0; i--)
            {
                if (ignoreList.ContainsKey(KeyOf(drivers[i])))
                    drivers.RemoveAt(i);
            }
        }

        public void AddIgnoreList(DriverFile file)
        {
            string key = KeyOf(file);
            driverFileList.Remove(key);
            ignoreList[key] = file;
        }

        public bool IsEmptyIgnoreList()
        {
            return ignoreList.Count == 0;
        }

        public bool IsEmpty()
        {
            return driverFileList.Count == 0;
        }

        /// <summary>
        /// Puts every ignored file back among the found ones.
        /// </summary>
        public void RestoreIgnored()
        {
            restore_selected_ignore_devices(new List<string>(ignoreList.Keys));
        }

        /// <summary>
        /// Puts the ignored files with these keys back among the found ones, and raises IgnoreListCleared.
        /// </summary>
        public void restore_selected_ignore_devices(IEnumerable<string> keys)
        {
            foreach (string key in keys)
            {
                DriverFile file;
                if (ignoreList.TryGetValue(key, out file))
                {
                    ignoreList.Remove(key);
                    driverFileList[key] = file;
                }
            }
            if (IgnoreListCleared != null)
                IgnoreListCleared(this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes every found and ignored file out of the completed list (the free path keeps an updated driver ignored).
        /// </summary>
        public void ChangeShowInCompleted()
        {
            foreach (IDictionary<string, DriverFile> files in new[] { driverFileList, ignoreList })
                foreach (DriverFile file in files.Values)
                    file.ShowInCompleted = false;
        }

        /// <summary>
        /// Keeps the counts that the program shows for the last scan.
        /// </summary>
        public void SummaryDriverCount(int noDriverCount, int ntordeVikCount, int unplugedDriverCount)
        {
            counts = new int[] { noDriverCount, ntordeVikCount, unplugedDriverCount };
        }

        public void GetLastScanInfo()
        {
            bool scanned = scanTime != null && counts != null;
            LastScanTime = scanned ? scanTime : null;
            NoDriverCount = scanned ? counts[0].ToString() : null;
            NtordeVikCount = scanned ? counts[1].ToString() : null;
            UnplugedDriverCount = scanned ? counts[2].ToString() : null;
            AllDriverCount = scanned ? (counts[0] + counts[1] + counts[2]).ToString() : null;
        }

        public void SaveFile()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("DownloadList");
            document.AppendChild(root);
            if (scanTime != null)
                root.SetAttribute("ScanTime", scanTime);
            if (counts != null)
                root.SetAttribute("Counts", string.Join(",", counts));
            foreach (IDictionary<string, DriverFile> files in new[] { driverFileList, ignoreList })
            {
                foreach (KeyValuePair<string, DriverFile> pair in files)
                {
                    XmlElement fileElement = Append(root, "DriverFile", pair.Value, FileFields);
                    fileElement.SetAttribute("Key", pair.Key);
                    fileElement.SetAttribute("Ignored", (files == ignoreList).ToString());
                    foreach (NtordeVik driver in pair.Value.Drivers)
                    {
                        XmlElement driverElement = Append(fileElement, "Driver", driver, NtordeVikFields);
                        if (driver.MatchedDevice == null)
                            continue;
                        XmlElement deviceElement = Append(driverElement, "Device", driver.MatchedDevice, DeviceFields);
                        if (driver.MatchedDevice.Driver != null)
                            Append(deviceElement, "InstalledDriver", driver.MatchedDevice.Driver, InstalledDriverFields);
                    }
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(GetDownloadListFile()));
            File.WriteAllText(GetDownloadListFile(), Encryption.Encrypt(document.OuterXml));
        }

        private void Load(string content)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(content);
            XmlElement root = document.DocumentElement;
            scanTime = root.HasAttribute("ScanTime") ? root.GetAttribute("ScanTime") : null;
            counts = root.HasAttribute("Counts") ? Array.ConvertAll(root.GetAttribute("Counts").Split(','), int.Parse) : null;
            driverFileList = new Dictionary<string, DriverFile>();
            ignoreList = new Dictionary<string, DriverFile>();
            foreach (XmlElement fileElement in root.SelectNodes("DriverFile"))
            {
                DriverFile file = Read(fileElement, new DriverFile(), FileFields);
                file.Drivers = new List<NtordeVik>();
                foreach (XmlElement driverElement in fileElement.SelectNodes("Driver"))
                {
                    NtordeVik driver = Read(driverElement, new NtordeVik(), NtordeVikFields);
                    XmlElement deviceElement = (XmlElement)driverElement.SelectSingleNode("Device");
                    if (deviceElement != null)
                    {
                        driver.MatchedDevice = Read(deviceElement, new Device(), DeviceFields);
                        driver.MatchedDevice.NtordeVik = driver;
                        XmlElement installedElement = (XmlElement)deviceElement.SelectSingleNode("InstalledDriver");
                        if (installedElement != null)
                            driver.MatchedDevice.Driver = Read(installedElement, new InstalledDriver(), InstalledDriverFields);
                    }
                    file.Drivers.Add(driver);
                }
                (fileElement.GetAttribute("Ignored") == true.ToString() ? ignoreList : driverFileList)[fileElement.GetAttribute("Key")] = file;
            }
        }

        private static string KeyOf(NtordeVik driver)
        {
            return get_url_path_sha256(driver.IsInfStru ? driver.make_unique_key() : driver.FilePath);
        }

        private static string KeyOf(DriverFile file)
        {
            return get_url_path_sha256(file.IsInfstru ? file.Drivers[0].make_unique_key() : file.DownloadPath);
        }

        /// <summary>
        /// Writes the named fields or properties of the object, those that are not null, as attributes of a new
        /// element: lists of IDs joined by ';', dates in the round-trip form.
        /// </summary>
        private static XmlElement Append(XmlElement parent, string name, object source, string[] members)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(element);
            foreach (string member in members)
            {
                PropertyInfo property = source.GetType().GetProperty(member);
                object value = property != null ? property.GetValue(source, null) : source.GetType().GetField(member).GetValue(source);
                if (value is string[])
                    value = string.Join(";", (string[])value);
                else if (value is DateTime)
                    value = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
                if (value != null)
                    element.SetAttribute(member, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return element;
        }

        private static T Read<T>(XmlElement element, T target, string[] members)
        {
            foreach (string member in members)
            {
                if (!element.HasAttribute(member))
                    continue;
                string text = element.GetAttribute(member);
                PropertyInfo property = typeof(T).GetProperty(member);
                FieldInfo field = property == null ? typeof(T).GetField(member) : null;
                Type type = property != null ? property.PropertyType : field.FieldType;
                object value;
                if (type == typeof(string[]))
                    value = text.Split(';');
                else if (type == typeof(DateTime))
                    value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                else
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                if (property != null)
                    property.SetValue(target, value, null);
                else
                    field.SetValue(target, value);
            }
            return target;
        }
    }
}
