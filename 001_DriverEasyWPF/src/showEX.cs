/*
 * Turns command-line arguments into static flags and indices that other code can read after
 * startup. showArgs first checks for a scan request. Otherwise it treats the first argument as a
 * restart flag and the second as a mode keyword or a numeric item index, which may be followed by
 * a comma-separated index list. The static constructor sets IsTheFreeFirst to true and Item to -1
 * before any member is used, so -1 remains when no index is given.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using System.Windows.Media.Animation;

namespace DriverEasyWPF
{
    public class showEX
    {
        static showEX()
        {
            showEX.IsTheFreeFirst = true;
            showEX.Item = -1;
        }

        public static bool IsRestart
        {
            get;
            set;
        }

        public static bool IsTheFreeFirst
        {
            get;
            set;
        }
        public static bool IsScheduleAutoScan
        {
            get;
            set;
        }
        public static int Item
        {
            get;
            set;
        }
        public static int[] ItemArray
        {
            get;
            set;
        }
        public static bool IsHardwareInfo
        {
            get;
            set;
        }
        public static bool IsDriverUninstall
        {
            get;
            set;
        }
        public static bool isDriverInstall
        {
            get;
            set;
        }
        public static bool isDriverRestore
        {
            get;
            set;
        }

        /// <summary>
        /// This needs at least one argument, and at least two unless the first is --scan. args[0]
        /// must parse as a boolean such as "True" or "false", or Convert throws a FormatException.
        /// </summary>
        public void showArgs(String[] args)
        {
            if (args[0].Equals("--scan", StringComparison.OrdinalIgnoreCase))
            {
                showEX.IsScheduleAutoScan = true;
                return;
            }
            showEX.IsRestart = Convert.ToBoolean(args[0]);
            if (args[1].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                showEX.IsHardwareInfo = true;
            }
            else if (args[1].ToString().Equals("Uninstall", StringComparison.OrdinalIgnoreCase))
            {
                showEX.IsDriverUninstall = true;
                showEX.Item = Convert.ToInt32(args[2]);
                return;
            }
            else if (args[1].ToString().Equals("Restore", StringComparison.OrdinalIgnoreCase))
            {
                // The Restore mode returns at once, so any later arguments are ignored.
                showEX.isDriverRestore = true;
                return;
            }
            else if (args[1].ToString().Equals("Install", StringComparison.OrdinalIgnoreCase))
            {
                showEX.isDriverInstall = true;
            }
            else
            {
                // Any other second argument must be an integer; for example, "3" sets Item to 3.
                showEX.Item = Convert.ToInt32(args[1]);
            }
            // For the hardware-info, install and numeric cases, a third argument such as "1,4,7"
            // becomes ItemArray {1, 4, 7}. An empty segment, as in "1,,4", makes ToInt32 throw.
            if (args.Length > 2)
                showEX.ItemArray = args[2].Split(',').Select(x => Convert.ToInt32(x)).ToArray();
        }
    }
}
