using System;
using System.IO;
using System.IO.Compression;

namespace Belrario.Driver.Core.Zip
{
    /// <summary>
    /// A zip archive opened for reading.
    /// </summary>
    public class ZipFile : IDisposable
    {
        private ZipArchive archive;

        public ZipFile(string path)
        {
            archive = System.IO.Compression.ZipFile.OpenRead(path);
        }

        /// <summary>
        /// Extracts every entry under the folder, overwriting files that are there.
        /// </summary>
        public void ExtractAll(string directory)
        {
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                string path = Path.GetFullPath(Path.Combine(directory, entry.FullName.Replace('\\', '/')));
                if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                {
                    Directory.CreateDirectory(path);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                entry.ExtractToFile(path, true);
            }
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
