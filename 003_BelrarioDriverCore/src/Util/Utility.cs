using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace Belrario.Driver.Core.Util
{
    public static class Utility
    {
        /// <summary>
        /// A byte count in the largest unit that keeps it at 1 or more: 1536 gives "1.50 KB".
        /// </summary>
        public static string FileSizeUnit(double size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            int unit = 0;
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return unit == 0 ? string.Format("{0} {1}", size, units[unit]) : string.Format("{0:0.00} {1}", size, units[unit]);
        }

        public static string StringArrayToString(string[] array, string separator)
        {
            return array == null ? string.Empty : string.Join(separator, array);
        }

        /// <summary>
        /// The message of the innermost exception.
        /// </summary>
        public static string get_inner_excetion_message(this Exception e)
        {
            while (e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e.Message;
        }

        public static bool is_service_disabled(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                return service.StartType == ServiceStartMode.Disabled;
            }
        }

        public static bool is_service_stopped(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                return service.Status == ServiceControllerStatus.Stopped;
            }
        }

        /// <summary>
        /// Runs a program hidden and waits for it to end.
        /// </summary>
        public static void run_command(string fileName, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
            info.CreateNoWindow = true;
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Writes a registry key to a .reg file with reg.exe.
        /// </summary>
        public static void export_registry(string key, string filePath)
        {
            run_command("reg", "export \"" + key + "\" \"" + filePath + "\" /y");
        }
    }
}
