namespace DriverEasyWPF.Utils
{
	/// <summary>
	/// 对话框中显示的按钮。
	/// </summary>
	public enum CMessageBoxButton 
	{
		/// <summary>
		/// 对话框中显示“确定”按钮。
		/// </summary>
		OK=0,
		/// <summary>
		/// 对话框中显示“确定”和“取消”按钮。
		/// </summary>
		OKCancel=1,
		/// <summary>
		/// 对话框中显示“是”和“否”按钮。
		/// </summary>
		YesNo=2,
		/// <summary>
		/// 对话框中显示“是”、“否”和“取消”按钮。
		/// </summary>
		YesNoCancel=3,
		/// <summary>
		/// 对话框中显示“继续”和“否”按钮
		/// </summary>
		ContinueNo=4,
		/// <summary>
		/// 对话框中显示“继续”、“以管理员身份运行”和“否”按钮
		/// </summary>
		ContinueAdmNo=5,
		/// <summary>
		/// 对话框中显示“帮助”和“确定”按钮
		/// </summary>
		HelpOK=6,
		/// <summary>
		/// 对话框中显示“确定”和“发送反馈”按钮
		/// </summary>
		SendOK=7,
		/// <summary>
		/// 对话框中显示“激活”和“帮助”按钮
		/// </summary>
		ActivateHelpOK=8
	};


}
