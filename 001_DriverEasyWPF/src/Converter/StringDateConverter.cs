/*
 * Reformats a bound date string from US month/day/year form into another date format. It returns a
 * fixed error message when the value is missing or fails to parse.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace DriverEasyWPF.Converter
{
    public  class StringDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var invalidformat = "date time format is invalid.";
            if (value != null && !value.Equals(DependencyProperty.UnsetValue))
            {
                // Defaults to year-month-day, and a string parameter replaces it. The parameter is
                // cast outside the try, so a non-string parameter throws.
                var format = "yyyy-MM-dd";
                if (parameter != null)
                    format = (string)parameter;
                try
                {
                    var formatstrs = new string[] { "MM/dd/yyyy" };
                    // The input must match MM/dd/yyyy exactly under en-US. A non-string value or a
                    // mismatch is caught, and the error message is returned instead.
                    invalidformat = DateTime.ParseExact((string)value, formatstrs, new CultureInfo("en-US"), DateTimeStyles.None).ToString(format);
                }
                catch (Exception)
                {

                }
                return invalidformat;
            }
            return invalidformat;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
