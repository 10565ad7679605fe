/*
 * Lists the sound devices reported by WMI and turns them into XML. The Audio constructor runs the
 * Win32_SoundDevice query once and stores one AudioAdapter per result in Items. ToXmlString later
 * writes Items as an Audio element with one Adapter child for each entry.
 */
using System;
using System.Text;
using System.Collections.Generic;

using System.Xml;
using System.Management;

namespace Belrario.Driver.Core.Computer
{
	/// <summary>
	/// Description of Audio.
	/// </summary>
	public class Audio
	{
		/// <summary>
		/// returns a list of audio adapters
		/// </summary>
		public IList<AudioAdapter> Items;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public Audio()
		{

			// Items is created before the query, so it is never null; if the query fails partway,
			// it keeps the adapters added so far.
			Items = new List<AudioAdapter>();
			try
			{
				ManagementObjectSearcher utility = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SoundDevice");
				foreach (ManagementObject mo in utility.Get())
				{
					AudioAdapter adapter = new AudioAdapter();
					// This is a direct cast, so a null WMI property replaces the empty-string
					// default with null.
					adapter.Name = (string)mo["ProductName"];
					adapter.Manufacturer = (string)mo["Manufacturer"];
					adapter.PNPDeviceID = (string)mo["PNPDeviceID"];
					
					Items.Add(adapter);
				}
			}
			catch (Exception)
			{
				return;
			}
		}
	
		/// <summary>
		/// Returns the list of Audio adapters as an XML string
		/// </summary>
		/// <returns></returns>
		public string ToXmlString()
		{
			StringBuilder sb = new StringBuilder();

			XmlWriterSettings settings = new XmlWriterSettings();
			// Fragment conformance lets the writer emit the element without an XML declaration.
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			using(XmlWriter w = XmlWriter.Create(sb, settings))
			{
				w.WriteStartElement("Audio");

				foreach(AudioAdapter adapter in Items)
				{
					w.WriteStartElement("Adapter");
					w.WriteElementString("Name", adapter.Name);
					w.WriteElementString("Mfg", adapter.Manufacturer);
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
	/// Description of AudioAdapter.
	/// </summary>
	public class AudioAdapter
	{
		public string Name = string.Empty;
		public string Manufacturer = string.Empty;
		public string PNPDeviceID = string.Empty;
	}
}
