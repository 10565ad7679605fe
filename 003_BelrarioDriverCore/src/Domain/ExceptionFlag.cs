namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// The fatal flag that GoogleAnalytics.ExceptionAnalytics sends with an exception: Triggered (0) is one
    /// that was caught and did not end the program.
    /// </summary>
    public enum ExceptionFlag
    {
        Triggered = 0
    }
}
