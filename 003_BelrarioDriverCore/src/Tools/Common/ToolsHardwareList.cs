/*
 * Builds, once per instance, a lookup from a driver's MatchingDeviceId to where its install data
 * lives: the registry key, the INF path and the install section. The constructor walks
 * HKLM\System\CurrentControlSet\Control\Class, one level of class keys and one level of instance
 * keys below each, and GetInstance hands out one shared instance created on first call. Registry
 * changes made after that instance is built are not seen by it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;


namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// This class is retrieving the Install section from registry
    /// </summary>
    public class ToolsHardwareList
    {

        /// <summary>
        /// Created on the first GetInstance call; the public constructor can still build separate
        /// instances.
        /// </summary>
        private static ToolsHardwareList toolsHardwareList = null;
        private Dictionary<string, InstallSectionInfo> hardwareIDInstallSectionDictionary = null;

        public static ToolsHardwareList GetInstance()
        {
            if (toolsHardwareList == null)
                toolsHardwareList = new ToolsHardwareList();
            return toolsHardwareList; 
        }

        private void MakeHardWareIdDictionary()
        {
            hardwareIDInstallSectionDictionary = new Dictionary<string, InstallSectionInfo>();
            RegistryKey rk = Registry.LocalMachine;
            String regKeyPathFixed = "System\\CurrentControlSet\\Control\\Class";            
            RegistryKey rk1 = rk.OpenSubKey(regKeyPathFixed);
            foreach (string subKeyFirstLevel in rk1.GetSubKeyNames())
            {
                RegistryKey last = rk1.OpenSubKey(subKeyFirstLevel);
                if (last != null)
                {
                    foreach (string subKeySecondLevel in last.GetSubKeyNames())
                    {
                        // Subkeys named Properties are not treated as driver instances.
                        if (subKeySecondLevel.Equals("Properties", StringComparison.OrdinalIgnoreCase))
                            continue;
                        RegistryKey fixed0001 = last.OpenSubKey(subKeySecondLevel);
                        if (fixed0001 != null)
                        {
                            InstallSectionInfo installSectionInfo = new InstallSectionInfo();
                            installSectionInfo.RegKey = "HKEY_LOCAL_MACHINE\\" + regKeyPathFixed + "\\" + subKeyFirstLevel + "\\" + subKeySecondLevel;
                            // InfSectionExt, when present, is appended: "MyDrv_Inst" with
                            // ".NTamd64" gives "MyDrv_Inst.NTamd64".
                            installSectionInfo.InstallSection = fixed0001.GetValue("InfSection", string.Empty) as string;
                            if (!string.IsNullOrEmpty(fixed0001.GetValue("InfSectionExt") as string))
                                installSectionInfo.InstallSection += fixed0001.GetValue("InfSectionExt", string.Empty) as string;
                            installSectionInfo.InfPath = fixed0001.GetValue("InfPath", string.Empty) as string;
                            String hardwareId = fixed0001.GetValue("MatchingDeviceId", string.Empty) as string;

                            // Keys are lower-cased, and the first instance seen for an ID wins;
                            // later instances with the same ID are ignored.
                            hardwareId = hardwareId.ToLower();
                            if (!hardwareIDInstallSectionDictionary.ContainsKey(hardwareId))
                            {
                                hardwareIDInstallSectionDictionary.Add(hardwareId,  installSectionInfo);
                            }                          

                        }
                    }
                }
            }
        }

        public ToolsHardwareList()
        {
            MakeHardWareIdDictionary();
        }        

        public InstallSectionInfo GetInstallSectionInfo(String HardwareID)
        {
            // The lookup is exact and case-sensitive against lower-cased keys, so callers must
            // pass a lower-case hardware ID; an unknown ID gives null.
            if (hardwareIDInstallSectionDictionary.ContainsKey(HardwareID))
            {
                return hardwareIDInstallSectionDictionary[HardwareID];
            }
            else
            {
                return null;
            }
        }
    }
   }
