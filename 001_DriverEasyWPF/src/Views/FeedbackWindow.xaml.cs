using System.Windows;

namespace DriverEasyWPF.Views
{
	/// <summary>
	/// Shows a FeedbackWindowViewModel; the busy shade covers it while the feedback is sent.
	/// </summary>
	public partial class FeedbackWindow : Window
	{
		public FeedbackWindow()
		{
			this.InitializeComponent();
		}
	}
}
