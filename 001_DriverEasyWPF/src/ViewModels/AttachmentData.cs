/*
 * Plain holder for an attachment's file name and path, with no change notification or validation.
 */
namespace DriverEasyWPF.ViewModels
{
    public class AttachmentData
    {
        public string FileName { get { return _fileName; } set { _fileName = value; } }

        public string FilePath { get { return _filePath; } set { _filePath = value; } }

        private string _fileName;

        private string _filePath;
    }
}
