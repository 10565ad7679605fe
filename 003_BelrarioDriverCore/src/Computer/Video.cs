/*
 * Collects display adapter details from WMI and the registry and turns them into XML. The Video
 * constructor fills Items from the Win32_VideoController query. It then adds the video BIOS date
 * from HARDWARE\DESCRIPTION\System to the first adapter only. ToXmlString writes Items as a Video
 * element with one Adapter child for each entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Win32;
using System.Xml;
using System.Management;

namespace Belrario.Driver.Core.Computer
{
	/// <summary>
	/// Description of Video.
	/// </summary>
	public class Video
	{
		/// <summary>
		/// returns a list of video adapters
		/// </summary>
		public IList<VideoAdapter> Items;
		
		public Video()
		{
			try
			{
				Items = new List<VideoAdapter>();

				ManagementObjectSearcher utility = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController");
				foreach (ManagementObject mo in utility.Get())
				{
					VideoAdapter adapter = new VideoAdapter();
					
					adapter.Name = Convert.ToString(mo["Name"]);
					// Convert.ToUInt32 turns a null AdapterRAM into 0.
					adapter.AdapterRAM = Convert.ToUInt32(mo["AdapterRAM"]);
					// DriverDate is parsed from the WMI datetime string only when one is present;
					// otherwise it stays at DateTime's default and is written as 0001-01-01.
					if (!String.IsNullOrEmpty(Convert.ToString(mo["DriverDate"])))
					{
						adapter.DriverDate = ManagementDateTimeConverter.ToDateTime(Convert.ToString(mo["DriverDate"]));
					}
					adapter.DriverVersion = Convert.ToString(mo["DriverVersion"]);
					adapter.PNPDeviceID = Convert.ToString(mo["PNPDeviceID"]);
					
					Items.Add(adapter);
				}
				
				RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System");
				if (deviceKey != null)
				{
					// The registry value is read only once, so only the first adapter gets a
					// BiosDate; the others keep the empty default.
					if (Items.Count > 0)
					{
						Items[0].BiosDate = (string)deviceKey.GetValue("VideoBiosDate", string.Empty);
					}
					deviceKey.Close();
				}
			}
			catch (Exception)
			{
				// If the query or the registry read fails, Items keeps the adapters gathered so
				// far.
				return;
			}
		}
		
		/// <summary>
		/// Returns the Video information as an xml string object
		/// </summary>
		/// <returns></returns>
		public string ToXmlString()
		{
			StringBuilder sb = new StringBuilder();

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			using(XmlWriter w = XmlWriter.Create(sb, settings))
			{
				w.WriteStartElement("Video");

				foreach(VideoAdapter adapter in Items)
				{
					w.WriteStartElement("Adapter");
					w.WriteElementString("Name", adapter.Name);
					// AdapterRAM is written as a plain decimal byte count, which is 0 when WMI
					// reported none.
					w.WriteElementString("AdapterRAM", adapter.AdapterRAM.ToString());
					w.WriteElementString("BiosDate", adapter.BiosDate);
					w.WriteElementString("DriverDate", adapter.DriverDate.ToString("yyyy-MM-dd"));
					w.WriteElementString("DriverVersion", adapter.DriverVersion);
					w.WriteElementString("PNPDeviceID", adapter.PNPDeviceID);
					w.WriteEndElement();
				}

				w.WriteEndElement();

				w.Flush();
			}

			return sb.ToString();
		}
	}
	
	/// <summary>
	/// Description of VideoAdapter.
	/// </summary>
	public class VideoAdapter
	{
		public string Name = string.Empty;
		public uint AdapterRAM;
		public string BiosDate = string.Empty;
		public DateTime DriverDate;
		public string DriverVersion = string.Empty;
		public string PNPDeviceID = string.Empty;
	}
}
