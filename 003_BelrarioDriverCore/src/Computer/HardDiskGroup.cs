/*
 * Queries WMI's Win32_DiskDrive class once, in the constructor, and stores one HardDisk record per
 * drive in Items. ToXmlString writes those records as a HardDiskGroup XML fragment without a
 * declaration. The XML reflects the list as it is at call time, not as it was at construction.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using System.Xml;

namespace Belrario.Driver.Core.Computer
{
	public class HardDiskGroup
	{
		public IList<HardDisk> Items;

		public HardDiskGroup()
		{
			this.Items = new List<HardDisk>();
			// Errors are swallowed, so a failed query leaves Items empty or partly filled and
			// never throws.
			try
			{
				ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_DiskDrive");
				foreach (ManagementObject managementObject in managementObjectSearcher.Get())
				{
					// Convert.ToString maps a null property to an empty string, and
					// Convert.ToUInt64 maps it to 0. A drive with no reported size therefore gets
					// Size 0 rather than causing an exception.
					HardDisk item = new HardDisk
					{
						Manufacturer = Convert.ToString(managementObject["Manufacturer"]),
						Model = Convert.ToString(managementObject["Model"]),
						Size = Convert.ToUInt64(managementObject["Size"]),
						PNPDeviceID = Convert.ToString(managementObject["PNPDeviceID"])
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
            XmlWriterSettings settings = new XmlWriterSettings() { ConformanceLevel = ConformanceLevel.Fragment };
            using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder,settings))
            {
                xmlWriter.WriteStartElement("HardDiskGroup");
                foreach (HardDisk hardDisk in this.Items)
                {
                    xmlWriter.WriteStartElement("HardDisk");
                    xmlWriter.WriteElementString("Mfg", hardDisk.Manufacturer);
                    xmlWriter.WriteElementString("Model", hardDisk.Model);
                    // Size is written as the plain decimal ToString of the byte count WMI
                    // reported.
                    xmlWriter.WriteElementString("Size", hardDisk.Size.ToString());
                    xmlWriter.WriteElementString("PNPDeviceID", hardDisk.PNPDeviceID);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
            }
			return stringBuilder.ToString();
		}
	}
}
