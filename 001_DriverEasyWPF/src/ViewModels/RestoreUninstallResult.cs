/*
 * Plain data holder of three public boolean fields: NeedRestart, IsSucceed and IsDisplay.
 */
namespace DriverEasyWPF.ViewModels
{
    public class RestoreUninstallResult
    {
        public bool NeedRestart;

        public bool IsSucceed;

        public bool IsDisplay;
    }
}
