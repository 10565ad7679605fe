using System.Diagnostics;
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
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "unrar.exe";
                p.StartInfo.Arguments = " x -y \"" + FileInfo.FullName + "\" \"" + ExtractDir.FullName + "\"";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                p.WaitForExit();
            }
        }
    }
}
