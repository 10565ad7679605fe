/*
 * Holds the data for one driver package matched to a device: its paths, date, version, provider,
 * class GUID, signer information and the matched Device. Callers fill it through its properties.
 * SetDate turns a text date into a value tagged as UTC. make_unique_key combines the package
 * location with the matched device's identifiers into one dash-separated string.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;

namespace Belrario.Driver.Core.Domain
{
    public class NtordeVik
    {


        public string ClassGuid
        {
            get { return classGuid; }
            set { classGuid = value; }
        }

        public string SignerInformation
        {
            get { return signerInformation; }
            set { signerInformation = value; }
        }


        public string InfFileLocalPath
        {
            get { return infFileLocalPath; }
            set { infFileLocalPath = value; }
        }

        /// <summary>
        /// When true, make_unique_key builds the key from InfStruLocation instead of FilePath.
        /// </summary>
        public bool IsInfStru
        {
            get { return isInfStru; }
            set { isInfStru = value; }
        }

        public long TotalFileSize
        {
            get { return totalFileSize; }
            set { totalFileSize = value; }
        }

        public string InfStruLocation
        {
            get { return infStruLocation; }
            set { infStruLocation = value; }
        }


        private string name;     
        private string filePath;          
        private int fileSize;           
        private DateTime date;  
        private string version;
        private string matchedDeviceId;
        private int matchedDeviceNo;

        private string mfgFilePath;
        private bool fromWindowUpdate;
        private string provider;

        private Device matchedDevice;
        private long totalFileSize;
        private string infStruLocation;
        private string infFileLocalPath;
        private string classGuid;
        private string signerInformation;
        private bool isInfStru;   

        public NtordeVik()
        {
            this.fromWindowUpdate = false; 
        }

        public string Provider
        {
            get { return this.provider; }
            set { this.provider = value; }
        }

        public string MatchedDeviceId
        {
            get { return this.matchedDeviceId; }
            set { this.matchedDeviceId = value; }
        }

        public int MatchedDeviceNo
        {
            get { return this.matchedDeviceNo; }
            set { this.matchedDeviceNo = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string FilePath
        {
            get { return this.filePath; }
            set { this.filePath = value; }
        }

        /// <summary>
        /// Computed from FilePath on each read, so it has no setter; a FilePath of "dir\x.inf"
        /// gives "x.inf".
        /// </summary>
        public string FileName
        {
            get { return Path.GetFileName(this.FilePath); }
        }
  
        public DateTime Date
        {
            get { return this.date; }
            set { this.date = value; }
        }
      

        /// <summary>
        /// Parses a text date using en-US rules. An empty string, the literal "00:00:00" after
        /// trimming, and any text that fails to parse all set Date to DateTime.MinValue, so
        /// MinValue is the one marker for "no date".
        /// </summary>
        public void SetDate(string dateValue)
        {
            if (!dateValue.Equals(String.Empty))
            {
                if (!dateValue.Trim().Equals("00:00:00"))
                {                  
                    try
                    {
                        // A fixed culture makes the month/day order the same whatever the
                        // machine's regional settings are.
                        CultureInfo ci = new CultureInfo("en-US", true);
                        this.date = DateTime.Parse(dateValue, ci);
                        // SpecifyKind only changes the Kind label; the clock value parsed on the
                        // line above is not shifted.
                        this.date = DateTime.SpecifyKind(this.date, DateTimeKind.Utc);
                    }
                    catch
                    {
                        this.date = DateTime.MinValue;
                    }
                }
                else
                {
                    this.date = DateTime.MinValue;
                }
            }
            else
            {
                this.date = DateTime.MinValue;
            }
        }

        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        public int FileSize
        {
            get { return this.fileSize; }
            set { this.fileSize = value; }
        }

        public bool FromWindowUpdate
        {
            get
            {
                return this.fromWindowUpdate;
            }
            set
            {
                this.fromWindowUpdate = value;
            }
        }

        public Device MatchedDevice
        {
            get
            {
                return this.matchedDevice;
            }
            set
            {
                this.matchedDevice = value;
            }
        }

        public string MfgFilePath
        {
            get { return this.mfgFilePath; }
            set { this.mfgFilePath = value; }
        }

        /// <summary>
        /// Builds an identity string from the package location plus the matched device's
        /// identifiers. For example, with IsInfStru false, FilePath "a.inf", DriverKey "k",
        /// ClassGuid "g" and hardware IDs {"h1","h2"}, the result is "a.inf-k-g-h1-h2".
        /// </summary>
        public string make_unique_key()
        {
            StringBuilder retsb = new StringBuilder();
            if (this.IsInfStru)
            {
                retsb.Append(this.InfStruLocation);
            }
            else
            {
                retsb.Append(this.FilePath);
            }

            return append_info(retsb);
        }

        /// <summary>
        /// Appends to the caller's builder, so it both changes that builder and returns its text.
        /// Each part is added only when present and non-empty, with a leading dash, in the fixed
        /// order driver key, class GUID, hardware IDs, compatible IDs. If MatchedDevice is null,
        /// only the ClassGuid part can be added.
        /// </summary>
        public string append_info(StringBuilder result)
        {    
            if (this.MatchedDevice != null && !String.IsNullOrEmpty(this.MatchedDevice.DriverKey))
            {
                result.Append("-");
                result.Append(this.MatchedDevice.DriverKey);
            }
            if (!String.IsNullOrEmpty(this.ClassGuid))
            {
                result.Append("-");
                result.Append(this.ClassGuid);
            }
            if (this.MatchedDevice != null && this.MatchedDevice.HardwareIdArray != null && this.MatchedDevice.HardwareIdArray.Length > 0)
            {
                result.Append("-");
                // The array's members are joined with the same dash used between parts, so
                // "h1","h2" becomes "h1-h2".
                result.Append(string.Join("-", this.MatchedDevice.HardwareIdArray));
            }
            if (this.MatchedDevice != null && this.MatchedDevice.CompatibleIds != null && this.MatchedDevice.CompatibleIds.Length > 0)
            {
                result.Append("-");
                result.Append(string.Join("-", this.MatchedDevice.CompatibleIds));
            }

            return result.ToString(); 
        }



    }

}
