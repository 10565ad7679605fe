using System;
using System.Windows;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Downloads the setup of a new version while it is shown, and closes when the download ends;
	/// downloadCompleted then tells whether systemWindowViewModel.localFilePath holds the setup.
	/// </summary>
	public partial class SystemUpdateWindow : Window
	{
		public SystemUpdateWindowViewModel systemWindowViewModel;

		public bool downloadCompleted;

		public SystemUpdateWindow(string newVersion, string whatsNew)
		{
			this.InitializeComponent();
			this.systemWindowViewModel = new SystemUpdateWindowViewModel(newVersion, whatsNew);
			this.systemWindowViewModel.systemUpdateWindow = this;
			this.systemWindowViewModel.DownloadCompletedHandler += this.SystemWindowViewModel_DownloadCompleted;
			this.DataContext = this.systemWindowViewModel;
			this.Loaded += delegate { this.systemWindowViewModel.StartDownload(); };
		}

		private void SystemWindowViewModel_DownloadCompleted(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(new Action(() =>
			{
				this.downloadCompleted = this.systemWindowViewModel.downloadCompleted;
				this.Close();
			}));
		}
	}
}
