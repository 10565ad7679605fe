/*
 * Applies the same visibility rule as DoubleDownloadSizeStateConverter, implemented explicitly on
 * IMultiValueConverter, but reads the size as an integer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Data;
using System.Windows;

namespace DriverEasyWPF.Converter
{
    class DownloadSizeStateConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var v = new List<object>(values);
            // Convert.ToInt32 rounds a double to the nearest integer, with halves going to even.
            // So 0.4 and 0.5 both become 0 and collapse the element, where the double version
            // would show it.
            var valuefirst = Convert.ToInt32(v[0]);
            var flag = Convert.ToBoolean(v[1]);
            var state = Convert.ToInt32(v[2]);
            bool showfinish = Convert.ToBoolean(v[3]);

            // The checks run in order and the first match wins. A set hiding flag or finished flag
            // collapses the element whatever the size or state.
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

            // Every state other than 0, 2 and 3 collapses the element.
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

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
