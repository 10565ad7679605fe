/*
 * Wraps a hardware-information SDK in static methods that choose a 64-bit or 32-bit instance on
 * every call. Main checks OsVersion.Is64Bit, builds one of the two instances, loads the matching
 * library from a HardwareInfo folder and turns Init's error codes into a message. After that, each
 * query re-runs the Is64Bit test and forwards its arguments to pSDK or pSDK_X86, returning the
 * result unchanged. Queries cover processors, memory, SPD modules, display adapters, and board and
 * BIOS strings. CloseCpuidSDK ends the session with Close and then DestroyInstance. Each Main call
 * sets exactly one of the two fields, so Is64Bit must give the same answer for every later call.
 */
using Belrario.Driver.Core.Domain;

namespace DriverEasyWPF.Utils.CPUID
{
    /// <summary>
    /// Every member is static and the class holds no instance state, so callers use it as
    /// CpuidHelper.Member without creating an object.
    /// </summary>
    public class CpuidHelper
    {
        /// <summary>
        /// The 64-bit instance, set only by Use64BitCPUID and read by every wrapper when Is64Bit is
        /// true. It is public and static, so it is shared across the process and any code can
        /// replace it. It stays null until Main runs on a 64-bit system.
        /// </summary>
        public static CPUIDSDK pSDK;
        /// <summary>
        /// The 32-bit counterpart of pSDK, set only by Use32BitCPUID and read by every wrapper when
        /// Is64Bit is false. It stays null on a 64-bit run, which is why each wrapper must take the
        /// same branch that Main took.
        /// </summary>
        public static CPUIDSDK_X86 pSDK_X86;

        /// <summary>
        /// This is the setup entry point. It must run before any query and before CloseCpuidSDK,
        /// because every other member dereferences the instance it creates. It returns false when
        /// the library could not be initialised; then no query may follow.
        /// </summary>
        public static bool Main()
        {
            // flag starts false, and the chosen loader overwrites it, so its final value is the
            // Init result of whichever instance was built.
            bool flag = false;
            int error_code = 0;
            int extended_error_code = 0;
            int dll_version = 0;
            // error_message starts empty and is set only when Init reports a nonzero error_code,
            // so an empty string after the call means no code was reported.
            string error_message = string.Empty;
            // The branch taken here decides which static field is filled. Each later wrapper runs
            // the same test, and a wrapper that took the other branch would dereference the field
            // that is still null.
            if (OsVersion.Is64Bit())
            {
                Use64BitCPUID(ref flag, ref error_code, ref extended_error_code, ref error_message, ref dll_version);
            }
            else
            {
                Use32BitCPUID(ref flag, ref error_code, ref extended_error_code, ref error_message, ref dll_version);
            }
            // Only the Init outcome leaves this method. A caller that gets true may go on to
            // queries, and a caller that gets false has no usable session.
            return flag;
        }

