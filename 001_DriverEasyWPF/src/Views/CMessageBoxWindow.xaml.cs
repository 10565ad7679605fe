using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Utils.Controllers.GoogleAnalytics;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// The message box that CMessageBox fills and shows. Each button sets Result and closes the box:
	/// focusButton_0 Continue (OK), 1 Help, 2 feedback help, 3 activation help (Help), 4 Send,
	/// 5 OK, 6 Yes, 7 No, 8 Cancel, 9 Restart now, 10 Restart later. Send runs
	/// ClickSendInfoCommand with the box instead.
	/// </summary>
	public partial class CMessageBoxWindow : WindowGA
	{
		public CMessageBoxWindow()
		{
			this.InitializeComponent();
			this.ClickSendInfoCommand = new DelegateCommand();
		}

		public CMessageBoxResult Result { get; set; }

		public DelegateCommand ClickSendInfoCommand { get; set; }

		/// <summary>
		/// True when the box reports an error; send_ga_exception reports its text.
		/// </summary>
		public bool Is_Error_Image { get; set; }

		/// <summary>
		/// The caption as the caller gave it, under which the box is reported to analytics.
		/// </summary>
		public string messagebox_title_default { get; set; }

		/// <summary>
		/// The caption, shown through the language texts: a text key shows its text, any other
		/// caption shows as it is.
		/// </summary>
		public string messagebox_title
		{
			get { return this.txtTitle.Text; }
			set { this.txtTitle.Text = DriverEasyWPF.Language.GetInstance().GetInfoByKey(value); }
		}

		public double TitleFontSize
		{
			get { return this.txtTitle.FontSize; }
			set { this.txtTitle.FontSize = value; }
		}

		public FontWeight TitleFontWeight
		{
			get { return this.txtTitle.FontWeight; }
			set { this.txtTitle.FontWeight = value; }
		}

		public string MessageBoxText
		{
			get { return this.textBlock.Text; }
			set { this.textBlock.Text = value; }
		}

		public string MessageBoxHint
		{
			get { return this.textBlock1.Text; }
			set { this.textBlock1.Text = value; }
		}

		public Visibility tbHintVisibility
		{
			get { return this.textBlock1.Visibility; }
			set { this.textBlock1.Visibility = value; }
		}

		public string MessageBoxHintBottom
		{
			get { return this.tbHintBottom.Text; }
			set { this.tbHintBottom.Text = value; }
		}

		public Visibility tbHintBottomVisibility
		{
			get { return this.tbHintBottom.Visibility; }
			set { this.tbHintBottom.Visibility = value; }
		}

		/// <summary>
		/// The icon, as a path in this program's resources such as "/Interface/common/icon-info_60x60.png".
		/// </summary>
		public string ImagePath
		{
			get { return this.imagePath; }
			set
			{
				this.imagePath = value;
				this.bitmap.Source = new BitmapImage(new Uri("pack://application:,,," + value));
			}
		}

		private string imagePath;

		public Visibility btn_continue_Visibility
		{
			get { return this.focusButton_0.Visibility; }
			set { this.focusButton_0.Visibility = value; }
		}

		public Visibility btn_help_Visibility
		{
			get { return this.focusButton_1.Visibility; }
			set { this.focusButton_1.Visibility = value; }
		}

		public Visibility btn_feedback_help_Visibility
		{
			get { return this.focusButton_2.Visibility; }
			set { this.focusButton_2.Visibility = value; }
		}

		public Visibility btn_help_activate_Visibility
		{
			get { return this.focusButton_3.Visibility; }
			set { this.focusButton_3.Visibility = value; }
		}

		public Visibility btn_send_Visibility
		{
			get { return this.focusButton_4.Visibility; }
			set { this.focusButton_4.Visibility = value; }
		}

		public Visibility btn_ok_Visibility
		{
			get { return this.focusButton_5.Visibility; }
			set { this.focusButton_5.Visibility = value; }
		}

		public Visibility btn_yes_Visibility
		{
			get { return this.focusButton_6.Visibility; }
			set { this.focusButton_6.Visibility = value; }
		}

		public Visibility btn_no_Visibility
		{
			get { return this.focusButton_7.Visibility; }
			set { this.focusButton_7.Visibility = value; }
		}

		public Visibility btn_cancel_Visibility
		{
			get { return this.focusButton_8.Visibility; }
			set { this.focusButton_8.Visibility = value; }
		}

		public Visibility btn_restart_now_Visibility
		{
			get { return this.focusButton_9.Visibility; }
			set { this.focusButton_9.Visibility = value; }
		}

		public Visibility btn_restart_later_Visibility
		{
			get { return this.focusButton_10.Visibility; }
			set { this.focusButton_10.Visibility = value; }
		}

		/// <summary>
		/// Names the box after its caption, so that its clicks are reported under that name; the
		/// characters a name cannot hold become "_".
		/// </summary>
		public void set_name_for_ga()
		{
			this.Name = "messagebox_" + Regex.Replace(this.messagebox_title_default ?? string.Empty, @"\W", "_");
		}

		/// <summary>
		/// Reports the text of an error box as an exception.
		/// </summary>
		public void send_ga_exception()
		{
			if (this.Is_Error_Image)
			{
				GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), this.MessageBoxText, 0);
			}
		}

		private void focusButton_Click(object sender, RoutedEventArgs e)
		{
			this.Result = (CMessageBoxResult)((FrameworkElement)sender).Tag;
			this.Close();
		}

		private void btnSend_Click(object sender, RoutedEventArgs e)
		{
			this.ClickSendInfoCommand.Execute(this);
		}
	}
}
