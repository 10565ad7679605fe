namespace Belrario.Driver.Core.Restore
{
    /// <summary>
    /// EventType of a restore point.
    /// </summary>
    public enum OperationType
    {
        BEGIN_SYSTEM_CHANGE = 100
    }

    /// <summary>
    /// RestorePointType of a restore point: Exists and TodayHasExists look for type 10, the one Create makes.
    /// </summary>
    public enum RestorePointType
    {
        APPLICATION_INSTALL = 10
    }

    public enum ERROR_RESULT
    {
        ERROR_SERVICE_DISABLED = 1058
    }
}
