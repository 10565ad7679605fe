/*
 * Maps the current page name (value) and a control name (parameter) to a Visibility. "Back" is
 * hidden only on FirstPage, "Continue" is hidden on ScanPage and DownloadPage, "Scan" shows only
 * on ScanPage, and any other parameter shows only when it equals the page name.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace DriverEasyWPF.Converter
{
	/// <summary>
	/// 工具箱扫描界面的转换器
	/// </summary> 

	class ToolsOfflineConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string pageName = value as string;
			string targetPageName = parameter as string;

			if (targetPageName == "Back")
			{
				if (pageName == "FirstPage")
				{
					return Visibility.Collapsed;
				}
				else
					return Visibility.Visible;
			}

			if (targetPageName == "Continue")
			{
				if (pageName == "ScanPage")
				{
					return Visibility.Collapsed;
				}
				if(pageName == "DownloadPage")
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
			if (targetPageName == "Scan")
			{
				if (pageName == "ScanPage")
				{
					return Visibility.Visible;
				}
				else
				{
					return Visibility.Collapsed;
				}
			}

			// Plain string equality, so a null page name with a null parameter also gives Visible.
			if (pageName == targetPageName)
			{
				return Visibility.Visible;
			}
			return Visibility.Collapsed;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
