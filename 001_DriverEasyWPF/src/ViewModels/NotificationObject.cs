/*
 * Base class for the view models. It raises PropertyChanged for a named property so that WPF
 * bindings refresh. As a DependencyObject, it can also be the target of a binding set through
 * SetBinding.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace DriverEasyWPF.ViewModels
{
    public class NotificationObject : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public BindingExpressionBase SetBinding(DependencyProperty dependencyProperty, BindingBase binding)
        {
            return BindingOperations.SetBinding(this, dependencyProperty, binding);
        }
    }
}
