/*
 * Holds memory timing and configuration values as display strings. Each setter calls
 * RaisePropertyChanged from NotificationObject, so bound views can refresh as values are filled
 * in.
 */
using System;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Models.HardwareInfo
{
    /// <summary>
    /// Derives from NotificationObject, which supplies the RaisePropertyChanged that every setter
    /// here uses.
    /// </summary>
    public class Memory : NotificationObject
    {
        /// <summary>
        /// Each setter stores the value and then passes the property name as a literal string.
        /// Renaming a property without updating that string leaves bindings to the new name without
        /// updates.
        /// </summary>
        private string _type;
        public string Type
        {
            get { return _type; }
            // The setter does not compare the old and new values, so setting the same value again
            // still calls RaisePropertyChanged.
            set { _type = value; RaisePropertyChanged("Type"); }
        }

        /// <summary>
        /// Sizes, frequencies and timings are kept as already-formatted text. No parsing or unit
        /// conversion happens here.
        /// </summary>
        private string _size;
        public string Size
        {
            get { return _size; }
            set { _size = value; RaisePropertyChanged("Size"); }
        }

        private string _channel;
        public string Channel
        {
            get { return _channel; }
            set { _channel = value; RaisePropertyChanged("Channel"); }
        }

        private string _dcMode;
        public string DcMode
        {
            get { return _dcMode; }
            set { _dcMode = value; RaisePropertyChanged("DcMode"); }
        }

        private string _nbFrequency;
        public string NbFrequency
        {
            get { return _nbFrequency; }
            set { _nbFrequency = value; RaisePropertyChanged("NbFrequency"); }
        }

        private string _dramFrequency;
        public string DramFrequency
        {
            get { return _dramFrequency; }
            set { _dramFrequency = value; RaisePropertyChanged("DramFrequency"); }
        }

        private string _fsbDram;
        public string FsbDram
        {
            get { return _fsbDram; }
            set { _fsbDram = value; RaisePropertyChanged("FsbDram"); }
        }

        /// <summary>
        /// The timing fields from here down follow the same pattern. Each one is set on its own, so
        /// nothing guarantees that any group of them is filled together.
        /// </summary>
        private string _casLatency;
        public string CasLatency
        {
            get { return _casLatency; }
            set { _casLatency = value; RaisePropertyChanged("CasLatency"); }
        }

        private string _rasToCasDelay;
        public string RasToCasDelay
        {
            get { return _rasToCasDelay; }
            set { _rasToCasDelay = value; RaisePropertyChanged("RasToCasDelay"); }
        }

        private string _rasPrecharge;
        public string RasPrecharge
        {
            get { return _rasPrecharge; }
            set { _rasPrecharge = value; RaisePropertyChanged("RasPrecharge"); }
        }

        private string _cycleTime;
        public string CycleTime
        {
            get { return _cycleTime; }
            set { _cycleTime = value; RaisePropertyChanged("CycleTime"); }
        }

        private string _rowRefreshCycleTime;
        public string RowRefreshCycleTime
        {
            get { return _rowRefreshCycleTime; }
            set { _rowRefreshCycleTime = value; RaisePropertyChanged("RowRefreshCycleTime"); }
        }

        private string _commandRate;
        public string CommandRate
        {
            get { return _commandRate; }
            set { _commandRate = value; RaisePropertyChanged("CommandRate"); }
        }

        private string _dramIdleTimer;
        public string DramIdleTimer
        {
            get { return _dramIdleTimer; }
            set { _dramIdleTimer = value; RaisePropertyChanged("DramIdleTimer"); }
        }

        private string _totalCas;
        public string TotalCas
        {
            get { return _totalCas; }
            set { _totalCas = value; RaisePropertyChanged("TotalCas"); }
        }

        private string _rowToColumn;
        public string RowToColumn
        {
            get { return _rowToColumn; }
            set { _rowToColumn = value; RaisePropertyChanged("RowToColumn"); }
        }

        /// <summary>
        /// Leaves every field null, so a bound text shows empty until its value is set.
        /// </summary>
        public Memory()
        {
        }
    }
}
