/*
 * Holds motherboard details as plain strings plus four MainboardItem parts, such as the chipset
 * and southbridge. Unlike Memory and Spd it raises no change notifications, so a WPF binding only
 * sees the values present when it reads them. Changing a property later does not refresh a bound
 * view unless the binding reads the object again.
 */
namespace DriverEasyWPF.Models.HardwareInfo
{
    public class Mainboard
    {
        private string _manufacturer;
        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        /// <summary>
        /// The constructor gives Model, Chipset, Southbridge and LPCIO each an empty MainboardItem,
        /// so readers can reach their members without a null check unless a caller sets them to
        /// null.
        /// </summary>
        private MainboardItem _model;
        public MainboardItem Model
        {
            get { return _model; }
            set { _model = value; }
        }

        private MainboardItem _chipset;
        public MainboardItem Chipset
        {
            get { return _chipset; }
            set { _chipset = value; }
        }

        private MainboardItem _southbridge;
        public MainboardItem Southbridge
        {
            get { return _southbridge; }
            set { _southbridge = value; }
        }

        private MainboardItem _lpcio;
        public MainboardItem LPCIO
        {
            get { return _lpcio; }
            set { _lpcio = value; }
        }

        /// <summary>
        /// The BIOS fields and the remaining strings stay null until assigned. Nothing here formats
        /// or validates them.
        /// </summary>
        private string _biosBrand;
        public string BiosBrand
        {
            get { return _biosBrand; }
            set { _biosBrand = value; }
        }

        private string _biosVersion;
        public string BiosVersion
        {
            get { return _biosVersion; }
            set { _biosVersion = value; }
        }

        private string _biosDate;
        public string BiosDate
        {
            get { return _biosDate; }
            set { _biosDate = value; }
        }

        private string _graphicVersion;
        public string GraphicVersion
        {
            get { return _graphicVersion; }
            set { _graphicVersion = value; }
        }

        private string _transferRate;
        public string TransferRate
        {
            get { return _transferRate; }
            set { _transferRate = value; }
        }

        private string _maxSupported;
        public string MaxSupported
        {
            get { return _maxSupported; }
            set { _maxSupported = value; }
        }

        private string _sideBandAddressing;
        public string SideBandAddressing
        {
            get { return _sideBandAddressing; }
            set { _sideBandAddressing = value; }
        }

        /// <summary>
        /// Creates the four item objects up front and leaves every string field null.
        /// </summary>
        public Mainboard()
        {
            Model = new MainboardItem();
            Chipset = new MainboardItem();
            Southbridge = new MainboardItem();
            LPCIO = new MainboardItem();
        }
    }
}
