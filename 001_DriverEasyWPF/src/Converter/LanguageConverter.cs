/*
 * Translates a resource key, given as the binding's ConverterParameter, into text from the shared
 * Language instance; the bound value itself is ignored. Keys missing from LangRd fall back to
 * Language.UseDefaultLanguage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DriverEasyWPF;
using System.Reflection;
using System.Globalization;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Converter
{
	public class LanguageConverter : NotificationObject, IValueConverter
	{
		private Language _language;
		private string _productName;

		public Language Language
		{
			get
			{
				return _language;
			}
			set
			{
				_language = value;
			}
		}

		public string ProductName
		{
			get
			{
				return _productName;
			}
			set
			{
				_productName = value;
			}
		}

		public LanguageConverter()
		{
			this.Language = Language.GetInstance();
			ProductName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
		}

		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string key = string.Empty;
			// parameter must be non-null; a binding without a ConverterParameter makes ToString
			// throw here.
			key = parameter.ToString();
			string output = string.Empty;
			if (_language.LangRd.Contains(key))
			{
				output = _language.LangRd[key].ToString();
			}
			else
			{
				output = _language.UseDefaultLanguage(key);
			}
			return output;
		}

		/// <summary>
		/// Substitutes ProductName, taken from the executing assembly's name, into each {0}
		/// placeholder; Convert does not call this.
		/// </summary>
		public string ForamtResultWithProductName(string resultStr)
		{
			resultStr = String.Format(resultStr, ProductName);
			return resultStr;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion



	}
}
