namespace DriverEasyWPF.Utils
{
	/// <summary>
	/// 对话框返回结果
	/// </summary>
	public enum CMessageBoxResult 
	{
		/// <summary>
		/// 消息框不返回结果。
		/// </summary>
		None = 0,
		/// <summary>
		///  结果值是“确定”。
		/// </summary>
		OK = 1,
		/// <summary>
		///  结果值是“取消”。
		/// </summary>
		Cancel = 2,
		/// <summary>
		/// 结果值是“是”。
		/// </summary>
		Yes = 3,
		/// <summary>
		/// 结果值是“否”。
		/// </summary>
		No = 4,
		/// <summary>
		/// 设置为“立即重启”。
		/// </summary>
		RestartNow=5,
		/// <summary>
		/// 设置为“稍后重启”。
		/// </summary>
		RestartLater=6,
		/// <summary>
		/// 值是“帮助”
		/// </summary>
        Help = 7
	};
}
