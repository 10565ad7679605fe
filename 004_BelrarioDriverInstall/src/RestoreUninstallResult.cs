namespace Belrario.DriverInstall
{
    /// <summary>
    /// What a restore or uninstall job ends with, written to its result file.
    /// </summary>
    public class RestoreUninstallResult
    {
        public bool NeedRestart;

        public bool IsSucceed;
    }
}
