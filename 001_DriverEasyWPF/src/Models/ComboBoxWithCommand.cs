/*
 * A combo box that acts as a command source. Binding Command subscribes the control to that
 * command's CanExecuteChanged, which then sets IsEnabled. Every selection change executes the
 * command with CommandParameter. Changing Command runs CommandChanged, which unhooks the old
 * command and hooks the new one, so only the current command's notifications reach the control.
 * RoutedCommand is handled apart from other ICommand types because only it takes a CommandTarget.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using DriverEasyWPF.Utils.Controllers.GoogleAnalytics;

namespace DriverEasyWPF.Models
{
    public class ComboBoxWithCommand : ComboBoxGA, ICommandSource
    {
        /// <summary>
        /// Registered with a change callback, so replacing the command from XAML or a binding
        /// rewires the CanExecuteChanged subscription.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand),
            typeof(ComboBoxWithCommand), new PropertyMetadata((ICommand)null,
            new PropertyChangedCallback(CommandChanged)));

        /// <summary>
        /// Read only for RoutedCommand calls; when it is null, WPF routes the command from the
        /// element that has keyboard focus.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement),
            typeof(ComboBoxWithCommand), new PropertyMetadata((IInputElement)null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object),
            typeof(ComboBoxWithCommand), new PropertyMetadata((object)null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        private static void CommandChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((ComboBoxWithCommand)d).
                HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        /// <summary>
        /// Holds this instance's subscribed delegate, so a command that keeps its handlers weakly
        /// cannot let it be collected while the combo box is alive.
        /// </summary>
        private EventHandler _canExecuteChangedHandler;
        /// <summary>
        /// The old command is unsubscribed first, so a replaced command no longer toggles IsEnabled
        /// on this control; a null new command leaves nothing subscribed.
        /// </summary>
        private void HookUpCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                RemoveCommand(oldCommand, newCommand);
            }
            AddCommand(oldCommand, newCommand);
        }

        private void RemoveCommand(ICommand oldCommand, ICommand newCommand)
        {
            // A fresh delegate over the same instance method compares equal to the one added
            // earlier, so -= still removes it.
            EventHandler handler = CanExecuteChanged;
            oldCommand.CanExecuteChanged -= handler;
        }

        private void AddCommand(ICommand oldCommand, ICommand newCommand)
        {
            // Rebuilt on every change, even when newCommand is null, in which case it is simply
            // not subscribed.
            _canExecuteChangedHandler = new EventHandler(CanExecuteChanged);
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += _canExecuteChangedHandler;
            }
        }

        /// <summary>
        /// Queries the current Command rather than the sender, so the result reflects whatever is
        /// bound now; with no command, IsEnabled keeps its current value.
        /// </summary>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            if (this.Command != null)
            {
                RoutedCommand command = this.Command as RoutedCommand;

                // If a RoutedCommand.
                if (command != null)
                {
                    this.IsEnabled = command.CanExecute(CommandParameter, CommandTarget);
                }
                // If a not RoutedCommand.
                else
                {
                    this.IsEnabled = Command.CanExecute(CommandParameter);
                }
            }
        }

        /// <summary>
        /// base runs first, so SelectedItem already holds the new selection when the command
        /// executes; this also fires for selection changes made by code, not only by the user.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (Command != null)
            {
                RoutedCommand command = this.Command as RoutedCommand;

                // If a RoutedCommand.
                if (command != null)
                {
                    command.Execute(CommandParameter, CommandTarget);
                }
                // If a not RoutedCommand.
                else
                {
                    Command.Execute(CommandParameter);
                }
            }
        }
    }
}
