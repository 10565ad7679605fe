using System.Windows;
using DriverEasyWPF.Models;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Describes a driver certification; the opener sets the main view model, whose CertType is the type given here, as DataContext.
	/// </summary>
	public partial class CertificationWindow : Window
	{
		public CertificationWindow(CertifiedType certifiedType)
		{
			this.InitializeComponent();
		}
	}
}
