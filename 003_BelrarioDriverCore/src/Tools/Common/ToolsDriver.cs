using Microsoft.Win32;

namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// An installed driver read from its key under Control\Class, with the INF it was installed from.
    /// </summary>
    public class ToolsDriver
    {
        public InfFile InfFileObj;
        public ToolsCategory Category;
        public string[] DeviceHardwareId;

        public ToolsDriver(RegistryKey driverKey)
        {
            InfFileObj = new InfFile(RegistryKeyHelper.GetString(driverKey, "InfPath"), RegistryKeyHelper.GetString(driverKey, "InfSection"));
        }
    }
}
