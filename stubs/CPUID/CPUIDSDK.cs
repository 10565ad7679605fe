// Stand-in for the vendor's hardware-information SDK (a .NET wrapper over the native
// HardwareInfo64.dll and HardwareInfo.dll), which no part of this project holds. It loads no
// library: Init fails, and every query answers "undefined" (I_UNDEFINED_VALUE, F_UNDEFINED_VALUE,
// an empty string, no modules, adapters or processors). Only the members that CpuidHelper and the
// hardware view models call are here.
namespace DriverEasyWPF.Utils.CPUID
{
    public class CPUIDSDK
    {
        public const int I_UNDEFINED_VALUE = -1;
        public const float F_UNDEFINED_VALUE = -1f;

        public bool CreateInstance()
        {
            return true;
        }

        public void DestroyInstance()
        {
        }

        /// <summary>
        /// Fails: the stand-in has no library to load, so the error codes stay 0.
        /// </summary>
        public bool Init(string dllPath, string dllFileName, uint configFlag, ref int errorCode, ref int extendedErrorCode)
        {
            return false;
        }

        public void Close()
        {
        }

        public void GetDllVersion(ref int version)
        {
        }

        public bool IS_F_DEFINED(float fValue)
        {
            return fValue != F_UNDEFINED_VALUE;
        }

        public bool IS_F_DEFINED(double dValue)
        {
            return dValue != F_UNDEFINED_VALUE;
        }

        public bool IS_I_DEFINED(int iValue)
        {
            return iValue != I_UNDEFINED_VALUE;
        }

        public bool IS_I_DEFINED(uint uValue)
        {
            return (int)uValue != I_UNDEFINED_VALUE;
        }

        public bool IS_I_DEFINED(short sValue)
        {
            return sValue != I_UNDEFINED_VALUE;
        }

        public bool IS_I_DEFINED(ushort usValue)
        {
            return (int)usValue != I_UNDEFINED_VALUE;
        }

        public bool IS_I_DEFINED(sbyte sbValue)
        {
            return sbValue != I_UNDEFINED_VALUE;
        }

        public bool IS_I_DEFINED(byte bValue)
        {
            return (int)bValue != I_UNDEFINED_VALUE;
        }

        public string GetNorthBridgeVendor()
        {
            return string.Empty;
        }

        public string GetNorthBridgeModel()
        {
            return string.Empty;
        }

        public string GetNorthBridgeRevision()
        {
            return string.Empty;
        }

        public string GetSouthBridgeVendor()
        {
            return string.Empty;
        }

        public string GetSouthBridgeModel()
        {
            return string.Empty;
        }

        public string GetSouthBridgeRevision()
        {
            return string.Empty;
        }

        public string GetBIOSVendor()
        {
            return string.Empty;
        }

        public string GetBIOSVersion()
        {
            return string.Empty;
        }

        public string GetBIOSDate()
        {
            return string.Empty;
        }

        public string GetMainboardVendor()
        {
            return string.Empty;
        }

        public string GetMainboardModel()
        {
            return string.Empty;
        }

        public string GetMainboardRevision()
        {
            return string.Empty;
        }

        public string GetMainboardSerialNumber()
        {
            return string.Empty;
        }

        public string GetSystemManufacturer()
        {
            return string.Empty;
        }

        public string GetSystemProductName()
        {
            return string.Empty;
        }

        public string GetSystemVersion()
        {
            return string.Empty;
        }

        public string GetSystemSerialNumber()
        {
            return string.Empty;
        }

        public string GetSystemUUID()
        {
            return string.Empty;
        }

        public void GetMemorySlotsConfig(ref int nbslots, ref int nbusedslots, ref int slotmap, ref int slotmap_l, ref int maxmodulesize)
        {
        }

        public int GetMemoryType()
        {
            return I_UNDEFINED_VALUE;
        }

        public int GetMemorySize()
        {
            return I_UNDEFINED_VALUE;
        }

        public float GetMemoryClockFrequency()
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetMemoryCASLatency()
        {
            return F_UNDEFINED_VALUE;
        }

        public int GetMemoryRAStoCASDelay()
        {
            return I_UNDEFINED_VALUE;
        }

        public int GetMemoryRASPrecharge()
        {
            return I_UNDEFINED_VALUE;
        }

        public int GetMemoryTRAS()
        {
            return I_UNDEFINED_VALUE;
        }

        public int GetMemoryCommandRate()
        {
            return I_UNDEFINED_VALUE;
        }

        public int GetNumberOfSPDModules()
        {
            return 0;
        }

        public int GetSPDModuleType(int spd_index)
        {
            return I_UNDEFINED_VALUE;
        }

        public string GetSPDModuleSerialNumber(int spd_index)
        {
            return string.Empty;
        }

        public int GetSPDModuleSize(int spd_index)
        {
            return I_UNDEFINED_VALUE;
        }

        public string GetSPDModuleManufacturer(int spd_index)
        {
            return string.Empty;
        }

        public string GetSPDModuleSpecification(int spd_index)
        {
            return string.Empty;
        }

        public string GetSPDModulePartNumber(int spd_index)
        {
            return string.Empty;
        }

        public float GetSPDModuleMinTRCD(int spd_index)
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetSPDModuleMinTRP(int spd_index)
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetSPDModuleMinTRAS(int spd_index)
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetSPDModuleMinTRC(int spd_index)
        {
            return F_UNDEFINED_VALUE;
        }

