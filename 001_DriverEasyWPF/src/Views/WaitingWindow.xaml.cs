using System.Windows;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Asks the user to wait while a worker runs; WaitingWindowHelper shows it and the work's end closes it.
	/// </summary>
	public partial class WaitingWindow : Window
	{
		public WaitingWindow()
		{
			this.InitializeComponent();
			this.DataContext = new WaitingWindowViewModel();
		}
	}
}
