/*
 * Turns UI events into analytics calls: send_ga_action reports a click as an action tagged with a
 * window name and a control name, and the two screen methods report a screen view named after the
 * event source. The GA-aware controls call these from their event overrides. Selecting a TabItemGA
 * renames its hosting window after the tab, so later actions from that window carry the tab's
 * name. Any exception inside these reporting methods is caught and sent as an exception report
 * instead of reaching the UI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Util;
using System.Windows.Input;
using System.IO;

namespace DriverEasyWPF.Utils.Controllers.GoogleAnalytics
{
    public class GoogleAnalyticsHelper
    {
        /// <summary>
        /// Name suffix for controls whose actions are tagged with the window title rather than the
        /// window name.
        /// </summary>
        public static readonly string COMMON_CONTROL_FLAG = "_common";

        /// <summary>
        /// Window title that send_ga_action reports as main_page.
        /// </summary>
        public static readonly string MAIN_PAGE_NAME = "Driver Easy";
        public static void send_ga_action(MouseButtonEventArgs args)
        {
            try
            {
                // Sources that are not DependencyObjects report nothing.
                if (args.Source is DependencyObject)
                {
                    DependencyObject dependencyObject = args.Source as DependencyObject;
                    Window window = Window.GetWindow(dependencyObject);
                    string name = string.Empty;
                    // FrameworkContentElement covers content elements such as Hyperlink, and a
                    // source of any other kind keeps an empty name.
                    if (dependencyObject is FrameworkElement)
                    {
                        name = (dependencyObject as FrameworkElement).Name;
                    }
                    else if (dependencyObject is FrameworkContentElement)
                    {
                        name = (dependencyObject as FrameworkContentElement).Name;
                    }
                    // Window.GetWindow returns null for an element not hosted in a window, and the
                    // exception that follows is caught below and reported.
                    var windowName = window.Name;
                    // to deal specia situation "driver easy"
                    if (name.EndsWith(COMMON_CONTROL_FLAG))
                    {
                        windowName = window.Title;
                        if (windowName.Equals(MAIN_PAGE_NAME))
                        {
                            windowName = "main_page";
                        }
                    }

                    // An unnamed source that is not ISendGAble takes the name UIUtil finds for it
                    // from its ancestors, while an unnamed ISendGAble source keeps the empty name
                    // and is not reported.
                    if (string.IsNullOrEmpty(name) && !(dependencyObject is ISendGAble))
                    {
                        name = UIUtil.get_ISendGAble_parent_name(UIUtil.find_ISendGAble_parent(dependencyObject));
                    }

                    if (!string.IsNullOrEmpty(name))
                    {
                        // Send this information to Google Analytics
                        Belrario.Driver.Core.Domain.GoogleAnalytics.ActiontAnalytics(UIUtil.GetFormatVersionForStartup(), windowName, name);
                    }
                }
            }
            catch (Exception e)
            {
                Belrario.Driver.Core.Domain.GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), Utility.get_inner_excetion_message(e), 0);
            }
        }
        public static void send_ga_screen(RoutedEventArgs args)
        {
            try
            {
                if (args.Source is FrameworkElement)
                {
                    // The source's Name is the screen name, and unnamed sources send nothing.
                    string screenName = (args.Source as FrameworkElement).Name;
                    if (!string.IsNullOrEmpty(screenName))
                    {
                        Belrario.Driver.Core.Domain.GoogleAnalytics.ScreenAnalytics(UIUtil.GetFormatVersionForStartup(), screenName);
                    }
                }
            }
            catch (Exception e)
            {
                Belrario.Driver.Core.Domain.GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), Utility.get_inner_excetion_message(e), 0);
            }
        }

        public static void send_ga_screen_for_tabitem(RoutedEventArgs args)
        {
            try
            {
                if (args.Source is FrameworkElement)
                {
                    FrameworkElement fe = args.Source as FrameworkElement;

                    string screenName = fe.Name;
                    // Renaming the window makes later send_ga_action calls from it use this tab's
                    // name as the window name.
                    if (fe is TabItemGA)
                    {
                        // We hope window name can be equal tabitem name if it is tabitemGA control. 
                        // And this code will not impact exist tabitemGA instances.
                        Window window = Window.GetWindow(fe);
                        window.Name = screenName;
                    }
                    if (!string.IsNullOrEmpty(screenName))
                    {
                        Belrario.Driver.Core.Domain.GoogleAnalytics.ScreenAnalytics(UIUtil.GetFormatVersionForStartup(), screenName);
                    }
                }
            }
            catch (Exception e)
            {
                Belrario.Driver.Core.Domain.GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), Utility.get_inner_excetion_message(e), 0);
            }
        }

        public static void save_ga_info_log(string path, string content)
        {
            // Appends the content as one line, creating the file if it does not exist.
            StreamWriter writer_text = new StreamWriter(path, true);
            writer_text.WriteLine(content);
            writer_text.Close();
        }
    }
}
