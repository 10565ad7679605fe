/*
 * Extends Device with values for display: a file size, a device count, a list of driver
 * descriptions and a description string. The copy constructor fills the new object's base
 * properties from an existing Device one by one, while the four new values keep their defaults
 * until set. GetDescFromList turns the description list into text, one entry per line.
 */
using System;
using System.Collections.Generic;

namespace Belrario.Driver.Core.Domain
{
    public class NewDevice : Device
    {
        public NewDevice()
        { 

        }

        /// <summary>
        /// Copies each listed Device property by assignment. DisplayFileSize and DeviceCount start
        /// at 0, and DeviceDriversDescList and DescString start as null.
        /// </summary>
        public NewDevice(Device device)
        {
            this.CompatibleIds = device.CompatibleIds;
            this.Desc = device.Desc;
            this.HardwareIdArray = device.HardwareIdArray;
            this.FriendlyName = device.FriendlyName;
            this.Mfg = device.Mfg;
            this.ParentIdPrefix = device.ParentIdPrefix;
            this.Service = device.Service;
            this.DriverKey = device.DriverKey;
            this.IsPlug = device.IsPlug;
            this.IsIgnore = device.IsIgnore;
            this.LocationOfReg = device.LocationOfReg;

            this.Category = device.Category;
            this.Driver = device.Driver;
            this.NtordeVik = device.NtordeVik;
        }

        private int displayFileSize;
        private int deviceCount;
        private List<string> deviceDriversDescList;
        private string descString;

        public int DisplayFileSize
        {
            get
            {
                return displayFileSize;
            }
            set
            {
                displayFileSize = value;
            }
        }

        public string DescString
        {
            get
            {
                return descString;
            }
            set
            {
                descString = value;
            }
        }

        public List<string> DeviceDriversDescList
        {
            get
            {
                return deviceDriversDescList;
            }
            set
            {
                deviceDriversDescList = value;
            }
        }

        public int DeviceCount
        {
            get
            {
                return deviceCount;
            }
            set
            {
                deviceCount = value;
            }
        }


        /// <summary>
        /// Every entry is followed by CRLF, so ["A","B"] gives "A\r\nB\r\n". An empty list gives an
        /// empty string, and a null list throws NullReferenceException in the foreach.
        /// </summary>
        public String GetDescFromList()
        {
            String value = string.Empty;
            foreach (string current in this.deviceDriversDescList)
            {
                value = value + current +
                "\r\n";
            }
            return value;
        }



    }
}
