using System.IO;
using System.Net;
using System.Windows.Controls;

namespace DriverEasyWPF.Utils
{
	/// <summary>
	/// Represents the state of an asynchronous web request.
	/// </summary>
	internal class WebReadState
	{
		#region Member Variables

		/// <summary>
		/// The web request to complete.
		/// </summary>
		public WebRequest webRequest;

		/// <summary>
		///  The stream used to hold the web response while it's being processed.
		/// </summary>
		public MemoryStream memoryStream;

		/// <summary>
		/// The web response's stream.
		/// </summary>
		public Stream readStream;

		/// <summary>
		/// A buffer used to temporarily hold bytes.
		/// </summary>
		public byte[] buffer;
		#endregion

	}
}
