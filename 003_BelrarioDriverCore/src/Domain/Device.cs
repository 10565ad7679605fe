using System;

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
