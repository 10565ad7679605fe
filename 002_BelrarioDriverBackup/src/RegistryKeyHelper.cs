/*
 * Reads typed registry values from an open RegistryKey and turns missing or mismatched values into
 * empty fallbacks, except GetBinary, which returns null. GetStringDescriptionPart builds on
 * GetString to strip an indirect resource prefix from a description.
 */
using System;
using System.Linq;
using System.Text;

namespace Belrario.Driver.Backup
{
    /// <summary>
    /// 提供操作 Microsoft.Win32.RegistryKey 的静态方法。
    /// </summary>
    public class RegistryKeyHelper
    {
        /// <summary>
        /// 返回指定注册表项下的 String 值
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="name"></param>
        public static string GetString(Microsoft.Win32.RegistryKey regKey, string name)
        {
            object value = regKey.GetValue(name);
            //当key不存在时，返回空；
            if (value == null)
                return string.Empty;

            //当key是二进制时，返回UTF8编码的字符串
            if (value is byte[])
                return Encoding.UTF8.GetString((byte[])value);

            // Any other type, such as a DWORD boxed as int, gives an empty string rather than its
            // text.
            return (value as string) ?? string.Empty;
        }

        public static string GetStringDescriptionPart(Microsoft.Win32.RegistryKey regKey, string name)
        {
            string result = GetString(regKey, name);

            // Values of the form "@source;text" keep only the text after the first semicolon; e.g.
            // "@oem.inf,-100;Printer" gives "Printer".
            if (result != string.Empty && result.StartsWith("@") && result.Contains(";"))
            {
                result = result.Substring(result.IndexOf(";") + 1);
                //如果仍然是间接方式，则返回空
                if (result.Contains("%"))
                {
                    return string.Empty;
                }

                return result;
            }

            return result;
        }

        /// <summary>
        /// 返回指定注册表项下的 MultiString 值（即字符串集合）。
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="name"></param>
        public static string[] GetMultiString(Microsoft.Win32.RegistryKey regKey, string name)
        {
            object value = regKey.GetValue(name);

            // A missing value or one that is not a string array yields a one-element array holding
            // an empty string, never null or an empty array.
            return (value as string[]) ?? (new string[] { string.Empty });
        }
        /// <summary>
        /// 返回指定注册表项下的 Binary 数组。
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="name"></param>
        public static byte[] GetBinary(Microsoft.Win32.RegistryKey regKey, string name)
        {
            object value = regKey.GetValue(name);

            // Returns null when the value is missing or not binary, so callers must check the
            // result.
            return (value as byte[]);
        }
    }
}
