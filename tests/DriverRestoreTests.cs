using System.IO;
using Xunit;

namespace Belrario.Tests
{
    public class DriverRestoreTests
    {
        private const string Id = "PCI\\VEN_10EC&DEV_8168";
        private const string Result = "driverRestoreresult.xml";

        private static void Job(DriverInstallRun run, bool unplugged)
        {
            DriverInstallRun.WriteJob("DriverRestore.xml", "<Driver><BackPath>" + run.Folder + "</BackPath><BackFileName>backup</BackFileName>" +
                "<InfFileName>net.inf</InfFileName><MatchingDeviceId>" + Id.Replace("&", "&amp;") + "</MatchingDeviceId><Description>Realtek Ethernet</Description>" +
                "<IsUnplug>" + (unplugged ? "true" : "false") + "</IsUnplug><IsDisplay>false</IsDisplay></Driver>");
            File.Delete(Path.Combine(Path.GetTempPath(), Result));
        }

        private static void Backup(DriverInstallRun run)
        {
            Directory.CreateDirectory(Path.Combine(run.Folder, "backup"));
            File.WriteAllText(Path.Combine(run.Folder, "backup/net.inf"), DriverInstallRun.Inf(Id));
        }

        [Fact]
        public void RestoresTheBackedUpInfOnTheDevice()
        {
            using (DriverInstallRun run = new DriverInstallRun(Id + "\t1\t"))
            {
                Backup(run);
                Job(run, false);

                run.Main("2", "Product", "en");

                Assert.Equal(new[] { Id + "\t1\toem0.inf" }, File.ReadAllLines(run.DeviceList));
                Assert.Contains("<RestoreSucceed>true</RestoreSucceed>", File.ReadAllText(Path.Combine(Path.GetTempPath(), Result)));
                Assert.Single(run.Messages);
            }
        }

        [Fact]
        public void AnUnpluggedDeviceOnlyGetsTheInfIntoTheStore()
        {
            using (DriverInstallRun run = new DriverInstallRun(Id + "\t0\t"))
            {
                Backup(run);
                Job(run, true);

                run.Main("2", "Product", "en");

                Assert.Equal(DriverInstallRun.Inf(Id), File.ReadAllText(run.Store("oem0.inf")));
                Assert.Equal(new[] { Id + "\t0\t" }, File.ReadAllLines(run.DeviceList));
                Assert.Contains("<RestoreSucceed>true</RestoreSucceed>", File.ReadAllText(Path.Combine(Path.GetTempPath(), Result)));
            }
        }

        [Fact]
        public void AMissingBackupIsReportedAndNoResultIsWritten()
        {
            using (DriverInstallRun run = new DriverInstallRun(Id + "\t1\t"))
            {
                Job(run, false);

                run.Main("2", "Product", "en");

                Assert.Single(run.Messages);
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), Result)));
                Assert.Equal(new[] { Id + "\t1\t" }, File.ReadAllLines(run.DeviceList));
            }
        }
    }
}
