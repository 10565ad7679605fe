using System.Windows;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Shows an AboutWindowViewModel; the busy shade covers it while a window opened from it is shown.
	/// </summary>
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			this.InitializeComponent();
		}
	}
}
