/*
 * Holds several WPF multi-binding converters. LanguageStrongConverter looks up a localized format
 * string by the key in values[1] and fills its placeholders from values[2] onward. The other
 * classes compute a margin, a scrollbar flag, a combined boolean and a star-rating flag from their
 * bound values. None of them supports converting back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DriverEasyWPF.Utils;
using DriverEasyWPF;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Converter
{
	public class LanguageStrongConverter : NotificationObject, IMultiValueConverter
	{
		private Language _language;

		private ResourceDictionary _res;

		private string _productName;

		public Language Language
		{
			get
			{
				return this._language;
			}
			set
			{
				this._language = value;
			}
		}

		public ResourceDictionary Resources
		{
			get
			{
				return this._res;
			}
			set
			{
				this._res = value;
			}
		}

		public string ProductName
		{
			get
			{
				return this._productName;
			}
			set
			{
				this._productName = value;
			}
		}

		public LanguageStrongConverter()
		{
			this.Language = Language.GetInstance();
			this.ProductName = UIUtil.GetProductName();
		}

		public string FormatResultWithVariables(string formatStr, object[] array)
		{
			// values[0] and values[1] are skipped because values[1] holds the key; the rest become
			// format arguments, e.g. {x, "Key", 3, "a"} gives {3, "a"} for {0} and {1}. Fewer than
			// two values makes the length negative and throws.
			object[] objArray = new object[array.Length - 2];
			Array.Copy(array, 2, objArray, 0, (int)objArray.Length);
			return string.Format(formatStr, objArray);
		}

		/// <summary>
		/// Fills {0} with ProductName from UIUtil; Convert here does not call it.
		/// </summary>
		public string ForamtResultWithProductName(string resultStr)
		{
			resultStr = string.Format(resultStr, this.ProductName);
			return resultStr;
		}

		#region IMultiValueConverter Members
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// An unresolved binding source yields UnsetValue; DoNothing keeps the target's current
			// text instead of formatting an incomplete set.
			if (values.Contains(DependencyProperty.UnsetValue))
				return Binding.DoNothing;

			string output = string.Empty;
			string key = string.Empty;
			bool autoFormat = false;
			key = values[1].ToString();
			// ConverterParameter "true", in any letter case, turns on autoFormat, which only
			// matters when the key is not found.
			if (parameter != null && parameter.ToString().Equals("true", StringComparison.OrdinalIgnoreCase)) autoFormat = true;
			if (_language.LangRd.Contains(key))
			{
				output = _language.LangRd[key].ToString();
				output = FormatResultWithVariables(output, values);
			}
			else
			{
				// With autoFormat the key itself serves as the format string, e.g. key "{0}
				// drivers" with values[2] = 5 gives "5 drivers".
				if (autoFormat)
				{
					output = FormatResultWithVariables(key, values);
					return StringUtil.MergeSpace(output);
				}
				// Without autoFormat the fallback text is returned unformatted and without
				// StringUtil.MergeSpace.
				return _language.UseDefaultLanguage(key);
			}
			return StringUtil.MergeSpace(output);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}

	/// <summary>
	/// values[0] to values[3] are left, top, right and bottom, and values[4] is a Visibility; when
	/// it is Visible the top is reduced by 20, e.g. (10, 30, 10, 0, Visible) gives Thickness(10,
	/// 10, 10, 0).
	/// </summary>
	public class MarginConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values != null && !values.Contains(DependencyProperty.UnsetValue))
			{
				// Convert.ToInt64 rounds fractional inputs to a whole number before they are
				// stored as double.
				double left = System.Convert.ToInt64(values[0]);
				double top = System.Convert.ToInt64(values[1]);
				double right = System.Convert.ToInt64(values[2]);
				double bottom = System.Convert.ToInt64(values[3]);
				if (((Visibility)values[4]).Equals(Visibility.Visible))
				{
					top = top - 20;
				}
				return new Thickness(left, top, right, bottom);
			}
			else
			{
				// Null or unset inputs give a zero margin.
				return new Thickness(0);
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}


	public class MultiScrollBarStyleConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members
		/// <summary>
		/// Returns true when the item count exceeds size over item size. With size 120 and
		/// default item size 60, more than 2 items needs the scrollbar.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values != null && !values.Contains(null))
			{

				// values[0] is the item count, values[1] the panel's size and the optional
				// values[2] the item size.
				double numberofImgRowOrColum = System.Convert.ToDouble(values[0]);
				double actualWidthOrHeightOfWrapPanel = System.Convert.ToDouble(values[1]);
				double imageHeightOr = 60.0;
				if (values.Length > 2)
				{
					imageHeightOr = System.Convert.ToDouble(values[2]);
				}

				// A zero count or zero size, like a null value, returns DoNothing rather than
				// false.
				if (numberofImgRowOrColum != 0 && actualWidthOrHeightOfWrapPanel != 0)
				{
					if (numberofImgRowOrColum > (actualWidthOrHeightOfWrapPanel / imageHeightOr))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			return Binding.DoNothing;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}

	/// <summary>
	/// The parameter picks the mode: "one" uses SingleCheck, "all" (the default when null) returns
	/// true unless every value is true, and any other string gives false.
	/// </summary>
	public class MultiBoolConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string convertType = "all";
			if (parameter != null)
			{
				convertType = parameter as string;
			}

			if (convertType.Equals("one", StringComparison.OrdinalIgnoreCase))
			{
				return SingleCheck(values);
			}
			else if (convertType.Equals("all", StringComparison.OrdinalIgnoreCase))
			{
				// Negated AND: {true, true} gives false, {true, false} gives true.
				return !AllCheck(values);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// True only when values[0] is true and values[1] is false; if any value is unset or null
		/// it also returns true.
		/// </summary>
		public bool SingleCheck(object[] values)
		{
			if (!values.Contains(DependencyProperty.UnsetValue) && !values.Contains(null))
			{
				if ((bool)values[1])
					return false;
				else
				{
					if (!(bool)values[0])
						return false;
					else
						return true;
				}
			}
			else
				return true;
		}

		public bool AllCheck(object[] values)
		{
			// Each value is cast to bool, so an unset or non-bool value throws
			// InvalidCastException.
			if (values.All(c => (bool)c))
			{
				return true;
			}
			return false;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}


	/// <summary>
	/// raterLevel comes from the parameter, listContainStar from values[0] and viewLevel from
	/// values[1]. At view level 1 only raterLevel 1 gives true; at levels 2 to 5 any raterLevel up
	/// to the view level does. Otherwise, and at level 0, listContainStar decides, and levels
	/// outside 0 to 5 give false. E.g. viewLevel 3, raterLevel 4, listContainStar false gives
	/// false.
	/// </summary>
	public class StarLevelConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			int raterLevel = System.Convert.ToInt32(parameter);
			bool listContainStar = System.Convert.ToBoolean(values[0]);
			int viewLevel = System.Convert.ToInt32(values[1]);
			switch (viewLevel)
			{
				case 0:
					{
						if (listContainStar)
							return true;
						break;
					}
				case 1:
					{
						if (raterLevel == 1)
							return true;
						else
						{
							if (listContainStar)
								return true;
							break;
						}
					}
				case 2:
					{
						if (raterLevel <= 2)
							return true;
						else
						{
							if (listContainStar)
								return true;
							break;
						}
					}
				case 3:
					{
						if (raterLevel <= 3)
							return true;
						else
						{
							if (listContainStar)
								return true;
							break;
						}
					}
				case 4:
					{
						if (raterLevel <= 4)
							return true;
						else
						{
							if (listContainStar)
								return true;
							break;
						}
					}
				case 5:
					{
						if (raterLevel <= 5)
							return true;
						else
						{
							if (listContainStar)
								return true;
							break;
						}
					}
			}
			return false;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
