/*
 * Turns a class GUID string or a Device into a WPF image of the SetupAPI class icon. Convert first
 * builds a fallback image from the icon of a fixed class GUID. It then resolves a GUID from the
 * value and loads that class's icon. Icon indexes it refuses, and exceptions such as an unparsable
 * GUID, lead to the fixed GUID's icon, while any failed load returns the fallback. Each native
 * icon handle is destroyed after a BitmapSource has been made from it.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Data;
using Belrario.Driver.Core.Domain;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Drawing;

namespace DriverEasyWPF.Converter
{
    public class GuidToImgConverter : System.Windows.Data.IValueConverter
    {
        [DllImport("setupapi.dll", EntryPoint = "SetupDiLoadClassIcon", ExactSpelling = true, SetLastError = true)]
        private static extern bool SetupDiLoadClassIcon(ref WIN_GUID classGuid, out IntPtr largeIcon, out IntPtr miniIconIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Field-by-field GUID layout for the native declaration above; Data4 is marshaled as an
        /// inline 8-byte array.
        /// </summary>
        public struct WIN_GUID
        {
            public uint Data1;
            public ushort Data2;
            public ushort Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data4;

            /// <summary>
            /// Guid.ToByteArray stores the first three fields little-endian, and BinaryReader reads
            /// little-endian, so the fields get the GUID's own values. Example:
            /// 00112233-4455-6677-8899-aabbccddeeff gives Data1 0x00112233, Data2 0x4455 and Data3
            /// 0x6677, with the last 8 bytes copied into Data4 in order.
            /// </summary>
            public static WIN_GUID WinGuidFromGuid(Guid guid)
            {
                WIN_GUID win_GUID;
                win_GUID = new WIN_GUID();
                System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(new System.IO.MemoryStream(guid.ToByteArray()));
                win_GUID.Data1 = binaryReader.ReadUInt32();
                win_GUID.Data2 = binaryReader.ReadUInt16();
                win_GUID.Data3 = binaryReader.ReadUInt16();
                win_GUID.Data4 = binaryReader.ReadBytes(8);
                binaryReader.Close();
                return win_GUID;
            }
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = "{4d36e97d-e325-11ce-bfc1-08002be10318}";
            Guid defaultGuid = new Guid(text);
            IntPtr defaultIconHandle = IntPtr.Zero;
            int defaultIconIndex = 0;
            // NativeMethods.SetupDiLoadClassIcon reports success as a nonzero int. This first load
            // builds the image returned whenever no better icon is found.
            bool flag = NativeMethods.SetupDiLoadClassIcon(ref defaultGuid, out defaultIconHandle, out defaultIconIndex) != 0;
            ImageSource result;
            if (flag)
            {
                // Icon.FromHandle does not take ownership of the handle, so disposing the Icon
                // leaves it alive; the explicit DestroyIcon calls release it.
                using (Icon icon = Icon.FromHandle(defaultIconHandle))
                {
                    result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
                }
            }
            else
            {
                using (Icon icon = Icon.FromHandle(defaultIconHandle))
                {
                    result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
                }
            }
            if (defaultIconHandle != IntPtr.Zero)
            {
                DestroyIcon(defaultIconHandle);
            }
            // A null value gets the fallback image with no further native call.
            if (value == null)
            {
                return result;
            }
            string classGuid = string.Empty;
            if (value is string)
            {
                classGuid = (string)value;
            }
            else
            {
                // A value that is neither a string nor a Device makes device null, and the next
                // line throws.
                Device device = value as Device;
                string driverKey = device.DriverKey;
                // A DriverKey such as "{guid}\0003" yields the text before the first backslash.
                // Without a backslash, the GUID comes from NtordeVik, and a missing one returns
                // the fallback.
                if (driverKey != null && driverKey.Contains("\\"))
                {
                    driverKey = driverKey.Split('\\')[0];
                    classGuid = driverKey;
                }
                else
                {
                    if (device.NtordeVik == null || string.IsNullOrEmpty(device.NtordeVik.ClassGuid))
                    {
                        return result;
                    }
                    classGuid = device.NtordeVik.ClassGuid;
                }
            }
            ImageSource result2;
            try
            {
                // A malformed string makes new Guid throw FormatException, which moves control to
                // the catch block.
                Guid guid2 = new Guid(classGuid);
                IntPtr iconHandle;
                int iconIndex;
                flag = (NativeMethods.SetupDiLoadClassIcon(ref guid2, out iconHandle, out iconIndex) != 0);
                if (flag)
                {
                    // For indexes 100, 101 and 102, the handle is destroyed and the fixed GUID's
                    // icon is loaded instead.
                    if (iconIndex != 101 && iconIndex != 100 && iconIndex != 102)
                    {
                        using (Icon icon = Icon.FromHandle(iconHandle))
                        {
                            result2 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
                            DestroyIcon(iconHandle);
                            return result2;
                        }
                    }
                    DestroyIcon(iconHandle);
                    classGuid = "{4d36e97d-e325-11ce-bfc1-08002be10318}";
                    Guid guid3 = new Guid(classGuid);
                    flag = (NativeMethods.SetupDiLoadClassIcon(ref guid3, out iconHandle, out iconIndex) != 0);
                    if (flag)
                    {
                        using (Icon icon = Icon.FromHandle(iconHandle))
                        {
                            result2 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
                            DestroyIcon(iconHandle);
                            return result2;
                        }
                    }
                }
            }
            catch (Exception)
            {
                classGuid = "{4d36e97d-e325-11ce-bfc1-08002be10318}";
                Guid guid4 = new Guid(classGuid);
                IntPtr iconHandle;
                int iconIndex;
                flag = (NativeMethods.SetupDiLoadClassIcon(ref guid4, out iconHandle, out iconIndex) != 0);
                if (flag)
                {
                    // Unlike the try path, only index 101 is refused here.
                    if (iconIndex != 101)
                    {
                        using (Icon icon = Icon.FromHandle(iconHandle))
                        {
                            result2 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
                            DestroyIcon(iconHandle);
                            return result2;
                        }
                    }
                    DestroyIcon(iconHandle);
                    classGuid = "{4d36e97d-e325-11ce-bfc1-08002be10318}";
                    Guid guid5 = new Guid(classGuid);
                    flag = (NativeMethods.SetupDiLoadClassIcon(ref guid5, out iconHandle, out iconIndex) != 0);
                    if (flag)
                    {
                        using (Icon icon = Icon.FromHandle(iconHandle))
                        {
                            result2 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
                            DestroyIcon(iconHandle);
                            return result2;
                        }
                    }
                }
            }
            // Reached when a native load fails; it returns the image from the first fixed-GUID
            // load.
            return result;
        }

        /// <summary>
        /// Unlike Convert, it passes Int32Rect.Empty as the source rectangle and never destroys the
        /// icon's handle.
        /// </summary>
        public static System.Windows.Media.ImageSource ToIcon2ImageSource(System.Drawing.Icon icon)
        {
            if (icon == null)
            {
                throw new ArgumentNullException("icon", "The icon can not be null.");
            }
            else
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
