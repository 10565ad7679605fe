/*
 * Holds one device entry read from an INF model section: its description, install section,
 * hardware ID, compatible IDs and comment. Clone builds a new Device carrying the same five string
 * values.
 */
using System;

namespace Belrario.Driver.Core.Install
{
    public class Device : ICloneable
    {
        public string DeviceDesc { get; set; }
        public string InstallSection { get; set; }
        public string HardwareId { get; set; }
        public string CompatibleId { get; set; }
        public string Comment { get; set; }

        public object Clone()
        {
            return new Device
                       {
                           DeviceDesc = DeviceDesc,
                           InstallSection = InstallSection,
                           HardwareId = HardwareId,
                           CompatibleId = CompatibleId,
                           Comment = Comment
                       };
        }  
    }
}
