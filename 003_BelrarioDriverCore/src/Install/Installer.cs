using System.Collections.Generic;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Install
{
    /// <summary>
    /// Prepares a downloaded driver for StartInstallDriver: the INFs to install, or the mark that the download installs itself.
    /// </summary>
    public abstract class Installer
    {
        private DriverFile _driverFile;

        public bool IsExecutableFileInstaller;
        public bool IsPackageMultiINF;
        public IList<Inf> InfList;

        public abstract void Install();

        public DriverFile DriverFile
        {
            get { return _driverFile; }
        }

        public Installer(DriverFile driverFile)
        {
            _driverFile = driverFile;
        }

        /// <summary>
        /// A download of INF files goes to InfFileInstaller; anything else installs itself.
        /// </summary>
        public static Installer Create(DriverFile driverFile)
        {
            if (driverFile.IsInfstru)
                return new InfFileInstaller(driverFile);
            return new ExecutableFileInstaller(driverFile);
        }
    }
}
