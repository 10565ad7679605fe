using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Belrario.Driver.Core.Domain;
using Xunit;

namespace Belrario.Tests
{
    public class CoreFilesTests
    {
        private static string DriverFileXml { get { return Path.Combine(Path.GetTempPath(), "DriverFile.xml"); } }

        [Fact]
        public void DriverFileIsSavedEncryptedAndLoadedBackOnce()
        {
            DriverFile file = new DriverFile();
            file.FileName = "net.zip";
            file.LocalFilePath = "/tmp/downloads/net.zip";
            file.FileSize = 2048;
            file.IsInfstru = false;
            Device device = new Device { HardwareIdArray = new[] { "PCI\\VEN_10EC&DEV_8168", "PCI\\VEN_10EC" }, CompatibleIds = new[] { "PCI\\CC_0200" }, IsPlug = true, Desc = "Ethernet <&> controller" };
            device.Driver = new Belrario.Driver.Core.Domain.Driver { Date = new DateTime(2019, 5, 1), Version = "10.1", InfPath = "oem3.inf", MatchingDeviceId = "PCI\\VEN_10EC&DEV_8168" };
            NtordeVik driver = new NtordeVik { Name = "Realtek Ethernet", MatchedDeviceId = "PCI\\VEN_10EC&DEV_8168", Date = new DateTime(2021, 3, 4), Version = "10.50", MatchedDevice = device };
            file.Drivers = new List<NtordeVik> { driver };

            file.SaveToXMLFile();
            Assert.DoesNotContain("<DriverFile>", File.ReadAllText(DriverFileXml));

            DriverFile loaded = DriverFile.LoadFromXMLFile();
            Assert.Equal("/tmp/downloads/net.zip", loaded.LocalFilePath);
            Assert.Equal(2048, loaded.FileSize);
            NtordeVik loadedDriver = Assert.Single(loaded.Drivers);
            Assert.Equal(new DateTime(2021, 3, 4), loadedDriver.Date);
            Assert.Equal(device.HardwareIdArray, loadedDriver.MatchedDevice.HardwareIdArray);
            Assert.Equal("Ethernet <&> controller", loadedDriver.MatchedDevice.Desc);
            Assert.Equal("oem3.inf", loadedDriver.MatchedDevice.Driver.InfPath);
            Assert.Same(loadedDriver, loadedDriver.MatchedDevice.NtordeVik);

            // The saved state is consumed by the load.
            Assert.False(File.Exists(DriverFileXml));
            Assert.Null(DriverFile.LoadFromXMLFile());
        }

        [Fact]
        public void SettingsAreSavedLoadedAndReset()
        {
            FieldInfo instance = typeof(Settings).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            instance.SetValue(null, null);
            Directory.CreateDirectory(About.GetProductPath());
            Settings settings = Settings.GetInstance();
            settings.ProxyServer = "proxy.local";
            settings.ProxyPort = 3128;
            settings.CloseToTray = false;
            settings.AutoCreateStorePoint = true;
            settings.OriginalLanguage = "de";
            settings.Language = "fr";
            settings.Save();

            instance.SetValue(null, null);
            Settings loaded = Settings.GetInstance();
            Assert.NotSame(settings, loaded);
            Assert.Equal("proxy.local", loaded.ProxyServer);
            Assert.Equal(3128, loaded.ProxyPort);
            Assert.False(loaded.CloseToTray);
            // Creating restore points by itself is kept only with a valid licence.
            Assert.False(loaded.AutoCreateStorePoint);

            Settings.Reset();
            instance.SetValue(null, null);
            Settings reset = Settings.GetInstance();
            Assert.Equal("", reset.ProxyServer);
            Assert.True(reset.CloseToTray);
            Assert.Equal("de", reset.Language);
        }
    }
}
