/*
 * Modal wait dialog with a marquee progress bar; the title given through TitleText is only stored
 * and is applied on Load, so it must be assigned before the dialog is shown.
 */
using System;
using System.Windows.Forms;

namespace Belrario.DriverInstall.UI
{
	public partial class WaitePrompt : Dialog.DialogTemplete
	{
		private string _titleText = "";
		public string TitleText
		{
			set
			{
				this._titleText = value;
			}
		}
		public WaitePrompt():base()
		{
			InitializeComponent();
			
			if (Belrario.DriverInstall.About.GetInstance().ProductName.ToLower().Equals("drivernavigator"))
			{
				this.ProductStyle = Belrario.DriverInstall.UI.Dialog.DialogTemplete.FormStyle.DN;
			}
		}
		private void WaitePrompt_Load(object sender, EventArgs e)
		{
			this.Title = _titleText;
		}
	}
}
