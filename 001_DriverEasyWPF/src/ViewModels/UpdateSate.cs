namespace DriverEasyWPF.ViewModels
{
	/// <summary>
	/// 驱动更新状态
	/// </summary>
	public enum UpdateSate
	{
		/// <summary>
		/// 驱动更新项
		/// </summary>
		UpdateOne,
		/// <summary>
		/// 驱动更新成功
		/// </summary>
		UpdateSueecss,
		/// <summary>
		/// 下载失败
		/// </summary>
		ErrorDownload,
		/// <summary>
		/// 安装失败
		/// </summary>
		ErrorInstall,
		/// <summary>
		/// 安装包
		/// </summary>
		installpackage,
		/// <summary>
		/// 下载中
		/// </summary>
		Download,
		/// <summary>
		/// 等待中
		/// </summary>
		Waiting,
		/// <summary>
		/// 安装中
		/// </summary>
		Installing
	}
}
