using System.IO;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Download
{
    /// <summary>
    /// The drivers that the last scan found and their download files, kept in a file in the product folder.
    /// </summary>
    public class DownloadList
    {
        public const string FILE_NAME = "DownloadList.dat";
        private static DownloadList _instance;

        public static DownloadList GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DownloadList();
            }
            return _instance;
        }

        /// <summary>
        /// The path of the list's file.
        /// </summary>
        public string GetDownloadListFile()
        {
            return Path.Combine(About.GetProductPath(), FILE_NAME);
        }
    }
}
