/*
 * Static helpers over the Windows device-installation APIs and the registry: Rescan asks Plug and
 * Play to re-enumerate from the root, Remove and PresentDeviceId walk a SetupAPI device
 * information set reading each device's hardware ID, and GetClassIcon loads a setup class icon.
 * GetDeviceTree walks HKLM\System\CurrentControlSet\Enum three levels deep (enumerator, device,
 * instance), follows each instance's Driver value into Control\Class, and groups the resulting
 * ToolsDriver objects into one ToolsCategory per class GUID. Remove and PresentDeviceId free their
 * 1024-byte buffer and destroy the device information set before returning.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ServiceProcess;
using Belrario.Driver.Core.Domain;
using WinDDK = Belrario.Driver.Core.Domain.WinDDK;
using Microsoft.Win32;

namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// 提供对设备的管理
    /// </summary>
    public static class ToolsDeviceManager
    {
        /// <summary>
        /// Scan For Device Hardware Changes
        /// </summary>
        public static void Rescan()
        {
            int res = 0;
            // A null device ID locates the root devnode; any non-zero CONFIGRET counts as failure.
            if (WinDDK.CM_Locate_DevNodeA(ref res, null, 0) != 0)
                throw new InvalidOperationException("Obtains a device instance handle failed.");
            // Re-enumerating the root asks Plug and Play to scan the whole tree for hardware
            // changes.
            if (WinDDK.CM_Reenumerate_DevNode(res, 0) != 0)
                throw new InvalidOperationException("Enumerates the devices failed.");
        }

        /// <summary>
        /// 移除一个prersent但不是Plug and Play状态的设备
        /// </summary>
        public static bool Remove(string hardwareId)
        {
            bool ret = false;
            // All classes without the Present flag, so devices not attached now are enumerated
            // too.
            IntPtr info = WinDDK.SetupDiGetClassDevs(IntPtr.Zero, null, IntPtr.Zero, WinDDK.SetupDigcf.AllClasses);//所有设备
            if (info == WinDDK.INVALID_HANDLE_VALUE)
            {
                return ret;
            }
            
            IntPtr buffer = Marshal.AllocHGlobal(1024);

            bool bResult = true;
            uint uiNumberOfDevice = 0;
            SP_DEVINFO_DATA infoData = new SP_DEVINFO_DATA();
            // Walks indices from 0 until SetupDiEnumDeviceInfo returns false past the last device;
            // on a match the loop breaks with bResult still true and infoData describing that
            // device.
            while (bResult)
            {
                infoData = new SP_DEVINFO_DATA();
                infoData.cbSize = (uint)Marshal.SizeOf(infoData);
                if (bResult = WinDDK.SetupDiEnumDeviceInfo(info, uiNumberOfDevice, ref infoData))
                {
                    string strHardwareId="";

                    uint requiredSize;
                    uint registryDataType;
                    //获取设备的ID
                    if (WinDDK.SetupDiGetDeviceRegistryProperty(
                        info, ref infoData, WinDDK.SpdrpFlags.HardwareId, out registryDataType, buffer, 1024, out requiredSize))
                    {
                        // The hardware ID property is a multi-string, and reading it as one string
                        // keeps only the first ID; a property larger than 1024 bytes fails the
                        // read and leaves the device unmatched.
                        strHardwareId = Marshal.PtrToStringAuto(buffer);
                    }

                    // Compared case-insensitively under the current culture.
                    if (!string.IsNullOrEmpty(strHardwareId) && strHardwareId.Equals(hardwareId, StringComparison.CurrentCultureIgnoreCase))
                        break;
                }
                uiNumberOfDevice++;
            }
            // bResult is true only after a break on a match; a completed walk ends with it false.
            if (bResult)//find the device
            {
                // Runs the class installer's remove function on the matched device; only its
                // success makes the method return true.
                if (WinDDK.SetupDiCallClassInstaller(WinDDK.InstallFunction.RemoveDevice, info, ref infoData))
                {
                    ret = true;
                }
            }
            Marshal.FreeHGlobal(buffer);
            WinDDK.SetupDiDestroyDeviceInfoList(info);
            return ret;
        }

        public static Icon GetClassIcon(string classGuid)
        {
            Icon icon = null;
            // Any failure, including a classGuid that is not a valid GUID string, is swallowed and
            // yields null.
            try
            {
                WIN_GUID guid = WIN_GUID.WinGuidFromGuid(new Guid(classGuid));
                IntPtr largeIcon;
                IntPtr smallIcon;
                if (WinDDK.SetupDiLoadClassIcon(ref guid, out largeIcon, out smallIcon))
                {
                    // Only the large icon is used.
                    icon = WinDDK.ToOwnedIcon(largeIcon);
                }
            }
            catch (Exception)
            {
            }
            return icon;
        }

        #region present device
        /// <summary>
        /// Shared static field, replaced by a fresh list on each read of PresentDeviceId.
        /// </summary>
        static IList<string> ilist = null;
        public static IList<string> PresentDeviceId
        {
            get
            {
                // Every read queries the system again, costing a full device enumeration each
                // time.
                ilist = new List<string>();
                // Present limits the set to devices attached now, unlike the all-device set used
                // by Remove.
                IntPtr info = WinDDK.SetupDiGetClassDevs(IntPtr.Zero, null, IntPtr.Zero, WinDDK.SetupDigcf.AllClasses| WinDDK.SetupDigcf.Present);//当前所有设备
                if (info == WinDDK.INVALID_HANDLE_VALUE)
                {
                    throw new InvalidOperationException("fail to get device information set.");
                }

                IntPtr buffer = Marshal.AllocHGlobal(1024);

                bool bResult = true;
                uint uiNumberOfDevice = 0;
                while (bResult)
                {
                    SP_DEVINFO_DATA infoData;
                    infoData = new SP_DEVINFO_DATA();
                    infoData.cbSize = (uint)Marshal.SizeOf(infoData);
                    uint requiredSize;
                    uint registryDataType;
                    // Devices whose hardware ID cannot be read into 1024 bytes are skipped while
                    // the index still advances; only the first ID of each device is recorded.
                    if ((bResult = WinDDK.SetupDiEnumDeviceInfo(info, uiNumberOfDevice, ref infoData)) &&
                        //获取设备的ID
                        WinDDK.SetupDiGetDeviceRegistryProperty(info, ref infoData, WinDDK.SpdrpFlags.HardwareId,
                        out registryDataType, buffer, 1024, out requiredSize))
                    {
                        string strHardwareId = Marshal.PtrToStringAuto(buffer);
                        // Upper-cased so callers can compare IDs regardless of case.
                        ilist.Add(strHardwareId.ToUpper());
                    }
                    uiNumberOfDevice++;
                }
                Marshal.FreeHGlobal(buffer);
                WinDDK.SetupDiDestroyDeviceInfoList(info);

                return ilist;
            }
        }
        #endregion

        #region Device Tree
        /// <summary>
        /// Enumerator keys under Enum that GetDeviceTree skips entirely.
        /// </summary>
        private static readonly string[] deviceClass =
            new string[] { "Root", "SW", "ISAPNP", "HTREE", "STORAGE" };

        internal static bool IsContains(string s)
        {
            foreach (string c in deviceClass)
            {
                // Exact, case-insensitive name match: "root" is skipped, while "PCI" or "USB" is
                // walked.
                if (s.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        public static IList<ToolsCategory> GetDeviceTree()
        {
            // Keyed by class GUID, so devices sharing a class land in the same category.
            Dictionary<string, ToolsCategory> dic = new Dictionary<string, ToolsCategory>();
            //查找每个DeviceID
            RegistryKey enumKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Enum");
            foreach (string enumsubKey in enumKey.GetSubKeyNames())
            {
                if (IsContains(enumsubKey))
                    continue;
                RegistryKey enumsubKeyKey = enumKey.OpenSubKey(enumsubKey);

                foreach (string subKey in enumsubKeyKey.GetSubKeyNames())
                {
                    RegistryKey subKeyKey = enumsubKeyKey.OpenSubKey(subKey);
                    foreach (string insKey in subKeyKey.GetSubKeyNames())
                    {
                        RegistryKey insKeyKey = subKeyKey.OpenSubKey(insKey);
                        AddDevice(dic, insKeyKey);
                        insKeyKey.Close();
                    }
                    subKeyKey.Close();
                }
                enumsubKeyKey.Close();

            }
            enumKey.Close();
            
            List<ToolsCategory> tmp = new List<ToolsCategory>();
            tmp.AddRange(dic.Values);
            // Categories come out in dictionary order, not sorted.
            return tmp;
        }

        private static void AddDevice(Dictionary<string, ToolsCategory> dic, RegistryKey insKeyKey)
        {
            string driver = RegistryKeyHelper.GetString(insKeyKey, "Driver");
            // Only instances with a Driver value, a relative path such as {class GUID}\0001 under
            // Control\Class, have an installed driver to report.
            if (!string.IsNullOrEmpty(driver))
            {
                string[] hardwareIds = RegistryKeyHelper.GetMultiString(insKeyKey, "HardwareID");
                string classGuid = RegistryKeyHelper.GetString(insKeyKey, "ClassGUID");
                // A key this process may not read raises SecurityException, which drops only this
                // device while the walk goes on.
                try
                {
                    RegistryKey driverKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Control\\Class\\" + driver);
                    if (driverKey == null)
                        return;

                    // Driver keys without MatchingDeviceId are skipped, as are drivers whose INF
                    // file no longer exists.
                    if (driverKey.GetValue("MatchingDeviceId") != null)
                    {
                        ToolsDriver toolsDriver = new ToolsDriver(driverKey);
                        if (toolsDriver.InfFileObj.Exists())
                        {
                            ToolsCategory category = null;
                            if (dic.ContainsKey(classGuid))
                            {
                                category = dic[classGuid];
                            }
                            else
                            {
                                // Created on the first device seen for a GUID and reused for later
                                // devices of that class.
                                category = ToolsCategory.Create(classGuid);
                                dic.Add(classGuid, category);
                            }

                            // Category and hardware IDs are assigned before ExistSameDriver runs,
                            // and a driver it reports as already present is dropped.
                            toolsDriver.Category = category;
                            toolsDriver.DeviceHardwareId = hardwareIds;
                            if (!category.ExistSameDriver(toolsDriver))
                                category.DriverList.Add(toolsDriver);
                        }
                    }
                    driverKey.Close();
                }
                catch (System.Security.SecurityException)
                {
                }
            }
        }
        #endregion
    }
}
