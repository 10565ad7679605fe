using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using Microsoft.Win32;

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

        /// <summary>
        /// A disk size in the decimal units that disk makers use: 500107862016 gives "500.1 GB".
        /// </summary>
        public static string ConvertToDiskSize(ulong size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = size;
            int unit = 0;
            while (value >= 1000 && unit < units.Length - 1)
            {
                value /= 1000;
                unit++;
            }
            return string.Format("{0:0.#} {1}", value, units[unit]);
        }

        /// <summary>
        /// How long ago from was, seen at to, as { count, language key }: the count is "-1" for a key
        /// that takes no number ("JustNow"), else it fills the key's {0} ("MinutesAgo", "HoursAgo", "DaysAgo").
        /// </summary>
        public static string[] DateDiffArray(DateTime from, DateTime to)
        {
            TimeSpan span = to - from;
            if (span.TotalMinutes < 1)
                return new string[] { "-1", "JustNow" };
            if (span.TotalHours < 1)
                return new string[] { span.Minutes.ToString(), "MinutesAgo" };
            if (span.TotalDays < 1)
                return new string[] { span.Hours.ToString(), "HoursAgo" };
            return new string[] { span.Days.ToString(), "DaysAgo" };
        }

        /// <summary>
        /// The time from the first date to the second: negative when the second is earlier.
        /// </summary>
        public static TimeSpan GetDateDiff(DateTime from, DateTime to)
        {
            return to - from;
        }

        /// <summary>
        /// The form of a SHA-256 code: long_parse_type is the whole hash in 64 lower-case hex digits.
        /// </summary>
        public enum Sha26ParseType
        {
            long_parse_type
        }

        public static string general_sha256_code(string text, Sha26ParseType parseType)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return ToHex(sha256.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        /// <summary>
        /// The MD5 of the text's UTF-8 bytes in 32 lower-case hex digits.
        /// </summary>
        public static string StringToMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private static string ToHex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// A path on a mapped network drive as its UNC path (Z:\a.txt gives \\server\share\a.txt), from the
        /// drive's RemotePath under HKCU\Network; any other path as it is.
        /// </summary>
        public static string get_unc_path(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':')
                return path;
            using (RegistryKey drive = Registry.CurrentUser.OpenSubKey("Network\\" + path.Substring(0, 1)))
            {
                string remotePath = drive == null ? null : drive.GetValue("RemotePath") as string;
                return string.IsNullOrEmpty(remotePath) ? path : remotePath.TrimEnd('\\') + path.Substring(2);
            }
        }
    }
}
