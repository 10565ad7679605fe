using System.Collections.Generic;

namespace Belrario.Driver.Core.Computer
{
	/// <summary>
	/// The memory modules of the machine.
	/// </summary>
	public class MemoryGroup
	{
		public IList<Memory> Items = new List<Memory>();

		/// <summary>
		/// The capacity of all modules, in bytes.
		/// </summary>
		public ulong TotalSize
		{
			get
			{
				ulong total = 0;
				foreach (Memory memory in Items)
					total += memory.Capacity;
				return total;
			}
		}
	}
}
