/*
 * A ButtonGA that moves keyboard focus to itself as soon as the mouse pointer enters, while its
 * base class still reports left presses to analytics.
 */
using System.Windows;
using System.Windows.Controls;
using DriverEasyWPF.Models;
using Belrario.Driver.Core.Util;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.ViewModels;
using DriverEasyWPF.Utils.Controllers.GoogleAnalytics;

namespace DriverEasyWPF.Utils.Controllers
{
    public class FocusButton : ButtonGA
    {
        public FocusButton()
        {
            MouseEnter += new System.Windows.Input.MouseEventHandler(FocusButton_MouseEnter);
        }

        private void FocusButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Focus();
        }
    }
}
