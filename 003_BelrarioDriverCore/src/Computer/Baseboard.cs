namespace Belrario.Driver.Core.Computer
{
	public class Baseboard
	{
		public string Manufacturer = string.Empty;

		public string Product = string.Empty;
	}
}
