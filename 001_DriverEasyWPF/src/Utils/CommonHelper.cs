using System.Security.Principal;
using System.Windows;
using System.Windows.Input;

namespace DriverEasyWPF.Utils
{
    public static class CommonHelper
    {
        /// <summary>
        /// True when the process runs with administrator rights.
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Hands the mouse wheel over the element on to its parent, so the ScrollViewer around it
        /// scrolls instead of the element itself.
        /// </summary>
        public static void UseTheScrollViewerScrolling(FrameworkElement element)
        {
            element.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                if (e.Handled || !(element.Parent is UIElement))
                {
                    return;
                }
                e.Handled = true;
                MouseWheelEventArgs parentArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                parentArgs.RoutedEvent = UIElement.MouseWheelEvent;
                parentArgs.Source = sender;
                (element.Parent as UIElement).RaiseEvent(parentArgs);
            };
        }
    }
}
