/*
 * Gives a UserControl bindable Command and CommandParameter dependency properties for XAML to set
 * or bind. Both default to null, and nothing in this class executes the command.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;

namespace DriverEasyWPF.Utils.Controllers
{
    public class BelrarioUserControl : UserControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(BelrarioUserControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(Object), typeof(BelrarioUserControl), new PropertyMetadata(null));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public Object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
