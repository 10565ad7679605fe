/*
 * Holds one memory module's type, form factor, capacity, speed, data and total widths,
 * manufacturer and device locator as raw fields.
 */
using System;

namespace Belrario.Driver.Core.Computer
{
	public class Memory
	{
        public ushort MemoryType;

        public ushort FormFactor;

        public ulong Capacity;
        
        public uint Speed;

        public ushort DataWidth;

        public ushort TotalWidth;

        public string Manufacturer = string.Empty;

        public string DeviceLocator = string.Empty;

	}
}
