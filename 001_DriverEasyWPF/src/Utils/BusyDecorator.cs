using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DriverEasyWPF.Utils
{
    /// <summary>
    /// Holds one element and, while IsBusy is true, covers it with a BusyAdorner.
    /// </summary>
    public class BusyDecorator : Decorator
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(BusyDecorator), new PropertyMetadata(false, OnIsBusyChanged));

        private BusyAdorner busyAdorner;

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BusyDecorator decorator = (BusyDecorator)d;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(decorator);
            if (layer == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                decorator.busyAdorner = new BusyAdorner(decorator);
                layer.Add(decorator.busyAdorner);
            }
            else if (decorator.busyAdorner != null)
            {
                layer.Remove(decorator.busyAdorner);
                decorator.busyAdorner = null;
            }
        }
    }
}
