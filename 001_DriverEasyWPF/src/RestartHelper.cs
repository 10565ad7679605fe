/*
 * Turns the command-line arguments into static flags and values that other code reads later, so
 * all state here is shared process-wide; ParseArgs is an instance method but writes only statics.
 * The first argument is either the feedback URI literal, "--scan", or a boolean restart flag. In
 * the restart case it is followed by an action keyword and that action's parameters. All parsing
 * sits in one try block, so any failure is reported and swallowed, and flags assigned before the
 * failing step stay set.
 */
using System;
using System.Linq;

namespace DriverEasyWPF
{
    using Belrario.Driver.Core.Domain;
    using Belrario.Driver.Core.Util;
    using DriverEasyWPF.Utils;
    public class RestartHelper
    {
        private static bool isTheFreeFirst = true;
        /// <summary>
        /// Stays -1 unless the Uninstall branch or the numeric fallback assigns it.
        /// </summary>
        private static int item = -1;

        public static bool IsRestart { get; set; }
        public static bool IsTheFreeFirst { get { return isTheFreeFirst; } set { isTheFreeFirst = value; } }
        public static bool IsScheduleAutoScan { get; set; }
        public static bool Is_Open_Feedback { get; set; }
        public static string Device_Instance_Path { get; set; }
        public static string Updated_Date { get; set; }
        public static bool Is_Uninstall_Background { get; set; }
        public static int Uninstall_Number { get; set; }
        public static string Uninstall_Device_Path { get; set; }
        public static string Uninstall_Device_Desc { get; set; }
        public static int Item { get { return item; } set { item = value; } }
        public static int[] ItemArray { get; set; }
        public static bool IsHardwareInfo { get; set; }
        public static bool IsDriverUninstall { get; set; }
        public static bool IsDriverInstall { get; set; }
        public static bool IsDriverRestore { get; set; }
        public static bool IsDriverBackup { get; set; }
        public static bool IsScheduleAction { get; set; }
        public static bool IsRollback { get; set; }
        public static bool IsRollbackInHistory { get; set; }
        public static string DriverBackupSelected { get; set; }

        public void ParseArgs(string[] args)
        {
            try
            {
                // An empty args array throws IndexOutOfRangeException here and goes to the catch
                // with nothing set; every keyword comparison ignores case.
                if (args[0].Equals("drivereasy://feedback/", StringComparison.OrdinalIgnoreCase))
                {
                    Is_Open_Feedback = true;
                }
                else if (args[0].Equals("--scan", StringComparison.OrdinalIgnoreCase))
                {
                    RestartHelper.IsScheduleAutoScan = true;
                }
                else
                {
                    // A first argument other than "true" or "false" in any case makes
                    // Convert.ToBoolean throw, so nothing after this line is set.
                    IsRestart = Convert.ToBoolean(args[0]);
                    if (args[1].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        IsHardwareInfo = true;
                    }
                    else if (args[1].ToString().Equals("Uninstall", StringComparison.OrdinalIgnoreCase))
                    {
                        IsDriverUninstall = true;
                        Item = Convert.ToInt32(args[2]); 
                        // Uninstall, Restore, Schedule, Rollback and RollbackInHistory return
                        // early, so they never reach the ItemArray parsing below.
                        return;
                    }
                    else if (args[1].ToString().Equals("Restore", StringComparison.OrdinalIgnoreCase))
                    {
                        IsDriverRestore = true;
                        return;
                    }
                    else if (args[1].ToString().Equals("Schedule", StringComparison.OrdinalIgnoreCase))
                    {
                        IsScheduleAction = true;
                        return;
                    }
                    else if (args[1].ToString().Equals("Install", StringComparison.OrdinalIgnoreCase))
                    {
                        IsDriverInstall = true;
                    }
                    else if (args[1].ToString().Equals("Backup", StringComparison.OrdinalIgnoreCase))
                    {
                        IsDriverBackup = true;
                        DriverBackupSelected = args[2];
                    }
                    else if (args[1].ToString().Equals("Rollback", StringComparison.OrdinalIgnoreCase))
                    {
                        IsRollback = true;
                        Device_Instance_Path = args[2];
                        return;
                    }
                    else if (args[1].ToString().Equals("RollbackInHistory", StringComparison.OrdinalIgnoreCase))
                    {
                        IsRollbackInHistory = true;
                        Device_Instance_Path = args[2];
                        Updated_Date = args[3];
                        return;
                    }
                    else if (args[1].ToString().Equals("UninstallBackground", StringComparison.OrdinalIgnoreCase))
                    {
                        Is_Uninstall_Background = true;
                        Uninstall_Device_Path = args[2];
                        Uninstall_Device_Desc = args[3];
                    }
                    else
                    {
                        // Any keyword not matched above is taken as an item number. For example,
                        // args {"true", "5", "1,2,3"} give IsRestart true, Item 5 and, through the
                        // step below, ItemArray [1, 2, 3].
                        Item = Convert.ToInt32(args[1]);
                    }
                    // Only branches that did not return get here, and Backup is excluded since its
                    // args[2] is already stored as DriverBackupSelected. Every comma-separated
                    // piece must parse as an int, or the whole ItemArray assignment throws into
                    // the catch.
                    if (args.Length > 2 && !(args[1].ToString().Equals("Backup", StringComparison.OrdinalIgnoreCase)))
                    {
                        ItemArray = args[2].Split(',').Select(x => Convert.ToInt32(x)).ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the message from Utility.get_inner_excetion_message together with the
                // startup version string. The exception is not rethrown, so the caller cannot tell
                // that parsing failed.
                GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), Utility.get_inner_excetion_message(ex), 0);               
            }
        }


    }
}
