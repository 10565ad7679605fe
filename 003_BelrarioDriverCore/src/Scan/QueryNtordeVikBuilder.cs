using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Computer;
using System.Xml;
using System.Web;
using Belrario.Driver.Core.ExtData;
using System.IO;

namespace Belrario.Driver.Core.Scan
{
    public class QueryNtordeVikBuilder
    {
        private string _clientVersion = String.Empty;
        private string _name = String.Empty;
        private string _productType = String.Empty;
        private string _from = String.Empty;
        private string _machineId = String.Empty;
        private string _serialNumber = String.Empty;
        private IList<Device> _clientDeviceTree;
        /// <summary>
        /// 上传硬件信息
        /// </summary>
        private bool _uploadHWInfo;
        /// <summary>
        /// 上传用户的驱动
        /// </summary>
        private bool _uploadUserDriver;

        public void SetClientDeviceTree(IList<Device> deviceList)
        {
            _clientDeviceTree = deviceList;
        }

        public void SetClientVersion(string version, string name, string type,string from, string machineId, string serialNumber)
        {
            _clientVersion = version;
            _name = name;
            _productType = type;
            _from = from;
            _machineId = machineId;
            _serialNumber = serialNumber;
        }
        public void SetClientVersion(string version, string name, string type, string from, string machineId, string serialNumber,bool UploadUserDriver)
        {
            SetClientVersion(version, name, type, from, machineId, serialNumber);
            _uploadUserDriver = UploadUserDriver;
        }

        public void SetUploadHardwareInfo(bool uploadFlag)
        {
            _uploadHWInfo = uploadFlag;
        }

        public string ToXmlString()
        {
            if (_clientDeviceTree == null)
            {
                throw new InvalidOperationException("client device cannot be empty.");
            }
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.AppendChild(xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null));

            XmlElement root = xmldoc.CreateElement("ClientDevice"); xmldoc.AppendChild(root);
            root.SetAttribute("OsVersion", OsVersion.ThisMachine.ToString());
            root.SetAttribute("CompletedOsVersion", OsVersion.ThisCompletedMachine.ToCompletedString());
            root.SetAttribute("UploadUserDriver", _uploadUserDriver ? "true" : "false");
            XmlElement product = xmldoc.CreateElement("Product"); root.AppendChild(product);
            AppendNode(xmldoc, product, "Name", _name);
            AppendNode(xmldoc, product, "Version", _clientVersion);
            AppendNode(xmldoc, product, "Type", _productType);
            AppendNode(xmldoc, product, "LicenseKey", _from);
            AppendNode(xmldoc, product, "MachineId", _machineId);
            AppendNode(xmldoc, product, "SerialNumber", _serialNumber);

            SystemManagement smgt = SystemManagement.GetInstance();
            if (smgt != null)
            {
                smgt.UploadHardwareInfo = _uploadHWInfo;
                XmlDocument hwinfoDoc = smgt.ToXml();
                if (hwinfoDoc != null)
                {
                    XmlDocumentFragment df = xmldoc.CreateDocumentFragment();
                    df.InnerXml = hwinfoDoc.DocumentElement.OuterXml;
                    root.AppendChild(df);
                }
            }

            int count_hwidfilter = 0;
            int count_filteredid = 0;
            int count_zonedevice = 0;
            StringBuilder sbFilteredIDs = new StringBuilder();
            StringBuilder sbDebugInfo = new StringBuilder();
            for (int i = 0; i < _clientDeviceTree.Count; i++)
            {
                Device d = _clientDeviceTree[i];
                count_hwidfilter += d.HardwareIdArray.Length + d.CompatibleIds.Length;

                #region for deviceid filter debug

                string[] hwids = HardwareIDFilter.GetInstance().FilterIDs(d.HardwareIdArray, sbFilteredIDs, "HardwareID:");
                string[] compids = HardwareIDFilter.GetInstance().FilterIDs(d.CompatibleIds, sbFilteredIDs, "CompatibleID:");

                count_filteredid += d.HardwareIdArray.Length - hwids.Length + (d.CompatibleIds.Length - compids.Length);
                if (hwids.Length == 0 && compids.Length == 0)
                {
                    count_zonedevice++;
                    continue;
                }
                else
                {
                    sbDebugInfo.AppendLine(i.ToString() + " Desc:" + d.Desc);
                    sbDebugInfo.AppendLine("HardwareIDs:" + String.Join(",", hwids));
                    sbDebugInfo.AppendLine("CompatibleID:" + String.Join(",", compids));
                    sbDebugInfo.AppendLine("");
                }

                #endregion

                XmlElement devicenode = xmldoc.CreateElement("Device"); root.AppendChild(devicenode);
                devicenode.SetAttribute("No", i.ToString());
                AppendNode(xmldoc, devicenode, "ClassGuid", d.Category.Guid);
                AppendNode(xmldoc, devicenode, "ClassName", d.Category.Name);
                AppendNode(xmldoc, devicenode, "ClassFullName", d.Category.FullName);
                AppendNode(xmldoc, devicenode, "CompatibleIds", HttpUtility.UrlEncode(String.Join(",", compids)));
                AppendNode(xmldoc, devicenode, "Desc", d.Desc);
                AppendNode(xmldoc, devicenode, "FriendlyName", d.FriendlyName);
                AppendNode(xmldoc, devicenode, "HardwareId", HttpUtility.UrlEncode(d.HardwareId));
                AppendNode(xmldoc, devicenode, "HardwareIdArray", HttpUtility.UrlEncode(String.Join(",", hwids)));
                AppendNode(xmldoc, devicenode, "LocationInfomation", d.LocationInfomation);
                AppendNode(xmldoc, devicenode, "IsPlug", (!d.IsUnpluged).ToString());
                AppendNode(xmldoc, devicenode, "Mfg", d.Mfg);
                if (d.Driver != null)
                {
                    XmlElement drivernode = xmldoc.CreateElement("Driver");
                    devicenode.AppendChild(drivernode);
                    AppendNode(xmldoc, drivernode, "Date", d.Driver.DateYMD);
                    AppendNode(xmldoc, drivernode, "Desc", d.Driver.Desc);
                    AppendNode(xmldoc, drivernode, "ProviderName", d.Driver.ProviderName);
                    AppendNode(xmldoc, drivernode, "Version", d.Driver.Version);
                }
            }

#if DEBUG
            WriteDebugXml(xmldoc.OuterXml);
            WriteFilterDebugInfo(_clientDeviceTree.Count, count_hwidfilter, count_zonedevice, count_filteredid, sbFilteredIDs);
#endif

            return xmldoc.OuterXml;
        }

        private void AppendNode(XmlDocument doc, XmlElement node, string name, string val)
        {
            XmlElement _node1 = doc.CreateElement(name);
            XmlNode _node2 = doc.CreateNode(XmlNodeType.Text, name, "");
            _node2.Value = val;

            //容错处理，跳过非法文字
            try { var x = _node2.OuterXml; }
            catch (ArgumentException) { _node2.Value = ""; }

            _node1.AppendChild(_node2);
            node.AppendChild(_node1);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void WriteDebugXml(string xmlString)
        {
            System.IO.File.WriteAllText("debug-client.xml", xmlString);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void WriteFilterDebugInfo(int deviceCount, int idCount, int zoneDeviceCount, int filteredIdCount, StringBuilder filteredIds)
        {
            string debugInfo = "Device Count=" + deviceCount.ToString() + "\n\n";
            debugInfo += filteredIds.ToString();

            System.IO.File.WriteAllText("debug-FilterIDs.txt", debugInfo);
        }
    }

}
