/*
 * Holds one Plug and Play device's properties as plain strings, with two checks that classify the
 * device by its config-manager error code. Each property reads or writes its own backing field
 * with no conversion or validation, so every value, including flags, dates and numeric codes,
 * stays in whatever text form the caller stored. Both checks read only ConfigManagerErrorCode and
 * compare it with values defined on PnPEntityManager. The code that fills this object must
 * therefore store that code in the same text form those values use, or both checks return false.
 */
using Belrario.Driver.Core.Scan;
using System;
using System.Linq;

namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// Has no constructor logic, so every field starts out null until its property is set; callers
    /// should expect null from any getter they have not filled.
    /// </summary>
    public class PnPEntityDevice
    {
        private string num;
        private string name;
        /// <summary>
        /// Kept as text rather than a bool, so any test of presence has to compare strings.
        /// </summary>
        private string isPresent;
        private string status;
        private string statusInfo;
        private string description;
        /// <summary>
        /// Stored as text, so no date parsing or range checking happens here; the stored value
        /// comes back exactly as it was given.
        /// </summary>
        private string installDate;
        private string availability;
        private string caption;
        private string classGuid;
        private string deviceId;
        private string creationClassName;
        private string errorCleared;
        private string errorDescription;
        private string lastErrorCode;
        private string manufacturer;
        private string pnpClass;
        private string pnpDeviceId;
        private string powerManagementSupported;
        private string service;
        private string systemCreationClassName;
        private string systemName;
        private string powerManagementCapabilities;
        private string hardwareId;
        private string compatibleId;
        /// <summary>
        /// The only field the two classification methods look at; every other field is pure data.
        /// </summary>
        private string configManagerErrorCode;
        private string configManagerUserConfig;

        public string Num
        {
            get
            {
                return this.num;
            }
            // Like every setter in this class, it stores the value as given, including null or
            // empty strings, with no trimming or normalising.
            set
            {
                this.num = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string IsPresent
        {
            get
            {
                return this.isPresent;
            }
            set
            {
                this.isPresent = value;
            }
        }

        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }

        public string StatusInfo
        {
            get
            {
                return this.statusInfo;
            }
            set
            {
                this.statusInfo = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        public string InstallDate
        {
            get
            {
                return this.installDate;
            }
            set
            {
                this.installDate = value;
            }
        }

        /// <summary>
        /// Backs onto the availability field despite its spelling, so any code or mapping that
        /// looks this property up by name must use Avaibability exactly.
        /// </summary>
        public string Avaibability
        {
            get
            {
                return this.availability;
            }
            set
            {
                this.availability = value;
            }
        }

        public string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
            }
        }

        public string ClassGuid
        {
            get
            {
                return this.classGuid;
            }
            set
            {
                this.classGuid = value;
            }
        }

        public string DeviceId
        {
            get
            {
                return this.deviceId;
            }
            set
            {
                this.deviceId = value;
            }
        }

        public string CreationClassName
        {
            get
            {
                return this.creationClassName;
            }
            set
            {
                this.creationClassName = value;
            }
        }

        public string ErrorCleared
        {
            get
            {
                return this.errorCleared;
            }
            set
            {
                this.errorCleared = value;
            }
        }

        public string ErrorDescription
        {
            get
            {
                return this.errorDescription;
            }
            set
            {
                this.errorDescription = value;
            }
        }

        public string LastErrorCode
        {
            get
            {
                return this.lastErrorCode;
            }
            set
            {
                this.lastErrorCode = value;
            }
        }

        public string Manufacturer
        {
            get
            {
                return this.manufacturer;
            }
            set
            {
                this.manufacturer = value;
            }
        }

        public string PNPClass
        {
            get
            {
                return this.pnpClass;
            }
            set
            {
                this.pnpClass = value;
            }
        }

        /// <summary>
        /// Held separately from DeviceId; setting one does not change the other, so callers must
        /// fill each one on its own.
        /// </summary>
        public string PNPDeviceId
        {
            get
            {
                return this.pnpDeviceId;
            }
            set
            {
                this.pnpDeviceId = value;
            }
        }

        public string PowerManagementSupported
        {
            get
            {
                return this.powerManagementSupported;
            }
            set
            {
                this.powerManagementSupported = value;
            }
        }

        public string Service
        {
            get
            {
                return this.service;
            }
            set
            {
                this.service = value;
            }
        }

        public string SystemCreationClassName
        {
            get
            {
                return this.systemCreationClassName;
            }
            set
            {
                this.systemCreationClassName = value;
            }
        }

        public string SystemName
        {
            get
            {
                return this.systemName;
            }
            set
            {
                this.systemName = value;
            }
        }

        public string PowerManagementCapabilities
        {
            get
            {
                return this.powerManagementCapabilities;
            }
            set
            {
                this.powerManagementCapabilities = value;
            }
        }

        public string HardwareId
        {
            get
            {
                return this.hardwareId;
            }
            set
            {
                this.hardwareId = value;
            }
        }

        public string CompatibleId
        {
            get
            {
                return this.compatibleId;
            }
            set
            {
                this.compatibleId = value;
            }
        }

        /// <summary>
        /// Whatever is stored here decides both IsPluggin and IsNotUnplugged, so changing its
        /// format changes how every device is classified.
        /// </summary>
        public string ConfigManagerErrorCode
        {
            get
            {
                return this.configManagerErrorCode;
            }
            set
            {
                this.configManagerErrorCode = value;
            }
        }

        public string ConfigManagerUserConfig
        {
            get
            {
                return this.configManagerUserConfig;
            }
            set
            {
                this.configManagerUserConfig = value;
            }
        }

        /// <summary>
        /// Xác định thiết bị có đang làm việc hay không
        /// </summary>
        public bool IsPluggin()
        {
            // The null test comes first because calling Equals on a null reference would throw
            // NullReferenceException; a missing code is reported as not working instead. String
            // Equals is an exact, case-sensitive comparison, so a code with extra spaces or
            // different casing does not match DEVICE_IS_WORKING. For example, a device whose error
            // code was never set returns false here, as does any code that differs from
            // DEVICE_IS_WORKING.
            if (this.ConfigManagerErrorCode == null)
                return false;
            else if (this.ConfigManagerErrorCode.Equals(PnPEntityManager.DEVICE_IS_WORKING))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Xác định thiết bị đang không bị tắt
        /// </summary>
        public bool IsNotUnplugged()
        {
            // A null code returns false before the lookup, so a device with no recorded code never
            // counts as not unplugged. Otherwise the result is simply whether NOT_UN_PLUGGED's
            // Contains accepts the stored code, so a device can pass this check while failing
            // IsPluggin when its code is in that set but is not DEVICE_IS_WORKING.
            if (this.ConfigManagerErrorCode == null)
                return false;
            else if (PnPEntityManager.NOT_UN_PLUGGED.Contains(this.ConfigManagerErrorCode))
                return true;
            else
                return false;
        }
    }
}
