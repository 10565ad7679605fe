/*
 * Wraps a .zip, .rar or .cab archive and unpacks it into a folder under the system temp path.
 * Create checks the extension, then checks that the file exists, then picks one of three
 * subclasses by extension, and each subclass supplies ExtractFile. Callers then call Decompress,
 * which first makes sure the extract folder exists and is empty and then hands over to
 * ExtractFile. RunAndWait is a helper that subclasses can use to run an external extractor and
 * block until it exits.
 */
using System;
using System.IO;

namespace Belrario.Driver.Core.Install
{
    /// <summary>
    /// 压缩文件
    /// </summary>
    public abstract class CompressedFile
    {
        #region Fields

        private FileInfo file;
        private DirectoryInfo extractDir;

        #endregion
        #region Properties

        /// <summary>
        /// 压缩文件信息
        /// </summary>
        public FileInfo FileInfo
        {
            get { return file; }
        }

        /// <summary>
        /// 解压目录
        /// </summary>
        public DirectoryInfo ExtractDir
        {
            get { return extractDir; }
        }


        #endregion

        public CompressedFile(FileInfo file)
        {
            this.file = file;
            // The folder is the temp path plus the archive name without its extension, e.g.
            // net.zip gives a folder named net in the temp path, so net.zip and net.cab map to the
            // same folder.
            string dirName = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(this.file.Name));
            this.extractDir = new DirectoryInfo(dirName);                        
        }

        /// <summary>
        /// 创建压缩文件
        /// </summary>
        /// <param name="filename">压缩文件路径 <string>filename</param>
        public static CompressedFile Create(string filename)
        {            
            // The extension is checked before existence, so an unsupported name throws
            // NotSupportedException even when the file is missing.
            if (!IsSupportType(filename))
                throw new NotSupportedException("Compressed file type is not supported");

            FileInfo file = new FileInfo(filename);
            if (!file.Exists)            
                throw new FileNotFoundException();

            CompressedFile compressedFile = null;

            // Extensions are lowercased, so .ZIP also matches; the final else can only be .cab,
            // because IsSupportType already allowed just these three extensions.
            if(Path.GetExtension(filename).ToLower()==".zip")
                compressedFile = new WinZipFile(file);
            else if(Path.GetExtension(filename).ToLower()==".rar")
                compressedFile = new RarFile(file);
            else
                compressedFile = new CabFile(file);

            return compressedFile;
        }

        /// <summary>
        /// 文件扩展名是否支持
        /// </summary>
        /// <param name="filename">文件路径</param>
        /// <returns></returns>
        public static bool IsSupportType(string filename)
        {
            // GetExtension returns only the last extension with its dot, so a.tar.gz yields .gz
            // and is rejected, and a name with no extension yields an empty string and is
            // rejected.
            return Path.GetExtension(filename).ToLower() == ".zip"
                || Path.GetExtension(filename).ToLower() == ".rar"
                || Path.GetExtension(filename).ToLower() == ".cab";
        }

        /// <summary>
        /// 解压
        /// </summary>
        public void Decompress()
        {
            // Either branch leaves the folder in place before extraction: an existing folder is
            // deleted and recreated by EmptyExtractDir, otherwise it is created here.
            if (extractDir.Exists)
            {
                try
                {
                    EmptyExtractDir();
                }
                catch (InvalidOperationException exception)
                {  }
            }
            else
                extractDir.Create();

            ExtractFile();
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        protected abstract void ExtractFile();

        /// <summary>
        /// Runs an extracting program, without a window, and waits for it to end.
        /// </summary>
        protected static void RunAndWait(string fileName, string arguments)
        {
            using (System.Diagnostics.Process p = new System.Diagnostics.Process())
            {
                p.StartInfo.FileName = fileName;
                p.StartInfo.Arguments = arguments;
                // UseShellExecute must be false for CreateNoWindow to take effect; the extractor's
                // exit code is not read.
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// 清空解压目录
        /// </summary>
        private void EmptyExtractDir()
        {            
            if (extractDir.Exists)
            {                
                //remove the directory with its contents.
                try
                {
                    // This is a recursive delete whose IO and access errors are swallowed; the
                    // Directory.Exists check below asks the file system directly rather than the
                    // DirectoryInfo's possibly cached Exists value, and throws if the folder
                    // survived.
                    Directory.Delete(extractDir.FullName, true);
                }
                catch (IOException)
                { }
                catch (UnauthorizedAccessException)
                { }
            }
            
            //make sure directory be emptied.
            if (Directory.Exists(extractDir.FullName))
                throw new InvalidOperationException("Clearing decompression directory is failure.");

            // The folder is recreated empty so that ExtractFile always writes into a folder that
            // exists.
            extractDir.Create();
        }
    }
}
