using System;
using System.Windows;
using Belrario.Driver.Core.Util;

namespace DriverEasyWPF.Utils.Controllers.GoogleAnalytics
{
    /// <summary>
    /// A window that reports itself as a screen, under its name, each time it is shown as a dialog.
    /// </summary>
    public class WindowGA : Window, ISendGAble
    {
        public bool? show_dialog_with_ga()
        {
            try
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    Belrario.Driver.Core.Domain.GoogleAnalytics.ScreenAnalytics(UIUtil.GetFormatVersionForStartup(), Name);
                }
            }
            catch (Exception e)
            {
                Belrario.Driver.Core.Domain.GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), Utility.get_inner_excetion_message(e), 0);
            }
            return ShowDialog();
        }
    }
}
