/*
 * Reports the running Windows version as "Major.Minor" and whether the process runs with 64-bit
 * pointers.
 */
using System;

namespace Belrario.Driver.Backup
{
    public class OsVersion
    {
        private static readonly string Architecture_32Bit = "x86";
        private static readonly string Architecture_64Bit = "amd64";

        public static string GetOsVersion(){
            return string.Format("{0}.{1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
        }

        public static bool Is64Bit()
        {
            // IntPtr.Size is 4 in a 32-bit process, so a 32-bit process on 64-bit Windows still
            // reports false.
            if (IntPtr.Size == 4)
            {
                return false;
            }
            return true;            
        }
    }
}
