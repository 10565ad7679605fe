
/*
 * A plain holder of the last scan's status, time and counts, all stored as strings with no change
 * notification.
 */
namespace DriverEasyWPF.Models
{
    /// <summary>
    /// Because nothing here raises PropertyChanged, views refresh only when a whole ScanInfo is
    /// assigned to an owner that notifies, such as ScanInfoDetail.ScanInfo.
    /// </summary>
    public  class ScanInfo
    {
        private string lastScanStatus;
        private string lastScanTime;
        private string lastScanTimeNumber;
        private string lastScanTimeDesc;
        private string lastMissNo;
        private string lastOutdateNo;
        private string lastUnplugedNo;
        private string lastAllNo;
        /// <summary>
        /// Status and time start as "Unchecked", and the missing, outdated and unplugged counts
        /// start as "0". LastScanTimeNumber, LastScanTimeDesc and LastAllNo are left null, so
        /// readers of those three must allow for null.
        /// </summary>
        public ScanInfo()
        {
            this.lastScanStatus = "Unchecked";
            this.lastScanTime = "Unchecked";
            this.LastMissNo = "0";
            this.LastOutdateNo = "0";
            this.LastUnplugedNo = "0";
        }

        public string LastScanStatus
        {
            get
            {
                return lastScanStatus;
            }
            set
            {
                lastScanStatus = value;
            }
        }
        public string LastScanTime
        {
            get
            {
                return lastScanTime;
            }
            set
            {
                lastScanTime = value;
            }
        }

        public string LastScanTimeNumber
        {
            get
            {
                return lastScanTimeNumber;
            }

            set
            {
                lastScanTimeNumber = value;
            }
        }

        public string LastScanTimeDesc
        {
            get
            {
                return lastScanTimeDesc;
            }

            set
            {
                lastScanTimeDesc = value;
            }
        }

        public string LastMissNo
        {
            get
            {
                return lastMissNo;
            }

            set
            {
                lastMissNo = value;
            }
        }

        public string LastOutdateNo
        {
            get
            {
                return lastOutdateNo;
            }

            set
            {
                lastOutdateNo = value;
            }
        }

        public string LastUnplugedNo
        {
            get
            {
                return lastUnplugedNo;
            }

            set
            {
                lastUnplugedNo = value;
            }
        }

        public string LastAllNo
        {
            get
            {
                return lastAllNo;
            }

            set
            {
                lastAllNo = value;
            }
        }
    }
}