        /// <summary>
        /// Creates the 64-bit instance, loads HardwareInfo64.dll from the relative .\HardwareInfo\
        /// folder and fills the ref arguments. All five parameters are ref, so callers must assign
        /// them first; Main passes false, 0 and an empty string. The method is public, so calling
        /// it directly replaces pSDK without going through Main.
        /// </summary>
        public static void Use64BitCPUID(ref bool success, ref int error_code, ref int extended_error_code, ref string error_message, ref int dll_version)
        {
            // The field is assigned before any check, so pSDK is non-null even if Init later
            // fails, and CloseCpuidSDK can still reach it.
            pSDK = new CPUIDSDK();
            // Each call overwrites success, so only the Init result decides whether the version is
            // read below. The CreateInstance result is never checked on its own.
            success = pSDK.CreateInstance();
            // The folder path is relative rather than absolute. The 2147483647u argument is passed
            // as it stands. Init fills error_code and extended_error_code, and the mapping below
            // works only from those two values.
            success = pSDK.Init(".\\HardwareInfo\\", "HardwareInfo64.dll", 2147483647u, ref error_code, ref extended_error_code);
            // The mapping keys on error_code, not on success, so the two checks are independent. A
            // nonzero code sets a message whatever Init returned, and a true result reads the
            // version whatever the code was.
            if (error_code != 0)
            {
                switch (error_code)
                {
                    // Code 1 is refined by extended_error_code. Values 1 and 2 have fixed
                    // messages, and any other value is appended to a generic text; for example,
                    // extended 7 gives "Eval version error 7".
                    case 1:
                        switch (extended_error_code)
                        {
                            case 1:
                                error_message = "You are running a trial version of the DLL SDK. In order to make it work, please run CPU-Z at the same time.";
                                break;
                            case 2:
                                error_message = "Evaluation version has expired.";
                                break;
                            default:
                                error_message = "Eval version error " + extended_error_code;
                                break;
                        }
                        break;
                    // The extended code is appended as a decimal number, so extended 3 gives
                    // "Driver error 3".
                    case 2:
                        error_message = "Driver error " + extended_error_code;
                        break;
                    case 4:
                        error_message = "Virtual machine detected.";
                        break;
                    // Only extended 6 gives the not-created message; any other extended value,
                    // including 0, falls through to the locked message. The break inside the if
                    // leaves the whole switch, not only the if.
                    case 8:
                        if (extended_error_code == 6)
                        {
                            error_message = "SDK mutex not created.";
                            break;
                        }
                        error_message = "SDK mutex locked.";
                        break;
                    // Any code without its own case becomes a generic message. For example, 16
                    // gives "Error code 16". Codes are matched as whole values and not split into
                    // parts, so 3 also lands here.
                    default:
                        error_message = "Error code " + error_code;
                        break;
                }
            }
            // When Init fails, GetDllVersion is not called, so dll_version keeps its incoming
            // value, which is 0 when Main is the caller.
            if (success)
            {
                pSDK.GetDllVersion(ref dll_version);
            }
        }

        /// <summary>
        /// Follows the same steps as Use64BitCPUID, but for the 32-bit instance and
        /// HardwareInfo.dll in the same folder. It sets pSDK_X86 and leaves pSDK untouched.
        /// </summary>
        public static void Use32BitCPUID(ref bool success, ref int error_code, ref int extended_error_code, ref string error_message, ref int dll_version)
        {
            // The field is assigned up front, so CloseCpuidSDK on a 32-bit system has an instance
            // to close even when Init fails.
            pSDK_X86 = new CPUIDSDK_X86();
            // Each call overwrites success, so only the Init result decides whether the version is
            // read below. The CreateInstance result is never checked on its own.
            success = pSDK_X86.CreateInstance();
            // Uses the same path, flag value and ref outputs as the 64-bit loader. Only the
            // library name differs, so both libraries can sit in the one folder.
            success = pSDK_X86.Init(".\\HardwareInfo\\", "HardwareInfo.dll", 2147483647u, ref error_code, ref extended_error_code);
            // The mapping is the same as in the 64-bit loader. A change to one table has to be
            // copied here to keep the two loaders reporting the same messages.
            if (error_code != 0)
            {
                switch (error_code)
                {
                    case 1:
                        switch (extended_error_code)
                        {
                            case 1:
                                error_message = "You are running a trial version of the DLL SDK. In order to make it work, please run CPU-Z at the same time.";
                                break;
                            case 2:
                                error_message = "Evaluation version has expired.";
                                break;
                            default:
                                error_message = "Eval version error " + extended_error_code;
                                break;
                        }
                        break;
                    case 2:
                        error_message = "Driver error " + extended_error_code;
                        break;
                    case 4:
                        error_message = "Virtual machine detected.";
                        break;
                    // As in the 64-bit table, extended 6 is the only value that gives the
                    // not-created message; every other extended value under code 8 reports the
                    // mutex as locked.
                    case 8:
                        if (extended_error_code == 6)
                        {
                            error_message = "SDK mutex not created.";
                            break;
                        }
                        error_message = "SDK mutex locked.";
                        break;
                    default:
                        error_message = "Error code " + error_code;
                        break;
                }
            }
            // The version is read only after a successful Init, and from the same instance that
            // was just initialised.
            if (success)
            {
                pSDK_X86.GetDllVersion(ref dll_version);
            }
        }

        /// <summary>
        /// Ends the session for whichever instance the Is64Bit test selects. Close runs before
        /// DestroyInstance, the reverse of the CreateInstance-then-Init order in the loaders.
        /// Neither field is cleared here; a new session starts with another Main call, which builds
        /// a fresh instance.
        /// </summary>
        public static void CloseCpuidSDK()
        {
            if (OsVersion.Is64Bit())
            {
                pSDK.Close();
                pSDK.DestroyInstance();
                // The return keeps the 64-bit path from also calling into pSDK_X86, which Main
                // does not fill on that path.
                return;
            }
            pSDK_X86.Close();
            pSDK_X86.DestroyInstance();
        }

