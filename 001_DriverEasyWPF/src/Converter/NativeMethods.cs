using System;
using System.Runtime.InteropServices;

namespace DriverEasyWPF.Converter
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Loads the icon of a device setup class; returns nonzero on success.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int SetupDiLoadClassIcon(ref Guid classGuid, out IntPtr largeIcon, out int miniIconIndex);
    }
}
