/*
 * Holds one disk drive's size, manufacturer, model and device ID.
 */
namespace Belrario.Driver.Core.Computer
{
	public class HardDisk
	{
		public ulong Size;

		public string Manufacturer = string.Empty;

		public string Model = string.Empty;

		public string PNPDeviceID = string.Empty;
	}
}
