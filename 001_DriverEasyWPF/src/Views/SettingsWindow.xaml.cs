using System.Windows;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Shows the SettingsWindowViewModel; tabItemGA_4 is the scheduled scan tab.
	/// </summary>
	public partial class SettingsWindow : Window
	{
		public SettingsWindow()
		{
			this.InitializeComponent();
		}
	}
}
