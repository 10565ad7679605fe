/*
 * Packs the bound values, in binding order, into a new List<object> so a multi-binding delivers
 * them as one object; converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using DriverEasyWPF.ViewModels;
namespace DriverEasyWPF.Converter
{
	public class MultiValueConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			List<object> list = new List<object>(values);
			return list;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
