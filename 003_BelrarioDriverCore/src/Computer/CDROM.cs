/*
 * Holds one optical drive's name, manufacturer and device ID as strings.
 */
namespace Belrario.Driver.Core.Computer
{
	public class CDROM
	{
		public string Name = string.Empty;

		public string Manufacturer = string.Empty;

		public string PNPDeviceID = string.Empty;
	}
}
