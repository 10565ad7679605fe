using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Tools.Common;
using Microsoft.Win32;
using InstalledDriver = Belrario.Driver.Core.Domain.Driver;

namespace Belrario.Driver.Core.Scan
{
    /// <summary>
    /// The devices of this machine, read from the registry: each instance key under
    /// HKLM\System\CurrentControlSet\Enum with a hardware ID, grouped by setup class, with the driver its
    /// key under Control\Class describes.
    /// </summary>
    public class DeviceManager
    {
        private const string ENUM_KEY = "System\\CurrentControlSet\\Enum";
        private const string CLASS_KEY = "System\\CurrentControlSet\\Control\\Class\\";

        /// <summary>
        /// The devices by class GUID, with their count.
        /// </summary>
        public DetectDeviceFinishEventArgs Scan()
        {
            IDictionary<string, Category> classList = new Dictionary<string, Category>(StringComparer.OrdinalIgnoreCase);
            int deviceCount = 0;
            IList<string> present = ToolsDeviceManager.PresentDeviceId;
            using (RegistryKey enumKey = Registry.LocalMachine.OpenSubKey(ENUM_KEY))
            {
                if (enumKey == null)
                    return new DetectDeviceFinishEventArgs(0, classList);
                foreach (string enumerator in enumKey.GetSubKeyNames())
                {
                    if (ToolsDeviceManager.IsContains(enumerator))
                        continue;
                    using (RegistryKey enumeratorKey = enumKey.OpenSubKey(enumerator))
                    {
                        foreach (string deviceId in enumeratorKey.GetSubKeyNames())
                        {
                            using (RegistryKey deviceIdKey = enumeratorKey.OpenSubKey(deviceId))
                            {
                                foreach (string instance in deviceIdKey.GetSubKeyNames())
                                {
                                    using (RegistryKey instanceKey = deviceIdKey.OpenSubKey(instance))
                                    {
                                        Device device = CreateDevice(instanceKey, enumerator + "\\" + deviceId + "\\" + instance);
                                        if (device == null)
                                            continue;
                                        device.IsPlug = present.Contains(device.HardwareId.ToUpper());
                                        Category category = Category.Create(instanceKey);
                                        if (classList.ContainsKey(category.Guid))
                                            category = classList[category.Guid];
                                        else
                                            classList.Add(category.Guid, category);
                                        device.Category = category;
                                        category.Devices.Add(device);
                                        deviceCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return new DetectDeviceFinishEventArgs(deviceCount, classList);
        }

        /// <summary>
        /// The device of an instance key, or null for one without a hardware ID.
        /// </summary>
        private static Device CreateDevice(RegistryKey key, string location)
        {
            Device device = new Device();
            device.HardwareIdArray = RegistryKeyHelper.GetMultiString(key, "HardwareID");
            if (string.IsNullOrEmpty(device.HardwareId))
                return null;
            device.CompatibleIds = RegistryKeyHelper.GetMultiString(key, "CompatibleIDs");
            device.Desc = RegistryKeyHelper.GetStringDescriptionPart(key, "DeviceDesc");
            device.FriendlyName = RegistryKeyHelper.GetStringDescriptionPart(key, "FriendlyName");
            device.Mfg = RegistryKeyHelper.GetStringDescriptionPart(key, "Mfg");
            device.ParentIdPrefix = RegistryKeyHelper.GetString(key, "ParentIdPrefix");
            device.Service = RegistryKeyHelper.GetString(key, "Service");
            device.DriverKey = RegistryKeyHelper.GetString(key, "Driver");
            device.LocationInfomation = RegistryKeyHelper.GetString(key, "LocationInformation");
            device.LocationOfReg = location;
            if (!string.IsNullOrEmpty(device.DriverKey))
                device.Driver = ReadDriver(device.DriverKey);
            return device;
        }

        /// <summary>
        /// The installed driver that Control\Class\driverKey describes, a NoPerssionDriver when the key may not
        /// be read, or null without the key.
        /// </summary>
        private static InstalledDriver ReadDriver(string driverKey)
        {
            RegistryKey key;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(CLASS_KEY + driverKey);
            }
            catch (SecurityException)
            {
                return new NoPerssionDriver();
            }
            if (key == null)
                return null;
            using (key)
            {
                InstalledDriver driver = new InstalledDriver();
                // DriverDate is written as month-day-year, as "6-21-2006".
                driver.DateString = key.GetValue("DriverDate") as string;
                DateTime date;
                if (DateTime.TryParseExact(driver.DateString, new string[] { "M-d-yyyy", "M/d/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    driver.Date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
                    driver.DateYMD = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                driver.Desc = RegistryKeyHelper.GetStringDescriptionPart(key, "DriverDesc");
                driver.Version = RegistryKeyHelper.GetString(key, "DriverVersion");
                driver.InfPath = RegistryKeyHelper.GetString(key, "InfPath");
                driver.InfSection = RegistryKeyHelper.GetString(key, "InfSection");
                driver.MatchingDeviceId = RegistryKeyHelper.GetString(key, "MatchingDeviceId");
                driver.ProviderName = RegistryKeyHelper.GetString(key, "ProviderName");
                return driver;
            }
        }
    }
}
