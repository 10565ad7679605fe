/*
 * Handles a compressed driver package by extracting it with ZipTool, from the file's full path
 * into the ExtractDir folder supplied by the CompressedFile base class.
 */
using System.IO;
using System.Security.Cryptography;
using Belrario.Driver.Core.Util;

using Belrario.Driver.Core.Domain;
namespace Belrario.Driver.Core.Install
{
    public class ZipOrRar : CompressedFile
    {
        #region 构造函数

        public ZipOrRar(System.IO.FileInfo file)
            : base(file)
        { 
        }

        protected override void ExtractFile()
        {
            ZipTool ZipTool = new ZipTool();
            ZipTool.Extract(FileInfo.FullName, ExtractDir.FullName);
        }

        #endregion

    }
}
