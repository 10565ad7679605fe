using System.IO;
using Belrario.Driver.Core.Domain;
using Xunit;

namespace Belrario.Tests
{
    public class ZipToolTests
    {
        [Fact]
        public void ADirectoryIsCompressedAndExtractedWithItsSubfolders()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "in", "0", "1"));
            File.WriteAllText(Path.Combine(root, "in", "0", "1", "oem3.inf"), "[Version]");
            File.WriteAllText(Path.Combine(root, "in", "top.txt"), "top");
            string zip = Path.Combine(root, "backup.zip");
            File.WriteAllText(zip, "an older archive");

            ZipTool tool = new ZipTool();
            tool.CompressDirectory(Path.Combine(root, "in"), zip);
            tool.Extract(zip, Path.Combine(root, "out"));

            Assert.Equal("[Version]", File.ReadAllText(Path.Combine(root, "out", "0", "1", "oem3.inf")));
            Assert.Equal("top", File.ReadAllText(Path.Combine(root, "out", "top.txt")));
            Directory.Delete(root, true);
        }
    }
}
