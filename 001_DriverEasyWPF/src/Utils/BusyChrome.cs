using System.Windows.Controls;
using System.Windows.Media;

namespace DriverEasyWPF.Utils
{
    /// <summary>
    /// The shade that BusyAdorner lays over a busy element; its background takes the mouse input.
    /// </summary>
    public class BusyChrome : Border
    {
        public BusyChrome()
        {
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
        }
    }
}
