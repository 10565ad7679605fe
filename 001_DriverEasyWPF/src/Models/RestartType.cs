namespace DriverEasyWPF.Models
{
    /// <summary>
    /// Tells whether a restart follows a driver update or a rollback.
    /// </summary>
    public enum RestartType
    {
        /// <summary>
        /// 驱动程序更新重启
        /// </summary>
        Update,
        /// <summary>
        /// 回滚重启
        /// </summary>
        Rollback
    }
}
