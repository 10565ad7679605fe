/*
 * Picks which of several controls shows for a numeric button state: value is the state code and
 * parameter names the control. States 0, 2 and 3 show "Update", 1 shows "Success" and "Updating",
 * 4 shows "Install", and 5 to 7 show "Updating".
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;

namespace DriverEasyWPF.Converter
{
	class UpdateButtonStateConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			int buttonState = Convert.ToInt32(value);
			// parameter must be a string; a null one makes Equals throw for states 0 to 7, while
			// other states never read it.
			string targetDeviceState = parameter as string;
			switch (buttonState)
			{
				case 0:
					{
						if (targetDeviceState.Equals("Update"))
							return Visibility.Visible;
						break;
					}
				case 1:
					{
						if (targetDeviceState.Equals("Success") || targetDeviceState.Equals("Updating"))
							return Visibility.Visible;
						break;
					}
				case 2:
					{
						if (targetDeviceState.Equals("Update"))
							return Visibility.Visible;
						break;
					}
				case 3:
					{
						if (targetDeviceState.Equals("Update"))
							return Visibility.Visible;
						break;
					}
				case 4:
					{
						if (targetDeviceState.Equals("Install"))
							return Visibility.Visible;
						break;
					}
				case 5:
					{
						if (targetDeviceState.Equals("Updating"))
							return Visibility.Visible;
						break;
					}
				case 6:
					{
						if (targetDeviceState.Equals("Updating"))
							return Visibility.Visible;
						break;
					}
				case 7:
					{
						if (targetDeviceState.Equals("Updating"))
							return Visibility.Visible;
						break;
					}

			}
			// Hidden rather than Collapsed, so unmatched controls keep their layout space.
			return Visibility.Hidden;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
