/*
 * TabItem that, after base selection handling, reports a screen view named after the tab and
 * renames its window to match.
 */
using System.Windows;
using System.Windows.Controls;

namespace DriverEasyWPF.Utils.Controllers.GoogleAnalytics
{
    public class TabItemGA : System.Windows.Controls.TabItem, ISendGAble
    {
        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            GoogleAnalyticsHelper.send_ga_screen_for_tabitem(e);
        }
    }
}
