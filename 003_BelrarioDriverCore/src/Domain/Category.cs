/*
 * Builds device categories from a device's registry subkey by resolving three things: the class
 * GUID, the short class name and a display name. These come from the device key's ClassGUID, Class
 * and Driver values, from the class registry key through ClassSubkey, and from setupapi class
 * descriptions. Create tries them in a fixed order, and a setupapi description, when one is found,
 * replaces any name read from the registry. A device with no ClassGUID, or one where neither a
 * name nor a full name can be found, gets the unknown category. ClassIcon asks setupapi for the
 * icon again on every read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;

namespace Belrario.Driver.Core.Domain
{
    public class Category
    {
        
        private string guid;
		private string name;
		private string fullName;
		private IList<Device> devices;
		
        /// <summary>
        /// Private, so instances come only from Create and CreateUnknownCategory; each starts with
        /// an empty, non-null device list.
        /// </summary>
        private Category()
		{
			devices = new List<Device>();
		}

		/// <summary>
		/// Defaults for the unknown category; CreateUnknownCategory replaces UNKNOWN_FULL_NAME with
		/// the setupapi description when that call returns a non-empty one.
		/// </summary>
		static readonly string UNKNOWN_NAME = "Unknown";
		static readonly string UNKNOWN_FULL_NAME = "Other devices";
		public static readonly string UNKNOWN_GUID = "{4D36E97E-E325-11CE-BFC1-08002BE10318}";
		public static readonly string DisplayGuid = "{4D36E968-E325-11CE-BFC1-08002BE10318}";
		public static readonly string PrinterGuid = "{4D36E979-E325-11CE-BFC1-08002BE10318}";

        /// <summary>
        /// The BOOL result is declared as IntPtr, and ClassIcon compares it as an int.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet=CharSet.Ansi, ExactSpelling = true)]
        static extern IntPtr SetupDiLoadClassIcon(ref STRUCT_GUID guid_struct, out IntPtr hIcon, out IntPtr iconIndex);

        /// <summary>
        /// ANSI binding used by get_class_description with a fixed buffer; the last argument is
        /// declared as a value, and the caller passes zero.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDescription")]
        private static extern Boolean SetupDiGetClassDescription(ref STRUCT_GUID guid_struct, System.Text.StringBuilder classDescription,
            int classDescriptionSize, UInt32 requriedSize);

        /// <summary>
        /// Capacity in characters of the StringBuilder handed to the ANSI description call; longer
        /// descriptions do not fit.
        /// </summary>
        const int MAX_CLASS_DESCRIPTION_SIZE = 260; 

		/// <summary>
		/// Unicode overload used by GetClassDescription in two calls: the first asks for the size,
		/// the second fills a buffer of that size.
		/// </summary>
		[DllImport("setupapi", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool SetupDiGetClassDescription(
			ref Guid classGuid,
			IntPtr classDescription,
			int classDescriptionSize,
			out int requriedSize);

		public string Guid
		{
			get { return guid; }
			set { guid = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string FullName
		{
			get { return fullName; }
			set { fullName = value; }
		}

		public IList<Device> Devices
		{
			get { return devices; }
			set { devices = value; }
		}

        public Icon ClassIcon
        {
            get
            {
                IntPtr iconPtr;
                IntPtr indexPtr;
                // guid must parse as a Guid here, otherwise the Guid constructor throws
                // FormatException out of the getter.
                STRUCT_GUID guidStruct = STRUCT_GUID.ConvertGuidToStructGuid(new Guid(guid));
                int iResult = SetupDiLoadClassIcon(ref guidStruct, out iconPtr, out indexPtr).ToInt32();

                // A positive result is taken as success, and the handle goes to
                // WinDDK.ToOwnedIcon; zero or a negative int yields null.
                if (iResult > 0)
                {
                    return WinDDK.ToOwnedIcon(iconPtr);
                }

                return null;
            }
        }

        /// <summary>
        /// Plain string equality, so it is case-sensitive: a lowercase form of UNKNOWN_GUID does
        /// not count as unknown.
        /// </summary>
        public bool IsUnknown()
        {
            if (guid == UNKNOWN_GUID)
                return true;

            return false;
        }

		public static Category Create(RegistryKey deviceSubkey)
		{
			string classGuid = (string) deviceSubkey.GetValue("ClassGUID", string.Empty);

			// A missing or empty ClassGUID value ends the lookup at once with the unknown
			// category.
			if (string.IsNullOrEmpty(classGuid))
            {
                return CreateUnknownCategory();
            }

			string name = (string) deviceSubkey.GetValue("Class", string.Empty);
			string fullName = null;
			// A well-formed GUID takes its full name from the class key, but only if that key
			// exists; otherwise fullName stays null for now.
			if (IsClassGuidFormatted(classGuid))
			{
				if (ClassSubkey.Exists(classGuid))
				{
					fullName = ClassSubkey.GetFullName(classGuid);
				}
			}
			else
			{
				// Fallback for a malformed ClassGUID: the Driver value's prefix before the first
				// backslash, for example "{X}\0003" gives "{X}". If that prefix names an existing
				// class key, it replaces the GUID, the name and the full name.
				string deviceKey = GetDeviceKey(deviceSubkey);
				if (IsClassGuidFormatted(deviceKey) && ClassSubkey.Exists(deviceKey))
				{
					fullName = ClassSubkey.GetFullName(deviceKey); 
					name = ClassSubkey.GetName(deviceKey);
					classGuid = deviceKey;
				}
			}

            // Runs after both branches, so the setupapi description wins over any registry full
            // name. The ANSI call is tried first; a Win32Exception from the Unicode call
            // propagates out of Create.
            if (IsClassGuidFormatted(classGuid))
            {
                string description = get_class_description(classGuid);
                if (string.IsNullOrEmpty(description))
                {
                    description = GetClassDescription(new Guid(classGuid));
                }
                if (!string.IsNullOrEmpty(description))
                {
                    fullName = description;
                }
            }      

			if (string.IsNullOrEmpty(fullName) && string.IsNullOrEmpty(name))
			{
                return CreateUnknownCategory();
            }

			// Example: Class "Net" with no description and no class-key name gives FullName "Net".
			if (string.IsNullOrEmpty(fullName) && !string.IsNullOrEmpty(name))
			{
				fullName = name;
			}

			Category category = new Category();
			category.Guid = classGuid;
			category.Name = name;
			category.FullName = fullName;

			return category; 
		}

        /// <summary>
        /// Returns the buffer's text when the call succeeds, and also when it fails with a last
        /// error of 0; any other failure yields an empty string. The input must parse as a Guid.
        /// </summary>
        private static string get_class_description(string class_guid)
        {
            string description = string.Empty;
            STRUCT_GUID guidStruct = STRUCT_GUID.ConvertGuidToStructGuid(new Guid(class_guid));

            System.Text.StringBuilder described_class_descrition = new System.Text.StringBuilder(MAX_CLASS_DESCRIPTION_SIZE);
            if (SetupDiGetClassDescription(ref guidStruct, described_class_descrition, MAX_CLASS_DESCRIPTION_SIZE, 
                (UInt32)(int)IntPtr.Zero))
            {

                description = described_class_descrition.ToString();
            }
            else if (Marshal.GetLastWin32Error() == 0)
            {
                description = described_class_descrition.ToString();
            }

            return description;
        }

        /// <summary>
        /// Performs the same two-step description lookup as Create (ANSI, then Unicode) without
        /// reading any registry value. It returns null when both calls find nothing.
        /// </summary>
        public static string get_class_native_name(string class_guid)
        {
            string native_name = string.Empty;
            native_name = get_class_description(class_guid);
            if (string.IsNullOrEmpty(native_name))
            {
                native_name = GetClassDescription(new Guid(class_guid));
            }
            return native_name;
        }

        /// <summary>
        /// Each read builds a fresh instance, and so calls setupapi again.
        /// </summary>
        public static Category unknown_category { get { return CreateUnknownCategory(); } }

        private static Category CreateUnknownCategory()
        {
            Category category = new Category();
            category.Guid = UNKNOWN_GUID;
            category.Name = UNKNOWN_NAME;
            category.FullName = UNKNOWN_FULL_NAME;
            string native_name = get_class_description(UNKNOWN_GUID);
            if (!string.IsNullOrEmpty(native_name))
            {
                category.FullName = native_name;
            }
            return category;
        }

        /// <summary>
        /// A 38-character string wrapped in braces is accepted on its shape alone. Any other string
        /// counts only if the Guid constructor parses it, for example 32 bare hex digits. "{ABC}"
        /// fails the shape test, then throws FormatException when parsed, and so gives false.
        /// </summary>
        private static bool IsClassGuidFormatted(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            if (guid.Length == 38 && guid.StartsWith("{") && guid.EndsWith("}"))
            {
                return true;
            }

            bool result = false;

            try
            {
                STRUCT_GUID.ConvertGuidToStructGuid(new Guid(guid));
                result = true;
            }
            catch (FormatException)
            {
            }

            return result;
        }

		/// <summary>
		/// A missing Driver value yields an empty string, and a value without a backslash is
		/// returned whole.
		/// </summary>
		private static string GetDeviceKey(RegistryKey registryKey)
		{
			string driverKeyString = (string)registryKey.GetValue("Driver", string.Empty);
			string deviceKeyString = driverKeyString;

			if (driverKeyString.Contains("\\"))
			{
				deviceKeyString = driverKeyString.Substring(0, driverKeyString.IndexOf('\\'));
			}

			return deviceKeyString;
		}

        /// <summary>
        /// The first call reports the needed length in characters, including the terminator; 0
        /// means no description and returns null. The buffer holds length*2 bytes for UTF-16, and
        /// length-1 characters are read back so the terminator is dropped. The buffer is freed in
        /// finally even when the second call throws.
        /// </summary>
        public static string GetClassDescription(Guid classId)
        {
            int length;

            SetupDiGetClassDescription(ref classId, IntPtr.Zero, 0, out length);
            if (length == 0)
            {
                return null;
            }

            IntPtr buffer = Marshal.AllocCoTaskMem(length * 2);
            try
            {
                if (!SetupDiGetClassDescription(ref classId, buffer, length, out length))
                {
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }

                return Marshal.PtrToStringUni(buffer, length - 1);
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }

        /// <summary>
        /// Field layout matching the native GUID: a 32-bit value, two 16-bit values, then 8 bytes.
        /// </summary>
        private struct STRUCT_GUID
        {
            public UInt32 Data1;
            public UInt16 Data2;
            public UInt16 Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data4;

            public static STRUCT_GUID ConvertGuidToStructGuid(Guid value)
            {
                STRUCT_GUID result = new STRUCT_GUID();
                // Guid.ToByteArray stores the first three fields little-endian, and BinaryReader
                // reads little-endian, so Data1 to Data3 keep the Guid's own field values.
                MemoryStream stream = new MemoryStream(value.ToByteArray());
                BinaryReader reader = new BinaryReader(stream);
                result.Data1 = reader.ReadUInt32();
                result.Data2 = reader.ReadUInt16();
                result.Data3 = reader.ReadUInt16();
                result.Data4 = reader.ReadBytes(8);
                reader.Close();
                stream.Close();
                return result;
            }
        }
    }

}
