/*
 * Installs a driver shipped as an executable by starting the downloaded file directly; Install
 * returns as soon as the process starts and does not wait for it.
 */
using System.Diagnostics;

using Belrario.Driver.Core.Domain;

namespace Belrario.DriverInstall.Install.Component
{
    public class ExecutableFileInstaller : Installer
    {
        public ExecutableFileInstaller(DriverFile driverFile)
            : base(driverFile)
        {
        }

        public override void Install()
        {
            Process.Start(DriverFile.LocalFilePath);
        }
    }
}
