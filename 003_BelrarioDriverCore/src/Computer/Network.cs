using System;
using System.Text;
using System.Collections.Generic;

using System.Xml;
using System.Management;

namespace Belrario.Driver.Core.Computer
{
	/// <summary>
	/// Information about the Network Adapters
	/// </summary>
	public class Network
	{
		/// <summary>
		/// returns a list of network adapters
		/// </summary>
		public IList<NetworkAdapter> Items;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public Network()
{
			Items = new List<NetworkAdapter>();
			// Items is created before the query, so it is never null, even when the query fails.
			try
			{
				ManagementObjectSearcher utility = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_NetworkAdapter");
				foreach (ManagementObject mo in utility.Get())
				{
					string PNPDeviceID = Convert.ToString(mo["PNPDeviceID"]);
					// Convert.ToString turns a missing property into an empty string, so adapters
					// with no PNP device ID are skipped, as are IDs starting with "ROOT".
					if (!String.IsNullOrEmpty(PNPDeviceID) && !PNPDeviceID.StartsWith("ROOT"))
					{
{
						NetworkAdapter adapter = new NetworkAdapter();
						adapter.Manufacturer = Convert.ToString(mo["Manufacturer"]);
						adapter.Name = Convert.ToString(mo["ProductName"]);
						adapter.PNPDeviceID = PNPDeviceID;
						
						Items.Add(adapter);
					}
}
}
			}
			catch (Exception)
{
			}
		}

		/// <summary>
		/// Loads the network adapter information from the system registry
		/// </summary>
		private void ReadRegistry()
		{
			Microsoft.Win32.RegistryKey pciRootKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Enum\PCI");
			if (pciRootKey != null)
			{
				foreach (string pciKeyName in pciRootKey.GetSubKeyNames())
				{
					Microsoft.Win32.RegistryKey pciKey = pciRootKey.OpenSubKey(pciKeyName);
					if (pciKey != null)
					{
						foreach (string pciDeviceKeyName in pciKey.GetSubKeyNames())
						{
							Microsoft.Win32.RegistryKey pciDeviceKey = pciKey.OpenSubKey(pciDeviceKeyName);
							if (pciDeviceKey != null)
							{
								// {4D36E972-E325-11CE-BFC1-08002BE10318}
								string classGUID = (string)pciDeviceKey.GetValue("ClassGUID", string.Empty);
								// The GUID is upper-cased before comparing, so a lower-case stored
								// value still matches.
								if (!string.IsNullOrEmpty(classGUID) && classGUID.ToUpper().Equals(@"{4D36E972-E325-11CE-BFC1-08002BE10318}"))
								{
									// Adapters found here keep an empty PNPDeviceID, because only
									// the description and maker are read.
									NetworkAdapter adapter = new NetworkAdapter();
									
									adapter.Name = (string)pciDeviceKey.GetValue("DeviceDesc", string.Empty);
									adapter.Name = Computer.SystemManagement.GetRegistryStringForWin7(adapter.Name);
									adapter.Manufacturer = (string)pciDeviceKey.GetValue("Mfg", string.Empty);
									adapter.Manufacturer = Computer.SystemManagement.GetRegistryStringForWin7(adapter.Manufacturer);
									
									Items.Add(adapter);
								}
								// Each opened subkey is closed before the next one is opened,
								// whether or not it matched.
								pciDeviceKey.Close();
							}
						}
						pciKey.Close();
					}
				}
				pciRootKey.Close();
			}
		}
		
		/// <summary>
		/// Returns the contents as an XML string
		/// </summary>
		/// <returns>An XML string</returns>
		public string ToXmlString()
		{
			StringBuilder sb = new StringBuilder();

			XmlWriterSettings settings = new XmlWriterSettings();
			// Fragment conformance writes no XML declaration, so the output can be embedded in a
			// larger document.
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			using(XmlWriter w = XmlWriter.Create(sb, settings))
			{
				w.WriteStartElement("Network");

				foreach(NetworkAdapter adapter in Items)
				{
					w.WriteStartElement("Adapter");
					w.WriteElementString("Name", adapter.Name);
					w.WriteElementString("Mfg", adapter.Manufacturer);
					w.WriteElementString("PNPDeviceID", adapter.PNPDeviceID);
					w.WriteEndElement();
				}

				w.WriteEndElement();

				// Forces all buffered output into sb before it is returned.
				w.Flush();
			}

			return sb.ToString();
		}
	}
	
	/// <summary>
	/// Description of NetworkAdapter.
	/// </summary>
	public class NetworkAdapter
	{
		/// <summary> The name of the network adapter as reported by the driver </summary>
		public string Name = string.Empty;
		
		/// <summary> The manufacturer of the network adapter as reported by the driver </summary>
		public string Manufacturer = string.Empty;
		
		/// <summary> The Plug and Play ID of the adapter </summary>
		public string PNPDeviceID = string.Empty;
	}

}
