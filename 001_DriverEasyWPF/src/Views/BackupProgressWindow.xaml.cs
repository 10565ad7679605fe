using System.Windows;
using DriverEasyWPF.Commands;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Shows a BackupProgressViewModel's backup; its close button runs CloseCommand, which closes the
	/// window unless the view model replaces it.
	/// </summary>
	public partial class BackupProgressWindow : Window
	{
		public DelegateCommand CloseCommand { get; set; }

		public bool HideCloseButton
		{
			get { return this.btnClose.Visibility != Visibility.Visible; }
			set { this.btnClose.Visibility = value ? Visibility.Hidden : Visibility.Visible; }
		}

		public BackupProgressWindow()
		{
			this.InitializeComponent();
			this.CloseCommand = new DelegateCommand();
			this.CloseCommand.ExecuteAction = delegate { this.Close(); };
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.CloseCommand.Execute(this);
		}
	}
}
