/*
 * Queries WMI's Win32_CDROMDrive class once, in the constructor, and stores one CDROM record per
 * drive in Items. ToXmlString then renders Items as an XML fragment. It reads the list at call
 * time, so any entries callers add or remove afterwards are included.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using System.Xml;

namespace Belrario.Driver.Core.Computer
{
	public class CDROMGroup
	{
		public IList<CDROM> Items;

		public CDROMGroup()
		{
			this.Items = new List<CDROM>();
			// Any WMI failure is swallowed. Items may then be empty or hold only the drives read
			// before the error, which looks the same as a machine with no drives.
			try
			{
				ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_CDROMDrive");
				foreach (ManagementObject managementObject in managementObjectSearcher.Get())
				{
                    // A null property value casts to null, which replaces the record's
                    // empty-string default.
                    string name = (string)managementObject["Name"];
                    string mfg = (string)managementObject["Manufacturer"];
                    string pnp = (string)managementObject["PNPDeviceID"];
					CDROM item = new CDROM
					{
                        Name = name,
                        Manufacturer = mfg,
                        PNPDeviceID = pnp
					};
					this.Items.Add(item);
				}
			}
			catch (Exception)
			{
			}
		}

		public string ToXmlString()
		{
			StringBuilder stringBuilder = new StringBuilder();
            // Fragment conformance lets the writer emit a bare element with no XML declaration.
            XmlWriterSettings settings = new XmlWriterSettings() { ConformanceLevel = ConformanceLevel.Fragment };
            using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, settings))
            {
                xmlWriter.WriteStartElement("CDROMGroup");
                foreach (CDROM cdrom in this.Items)
                {
                    xmlWriter.WriteStartElement("CDROM");
                    xmlWriter.WriteElementString("Mfg", cdrom.Manufacturer);
                    xmlWriter.WriteElementString("Name", cdrom.Name);
                    xmlWriter.WriteElementString("PNPDeviceID", cdrom.PNPDeviceID);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                // Flushing before the using block ends makes sure the StringBuilder holds all
                // output before it is returned.
                xmlWriter.Flush();
            }
			return stringBuilder.ToString();
		}
	}
}
