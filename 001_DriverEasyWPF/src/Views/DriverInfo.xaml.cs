using System.Windows;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Details of a device and its driver, shown through a DriverInfoViewModel made here.
	/// </summary>
	public partial class DriverInfo : Window
	{
		public DriverInfo(Device device)
		{
			this.InitializeComponent();
			this.DataContext = new DriverInfoViewModel(device);
		}

		/// <summary>
		/// The details of a device whose driver update has completed.
		/// </summary>
		public DriverInfo(Device device, bool isForCompleted)
		{
			this.InitializeComponent();
			this.DataContext = new DriverInfoViewModel(device, isForCompleted);
		}
	}
}
