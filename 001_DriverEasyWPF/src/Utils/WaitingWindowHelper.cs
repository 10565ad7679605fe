using System.ComponentModel;
using System.Windows;
using DriverEasyWPF.Utils.Controllers.GoogleAnalytics;

namespace DriverEasyWPF.Utils
{
    /// <summary>
    /// Shows a window as a dialog over an owner whose BusyDecorator shades the owner meanwhile.
    /// </summary>
    public class WaitingWindowHelper
    {
        /// <summary>
        /// The work done on a worker thread while the waiting window is shown.
        /// </summary>
        public event DoWorkEventHandler DoWorkWhenWaiting;

        /// <summary>
        /// Raised on the calling thread when the work is done; its handler closes the waiting
        /// window and clears the owner's busy shade.
        /// </summary>
        public event RunWorkerCompletedEventHandler RunWorkCompleted;

        /// <summary>
        /// Shades the owner, starts the work and shows the waiting window until a handler closes
        /// it.
        /// </summary>
        public void OpenWaitingWindows(Window waitingWindow, Window owner, BusyDecorator busyDecorator)
        {
            busyDecorator.IsBusy = true;
            waitingWindow.Owner = owner;
            waitingWindow.ShowInTaskbar = false;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += DoWorkWhenWaiting;
            worker.RunWorkerCompleted += RunWorkCompleted;
            worker.RunWorkerAsync();
            waitingWindow.ShowDialog();
        }

        /// <summary>
        /// Shows the window over the shaded owner and returns once it is closed.
        /// </summary>
        public void OpenWaitingWindowsThreads(Window window, Window owner, BusyDecorator busyDecorator)
        {
            OpenWindowsByDecorator(window, owner, busyDecorator);
        }

        public void OpenWaitingWindowsThreads(Window window, Window owner, BusyDecorator busyDecorator, WindowStartupLocation startupLocation)
        {
            window.WindowStartupLocation = startupLocation;
            OpenWindowsByDecorator(window, owner, busyDecorator);
        }

        /// <summary>
        /// Shows the window over the shaded owner and returns its dialog result once it is closed.
        /// </summary>
        public bool? OpenWindowsByDecorator(Window window, Window owner, BusyDecorator busyDecorator)
        {
            busyDecorator.IsBusy = true;
            window.Owner = owner;
            window.ShowInTaskbar = false;
            bool? result = window is WindowGA ? (window as WindowGA).show_dialog_with_ga() : window.ShowDialog();
            busyDecorator.IsBusy = false;
            return result;
        }
    }
}
