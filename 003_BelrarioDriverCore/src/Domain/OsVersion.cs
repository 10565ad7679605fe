/*
 * Reports the Windows version and bitness by querying several sources: Environment.OSVersion, the
 * kernel32.dll version resource, the Win32 GetVersionEx call, WMI and the registry. ThisMachine
 * caches the architecture plus major.minor, consulting kernel32.dll when Environment reports
 * "6.2". ThisCompletedMachine caches the architecture, the build from kernel32.dll's product
 * version, and the product type and suite mask from GetVersionEx. ToString and ToCompletedString
 * turn an instance into a dot-separated key. The other static helpers each query one source and
 * return a default when it fails.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;
using System.Management;

namespace Belrario.Driver.Core.Domain
{
    public class OsVersion
    {
        /// <summary>
        /// Architecture labels stored in instances; which one is used depends on Is64Bit.
        /// </summary>
        private static readonly string X86Architecture = "x86";
        private static readonly string Amd64Architecture = "amd64";

        /// <summary>
        /// Filled on the first read of ThisMachine and ThisCompletedMachine respectively, then
        /// reused for every later read.
        /// </summary>
        private static OsVersion thisMachine;
        private static OsVersion thisCompletedMachine;
        private string architecture;
        private Version version;

        private string productType;
        private string suiteMask;

        #region  系统架构，位数

        /// <summary>
        /// Pointer size reflects the running process, not the OS, so a 32-bit process on 64-bit
        /// Windows gets false and the x86 label.
        /// </summary>
        public static Boolean Is64Bit()
        {
            if (IntPtr.Size == 4)
            {
                return false;
            }
            else
            {
                return true;
            }
        }



        /// <summary>
        /// Asks WMI for the AddressWidth of each Win32_Processor; with several rows the last one
        /// read wins. Any failure, including no rows (int.Parse of an empty string throws), returns
        /// 32.
        /// </summary>
        public static int GetOSBit()//OSBit 64  or 32
        {
            try
            {
                string addressWidth = string.Empty;
                ConnectionOptions conn = new ConnectionOptions();
                ManagementScope scope = new ManagementScope("\\\\localhost", conn);
                ObjectQuery objectQuery = new ObjectQuery("select AddressWidth from Win32_Processor");
                ManagementObjectSearcher objectSearcher = new ManagementObjectSearcher(scope, objectQuery);
                ManagementObjectCollection objectCollection = objectSearcher.Get();

                foreach (ManagementObject mgt in objectCollection)
                {
                    addressWidth = mgt["AddressWidth"].ToString();
                }

                int osBit = int.Parse(addressWidth);

                return osBit;
            }
            catch (Exception)
            {
                return 32;
            }
        }

        #endregion 

        #region 版本信息


        /// <summary>
        /// Trims the version to major.minor, then lets GetOSVersionInfoFromDll replace it only when
        /// the result is non-empty and different. For example, "6.2" becomes "10.0" if
        /// kernel32.dll's product version reads 10.0.
        /// </summary>
        public static OsVersion ThisMachine
        {
            get
            {
                if (OsVersion.thisMachine == null)
                {
                    Version version = new Version(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
                    string osVersion = GetOSVersionInfoFromDll(version.ToString());
                    if (!string.IsNullOrEmpty(osVersion) && !version.ToString().Equals(osVersion))
                    {
                        version = new Version(osVersion);
                    }

                    if (OsVersion.Is64Bit() == true)
                    {
                        OsVersion.thisMachine = new OsVersion(OsVersion.Amd64Architecture, version);
                    }
                    else
                    {
                        OsVersion.thisMachine = new OsVersion(OsVersion.X86Architecture, version);
                    }                                       
                }
                return OsVersion.thisMachine;
            }
        }
      
        /// <summary>
        /// Two overloads of the same Win32 entry point, one per structure type. GetServicePack uses
        /// the OSVERSIONINFO one; GetProductType and GetSuiteMask use the extended one.
        /// </summary>
        [DllImport("kernel32.Dll")]
        private static extern short GetVersionEx(ref OsVersion.OSVERSIONINFO osversioninfo);

        [DllImport("kernel32.dll")]
        private static extern bool GetVersionEx(ref OSVersionInfo.OSVERSIONINFOEX osversioninfoex);


        /// <summary>
        /// When kernel32.dll's version info cannot be read, it returns whatever the thisMachine
        /// field holds and leaves its own cache empty, so the next read tries again.
        /// </summary>
        public static OsVersion ThisCompletedMachine
        {
            get
            {
                if (OsVersion.thisCompletedMachine == null)
                {
                    FileVersionInfo fvi = GetKernel32FileVersionInfo();
                    if (fvi == null)
                    {
                        return OsVersion.thisMachine;
                    }
                    // The build comes from kernel32.dll's product version parts, which gives
                    // ToCompletedString a build number to print.
                    Version version = OsVersion.GetVersionFromInfo(fvi);
                    string p = OsVersion.GetProductType();
                    string s = OsVersion.GetSuiteMask();
                    if (OsVersion.Is64Bit() == true)
                    {
                        OsVersion.thisCompletedMachine = new OsVersion(OsVersion.Amd64Architecture, version, p, s);
                    }
                    else 
                    {
                        OsVersion.thisCompletedMachine = new OsVersion(OsVersion.X86Architecture, version, p, s);                    
                    }                                          
                }
                return OsVersion.thisCompletedMachine;
            }
        }

        /// <summary>
        /// Uses the product parts (not the file parts) for major, minor and build. If the Version
        /// constructor rejects them, for example because a part is negative, it returns null.
        /// </summary>
        public static Version GetVersionFromInfo(FileVersionInfo fileVersionInfo)
        {
            Version version = null;
            int majorVersion = fileVersionInfo.ProductMajorPart;
            int minorVersion = fileVersionInfo.ProductMinorPart;
            int build = fileVersionInfo.ProductBuildPart;
            try
            {
                version = new Version(majorVersion, minorVersion, build);
            }
            catch (Exception)
            {
            }

            return version;
        }

        public string Architecture
        {
            get
            {
                return this.architecture;
            }
        }

        public Version Version
        {
            get
            {
                return this.version;
            }
        }

        public string ProductType
        {
            get
            {
                return this.productType;
            }
        }

        public string SuiteMask
        {
            get 
            {
                return this.suiteMask;
            }
        }

        /// <summary>
        /// Used by ThisCompletedMachine. The two-argument form below leaves productType and
        /// suiteMask null, a state that ToCompletedString checks for.
        /// </summary>
        public OsVersion(string archi, Version version, string productType,string suiteMask)
        {
            this.architecture = archi;
            this.version = version;
            this.productType = productType;
            this.suiteMask = suiteMask;
        }

        public OsVersion(string archi, Version version)
        {
            this.architecture = archi;
            this.version = version;
        }

        #region operating system version
        /// <summary>
        /// Produces architecture.major.minor, for example "amd64.10.0"; the version must not be
        /// null.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", this.architecture, this.version.Major, this.version.Minor);
        }

        /// <summary>
        /// Returns "" only for an instance with no product type or suite mask whose version has no
        /// build part (Build is -1). Otherwise it moves the build to the end: amd64, version
        /// 10.0.100, product type "1" and suite mask "256" give "amd64.10.0.1.256.100".
        /// </summary>
        public string ToCompletedString()
        {
            if (this.productType == null && this.suiteMask == null && this.version != null && this.version.Build == -1)
            {
                return "";
            }
            else
            {
                return string.Format("{0}.{1}.{2}.{3}.{4}.{5}", new object[]
                {
                    this.architecture,
                    this.version.Major,
                    this.version.Minor,
                    this.productType,
                    this.suiteMask,
                    this.version.Build                  
                });
            }
        }
        #endregion

        //获取操作系统版本
        #region

        public static string GetServicePack()
        {
            // Returns the szCSDVersion text that GetVersionEx fills in, which is empty when no
            // service pack text is reported.
            OsVersion.OSVERSIONINFO oSVERSIONINFO = default(OsVersion.OSVERSIONINFO);
            // GetVersionEx reads this size field to tell which structure it was handed, so it must
            // be set before the call.
            oSVERSIONINFO.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OsVersion.OSVERSIONINFO));
            OsVersion.GetVersionEx(ref oSVERSIONINFO);
            if (oSVERSIONINFO.szCSDVersion == "")
            {
                return "";
            }
            return oSVERSIONINFO.szCSDVersion;
        }

        /// <summary>
        /// Makes its own GetVersionEx call and returns the numeric product type as decimal text, or
        /// "" when the call reports failure.
        /// </summary>
        public static string GetProductType()
        {
            string Result = string.Empty;

            OSVersionInfo.OSVERSIONINFOEX versionInfo = new OSVersionInfo.OSVERSIONINFOEX();
            versionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVersionInfo.OSVERSIONINFOEX));
            if (OsVersion.GetVersionEx(ref versionInfo))
            {
                Result = versionInfo.wProductType.ToString();
            }

            return Result;
        }

        /// <summary>
        /// Same steps as GetProductType, but returns the suite mask flags as decimal text, or ""
        /// when the call fails.
        /// </summary>
        public static string GetSuiteMask()
        {
            string Result = string.Empty;

            OSVersionInfo.OSVERSIONINFOEX versionInfo = new OSVersionInfo.OSVERSIONINFOEX();
 
            versionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVersionInfo.OSVERSIONINFOEX));
            if (OsVersion.GetVersionEx(ref versionInfo))
            {
                Result = versionInfo.wSuiteMask.ToString();
            }

            return Result;
        }

        #endregion

        //获取操作系统
        public static string GetOsName()
        {
            // Starts with "Windows" as the default, then takes the Caption from WMI's
            // Win32_OperatingSystem, with the last row winning. Only if WMI throws does it read
            // ProductName from the registry, keeping the default when that value is empty or the
            // read also fails.
            string osName = "Windows";
            try
            {
                ManagementObjectSearcher wmiSearcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_OperatingSystem");
                foreach (ManagementObject objOperatingSystem in wmiSearcher.Get())
                {
                    osName = objOperatingSystem["Caption"] as string;
                }
            }
            catch (Exception)
            {
                try
                {
                    RegistryKey rkp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                    string osFullName = rkp.GetValue("ProductName") as string;
                    rkp.Close();
                    if (!string.IsNullOrEmpty(osFullName))
                    {
                        osName = osFullName;
                    }
                }
                catch (Exception)
                {
                    //use default name
                }
            }

            return osName;
        }

        public static string GetOSVersion()
        {
            string result = "";
            try
            {
                // Reads the CurrentVersion registry value as text, returning "" when the key is
                // missing or the read throws.
                RegistryKey rkp = Registry.LocalMachine;
                rkp = rkp.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\");
                if (rkp != null)
                {
                    result = rkp.GetValue("CurrentVersion").ToString();
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public static string GetHelpVersion3()
        {
            // Gives Environment's major.minor, for example "6.1", without the kernel32.dll
            // replacement that getOS applies. GetOsVersion below returns the same text.
            string version = System.Environment.OSVersion.Version.Major + "." + System.Environment.OSVersion.Version.Minor;
            return version;
        }

        public static string GetOsVersion()
        {
            return string.Format("{0}.{1}", System.Environment.OSVersion.Version.Major, System.Environment.OSVersion.Version.Minor);
        }


        #region 从dll获取操作系统


        /// <summary>
        /// Reads the version resource from a fixed system32 path and returns null on any failure;
        /// callers treat null as "unavailable".
        /// </summary>
        public static FileVersionInfo GetKernel32FileVersionInfo()
        {
            FileVersionInfo fvi = null;
            try
            {
                fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(@"c:\windows\system32\kernel32.dll");
            }
            catch (Exception)
            { }
            return fvi;
        }


        /// <summary>
        /// Works from the FileVersion string rather than the numeric parts, so "10.0.19041.1"
        /// yields "10.0". A string with fewer than three parts, or any exception, yields "".
        /// </summary>
        public static string GetOSVersionFromDll()
        {
            string result = "";
            try
            {
                FileVersionInfo fvi = GetKernel32FileVersionInfo();
                if (fvi == null)
                {
                    return result;
                }
                string[] versions = null;
                if (fvi.FileVersion.IndexOf(".") > 0)
                {
                    versions = fvi.FileVersion.Split('.');
                }

                if (versions.Length > 2)
                {
                    result = versions[0] + "." + versions[1];
                }
            }
            catch (Exception)
            { }            
            return result;

        }

        /// <summary>
        /// Returns any version other than "6.2" unchanged. For "6.2" it substitutes kernel32.dll's
        /// product major.minor, or returns "" when that is unavailable or its major part is 0;
        /// ThisMachine then keeps its original version.
        /// </summary>
        public static string GetOSVersionInfoFromDll(string version)
        {           
            if (version.Equals("6.2"))
            {
                string result = string.Empty;
                try
                {
                    FileVersionInfo fvi = GetKernel32FileVersionInfo();
                    if (fvi != null && fvi.ProductMajorPart != 0)
                    {
                        result = string.Format("{0}.{1}", fvi.ProductMajorPart, fvi.ProductMinorPart);
                    }
                }
                catch (Exception)
                { }
                return result;
            }

            return version;
        }

        /// <summary>
        /// windows操作系统
        /// </summary>
        /// <returns></returns>
        public static string getOS()
        {            
            // Derives major.minor the same way ThisMachine does, but returns the text directly,
            // passing through an empty result where ThisMachine would keep the Environment
            // version.
            return GetOSVersionInfoFromDll(new Version(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor).ToString());
        }
        #endregion

        /// <summary>
        /// The sequential layout and 128-character inline string match the Win32 OSVERSIONINFO
        /// structure, so GetVersionEx can fill it in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct OSVERSIONINFO
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }
        #endregion
    }
   
}
