using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.DriverUpload
{
    /// <summary>
    /// A driver on this machine that is newer than the server's copy for the device, to be backed up and uploaded.
    /// </summary>
    public class UserSelfDriver
    {
        public string MatchedDeviceIdFromServer;
        public string MatchedOSVersion;
        public Device MatchedDevice;
        public Belrario.Driver.Backup.Driver BackUpDriver;

        /// <summary>
        /// Only a device whose driver has a key under Control\Class can be backed up.
        /// </summary>
        public bool Valid
        {
            get { return MatchedDevice != null && MatchedDevice.Driver != null && !string.IsNullOrEmpty(MatchedDevice.DriverKey); }
        }
    }
}
