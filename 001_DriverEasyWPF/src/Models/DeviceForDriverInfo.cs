/*
 * Flattens one Device into display strings for its installed driver and for the candidate driver
 * held in its NtordeVik. After constructing it with a device, call InitDeviceInfo to fill both the
 * current and new columns. Alternatively, call DealDataForCompletedDevice, which moves the
 * NtordeVik values into the current columns and blanks the new ones. Both paths then set DescName
 * and DriverType through the same two private helpers. Device must be set before either method
 * runs, since both read from it directly.
 */
using Belrario.Driver.Core.Domain;
using System;

namespace DriverEasyWPF.Models
{
    public class DeviceForDriverInfo
    {
        private Device device;
        private string currentName;
        private string currentProvider;
        private string currentDate;
        private string currentVersion;
        private string newName;
        private string newProvider;
        private string newDate;
        private string newVersion;
        private string descName;
        private string signerinformation;
        private string driverType;

        private bool isSupportUpdate;
        private bool is_Offline;

        public Device Device
        {
            get { return device; }
            set { device = value; }
        }

        public string CurrentName
        {
            get { return currentName; }
            set { currentName = value; }
        }

        public string CurrentProvider
        {
            get { return currentProvider; }
            set { currentProvider = value; }
        }

        public string CurrentDate
        {
            get { return currentDate; }
            set { currentDate = value; }
        }

        public string CurrentVersion
        {
            get { return currentVersion; }
            set { currentVersion = value; }
        }

        public string NewName
        {
            get { return newName; }
            set { newName = value; }
        }

        public string NewProvider
        {
            get { return newProvider; }
            set { newProvider = value; }
        }

        public string NewDate
        {
            get { return newDate; }
            set { newDate = value; }
        }

        public string NewVersion
        {
            get { return newVersion; }
            set { newVersion = value; }
        }

        public string DescName
        {
            get { return descName; }
            set { descName = value; }
        }

        public string SignerInformation
        {
            get { return signerinformation; }
            set { signerinformation = value; }
        }

        public string DriverType
        {
            get { return driverType; }
            set { driverType = value; }
        }

        public bool Is_Support_Update
        {
            get { return isSupportUpdate; }
            set { isSupportUpdate = value; }
        }

        public bool Is_Offline
        {
            get { return is_Offline; }
            set { is_Offline = value; }
        }

        /// <summary>
        /// Leaves Device null; set Device before calling either fill method.
        /// </summary>
        public DeviceForDriverInfo()
        {
        }

        public DeviceForDriverInfo(Device device)
        {
            this.Device = device;
        }

        public void InitDeviceInfo()
        {
            // The current columns come from the installed driver when there is one; otherwise
            // placeholders are used.
            Driver deviceDriver = this.Device.Driver;
            if (deviceDriver != null)
            {
                this.CurrentName = deviceDriver.Desc;
                this.CurrentProvider = deviceDriver.ProviderName;
                this.CurrentDate = deviceDriver.DateYMD;
                this.CurrentVersion = deviceDriver.Version;
            }
            else
            {
                // With no installed driver, the name falls back to the device description, the
                // provider becomes "--", the date becomes a zero placeholder and the version is
                // empty.
                this.CurrentName = this.Device.Desc;
                this.CurrentProvider = "--";
                this.CurrentDate = "0000-00-00";
                this.CurrentVersion = "";
            }
            // When NtordeVik is null, the New fields are not touched, so any earlier values stay.
            NtordeVik ntordeVik = this.Device.NtordeVik;
            if (ntordeVik != null)
            {
                this.NewName = ntordeVik.Name;
                this.NewProvider = ntordeVik.Provider;
                // Formatted as a zero-padded year-month-day string with dash separators.
                this.NewDate = ntordeVik.Date.ToString("yyyy-MM-dd");
                this.NewVersion = ntordeVik.Version;
            }
            this.ShowDescName();
            this.DealDriverType(ntordeVik);
        }

        /// <summary>
        /// The candidate driver's details become the current ones, and the New columns are emptied.
        /// </summary>
        public void DealDataForCompletedDevice()
        {
            Driver deviceDriver = this.Device.Driver;
            NtordeVik ntordeVik = this.Device.NtordeVik;
            // With no NtordeVik, the Current fields keep their earlier values while the New fields
            // are still cleared below.
            if (ntordeVik != null)
            {
                this.CurrentName = ntordeVik.Name;
                this.CurrentProvider = ntordeVik.Provider;
                this.CurrentDate = ntordeVik.Date.ToString("yyyy-MM-dd");
                this.CurrentVersion = ntordeVik.Version;
            }
            this.NewName = string.Empty;
            this.NewProvider = string.Empty;
            this.NewDate = string.Empty;
            this.NewVersion = string.Empty;
            this.ShowDescName();
            this.DealDriverType(ntordeVik);
        }

        /// <summary>
        /// Takes the first available source: the device's own category name, then a native name
        /// looked up from the candidate's ClassGuid, then the unknown category's name. An empty
        /// ClassGuid counts as absent.
        /// </summary>
        private void DealDriverType(NtordeVik ntordeVik)
        {
            if (Device.Category != null)
            {
                this.DriverType = Device.Category.FullName;
            }
            else if (ntordeVik != null && !string.IsNullOrEmpty(ntordeVik.ClassGuid))
            {
                this.DriverType = Category.get_class_native_name(ntordeVik.ClassGuid);
            }
            else
            {
                this.DriverType = Category.unknown_category.FullName;
            }
        }

        /// <summary>
        /// The candidate driver's name takes priority over the device description whenever
        /// NtordeVik is present.
        /// </summary>
        private void ShowDescName()
        {
            this.DescName = this.Device.Desc;
            if (this.Device.NtordeVik != null)
            {
                this.DescName = this.Device.NtordeVik.Name;
            }
        }
    }
}
