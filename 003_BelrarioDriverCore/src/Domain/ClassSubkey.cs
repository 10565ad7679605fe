/*
 * Reads device class keys under HKLM\System\CurrentControlSet\Control\Class, named by class GUID
 * string, for Category.Create. Every method catches any exception and returns an empty string or
 * false instead, so a missing or unreadable key never throws to the caller.
 */
using System;
using Microsoft.Win32;

namespace Belrario.Driver.Core.Domain
{
    public class ClassSubkey
    {
        static readonly string CLASS_SUBKEY_FORMAT = @"System\CurrentControlSet\Control\Class\";

        public static string GetFullName(string classGuid)
        {
            try
            {
                // A missing key returns null; the GetValue call then throws, the catch swallows
                // it, and the method returns an empty string.
                RegistryKey subkeyRegistryKey = Registry.LocalMachine.OpenSubKey(CLASS_SUBKEY_FORMAT + classGuid);
                // A null name reads the key's default value, the class display name.
                string full_name = (string)subkeyRegistryKey.GetValue(null, string.Empty);
                subkeyRegistryKey.Close();
                return full_name;
            }
            catch
            {
            }

            return String.Empty;
        }

        public static string GetName(string classGuid)
        {
            try
            {
                RegistryKey subkeyRegistryKey = Registry.LocalMachine.OpenSubKey(CLASS_SUBKEY_FORMAT + classGuid);
                string name = (string)subkeyRegistryKey.GetValue("Class", string.Empty);
                subkeyRegistryKey.Close();
                return name;
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Only checks that the key opens; the opened key is not closed here.
        /// </summary>
        public static bool Exists(string classGuid)
        {
            try
            {
                if (Registry.LocalMachine.OpenSubKey(CLASS_SUBKEY_FORMAT + classGuid) == null)
                {
                    return false;
                }
                return true;
            }
            catch
            { }

            return false;
        }
    }
}
