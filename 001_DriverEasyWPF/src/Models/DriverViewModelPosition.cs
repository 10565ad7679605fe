namespace DriverEasyWPF.Models
{
    /// <summary>
    /// The list a driver was found in; 0 is none of them, so a driver that was not found is told
    /// apart from the first list.
    /// </summary>
    public enum DriverViewModelPosition
    {
        MissList = 1,
        NewDeviceList = 2,
        UnplugeList = 3
    }
}
