/*
 * Reads registry values into fixed result types, returning set fallbacks instead of throwing when
 * a value is missing or has the wrong type. It also writes one System Restore setting.
 * GetStringDescriptionPart builds on GetString to strip the "@file,%key%;" prefix from indirect
 * description strings.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Belrario.Driver.Core.Scan
{
    public class RegistryKeyHelper
    {
        /// <summary>
        /// Null gives an empty string. A binary byte[] is decoded as UTF-8 with NUL characters
        /// removed. Any other non-string type, such as a DWORD or a multi-string, also gives an
        /// empty string.
        /// </summary>
        public static string GetString(RegistryKey regKey, string name)
        {
            object value = regKey.GetValue(name);
            if (value == null)
            {
                return string.Empty;
            }
            if (value is byte[])
            {
                return Encoding.UTF8.GetString((byte[])value).Replace("\0", string.Empty);
            }
            string text = value as string;
            if (text == null)
            {
                return string.Empty;
            }

            return text;
        }
        //表达式格式为：MsOemB2.DeviceDesc=”@oem43.inf,%Device_Descb2%;Samsung SCX-3200 Series”
        public static string GetStringDescriptionPart(RegistryKey regKey, string name)
        {
            string str = GetString(regKey, name);
            if (str != string.Empty && str.StartsWith("@") && str.Contains(";"))
            {
                // Everything after the first ';' is kept, so "@a.inf,%K%;Name" gives "Name".
                string tmpstr = str.Substring(str.IndexOf(";") + 1);
                if (tmpstr.Contains("%"))
                    return string.Empty;// "@devmgr.inf,%CF_NAME_DESC%"表示表达此DriverDesc处为不可用
                return tmpstr;
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// Never returns null: anything other than string[] yields a single empty string, so
        /// callers can index [0].
        /// </summary>
        public static string[] GetMultiString(RegistryKey regKey, string name)
        {
            object value = regKey.GetValue(name);
            if (!(value is string[]))
            {
                return new string[] { string.Empty };
            }

            return (string[])value;
        }

        /// <summary>
        /// Unlike the other getters, returns null for a missing or non-binary value.
        /// </summary>
        public static byte[] GetBinary(RegistryKey regKey, string name)
        {
            object value = regKey.GetValue(name);
            if (!(value is byte[]))
            {
                return null;
            }
            return (byte[])value;
        }
        /// <summary>
        /// 注册表修改，允许创建系统还原点
        /// </summary>
        public static void CreateRestorePointFrequency()
        {
            // CreateSubKey opens the key under HKLM or creates it, which needs administrator
            // rights.
            RegistryKey MyReg = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\SystemRestore\\");
            // The string "0" is stored as DWORD 0, which removes the minimum interval Windows
            // enforces between restore point creations.
            MyReg.SetValue("SystemRestorePointCreationFrequency", "0", RegistryValueKind.DWord);
            MyReg.Close();
        }
    }
}
