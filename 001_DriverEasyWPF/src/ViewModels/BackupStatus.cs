namespace DriverEasyWPF.ViewModels
{
    /// <summary>
    /// Where a driver backup run stands.
    /// </summary>
    public enum BackupStatus
    {
        Backuping = 0,
        Succeed = 1,
        Failed = 2
    }
}
