namespace Belrario.Driver.Core.Resources
{
    /// <summary>
    /// The resource table HardwareIDFilter.resx: FilteCount and the patterns ID1 to IDn that ExtData.HardwareIDFilter reads.
    /// </summary>
    internal class HardwareIDFilter
    {
    }
}
