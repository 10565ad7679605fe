namespace DriverEasyWPF.Models.HardwareInfo
{
    /// <summary>
    /// One named part of the mainboard (model, chipset, southbridge, LPCIO) with its revision and
    /// description.
    /// </summary>
    public class MainboardItem
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _revision;
        public string Revision
        {
            get { return _revision; }
            set { _revision = value; }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
