/*
 * Builds the INF list for a driver file by parsing the folder at its local INF path, subfolders
 * included.
 */
using System.Collections.Generic;
using System.IO;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Install
{
    public class InfFileInstaller : Installer
    {
        public InfFileInstaller(DriverFile driverFile) : base(driverFile)
        {
        }

        public override void Install()
        {
            IList<Inf> infList = ParseInf();
            // InfList is only replaced when at least one primary INF was found; otherwise it keeps
            // its earlier value.
            if (infList.Count > 0)
                InfList = infList;
        }

        private IList<Inf> ParseInf()
        {
            DriverPackageParser parser = new DriverPackageParser();
            DriverPackage driverPackage = parser.Parse(new DirectoryInfo(DriverFile.InfFileLocalPath));
            return driverPackage.InfList;
        }
    }
}
