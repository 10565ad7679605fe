/*
 * Static readers that turn registry values into strings, string arrays or bytes, returning empty
 * fallbacks instead of null when a value is missing or of another type.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// 提供读取注册表键值方法
    /// </summary>
    public class RegistryKeyHelper
    {
        /// <summary>
        /// 类型为REG_SZ
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetString(RegistryKey regKey, string name)
        {
            // Missing values and non-string types such as DWORD give an empty string;
            // REG_EXPAND_SZ arrives already expanded by GetValue.
            object obj = regKey.GetValue(name);
            if (obj == null)
                return string.Empty;
            if (obj is byte[])
                return Encoding.UTF8.GetString((byte[])obj).Replace("\0", string.Empty);
            string str = obj as string;
            if (str == null)
                return string.Empty;
            return str;
        }

        public static string GetStringDescriptionPart(RegistryKey regKey, string name)
        {
            string description = GetString(regKey, name);
            // Handles indirect strings of the form @source;fallback: "@oem1.inf,%desc%;USB Mouse"
            // gives "USB Mouse", while a fallback still holding a % token gives an empty string.
            if (description != string.Empty && description.StartsWith("@") && description.Contains(";"))
            {
                string temp = description.Substring(description.IndexOf(";") + 1);
                if (temp.Contains("%"))
                    return string.Empty;
                return temp;
            }
            else
                return description;
        }

        /// <summary>
        /// 类型为REG_MULTI_SZ
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string[] GetMultiString(RegistryKey regKey, string name)
        {
            object obj = regKey.GetValue(name);
            // A missing or non-multi-string value gives one empty element, so index 0 is always
            // readable.
            if (!(obj is string[]))
                return new string[] { string.Empty };
            return (string[])obj;
        }

        /// <summary>
        /// 类型为REG_BINARY
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static byte[] GetBinary(RegistryKey regKey, string name)
        {
            // Null when the value is missing or not binary.
            return regKey.GetValue(name) as byte[];
        }
    }
}
