using System.Windows;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Takes the licence key to activate, over the dialog whose view model it shares.
	/// </summary>
	public partial class activate_window : Window
	{
		public activate_window(DialogWindowViewModel dialogWindowViewModel)
		{
			this.InitializeComponent();
			this.DataContext = dialogWindowViewModel;
		}
	}
}
