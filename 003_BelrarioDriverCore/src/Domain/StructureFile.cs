namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// Describes one downloadable file: where it lives on the server, where it goes locally, its
    /// expected size and checksum text.
    /// </summary>
    public class StructureFile
    {

        string mhServerLocation;
        string mhLocalLocation;
        long size;
        string sha2Char;

        /// <summary>
        /// 本地下载文件存放的目标路径
        /// </summary>
        string downloadPath;



        /// <summary>
        /// Local target path where the downloaded file is stored.
        /// </summary>
        public string DownloadPath
        {
            get { return downloadPath; }
            set { downloadPath = value; }
        }
        public string LocalLocation
        {
            get { return mhLocalLocation; }
            set { mhLocalLocation = value; }
        }

        public string ServerLocation
        {
            get { return mhServerLocation; }
            set { mhServerLocation = value; }
        }

        public long FileSize
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Checksum text for the file, stored exactly as given.
        /// </summary>
        public string Sha2Char
        {
            get { return sha2Char; }
            set { sha2Char = value; }
        }

    }
}
