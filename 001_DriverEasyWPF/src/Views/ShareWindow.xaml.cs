using System.Windows;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Asks for a rating or a share, after a driver update or from the menu.
	/// </summary>
	public partial class ShareWindow : Window
	{
		public ShareWindowViewModel shareWindowViewModel;

		public ShareWindow(bool isInstallSucceed, MainWindowViewModel mainWindowViewModel)
		{
			this.InitializeComponent();
			this.shareWindowViewModel = new ShareWindowViewModel(isInstallSucceed, mainWindowViewModel);
			this.DataContext = this.shareWindowViewModel;
		}
	}
}
