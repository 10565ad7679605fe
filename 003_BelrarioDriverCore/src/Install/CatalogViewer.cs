using System;
using System.Runtime.InteropServices;

namespace Belrario.Driver.Core.Install
{
    /// <summary>
    /// Opens a driver catalog (.cat) through wintrust to read its attributes.
    /// </summary>
    public class CatalogViewer : IDisposable
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct CRYPTCATATTRIBUTE
        {
            public uint cbStruct;
            public IntPtr pwszReferenceTag;
            public uint dwAttrTypeAndAction;
            public uint cbValue;
            public IntPtr pbValue;
            public uint dwReserved;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CryptCATOpen(string fileName, uint openFlags, IntPtr hProv, uint publicVersion, uint encodingType);

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern bool CryptCATClose(IntPtr hCatalog);

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CryptCATGetCatAttrInfo(IntPtr hCatalog, string referenceTag);

        private const uint CRYPTCAT_OPEN_EXISTING = 0x4;
        private IntPtr handle;

        public CatalogViewer(string catPath)
        {
            handle = CryptCATOpen(catPath, CRYPTCAT_OPEN_EXISTING, IntPtr.Zero, 0, 0);
            if (handle == IntPtr.Zero || handle == new IntPtr(-1))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
        }

        /// <summary>
        /// The catalog's OSAttr, such as "2:6.1,2:6.2", that signs the INF; empty when it has none.
        /// </summary>
        public string GetOsAttr(string infFileName)
        {
            IntPtr attribute = CryptCATGetCatAttrInfo(handle, "OSAttr");
            if (attribute == IntPtr.Zero)
                return string.Empty;
            CRYPTCATATTRIBUTE value = (CRYPTCATATTRIBUTE)Marshal.PtrToStructure(attribute, typeof(CRYPTCATATTRIBUTE));
            return Marshal.PtrToStringUni(value.pbValue, (int)value.cbValue / 2).TrimEnd('\0');
        }

        public void Dispose()
        {
            CryptCATClose(handle);
        }
    }
}
