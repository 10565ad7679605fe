using System.Windows;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Opened at start unless the program was restarted; its DataContext is whether the licence is valid.
	/// </summary>
	public partial class StartUpWindow : Window
	{
		public StartUpWindow()
		{
			this.InitializeComponent();
		}
	}
}
