using System;
using Microsoft.Win32;

namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// A device found on this machine, with its IDs, its installed driver and the new driver offered for it.
    /// </summary>
    public class Device
    {
        public string[] CompatibleIds;
        public string[] HardwareIdArray;
        public string Desc;
        public string FriendlyName;
        public string Mfg;
        public string ParentIdPrefix;
        public string Service;
        public string DriverKey;
        public string LocationOfReg;
        public string LocationInfomation;
        public bool IsPlug;
        public bool IsIgnore;
        public Category Category;
        public Driver Driver;
        public NtordeVik NtordeVik;
        public bool IsFirstItem;

        /// <summary>
        /// The first, most specific hardware ID, or an empty string.
        /// </summary>
        public string HardwareId
        {
            get { return (HardwareIdArray != null && HardwareIdArray.Length > 0) ? HardwareIdArray[0] : string.Empty; }
        }

        public bool IsUnpluged
        {
            get { return !IsPlug; }
        }

        /// <summary>
        /// Whether the device's driver can be rolled back; set by whoever asked can_rollback.
        /// </summary>
        public bool Can_Rollback { get; set; }

        /// <summary>
        /// The name to show: the friendly name, or the description when there is none.
        /// </summary>
        public string GetReadableName()
        {
            return string.IsNullOrEmpty(FriendlyName) ? Desc : FriendlyName;
        }

        /// <summary>
        /// GetReadableName as a property, for the views: a binding reads properties, not fields or methods.
        /// </summary>
        public string ReadableName
        {
            get { return GetReadableName(); }
        }

        /// <summary>
        /// True when Windows keeps the previous driver of the device (its instance ID, as in LocationOfReg): a key
        /// under Software\Microsoft\Windows\CurrentVersion\Reinstall whose DeviceInstanceIds names the device.
        /// </summary>
        public static bool can_rollback(string locationOfReg)
        {
            using (RegistryKey reinstall = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Reinstall"))
            {
                if (reinstall == null) return false;
                foreach (string name in reinstall.GetSubKeyNames())
                {
                    using (RegistryKey backup = reinstall.OpenSubKey(name))
                    {
                        if (Contains(backup.GetValue("DeviceInstanceIds") as string[], locationOfReg)) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the ID is one of the device's hardware or compatible IDs, in any case.
        /// </summary>
        public bool IsCompatible(string id)
        {
            return Contains(HardwareIdArray, id) || Contains(CompatibleIds, id);
        }

        private static bool Contains(string[] ids, string id)
        {
            if (ids == null) return false;
            foreach (string current in ids)
            {
                if (string.Equals(current, id, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }
    }
}
