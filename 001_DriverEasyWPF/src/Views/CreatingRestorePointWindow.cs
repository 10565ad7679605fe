using System;
using DriverEasyWPF.Services.RestorePoint;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// CreateRestorePointWindow while it creates a restore point: once shown it creates the point
	/// named after the description, then closes and calls the completed handler, whether the point
	/// was made or not.
	/// </summary>
	public class CreatingRestorePointWindow : CreateRestorePointWindow
	{
		public CreatingRestorePointWindow(EventHandler completed, string description)
		{
			RestorePointHandler restorePointHandler = new RestorePointHandler();
			restorePointHandler.CreateRestorePointCompleted += delegate (object sender, EventArgs e)
			{
				this.Close();
				completed(this, e);
			};
			this.Loaded += delegate { restorePointHandler.Execute(description); };
		}
	}
}
