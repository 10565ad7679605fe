/*
 * Extends Button with two bindable brush properties, NormalBackground and HoverBackground, that a
 * style or template can read for the resting and hovered looks; the class itself applies neither
 * brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DriverEasyWPF.Utils.Controllers
{
    public class BelrarioNormalButton : Button
    {
        /// <summary>
        /// Registered without metadata, so both brushes are null until set.
        /// </summary>
        public static readonly DependencyProperty NormalBackgroundProperty = DependencyProperty.Register("NormalBackground", typeof(Brush), typeof(BelrarioNormalButton));
        public static readonly DependencyProperty HoverBackgroundProperty = DependencyProperty.Register("HoverBackground", typeof(Brush), typeof(BelrarioNormalButton));
        public System.Windows.Media.Brush NormalBackground
        {
            get { return (Brush)this.GetValue(NormalBackgroundProperty); }
            set { this.SetValue(NormalBackgroundProperty, value); }
        }
        public System.Windows.Media.Brush HoverBackground
        {
            get { return (Brush)this.GetValue(HoverBackgroundProperty); }
            set { this.SetValue(HoverBackgroundProperty, value); }
        }
    }
}
