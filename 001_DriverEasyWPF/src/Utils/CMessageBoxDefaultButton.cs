namespace DriverEasyWPF.Utils
{
	/// <summary>
	/// 指定默认按钮
	/// </summary>
	public enum CMessageBoxDefaultButton
	{
		/// <summary>
		/// 指定没有默认按钮
		/// </summary>
		None=0,
		/// <summary>
		/// 指定“确定”按钮为默认按钮
		/// </summary>
		OK=1,
		/// <summary>
		/// 指定“取消”按钮为默认按钮
		/// </summary>
		Cancel=2,
		/// <summary>
		///  指定“是”按钮为默认按钮
		/// </summary>
		Yes=3,
		/// <summary>
		///  指定“否”按钮为默认按钮
		/// </summary>
		No=4,
		/// <summary>
		/// 指定“帮助”按钮为默认按钮
		/// </summary>
		Help=5,
		/// <summary>
		/// 指定“继续”按钮为默认按钮
		/// </summary>
		Continue=6,
		/// <summary>
		/// 指定“立即重启”按钮为默认按钮
		/// </summary>
		RestartNow=7,
		/// <summary>
		/// 指定“发送反馈”按钮为默认按钮
		/// </summary>
		Send = 8,
		/// <summary>
		/// 指定“反馈帮助”按钮为默认按钮
		/// </summary>
		FeedbackHelp = 9
	};
}
