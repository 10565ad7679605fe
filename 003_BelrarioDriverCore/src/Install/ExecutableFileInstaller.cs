/*
 * Install does no parsing here; it only sets the inherited IsExecutableFileInstaller flag.
 */
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Install
{
    public class ExecutableFileInstaller : Installer
    {
        public ExecutableFileInstaller(DriverFile driverFile) : base(driverFile)
        {
        }

        public override void Install()
        {
            IsExecutableFileInstaller = true;
        }
    }
}
