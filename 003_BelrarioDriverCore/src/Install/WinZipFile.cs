/*
 * Extracts a ZIP archive into the extract directory with the ZipFile class; the using block
 * disposes the archive once ExtractAll returns.
 */
using System.IO;

using Belrario.Driver.Core.Zip;

namespace Belrario.Driver.Core.Install
{
    public class WinZipFile : CompressedFile
    {
        public WinZipFile(FileInfo file)
            : base(file)
        {
        }

        protected override void ExtractFile()
        {
        	using(ZipFile zipFile=new ZipFile(FileInfo.FullName))
        	{
                zipFile.ExtractAll(ExtractDir.FullName);
			}
        }
    }
}
