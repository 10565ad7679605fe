using System.Diagnostics;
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
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "expand.exe";
                p.StartInfo.Arguments = "\"" + FileInfo.FullName + "\" \"" + ExtractDir.FullName + "\" -F:*";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                p.WaitForExit();
            }
        }
    }
}
