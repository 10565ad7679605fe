/*
 * Declares entrance page kinds with explicit numbers zero to twelve, plus a two-value item
 * position.
 */
namespace DriverEasyWPF.Models
{
    public enum EntrancePageType
    {
        AutoCreateRestorePoint = 0,
        DownloadSpeed = 1,
        AutomaticallyInstallDriver = 2,
        UpdateAll = 3,
        RegisterNowBtn = 4,
        LeftProfessionPage = 5,
        DriverBackup = 6,
        DriverRestore = 7,
        DriverUninstall = 8,
        SoftwareRenew = 9,
        SaveHardwareInfo = 10,
        UpdateDriverHistory = 11,
        RollbackDriver = 12
    }

    /// <summary>
    /// Implicit numbering, so First is zero and the default value.
    /// </summary>
    public enum ItemPosition
    {
        First,
        Last
    }
}
