/*
 * Extracts a CAB archive by passing expand.exe the quoted archive path, the extract directory and
 * -F:* to RunAndWait, so every file is taken.
 */
using System.IO;

namespace Belrario.Driver.Core.Install
{
    public class CabFile : CompressedFile
    {
        public CabFile(FileInfo file)
            : base(file)
        {
        }

        protected override void ExtractFile()
        {
            RunAndWait("expand.exe", "\"" + FileInfo.FullName + "\" \"" + ExtractDir.FullName + "\" -F:*");
        }
    }
}
