using System.Text;
using System.Xml;

namespace Belrario.Driver.Core.Computer
{
    /// <summary>
    /// The hardware of this machine, read once, that a scan request may carry.
    /// </summary>
    public class SystemManagement
    {
        private static SystemManagement _instance;

        public bool UploadHardwareInfo;
        public Video Video;
        public Network Network;
        public Audio Audio;
        public CDROMGroup CDROMGroup;
        public HardDiskGroup HardDiskGroup;

        private SystemManagement()
        {
            Video = new Video();
            Network = new Network();
            Audio = new Audio();
            CDROMGroup = new CDROMGroup();
            HardDiskGroup = new HardDiskGroup();
        }

        public static SystemManagement GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SystemManagement();
            }
            return _instance;
        }

        /// <summary>
        /// The hardware as a HardwareInfo document, or null when it is not to be uploaded.
        /// </summary>
        public XmlDocument ToXml()
        {
            if (!UploadHardwareInfo)
                return null;
            StringBuilder sb = new StringBuilder("<HardwareInfo>");
            sb.Append(Video.ToXmlString()).Append(Network.ToXmlString()).Append(Audio.ToXmlString())
                .Append(CDROMGroup.ToXmlString()).Append(HardDiskGroup.ToXmlString()).Append("</HardwareInfo>");
            XmlDocument document = new XmlDocument();
            document.LoadXml(sb.ToString());
            return document;
        }

        /// <summary>
        /// Windows 7 keeps device strings as "@oem1.inf,%desc%;Name": the text after the last ';' is the name.
        /// </summary>
        public static string GetRegistryStringForWin7(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.StartsWith("@") && value.Contains(";"))
            {
                return value.Substring(value.LastIndexOf(';') + 1);
            }
            return value;
        }
    }
}
