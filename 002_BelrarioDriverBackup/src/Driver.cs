using Microsoft.Win32;

namespace Belrario.Driver.Backup
{
    /// <summary>
    /// An installed driver read from its key under Control\Class: the INF that a backup copies.
    /// </summary>
    public class Driver
    {
        public InfFile InfFile;
        public Category Category;

        public Driver(RegistryKey driverKey)
        {
            InfFile = new InfFile(RegistryKeyHelper.GetString(driverKey, "InfPath"), RegistryKeyHelper.GetString(driverKey, "InfSection"));
        }
    }

    /// <summary>
    /// The device setup class of a driver.
    /// </summary>
    public class Category
    {
        public string ClassGuid;
        public string ClassName;
        public string ClassFullName;
    }
}
