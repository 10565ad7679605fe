using DriverEasyWPF.Utils.Controllers.GoogleAnalytics;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Lists the driver update history of an update_driver_history_view_model.
	/// </summary>
	public partial class update_driver_history_window : WindowGA
	{
		public update_driver_history_window()
		{
			this.InitializeComponent();
		}
	}
}
