namespace DriverEasyWPF.Models
{
    /// <summary>
    /// 功能更新界面
    /// </summary>
    public enum UpdateLineState
    {
        /// <summary>
        /// 创建还原点
        /// </summary>
        CreateRestorePoint,
        /// <summary>
        /// 下载驱动
        /// </summary>
        DownloadDriver,
        /// <summary>
        /// 安装驱动
        /// </summary>
        InstallDriver
    }
}
