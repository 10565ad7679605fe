using System.Windows;
using DriverEasyWPF.Utils.Controllers.GoogleAnalytics;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Updates one driver for a user without a valid licence, through an UpdateOneModel: the
	/// restore point and licence prompts and an install of a driver already downloaded run in the
	/// constructor; otherwise the window is shown and downloads the driver, then installs it.
	/// </summary>
	public partial class UpdateOne : WindowGA
	{
		private UpdateOneModel updateOneModel;

		/// <summary>
		/// Set when the constructor's work left nothing to show: the opener closes the window
		/// instead of showing it.
		/// </summary>
		public bool DoNotShowWindow;

		/// <summary>
		/// Set by the model once the user confirms that the driver installed.
		/// </summary>
		public bool installSucceed;

		public UpdateOne(DriverViewModel driverViewModel, MainWindow mainWindow, MainWindowViewModel mainWindowViewModel)
		{
			this.InitializeComponent();
			this.updateOneModel = new UpdateOneModel();
			this.updateOneModel.updateOne = this;
			this.updateOneModel.WindowOwner = mainWindow;
			this.updateOneModel.MainViewModel = mainWindowViewModel;
			this.updateOneModel.CloseAction = this.Close;
			this.updateOneModel.UpdateOneCompleted += delegate { this.Close(); };
			this.updateOneModel.initialize(driverViewModel);
			this.DataContext = this.updateOneModel;
			this.updateOneModel.GetUpdateProgress();
			if (this.updateOneModel.NeedCloseUpdateOne)
			{
				this.DoNotShowWindow = true;
			}
			this.Loaded += delegate { this.updateOneModel.StartDownload(); };
		}
	}
}
