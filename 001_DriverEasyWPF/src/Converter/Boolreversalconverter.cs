/*
 * Converts a bound value to a bool for WPF bindings and inverts it when the converter parameter
 * converts to true. Convert and ConvertBack run the same logic, so a two-way binding flips values
 * the same way in both directions.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Globalization;

namespace DriverEasyWPF.Converter
{
    class Boolreversalconverter : IValueConverter
    {

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool shouldReverse = false;

            // The parameter is read with Convert.ToBoolean, so a XAML string such as "True" turns
            // reversal on. A null parameter leaves it off.
            if (parameter != null)
            {
                if (Convert.ToBoolean(parameter))
                    shouldReverse = true;
            }

            if (value != null)
            {
                // For example, value true with parameter "True" returns false, and value "False"
                // with no parameter returns false.
                if (Convert.ToBoolean(value))
                {
                    return shouldReverse ? false : true;
                }
                else
                {
                    return shouldReverse ? true : false;
                }
            }
            else
            {
                // A null value counts as false, so the result is true only when reversing.
                return shouldReverse ? true : false;
            }

        }

        /// <summary>
        /// Mirrors Convert exactly, because inverting twice restores the source value; the same
        /// parameter serves both directions.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool shouldReverse = false;

            if (parameter != null)
            {
                if (Convert.ToBoolean(parameter))
                    shouldReverse = true;
            }

            if (value != null)
            {
                if (Convert.ToBoolean(value))
                {
                    return shouldReverse ? false : true;
                }
                else
                {
                    return shouldReverse ? true : false;
                }
            }
            else
            {
                return shouldReverse ? true : false;
            }
        }

        #endregion
    }
}
