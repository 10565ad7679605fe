namespace DriverEasyWPF.Utils
{
	/// <summary>
	/// 对话框中显示的图标。
	/// </summary>
	public enum CMessageBoxImage
	{
		/// <summary>
		/// 对话框未显示任何图标。
		/// </summary>
		None=0,
		/// <summary>
		/// 对话框中显示“错误”图标。
		/// </summary>
		Error=1,
		/// <summary>
		/// 对话框中显示“问号”图标。
		/// </summary>
		Question=2,
		/// <summary>
		/// 对话框中显示“警告”图标。
		/// </summary>
		Warning=3,
		/// <summary>
		///  对话框中显示“消息”图标。
		/// </summary>
		Information=4,
		/// <summary>
		///  对话框中显示“正确”图标。
		/// </summary>
		Right=5
	};
}
