/*
 * Extracts a RAR archive by passing unrar.exe the x -y arguments, the quoted archive path and the
 * extract directory to RunAndWait.
 */
using System.IO;

namespace Belrario.Driver.Core.Install
{
    public class RarFile : CompressedFile
    {
        public RarFile(FileInfo file)
            : base(file)
        {
        }

        protected override void ExtractFile()
        {
            RunAndWait("unrar.exe", " x -y \"" + FileInfo.FullName + "\" \"" + ExtractDir.FullName + "\"");
        }
    }
}
