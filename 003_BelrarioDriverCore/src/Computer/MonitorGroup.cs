using System.Collections.Generic;

namespace Belrario.Driver.Core.Computer
{
	public class MonitorGroup
	{
		public IList<DisplayMonitor> Items = new List<DisplayMonitor>();
	}

	public class DisplayMonitor
	{
		public string Name = string.Empty;
	}
}