        /// <summary>
        /// The float and double overloads forward to the SDK method of the same name. C# picks the
        /// overload by the argument's static type, so a float variable binds here and a double
        /// binds to the next one.
        /// </summary>
        public static bool IS_F_DEFINED(float fValue)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IS_F_DEFINED(fValue);
            }
            return pSDK_X86.IS_F_DEFINED(fValue);
        }

        /// <summary>
        /// A double argument such as 1.5 binds here, while 1.5f binds to the float overload above.
        /// The value reaches the SDK at the width the caller holds.
        /// </summary>
        public static bool IS_F_DEFINED(double dValue)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IS_F_DEFINED(dValue);
            }
            return pSDK_X86.IS_F_DEFINED(dValue);
        }

        /// <summary>
        /// Six integer overloads follow, one for each width and sign. An int literal such as 5
        /// binds to this one. To reach the byte or short version, the argument must already have
        /// that type, as in (byte)5.
        /// </summary>
        public static bool IS_I_DEFINED(int iValue)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IS_I_DEFINED(iValue);
            }
            return pSDK_X86.IS_I_DEFINED(iValue);
        }

        /// <summary>
        /// A uint argument such as 5u binds here rather than to the int overload, so unsigned
        /// values are not reinterpreted as signed before the SDK sees them.
        /// </summary>
        public static bool IS_I_DEFINED(uint uValue)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IS_I_DEFINED(uValue);
            }
            return pSDK_X86.IS_I_DEFINED(uValue);
        }

        public static bool IS_I_DEFINED(short sValue)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IS_I_DEFINED(sValue);
            }
            return pSDK_X86.IS_I_DEFINED(sValue);
        }

        public static bool IS_I_DEFINED(ushort usValue)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IS_I_DEFINED(usValue);
            }
            return pSDK_X86.IS_I_DEFINED(usValue);
        }

        /// <summary>
        /// sbyte and byte each have their own overload, so an 8-bit value is forwarded at 8 bits
        /// and is not widened to int by this wrapper.
        /// </summary>
        public static bool IS_I_DEFINED(sbyte sbValue)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IS_I_DEFINED(sbValue);
            }
            return pSDK_X86.IS_I_DEFINED(sbValue);
        }

        public static bool IS_I_DEFINED(byte bValue)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IS_I_DEFINED(bValue);
            }
            return pSDK_X86.IS_I_DEFINED(bValue);
        }

        /// <summary>
        /// The string getters from here through GetSystemUUID take no arguments and return the
        /// SDK's string exactly as the selected instance produced it; nothing here formats or trims
        /// it.
        /// </summary>
        public static string GetNorthBridgeVendor()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetNorthBridgeVendor();
            }
            return pSDK_X86.GetNorthBridgeVendor();
        }

        public static string GetNorthBridgeModel()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetNorthBridgeModel();
            }
            return pSDK_X86.GetNorthBridgeModel();
        }

        /// <summary>
        /// The revision comes back as a string rather than a number, so any numeric comparison
        /// needs parsing by the caller.
        /// </summary>
        public static string GetNorthBridgeRevision()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetNorthBridgeRevision();
            }
            return pSDK_X86.GetNorthBridgeRevision();
        }

        public static string GetSouthBridgeVendor()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSouthBridgeVendor();
            }
            return pSDK_X86.GetSouthBridgeVendor();
        }

        public static string GetSouthBridgeModel()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSouthBridgeModel();
            }
            return pSDK_X86.GetSouthBridgeModel();
        }

        public static string GetSouthBridgeRevision()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSouthBridgeRevision();
            }
            return pSDK_X86.GetSouthBridgeRevision();
        }

        public static string GetBIOSVendor()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetBIOSVendor();
            }
            return pSDK_X86.GetBIOSVendor();
        }

        public static string GetBIOSVersion()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetBIOSVersion();
            }
            return pSDK_X86.GetBIOSVersion();
        }

        /// <summary>
        /// The BIOS date is returned as the SDK's string and is not parsed into a DateTime here.
        /// </summary>
        public static string GetBIOSDate()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetBIOSDate();
            }
            return pSDK_X86.GetBIOSDate();
        }

        public static string GetMainboardVendor()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMainboardVendor();
            }
            return pSDK_X86.GetMainboardVendor();
        }

        public static string GetMainboardModel()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMainboardModel();
            }
            return pSDK_X86.GetMainboardModel();
        }

        public static string GetMainboardRevision()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMainboardRevision();
            }
            return pSDK_X86.GetMainboardRevision();
        }

        /// <summary>
        /// Serial numbers and the UUID below are plain strings passed through from the SDK, with no
        /// validation in this class.
        /// </summary>
        public static string GetMainboardSerialNumber()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMainboardSerialNumber();
            }
            return pSDK_X86.GetMainboardSerialNumber();
        }

        public static string GetSystemManufacturer()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSystemManufacturer();
            }
            return pSDK_X86.GetSystemManufacturer();
        }

        public static string GetSystemProductName()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSystemProductName();
            }
            return pSDK_X86.GetSystemProductName();
        }

        public static string GetSystemVersion()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSystemVersion();
            }
            return pSDK_X86.GetSystemVersion();
        }

        public static string GetSystemSerialNumber()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSystemSerialNumber();
            }
            return pSDK_X86.GetSystemSerialNumber();
        }

        public static string GetSystemUUID()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSystemUUID();
            }
            return pSDK_X86.GetSystemUUID();
        }

        /// <summary>
        /// All five arguments are ref, so C# requires each to be assigned before the call. They go
        /// by reference to the selected instance, which supplies the slot counts, both slotmap
        /// values and maxmodulesize.
        /// </summary>
        public static void GetMemorySlotsConfig(ref int nbslots, ref int nbusedslots, ref int slotmap, ref int slotmap_l, ref int maxmodulesize)
        {
            if (OsVersion.Is64Bit())
            {
                pSDK.GetMemorySlotsConfig(ref nbslots, ref nbusedslots, ref slotmap, ref slotmap_l, ref maxmodulesize);
                return;
            }
            pSDK_X86.GetMemorySlotsConfig(ref nbslots, ref nbusedslots, ref slotmap, ref slotmap_l, ref maxmodulesize);
        }

        /// <summary>
        /// The memory type comes back as an int code. Its values are defined by the SDK, and this
        /// class does not map them to names.
        /// </summary>
        public static int GetMemoryType()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMemoryType();
            }
            return pSDK_X86.GetMemoryType();
        }

        public static int GetMemorySize()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMemorySize();
            }
            return pSDK_X86.GetMemorySize();
        }

        /// <summary>
        /// Clock frequency and CAS latency are floats, while the other timings below are ints, so
        /// only these two can carry a fractional part.
        /// </summary>
        public static float GetMemoryClockFrequency()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMemoryClockFrequency();
            }
            return pSDK_X86.GetMemoryClockFrequency();
        }

        public static float GetMemoryCASLatency()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMemoryCASLatency();
            }
            return pSDK_X86.GetMemoryCASLatency();
        }

        public static int GetMemoryRAStoCASDelay()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMemoryRAStoCASDelay();
            }
            return pSDK_X86.GetMemoryRAStoCASDelay();
        }

        public static int GetMemoryRASPrecharge()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMemoryRASPrecharge();
            }
            return pSDK_X86.GetMemoryRASPrecharge();
        }

        /// <summary>
        /// The tRAS value here is an int for the running memory. The per-module GetSPDModuleMinTRAS
        /// further down returns a float instead.
        /// </summary>
        public static int GetMemoryTRAS()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMemoryTRAS();
            }
            return pSDK_X86.GetMemoryTRAS();
        }

        public static int GetMemoryCommandRate()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetMemoryCommandRate();
            }
            return pSDK_X86.GetMemoryCommandRate();
        }

        /// <summary>
        /// Returns the module count from the SDK. The per-module getters below take an spd_index
        /// that is forwarded unchanged, so keeping it within this count is left to the caller.
        /// </summary>
        public static int GetNumberOfSPDModules()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetNumberOfSPDModules();
            }
            return pSDK_X86.GetNumberOfSPDModules();
        }

        /// <summary>
        /// The module type is an int code for the module at spd_index. The manufacturer,
        /// specification and part-number getters that follow return strings for the same index.
        /// </summary>
        public static int GetSPDModuleType(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleType(spd_index);
            }
            return pSDK_X86.GetSPDModuleType(spd_index);
        }

        public static string GetSPDModuleSerialNumber(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleSerialNumber(spd_index);
            }
            return pSDK_X86.GetSPDModuleSerialNumber(spd_index);
        }

        public static int GetSPDModuleSize(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleSize(spd_index);
            }
            return pSDK_X86.GetSPDModuleSize(spd_index);
        }

        public static string GetSPDModuleManufacturer(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleManufacturer(spd_index);
            }
            return pSDK_X86.GetSPDModuleManufacturer(spd_index);
        }

        public static string GetSPDModuleSpecification(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleSpecification(spd_index);
            }
            return pSDK_X86.GetSPDModuleSpecification(spd_index);
        }

        public static string GetSPDModulePartNumber(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModulePartNumber(spd_index);
            }
            return pSDK_X86.GetSPDModulePartNumber(spd_index);
        }

        /// <summary>
        /// The four Min* getters return float timings for the module at spd_index, as the selected
        /// instance reports them.
        /// </summary>
        public static float GetSPDModuleMinTRCD(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleMinTRCD(spd_index);
            }
            return pSDK_X86.GetSPDModuleMinTRCD(spd_index);
        }

        public static float GetSPDModuleMinTRP(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleMinTRP(spd_index);
            }
            return pSDK_X86.GetSPDModuleMinTRP(spd_index);
        }

        public static float GetSPDModuleMinTRAS(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleMinTRAS(spd_index);
            }
            return pSDK_X86.GetSPDModuleMinTRAS(spd_index);
        }

        public static float GetSPDModuleMinTRC(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleMinTRC(spd_index);
            }
            return pSDK_X86.GetSPDModuleMinTRC(spd_index);
        }

        /// <summary>
        /// Returns the AMP profile count and passes amp_revision by reference to the SDK. The count
        /// bounds profile_index in GetSPDModuleAMPProfileInfos.
        /// </summary>
        public static int GetSPDModuleNumberOfAMPProfiles(int spd_index, ref int amp_revision)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleNumberOfAMPProfiles(spd_index, ref amp_revision);
            }
            return pSDK_X86.GetSPDModuleNumberOfAMPProfiles(spd_index, ref amp_revision);
        }

        /// <summary>
        /// profile_index is the profile index for the module at spd_index. The ref values receive that
        /// profile's timing data.
        /// </summary>
        public static void GetSPDModuleAMPProfileInfos(int spd_index, int profile_index, ref int freq, ref float minCycleTime, ref float CL, ref float profileRCD, ref float profileRAS, ref float profileRP, ref float profileRC)
        {
            // freq is the only int among the outputs; minCycleTime, CL and the four profile
            // timings are floats. All seven must be assigned before the call because they are ref.
            if (OsVersion.Is64Bit())
            {
                pSDK.GetSPDModuleAMPProfileInfos(spd_index, profile_index, ref freq, ref minCycleTime, ref CL, ref profileRCD, ref profileRAS, ref profileRP, ref profileRC);
                return;
            }
            pSDK_X86.GetSPDModuleAMPProfileInfos(spd_index, profile_index, ref freq, ref minCycleTime, ref CL, ref profileRCD, ref profileRAS, ref profileRP, ref profileRC);
        }

        /// <summary>
        /// This returns how many XMP profiles the module has, and fills xmp_revision. Use the count
        /// to bound profile_index in the XMP calls that follow.
        /// </summary>
        public static int GetSPDModuleNumberOfXMPProfiles(int spd_index, ref int xmp_revision)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleNumberOfXMPProfiles(spd_index, ref xmp_revision);
            }
            return pSDK_X86.GetSPDModuleNumberOfXMPProfiles(spd_index, ref xmp_revision);
        }

        /// <summary>
        /// Fills the RCD, RAS and RP timings, nominal_voltage, max_freq and max_CL for one XMP
        /// profile. Per-CL frequency pairs come separately from GetSPDModuleXMPProfileCLInfos.
        /// </summary>
        public static void GetSPDModuleXMPProfileInfos(int spd_index, int profile_index, ref float profileRCD, ref float profileRAS, ref float profileRP, ref float nominal_voltage, ref int max_freq, ref float max_CL)
        {
            if (OsVersion.Is64Bit())
            {
                pSDK.GetSPDModuleXMPProfileInfos(spd_index, profile_index, ref profileRCD, ref profileRAS, ref profileRP, ref nominal_voltage, ref max_freq, ref max_CL);
                return;
            }
            pSDK_X86.GetSPDModuleXMPProfileInfos(spd_index, profile_index, ref profileRCD, ref profileRAS, ref profileRP, ref nominal_voltage, ref max_freq, ref max_CL);
        }

        /// <summary>
        /// This returns how many CL entries the XMP profile profile_index holds. Use that count to bound
        /// cl_index in GetSPDModuleXMPProfileCLInfos.
        /// </summary>
        public static int GetSPDModuleXMPProfileNumberOfCL(int spd_index, int profile_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleXMPProfileNumberOfCL(spd_index, profile_index);
            }
            return pSDK_X86.GetSPDModuleXMPProfileNumberOfCL(spd_index, profile_index);
        }

        /// <summary>
        /// profile_index picks the XMP profile and cl_index picks the CL entry within it. frequency and CL
        /// receive that pair.
        /// </summary>
        public static void GetSPDModuleXMPProfileCLInfos(int spd_index, int profile_index, int cl_index, ref float frequency, ref float CL)
        {
            // Both indices and both outputs go straight through to the SDK, so one call is needed
            // for each CL entry the profile holds.
            if (OsVersion.Is64Bit())
            {
                pSDK.GetSPDModuleXMPProfileCLInfos(spd_index, profile_index, cl_index, ref frequency, ref CL);
                return;
            }
            pSDK_X86.GetSPDModuleXMPProfileCLInfos(spd_index, profile_index, cl_index, ref frequency, ref CL);
        }

        /// <summary>
        /// This returns how many EPP profiles the module has, and fills epp_revision. Use the count
        /// to bound profile_index in GetSPDModuleEPPProfileInfos.
        /// </summary>
        public static int GetSPDModuleNumberOfEPPProfiles(int spd_index, ref int epp_revision)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleNumberOfEPPProfiles(spd_index, ref epp_revision);
            }
            return pSDK_X86.GetSPDModuleNumberOfEPPProfiles(spd_index, ref epp_revision);
        }

        /// <summary>
        /// EPP profiles report frequency as a float, unlike AMP profiles, whose freq is an int.
        /// This overload also returns profileRC and nominal_voltage.
        /// </summary>
        public static void GetSPDModuleEPPProfileInfos(int spd_index, int profile_index, ref float frequency, ref float CL, ref float profileRCD, ref float profileRAS, ref float profileRP, ref float profileRC, ref float nominal_voltage)
        {
            if (OsVersion.Is64Bit())
            {
                pSDK.GetSPDModuleEPPProfileInfos(spd_index, profile_index, ref frequency, ref CL, ref profileRCD, ref profileRAS, ref profileRP, ref profileRC, ref nominal_voltage);
                return;
            }
            pSDK_X86.GetSPDModuleEPPProfileInfos(spd_index, profile_index, ref frequency, ref CL, ref profileRCD, ref profileRAS, ref profileRP, ref profileRC, ref nominal_voltage);
        }

        /// <summary>
        /// This returns how many standard profiles the module has. Use the count to bound profile_index in
        /// GetSPDModuleProfileInfos.
        /// </summary>
        public static int GetSPDModuleNumberOfProfiles(int spd_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleNumberOfProfiles(spd_index);
            }
            return pSDK_X86.GetSPDModuleNumberOfProfiles(spd_index);
        }

        /// <summary>
        /// Standard profiles report only frequency, CL and nominal_voltage, fewer values than the
        /// AMP, XMP and EPP calls above.
        /// </summary>
        public static void GetSPDModuleProfileInfos(int spd_index, int profile_index, ref float frequency, ref float CL, ref float nominal_voltage)
        {
            if (OsVersion.Is64Bit())
            {
                pSDK.GetSPDModuleProfileInfos(spd_index, profile_index, ref frequency, ref CL, ref nominal_voltage);
                return;
            }
            pSDK_X86.GetSPDModuleProfileInfos(spd_index, profile_index, ref frequency, ref CL, ref nominal_voltage);
        }

        /// <summary>
        /// Returns an int from the SDK and passes year and week by reference. The module index here
        /// is named CurSpdIndex but sits in the same first position as spd_index in the other SPD
        /// getters.
        /// </summary>
        public static int GetSPDModuleManufacturingDate(int CurSpdIndex, ref int year, ref int week)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetSPDModuleManufacturingDate(CurSpdIndex, ref year, ref week);
            }
            return pSDK_X86.GetSPDModuleManufacturingDate(CurSpdIndex, ref year, ref week);
        }

        /// <summary>
        /// Returns the adapter count. The adapter methods below take _adapter_index, adapter_index
        /// or CurGraphicIndex as their first argument and forward it unchanged.
        /// </summary>
        public static int GetNumberOfDisplayAdapter()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetNumberOfDisplayAdapter();
            }
            return pSDK_X86.GetNumberOfDisplayAdapter();
        }

        public static string GetDisplayAdapterName(int _adapter_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterName(_adapter_index);
            }
            return pSDK_X86.GetDisplayAdapterName(_adapter_index);
        }

        public static int GetDisplayAdapterID(int _adapter_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterID(_adapter_index);
            }
            return pSDK_X86.GetDisplayAdapterID(_adapter_index);
        }

        public static string GetDisplayAdapterCodeName(int _adapter_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterCodeName(_adapter_index);
            }
            return pSDK_X86.GetDisplayAdapterCodeName(_adapter_index);
        }

        /// <summary>
        /// Returns the number of performance levels for one adapter. perf_level in the two methods
        /// below is forwarded to the SDK as it stands.
        /// </summary>
        public static int GetDisplayAdapterNumberOfPerformanceLevels(int adapter_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterNumberOfPerformanceLevels(adapter_index);
            }
            return pSDK_X86.GetDisplayAdapterNumberOfPerformanceLevels(adapter_index);
        }

        public static string GetDisplayAdapterPerformanceLevelName(int adapter_index, int perf_level)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterPerformanceLevelName(adapter_index, perf_level);
            }
            return pSDK_X86.GetDisplayAdapterPerformanceLevelName(adapter_index, perf_level);
        }

        /// <summary>
        /// These three memory getters return the SDK's bool and pass their value through a ref
        /// argument. Read the ref value together with that bool.
        /// </summary>
        public static bool GetDisplayAdapterMemoryBusWidth(int CurGraphicIndex, ref int busWidth)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterMemoryBusWidth(CurGraphicIndex, ref busWidth);
            }
            return pSDK_X86.GetDisplayAdapterMemoryBusWidth(CurGraphicIndex, ref busWidth);
        }

        public static bool GetDisplayAdapterMemoryType(int CurGraphicIndex, ref int type)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterMemoryType(CurGraphicIndex, ref type);
            }
            return pSDK_X86.GetDisplayAdapterMemoryType(CurGraphicIndex, ref type);
        }

        public static bool GetDisplayAdapterMemorySize(int CurGraphicIndex, ref int size)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterMemorySize(CurGraphicIndex, ref size);
            }
            return pSDK_X86.GetDisplayAdapterMemorySize(CurGraphicIndex, ref size);
        }

        /// <summary>
        /// domain is a third int forwarded unchanged alongside adapter_index and perf_level, and
        /// the float result is returned as it stands.
        /// </summary>
        public static float GetDisplayAdapterClock(int adapter_index, int perf_level, int domain)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterClock(adapter_index, perf_level, domain);
            }
            return pSDK_X86.GetDisplayAdapterClock(adapter_index, perf_level, domain);
        }

        public static float GetDisplayAdapterManufacturingProcess(int adapter_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetDisplayAdapterManufacturingProcess(adapter_index);
            }
            return pSDK_X86.GetDisplayAdapterManufacturingProcess(adapter_index);
        }

        /// <summary>
        /// Returns the processor count. The processor methods below take CurProcessorIndex and pass
        /// it straight to the SDK.
        /// </summary>
        public static int GetNumberOfProcessors()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetNumberOfProcessors();
            }
            return pSDK_X86.GetNumberOfProcessors();
        }

        public static int GetProcessorCoreCount(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorCoreCount(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorCoreCount(CurProcessorIndex);
        }

        public static int GetProcessorThreadCount(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorThreadCount(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorThreadCount(CurProcessorIndex);
        }

        public static string GetProcessorName(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorName(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorName(CurProcessorIndex);
        }

        public static string GetProcessorCodeName(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorCodeName(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorCodeName(CurProcessorIndex);
        }

        public static float GetProcessorTDP(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorTDP(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorTDP(CurProcessorIndex);
        }

        public static string GetProcessorPackage(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorPackage(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorPackage(CurProcessorIndex);
        }

        public static float GetProcessorVoltageID(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorVoltageID(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorVoltageID(CurProcessorIndex);
        }

        public static string GetProcessorSpecification(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorSpecification(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorSpecification(CurProcessorIndex);
        }

        /// <summary>
        /// The family is an int, while the stepping below is a string, so the two are compared in
        /// different ways.
        /// </summary>
        public static int GetProcessorFamily(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorFamily(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorFamily(CurProcessorIndex);
        }

        public static string GetProcessorStepping(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorStepping(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorStepping(CurProcessorIndex);
        }

        public static float GetProcessorManufacturingProcess(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorManufacturingProcess(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorManufacturingProcess(CurProcessorIndex);
        }

        public static float GetProcessorStockBusFrequency(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorStockBusFrequency(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorStockBusFrequency(CurProcessorIndex);
        }

        /// <summary>
        /// core_index is a second index forwarded together with CurProcessorIndex. The multiplier
        /// getter below takes the same pair.
        /// </summary>
        public static float GetProcessorCoreClockFrequency(int CurProcessorIndex, int core_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorCoreClockFrequency(CurProcessorIndex, core_index);
            }
            return pSDK_X86.GetProcessorCoreClockFrequency(CurProcessorIndex, core_index);
        }

        public static float GetProcessorCoreClockMultiplier(int CurProcessorIndex, int core_index)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorCoreClockMultiplier(CurProcessorIndex, core_index);
            }
            return pSDK_X86.GetProcessorCoreClockMultiplier(CurProcessorIndex, core_index);
        }

        /// <summary>
        /// Unlike the processor-indexed stock and rated bus getters, this one takes no index.
        /// </summary>
        public static float GetBusFrequency()
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetBusFrequency();
            }
            return pSDK_X86.GetBusFrequency();
        }

        public static float GetProcessorRatedBusFrequency(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorRatedBusFrequency(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorRatedBusFrequency(CurProcessorIndex);
        }

        public static int GetProcessorMaxCacheLevel(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorMaxCacheLevel(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorMaxCacheLevel(CurProcessorIndex);
        }

        /// <summary>
        /// cache_level and cache_type are inputs. nbcaches and cachesize are ref, so they must be
        /// assigned before the call.
        /// </summary>
        public static void GetProcessorCacheParameters(int CurProcessorIndex, int cache_level, int cache_type, ref int nbcaches, ref int cachesize)
        {
            if (OsVersion.Is64Bit())
            {
                pSDK.GetProcessorCacheParameters(CurProcessorIndex, cache_level, cache_type, ref nbcaches, ref cachesize);
                return;
            }
            pSDK_X86.GetProcessorCacheParameters(CurProcessorIndex, cache_level, cache_type, ref nbcaches, ref cachesize);
        }

        public static float GetProcessorStockClockFrequency(int CurProcessorIndex)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.GetProcessorStockClockFrequency(CurProcessorIndex);
            }
            return pSDK_X86.GetProcessorStockClockFrequency(CurProcessorIndex);
        }

        /// <summary>
        /// iset is an int code forwarded to the SDK, and its bool answer is returned unchanged.
        /// </summary>
        public static bool IsProcessorInstructionSetAvailable(int CurProcessorIndex, int iset)
        {
            if (OsVersion.Is64Bit())
            {
                return pSDK.IsProcessorInstructionSetAvailable(CurProcessorIndex, iset);
            }
            return pSDK_X86.IsProcessorInstructionSetAvailable(CurProcessorIndex, iset);
        }

        /// <summary>
        /// Forwards a refresh to the selected instance and returns nothing. Like every wrapper, it
        /// needs Main to have succeeded first.
        /// </summary>
        public static void RefreshInformation()
        {
            if (OsVersion.Is64Bit())
            {
                pSDK.RefreshInformation();
                return;
            }
            pSDK_X86.RefreshInformation();
        }
    }
}
