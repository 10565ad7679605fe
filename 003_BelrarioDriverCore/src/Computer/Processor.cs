namespace Belrario.Driver.Core.Computer
{
	public class Processor
	{
		public string Name = string.Empty;
	}
}
