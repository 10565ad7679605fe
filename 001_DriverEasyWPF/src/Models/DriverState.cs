namespace DriverEasyWPF.Models
{
    /// <summary>
    /// The states of a driver file's UpdateState that the lists restore; the values are those of
    /// the update buttons (ViewModels.UpdateSate): 1 shows the driver as updated, 5 as downloading.
    /// </summary>
    public enum DriverState
    {
        Finished = 1,
        Downloading = 5
    }
}
