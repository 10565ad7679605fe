using System.Collections.Generic;
using System.Drawing;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// A device setup class and the installed drivers of its devices.
    /// </summary>
    public class ToolsCategory
    {
        public string ClassGuid;
        public IList<ToolsDriver> DriverList = new List<ToolsDriver>();

        /// <summary>
        /// The class's name for people, from its key under Control\Class.
        /// </summary>
        public string ClassFullName
        {
            get { return ClassSubkey.GetFullName(ClassGuid); }
        }

        /// <summary>
        /// The class's icon, or null.
        /// </summary>
        public Icon ClassIcon
        {
            get { return ToolsDeviceManager.GetClassIcon(ClassGuid); }
        }

        public static ToolsCategory Create(string classGuid)
        {
            ToolsCategory category = new ToolsCategory();
            category.ClassGuid = classGuid;
            return category;
        }

        /// <summary>
        /// True when a driver of the same INF is already listed.
        /// </summary>
        public bool ExistSameDriver(ToolsDriver driver)
        {
            foreach (ToolsDriver current in DriverList)
            {
                if (string.Equals(current.InfFileObj.Name, driver.InfFileObj.Name, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
