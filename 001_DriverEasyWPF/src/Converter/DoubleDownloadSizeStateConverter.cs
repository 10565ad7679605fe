/*
 * Decides an element's visibility from four bound values: a size, a hiding flag, a numeric state
 * and a finished flag. It returns Visible only when both flags are false, the size is above zero
 * and the state is 0, 2 or 3. Any other combination collapses the element.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows;

namespace DriverEasyWPF.Converter
{
    public class DoubleDownloadSizeStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // The binding must supply at least four values in this order. Null entries convert to
            // 0 or false.
            var v = new List<object>(values);
            // The size is read as a double, so a fractional size such as 0.4 still passes the
            // greater-than-zero check below.
            var valuefirst = System.Convert.ToDouble(v[0]);
            var flag = System.Convert.ToBoolean(v[1]);
            var state = System.Convert.ToInt32(v[2]);
            bool showfinish = System.Convert.ToBoolean(v[3]);

            if (flag)
            {
                return Visibility.Collapsed;
            }

            if (showfinish)
            {
                return Visibility.Collapsed;
            }

            if (valuefirst <= 0)
            {
                return Visibility.Collapsed;
            }

            // Only states 0, 2 and 3 fall through to Visible.
            switch (state)
            {
                case 0:
                case 2:
                case 3:
                    break;
                default:
                    return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
