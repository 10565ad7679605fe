using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Belrario.Driver.Core.Tools.Common;
using Microsoft.Win32;
using Xunit;

namespace Belrario.Tests
{
    public class BackupTests
    {
        [Fact]
        public void ADriversPackageIsBackedUpUnderTheNamesItsInfGives()
        {
            // The stand-ins' settings: cmd's dir (the cmd stand-in) finds the installed files under %windir%.
            using (DriverInstallRun run = new DriverInstallRun())
            {
                string windows = Path.Combine(run.Folder, "Windows"), backup = Path.Combine(run.Folder, "backup");
                Directory.CreateDirectory(Path.Combine(windows, "INF"));
                Directory.CreateDirectory(Path.Combine(windows, "System32/drivers"));
                Directory.CreateDirectory(backup);
                File.WriteAllText(Path.Combine(windows, "INF/oem3.inf"), "[Version]\r\nSignature=\"$WINDOWS NT$\"\r\nClass=Net\r\n\r\n" +
                    "[Install]\r\nCopyFiles=Net.Files\r\n\r\n[Net.Files]\r\nrt640x64.sys,rt640x64_src.sys\r\nrtnic.dll\r\n");
                File.WriteAllText(Path.Combine(windows, "System32/drivers/rt640x64.sys"), "driver");
                File.WriteAllText(Path.Combine(windows, "System32/rtnic.dll"), "library");
                Environment.SetEnvironmentVariable("SystemRoot", windows);
                Environment.SetEnvironmentVariable("windir", windows);

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\BelrarioTests\Class\0001"))
                {
                    key.SetValue("InfPath", "oem3.inf");
                    key.SetValue("InfSection", "Install");
                    new ToolsDriver(key).Backup(backup, new BackgroundWorker(), new DoWorkEventArgs(null));
                }
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\BelrarioTests");

                Assert.Equal(new[] { "oem3.inf", "rt640x64_src.sys", "rtnic.dll" }, Directory.GetFiles(backup).Select(Path.GetFileName).OrderBy(name => name));
                Assert.Equal("driver", File.ReadAllText(Path.Combine(backup, "rt640x64_src.sys")));
            }
        }
    }
}
