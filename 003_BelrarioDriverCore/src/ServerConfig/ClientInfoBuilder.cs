using System.Xml;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.ServerConfig
{
    /// <summary>
    /// The request for the server's configuration: which product, edition and machine asks.
    /// </summary>
    public class ClientInfoBuilder
    {
        private string _version = string.Empty;
        private string _name = string.Empty;
        private string _type = string.Empty;
        private string _licenseKey = string.Empty;
        private string _machineId = string.Empty;

        public void SetProductInfo(string version, string name, string type, string licenseKey, string machineId)
        {
            _version = version;
            _name = name;
            _type = type;
            _licenseKey = licenseKey;
            _machineId = machineId;
        }

        public string ToXmlString()
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = document.CreateElement("ClientInfo");
            document.AppendChild(root);
            root.SetAttribute("OsVersion", OsVersion.ThisMachine.ToString());
            XmlElement product = (XmlElement)root.AppendChild(document.CreateElement("Product"));
            product.AppendChild(document.CreateElement("Name")).InnerText = _name;
            product.AppendChild(document.CreateElement("Version")).InnerText = _version;
            product.AppendChild(document.CreateElement("Type")).InnerText = _type;
            product.AppendChild(document.CreateElement("LicenseKey")).InnerText = _licenseKey;
            product.AppendChild(document.CreateElement("MachineId")).InnerText = _machineId;
            return document.OuterXml;
        }
    }
}
