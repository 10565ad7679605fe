using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Scan
{
    /// <summary>
    /// One step of the scan's progress: the percentage reached and the device shown at it.
    /// </summary>
    public class ScanProgress
    {
        public int Value;
        public Device Device;
        public Device PreviousDevice;
    }
}
