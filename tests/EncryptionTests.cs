using Belrario.Driver.Backup.Encryption;
using Xunit;

namespace Belrario.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void DecryptGivesBackWhatEncryptGave()
        {
            string xml = "<DriverUninstall><HardwareId>PCI\\VEN_8086&amp;DEV_1234</HardwareId><Name>Ünïcode 设备</Name></DriverUninstall>";
            string encrypted = Encryption.Encrypt(xml);
            Assert.NotEqual(xml, encrypted);
            Assert.Equal(xml, Encryption.Decrypt(encrypted));
        }
    }
}
