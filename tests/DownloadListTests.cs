using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Download;
using Belrario.Driver.Core.Scan;
using Xunit;

namespace Belrario.Tests
{
    public class DownloadListTests
    {
        private static NtordeVik Found(string file, string hardwareId, bool installed)
        {
            Device device = new Device { HardwareIdArray = new[] { hardwareId }, CompatibleIds = new[] { "PCI\\CC_0200" }, Desc = hardwareId + " device", DriverKey = "{4d36e972-e325-11ce-bfc1-08002be10318}\\0001" };
            if (installed)
                device.Driver = new Belrario.Driver.Core.Domain.Driver { Date = new DateTime(2019, 5, 1), Version = "1.0" };
            NtordeVik driver = new NtordeVik { Name = hardwareId + " driver", FilePath = file, Date = new DateTime(2021, 3, 4), Version = "2.0", MatchedDevice = device };
            device.NtordeVik = driver;
            return driver;
        }

        [Fact]
        public void FoundAndIgnoredDriversAreSavedEncryptedAndReadBack()
        {
            DownloadList list = new DownloadList();
            list.Update(new ScanResult { NtordeVikList = new List<NtordeVik> { Found("/d/net.zip", "PCI\\VEN_1", true), Found("/d/net.zip", "PCI\\VEN_2", false), Found("/d/audio.zip", "HDAUDIO\\FUNC_01", true) } });
            Assert.Equal(2, list.DriverFileList.Count);
            list.AddIgnoreList(list.DriverFileList[DownloadList.get_url_path_sha256("/d/audio.zip")]);
            list.SummaryDriverCount(1, 1, 0);
            list.SaveFile();
            Assert.DoesNotContain("audio.zip", File.ReadAllText(list.GetDownloadListFile()));

            DownloadList loaded = new DownloadList();
            loaded.Init();
            DriverFile net = Assert.Single(loaded.DriverFileList.Values);
            Assert.False(net.ForUnknownDevice);
            Assert.Equal(new[] { "PCI\\VEN_1", "PCI\\VEN_2" }, net.Drivers.Select(d => d.MatchedDevice.HardwareId));
            Assert.Equal(new DateTime(2019, 5, 1), net.Drivers[0].MatchedDevice.Driver.Date);
            Assert.Same(net.Drivers[1], net.Drivers[1].MatchedDevice.NtordeVik);
            Assert.Equal("/d/audio.zip", Assert.Single(loaded.GetIgnoreList().Values).DownloadPath);
            loaded.GetLastScanInfo();
            Assert.Equal("2", loaded.AllDriverCount);
            Assert.NotNull(loaded.LastScanTime);
            Assert.Equal(3, loaded.GetDeviceWithNtordeVik(loaded.ReadLocalDownloadListFile()).Count);

            // The next scan's offer for the ignored device is left out, until the ignored files are restored.
            List<NtordeVik> again = new List<NtordeVik> { Found("/d/audio.zip", "HDAUDIO\\FUNC_01", true) };
            loaded.RemoveIgnoredNtordeVik(again);
            Assert.Empty(again);
            bool cleared = false;
            loaded.IgnoreListCleared += (sender, e) => cleared = true;
            loaded.RestoreIgnored();
            Assert.True(cleared && loaded.IsEmptyIgnoreList());
            Assert.Equal(2, loaded.DriverFileList.Count);
            File.Delete(list.GetDownloadListFile());
        }

        [Fact]
        public void ANewScanTakesIgnoredUpdatedDriversOutOfTheCompletedList()
        {
            DownloadList list = new DownloadList();
            list.Update(new ScanResult { NtordeVikList = new List<NtordeVik> { Found("/d/net.zip", "PCI\\VEN_1", true), Found("/d/audio.zip", "HDAUDIO\\FUNC_01", true) } });
            foreach (DriverFile file in list.DriverFileList.Values)
                file.ShowInCompleted = true;
            list.AddIgnoreList(list.DriverFileList[DownloadList.get_url_path_sha256("/d/audio.zip")]);
            list.ChangeShowInCompleted();
            Assert.All(list.DriverFileList.Values.Concat(list.GetIgnoreList().Values), file => Assert.False(file.ShowInCompleted));
        }
    }
}
