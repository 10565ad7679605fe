/*
 * Grades a DeviceForDriverInfo as "1", "2" or "3" for binding, using the day span that
 * Utility.GetDateDiff reports between CurrentDate and NewDate.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using DriverEasyWPF.Models;
using Belrario.Driver.Core.Util;

namespace DriverEasyWPF.Converter
{
    public class DriverDateToNumConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// A null value yields AgeRecent, while a missing CurrentDate yields AgeOld.
        /// </summary>
        private const string AgeRecent = "1";
        private const string AgeModerate = "2";
        private const string AgeOld = "3";
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result;
            if (value == null)
            {
                result = AgeRecent;
            }
            else
            {
                // A non-null value must be a DeviceForDriverInfo; otherwise the as-cast yields
                // null and the property read throws.
                DeviceForDriverInfo deviceForDriverInfo = value as DeviceForDriverInfo;
                bool flag = string.IsNullOrEmpty(deviceForDriverInfo.CurrentDate);
                if (flag)
                {
                    result = AgeOld;
                }
                else
                {
                    // Convert.ToDateTime parses with the current culture. A null NewDate becomes
                    // DateTime.MinValue, and an unparsable date throws FormatException.
                    DateTime d = System.Convert.ToDateTime(deviceForDriverInfo.CurrentDate);
                    TimeSpan dateDiff = Utility.GetDateDiff(d, System.Convert.ToDateTime(deviceForDriverInfo.NewDate));
                    // Example: a span of 45 days gives "3" and 10 days gives "2". A span of 1 day
                    // or less, including a negative span, gives "1".
                    bool flag2 = dateDiff.Days > 30;
                    if (flag2)
                    {
                        result = AgeOld;
                    }
                    else
                    {
                        bool flag3 = dateDiff.Days <= 30 && dateDiff.Days > 1;
                        if (flag3)
                        {
                            result = AgeModerate;
                        }
                        else
                        {
                            result = AgeRecent;
                        }
                    }
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
