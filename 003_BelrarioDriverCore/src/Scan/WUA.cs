/*
 * Keeps a lazily created single WUA instance that carries the ScanTimeOut flag. It also defines
 * the WUADriver record for driver entries and filters hardware IDs by prefix through
 * CheckFilterHid.
 */
using System;

namespace Belrario.Driver.Core.Scan
{
    public class WUA
    {
       public struct WUADriver
        {
            public string HardwareId;

            public string DeviceName;

            public string FilePath;

            public decimal FileSize;

            public DateTime Date;

            public string Provider;
        }

        private static WUA wua;

        /// <summary>
        /// 是否是被动超时
        /// </summary>
        private bool mScanTimeOut;
        private WUA()
        {
        }

        /// <summary>
        /// 是否是被动超时
        /// </summary>
        public bool ScanTimeOut
        {
            get { return mScanTimeOut; }
            set { mScanTimeOut = value; }
        }

        public static WUA GetInstance()
        {
            if (wua == null)
            {
                wua = new WUA();
            }
            return wua;
        }

        /// <summary>
        /// CheckFilterHid compares IDs against these prefixes without regard to case, and an ID
        /// starting with any of them is reported as not supported.
        /// </summary>
        static string[] WUA_NOT_DETECT_HID = new string[] { "UEFI\\", "ACPI\\PNP", "*PNP", "USB\\CLASS", "ACPI\\VEN_PNP" };


      
        /// <summary>
        /// 检测硬件是否不支持
        /// </summary>
        /// <param name="hardwareId">hardwareId</param>
        /// <returns>如果不支持则返回true</returns>
        public static bool CheckFilterHid(string hardwareId)
        {
            bool begin = false;

            foreach (string item in WUA_NOT_DETECT_HID)
            {
                // Stops at the first matching prefix. For example, ACPI\PNP0A03 matches ACPI\PNP
                // and returns true, while PCI\VEN_1234 matches none and returns false. hardwareId
                // must not be null, since StartsWith is called on it.
                if (hardwareId.StartsWith(item, StringComparison.OrdinalIgnoreCase))
                {
                    begin = true;
                    break;
                }
            }

            return begin;
        }







    }
}
