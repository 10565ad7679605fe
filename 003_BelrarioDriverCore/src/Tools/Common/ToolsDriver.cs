using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;

namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// An installed driver read from its key under Control\Class, with the INF it was installed from.
    /// </summary>
    public class ToolsDriver
    {
        public InfFile InfFileObj;
        public ToolsCategory Category;
        public string[] DeviceHardwareId;
        public string Description;
        /// <summary>
        /// The driver's date as the key holds it, month-day-year.
        /// </summary>
        public string Date;
        public string Provider;
        public string Version;

        public ToolsDriver(RegistryKey driverKey)
        {
            InfFileObj = new InfFile(RegistryKeyHelper.GetString(driverKey, "InfPath"), RegistryKeyHelper.GetString(driverKey, "InfSection"));
            Description = RegistryKeyHelper.GetString(driverKey, "DriverDesc");
            Date = RegistryKeyHelper.GetString(driverKey, "DriverDate");
            Provider = RegistryKeyHelper.GetString(driverKey, "ProviderName");
            Version = RegistryKeyHelper.GetString(driverKey, "DriverVersion");
        }

        /// <summary>
        /// True when the device (its instance key under Enum) has a driver from a third-party package, an
        /// oemN.inf: the only ones that can be uninstalled.
        /// </summary>
        public static bool can_uninstall(string locationOfReg)
        {
            using (RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Enum\\" + locationOfReg))
            {
                string driver = deviceKey == null ? string.Empty : RegistryKeyHelper.GetString(deviceKey, "Driver");
                if (string.IsNullOrEmpty(driver))
                    return false;
                using (RegistryKey driverKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Control\\Class\\" + driver))
                {
                    return driverKey != null && RegistryKeyHelper.GetString(driverKey, "InfPath").StartsWith("oem", StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Copies the driver's package into the folder: its INF under the original name, its catalogs and the
        /// files the INF installs, those that can be found. Stops between files when the worker is cancelled.
        /// </summary>
        public void Backup(string dir, BackgroundWorker worker, DoWorkEventArgs e)
        {
            InfFileObj.SetSourceName();
            List<ToolsDriverFile> files = new List<ToolsDriverFile>();
            files.Add(InfFileObj.ToDriverFile());
            files.AddRange(InfFileObj.CatalogFiles);
            List<string> names = new List<string>(InfFileObj.CopyFileName);
            names.AddRange(InfFileObj.PrinterFileName);
            foreach (string name in names)
                files.Add(new ToolsDriverFile(name, Util.FindFile(name), name));
            // A copy section's file is found under its installed name and kept under the name the package gives it.
            foreach (List<InfFile.InstallFile> section in InfFileObj.CopyFileListSection.Values)
            {
                foreach (InfFile.InstallFile file in section)
                    files.Add(new ToolsDriverFile(file.DestinationFileName, Util.FindFile(file.DestinationFileName), string.IsNullOrEmpty(file.SourceFileName) ? file.DestinationFileName : file.SourceFileName));
            }
            foreach (ToolsDriverFile file in files)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                if (!string.IsNullOrEmpty(file.Path) && File.Exists(file.Path))
                    File.Copy(file.Path, System.IO.Path.Combine(dir, file.SourceName), true);
            }
        }
    }
}
