/*
 * Code-behind for a window that only loads its XAML content.
 */
using System.Windows;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// CreateRestorePointWindow.xaml 的交互逻辑
	/// </summary>
	public partial class CreateRestorePointWindow : Window
	{
		public CreateRestorePointWindow()
		{
			this.InitializeComponent();
		}
	}
}
