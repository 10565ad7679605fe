/*
 * Holds the local path and cancel flag of one download tracked by DownloadStack, which sets
 * Canceled through CancelStackItem.
 */
namespace Belrario.Driver.Core.Download
{
    public class DownloadStackItem
    {
        private string localFilePath;
        private bool canceled;

        public string LocalFilePath
        {
            get
            {
                return localFilePath;
            }
            set
            {
                localFilePath = value;
            }
        }

        public bool Canceled
        {
            get
            {
                return canceled;
            }
            set
            {
                canceled = value;
            }
        }
    }
}
