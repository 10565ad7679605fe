/*
 * CheckBox that, after its base handling, passes every left mouse press to
 * GoogleAnalyticsHelper.send_ga_action for reporting under the clicked element's name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DriverEasyWPF.Utils.Controllers.GoogleAnalytics
{
    public class CheckBoxGA : System.Windows.Controls.CheckBox, ISendGAble
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            GoogleAnalyticsHelper.send_ga_action(e);
        }
    }
}
