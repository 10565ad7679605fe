/*
 * Holds SPD data for a memory module: text fields such as the size, part number and manufacturing
 * week, plus nine timing rows, each an SpdTimeItem with four string slots. Spd raises change
 * notifications through NotificationObject, but SpdTimeItem does not. Editing Item0 to Item3 on an
 * existing row therefore does not reach bound views, while assigning a new row through the Spd
 * property raises the notification for that row. The constructor gives every row an empty
 * SpdTimeItem, so callers can reach its slots without a null check.
 */
using System;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Models.HardwareInfo
{
    /// <summary>
    /// Each setter stores the value and then calls RaisePropertyChanged with a literal property
    /// name, and never checks whether the value changed.
    /// </summary>
    public class Spd : NotificationObject
    {
        /// <summary>
        /// The module-level values are display strings, not parsed numbers, and they stay null
        /// until assigned.
        /// </summary>
        private string _type;
        public string Type
        {
            get { return _type; }
            set { _type = value; RaisePropertyChanged("Type"); }
        }

        /// <summary>
        /// ModuleSize, MaxBandWidth and the other module fields are separate strings. Nothing keeps
        /// them consistent with each other or with the timing rows.
        /// </summary>
        private string _moduleSize;
        public string ModuleSize
        {
            get { return _moduleSize; }
            set { _moduleSize = value; RaisePropertyChanged("ModuleSize"); }
        }

        private string _maxBandWidth;
        public string MaxBandWidth
        {
            get { return _maxBandWidth; }
            set { _maxBandWidth = value; RaisePropertyChanged("MaxBandWidth"); }
        }

        private string _manufacturer;
        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; RaisePropertyChanged("Manufacturer"); }
        }

        private string _partNumber;
        public string PartNumber
        {
            get { return _partNumber; }
            set { _partNumber = value; RaisePropertyChanged("PartNumber"); }
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; RaisePropertyChanged("SerialNumber"); }
        }

        private string _correction;
        public string Correction
        {
            get { return _correction; }
            set { _correction = value; RaisePropertyChanged("Correction"); }
        }

        private string _registered;
        public string Registered
        {
            get { return _registered; }
            set { _registered = value; RaisePropertyChanged("Registered"); }
        }

        private string _buffered;
        public string Buffered
        {
            get { return _buffered; }
            set { _buffered = value; RaisePropertyChanged("Buffered"); }
        }

        private string _spdExt;
        public string SpdExt
        {
            get { return _spdExt; }
            set { _spdExt = value; RaisePropertyChanged("SpdExt"); }
        }

        /// <summary>
        /// The week and year are stored together as one string, not as separate numbers.
        /// </summary>
        private string _weekYear;
        public string WeekYear
        {
            get { return _weekYear; }
            set { _weekYear = value; RaisePropertyChanged("WeekYear"); }
        }

        /// <summary>
        /// Profile through Voltage hold row objects. Their setters also accept null, which would
        /// undo the non-null rows the constructor sets up.
        /// </summary>
        private SpdTimeItem _profile;
        public SpdTimeItem Profile
        {
            get { return _profile; }
            set { _profile = value; RaisePropertyChanged("Profile"); }
        }

        private SpdTimeItem _frequency;
        public SpdTimeItem Frequency
        {
            get { return _frequency; }
            set { _frequency = value; RaisePropertyChanged("Frequency"); }
        }

        private SpdTimeItem _casLatency;
        public SpdTimeItem CasLatency
        {
            get { return _casLatency; }
            set { _casLatency = value; RaisePropertyChanged("CasLatency"); }
        }

        private SpdTimeItem _rasToCas;
        public SpdTimeItem RasToCas
        {
            get { return _rasToCas; }
            set { _rasToCas = value; RaisePropertyChanged("RasToCas"); }
        }

        private SpdTimeItem _rasPrecharge;
        public SpdTimeItem RasPrecharge
        {
            get { return _rasPrecharge; }
            set { _rasPrecharge = value; RaisePropertyChanged("RasPrecharge"); }
        }

        private SpdTimeItem _tRas;
        public SpdTimeItem TRas
        {
            get { return _tRas; }
            set { _tRas = value; RaisePropertyChanged("TRas"); }
        }

        private SpdTimeItem _tRc;
        public SpdTimeItem TRc
        {
            get { return _tRc; }
            set { _tRc = value; RaisePropertyChanged("TRc"); }
        }

        private SpdTimeItem _commandRate;
        public SpdTimeItem CommandRate
        {
            get { return _commandRate; }
            set { _commandRate = value; RaisePropertyChanged("CommandRate"); }
        }

        private SpdTimeItem _voltage;
        public SpdTimeItem Voltage
        {
            get { return _voltage; }
            set { _voltage = value; RaisePropertyChanged("Voltage"); }
        }

        /// <summary>
        /// Creates all nine rows. Each assignment goes through its setter and so calls
        /// RaisePropertyChanged, although no binding can have subscribed to the new object yet.
        /// </summary>
        public Spd()
        {
            Profile = new SpdTimeItem();
            Frequency = new SpdTimeItem();
            CasLatency = new SpdTimeItem();
            RasPrecharge = new SpdTimeItem();
            RasToCas = new SpdTimeItem();
            TRas = new SpdTimeItem();
            TRc = new SpdTimeItem();
            CommandRate = new SpdTimeItem();
            Voltage = new SpdTimeItem();
        }
    }

    /// <summary>
    /// A plain row of four string slots with no change notifications. Nothing here gives the slot
    /// indexes a meaning; the code that fills the row decides what each slot holds.
    /// </summary>
    public class SpdTimeItem
    {
        /// <summary>
        /// All four slots start null, and any of them may stay null, since nothing requires a row
        /// to be fully filled.
        /// </summary>
        private string _item0;

        public string Item0
        {
            get { return _item0; }
            set { _item0 = value; }
        }
        private string _item1;

        public string Item1
        {
            get { return _item1; }
            set { _item1 = value; }
        }
        private string _item2;

        public string Item2
        {
            get { return _item2; }
            set { _item2 = value; }
        }
        private string _item3;

        public string Item3
        {
            get { return _item3; }
            set { _item3 = value; }
        }

        public SpdTimeItem()
        {
        }
    }
}
