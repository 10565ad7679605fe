using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Belrario.Driver.Core.Domain;
using Install = Belrario.Driver.Core.Install;
using Xunit;

namespace Belrario.Tests
{
    public class InstallActionTests
    {
        private const string Id = "PCI\\VEN_10EC&DEV_8168";

        /// <summary>
        /// Packs the files into the download and leaves the download's DriverFile.xml in the temp folder, as the main program does.
        /// </summary>
        private static void Download(DriverInstallRun run, params string[] files)
        {
            string zip = Path.Combine(run.Folder, "net-" + Path.GetFileName(run.Folder) + ".zip");
            new ZipTool().CompressFileList(files, zip);
            DriverFile driverFile = new DriverFile { FileName = Path.GetFileName(zip), LocalFilePath = zip };
            Device device = new Device { HardwareIdArray = new[] { Id }, CompatibleIds = new string[0], IsPlug = true };
            driverFile.Drivers = new List<NtordeVik> { new NtordeVik { Name = "Realtek Ethernet", MatchedDeviceId = Id, MatchedDevice = device } };
            driverFile.SaveToXMLFile();
        }

        private static string Write(DriverInstallRun run, string name, string text)
        {
            string path = Path.Combine(run.Folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void InstallsTheMatchingInfOfAZipOnTheDevice()
        {
            using (DriverInstallRun run = new DriverInstallRun(Id + "\t1\t"))
            {
                Download(run, Write(run, "net.inf", DriverInstallRun.Inf(Id)));

                run.Main("1", Path.Combine(run.Folder, "main.exe"), "Realtek Ethernet", "restore-error.txt");

                Assert.Equal(new[] { Id + "\t1\toem0.inf" }, File.ReadAllLines(run.DeviceList));
                Assert.Equal(DriverInstallRun.Inf(Id), File.ReadAllText(run.Store("oem0.inf")));
                Assert.Empty(run.Messages);
            }
        }

        [Fact]
        public void RunsTheSetupOfAZipInsteadOfItsInf()
        {
            using (DriverInstallRun run = new DriverInstallRun(Id + "\t1\t"))
            {
                string marker = Path.Combine(run.Folder, "setup-ran");
                Download(run, Write(run, "setup.exe", "touch '" + marker + "'\n"), Write(run, "net.inf", DriverInstallRun.Inf(Id)));

                run.Main("1", Path.Combine(run.Folder, "main.exe"), "Realtek Ethernet", "restore-error.txt");

                Assert.True(File.Exists(marker));
                Assert.Equal(new[] { Id + "\t1\t" }, File.ReadAllLines(run.DeviceList));
            }
        }

        [Fact]
        public void AnInfForNoDeviceIsNotInstalled()
        {
            using (DriverInstallRun run = new DriverInstallRun(Id + "\t1\t"))
            {
                Download(run, Write(run, "other.inf", DriverInstallRun.Inf("PCI\\VEN_1234&DEV_0001")));

                run.Main("1", Path.Combine(run.Folder, "main.exe"), "Realtek Ethernet", "restore-error.txt");

                Assert.Equal(new[] { Id + "\t1\t" }, File.ReadAllLines(run.DeviceList));
                Assert.Empty(Directory.GetFiles(Path.Combine(run.Folder, "store")));
            }
        }

        [Fact]
        public void NothingIsInstalledWhenTheUserStopsAfterAFailedRestorePoint()
        {
            using (DriverInstallRun run = new DriverInstallRun(Id + "\t1\t"))
            {
                System.Environment.SetEnvironmentVariable("BELRARIO_RESTORE_POINTS", Path.Combine(run.DeviceList, "restore-points.txt"));
                run.Answer = DialogResult.No;
                Download(run, Write(run, "net.inf", DriverInstallRun.Inf(Id)));

                run.Main("1", Path.Combine(run.Folder, "main.exe"), "Realtek Ethernet", "restore-error.txt");

                Assert.Single(run.Messages);
                Assert.Equal(new[] { Id + "\t1\t" }, File.ReadAllLines(run.DeviceList));
            }
        }

        [Fact]
        public void AnInfDownloadThatFailsOnOneOfItsDevicesIsAFailedInstall()
        {
            using (DriverInstallRun run = new DriverInstallRun(Id + "\t1\t"))
            {
                Write(run, "net.inf", DriverInstallRun.Inf(Id));
                // The first device is not on the machine; the second one, which comes later, takes the INF.
                DriverFile driverFile = new DriverFile { IsInfstru = true, InfFileLocalPath = run.Folder, Drivers = new List<NtordeVik>() };
                foreach (string id in new[] { "PCI\\VEN_10EC&DEV_8136", Id })
                    driverFile.Drivers.Add(new NtordeVik { Name = id, MatchedDeviceId = id, MatchedDevice = new Device { HardwareIdArray = new[] { id }, CompatibleIds = new string[0], IsPlug = true } });
                Install.StartInstallDriver install = new Install.StartInstallDriver(driverFile.IsInfstru, driverFile);
                Install.CompletedEventArgsI completed = null;
                ManualResetEvent done = new ManualResetEvent(false);
                install.ProgressChanged += delegate { };
                install.Completed += (sender, e) => { completed = e; done.Set(); };

                install.Start();

                Assert.True(done.WaitOne(30000));
                Assert.Equal(new[] { Id + "\t1\toem0.inf" }, File.ReadAllLines(run.DeviceList));
                Assert.Equal(Install.CompletedStateI.InstallSuccessful, completed.State);
            }
        }

        [Fact]
        public void TheNearestOlderOsSectionOfAnInfIsTaken()
        {
            using (DriverInstallRun run = new DriverInstallRun())
            {
                Write(run, "net.inf", DriverInstallRun.Inf(Id).Replace("Models,NTamd64", "Models,NTamd64.6.0,NTamd64.6.2")
                    .Replace("[Models.NTamd64]\r\n%Desc%=Install, " + Id, "[Models.NTamd64.6.0]\r\n%Desc%=Vista, " + Id + "\r\n\r\n[Models.NTamd64.6.2]\r\n%Desc%=Eight, " + Id));
                Install.DriverPackage package = new Install.DriverPackageParser().Parse(new DirectoryInfo(run.Folder));
                Device device = new Device { HardwareIdArray = new[] { Id }, CompatibleIds = new string[0] };

                Install.Inf inf = new Install.InfFinder(package).FindBestMatchInf(new Dictionary<string, Install.Inf>(), device, new OsVersion("amd64", new System.Version(6, 3)));

                Assert.Equal("Eight", inf.MatchInf.InstallSectionName);
            }
        }
    }
}
