using System.IO;
using System.Windows.Forms;
using Belrario.Driver.Core.Restore;
using Xunit;

namespace Belrario.Tests
{
    public class RestorePointActionTests
    {
        [Fact]
        public void MakesARestorePointThatExistsFinds()
        {
            using (DriverInstallRun run = new DriverInstallRun())
            {
                run.Main("0", Path.Combine(run.Folder, "main.exe"), "net.zip", "restore-error.txt", "Product");

                Assert.True(RestorePointer.Exists("net.zip", "Product"));
                Assert.False(File.Exists(Path.Combine(run.Folder, "restore-error.txt")));
                Assert.Empty(run.Messages);
            }
        }

        [Fact]
        public void AFailureGoesIntoTheErrorFileAndTheUserIsAsked()
        {
            using (DriverInstallRun run = new DriverInstallRun())
            {
                // The stand-in's store can't be written: its folder is a file.
                System.Environment.SetEnvironmentVariable("BELRARIO_RESTORE_POINTS", Path.Combine(run.DeviceList, "restore-points.txt"));
                run.Answer = DialogResult.No;

                run.Main("0", Path.Combine(run.Folder, "main.exe"), "net.zip", "restore-error.txt", "Product");

                Assert.NotEmpty(File.ReadAllText(Path.Combine(run.Folder, "restore-error.txt")));
                Assert.Single(run.Messages);
                Assert.False(RestorePointer.Exists("net.zip", "Product"));
            }
        }
    }
}