        public int GetSPDModuleNumberOfAMPProfiles(int spd_index, ref int amp_revision)
        {
            return I_UNDEFINED_VALUE;
        }

        public void GetSPDModuleAMPProfileInfos(int spd_index, int profile_index, ref int freq, ref float minCycleTime, ref float CL, ref float profileRCD, ref float profileRAS, ref float profileRP, ref float profileRC)
        {
        }

        public int GetSPDModuleNumberOfXMPProfiles(int spd_index, ref int xmp_revision)
        {
            return I_UNDEFINED_VALUE;
        }

        public void GetSPDModuleXMPProfileInfos(int spd_index, int profile_index, ref float profileRCD, ref float profileRAS, ref float profileRP, ref float nominal_voltage, ref int max_freq, ref float max_CL)
        {
        }

        public int GetSPDModuleXMPProfileNumberOfCL(int spd_index, int profile_index)
        {
            return I_UNDEFINED_VALUE;
        }

        public void GetSPDModuleXMPProfileCLInfos(int spd_index, int profile_index, int cl_index, ref float frequency, ref float CL)
        {
        }

        public int GetSPDModuleNumberOfEPPProfiles(int spd_index, ref int epp_revision)
        {
            return I_UNDEFINED_VALUE;
        }

        public void GetSPDModuleEPPProfileInfos(int spd_index, int profile_index, ref float frequency, ref float CL, ref float profileRCD, ref float profileRAS, ref float profileRP, ref float profileRC, ref float nominal_voltage)
        {
        }

        public int GetSPDModuleNumberOfProfiles(int spd_index)
        {
            return I_UNDEFINED_VALUE;
        }

        public void GetSPDModuleProfileInfos(int spd_index, int profile_index, ref float frequency, ref float CL, ref float nominal_voltage)
        {
        }

        public int GetSPDModuleManufacturingDate(int CurSpdIndex, ref int year, ref int week)
        {
            return I_UNDEFINED_VALUE;
        }

        public int GetNumberOfDisplayAdapter()
        {
            return 0;
        }

        public string GetDisplayAdapterName(int _adapter_index)
        {
            return string.Empty;
        }

        public int GetDisplayAdapterID(int _adapter_index)
        {
            return I_UNDEFINED_VALUE;
        }

        public string GetDisplayAdapterCodeName(int _adapter_index)
        {
            return string.Empty;
        }

        public int GetDisplayAdapterNumberOfPerformanceLevels(int adapter_index)
        {
            return I_UNDEFINED_VALUE;
        }

        public string GetDisplayAdapterPerformanceLevelName(int adapter_index, int perf_level)
        {
            return string.Empty;
        }

        public bool GetDisplayAdapterMemoryBusWidth(int CurGraphicIndex, ref int busWidth)
        {
            return false;
        }

        public bool GetDisplayAdapterMemoryType(int CurGraphicIndex, ref int type)
        {
            return false;
        }

        public bool GetDisplayAdapterMemorySize(int CurGraphicIndex, ref int size)
        {
            return false;
        }

        public float GetDisplayAdapterClock(int adapter_index, int perf_level, int domain)
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetDisplayAdapterManufacturingProcess(int adapter_index)
        {
            return F_UNDEFINED_VALUE;
        }

        public int GetNumberOfProcessors()
        {
            return 0;
        }

        public int GetProcessorCoreCount(int CurProcessorIndex)
        {
            return I_UNDEFINED_VALUE;
        }

        public int GetProcessorThreadCount(int CurProcessorIndex)
        {
            return I_UNDEFINED_VALUE;
        }

        public string GetProcessorName(int CurProcessorIndex)
        {
            return string.Empty;
        }

        public string GetProcessorCodeName(int CurProcessorIndex)
        {
            return string.Empty;
        }

        public float GetProcessorTDP(int CurProcessorIndex)
        {
            return F_UNDEFINED_VALUE;
        }

        public string GetProcessorPackage(int CurProcessorIndex)
        {
            return string.Empty;
        }

        public float GetProcessorVoltageID(int CurProcessorIndex)
        {
            return F_UNDEFINED_VALUE;
        }

        public string GetProcessorSpecification(int CurProcessorIndex)
        {
            return string.Empty;
        }

        public int GetProcessorFamily(int CurProcessorIndex)
        {
            return I_UNDEFINED_VALUE;
        }

        public string GetProcessorStepping(int CurProcessorIndex)
        {
            return string.Empty;
        }

        public float GetProcessorManufacturingProcess(int CurProcessorIndex)
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetProcessorStockBusFrequency(int CurProcessorIndex)
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetProcessorCoreClockFrequency(int CurProcessorIndex, int core_index)
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetProcessorCoreClockMultiplier(int CurProcessorIndex, int core_index)
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetBusFrequency()
        {
            return F_UNDEFINED_VALUE;
        }

        public float GetProcessorRatedBusFrequency(int CurProcessorIndex)
        {
            return F_UNDEFINED_VALUE;
        }

        public int GetProcessorMaxCacheLevel(int CurProcessorIndex)
        {
            return I_UNDEFINED_VALUE;
        }

        public void GetProcessorCacheParameters(int CurProcessorIndex, int cache_level, int cache_type, ref int nbcaches, ref int cachesize)
        {
        }

        public float GetProcessorStockClockFrequency(int CurProcessorIndex)
        {
            return F_UNDEFINED_VALUE;
        }

        public bool IsProcessorInstructionSetAvailable(int CurProcessorIndex, int iset)
        {
            return false;
        }

        public void RefreshInformation()
        {
        }
    }
}
