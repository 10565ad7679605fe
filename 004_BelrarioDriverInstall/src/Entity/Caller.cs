using System;
using Belrario.Driver.Core.Domain;
using Belrario.DriverInstall.Install.Component;
using Belrario.DriverInstall.SystemRestore;
using Belrario.DriverInstall.Uninstall;

namespace Belrario.DriverInstall.Entity
{
    /// <summary>
    /// The program's four actions, each with the arguments that Program.Main counted (args[0] is the action).
    /// </summary>
    public static class Caller
    {
        /// <summary>
        /// Windows' exit code for a job that needs a restart to finish.
        /// </summary>
        public const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

        /// <summary>
        /// 0 &lt;path in the error file's folder&gt; &lt;description&gt; &lt;error file name&gt; &lt;product name&gt;
        /// </summary>
        public static void RetorePointOnly(string[] args)
        {
            About.GetInstance().ProductName = args[4];
            new CreateRestorePoint().Execute(new string[] { args[1], args[2], args[3] });
        }

        /// <summary>
        /// 1 &lt;path in the error file's folder&gt; &lt;description&gt; &lt;error file name&gt;: the restore point, then the install
        /// of the driver that DriverFile.SaveToXMLFile left in the temp folder.
        /// </summary>
        public static void RetorePointAndInstall(string[] args)
        {
            About.GetInstance().ProductName = string.Empty;
            if (!new CreateRestorePoint().Execute(new string[] { args[1], args[2], args[3] }))
                return;
            DriverFile driverFile = DriverFile.LoadFromXMLFile();
            if (driverFile == null)
                return;
            Installer installer = Installer.Create(driverFile);
            installer.Install();
            if (installer.NeedRestart)
                Environment.ExitCode = ERROR_SUCCESS_REBOOT_REQUIRED;
        }

        /// <summary>
        /// 2 &lt;product name&gt; &lt;language&gt;: restores the driver that DriverRestore.xml in the temp folder names.
        /// </summary>
        public static void DriverRestore(string[] args)
        {
            About.GetInstance().ProductName = args[1];
            About.GetInstance().Language = args[2];
            new Restore.RestoreDriver().Execute();
        }

        /// <summary>
        /// 3 &lt;hardware id&gt; &lt;product name&gt; &lt;language&gt;: uninstalls the device's driver that DriverUninstall.xml names.
        /// </summary>
        public static void DriverUninstall(string[] args)
        {
            About.GetInstance().ProductName = args[2];
            About.GetInstance().Language = args[3];
            new UninstallDriver().Execute(args[1]);
        }
    }
}
