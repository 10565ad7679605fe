namespace DriverEasyWPF.Services.Runner.Restart
{
    /// <summary>
    /// How a driver download ended.
    /// </summary>
    public enum CompletedState
    {
        Success = 0,
        Failed = 1,
        Cancel = 2
    }
}
