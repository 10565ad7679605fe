using System.IO;
using System.IO.Compression;

namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// Makes and extracts zip archives.
    /// </summary>
    public class ZipTool
    {
        public void Extract(string zipFilePath, string directory)
        {
            using (Zip.ZipFile zipFile = new Zip.ZipFile(zipFilePath))
            {
                zipFile.ExtractAll(directory);
            }
        }

        public void CompressFile(string filePath, string zipFilePath)
        {
            CompressFileList(new string[] { filePath }, zipFilePath);
        }

        /// <summary>
        /// Writes the folder's files, with their paths below it, into a new archive that replaces any file at zipFilePath.
        /// </summary>
        public void CompressDirectory(string directory, string zipFilePath)
        {
            File.Delete(zipFilePath);
            System.IO.Compression.ZipFile.CreateFromDirectory(directory, zipFilePath);
        }

        /// <summary>
        /// Writes the files, each under its own name, into a new archive that replaces any file at zipFilePath.
        /// </summary>
        public void CompressFileList(string[] filePaths, string zipFilePath)
        {
            File.Delete(zipFilePath);
            using (ZipArchive archive = System.IO.Compression.ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
            {
                foreach (string filePath in filePaths)
                {
                    archive.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
                }
            }
        }
    }
}
