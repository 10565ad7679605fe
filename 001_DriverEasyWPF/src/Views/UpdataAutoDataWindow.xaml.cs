/*
 * Shows the result of an automatic update run: the items that failed to install, the items that
 * failed to download, and a message with how many items need a restart. The constructor does all
 * the work. It hides each panel whose data is empty and binds each non-empty list to its item
 * control. After that the window only closes on the button click or moves when dragged with the
 * left mouse button.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// UpdataAutoDataWindow.xaml 的交互逻辑
	/// </summary>
	public partial class UpdataAutoDataWindow : Window
	{
		private Language mlanguage = DriverEasyWPF.Language.GetInstance();

		private int isNeedRestartCount;

		private ObservableCollection<string> errorInstallData = new ObservableCollection<string>();

		private ObservableCollection<string> errorDownloadData = new ObservableCollection<string>();

		public UpdataAutoDataWindow(ObservableCollection<string> errorInstallData, ObservableCollection<string> errorDownloadData, int isNeedRestartCount)
		{
			this.InitializeComponent();
			this.errorDownloadData = errorDownloadData;
			this.errorInstallData = errorInstallData;
			this.isNeedRestartCount = isNeedRestartCount;
			// If both lists are empty, the whole result panel is collapsed. Otherwise only the
			// empty list's own panel is hidden, so 0 install errors and 2 download errors shows
			// just the download panel.
			if (errorInstallData.Count != 0 || errorDownloadData.Count != 0)
			{
				if (errorInstallData.Count == 0)
				{
					this.stkErrorInstall.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.itemsInstallErrorr.ItemsSource = this.errorInstallData;
				}
				if (errorDownloadData.Count == 0)
				{
					this.stkErrorDownload.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.itemsDownloadErrorr.ItemsSource = this.errorDownloadData;
				}
			}
			else
			{
				this.stkResult.Visibility = Visibility.Collapsed;
			}
			// A zero count hides the restart panel and returns early, so the restart text is only
			// built when at least one item needs a restart.
			if (isNeedRestartCount == 0)
			{
				this.stkIsRestart.Visibility = Visibility.Collapsed;
				return;
			}
			string text = string.Format(this.mlanguage.GetInfoByKey("NeedRestart"), this.isNeedRestartCount);
			this.txtRestartLabel.Text = text;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			base.DragMove();
		}
	}
}
