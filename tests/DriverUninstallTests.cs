using System.IO;
using Xunit;

namespace Belrario.Tests
{
    public class DriverUninstallTests
    {
        private const string Result = "driverUninstallresult.xml";

        [Fact]
        public void RemovesTheDeviceAndItsInfAndWritesTheResult()
        {
            using (DriverInstallRun run = new DriverInstallRun("PCI\\VEN_8086&DEV_1234\t1\toem7.inf", "USB\\VID_0001\t1\toem2.inf"))
            {
                File.WriteAllText(run.Store("oem7.inf"), "[Version]");
                File.WriteAllText(run.Store("oem2.inf"), "[Version]");
                File.Delete(Path.Combine(Path.GetTempPath(), Result));
                DriverInstallRun.WriteJob("DriverUninstall.xml", "<Driver><InfFileName>oem7.inf</InfFileName><IsDisplay>false</IsDisplay></Driver>");

                run.Main("3", "PCI\\VEN_8086&DEV_1234", "Product", "en");

                Assert.Equal(new[] { "USB\\VID_0001\t1\toem2.inf" }, File.ReadAllLines(run.DeviceList));
                Assert.False(File.Exists(run.Store("oem7.inf")));
                string result = File.ReadAllText(Path.Combine(Path.GetTempPath(), Result));
                Assert.Contains("<UninstallSucceed>true</UninstallSucceed>", result);
                Assert.Contains("<NeedRestart>false</NeedRestart>", result);
                Assert.Single(run.Messages);
            }
        }

        [Fact]
        public void AnInfMissingFromTheStoreIsReportedAndNoResultIsWritten()
        {
            using (DriverInstallRun run = new DriverInstallRun("PCI\\VEN_8086&DEV_1234\t1\toem7.inf"))
            {
                File.Delete(Path.Combine(Path.GetTempPath(), Result));
                DriverInstallRun.WriteJob("DriverUninstall.xml", "<Driver><InfFileName>oem7.inf</InfFileName><IsDisplay>false</IsDisplay></Driver>");

                run.Main("3", "PCI\\VEN_8086&DEV_1234", "Product", "en");

                // The device was removed before the store refused the INF (ERROR_FILE_NOT_FOUND).
                Assert.Empty(File.ReadAllLines(run.DeviceList));
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), Result)));
                Assert.Single(run.Messages);
            }
        }
    }
}
