using System.Windows;
using DriverEasyWPF.Models;
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// The licence, renewal, restore point and smart install dialog of a DialogWindowViewModel.
	/// busyDecorator_0 shades it while a licence is activated or a waiting window is over it,
	/// busyDecorator_1 while the activation window is over it.
	/// </summary>
	public partial class DialogWindow : Window
	{
		public DialogWindow()
		{
			this.InitializeComponent();
		}

		public DialogWindowViewModel data_context
		{
			get { return this.DataContext as DialogWindowViewModel; }
			set { this.DataContext = value; }
		}

		/// <summary>
		/// Shades the dialog while the licence key is being activated; RegisterHandler lifts the
		/// shade when the activation ends.
		/// </summary>
		public void DisableControl()
		{
			this.busyDecorator_0.IsBusy = true;
		}

		/// <summary>
		/// Centres the dialog across its owner again after its page changed.
		/// </summary>
		public void FitDialogWindowLeft()
		{
			if (this.Owner != null)
			{
				this.Left = this.Owner.Left + (this.Owner.ActualWidth - this.ActualWidth) / 2;
			}
		}

		/// <summary>
		/// Fits the dialog's height to the page it now shows.
		/// </summary>
		public void FitDialogWindowHeight()
		{
			this.SizeToContent = SizeToContent.Height;
		}

		/// <summary>
		/// Focuses the licence box of the renewal page for Renew, that of the register page
		/// otherwise.
		/// </summary>
		public void SetLicenseTextBoxFocus(DialogWindowType dialogType)
		{
			if (dialogType == DialogWindowType.Renew)
			{
				this.renewLicenseTextBox.Focus();
			}
			else
			{
				this.licenseTextBox.Focus();
			}
		}
	}
}
