using System;
using System.Collections.Generic;
using System.Management;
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
        public HardDiskGroup HardDisk;
        /// <summary>
        /// The parts below are null where WMI tells nothing of them.
        /// </summary>
        public Processor CPU;
        public MemoryGroup Memory;
        public Baseboard Baseboard;
        public Machine Machine;
        public MonitorGroup MonitorGroup;

        private SystemManagement()
        {
            Video = new Video();
            Network = new Network();
            Audio = new Audio();
            CDROMGroup = new CDROMGroup();
            HardDisk = new HardDiskGroup();
            foreach (ManagementBaseObject mo in Query("Win32_Processor"))
            {
                CPU = new Processor { Name = Convert.ToString(mo["Name"]).Trim() };
                break;
            }
            foreach (ManagementBaseObject mo in Query("Win32_PhysicalMemory"))
            {
                Memory = Memory ?? new MemoryGroup();
                Memory.Items.Add(new Memory { Capacity = Convert.ToUInt64(mo["Capacity"]), Manufacturer = Convert.ToString(mo["Manufacturer"]), DeviceLocator = Convert.ToString(mo["DeviceLocator"]) });
            }
            foreach (ManagementBaseObject mo in Query("Win32_BaseBoard"))
            {
                Baseboard = new Baseboard { Manufacturer = Convert.ToString(mo["Manufacturer"]).Trim(), Product = Convert.ToString(mo["Product"]).Trim() };
                break;
            }
            foreach (ManagementBaseObject mo in Query("Win32_ComputerSystem"))
            {
                Machine = new Machine { Manufacturer = Convert.ToString(mo["Manufacturer"]).Trim(), Model = Convert.ToString(mo["Model"]).Trim() };
                break;
            }
            foreach (ManagementBaseObject mo in Query("Win32_DesktopMonitor"))
            {
                MonitorGroup = MonitorGroup ?? new MonitorGroup();
                MonitorGroup.Items.Add(new DisplayMonitor { Name = Convert.ToString(mo["Name"]) });
            }
        }

        /// <summary>
        /// The WMI objects of the class in root\CIMV2, none when the query fails.
        /// </summary>
        private static IList<ManagementBaseObject> Query(string wmiClass)
        {
            List<ManagementBaseObject> found = new List<ManagementBaseObject>();
            try
            {
                foreach (ManagementBaseObject mo in new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM " + wmiClass).Get())
                    found.Add(mo);
            }
            catch (Exception)
            {
            }
            return found;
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
                .Append(CDROMGroup.ToXmlString()).Append(HardDisk.ToXmlString()).Append("</HardwareInfo>");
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
