/*
 * Wraps the WMI SystemRestore and SystemRestoreConfig classes in root\DEFAULT to create restore
 * points and to check for them. Create writes a description of the form "productName: Installed
 * driverFileName", and Exists finds that text again by matching the description prefix in WQL and
 * then the file name in code. IsSysRestoreEnable tries to start the VSS service before it reads
 * the restore configuration. Create reports failures by throwing ManagementException, while the
 * query methods swallow WMI errors and answer false.
 */
using System;
using System.Linq;
using System.Management;

namespace Belrario.Driver.Core.Restore
{
    /// <summary>
    /// system restore 类， 用来判断是否开启系统还原 和创建还原点
    /// </summary>
    public class RestorePointer
    {
        public static void Create(string driverFileName, string productName)
        {
            CheckRestorePointFrequency(6.2);
            ManagementClass managementClass = new ManagementClass(new ManagementPath(@"root\DEFAULT:SystemRestore"));
            ManagementBaseObject mbo = managementClass.GetMethodParameters("CreateRestorePoint");
            mbo["Description"] = productName + ": Installed " + driverFileName;
            mbo["EventType"] = (int)OperationType.BEGIN_SYSTEM_CHANGE;
            mbo["RestorePointType"] = (int)RestorePointType.APPLICATION_INSTALL;

            ManagementBaseObject outParams = managementClass.InvokeMethod("CreateRestorePoint", mbo, null);

            int ret = Convert.ToInt32(outParams["ReturnValue"]);

            // The service-disabled code is tested before the general non-zero check, so turned-off
            // System Restore gets its own message. Any other non-zero return value goes into the
            // second exception's text.
            if (ret == (int)ERROR_RESULT.ERROR_SERVICE_DISABLED)
            {
                throw new ManagementException("System Restore has been turn off.");
            }

            if (ret != 0)
            {
                throw new ManagementException("Create Restore Point failure. error code is " + ret.ToString());
            }
        }

        private static readonly string vssServiceName = "VSS";

        /// <summary>
        /// 检测系统还原是否开启
        /// </summary>
        /// <returns>如果开启则返回true， 没有开启返回false</returns>
        public static bool IsSysRestoreEnable()
        {
            try
            {
               enable_vss_service();

                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"root\DEFAULT", "SELECT * FROM SystemRestoreConfig");

                uint retVal = 0;
                foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                {
                    // With several config objects the last one wins, and with none retVal stays 0.
                    // Only an RPSessionInterval of exactly 1 on the last object returns true, and
                    // any exception, including one from enable_vss_service, yields false.
                    retVal = Convert.ToUInt32(queryObj["RPSessionInterval"]);
                }
                if (retVal == 1)
                {
                    return true;
                }
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// 尝试启动VSS
        /// </summary>
        public static void enable_vss_service()
        {
            // A disabled service cannot be started, so its start type is first switched to demand
            // with sc and then it is started with net. A stopped service only needs the start, and
            // a running one is left alone.
            if (Belrario.Driver.Core.Util.Utility.is_service_disabled(vssServiceName))
            {
                string arg1 = "config VSS start= demand";
                string arg2 = "start VSS";
                Belrario.Driver.Core.Util.Utility.run_command("sc", arg1);
                Belrario.Driver.Core.Util.Utility.run_command("net", arg2);
            }
            else if (Belrario.Driver.Core.Util.Utility.is_service_stopped(vssServiceName))
            {
                string arg = "start VSS";
                Belrario.Driver.Core.Util.Utility.run_command("net", arg);
            }
        }

        private static void CheckRestorePointFrequency(double minOsVersion)
        {
            string strOsVersion = Domain.OsVersion.getOS();
            double sysver;
            if (!string.IsNullOrEmpty(strOsVersion))
            {
                sysver = System.Convert.ToDouble(strOsVersion);
                if (sysver >= minOsVersion )
                {
                    Scan.RegistryKeyHelper.CreateRestorePointFrequency();
                }
            }
        }

        private static string EscapeWqlString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Doubles backslashes before escaping quotes, so the backslashes added for quotes are
            // not doubled again. For example, a\b"c becomes a\\b\"c.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// 检测还原点是否已经创建过
        /// </summary>
        /// <param name="driverFileName">driver filename</param>
        /// <param name="productName">product name</param>
        /// <returns>如果创建过则返回true， 没有创建返回false</returns>
        public static bool Exists(string driverFileName, string productName)
        {
            string sDate = DateTime.UtcNow.ToString("yyyyMMdd");

            string sDate2 = DateTime.UtcNow.AddDays(1).ToString("yyyyMMdd");
            bool exists = false;
            try
            {
                // The window runs from today's UTC yyyyMMdd string up to tomorrow's, so only
                // points made on the current UTC day count. The LIKE prefix narrows the results to
                // this product, and Contains then checks for the driver file name in code.
                ManagementObjectSearcher mos = new ManagementObjectSearcher(@"root\DEFAULT", "SELECT * FROM SystemRestore WHERE CreationTime>=\"" + sDate + "\"  AND CreationTime<\"" + sDate2 + "\"  AND RestorePointType=10 AND Description LIKE \"" + EscapeWqlString(productName) + "%\"");
                foreach (ManagementBaseObject mbo in mos.Get())
                {
                    string description = mbo["Description"] as string;
                    if (!string.IsNullOrEmpty(description) && description.Contains(driverFileName))
                    {
                        exists = true;
                        break;
                    }
                }
            }
            catch (ManagementException)
            {
            }
            return exists;
        }


        public static bool TodayHasExists(string productName)
        {
            string sDate = DateTime.UtcNow.ToString("yyyyMMdd");
            string sDate2 = DateTime.UtcNow.AddDays(1).ToString("yyyyMMdd");
            bool exists = false;
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher(@"root\DEFAULT", "SELECT * FROM SystemRestore WHERE CreationTime>=\"" + sDate + "\"  AND CreationTime<\"" + sDate2 + "\"  AND RestorePointType=10 AND Description LIKE \"" + EscapeWqlString(productName) + "%\"");

                // Only whether at least one matching point exists matters, so the enumerator is
                // advanced once and disposed by the using block.
                using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = mos.Get().GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        ManagementObject mbo = (ManagementObject)enumerator.Current;
                        exists = true;
                    }
                }
            }
            catch (ManagementException)
            {
            }
            return exists;
        }
    }
}
