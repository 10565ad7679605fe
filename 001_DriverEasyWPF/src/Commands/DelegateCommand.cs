using System;
using System.Windows;
using System.Windows.Input;

namespace DriverEasyWPF.Commands
{
    /// <summary>
    /// Command helper class.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// A null CanExecuteFunc means the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (this.CanExecuteFunc == null)
            {
                return true;
            }
            return this.CanExecuteFunc(parameter);
        }

        /// <summary>
        /// Not raised here; forwarded to WPF's command manager, so bound controls re-query
        /// CanExecute when it suggests a requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // A null ExecuteAction makes Execute a silent no-op.
            if (this.ExecuteAction == null)
            {
                return;
            }
            this.ExecuteAction(parameter);
        }

        public Action<object> ExecuteAction { get; set; }

        public Func<object, bool> CanExecuteFunc { get; set; }
    }
}
