namespace DriverEasyWPF.ViewModels
{
    /// <summary>
    /// Prompt and description that a backup worker reports as its progress user state.
    /// </summary>
    public class BackupState
    {
        public string BackupPrompt { get; private set; }

        public string BackupDescription { get; private set; }

        public BackupState(string backupPrompt, string backupDescription)
        {
            BackupPrompt = backupPrompt;
            BackupDescription = backupDescription;
        }
    }
}
