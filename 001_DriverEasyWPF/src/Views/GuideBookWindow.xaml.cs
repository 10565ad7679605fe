using System.Windows;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Offers the guide book; its GuideBookWindowViewModel is made here and given its MainVM by the opener.
	/// </summary>
	public partial class GuideBookWindow : Window
	{
		public GuideBookWindow()
		{
			this.InitializeComponent();
			this.DataContext = new GuideBookWindowViewModel();
		}
	}
}
