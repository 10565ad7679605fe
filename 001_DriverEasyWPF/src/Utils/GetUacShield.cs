/*
 * Produces a WPF bitmap of the Windows shield icon. On Windows versions with a major number of 6
 * or higher, it asks the shell for the small stock shield icon through SHGetStockIconInfo. On
 * older versions it falls back to the System.Drawing shield icon. Either icon handle is converted
 * with Imaging.CreateBitmapSourceFromHIcon.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace DriverEasyWPF.Utils
{
    class GetUacShield
    {
        public enum SHSTOCKICONID : uint
        {
            /// <summary>
            /// The shell stock icon identifier for the shield, the only identifier declared here.
            /// </summary>
            SIID_SHIELD = 77,
        }

        [Flags]
        public enum SHGSI : uint
        {
            /// <summary>
            /// SHGSI_ICON asks for an icon handle in hIcon, and SHGSI_SMALLICON selects the small
            /// size instead of the large default.
            /// </summary>
            SHGSI_ICON = 0x000000100,
            SHGSI_SMALLICON = 0x000000001,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHSTOCKICONINFO
        {
            public UInt32 cbSize;
            public IntPtr hIcon;
            public Int32 iSysImageIndex;
            public Int32 iIcon;
            /// <summary>
            /// A fixed 260-character inline buffer, so the managed layout matches the native
            /// struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }

        [DllImport("Shell32.dll", SetLastError = false)]
        public static extern Int32 SHGetStockIconInfo(SHSTOCKICONID siid,
            SHGSI uFlags, ref SHSTOCKICONINFO psii);

        public BitmapSource GetShield()
        {
            BitmapSource shieldSource = null;
            if (Environment.OSVersion.Version.Major >= 6) // Windows Vista or higher
            {
                SHSTOCKICONINFO sii = new SHSTOCKICONINFO();
                // The shell reads cbSize to know the struct layout, so it must be set before the
                // call.
                sii.cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO));
                // A failing HRESULT becomes an exception here, so no bitmap is built from an unset
                // handle.
                Marshal.ThrowExceptionForHR(SHGetStockIconInfo(SHSTOCKICONID.SIID_SHIELD,
                    SHGSI.SHGSI_ICON | SHGSI.SHGSI_SMALLICON, ref sii));
                // Int32Rect.Empty converts the whole icon at its native size.
                shieldSource = Imaging.CreateBitmapSourceFromHIcon(
                    sii.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            else
            {
                shieldSource = Imaging.CreateBitmapSourceFromHIcon(
                    SystemIcons.Shield.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            return shieldSource;
        }
    }
}
