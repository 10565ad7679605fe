/*
 * Takes a one-time WMI snapshot of Win32_PnPEntity, turning every property into a string where
 * "Error" marks a failed read, and answers whether a device found through the registry is present,
 * working, or reports code 10. InitDeviceList fills the shared static list through GetDevices only
 * once. Each query method then builds its own static dictionary from that list on first use, keyed
 * by the lowercased DeviceId. It matches the caller's lowercased LocationOfReg against that
 * dictionary. Nothing refreshes the snapshot: new hardware shows up only after the list and the
 * dictionaries are set back to null through their setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Scan
{
public class PnPEntityManager
    {
        /// <summary>
        /// Equals the "Error" marker that the Get*Value helpers return on a failed read, so
        /// comparing DeviceId against it drops entries whose DeviceID could not be read.
        /// </summary>
        public static readonly string NO_FOUND = "Error";
        /// <summary>
        /// Compared as a string with ConfigManagerErrorCode as GetUInt32Value formats it, so a
        /// stored "0" matches while "Error" or "10" does not.
        /// </summary>
        public static readonly string DEVICE_IS_WORKING = "0";
        /// <summary>
        /// A device counts as not unplugged when its ConfigManagerErrorCode string is in this
        /// array, which holds only "10".
        /// </summary>
        public static readonly string[] NOT_UN_PLUGGED = new string[] { "10" };

        /// <summary>
        /// Snapshot shared by every lookup; null means WMI has not been queried yet.
        /// </summary>
        private static List<PnPEntityDevice> myPnpEntityDeviceList;

        /// <summary>
        /// Every listed device keyed by lowercased DeviceId, built only by GetPnPEntityDevice; on a
        /// case-insensitive duplicate the first entry wins.
        /// </summary>
        private static Dictionary<String, PnPEntityDevice> allDeviceDic;

        /// <summary>
        /// Devices whose code is "0". Both IsTheDevicePlugin overloads share it, so whichever
        /// overload runs first builds it.
        /// </summary>
        private static Dictionary<String, PnPEntityDevice> workingDeviceDic;
        /// <summary>
        /// Devices whose code is in NOT_UN_PLUGGED, built only by IsTheDeviceNotUnplugged.
        /// </summary>
        private static Dictionary<String, PnPEntityDevice> notUnpluggedDic;

        /// <summary>
        /// Setting this to null makes the next lookup query WMI again, but dictionaries that are
        /// already built keep their old entries until they are also set to null.
        /// </summary>
        public static List<PnPEntityDevice> pnpEntityDeviceList
        {
            get
            {
                return myPnpEntityDeviceList;
            }
            set
            {
                myPnpEntityDeviceList = value;
            }
        }
        public static Dictionary<String, PnPEntityDevice> pnpEntityAllDeviceDic
        {
            get
            {
                return allDeviceDic;
            }
            set
            {
                allDeviceDic = value;
            }
        }
        public static Dictionary<String, PnPEntityDevice> pnpEntityWorkingDeviceDic
        {
            get
            {
                return workingDeviceDic;
            }
            set
            {
                workingDeviceDic = value;
            }
        }
        public static Dictionary<String, PnPEntityDevice> pnpEntityDeviceNotUnpluggedDic
        {
            get
            {
                return notUnpluggedDic;
            }
            set
            {
                notUnpluggedDic = value;
            }
        }
        /// <summary>
        /// Queries only while the list is null. GetDevices returns an empty list rather than null
        /// when the query fails, so a failed query is not retried.
        /// </summary>
        public static void InitDeviceList()
        {
            if (pnpEntityDeviceList == null)
            {
                pnpEntityDeviceList = GetDevices();
            }
        }

        /// <summary>
        /// Lowercasing leaves numeric codes unchanged, so "10" returns true and "0" or "Error"
        /// return false.
        /// </summary>
        public static bool IsNotUnplugged(String code)
        {
            if (NOT_UN_PLUGGED.Contains(code.ToLower()))
            {
                return true;
            }
            return false;
        }
        public static PnPEntityDevice GetPnPEntityDevice(Device curDevice)
        {
            String locationOfReg = curDevice.LocationOfReg;
            // A null or empty LocationOfReg returns null before any WMI query is made.
            if (String.IsNullOrEmpty(locationOfReg))
                return null;
            InitDeviceList();
            // Built once from the snapshot and reused by later calls.
            if (pnpEntityAllDeviceDic == null)
            {
                pnpEntityAllDeviceDic = new Dictionary<String, PnPEntityDevice>();
                foreach (var pnpDevice in pnpEntityDeviceList)
                {
                    string pnpDeviceID = pnpDevice.DeviceId.ToLower();

                    if (!pnpEntityAllDeviceDic.ContainsKey(pnpDeviceID))
                    {
                        pnpEntityAllDeviceDic.Add(pnpDeviceID, pnpDevice);
                    }
                }
            }
            // Both sides are lowercased, so the match ignores case: "ABC\1" finds a device stored
            // as "abc\1". The whole string must match, not a prefix.
            String tmpLocationOfReg = locationOfReg.ToLower();
            if (pnpEntityAllDeviceDic.ContainsKey(tmpLocationOfReg))
            {
                return pnpEntityAllDeviceDic[tmpLocationOfReg];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// according the status be related ConfigManagerErrorCode to judge the device is pluggin.
        /// ConfigManagerErrorCode=0:The device is the best configuration for use by Windows. It is working right.
        /// </summary>
        /// <param name="devicePath"></param>
        /// <returns></returns>
        public static Boolean IsTheDevicePlugin(String devicePath)
        {
            InitDeviceList();
            if (pnpEntityWorkingDeviceDic == null)
            {
                pnpEntityWorkingDeviceDic = new Dictionary<String, PnPEntityDevice>();
                foreach (var pnpDevice in pnpEntityDeviceList)
                {
                    string pnpDeviceID = pnpDevice.DeviceId.ToLower();

                    // Entries whose DeviceId is "Error", and any code other than "0" (including
                    // "Error" from a failed read), are left out, so lookups for them answer false.
                    if (!pnpDevice.DeviceId.Equals(NO_FOUND) && pnpDevice.ConfigManagerErrorCode == DEVICE_IS_WORKING && !pnpEntityWorkingDeviceDic.ContainsKey(pnpDeviceID))
                    {
                        pnpEntityWorkingDeviceDic.Add(pnpDeviceID, pnpDevice);
                    }
                }
            }

            // The whole devicePath is matched against DeviceId, ignoring case.
            if (pnpEntityWorkingDeviceDic.ContainsKey(devicePath.ToLower()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// according the status be related ConfigManagerErrorCode to judge the device is pluggin.
        /// ConfigManagerErrorCode=0:The device is the best configuration for use by Windows. It is working right.
        /// </summary>
        /// <param name="curDevice"></param>
        /// <returns></returns>
        public static Boolean IsTheDevicePlugin(Device curDevice)
        {
            String locationOfReg = curDevice.LocationOfReg;
            // A device without a registry location counts as not plugged in, and no query is made.
            if (String.IsNullOrEmpty(locationOfReg))
                return false;
            InitDeviceList();
            if (pnpEntityWorkingDeviceDic == null)
            {
                pnpEntityWorkingDeviceDic = new Dictionary<String, PnPEntityDevice>();
                foreach (var pnpDevice in pnpEntityDeviceList)
                {
                    string pnpDeviceID = pnpDevice.DeviceId.ToLower();

                    // Same filter as the string overload, only in a different order, so both
                    // overloads give the same answer for the same key.
                    if (!pnpDevice.DeviceId.Equals(NO_FOUND) && !pnpEntityWorkingDeviceDic.ContainsKey(pnpDeviceID) && pnpDevice.ConfigManagerErrorCode == DEVICE_IS_WORKING)
                    {
                        pnpEntityWorkingDeviceDic.Add(pnpDeviceID, pnpDevice);
                    }
                }
            }
            String tmpLocationOfReg = locationOfReg.ToLower();
            if (pnpEntityWorkingDeviceDic.ContainsKey(tmpLocationOfReg))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static Boolean IsTheDeviceNotUnplugged(Device curDevice)
        {
            String locationOfReg = curDevice.LocationOfReg;
            if (String.IsNullOrEmpty(locationOfReg))
                return false;
            InitDeviceList();
            if (pnpEntityDeviceNotUnpluggedDic == null)
            {
                pnpEntityDeviceNotUnpluggedDic = new Dictionary<String, PnPEntityDevice>();
                foreach (var pnpDevice in pnpEntityDeviceList)
                {
                    string pnpDeviceID = pnpDevice.DeviceId.ToLower();

                    // Contains compares exactly, without the lowercasing that IsNotUnplugged
                    // applies; for numeric codes the result is the same.
                    if (!pnpDevice.DeviceId.Equals(NO_FOUND) && !pnpEntityDeviceNotUnpluggedDic.ContainsKey(pnpDeviceID) && NOT_UN_PLUGGED.Contains(pnpDevice.ConfigManagerErrorCode))
                    {
                        pnpEntityDeviceNotUnpluggedDic.Add(pnpDeviceID, pnpDevice);
                    }
                }
            }
            String tmpLocationOfReg = locationOfReg.ToLower();
            if (pnpEntityDeviceNotUnpluggedDic.ContainsKey(tmpLocationOfReg))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Each WMI row becomes one PnPEntityDevice with every property stored as a string. Num is
        /// the 1-based position in the result, so the third row gets "3".
        /// </summary>
        public static List<PnPEntityDevice> GetDevices()
        {
            List<PnPEntityDevice> pnpDeviceList = new List<PnPEntityDevice>();
            // On any exception, the devices read before the failure are kept and returned. A
            // failure before the first row gives an empty list.
            try
            {
                ManagementObjectSearcher search = new ManagementObjectSearcher("Select * from Win32_PnPEntity");
                int i = 0;
                foreach (ManagementObject queryObj in search.Get())
                {
                    i++;
                    PnPEntityDevice device = new PnPEntityDevice();
                    device.Num = i.ToString();
                    device.Name = GetValue(queryObj, "Name");
                    device.IsPresent = GetValue(queryObj, "Present");
                    device.Status = GetValue(queryObj, "Status");
                    device.StatusInfo = GetUInt16Value(queryObj, "StatusInfo");
                    device.Description = GetValue(queryObj, "Description");
                    device.InstallDate = GetDateTimeValue(queryObj, "InstallDate");
                    device.Avaibability = GetUInt16Value(queryObj, "Availability");
                    device.Caption = GetValue(queryObj, "Caption");
                    device.ClassGuid = GetValue(queryObj, "ClassGuid");
                    // The lowercased form of this value keys all three dictionaries.
                    device.DeviceId = GetValue(queryObj, "DeviceID");
                    device.CreationClassName = GetValue(queryObj, "CreationClassName");
                    device.ErrorCleared = GetValue(queryObj, "ErrorCleared");
                    device.ErrorDescription = GetValue(queryObj, "ErrorDescription");
                    device.LastErrorCode = GetUInt32Value(queryObj, "LastErrorCode");
                    device.Manufacturer = GetValue(queryObj, "Manufacturer");
                    device.PNPClass = GetValue(queryObj, "PNPClass");
                    device.PNPDeviceId = GetValue(queryObj, "PNPDeviceID");
                    device.PowerManagementSupported = GetValue(queryObj, "PowerManagementSupported");
                    device.Service = GetValue(queryObj, "Service");
                    device.SystemCreationClassName = GetValue(queryObj, "SystemCreationClassName");
                    device.SystemName = GetValue(queryObj, "SystemName");
                    device.PowerManagementCapabilities = GetStringArrayValue(queryObj, "PowerManagementCapabilities", ",");
                    device.HardwareId = GetStringArrayValue(queryObj, "HardwareID", ",");
                    device.CompatibleId = GetStringArrayValue(queryObj, "CompatibleID", ",");
                    // This string form is what DEVICE_IS_WORKING and NOT_UN_PLUGGED are compared
                    // with.
                    device.ConfigManagerErrorCode = GetUInt32Value(queryObj, "ConfigManagerErrorCode");
                    device.ConfigManagerUserConfig = GetValue(queryObj, "ConfigManagerUserConfig");
                    pnpDeviceList.Add(device);
                }
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
            }
            return pnpDeviceList;
        }
        /// <summary>
        /// DateTime.ToString uses the current culture, so the text depends on the machine's locale.
        /// A value that cannot be converted gives "Error".
        /// </summary>
        public static String GetDateTimeValue(ManagementObject queryObj, String keyName)
        {
            String value = String.Empty;
            try
            {
                value = Convert.ToDateTime(queryObj[keyName]).ToString();
            }
            catch (Exception)
            {
                value = "Error";
            }
            return value;
        }

        /// <summary>
        /// The direct cast handles string properties. A non-string value makes the cast throw and
        /// falls back to ToString, so a boolean Present becomes "True". A property the object lacks
        /// makes both attempts throw and gives "Error". A null property casts to null without
        /// throwing, so the result can be null.
        /// </summary>
        public static String GetValue(ManagementObject queryObj, String keyName)
        {
            String value = String.Empty;
            try
            {
                value = (String)queryObj[keyName];
            }
            catch (Exception)
            {
                try
                {
                    value = queryObj[keyName].ToString();
                }
                catch (Exception)
                {
                    value = "Error";
                }
            }
            return value;
        }
        /// <summary>
        /// Joins the array with flag: {"A","B"} with "," gives "A,B". A null or non-string-array
        /// value throws and gives "Error".
        /// </summary>
        public static String GetStringArrayValue(ManagementObject queryObj, String keyName, String flag)
        {
            String value = String.Empty;
            try
            {
                value = String.Join(flag, (String[])queryObj[keyName]);
            }
            catch (Exception)
            {
                value = "Error";
            }
            return value;
        }
        /// <summary>
        /// Convert.ToUInt32 turns a null property into 0 instead of throwing, so a missing value
        /// reads as "0". A value that cannot be converted gives "Error".
        /// </summary>
        public static String GetUInt32Value(ManagementObject queryObj, String keyName)
        {
            String value = String.Empty;
            try
            {
                value = Convert.ToUInt32(queryObj[keyName]).ToString();
            }
            catch (Exception)
            {
                value = "Error";
            }
            return value;
        }
        /// <summary>
        /// Same pattern for 16-bit values. A value above 65535 overflows and gives "Error".
        /// </summary>
        public static String GetUInt16Value(ManagementObject queryObj, String keyName)
        {
            String value = String.Empty;
            try
            {
                value = Convert.ToUInt16(queryObj[keyName]).ToString();
            }
            catch (Exception)
            {
                value = "Error";
            }
            return value;
        }

        /// <summary>
        /// The newPnPDevice and curPnPDevice are the same status when both are missing, both are pluggin or both are not unplugged
        /// </summary>
        /// <param name="curPnPDevice"></param>
        /// <param name="newPnPDevice"></param>
        /// <returns></returns>
        public static Boolean IsSameStatus(PnPEntityDevice curPnPDevice, PnPEntityDevice newPnPDevice)
        {
            //Windows can't match some device to pnpdevice and that's not our issue
            if (curPnPDevice == null && newPnPDevice == null)
            {
                return true;
            }
            // Exactly one missing device counts as a change in status.
            if (curPnPDevice == null || newPnPDevice == null)
            {
                return false;
            }
            // IsPluggin and IsNotUnplugged are checked on each device. A mixed pair (one plugged
            // in, the other not unplugged) returns false. So does a pair where neither device
            // passes either check, even if both are in the same other state.
            if ((curPnPDevice.IsPluggin() && newPnPDevice.IsPluggin()) || (curPnPDevice.IsNotUnplugged() && newPnPDevice.IsNotUnplugged()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
