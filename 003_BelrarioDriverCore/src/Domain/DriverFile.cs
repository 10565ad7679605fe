/*
 * Models one downloadable driver package and the devices it serves, measures how much of it is on
 * disk, and saves or restores its state. A package is either one file, downloaded under a ".part"
 * name and renamed when done, or, when IsInfstru is true, a directory whose combined file size is
 * measured against TotalFileSize. CreateLocalPath or CreateInfLocalPath fixes the on-disk location
 * first. UpdateProgressFromLocal, RenameLocalFile, DeleteLocalFile and OpenFolder all act on that
 * same location. ToXml and ToXmlSelf build report text, while SaveToXMLFile and LoadFromXMLFile
 * round-trip the entity through a file in the temp folder that passes through Encryption.Encrypt
 * and Encryption.Decrypt.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Belrario.Driver.Core.Util;
using System.IO;
using System.Diagnostics;
using Belrario.Driver.Core.Scan;
using System.Windows.Forms;

namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// DriverFile entity.
    /// </summary>
    public class DriverFile : NotificationObject
    {
        string downloadPath;
        string mfgDownloadPath;
        string fileName;
        int fileSize;
        /// <summary>
        /// Holds "name.part" from CreateLocalPath until RenameLocalFile moves the file to its final
        /// name; DeleteLocalFile sets it back to the ".part" form.
        /// </summary>
        string localFilePath;
        bool forUnknownDevice;
        int downloadProgress;
        double doubleDownloadProgress;
        /// <summary>
        /// Null means the entity was built without driver objects; IsLoadFromLocal and the lazy
        /// build in MathcedDevices both test it.
        /// </summary>
        IList<NtordeVik> drivers;
        /// <summary>
        /// Lazily filled from drivers by the MathcedDevices getter, or set directly through its
        /// setter.
        /// </summary>
        IList<MatchedDevice> mathcedDevices;


        /// <summary>
        /// Running total used by FindInfStruFile, which adds to it on each recursive call; callers
        /// must reset it to 0 before a scan or the old total is carried over.
        /// </summary>
        long localFileSize = 0;
        /// <summary>
        /// Directory of the package, used as the whole package location in stru mode; the
        /// constructor sets it to empty.
        /// </summary>
        string infFileLocalPath = "";
        string deviceDriversDesc;

        public int UpdateState { get; set; }

		// show in completed
        public bool ShowInCompleted { get; set; }

        public bool ShowInHidden { get; set; }

        /// <summary>
        /// The setter keeps FormatDeviceDesc in step with each new value; a value assigned directly
        /// to FormatDeviceDesc is replaced on the next set.
        /// </summary>
        public string DeviceDriversDesc 
        {
            get { return deviceDriversDesc; }
            set
            {
                deviceDriversDesc = value;
                this.FormatDeviceDesc = GetFomatDesc(value);
            }
        }


        /// <summary>
        /// Drops one trailing CRLF found at the end, so "* A\r\n* B\r\n" becomes "* A\r\n* B"; text
        /// without a final CRLF is returned unchanged.
        /// </summary>
        private string GetFomatDesc(string desc)
        {
            string formatDesc = desc;
            if (desc.EndsWith("\r\n", StringComparison.OrdinalIgnoreCase))
            {
                // LastIndexOf finds the final CRLF, which the EndsWith test has placed at the very
                // end, so only that one line break is cut.
                formatDesc = formatDesc.Substring(0, formatDesc.LastIndexOf("\r\n"));
            }
            return formatDesc
;
        }
        public string FormatDeviceDesc { get; set; }

        /// <summary>
        /// total file local path 
        /// </summary>        
        public string InfFileLocalPath
        {
            get { return infFileLocalPath; }
            set { infFileLocalPath = value; }
        }

        /// <summary>
        /// STRU file's total file size
        /// </summary>
        public long TotalFileSize { get; set; }

        /// <summary>
        /// download package type flag, true is Stru package,false is exe package
        /// </summary>
        public bool IsInfstru { get; set; }

        /// <summary>
        /// The constructor sets this to empty; no other member in this class reads it.
        /// </summary>
        string infStruLocation;
        public string InfStruLocation
        {
            get { return infStruLocation; }
            set { infStruLocation = value; }
        }
        /// <summary>
        /// download file address
        /// </summary>
        public string DownloadPath
        {
            get
            {
                return downloadPath;
            }
            set
            {
                downloadPath = value;
            }
        }

        /// <summary>
        /// manufacturer download file address
        /// </summary>
        public string MfgDownloadPath
        {
            get { return mfgDownloadPath; }
            set { mfgDownloadPath = value; }
        }

        /// <summary>
        /// file name
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// file size
        /// </summary>
        public int FileSize
        {
            // Expected byte size of a single-file package. Zero makes UpdateProgressFromLocal
            // decide by the ".part" suffix instead of by a ratio.
            get { return fileSize; }
            set { fileSize = value; }
        }

        /// <summary>
        /// local file name with path
        /// </summary>
        public string LocalFilePath
        {
            get
            {
                return localFilePath;
            }
            set { localFilePath = value; }
        }

        /// <summary>
        /// is for unknown device
        /// </summary>
        public bool ForUnknownDevice
        {
            // Only copied into the report XML and the saved state in this class.
            get { return forUnknownDevice; }
            set { forUnknownDevice = value; }
        }

        /// <summary>
        /// download progress, value from 0 to 100.
        /// </summary>
        public int DownloadProgress
        {
            get
            {
                return downloadProgress;
            }
            set
            {
                // Integer percent; DownloadCompleted is true once this reaches 100.
                downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }

        public double DoubleDownloadProgress
        {
            get
            {
                // The getter rounds to one decimal while the field keeps the full value, so 24.68
                // is stored but read back as 24.7.
                return Math.Round(doubleDownloadProgress, 1);
            }
            set
            {
                doubleDownloadProgress = value;
                RaisePropertyChanged("DoubleDownloadProgress");
                // Runs after the field is stored and uses the rounded getter. FileSize 2,000,000
                // with 37.46 reads as 37.5, so 750,000 bytes go to Utility.FileSizeUnit and
                // DownloadSize then raises its own notification.
                DownloadSize = Utility.FileSizeUnit(FileSize * DoubleDownloadProgress / 100);
            }
        }

        string downloadSize;
        /// <summary>
        /// Recomputed by every DoubleDownloadProgress assignment, so a value set here directly
        /// lasts only until the next progress change.
        /// </summary>
        public string DownloadSize
        {
            get { return downloadSize; }
            set { downloadSize = value;
                  RaisePropertyChanged("DownloadSize");
            }
        }

        /// <summary>
        /// new drivers
        /// </summary>
        public IList<NtordeVik> Drivers
        {
            get { return drivers; }
            set { drivers = value; }
        }
        /// <summary>
        /// These two strings start empty so Directory.Exists checks and the saved XML get a
        /// non-null value; the other string fields start null.
        /// </summary>
        public DriverFile()
        {
            infFileLocalPath = string.Empty;
            infStruLocation = string.Empty;
        }
        /// <summary>
        /// matched devices
        /// </summary>
        public IList<MatchedDevice> MathcedDevices
        {
            get
            {
                // The list is built only once. Once it exists, later changes to Drivers are not
                // reflected until the setter clears or replaces it.
                if (mathcedDevices == null)
                {
                    if (Drivers == null)
                    {
                        // With no drivers, null is returned and nothing is cached, so a later
                        // Drivers assignment can still populate the list.
                        return mathcedDevices;
                    }

                    mathcedDevices = new List<MatchedDevice>();
                    foreach (NtordeVik drv in Drivers)
                    {
                        MatchedDevice md = new MatchedDevice();
                        // A trailing "." marks drivers from Windows Update, so a driver named
                        // "Audio" becomes "Audio." here and in Description.
                        md.NtordeVikName = string.Format("{0}{1}",drv.Name, drv.FromWindowUpdate ? "." : string.Empty);
                        // Only the first hardware id is kept, and IsUnpluged checks that one id.
                        md.HardwareId = drv.MatchedDevice.HardwareIdArray[0];
                        mathcedDevices.Add(md);
                    }
                }
                return mathcedDevices;
            }
            set
            {
                // Assigning null makes the next read rebuild the list from Drivers.
                mathcedDevices = value;
            }
        }

        bool isUpdateSucceed;
        public bool IsUpdateSucceed
        {
            get
            {
                return isUpdateSucceed;
            }
            set
            {
                isUpdateSucceed = value;
                RaisePropertyChanged("IsUpdateSucceed");
            }
        }

        public void UpdateSuccess()
        {
            // Goes through the property so listeners get the IsUpdateSucceed notification.
            this.IsUpdateSucceed = true;
        }

        /// <summary>
        /// is from local file.
        /// </summary>
        private bool IsLoadFromLocal
        {
            get
            {
                // True only when Drivers is null. LoadFromXMLFile always assigns a list, so
                // objects it builds take ToXml's per-driver branch, even with no Drivers elements.
                return drivers == null ? true : false;
            }
        }

        /// <summary>
        /// the local file length.
        /// </summary>
        private long LocalFileSize
        {
            get
            {
                // Reads the length from disk on each access, and FileInfo.Length throws for a
                // missing file, so callers check File.Exists first.
                return new System.IO.FileInfo(LocalFilePath).Length;
            }
        }

        /// <summary>
        /// if the file is downloaded.
        /// </summary>
        public bool DownloadCompleted
        {
            // Reads only the integer progress; a value above 100 also counts as complete.
            get { return DownloadProgress >= 100; }
        }

        /// <summary>
        /// if device is removed
        /// </summary>
        /// <returns></returns>
        public bool ForUnplugDevice()
        {
            // A null or empty device list gives false. Otherwise true as soon as one device
            // reports IsUnpluged.
            if (MathcedDevices == null)
            {
                return false;
            }
            foreach (MatchedDevice md in MathcedDevices)
            {
                if (md.IsUnpluged)
                {
                    return true;
                }
            }
            return false;
        }


        public string Description
        {
            get
            {
                // Returns empty when there are no drivers to list devices from.
                if (MathcedDevices == null)
                {
                    return string.Empty;
                }
                System.Text.StringBuilder des = new System.Text.StringBuilder();
                foreach (MatchedDevice md in MathcedDevices)
                {
                    // One "* name" line per matched device, each ending in CRLF. The
                    // DeviceDriversDesc setter would cut the last line break from this text.
                    des.AppendLine("* " + md.NtordeVikName);
                }
                return des.ToString();
            }
        }

        /// <summary>
        /// if file is exists. just set the download progress.
        /// </summary>
        public void UpdateProgressFromLocal()
        {
            //set to 0, if the file is not exists, or is not complete.
            DownloadProgress = 0;
            // Both values start at zero, so a missing or unmeasurable package reports 0. Each
            // assignment raises a notification, and the double one also resets DownloadSize.
            DoubleDownloadProgress = 0;

            // Stru packages are directories, so progress is the summed size of all files under
            // InfFileLocalPath against TotalFileSize.
            if (IsInfstru)
            {   //Stru package judge file exists
                long infStruLength = 0;
                // FindInfStruFile adds to this field instead of to a local value, so it must be
                // cleared before the scan.
                localFileSize = 0;
                if(Directory.Exists(InfFileLocalPath))
                {
                     infStruLength = FindInfStruFile(InfFileLocalPath); 
                }
                // The guard avoids dividing by zero; with TotalFileSize 0 or less, progress stays
                // 0 even if files exist.
                if (TotalFileSize > 0)
                {
                    // Long integer division truncates, and Math.Min caps at 100 when the directory
                    // holds more than expected: 30 MB of 120 MB gives 25.
                    DownloadProgress = Math.Min((int)(infStruLength * 100 / TotalFileSize), 100);
                    DoubleDownloadProgress = Math.Min(((infStruLength * 100d) / Convert.ToDouble(TotalFileSize)), 100);
                }
                return;
            }
            // A missing file leaves both values at 0.
            if (System.IO.File.Exists(LocalFilePath))
            {
                // Without an expected size no ratio exists. A ".part" file counts as started (1),
                // and any other existing file counts as finished (100).
                if (FileSize == 0) {
                    // not complete file, that not downloaded.
                    if (LocalFilePath.EndsWith(".part")) {
                        DownloadProgress = 1;
                        DoubleDownloadProgress = 1;
                        return;
                    }
                    DownloadProgress = 100;
                    DoubleDownloadProgress = 100;
                    return;
                }
                // Truncating integer percent beside the exact double: 1,234 of 5,000 bytes gives
                // 24 and 24.68, read back as 24.7. Both are capped at 100.
                DownloadProgress = Math.Min((int)(LocalFileSize * 100 / FileSize), 100);
                DoubleDownloadProgress = Math.Min(((LocalFileSize * 100d) / Convert.ToDouble(FileSize)), 100);
            }
        }
        /// <summary>
        /// caculate CAB file size for display progress
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private long FindInfStruFile(string path)
        {
            // Walks the tree depth first, adding each file's length to localFileSize. The value it
            // returns is the field's running total.
            DirectoryInfo Dir = new DirectoryInfo(path);
            foreach (DirectoryInfo d in Dir.GetDirectories())
            {
                // The recursive result is ignored because the subdirectory's files are already
                // added to the shared field.
                FindInfStruFile(Dir + "\\" + d.ToString());
            }
            foreach (FileInfo f in Dir.GetFiles("*.*"))
            {
                localFileSize += f.Length;
            }
            return localFileSize;
        }
        /// <summary>
        /// create local file name.
        /// </summary>
        /// <param name="directoryInfo"></param>
        void CreateLocalPathG(DirectoryInfo directoryInfo)
        {
            // Creates the directory if needed before the path is used for writing.
            if (!Directory.Exists(directoryInfo.FullName))
            {
                directoryInfo.Create();
            }
            // Downloads go to "FileName.part" until RenameLocalFile strips the suffix.
            LocalFilePath = Path.Combine(directoryInfo.FullName, FileName+ ".part");
            // Both path fields point at the same directory, so either package type can use it.
            InfFileLocalPath = directoryInfo.FullName.ToString();
        }

        /// <summary>
        /// create local file name in a random directory under downloadRootPath.
        /// </summary>
        /// <param name="downloadRootPath"></param>
        public void CreateLocalPath(string downloadRootPath)
        {
            // Path.GetRandomFileName gives a new subdirectory on each call, so two packages with
            // the same FileName never share a directory.
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(downloadRootPath, Path.GetRandomFileName()));
            CreateLocalPathG(directoryInfo);
        }

        /// <summary>
        /// create local file name for stru file
        /// </summary>
        /// <param name="localFilePath"></param>
        public void CreateInfLocalPath( string localFilePath)
        {
            // Only the directory part of the given path is created and recorded; the file itself
            // is not created, and LocalFilePath is left as it was.
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(localFilePath));
            if (!Directory.Exists(directoryInfo.FullName))
            {
                directoryInfo.Create();
            }
            InfFileLocalPath = directoryInfo.FullName.ToString();
        }

        /// <summary>
        /// create local file name, if createRandomDir is false, use downloadRootPath as the download path.
        /// </summary>
        /// <param name="downloadRootPath"></param>
        /// <param name="createRandomDir"></param>
        public void CreateLocalPath(string downloadRootPath, bool createRandomDir)
        {
            DirectoryInfo directoryInfo;
            // With false, files go straight into downloadRootPath, so an existing file of the same
            // name is replaced on rename.
            if (createRandomDir)
            {
                directoryInfo = new DirectoryInfo(Path.Combine(downloadRootPath, Path.GetRandomFileName()));
            }
            else
            {
                directoryInfo = new DirectoryInfo(downloadRootPath);
            }
            CreateLocalPathG(directoryInfo);
        }

        /// <summary>
        /// rename the downloaded file, from xxx.part to xxx.
        /// </summary>
        public void RenameLocalFile()
        {
            // Stru packages have no single file to rename, so nothing happens for them.
            if (!IsInfstru)
            {
                // Keeps the directory and swaps the name, so "C:\dl\abc\setup.exe.part" with
                // FileName "setup.exe" becomes "C:\dl\abc\setup.exe".
                string newFilePath = Path.Combine(Path.GetDirectoryName(LocalFilePath), FileName);
                // File.Move throws when the target exists, so an earlier copy with the final name
                // is removed first.
                if (System.IO.File.Exists(newFilePath))
                {
                    System.IO.File.Delete(newFilePath);
                }
                System.IO.File.Move(LocalFilePath, newFilePath);
                // Later calls such as OpenFolder and DeleteLocalFile use the renamed path.
                LocalFilePath = newFilePath;
            }
        }

        /// <summary>
        /// delete the local file.
        /// </summary>
        public void DeleteLocalFile()
        {
            // A stru package is removed as its whole directory, subdirectories included.
            if (IsInfstru)
            {
                if (Directory.Exists(InfFileLocalPath))
                {
                    Directory.Delete(InfFileLocalPath,true);
                }
            }
            else
            {
                if (System.IO.File.Exists(LocalFilePath))
                {
                    // File.Delete refuses read-only files, so that attribute is cleared first.
                    if ((System.IO.File.GetAttributes(LocalFilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        System.IO.File.SetAttributes(LocalFilePath, FileAttributes.Normal);
                    }
                    System.IO.File.Delete(LocalFilePath);
                }
                // Runs even when no file existed, so a later download writes to the partial name
                // again and UpdateProgressFromLocal reads it as unfinished.
                LocalFilePath = System.IO.Path.Combine(Path.GetDirectoryName(LocalFilePath), FileName + ".part");
            }
            // Progress is reset for both package types; the double reset also sets DownloadSize
            // for zero bytes.
            DownloadProgress = 0;
            DoubleDownloadProgress = 0;
        }

        /// <summary>
        /// open the file directory.
        /// </summary>
        public void OpenFolder()
        {
            if (IsInfstru)
            {
                if (Directory.Exists(InfFileLocalPath))
                {
                    // Process.Start with a directory path opens that folder in the shell.
                    Process.Start(InfFileLocalPath);
                }
                return;
            }
            if (System.IO.File.Exists(LocalFilePath))
            {
                // Opens the folder that holds the file, and only if the file exists.
                Process.Start(Path.GetDirectoryName(LocalFilePath));
            }
        }

        /// <summary>
        /// just test if can create the file.
        /// </summary>
        /// <returns></returns>
        public string TestSave()
        {
            // An empty result means the file could be opened for writing. Otherwise it is the
            // exception's hash code, two spaces, then its message.
            string msg = "";
            System.IO.FileStream fs = null;
            try
            {
                // FileMode.Create makes the file or truncates it to zero length, so any content
                // already at LocalFilePath is lost.
                fs = new System.IO.FileStream(LocalFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            }
            catch (Exception E)
            {
                msg = E.GetHashCode().ToString() + "  " + E.Message;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return msg;
        }
        /// <summary>
        /// write self data to a xml.
        /// for send the error report, just include the Path and FileName.
        /// </summary>
        /// <returns></returns>
        public string ToXmlSelf()
        {
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            // Same header as ToXml; only the path, name and flags follow, with no device data.
            buff.AppendFormat("<DriverBug OsVersion=\"{0}\" ServicePack=\"{1}\">", OsVersion.ThisMachine.ToString(), Environment.OSVersion.ServicePack).AppendLine();
            buff.Append("<DriverFile>").AppendLine()
                .AppendFormat("<DownloadPath>{0}</DownloadPath>", DownloadPath).AppendLine()
                .AppendFormat("<FileName>{0}</FileName>", FileName).AppendLine()
                .AppendFormat("<ForUnknownDevice>{0}</ForUnknownDevice>", ForUnknownDevice).AppendLine();
            // If reading the flag throws, the element holds the literal text null.
            try
            {
                buff.AppendFormat("<DownloadCompleted>{0}</DownloadCompleted>", DownloadCompleted).AppendLine();
            }
            catch (Exception) 
            {
                buff.AppendLine("<DownloadCompleted>null</DownloadCompleted>");
            }
            buff.Append("</DriverFile>").AppendLine();
            buff.Append("</DriverBug>").AppendLine();
            return buff.ToString();
        }
        /// <summary>
        /// write data to a xml.
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            // Values are inserted as they are, with no XML escaping, so this output is report text
            // rather than input for LoadFromXMLFile.
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            buff.AppendFormat("<DriverBug OsVersion=\"{0}\" ServicePack=\"{1}\">", OsVersion.ThisMachine.ToString(), Environment.OSVersion.ServicePack).AppendLine();

            buff.Append("<DriverFile>").AppendLine()
                .AppendFormat("<DownloadPath>{0}</DownloadPath>", DownloadPath).AppendLine()
                .AppendFormat("<FileName>{0}</FileName>", FileName).AppendLine()
                .AppendFormat("<ForUnknownDevice>{0}</ForUnknownDevice>", ForUnknownDevice).AppendLine();
            try
            {
               buff.AppendFormat("<DownloadCompleted>{0}</DownloadCompleted>", DownloadCompleted).AppendLine();
            }
            catch (Exception)
            {
                buff.AppendLine("<DownloadCompleted>null</DownloadCompleted>");
            }
            // Restored or hand-built entries have no NtordeVik objects, so only the summary
            // Description is written.
            if (IsLoadFromLocal)
            {
                // Without driver objects only the summary Description, one "* name" line per
                // device, stands in for the per-device elements.
                buff.AppendLine("<!-- this driver file data was loaded from local file. -->");
                buff.AppendFormat("<Device>{0}</Device>", Description).AppendLine();
            }
            else
            {
                // One Device element per driver, with ids joined by commas. This differs from the
                // ";" that SaveToXMLFile uses.
                foreach (NtordeVik drv in Drivers)
                {
                    buff.Append("<Device>").AppendLine()
                    .AppendFormat("<Description>{0}</Description>", drv.MatchedDevice.Desc).AppendLine()
                    .AppendFormat("<HardwareId>{0}</HardwareId>", string.Join(",", drv.MatchedDevice.HardwareIdArray)).AppendLine()
                    .AppendFormat("<CompatibleId>{0}</CompatibleId>", string.Join(",", drv.MatchedDevice.CompatibleIds)).AppendLine()
                    .AppendFormat("<FriendlyName>{0}</FriendlyName>", drv.MatchedDevice.FriendlyName).AppendLine()
                    .AppendFormat("<LocationInfomation>{0}</LocationInfomation>", drv.MatchedDevice.LocationInfomation).AppendLine()
                    .AppendFormat("<Mfg>{0}</Mfg>", drv.MatchedDevice.Mfg).AppendLine();
                    // The nested Driver block is written only when the device has driver details.
                    if (drv.MatchedDevice.Driver != null)
                    {
                        buff.Append("<Driver>").AppendLine()
                        .AppendFormat("<Date>{0}</Date>", drv.MatchedDevice.Driver.DateYMD).AppendLine()
                        .AppendFormat("<Description>{0}</Description>", drv.MatchedDevice.Driver.Desc).AppendLine()
                        .AppendFormat("<Version>{0}</Version>", drv.MatchedDevice.Driver.Version).AppendLine()
                        .AppendFormat("<MatchingDeviceId>{0}</MatchingDeviceId>", drv.MatchedDevice.Driver.MatchingDeviceId).AppendLine()
                        .AppendFormat("<ProviderName>{0}</ProviderName>", drv.MatchedDevice.Driver.ProviderName).AppendLine();
                        buff.Append("</Driver>").AppendLine();
                    }
                    buff.Append("</Device>").AppendLine();
                }
            }
            buff.Append("</DriverFile>").AppendLine();
            buff.Append("</DriverBug>").AppendLine();
            return buff.ToString();
        }

        /// <summary>
        /// save data to xml file.
        /// </summary>
        public void SaveToXMLFile()
        {
            // Element names and order here must match what LoadFromXMLFile selects, for example
            // the lowercase "isInfstru".
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0","UTF-8",null));
            XmlElement rootElement = document.CreateElement("DriverFile");
            document.AppendChild(rootElement);

            CreateElement(document, rootElement, "DownloadPath", DownloadPath);
            CreateElement(document, rootElement, "MfgDownloadPath", MfgDownloadPath);
            CreateElement(document, rootElement, "FileName", FileName);
            CreateElement(document, rootElement, "FileSize", FileSize.ToString());
            CreateElement(document, rootElement, "LocalFilePath", LocalFilePath);
            CreateElement(document, rootElement, "ForUnknownDevice", ForUnknownDevice.ToString());
            CreateElement(document, rootElement, "DownloadProgress", DownloadProgress.ToString());
            // ToString uses the current culture and may write a comma decimal such as "37,5"; the
            // loader has a branch for that case.
            CreateElement(document, rootElement, "DoubleDownloadProgress", DoubleDownloadProgress.ToString()); 
            CreateElement(document, rootElement, "InfFileLocalPath", InfFileLocalPath);
            CreateElement(document, rootElement, "isInfstru", IsInfstru.ToString());
            // Drivers is dereferenced here, so it must be assigned before saving.
            if (Drivers.Count > 0)
            {
                foreach (NtordeVik drv in Drivers)
                {
                    // Each driver gets its own sibling "Drivers" element, which the loader walks
                    // with SelectNodes.
                    XmlElement driverElement = document.CreateElement("Drivers");
                    rootElement.AppendChild(driverElement);

                    CreateElement(document, driverElement, "Name", drv.Name);
                    CreateElement(document, driverElement, "FilePath", drv.FilePath);
                    CreateElement(document, driverElement, "FileSize", drv.FileSize.ToString());
                    // A fixed date pattern is used so Convert.ToDateTime can parse it on load.
                    CreateElement(document, driverElement, "Date", drv.Date.ToString("yyyy-MM-dd HH:mm:ss"));
                    CreateElement(document, driverElement, "Version", drv.Version);
                    CreateElement(document, driverElement, "MatchedDeviceId", drv.MatchedDeviceId);
                    CreateElement(document, driverElement, "MatchedDeviceNo", drv.MatchedDeviceNo.ToString());
                    CreateElement(document, driverElement, "FromWindowUpdate", drv.FromWindowUpdate.ToString());
                    CreateElement(document, driverElement, "Provider", drv.Provider);
                    CreateElement(document, driverElement, "MfgFilePath", drv.MfgFilePath);
                    CreateElement(document, driverElement, "SignerInformation", drv.SignerInformation);

                    if (drv.MatchedDevice != null)
                    {
                        Device matchedDev = drv.MatchedDevice;
                        XmlElement deviceElement = document.CreateElement("Device");
                        driverElement.AppendChild(deviceElement);
                        // HardwareId is written but the loader does not read it back; it rebuilds
                        // HardwareIdArray instead.
                        CreateElement(document, deviceElement, "HardwareId", matchedDev.HardwareId);
                        CreateElement(document, deviceElement, "DriverKey", matchedDev.DriverKey);
                        // Arrays are joined with ";" to match the loader's Split(';').
                        CreateElement(document, deviceElement, "CompatibleIds", Utility.StringArrayToString(matchedDev.CompatibleIds, ";"));
                        CreateElement(document, deviceElement, "Desc", matchedDev.Desc);
                        CreateElement(document, deviceElement, "HardwareIdArray", Utility.StringArrayToString(matchedDev.HardwareIdArray, ";"));
                        CreateElement(document, deviceElement, "LocationInfomation", matchedDev.LocationInfomation);
                        CreateElement(document, deviceElement, "Mfg", matchedDev.Mfg);
                        CreateElement(document, deviceElement, "ParentIdPrefix", matchedDev.ParentIdPrefix);
                        CreateElement(document, deviceElement, "Service", matchedDev.Service);
                        CreateElement(document, deviceElement, "FriendlyName", matchedDev.FriendlyName);
                        CreateElement(document, deviceElement, "IsPlug", matchedDev.IsPlug.ToString());
                        CreateElement(document, deviceElement, "IsIgnore", matchedDev.IsIgnore.ToString());
                        if (matchedDev.Driver != null)
                        {
                            Driver drvInfo = matchedDev.Driver;
                            XmlElement driverInfoElement = document.CreateElement("Driver");
                            deviceElement.AppendChild(driverInfoElement);
                            CreateElement(document, driverInfoElement, "DateString", drvInfo.DateString);
                            CreateElement(document, driverInfoElement, "Date", drvInfo.Date.ToString("yyyy-MM-dd HH:mm:ss"));
                            CreateElement(document, driverInfoElement, "DateYMD", drvInfo.DateYMD);
                            CreateElement(document, driverInfoElement, "Desc", drvInfo.Desc);
                            CreateElement(document, driverInfoElement, "Version", drvInfo.Version);
                            CreateElement(document, driverInfoElement, "InfPath", drvInfo.InfPath);
                            CreateElement(document, driverInfoElement, "InfSection", drvInfo.InfSection);
                            CreateElement(document, driverInfoElement, "MatchingDeviceId", drvInfo.MatchingDeviceId);
                            CreateElement(document, driverInfoElement, "ProviderName", drvInfo.ProviderName);
                        }
                    }
                }
            }

            // The whole XML text passes through Encryption.Encrypt before writing, and
            // LoadFromXMLFile applies Encryption.Decrypt to it.
            string infoFile = Encryption.Encrypt(document.OuterXml);      
            string savefilepath = Path.Combine(Path.GetTempPath(), "DriverFile.xml");
            string confirm = Path.Combine(Path.GetTempPath(), "DriverFile1.xml");
            // The same text goes to DriverFile1.xml and to DriverFile.xml. LoadFromXMLFile reads
            // only DriverFile.xml.
            if (File.Exists(savefilepath))
            {
                File.Delete(savefilepath);
            }
            File.WriteAllText(confirm, infoFile);
            File.WriteAllText(savefilepath, infoFile);
        }
        /// <summary>
        /// create element node
        /// </summary>
        /// <param name="document"></param>
        /// <param name="targetElement"></param>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        private void CreateElement(XmlDocument document, XmlElement targetElement, string elementName,string elementValue)
        {
            // The value goes into a text node, so XmlDocument escapes characters such as & and <
            // when OuterXml is produced.
            XmlElement fileNameElement = document.CreateElement(elementName);
            XmlNode fileNameNode = document.CreateNode(XmlNodeType.Text, elementName, "");
            fileNameNode.Value = elementValue;
            fileNameElement.AppendChild(fileNameNode);
            targetElement.AppendChild(fileNameElement);
        }

        /// <summary>
        /// load data from xml file.
        /// </summary>
        /// <returns></returns>
        public static DriverFile LoadFromXMLFile()
        {
            // Null is returned when the temp file is missing or decrypts to nothing.
            DriverFile driverFile = null;
            string AppSetting = "DriverFile.xml";
            string filePath = Path.Combine(Path.GetTempPath(), AppSetting);
            if (!File.Exists(filePath))
            {
                return driverFile;
            }

            string content = File.ReadAllText(filePath);
            content = Encryption.Decrypt(content);
            if (string.IsNullOrEmpty(content))
            {
                return driverFile;
            }
            // Every SelectSingleNode result is used without a check. A missing element or bad
            // value throws, the catch swallows it, and a partly filled object is returned with the
            // file left in place.
            try
            {
                System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                // Used only for text containing a comma, such as "37,5" from a culture with comma
                // decimals, so that it parses to 37.5.
                nfi.NumberDecimalSeparator = ",";
                nfi.NumberGroupSeparator = ".";
                nfi.NumberGroupSizes = new int[] { 3 };
                XmlDocument document = new XmlDocument();
                document.LoadXml(content);
                XmlNode rootEle = document.SelectSingleNode("DriverFile");

                driverFile = new DriverFile();
                driverFile.DownloadPath = rootEle.SelectSingleNode("DownloadPath").InnerText;
                driverFile.MfgDownloadPath = rootEle.SelectSingleNode("MfgDownloadPath").InnerText;
                driverFile.FileName = rootEle.SelectSingleNode("FileName").InnerText;
                driverFile.FileSize = Convert.ToInt32(rootEle.SelectSingleNode("FileSize").InnerText);
                driverFile.LocalFilePath = rootEle.SelectSingleNode("LocalFilePath").InnerText;
                driverFile.ForUnknownDevice = Convert.ToBoolean(rootEle.SelectSingleNode("ForUnknownDevice").InnerText);
                driverFile.DownloadProgress = Convert.ToInt32(rootEle.SelectSingleNode("DownloadProgress").InnerText);
                // Text without a comma, such as "37.5", is parsed with the current culture
                // instead.
                if (rootEle.SelectSingleNode("DoubleDownloadProgress").InnerText.Contains(","))
                {
                    driverFile.DoubleDownloadProgress = Convert.ToDouble(rootEle.SelectSingleNode("DoubleDownloadProgress").InnerText,nfi);
                }
                else {
                    driverFile.DoubleDownloadProgress = Convert.ToDouble(rootEle.SelectSingleNode("DoubleDownloadProgress").InnerText);
                }
                driverFile.InfFileLocalPath = rootEle.SelectSingleNode("InfFileLocalPath").InnerText;
                driverFile.IsInfstru = Convert.ToBoolean(rootEle.SelectSingleNode("isInfstru").InnerText);
                // Drivers is always non-null after a load, even when the file has no Drivers
                // elements.
                driverFile.Drivers = new List<NtordeVik>();
                foreach (XmlNode drvEle in rootEle.SelectNodes("Drivers"))
                {
                    NtordeVik drv = new NtordeVik();
                    drv.Name = drvEle.SelectSingleNode("Name").InnerText;
                    drv.FilePath = drvEle.SelectSingleNode("FilePath").InnerText;
                    drv.FileSize = Convert.ToInt32(drvEle.SelectSingleNode("FileSize").InnerText);
                    drv.Date = Convert.ToDateTime(drvEle.SelectSingleNode("Date").InnerText);
                    drv.Version = drvEle.SelectSingleNode("Version").InnerText;
                    drv.MatchedDeviceId = drvEle.SelectSingleNode("MatchedDeviceId").InnerText;
                    drv.MatchedDeviceNo = Convert.ToInt32(drvEle.SelectSingleNode("MatchedDeviceNo").InnerText);
                    drv.FromWindowUpdate = Convert.ToBoolean(drvEle.SelectSingleNode("FromWindowUpdate").InnerText);
                    drv.Provider = drvEle.SelectSingleNode("Provider").InnerText;
                    drv.MfgFilePath = drvEle.SelectSingleNode("MfgFilePath").InnerText;
                    drv.SignerInformation = drvEle.SelectSingleNode("SignerInformation").InnerText;                    
                    // The same object reference is added before its device is attached, so the
                    // later assignments still show through the list.
                    driverFile.Drivers.Add(drv);

                    XmlNode matchedDevEle = drvEle.SelectSingleNode("Device");
                    if (matchedDevEle != null)
                    {
                        Device matchedDev = new Device();
                        matchedDev.DriverKey = matchedDevEle.SelectSingleNode("DriverKey").InnerText;
                        // An empty element splits into an array holding one empty string, not an
                        // empty array.
                        matchedDev.CompatibleIds = matchedDevEle.SelectSingleNode("CompatibleIds").InnerText.Split(';');
                        matchedDev.Desc = matchedDevEle.SelectSingleNode("Desc").InnerText;
                        matchedDev.HardwareIdArray = matchedDevEle.SelectSingleNode("HardwareIdArray").InnerText.Split(';');
                        matchedDev.LocationInfomation = matchedDevEle.SelectSingleNode("LocationInfomation").InnerText;
                        matchedDev.Mfg = matchedDevEle.SelectSingleNode("Mfg").InnerText;
                        matchedDev.ParentIdPrefix = matchedDevEle.SelectSingleNode("ParentIdPrefix").InnerText;
                        matchedDev.Service = matchedDevEle.SelectSingleNode("Service").InnerText;
                        matchedDev.FriendlyName = matchedDevEle.SelectSingleNode("FriendlyName").InnerText;
                        matchedDev.IsPlug = Convert.ToBoolean(matchedDevEle.SelectSingleNode("IsPlug").InnerText);
                        matchedDev.IsIgnore = Convert.ToBoolean(matchedDevEle.SelectSingleNode("IsIgnore").InnerText);

                        drv.MatchedDevice = matchedDev;
                        // The device keeps a back reference to its driver, matching the link from
                        // drv.MatchedDevice.
                        matchedDev.NtordeVik = drv;

                        XmlNode drvInfoEle = matchedDevEle.SelectSingleNode("Driver");
                        if (drvInfoEle != null)
                        {
                            Driver drvInfo = new Driver();
                            drvInfo.DateString = drvInfoEle.SelectSingleNode("DateString").InnerText;
                            drvInfo.Date = Convert.ToDateTime(drvInfoEle.SelectSingleNode("Date").InnerText);
                            drvInfo.DateYMD = drvInfoEle.SelectSingleNode("DateYMD").InnerText;
                            drvInfo.Desc = drvInfoEle.SelectSingleNode("Desc").InnerText;
                            drvInfo.Version = drvInfoEle.SelectSingleNode("Version").InnerText;
                            drvInfo.InfPath = drvInfoEle.SelectSingleNode("InfPath").InnerText;
                            drvInfo.InfSection = drvInfoEle.SelectSingleNode("InfSection").InnerText;
                            drvInfo.MatchingDeviceId = drvInfoEle.SelectSingleNode("MatchingDeviceId").InnerText;
                            drvInfo.ProviderName = drvInfoEle.SelectSingleNode("ProviderName").InnerText;
                            matchedDev.Driver = drvInfo;
                        }
                    }
                }
                // The file is deleted only after every element was parsed, so a file that fails to
                // parse stays for a later attempt.
                File.Delete(filePath);
            }
            catch (Exception)
            {
            }
            return driverFile;
        }

        /// <summary>
        /// if file is exists. just set the download progress.
        /// </summary>
        public void UpdateProgressOneFromLocal()
        {
            //set to 0, if the file is not exists, or is not complete.
            DownloadProgress = 0;
            // Matches UpdateProgressFromLocal for single files. In stru mode it does not scan the
            // directory, so with infStruLength fixed at 0 the progress stays 0.
            DoubleDownloadProgress = 0;
            if (IsInfstru)
            {
                long infStruLength = 0;
                if (TotalFileSize > 0)
                {
                    DownloadProgress = Math.Min((int)(infStruLength * 100 / TotalFileSize), 100);
                    DoubleDownloadProgress = Math.Min(((infStruLength * 100d) / Convert.ToDouble(TotalFileSize)), 100);
                }
                return;
            }
            if (System.IO.File.Exists(LocalFilePath))
            {
                // Same rule as UpdateProgressFromLocal: with no expected size, ".part" means 1 and
                // any other existing file means 100.
                if (FileSize == 0) {
                    // not complete file, that not downloaded.
                    if (LocalFilePath.EndsWith(".part")) {
                        DownloadProgress = 1;
                        DoubleDownloadProgress = 1;
                        return;
                    }
                    DownloadProgress = 100;
                    DoubleDownloadProgress = 100;
                    return;
                }
                // Same truncating integer percent and capped double as in UpdateProgressFromLocal.
                DownloadProgress = Math.Min((int)(LocalFileSize * 100 / FileSize), 100);
                DoubleDownloadProgress = Math.Min(((LocalFileSize * 100d) / Convert.ToDouble(FileSize)), 100);
            }
        }
    }
    /// <summary>
    /// matched device class
    /// </summary>
    public class MatchedDevice
    {
        /// <summary>
        /// Filled by DriverFile.MathcedDevices from a driver's name and its first hardware id, or
        /// set directly by callers.
        /// </summary>
        public string NtordeVikName;
        public string HardwareId;
        /// <summary>
        /// is Unpluged
        /// </summary>
        public bool IsUnpluged
        {
            get
            {
                // With no hardware id the device cannot be looked up, so it counts as still
                // present.
                if (string.IsNullOrEmpty(HardwareId))
                {
                    return false;
                }
                // Upper-cases the id before looking it up in
                // Tools.Common.ToolsDeviceManager.PresentDeviceId; absence there marks the device
                // as unplugged.
                return !Tools.Common.ToolsDeviceManager.PresentDeviceId.Contains(this.HardwareId.ToUpper());
            }
        }
    }

    /// <summary>
    /// INf Structure entity.
    /// </summary>
    public class InfStructure
    {
        string path;
        string exeFileId;
        int totalFiles;
        long totalFilesSize;
        List<StructureFile> structureFiles;
        public string InfFileLocalPath { get; set; } 

        /// <summary>
        /// The list starts empty so StruFiles is non-null unless a caller assigns null.
        /// </summary>
        public InfStructure()
        {
            structureFiles = new List<StructureFile>();
        }

        /// <summary>
        /// Stru files
        /// </summary>
        public List<StructureFile> StruFiles
        {
            get { return structureFiles; }
            set { structureFiles = value; }
        }

        /// <summary>
        /// path
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// exe file id
        /// </summary>
        public string ExeFileId
        {
            get { return exeFileId; }
            set { exeFileId = value; }
        }

        /// <summary>
        /// total files
        /// </summary>
        public int TotalFiles
        {
            get { return totalFiles; }
            set { totalFiles = value; }
        }

        /// <summary>
        /// total file's size
        /// </summary>
        public long TotalFilesSize
        {
            get { return totalFilesSize; }
            set { totalFilesSize = value; }
        }
    }
}
