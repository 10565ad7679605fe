/*
 * Collects, depth first and in child order, every visual descendant of type T; a match is added,
 * but its own children are not searched. Any exception is shown in a message box and makes the
 * whole search return null, and a null result from a nested search is skipped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DriverEasyWPF.Utils
{
	public class GetChildrenControls
	{
		public static List<T> FindVisualChild<T>(DependencyObject parent)
		where T : DependencyObject
		{
			try
			{
				List<T> list = new List<T>();
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
				{
					DependencyObject child = VisualTreeHelper.GetChild(parent, i);
					if (child != null && child is T)
					{
						list.Add((T)((object)child));
					}
					else
					{
						List<T> list2 = FindVisualChild<T>(child);
						if (list2 != null)
						{
							list.AddRange(list2);
						}
					}
				}
				return list;
			}
			catch (Exception exception)
			{
				CMessageBox.Show(exception.Message, string.Empty, CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK);
				return null;
			}
		}
	}
}
