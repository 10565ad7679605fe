using System;

namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// The driver installed for a device, as its key under Control\Class describes it.
    /// </summary>
    public class Driver
    {
        public string DateString;
        public DateTime Date;
        public string DateYMD;
        public string Desc;
        public string Version;
        public string InfPath;
        public string InfSection;
        public string MatchingDeviceId;
        public string ProviderName;
    }

    /// <summary>
    /// A driver whose key could not be read for lack of permission.
    /// </summary>
    public class NoPerssionDriver : Driver
    {
    }
}
