using System;

namespace Belrario.Driver.Core.Computer
{
	public class Machine
	{
		/// <summary>
		/// What firmware of self-built computers reports instead of a maker or a model.
		/// </summary>
		private static readonly string[] placeholders = { "", "To Be Filled By O.E.M.", "System manufacturer", "System Product Name", "Default string" };

		public string Manufacturer = string.Empty;

		public string Model = string.Empty;

		/// <summary>
		/// A computer put together from parts, without a maker's name or model of its own.
		/// </summary>
		public bool IsCustomComputer
		{
			get { return IsPlaceholder(Manufacturer) || IsPlaceholder(Model); }
		}

		private static bool IsPlaceholder(string value)
		{
			return Array.Exists(placeholders, p => p.Equals(value.Trim(), StringComparison.OrdinalIgnoreCase));
		}
	}
}
