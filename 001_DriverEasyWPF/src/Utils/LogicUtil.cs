/*
 * Parses and formats timestamps with one fixed year-month-day hour:minute:second pattern, and
 * falls back to the current UTC time when no value is given.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Controls.Primitives;
using DriverEasyWPF.ViewModels;
using System.Windows.Controls;

namespace DriverEasyWPF.Utils
{
    public class LogicUtil
    {

        /// <summary>
        /// Quoted separators are literal, so output uses hyphens and colons whatever the culture's
        /// separators are. The formatted result is always 19 characters.
        /// </summary>
        private static readonly string strDateFormatString = "yyyy'-'MM'-'dd HH':'mm':'ss";

        public static DateTime GetGlobalDateTime(string dateValue)
        {
            DateTimeFormatInfo dateFormat = new DateTimeFormatInfo();
            dateFormat.ShortDatePattern = strDateFormatString;
            // Null or empty input yields the current UTC time rather than an error. Other input
            // that cannot be parsed throws FormatException.
            if (string.IsNullOrEmpty(dateValue))
            {
                return Convert.ToDateTime(DateTime.UtcNow, dateFormat);
            }
            else
            {
                return Convert.ToDateTime(dateValue, dateFormat);
            }
        }

        public static string GetFormatTime()
        {
            return DateTime.UtcNow.ToString(strDateFormatString);
        }
    }
}
