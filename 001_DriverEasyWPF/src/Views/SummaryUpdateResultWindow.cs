using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// UpdataAutoDataWindow with the outcome of a bulk update: its download and install errors and
	/// the number of drivers that need a restart.
	/// </summary>
	public class SummaryUpdateResultWindow : UpdataAutoDataWindow
	{
		public SummaryUpdateResultWindow(DownloadAllViewModel downloadAllViewModel)
			: base(downloadAllViewModel.errorInstallData, downloadAllViewModel.errorDownloadData, downloadAllViewModel.IsNeedRestartCount)
		{
		}
	}
}
