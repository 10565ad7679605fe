using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// Calls into setupapi, cfgmgr32 and newdev: the device list, driver install and uninstall.
    /// </summary>
    public static class WinDDK
    {
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [Flags]
        public enum SetupDigcf : uint
        {
            Present = 0x2,
            AllClasses = 0x4
        }

        public enum SpdrpFlags : uint
        {
            HardwareId = 0x1
        }

        public enum InstallFunction : uint
        {
            RemoveDevice = 0x5
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SetupDiGetClassDevs(IntPtr classGuid, string enumerator, IntPtr hwndParent, SetupDigcf flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, SpdrpFlags property,
            out uint propertyRegDataType, IntPtr propertyBuffer, uint propertyBufferSize, out uint requiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiCallClassInstaller(InstallFunction installFunction, IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiLoadClassIcon(ref WIN_GUID classGuid, out IntPtr largeIcon, out IntPtr miniIconIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// A copy of an icon that a setup API loaded, which owns its own handle; the loaded handle is
        /// destroyed, since Icon.FromHandle does not take ownership of it.
        /// </summary>
        public static Icon ToOwnedIcon(IntPtr iconHandle)
        {
            Icon icon;
            using (Icon wrapper = Icon.FromHandle(iconHandle))
            {
                icon = (Icon)wrapper.Clone();
            }
            DestroyIcon(iconHandle);
            return icon;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupCopyOEMInf(string sourceInfFileName, string oemSourceMediaLocation, OemSourceMediaType oemSourceMediaType,
            OemCopyStyle copyStyle, StringBuilder destinationInfFileName, int destinationInfFileNameSize, IntPtr requiredSize, StringBuilder destinationInfFileNameComponent);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupUninstallOEMInf(string infFileName, UninstallOEMInf flags, IntPtr reserved);

        [DllImport("newdev.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool UpdateDriverForPlugAndPlayDevices(IntPtr hwndParent, string hardwareId, string fullInfPath,
            UpdateDriverInstallFlag installFlags, out bool rebootRequired);

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Ansi)]
        public static extern int CM_Locate_DevNodeA(ref int devInst, string deviceId, int flags);

        [DllImport("cfgmgr32.dll")]
        public static extern int CM_Reenumerate_DevNode(int devInst, int flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern IntPtr SetupDiCreateDeviceInfoList(IntPtr classGuid, IntPtr hwndParent);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetupDiOpenDeviceInfo(IntPtr deviceInfoSet, string deviceInstanceId, IntPtr hwndParent, uint openFlags, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("newdev.dll", SetLastError = true)]
        private static extern bool DiRollbackDriver(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, IntPtr hwndParent, uint flags, out bool needReboot);

        private const uint ROLLBACK_FLAG_NO_UI = 0x1;

        /// <summary>
        /// Puts back the previous driver of the device with this instance ID. Returns 0 on success, else the
        /// Win32 error: 259 (ERROR_NO_MORE_ITEMS) when Windows keeps no previous driver.
        /// </summary>
        public static int RollBackDriver(string deviceInstanceId, out bool needRestart)
        {
            needRestart = false;
            IntPtr info = SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
            if (info == INVALID_HANDLE_VALUE)
                return Marshal.GetLastWin32Error();
            try
            {
                SP_DEVINFO_DATA infoData = new SP_DEVINFO_DATA();
                infoData.cbSize = (uint)Marshal.SizeOf(infoData);
                if (!SetupDiOpenDeviceInfo(info, deviceInstanceId, IntPtr.Zero, 0, ref infoData)
                    || !DiRollbackDriver(info, ref infoData, IntPtr.Zero, ROLLBACK_FLAG_NO_UI, out needRestart))
                    return Marshal.GetLastWin32Error();
                return 0;
            }
            finally
            {
                SetupDiDestroyDeviceInfoList(info);
            }
        }

        /// <summary>
        /// The system's text for a Win32 error code.
        /// </summary>
        public static string GetErrorMessage(int errorCode)
        {
            return new Win32Exception(errorCode).Message;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVINFO_DATA
    {
        public uint cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    public struct WIN_GUID
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;

        public static WIN_GUID WinGuidFromGuid(Guid guid)
        {
            byte[] bytes = guid.ToByteArray();
            WIN_GUID winGuid = new WIN_GUID();
            winGuid.Data1 = BitConverter.ToUInt32(bytes, 0);
            winGuid.Data2 = BitConverter.ToUInt16(bytes, 4);
            winGuid.Data3 = BitConverter.ToUInt16(bytes, 6);
            winGuid.Data4 = new byte[8];
            Array.Copy(bytes, 8, winGuid.Data4, 0, 8);
            return winGuid;
        }
    }

    [Flags]
    public enum UpdateDriverInstallFlag : uint
    {
        INSTALLFLAG_FORCE = 0x1
    }

    public enum OemSourceMediaType : uint
    {
        SPOST_PATH = 1
    }

    [Flags]
    public enum OemCopyStyle : uint
    {
        SP_COPY_NEWER = 0x4
    }

    [Flags]
    public enum UninstallOEMInf : uint
    {
        SUOI_FORCEDELETE = 0x1
    }
}
