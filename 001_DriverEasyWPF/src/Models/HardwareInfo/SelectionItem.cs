/*
 * Pairs a text name with an integer value for a selectable choice. It raises no change
 * notifications, and ItemValue starts at 0.
 */
namespace DriverEasyWPF.Models.HardwareInfo
{
    public class SelectionItem
    {
        private string _itemName;
        private int _itemValue;

        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }

        public int ItemValue
        {
            get { return _itemValue; }
            set { _itemValue = value; }
        }

        public SelectionItem()
        {
        }
    }
}
