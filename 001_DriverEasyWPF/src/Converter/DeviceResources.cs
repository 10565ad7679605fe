/*
 * Reads the hardware resource descriptors of one device (memory, I/O, DMA or IRQ) through SetupAPI
 * and the configuration manager. The whole enumeration lives in static fields, so only one session
 * can run at a time. OpenResources finds the device by class name and index, takes its first
 * logical configuration and stops on the first descriptor of the requested type. Each
 * ExtractResourceInfo call copies the current descriptor into the unmanaged buffer FBufForRes,
 * returns its size and moves to the next descriptor of the same type. CloseResources releases the
 * buffer, any descriptor handle and the device list, and must run before OpenResources can succeed
 * again.
 */
using System;
using System.Runtime.InteropServices;

namespace DriverEasyWPF.Converter
{
    public class DeviceResources
    {
        /// <summary>
        /// Byte sizes of the descriptor headers. Each one equals the summed field sizes of the
        /// matching nested *_DES class; for example, IRQ_DES has five uint fields, and 5 × 4 = 20.
        /// </summary>
        public const int sizIO_HEADER = 28;
        public const int sizDMA_HEADER = 16;
        public const int sizIRQ_HEADER = 20;
        public const int sizMEM_HEADER = 32;

        [DllImport("setupapi.dll", EntryPoint = "SetupDiClassGuidsFromNameA")]
        private static extern bool SetupDiClassGuidsFromNameA(string className, ref Guid classGuidList, uint classGuidListSize, ref uint requiredSize);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsA")]
        private static extern IntPtr SetupDiGetClassDevsA(ref Guid classGuid, uint enumerator, IntPtr hwndParent, uint flags);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo")]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, DeviceResources.DeviceInfoData deviceInfoData);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList")]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// Configuration manager calls return a CONFIGRET code, which the code compares against the
        /// CR_* constants below; CR_SUCCESS is 0.
        /// </summary>
        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_First_Log_Conf")]
        private static extern uint CM_Get_First_Log_Conf(ref uint logConf, uint devInst, uint flags);

        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Next_Res_Des")]
        private static extern uint CM_Get_Next_Res_Des(ref uint nextResDes, uint currentResDes, uint forResource, uint resourceId, uint flags);

        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Free_Res_Des_Handle")]
        private static extern uint CM_Free_Res_Des_Handle(uint resDes);

        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Res_Des_Data_Size")]
        private static extern uint CM_Get_Res_Des_Data_Size(ref uint size, uint resDes, uint flags);

        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Res_Des_Data")]
        private static extern uint CM_Get_Res_Des_Data(uint resDes, IntPtr buffer, uint bufferLen, uint flags);

        /// <summary>
        /// Resource type codes passed as the forResource argument of CM_Get_Next_Res_Des.
        /// OpenResources looks up descriptors only for these four.
        /// </summary>
        public const int ResType_Mem = 1;
        public const int ResType_IO = 2;
        public const int ResType_DMA = 3;
        public const int ResType_IRQ = 4;
        public const int CR_SUCCESS = 0;
        public const int CR_NO_MORE_LOG_CONF = 14;
        public const int CR_BUFFER_SMALL = 26;
        public const int CR_NO_SUCH_VALUE = 37;
        public const int CR_INVALID_DATA = 31;
        /// <summary>
        /// The flag constants come in mask and value groups, where the first name in each group is
        /// the mask. Example: MD_Flags = 5 gives 5 &amp; fMD_MemoryType = 1, which is fMD_RAM, and
        /// 5 &amp; fMD_Prefetchable = 4, which is fMD_PrefetchAllowed.
        /// </summary>
        public const int fMD_MemoryType = 1;
        public const int fMD_ROM = 0;
        public const int fMD_RAM = 1;
        public const int fMD_32_24 = 2;
        public const int fMD_24 = 0;
        public const int fMD_32 = 2;
        public const int fMD_Prefetchable = 4;
        public const int fMD_PrefetchDisallowed = 0;
        public const int fMD_PrefetchAllowed = 4;
        public const int fMD_Readable = 8;
        public const int fMD_ReadAllowed = 0;
        public const int fMD_ReadDisallowed = 8;
        public const int fMD_CombinedWrite = 16;
        public const int fMD_CombinedWriteDisallowed = 0;
        public const int fMD_CombinedWriteAllowed = 16;
        public const int fIOD_PortType = 1;
        public const int fIOD_Memory = 0;
        public const int fIOD_IO = 1;
        public const int IOA_Local = 255;
        public const int mDD_Width = 3;
        public const int fDD_BYTE = 0;
        public const int fDD_WORD = 1;
        public const int fDD_DWORD = 2;
        public const int mIRQD_Share = 1;
        public const int fIRQD_Exclusive = 0;
        public const int fIRQD_Share = 1;
        public const int mIRQD_Edge_Level = 2;
        public const int fIRQD_Level = 0;
        public const int fIRQD_Edge = 2;
        /// <summary>
        /// Same value as the flags argument 2 passed to SetupDiGetClassDevsA.
        /// </summary>
        private const int DIGCF_PRESENT = 2;
        /// <summary>
        /// Fixed size of each FBufForRes allocation, whatever size the descriptor reports.
        /// </summary>
        private const int ResBufferSize = 1000;
        /// <summary>
        /// Session state shared by the three static methods. isOpen blocks a second OpenResources
        /// until CloseResources clears it.
        /// </summary>
        private static bool isOpen;
        /// <summary>
        /// ExtractResourceInfo overwrites this pointer on every call, so the caller must read the
        /// buffer before the next call.
        /// </summary>
        public static IntPtr FBufForRes;
        private static uint resourceType;
        private static uint logConf;
        private static IntPtr deviceInfoSet;
        private static uint resDes;
        private static uint nextResDes;
        /// <summary>
        /// Set by every failed open that still marks the session open; ExtractResourceInfo then
        /// returns -1 at once.
        /// </summary>
        private static bool noResources;
        private static uint resDataSize;

        /// <summary>
        /// Returns true only when a descriptor of type TypR is found. Failures after the GUID
        /// lookup still set isOpen with noResources, so CloseResources is needed before a retry.
        /// The returns for an already open session or a failed GUID lookup leave the state
        /// untouched.
        /// </summary>
        public static bool OpenResources(uint TypR, string ClassName, int DeviceIndex)
        {
            if (isOpen)
            {
                return false;
            }
            FBufForRes = IntPtr.Zero;
            // An unsupported type is recorded as an open session with no resources rather than
            // refused outright.
            if (TypR != ResType_Mem && TypR != ResType_IO && TypR != ResType_DMA && TypR != ResType_IRQ)
            {
                resourceType = TypR;
                isOpen = true;
                logConf = 0u;
                deviceInfoSet = IntPtr.Zero;
                resDes = 0u;
                nextResDes = 0u;
                noResources = true;
                return false;
            }
            Guid[] array = new Guid[1];
            uint requiredSize = 0u;
            DeviceResources.DeviceInfoData value = new DeviceResources.DeviceInfoData();
            // The first call passes a zero-length list only to learn requiredSize, the number of
            // GUIDs. If that number is zero, the method returns without marking the session open.
            bool flag = SetupDiClassGuidsFromNameA(ClassName, ref array[0], 0u, ref requiredSize);
            if (requiredSize == 0u)
            {
                return false;
            }
            // If the sizing call already succeeded, the one-element array holds the GUID.
            // Otherwise the array is grown to requiredSize and filled. Only array[0] is used
            // below.
            if (!flag)
            {
                array = new Guid[(int)requiredSize];
                flag = SetupDiClassGuidsFromNameA(ClassName, ref array[0], requiredSize, ref requiredSize);
                if (!flag || requiredSize == 0u)
                {
                    return false;
                }
            }
            deviceInfoSet = SetupDiGetClassDevsA(ref array[0], 0u, IntPtr.Zero, 2u);
            // -1 is INVALID_HANDLE_VALUE, the failure result of SetupDiGetClassDevsA.
            if (deviceInfoSet.ToInt64() == -1)
            {
                resourceType = TypR;
                isOpen = true;
                logConf = 0u;
                deviceInfoSet = IntPtr.Zero;
                resDes = 0u;
                nextResDes = 0u;
                noResources = true;
                array = null;
                return false;
            }
            value.Size = 28;
            value.DevInst = 0;
            value.ClassGuid = Guid.Empty;
            value.Reserved = 0uL;
            // DeviceIndex selects a device within the class list. A false result, such as for an
            // index past the end, destroys the list and ends as an empty session.
            flag = SetupDiEnumDeviceInfo(deviceInfoSet, (uint)DeviceIndex, value);
            if (!flag)
            {
                SetupDiDestroyDeviceInfoList(deviceInfoSet);
                resourceType = TypR;
                isOpen = true;
                logConf = 0u;
                deviceInfoSet = IntPtr.Zero;
                resDes = 0u;
                nextResDes = 0u;
                noResources = true;
                array = null;
                return false;
            }
            logConf = 0u;
            resDes = 0u;
            // The configuration is queried with flag 2, and again with flag 3 if that reports
            // CR_NO_MORE_LOG_CONF. Any other failure ends as an empty session.
            uint num = CM_Get_First_Log_Conf(ref logConf, (uint)value.DevInst, 2u);
            if (num == CR_NO_MORE_LOG_CONF)
            {
                num = CM_Get_First_Log_Conf(ref logConf, (uint)value.DevInst, 3u);
            }
            if (num != CR_SUCCESS)
            {
                SetupDiDestroyDeviceInfoList(deviceInfoSet);
                resourceType = TypR;
                isOpen = true;
                logConf = 0u;
                deviceInfoSet = IntPtr.Zero;
                resDes = 0u;
                nextResDes = 0u;
                noResources = true;
                array = null;
                return false;
            }
            // On success, resDes holds the first descriptor of type TypR, and deviceInfoSet stays
            // alive for CloseResources to destroy.
            num = CM_Get_Next_Res_Des(ref resDes, logConf, TypR, 0u, 0u);
            if (num == CR_SUCCESS)
            {
                resourceType = TypR;
                isOpen = true;
                nextResDes = 0u;
                noResources = false;
                array = null;
                return true;
            }
            SetupDiDestroyDeviceInfoList(deviceInfoSet);
            resourceType = TypR;
            isOpen = true;
            logConf = 0u;
            deviceInfoSet = IntPtr.Zero;
            resDes = 0u;
            nextResDes = 0u;
            noResources = true;
            array = null;
            return false;
        }

        /// <summary>
        /// Frees FBufForRes even when no session is open and returns false in that case. Otherwise
        /// it releases the current descriptor handle and the device list and returns true.
        /// </summary>
        public static bool CloseResources()
        {
            if (FBufForRes != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(FBufForRes);
                FBufForRes = IntPtr.Zero;
            }
            if (!isOpen)
            {
                return false;
            }
            isOpen = false;
            resourceType = 0u;
            if (resDes != 0u)
            {
                CM_Free_Res_Des_Handle(resDes);
                resDes = 0u;
            }
            if (deviceInfoSet != IntPtr.Zero)
            {
                SetupDiDestroyDeviceInfoList(deviceInfoSet);
                deviceInfoSet = IntPtr.Zero;
            }
            return true;
        }

        /// <summary>
        /// Returns the byte count of the current descriptor copied into FBufForRes, or a negative
        /// code: -1 empty session, -2 no descriptor left, -3 size query failed, -4 CR_BUFFER_SMALL,
        /// -5 other read failure. Example with two descriptors: the first call returns a size with
        /// NextResExist true, the second returns a size with NextResExist false, and a third
        /// returns -2.
        /// </summary>
        public static int ExtractResourceInfo(ref bool NextResExist)
        {
            uint value = 0u;
            FBufForRes = IntPtr.Zero;
            if (noResources)
            {
                NextResExist = false;
                return -1;
            }
            if (resDes == 0u)
            {
                NextResExist = false;
                return -2;
            }
            uint num = CM_Get_Res_Des_Data_Size(ref value, resDes, 0u);
            if (num != CR_SUCCESS)
            {
                NextResExist = false;
                return -3;
            }
            resDataSize = value;
            FBufForRes = Marshal.AllocHGlobal(ResBufferSize);
            num = CM_Get_Res_Des_Data(resDes, FBufForRes, resDataSize, 0u);
            // This return leaves NextResExist as the caller passed it and keeps resDes on the same
            // descriptor.
            if (num == CR_BUFFER_SMALL)
            {
                return -4;
            }
            if (num != CR_SUCCESS)
            {
                NextResExist = false;
                return -5;
            }
            nextResDes = 0u;
            // The next descriptor is looked up before the current handle is freed, because
            // CM_Get_Next_Res_Des needs the current one as its starting point.
            num = CM_Get_Next_Res_Des(ref nextResDes, resDes, resourceType, 0u, 0u);
            if (num == CR_SUCCESS)
            {
                NextResExist = true;
                CM_Free_Res_Des_Handle(resDes);
                resDes = nextResDes;
                nextResDes = 0u;
            }
            else
            {
                NextResExist = false;
                CM_Free_Res_Des_Handle(resDes);
                resDes = 0u;
                nextResDes = 0u;
            }
            return (int)resDataSize;
        }

        // Nested Types
        [StructLayout(LayoutKind.Sequential)]
        public class MEM_RANGE
        {
            public ulong MR_Align;
            public uint MR_nBytes;
            public ulong MR_Min;
            public ulong MR_Max;
            public uint MR_Flags;
            public uint MR_Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class MEM_DES
        {
            /// <summary>
            /// Sequential layout keeps the declared field order; the fields add up to 4 + 4 + 8 + 8
            /// + 4 + 4 = 32 bytes, the value of sizMEM_HEADER.
            /// </summary>
            public uint MD_Count;
            public uint MD_Type;
            public ulong MD_Alloc_Base;
            public ulong MD_Alloc_End;
            public uint MD_Flags;
            public uint MD_Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class IO_RANGE
        {
            public ulong IOR_Align;
            public uint IOR_nPorts;
            public ulong IOR_Min;
            public ulong IOR_Max;
            public uint IOR_RangeFlags;
            public ulong IOR_Alias;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class IO_DES
        {
            public uint IOD_Count;
            public uint IOD_Type;
            public ulong IOD_Alloc_Base;
            public ulong IOD_Alloc_End;
            public uint IOD_DesFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class DMA_RANGE
        {
            public uint DR_Min;
            public uint DR_Max;
            public uint DR_Flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class DMA_DES
        {
            public uint DD_Count;
            public uint DD_Type;
            public uint DD_Flags;
            public uint DD_Alloc_Chan;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class IRQ_RANGE
        {
            public uint IRQR_Min;
            public uint IRQR_Max;
            public uint IRQR_Flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class IRQ_DES
        {
            public uint IRQD_Count;
            public uint IRQD_Type;
            public uint IRQD_Flags;
            public uint IRQD_Alloc_Num;
            public uint IRQD_Affinity;
        }

        [StructLayout(LayoutKind.Sequential)]
        private class DeviceInfoData
        {
            /// <summary>
            /// Filled by SetupDiEnumDeviceInfo; OpenResources passes its DevInst to
            /// CM_Get_First_Log_Conf.
            /// </summary>
            public int Size;
            public Guid ClassGuid;
            public int DevInst;
            public ulong Reserved;
        }
    }
}
