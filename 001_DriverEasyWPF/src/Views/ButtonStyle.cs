namespace DriverEasyWPF.Views
{
	/// <summary>
	/// 按钮样式
	/// </summary>
	public enum ButtonStyle
    {
		/// <summary>
		/// 正常的按钮样式
		/// </summary>
		NormalButtonStyle = 0,
		/// <summary>
		/// 非正常的按钮样式
		/// </summary>
		NotNormalButtonStyle = 1
	};
}
